/*
 * Uses VRTK's move-transform grab but tracks the controller's own point directly, reporting it as
 * not custom.
 */
using UnityEngine;
using VRTK;
using VRTK.GrabAttachMechanics;

public class GrabMechanic_Move : VRTK_MoveTransformGrabAttach
{
    public override Transform CreateTrackPoint(Transform controllerPoint, GameObject currentGrabbedObject, GameObject currentGrabbingObject, ref bool customTrackPoint)
    {
        customTrackPoint = false;
        return controllerPoint;
    }
}
