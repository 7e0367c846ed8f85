/*
 * Base component for scripts that react to the network: it registers itself for every callback
 * while enabled, and each callback is an empty virtual for subclasses to override.
 */
using System.Collections;
using System.Collections.Generic;

namespace BeamNetworking
{
    /// <summary>
    /// Registration goes through BeamNetwork and is queued, so a script enabled in the middle of a
    /// round of callbacks is not called until the next round.
    /// </summary>
    public class MonoBehaviourBeamCallbacks : MonoBehaviourBeam, IConnectionCallbacks, IMatchmakingCallbacks, IInRoomCallbacks, ILobbyCallbacks
    {
        /// <summary>
        /// A subclass that overrides this without calling the base method is never registered and
        /// gets no callbacks.
        /// </summary>
        public virtual void OnEnable()
        {
            BeamNetwork.AddCallbackTarget(this);
        }

        /// <summary>
        /// Overrides must call the base method as well, or the disabled component stays registered
        /// and keeps receiving callbacks.
        /// </summary>
        public virtual void OnDisable()
        {
            BeamNetwork.RemoveCallbackTarget(this);
        }

        public virtual void OnConnected()
        {
        }

        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnDisconnected(DisconnectCause cause)
        {
        }

        public virtual void OnCreatedRoom()
        {
        }

        public virtual void OnCreateRoomFailed(short returnCode, string message)
        {
        }

        public virtual void OnJoinRoomFailed(short returnCode, string message)
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnLeftRoom()
        {
        }

        public virtual void OnPlayerEnteredRoom(Player newPlayer)
        {
        }

        public virtual void OnPlayerLeftRoom(Player otherPlayer)
        {
        }

        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
        }

        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
        }

        public virtual void OnMasterClientSwitched(Player newMasterClient)
        {
        }

        public virtual void OnRoomListUpdate(List<RoomInfo> roomList)
        {
        }
    }
}
