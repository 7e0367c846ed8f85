// Stand-in for VRTK.VRTK_BasePointerRenderer (VRTK stand-in, see README.md): draws a pointer's beam
// for its controlling VRTK_Pointer. It keeps the destination the beam hits, colours the beam valid
// or invalid, reports entering and leaving targets to the pointer, and, when the pointer interacts
// with objects, carries an object interactor at the tip: a small trigger that touches objects for
// the controller's VRTK_InteractTouch, with an attach point the controller can grab onto.
using System;
using UnityEngine;

namespace VRTK
{
    public abstract class VRTK_BasePointerRenderer : MonoBehaviour
    {
        [Serializable]
        public class PointerOriginSmoothingSettings
        {
            public bool smoothsPosition;
            public float maxAllowedPerFrameDistanceDifference = 0.003f;
            public bool smoothsRotation;
            public float maxAllowedPerFrameAngleDifference = 1.5f;
        }

        public PointerOriginSmoothingSettings pointerOriginSmoothingSettings = new PointerOriginSmoothingSettings();
        public VRTK_PlayAreaCursor playareaCursor;
        public LayerMask layersToIgnore = 1 << 2;
        public VRTK_CustomRaycast customRaycast;
        public Color validCollisionColor = Color.green;
        public Color invalidCollisionColor = Color.red;

        protected VRTK_Pointer controllingPointer;
        protected VRTK_InteractGrab controllerGrabScript;
        protected RaycastHit destinationHit;
        protected Color previousColor;
        protected Color currentColor;
        protected GameObject objectInteractor;
        protected GameObject objectInteractorAttachPoint;
        protected GameObject pointerOriginTransformFollowGameObject;
        protected VRTK_TransformFollow pointerOriginTransformFollow;
        protected Rigidbody savedAttachPoint;
        protected bool attachedToInteractorAttachPoint;
        protected float savedBeamLength;

        VRTK_PolicyList invalidListPolicy;
        ObjectInteractor interactor;

        public abstract GameObject[] GetPointerObjects();

        public virtual GameObject GetObjectInteractor()
        {
            return objectInteractor;
        }

        /// <summary>
        /// Unlike VRTK, which stores the given navigation-mesh data and headset position
        /// compensation on the renderer, this stub ignores both arguments.
        /// </summary>
        public virtual void InitalizePointer(VRTK_Pointer givenPointer, VRTK_PolicyList givenInvalidListPolicy, VRTK_NavMeshData givenNavMeshData, bool givenHeadsetPositionCompensation)
        {
            controllingPointer = givenPointer;
            invalidListPolicy = givenInvalidListPolicy;
            controllerGrabScript = givenPointer.GetComponent<VRTK_InteractGrab>();
            interactor.touch = givenPointer.GetComponent<VRTK_InteractTouch>();
        }

        /// <summary>Places the beam's origin: the pointer's custom origin or its own transform, followed with smoothing when set.</summary>
        public virtual void UpdateRenderer()
        {
            var settings = pointerOriginSmoothingSettings;
            var source = controllingPointer != null && controllingPointer.customOrigin != null ? controllingPointer.customOrigin : (controllingPointer != null ? controllingPointer.transform : transform);
            pointerOriginTransformFollow.gameObjectToFollow = source.gameObject;
            pointerOriginTransformFollow.smoothsPosition = settings.smoothsPosition;
            pointerOriginTransformFollow.maxAllowedPerFrameDistanceDifference = settings.maxAllowedPerFrameDistanceDifference;
            pointerOriginTransformFollow.smoothsRotation = settings.smoothsRotation;
            pointerOriginTransformFollow.maxAllowedPerFrameAngleDifference = settings.maxAllowedPerFrameAngleDifference;
            pointerOriginTransformFollow.enabled = settings.smoothsPosition || settings.smoothsRotation;
            origin = pointerOriginTransformFollow.enabled ? pointerOriginTransformFollowGameObject.transform : source;
        }

        /// <summary>The beam shows while its pointer is active.</summary>
        public virtual bool IsVisible()
        {
            return controllingPointer != null && controllingPointer.IsPointerActive();
        }

