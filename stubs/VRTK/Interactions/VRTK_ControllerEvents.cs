// Stand-in for VRTK.VRTK_ControllerEvents (VRTK stand-in, see README.md): sits on a script-alias
// controller and turns the loaded controller SDK's button states into events each frame (pressed
// and released, touched and untouched, trigger and grip clicks and axis changes), with the state
// flags, the button-alias and axis-alias subscriptions, and an On... method per event that others
// (network avatars) call to raise it. A controller the SDK does not know, such as an avatar's,
// raises only what is raised through those methods. Like the other controller scripts, it is off
// while no SDK setup is loaded.
using UnityEngine;

namespace VRTK
{
    public struct ControllerInteractionEventArgs
    {
        public VRTK_ControllerReference controllerReference;
        public float buttonPressure;
        public Vector2 touchpadAxis;
    }

    public delegate void ControllerInteractionEventHandler(object sender, ControllerInteractionEventArgs e);

    public class VRTK_ControllerEvents : MonoBehaviour
    {
        public enum ButtonAlias
        {
            Undefined,
            TriggerHairline,
            TriggerTouch,
            TriggerPress,
            TriggerClick,
            GripHairline,
            GripTouch,
            GripPress,
            GripClick,
            TouchpadTouch,
            TouchpadPress,
            TouchpadTwoTouch,
            TouchpadTwoPress,
            ButtonOneTouch,
            ButtonOnePress,
            ButtonTwoTouch,
            ButtonTwoPress,
            StartMenuPress
        }

        public enum AxisType
        {
            Axis,
            SenseAxis
        }

        public bool triggerPressed;
        public bool triggerTouched;
        public bool triggerHairlinePressed;
        public bool triggerClicked;
        public bool triggerAxisChanged;
        public bool triggerSenseAxisChanged;
        public bool gripPressed;
        public bool gripTouched;
        public bool gripHairlinePressed;
        public bool gripClicked;
        public bool gripAxisChanged;
        public bool touchpadPressed;
        public bool touchpadTouched;
        public bool touchpadAxisChanged;
        public bool touchpadSenseAxisChanged;
        public bool touchpadTwoPressed;
        public bool touchpadTwoTouched;
        public bool touchpadTwoAxisChanged;
        public bool buttonOnePressed;
        public bool buttonOneTouched;
        public bool buttonTwoPressed;
        public bool buttonTwoTouched;
        public bool startMenuPressed;

        delegate void Raise(ControllerInteractionEventArgs e);

        bool controllerEnabled;
        float triggerAxis;
        float gripAxis;

        public event ControllerInteractionEventHandler TriggerPressed;
        public event ControllerInteractionEventHandler TriggerReleased;
        public event ControllerInteractionEventHandler TriggerTouchStart;
        public event ControllerInteractionEventHandler TriggerTouchEnd;
        public event ControllerInteractionEventHandler TriggerHairlineStart;
        public event ControllerInteractionEventHandler TriggerHairlineEnd;
        public event ControllerInteractionEventHandler TriggerClicked;
        public event ControllerInteractionEventHandler TriggerUnclicked;
        public event ControllerInteractionEventHandler TriggerAxisChanged;
        public event ControllerInteractionEventHandler TriggerSenseAxisChanged;
        public event ControllerInteractionEventHandler GripPressed;
        public event ControllerInteractionEventHandler GripReleased;
        public event ControllerInteractionEventHandler GripTouchStart;
        public event ControllerInteractionEventHandler GripTouchEnd;
        public event ControllerInteractionEventHandler GripHairlineStart;
        public event ControllerInteractionEventHandler GripHairlineEnd;
        public event ControllerInteractionEventHandler GripClicked;
        public event ControllerInteractionEventHandler GripUnclicked;
        public event ControllerInteractionEventHandler GripAxisChanged;
        public event ControllerInteractionEventHandler TouchpadPressed;
        public event ControllerInteractionEventHandler TouchpadReleased;
        public event ControllerInteractionEventHandler TouchpadTouchStart;
        public event ControllerInteractionEventHandler TouchpadTouchEnd;
        public event ControllerInteractionEventHandler TouchpadAxisChanged;
        public event ControllerInteractionEventHandler TouchpadSenseAxisChanged;
        public event ControllerInteractionEventHandler TouchpadTwoPressed;
        public event ControllerInteractionEventHandler TouchpadTwoReleased;
        public event ControllerInteractionEventHandler TouchpadTwoTouchStart;
        public event ControllerInteractionEventHandler TouchpadTwoTouchEnd;
        public event ControllerInteractionEventHandler TouchpadTwoAxisChanged;
        public event ControllerInteractionEventHandler ButtonOnePressed;
        public event ControllerInteractionEventHandler ButtonOneReleased;
        public event ControllerInteractionEventHandler ButtonOneTouchStart;
        public event ControllerInteractionEventHandler ButtonOneTouchEnd;
        public event ControllerInteractionEventHandler ButtonTwoPressed;
        public event ControllerInteractionEventHandler ButtonTwoReleased;
        public event ControllerInteractionEventHandler ButtonTwoTouchStart;
        public event ControllerInteractionEventHandler ButtonTwoTouchEnd;
        public event ControllerInteractionEventHandler StartMenuPressed;
        public event ControllerInteractionEventHandler StartMenuReleased;
        public event ControllerInteractionEventHandler MiddleFingerSenseAxisChanged;
        public event ControllerInteractionEventHandler RingFingerSenseAxisChanged;
        public event ControllerInteractionEventHandler PinkyFingerSenseAxisChanged;
        public event ControllerInteractionEventHandler ControllerEnabled;
        public event ControllerInteractionEventHandler ControllerDisabled;
        public event ControllerInteractionEventHandler ControllerIndexChanged;
        public event ControllerInteractionEventHandler ControllerModelAvailable;
        public event ControllerInteractionEventHandler ControllerVisible;
        public event ControllerInteractionEventHandler ControllerHidden;

