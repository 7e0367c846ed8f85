/*
 * Lets the user steer a CustomFollow component at runtime: holding the rotate key drags its
 * directionAngles with the mouse, and the scroll wheel changes its offsetDistance. Update acts
 * only while the application is playing and focused. It sets followCursorMovement from the key,
 * confines the cursor while the key is held, then calls UpdateRotation, which reads GetMouseDelta.
 * GetMouseDelta keeps oldMousePosition between calls, so each delta is measured from the previous
 * call or from OnEnable.
 */
using UnityEngine;

public class CustomFollowInputController : MonoBehaviour
{
    public CustomFollow customFollow;
    public bool allowRotationChange = false;
    public bool restrictYRotation = false;
    public bool restrictXRotation = false;
    public bool allowDistanceChange = false;
    public KeyCode rotateKey = KeyCode.Mouse2;
    /// <summary>
    /// Scales the mouse delta per axis: x scales horizontal movement (yaw) and y scales vertical
    /// movement (pitch).
    /// </summary>
    public Vector2 cursorSensitivity = new Vector2(.75f, .25f);
    public Vector2 yRotationMinMax = new Vector2(-180f, 180f);
    public Vector2 xRotationMinMax = new Vector2(-180f, 180f);
    public Vector2 distanceMinMax = new Vector2(.75f, 2f);
    public float scrollMultiplier = 0.1f;
    protected bool followCursorMovement = false;
    protected float defaultCursorMultiplier = 0.5f;
    protected float lockedCursorMultiplier = 5f;
    protected Vector3 oldMousePosition;

    protected virtual void Awake()
    {
        if (customFollow == null) { customFollow = GetComponent<CustomFollow>(); }
    }

    protected virtual void OnEnable()
    {
        // Resetting the reference position here keeps the first delta after enabling from jumping
        // by the whole distance moved while disabled.
        oldMousePosition = Input.mousePosition;
    }

    protected virtual void Update() 
    {
        if (Application.isPlaying && Application.isFocused)
        {
            if (allowRotationChange)
            {
                followCursorMovement = Input.GetKey(rotateKey);
                Cursor.lockState = followCursorMovement ? CursorLockMode.Confined : CursorLockMode.None;
                UpdateRotation();
            }

            if (allowDistanceChange) 
            {
                // Scrolling up (positive y) shortens the distance. For example, offsetDistance 1.5
                // with scroll 1 and multiplier 0.1 gives 1.4, which is then clamped to the range
                // 0.75 to 2.
                float newDistance = customFollow.offsetDistance - (Input.mouseScrollDelta.y * scrollMultiplier);
                newDistance = Mathf.Clamp(newDistance, distanceMinMax.x, distanceMinMax.y);
                customFollow.offsetDistance = newDistance;
            }
        }
    }

    protected virtual void UpdateRotation()
    {
        // The delta is read every frame, even when the key is not held, so that oldMousePosition
        // stays current and a new drag does not start with a large jump.
        Vector2 delta = GetMouseDelta();
        if (followCursorMovement)
        {
            // Vertical mouse movement becomes the x angle with its sign flipped, and horizontal
            // movement becomes the y angle.
            Vector2 newAngles = customFollow.directionAngles + new Vector2(-delta.y, delta.x);
            if (restrictXRotation)
            {
                newAngles.x = Mathf.Clamp(newAngles.x, xRotationMinMax.x, xRotationMinMax.y);
            }
            else
            {
                // A single wrap keeps the angle within -180 to 180 while it starts in range and
                // moves less than 360 degrees in a frame; for example, 190 becomes -170.
                if (newAngles.x > 180f) { newAngles.x -= 360f; }
                else if (newAngles.x < -180f) { newAngles.x += 360f; }
            }
            if (restrictYRotation)
            {
                newAngles.y = Mathf.Clamp(newAngles.y, yRotationMinMax.x, yRotationMinMax.y);
            }
            else
            {
                if (newAngles.y > 180f) { newAngles.y -= 360f; }
                else if (newAngles.y < -180f) { newAngles.y += 360f; }
            }
            customFollow.directionAngles = newAngles;
        }
    }

    protected virtual Vector2 GetMouseDelta() 
    {
        if (Cursor.lockState == CursorLockMode.Locked)
        {
            // Update here only ever sets Confined or None, so this branch runs only when other
            // code has locked the cursor.
            return Vector2.Scale(new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * lockedCursorMultiplier, cursorSensitivity);
        }
        else 
        {
            // Subtracting the two Vector3 values and assigning to Vector2 drops z, leaving the
            // pixel movement since the last call.
            Vector2 d = Input.mousePosition - oldMousePosition;
            oldMousePosition = Input.mousePosition;
            return Vector2.Scale(d * defaultCursorMultiplier, cursorSensitivity);
        }
    }
}
