// Stand-in for VRTK.GrabAttachMechanics.VRTK_RotateTransformGrabAttach (VRTK stand-in, see
// README.md): the grabbed object stays in place and turns about its own up axis as its track point
// goes round it, like a wheel or a door.
using UnityEngine;

namespace VRTK.GrabAttachMechanics
{
    public class VRTK_RotateTransformGrabAttach : VRTK_BaseGrabAttach
    {
        Vector3 previousDirection;

        protected override void Initialise()
        {
            tracked = true;
            climbable = false;
            kinematic = true;
        }

        public override bool StartGrab(GameObject grabbingObject, GameObject givenGrabbedObject, Rigidbody givenControllerAttachPoint)
        {
            base.StartGrab(grabbingObject, givenGrabbedObject, givenControllerAttachPoint);
            previousDirection = Direction();
            return true;
        }

        internal override void ProcessUpdate()
        {
            Vector3 direction = Direction();
            var axis = grabbedObject.transform.up;
            float angle = Vector3.SignedAngle(previousDirection, direction, axis);
            grabbedObject.transform.Rotate(axis, angle, Space.World);
            previousDirection = Direction();
        }

        Vector3 Direction()
        {
            return Vector3.ProjectOnPlane(trackPoint.position - grabbedObject.transform.position, grabbedObject.transform.up);
        }
    }
}
