/*
 * Gives a client peer that hands almost all of its work to one TCP object created in the
 * constructor. Connect, Disconnect, sending, dispatching and the timestamp fetch all forward to
 * that object. The read-only properties return its time and connection fields directly, or work
 * something out from them. Service runs one dispatch-then-send pass, so the caller must keep
 * calling it for traffic to move.
 */
using System;
using System.Collections.Generic;

namespace BeamNetworking
{
    public struct SendOptions
    {
        public static readonly SendOptions SendReliable;
        public static readonly SendOptions SendUnreliable;
        public DeliveryMode DeliveryMode;
        public bool Encrypt;
        public byte Channel;
        public bool Reliability { get; set; }
    }

    public class DisconnectMessage
    {
        public short Code;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;
    }

    public class BeamPeer
    {
        public TCP tcp;

        /// <summary>
        /// Read live from the TCP object on every access, so it changes as that object updates its
        /// measurement.
        /// </summary>
        public int RoundTripTime { get { return this.tcp.roundTripTime; } }

        public event Action<DisconnectMessage> OnDisconnectMessage;

        public IBeamPeerListener Listener { get; protected set; }

        /// <summary>
        /// The TCP object's raw connection value is cast straight to PeerStateValue, so both must
        /// use the same numbering.
        /// </summary>
        public PeerStateValue PeerState { get { return (PeerStateValue)this.tcp.connectionStateValue; } }

        /// <summary>
        /// Shifts local time by the stored offset, e.g. LocalTime 5000 and serverTimeOffset 120000
        /// give 125000.
        /// </summary>
        public int ServerTimeInMilliSeconds { get { return this.tcp.LocalTime + this.tcp.serverTimeOffset; } }

        public SupportClass.IntegerMillisecondsDelegate LocalMsTimestampDelegate { set { this.tcp.localMsTimestampDelegate = value; } }

        /// <summary>
        /// Time passed since timeBase, e.g. LocalTime 9000 and timeBase 4000 give 5000 ms.
        /// </summary>
        public int ConnectionTime { get { return this.tcp.LocalTime - this.tcp.timeBase; } }

        public int DisconnectTimeout = 10000;

        public int LastSendOutgoingTime { get { return this.tcp.timeLastSendOutgoing; } }

        public string ServerAddress { get { return this.tcp.ServerAddress; } }

        public BeamPeer(IBeamPeerListener listener)
        {
            this.Listener = listener;
            // The TCP object gets this peer and the same listener, so incoming messages reach the
            // listener stored here.
            this.tcp = new TCP(this, listener);
        }

        public static bool RegisterType(Type customType, byte code, SerializeStreamMethod serializeMethod, DeserializeStreamMethod constructor)
        {
            return false;
        }

        public virtual bool Connect(string serverAddress)
        {
            return this.tcp.Connect(serverAddress);
        }

        public virtual void Disconnect()
        {
            this.tcp.Disconnect();
        }

        public virtual void FetchServerTimestamp()
        {
            this.tcp.FetchServerTimestamp();
        }

        public virtual bool SendAcksOnly()
        {
            return true;
        }

        public virtual bool SendOperation(byte operationCode, Dictionary<byte, object> operationParameters, SendOptions sendOptions)
        {
            return this.tcp.SendOperation(operationCode, operationParameters);
        }

        public virtual bool DispatchIncomingCommands()
        {
            return this.tcp.DispatchIncomingCommands();
        }

        public virtual bool SendOutgoingCommands()
        {
            return this.tcp.SendOutgoingCommands();
        }

        public virtual void Service()
        {
            // Dispatching first means anything queued while incoming messages are handled goes out
            // in the same call.
            this.DispatchIncomingCommands();
            this.SendOutgoingCommands();
        }

        public virtual void StopThread()
        {
            // Ends the connection through the TCP object's StopConnection rather than Disconnect.
            this.tcp.StopConnection();
        }
    }
}
