// Stand-in for VRTK.VRTK_IndependentRadialMenuController (VRTK stand-in, see README.md): drives the
// radial menu on its GameObject from an interactable object (its events manager, the interactable
// object of its parents unless a subclass finds another). A trigger sphere added to that object
// (the menu collider) lets controllers touch the menu; the first object interacting with it hovers
// the button towards which it lies from the menu's centre, and using the object clicks that button.
// The menu turns to face away from rotateTowards (the headset, unless set).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VRTK
{
    public class VRTK_IndependentRadialMenuController : VRTK_RadialMenuController
    {
        public VRTK_InteractableObject eventsManager;
        public bool addMenuCollider = true;
        public float colliderRadiusMultiplier = 1.2f;
        public GameObject rotateTowards;
        public float offsetMultiplier = 1.1f;

        protected SphereCollider menuCollider;
        protected Coroutine delayedSetColliderEnabledRoutine;
        protected List<GameObject> interactingObjects = new List<GameObject>();
        protected HashSet<GameObject> collidingObjects = new HashSet<GameObject>();
        protected bool isClicked;

        public virtual void UpdateEventsManager()
        {
            VRTK_InteractableObject newEventsManager = GetComponentInParent<VRTK_InteractableObject>();
            if (newEventsManager != eventsManager)
            {
                if (eventsManager != null)
                {
                    OnDisable();
                }
                eventsManager = newEventsManager;
                OnEnable();
                Destroy(menuCollider);
                Initialize();
            }
        }

        /// <summary>Finds the events manager first; with one, adds the menu collider to it, off until a touch.</summary>
        protected override void Initialize()
        {
            if (eventsManager == null)
            {
                UpdateEventsManager();
                return;
            }
            if (addMenuCollider)
            {
                menuCollider = eventsManager.gameObject.AddComponent<SphereCollider>();
                menuCollider.isTrigger = true;
                menuCollider.enabled = false;
            }
            if (rotateTowards == null)
            {
                Transform headset = VRTK_DeviceFinder.HeadsetTransform();
                rotateTowards = headset != null ? headset.gameObject : null;
            }
        }

        protected override void OnEnable()
        {
            if (eventsManager != null)
            {
                Listen(false);
                Listen(true);
            }
        }

        protected override void OnDisable()
        {
            if (eventsManager != null)
            {
                Listen(false);
            }
        }

        protected override void Update()
        {
            if (rotateTowards != null)
            {
                transform.rotation = Quaternion.LookRotation(transform.position - rotateTowards.transform.position);
            }
            if (interactingObjects.Count > 0)
            {
                menu.HoverButton(AngleOf(interactingObjects[0]));
            }
        }

        protected virtual void ObjectTouched(object sender, InteractableObjectEventArgs e)
        {
            VRTK_SharedMethods.AddListValue(interactingObjects, e.interactingObject, true);
        }

        protected virtual void ObjectUntouched(object sender, InteractableObjectEventArgs e)
        {
            interactingObjects.Remove(e.interactingObject);
        }

        protected virtual void SetColliderState(bool state, InteractableObjectEventArgs e)
        {
            if (addMenuCollider && menuCollider != null)
            {
                menuCollider.enabled = state;
            }
        }

        protected virtual IEnumerator DelayedSetColliderEnabled(bool enabled, float delay, InteractableObjectEventArgs e)
        {
            yield return new WaitForSeconds(delay);
            SetColliderState(enabled, e);
            delayedSetColliderEnabledRoutine = null;
        }

        void Listen(bool listen)
        {
            if (listen)
            {
                eventsManager.InteractableObjectTouched += ObjectTouched;
                eventsManager.InteractableObjectUntouched += ObjectUntouched;
                eventsManager.InteractableObjectUsed += ObjectClicked;
                eventsManager.InteractableObjectUnused += ObjectUnclicked;
            }
            else
            {
                eventsManager.InteractableObjectTouched -= ObjectTouched;
                eventsManager.InteractableObjectUntouched -= ObjectUntouched;
                eventsManager.InteractableObjectUsed -= ObjectClicked;
                eventsManager.InteractableObjectUnused -= ObjectUnclicked;
            }
        }

        void ObjectClicked(object sender, InteractableObjectEventArgs e)
        {
            isClicked = true;
            if (interactingObjects.Count > 0)
            {
                menu.ClickButton(AngleOf(interactingObjects[0]));
            }
        }

        void ObjectUnclicked(object sender, InteractableObjectEventArgs e)
        {
            isClicked = false;
            if (interactingObjects.Count > 0)
            {
                menu.UnClickButton(AngleOf(interactingObjects[0]));
            }
        }

        /// <summary>Degrees clockwise from the menu's up of the object's position, seen on the menu's plane.</summary>
        float AngleOf(GameObject interacting)
        {
            Vector3 local = transform.InverseTransformPoint(interacting.transform.position);
            return Mathf.Repeat(Mathf.Atan2(local.x, local.y) * Mathf.Rad2Deg, 360f);
        }
    }
}
