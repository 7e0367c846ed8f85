/*
 * A room as the room list shows it: its name, and whether the list update removes it.
 */
using System.Collections;

namespace BeamNetworking
{
    public class RoomInfo
    {
        public string Name { get; protected set; }

        public bool RemovedFromList { get; protected set; }

        public RoomInfo(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Reads a room-list entry, where key 251 set to true marks a removed room.
        /// </summary>
        internal RoomInfo(string name, Hashtable listEntry) : this(name)
        {
            this.RemovedFromList = listEntry[(byte)251] is true;
        }
    }
}
