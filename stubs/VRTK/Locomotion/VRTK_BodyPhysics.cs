// Stand-in for VRTK.VRTK_BodyPhysics (VRTK stand-in, see README.md): the player's body on the play
// area. It gives the body a collider that ignores the controllers and what they hold, finds the
// floor under the headset each physics step (a collider off "Ignore Raycast" that the body does
// not ignore) and lets the play area drop onto a lower floor. There are no dynamics: a fall is a
// snap. It is off while no SDK setup is loaded.
using UnityEngine;

namespace VRTK
{
    public class VRTK_BodyPhysics : VRTK_DestinationMarker
    {
        public bool enableBodyCollisions = true;
        public bool ignoreGrabbedCollisions = true;
        public float floorHeightTolerance = 0.001f;
        public bool retogglePhysicsOnCanFall;
        public VRTK_CustomRaycast customRaycast;

        protected Transform playArea;
        protected Transform headset;
        protected Rigidbody bodyRigidbody;
        protected Collider bodyCollider;
        protected GameObject currentValidFloorObject;
        protected LayerMask defaultIgnoreLayer = 1 << 2;
        protected bool preventSnapToFloor;
        protected bool initialFloorDrop;
        protected float lastFrameFloorY;
        protected float hitFloorYDelta;
        protected bool storedCurrentPhysics;
        protected bool resetPhysicsAfterTeleport;
        bool physicsEnabled = true;

        public virtual void ResetVelocities()
        {
            bodyRigidbody.velocity = Vector3.zero;
        }

        public virtual bool ArePhysicsEnabled()
        {
            return physicsEnabled;
        }

        protected virtual void Awake()
        {
            VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange(this);
        }

        protected virtual void OnDestroy()
        {
            VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(this);
        }

        protected virtual void OnEnable()
        {
            SetupHeadset();
            playArea = VRTK_DeviceFinder.PlayAreaTransform();
            var body = new GameObject("[BodyCollider]");
            body.layer = 2;
            body.transform.SetParent(playArea, false);
            var capsule = body.AddComponent<CapsuleCollider>();
            capsule.radius = 0.15f;
            capsule.height = headset.position.y - playArea.position.y;
            capsule.center = Vector3.up * capsule.height / 2f;
            bodyCollider = capsule;
            VRTK_PlayerObject.SetPlayerObject(body, VRTK_PlayerObject.ObjectTypes.Collider);
            initialFloorDrop = false;
            InitControllerListeners(VRTK_DeviceFinder.GetControllerLeftHand(), true);
            InitControllerListeners(VRTK_DeviceFinder.GetControllerRightHand(), true);
        }

        protected virtual void OnDisable()
        {
            InitControllerListeners(VRTK_DeviceFinder.GetControllerLeftHand(), false);
            InitControllerListeners(VRTK_DeviceFinder.GetControllerRightHand(), false);
            if (bodyCollider != null)
            {
                Destroy(bodyCollider.gameObject);
            }
        }

        /// <summary>The floor is what a ray straight down from the headset meets first, unless the body ignores it.</summary>
        protected virtual void FixedUpdate()
        {
            var down = new Ray(headset.position, -playArea.up);
            bool hit = VRTK_CustomRaycast.Raycast(customRaycast, down, out var floor, defaultIgnoreLayer, Mathf.Infinity, QueryTriggerInteraction.Ignore);
            currentValidFloorObject = hit && !Physics.GetIgnoreCollision(bodyCollider, floor.collider) ? floor.collider.gameObject : null;
            SnapToNearestFloor();
        }

        protected virtual void SetupHeadset()
        {
            headset = VRTK_DeviceFinder.HeadsetTransform();
        }

        protected virtual void InitControllerListeners(GameObject mappedController, bool state)
        {
        }

        protected virtual void SnapToNearestFloor()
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

        /// <summary>A drop needs a floor the body does not ignore, at a height other than last step's.</summary>
        protected virtual bool ValidDrop(bool withinMaxDistance, RaycastHit rayCollidedWith, float floorY)
        {
            return withinMaxDistance && !Physics.GetIgnoreCollision(bodyCollider, rayCollidedWith.collider) && FloorHeightChanged(floorY);
        }

        protected virtual void TogglePhysics(bool state)
        {
            physicsEnabled = state;
        }

        /// <summary>The play area lands on the floor at once, and physics goes back as it was.</summary>
        protected virtual void HandleFall(float floorY, RaycastHit rayCollidedWith)
        {
            var position = playArea.position;
            playArea.position = new Vector3(position.x, floorY, position.z);
            TogglePhysics(storedCurrentPhysics);
        }
    }
}
