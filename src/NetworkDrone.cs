/*
 * A drone that moves with the keyboard and turns with the mouse while under local control, and
 * otherwise takes its transform from DroneUpdate messages. UpdateDrone applies an update, then
 * claims or frees the drone by its holder id. RequestControl and ReleaseControl share holderID
 * from NetworkObject, tint the mesh to the holder's color, and switch the drone camera when local
 * control changes.
 */
using UnityEngine;

public class NetworkDrone : NetworkObject
{
    [Header("Drone Controls")]
    public KeyCode control_forward = KeyCode.W;
    public KeyCode control_backward = KeyCode.S;
    public KeyCode control_left = KeyCode.A;
    public KeyCode control_right = KeyCode.D;
    public KeyCode control_boost = KeyCode.LeftShift;
    public KeyCode control_exit = KeyCode.I;

    public float droneSpeed = 10.0f;
    public float speedBoostMult = 1.5f;
    public float droneRotationSpeed = 4.0f;
    /// <summary>
    /// Last mouse position, used for the unlocked-cursor delta; it starts at zero, so the first
    /// unlocked delta is the whole mouse position.
    /// </summary>
    Vector3 oldPos;

    [Header("References")]
    public Camera droneCamera;

    public bool localControl = false;

    public void Start()
    {

    }
    public void Update()
    {
        if(localControl)
        {
            // The boost scales every held direction this frame, e.g. 10 * 1.5 = 15 units per
            // second.
            float speed = droneSpeed;
            if (Input.GetKey(control_boost))
            {
                speed *= speedBoostMult;
            }
            if (Input.GetKey(control_forward))
            {
                transform.position += transform.forward * Time.deltaTime * speed;
            }
            if (Input.GetKey(control_backward))
            {
                transform.position += -transform.forward * Time.deltaTime * speed;
            }
            if (Input.GetKey(control_left))
            {
                transform.position += -transform.right * Time.deltaTime * speed;
            }
            if (Input.GetKey(control_right))
            {
                transform.position += transform.right * Time.deltaTime * speed;
            }
            UpdateRotation();
        }
    }

    protected virtual void UpdateRotation()
    {
        Vector3 delta = GetMouseDelta();
        Vector3 eulerAngles = transform.localRotation.eulerAngles;
        eulerAngles.y += (delta * droneRotationSpeed).x;
        transform.localRotation = Quaternion.Euler(eulerAngles);
        eulerAngles = transform.rotation.eulerAngles;
        if (eulerAngles.x > 180f)
        {
            eulerAngles.x -= 360f;
        }
        // Pitch changes only while within ±80 degrees and is then clamped to ±79, so the drone
        // cannot flip over; mouse Y is negated so moving up raises the nose.
        if (eulerAngles.x < 80f && eulerAngles.x > -80f)
        {
            eulerAngles.x += (delta * droneRotationSpeed).y * -1;
            eulerAngles.x = Mathf.Clamp(eulerAngles.x, -79f, 79f);
            transform.rotation = Quaternion.Euler(eulerAngles);
        }
    }
    /// <summary>
    /// A locked cursor gives per-frame axis values; otherwise the delta is the change in screen
    /// position since the previous call.
    /// </summary>
    protected virtual Vector3 GetMouseDelta()
    {
        if (Cursor.lockState == CursorLockMode.Locked)
            return new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
        Vector3 delta = (Input.mousePosition - oldPos);
        oldPos = Input.mousePosition;
        return delta;
    }

    public DroneUpdate CreateDroneUpdate()
    {
        return new DroneUpdate(this);
    }
    public void UpdateDrone(DroneUpdate droneUpdate)
    {
        Transform dTransform = gameObject.transform;
        Helper.UpdateTransformFromDroneUpdate(ref dTransform, droneUpdate);
        int newHolder = droneUpdate.hID;//holder id may have changed from update. Request control from the client if this is now a client side drone.
        // A holder id of -1 frees the drone. RequestControl is called here without clientControl,
        // so an update never starts local control.
        if(droneUpdate.hID != -1)
        {
            RequestControl(newHolder);
        }
        else
        {
            ReleaseControl();
        }
        
    }
    /// <summary>
    /// Returns true if the id already holds the drone or the drone was free, and false while
    /// another id holds it; only clientControl turns on local control and the camera.
    /// </summary>
    public bool RequestControl(int id, bool clientControl = false)
    {
        if (holderID == id)
        {
            return true;
        }
        else if (holderID == -1)
        {
            holderID = id;
            meshRenderer.material.color = NetworkManager_OLD.instance.GetPlayerColor(id);
            if (clientControl)
            {
                localControl = true;
                droneCamera.enabled = true;
            }
            return true;
        }
        return false;
    }
    public void ReleaseControl()
    {
        if (holderID != -1)
        {
            holderID = -1;
            meshRenderer.material.color = Color.white;
            // Only the controlling side queues a final DroneUpdate of the released drone on the
            // manager's extraDroneUpdates.
            if (localControl)
            {
                localControl = false;
                droneCamera.enabled = false;
                NetworkManager_OLD.instance.extraDroneUpdates.Add(CreateDroneUpdate());
            }
        }
    }
}
