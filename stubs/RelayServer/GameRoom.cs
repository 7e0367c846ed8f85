/*
 * Stands in for the relay server's room: its actors by actor number (never reused), the master,
 * the room properties and the event cache that later joiners receive in order.
 */
using System.Collections;
using System.Collections.Generic;

namespace RelayServer
{
    internal sealed class GameRoom
    {
        public readonly string Name;
        public readonly Hashtable Properties = new Hashtable();
        public readonly SortedDictionary<int, Peer> Actors = new SortedDictionary<int, Peer>();
        public readonly List<CachedEvent> Cache = new List<CachedEvent>();
        public bool CleanupCacheOnLeave = true;
        public int NextActorNr = 1;
        public int MasterActorNr;

        public GameRoom(string name)
        {
            this.Name = name;
        }
    }

    internal sealed class CachedEvent
    {
        public int Sender;
        public byte Code;
        public object Content;
    }
}
