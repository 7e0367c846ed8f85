/*
 * Runs the client's network loop from a single scene component and reacts to room events.
 * Depending on the time scale, FixedUpdate or LateUpdate drains incoming messages. LateUpdate then
 * runs view synchronization at the serialization rate and flushes outgoing commands at the send
 * rate, with at most MaxDatagrams calls per flush. Room callbacks are registered in OnEnable and
 * rebuild each BeamView's controller cache. When this client is master, they also send the views
 * whose owner differs from their creator, so other clients agree on ownership. A shared int list
 * is reused to build that payload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BeamNetworking;
using System;
using System.Linq;
using UnityEngine.SceneManagement;

namespace BeamNetworking
{
    public class BeamHandler : ConnectionHandler, IInRoomCallbacks, IMatchmakingCallbacks
    {
        /// <summary>
        /// Backing field, set by Awake or lazily by the Instance getter.
        /// </summary>
        private static BeamHandler instance;
        /// <summary>
        /// Resolves the singleton lazily: first any BeamHandler already in the scene, otherwise a
        /// new GameObject named NetworkHandler carrying one. Reading this property can therefore
        /// create an object.
        /// </summary>
        public static BeamHandler Instance
        {
            get {
                if (instance == null)
                {
                    instance = FindObjectOfType<BeamHandler>();

                    if (instance == null)
                    {
                        GameObject handlerObject = new GameObject();
                        handlerObject.name = "NetworkHandler";
                        instance = handlerObject.AddComponent<BeamHandler>();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Maximum amount of datagrams to send per frame.
        /// </summary>
        public static int MaxDatagrams = 10;

        /// <summary>
        /// Set to true to force a send immediately, regardless of SendRate.
        /// </summary>
        public static bool SendAsap;

        protected internal int UpdateInterval; // time [ms] between consecutive SendOutgoingCommands calls
        protected internal int UpdateIntervalOnSerialize; // time [ms] between consecutive RunViewUpdate calls (sending syncs, etc)
        /// <summary>
        /// Deadlines in milliseconds since startup. A value of zero makes the next LateUpdate act
        /// at once.
        /// </summary>
        private int nextSendTickCount = 0;
        private int nextSendTickCountOnSerialize = 0;

        /// <summary>
        /// Shortens each serialization interval by 8 ms. At a serialization rate of 10, the next
        /// RunViewUpdate is due 100 - 8 = 92 ms later, so a frame landing just under 100 ms after
        /// the last update still triggers it.
        /// </summary>
        private const int SerializeRateFrameCorrection = 8;

        /// <summary>
        /// Scratch list reused by the join callbacks to build flat viewID, owner payloads. It is
        /// cleared before each use.
        /// </summary>
        protected List<int> reusableIntList = new List<int>();

        protected override void Awake()
        {
            // Keeps the first instance. A later duplicate removes only this component, not its
            // GameObject.
            if (instance == null || this == instance)
            {
                instance = this;

                base.Awake();
            }
            else
            {
                Destroy(this);
            }
        }

        protected virtual void OnEnable()
        {
            // A duplicate destroyed in Awake can still receive OnEnable in the same frame, because
            // Unity defers Destroy. This check stops such a duplicate from taking the client or
            // registering callbacks.
            if (Instance != this)
            {
                Debug.LogError("BeamHandler is a singleton but there are multiple instances. this != Instance.");
                return;
            }

            this.Client = BeamNetwork.NetworkingClient;

            // Integer milliseconds: a SendRate of 30 gives 1000 / 30 = 33 ms. A rate of 0 throws
            // DivideByZeroException here.
            this.UpdateInterval = 1000 / BeamNetwork.SendRate;
            this.UpdateIntervalOnSerialize = 1000 / BeamNetwork.SerializationRate;

            // Registers for the room and matchmaking callbacks below. OnDisable removes the
            // registration before base cleanup runs.
            BeamNetwork.AddCallbackTarget(this);

            this.StartFallbackSendAckThread();
        }

        protected void Start()
        {
            // Every scene load notifies BeamNetwork, whatever the load mode.
            SceneManager.sceneLoaded += (scene, loadingMode) =>
            {
                BeamNetwork.NewSceneLoaded();
            };
        }

        protected override void OnDisable()
        {
            BeamNetwork.RemoveCallbackTarget(this);

            base.OnDisable();
        }

        protected void FixedUpdate()
        {
            // Exactly one of FixedUpdate and LateUpdate dispatches, chosen by this threshold.
            // FixedUpdate is used only while time runs fast enough, because at a time scale near
            // zero FixedUpdate may not run in a frame at all.
            if (Time.timeScale > BeamNetwork.MinimalTimeScaleToDispatchInFixedUpdate)
            {
                this.Dispatch();
            }
        }

        protected void LateUpdate()
        {
            // Dispatch() is called here when the time scale is too low for FixedUpdate to do it
            if(Time.timeScale <= BeamNetwork.MinimalTimeScaleToDispatchInFixedUpdate)
            {
                this.Dispatch();
            }

            int currentMsSinceStart = (int)(Time.realtimeSinceStartup * 1000); // avoiding Environment.TickCount, which could be negative on long-running platforms

            // View sync needs both a running message queue and its own deadline. Zeroing
            // nextSendTickCount afterwards makes the flush below send the new sync data in this
            // same frame.
            if (BeamNetwork.IsMessageQueueRunning && currentMsSinceStart > this.nextSendTickCountOnSerialize)
            {
                BeamNetwork.RunViewUpdate();
                this.nextSendTickCountOnSerialize = currentMsSinceStart + this.UpdateIntervalOnSerialize - SerializeRateFrameCorrection;
                this.nextSendTickCount = 0;         // immediately send when synchronization code was running
            }


            // Time is read again so that the next send deadline is measured from after view
            // synchronization ran.
            currentMsSinceStart = (int)(Time.realtimeSinceStartup * 1000);
            if (SendAsap || currentMsSinceStart > this.nextSendTickCount)
            {
                // SendAsap is cleared on use, so setting it once forces exactly one flush.
                SendAsap = false;
                bool doSend = true;
                int sendCounter = 0;
                // Keeps calling SendOutgoingCommands while it returns true. The loop stops early
                // if the queue is paused, and it stops after MaxDatagrams calls (10 by default).
                // Anything left waits until the next send time.
                while (BeamNetwork.IsMessageQueueRunning && doSend && sendCounter < MaxDatagrams)
                {
                    // Send all outgoing commands
                    doSend = BeamNetwork.NetworkingClient.LoadBalancingPeer.SendOutgoingCommands();
                    sendCounter++;
                }

                // The next flush is due one UpdateInterval after this one, unless SendAsap or a
                // view update brings it forward.
                this.nextSendTickCount = currentMsSinceStart + this.UpdateInterval;
            }
        }

        /// <summary>Dispatches incoming network messages for the BeamNetwork</summary>
        protected void Dispatch()
        {
            if (BeamNetwork.NetworkingClient == null)
            {
                Debug.LogError("NetworkPeer broke!");
                return;
            }

            // Nothing is dispatched before a connection exists or after disconnecting.
            if (BeamNetwork.NetworkClientState == ClientState.PeerCreated || BeamNetwork.NetworkClientState == ClientState.Disconnected)
            {
                return;
            }



            // Dispatch all incoming commands
            bool doDispatch = true;
            // Drains every queued incoming command with no per-frame cap, unlike sending. Pausing
            // the message queue from inside a dispatched callback stops the loop partway.
            while (BeamNetwork.IsMessageQueueRunning && doDispatch)
            {
                // DispatchIncomingCommands() returns true of it found any command to dispatch (event, result or state change)
                doDispatch = BeamNetwork.NetworkingClient.LoadBalancingPeer.DispatchIncomingCommands();
            }
        }

        /// <summary>
        /// Called when this client created a room and entered it.
        /// </summary>
        public void OnCreatedRoom()
        {
            // Hands the active scene's name to BeamNetwork as soon as this client has created the
            // room.
            BeamNetwork.SetLevelInPropsIfSynced(SceneManagerHelper.ActiveSceneName);
        }

        /// <summary>
        /// When a room's custom properties are changed.
        /// </summary>
        public void OnRoomPropertiesUpdate(System.Collections.Hashtable propertiesThatChanged)
        {
            // Any room property change triggers the level-sync check, whichever keys changed.
            BeamNetwork.LoadLevelIfSynced();
        }

        public void OnPlayerPropertiesUpdate(Player targetPlayer, System.Collections.Hashtable changedProps)
        {
        }

        /// <summary>
        /// Called after switching to a new MasterClient.
        /// </summary>
        public void OnMasterClientSwitched(Player newMasterClient)
        {
            // for all BeamView in the game, get controller again, or reset ownership.
            foreach (var bv in BeamNetwork.BeamViewCollection)
            {
                // Every view recomputes its controller under the new master.
                bv.RebuildControllerCache();
            }
        }

        /// <summary>Called when the server sent the response to a OpCreate call and GameObject.CreateRoom failed.</summary>
        public void OnCreateRoomFailed(short returnCode, string message)
        {
        }

        /// <summary>Called when the server sent the response to a OpJoin op and GameObject.enterRoom failed.</summary>
        public void OnJoinRoomFailed(short returnCode, string message)
        {
        }

        /// <summary>Called when the local user/client entered a room.</summary>
        public void OnJoinedRoom()
        {
            // With no views, nothing is rebuilt and no ownership message is sent.
            if (BeamNetwork.ViewCount == 0)
            {
                return;
            }

            BeamView[] views = BeamNetwork.BeamViewCollection;
            // Ownership is reported only by the master, and only when another player is in the
            // room to receive it.
            bool amMasterClientWithOthers = BeamNetwork.IsMasterClient && BeamNetwork.CurrentRoom.PlayerCount > 1;

            if (amMasterClientWithOthers)
            {
                this.reusableIntList.Clear();
            }

            foreach (var view in views)
            {
                int owner = view.OwnerActorNr;
                int creator = view.CreatorActorNr;

                if (BeamNetwork.IsMasterClient)
                {
                    // Only the master client rebuilds controller caches when it joins.
                    view.RebuildControllerCache();
                }

                // Views whose owner still equals their creator are left out. Each remaining view
                // adds two ints, so view 1001 owned by 3 and view 2002 owned by 5 give [1001, 3,
                // 2002, 5].
                if (amMasterClientWithOthers && owner != creator)
                {
                    this.reusableIntList.Add(view.ViewID);
                    this.reusableIntList.Add(owner);
                }
            }

            if (amMasterClientWithOthers && this.reusableIntList.Count > 0)
            {
                // Sent only when at least one pair was found. It passes -1 where
                // OnPlayerEnteredRoom passes the new player's actor number.
                BeamNetwork.OwnershipUpdate(this.reusableIntList.ToArray(), -1);
            }
        }

        /// <summary>Called when the local user/client left a room.</summary>
        /// <remarks>
        /// When leaving a room, Beam returns you back to the Master Server.
        /// Similar to OnConnectedToMaster, you can now call JoinLobby or JoinRandomRoom.
        /// </remarks>
        public void OnLeftRoom()
        {
            // when players join a room, they send each other which object they instantiated.
            // when a local players leaves, it should cleanup the list, in case it joins a different room.
            BeamNetwork.LocalCleanupAnythingInstantiated(destroyInstantiatedGameObjects: true);
        }

        /// <summary>
        /// Called when a remote player entered the room. This Player is already added to the playerlist.
        /// </summary>
        /// <remarks>
        /// If your game starts with a certain number of players, this callback can be useful to check the
        /// Room.playerCount and find out if you can start.
        /// </remarks>
        public void OnPlayerEnteredRoom(Player newPlayer)
        {
            // masterClient tells the others that joining player owns the GO.
            // doing it only now gives other players the chance to be fully initialized

            bool isMasterClient = newPlayer.IsMasterClient;
            bool wasMasterClient = BeamNetwork.IsMasterClient; // check if we were master client (server) BEFORE new player joined
            // Continues only if the newcomer is master or this client was master before the join.
            // A plain client seeing another plain client arrive does nothing.
            if (!isMasterClient && !wasMasterClient)
            {
                return; // since non-masterClients don't get a list of all GOs nor do they buffer (in this version), we just stop here.
            }

            BeamView[] views = BeamNetwork.BeamViewCollection;

            if (wasMasterClient)
            {
                // check the list of instantiated per player
                this.reusableIntList.Clear();
            }

            foreach (var view in views)
            {
                // Every view's controller cache is rebuilt, whether this client was master or the
                // newcomer is.
                view.RebuildControllerCache();

                if (wasMasterClient)
                {
                    // check the list of instantiated per player
                    int owner = view.OwnerActorNr;
                    int creator = view.CreatorActorNr;
                    // Uses the same owner-differs-from-creator filter as OnJoinedRoom and produces
                    // flat viewID, owner pairs.
                    if(owner != creator)
                    {
                        this.reusableIntList.Add(view.ViewID);
                        this.reusableIntList.Add(owner);
                    }
                }
                else if (isMasterClient)
                {
                    // When the newcomer is master and this client was not, each view's ownership
                    // is reset instead of being reported.
                    view.ResetOwnership();
                }
            }

            if (wasMasterClient)
            {
                // Sent even when the list is empty, passing the new player's actor number.
                BeamNetwork.OwnershipUpdate(this.reusableIntList.ToArray(), newPlayer.ActorNumber);
            }
        }

        /// <summary>
        /// Called when a remote player left the room. This Player is already removed from the playerlist.
        /// </summary>
        public void OnPlayerLeftRoom(Player otherPlayer)
        {
            BeamView[] views = BeamNetwork.BeamViewCollection;
            int leavingPlayerId = otherPlayer.ActorNumber;

            // remove GOs that are owned by leavingPlayerId
            bool autoCleanup = BeamNetwork.CurrentRoom.AutoCleanUp;
            foreach (BeamView view in views)
            {
                // With the room's AutoCleanUp on, views the leaver created are skipped and keep
                // their owner fields.
                if (autoCleanup && view.CreatorActorNr == leavingPlayerId)
                {
                    continue;
                }

                // Any other view the leaver owned or controlled is cleared to no owner. For
                // example, with AutoCleanUp on and actor 4 leaving, a view created by 2 but owned
                // by 4 is cleared, while a view created by 4 is skipped.
                if (view.OwnerActorNr == leavingPlayerId || view.ControllerActorNr == leavingPlayerId)
                {
                    view.SetOwnerInternal(null, 0);
                }
            }
        }
    }
}
