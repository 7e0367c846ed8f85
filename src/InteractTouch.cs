/*
 * Customises VRTK touch detection: it builds the controller's collider container either from the
 * SDK's default collider prefab or from a custom container, and picks the touched interactable
 * during trigger stays. destroyColliderOnDisable records whether the container was instantiated
 * here, so DestroyTouchCollider destroys only copies and leaves a custom container that is already
 * a child in place. OnTriggerStay claims the first valid interactable while nothing is touched and
 * raises the start-touch and touch events in the same step.
 */
using UnityEngine;
using VRTK;

public class InteractTouch : VRTK_InteractTouch
{
    protected override void OnDisable()
    {
        base.OnDisable();
    }

   protected override void CreateTouchCollider()
    {
      string controllerColliderResourcePath = VRTK_SDK_Bridge.GetControllerDefaultColliderPath(VRTK_DeviceFinder.GetControllerHand(gameObject));

        // An empty path returns before any container is built.
        if (controllerColliderResourcePath == "")
        {
            return;
        }
        UnityEngine.Object controllerColliderResource = Resources.Load(controllerColliderResourcePath);
        if (customColliderContainer == null)
        {
            if (controllerColliderResource == null)
            {
                // A missing default prefab is logged and leaves the container unbuilt.
                VRTK_Logger.Error(VRTK_Logger.GetCommonMessage(VRTK_Logger.CommonMessageKeys.SDK_OBJECT_NOT_FOUND, "default collider prefab", "Controller SDK"));
                return;
            }
            // Destroys a container this component created earlier before instantiating the new
            // one.
            if (destroyColliderOnDisable)
            {
                Destroy(controllerCollisionDetector);
            }
            // The copy is placed, parented and scaled to the controller, and flagged as owned so
            // it is destroyed later.
            controllerCollisionDetector = Instantiate(controllerColliderResource, transform.position, transform.rotation) as GameObject;
            controllerCollisionDetector.transform.SetParent(transform);
            controllerCollisionDetector.transform.localScale = transform.localScale;
            controllerCollisionDetector.name = VRTK_SharedMethods.GenerateVRTKObjectName(true, "Controller", "CollidersContainer");
            destroyColliderOnDisable = true;

        }
        else if (CustomRigidBodyIsChild())
        {
            // A custom container already under this controller is used as it is and never
            // destroyed here.
            controllerCollisionDetector = customColliderContainer;
            destroyColliderOnDisable = false;
        }
        else
        {
            // Otherwise the custom container is copied onto the controller and the copy is owned.
            controllerCollisionDetector = Instantiate(customColliderContainer, transform.position, transform.rotation);
            controllerCollisionDetector.transform.SetParent(transform);
            controllerCollisionDetector.transform.localScale = transform.localScale;
            destroyColliderOnDisable = true;
        }

        // Makes sure the container carries a VRTK_PlayerObject marked as Collider, adding one when
        // missing.
        var playerObjectComponent = controllerCollisionDetector.GetComponent<VRTK_PlayerObject>();
        if (playerObjectComponent == null)
        {
            playerObjectComponent = controllerCollisionDetector.AddComponent<VRTK_PlayerObject>();
        }
        playerObjectComponent.objectType = VRTK_PlayerObject.ObjectTypes.Collider;
    }

    protected override void DestroyTouchCollider()
    {
        if (destroyColliderOnDisable)
        {
            Destroy(controllerCollisionDetector);
        }
    }


    protected override void OnTriggerStay(Collider collider)
    {
        GameObject collidedWith = TriggerStart(collider);

        // triggerIsColliding is set while nothing is touched or when the collider belongs to the
        // touched object's hierarchy.
        if (touchedObject == null || collider.transform.IsChildOf(touchedObject.transform))
        {
            triggerIsColliding = true;
        }

        // A new object is claimed only while nothing is touched, so the first valid interactable
        // keeps the touch until it ends.
        if (touchedObject == null && collidedWith != null)
        {
            touchedObject = collidedWith;

            VRTK_InteractableObject touchedObjectScript = touchedObject.GetComponent<VRTK_InteractableObject>();
            // A controller not allowed to touch this object ends the touch at once, before any
            // event is raised.
            if (touchedObjectScript != null && !touchedObjectScript.IsValidInteractableController(gameObject, touchedObjectScript.allowedTouchControllers))
            {
                CleanupEndTouch();
                return;
            }

            // Raises start-touch, records the touched colliders, hides the controller and starts
            // touching in that order.
            OnControllerStartTouchInteractableObject(SetControllerInteractEvent(touchedObject));
            StoreTouchedObjectColliders(collider);

            ToggleControllerVisibility(false);

            touchedObjectScript.StartTouching(this);
            OnControllerTouchInteractableObject(SetControllerInteractEvent(touchedObject)); //A hacker proofing measure against InteractableObjectTouched not being sent when fast colliders obscure the object too quickly for the OnTriggerStay event to get called the next frame by Unity.
        }

    }

    /// <summary>
    /// Routes the collider's GameObject to the lookup below.
    /// </summary>
    protected override GameObject GetColliderInteractableObject(Collider collider)
    {
        return GetColliderInteractableObject(collider.gameObject);
    }

    protected virtual GameObject GetColliderInteractableObject(GameObject collider)
    {
        // Takes the nearest interactable at or above the collider; if it is disabled and not
        // disableWhenIdle, the search restarts from its parent. Example: a collider under disabled
        // B, which sits under enabled A, returns A; with no usable interactable above it the
        // result is null.
        VRTK_InteractableObject interactableObject = collider.GetComponentInParent<VRTK_InteractableObject>();
        if (interactableObject != null)
        {
            if (interactableObject.enabled || interactableObject.disableWhenIdle)
            {
                return interactableObject.gameObject;
            }
            else if (interactableObject.transform.parent != null)
            {
                return GetColliderInteractableObject(interactableObject.transform.parent.gameObject);
            }
        }
        return null;
    }

    
    
}
