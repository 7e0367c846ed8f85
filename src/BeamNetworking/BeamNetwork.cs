/*
 * The static front of the network layer. It owns the LoadBalancingClient, creates the BeamHandler
 * that pumps it, and keeps the registry of BeamViews by view ID. On top of the client's rooms and
 * events it builds network objects: Instantiate and Destroy of prefabs (sent as cached events, so
 * later joiners create them too), RPCs on views, ownership transfer, requests and updates, and
 * the transform synchronization of owned views. Offline mode needs no server: setting it makes
 * the client connected at once, and rooms, Instantiate, RPCs and events sent to all run locally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace BeamNetworking
{
    /// <summary>
    /// Every incoming event passes from NetworkingClient to OnEvent, which the static constructor
    /// subscribes, and OnEvent routes it by event code to the receive helpers. Outgoing
    /// network-object traffic goes through RaiseEventInternal, which sends nothing offline, so
    /// offline objects, RPCs and ownership changes are applied only by the local branches of each
    /// method. The views dictionary is the shared state: views enter and leave it through
    /// RegisterView and RemoveView, AllocateViewID checks it for free IDs, and DestroyLocal empties
    /// it before returning objects to PrefabPool. Destroy depends on Instantiate having put the
    /// first view ID under key 0 of the cached event, since it removes that event and any buffered
    /// RPCs by this key.
    /// </summary>
    public static class BeamNetwork
    {
        // Event codes of the network objects; the server's own codes are 226-230 and 253-255.
        private const byte RpcEvent = 200;
        /// <summary>
        /// Content is an array of object[] { viewId, float[] state } built by RunViewUpdate;
        /// receivers apply each state only to views they do not own.
        /// </summary>
        private const byte SendSerializeEvent = 201;
        /// <summary>
        /// Content is a Hashtable with KeyViewId, KeyPrefab, KeyPosition, KeyRotation and
        /// KeyViewIds, added to the room cache so later joiners receive it too.
        /// </summary>
        private const byte InstantiationEvent = 202;
        /// <summary>
        /// Sent without content; a receiver obeys it only if the sender is the current master
        /// client.
        /// </summary>
        private const byte CloseConnectionEvent = 203;
        /// <summary>
        /// Content holds only KeyViewId, set to the instantiation ID, which is the ID of the
        /// object's first view.
        /// </summary>
        private const byte DestroyEvent = 204;
        /// <summary>
        /// Content is int[] { viewId, requesting actor number }.
        /// </summary>
        private const byte OwnershipRequestEvent = 209;
        /// <summary>
        /// Content is int[] of viewID, owner pairs; OnEvent handles it and OwnershipUpdateEvent in
        /// the same way.
        /// </summary>
        private const byte OwnershipTransferEvent = 210;
        private const byte OwnershipUpdateEvent = 212;

        // Keys of the Hashtable content of RPC and Instantiation events. Key 0 is the view ID (for
        // an instantiation, the ID of its first view), so cached events can be removed by view.
        private const byte KeyViewId = 0;
        private const byte KeyPrefab = 1;
        /// <summary>
        /// Position and rotation are stored as float arrays made by ToFA and turned back with ToV3
        /// and ToQ on receipt.
        /// </summary>
        private const byte KeyPosition = 2;
        private const byte KeyRotation = 3;
        private const byte KeyViewIds = 4;
        /// <summary>
        /// KeyMethod and KeyArguments appear only in RPC content; instantiation content uses keys 1
        /// to 4 instead.
        /// </summary>
        private const byte KeyMethod = 5;
        private const byte KeyArguments = 6;

        /// <summary>
        /// Assigned once in the static constructor and never replaced, so callback targets and the
        /// EventReceived subscription last for the whole run.
        /// </summary>
        public static readonly LoadBalancingClient NetworkingClient;

        /// <summary>
        /// Every local creation and removal of a network object, whether started here or received
        /// from another client, goes through this pool.
        /// </summary>
        public static IBeamPrefabPool PrefabPool = new DefaultPool();

        /// <summary>How often per second BeamHandler sends; must be greater than 0.</summary>
        public static int SendRate = 30;

        /// <summary>How often per second RunViewUpdate runs; must be greater than 0.</summary>
        public static int SerializationRate = 10;

        public static float MinimalTimeScaleToDispatchInFixedUpdate = -1f;

        /// <summary>While false, BeamHandler neither dispatches incoming messages nor sends.</summary>
        public static bool IsMessageQueueRunning = true;

        /// <summary>Set by LoadLevel; NewSceneLoaded then resumes the message queue.</summary>
        public static bool loadingLevelAndPausedNetwork;

        /// <summary>
        /// Gates both SetLevelInPropsIfSynced on the master and LoadLevelIfSynced on the other
        /// clients.
        /// </summary>
        public static bool AutomaticallySyncScene;

        /// <summary>
        /// Room property key for the master's scene; LoadLevelIfSynced acts on its value only when
        /// that value is a string.
        /// </summary>
        private const string CurrentSceneProperty = "curScn";

        /// <summary>
        /// Started at type initialization; it feeds the peer's local timestamps and is the offline
        /// value of Time.
        /// </summary>
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Values can be Unity objects that have already been destroyed, which is why readers check
        /// each one for null before use.
        /// </summary>
        private static readonly Dictionary<int, BeamView> views = new Dictionary<int, BeamView>();

        /// <summary>
        /// Cycles through 1 to 999 in AllocateViewID and restarts from 0 in
        /// LocalCleanupAnythingInstantiated.
        /// </summary>
        private static int lastUsedViewSubId;

        /// <summary>
        /// Backing field of OfflineMode; IsConnected, IsMasterClient, Time and the event helpers
        /// all branch on it.
        /// </summary>
        private static bool offlineMode;

        static BeamNetwork()
        {
            NetworkingClient = new LoadBalancingClient();
            // The peer takes its millisecond timestamps from this process's clock, truncated to
            // int.
            NetworkingClient.LoadBalancingPeer.LocalMsTimestampDelegate = () => (int)clock.ElapsedMilliseconds;
            // Subscribed once here, so OnEvent sees every event the client dispatches, including
            // those delivered locally by offline RaiseEvent.
            NetworkingClient.EventReceived += OnEvent;
        }

        #region State

        public static ClientState NetworkClientState
        {
            get
            {
                return NetworkingClient.State;
            }
        }

        public static bool IsConnected
        {
            get
            {
                // Offline counts as connected although the client itself never connected to a
                // server.
                return offlineMode || NetworkingClient.IsConnected;
            }
        }

        /// <summary>
        /// Setting it true (while not connected) makes the client connected at once and calls
        /// OnConnectedToMaster; setting it false leaves the local room.
        /// </summary>
        public static bool OfflineMode
        {
            get
            {
                return offlineMode;
            }
            set
            {
                // Setting the current value again does nothing, so OnConnectedToMaster is not
                // called twice.
                if (value == offlineMode)
                {
                    return;
                }
                // A real connection must end first; the request is then refused and offlineMode
                // stays false.
                if (value && NetworkingClient.IsConnected)
                {
                    Debug.LogError("Can't start offline mode while connected.");
                    return;
                }

                if (value)
                {
                    // The flag is set before the callback so that handlers of OnConnectedToMaster
                    // already see OfflineMode as true.
                    offlineMode = true;
                    CreateHandler();
                    NetworkingClient.CallConnectedToMaster();
                }
                else
                {
                    // Leaving the local room first lets room-left callbacks run before the state
                    // becomes Disconnected.
                    if (NetworkingClient.CurrentRoom != null)
                    {
                        NetworkingClient.LeftRoom();
                    }
                    offlineMode = false;
                    // No server disconnect happens offline, so the client state is forced back
                    // here.
                    NetworkingClient.State = ClientState.Disconnected;
                }
            }
        }

        public static bool InRoom
        {
            get
            {
                return NetworkingClient.CurrentRoom != null;
            }
        }

        public static Room CurrentRoom
        {
            get
            {
                return NetworkingClient.CurrentRoom;
            }
        }

        public static Player LocalPlayer
        {
            get
            {
                return NetworkingClient.LocalPlayer;
            }
        }

        public static Player MasterClient
        {
            get
            {
                Room room = CurrentRoom;
                // Outside a room there is no master client and the result is null.
                return room == null ? null : room.GetPlayer(room.MasterClientId);
            }
        }

        public static bool IsMasterClient
        {
            get
            {
                // Offline this client is always the master; online it asks the local player, so it
                // needs LocalPlayer to be set.
                return offlineMode || LocalPlayer.IsMasterClient;
            }
        }

        /// <summary>The players of the room, the local one included, by actor number.</summary>
        public static Player[] PlayerList
        {
            get
            {
                Room room = CurrentRoom;
                // Builds a new sorted array on every read; outside a room the array is empty, not
                // null.
                return room == null ? new Player[0] : room.Players.Values.OrderBy(p => p.ActorNumber).ToArray();
            }
        }

        public static Player[] PlayerListOthers
        {
            get
            {
                // Filters the sorted list, so the order by actor number holds here too.
                return PlayerList.Where(p => !p.IsLocal).ToArray();
            }
        }

        public static string NickName
        {
            get
            {
                return LocalPlayer.NickName;
            }
            set
            {
                LocalPlayer.NickName = value;
            }
        }

        /// <summary>Server time in seconds; in offline mode, the local clock.</summary>
        public static double Time
        {
            get
            {
                if (offlineMode)
                {
                    // For example, 2500 elapsed milliseconds give 2.5 seconds.
                    return clock.ElapsedMilliseconds / 1000.0;
                }
                // The uint cast makes a negative millisecond count wrap upward; for example, -1
                // becomes 4294967295 and so 4294967.295 seconds.
                return (uint)NetworkingClient.LoadBalancingPeer.ServerTimeInMilliSeconds / 1000.0;
            }
        }

        public static BeamView[] BeamViewCollection
        {
            get
            {
                // A copy, so callers such as DestroyPlayerObjects can remove views from the
                // dictionary while they iterate.
                return views.Values.ToArray();
            }
        }

        public static int ViewCount
        {
            get
            {
                return views.Count;
            }
        }

        #endregion

        #region Connection and rooms

        /// <summary>
        /// Reading BeamHandler.Instance creates the handler, which dispatches and sends, when
        /// there is none.
        /// </summary>
        private static void CreateHandler()
        {
            // The local is unused; the property is read only for its side effect.
            BeamHandler handler = BeamHandler.Instance;
        }

        public static bool ConnectToMaster(string address, int port)
        {
            if (offlineMode)
            {
                // Offline mode already counts as connected, so a server connection is refused and
                // false is returned.
                Debug.LogWarning("ConnectToMaster is ignored in offline mode.");
                return false;
            }
            // The handler must exist before connecting, since it is what services the client.
            CreateHandler();
            // For example, host "host" and port 5055 become "host:5055".
            return NetworkingClient.ConnectToMaster(address + ":" + port);
        }

        public static void Disconnect()
        {
            if (!offlineMode)
            {
                NetworkingClient.Disconnect();
                return;
            }
            // Turning offline mode off leaves the local room and sets the state to Disconnected;
            // the disconnect callback is then raised by hand, as no server sends one.
            OfflineMode = false;
            NetworkingClient.CallDisconnected(DisconnectCause.DisconnectByClientLogic);
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, string[] expectedUsers = null)
        {
            if (offlineMode)
            {
                // Offline creation builds a local room with created set to true.
                return CreateOfflineRoom(roomName, roomOptions, true);
            }
            // Online rooms can only be created from the master server state; any other state is
            // logged and false is returned.
            if (NetworkClientState != ClientState.ConnectedToMasterServer)
            {
                Debug.LogError("CreateRoom failed: the client is " + NetworkClientState + ", not connected to the master server.");
                return false;
            }
            return NetworkingClient.OpCreateRoom(new EnterRoomParams { RoomName = roomName, RoomOptions = roomOptions, ExpectedUsers = expectedUsers });
        }

        public static bool JoinRoom(string roomName, string[] expectedUsers = null)
        {
            if (offlineMode)
            {
                // Offline, joining creates a fresh local room under the given name, only with
                // created set to false and without options.
                return CreateOfflineRoom(roomName, null, false);
            }
            if (NetworkClientState != ClientState.ConnectedToMasterServer)
            {
                Debug.LogError("JoinRoom failed: the client is " + NetworkClientState + ", not connected to the master server.");
                return false;
            }
            return NetworkingClient.OpJoinRoom(new EnterRoomParams { RoomName = roomName, ExpectedUsers = expectedUsers });
        }

        private static bool CreateOfflineRoom(string roomName, RoomOptions roomOptions, bool created)
        {
            // Both offline entry points fail while a room is already current.
            if (InRoom)
            {
                Debug.LogError("Already in a room.");
                return false;
            }
            Room room = new Room(roomName);
            if (roomOptions != null)
            {
                // Only the custom room properties of the options are applied; the room's other
                // options are not used offline.
                room.CustomProperties.MergeStringKeys(roomOptions.CustomRoomProperties);
            }
            // The local actor enters as number 1 and is also the master, so offline view IDs start
            // at 1001.
            room.MasterClientId = 1;
            NetworkingClient.EnterRoom(room, 1, created);
            return true;
        }

        public static bool LeaveRoom()
        {
            if (!InRoom)
            {
                return false;
            }
            // Offline there is no server to tell, so the room is left locally and true is
            // returned.
            if (offlineMode)
            {
                NetworkingClient.LeftRoom();
                return true;
            }
            // Online the result only reports whether the leave request was sent.
            return NetworkingClient.OpLeaveRoom();
        }

        /// <summary>Master only: asks the server to make player the master client.</summary>
        public static bool SetMasterClient(Player player)
        {
            if (offlineMode || !InRoom || player == null)
            {
                return false;
            }
            // Property 248 is set to the new master's actor number, with the current master ID
            // passed as the expected value, so the change depends on that ID still being current.
            return CurrentRoom.SetCustomProperties(new Hashtable { { (byte)248, player.ActorNumber } }, new Hashtable { { (byte)248, CurrentRoom.MasterClientId } });
        }

        /// <summary>Master only: tells player's client to disconnect.</summary>
        public static bool CloseConnection(Player player)
        {
            if (offlineMode || !IsMasterClient || player == null)
            {
                Debug.LogError("CloseConnection: only the master client of an online room can close connections.");
                return false;
            }
            // Sent to that one actor only; see the check in the CloseConnectionEvent case of
            // OnEvent.
            return RaiseEventInternal(CloseConnectionEvent, null, new RaiseEventOptions { TargetActors = new int[] { player.ActorNumber } });
        }

        public static void AddCallbackTarget(object target)
        {
            NetworkingClient.AddCallbackTarget(target);
        }

        public static void RemoveCallbackTarget(object target)
        {
            NetworkingClient.RemoveCallbackTarget(target);
        }

        #endregion

        #region Scenes

        /// <summary>Pauses the message queue until NewSceneLoaded, then loads the scene.</summary>
        public static void LoadLevel(int levelNumber)
        {
            // The queue is paused before the load so incoming messages wait instead of being
            // dispatched during the scene change.
            IsMessageQueueRunning = false;
            loadingLevelAndPausedNetwork = true;
            SceneManager.LoadScene(levelNumber);
        }

        public static void NewSceneLoaded()
        {
            // Only a pause started by LoadLevel or LoadLevelIfSynced is lifted; a queue paused by
            // other code stays paused.
            if (loadingLevelAndPausedNetwork)
            {
                loadingLevelAndPausedNetwork = false;
                IsMessageQueueRunning = true;
            }
        }

        /// <summary>With AutomaticallySyncScene, the master publishes its scene for the others.</summary>
        public static void SetLevelInPropsIfSynced(object levelId)
        {
            // Only the master client, while in a room and with syncing on, publishes the scene.
            if (!AutomaticallySyncScene || !IsMasterClient || !InRoom)
            {
                return;
            }
            CurrentRoom.SetCustomProperties(new Hashtable { { CurrentSceneProperty, levelId } });
        }

        /// <summary>With AutomaticallySyncScene, loads the scene the master published.</summary>
        public static void LoadLevelIfSynced()
        {
            // The master skips this, as it published the scene itself.
            if (!AutomaticallySyncScene || IsMasterClient || !InRoom)
            {
                return;
            }
            // Nothing is loaded if the value is missing, not a string, or the scene already
            // active.
            if (CurrentRoom.CustomProperties[CurrentSceneProperty] is string scene && scene != SceneManagerHelper.ActiveSceneName)
            {
                // Pauses the queue the same way LoadLevel does, so NewSceneLoaded resumes it.
                IsMessageQueueRunning = false;
                loadingLevelAndPausedNetwork = true;
                SceneManager.LoadScene(scene);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Sends an event to the room. In offline mode an event for all (or for the local actor)
        /// is delivered at once to the local callbacks.
        /// </summary>
        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            // Not being in a room fails even offline.
            if (!InRoom)
            {
                Debug.LogError("RaiseEvent(" + eventCode + ") failed: not in a room.");
                return false;
            }
            if (!offlineMode)
            {
                // Online the call goes straight to the peer, which handles targets and caching.
                return NetworkingClient.LoadBalancingPeer.OpRaiseEvent(eventCode, eventContent, raiseEventOptions, sendOptions);
            }

            // Null options fall back to RaiseEventOptions.Default for the offline delivery check.
            RaiseEventOptions options = raiseEventOptions ?? RaiseEventOptions.Default;
            // TargetActors wins when set, for example { 1 } reaches the local actor 1 and { 2 }
            // does not; otherwise every receiver group but Others includes this client.
            bool toLocal = options.TargetActors != null ? options.TargetActors.Contains(LocalPlayer.ActorNumber) : options.Receivers != ReceiverGroup.Others;
            // Cache-removal requests carry a filter rather than an event, so they are never
            // delivered locally.
            if (toLocal && options.CachingOption != EventCaching.RemoveFromRoomCache && options.CachingOption != EventCaching.RemoveFromRoomCacheForActorsLeft)
            {
                // The event is built by hand with the code under key 244, the content under 245
                // and the local actor as sender under 254, and goes through the normal dispatch,
                // so OnEvent and other listeners see it.
                NetworkingClient.OnEvent(new EventData(new Dictionary<byte, object> { { (byte)244, eventCode }, { (byte)245, eventContent }, { (byte)254, LocalPlayer.ActorNumber } }));
            }
            // Offline, true is returned whether or not the event was delivered locally.
            return true;
        }

        private static bool RaiseEventInternal(byte eventCode, object content, RaiseEventOptions options)
        {
            // Network-object events are never sent offline, and are not delivered locally either;
            // callers carry out the local part themselves.
            if (offlineMode || !InRoom)
            {
                return false;
            }
            // These internal events are always sent reliably.
            return NetworkingClient.LoadBalancingPeer.OpRaiseEvent(eventCode, content, options, SendOptions.SendReliable);
        }

        private static void RemoveFromRoomCache(byte eventCode, Hashtable filter)
        {
            // The filter table is sent as the event content, so cached events of that code whose
            // content matches the filter are removed.
            RaiseEventInternal(eventCode, filter, new RaiseEventOptions { CachingOption = EventCaching.RemoveFromRoomCache });
        }

        private static void OnEvent(EventData eventData)
        {
            // Codes not listed here are ignored by this method.
            switch (eventData.Code)
            {
                case RpcEvent:
                    ReceiveRpc((Hashtable)eventData.CustomData);
                    break;
                case SendSerializeEvent:
                    // Each entry is { viewId, float[] state }; views not present here are skipped.
                    foreach (object[] state in (object[])eventData.CustomData)
                    {
                        BeamView view = BeamView.Find((int)state[0]);
                        // A view this client owns is never overwritten by incoming states.
                        if (view != null && !view.IsMine && view.Synchronization != ViewSynchronization.Off)
                        {
                            view.DeserializeTransform((float[])state[1]);
                        }
                    }
                    break;
                case InstantiationEvent:
                    // The sender's actor number is recorded as the creator of every view of the
                    // new object.
                    ReceiveInstantiation((Hashtable)eventData.CustomData, eventData.Sender);
                    break;
                case DestroyEvent:
                    // Key 0 holds the instantiation ID, so this finds the first view, and the
                    // object it sits on is removed.
                    BeamView destroyed = BeamView.Find((int)((Hashtable)eventData.CustomData)[KeyViewId]);
                    if (destroyed != null)
                    {
                        DestroyLocal(destroyed.gameObject);
                    }
                    break;
                case CloseConnectionEvent:
                    // Only a request from the current master client disconnects this client.
                    if (MasterClient != null && eventData.Sender == MasterClient.ActorNumber)
                    {
                        Disconnect();
                    }
                    break;
                case OwnershipRequestEvent:
                    int[] request = (int[])eventData.CustomData;
                    BeamView requested = BeamView.Find(request[0]);
                    // The request reaches every client, but only the owner of a view set to
                    // Request passes it to the callbacks.
                    if (requested != null && requested.IsMine && requested.OwnershipTransfer == OwnershipOption.Request)
                    {
                        Player requester = CurrentRoom.GetPlayer(request[1]);
                        // Targets are refreshed, then copied with ToArray, so a callback can add
                        // or remove targets during the loop.
                        NetworkingClient.UpdateCallbackTargets();
                        foreach (IBeamOwnershipCallbacks target in NetworkingClient.OwnershipCallbackTargets.ToArray())
                        {
                            target.OnOwnershipRequest(requested, requester);
                        }
                    }
                    break;
                case OwnershipTransferEvent:
                case OwnershipUpdateEvent:
                    int[] pairs = (int[])eventData.CustomData;
                    // The loop takes pairs and ignores a trailing odd value; for example, { 1001,
                    // 2, 1002, 3 } gives view 1001 to actor 2 and view 1002 to actor 3.
                    for (int i = 0; i + 1 < pairs.Length; i += 2)
                    {
                        BeamView view = BeamView.Find(pairs[i]);
                        if (view != null)
                        {
                            // Views not found here are skipped; the raw actor number is passed as
                            // well as the player found for it.
                            view.SetOwnerInternal(CurrentRoom.GetPlayer(pairs[i + 1]), pairs[i + 1]);
                        }
                    }
                    break;
            }
        }

        #endregion

        #region Views and ownership

        internal static void RegisterView(BeamView view)
        {
            BeamView existing;
            // On a clash the view already registered keeps the ID and the new one is not
            // registered; registering the same view again, or over a destroyed one, goes through.
            if (views.TryGetValue(view.ViewID, out existing) && existing != view && existing != null)
            {
                Debug.LogError("View ID " + view.ViewID + " is already used by " + existing.name + ".");
                return;
            }
            views[view.ViewID] = view;
        }

        internal static void RemoveView(BeamView view)
        {
            BeamView existing;
            // The cast makes this a reference comparison, so a destroyed view still matches
            // itself, and another view holding the same ID is left in place.
            if (views.TryGetValue(view.ViewID, out existing) && (object)existing == view)
            {
                views.Remove(view.ViewID);
            }
        }

        internal static BeamView GetView(int viewID)
        {
            BeamView view;
            // Returns null for an unknown ID.
            views.TryGetValue(viewID, out view);
            return view;
        }

        /// <summary>
        /// Sends the new owner to everyone; each client, this one included, applies it when the
        /// event comes back. Offline it applies at once.
        /// </summary>
        internal static void TransferOwnership(BeamView view, Player newOwner)
        {
            // A null owner is sent as actor number 0.
            int ownerId = newOwner == null ? 0 : newOwner.ActorNumber;
            if (offlineMode)
            {
                // Offline no event can come back, so the owner is applied here directly.
                view.SetOwnerInternal(newOwner, ownerId);
                return;
            }
            // The event goes to all, this client included, and that echo is what applies the
            // change here.
            RaiseEventInternal(OwnershipTransferEvent, new int[] { view.ViewID, ownerId }, new RaiseEventOptions { Receivers = ReceiverGroup.All });
        }

        /// <summary>
        /// Takeover changes the owner to the local player directly; Request asks the client that
        /// controls the view, whose IBeamOwnershipCallbacks decide.
        /// </summary>
        internal static void RequestOwnership(BeamView view)
        {
            // Only Takeover and Request do anything; for any other option the call has no effect.
            if (view.OwnershipTransfer == OwnershipOption.Takeover)
            {
                TransferOwnership(view, LocalPlayer);
            }
            else if (view.OwnershipTransfer == OwnershipOption.Request)
            {
                // Every client receives the request, but only the view's owner acts on it in
                // OnEvent.
                RaiseEventInternal(OwnershipRequestEvent, new int[] { view.ViewID, LocalPlayer.ActorNumber }, new RaiseEventOptions { Receivers = ReceiverGroup.All });
            }
        }

        internal static void CallOwnershipTransfered(BeamView view, Player previousOwner)
        {
            NetworkingClient.UpdateCallbackTargets();
            // The targets are refreshed and copied, so callbacks may add or remove targets while
            // being notified.
            foreach (IBeamOwnershipCallbacks target in NetworkingClient.OwnershipCallbackTargets.ToArray())
            {
                target.OnOwnershipTransfered(view, previousOwner);
            }
        }

        /// <summary>
        /// Sends viewID, owner pairs to all others (targetActor -1) or to one actor.
        /// </summary>
        public static void OwnershipUpdate(int[] viewOwnerPairs, int targetActor)
        {
            RaiseEventOptions options = new RaiseEventOptions();
            // Any value other than -1 is treated as one target actor number.
            if (targetActor != -1)
            {
                options.TargetActors = new int[] { targetActor };
            }
            RaiseEventInternal(OwnershipUpdateEvent, viewOwnerPairs, options);
        }

        /// <summary>
        /// Sends the transforms of the views this client controls (all of them after a player
        /// entered, otherwise those that changed) to the others.
        /// </summary>
        public static void RunViewUpdate()
        {
            // Offline, outside a room or alone in the room, nothing is sent.
            if (offlineMode || !InRoom || CurrentRoom.PlayerCount < 2)
            {
                return;
            }
            List<object> states = new List<object>();
            foreach (BeamView view in views.Values)
            {
                // Only views that are owned here and synchronized are sent, and destroyed entries
                // are skipped.
                if (view != null && view.Synchronization != ViewSynchronization.Off && view.IsMine)
                {
                    float[] state = view.SerializeTransform();
                    // A null state leaves the view out of this update.
                    if (state != null)
                    {
                        states.Add(new object[] { view.ViewID, state });
                    }
                }
            }
            // When no view produced a state, no event is sent.
            if (states.Count > 0)
            {
                // Sent uncached with default options.
                RaiseEventInternal(SendSerializeEvent, states.ToArray(), null);
            }
        }

        /// <summary>Makes the next RunViewUpdate send every view, for the player who entered.</summary>
        internal static void PlayerEntered()
        {
            foreach (BeamView view in views.Values)
            {
                view.ResetSerializedState();
            }
        }

        #endregion

        #region Instantiate and Destroy

        /// <summary>
        /// Creates the prefab from the pool, gives its views new IDs owned by the local player and
        /// tells the others (and later joiners, through the room cache) to create it too.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            if (!InRoom)
            {
                Debug.LogError("Instantiate(" + prefabName + ") failed: not in a room.");
                return null;
            }
            // The pool can return null, and then nothing is sent.
            GameObject instance = PrefabPool.Instantiate(prefabName, position, rotation);
            if (instance == null)
            {
                return null;
            }
            // Inactive children count too, and their order fixes which view gets which ID, both
            // here and on receiving clients.
            BeamView[] instanceViews = instance.GetComponentsInChildren<BeamView>(true);
            if (instanceViews.Length == 0)
            {
                Debug.LogError("Instantiate(" + prefabName + ") failed: the prefab has no BeamView.");
                // An object without views is handed back to the pool, not kept as a local-only
                // object.
                PrefabPool.Destroy(instance);
                return null;
            }
            int[] viewIds = new int[instanceViews.Length];
            for (int i = 0; i < viewIds.Length; i++)
            {
                // One new ID per view, all for the local actor number.
                viewIds[i] = AllocateViewID(LocalPlayer.ActorNumber);
            }
            SetUpInstance(instanceViews, viewIds, LocalPlayer.ActorNumber);

            Hashtable content = new Hashtable
            {
                { KeyViewId, viewIds[0] },
                { KeyPrefab, prefabName },
                { KeyPosition, position.ToFA() },
                { KeyRotation, rotation.ToFA() },
                { KeyViewIds, viewIds }
            };
            // Offline this sends nothing, and the object still exists locally.
            RaiseEventInternal(InstantiationEvent, content, new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache });

            // Activation comes after the IDs are set, so anything that runs on activation already
            // sees them.
            instance.SetActive(true);
            return instance;
        }

        private static void ReceiveInstantiation(Hashtable content, int creator)
        {
            int[] viewIds = (int[])content[KeyViewIds];
            // If the first view ID is already present, the object exists here, so a repeated or
            // replayed event creates no duplicate.
            if (BeamView.Find(viewIds[0]) != null)
            {
                return;
            }
            string prefabName = (string)content[KeyPrefab];
            // The object is created at the sender's position and rotation.
            GameObject instance = PrefabPool.Instantiate(prefabName, ((float[])content[KeyPosition]).ToV3(), ((float[])content[KeyRotation]).ToQ());
            if (instance == null)
            {
                return;
            }
            BeamView[] instanceViews = instance.GetComponentsInChildren<BeamView>(true);
            // The prefab here must have as many views as IDs were sent, or the object is handed
            // back to the pool.
            if (instanceViews.Length != viewIds.Length)
            {
                Debug.LogError("Instantiation of " + prefabName + " has " + viewIds.Length + " view IDs for " + instanceViews.Length + " views.");
                PrefabPool.Destroy(instance);
                return;
            }
            SetUpInstance(instanceViews, viewIds, creator);
            instance.SetActive(true);
        }

        private static void SetUpInstance(BeamView[] instanceViews, int[] viewIds, int creator)
        {
            for (int i = 0; i < instanceViews.Length; i++)
            {
                instanceViews[i].ViewID = viewIds[i];
                // Every view shares the first view's ID as InstantiationId, so the first view is
                // the only one where InstantiationId equals ViewID.
                instanceViews[i].InstantiationId = viewIds[0];
                instanceViews[i].SetCreator(creator);
            }
        }

        /// <summary>View IDs are actorNumber * 1000 + n, with n counting up from 1.</summary>
        private static int AllocateViewID(int actorNumber)
        {
            // At most 999 sub-IDs are tried, so the search ends even when all are taken.
            for (int n = 1; n < 1000; n++)
            {
                // The sub-ID cycles through 1 to 999: for actor 2, a last value of 0 gives 2001,
                // and a last value of 999 wraps to 1, giving 2001 again.
                lastUsedViewSubId = lastUsedViewSubId % 999 + 1;
                int id = actorNumber * 1000 + lastUsedViewSubId;
                // IDs still registered are skipped, so a wrapped counter does not reuse a live ID.
                if (!views.ContainsKey(id))
                {
                    return id;
                }
            }
            // Reached only when all 999 IDs of this actor are in use.
            throw new InvalidOperationException("No free view ID left for actor " + actorNumber + ".");
        }

        /// <summary>
        /// Destroys an object made by Instantiate, for everyone, and removes its instantiation and
        /// buffered RPCs from the room cache. Only its owner or the master client may do so.
        /// </summary>
        public static void Destroy(GameObject targetGo)
        {
            // The view is looked up on targetGo only, not on its children; an InstantiationId of 0
            // marks a view not made by Instantiate.
            BeamView view = targetGo == null ? null : targetGo.GetComponent<BeamView>();
            if (view == null || view.InstantiationId == 0)
            {
                Debug.LogError("Destroy failed: " + targetGo + " was not made by BeamNetwork.Instantiate.");
                return;
            }
            // Offline or outside a room, no rights are checked and nothing is sent; the object is
            // only removed locally.
            if (InRoom && !offlineMode)
            {
                if (!view.IsMine && !IsMasterClient)
                {
                    Debug.LogError("Destroy failed: " + targetGo.name + " is neither owned by this client nor is this the master client.");
                    return;
                }
                // Other clients are told to destroy the object; this event itself is not cached.
                RaiseEventInternal(DestroyEvent, new Hashtable { { KeyViewId, view.InstantiationId } }, null);
                // Removing the cached instantiation keeps later joiners from creating the object.
                RemoveFromRoomCache(InstantiationEvent, new Hashtable { { KeyViewId, view.InstantiationId } });
                // Buffered RPCs are cached under each view's own ID, so they are removed per view.
                foreach (BeamView child in targetGo.GetComponentsInChildren<BeamView>(true))
                {
                    RemoveFromRoomCache(RpcEvent, new Hashtable { { KeyViewId, child.ViewID } });
                }
            }
            // The local copy is always removed, even when nothing was sent.
            DestroyLocal(targetGo);
        }

        private static void DestroyLocal(GameObject instance)
        {
            // Views are removed from the registry first, which frees their IDs for AllocateViewID.
            foreach (BeamView view in instance.GetComponentsInChildren<BeamView>(true))
            {
                RemoveView(view);
            }
            PrefabPool.Destroy(instance);
        }

        /// <summary>Destroys, here only, the objects that a player who left had instantiated.</summary>
        internal static void DestroyPlayerObjects(int actorNumber)
        {
            foreach (BeamView view in BeamViewCollection)
            {
                // Only first views, where InstantiationId equals ViewID, of objects this actor
                // created are chosen, so each object is destroyed once.
                if (view != null && view.InstantiationId == view.ViewID && view.CreatorActorNr == actorNumber)
                {
                    DestroyLocal(view.gameObject);
                }
            }
        }

        /// <summary>
        /// After leaving a room: optionally destroys every instantiated object, and restarts the
        /// view ID count.
        /// </summary>
        public static void LocalCleanupAnythingInstantiated(bool destroyInstantiatedGameObjects)
        {
            if (destroyInstantiatedGameObjects)
            {
                foreach (BeamView view in BeamViewCollection)
                {
                    // The same test as in DestroyPlayerObjects, without regard to the creator.
                    if (view != null && view.InstantiationId == view.ViewID)
                    {
                        DestroyLocal(view.gameObject);
                    }
                }
            }
            // Resetting the counter makes the next allocation start at sub-ID 1.
            lastUsedViewSubId = 0;
        }

        #endregion

        #region RPC

        /// <summary>
        /// Calls method on the view's components for the target group, or for one player when
        /// targetPlayer is set. Calls meant for this client run at once; the buffered forms stay in
        /// the room cache for later joiners.
        /// </summary>
        internal static void RPC(BeamView view, string methodName, RpcTarget target, Player targetPlayer, object[] parameters)
        {
            Hashtable content = new Hashtable
            {
                { KeyViewId, view.ViewID },
                { KeyMethod, methodName },
                { KeyArguments, parameters }
            };

            // A set targetPlayer overrides target and is never buffered.
            if (targetPlayer != null)
            {
                if (targetPlayer.IsLocal)
                {
                    // A call to the local player runs directly, without any event.
                    ExecuteRpc(view, methodName, parameters);
                }
                else
                {
                    RaiseEventInternal(RpcEvent, content, new RaiseEventOptions { TargetActors = new int[] { targetPlayer.ActorNumber } });
                }
                return;
            }

            // Only the buffered targets add the event to the room cache.
            bool buffered = target == RpcTarget.AllBuffered || target == RpcTarget.OthersBuffered;
            // The event goes out with default receivers; offline nothing is sent, so only the
            // local call below happens.
            RaiseEventInternal(RpcEvent, content, new RaiseEventOptions { CachingOption = buffered ? EventCaching.AddToRoomCache : EventCaching.DoNotCache });
            // For All and AllBuffered this client runs the method directly rather than through an
            // event echo.
            if (target == RpcTarget.All || target == RpcTarget.AllBuffered)
            {
                ExecuteRpc(view, methodName, parameters);
            }
        }

        private static void ReceiveRpc(Hashtable content)
        {
            int viewId = (int)content[KeyViewId];
            string methodName = (string)content[KeyMethod];
            // An RPC for a view not present here is logged and dropped.
            BeamView view = BeamView.Find(viewId);
            if (view == null)
            {
                Debug.LogWarning("Received RPC " + methodName + " for view " + viewId + ", which does not exist here.");
                return;
            }
            ExecuteRpc(view, methodName, (object[])content[KeyArguments]);
        }

        /// <summary>
        /// Invokes, on every component of the view's GameObject, the [BeamRPC] method of that name
        /// (public or not, inherited included) whose parameters fit the arguments.
        /// </summary>
        private static void ExecuteRpc(BeamView view, string methodName, object[] parameters)
        {
            // Null parameters become an empty array, so only parameterless methods match.
            object[] arguments = parameters ?? new object[0];
            bool found = false;
            // Every component holding a matching method is invoked, not just the first.
            foreach (MonoBehaviour component in view.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = FindRpcMethod(component.GetType(), methodName, arguments);
                if (method == null)
                {
                    continue;
                }
                found = true;
                // An exception thrown inside one method is logged and the remaining components
                // still run.
                try
                {
                    method.Invoke(component, arguments);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError("RPC " + methodName + " on " + view.name + " threw: " + e.InnerException);
                }
            }
            // A single error covers the case where no component had a method with that name and
            // fitting arguments.
            if (!found)
            {
                Debug.LogError("RPC " + methodName + " with " + arguments.Length + " matching arguments was not found on " + view.name + " (view " + view.ViewID + ").");
            }
        }

        private static MethodInfo FindRpcMethod(Type type, string methodName, object[] arguments)
        {
            // The search walks from the component's type up through its base types and stops
            // before MonoBehaviour, so methods declared on MonoBehaviour and above are never
            // found.
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // The first method found wins, with more derived types searched first;
                    // overloads are told apart only by whether the arguments fit.
                    if (method.Name == methodName && method.IsDefined(typeof(BeamRPC), true) && ArgumentsFit(method.GetParameters(), arguments))
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        private static bool ArgumentsFit(ParameterInfo[] parameters, object[] arguments)
        {
            // The counts must match exactly, so optional and params parameters get no special
            // handling.
            if (parameters.Length != arguments.Length)
            {
                return false;
            }
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                // A null argument fits reference types and Nullable types; a non-null one must
                // already be of the parameter type, so a boxed int fits an int parameter but not a
                // long one.
                if (arguments[i] == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null : !type.IsInstanceOfType(arguments[i]))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
