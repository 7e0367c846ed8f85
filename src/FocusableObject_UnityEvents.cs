using UnityEngine;
using UnityEngine.Events;
using VRTK;
using VRTK.UnityEventHelper;

/// <summary>
/// Helper class to add support for the FocusableObject script to the Unity Inspector.
/// </summary>
/// <remarks>
/// This is required to support accessing FocusableObject events in the Unity Editor. 
/// Unity does not allow UnityEvents to access any kind of Action, Func, or custom EventHandler definitions.
/// </remarks>
public sealed class FocusableObject_UnityEvents : VRTK_UnityEvents<FocusableObject>
{
    /// <summary>
    /// Class representing a FocusableObjectEvent as a UnityEvent of type (object, FocusableObjectEventArgs).
    /// </summary>
    [System.Serializable]
    public sealed class FocusableObjectEvent : UnityEvent<object, FocusableObjectEventArgs>
    { }

    /// <summary>
    /// This event will emit the object that triggered the event as well as the event data when the object is focused.
    /// </summary>
    public FocusableObjectEvent OnFocused = new FocusableObjectEvent();

    /// <summary>
    /// This event will emit the object that triggered the event as well as the event data when the object is unfocused.
    /// </summary>
    public FocusableObjectEvent OnUnfocused = new FocusableObjectEvent();

    protected override void AddListeners(FocusableObject component)
    {
        component.FocusableObjectFocused += new FocusableObjectEventHandler(Focused);
        component.FocusableObjectUnfocused += new FocusableObjectEventHandler(Unfocused);
    }

    protected override void RemoveListeners(FocusableObject component)
    {
        component.FocusableObjectFocused -= new FocusableObjectEventHandler(Focused);
        component.FocusableObjectUnfocused -= new FocusableObjectEventHandler(Unfocused);
    }

    private void Focused(object o, FocusableObjectEventArgs e)
    {
        OnFocused.Invoke(o, e);
    }

    private void Unfocused(object o, FocusableObjectEventArgs e)
    {
        OnUnfocused.Invoke(o, e);
    }
}
