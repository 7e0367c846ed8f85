/*
 * Moves, turns and scales gameObjectToChange to match gameObjectToFollow at the chosen moment.
 * That moment is a Unity update callback, a camera pre-render or pre-cull event, or a manual call
 * to Follow. The followed position is a focus point in the followed object's local space, plus a
 * unit offset direction times offsetDistance. The offset can be pre-rotated by fixed angles and
 * turned with the followed object's heading and up axis. Rotation either copies the followed
 * object or looks toward or away from the focus point. Smoothing compares each new value with the
 * last value written, which is kept in targetPosition, targetRotation and targetScale.
 */
using UnityEngine;

/// <summary>
/// Defines a component for following the position, rotation and scale of a game object at different moments.
/// </summary>
public class CustomFollow : MonoBehaviour
{

    #region Inspector Properties/Serialized Fields
    
    [Header("Object Settings")]
    
    [Tooltip("The game object to follow. The followed property values will be taken from this one.")]
    public GameObject gameObjectToFollow;

    

    [Tooltip("The game object to change the property values of. If left empty the game object this script is attached to will be changed.")]
    public GameObject gameObjectToChange;

    [Tooltip("The actual position to follow (relative to the gameObjectToFollow")]
    public Vector3 focusPoint = Vector3.zero;
    /// <summary>
    /// Converts the local focusPoint through the followed transform's position, rotation and scale
    /// into world space; gameObjectToFollow must be set.
    /// </summary>
    public Vector3 FocusPoint
    {
        get { return gameObjectToFollow.transform.TransformPoint(focusPoint); }
    }

    [Header("Position Settings")]
    
    [Tooltip(
        "Whether to follow the position of the given game object."
    )]
    public bool followsPosition = true;

    /// <summary>
    /// This field and transformToChange are filled by CacheTransforms and cleared in OnDisable, so
    /// they are read again after each re-enable.
    /// </summary>
    protected Transform transformToFollow;

    protected Transform transformToChange;

    [Tooltip(
        "Whether to smooth the position when following `gameObjectToFollow`."
    )]
    public bool smoothsPosition;

    /// <summary>
    /// Used as the divisor in FollowPosition: a gap of this size or more is closed in one step, and
    /// smaller gaps only partly. OnValidate keeps it at 0.0001 or above.
    /// </summary>
    [Tooltip(
        "The maximum allowed distance between the unsmoothed source and the smoothed target per frame to " +
        "use for smoothing."
    )]
    public float maxAllowedPerFrameDistanceDifference = 0.003f;

    [Header("Rotation Settings")]
    
    [Tooltip(
        "Whether to follow the rotation of the given game object."
    )]
    public bool followsRotation = true;

    /// <summary>
    /// FollowRotation copies the followed object's rotation. The other two modes aim from
    /// gameObjectToChange toward the focus point, or directly away from it.
    /// </summary>
    public enum FollowRotationMode
    {
        FollowRotation,
        LookAtObject,
        LookAwayFromObject
    }

    public FollowRotationMode followRotationMode;


    [Tooltip(
        "Whether to smooth the rotation when following `gameObjectToFollow`."
    )]
    public bool smoothsRotation;

    [Tooltip(
        "The maximum allowed angle between the unsmoothed source and the smoothed target per frame to use " +
        "for smoothing."
    )]
    public float maxAllowedPerFrameAngleDifference = 1.5f;

    [Header("Scale Settings")]

    [Tooltip(
        "Whether to follow the scale of the given game object."
    )]
    public bool followsScale = true;

    [Tooltip(
        "Whether to smooth the scale when following `gameObjectToFollow`."
    )]
    public bool smoothsScale;

    [Tooltip(
        "The maximum allowed size between the unsmoothed source and the smoothed target per frame to use " +
        "for smoothing."
    )]
    public float maxAllowedPerFrameSizeDifference = 0.003f;

    public enum FollowMoment
    {
        Manual      = 0x0,
        OnEnable    = 0x1,
        OnFixedUpdate = 0x2,
        OnUpdate    = 0x3,
        OnLateUpdate= 0x4,
        OnPreRender = 0x5,
        OnPreCull   = 0x6,
    }

    [Header("Follow Settings")]

