/*
 * One player of the current room, kept as a single instance per actor so that players compare
 * with ==. Its nickname travels as actor property 255 and its custom properties are the
 * string-keyed ones. Outside a room, and in offline mode, property changes apply locally; in a
 * room they are sent to the server, and every client applies them when the change comes back.
 */
using System.Collections;

namespace BeamNetworking
{
    public class Player
    {
        public int ActorNumber { get; internal set; }

        public readonly bool IsLocal;

        public string UserId { get; internal set; }

        private string nickName = string.Empty;

        /// <summary>
        /// Setting the local player's nickname inside an online room sends it to the others.
        /// </summary>
        public string NickName
        {
            get
            {
                return this.nickName;
            }
            set
            {
                if (this.nickName == value)
                {
                    return;
                }
                this.nickName = value;
                if (this.IsLocal && this.InOnlineRoom)
                {
                    BeamNetwork.NetworkingClient.LoadBalancingPeer.OpSetPropertiesOfActor(this.ActorNumber, new Hashtable { { ActorProperties.PlayerName, value } });
                }
            }
        }

        public Hashtable CustomProperties { get; } = new Hashtable();

        /// <summary>
        /// The room this player is in; null before joining and after leaving.
        /// </summary>
        internal Room RoomReference;

        public bool IsMasterClient
        {
            get
            {
                return this.RoomReference != null && this.RoomReference.MasterClientId == this.ActorNumber;
            }
        }

        private bool InOnlineRoom
        {
            get
            {
                return this.RoomReference != null && !BeamNetwork.OfflineMode;
            }
        }

        public Player(int actorNumber, bool isLocal, Hashtable properties = null)
        {
            this.ActorNumber = actorNumber;
            this.IsLocal = isLocal;
            if (properties != null)
            {
                this.ApplyProperties(properties);
            }
        }

        /// <summary>
        /// A null value removes its key. In an online room nothing changes until the server sends
        /// the change back to every client; expectedProperties makes the change apply only if
        /// those entries still hold.
        /// </summary>
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0)
            {
                return false;
            }
            if (this.InOnlineRoom)
            {
                return BeamNetwork.NetworkingClient.LoadBalancingPeer.OpSetPropertiesOfActor(this.ActorNumber, propertiesToSet, expectedProperties);
            }

            this.ApplyProperties(propertiesToSet);
            if (this.RoomReference != null)
            {
                BeamNetwork.NetworkingClient.PlayerPropertiesChanged(this, propertiesToSet);
            }
            return true;
        }

        /// <summary>
        /// Applies a change set as it travels: the nickname under key 255, custom properties under
        /// string keys.
        /// </summary>
        internal void ApplyProperties(Hashtable properties)
        {
            if (properties[ActorProperties.PlayerName] is string name)
            {
                this.nickName = name;
            }
            Hashtable custom = new Hashtable();
            foreach (DictionaryEntry entry in properties)
            {
                if (entry.Key is string)
                {
                    custom[entry.Key] = entry.Value;
                }
            }
            this.CustomProperties.MergeChanges(custom);
        }

        /// <summary>
        /// The actor properties sent when joining: the custom properties plus the nickname.
        /// </summary>
        internal Hashtable GetJoinProperties()
        {
            Hashtable properties = new Hashtable(this.CustomProperties);
            properties[ActorProperties.PlayerName] = this.nickName;
            return properties;
        }

        public override string ToString()
        {
            return "#" + this.ActorNumber + " '" + this.nickName + "'";
        }
    }
}
