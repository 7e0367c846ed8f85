/*
 * Base of BeamHandler: holds the client, keeps its GameObject across scene loads, and runs a
 * background thread that keeps the connection serviced while the main thread stalls.
 */
using UnityEngine;

namespace BeamNetworking
{
    public class ConnectionHandler : MonoBehaviour
    {
        public LoadBalancingClient Client { get; set; }

        private byte fallbackThreadId = byte.MaxValue;

        protected virtual void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }

        protected virtual void OnDisable()
        {
            this.StopFallbackSendAckThread();
        }

        protected void StartFallbackSendAckThread()
        {
            if (this.fallbackThreadId == byte.MaxValue)
            {
                this.fallbackThreadId = SupportClass.StartBackgroundCalls(this.RealtimeFallbackThread, 50);
            }
        }

        protected void StopFallbackSendAckThread()
        {
            if (this.fallbackThreadId != byte.MaxValue)
            {
                SupportClass.StopBackgroundCalls(this.fallbackThreadId);
                this.fallbackThreadId = byte.MaxValue;
            }
        }

        private bool RealtimeFallbackThread()
        {
            LoadBalancingClient client = this.Client;
            if (client != null)
            {
                client.LoadBalancingPeer.SendAcksOnly();
            }
            return true;
        }
    }
}
