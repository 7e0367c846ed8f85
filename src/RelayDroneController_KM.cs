/*
 * Flies a RelayDrone with keyboard and mouse. Taking control shows the indicators and locks the
 * pause and player pages. If the headset camera sits under an SDK_PSimInputSimulator, VRTK input
 * is also paused and the headset camera is swapped for the control camera. Releasing reverses each
 * of these steps. Each frame, while both the drone and this controller are controlling, Update
 * either releases the drone on the exit key or applies movement along the drone's own axes and a
 * mouse-driven yaw and pitch, with pitch held within about ±79 degrees.
 */
using UnityEngine;
using UnityEngine.UI;
using BeamNetworking;
using VRTK;
using InteractionSystem;

public class RelayDroneController_KM : RelayDroneController
{
    [Header("Drone Controls")]
    public KeyCode control_forward = KeyCode.W;
    public KeyCode control_backward = KeyCode.S;
    public KeyCode control_left = KeyCode.A;
    public KeyCode control_right = KeyCode.D;
    public KeyCode control_up = KeyCode.E;
    public KeyCode control_down = KeyCode.Q;
    public KeyCode control_boost = KeyCode.LeftShift;
    public KeyCode control_exit = KeyCode.Escape;

    public Camera controlCamera;
    public Image droneColorIndicator;
    public Image controllingIndicator;

    public float droneSpeed = 5f;
    public float speedBoostMult = 1.5f;
    /// <summary>
    /// Set to 1 or speedBoostMult every controlled frame, before movement is applied.
    /// </summary>
    protected float sprintMultiplier = 1;
    public float droneRotationSpeed = 2.5f;

    private Vector3 oldMousePos;

    private Transform headsetCamera;
    public Transform HeadsetCamera
    {
        get
        {
            if (headsetCamera == null)
            {
                // Looked up lazily and cached on first use.
                headsetCamera = VRTK_DeviceFinder.HeadsetCamera();
            }

            return headsetCamera;
        }
    }

    public override void TakeControl()
    {
        if (controlling == false)
        {
            base.TakeControl();

            droneColorIndicator.color = drone.DroneColor;
            controllingIndicator.gameObject.SetActive(true);

            PausePage.toggleable = false;
            RelayPlayerPage.toggleable = false;

            // The camera swap happens only when the headset camera is under the input simulator
            // rig; otherwise only the indicators and page locks change.
            if (HeadsetCamera.gameObject.GetComponentInParent<InteractionSystem.SDK_PSimInputSimulator>() != null)
            {
                VRTKUtilities.PauseInput(true);

                HeadsetCamera.gameObject.SetActive(false);
                controlCamera.gameObject.SetActive(true);
            }
        }
    }

    public override void ReleaseControl()
    {
        if (controlling == true)
        {
            base.ReleaseControl();

            controllingIndicator.gameObject.SetActive(false);

            if (HeadsetCamera.gameObject.GetComponentInParent<InteractionSystem.SDK_PSimInputSimulator>() != null)
            {
                VRTKUtilities.PauseInput(false);

                HeadsetCamera.gameObject.SetActive(true);
                controlCamera.gameObject.SetActive(false);
            }

            // The pages are unlocked last, after input and cameras are restored.
            PausePage.toggleable = true;
            RelayPlayerPage.toggleable = true;
        }
    }

    private void Awake()
    {
        // The control camera starts hidden and is shown only by TakeControl.
        controlCamera.gameObject.SetActive(false);
    }

    public void Update()
    {
        // Both flags must be set: the drone's, which RPCs can also set, and this controller's own.
        if (drone.controlling && controlling)
        {
            if (Input.GetKeyDown(control_exit))
            {
                // Releasing through the drone releases every controller, and no movement is
                // applied on that frame.
                drone.ReleaseControl();
            }
            else
            {
                if (Input.GetKey(control_boost))
                {
                    sprintMultiplier = speedBoostMult;
                }
                else
                {
                    sprintMultiplier = 1;
                }

                UpdatePosition();
                UpdateRotation();
            }
        }
    }

    protected virtual void UpdatePosition()
    {
        // Distance per frame. For example, 0.02 s × speed 5 × boost 1.5 gives 0.15 units.
        float moveSpeed = Time.deltaTime * droneSpeed * sprintMultiplier;

        // Opposite keys held together cancel out, because each adds its own displacement.
        if (Input.GetKey(control_forward))
        {
            // Movement uses the drone's current axes, so a pitched drone climbs or dives when
            // moving forward.
            drone.transform.position += drone.transform.forward * moveSpeed;
        }
        if (Input.GetKey(control_backward))
        {
            drone.transform.position += -drone.transform.forward * moveSpeed;
        }

        if (Input.GetKey(control_left))
        {
            drone.transform.position += -drone.transform.right * moveSpeed;
        }
        if (Input.GetKey(control_right))
        {
            drone.transform.position += drone.transform.right * moveSpeed;
        }

        if (Input.GetKey(control_up))
        {
            drone.transform.position += drone.transform.up * moveSpeed;
        }
        if (Input.GetKey(control_down))
        {
            drone.transform.position += -drone.transform.up * moveSpeed;
        }
    }

    protected Vector3 baseRotation;
    protected virtual void UpdateRotation()
    {
        Vector3 mouseDelta = GetMouseDelta();
        Vector3 rot = drone.transform.localRotation.eulerAngles;

        // Horizontal mouse motion is applied as yaw on the local rotation first; pitch is then
        // read back from the updated world rotation.
        rot.y += (mouseDelta * droneRotationSpeed).x;
        drone.transform.localRotation = Quaternion.Euler(rot);

        rot = drone.transform.rotation.eulerAngles;
        // Euler x comes back in the range 0 to 360, so it is shifted to -180 to 180. For example,
        // 350 becomes -10.
        if (rot.x > 180)
        {
            rot.x -= 360;
        }
        // Pitch changes only while the current pitch is within ±80 degrees.
        if (rot.x < 80 && rot.x > -80)
        {
            rot.x += (mouseDelta * droneRotationSpeed).y * -1;
            // Upward mouse motion lowers x. For example, x = 78 with a y delta of -1 and speed 2.5
            // gives 80.5, which is clamped to 79.
            rot.x = Mathf.Clamp(rot.x, - 79, 79);
            drone.transform.rotation = Quaternion.Euler(rot);
        }
    }

    protected virtual Vector3 GetMouseDelta()
    {
        if (Cursor.lockState == CursorLockMode.Locked)
        {
            // With a locked cursor, the input axes are used and halved.
            return new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * .5f;
        }
        else
        {
            // With a free cursor, the delta is the pixel change since the previous call, and the
            // stored position is updated for the next frame.
            var delta = Input.mousePosition - oldMousePos;
            oldMousePos = Input.mousePosition;
            return delta;
        }
    }
}