        public virtual void OnTriggerPressed(ControllerInteractionEventArgs e)
        {
            TriggerPressed?.Invoke(this, e);
        }

        public virtual void OnTriggerReleased(ControllerInteractionEventArgs e)
        {
            TriggerReleased?.Invoke(this, e);
        }

        public virtual void OnTriggerTouchStart(ControllerInteractionEventArgs e)
        {
            TriggerTouchStart?.Invoke(this, e);
        }

        public virtual void OnTriggerTouchEnd(ControllerInteractionEventArgs e)
        {
            TriggerTouchEnd?.Invoke(this, e);
        }

        public virtual void OnTriggerHairlineStart(ControllerInteractionEventArgs e)
        {
            TriggerHairlineStart?.Invoke(this, e);
        }

        public virtual void OnTriggerHairlineEnd(ControllerInteractionEventArgs e)
        {
            TriggerHairlineEnd?.Invoke(this, e);
        }

        public virtual void OnTriggerClicked(ControllerInteractionEventArgs e)
        {
            TriggerClicked?.Invoke(this, e);
        }

        public virtual void OnTriggerUnclicked(ControllerInteractionEventArgs e)
        {
            TriggerUnclicked?.Invoke(this, e);
        }

        public virtual void OnTriggerAxisChanged(ControllerInteractionEventArgs e)
        {
            TriggerAxisChanged?.Invoke(this, e);
        }

        public virtual void OnTriggerSenseAxisChanged(ControllerInteractionEventArgs e)
        {
            TriggerSenseAxisChanged?.Invoke(this, e);
        }

        public virtual void OnGripPressed(ControllerInteractionEventArgs e)
        {
            GripPressed?.Invoke(this, e);
        }

        public virtual void OnGripReleased(ControllerInteractionEventArgs e)
        {
            GripReleased?.Invoke(this, e);
        }

        public virtual void OnGripTouchStart(ControllerInteractionEventArgs e)
        {
            GripTouchStart?.Invoke(this, e);
        }

        public virtual void OnGripTouchEnd(ControllerInteractionEventArgs e)
        {
            GripTouchEnd?.Invoke(this, e);
        }

        public virtual void OnGripHairlineStart(ControllerInteractionEventArgs e)
        {
            GripHairlineStart?.Invoke(this, e);
        }

        public virtual void OnGripHairlineEnd(ControllerInteractionEventArgs e)
        {
            GripHairlineEnd?.Invoke(this, e);
        }

        public virtual void OnGripClicked(ControllerInteractionEventArgs e)
        {
            GripClicked?.Invoke(this, e);
        }

        public virtual void OnGripUnclicked(ControllerInteractionEventArgs e)
        {
            GripUnclicked?.Invoke(this, e);
        }

        public virtual void OnGripAxisChanged(ControllerInteractionEventArgs e)
        {
            GripAxisChanged?.Invoke(this, e);
        }

        public virtual void OnTouchpadPressed(ControllerInteractionEventArgs e)
        {
            TouchpadPressed?.Invoke(this, e);
        }

        public virtual void OnTouchpadReleased(ControllerInteractionEventArgs e)
        {
            TouchpadReleased?.Invoke(this, e);
        }

        public virtual void OnTouchpadTouchStart(ControllerInteractionEventArgs e)
        {
            TouchpadTouchStart?.Invoke(this, e);
        }