        public virtual void ToggleInteraction(bool state)
        {
            ToggleObjectInteraction(state);
        }

        /// <summary>Shows or hides the beam as the pointer is activated or deactivated; hiding leaves the target.</summary>
        public virtual void Toggle(bool pointerState, bool actualState)
        {
            if (!pointerState)
            {
                if (destinationHit.collider != null)
                {
                    PointerExit(destinationHit);
                }
                destinationHit = new RaycastHit();
            }
            ToggleInteraction(pointerState);
            UpdateRenderer();
        }

        public virtual bool IsValidCollision()
        {
            return currentColor != invalidCollisionColor;
        }

        /// <summary>Where the beam starts, as UpdateRenderer last placed it.</summary>
        internal Transform origin;

        internal abstract Vector3 TipPosition();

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
            CreatePointerOriginTransformFollow();
            objectInteractor = new GameObject(VRTK_SharedMethods.GenerateVRTKObjectName(true, gameObject.name, "BasePointerRenderer_ObjectInteractor_Container"));
            MarkPointerObject(objectInteractor);
            var interactorCollider = objectInteractor.AddComponent<SphereCollider>();
            interactorCollider.isTrigger = true;
            interactorCollider.radius = 0.025f;
            Kinematic(objectInteractor);
            interactor = objectInteractor.AddComponent<ObjectInteractor>();
            objectInteractorAttachPoint = new GameObject(VRTK_SharedMethods.GenerateVRTKObjectName(true, gameObject.name, "BasePointerRenderer_ObjectInteractor_AttachPoint"));
            objectInteractorAttachPoint.transform.SetParent(objectInteractor.transform, false);
            Kinematic(objectInteractorAttachPoint);
            objectInteractor.SetActive(false);
        }

        protected virtual void OnDisable()
        {
            ToggleObjectInteraction(false);
            Destroy(objectInteractor);
            Destroy(pointerOriginTransformFollowGameObject);
        }

        protected virtual void FixedUpdate()
        {
            if (controllingPointer != null && controllingPointer.interactWithObjects && objectInteractor != null && objectInteractor.activeInHierarchy)
            {
                UpdateObjectInteractor();
            }
        }

        protected virtual void CreatePointerOriginTransformFollow()
        {
            pointerOriginTransformFollowGameObject = new GameObject(VRTK_SharedMethods.GenerateVRTKObjectName(true, gameObject.name, "BasePointerRenderer_Origin_Smoothed"));
            pointerOriginTransformFollow = pointerOriginTransformFollowGameObject.AddComponent<VRTK_TransformFollow>();
            pointerOriginTransformFollow.enabled = false;
            pointerOriginTransformFollow.followsScale = false;
        }

        protected virtual void UpdateObjectInteractor()
        {
            objectInteractor.transform.position = TipPosition();
        }

        /// <summary>While the controller holds an object at the tip, the beam keeps the length it had at the grab.</summary>
        protected virtual float OverrideBeamLength(float currentLength)
        {
            if (controllerGrabScript == null || controllerGrabScript.GetGrabbedObject() == null)
            {
                savedBeamLength = 0f;
                return currentLength;
            }
            if (attachedToInteractorAttachPoint)
            {
                savedBeamLength = savedBeamLength == 0f ? currentLength : savedBeamLength;
                return savedBeamLength;
            }
            return currentLength;
        }

        protected virtual void CheckRayMiss(bool rayHit, RaycastHit pointerCollidedWith)
        {
            if (!rayHit || (destinationHit.collider != null && destinationHit.collider != pointerCollidedWith.collider))
            {
                if (destinationHit.collider != null)
                {
                    PointerExit(destinationHit);
                }
                destinationHit = new RaycastHit();
                ChangeColor(invalidCollisionColor);
            }
        }

        protected virtual void CheckRayHit(bool rayHit, RaycastHit pointerCollidedWith)
        {
            if (rayHit)
            {
                PointerEnter(pointerCollidedWith);
                destinationHit = pointerCollidedWith;
                ChangeColor(validCollisionColor);
            }
        }

