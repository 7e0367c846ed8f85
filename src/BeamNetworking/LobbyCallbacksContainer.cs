/*
 * Forwards room list updates to every registered ILobbyCallbacks target. It first calls the owning
 * client's UpdateCallbackTargets, then passes the same list to each target in order.
 */
using System.Collections.Generic;

namespace BeamNetworking
{
    internal class LobbyCallbacksContainer : List<ILobbyCallbacks>, ILobbyCallbacks
    {
        private readonly LoadBalancingClient client;

        public LobbyCallbacksContainer(LoadBalancingClient client)
        {
            this.client = client;
        }

        public void OnRoomListUpdate(List<RoomInfo> roomList) {
            this.client.UpdateCallbackTargets();
            foreach (ILobbyCallbacks t in this)
            {
                t.OnRoomListUpdate(roomList);
            }
        }
    }
}
