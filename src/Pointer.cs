/*
 * Replaces VRTK_Pointer's toggle and per-frame handling. Update sets up the controller, checks
 * button subscriptions and then refreshes the renderer, in that order. Toggle changes the
 * activation state only when the request differs from the pointer's current state.
 */
using UnityEngine;
using VRTK;

/// <summary>
/// Overridden pointer facility on VRTK Pointer.
/// </summary>
public class Pointer : VRTK_Pointer
{
    /// <summary>
    /// On pointer toggle this function is used to manage a toggle from controller input and when visibility is determined.
    /// </summary>
    /// <param name="state">If the requesting state evaluates to true it will attempt to activate the pointer, false and it will attempt to deactivate it.</param>
    public override void Toggle(bool state)
    {
        if (!CanActivate() || NoPointerRenderer())
        {
            return;
        }

        // Requests that match the current state are ignored; for example, Toggle(true) on an
        // already active pointer returns before anything changes.
        if (CanActivateOnToggleButton(state) || (state && IsPointerActive()) || (!state && !IsPointerActive()))
        {
            return;
        }

        // A pending deactivation forces true to be passed here, whatever state was requested, and
        // the flag is cleared right after.
        ManageActivationState(willDeactivate ? true : state);

        pointerRenderer.Toggle(IsPointerActive(), state);
        willDeactivate = false;

        if (!state)
        {
            StopUseAction();
        }
    }

    protected override void HandleEnabledPointer()
    {
        if (EnabledPointerRenderer())
        {
            pointerRenderer.InitalizePointer(this, targetListPolicy, navmeshData, headsetPositionCompensation);
            pointerRenderer.UpdateRenderer();

            // While the pointer is inactive, interaction follows the renderer's visibility.
            if (!IsPointerActive())
            {
                bool visibilityState = pointerRenderer.IsVisible();
                pointerRenderer.ToggleInteraction(visibilityState);
            }
            CheckHoverSelect();
        }
        else
        {
            Toggle(false);
            // With no enabled renderer, the pointer is switched off and its activation state is
            // reset to 0.
            currentActivationState = 0;
        }
    }

    protected override void Update()
    {
        AttemptControllerSetup();
        CheckButtonSubscriptions();
        HandleEnabledPointer();
    }

}
