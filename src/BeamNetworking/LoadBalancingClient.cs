/*
 * The client's state machine over a LoadBalancingPeer. It authenticates once the connection is
 * up, turns operation responses into entering and leaving rooms, keeps the room's players and
 * properties from the server's events, and passes every other event on to BeamNetwork and the
 * registered IOnEventCallback targets. Callback targets are added and removed in a queue that is
 * applied before each round of callbacks. Status changes that the transport reports from its
 * socket and timer threads are handed to the main thread before they are handled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace BeamNetworking
{
    /// <summary>
    /// Acts both as the listener that its own LoadBalancingPeer reports to and as that peer's
    /// owner, since the constructor passes this instance to the peer.
    /// </summary>
    public class LoadBalancingClient : IBeamPeerListener
    {
        public LoadBalancingPeer LoadBalancingPeer { get; private set; }

        public event Action<ClientState, ClientState> StateChanged;

        /// <summary>
        /// Every event that this class does not handle itself, before the IOnEventCallback targets
        /// get it.
        /// </summary>
        public event Action<EventData> EventReceived;

        /// <summary>
        /// Starts as PeerCreated, which, like Disconnected, is a state from which ConnectToMaster
        /// is accepted.
        /// </summary>
        private ClientState state = ClientState.PeerCreated;

        public ClientState State
        {
            get
            {
                return this.state;
            }
            // Assigning the current value does nothing. Otherwise the field is updated before
            // StateChanged fires, so a handler reading State already sees the new value.
            set
            {
                if (this.state == value)
                {
                    return;
                }
                ClientState previous = this.state;
                this.state = value;
                this.StateChanged?.Invoke(previous, value);
            }
        }

        /// <summary>
        /// Reset to None by ConnectToMaster; after that, the first cause recorded is kept until the
        /// next connect.
        /// </summary>
        public DisconnectCause DisconnectedCause { get; private set; }

        public Player LocalPlayer { get; private set; }

        public Room CurrentRoom { get; private set; }

        /// <summary>
        /// Follows the peer's own state, not State, so it can be false while State still names a
        /// connected phase.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return this.LoadBalancingPeer.PeerState == PeerStateValue.Connected;
            }
        }

        /// <summary>
        /// These lists change only through UpdateCallbackTargets. Each round of callbacks loops
        /// over a ToArray copy, so a nested round that applies queued changes while a callback runs
        /// cannot disturb the outer loop.
        /// </summary>
        internal readonly List<IConnectionCallbacks> ConnectionCallbackTargets = new List<IConnectionCallbacks>();
        internal readonly List<IMatchmakingCallbacks> MatchMakingCallbackTargets = new List<IMatchmakingCallbacks>();
        /// <summary>
        /// Built in the constructor with this client. They are passed to UpdateCallbackTarget as
        /// List arguments, so they must be List-based.
        /// </summary>
        internal readonly InRoomCallbacksContainer InRoomCallbackTargets;
        internal readonly LobbyCallbacksContainer LobbyCallbackTargets;
        internal readonly List<IOnEventCallback> EventCallbackTargets = new List<IOnEventCallback>();
        internal readonly List<IBeamOwnershipCallbacks> OwnershipCallbackTargets = new List<IBeamOwnershipCallbacks>();

        /// <summary>
        /// True means add and false means remove. Changes are applied in queue order, so an add
        /// followed by a remove of the same target before the next round leaves it out.
        /// </summary>
        private readonly Queue<KeyValuePair<object, bool>> callbackTargetChanges = new Queue<KeyValuePair<object, bool>>();

        /// <summary>The main thread and its context, taken when connecting.</summary>
        private SynchronizationContext mainContext;
        private int mainThreadId;

        /// <summary>
        /// Set by Disconnect, so the coming Disconnect status is blamed on this client.
        /// </summary>
        private bool disconnectRequested;

        /// <summary>
        /// ActorNumber -1 marks the local player as outside any room; LeftRoom restores it.
        /// </summary>
        public LoadBalancingClient()
        {
            this.LoadBalancingPeer = new LoadBalancingPeer(this);
            this.LocalPlayer = new Player(-1, true);
            this.InRoomCallbackTargets = new InRoomCallbacksContainer(this);
            this.LobbyCallbackTargets = new LobbyCallbacksContainer(this);
        }

        #region Connection

        /// <summary>
        /// Accepted only from PeerCreated or Disconnected, and it must be called on the main
        /// thread, because that thread's id and SynchronizationContext are captured here for
        /// OnStatusChanged. State becomes ConnectingToMasterServer before the peer is asked to
        /// connect. If Connect returns false, State goes back to Disconnected and no OnDisconnected
        /// callback is raised.
        /// </summary>
        public bool ConnectToMaster(string serverAddress)
        {
            if (this.State != ClientState.PeerCreated && this.State != ClientState.Disconnected)
            {
                Debug.LogWarning("ConnectToMaster is ignored while the client is " + this.State + ".");
                return false;
            }
            this.DisconnectedCause = DisconnectCause.None;
            this.disconnectRequested = false;
            this.mainContext = SynchronizationContext.Current;
            this.mainThreadId = Thread.CurrentThread.ManagedThreadId;
            this.State = ClientState.ConnectingToMasterServer;
            if (!this.LoadBalancingPeer.Connect(serverAddress))
            {
                this.State = ClientState.Disconnected;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The flag is set before the peer disconnects, so the Disconnect status that follows is
        /// recorded as DisconnectByClientLogic rather than DisconnectByServerLogic.
        /// </summary>
        public void Disconnect()
        {
            if (this.State == ClientState.PeerCreated || this.State == ClientState.Disconnected)
            {
                return;
            }
            this.disconnectRequested = true;
            this.State = ClientState.Disconnecting;
            this.LoadBalancingPeer.Disconnect();
        }

        /// <summary>
        /// A status from any thread other than the connecting thread is posted, and so runs later,
        /// on the captured context. If no context existed when connecting, the status is handled at
        /// once on the thread that reported it.
        /// </summary>
        public void OnStatusChanged(StatusCode statusCode)
        {
            if (this.mainContext != null && Thread.CurrentThread.ManagedThreadId != this.mainThreadId)
            {
                this.mainContext.Post(_ => this.HandleStatus(statusCode), null);
            }
            else
            {
                this.HandleStatus(statusCode);
            }
        }

        /// <summary>
        /// Exception and timeout statuses only record a cause and leave State alone, because the
        /// Disconnect status does the teardown. For example, TimeoutDisconnect followed by
        /// Disconnect reports ClientTimeout.
        /// </summary>
        private void HandleStatus(StatusCode statusCode)
        {
            switch (statusCode)
            {
                // OnConnected is raised before authentication is sent; OnConnectedToMaster follows
                // only after the Authenticate response succeeds.
                case StatusCode.Connect:
                    this.State = ClientState.Authenticating;
                    this.UpdateCallbackTargets();
                    foreach (IConnectionCallbacks target in this.ConnectionCallbackTargets.ToArray())
                    {
                        target.OnConnected();
                    }
                    this.LoadBalancingPeer.OpAuthenticate(new AuthenticationValues(this.LocalPlayer.UserId));
                    break;
                // After Disconnect, closing the socket ends the pending read with an exception,
                // which is no cause of its own.
                case StatusCode.ExceptionOnConnect:
                case StatusCode.ExceptionOnReceive:
                case StatusCode.TimeoutDisconnect:
                    if (!this.disconnectRequested && this.DisconnectedCause == DisconnectCause.None)
                    {
                        this.DisconnectedCause = statusCode == StatusCode.ExceptionOnConnect ? DisconnectCause.ExceptionOnConnect
                            : statusCode == StatusCode.TimeoutDisconnect ? DisconnectCause.ClientTimeout : DisconnectCause.Exception;
                    }
                    break;
                case StatusCode.Disconnect:
                    // A repeated Disconnect status is ignored once the client is already
                    // Disconnected.
                    if (this.State == ClientState.Disconnected)
                    {
                        break;
                    }
                    if (this.DisconnectedCause == DisconnectCause.None)
                    {
                        this.DisconnectedCause = this.disconnectRequested ? DisconnectCause.DisconnectByClientLogic : DisconnectCause.DisconnectByServerLogic;
                    }
                    // The room is left first, so OnLeftRoom reaches targets before OnDisconnected.
                    // The state LeftRoom picks is then overwritten with Disconnected.
                    if (this.CurrentRoom != null)
                    {
                        this.LeftRoom();
                    }
                    this.State = ClientState.Disconnected;
                    this.CallDisconnected(this.DisconnectedCause);
                    break;
            }
        }

        internal void CallConnectedToMaster()
        {
            this.State = ClientState.ConnectedToMasterServer;
            this.UpdateCallbackTargets();
            foreach (IConnectionCallbacks target in this.ConnectionCallbackTargets.ToArray())
            {
                target.OnConnectedToMaster();
            }
        }

        internal void CallDisconnected(DisconnectCause cause)
        {
            this.UpdateCallbackTargets();
            foreach (IConnectionCallbacks target in this.ConnectionCallbackTargets.ToArray())
            {
                target.OnDisconnected(cause);
            }
        }

        #endregion

        #region Rooms

        /// <summary>
        /// Any PlayerProperties the caller put in enterRoomParams are replaced by the local
        /// player's nickname and custom properties. The room is only entered when the response
        /// arrives, in OnEnterRoomResponse.
        /// </summary>
        public bool OpCreateRoom(EnterRoomParams enterRoomParams)
        {
            enterRoomParams.PlayerProperties = this.LocalPlayer.GetJoinProperties();
            this.State = ClientState.Joining;
            return this.LoadBalancingPeer.OpCreateRoom(enterRoomParams);
        }

        public bool OpJoinRoom(EnterRoomParams enterRoomParams)
        {
            enterRoomParams.PlayerProperties = this.LocalPlayer.GetJoinProperties();
            this.State = ClientState.Joining;
            return this.LoadBalancingPeer.OpJoinRoom(enterRoomParams);
        }

        /// <summary>
        /// The room is left when the Leave response arrives, not here.
        /// </summary>
        public bool OpLeaveRoom()
        {
            this.State = ClientState.Leaving;
            return this.LoadBalancingPeer.OpLeaveRoom();
        }

        /// <summary>
        /// Makes room the current room, with the local player as actorNumber, and raises
        /// OnCreatedRoom (when created) and OnJoinedRoom.
        /// </summary>
        internal void EnterRoom(Room room, int actorNumber, bool created)
        {
            // ActorNumber is set before StorePlayer, because the room keys its players by that
            // number.
            this.LocalPlayer.ActorNumber = actorNumber;
            room.StorePlayer(this.LocalPlayer);
            this.CurrentRoom = room;
            this.State = ClientState.Joined;

            this.UpdateCallbackTargets();
            // When the room was created, every target gets OnCreatedRoom before any target gets
            // OnJoinedRoom.
            foreach (IMatchmakingCallbacks target in this.MatchMakingCallbackTargets.ToArray())
            {
                if (created)
                {
                    target.OnCreatedRoom();
                }
            }
            foreach (IMatchmakingCallbacks target in this.MatchMakingCallbackTargets.ToArray())
            {
                target.OnJoinedRoom();
            }
        }

        internal void LeftRoom()
        {
            // The room is cleared before ActorNumber is reset, because RemovePlayer looks the
            // player up by its number. Callers check that CurrentRoom is not null.
            this.CurrentRoom.RemovePlayer(this.LocalPlayer);
            this.CurrentRoom = null;
            this.LocalPlayer.ActorNumber = -1;
            this.State = BeamNetwork.OfflineMode || this.IsConnected ? ClientState.ConnectedToMasterServer : ClientState.Disconnected;

            this.UpdateCallbackTargets();
            foreach (IMatchmakingCallbacks target in this.MatchMakingCallbackTargets.ToArray())
            {
                target.OnLeftRoom();
            }
        }

        /// <summary>
        /// Applies a room property change: key 248 names a new master client, every other key is a
        /// room property.
        /// </summary>
        internal void RoomPropertiesChanged(Hashtable changed)
        {
            // The table is copied before key 248 is removed, so the caller's table is left
            // unchanged. For example, {248: 3, "map": "x"} switches the master to actor 3 and then
            // reports {"map": "x"}. If the only key is 248, no properties update is raised.
            if (changed[(byte)248] is int masterId)
            {
                changed = new Hashtable(changed);
                changed.Remove((byte)248);
                this.SwitchMaster(masterId);
            }
            if (changed.Count > 0)
            {
                this.InRoomCallbackTargets.OnRoomPropertiesUpdate(changed);
            }
        }

        internal void PlayerPropertiesChanged(Player player, Hashtable changed)
        {
            this.InRoomCallbackTargets.OnPlayerPropertiesUpdate(player, changed);
        }

        private void SwitchMaster(int masterId)
        {
            // A master id equal to the current one raises no callback.
            if (this.CurrentRoom.MasterClientId == masterId)
            {
                return;
            }
            this.CurrentRoom.MasterClientId = masterId;
            this.InRoomCallbackTargets.OnMasterClientSwitched(this.CurrentRoom.GetPlayer(masterId));
        }

        #endregion

        #region Incoming

        public void OnOperationResponse(OperationResponse operationResponse)
        {
            switch (operationResponse.OperationCode)
            {
                case OperationCode.Authenticate:
                    // A failed authentication goes through Disconnect, so the resulting cause is
                    // DisconnectByClientLogic.
                    if (operationResponse.ReturnCode != 0)
                    {
                        Debug.LogError("Authentication failed: " + operationResponse.DebugMessage);
                        this.Disconnect();
                        return;
                    }
                    // Key 225 carries the user id that the server assigned or confirmed.
                    this.LocalPlayer.UserId = (string)operationResponse[(byte)225];
                    this.CallConnectedToMaster();
                    break;
                case OperationCode.CreateGame:
                case OperationCode.JoinGame:
                    this.OnEnterRoomResponse(operationResponse);
                    break;
                case OperationCode.Leave:
                    if (this.CurrentRoom != null)
                    {
                        this.LeftRoom();
                    }
                    break;
                // Failures are only logged; nothing was applied locally, because property changes
                // take effect when the server sends them back.
                case OperationCode.SetProperties:
                    if (operationResponse.ReturnCode != 0)
                    {
                        Debug.LogWarning("Setting properties failed: " + operationResponse.DebugMessage);
                    }
                    break;
            }
        }

        private void OnEnterRoomResponse(OperationResponse response)
        {
            bool created = response.OperationCode == OperationCode.CreateGame;
            // On failure the client returns to ConnectedToMasterServer, and each target gets the
            // callback that matches the request type.
            if (response.ReturnCode != 0)
            {
                this.State = ClientState.ConnectedToMasterServer;
                this.UpdateCallbackTargets();
                foreach (IMatchmakingCallbacks target in this.MatchMakingCallbackTargets.ToArray())
                {
                    if (created)
                    {
                        target.OnCreateRoomFailed(response.ReturnCode, response.DebugMessage);
                    }
                    else
                    {
                        target.OnJoinRoomFailed(response.ReturnCode, response.DebugMessage);
                    }
                }
                return;
            }

            // Response keys: 254 is the local actor number, 255 the room name, 248 the room
            // properties, 203 the master's actor number and 249 the players' properties by actor
            // number.
            int actorNumber = (int)response[(byte)254];
            Room room = new Room((string)response[(byte)255]);
            room.CustomProperties.MergeChanges((Hashtable)response[(byte)248]);
            room.MasterClientId = (int)response[(byte)203];
            foreach (DictionaryEntry entry in (Hashtable)response[(byte)249])
            {
                // The local player's own entry is skipped so that EnterRoom stores the existing
                // LocalPlayer, which keeps one instance per actor.
                if ((int)entry.Key != actorNumber)
                {
                    room.StorePlayer(new Player((int)entry.Key, false, (Hashtable)entry.Value));
                }
            }
            this.EnterRoom(room, actorNumber, created);
        }

        public void OnEvent(EventData eventData)
        {
            switch (eventData.Code)
            {
                case EventCode.GameList:
                case EventCode.GameListUpdate:
                    List<RoomInfo> roomList = new List<RoomInfo>();
                    // Key 222 maps each room name to its info table.
                    foreach (DictionaryEntry entry in (Hashtable)eventData[(byte)222])
                    {
                        roomList.Add(new RoomInfo((string)entry.Key, (Hashtable)entry.Value));
                    }
                    this.LobbyCallbackTargets.OnRoomListUpdate(roomList);
                    return;
                case EventCode.Join:
                    this.OnJoinEvent(eventData);
                    return;
                case EventCode.Leave:
                    this.OnLeaveEvent(eventData);
                    return;
                case EventCode.PropertiesChanged:
                    this.OnPropertiesChangedEvent(eventData);
                    return;
            }

            // Only codes not handled above reach this point. EventReceived fires before the
            // IOnEventCallback targets.
            this.EventReceived?.Invoke(eventData);
            this.UpdateCallbackTargets();
            foreach (IOnEventCallback target in this.EventCallbackTargets.ToArray())
            {
                target.OnEvent(eventData);
            }
        }

        private void OnJoinEvent(EventData eventData)
        {
            int actorNumber = (int)eventData[(byte)254];
            // Ignored outside a room and for actors already stored, which includes the local
            // player's own join.
            if (this.CurrentRoom == null || this.CurrentRoom.GetPlayer(actorNumber) != null)
            {
                return;
            }
            Player player = new Player(actorNumber, false, (Hashtable)eventData[(byte)249]);
            this.CurrentRoom.StorePlayer(player);
            BeamNetwork.PlayerEntered();
            this.InRoomCallbackTargets.OnPlayerEnteredRoom(player);
        }

        private void OnLeaveEvent(EventData eventData)
        {
            // A leave for an actor that is not stored, or any leave outside a room, is ignored.
            Player player = this.CurrentRoom?.GetPlayer((int)eventData[(byte)254]);
            if (player == null)
            {
                return;
            }
            this.CurrentRoom.RemovePlayer(player);
            // Objects are destroyed before OnPlayerLeftRoom, unless key 249 of the room is false.
            if (this.CurrentRoom.AutoCleanUp)
            {
                BeamNetwork.DestroyPlayerObjects(player.ActorNumber);
            }
            this.InRoomCallbackTargets.OnPlayerLeftRoom(player);
            // The master switch, when key 203 holds an int, is raised after OnPlayerLeftRoom.
            if (eventData[(byte)203] is int masterId)
            {
                this.SwitchMaster(masterId);
            }
        }

        private void OnPropertiesChangedEvent(EventData eventData)
        {
            if (this.CurrentRoom == null)
            {
                return;
            }
            // Key 253 is the target actor, and 0 means the room itself; key 251 holds the changes.
            int target = (int)eventData[(byte)253];
            Hashtable changed = (Hashtable)eventData[(byte)251];
            if (target == 0)
            {
                // Key 248 is kept out of the stored properties but stays in the table passed on,
                // so RoomPropertiesChanged can switch the master.
                Hashtable properties = new Hashtable(changed);
                properties.Remove((byte)248);
                this.CurrentRoom.CustomProperties.MergeChanges(properties);
                this.RoomPropertiesChanged(changed);
                return;
            }
            Player player = this.CurrentRoom.GetPlayer(target);
            if (player != null)
            {
                // The callback receives the whole change set, including any nickname under key
                // 255.
                player.ApplyProperties(changed);
                this.PlayerPropertiesChanged(player, changed);
            }
        }

        #endregion

        #region Callback targets

        /// <summary>
        /// Queues target to be added to every callback list whose interface it implements.
        /// </summary>
        public void AddCallbackTarget(object target)
        {
            // Nothing is added until the next UpdateCallbackTargets call, which runs at the start
            // of each round of callbacks.
            this.callbackTargetChanges.Enqueue(new KeyValuePair<object, bool>(target, true));
        }

        public void RemoveCallbackTarget(object target)
        {
            this.callbackTargetChanges.Enqueue(new KeyValuePair<object, bool>(target, false));
        }

        /// <summary>
        /// Applies the queued additions and removals, in order.
        /// </summary>
        internal void UpdateCallbackTargets()
        {
            while (this.callbackTargetChanges.Count > 0)
            {
                KeyValuePair<object, bool> change = this.callbackTargetChanges.Dequeue();
                UpdateCallbackTarget(change.Key, change.Value, this.ConnectionCallbackTargets);
                UpdateCallbackTarget(change.Key, change.Value, this.MatchMakingCallbackTargets);
                UpdateCallbackTarget(change.Key, change.Value, this.InRoomCallbackTargets);
                UpdateCallbackTarget(change.Key, change.Value, this.LobbyCallbackTargets);
                UpdateCallbackTarget(change.Key, change.Value, this.EventCallbackTargets);
                UpdateCallbackTarget(change.Key, change.Value, this.OwnershipCallbackTargets);
            }
        }

        /// <summary>
        /// A target is put in the lists of the interfaces it implements and skipped for all others.
        /// Adding twice keeps one entry, and removing an absent target does nothing. For example, a
        /// MonoBehaviourBeamCallbacks lands in the connection, matchmaking, in-room and lobby
        /// lists, but not the event or ownership lists unless a subclass implements those
        /// interfaces.
        /// </summary>
        private static void UpdateCallbackTarget<T>(object target, bool add, List<T> list) where T : class
        {
            T typed = target as T;
            if (typed == null)
            {
                return;
            }
            if (!add)
            {
                list.Remove(typed);
            }
            else if (!list.Contains(typed))
            {
                list.Add(typed);
            }
        }

        #endregion
    }
}
