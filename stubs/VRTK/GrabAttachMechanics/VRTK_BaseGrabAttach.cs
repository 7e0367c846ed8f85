// Stand-in for VRTK.GrabAttachMechanics.VRTK_BaseGrabAttach (VRTK stand-in, see README.md): how an
// interactable object attaches to the controller that grabs it. The base keeps the grab (the
// object, the controller's attach point, the snap handle of the grabbing hand) and makes the object
// kinematic when the mechanic asks; a tracked mechanic moves the object each frame after its track
// point.
using UnityEngine;

namespace VRTK.GrabAttachMechanics
{
    public abstract class VRTK_BaseGrabAttach : MonoBehaviour
    {
        public bool precisionGrab;
        public Transform rightSnapHandle;
        public Transform leftSnapHandle;

        protected bool tracked;
        protected bool climbable;
        protected bool kinematic;
        protected GameObject grabbedObject;
        protected Rigidbody controllerAttachPoint;
        protected Transform grabbedSnapHandle;

        internal Transform trackPoint;

        protected virtual void Awake()
        {
            Initialise();
        }

        /// <summary>Sets tracked, climbable and kinematic for the mechanic.</summary>
        protected abstract void Initialise();

        public virtual bool StartGrab(GameObject grabbingObject, GameObject givenGrabbedObject, Rigidbody givenControllerAttachPoint)
        {
            grabbedObject = givenGrabbedObject;
            controllerAttachPoint = givenControllerAttachPoint;
            var hand = VRTK_DeviceFinder.GetControllerHand(grabbingObject);
            grabbedSnapHandle = hand == SDK_BaseController.ControllerHand.Left && leftSnapHandle != null ? leftSnapHandle : rightSnapHandle;
            var body = grabbedObject.GetComponent<Rigidbody>();
            if (body != null && kinematic)
            {
                body.isKinematic = true;
            }
            return true;
        }

        public virtual void StopGrab(bool applyGrabbingObjectVelocity)
        {
            grabbedObject = null;
            controllerAttachPoint = null;
            grabbedSnapHandle = null;
        }

        /// <summary>The controller point itself, or with a precision grab a point under it where the object was grabbed.</summary>
        public virtual Transform CreateTrackPoint(Transform controllerPoint, GameObject currentGrabbedObject, GameObject currentGrabbingObject, ref bool customTrackPoint)
        {
            if (!precisionGrab)
            {
                customTrackPoint = false;
                return controllerPoint;
            }
            var point = new GameObject(currentGrabbedObject.name + "_TrackPoint").transform;
            point.SetParent(controllerPoint, false);
            point.position = currentGrabbedObject.transform.position;
            point.rotation = currentGrabbedObject.transform.rotation;
            customTrackPoint = true;
            return point;
        }

        internal virtual void ProcessUpdate()
        {
        }
    }
}
