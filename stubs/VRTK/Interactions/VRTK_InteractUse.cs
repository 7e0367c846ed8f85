// Stand-in for VRTK.VRTK_InteractUse (VRTK stand-in, see README.md): the "use" component of a
// controller, beside its VRTK_InteractTouch. The use button uses the touched interactable object
// until it is released. It is off while no SDK setup is loaded.
using UnityEngine;

namespace VRTK
{
    public class VRTK_InteractUse : MonoBehaviour
    {
        public VRTK_ControllerEvents.ButtonAlias useButton = VRTK_ControllerEvents.ButtonAlias.TriggerPress;

        VRTK_ControllerEvents controllerEvents;
        VRTK_InteractableObject usingObject;

        public virtual void ForceStopUsing()
        {
            if (usingObject != null)
            {
                usingObject.StopUsing(this);
                usingObject = null;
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

        protected virtual void OnEnable()
        {
            controllerEvents = GetComponent<VRTK_ControllerEvents>();
            if (controllerEvents != null)
            {
                controllerEvents.SubscribeToButtonAliasEvent(useButton, true, DoUseButtonPressed);
                controllerEvents.SubscribeToButtonAliasEvent(useButton, false, DoUseButtonReleased);
            }
        }

        protected virtual void OnDisable()
        {
            ForceStopUsing();
            if (controllerEvents != null)
            {
                controllerEvents.UnsubscribeToButtonAliasEvent(useButton, true, DoUseButtonPressed);
                controllerEvents.UnsubscribeToButtonAliasEvent(useButton, false, DoUseButtonReleased);
            }
        }

        void DoUseButtonPressed(object sender, ControllerInteractionEventArgs e)
        {
            var touch = GetComponent<VRTK_InteractTouch>();
            var touched = touch != null ? touch.GetTouchedObject() : null;
            if (usingObject == null && touched != null)
            {
                // This stub starts using any touched object without checking whether it is marked
                // usable. VRTK uses an object only when its isUsable flag is set.
                usingObject = touched.GetComponent<VRTK_InteractableObject>();
                usingObject.StartUsing(this);
            }
        }

        void DoUseButtonReleased(object sender, ControllerInteractionEventArgs e)
        {
            ForceStopUsing();
        }
    }
}
