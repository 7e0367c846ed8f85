/*
 * Splits a long model string into chunks of NetworkDataProtocol.SIZE_STRINGCHUNK characters for
 * sending, and rebuilds it on the receiving side. A sender builds it from the full string and
 * fills partialString chunk by chunk with LoadPacket, while a receiver appends each chunk with
 * AddPacket. Only the public fields go into JSON, because JsonUtility skips the private buffer.
 */
using System;
using UnityEngine;

[Serializable]
public class ModelTransfer {
    public int modelNumber;
    public int packetNumber;
    public int totalPackets;
    public string partialString;

    private string allString;

    public ModelTransfer(string modelString, int modelNum = -1) {
        int size = NetworkDataProtocol.SIZE_STRINGCHUNK;
        // 5000 characters at 2048 per chunk give 3 packets of 2048, 2048 and 904 characters, and
        // an empty string gives 0 packets.
        int total = Mathf.CeilToInt(modelString.Length / (float)size);

        modelNumber = modelNum;
        totalPackets = total;
        packetNumber = 0;
        allString = modelString;
    }

    public ModelTransfer(int modelNum, int packetNum, int packets, string partial) {
        modelNumber = modelNum;
        packetNumber = packetNum;
        totalPackets = packets;
        partialString = partial;
        allString = "";
    }

    public bool AddPacket(int packetNum, string data) {
        if(packetNum < totalPackets) {
            // Chunks are appended in call order with no reordering, so they must arrive in
            // sequence. The method returns true when the last index arrives.
            allString += data;
            if(packetNum == totalPackets - 1) {
                return true;
            }
            packetNumber = packetNum + 1;
        }
        return false;
    }

    public bool LoadPacket(int packetNum, string loadedString = null) {
        if(packetNum <= totalPackets) {
            if(loadedString == null) {
                if(allString == null) {
                    return false;
                }
                int size = NetworkDataProtocol.SIZE_STRINGCHUNK;
                // Packet 2 of a 5000-character string starts at 4096 and takes the 904 characters
                // left.
                loadedString = allString.Substring(packetNum * size, Mathf.Min(size, allString.Length - packetNum * size));
            }
            packetNumber = packetNum;
            partialString = loadedString;
            return true;
        }
        return false;
    }

    public string GetPacket(int packetNum) {
        if(packetNum <= totalPackets) {
            int size = NetworkDataProtocol.SIZE_STRINGCHUNK;
            return allString.Substring(packetNum * size, Mathf.Min(size, allString.Length - packetNum * size));
        } else
            return "";
    }

    public string GetFullString() {
        return allString;
    }
}