        public virtual void OnTouchpadTouchEnd(ControllerInteractionEventArgs e)
        {
            TouchpadTouchEnd?.Invoke(this, e);
        }

        public virtual void OnTouchpadAxisChanged(ControllerInteractionEventArgs e)
        {
            TouchpadAxisChanged?.Invoke(this, e);
        }

        public virtual void OnTouchpadSenseAxisChanged(ControllerInteractionEventArgs e)
        {
            TouchpadSenseAxisChanged?.Invoke(this, e);
        }

        public virtual void OnTouchpadTwoPressed(ControllerInteractionEventArgs e)
        {
            TouchpadTwoPressed?.Invoke(this, e);
        }

        public virtual void OnTouchpadTwoReleased(ControllerInteractionEventArgs e)
        {
            TouchpadTwoReleased?.Invoke(this, e);
        }

        public virtual void OnTouchpadTwoTouchStart(ControllerInteractionEventArgs e)
        {
            TouchpadTwoTouchStart?.Invoke(this, e);
        }

        public virtual void OnTouchpadTwoTouchEnd(ControllerInteractionEventArgs e)
        {
            TouchpadTwoTouchEnd?.Invoke(this, e);
        }

        public virtual void OnTouchpadTwoAxisChanged(ControllerInteractionEventArgs e)
        {
            TouchpadTwoAxisChanged?.Invoke(this, e);
        }

        public virtual void OnButtonOnePressed(ControllerInteractionEventArgs e)
        {
            ButtonOnePressed?.Invoke(this, e);
        }

        public virtual void OnButtonOneReleased(ControllerInteractionEventArgs e)
        {
            ButtonOneReleased?.Invoke(this, e);
        }

        public virtual void OnButtonOneTouchStart(ControllerInteractionEventArgs e)
        {
            ButtonOneTouchStart?.Invoke(this, e);
        }

        public virtual void OnButtonOneTouchEnd(ControllerInteractionEventArgs e)
        {
            ButtonOneTouchEnd?.Invoke(this, e);
        }

        public virtual void OnButtonTwoPressed(ControllerInteractionEventArgs e)
        {
            ButtonTwoPressed?.Invoke(this, e);
        }

        public virtual void OnButtonTwoReleased(ControllerInteractionEventArgs e)
        {
            ButtonTwoReleased?.Invoke(this, e);
        }

        public virtual void OnButtonTwoTouchStart(ControllerInteractionEventArgs e)
        {
            ButtonTwoTouchStart?.Invoke(this, e);
        }

        public virtual void OnButtonTwoTouchEnd(ControllerInteractionEventArgs e)
        {
            ButtonTwoTouchEnd?.Invoke(this, e);
        }

        public virtual void OnStartMenuPressed(ControllerInteractionEventArgs e)
        {
            StartMenuPressed?.Invoke(this, e);
        }

        public virtual void OnStartMenuReleased(ControllerInteractionEventArgs e)
        {
            StartMenuReleased?.Invoke(this, e);
        }

        public virtual void OnMiddleFingerSenseAxisChanged(ControllerInteractionEventArgs e)
        {
            MiddleFingerSenseAxisChanged?.Invoke(this, e);
        }

        public virtual void OnRingFingerSenseAxisChanged(ControllerInteractionEventArgs e)
        {
            RingFingerSenseAxisChanged?.Invoke(this, e);
        }

        public virtual void OnPinkyFingerSenseAxisChanged(ControllerInteractionEventArgs e)
        {
            PinkyFingerSenseAxisChanged?.Invoke(this, e);
        }

        public virtual void OnControllerEnabled(ControllerInteractionEventArgs e)
        {
            ControllerEnabled?.Invoke(this, e);
        }

        public virtual void OnControllerDisabled(ControllerInteractionEventArgs e)
        {
            ControllerDisabled?.Invoke(this, e);
        }

        public virtual void OnControllerIndexChanged(ControllerInteractionEventArgs e)
        {
            ControllerIndexChanged?.Invoke(this, e);
        }

        public virtual void OnControllerModelAvailable(ControllerInteractionEventArgs e)
        {
            ControllerModelAvailable?.Invoke(this, e);
        }

        public virtual void OnControllerVisible(ControllerInteractionEventArgs e)
        {
            ControllerVisible?.Invoke(this, e);
        }

        public virtual void OnControllerHidden(ControllerInteractionEventArgs e)
        {
            ControllerHidden?.Invoke(this, e);
        }