    [Tooltip(
        "The moment at which to follow."
    )]
    [SerializeField]
    private FollowMoment _moment = FollowMoment.OnUpdate;
    /// <summary>
    /// Subscriptions are only moved while the component is active and enabled, because OnEnable
    /// subscribes for the stored moment and OnDisable removes both. Removing the old handler before
    /// the new one is added means Follow is never hooked twice.
    /// </summary>
    public FollowMoment moment 
    {
        get 
        { 
            return _moment; 
        }
        set
        {
            if (_moment == value) { return; }

            if (isActiveAndEnabled)
            {
                if (_moment == FollowMoment.OnPreRender && value != FollowMoment.OnPreRender)
                {
                    Camera.onPreRender -= OnCamPreRender;
                }

                if (_moment != FollowMoment.OnPreRender && value == FollowMoment.OnPreRender)
                {
                    Camera.onPreRender += OnCamPreRender;
                }

                if (_moment == FollowMoment.OnPreCull && value != FollowMoment.OnPreCull)
                {
                    Camera.onPreCull -= OnCamPreCull;
                }

                if (_moment != FollowMoment.OnPreCull && value == FollowMoment.OnPreCull)
                {
                    Camera.onPreCull += OnCamPreCull;
                }
            }
            _moment = value;
        }
    }

    [Header("Offset Settings")]

    public Vector3 offsetDirection = Vector3.forward;

    /// <summary>
    /// x is applied as a pitch around world right first, then y as a yaw around world up.
    /// </summary>
    [Tooltip("How much to rotate the direction of the standard offset vector - (X Axis Rotation, Y Axis Rotation)")]
    public Vector2 directionAngles = Vector2.zero;

    public bool rotateOffsetDirectionWithObjectY = true;

    /// <summary>
    /// This only takes effect when rotateOffsetDirectionWithObjectY is also true, because GetOffset
    /// checks it inside that branch.
    /// </summary>
    public bool rotateOffsetDirectionWithObjectX = true;

    [Tooltip("The distance to follow at (in the offset direction)")]
    public float offsetDistance;

    #endregion

    #region Inspector Properties/Serialized Fields

    [Header("TODO")]
    public Vector2 allowableAngleOfOffsetDirectionFromObject_Y = new Vector2(-180, 180);

    public Vector2 allowableAngleOfOffsetDirectionFromObject_X = new Vector2(-180, 180);

    #endregion

    #region Public Properties

    /// <summary>
    /// The three target values start at their defaults, so the first smoothed step blends from
    /// those defaults, not from the object's current transform.
    /// </summary>
    public Vector3 targetPosition { private set; get; }
    public Quaternion targetRotation { private set; get; }
    public Vector3 targetScale { private set; get; }

    #endregion

    #region Update Methods

    protected virtual void OnValidate()
    {
        // The minimum keeps the smoothing divisors above zero.
        maxAllowedPerFrameDistanceDifference = Mathf.Max(0.0001f, maxAllowedPerFrameDistanceDifference);
        maxAllowedPerFrameAngleDifference = Mathf.Max(0.0001f, maxAllowedPerFrameAngleDifference);
        maxAllowedPerFrameSizeDifference = Mathf.Max(0.0001f, maxAllowedPerFrameSizeDifference);
        offsetDistance = Mathf.Clamp(offsetDistance, float.NegativeInfinity, float.PositiveInfinity);
    }

    protected virtual void OnEnable()
    {
        // The default to this GameObject must come before the OnEnable follow below, which writes
        // to gameObjectToChange.
        gameObjectToChange = gameObjectToChange != null ? gameObjectToChange : gameObject;

        // When the `OnEnable` moment is selected follow:
        if (moment == FollowMoment.OnEnable)
        {
            Follow();
        }

        // When the `OnPreRender` moment is selected add it as listener:
        if (moment == FollowMoment.OnPreRender)
        {
            Camera.onPreRender += OnCamPreRender;
        }

        // When the `OnPreCull` moment is selected add it as listener:
        if (moment == FollowMoment.OnPreCull)
        {
            Camera.onPreCull += OnCamPreCull;
        }
    }

    protected virtual void OnDisable()
    {
        // Both handlers are removed whatever the moment is; removing a delegate that was never
        // added does nothing.
        transformToFollow = null;
        transformToChange = null;

        // Always remove the callback when `OnPreRender` was selected:
        Camera.onPreRender -= OnCamPreRender;

        // Always remove the callback when `OnPreCull` was selected:
        Camera.onPreCull -= OnCamPreCull;
    }

    protected virtual void FixedUpdate()
    {
        if (moment == FollowMoment.OnFixedUpdate)
        {
            Follow();
        }

    }

