/*
 * Extends the stock straight pointer so that it decides validity for itself each time its colour
 * changes, and reports that decision through IsValidCollision. It hides its renderers entirely
 * when the current colour is clear. When object interaction is switched on, it moves the
 * controller's grab attach point to the pointer tip. When interaction is switched off, it releases
 * any held object and restores the original attach point. ChangeColor writes the shared isValid
 * flag, and IsValidCollision reads it.
 */
using UnityEngine;
using VRTK;

public class StraightPointerRenderer : VRTK_StraightPointerRenderer
{
    public bool isValid;
    protected bool previousIsValid;

    protected override void CreatePointerOriginTransformFollow()
    {
        pointerOriginTransformFollowGameObject = new GameObject(VRTK_SharedMethods.GenerateVRTKObjectName(true, gameObject.name, "BasePointerRenderer_Origin_Smoothed"));
        pointerOriginTransformFollow = pointerOriginTransformFollowGameObject.AddComponent<VRTK_TransformFollow>();
        // The follow component starts disabled, does not copy scale, and updates during Update.
        pointerOriginTransformFollow.enabled = false;
        pointerOriginTransformFollow.moment = VRTK_TransformFollow.FollowMoment.OnUpdate;
        pointerOriginTransformFollow.followsScale = false;
    }


    public override bool IsValidCollision()
    {
        return isValid;
    }

    protected override void ChangeColor(Color givenColor)
    {
        previousColor = currentColor;
        previousIsValid = isValid;
        // The result is false whenever an active play-area cursor is colliding. Otherwise it is
        // true only if ValidDestination passes and the controlling pointer can select. When there
        // is no controlling pointer, the selection test counts as passed. Example: a valid
        // destination with CanSelect false gives isValid false.
        isValid = playareaCursor != null && playareaCursor.IsActive() && playareaCursor.HasCollided() ? false : (ValidDestination() ? (controllingPointer != null ? controllingPointer.CanSelect() : true) : false);
        if (!isValid)
        {
            // An invalid state overrides whatever colour was requested, so the beam always shows
            // the invalid colour in that state.
            givenColor = invalidCollisionColor;

        }

        currentColor = givenColor;

        ChangeMaterial(givenColor);

        // Comparing validity as well as colour means a flip in validity is still reported when the
        // colour stays the same.
        if (previousColor != currentColor || previousIsValid != isValid)
        {
            EmitStateEvent();
        }
    }

    protected override void ToggleRendererVisibility(GameObject givenObject, bool state)
    {
        if (givenObject != null)
        {
            Renderer[] rendererComponents = givenObject.GetComponentsInChildren<Renderer>();
            for(int i = 0; i < rendererComponents.Length; i++)
            {
                // A clear colour disables every renderer even when the requested state is visible.
                if (currentColor == Color.clear)
                {
                    rendererComponents[i].enabled = false;
                }
                else
                {
                    rendererComponents[i].enabled = state;
                }
            }
        }
    }

    protected override void ToggleObjectInteraction(bool state)
    {
        if (controllingPointer != null && controllingPointer.interactWithObjects)
        {
            if (state && controllingPointer.grabToPointerTip && controllerGrabScript != null && objectInteractorAttachPoint != null)
            {
                // The original attach point is saved only when it is not already the tip's
                // rigidbody. Repeated enabling therefore cannot overwrite the saved original with
                // the tip.
                if (controllerGrabScript.controllerAttachPoint != objectInteractorAttachPoint.GetComponent<Rigidbody>())
                {
                    savedAttachPoint = controllerGrabScript.controllerAttachPoint;
                }
                controllerGrabScript.controllerAttachPoint = objectInteractorAttachPoint.GetComponent<Rigidbody>();
                attachedToInteractorAttachPoint = true;
            }
            if (!state && controllingPointer.grabToPointerTip && controllerGrabScript != null)
            {
                if (attachedToInteractorAttachPoint)
                {
                    // An object held at the tip is force-released before the original attach point
                    // is put back.
                    controllerGrabScript.ForceRelease(true);
                }
                if (savedAttachPoint != null)
                {
                    controllerGrabScript.controllerAttachPoint = savedAttachPoint;
                    savedAttachPoint = null;
                }
                attachedToInteractorAttachPoint = false;
                // Clearing the saved length lets the next locked grab record a fresh length.
                savedBeamLength = 0f;
            }
            if (objectInteractor != null)
            {
                objectInteractor.SetActive(state);
            }
        }
    }
}
