/*
 * Forces a VRTK grab of a chosen interactable by running a coroutine that, once a frame, moves the
 * object to the controller's grab position, forces a touch on it and attempts a grab, until the
 * grab interactor reports holding it. ForceGrab stops any routine still running for the earlier
 * target before starting a new one, and StopForceGrab and OnDisable cancel it. The target's
 * disableWhenIdle flag is saved before the routine clears it and is restored on completion or
 * cancellation. Awake finds the touch and grab interactors on this object or its parents, so they
 * must exist before ForceGrab is called.
 */
using UnityEngine;
using System.Collections;
using VRTK;

public delegate void InteractForceGrabEventHandler(object sender);

public class InteractForceGrab : MonoBehaviour
{
    [Tooltip("The Interactable Object that will be grabbed by the Interact Grab.")]
    public VRTK_InteractableObject objectToGrab;

    /// <summary>
    /// Raised by OnForceGrabCompleted once the coroutine sees the grab interactor holding the
    /// target.
    /// </summary>
    public event InteractForceGrabEventHandler ForceGrabCompleted;

    protected VRTK_InteractTouch interactTouch;
    protected VRTK_InteractGrab interactGrab;
    protected Coroutine autoGrabRoutine;
    /// <summary>
    /// The target's disableWhenIdle value, saved before the coroutine sets it to false so it can be
    /// put back afterwards.
    /// </summary>
    protected bool grabbableObjectDisableState;

    public virtual void OnForceGrabCompleted()
    {
        if (ForceGrabCompleted != null)
        {
            ForceGrabCompleted(this);
        }
    }

    public virtual void ForceGrab(GameObject objectToGrab)
    {
        VRTK_InteractableObject interactable = objectToGrab.GetComponent<VRTK_InteractableObject>();
        ForceGrab(interactable);
    }

    public virtual void ForceGrab(VRTK_InteractableObject objectToGrab)
    {
        // Null objects, non-grabbable objects and an object the grab interactor already holds are
        // ignored.
        if (objectToGrab != null && objectToGrab.isGrabbable && interactGrab.GetGrabbedObject() != objectToGrab.gameObject)
        {
            // Cancels a routine still running for the previous target, which restores that
            // target's disableWhenIdle, before switching targets.
            StopForceGrab(this.objectToGrab);
            this.objectToGrab = objectToGrab;
            grabbableObjectDisableState = objectToGrab.disableWhenIdle;
            autoGrabRoutine = StartCoroutine(AttemptForceGrab());
        }
    }

    public virtual void StopForceGrab(VRTK_InteractableObject objectToGrab)
    {
        // Only acts when the passed object is the current target and a routine is running;
        // otherwise nothing is stopped or restored.
        if (this.objectToGrab == objectToGrab && autoGrabRoutine != null)
        {
            StopCoroutine(autoGrabRoutine);
            autoGrabRoutine = null;
            objectToGrab.disableWhenIdle = grabbableObjectDisableState;
        }
    }

    protected virtual void Awake()
    {
        interactTouch = (interactTouch != null ? interactTouch : GetComponentInParent<VRTK_InteractTouch>());
        interactGrab = (interactGrab != null ? interactGrab : GetComponentInParent<VRTK_InteractGrab>());
    }

    protected virtual void OnEnable()
    {

    }

    protected virtual void OnDisable()
    {
        StopForceGrab(objectToGrab);
    }

    protected virtual IEnumerator AttemptForceGrab()
    {
        // Waits one frame at a time until the grab interactor has an attach point.
        while (interactGrab.controllerAttachPoint == null)
        {
            yield return true;
        }
        // Keeps the target enabled and awake for the whole attempt so touch and grab can act on
        // it.
        objectToGrab.disableWhenIdle = false;
        objectToGrab.enabled = true;

        while (interactGrab.GetGrabbedObject() != objectToGrab.gameObject)
        {
            // Releases whatever else is held so the target can take its place.
            if (interactGrab.GetGrabbedObject() != null)
            {
                interactGrab.ForceRelease();
            }
            objectToGrab.transform.position = GetGrabPosition();
            // Ends a touch on any other object before forcing the touch onto the target.
            if (interactTouch.GetTouchedObject() != null && interactTouch.GetTouchedObject() != objectToGrab.gameObject)
            {
                interactTouch.ForceStopTouching();
            }
            interactTouch.ForceTouch(objectToGrab.gameObject);
            // A grab is only attempted once the touch has taken; otherwise the loop retries next
            // frame.
            if (interactTouch.GetTouchedObject() == objectToGrab.gameObject)
            {
                interactGrab.AttemptGrab();
            }
            yield return null;
        }
        // Cleared before the event, so StopForceGrab no longer treats this target as having a
        // running routine.
        autoGrabRoutine = null;
        OnForceGrabCompleted();
        objectToGrab.disableWhenIdle = grabbableObjectDisableState;
    }

    protected virtual Vector3 GetGrabPosition()
    {
        // An active pointer that interacts with objects supplies its object interactor's position;
        // otherwise the centre of the first controller collider's bounds is used.
        VRTK_Pointer pointer = interactTouch.GetComponent<VRTK_Pointer>();

        if (pointer != null && pointer.interactWithObjects && pointer.IsPointerActive())
        {
            return pointer.pointerRenderer.GetObjectInteractor().transform.position;
        }
        return interactTouch.ControllerColliders()[0].bounds.center;
    }
}