    protected virtual void Update()
    {
        if (moment == FollowMoment.OnUpdate)
        {
            Follow();
        }
    }

    protected virtual void LateUpdate()
    {
        if (moment == FollowMoment.OnLateUpdate)
        {
            Follow();
        }
    }

    /// <summary>
    /// Runs once for every camera that renders, so with several cameras Follow, and any smoothing
    /// step, happens several times per frame.
    /// </summary>
    protected virtual void OnCamPreRender(Camera cam)
    {
        Follow();
    }

    protected virtual void OnCamPreCull(Camera cam)
    {
        Follow();
    }

    #endregion

    #region Follow Methods

    /// <summary>
    /// The entry point for Manual mode. Position is applied before rotation on purpose: the look
    /// modes measure from gameObjectToChange's newly set position.
    /// </summary>
    public virtual void Follow()
    {
        CacheTransforms();

        if (gameObjectToFollow == null) { return ; }
      

        if (followsPosition)
        {
            FollowPosition();
        }

        if (followsRotation)
        {
            FollowRotation();
        }

        if (followsScale)
        {
            FollowScale();
        }
    }

    /// <summary>
    /// Example: the focus point is (0,1,0), the offset is forward with no angles, the followed
    /// object faces world +x and upright, and rotateOffsetDirectionWithObjectY is on. The offset
    /// becomes (1,0,0), so with offsetDistance 2 the result is (2,1,0).
    /// </summary>
    protected virtual Vector3 GetPositionToFollow()
    {
        if (offsetDistance == 0)
        {
            return FocusPoint;
        }

        Vector3 offset = GetOffset();
        return FocusPoint + offset * offsetDistance;
    }
    protected virtual Vector3 GetPositionToFollow2()
    {
        if (offsetDistance == 0)
        {
            return FocusPoint;
        }

        Vector3 offset = GetOffset();
        return FocusPoint + offset * offsetDistance;
    }

    protected virtual Vector3 GetOffset()
    {
        

        // This local copy hides the field, so the stored offsetDirection is never changed.
        Vector3 offsetDirection = this.offsetDirection.normalized;

        offsetDirection = Quaternion.AngleAxis(directionAngles.y, Vector3.up) * Quaternion.AngleAxis(directionAngles.x, Vector3.right) * offsetDirection;

        // Rotate up with object
        if (rotateOffsetDirectionWithObjectY)
        {
            // Only the horizontal part of the followed object's forward is used, so its pitch does
            // not yaw the offset.
            Vector3 forwardXZ = Vector3.ProjectOnPlane(gameObjectToFollow.transform.forward, Vector3.up);
            offsetDirection = Quaternion.FromToRotation(Vector3.forward, forwardXZ) * offsetDirection;

            // Rotate with object
            if (rotateOffsetDirectionWithObjectX)
            {
                // This tilts the offset by the rotation that takes world up to the followed
                // object's up; for an upright object it does nothing.
                offsetDirection = Quaternion.FromToRotation(Vector3.up, gameObjectToFollow.transform.up) * offsetDirection;
            }
        }
        offsetDirection = offsetDirection.normalized;
        
        return offsetDirection;

    }

    protected virtual void SetPositionOnGameObject(Vector3 newPosition)
    {
        // Position is written in world space.
        gameObjectToChange.transform.position = newPosition;
    }

    protected virtual Quaternion GetRotationToFollow()
    {
        if (followRotationMode == FollowRotationMode.FollowRotation)
        {
            return gameObjectToFollow.transform.rotation;
        }
        // The direction runs from gameObjectToChange's current position to the focus point.
        Vector3 vector = Vector3.Normalize(FocusPoint - gameObjectToChange.transform.position);
        if (followRotationMode == FollowRotationMode.LookAwayFromObject)
        {
            vector *= -1;
        }
        // When the two positions coincide, the code falls back to copying the followed object's
        // rotation.
        if (!TransformHelpers.IsEqual(vector, Vector3.zero, 0.0001f))
        {
            return Quaternion.LookRotation(vector, Vector3.up);
        }
        return gameObjectToFollow.transform.rotation;    
    }


    protected virtual void SetRotationOnGameObject(Quaternion newRotation)
    {
        gameObjectToChange.transform.rotation = newRotation;
    }

    protected virtual Vector3 GetScaleToFollow()
    {
        // Local scale is copied as local scale, so the world sizes match only when both objects'
        // parents scale alike.
        return gameObjectToFollow.transform.localScale;
    }

