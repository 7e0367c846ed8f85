/*
 * Puts the network into offline mode when enabled, if startOnEnable is set, and creates a room
 * named "MyRoom" once the connected-to-master callback arrives.
 */
using UnityEngine;
using BeamNetworking;

public class LocalSessionStarter : MonoBehaviourBeamCallbacks
{
    // Public Variables
    public bool startOnEnable = true;


    public override void OnEnable ()
    {
        base.OnEnable();

        if (startOnEnable)
            StartLocalSession();
    }

    public void StartLocalSession ()
    {
        BeamNetwork.OfflineMode = true;
    }
    
    public override void OnConnectedToMaster ()
    {
        base.OnConnectedToMaster();

        BeamNetwork.CreateRoom("MyRoom");
    }
}
