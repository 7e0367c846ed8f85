/*
 * Logs every networking client state transition. It subscribes in Awake and unsubscribes in
 * OnDestroy, but only if the client is not null by then.
 */
using BeamNetworking;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ClientStateListener : MonoBehaviour
{
    private void Awake()
    {
        BeamNetwork.NetworkingClient.StateChanged += OnClientStateChanged;
    }

    void OnDestroy()
    {
        if (BeamNetwork.NetworkingClient != null)
        {
            BeamNetwork.NetworkingClient.StateChanged -= OnClientStateChanged;
        }
    }

    protected void OnClientStateChanged(ClientState prev, ClientState cur)
    {
        Debug.Log($"CLIENT STATE CHANGE: {prev} --> {cur}");
    }
}
