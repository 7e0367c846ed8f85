// Stand-in for VRTK.VRTK_InteractableObject (VRTK stand-in, see README.md): an object controllers
// can touch and grab. It keeps who touches and grabs it, raises its events, and around a grab saves
// its parent, kinematic and grabbable state and restores them on release. The grab itself is done
// by its grab-attach mechanic (a VRTK_BaseGrabAttach on the object; child-of-controller when there
// is none). An object disabled while disableWhenIdle is set still counts as interactable. A snap
// drop zone it hovers over or snaps into tells it so; it is unsnapped when it is grabbed, which puts
// back its state from before the snap and tells the zone. A controller's use button uses it.
using System.Collections.Generic;
using UnityEngine;
using VRTK.GrabAttachMechanics;

namespace VRTK
{
    public struct InteractableObjectEventArgs
    {
        public GameObject interactingObject;
    }

    public delegate void InteractableObjectEventHandler(object sender, InteractableObjectEventArgs e);

    public class VRTK_InteractableObject : MonoBehaviour
    {
        public enum ValidDropTypes
        {
            NoDrop,
            DropAnywhere
        }

        public enum AllowedController
        {
            Both,
            LeftOnly,
            RightOnly
        }

        /// <summary>
        /// This stub never reads disableWhenIdle, so the component is never switched off while
        /// idle. VRTK disables it while nothing touches, grabs or uses it.
        /// </summary>
        public bool disableWhenIdle = true;
        public AllowedController allowedTouchControllers = AllowedController.Both;
        public bool isGrabbable;
        public bool holdButtonToGrab = true;
        public ValidDropTypes validDrop = ValidDropTypes.DropAnywhere;
        public VRTK_BaseGrabAttach grabAttachMechanicScript;

        public event InteractableObjectEventHandler InteractableObjectEnabled;
        public event InteractableObjectEventHandler InteractableObjectDisabled;
        /// <summary>
        /// Nothing in this stub raises the two near-touch events, since it has no near-touch
        /// methods. VRTK raises them when a controller comes near the object or moves away.
        /// </summary>
        public event InteractableObjectEventHandler InteractableObjectNearTouched;
        public event InteractableObjectEventHandler InteractableObjectNearUntouched;
        public event InteractableObjectEventHandler InteractableObjectTouched;
        public event InteractableObjectEventHandler InteractableObjectUntouched;
        public event InteractableObjectEventHandler InteractableObjectGrabbed;
        public event InteractableObjectEventHandler InteractableObjectUngrabbed;
        public event InteractableObjectEventHandler InteractableObjectUsed;
        public event InteractableObjectEventHandler InteractableObjectUnused;
        public event InteractableObjectEventHandler InteractableObjectEnteredSnapDropZone;
        public event InteractableObjectEventHandler InteractableObjectExitedSnapDropZone;
        public event InteractableObjectEventHandler InteractableObjectSnappedToDropZone;
        public event InteractableObjectEventHandler InteractableObjectUnsnappedFromDropZone;

        protected Rigidbody interactableRigidbody;
        protected Transform previousParent;
        protected bool previousKinematicState;
        protected bool previousIsGrabbable;
        protected bool snappedInSnapDropZone;

        readonly List<GameObject> touchingObjects = new List<GameObject>();
        readonly List<GameObject> grabbingObjects = new List<GameObject>();
        readonly List<GameObject> usingObjects = new List<GameObject>();
        VRTK_SnapDropZone storedSnapDropZone;
        Vector3 storedLocalScale;
        Transform trackPoint;
        bool customTrackPoint;

        /// <summary>The controllers touching the object.</summary>
        public virtual List<GameObject> GetTouchingObjects()
        {
            return touchingObjects;
        }

        /// <summary>The rigidbody's kinematic state; an object without one counts as kinematic.</summary>
        public bool isKinematic
        {
            get { return interactableRigidbody == null || interactableRigidbody.isKinematic; }
            set
            {
                if (interactableRigidbody != null)
                {
                    interactableRigidbody.isKinematic = value;
                }
            }
        }

        public virtual bool IsGrabbed(GameObject grabbedBy = null)
        {
            return grabbedBy == null ? grabbingObjects.Count > 0 : grabbingObjects.Contains(grabbedBy);
        }

        /// <summary>No second hand takes a held object over here: there are no secondary grab actions.</summary>
        public virtual bool IsSwappable()
        {
            return false;
        }

