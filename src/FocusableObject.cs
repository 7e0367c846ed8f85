using System.Collections.Generic;
using UnityEngine;
using VRTK;
using VRTK.GrabAttachMechanics;

public class FocusableObjectEventArgs
{
    public GameObject interactingObject;
}

public delegate void FocusableObjectEventHandler(object sender, FocusableObjectEventArgs e);

/// <summary>
/// The Focusable Object script provides all of the pre-defined functionality for objects that can be focused on (even when not being interacted with).
/// Far pointers, for example, set an interactable object to focused without needing to invoke a touch or use on the object.
/// </summary>
public class FocusableObject : MonoBehaviour
{
    /// <summary>
    /// Determines whether the object is focused when it is enabled.
    /// </summary>
    public bool focusOnEnable;
    /// <summary>
    /// A flag to determine if the object is focusable.
    /// </summary>
    public bool isFocusable = true;

    [Header("Focus")]

    /// <summary>
    /// Determines if the object can be focused on when being transformed (eg. rotated / scaled).
    /// </summary>
    public bool focusIfTransforming = true;
    /// <summary>
    /// Determines if the object can be focused on when being touched.
    /// </summary>
    public bool focusIfTouching = true;
    /// <summary>
    /// Determines if the object can be focused on when being hovered over in a UI element.
    /// </summary>
    public bool focusIfUIHovering = true;

    [Header("Unfocus")]

    /// <summary>
    /// Determines whether the object becomes unfocused when second the focus button is pressed. This is mainly used for far pointers to allow the use of multiple far click points.
    /// </summary>
    public bool unfocusOnSecondFocusButtonPress = true;
    /// <summary>
    /// Determines whether the object becomes unfocused when a teleport action is performed.
    /// </summary>
    public bool unfocusOnTeleport = true;
    /// <summary>
    /// Determines whether the object becomes unfocused when grab (and dispose of collision) attachment is grabbed.
    /// </summary>
    public bool unfocusOnGrab = true;
    /// <summary>
    /// Determines whether the object becomes unfocused when a transform event (eg. rotate / scale) is made.
    /// </summary>
    public bool unfocusOnTransform = true;

    public event FocusableObjectEventHandler FocusableObjectFocused;
    public event FocusableObjectEventHandler FocusableObjectUnfocused;

    /// <summary>
    /// A list of game objects that focus this focusable object.
    /// </summary>
    protected List<GameObject> focusingControllers = new List<GameObject>();

    /// <summary>
    /// The OnFocusableObjectFocused method is a virtual method that can be used to emit a Focused event.
    /// </summary>
    /// <param name="e">A FocusableObjectEventArgs containing the data of the event.</param>
    public virtual void OnFocusableObjectFocused(FocusableObjectEventArgs e)
    {
        if (FocusableObjectFocused != null)
            FocusableObjectFocused(this, e);
    }

    /// <summary>
    /// The OnFocusableObjectUnfocused method is a virtual method that can be used to emit an Unfocused event.
    /// </summary>
    /// <param name="e">A FocusableObjectEventArgs containing the data of the event.</param>
    public virtual void OnFocusableObjectUnfocused(FocusableObjectEventArgs e)
    {
        if (FocusableObjectUnfocused != null)
            FocusableObjectUnfocused(this, e);
    }

    /// <summary>
    /// Determines whether the object is focused.
    /// </summary>
    /// <param name="focusedBy">An optional GameObject to check if the object is focused by a specific controller.</param>
    /// <returns>Returns true if the object is focused.</returns>
    public virtual bool IsFocused(GameObject focusedBy = null)
    {
        if (focusedBy != null)
            return focusingControllers.Contains(focusedBy);

        return focusingControllers.Count > 0;
    }

    /// <summary>
    /// Gets the current game object that is focusing the focusable object.
    /// </summary>
    /// <returns>Returns the first game object from the list of focusing controllers (if it exists).</returns>
    public virtual GameObject GetFocusingObject()
    {
        if (IsFocused() == false)
            return null;

        return focusingControllers[0];
    }

