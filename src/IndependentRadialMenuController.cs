/*
 * Drives a VRTK independent radial menu. Its events come from an interactable above it or, failing
 * that, from the interactableObject of a RadialMenuManager above it. UpdateEventsManager rewires
 * the menu whenever that source changes. While the menu is shown, Update places it between the
 * headset's parent and the events object, scales it with headset distance and fits the menu
 * collider around it. The touch handlers register both the touching object and its pointer's
 * object interactor, so both count as interacting.
 */
using System.Collections.Generic;
using UnityEngine;
using VRTK;
using UnityEngine.UI;

public class IndependentRadialMenuController : VRTK_IndependentRadialMenuController
{
    /// <summary>
    /// Same as base.UpdateEventsManager but detects if the eventsManager is owned by a TORRELIO RadialMenuManager
    /// </summary>
    public override void UpdateEventsManager()
    {
        VRTK_InteractableObject interactableObject = transform.GetComponentInParent<VRTK_InteractableObject>();
        if (interactableObject == null)
        {
            RadialMenuManager manager = transform.GetComponentInParent<RadialMenuManager>();
            if (manager != null)
            {
                interactableObject = manager.interactableObject;
            }
        }

        // On a change, OnDisable drops the old subscriptions before the switch. OnEnable then
        // subscribes to the new source, and the menu collider is destroyed and rebuilt by
        // Initialize.
        if (interactableObject != eventsManager)
        {
            if (eventsManager != null)
            {
                OnDisable();
            }

            eventsManager = interactableObject;

            OnEnable();

            Destroy(menuCollider);
            Initialize();
        }
    }

    protected override void OnDestroy()
    {
        if (addMenuCollider && menuCollider != null)
        {
            Destroy(menuCollider);
        }
        base.OnDestroy();
    }

    protected override void Update()
    {
        base.Update();
        if (menu.isShown && rotateTowards != null)
        {
            transform.position = MenuLocation();
            // Scale follows distance to the headset, clamped to 1–10: 3 units away gives 3, 0.5
            // gives 1 and 20 gives 10.
            transform.localScale = Vector3.one * Mathf.Clamp(VRTKUtilities.DistanceToHeadset(transform), 1f, 10f);
            if (!menuCollider.enabled)
            {
                menuCollider.enabled = true;
            }

            // The centre is the menu's offset from the events object, expressed in that object's
            // local axes.
            menuCollider.center = eventsManager.transform.InverseTransformVector(transform.position - eventsManager.transform.position);
            // Half the first child's rect width is scaled to world size and multiplied by
            // colliderRadiusMultiplier. It is then divided by the largest lossy scale axis of the
            // collider's object, because a sphere collider's radius is scaled by that axis. For
            // example, menu scale 2, width 100, multiplier 1 and collider scale 2 give 2 × 50 / 2
            // = 50.
            menuCollider.radius = (transform.lossyScale.x * (transform.GetChild(0).GetComponent<RectTransform>().rect.width / 2f)) * colliderRadiusMultiplier / Mathf.Max(new float[3]
                                                                                                                                                                    {
                                                                                                                                                                        menuCollider.transform.lossyScale.x,
                                                                                                                                                                        menuCollider.transform.lossyScale.y,
                                                                                                                                                                        menuCollider.transform.lossyScale.z
                                                                                                                                                                    });
        }
    }

    protected virtual Vector3 MenuLocation()
    {
        Transform playerParent = VRTK_DeviceFinder.HeadsetTransform().parent;
        if (playerParent == null)
        {
            VRTK_Logger.Warn(VRTK_Logger.GetCommonMessage(VRTK_Logger.CommonMessageKeys.COULD_NOT_FIND_OBJECT_FOR_ACTION, "IndependentRadialMenu", "an object", "rotate towards"));
        }

        // The menu sits offsetMultiplier units from the headset's parent toward the events object,
        // then 0.4 down. With the parent at the origin, the object at (0, 1, 2) and a multiplier
        // of 1, the direction is (0, 0.447, 0.894) and the position (0, 0.047, 0.894).
        Vector3 directionNormal = Vector3.Normalize(eventsManager.transform.position - playerParent.position);
        return playerParent.position + (offsetMultiplier * directionNormal) + (Vector3.up * -0.4f);
    }

    protected override void ObjectTouched(object sender, InteractableObjectEventArgs e)
    {
        // Expects the touching object to carry a VRTK_Pointer with a pointer renderer; its object
        // interactor is registered alongside the touching object itself.
        collidingObjects.Add(e.interactingObject.GetComponent<VRTK_Pointer>().pointerRenderer.GetObjectInteractor());
        collidingObjects.Add(e.interactingObject);
        VRTK_SharedMethods.AddListValue(interactingObjects, e.interactingObject.GetComponent<VRTK_Pointer>().pointerRenderer.GetObjectInteractor(), true);
        VRTK_SharedMethods.AddListValue(interactingObjects, e.interactingObject, true);
        if (addMenuCollider && menuCollider != null)
        {
            SetColliderState(true, e);
            // A delayed collider disable left by an earlier untouch is stopped, so the collider
            // stays on while touched.
            if (delayedSetColliderEnabledRoutine != null)
            {
                StopCoroutine(delayedSetColliderEnabledRoutine);
            }
        }
    }

    protected override void ObjectUntouched(object sender, InteractableObjectEventArgs e)
    {
        collidingObjects.Remove(e.interactingObject.GetComponent<VRTK_Pointer>().pointerRenderer.GetObjectInteractor());
        collidingObjects.Remove(e.interactingObject);
        // Interactors are dropped when the menu hides on release and no click is waiting to
        // execute on unclick, or when this controller sent the event itself.
        if (((!menu.executeOnUnclick || !isClicked) && menu.hideOnRelease) || sender == (object)this)
        {
            interactingObjects.Remove(e.interactingObject.GetComponent<VRTK_Pointer>().pointerRenderer.GetObjectInteractor());
            interactingObjects.Remove(e.interactingObject);
            if (addMenuCollider && menuCollider != null)
            {
                // The collider is switched off after 0.25 s, and a new touch cancels this in
                // ObjectTouched.
                delayedSetColliderEnabledRoutine = StartCoroutine(DelayedSetColliderEnabled(false, 0.25f, e));
            }
        }
    }
}
