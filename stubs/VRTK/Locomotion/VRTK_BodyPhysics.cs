// Stand-in for VRTK.VRTK_BodyPhysics (VRTK stand-in, see README.md): the player's body in the play
// area. It gives the body a collider that ignores the controllers and what they hold (a subclass
// chooses which, InitControllerListeners) and finds the floor object under the headset: a collider
// off "Ignore Raycast" that the body does not ignore. Each physics step it snaps the play area to
// the floor under it (SnapToNearestFloor, which a subclass supplies; the base snaps nothing). There
// are no dynamics here: a fall lands on the floor at once; only a body that has stood on a floor and
// has none under it any more (it walked off the edge) falls, as gravity takes it, until there is one.
// There is no body rigidbody unless one is given. It is off while no SDK setup is loaded.
using UnityEngine;

namespace VRTK
{
    public class VRTK_BodyPhysics : VRTK_DestinationMarker
    {
        public bool enableBodyCollisions = true;
        public bool ignoreGrabbedCollisions = true;
        public VRTK_CustomRaycast customRaycast;

        protected Transform playArea;
        protected Transform headset;
        protected Rigidbody bodyRigidbody;
        protected Collider bodyCollider;
        protected GameObject currentValidFloorObject;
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

        const float Gravity = 9.81f;

        bool physicsEnabled;
        bool stoodOnFloor;
        float fallSpeed;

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
            var body = new GameObject("[BodyCollider]");
            body.layer = 2;
            body.transform.SetParent(playArea, false);
            var capsule = body.AddComponent<CapsuleCollider>();
            capsule.radius = 0.15f;
            capsule.height = headset.position.y - playArea.position.y;
            capsule.center = Vector3.up * capsule.height / 2f;
            bodyCollider = capsule;
            VRTK_PlayerObject.SetPlayerObject(body, VRTK_PlayerObject.ObjectTypes.Collider);
            InitControllerListeners(VRTK_DeviceFinder.GetControllerLeftHand(), true);
            InitControllerListeners(VRTK_DeviceFinder.GetControllerRightHand(), true);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            InitControllerListeners(VRTK_DeviceFinder.GetControllerLeftHand(), false);
            InitControllerListeners(VRTK_DeviceFinder.GetControllerRightHand(), false);
            if (bodyCollider != null)
            {
                Destroy(bodyCollider.gameObject);
            }
        }

        protected virtual void FixedUpdate()
        {
            if (playArea != null)
            {
                var down = new Ray(headset.position, -playArea.up);
                bool hit = VRTK_CustomRaycast.Raycast(customRaycast, down, out var floor, defaultIgnoreLayer, Mathf.Infinity, QueryTriggerInteraction.Ignore);
                currentValidFloorObject = hit && !Physics.GetIgnoreCollision(bodyCollider, floor.collider) ? floor.collider.gameObject : null;
                SnapToNearestFloor();
                Fall(hit);
            }
        }

        void Fall(bool overFloor)
        {
            stoodOnFloor |= overFloor;
            fallSpeed = overFloor ? 0f : fallSpeed + Gravity * Time.fixedDeltaTime;
            if (stoodOnFloor)
            {
                playArea.position -= playArea.up * fallSpeed * Time.fixedDeltaTime;
            }
        }

        protected virtual void SetupHeadset()
        {
            headset = VRTK_DeviceFinder.HeadsetTransform();
        }

        protected virtual void SnapToNearestFloor()
        {
        }

        protected virtual void InitControllerListeners(GameObject mappedController, bool state)
        {
        }

        public virtual void IgnoreCollisions(Collider[] collidersToIgnore, bool state)
        {
            foreach (var other in collidersToIgnore)
            {
                Physics.IgnoreCollision(bodyCollider, other, state);
            }
        }

        protected virtual void OnGrabObject(object sender, ObjectInteractEventArgs e)
        {
            if (e.target != null)
            {
                IgnoreCollisions(e.target.GetComponentsInChildren<Collider>(), true);
            }
        }

        protected virtual void OnUngrabObject(object sender, ObjectInteractEventArgs e)
        {
            if (e.target != null)
            {
                IgnoreCollisions(e.target.GetComponentsInChildren<Collider>(), false);
            }
        }

        protected virtual bool FloorHeightChanged(float currentY)
        {
            return Mathf.Abs(currentY - lastFrameFloorY) > floorHeightTolerance;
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