        public virtual bool IsValidInteractableController(GameObject actualController, AllowedController controllerCheck)
        {
            if (controllerCheck == AllowedController.Both)
            {
                return true;
            }
            var hand = VRTK_DeviceFinder.GetControllerHand(actualController);
            return controllerCheck == AllowedController.LeftOnly ? hand == SDK_BaseController.ControllerHand.Left : hand == SDK_BaseController.ControllerHand.Right;
        }

        public InteractableObjectEventArgs SetInteractableObjectEvent(GameObject interactingObject)
        {
            return new InteractableObjectEventArgs { interactingObject = interactingObject };
        }

        public virtual void StartTouching(VRTK_InteractTouch currentTouchingObject)
        {
            if (!touchingObjects.Contains(currentTouchingObject.gameObject))
            {
                touchingObjects.Add(currentTouchingObject.gameObject);
                InteractableObjectTouched?.Invoke(this, SetInteractableObjectEvent(currentTouchingObject.gameObject));
            }
        }

        public virtual void StopTouching(VRTK_InteractTouch previousTouchingObject)
        {
            if (touchingObjects.Remove(previousTouchingObject.gameObject))
            {
                InteractableObjectUntouched?.Invoke(this, SetInteractableObjectEvent(previousTouchingObject.gameObject));
            }
        }

        public virtual void Grabbed(VRTK_InteractGrab currentGrabbingObject)
        {
            if (snappedInSnapDropZone)
            {
                ToggleSnapDropZone(storedSnapDropZone, false);
            }
            if (grabAttachMechanicScript == null)
            {
                grabAttachMechanicScript = gameObject.AddComponent<VRTK_ChildOfControllerGrabAttach>();
            }
            GameObject grabbingObject = currentGrabbingObject.gameObject;
            SaveCurrentState();
            grabbingObjects.Add(grabbingObject);
            SetTrackPoint(grabbingObject);
            grabAttachMechanicScript.StartGrab(grabbingObject, gameObject, currentGrabbingObject.controllerAttachPoint);
            InteractableObjectGrabbed?.Invoke(this, SetInteractableObjectEvent(grabbingObject));
        }

        public virtual void Ungrabbed(VRTK_InteractGrab previousGrabbingObject)
        {
            GameObject grabbingObject = previousGrabbingObject.gameObject;
            grabAttachMechanicScript.StopGrab(false);
            grabbingObjects.Remove(grabbingObject);
            if (customTrackPoint && trackPoint != null)
            {
                Destroy(trackPoint.gameObject);
            }
            trackPoint = null;
            LoadPreviousState();
            InteractableObjectUngrabbed?.Invoke(this, SetInteractableObjectEvent(grabbingObject));
        }

        public virtual void StartUsing(VRTK_InteractUse currentUsingObject)
        {
            // Each call adds the controller again, without checking whether it is already listed.
            // VRTK keeps a single user and first stops the use of any other controller.
            usingObjects.Add(currentUsingObject.gameObject);
            InteractableObjectUsed?.Invoke(this, SetInteractableObjectEvent(currentUsingObject.gameObject));
        }

        public virtual void StopUsing(VRTK_InteractUse previousUsingObject)
        {
            if (usingObjects.Remove(previousUsingObject.gameObject))
            {
                InteractableObjectUnused?.Invoke(this, SetInteractableObjectEvent(previousUsingObject.gameObject));
            }
        }

        public virtual bool IsInSnapDropZone()
        {
            return snappedInSnapDropZone;
        }

        public virtual VRTK_SnapDropZone GetStoredSnapDropZone()
        {
            return storedSnapDropZone;
        }

        /// <summary>
        /// This stub raises the event on every call, repeats included. VRTK keeps a list of the
        /// zones hovered over and raises entered or exited only when a zone joins or leaves that
        /// list.
        /// </summary>
        public virtual void SetSnapDropZoneHover(VRTK_SnapDropZone snapDropZone, bool state)
        {
            (state ? InteractableObjectEnteredSnapDropZone : InteractableObjectExitedSnapDropZone)?.Invoke(this, SetInteractableObjectEvent(snapDropZone.gameObject));
        }

