// Stand-in for VRTK.VRTK_Pointer (VRTK stand-in, see README.md): a pointer on a script-alias
// controller (or anything else, toggled from code). The activation button shows it while held, or
// with holdButtonToActivate off, toggles it: a press shows it and the next press hides it on its
// release. Each frame it hands its settings to its renderer, which casts the beam and reports the
// target it enters and exits through the destination-marker events. Releasing the button on a
// shown pointer (in toggle mode, the release that hides it) sets the destination it points at,
// when it points at a valid one. The pointer and its renderer are off while no SDK setup is loaded.
using UnityEngine;

namespace VRTK
{
    public class VRTK_Pointer : VRTK_DestinationMarker
    {
        public VRTK_BasePointerRenderer pointerRenderer;
        public VRTK_ControllerEvents.ButtonAlias activationButton = VRTK_ControllerEvents.ButtonAlias.TouchpadPress;
        public bool holdButtonToActivate = true;
        public bool interactWithObjects;
        public bool grabToPointerTip;
        public Transform customOrigin;
        public VRTK_PolicyList targetListPolicy;

        public event DestinationMarkerEventHandler PointerStateValid;
        public event DestinationMarkerEventHandler PointerStateInvalid;

        protected int currentActivationState;
        protected bool willDeactivate;

        VRTK_ControllerEvents controllerEvents;
        VRTK_ControllerEvents subscribedEvents;
        VRTK_ControllerEvents.ButtonAlias subscribedActivationButton;
        Transform pointerContactTarget;
        RaycastHit pointerContactHit;

        public virtual bool IsPointerActive()
        {
            return currentActivationState != 0;
        }

        /// <summary>An enabled pointer can select the destination it points at.</summary>
        public virtual bool CanSelect()
        {
            return isActiveAndEnabled;
        }

        public virtual void Toggle(bool state)
        {
            if (!CanActivate() || NoPointerRenderer() || CanActivateOnToggleButton(state) || state == IsPointerActive())
            {
                return;
            }
            ManageActivationState(willDeactivate ? true : state);
            pointerRenderer.Toggle(IsPointerActive(), state);
            willDeactivate = false;
            if (!state)
            {
                StopUseAction();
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

        protected override void OnDisable()
        {
            base.OnDisable();
            if (IsPointerActive() && pointerRenderer != null)
            {
                currentActivationState = 0;
                pointerRenderer.Toggle(false, false);
            }
            Subscribe(false);
        }

        protected virtual void Update()
        {
            AttemptControllerSetup();
            CheckButtonSubscriptions();
            HandleEnabledPointer();
        }

        protected virtual void HandleEnabledPointer()
        {
            if (EnabledPointerRenderer())
            {
                pointerRenderer.InitalizePointer(this, targetListPolicy, navmeshData, headsetPositionCompensation);
                pointerRenderer.UpdateRenderer();
                if (!IsPointerActive())
                {
                    pointerRenderer.ToggleInteraction(pointerRenderer.IsVisible());
                }
                CheckHoverSelect();
            }
            else
            {
                Toggle(false);
                currentActivationState = 0;
            }
        }

        protected virtual bool CanActivate()
        {
            return isActiveAndEnabled;
        }

        protected bool NoPointerRenderer()
        {
            return pointerRenderer == null;
        }

        protected virtual bool EnabledPointerRenderer()
        {
            return pointerRenderer != null && pointerRenderer.enabled;
        }

        /// <summary>In toggle mode a press on the shown pointer is held back: it marks the pointer to hide when the button is released.</summary>
        protected virtual bool CanActivateOnToggleButton(bool state)
        {
            bool heldBack = state && !holdButtonToActivate && IsPointerActive();
            if (heldBack)
            {
                willDeactivate = true;
            }
            return heldBack;
        }

        /// <summary>Showing a hidden pointer makes it active; showing a shown one, or hiding, makes it inactive.</summary>
        protected virtual void ManageActivationState(bool state)
        {
            currentActivationState = state && currentActivationState == 0 ? 1 : 0;
        }

        /// <summary>Nothing is used through the pointer here (see VRTK_InteractUse), so there is nothing to stop.</summary>
        protected virtual void StopUseAction()
        {
        }

        /// <summary>There is no selection on hover here: destinations are only reported.</summary>
        protected virtual void CheckHoverSelect()
        {
        }

        protected virtual void AttemptControllerSetup()
        {
            if (controllerEvents == null)
            {
                controllerEvents = GetComponent<VRTK_ControllerEvents>();
            }
        }

        protected virtual void CheckButtonSubscriptions()
        {
            if (controllerEvents != subscribedEvents || activationButton != subscribedActivationButton)
            {
                Subscribe(false);
                Subscribe(true);
            }
        }

        internal void PointerEnter(RaycastHit hit)
        {
            if (hit.transform == pointerContactTarget)
            {
                return;
            }
            pointerContactTarget = hit.transform;
            pointerContactHit = hit;
            OnDestinationMarkerEnter(SetDestinationMarkerEvent(hit));
        }

        internal void PointerExit(RaycastHit hit)
        {
            if (pointerContactTarget != null)
            {
                pointerContactTarget = null;
                OnDestinationMarkerExit(SetDestinationMarkerEvent(hit));
            }
        }

        internal void EmitState(bool valid, RaycastHit hit)
        {
            (valid ? PointerStateValid : PointerStateInvalid)?.Invoke(this, SetDestinationMarkerEvent(hit));
        }

        void Subscribe(bool subscribe)
        {
            if (!subscribe && subscribedEvents != null)
            {
                subscribedEvents.UnsubscribeToButtonAliasEvent(subscribedActivationButton, true, DoActivationButtonPressed);
                subscribedEvents.UnsubscribeToButtonAliasEvent(subscribedActivationButton, false, DoActivationButtonReleased);
                subscribedEvents = null;
            }
            else if (subscribe && controllerEvents != null)
            {
                subscribedEvents = controllerEvents;
                subscribedActivationButton = activationButton;
                subscribedEvents.SubscribeToButtonAliasEvent(activationButton, true, DoActivationButtonPressed);
                subscribedEvents.SubscribeToButtonAliasEvent(activationButton, false, DoActivationButtonReleased);
            }
        }

        void DoActivationButtonPressed(object sender, ControllerInteractionEventArgs e)
        {
            if (EnabledPointerRenderer())
            {
                Toggle(true);
            }
        }

        void DoActivationButtonReleased(object sender, ControllerInteractionEventArgs e)
        {
            if (holdButtonToActivate || willDeactivate)
            {
                if (IsPointerActive() && pointerContactTarget != null && pointerRenderer.IsValidCollision())
                {
                    OnDestinationMarkerSet(SetDestinationMarkerEvent(pointerContactHit));
                }
                Toggle(false);
            }
        }
    }
}
