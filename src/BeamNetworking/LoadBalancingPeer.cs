/*
 * Builds byte-keyed parameter dictionaries for creating, joining and leaving rooms, setting
 * properties, authenticating and raising events. Each dictionary is passed to the inherited
 * SendOperation along with a code from OperationCode. Each method returns whatever SendOperation
 * returns, or false when a property method rejects its input before sending. Room creation and
 * joining share RoomOptionsToOpParameters for the room-option keys. OpRaiseEvent borrows its
 * dictionary from a pool and returns it in a finally block, while the other operations allocate a
 * new one. The option classes and byte code constants used by these calls are declared alongside.
 */
using System.Collections;
using System.Collections.Generic;

namespace BeamNetworking
{
    public class LoadBalancingPeer : BeamPeer
    {
        /// <summary>
        /// OpRaiseEvent acquires its dictionaries here and releases them back instead of allocating
        /// one per event. x.Clear() is supplied as the reset action for a dictionary.
        /// </summary>
        private readonly Pool<Dictionary<byte, object>> paramDictionaryPool = new(() => new Dictionary<byte, object>(), x => x.Clear(), 1);

        public LoadBalancingPeer(IBeamPeerListener listener) : base(listener)
        {
            Listener = listener;
        }

        /// <summary>
        /// Writes the room-option keys into op. Custom room properties are copied into a new
        /// Hashtable stored under key 248, and key 241 carries the CleanupCacheOnLeave flag.
        /// </summary>
        private void RoomOptionsToOpParameters(Dictionary<byte, object> op, RoomOptions roomOptions)
        {
            if (roomOptions == null)
            {
                // A null argument falls back to a default instance, so the branch below always has
                // a flag to read.
                roomOptions = new RoomOptions();
            }

            Hashtable gameProperties = new();
            // The table is put into op by reference, so a key added to it later, such as 249
            // below, is still part of the sent parameters.
            Extensions.MergeStringKeys(gameProperties, roomOptions.CustomRoomProperties);
            op[(byte)248] = gameProperties;

            if (roomOptions.CleanupCacheOnLeave)
            {
                op[(byte)241] = true;
            }
            else
            {
                op[(byte)241] = false;
                // When cleanup is off, false goes out twice: as parameter 241 and as key 249
                // inside the game properties already stored under 248.
                gameProperties[(byte)249] = false;
            }
        }

        /// <summary>
        /// Sends CreateGame reliably. An empty or null room name leaves key 255 out. Player
        /// properties and room options are added only while OnGameServer is set.
        /// </summary>
        public virtual bool OpCreateRoom(EnterRoomParams opParams)
        {
            Dictionary<byte, object> op = new();

            if (!string.IsNullOrEmpty(opParams.RoomName))
            {
                op[(byte)255] = opParams.RoomName;
            }

            if (opParams.OnGameServer)
            {
                // A null or empty player property table is left out rather than sent empty.
                if (opParams.PlayerProperties != null && opParams.PlayerProperties.Count > 0)
                {
                    op[(byte)249] = opParams.PlayerProperties;
                }

                this.RoomOptionsToOpParameters(op, opParams.RoomOptions);
            }

            return this.SendOperation(OperationCode.CreateGame, op, SendOptions.SendReliable);
        }

        /// <summary>
        /// Sends JoinGame and works like OpCreateRoom, with one addition. CreateIfNotExists adds
        /// key 215 with value 1, and on the game server it also adds the room options, so a join
        /// that may create the room carries the same options as a create.
        /// </summary>
        public virtual bool OpJoinRoom(EnterRoomParams opParams)
        {
            Dictionary<byte, object> op = new();

            if (!string.IsNullOrEmpty(opParams.RoomName))
            {
                op[(byte)255] = opParams.RoomName;
            }

            if (opParams.CreateIfNotExists)
            {
                op[(byte)215] = (byte)1;
            }

            if (opParams.OnGameServer)
            {
                if (opParams.PlayerProperties != null && opParams.PlayerProperties.Count > 0)
                {
                    op[(byte)249] = opParams.PlayerProperties;
                }

                if (opParams.CreateIfNotExists)
                {
                    this.RoomOptionsToOpParameters(op, opParams.RoomOptions);
                }
            }

            return this.SendOperation(OperationCode.JoinGame, op, SendOptions.SendReliable);
        }

