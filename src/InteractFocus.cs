/*
 * Tracks at most one FocusableObject as the controller's current focus. Each frame, Update reruns
 * ManageFocusListener, which keeps button subscriptions on the controller events matched to
 * focusButton and menuButtons, and hooks grab, transform-select and teleport events. Releasing the
 * focus button focuses, in priority order, the selected transforming object, the touched object,
 * the first UI-hovered object or the fallback, and a later release may unfocus. Focus and Unfocus
 * raise a start event, update currentFocus, notify the object and then raise a finished event;
 * grabs, transform selections, teleports and menu-button presses can end focus, depending on flags
 * on the focused object.
 */
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class InteractFocus : MonoBehaviour
{
    /// <summary>
    /// Focused on focus-button release when no candidate qualifies; if null, nothing gets focused.
    /// </summary>
    public FocusableObject fallback;

    [Tooltip("The button used to focus on an object.")]
    public VRTK_ControllerEvents.ButtonAlias focusButton = VRTK_ControllerEvents.ButtonAlias.ButtonTwoPress;

    public bool IsFocused
    {
        get
        {
            return (currentFocus != null);
        }
    }

    /// <summary>
    /// Each component accessor searches children on first use and caches the result; while nothing
    /// is found, it searches again on every access.
    /// </summary>
    public VRTK_ControllerEvents ControllerEvents
    {
        get
        {
            if (controllerEvents == null)
            {
                controllerEvents = GetComponentInChildren<VRTK_ControllerEvents>();
            }
            return controllerEvents;
        }
    }

    public VRTK_InteractTouch InteractTouch
    {
        get
        {
            if (interactTouch == null)
            {
                interactTouch = GetComponentInChildren<VRTK_InteractTouch>();
            }
            return interactTouch;
        }
    }
                
    public VRTK_InteractGrab InteractGrab
    {
        get
        {
            if (interactGrab == null)
            {
                interactGrab = GetComponentInChildren<VRTK_InteractGrab>();
            }
            return interactGrab;
        }
    }

    public VRTK_UIPointer UiPointer
    {
        get
        {
            if (uiPointer == null)
            {
                uiPointer = GetComponentInChildren<VRTK_UIPointer>();
            }
            return uiPointer;
        }
    }

    public InteractTransform InteractTransform
    {
        get
        {
            if (interactTransform == null)
            {
                interactTransform = GetComponentInChildren<InteractTransform>();
            }
            return interactTransform;
        }
    }

    public VRTK_BasicTeleport Teleporter
    {
        get
        {
            if (teleporter == null)
            {
                // Searches the whole scene rather than children; FindObjectOfType returns only an
                // active object.
                teleporter = FindObjectOfType<VRTK_BasicTeleport>();
            }
            return teleporter;
        }
    }

    /// <summary>
    /// These events are raised by the On methods below with this component as sender; Focus and
    /// Unfocus raise the focus pairs.
    /// </summary>
    public event ControllerInteractionEventHandler FocusButtonPressed;
    public event ControllerInteractionEventHandler FocusButtonReleased;

    public event ObjectInteractEventHandler ControllerStartFocusInteractableObject;
    public event ObjectInteractEventHandler ControllerFocusInteractableObject;

    public event ObjectInteractEventHandler ControllerStartUnfocusInteractableObject;
    public event ObjectInteractEventHandler ControllerUnfocusInteractableObject;

    private VRTK_ControllerEvents controllerEvents;
    private VRTK_InteractTouch    interactTouch;
    private VRTK_InteractGrab     interactGrab;
    private InteractTransform     interactTransform;
    private VRTK_UIPointer        uiPointer;
    private VRTK_BasicTeleport    teleporter;

    /// <summary>
    /// Alias that currently has handlers attached, or Undefined when none; compared with
    /// focusButton to detect a change.
    /// </summary>
    protected VRTK_ControllerEvents.ButtonAlias subscribedFocusButton = VRTK_ControllerEvents.ButtonAlias.Undefined;
    /// <summary>
    /// Buttons whose press may end focus; subscribedMenuButtons records which of them currently
    /// have handlers attached.
    /// </summary>
    protected List<VRTK_ControllerEvents.ButtonAlias> menuButtons = new List<VRTK_ControllerEvents.ButtonAlias>();
    protected List<VRTK_ControllerEvents.ButtonAlias> subscribedMenuButtons = new List<VRTK_ControllerEvents.ButtonAlias>();
    /// <summary>
    /// Passed by ref to SetControllerEvent in the focus button handlers.
    /// </summary>
    protected bool focusButtonPressed;

    /// <summary>
    /// Serialized, so a value assigned in the inspector counts as focused even though Focus never
    /// ran for it.
    /// </summary>
    [SerializeField]
    protected FocusableObject currentFocus;

    public virtual void OnControllerStartFocusInteractableObject(ObjectInteractEventArgs e)
    {
        if (ControllerStartFocusInteractableObject != null)
        {
            ControllerStartFocusInteractableObject(this, e);
        }
    }

    public virtual void OnControllerFocusInteractableObject(ObjectInteractEventArgs e)
    {
        if (ControllerFocusInteractableObject != null)
        {
            ControllerFocusInteractableObject(this, e);
        }
    }

    public virtual void OnControllerStartUnfocusInteractableObject(ObjectInteractEventArgs e)
    {
        if (ControllerStartUnfocusInteractableObject != null)
        {
            ControllerStartUnfocusInteractableObject(this, e);
        }
    }

    public virtual void OnControllerUnfocusInteractableObject(ObjectInteractEventArgs e)
    {
        if (ControllerUnfocusInteractableObject != null)
        {
            ControllerUnfocusInteractableObject(this, e);
        }
    }

    public virtual void OnFocusButtonPressed(ControllerInteractionEventArgs e)
    {
        if (FocusButtonPressed != null)
        {
            FocusButtonPressed(this, e);
        }
    }

    public virtual void OnFocusButtonReleased(ControllerInteractionEventArgs e)
    {
        if (FocusButtonReleased != null)
        {
            FocusButtonReleased(this, e);
        }
    }

    public virtual bool IsFocusButtonPressed()
    {
        return focusButtonPressed;
    }

    public virtual void ForceFocus(GameObject objectToFocus)
    {
        if (objectToFocus != null)
        {
            FocusableObject objectToFocusScript = (objectToFocus != null ? objectToFocus.GetComponent<FocusableObject>() : null);
            ForceFocus(objectToFocusScript);
        }
    }

    /// <summary>
    /// Switching goes through Unfocus then Focus, so listeners see the unfocus pair before the
    /// focus pair; passing the current focus again does nothing.
    /// </summary>
    public virtual void ForceFocus(FocusableObject objectToFocusScript)
    {
        if (objectToFocusScript != null && objectToFocusScript != currentFocus)
        {
            if (currentFocus != null)
            {
                Unfocus(currentFocus);
            }
            Focus(objectToFocusScript);
        }
    }

    /// <summary>
    /// With no argument it drops whatever is focused; with an object it drops focus only if that
    /// object is the current one.
    /// </summary>
    public virtual void ForceUnfocus(FocusableObject focus = null)
    {
        if (focus == null || focus == currentFocus)
        {
            Unfocus(currentFocus);
        }
    }

    protected virtual void Focus(FocusableObject focusedObject)
    {
        // Focus is refused while something is already focused or when the object's isFocusable is
        // off; callers must unfocus first, as ForceFocus does.
        if (currentFocus == null && focusedObject != null && focusedObject.isFocusable)
        {
            // currentFocus is set between the two events, so start handlers still see IsFocused
            // false and finished handlers see it true.
            OnControllerStartFocusInteractableObject(InteractTouch.SetControllerInteractEvent(focusedObject.gameObject));
            currentFocus = focusedObject;
            focusedObject.Focus(this);
            OnControllerFocusInteractableObject(InteractTouch.SetControllerInteractEvent(focusedObject.gameObject));
        }
    }

    protected virtual void Unfocus(FocusableObject focusedObject)
    {
        if (currentFocus != null && focusedObject == currentFocus)
        {
            // Mirrors Focus: start handlers still see the object as current, and finished handlers
            // see it cleared.
            OnControllerStartUnfocusInteractableObject(InteractTouch.SetControllerInteractEvent(focusedObject.gameObject));
            currentFocus.Unfocused(this);
            currentFocus = null;
            OnControllerUnfocusInteractableObject(InteractTouch.SetControllerInteractEvent(focusedObject.gameObject));
        }
    }

    protected virtual void Awake()
    {
        VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected virtual void OnEnable()
    {
        ManageFocusListener(true);
    }

    /// <summary>
    /// Focus is released first, then every subscription this component holds is removed.
    /// </summary>
    protected virtual void OnDisable()
    {
        ForceUnfocus();
        ManageFocusListener(false);
    }

    protected virtual void OnDestroy()
    {
        VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(this);
    }

    /// <summary>
    /// Rerunning every frame picks up changes to focusButton or menuButtons and components found
    /// later; each step checks before subscribing or removes before adding, so nothing is attached
    /// twice.
    /// </summary>
    protected virtual void Update()
    {
        ManageFocusListener(true);
    }

    /// <summary>
    /// With state true it matches subscriptions to the current settings; with false it removes them
    /// all.
    /// </summary>
    protected virtual void ManageFocusListener(bool state)
    {
        //Focus
        if (ControllerEvents != null && subscribedFocusButton != VRTK_ControllerEvents.ButtonAlias.Undefined)
        {
            // Removes the old pair when turning off or when focusButton has changed; switching
            // from ButtonTwoPress to GripPress, for example, drops the old pair here, and the next
            // block adds the new one.
            if (!state || focusButton != subscribedFocusButton)
            {
                ControllerEvents.UnsubscribeToButtonAliasEvent(subscribedFocusButton, true, OnSubscribedFocusButtonPressed);
                ControllerEvents.UnsubscribeToButtonAliasEvent(subscribedFocusButton, false, OnSubscribedFocusButtonReleased);
                subscribedFocusButton = VRTK_ControllerEvents.ButtonAlias.Undefined;
            }
        }
        // After the block above, this runs only when no pair is attached and a real alias is set.
        if (ControllerEvents != null && state && focusButton != VRTK_ControllerEvents.ButtonAlias.Undefined && focusButton != subscribedFocusButton)
        {
            ControllerEvents.SubscribeToButtonAliasEvent(focusButton, true, OnSubscribedFocusButtonPressed);
            ControllerEvents.SubscribeToButtonAliasEvent(focusButton, false, OnSubscribedFocusButtonReleased);
            subscribedFocusButton = focusButton;
        }

        // Loops over a copy because entries are removed from subscribedMenuButtons inside the
        // loop, and changing a list while enumerating it throws.
        foreach (var subscribedMenuButton in new List<VRTK_ControllerEvents.ButtonAlias>(subscribedMenuButtons))
        {
            if (ControllerEvents != null && subscribedMenuButton != VRTK_ControllerEvents.ButtonAlias.Undefined)
            {
                if (!state || !menuButtons.Contains(subscribedMenuButton))
                {
                    ControllerEvents.UnsubscribeToButtonAliasEvent(subscribedMenuButton, true, OnSubscribedMenuButtonPressed);
                    ControllerEvents.UnsubscribeToButtonAliasEvent(subscribedMenuButton, false, OnSubscribedMenuButtonReleased);
                    subscribedMenuButtons.Remove(subscribedMenuButton);
                }
            }
        }

        foreach (var menuButton in new List<VRTK_ControllerEvents.ButtonAlias>(menuButtons))
        {
            if (ControllerEvents != null && state && menuButton != VRTK_ControllerEvents.ButtonAlias.Undefined)
            {
                // The Contains test keeps a button from being hooked twice, so a duplicate in
                // menuButtons is subscribed once.
                if (!subscribedMenuButtons.Contains(menuButton))
                {
                    ControllerEvents.SubscribeToButtonAliasEvent(menuButton, true, OnSubscribedMenuButtonPressed);
                    ControllerEvents.SubscribeToButtonAliasEvent(menuButton, false, OnSubscribedMenuButtonReleased);
                    subscribedMenuButtons.Add(menuButton);
                }
            }
        }

        if (state)
        {
            if (InteractGrab != null)
            {
                // Removing before adding leaves a single handler attached even though this runs
                // every frame.
                InteractGrab.ControllerGrabInteractableObject -= Grab_ControllerGrabInteractableObject;
                InteractGrab.ControllerGrabInteractableObject += Grab_ControllerGrabInteractableObject;
            }
            if (InteractTransform != null)
            {
                InteractTransform.ControllerSelectInteractableObject -= Transform_ControllerSelectInteractableObject;
                InteractTransform.ControllerSelectInteractableObject += Transform_ControllerSelectInteractableObject;
            }
            if (Teleporter != null)
            {
                Teleporter.Teleported -= Teleporter_Teleported;
                Teleporter.Teleported += Teleporter_Teleported;
            }
        }
        else
        {
            if (InteractGrab != null)
            {
                InteractGrab.ControllerGrabInteractableObject -= Grab_ControllerGrabInteractableObject;
            }
            if (InteractTransform != null)
            {
                InteractTransform.ControllerSelectInteractableObject -= Transform_ControllerSelectInteractableObject;
            }
            if (Teleporter != null)
            {
                Teleporter.Teleported -= Teleporter_Teleported;
            }
        }
    }

    protected virtual void OnSubscribedFocusButtonPressed(object sender, ControllerInteractionEventArgs e)
    {
        OnFocusButtonPressed(ControllerEvents.SetControllerEvent(ref focusButtonPressed));
    }

    protected virtual void OnSubscribedFocusButtonReleased(object sender, ControllerInteractionEventArgs e)
    {
        OnFocusButtonReleased(ControllerEvents.SetControllerEvent(ref focusButtonPressed, false));

        // Selection happens on release, so focus goes to what is selected, touched or pointed at
        // when the button comes up.
        if (!IsFocused)
        {
            // Candidates are tried in GetCurrentFocus's priority order, and fallback is used only
            // when none qualifies.
            FocusableObject newCurrentFocus = GetCurrentFocus(sender, e);
            if (newCurrentFocus != null)
            {
                Focus(newCurrentFocus);
            }
            else if (fallback != null)
            {
                Focus(fallback);
            }
        }
        else if (currentFocus.unfocusOnSecondFocusButtonPress)
        {
            Unfocus(currentFocus);
        }
    }

    protected virtual void OnSubscribedMenuButtonPressed(object sender, ControllerInteractionEventArgs e)
    {
        // ValidUnfocus keeps focus when the menu button is pressed while the UI pointer hovers the
        // focused object itself.
        if (IsFocused && ValidUnfocus(sender, e))
        {
            Unfocus(currentFocus);
        }
    }

    protected virtual bool ValidUnfocus(object sender, ControllerInteractionEventArgs e)
    {
        // Only presses from a VRTK_ControllerEvents sender are checked against hovering; any other
        // sender always allows the unfocus.
        if (sender is VRTK_ControllerEvents)
        {
            FocusableObject newCurrentFocus = GetHoveringObject();
            if (newCurrentFocus != null && newCurrentFocus == currentFocus)
            {
                return false;
            }   
        }
        return true;
    }

    protected virtual void OnSubscribedMenuButtonReleased(object sender, ControllerInteractionEventArgs e)
    {
       
    }

    /// <summary>
    /// The teleport, grab and transform-select handlers each end focus only when the focused object
    /// has the matching unfocusOn flag set.
    /// </summary>
    protected virtual void Teleporter_Teleported(object sender, DestinationMarkerEventArgs e)
    {
        if (IsFocused && currentFocus.unfocusOnTeleport)
        {
            Unfocus(currentFocus);
        }
    }

    private void Grab_ControllerGrabInteractableObject(object sender, ObjectInteractEventArgs e)
    {
        if (IsFocused && currentFocus.unfocusOnGrab)
        {
            Unfocus(currentFocus);
        }
    }

    private void Transform_ControllerSelectInteractableObject(object sender, ObjectInteractEventArgs e)
    {
        if (IsFocused && currentFocus.unfocusOnTransform)
        {
            Unfocus(currentFocus);
        }
    }

    protected virtual FocusableObject GetCurrentFocus(object sender, ControllerInteractionEventArgs e)
    {
        FocusableObject newCurrentFocus = null;

        // Transforming beats touching, which beats hovering: an object that is touched while
        // another is hovered wins through the touch check. Each check also needs that object's
        // flag for its kind of focus.
        newCurrentFocus = GetTransformingObject();
        if (newCurrentFocus != null)
        {
            return newCurrentFocus;
        }

        newCurrentFocus = GetTouchingObject();
        if (newCurrentFocus != null)
        {
            return newCurrentFocus;
        }

        newCurrentFocus = GetHoveringObject();
        if (newCurrentFocus != null)
        {
            return newCurrentFocus;
        }

        return null;
    }

    protected virtual FocusableObject GetTransformingObject()
    {
        // Returns null unless the selected object's FocusableObject has focusIfTransforming set.
        if (InteractTransform != null)
        {
            GameObject transforming = InteractTransform.GetSelectedObject();
            if (transforming != null)
            {
                FocusableObject transformingObjectFocusHandler = GetObjectFocusHandler(transforming);
                if (transformingObjectFocusHandler != null && transformingObjectFocusHandler.focusIfTransforming)
                {
                    return transformingObjectFocusHandler;
                }
            }
        }
        return null;
    }

    protected virtual FocusableObject GetTouchingObject()
    {
        // Returns null unless the touched object's FocusableObject has focusIfTouching set.
        if (InteractTouch != null)
        {
            GameObject touching = InteractTouch.GetTouchedObject();
            if (touching != null)
            {
                FocusableObject touchingObjectFocusHandler = GetObjectFocusHandler(touching);
                if (touchingObjectFocusHandler != null && touchingObjectFocusHandler.focusIfTouching)
                {
                    return touchingObjectFocusHandler;
                }
            }
        }
        return null;
    }

    protected virtual FocusableObject GetHoveringObject()
    {
        if (UiPointer != null && UiPointer.pointerEventData != null)
        {
            // Returns the first entry in the hovered list whose FocusableObject allows UI-hover
            // focus; later matches are ignored.
            foreach (GameObject hovering in UiPointer.pointerEventData.hovered)
            {
                if (hovering != null)
                {
                    FocusableObject hoveringObjectFocusHandler = GetObjectFocusHandler(hovering);
                    if (hoveringObjectFocusHandler != null && hoveringObjectFocusHandler.focusIfUIHovering)
                    {
                        return hoveringObjectFocusHandler;
                    }
                }
            }
        }
        return null;
    }

    protected virtual FocusableObject GetObjectFocusHandler(GameObject gameObject)
    {
        if (gameObject != null)
        {
            // Searches the object and its parents, so touching or hovering a child still resolves
            // to the FocusableObject on an ancestor.
            FocusableObject focusableObject = gameObject.GetComponentInParent<FocusableObject>();

            if (focusableObject != null)
            {
                return focusableObject;
            }
        }
        return null;
    }
}
