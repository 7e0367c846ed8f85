// Stand-in for VRTK.GrabAttachMechanics.VRTK_ChildOfControllerGrabAttach (VRTK stand-in, see
// README.md): the grabbed object becomes a kinematic child of the controller's attach point, snapped
// onto it (or onto the grabbing hand's snap handle) unless the grab is a precision grab.
using UnityEngine;

namespace VRTK.GrabAttachMechanics
{
    public class VRTK_ChildOfControllerGrabAttach : VRTK_BaseGrabAttach
    {
        protected override void Initialise()
        {
            tracked = false;
            climbable = false;
            kinematic = true;
        }

        public override bool StartGrab(GameObject grabbingObject, GameObject givenGrabbedObject, Rigidbody givenControllerAttachPoint)
        {
            base.StartGrab(grabbingObject, givenGrabbedObject, givenControllerAttachPoint);
            if (!precisionGrab)
            {
                SetSnappedObjectPosition(givenGrabbedObject);
            }
            givenGrabbedObject.transform.SetParent(controllerAttachPoint.transform);
            return true;
        }

        protected virtual void SetSnappedObjectPosition(GameObject obj)
        {
            if (grabbedSnapHandle == null)
            {
                obj.transform.SetPositionAndRotation(controllerAttachPoint.transform.position, controllerAttachPoint.transform.rotation);
            }
            else
            {
                obj.transform.rotation = controllerAttachPoint.transform.rotation * Quaternion.Inverse(grabbedSnapHandle.localRotation);
                obj.transform.position += controllerAttachPoint.transform.position - grabbedSnapHandle.position;
            }
        }
    }
}
