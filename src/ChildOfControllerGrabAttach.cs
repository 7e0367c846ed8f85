/*
 * Places a grabbed object on the controller attach point, copying rotation only when
 * followRotation is set; with a snap handle, the handle instead lands on the attach point.
 */
using UnityEngine;
using VRTK.GrabAttachMechanics;

public class ChildOfControllerGrabAttach : VRTK_ChildOfControllerGrabAttach
{
    public bool followRotation = true;

    protected override void SetSnappedObjectPosition(GameObject obj)
    {
        if (grabbedSnapHandle == null)
        {
            obj.transform.position = controllerAttachPoint.transform.position;

            if (followRotation)
            {
                obj.transform.rotation = controllerAttachPoint.transform.rotation;
            }
        }

        else
        {
            // Rotation is set first so the handle offset below reflects the new orientation; for a
            // handle directly under the object, its world rotation then equals the attach point's.
            obj.transform.rotation = controllerAttachPoint.transform.rotation * Quaternion.Inverse(grabbedSnapHandle.transform.localRotation);
            obj.transform.position =
                controllerAttachPoint.transform.position - // base position
                (grabbedSnapHandle.transform.position - obj.transform.position); //minus the difference between the snapHandle and the object
        }
    }
}
