/*
 * Fans in-room events out to every registered IInRoomCallbacks target. The container is both a
 * list of targets and an implementation of the same interface, so the client can raise an event on
 * one object and reach all targets. Each handler first calls the owning client's
 * UpdateCallbackTargets and then passes its arguments unchanged to each target in list order.
 */
using System.Collections;
using System.Collections.Generic;

namespace BeamNetworking
{
    /// <summary>
    /// This container is used in LoadBalancingClient and allows us to send callbacks to all targets (without the usual List.ForEach allocations)
    /// </summary>
    internal class InRoomCallbacksContainer : List<IInRoomCallbacks>, IInRoomCallbacks
    {
        /// <summary>
        /// Owning client; it is used only to call UpdateCallbackTargets before each fan-out.
        /// </summary>
        private readonly LoadBalancingClient client;

        public InRoomCallbacksContainer(LoadBalancingClient client)
        {
            this.client = client;
        }

        public void OnPlayerEnteredRoom(Player newPlayer)
        {
            // The update runs before the foreach starts. A List enumerator throws
            // InvalidOperationException if the list changes during the loop, so the target list
            // must not be modified while it is being iterated.
            this.client.UpdateCallbackTargets();
            foreach (IInRoomCallbacks t in this)
            {
                t.OnPlayerEnteredRoom(newPlayer);
            }
        }

        public void OnPlayerLeftRoom(Player otherPlayer)
        {
            this.client.UpdateCallbackTargets();
            foreach (IInRoomCallbacks t in this)
            {
                t.OnPlayerLeftRoom(otherPlayer);
            }
        }
        public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
            this.client.UpdateCallbackTargets();
            foreach (IInRoomCallbacks t in this)
            {
                t.OnRoomPropertiesUpdate(propertiesThatChanged);
            }
        }

        public void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProp)
        {
            this.client.UpdateCallbackTargets();
            foreach (IInRoomCallbacks t in this)
            {
                t.OnPlayerPropertiesUpdate(targetPlayer, changedProp);
            }
        }

        public void OnMasterClientSwitched(Player newMasterClient)
        {
            this.client.UpdateCallbackTargets();
            foreach (IInRoomCallbacks t in this)
            {
                t.OnMasterClientSwitched(newMasterClient);
            }
        }
    }
}
