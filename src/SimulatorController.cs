/*
 * Changes how the simulator controller reads the keyboard. Modifier keys come from the keyMappings
 * dictionary, and button presses count only for the selected simulated hand. Axis and hairline
 * values are fixed rather than measured. The SDK_Description attribute ties this controller to the
 * simulator SDK system.
 */
using UnityEngine;
using VRTK;

/// <summary>
/// The Simulator King for overriding VRTK_SimController
/// </summary>
[SDK_Description(typeof(SDK_SimSystem))]
public class SimulatorController : SDK_SimController
{
    /// <summary>
    /// Returns if the touch modifier button is currently active.
    /// </summary>
    /// <returns>Returns `true` if the touch modifier button is active.</returns>
    protected override bool IsTouchModifierPressed()
    {
        return AuxInput.GetKey(VRTK_SharedMethods.GetDictionaryValue(keyMappings, "TouchModifier"));
    }

    /// <summary>
    /// Returns if the hairtouch modifier button is currently active.
    /// </summary>
    /// <returns>Returns `true` if the hairtouch modifier button is active.</returns>
    protected override bool IsHairTouchModifierPressed()
    {
        return AuxInput.GetKey(VRTK_SharedMethods.GetDictionaryValue(keyMappings, "HairTouchModifier"));
    }

    /// <summary>
    /// The IsButtonPressed method is used to determine if the given button is currently pressed.
    /// </summary>
    /// <param name="index">The index of the controller to check the button state on.</param>
    /// <param name="type">THe press type on the button to check.</param>
    /// <param name="button">The keycode of the button to check.</param>
    /// <returns>Returns true if the given button is in the given state.</returns>
    protected override bool IsButtonPressed(uint index, ButtonPressTypes type, KeyCode button)
    {
        SetupPlayer();
        if (index >= uint.MaxValue)
        {
            return false;
        }

        // Index 1 maps to the right hand and 2 to the left. Any other index, including 0, returns
        // false, and a hand that is missing or not selected never reports a press.
        if (index == 1)
        {
            if (rightController == null || !rightController.selected)
            {
                return false;
            }
        }
        else if (index == 2)
        {
            if (leftController == null || !leftController.selected)
            {
                return false;
            }
        }
        else
        {
            return false;
        }

        // Press reads the held state through Unity's Input.GetKey, while PressDown and PressUp go
        // through AuxInput; any other press type returns false.
        switch (type)
        {
            case ButtonPressTypes.Press:
                return Input.GetKey(button);
            case ButtonPressTypes.PressDown:
                return AuxInput.GetKeyDown(button);
            case ButtonPressTypes.PressUp:
                return AuxInput.GetKeyUp(button);
            default:
                return false;
        }
    }

    /// <summary>
    /// The GetButtonAxis method is used to get the 2D axis for the given button and controller.
    /// </summary>
    /// <param name="buttonType">The SDK controller type.</param>
    /// <param name="controllerReference">The reference to the controller.</param>
    /// <returns>Returns a 2D axis of the given button and controller.</returns>
    public override Vector2 GetButtonAxis(ButtonTypes buttonType, VRTK_ControllerReference controllerReference)
    {
        // The axis is all or nothing. A held button gives (1, 0) and an idle one gives (0, 0), so
        // no partial values reach axis listeners.
        return GetControllerButtonState(buttonType, ButtonPressTypes.Press, controllerReference) ? new Vector2(1.0f, 0.0f) : Vector2.zero;
    }

    /// <summary>
    /// The GetButtonHairlineAccuracy gets the accuracy of the button on the controller for hairline movements
    /// </summary>
    /// <param name="buttonType">The SDK controller button type.</param>
    /// <param name="controllerReference">The reference to the controller.</param>
    /// <returns>Returns the accuracy from 0 to 1.</returns>
    public override float GetButtonHairlineDelta(ButtonTypes buttonType, VRTK_ControllerReference controllerReference)
    {
        // The same fixed delta is returned for every button and controller.
        return 0.01f;
    }
}
