// Stand-in for VRTK.SDK_SimController (VRTK stand-in, see README.md): the simulator's controller
// SDK. Buttons are keys named in keyMappings ("Trigger", "Grip", "TouchpadPress", "ButtonOne",
// "ButtonTwo", "StartMenu", and the modifiers "TouchModifier" and "HairTouchModifier"); index 1 is
// the right hand, 2 the left, and only the selected hand reports presses. A key held with the
// touch modifier counts as a touch without a press.
using System.Collections.Generic;
using UnityEngine;

namespace VRTK
{
    [SDK_Description(typeof(SDK_SimSystem))]
    public class SDK_SimController : SDK_BaseController
    {
        protected Dictionary<string, KeyCode> keyMappings = new Dictionary<string, KeyCode>();
        protected SDK_ControllerSim rightController;
        protected SDK_ControllerSim leftController;

        public virtual void SetKeyMappings(Dictionary<string, KeyCode> givenKeyMappings)
        {
            keyMappings = givenKeyMappings;
        }

        /// <summary>Finds the simulated hands of the setup's rig.</summary>
        protected virtual void SetupPlayer()
        {
            if (rightController == null && setup.actualRightController != null)
            {
                rightController = setup.actualRightController.GetComponent<SDK_ControllerSim>();
            }
            if (leftController == null && setup.actualLeftController != null)
            {
                leftController = setup.actualLeftController.GetComponent<SDK_ControllerSim>();
            }
        }

        protected virtual bool IsTouchModifierPressed()
        {
            return Input.GetKey(VRTK_SharedMethods.GetDictionaryValue(keyMappings, "TouchModifier"));
        }

        protected virtual bool IsHairTouchModifierPressed()
        {
            return Input.GetKey(VRTK_SharedMethods.GetDictionaryValue(keyMappings, "HairTouchModifier"));
        }

        protected virtual bool IsButtonPressed(uint index, ButtonPressTypes type, KeyCode button)
        {
            SetupPlayer();
            SDK_ControllerSim hand = index == 1 ? rightController : index == 2 ? leftController : null;
            if (hand == null || !hand.selected)
            {
                return false;
            }
            switch (type)
            {
                case ButtonPressTypes.Press:
                    return Input.GetKey(button);
                case ButtonPressTypes.PressDown:
                    return Input.GetKeyDown(button);
                case ButtonPressTypes.PressUp:
                    return Input.GetKeyUp(button);
                default:
                    return false;
            }
        }

        public override bool GetControllerButtonState(ButtonTypes buttonType, ButtonPressTypes pressType, VRTK_ControllerReference controllerReference)
        {
            string keyName = KeyName(buttonType);
            if (keyName == null || controllerReference == null)
            {
                return false;
            }
            KeyCode key = VRTK_SharedMethods.GetDictionaryValue(keyMappings, keyName);
            uint index = controllerReference.index;
            switch (pressType)
            {
                case ButtonPressTypes.Touch:
                    return IsButtonPressed(index, ButtonPressTypes.Press, key);
                case ButtonPressTypes.TouchDown:
                    return IsButtonPressed(index, ButtonPressTypes.PressDown, key);
                case ButtonPressTypes.TouchUp:
                    return IsButtonPressed(index, ButtonPressTypes.PressUp, key);
                case ButtonPressTypes.PressUp:
                    return IsButtonPressed(index, pressType, key);
                default:
                    return !IsTouchModifierPressed() && !IsHairTouchModifierPressed() && IsButtonPressed(index, pressType, key);
            }
        }

        public override Vector2 GetButtonAxis(ButtonTypes buttonType, VRTK_ControllerReference controllerReference)
        {
            bool analog = buttonType == ButtonTypes.Trigger || buttonType == ButtonTypes.Grip;
            return analog && GetControllerButtonState(buttonType, ButtonPressTypes.Press, controllerReference) ? Vector2.right : Vector2.zero;
        }

        public override float GetButtonHairlineDelta(ButtonTypes buttonType, VRTK_ControllerReference controllerReference)
        {
            return 0f;
        }

        internal override ControllerType GetCurrentControllerType(VRTK_ControllerReference controllerReference)
        {
            return ControllerType.Simulator_Hand;
        }

        internal override string GetControllerDefaultColliderPath(ControllerHand hand)
        {
            return "ControllerColliders/Simulator";
        }

        internal override uint GetControllerIndex(GameObject actualController)
        {
            if (actualController != null && actualController == setup.actualRightController)
            {
                return 1;
            }
            if (actualController != null && actualController == setup.actualLeftController)
            {
                return 2;
            }
            return uint.MaxValue;
        }

        static string KeyName(ButtonTypes buttonType)
        {
            switch (buttonType)
            {
                case ButtonTypes.Trigger: return "Trigger";
                case ButtonTypes.Grip: return "Grip";
                case ButtonTypes.Touchpad: return "TouchpadPress";
                case ButtonTypes.ButtonOne: return "ButtonOne";
                case ButtonTypes.ButtonTwo: return "ButtonTwo";
                case ButtonTypes.StartMenu: return "StartMenu";
                default: return null;
            }
        }
    }
}