        public void SubscribeToButtonAliasEvent(ButtonAlias givenButton, bool startEvent, ControllerInteractionEventHandler callbackMethod)
        {
            AliasEvent(AliasEventName(givenButton, startEvent), callbackMethod, true);
        }

        public void UnsubscribeToButtonAliasEvent(ButtonAlias givenButton, bool startEvent, ControllerInteractionEventHandler callbackMethod)
        {
            AliasEvent(AliasEventName(givenButton, startEvent), callbackMethod, false);
        }

        public void SubscribeToAxisAliasEvent(SDK_BaseController.ButtonTypes buttonType, AxisType axisType, ControllerInteractionEventHandler callbackMethod)
        {
            AliasEvent(AxisEventName(buttonType, axisType), callbackMethod, true);
        }

        public void UnsubscribeToAxisAliasEvent(SDK_BaseController.ButtonTypes buttonType, AxisType axisType, ControllerInteractionEventHandler callbackMethod)
        {
            AliasEvent(AxisEventName(buttonType, axisType), callbackMethod, false);
        }

        public ControllerInteractionEventArgs SetControllerEvent()
        {
            var unused = false;
            return SetControllerEvent(ref unused);
        }

        /// <summary>
        /// VRTK also reads the current touchpad axis and its angle into the event arguments here.
        /// This stub sets only the controller reference and the pressure, so touchpadAxis stays
        /// Vector2.zero in every event it builds.
        /// </summary>
        public ControllerInteractionEventArgs SetControllerEvent(ref bool buttonBool, bool value = false, float buttonPressure = 0f)
        {
            buttonBool = value;
            return new ControllerInteractionEventArgs
            {
                controllerReference = VRTK_ControllerReference.GetControllerReference(gameObject),
                buttonPressure = buttonPressure
            };
        }

        /// <summary>"TriggerPress" is raised by TriggerPressed and TriggerReleased, "TriggerClick" by TriggerClicked and TriggerUnclicked, "TriggerTouch" by TriggerTouchStart and TriggerTouchEnd.</summary>
        static string AliasEventName(ButtonAlias alias, bool startEvent)
        {
            string name = alias.ToString();
            if (name.EndsWith("Press"))
            {
                return name.Substring(0, name.Length - 5) + (startEvent ? "Pressed" : "Released");
            }
            if (name.EndsWith("Click"))
            {
                return name.Substring(0, name.Length - 5) + (startEvent ? "Clicked" : "Unclicked");
            }
            return name + (startEvent ? "Start" : "End");
        }

        static string AxisEventName(SDK_BaseController.ButtonTypes buttonType, AxisType axisType)
        {
            return buttonType + (axisType == AxisType.SenseAxis ? "SenseAxisChanged" : "AxisChanged");
        }

        void AliasEvent(string eventName, ControllerInteractionEventHandler callbackMethod, bool subscribe)
        {
            var controllerEvent = typeof(VRTK_ControllerEvents).GetEvent(eventName);
            if (controllerEvent == null)
            {
                return;
            }
            if (subscribe)
            {
                controllerEvent.AddEventHandler(this, callbackMethod);
            }
            else
            {
                controllerEvent.RemoveEventHandler(this, callbackMethod);
            }
        }

        protected virtual void Awake()
        {
            VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange(this);
        }

        protected virtual void OnDestroy()
        {
            VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(this);
        }

        /// <summary>
        /// The flags are cleared without raising any release, touch-end or unclick event, whereas
        /// VRTK raises the matching release events for buttons still held when it is disabled. The
        /// hairline, axis-changed and touchpad-two flags are left as they are. Because
        /// controllerEnabled goes false silently, no ControllerDisabled is raised here, and the
        /// next Update with a valid reference raises ControllerEnabled again.
        /// </summary>
        protected virtual void OnDisable()
        {
            triggerPressed = triggerTouched = triggerClicked = gripPressed = gripTouched = gripClicked = false;
            touchpadPressed = touchpadTouched = buttonOnePressed = buttonOneTouched = buttonTwoPressed = buttonTwoTouched = startMenuPressed = false;
            triggerAxis = gripAxis = 0f;
            controllerEnabled = false;
        }

