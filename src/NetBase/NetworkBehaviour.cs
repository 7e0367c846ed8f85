/*
 * Base of the components that share a piece of state with every participant. SetProperties
 * publishes a Hashtable as one room property, named from PROP_KEY_ID and this instance's view ID
 * (or its hierarchy path when it has no view), and ReceiveState is called with it on every client,
 * the sender included. The component registers in Awake and unregisters in OnDestroy, so it also
 * receives while its GameObject is inactive. A component that wakes up in a room gets the latest
 * state published for it.
 */
using System.Collections;
using BeamNetworking;
using UnityEngine;

namespace NetBase
{
    public abstract class NetworkBehaviour : MonoBehaviour, IInRoomCallbacks
    {
        public bool debugging;

        protected ObjectReference nref;

        protected abstract string PROP_KEY_ID { get; }

        /// <summary>The room property this instance publishes under.</summary>
        protected string PropertyKey
        {
            get
            {
                return PROP_KEY_ID + ":" + NetworkUtilities.GetID(gameObject);
            }
        }

        protected virtual void Awake()
        {
            nref = new ObjectReference(gameObject);
            BeamNetwork.AddCallbackTarget(this);
            if (BeamNetwork.InRoom && BeamNetwork.CurrentRoom.CustomProperties[PropertyKey] is Hashtable state)
            {
                ReceiveState(state);
            }
        }

        protected virtual void OnDestroy()
        {
            BeamNetwork.RemoveCallbackTarget(this);
        }

        /// <summary>
        /// Publishes content for this instance. Outside a room there is no one to tell, so nothing
        /// is sent.
        /// </summary>
        protected void SetProperties(Hashtable content)
        {
            if (!BeamNetwork.InRoom)
            {
                if (debugging)
                    Debug.Log(name + " - SetProperties outside a room is not sent", this);
                return;
            }
            BeamNetwork.CurrentRoom.SetCustomProperties(new Hashtable { { PropertyKey, content } });
        }

        protected abstract void ReceiveState(Hashtable content);

        void IInRoomCallbacks.OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
            if (propertiesThatChanged[PropertyKey] is Hashtable state)
            {
                ReceiveState(state);
            }
        }

        void IInRoomCallbacks.OnPlayerEnteredRoom(Player newPlayer)
        {
        }

        void IInRoomCallbacks.OnPlayerLeftRoom(Player otherPlayer)
        {
        }

        void IInRoomCallbacks.OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
        }

        void IInRoomCallbacks.OnMasterClientSwitched(Player newMasterClient)
        {
        }
    }
}