    /// <summary>
    /// Gets the secondary game object that is focusing the focusable object.
    /// </summary>
    /// <returns>Returns the second game object from the list of focusing controllers (if it exists).</returns>
    public virtual GameObject GetSecondaryFocusingObject()
    {
        if (focusingControllers.Count <= 1)
            return null;

        return focusingControllers[1];
    }

    /// <summary>
    /// Forces the focusable object to unfocus all from all controllers.
    /// </summary>
    public virtual void ForceUnfocus()
    {
        if (IsFocused())
        {
            InteractFocus currentFocusingController = GetFocusingObject().GetComponentInChildren<InteractFocus>();
            if (currentFocusingController != null)
            {
                currentFocusingController.ForceUnfocus();
            }
        }
    }

    /// <summary>
    /// The Focus method is used to set the object as focused against the given focusing object.
    /// </summary>
    /// <param name="focusingObject">The focusing object to add focus to the focusable object.</param>
    public virtual void Focus(InteractFocus focusingObject)
    {
        if (focusingObject == null)
        {
            return;
        }

        GameObject controller = focusingObject.gameObject;
        if (focusingControllers.Contains(controller))
        {
            return;
        }

        SharedMethods.AddListValue(focusingControllers, focusingObject.gameObject, true);
        if (focusingControllers.Count == 1)
        {
            PrimaryControllerFocus(controller);
            OnFocusableObjectFocused(SetFocusableObjectEventArgs(controller));
        }
        else
        {
            //If the object is already focused then it's no longer focusable
            isFocusable = false;
        }
    }

    /// <summary>
    /// The Unfocused method is used to unfocus the object from the given focusing object.
    /// </summary>
    /// <param name="previousFocusingObject">The currently unfocusing object.</param>
    public virtual void Unfocused(InteractFocus previousFocusingObject)
    {
        if (previousFocusingObject == null)
            return;

        GameObject controller = previousFocusingObject.gameObject;
        if (!focusingControllers.Contains(controller))
            return;

        focusingControllers.Remove(previousFocusingObject.gameObject);
        if (IsFocused())
        {
            ForceUnfocus();
        }
        else
        {
            isFocusable = true;
            OnFocusableObjectUnfocused(SetFocusableObjectEventArgs(controller));
        }
    }

    /// <summary>
    /// The PrimaryControllerFocus method is a virtual method to set the focus of the first controller.
    /// </summary>
    /// <param name="currentFocusingGameObject">The first controller game object.</param>
    protected virtual void PrimaryControllerFocus(GameObject currentFocusingGameObject)
    {
        ForceSecondaryControllerFocus(currentFocusingGameObject);
    }

    /// <summary>
    /// The ForceSecondaryControllerFocus method is used to force focus the second controller game object.
    /// </summary>
    /// <param name="primaryFocusingObject">The first controller game object.</param>
    protected virtual void ForceSecondaryControllerFocus(GameObject primaryFocusingObject)
    {
        GameObject secondaryController = VRTKUtilities.GetOtherController(primaryFocusingObject);
        if (secondaryController != null)
        {
            InteractFocus interactFocus = secondaryController.GetComponent<InteractFocus>();
            if (interactFocus != null)
            {
                interactFocus.ForceFocus(this.gameObject);
            }
        }
    }

    /// <summary>
    /// The SetFocusableObjectEventArgs method is a helper method to set the event information.
    /// </summary>
    /// <param name="controller">The controller GameObject.</param>
    /// <returns>A FocusableObjectEventArgs with populated information.</returns>
    protected virtual FocusableObjectEventArgs SetFocusableObjectEventArgs(GameObject controller)
    {
        FocusableObjectEventArgs e = new FocusableObjectEventArgs();
        e.interactingObject = controller;
        return e;
    }
}
