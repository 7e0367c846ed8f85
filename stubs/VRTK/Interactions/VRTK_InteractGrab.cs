// Stand-in for VRTK.VRTK_InteractGrab (VRTK stand-in, see README.md): on a script-alias controller
// beside VRTK_InteractTouch. The grab button grabs the touched object, if it is grabbable, onto the
// controller's attach point through the object's grab-attach mechanic. An object that is held
// with the button is released with it; any other is released by the next press (each counted press
// raises grabEnabledState). Grabs and releases raise start and end events, in that order. It is
// off while no SDK setup is loaded.
using UnityEngine;

namespace VRTK
{
    [RequireComponent(typeof(VRTK_InteractTouch))]
    public class VRTK_InteractGrab : MonoBehaviour
    {
        public VRTK_ControllerEvents.ButtonAlias grabButton = VRTK_ControllerEvents.ButtonAlias.GripPress;
        public Rigidbody controllerAttachPoint;
        public VRTK_InteractTouch interactTouch;

        public event ObjectInteractEventHandler ControllerStartGrabInteractableObject;
        public event ObjectInteractEventHandler ControllerGrabInteractableObject;
        public event ObjectInteractEventHandler ControllerStartUngrabInteractableObject;
        public event ObjectInteractEventHandler ControllerUngrabInteractableObject;

        protected GameObject grabbedObject;
        protected int grabEnabledState;

        VRTK_ControllerEvents controllerEvents;
        VRTK_ControllerEvents.ButtonAlias subscribedGrabButton;
        Rigidbody forcedAttachPoint;

        public virtual GameObject GetGrabbedObject()
        {
            return grabbedObject;
        }

        /// <summary>Grabs what the controller touches, as a press of the grab button would.</summary>
        public virtual void AttemptGrab()
        {
            if (grabbedObject == null)
            {
                AttemptGrabObject();
            }
        }

        public virtual void ForceRelease(bool applyGrabbingObjectVelocity = false)
        {
            if (grabbedObject == null)
            {
                return;
            }
            var released = grabbedObject;
            var e = interactTouch.SetControllerInteractEvent(released);
            ControllerStartUngrabInteractableObject?.Invoke(this, e);
            var interactableObject = released.GetComponent<VRTK_InteractableObject>();
            if (interactableObject != null)
            {
                interactableObject.Ungrabbed(this);
            }
            grabbedObject = null;
            grabEnabledState = 0;
            ControllerUngrabInteractableObject?.Invoke(this, e);
        }

        /// <summary>Uses the given rigidbody as the attach point from now on; null goes back to the controller's own.</summary>
        public virtual void ForceControllerAttachPoint(Rigidbody forcedAttachPoint)
        {
            this.forcedAttachPoint = forcedAttachPoint;
            controllerAttachPoint = forcedAttachPoint;
        }

        protected virtual void Awake()
        {
            VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange(this);
        }

        protected virtual void OnDestroy()
        {
            VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(this);
        }

        protected virtual void OnEnable()
        {
            if (interactTouch == null)
            {
                interactTouch = GetComponent<VRTK_InteractTouch>();
            }
            controllerEvents = GetComponent<VRTK_ControllerEvents>();
            Subscribe(true);
        }

        protected virtual void OnDisable()
        {
            ForceRelease();
            Subscribe(false);
        }

        protected virtual void Update()
        {
            if (controllerAttachPoint == null)
            {
                controllerAttachPoint = forcedAttachPoint != null ? forcedAttachPoint : GetComponent<Rigidbody>();
            }
            if (subscribedGrabButton != grabButton)
            {
                Subscribe(false);
                Subscribe(true);
            }
        }

        /// <summary>A press of the grab button counts towards a release when the touched object is grabbed without holding the button.</summary>
        protected virtual void IncrementGrabState()
        {
            if (!IsObjectHoldOnGrab(interactTouch.GetTouchedObject()))
            {
                grabEnabledState++;
            }
        }

        protected virtual bool IsObjectGrabbable(GameObject obj)
        {
            var interactableObject = obj != null ? obj.GetComponent<VRTK_InteractableObject>() : null;
            return interactableObject != null && interactableObject.isGrabbable && interactTouch.IsObjectInteractable(obj);
        }

        protected virtual bool IsObjectHoldOnGrab(GameObject obj)
        {
            var interactableObject = obj != null ? obj.GetComponent<VRTK_InteractableObject>() : null;
            return interactableObject != null && interactableObject.holdButtonToGrab;
        }

        void Subscribe(bool subscribe)
        {
            if (controllerEvents == null)
            {
                return;
            }
            if (subscribe)
            {
                subscribedGrabButton = grabButton;
                controllerEvents.SubscribeToButtonAliasEvent(grabButton, true, DoGrabButtonPressed);
                controllerEvents.SubscribeToButtonAliasEvent(grabButton, false, DoGrabButtonReleased);
            }
            else
            {
                controllerEvents.UnsubscribeToButtonAliasEvent(subscribedGrabButton, true, DoGrabButtonPressed);
                controllerEvents.UnsubscribeToButtonAliasEvent(subscribedGrabButton, false, DoGrabButtonReleased);
            }
        }

        void DoGrabButtonPressed(object sender, ControllerInteractionEventArgs e)
        {
            IncrementGrabState();
            if (grabbedObject == null)
            {
                AttemptGrabObject();
            }
            else if (!IsObjectHoldOnGrab(grabbedObject) && grabEnabledState >= 2)
            {
                ForceRelease();
            }
        }

        void DoGrabButtonReleased(object sender, ControllerInteractionEventArgs e)
        {
            if (grabbedObject != null && IsObjectHoldOnGrab(grabbedObject))
            {
                ForceRelease();
            }
        }

        void AttemptGrabObject()
        {
            var touched = interactTouch.GetTouchedObject();
            if (!IsObjectGrabbable(touched) || controllerAttachPoint == null)
            {
                grabEnabledState = 0;
                return;
            }
            var interactableObject = touched.GetComponent<VRTK_InteractableObject>();
            if (interactableObject.IsGrabbed() && !interactableObject.IsSwappable())
            {
                grabEnabledState = 0;
                return;
            }
            grabbedObject = touched;
            var e = interactTouch.SetControllerInteractEvent(grabbedObject);
            ControllerStartGrabInteractableObject?.Invoke(this, e);
            interactableObject.Grabbed(this);
            ControllerGrabInteractableObject?.Invoke(this, e);
        }
    }
}
