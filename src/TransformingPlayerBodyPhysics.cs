/*
 * Extends the player body physics so selected objects get the same handling as grabbed ones, and
 * so a TransformableObject the player stands on cannot be transformed. Each physics step, after
 * the base update, the floor object's nearest TransformableObject is compared with the last one
 * found. The old one is released and the new one is locked.
 */
using UnityEngine;
using VRTK;

public class TransformingPlayerBodyPhysics : PlayerBodyPhysics
{
    TransformableObject transformableFloor;

    /// <summary>
    /// Controller colliders are always set to ignore the body. When ignoreGrabbedCollisions is set,
    /// both VRTK grabs and InteractTransform selections go to the same OnGrabObject and
    /// OnUngrabObject handlers, which are added when state is true and removed when it is false.
    /// </summary>
    protected override void InitControllerListeners(GameObject mappedController, bool state)
    {
        if (mappedController != null)
        {
            IgnoreCollisions(mappedController.GetComponentsInChildren<Collider>(), true);
            VRTK_InteractGrab controllerGrab = mappedController.GetComponentInChildren<VRTK_InteractGrab>();
            if (controllerGrab != null && ignoreGrabbedCollisions)
            {
                if (state)
                {
                    controllerGrab.ControllerGrabInteractableObject += OnGrabObject;
                    controllerGrab.ControllerUngrabInteractableObject += OnUngrabObject;
                }
                else
                {
                    controllerGrab.ControllerGrabInteractableObject -= OnGrabObject;
                    controllerGrab.ControllerUngrabInteractableObject -= OnUngrabObject;
                }
            }

            InteractTransform controllerSelect = mappedController.GetComponentInChildren<InteractTransform>();
            if (controllerSelect != null && ignoreGrabbedCollisions)
            {
                if (state)
                {
                    controllerSelect.ControllerSelectInteractableObject += OnGrabObject;
                    controllerSelect.ControllerUnselectInteractableObject += OnUngrabObject;
                }
                else
                {
                    controllerSelect.ControllerSelectInteractableObject -= OnGrabObject;
                    controllerSelect.ControllerUnselectInteractableObject -= OnUngrabObject;
                }
            }
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        CheckStandingOnTransformable();
    }

    /// <summary>
    /// Example: stepping from floor A onto floor B in one step restores A's isTransformable and
    /// then clears B's. Stepping onto plain ground only restores A, and staying on the same object
    /// does nothing.
    /// </summary>
    protected virtual void CheckStandingOnTransformable()
    {
        TransformableObject newTransformable = (currentValidFloorObject != null) ? currentValidFloorObject.GetComponentInParent<TransformableObject>() : null;

        if(transformableFloor != null && transformableFloor != newTransformable)
        {
            StopStandingOnTransformableFloor();
        }

        if (newTransformable != null && newTransformable != transformableFloor)
        {
            StartStandingOnTransformableFloor(newTransformable);
        }
    }

    protected virtual void StartStandingOnTransformableFloor(TransformableObject transformable)
    {
        transformableFloor = transformable;
        transformable.isTransformable = false;
    }

    protected virtual void StopStandingOnTransformableFloor()
    {
        transformableFloor.isTransformable = true;
        transformableFloor = null;
    }

    /// <summary>
    /// Only a drop counts. With lastFrameFloorY at 1.0 and a tolerance of 0.05, a floor at 0.9
    /// reports a change, while one at 1.2 does not.
    /// </summary>
    protected override bool FloorHeightChanged(float currentY)
    {
        return (lastFrameFloorY - currentY > floorHeightTolerance);
    }
}
