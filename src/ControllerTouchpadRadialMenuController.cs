/*
 * Touch and untouch of the touchpad only set the inherited touchpadTouched flag; these overrides
 * do nothing else.
 */
using UnityEngine;
using VRTK;

public class ControllerTouchpadRadialMenuController : VRTK_RadialMenuController
{
    protected override void DoTouchpadTouched(object sender, ControllerInteractionEventArgs e)
    {
        touchpadTouched = true;
    }

    protected override void DoTouchpadUntouched(object sender, ControllerInteractionEventArgs e)
    {
        touchpadTouched = false;
    }
}