        public virtual void ToggleSnapDropZone(VRTK_SnapDropZone snapDropZone, bool state)
        {
            snappedInSnapDropZone = state;
            if (state)
            {
                storedSnapDropZone = snapDropZone;
                InteractableObjectSnappedToDropZone?.Invoke(this, SetInteractableObjectEvent(snapDropZone.gameObject));
            }
            else
            {
                ResetDropSnapType();
                InteractableObjectUnsnappedFromDropZone?.Invoke(this, SetInteractableObjectEvent(snapDropZone.gameObject));
            }
        }

        /// <summary>Keeps the scale to give back on unsnap, when the zone scales what snaps in.</summary>
        public virtual void StoreLocalScale()
        {
            storedLocalScale = transform.localScale;
        }

        /// <summary>Releases the object from whoever holds it and ends every touch.</summary>
        public virtual void ForceStopInteracting()
        {
            // This stub acts at once and leaves any use running. VRTK also stops use, and when the
            // object is active it waits until the end of the frame before ending interactions.
            foreach (var grabbing in grabbingObjects.ToArray())
            {
                grabbing.GetComponent<VRTK_InteractGrab>().ForceRelease();
            }
            foreach (var touching in touchingObjects.ToArray())
            {
                touching.GetComponent<VRTK_InteractTouch>().ForceStopTouching();
            }
        }

        public virtual void SaveCurrentState()
        {
            if (!IsGrabbed() && !snappedInSnapDropZone)
            {
                previousParent = transform.parent;
                if (!IsSwappable())
                {
                    previousIsGrabbable = isGrabbable;
                }
                if (interactableRigidbody != null)
                {
                    previousKinematicState = interactableRigidbody.isKinematic;
                }
            }
        }

        public virtual void OverridePreviousState(Transform previousParent, bool previousKinematic, bool previousGrabbable)
        {
            this.previousParent = previousParent;
            previousKinematicState = previousKinematic;
            previousIsGrabbable = previousGrabbable;
        }

        public virtual void GetPreviousState(out Transform previousParent, out bool previousKinematic, out bool previousGrabbable)
        {
            previousParent = this.previousParent;
            previousKinematic = previousKinematicState;
            previousGrabbable = previousIsGrabbable;
        }

        protected virtual void Awake()
        {
            interactableRigidbody = GetComponent<Rigidbody>();
            if (grabAttachMechanicScript == null)
            {
                grabAttachMechanicScript = GetComponent<VRTK_BaseGrabAttach>();
            }
        }

        protected virtual void OnEnable()
        {
            InteractableObjectEnabled?.Invoke(this, SetInteractableObjectEvent(null));
        }

        protected virtual void OnDisable()
        {
            InteractableObjectDisabled?.Invoke(this, SetInteractableObjectEvent(null));
        }

        /// <summary>While grabbed, the grab-attach mechanic moves the object each frame, if it tracks.</summary>
        protected virtual void Update()
        {
            if (IsGrabbed() && grabAttachMechanicScript != null)
            {
                grabAttachMechanicScript.ProcessUpdate();
            }
        }

        /// <summary>Out of a zone: the state from before the snap comes back, unless a joint held the object, and the zone is told.</summary>
        protected virtual void ResetDropSnapType()
        {
            if (storedSnapDropZone.snapType != VRTK_SnapDropZone.SnapTypes.UseJoint)
            {
                LoadPreviousState();
            }
            if (storedLocalScale != Vector3.zero)
            {
                transform.localScale = storedLocalScale;
                storedLocalScale = Vector3.zero;
            }
            storedSnapDropZone.OnObjectUnsnappedFromDropZone(storedSnapDropZone.SetSnapDropZoneEvent(gameObject));
        }

        protected virtual void LoadPreviousState()
        {
            if (gameObject.activeInHierarchy)
            {
                transform.SetParent(previousParent);
            }
            if (interactableRigidbody != null)
            {
                interactableRigidbody.isKinematic = previousKinematicState;
            }
            if (!IsSwappable())
            {
                isGrabbable = previousIsGrabbable;
            }
        }

        /// <summary>The point of the grabbing controller the mechanic tracks.</summary>
        protected virtual void SetTrackPoint(GameObject currentGrabbingObject)
        {
            var attachPoint = currentGrabbingObject.GetComponent<VRTK_InteractGrab>().controllerAttachPoint;
            customTrackPoint = false;
            trackPoint = grabAttachMechanicScript.CreateTrackPoint(attachPoint.transform, gameObject, currentGrabbingObject, ref customTrackPoint);
            grabAttachMechanicScript.trackPoint = trackPoint;
        }
    }
}
