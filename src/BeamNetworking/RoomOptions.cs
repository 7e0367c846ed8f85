/*
 * Options for a room this client creates: its starting custom properties, whether the server
 * drops a leaving player's cached events, and a player limit (which is not sent).
 */
using System.Collections;

namespace BeamNetworking
{
    public class RoomOptions
    {
        public int MaxPlayers;

        public bool CleanupCacheOnLeave = true;

        public Hashtable CustomRoomProperties;
    }
}
