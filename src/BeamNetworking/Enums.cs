/*
 * The value sets of the client: connection and peer states, status codes reported by the
 * transport, the client's own state and disconnect causes, event caching and receiver groups
 * (both cast to byte on the wire), RPC targets, and the ownership and synchronization options of
 * a BeamView.
 */
namespace BeamNetworking
{
    /// <summary>
    /// State of the TCP connection. Disconnected must be 0, because a new TCP object starts there.
    /// </summary>
    public enum ConnectionStateValue
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3
    }

    /// <summary>
    /// Same numbering as ConnectionStateValue, which BeamPeer casts to this type.
    /// </summary>
    public enum PeerStateValue
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3
    }

    public enum StatusCode
    {
        Connect,
        Disconnect,
        ExceptionOnConnect,
        ExceptionOnReceive,
        TimeoutDisconnect
    }

    public enum DeliveryMode
    {
        Unreliable,
        Reliable
    }

    /// <summary>
    /// DoNotCache must be 0: it is the default of RaiseEventOptions and is never sent.
    /// </summary>
    public enum EventCaching : byte
    {
        DoNotCache = 0,
        AddToRoomCache = 1,
        RemoveFromRoomCache = 2,
        RemoveFromRoomCacheForActorsLeft = 3
    }

    /// <summary>
    /// Others must be 0: it is the default of RaiseEventOptions and is never sent.
    /// </summary>
    public enum ReceiverGroup : byte
    {
        Others = 0,
        All = 1,
        MasterClient = 2
    }

    public enum RpcTarget
    {
        All,
        Others,
        AllBuffered,
        OthersBuffered
    }

    public enum OwnershipOption
    {
        Fixed,
        Takeover,
        Request
    }

    public enum ViewSynchronization
    {
        Off,
        UnreliableOnChange
    }

    public enum ClientState
    {
        PeerCreated,
        ConnectingToMasterServer,
        Authenticating,
        ConnectedToMasterServer,
        Joining,
        Joined,
        Leaving,
        Disconnecting,
        Disconnected
    }

    public enum DisconnectCause
    {
        None,
        ExceptionOnConnect,
        Exception,
        ClientTimeout,
        DisconnectByClientLogic,
        DisconnectByServerLogic
    }
}
