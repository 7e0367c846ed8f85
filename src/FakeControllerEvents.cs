using UnityEngine;
using VRTK;

/// <summary>
/// The FakeControllerEvents is responsible for emulating actions that would normally be invoked via a controller event.
/// </summary>
public class FakeControllerEvents : MonoBehaviour
{
    private VRTK_ControllerEvents controllerEvents;

    /// <summary>
    /// The initial base defined touch weight for where the pressed value is above 0.1
    /// <remarks>
    /// The default weight is 0.01
    /// </remarks>
    /// </summary>
    public float touchWeight = 0.01f;
    /// <summary>
    /// The initial base defined hairline pressed weight for where the pressed value is above 0.25
    /// <remarks>
    /// The default weight is 0.1
    /// </remarks>
    /// </summary>
    public float hairlinePressWeight = 0.1f;
    /// <summary>
    /// The initial base defined pressed weight for where the pressed value is above 0.75
    /// <remarks>
    /// The default weight is 0.5
    /// </remarks>
    /// </summary>
    public float pressWeight = 0.5f;
    /// <summary>
    /// The initial base defined clicked weight for where the clicked value is above 0.9
    /// <remarks>
    /// The default weight is 1
    /// </remarks>
    /// </summary>
    public float clickedWeight = 1f;

    /// <summary>
    /// The key code to use when emulating the Trigger button.
    /// <remarks>
    /// The default key is `Keypad 1`
    /// </remarks>
    /// </summary>
    public KeyCode triggerButton = KeyCode.Keypad1;
    /// <summary>
    /// The key code to use when emulating the Grip button.
    /// <remarks>
    /// The default key is `Keypad 2`
    /// </remarks>
    /// </summary>
    public KeyCode gripButton = KeyCode.Keypad2;
    /// <summary>
    /// The key code to use when emulating the Touchpad button.
    /// <remarks>
    /// The default key is `Keypad 3`
    /// </remarks>
    /// </summary>
    public KeyCode touchpadButton = KeyCode.Keypad3;
    /// <summary>
    /// The key code to use when emulating the ButtonOne button.
    /// <remarks>
    /// The default key is `Keypad 4`
    /// </remarks>
    /// </summary>
    public KeyCode buttonOneButton = KeyCode.Keypad4;
    /// <summary>
    /// The key code to use when emulating the ButtonTwo button.
    /// <remarks>
    /// The default key is `Keypad 5`
    /// </remarks>
    /// </summary>
    public KeyCode buttonTwoButton = KeyCode.Keypad5;
    /// <summary>
    /// The key code to use when emulating the StartMenu button.
    /// <remarks>
    /// The default key is `Keypad 6`
    /// </remarks>
    /// </summary>
    public KeyCode startMenuButton = KeyCode.Keypad6;
    /// <summary>
    /// Allow the keyboard keys to be used to emulate the controller buttons.
    /// </summary>
    public bool useKeyboardInput = false;

    /// <summary>
    /// The ControllerEvents attached to the FakeControllerEvents.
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

    /// <summary>
    /// The Update method is used to run the keyboard emulator regularly.
    /// </summary>
    protected virtual void Update()
    {
        if (useKeyboardInput)
        {
            //Trigger Events
            if (Input.GetKeyDown(triggerButton))
            {
                OnTriggerTouchStart();
                OnTriggerPressed();
                OnTriggerClicked();
            }
            else if (Input.GetKeyUp(triggerButton))
            {
                OnTriggerUnclicked();
                OnTriggerReleased();
                OnTriggerTouchEnd();
            }

            //Grip Events
            if (Input.GetKeyDown(gripButton))
            {
                OnGripTouchStart();
                OnGripPressed();
                OnGripClicked();
            }
            else if (Input.GetKeyUp(gripButton))
            {
                OnGripUnclicked();
                OnGripReleased();
                OnGripTouchEnd();
            }

            //Touchpad Events
            if (Input.GetKeyDown(touchpadButton))
            {
                OnTouchpadTouchStart();
                OnTouchpadPressed();
            }
            else if (Input.GetKeyUp(touchpadButton))
            {
                OnTouchpadReleased();
                OnTouchpadTouchEnd();
            }

            //Button One Events
            if (Input.GetKeyDown(buttonOneButton))
            {
                OnButtonOneTouchStart();
                OnButtonOnePressed();
            }
            else if (Input.GetKeyUp(buttonOneButton))
            {
                OnButtonOneReleased();
                OnButtonOneTouchEnd();
            }

            //Button Two Events
            if (Input.GetKeyDown(buttonTwoButton))
            {
                OnButtonTwoTouchStart();
                OnButtonTwoPressed();
            }
            else if (Input.GetKeyUp(buttonTwoButton))
            {
                OnButtonTwoReleased();
                OnButtonTwoTouchEnd();
            }

            //StartMenu Events
            if (Input.GetKeyDown(startMenuButton))
            {
                OnStartMenuPressed();
            }
            else if (Input.GetKeyUp(startMenuButton))
            {
                OnStartMenuReleased();
            }
        }
    }

