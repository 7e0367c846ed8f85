// Stand-in for VRTK.VRTK_InteractTouch (VRTK stand-in, see README.md): sits on a script-alias
// controller with a kinematic Rigidbody and a container of trigger colliders (the SDK's
// "ControllerColliders/..." prefab, or a custom one). A trigger overlap with an interactable
// object's collider touches it; when no overlap was reported in the last physics step, the touch
// ends, unless this controller is holding the object. It is off while no SDK setup is loaded.
using System.Collections.Generic;
using UnityEngine;

namespace VRTK
{
    public struct ObjectInteractEventArgs
    {
        public VRTK_ControllerReference controllerReference;
        public GameObject target;
    }

    public delegate void ObjectInteractEventHandler(object sender, ObjectInteractEventArgs e);

    public class VRTK_InteractTouch : MonoBehaviour
    {
        public GameObject customColliderContainer;

        public event ObjectInteractEventHandler ControllerStartTouchInteractableObject;
        public event ObjectInteractEventHandler ControllerTouchInteractableObject;
        public event ObjectInteractEventHandler ControllerStartUntouchInteractableObject;
        public event ObjectInteractEventHandler ControllerUntouchInteractableObject;

        protected GameObject touchedObject;
        protected List<Collider> touchedObjectColliders = new List<Collider>();
        protected GameObject controllerCollisionDetector;
        protected bool destroyColliderOnDisable;
        protected bool triggerIsColliding;

        public virtual void OnControllerStartTouchInteractableObject(ObjectInteractEventArgs e)
        {
            ControllerStartTouchInteractableObject?.Invoke(this, e);
        }

        public virtual void OnControllerTouchInteractableObject(ObjectInteractEventArgs e)
        {
            ControllerTouchInteractableObject?.Invoke(this, e);
        }

        public virtual void OnControllerStartUntouchInteractableObject(ObjectInteractEventArgs e)
        {
            ControllerStartUntouchInteractableObject?.Invoke(this, e);
        }

        public virtual void OnControllerUntouchInteractableObject(ObjectInteractEventArgs e)
        {
            ControllerUntouchInteractableObject?.Invoke(this, e);
        }

        public ObjectInteractEventArgs SetControllerInteractEvent(GameObject target)
        {
            return new ObjectInteractEventArgs
            {
                controllerReference = VRTK_ControllerReference.GetControllerReference(gameObject),
                target = target
            };
        }

        public virtual GameObject GetTouchedObject()
        {
            return touchedObject;
        }

        /// <summary>Whether the object belongs to an interactable object that is enabled, or disabled only while idle.</summary>
        public virtual bool IsObjectInteractable(GameObject obj)
        {
            var interactableObject = obj != null ? obj.GetComponentInParent<VRTK_InteractableObject>(true) : null;
            return interactableObject != null && (interactableObject.enabled || interactableObject.disableWhenIdle);
        }

        /// <summary>Touches the object as if one of its colliders overlapped the controller.</summary>
        public virtual void ForceTouch(GameObject obj)
        {
            var objCollider = obj.GetComponentInChildren<Collider>();
            if (objCollider != null)
            {
                OnTriggerStay(objCollider);
            }
        }

        public virtual void ForceStopTouching()
        {
            if (touchedObject == null)
            {
                return;
            }
            var untouched = touchedObject;
            OnControllerStartUntouchInteractableObject(SetControllerInteractEvent(untouched));
            var interactableObject = untouched.GetComponent<VRTK_InteractableObject>();
            if (interactableObject != null)
            {
                interactableObject.StopTouching(this);
            }
            CleanupEndTouch();
            OnControllerUntouchInteractableObject(SetControllerInteractEvent(untouched));
        }

        public virtual Collider[] ControllerColliders()
        {
            return controllerCollisionDetector != null ? controllerCollisionDetector.GetComponentsInChildren<Collider>() : new Collider[0];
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
            var body = GetComponent<Rigidbody>();
            if (body == null)
            {
                body = gameObject.AddComponent<Rigidbody>();
            }
            body.isKinematic = true;
            body.useGravity = false;
            CreateTouchCollider();
        }

        protected virtual void OnDisable()
        {
            ForceStopTouching();
            DestroyTouchCollider();
        }