        /// <summary>
        /// Sends Leave with an empty parameter dictionary.
        /// </summary>
        public virtual bool OpLeaveRoom()
        {
            Dictionary<byte, object> op = new();

            return this.SendOperation(OperationCode.Leave, op, SendOptions.SendReliable);
        }

        /// <summary>
        /// Returns false without sending when actorNr is zero or negative or the table is null or
        /// empty. Otherwise it sends SetProperties with the properties under 251 and the actor
        /// under 254, and adds expectedProperties under 231 only when it has entries. Example:
        /// actorNr 3 with one entry sends {251: table, 254: 3}.
        /// </summary>
        protected internal bool OpSetPropertiesOfActor(int actorNr, Hashtable actorProperties, Hashtable expectedProperties = null)
        {
            if (actorNr <= 0 || actorProperties == null || actorProperties.Count == 0)
            {
                return false;
            }

            Dictionary<byte, object> op = new() { { (byte)251, actorProperties }, { (byte)254, actorNr } };
            if (expectedProperties != null && expectedProperties.Count != 0)
            {
                op.Add((byte)231, expectedProperties);
            }

            return this.SendOperation(OperationCode.SetProperties, op, SendOptions.SendReliable);
        }

        /// <summary>
        /// Same checks and keys as OpSetPropertiesOfActor, except that no actor number (key 254) is
        /// sent.
        /// </summary>
        protected internal bool OpSetPropertiesOfRoom(Hashtable gameProperties, Hashtable expectedProperties = null)
        {
            if (gameProperties == null || gameProperties.Count == 0)
            {
                return false;
            }

            Dictionary<byte, object> op = new() { { (byte)251, gameProperties } };
            if (expectedProperties != null && expectedProperties.Count != 0)
            {
                op.Add((byte)231, expectedProperties);
            }

            return this.SendOperation(OperationCode.SetProperties, op, SendOptions.SendReliable);
        }

        /// <summary>
        /// The user id goes under 225 only when it is set. A null authValues or an empty id still
        /// sends Authenticate with no parameters. This is the only operation here that also
        /// requests encryption.
        /// </summary>
        public virtual bool OpAuthenticate(AuthenticationValues authValues)
        {
            Dictionary<byte, object> op = new();

            if (authValues != null && !string.IsNullOrEmpty(authValues.UserId))
            {
                op[(byte)225] = authValues.UserId;
            }
            return this.SendOperation(OperationCode.Authenticate, op, new SendOptions { Reliability = true, Encrypt = true });
        }

        public virtual bool OpRaiseEvent(byte eventCode, object customEventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            // The finally block releases this dictionary on every path, including the early return
            // below. That happens only after SendOperation has returned.
            Dictionary<byte, object> op = this.paramDictionaryPool.Acquire();
            try
            {
                if (raiseEventOptions != null)
                {
                    // DoNotCache adds no caching key.
                    if (raiseEventOptions.CachingOption != EventCaching.DoNotCache)
                    {
                        op.Add((byte)247, (byte)raiseEventOptions.CachingOption);
                    }

                    switch (raiseEventOptions.CachingOption)
                    {
                        // Only TargetActors can narrow a cache removal; Receivers is never sent in
                        // this case.
                        case EventCaching.RemoveFromRoomCache:
                            if (raiseEventOptions.TargetActors != null)
                            {
                                op.Add((byte)252, raiseEventOptions.TargetActors);
                            }

                            break;
                        case EventCaching.RemoveFromRoomCacheForActorsLeft:
                            // This return comes before the event code and content are added, so
                            // the request carries only the caching option.
                            return this.SendOperation(OperationCode.RaiseEvent, op, sendOptions);
                        default:
                            // TargetActors takes precedence. Receivers is sent only when no actors
                            // are listed and its value is not Others, so Others is expressed by
                            // the key being absent.
                            if (raiseEventOptions.TargetActors != null)
                            {
                                op.Add((byte)252, raiseEventOptions.TargetActors);
                            }
                            else if (raiseEventOptions.Receivers != ReceiverGroup.Others)  // if TargetActors (above) is set, Receivers gets ignored on the server
                            {
                                op.Add((byte)246, (byte)raiseEventOptions.Receivers);
                            }

                            break;
                    }
                }

                // The event code is added on every path except the early return above. Content
                // goes under 245 only when it is non-null.
                op.Add((byte)244, eventCode);
                if (customEventContent != null)
                {
                    op.Add((byte)245, customEventContent);
                }

                return this.SendOperation(OperationCode.RaiseEvent, op, sendOptions);
            }
            finally
            {
                this.paramDictionaryPool.Release(op);
            }
        }
    }