    /// <summary>
    /// The OnTriggerPressed method emulates the trigger pressed event.
    /// </summary>
    public virtual void OnTriggerPressed()
    {
        ControllerEvents.OnTriggerPressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerPressed, true, pressWeight));
    }

    /// <summary>
    /// The OnTriggerReleased method emulates the trigger released event.
    /// </summary>
    public virtual void OnTriggerReleased()
    {
        ControllerEvents.OnTriggerReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerPressed, false));
    }

    /// <summary>
    /// The OnTriggerTouchStart method emulates the trigger touch start event.
    /// </summary>
    public virtual void OnTriggerTouchStart()
    {
        ControllerEvents.OnTriggerTouchStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerTouched, true, touchWeight));
    }

    /// <summary>
    /// The OnTriggerTouchEnd method emulates the trigger touch end event.
    /// </summary>
    public virtual void OnTriggerTouchEnd()
    {
        ControllerEvents.OnTriggerTouchEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerTouched, false));
    }

    /// <summary>
    /// The OnTriggerHairlineStart method emulates the trigger hairline start event.
    /// </summary>
    public virtual void OnTriggerHairlineStart()
    {
        ControllerEvents.OnTriggerHairlineStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerHairlinePressed, true, hairlinePressWeight));
    }

    /// <summary>
    /// The OnTriggerHairlineEnd method emulates the trigger hairline end event.
    /// </summary>
    public virtual void OnTriggerHairlineEnd()
    {
        ControllerEvents.OnTriggerHairlineEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerHairlinePressed, false));
    }

    /// <summary>
    /// The OnTriggerClicked method emulates the trigger clicked event.
    /// </summary>
    public virtual void OnTriggerClicked()
    {
        ControllerEvents.OnTriggerClicked(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerClicked, true, clickedWeight));
    }

    /// <summary>
    /// The OnTriggerUnclicked method emulates the trigger unclicked event.
    /// </summary>
    public virtual void OnTriggerUnclicked()
    {
        ControllerEvents.OnTriggerUnclicked(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerClicked, false));
    }

    /// <summary>
    /// The OnTriggerAxisChanged method emulates the trigger axis changed event.
    /// </summary>
    public virtual void OnTriggerAxisChanged()
    {
        ControllerEvents.OnTriggerAxisChanged(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerAxisChanged, true, touchWeight));
    }

    /// <summary>
    /// The OnTriggerSenseAxisChanged method emulates the trigger sense axis changed event.
    /// </summary>
    public virtual void OnTriggerSenseAxisChanged()
    {
        ControllerEvents.OnTriggerSenseAxisChanged(ControllerEvents.SetControllerEvent(ref ControllerEvents.triggerSenseAxisChanged, true, touchWeight));
    }

    /// <summary>
    /// The OnGripPressed method emulates the grip pressed event.
    /// </summary>
    public virtual void OnGripPressed()
    {
        ControllerEvents.OnGripPressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripPressed, true, pressWeight));
    }

    /// <summary>
    /// The OnGripReleased method emulates the grip released event.
    /// </summary>
    public virtual void OnGripReleased()
    {
        ControllerEvents.OnGripReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripPressed, false));
    }

    /// <summary>
    /// The OnGripTouchStart method emulates the grip touch start event.
    /// </summary>
    public virtual void OnGripTouchStart()
    {
        ControllerEvents.OnGripTouchStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripTouched, true, touchWeight));
    }

    /// <summary>
    /// The OnGripTouchEnd method emulates the grip touch end event.
    /// </summary>
    public virtual void OnGripTouchEnd()
    {
        ControllerEvents.OnGripTouchEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripTouched, false));
    }

    /// <summary>
    /// The OnGripHairlineStart method emulates the grip hairline start event.
    /// </summary>
    public virtual void OnGripHairlineStart()
    {
        ControllerEvents.OnGripHairlineStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripHairlinePressed, true, hairlinePressWeight));
    }

    /// <summary>
    /// The OnGripHairlineEnd method emulates the grip hairline end event.
    /// </summary>
    public virtual void OnGripHairlineEnd()
    {
        ControllerEvents.OnGripHairlineEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripHairlinePressed, false));
    }
    /// <summary>
    /// The OnGripClicked method emulates the grip clicked event.
    /// </summary>
    public virtual void OnGripClicked()
    {
        ControllerEvents.OnGripClicked(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripClicked, true, clickedWeight));
    }

    /// <summary>
    /// The OnGripUnclicked method emulates the grip unclicked event.
    /// </summary>
    public virtual void OnGripUnclicked()
    {
        ControllerEvents.OnGripUnclicked(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripClicked, false));
    }

    /// <summary>
    /// The OnGripAxisChanged method emulates the grip axis changed event.
    /// </summary>
    public virtual void OnGripAxisChanged()
    {
        ControllerEvents.OnGripAxisChanged(ControllerEvents.SetControllerEvent(ref ControllerEvents.gripAxisChanged, true, touchWeight));
    }

    /// <summary>
    /// The OnTouchpadPressed method emulates the touchpad pressed event.
    /// </summary>
    public virtual void OnTouchpadPressed()
    {
        ControllerEvents.OnTouchpadPressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadPressed, true, pressWeight));
    }

    /// <summary>
    /// The OnTouchpadReleased method emulates the touchpad released event.
    /// </summary>
    public virtual void OnTouchpadReleased()
    {
        ControllerEvents.OnTouchpadReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadPressed, false));
    }

    /// <summary>
    /// The OnTouchpadTouchStart method emulates the touchpad touch start event.
    /// </summary>
    public virtual void OnTouchpadTouchStart()
    {
        ControllerEvents.OnTouchpadTouchStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTouched, true, touchWeight));
    }

    /// <summary>
    /// The OnTouchpadTouchEnd method emulates the touchpad touch end event.
    /// </summary>
    public virtual void OnTouchpadTouchEnd()
    {
        ControllerEvents.OnTouchpadTouchEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTouched, false));
    }

    /// <summary>
    /// The OnTouchpadAxisChanged method emulates the touchpad axis changed event.
    /// </summary>
    public virtual void OnTouchpadAxisChanged()
    {
        ControllerEvents.OnTouchpadAxisChanged(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadAxisChanged, true, touchWeight));
    }

    /// <summary>
    /// The OnTouchpadSenseAxisChanged method emulates the touchpad sense axis changed event.
    /// </summary>
    public virtual void OnTouchpadSenseAxisChanged()
    {
        ControllerEvents.OnTouchpadSenseAxisChanged(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadSenseAxisChanged, true, touchWeight));
    }

    /// <summary>
    /// The OnTouchpadTwoPressed method emulates the touchpad two pressed event.
    /// </summary>
    public virtual void OnTouchpadTwoPressed()
    {
        ControllerEvents.OnTouchpadTwoPressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTwoPressed, true, pressWeight));
    }

    /// <summary>
    /// The OnTouchpadTwoReleased method emulates the touchpad two released event.
    /// </summary>
    public virtual void OnTouchpadTwoReleased()
    {
        ControllerEvents.OnTouchpadTwoReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTwoPressed, false));
    }

    /// <summary>
    /// The OnTouchpadTwoTouchStart method emulates the touchpad two touch start event.
    /// </summary>
    public virtual void OnTouchpadTwoTouchStart()
    {
        ControllerEvents.OnTouchpadTwoTouchStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTwoTouched, true, touchWeight));
    }

    /// <summary>
    /// The OnTouchpadTwoTouchEnd method emulates the touchpad two touch end event.
    /// </summary>
    public virtual void OnTouchpadTwoTouchEnd()
    {
        ControllerEvents.OnTouchpadTwoTouchEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTwoTouched, false));
    }

    /// <summary>
    /// The OnTouchpadTwoAxisChanged method emulates the touchpad two axis changed event.
    /// </summary>
    public virtual void OnTouchpadTwoAxisChanged()
    {
        ControllerEvents.OnTouchpadTwoAxisChanged(ControllerEvents.SetControllerEvent(ref ControllerEvents.touchpadTwoAxisChanged, true, touchWeight));
    }

    /// <summary>
    /// The OnButtonOneTouchStart method emulates the button one touch start event.
    /// </summary>
    public virtual void OnButtonOneTouchStart()
    {
        ControllerEvents.OnButtonOneTouchStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonOneTouched, true, touchWeight));
    }

    /// <summary>
    /// The OnButtonOneTouchEnd method emulates the button one touch end event.
    /// </summary>
    public virtual void OnButtonOneTouchEnd()
    {
        ControllerEvents.OnButtonOneTouchEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonOneTouched, false));
    }

    /// <summary>
    /// The OnButtonOnePressed method emulates the button one pressed event.
    /// </summary>
    public virtual void OnButtonOnePressed()
    {
        ControllerEvents.OnButtonOnePressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonOnePressed, true, pressWeight));
    }

    /// <summary>
    /// The OnButtonOneReleased method emulates the button one released event.
    /// </summary>
    public virtual void OnButtonOneReleased()
    {
        ControllerEvents.OnButtonOneReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonOnePressed, false));
    }

    /// <summary>
    /// The OnButtonTwoTouchStart method emulates the button two touch start event.
    /// </summary>
    public virtual void OnButtonTwoTouchStart()
    {
        ControllerEvents.OnButtonTwoTouchStart(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonTwoTouched, true, touchWeight));
    }

    /// <summary>
    /// The OnButtonTwoTouchEnd method emulates the button two touch end event.
    /// </summary>
    public virtual void OnButtonTwoTouchEnd()
    {
        ControllerEvents.OnButtonTwoTouchEnd(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonTwoTouched, false));
    }

    /// <summary>
    /// The OnButtonTwoPressed method emulates the button two pressed event.
    /// </summary>
    public virtual void OnButtonTwoPressed()
    {
        ControllerEvents.OnButtonTwoPressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonTwoPressed, true, pressWeight));
    }

    /// <summary>
    /// The OnButtonTwoReleased method emulates the button two released event.
    /// </summary>
    public virtual void OnButtonTwoReleased()
    {
        ControllerEvents.OnButtonTwoReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.buttonTwoPressed, false));
    }

    /// <summary>
    /// The OnStartMenuPressed method emulates the start menu "button" being pressed.
    /// </summary>
    public virtual void OnStartMenuPressed()
    {
        ControllerEvents.OnStartMenuPressed(ControllerEvents.SetControllerEvent(ref ControllerEvents.startMenuPressed, true, pressWeight));
    }

    /// <summary>
    /// The OnStartMenuReleased method emulates the start menu "button" being released.
    /// </summary>
    public virtual void OnStartMenuReleased()
    {
        ControllerEvents.OnStartMenuReleased(ControllerEvents.SetControllerEvent(ref ControllerEvents.startMenuPressed, false));
    }

    /// <summary>
    /// The OnControllerEnabled method emulates the controller enabled event.
    /// </summary>
    public virtual void OnControllerEnabled()
    {
        ControllerEvents.OnControllerEnabled(ControllerEvents.SetControllerEvent());
    }

    /// <summary>
    /// The OnControllerDisabled method emulates the controller disabled event.
    /// </summary>
    public virtual void OnControllerDisabled()
    {
        ControllerEvents.OnControllerDisabled(ControllerEvents.SetControllerEvent());
    }

    /// <summary>
    /// The OnControllerIndexChanged method emulates the controlelr index changed event.
    /// </summary>
    public virtual void OnControllerIndexChanged()
    {
        ControllerEvents.OnControllerIndexChanged(ControllerEvents.SetControllerEvent());
    }

    /// <summary>
    /// The OnControllerModelAvailable method emulates the controlelr model available event.
    /// </summary>
    public virtual void OnControllerModelAvailable()
    {
        ControllerEvents.OnControllerModelAvailable(ControllerEvents.SetControllerEvent());
    }

    /// <summary>
    /// The OnControllerVisible method emulates the controlelr visible event.
    /// </summary>
    public virtual void OnControllerVisible()
    {
        ControllerEvents.OnControllerVisible(ControllerEvents.SetControllerEvent());
    }

    /// <summary>
    /// The OnControllerHidden method emulates the controlelr hidden event.
    /// </summary>
    public virtual void OnControllerHidden()
    {
        ControllerEvents.OnControllerHidden(ControllerEvents.SetControllerEvent());
    }
}
