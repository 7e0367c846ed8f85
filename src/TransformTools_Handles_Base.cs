/*
 * Turns a VRTK interactable into a transform handle whose movement since the grab is reported as a
 * delta. On grab, the handle object's transform is snapshotted and HandleGrabbed is raised.
 * GetDelta then returns the current transform minus that snapshot, or null while nothing is held.
 * On ungrab, HandleUngrabbed is raised, the snapshot is cleared, and the handle object is
 * re-parented under this transform with its local values reset. The same reset runs on Awake and
 * OnDisable. Touch and grabbable state are shown by recoloring the whole hierarchy.
 */
using UnityEngine;
using VRTK;

public class TransformTools_Handles_Base : MonoBehaviour
{
    public VRTK_InteractableObject interactable;
    public Color defaultColor = Color.clear;
    public Color touchColor = Color.yellow;
    public Transform transformable;

    protected TransformData initial;
    
    /// <summary>
    /// This is the grabbable child object itself, so interactable must be set in the inspector or
    /// found in Awake before it is read.
    /// </summary>
    public Transform handleObject
	{
        get
		{
            return interactable.transform;
		}
	}

    //Effectively multicast delegates
    public event TransformToolsEventHandler HandleGrabbed;
    public event TransformToolsEventHandler HandleUngrabbed;

    /// <summary>
    /// Get an indicator of what the object's current transform displacement should be, relative to the object's
    /// transform at time of grab. In the world space of the object transform.
    /// </summary>
    /// <returns>A TransformToolsTransformData that describes the current inferred handle transformation.</returns>
    public virtual TransformData GetDelta()
    {
        if (initial == null)
            return null;
        return new TransformData(handleObject) - initial;
    }

    public virtual void SetHandleGrabbable(bool grabbable)
    {
        EnableHandleColliders(grabbable);
        if (grabbable) {
            // Color.clear means there is no default color, so the handle keeps its current color,
            // while disabling always turns it grey.
            if (defaultColor != Color.clear)
                SetHandleColor(defaultColor);
        }
        else
            SetHandleColor(Color.grey);
    }

    protected virtual void Awake()
    {
        InitializeHandle();
    }

    protected virtual void OnDisable()
    {
        ResetHandleTransform();
    }

    /// <summary>
    /// Initialize the handle object and related attributes.
    /// </summary>
    protected virtual void InitializeHandle()
    {
        if (interactable == null)
            interactable = GetComponentInChildren<VRTK_InteractableObject>();
        
        interactable.InteractableObjectTouched += OnHandleTouched;
        interactable.InteractableObjectUntouched += OnHandleUntouched;
        interactable.InteractableObjectGrabbed += OnHandleGrabbed;
        interactable.InteractableObjectUngrabbed += OnHandleUngrabbed;

        ResetHandleTransform();
    }

    protected virtual void SetHandleColor(Color c)
    {
        ColorSetter.SetColorRecursive(gameObject, c);
    }

    protected virtual void ResetHandleTransform()
    {
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;

        // This pulls the handle object back under this transform after a grab may have moved or
        // re-parented it, so the next grab starts from the handle's rest pose.
        handleObject.parent = transform;
        handleObject.ResetLocal(true, true, true);
    }

    protected virtual void EnableHandleColliders(bool enable)
    {
        foreach (Collider c in gameObject.GetComponentsInChildren<Collider>())
            c.enabled = enable;
    }

    #region EVENT SUBSCRIBERS
    protected virtual void OnHandleTouched(object sender, InteractableObjectEventArgs args)
	{
        SetHandleColor(touchColor);
    }

    protected virtual void OnHandleUntouched(object sender, InteractableObjectEventArgs args)
    {
        // This restores defaultColor even when it is Color.clear, unlike SetHandleGrabbable.
        SetHandleColor(defaultColor);
    }

    protected virtual void OnHandleGrabbed(object sender, InteractableObjectEventArgs args)
    {
        initial = new TransformData(handleObject);
        OnHandleGrabbed(SetTransformToolsEventArgs());
    }

    protected virtual void OnHandleUngrabbed(object sender, InteractableObjectEventArgs args)
    {
        // Listeners run before initial is cleared and the handle is reset, so they can still call
        // GetDelta for the final delta.
        OnHandleUngrabbed(SetTransformToolsEventArgs());
        initial = null;

        ResetHandleTransform();
    }

    protected virtual void OnHandleGrabbed(TransformToolsEventArgs e)
	{
        if (HandleGrabbed != null)
            HandleGrabbed(this, e);
    }

    protected virtual void OnHandleUngrabbed(TransformToolsEventArgs e)
    {
        if (HandleUngrabbed != null)
            HandleUngrabbed(this, e);
    }
    #endregion

    protected virtual TransformToolsEventArgs SetTransformToolsEventArgs()
	{
        return new TransformToolsEventArgs();
	}
}
