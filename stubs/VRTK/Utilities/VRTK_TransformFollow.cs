// Stand-in for VRTK.VRTK_TransformFollow (VRTK stand-in, see README.md): moves its GameObject onto
// another's position, rotation and (unless told not to) scale, at the chosen moment of each frame
// (Update, LateUpdate, or before each camera culls or renders). Smoothing, when set, closes small
// differences part of the way each time and follows large ones at once.
using UnityEngine;

namespace VRTK
{
    public class VRTK_TransformFollow : MonoBehaviour
    {
        public enum FollowMoment
        {
            OnUpdate,
            OnLateUpdate,
            OnPreRender,
            OnPreCull
        }

        public GameObject gameObjectToFollow;
        public bool followsScale = true;
        public FollowMoment moment = FollowMoment.OnPreRender;

        internal bool smoothsPosition;
        internal float maxAllowedPerFrameDistanceDifference = 0.003f;
        internal bool smoothsRotation;
        internal float maxAllowedPerFrameAngleDifference = 1.5f;

        protected virtual void OnEnable()
        {
            Camera.onPreRender += OnCameraPreRender;
            Camera.onPreCull += OnCameraPreCull;
            Follow();
        }

        protected virtual void OnDisable()
        {
            Camera.onPreRender -= OnCameraPreRender;
            Camera.onPreCull -= OnCameraPreCull;
        }

        void Update()
        {
            if (moment == FollowMoment.OnUpdate)
            {
                Follow();
            }
        }

        void LateUpdate()
        {
            if (moment == FollowMoment.OnLateUpdate)
            {
                Follow();
            }
        }

        void OnCameraPreRender(Camera cam)
        {
            if (moment == FollowMoment.OnPreRender)
            {
                Follow();
            }
        }

        void OnCameraPreCull(Camera cam)
        {
            if (moment == FollowMoment.OnPreCull)
            {
                Follow();
            }
        }

        internal void Follow()
        {
            if (gameObjectToFollow == null)
            {
                return;
            }
            var target = gameObjectToFollow.transform;
            float move = smoothsPosition ? Mathf.Clamp01(Vector3.Distance(transform.position, target.position) / maxAllowedPerFrameDistanceDifference) : 1f;
            float turn = smoothsRotation ? Mathf.Clamp01(Quaternion.Angle(transform.rotation, target.rotation) / maxAllowedPerFrameAngleDifference) : 1f;
            transform.SetPositionAndRotation(Vector3.Lerp(transform.position, target.position, move), Quaternion.Lerp(transform.rotation, target.rotation, turn));
            if (followsScale)
            {
                transform.localScale = target.lossyScale;
            }
        }
    }
}