        /// <summary>A touch ends when no overlap came in the last physics step; a held object counts as overlapping.</summary>
        protected virtual void FixedUpdate()
        {
            if (touchedObject != null && !triggerIsColliding)
            {
                ForceStopTouching();
            }
            triggerIsColliding = touchedObject != null && IsHeldHere(touchedObject);
        }

        void OnTriggerEnter(Collider collider)
        {
            OnTriggerStay(collider);
        }

        protected virtual void OnTriggerStay(Collider collider)
        {
            GameObject collidedWith = TriggerStart(collider);
            if (touchedObject == null || collider.transform.IsChildOf(touchedObject.transform))
            {
                triggerIsColliding = true;
            }
            if (touchedObject != null || collidedWith == null)
            {
                return;
            }
            var interactableObject = collidedWith.GetComponent<VRTK_InteractableObject>();
            touchedObject = collidedWith;
            if (!interactableObject.IsValidInteractableController(gameObject, interactableObject.allowedTouchControllers))
            {
                CleanupEndTouch();
                return;
            }
            OnControllerStartTouchInteractableObject(SetControllerInteractEvent(touchedObject));
            StoreTouchedObjectColliders(collider);
            ToggleControllerVisibility(false);
            interactableObject.StartTouching(this);
            OnControllerTouchInteractableObject(SetControllerInteractEvent(touchedObject));
        }

        /// <summary>The interactable object a collider belongs to, when it can be touched.</summary>
        protected virtual GameObject TriggerStart(Collider collider)
        {
            GameObject interactableObject = GetColliderInteractableObject(collider);
            return interactableObject != null && IsObjectInteractable(interactableObject) ? interactableObject : null;
        }

        protected virtual GameObject GetColliderInteractableObject(Collider collider)
        {
            var interactableObject = collider.GetComponentInParent<VRTK_InteractableObject>(true);
            return interactableObject != null ? interactableObject.gameObject : null;
        }

        protected virtual void StoreTouchedObjectColliders(Collider collider)
        {
            touchedObjectColliders.Clear();
            touchedObjectColliders.AddRange(touchedObject.GetComponentsInChildren<Collider>());
        }

        protected virtual void CleanupEndTouch()
        {
            touchedObject = null;
            touchedObjectColliders.Clear();
            ToggleControllerVisibility(true);
        }

        /// <summary>The controllers here have no appearance settings: touching leaves them as they are.</summary>
        protected virtual void ToggleControllerVisibility(bool visible)
        {
        }

        protected virtual bool CustomRigidBodyIsChild()
        {
            return customColliderContainer != null && customColliderContainer.transform.IsChildOf(transform);
        }

        protected virtual void CreateTouchCollider()
        {
            if (customColliderContainer != null)
            {
                // The custom container is used as it is, even when it is not a child of this
                // controller, and it is never destroyed on disable. VRTK instead makes and later
                // destroys a copy of a container that is not under the controller, using
                // CustomRigidBodyIsChild to tell the two cases apart. This stub never calls that
                // check.
                controllerCollisionDetector = customColliderContainer;
                destroyColliderOnDisable = false;
            }
            else
            {
                var prefab = Resources.Load(VRTK_SDK_Bridge.GetControllerDefaultColliderPath(VRTK_DeviceFinder.GetControllerHand(gameObject))) as GameObject;
                if (prefab == null)
                {
                    return;
                }
                controllerCollisionDetector = Instantiate(prefab, transform.position, transform.rotation);
                controllerCollisionDetector.transform.SetParent(transform);
                destroyColliderOnDisable = true;
            }
            VRTK_PlayerObject.SetPlayerObject(controllerCollisionDetector, VRTK_PlayerObject.ObjectTypes.Collider);
        }

        protected virtual void DestroyTouchCollider()
        {
            if (destroyColliderOnDisable)
            {
                Destroy(controllerCollisionDetector);
            }
        }

        /// <summary>An overlap at the tip of this controller's pointer counts as one of the controller's own.</summary>
        internal void TriggerStayFromPointer(Collider collider)
        {
            OnTriggerStay(collider);
        }

        bool IsHeldHere(GameObject obj)
        {
            var grab = GetComponent<VRTK_InteractGrab>();
            return grab != null && grab.GetGrabbedObject() == obj;
        }
    }
}
