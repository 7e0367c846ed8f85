/*
 * Changes VRTK grab-state counting so a press counts only when the touched object is grabbable and
 * not hold-on-grab, or something is held.
 */
using UnityEngine;
using VRTK;

public class InteractGrab : VRTK_InteractGrab
{



    protected override void IncrementGrabState()
    {
        bool canGrab = IsObjectGrabbable(interactTouch.GetTouchedObject()) && !IsObjectHoldOnGrab(interactTouch.GetTouchedObject());
        bool isHoldingObject = grabbedObject != null;
        if (interactTouch != null && (canGrab || isHoldingObject))
        {
            grabEnabledState += 1;
        }
    }

}
