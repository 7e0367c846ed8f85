/*
 * Flies a RelayDrone with a VR control centre. Taking control detaches the control centre from
 * this object and activates it. It then points its DroneViewer at the drone, wires the viewer's
 * button to release the drone and picks up the two joystick transforms. Each controlled frame, the
 * left joystick's tilt moves the drone and the right joystick's tilt turns it. Releasing
 * deactivates the control centre and reparents it here.
 */
using UnityEngine;
using VRTK;
using BeamNetworking;

public class RelayDroneController_VRTK : RelayDroneController
{
    public float movement = .25f;
    public float rotation = .25f;
    private string controlCenterPath = "ControlCenter";

    public GameObject controlCenter;

    public Transform leftJoystick;
    public Transform rightJoystick;

    // Control

    public override void TakeControl()
    {
        if (controlling == false)
        {
            base.TakeControl();

            // Detaching with a null parent puts the control centre at the scene root, so it stays
            // put instead of following this object.
            controlCenter.transform.parent = null;

            controlCenter.SetActive(true);

            DroneViewer dv = controlCenter.GetComponentInChildren<DroneViewer>();
            // Initializing subscribes the viewer to the drone's view and turns the drone camera
            // on; deactivating the control centre later disables the viewer, whose OnDisable
            // unsubscribes.
            dv.Initialize(drone);
            // The viewer's button releases the whole drone, not only this controller.
            dv.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(drone.ReleaseControl);

            VRTKTouchpadJoystick touchpad = controlCenter.GetComponentInChildren<VRTKTouchpadJoystick>();

            leftJoystick = touchpad.leftJoystick;
            rightJoystick = touchpad.rightJoystick;
        }
    }

    public override void ReleaseControl()
    {
        if (controlling == true)
        {
            base.ReleaseControl();

            // Checked because the control centre may already have been destroyed.
            if (controlCenter != null)
            {
                controlCenter.SetActive(false);
                controlCenter.transform.parent = transform;
            }
        }
    }

    // Controls

    protected virtual void Update()
    {
        if (drone.controlling && controlling)
        {
            UpdatePosition();
            UpdateRotation();
        }
    }

    protected virtual void UpdatePosition()
    {
        if (leftJoystick != null)
        {
            // The joystick's up vector is expressed in its parent's space, so an upright stick
            // gives x = z = 0 and no motion.
            Vector3 joystickPos = leftJoystick.parent.InverseTransformDirection(leftJoystick.up);
            // For example, a tilt of x = 0.5 at 0.02 s and movement 0.25 gives 0.0025 units of
            // sideways movement this frame.
            Vector2 pos = new Vector2(joystickPos.x, joystickPos.z) * Time.deltaTime * movement;

            drone.transform.position += drone.transform.forward * pos.y + drone.transform.right * pos.x;
        }
    }

    protected virtual void UpdateRotation()
    {
        if (rightJoystick != null)
        {
            Vector3 joystickPos = rightJoystick.parent.InverseTransformDirection(rightJoystick.up);
            // The x tilt yaws and the z tilt pitches. For example, z = 0.5 at 0.02 s and rotation
            // 0.25 gives 0.5 × 180 × 0.02 × 0.25 = 0.45 degrees.
            Vector2 rot = new Vector2(joystickPos.x, joystickPos.z) * 180 * Time.deltaTime * rotation;

            Vector3 vecRot = drone.transform.localRotation.eulerAngles;

            vecRot.y += rot.x;
            drone.transform.localRotation = Quaternion.Euler(vecRot);

            vecRot = drone.transform.rotation.eulerAngles;
            // Maps Euler x from 0 to 360 into -180 to 180, as the keyboard controller does, so the
            // ±80 test and the ±79 clamp work on signed pitch.
            if (vecRot.x > 180)
            {
                vecRot.x -= 360;
            }
            if (vecRot.x < 80 && vecRot.x > -80)
            {
                // A positive z tilt lowers x. For example, the 0.45 degrees above takes a pitch of
                // 10 down to 9.55.
                vecRot.x += rot.y * -1;
                vecRot.x = Mathf.Clamp(vecRot.x, -79, 79);
                drone.transform.rotation = Quaternion.Euler(vecRot);
            }
        }
    }
}
