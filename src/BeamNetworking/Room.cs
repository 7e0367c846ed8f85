/*
 * The room this client is in: its players by actor number, the master client's actor number and
 * the room properties. Property changes are sent to the server (or applied at once in offline
 * mode); byte key 249 set to false means the room keeps the objects of players who leave.
 */
using System.Collections;
using System.Collections.Generic;

namespace BeamNetworking
{
    public class Room : RoomInfo
    {
        internal readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();

        internal int MasterClientId;

        public Hashtable CustomProperties { get; } = new Hashtable();

        public int PlayerCount
        {
            get
            {
                return this.Players.Count;
            }
        }

        public bool AutoCleanUp
        {
            get
            {
                return !(this.CustomProperties[(byte)249] is false);
            }
        }

        public Room(string name) : base(name)
        {
        }

        /// <summary>
        /// A null value removes its key. Online, nothing changes until the server sends the change
        /// back to every client; expectedProperties makes it apply only if those entries still
        /// hold.
        /// </summary>
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0)
            {
                return false;
            }
            if (!BeamNetwork.OfflineMode)
            {
                return BeamNetwork.NetworkingClient.LoadBalancingPeer.OpSetPropertiesOfRoom(propertiesToSet, expectedProperties);
            }

            this.CustomProperties.MergeChanges(propertiesToSet);
            BeamNetwork.NetworkingClient.RoomPropertiesChanged(propertiesToSet);
            return true;
        }

        public Player GetPlayer(int id)
        {
            Player player;
            this.Players.TryGetValue(id, out player);
            return player;
        }

        internal void StorePlayer(Player player)
        {
            this.Players[player.ActorNumber] = player;
            player.RoomReference = this;
        }

        internal void RemovePlayer(Player player)
        {
            this.Players.Remove(player.ActorNumber);
            player.RoomReference = null;
        }
    }
}