        protected virtual void PointerEnter(RaycastHit givenHit)
        {
            if (controllingPointer != null)
            {
                controllingPointer.PointerEnter(givenHit);
            }
        }

        protected virtual void PointerExit(RaycastHit givenHit)
        {
            if (controllingPointer != null)
            {
                controllingPointer.PointerExit(givenHit);
            }
        }

        /// <summary>A destination is valid when the beam hits something the pointer's target policy allows.</summary>
        protected virtual bool ValidDestination()
        {
            // VRTK also requires the hit to lie on a navigation mesh when navigation-mesh data is
            // set. This stub checks only that something was hit and that the target policy allows
            // it.
            return destinationHit.collider != null && !VRTK_PolicyList.Check(destinationHit.collider.gameObject, invalidListPolicy);
        }

        /// <summary>
        /// VRTK swaps in invalidCollisionColor when the play area cursor has collided, the
        /// destination is not valid, or the pointer cannot select, and it never applies
        /// Color.clear. This stub uses the given colour as it is, so IsValidCollision here depends
        /// only on whether the last ray hit.
        /// </summary>
        protected virtual void ChangeColor(Color givenColor)
        {
            previousColor = currentColor;
            currentColor = givenColor;
            ChangeMaterial(givenColor);
            if (previousColor != currentColor)
            {
                EmitStateEvent();
            }
        }

        protected void ChangeMaterial(Color givenColor)
        {
            foreach (var pointerObject in GetPointerObjects())
            {
                foreach (var pointerRenderer in pointerObject.GetComponentsInChildren<Renderer>(true))
                {
                    pointerRenderer.material.color = givenColor;
                }
            }
        }

        protected void EmitStateEvent()
        {
            if (controllingPointer != null)
            {
                controllingPointer.EmitState(IsValidCollision(), destinationHit);
            }
        }

        protected virtual void ToggleRendererVisibility(GameObject givenObject, bool state)
        {
            if (givenObject != null)
            {
                foreach (var objectRenderer in givenObject.GetComponentsInChildren<Renderer>(true))
                {
                    objectRenderer.enabled = state;
                }
            }
        }

        /// <summary>Turns the object interactor on or off; with grabToPointerTip the controller grabs at the tip while it is on.</summary>
        protected virtual void ToggleObjectInteraction(bool state)
        {
            if (controllingPointer == null || !controllingPointer.interactWithObjects)
            {
                return;
            }
            if (controllingPointer.grabToPointerTip && controllerGrabScript != null && state != attachedToInteractorAttachPoint)
            {
                if (state)
                {
                    savedAttachPoint = controllerGrabScript.controllerAttachPoint;
                    controllerGrabScript.controllerAttachPoint = objectInteractorAttachPoint.GetComponent<Rigidbody>();
                }
                else
                {
                    controllerGrabScript.ForceRelease(true);
                    controllerGrabScript.controllerAttachPoint = savedAttachPoint;
                    savedAttachPoint = null;
                    savedBeamLength = 0f;
                }
                attachedToInteractorAttachPoint = state;
            }
            if (objectInteractor != null)
            {
                objectInteractor.SetActive(state);
            }
        }

        /// <summary>Objects of the beam are made for the player and are not hit by its own rays.</summary>
        internal static void MarkPointerObject(GameObject pointerObject)
        {
            pointerObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            VRTK_PlayerObject.SetPlayerObject(pointerObject, VRTK_PlayerObject.ObjectTypes.Pointer);
        }

        static void Kinematic(GameObject obj)
        {
            var body = obj.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
        }

        /// <summary>Hands what the interactor's trigger overlaps to the controller's touch.</summary>
        sealed class ObjectInteractor : MonoBehaviour
        {
            internal VRTK_InteractTouch touch;

            void OnTriggerEnter(Collider collider)
            {
                OnTriggerStay(collider);
            }

            void OnTriggerStay(Collider collider)
            {
                if (touch != null && touch.isActiveAndEnabled)
                {
                    touch.TriggerStayFromPointer(collider);
                }
            }
        }
    }
}
