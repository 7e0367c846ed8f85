/*
 * Identifies a networked GameObject by view ID and tracks who owns it. The owner (or, for a view
 * with no owner, the master client) controls the view: only it sends the view's transform, which
 * RunViewUpdate picks up, and the others take it, while Synchronization is not Off. RPCs called
 * on the view run the [BeamRPC] methods of the components on its GameObject, on the clients the
 * target names. Ownership changes arrive through SetOwnerInternal, which tells the view's
 * callback targets and the global ownership callbacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BeamNetworking
{
    public class BeamView : MonoBehaviour
    {
        /// <summary>Set in the inspector for views placed in a scene; Instantiate sets the others.</summary>
        [SerializeField]
        private int viewIdField;

        public OwnershipOption OwnershipTransfer = OwnershipOption.Fixed;

        public ViewSynchronization Synchronization = ViewSynchronization.UnreliableOnChange;

        /// <summary>The view ID of the first view of the instantiated object; 0 for scene views.</summary>
        internal int InstantiationId;

        private int ownerActorNr;
        private int creatorActorNr;

        /// <summary>The transform state last sent, so UnreliableOnChange sends only changes.</summary>
        private float[] lastSerializedState;

        private readonly List<IBeamViewCallback> callbackTargets = new List<IBeamViewCallback>();

        public int ViewID
        {
            get
            {
                return this.viewIdField;
            }
            set
            {
                if (this.viewIdField != 0)
                {
                    BeamNetwork.RemoveView(this);
                }
                this.viewIdField = value;
                if (value != 0)
                {
                    BeamNetwork.RegisterView(this);
                }
            }
        }

        public int OwnerActorNr
        {
            get
            {
                return this.ownerActorNr;
            }
        }

        public int CreatorActorNr
        {
            get
            {
                return this.creatorActorNr;
            }
        }

        public Player Owner
        {
            get
            {
                Room room = BeamNetwork.CurrentRoom;
                return room == null ? null : room.GetPlayer(this.ownerActorNr);
            }
        }

        /// <summary>
        /// The owner, or the master client for a view with no owner. An owner who left stays the
        /// controller until BeamHandler clears it, so the views the leaver made, destroyed at the
        /// end of the frame, do not become the master's.
        /// </summary>
        public int ControllerActorNr
        {
            get
            {
                Room room = BeamNetwork.CurrentRoom;
                if (room == null || this.ownerActorNr != 0)
                {
                    return this.ownerActorNr;
                }
                return room.MasterClientId;
            }
        }

        public bool IsMine
        {
            get
            {
                return BeamNetwork.OfflineMode || (BeamNetwork.InRoom && this.ControllerActorNr == BeamNetwork.LocalPlayer.ActorNumber);
            }
        }

        public static BeamView Get(Component component)
        {
            return component.GetComponentInParent<BeamView>(true);
        }

        public static BeamView Get(GameObject gameObj)
        {
            return gameObj.GetComponentInParent<BeamView>(true);
        }

        public static BeamView Find(int viewID)
        {
            return BeamNetwork.GetView(viewID);
        }

        protected virtual void Awake()
        {
            if (this.viewIdField != 0 && BeamNetwork.GetView(this.viewIdField) != this)
            {
                BeamNetwork.RegisterView(this);
            }
        }

        protected virtual void OnDestroy()
        {
            BeamNetwork.RemoveView(this);
        }

        internal void SetCreator(int actorNumber)
        {
            this.creatorActorNr = actorNumber;
            this.ownerActorNr = actorNumber;
        }

        /// <summary>
        /// Gives the view to newOwner; every client applies the change when it arrives, so IsMine
        /// turns true only then.
        /// </summary>
        public void TransferOwnership(Player newOwner)
        {
            if (this.OwnershipTransfer == OwnershipOption.Fixed && !this.IsMine)
            {
                Debug.LogWarning("Ownership of " + this.name + " is fixed; only its owner can transfer it.");
                return;
            }
            BeamNetwork.TransferOwnership(this, newOwner);
        }

        public void RequestOwnership()
        {
            BeamNetwork.RequestOwnership(this);
        }

        /// <summary>
        /// ControllerActorNr is worked out on every read, so there is no cached controller to
        /// rebuild.
        /// </summary>
        public void RebuildControllerCache()
        {
        }

        /// <summary>Gives the view back to its creator, without telling anyone.</summary>
        public void ResetOwnership()
        {
            this.ownerActorNr = this.creatorActorNr;
        }

        /// <summary>
        /// The one place the owner changes. When it differs, the view's IOnBeamViewOwnerChange
        /// targets and the global IBeamOwnershipCallbacks are told.
        /// </summary>
        public void SetOwnerInternal(Player newOwner, int newOwnerId)
        {
            if (this.ownerActorNr == newOwnerId)
            {
                return;
            }
            Player previousOwner = this.Owner;
            this.ownerActorNr = newOwnerId;
            foreach (IBeamViewCallback target in this.callbackTargets.ToArray())
            {
                if (target is IOnBeamViewOwnerChange ownerChange)
                {
                    ownerChange.OnOwnerChange(newOwner, previousOwner);
                }
            }
            BeamNetwork.CallOwnershipTransfered(this, previousOwner);
        }

        public void AddCallbackTarget(IBeamViewCallback target)
        {
            if (!this.callbackTargets.Contains(target))
            {
                this.callbackTargets.Add(target);
            }
        }

        public void RemoveCallbackTarget(IBeamViewCallback target)
        {
            this.callbackTargets.Remove(target);
        }

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            BeamNetwork.RPC(this, methodName, target, null, parameters);
        }

        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            BeamNetwork.RPC(this, methodName, RpcTarget.Others, targetPlayer, parameters);
        }

        /// <summary>
        /// Local position, rotation and scale as ten floats, or null when nothing changed since the
        /// last call.
        /// </summary>
        internal float[] SerializeTransform()
        {
            Vector3 position = this.transform.localPosition;
            Quaternion rotation = this.transform.localRotation;
            Vector3 scale = this.transform.localScale;
            float[] state = { position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w, scale.x, scale.y, scale.z };
            if (this.lastSerializedState != null && state.SequenceEqual(this.lastSerializedState))
            {
                return null;
            }
            this.lastSerializedState = state;
            return state;
        }

        internal void DeserializeTransform(float[] state)
        {
            this.transform.localPosition = new Vector3(state[0], state[1], state[2]);
            this.transform.localRotation = new Quaternion(state[3], state[4], state[5], state[6]);
            this.transform.localScale = new Vector3(state[7], state[8], state[9]);
        }

        internal void ResetSerializedState()
        {
            this.lastSerializedState = null;
        }
    }
}
