/*
 * Splits VRTK setup and controller readiness into simulator and headset events. The loaded setup's
 * name is looked up in simulatorNames and the ready controller's type in simulatorControllerTypes,
 * and the matching UnityEvent is raised. Both lists are editable in the inspector, so what counts
 * as a simulator is set by data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VRTK;

/// <summary>
/// Simulator checker object.
/// 
/// Handle VR simulator setup changes if simulation or actual VR headset plugged into scene.
/// </summary>
public class SimulatorChecker : SDKControllerReady
{
    /// <summary>
    /// This event for when simulator SDK has loaded.
    /// </summary>
    [Header("SDK Change Events")]
    public List<string> simulatorNames = new List<string>() { "PSimulator", "VRSimulator" };
    /// <summary>
    /// Raised for setups whose name is in simulatorNames; onVRSDKLoaded covers every other non-null
    /// setup.
    /// </summary>
    public SDKLoadedEvent onSimulatorSDKLoaded;
    public SDKLoadedEvent onVRSDKLoaded;

    /// <summary>
    /// This event for when controller manager is ready.
    /// </summary>
    [Header("Controller Change Events")]
    public List<SDK_BaseController.ControllerType> simulatorControllerTypes = new List<SDK_BaseController.ControllerType>() { SDK_BaseController.ControllerType.Simulator_Hand };
    /// <summary>
    /// Chosen by controller type: types listed in simulatorControllerTypes raise this event, and
    /// all other types raise onVRControllerReady.
    /// </summary>
    public ControllerReadyEvent onSimulatorControllerReady;
    public ControllerReadyEvent onVRControllerReady;

    protected override void LoadedSetupChanged(VRTK_SDKManager sender, VRTK_SDKManager.LoadedSetupChangeEventArgs e)
    {
        VRTK_SDKSetup currentSetup = e.currentSetup;
        SDKLoaded(currentSetup);

        base.LoadedSetupChanged(sender, e);
    }

    /// <summary>
    /// The SDKLoaded method is called when the SDK has loaded.
    /// </summary>
    /// <param name="loadedSDK">Setup for loaded SDK</param>
    public virtual void SDKLoaded(VRTK_SDKSetup loadedSDK)
    {
        // A null setup raises neither event.
        if (loadedSDK != null)
        {
            // Matching is an exact, case-sensitive string comparison. For example, "VRSimulator"
            // selects the simulator event, while "vrsimulator" falls through to the headset event.
            if (simulatorNames.Contains(loadedSDK.name))
            {
                onSimulatorSDKLoaded?.Invoke(loadedSDK);
            }
            else
            {
                onVRSDKLoaded?.Invoke(loadedSDK);
            }
        }
    }

    protected override void ControllerReady(VRTK_ControllerReference controllerReference)
    {
        // A null reference raises neither controller event.
        if (controllerReference != null)
        {
            if (simulatorControllerTypes.Contains(VRTK_DeviceFinder.GetCurrentControllerType(controllerReference)))
            {
                onSimulatorControllerReady?.Invoke(controllerReference);
            }
            else
            {
                onVRControllerReady?.Invoke(controllerReference);
            }
        }
    }

    /// <summary>
    /// This event for when an SDK setup has loaded.
    /// </summary>
    [Serializable]
    public class SDKLoadedEvent : UnityEvent<VRTK_SDKSetup> { }
    
    /// <summary>
    /// This event for when simulator controller is ready.
    /// </summary>
    [Serializable]
    public class ControllerReadyEvent : UnityEvent<VRTK_ControllerReference> { }
}
