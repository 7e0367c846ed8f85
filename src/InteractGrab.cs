using UnityEngine;
using VRTK;

public class InteractGrab : VRTK_InteractGrab
{



    protected override void IncrementGrabState()
    {
        bool canGrab = IsObjectGrabbable(interactTouch.GetTouchedObject()) && !IsObjectHoldOnGrab(interactTouch.GetTouchedObject());
        bool holdButtonPressed = grabbedObject != null;
        if (interactTouch != null && (canGrab || holdButtonPressed))
        {
            grabEnabledState += 1;
        }
    }

}
