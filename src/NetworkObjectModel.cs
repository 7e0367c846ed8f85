/*
 * Collects the packets of one model transfer; the first packet creates the ModelTransfer from its
 * model number and packet count, and modelComplete keeps each AddPacket result.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetworkObjectModel : NetworkObject
{
    public int mID = -1;
    public bool modelComplete = false;
    public ModelTransfer modelTransfer = default(ModelTransfer);

    public void AddPacket(ModelTransfer modelData)
    {
        if (modelTransfer.totalPackets == 0)
        {
            modelTransfer = new ModelTransfer(modelData.modelNumber,modelData.packetNumber,modelData.totalPackets,"");
        }
        modelComplete = modelTransfer.AddPacket(modelData.packetNumber, modelData.partialString);
    }
}