    protected virtual void SetScaleOnGameObject(Vector3 newScale)
    {
        gameObjectToChange.transform.localScale = newScale;
    }

    protected virtual void FollowPosition()
    {
        Vector3 positionToFollow = GetPositionToFollow();
        Vector3 newTargetPosition;

        if (smoothsPosition)
        {
            // Example: with max 0.003, a gap of 0.0015 gives 0.5 and moves halfway, while a gap of
            // 0.01 gives 1 and snaps. Small jitter is damped, and large moves are followed at
            // once.
            float lerpValue = Mathf.Clamp01(Vector3.Distance(targetPosition, positionToFollow) / maxAllowedPerFrameDistanceDifference);
            newTargetPosition = Vector3.Lerp(targetPosition, positionToFollow, lerpValue);
        }
        else
        {
            newTargetPosition = positionToFollow;
        }
        targetPosition = newTargetPosition;

        SetPositionOnGameObject(newTargetPosition);
    }

    protected virtual void FollowRotation()
    {
        Quaternion rotationToFollow = GetRotationToFollow();
        Quaternion newTargetRotation;

        if (smoothsRotation)
        {
            // Same scheme in degrees: with max 1.5, a 0.75° gap closes halfway and gaps of 1.5° or
            // more snap.
            float lerpValue = Mathf.Clamp01(Quaternion.Angle(targetRotation, rotationToFollow) / maxAllowedPerFrameAngleDifference);
            newTargetRotation = Quaternion.Lerp(targetRotation, rotationToFollow, lerpValue);
        }
        else
        {
            newTargetRotation = rotationToFollow;
        }
        targetRotation = newTargetRotation;

        SetRotationOnGameObject(newTargetRotation);
    }

    protected virtual void FollowScale()
    {
        Vector3 scaleToFollow = GetScaleToFollow();
        Vector3 newTargetScale;

        if (smoothsScale)
        {
            // Same scheme on the distance between scale vectors.
            float lerpValue = Mathf.Clamp01(Vector3.Distance(targetScale, scaleToFollow) / maxAllowedPerFrameSizeDifference);
            newTargetScale = Vector3.Lerp(targetScale, scaleToFollow, lerpValue);
        }
        else
        {
            newTargetScale = scaleToFollow;
        }
        targetScale = newTargetScale;

        SetScaleOnGameObject(newTargetScale);
    }

    protected virtual void CacheTransforms()
    {
        // Skips when either object is missing or both transforms are already cached.
        if (gameObjectToFollow == null || gameObjectToChange == null || (transformToFollow != null && transformToChange != null))
        {
            return;
        }

        transformToFollow = gameObjectToFollow.transform;
        transformToChange = gameObjectToChange.transform;
    }

    #endregion

    #region Inspector Methods

    /// <summary>
    /// Draws the focus point in white when drawFocusPoint is set. When drawAxis is set, it draws a
    /// cyan sphere at the followed object's pivot and a blue unit-length offset direction from
    /// there, not scaled by offsetDistance and not from the focus point.
    /// </summary>
    protected virtual void OnDrawGizmos()
    {
        if (gameObjectToFollow != null)
        {
            float axisGizmoDrawSize = 0.005f;
            if (drawFocusPoint)
            {
                Gizmos.color = Color.white;
                Gizmos.DrawSphere(FocusPoint, axisGizmoDrawSize);
            }

            if (drawAxis)
            {
                Vector3 point = gameObjectToFollow.transform.position;
                Gizmos.color = Color.cyan;
                Gizmos.DrawSphere(point, axisGizmoDrawSize);

                Vector3 offset = GetOffset();

                Vector3 newPoint = point + offset;

                Gizmos.color = Color.blue;
                Gizmos.DrawLine(point, newPoint);
            }
        }
    }

    protected virtual void DrawDirection(Vector3 start, Vector3 direction, float length = 0.1f)
    {
        float axisGizmoDrawSize = 0.005f;
        // The sphere marks the end point, showing which way the direction points.
        Vector3 end = start + direction * length;
        Gizmos.DrawSphere(end, axisGizmoDrawSize);
        Gizmos.DrawLine(start, end);
    }

    [Header("FOR TESTING")]
    public bool debugging;
    /// <summary>
    /// This and drawAxis are read by OnDrawGizmos to choose which helpers to draw.
    /// </summary>
    public bool drawFocusPoint;
    public bool drawAxis;
    #endregion
}
