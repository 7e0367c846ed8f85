/*
 * Lets a controller button select and release objects that carry a TransformableObject component,
 * using VRTK touch and button events. The button aliases are checked and resubscribed every frame.
 * A press selects the touched transformable object through IsValidSelectAttempt and
 * InitSelectedObject, and a release or a timed hold ends it through InitUnselectedObject.
 * Selection state lives in selectedObject and selectEnabledState, and every select or unselect
 * raises a start event, calls Selected or Unselected on the object, then raises a finished event.
 * A press that finds nothing to select opens a precognition window in which Update keeps retrying.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class InteractTransform : MonoBehaviour
{
    [Header("Select Settings")]
    [Tooltip("The button used to select/release a touched Transformable Object.")]
    public VRTK_ControllerEvents.ButtonAlias selectButton = VRTK_ControllerEvents.ButtonAlias.GripPress;
    [Tooltip("An amount of time between when the select button is pressed to when the controller is touching an Interactable Object to select it.")]
    public float selectPrecognition = 0f;

    /// <summary>
    /// When true, each press that reaches PerformSelectAttempt starts WaitToUnselect, so holding
    /// the button for unselectWait seconds releases the selection.
    /// </summary>
    public bool holdToUnselect = false;
    /// <summary>
    /// Hold length in seconds, counted by summing Time.deltaTime in WaitToUnselect.
    /// </summary>
    public float unselectWait = 1f;

    [Header("Menu Settings")]
    [Tooltip("The button used to open the menu of a selectec Transformable Object.")]
    public VRTK_ControllerEvents.ButtonAlias menuButton = VRTK_ControllerEvents.ButtonAlias.ButtonTwoPress;

    [Header("Custom Settings")]
    [Tooltip("The Controller Events to listen for the events on. If the script is being applied onto a controller then this parameter can be left blank as it will be auto populated by the controller the script is on at runtime.")]
    public VRTK_ControllerEvents controllerEvents;
    [Tooltip("The Interact Touch to listen for touches on. If the script is being applied onto a controller then this parameter can be left blank as it will be auto populated by the controller the script is on at runtime.")]
    public VRTK_InteractTouch interactTouch;

    public event ControllerInteractionEventHandler SelectButtonPressed;
    public event ControllerInteractionEventHandler SelectButtonReleased;
    public event ObjectInteractEventHandler ControllerStartSelectInteractableObject;
    public event ObjectInteractEventHandler ControllerSelectInteractableObject;
    public event ObjectInteractEventHandler ControllerStartUnselectInteractableObject;
    public event ObjectInteractEventHandler ControllerUnselectInteractableObject;

    /// <summary>
    /// Resolves the VRTK reference from the touch component's GameObject, and passes null when no
    /// touch component is set.
    /// </summary>
    protected VRTK_ControllerReference controllerReference
    {
        get
        {
            return VRTK_ControllerReference.GetControllerReference(interactTouch != null ? interactTouch.gameObject : null);
        }
    }

    /// <summary>
    /// Alias currently subscribed for select. It is compared with selectButton each frame to detect
    /// a change and to know which handlers to remove.
    /// </summary>
    protected VRTK_ControllerEvents.ButtonAlias subscribedSelectButton;
    /// <summary>
    /// Written through SetControllerEvent in the press and release handlers, and read by
    /// IsSelectButtonPressed.
    /// </summary>
    protected bool selectPressed = false;
    [SerializeField]
    protected GameObject selectedObject = null;
    /// <summary>
    /// Releasing with the button needs this to be at least 2. It is reset to 0 on every unselect
    /// and raised only by IncrementSelectState.
    /// </summary>
    protected int selectEnabledState = 0;
    /// <summary>
    /// Absolute Time.time until which a fruitless press keeps being retried, so 0 means no pending
    /// retry once the game clock has passed zero.
    /// </summary>
    protected float selectPrecognitionTimer = 0f;

    protected VRTK_ControllerEvents.ButtonAlias subscribedMenuButton;

    /// <summary>
    /// Handle of the running hold-to-release coroutine, kept so the release handler can stop it.
    /// </summary>
    protected Coroutine UnselectWait;

    private List<TransformableObject> selectable;

    #region virtual invocation methods

    /// <summary>
    /// Each On... method raises its event with this component as sender and does nothing when no
    /// handler is attached.
    /// </summary>
    public virtual void OnControllerStartSelectInteractableObject(ObjectInteractEventArgs e)
    {
        if (ControllerStartSelectInteractableObject != null)
        {
            ControllerStartSelectInteractableObject(this, e);
        }
    }

    public virtual void OnControllerSelectInteractableObject(ObjectInteractEventArgs e)
    {
        if (ControllerSelectInteractableObject != null)
        {
            ControllerSelectInteractableObject(this, e);
        }
    }

    public virtual void OnControllerStartUnselectInteractableObject(ObjectInteractEventArgs e)
    {
        if (ControllerStartUnselectInteractableObject != null)
        {
            ControllerStartUnselectInteractableObject(this, e);
        }
    }

    public virtual void OnControllerUnselectInteractableObject(ObjectInteractEventArgs e)
    {
        if (ControllerUnselectInteractableObject != null)
        {
            ControllerUnselectInteractableObject(this, e);
        }
    }

    public virtual void OnSelectButtonPressed(ControllerInteractionEventArgs e)
    {
        if (SelectButtonPressed != null)
        {
            SelectButtonPressed(this, e);
        }
    }

    public virtual void OnSelectButtonReleased(ControllerInteractionEventArgs e)
    {
        if (SelectButtonReleased != null)
        {
            SelectButtonReleased(this, e);
        }
    }

    public virtual bool IsSelectButtonPressed()
    {
        return selectPressed;
    }

    /// <summary>
    /// Selects an object without a button press. It still requires that nothing is selected, that
    /// the touch component exists, and that the object is interactable and transformable. The start
    /// and finished events bracket the Selected call just as in a button selection.
    /// </summary>
    public virtual void ForceSelect(GameObject objectToSelect)
    {
        if (objectToSelect != null)
        {
            TransformableObject objectToSelectScript = (objectToSelect != null ? objectToSelect.GetComponent<TransformableObject>() : null);
            if (selectedObject == null && interactTouch != null && IsObjectTransformable(objectToSelect) && ScriptValidSelect(objectToSelectScript))
            {
                selectedObject = objectToSelect;
                OnControllerStartSelectInteractableObject(interactTouch.SetControllerInteractEvent(selectedObject));
                ChooseSelectSequence(objectToSelectScript);
                OnControllerSelectInteractableObject(interactTouch.SetControllerInteractEvent(selectedObject));
            }
        }
    }

    public virtual void ForceUnselect()
    {
        InitUnselectedObject();
    }

    public virtual void AttemptSelect()
    {
        AttemptSelectObject();
    }

    public virtual GameObject GetSelectedObject()
    {
        return selectedObject;
    }

    /// <summary>
    /// Acts only when the selected object has children: it stores that object's children list in
    /// selectable and then releases the current object.
    /// </summary>
    public virtual void SelectChildren()
    {
        if (selectedObject != null)
        {
            TransformableObject selectedObjectScript = selectedObject.GetComponent<TransformableObject>();
            if (selectedObjectScript != null && selectedObjectScript.children.Count > 0)
            {
                selectable = selectedObjectScript.children;
                ForceUnselect();
            }
        }
    }

    #endregion

    /// <summary>
    /// Registers with the SDK manager so this component is toggled when the loaded SDK setup
    /// changes. OnDestroy removes the registration.
    /// </summary>
    protected virtual void Awake()
    {
        VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected virtual void OnEnable()
    {
        // Missing references are taken from this GameObject or its parents. A missing touch
        // component is logged, but subscription still proceeds.
        controllerEvents = (controllerEvents != null ? controllerEvents : GetComponentInParent<VRTK_ControllerEvents>());
        interactTouch = (interactTouch != null ? interactTouch : GetComponentInParent<VRTK_InteractTouch>());

        if (interactTouch == null)
        {
            VRTK_Logger.Error(VRTK_Logger.GetCommonMessage(VRTK_Logger.CommonMessageKeys.REQUIRED_COMPONENT_MISSING_NOT_INJECTED, "VRTK_InteractSelect", "VRTK_InteractTouch", "interactTouch", "the same or parent"));
        }

        ManageSelectListener(true);
    }

    protected virtual void OnDisable()
    {
        // Releasing before unsubscribing makes the object still get its Unselected call and events
        // when the component is switched off mid-selection.
        ForceUnselect();

        ManageSelectListener(false);
    }

    protected virtual void OnDestroy()
    {
        VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected virtual void Update()
    {
        // Running the subscription each frame makes changes to selectButton or menuButton take
        // effect on the next frame without re-enabling.
        ManageSelectListener(true);
        CheckPrecognitionSelect();
    }

    /// <summary>
    /// For each button, the old alias is unsubscribed first when disabling or when the alias has
    /// changed. The current alias is then subscribed if it is defined and differs. An alias that
    /// still matches is left alone, so repeated calls never add duplicate handlers.
    /// </summary>
    protected virtual void ManageSelectListener(bool state)
    {
        if (controllerEvents != null && subscribedSelectButton != VRTK_ControllerEvents.ButtonAlias.Undefined)
        {
            if (!state || selectButton != subscribedSelectButton)
            {
                controllerEvents.UnsubscribeToButtonAliasEvent(subscribedSelectButton, true, OnSubscribedSelectButtonPressed);
                controllerEvents.UnsubscribeToButtonAliasEvent(subscribedSelectButton, false, OnSubscribedSelectButtonReleased);
                subscribedSelectButton = VRTK_ControllerEvents.ButtonAlias.Undefined;
            }
        }

        if ((controllerEvents != null && state) && (selectButton != VRTK_ControllerEvents.ButtonAlias.Undefined) && selectButton != subscribedSelectButton)
        {
            controllerEvents.SubscribeToButtonAliasEvent(selectButton, true, OnSubscribedSelectButtonPressed);
            controllerEvents.SubscribeToButtonAliasEvent(selectButton, false, OnSubscribedSelectButtonReleased);
            subscribedSelectButton = selectButton;
        }

        if (controllerEvents != null && subscribedMenuButton != VRTK_ControllerEvents.ButtonAlias.Undefined)
        {
            if (!state || menuButton != subscribedMenuButton)
            {
                controllerEvents.UnsubscribeToButtonAliasEvent(subscribedMenuButton, true, OnSubscribedMenuButtonPressed);
                controllerEvents.UnsubscribeToButtonAliasEvent(subscribedMenuButton, false, OnSubscribedMenuButtonReleased);
                subscribedMenuButton = VRTK_ControllerEvents.ButtonAlias.Undefined;
            }
        }

        if ((controllerEvents != null && state) && (menuButton != VRTK_ControllerEvents.ButtonAlias.Undefined) && menuButton != subscribedMenuButton)
        {
            controllerEvents.SubscribeToButtonAliasEvent(menuButton, true, OnSubscribedMenuButtonPressed);
            controllerEvents.SubscribeToButtonAliasEvent(menuButton, false, OnSubscribedMenuButtonReleased);
            subscribedMenuButton = menuButton;
        }
    }

    /// <summary>
    /// True only when the touch component exists and deems the object interactable, and the
    /// object's TransformableObject has isTransformable set.
    /// </summary>
    protected virtual bool IsObjectTransformable(GameObject obj)
    {
        TransformableObject objectToSelectScript = obj.GetComponent<TransformableObject>();
        return interactTouch != null && interactTouch.IsObjectInteractable(obj) && objectToSelectScript != null && objectToSelectScript.isTransformable;
    }

    protected virtual void ChooseSelectSequence(TransformableObject selectedObjectScript)
    {
        // Both branches call Selected(this), so overriding InitPrimarySelect or
        // InitSecondarySelect is how the two cases are told apart.
        if (!selectedObjectScript.IsSelected(null))
        {
            InitPrimarySelect(selectedObjectScript);
        }
        else
        {
            InitSecondarySelect(selectedObjectScript);
        }
    }

    /// <summary>
    /// Selects whatever the touch component reports as touched rather than a passed object, so
    /// callers must already have checked that this is a valid target.
    /// </summary>
    protected virtual void InitSelectedObject()
    {
        //Initialise as current touching object
        selectedObject = (interactTouch != null ? interactTouch.GetTouchedObject() : null);

        if (selectedObject != null)
        {
            OnControllerStartSelectInteractableObject(interactTouch.SetControllerInteractEvent(selectedObject));

            TransformableObject selectedObjectScript = selectedObject.GetComponent<TransformableObject>();

            ChooseSelectSequence(selectedObjectScript);

            OnControllerSelectInteractableObject(interactTouch.SetControllerInteractEvent(selectedObject));
        }
    }

    protected virtual void InitPrimarySelect(TransformableObject currentSelectedObject)
    {
        //Selectable object is being selected for the first time 
        currentSelectedObject.Selected(this); 
    }

    protected virtual void InitSecondarySelect(TransformableObject currentSelectedObject)
    {
        //Selectable object was primary selected and the select button is being pressed again 
        currentSelectedObject.Selected(this);
    }

    /// <summary>
    /// Events and Unselected fire only when the object still has a TransformableObject. The state
    /// below is cleared in every case, even with nothing selected.
    /// </summary>
    protected virtual void InitUnselectedObject()
    {

        if (selectedObject != null && interactTouch != null)
        {
            OnControllerStartUnselectInteractableObject(interactTouch.SetControllerInteractEvent(selectedObject));

            TransformableObject selectedObjectScript = selectedObject.GetComponent<TransformableObject>();
            if (selectedObjectScript != null)
            {
                selectedObjectScript.Unselected(this);
                OnControllerUnselectInteractableObject(interactTouch.SetControllerInteractEvent(selectedObject));
            }
        }
        selectEnabledState = 0;
        selectedObject = null;
    }

    /// <summary>
    /// Prefers an interactable touched object and otherwise falls back to the current selection. A
    /// press while a selection is held therefore still reaches PerformSelectAttempt and can start
    /// the hold timer.
    /// </summary>
    protected virtual GameObject GetSelectableObject()
    {
        GameObject touched = (interactTouch != null ? interactTouch.GetTouchedObject() : null);
        if (touched != null && interactTouch.IsObjectInteractable(touched))
        {
            return touched;
        }
        else
        {
            return selectedObject;
        }
    }

    protected virtual void IncrementSelectState()
    {
        if (interactTouch != null)
        {
            selectEnabledState++;
        }
    }

    /// <summary>
    /// Example: with selectPrecognition 0.5, a press at Time.time 10 with nothing touched sets the
    /// timer to 10.5, and Update retries until then.
    /// </summary>
    protected virtual void AttemptSelectObject()
    {
        GameObject selectableObject = GetSelectableObject();
        if (selectableObject != null)
        {
            PerformSelectAttempt(selectableObject);
        }
        else
        {
            //set the precognition select value
            selectPrecognitionTimer = Time.time + selectPrecognition;
        }
    }

    /// <summary>
    /// The hold timer starts whether or not the attempt selected anything, but only while the
    /// button is held, and replaces any earlier timer. Any press held for unselectWait, including
    /// the one that just selected, therefore releases the selection.
    /// </summary>
    protected virtual void PerformSelectAttempt(GameObject objectToSelect)
    {
        IncrementSelectState();
        IsValidSelectAttempt(objectToSelect);
        if (holdToUnselect && IsSelectButtonPressed())
        {
            if (UnselectWait != null)
            {
                StopCoroutine(UnselectWait);
            }
            UnselectWait = StartCoroutine(WaitToUnselect(unselectWait));
        }
    }

    protected virtual bool ScriptValidSelect(TransformableObject objectToSelectScript)
    {
        return (objectToSelectScript != null);
    }

    protected virtual bool IsValidSelectAttempt(GameObject objectToSelect)
    {
        TransformableObject objectToSelectScript = (objectToSelect != null ? objectToSelect.GetComponent<TransformableObject>() : null);

        // Transformability is checked on the touched object, while the component check uses the
        // passed object. When a selection already exists, the test stops at the first condition.
        if (selectedObject == null && interactTouch != null && IsObjectTransformable(interactTouch.GetTouchedObject()) && ScriptValidSelect(objectToSelectScript))
        {
            InitSelectedObject();
            return true;
        }
        return false;
    }

    protected virtual bool CanUnselect()
    {
        return selectedObject != null && selectedObject.GetComponent<TransformableObject>() != null;
    }

    /// <summary>
    /// Both the object and selectEnabledState must permit release here. The hold-timer path does
    /// not check selectEnabledState.
    /// </summary>
    protected virtual void AttemptUnselectObject()
    {
        if (CanUnselect() && selectEnabledState >= 2)
        {
            InitUnselectedObject();
        }
    }

    protected virtual void OnSubscribedSelectButtonPressed(object sender, ControllerInteractionEventArgs e)
    {
        // SetControllerEvent stores true in selectPressed and builds the event arguments before
        // selection is tried.
        OnSelectButtonPressed(controllerEvents.SetControllerEvent(ref selectPressed, true));
        AttemptSelectObject();
    }

    protected virtual void OnSubscribedSelectButtonReleased(object sender, ControllerInteractionEventArgs e)
    {
        // Stopping the timer first means a release before unselectWait has passed cannot unselect
        // later through the coroutine.
        if (UnselectWait != null)
        {
            StopCoroutine(UnselectWait);
            UnselectWait = null;
        }
        AttemptUnselectObject();
        // selectPressed turns false only after the unselect attempt has run.
        OnSelectButtonReleased(controllerEvents.SetControllerEvent(ref selectPressed, false));
    }

    protected virtual void OnSubscribedMenuButtonPressed(object sender, ControllerInteractionEventArgs e)
    {
    }

    protected virtual void OnSubscribedMenuButtonReleased(object sender, ControllerInteractionEventArgs e)
    {

    }

    /// <summary>
    /// Runs each frame from Update. When a retry produces a selection, the timer is zeroed so no
    /// further attempts are made.
    /// </summary>
    protected virtual void CheckPrecognitionSelect()
    {
        //if precognition time is valid
        if (selectPrecognitionTimer >= Time.time)
        {
            //Check precognition execution based on current controller variables
            if (GetSelectableObject() != null)
            {
                AttemptSelectObject();
                //clear precognition time if select is triggered
                if (GetSelectedObject() != null)
                {
                    selectPrecognitionTimer = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Example: with waitTime 1 at 90 frames per second, the loop yields about 90 times before
    /// checking. The final unselect ignores selectEnabledState.
    /// </summary>
    protected virtual System.Collections.IEnumerator WaitToUnselect(float waitTime)
    {
        float currentTime = 0f;
        while (currentTime < waitTime)
        {
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (CanUnselect())
        {
            InitUnselectedObject();
        }
    }
}
