// Stand-in for VRTK.GrabAttachMechanics.VRTK_MoveTransformGrabAttach (VRTK stand-in, see
// README.md): the grabbed object stays where it is in the hierarchy and moves with its track point,
// keeping the offset it had when grabbed; it does not turn.
using UnityEngine;

namespace VRTK.GrabAttachMechanics
{
    public class VRTK_MoveTransformGrabAttach : VRTK_BaseGrabAttach
    {
        Vector3 offset;

        protected override void Initialise()
        {
            tracked = true;
            climbable = false;
            kinematic = true;
        }

        public override bool StartGrab(GameObject grabbingObject, GameObject givenGrabbedObject, Rigidbody givenControllerAttachPoint)
        {
            base.StartGrab(grabbingObject, givenGrabbedObject, givenControllerAttachPoint);
            offset = givenGrabbedObject.transform.position - trackPoint.position;
            return true;
        }

        internal override void ProcessUpdate()
        {
            grabbedObject.transform.position = trackPoint.position + offset;
        }
    }
}
