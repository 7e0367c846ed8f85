/*
 * The two joysticks of the drone control centre, worked by the controllers' touchpads: each stick
 * leans as far as its controller's touchpad is pushed, away from the player for up and sideways
 * for left and right, and stands upright again when the thumb leaves the touchpad.
 */
using UnityEngine;
using VRTK;

public class VRTKTouchpadJoystick : MonoBehaviour
{
    public Transform leftJoystick;
    public Transform rightJoystick;

    [Tooltip("How far a stick leans, in degrees, with its touchpad pushed to the edge")]
    public float maxTilt = 30f;

    protected VRTK_ControllerEvents leftEvents;
    protected VRTK_ControllerEvents rightEvents;

    protected virtual void OnEnable()
    {
        leftEvents = VRTK_DeviceFinder.GetControllerLeftHand().GetComponent<VRTK_ControllerEvents>();
        rightEvents = VRTK_DeviceFinder.GetControllerRightHand().GetComponent<VRTK_ControllerEvents>();
        foreach (VRTK_ControllerEvents events in new[] { leftEvents, rightEvents })
        {
            events.TouchpadAxisChanged += TouchpadAxisChanged;
            events.TouchpadTouchEnd += TouchpadTouchEnd;
        }
    }

    protected virtual void OnDisable()
    {
        foreach (VRTK_ControllerEvents events in new[] { leftEvents, rightEvents })
        {
            events.TouchpadAxisChanged -= TouchpadAxisChanged;
            events.TouchpadTouchEnd -= TouchpadTouchEnd;
        }
    }

    protected virtual void TouchpadAxisChanged(object sender, ControllerInteractionEventArgs e)
    {
        Tilt(sender, e.touchpadAxis);
    }

    protected virtual void TouchpadTouchEnd(object sender, ControllerInteractionEventArgs e)
    {
        Tilt(sender, Vector2.zero);
    }

    protected virtual void Tilt(object controllerEvents, Vector2 axis)
    {
        Transform joystick = controllerEvents == (object)leftEvents ? leftJoystick : rightJoystick;
        joystick.localRotation = Quaternion.Euler(axis.y * maxTilt, 0f, -axis.x * maxTilt);
    }
}
