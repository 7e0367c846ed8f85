/*
 * Extends VRTK near touch so the created collider container goes on the Ignore Raycast layer while
 * ignoreRaycast is set.
 */
using UnityEngine;
using VRTK;

public class InteractNearTouch : VRTK_InteractNearTouch
{
    public bool ignoreRaycast = true;

    protected override void CreateNearTouchCollider()
    {
        base.CreateNearTouchCollider();
        if (ignoreRaycast) {
            neartouchColliderContainer.layer = LayerMask.NameToLayer("Ignore Raycast");
        }
    }


}
