/*
 * Interactable object that announces every new instance through a static event raised in Awake and
 * adds optional debug logging around saving, overriding, loading and reading the state restored
 * after a grab. With debugging off, the logging overrides defer to the base class unchanged.
 */
using UnityEngine;
using VRTK;

public class InteractableObject : VRTK_InteractableObject
{
    [Header("For Testing")]
    public bool debugging;

    /// <summary>
    /// Static, so one subscription hears about every instance; only subscribers present before an
    /// instance's Awake are told about it.
    /// </summary>
    public static event InteractableObjectEventHandler InteractableObjectInstantiated;

    protected override void Awake()
    {
        base.Awake();
        if (InteractableObjectInstantiated != null)
        {
            // The sender is the new object; the event args are built with no interacting object.
            InteractableObjectInstantiated(this, SetInteractableObjectEvent(null));
        }
    }

    public override void SaveCurrentState()
    {
        // Nothing is saved while grabbed or snapped in a drop zone, so the values stored before
        // that stay in place.
        if (!IsGrabbed() && !snappedInSnapDropZone)
        {
          
            previousParent = transform.parent;
            // The grabbable flag is saved only for objects that are not swappable.
            if (!IsSwappable())
            {
                previousIsGrabbable = isGrabbable;
            }
            // The kinematic state is saved only when there is a rigidbody.
            if (interactableRigidbody != null)
            {
                previousKinematicState = interactableRigidbody.isKinematic;
            }
            if (debugging) {
                Debug.Log(this.name + " - SaveCurrentState - previousParent = " + previousParent + " - previousIsGrabbable = " + previousIsGrabbable.ToString() + " - previousKinematicState = " + previousKinematicState.ToString());
            }
        }
    }

    public override void OverridePreviousState(Transform previousParent, bool previousKinematic, bool previousGrabbable)
    {
        if (debugging) {
            // The previousParent parameter shadows the field here, so this logs the incoming
            // parent but the stored grabbable and kinematic values.
            Debug.Log(this.name + " - OverridePreviousState - previousParent = " + previousParent + " - previousIsGrabbable = " + previousIsGrabbable.ToString() + " - previousKinematicState = " + previousKinematicState.ToString());
        }
        base.OverridePreviousState(previousParent, previousKinematic, previousGrabbable);
    }
   
    protected override void LoadPreviousState()
    {
        if (debugging) {
            Debug.Log(this.name + " - LoadPreviousState - previousParent = " + previousParent + " - previousIsGrabbable = " + previousIsGrabbable.ToString() + " - previousKinematicState = " + previousKinematicState.ToString());
        }
        base.LoadPreviousState();
    }

    public override void GetPreviousState(out Transform previousParent, out bool previousKinematic, out bool previousGrabbable)
    {
        base.GetPreviousState(out previousParent, out previousKinematic, out previousGrabbable);
        if (debugging) {
            // Logs after the base call has filled the out parameters; the out parameter
            // previousParent is the one printed.
            Debug.Log(this.name + " - GetPreviousState - previousParent = " + previousParent + " - previousIsGrabbable = " + previousIsGrabbable.ToString() + " - previousKinematicState = " + previousKinematicState.ToString());
        }
    }
    protected override void SetTrackPoint(GameObject currentGrabbingObject)
    {
        base.SetTrackPoint(currentGrabbingObject);
    }
}
