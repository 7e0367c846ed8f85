// Stand-in for VRTK.VRTK_BodyPhysics (VRTK stand-in, see README.md): the player's body in the play
// area. Each physics step it snaps the play area to the floor under it (SnapToNearestFloor, which a
// subclass supplies; the base snaps nothing). There are no dynamics here: a fall lands on the floor
// at once. There is no body rigidbody unless one is given. It is off while no SDK setup is loaded.
using UnityEngine;

namespace VRTK
{
    public class VRTK_BodyPhysics : VRTK_DestinationMarker
    {
        public bool enableBodyCollisions = true;
        public VRTK_CustomRaycast customRaycast;

        protected Transform playArea;
        protected Transform headset;
        protected Rigidbody bodyRigidbody;
        protected LayerMask defaultIgnoreLayer = 1 << 2;
        protected bool preventSnapToFloor;
        protected bool initialFloorDrop;
        protected bool retogglePhysicsOnCanFall;
        protected bool storedCurrentPhysics;
        protected bool resetPhysicsAfterTeleport;
        protected float hitFloorYDelta;
        protected float lastFrameFloorY;

        /// <summary>How far above the floor the play area may float before it drops.</summary>
        protected float floorHeightTolerance = 0.001f;

        bool physicsEnabled;

        public virtual void ResetVelocities()
        {
            bodyRigidbody.velocity = Vector3.zero;
            bodyRigidbody.angularVelocity = Vector3.zero;
        }

        public virtual bool ArePhysicsEnabled()
        {
            return physicsEnabled;
        }

        public virtual void TogglePhysics(bool state)
        {
            physicsEnabled = state;
            if (bodyRigidbody != null)
            {
                bodyRigidbody.isKinematic = !state;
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

        protected override void OnEnable()
        {
            base.OnEnable();
            playArea = VRTK_DeviceFinder.PlayAreaTransform();
            SetupHeadset();
            initialFloorDrop = false;
        }

        protected virtual void FixedUpdate()
        {
            if (playArea != null)
            {
                SnapToNearestFloor();
            }
        }

        protected virtual void SetupHeadset()
        {
            headset = VRTK_DeviceFinder.HeadsetTransform();
        }

        protected virtual void SnapToNearestFloor()
        {
        }

        /// <summary>A drop is valid onto a floor found below the play area, further down than the tolerance.</summary>
        protected virtual bool ValidDrop(bool withValidFloor, RaycastHit floorHit, float floorY)
        {
            return withValidFloor && playArea.position.y - floorY > floorHeightTolerance;
        }

        /// <summary>Lands the play area on the floor, then puts the physics back as they were before the fall.</summary>
        protected virtual void HandleFall(float floorY, RaycastHit floorHit)
        {
            playArea.position = new Vector3(playArea.position.x, floorY, playArea.position.z);
            TogglePhysics(storedCurrentPhysics);
            ResetVelocities();
        }
    }
}