        /// <summary>
        /// Polling covers only the trigger, grip, touchpad, button one, button two and start menu
        /// presses and touches, plus the trigger and grip axes. Hairline, touchpad-two,
        /// touchpad-axis, sense-axis, finger, index-changed, model and visibility events are raised
        /// by VRTK from the device, but here they come only through their On... methods, and their
        /// state flags are never set by this method.
        /// </summary>
        protected virtual void Update()
        {
            var sdk = VRTK_SDK_Bridge.GetControllerSDK();
            var reference = VRTK_ControllerReference.GetControllerReference(gameObject);
            bool valid = sdk != null && VRTK_ControllerReference.IsValid(reference);
            if (valid != controllerEnabled)
            {
                if (valid)
                {
                    OnControllerEnabled(SetControllerEvent(ref controllerEnabled, true));
                }
                else
                {
                    OnControllerDisabled(SetControllerEvent(ref controllerEnabled, false));
                }
            }
            if (!valid)
            {
                return;
            }
            Button(sdk, reference, SDK_BaseController.ButtonTypes.Trigger, ref triggerTouched, OnTriggerTouchStart, OnTriggerTouchEnd, ref triggerPressed, OnTriggerPressed, OnTriggerReleased);
            Button(sdk, reference, SDK_BaseController.ButtonTypes.Grip, ref gripTouched, OnGripTouchStart, OnGripTouchEnd, ref gripPressed, OnGripPressed, OnGripReleased);
            Button(sdk, reference, SDK_BaseController.ButtonTypes.Touchpad, ref touchpadTouched, OnTouchpadTouchStart, OnTouchpadTouchEnd, ref touchpadPressed, OnTouchpadPressed, OnTouchpadReleased);
            Button(sdk, reference, SDK_BaseController.ButtonTypes.ButtonOne, ref buttonOneTouched, OnButtonOneTouchStart, OnButtonOneTouchEnd, ref buttonOnePressed, OnButtonOnePressed, OnButtonOneReleased);
            Button(sdk, reference, SDK_BaseController.ButtonTypes.ButtonTwo, ref buttonTwoTouched, OnButtonTwoTouchStart, OnButtonTwoTouchEnd, ref buttonTwoPressed, OnButtonTwoPressed, OnButtonTwoReleased);
            bool startMenuTouched = false;
            Button(sdk, reference, SDK_BaseController.ButtonTypes.StartMenu, ref startMenuTouched, null, null, ref startMenuPressed, OnStartMenuPressed, OnStartMenuReleased);
            Axis(sdk, reference, SDK_BaseController.ButtonTypes.Trigger, ref triggerAxis, ref triggerAxisChanged, OnTriggerAxisChanged, ref triggerClicked, OnTriggerClicked, OnTriggerUnclicked);
            Axis(sdk, reference, SDK_BaseController.ButtonTypes.Grip, ref gripAxis, ref gripAxisChanged, OnGripAxisChanged, ref gripClicked, OnGripClicked, OnGripUnclicked);
        }

        /// <summary>Touch starts before a press and ends after the release.</summary>
        void Button(SDK_BaseController sdk, VRTK_ControllerReference reference, SDK_BaseController.ButtonTypes button,
            ref bool touched, Raise touchStart, Raise touchEnd, ref bool pressed, Raise press, Raise release)
        {
            if (touchStart != null && !touched && sdk.GetControllerButtonState(button, SDK_BaseController.ButtonPressTypes.TouchDown, reference))
            {
                touchStart(SetControllerEvent(ref touched, true, 1f));
            }
            if (!pressed && sdk.GetControllerButtonState(button, SDK_BaseController.ButtonPressTypes.PressDown, reference))
            {
                press(SetControllerEvent(ref pressed, true, 1f));
            }
            if (pressed && sdk.GetControllerButtonState(button, SDK_BaseController.ButtonPressTypes.PressUp, reference))
            {
                release(SetControllerEvent(ref pressed, false));
            }
            if (touchEnd != null && touched && sdk.GetControllerButtonState(button, SDK_BaseController.ButtonPressTypes.TouchUp, reference))
            {
                touchEnd(SetControllerEvent(ref touched, false));
            }
        }

        /// <summary>An axis change raises its event; a fully pulled axis clicks.</summary>
        void Axis(SDK_BaseController sdk, VRTK_ControllerReference reference, SDK_BaseController.ButtonTypes button,
            ref float axis, ref bool axisChanged, Raise changed, ref bool clicked, Raise click, Raise unclick)
        {
            // Any change in the axis's x value, however small, raises the changed event, and a
            // click needs the value to reach 1. VRTK instead filters changes by its axis fidelity
            // setting and clicks at configurable trigger and grip click thresholds.
            float value = sdk.GetButtonAxis(button, reference).x;
            axisChanged = value != axis;
            if (!axisChanged)
            {
                return;
            }
            axis = value;
            changed(SetControllerEvent(ref axisChanged, true, value));
            if (!clicked && value >= 1f)
            {
                click(SetControllerEvent(ref clicked, true, value));
            }
            else if (clicked && value < 1f)
            {
                unclick(SetControllerEvent(ref clicked, false, value));
            }
        }
    }
}