    #region OpHelperClasses

    //Helpers
    public class EnterRoomParams
    {
        public string RoomName;
        public RoomOptions RoomOptions;
        public Hashtable PlayerProperties;

        /// <summary>
        /// Read by OpJoinRoom, which then sends key 215 and, on the game server, the room options.
        /// </summary>
        public bool CreateIfNotExists;

        public bool RejoinOnly;

        public string[] ExpectedUsers;

        /// <summary>
        /// Defaults to true. While it is set, OpCreateRoom and OpJoinRoom add player properties and
        /// room options; when it is false they send only the name and the create flag.
        /// </summary>
        protected internal bool OnGameServer = true;
    }
    #endregion

    public class ActorProperties
    {
        public const byte PlayerName = (byte)255;
        public const byte IsInactive = (byte)254;
        public const byte UserId = (byte)253;
    }

    /// <summary>
    /// Eventcode values for matchmaking and other events.
    /// </summary>
    public class EventCode
    {
        public const byte GameList = (byte)230;
        public const byte GameListUpdate = (byte)229;
        public const byte AppStats = (byte)226;
        public const byte Join = (byte)255;
        public const byte Leave = (byte)254;
        public const byte PropertiesChanged = (byte)253;
    }

    /// <summary>
    /// Operation codes, mostly for matchmaking and other events.
    /// </summary>
    public class OperationCode
    {
        /// <summary>
        /// Operation codes that the methods of LoadBalancingPeer pass to SendOperation.
        /// </summary>
        public const byte Authenticate = (byte)230;
        public const byte CreateGame = (byte)227;
        public const byte JoinGame = (byte)226;
        public const byte Leave = (byte)254;
        public const byte RaiseEvent = (byte)253;
        public const byte SetProperties = (byte)252;
    }

    /// <summary>
    /// Container for all optional parameters used in OpRaiseEvent (Operation RaiseEvent is called in many methods and usually needs just a few parameters).
    /// </summary>
    public class RaiseEventOptions
    {
        /// <summary>
        /// This defines the caching options (Or whether not caching at all should be applied).
        /// </summary>
        public EventCaching CachingOption;

        public byte InterestGroup;

        /// <summary>
        /// A specific list of actorNumbers to target for an event.
        /// </summary>
        public int[] TargetActors;

        /// <summary>
        /// The receivers group for this event.
        /// </summary>
        public ReceiverGroup Receivers;

        /// <summary>
        /// One shared instance with all fields at their defaults. The fields are public and
        /// writable, so a change made through Default is seen by every user of it.
        /// </summary>
        public static readonly RaiseEventOptions Default = new();
    }

    /// <summary>
    /// Used to define the authentication parameter this client will send when the connection is established
    /// </summary>
    public class AuthenticationValues
    {
        /// <summary>
        /// OpAuthenticate sends this only when it is neither null nor empty.
        /// </summary>
        public string UserId
        {
            get; set;
        }

        public AuthenticationValues()
        {
        }

        public AuthenticationValues(string userId)
        {
            this.UserId = userId;
        }
    }
}
