/*
 * Forwards VRTK setup changes and controller readiness to UnityEvents assigned in the inspector.
 * Each loaded-setup change raises onSDKLoaded with the current setup before the base class handles
 * the change. Each ready controller raises onControllerReady.
 */
using UnityEngine;
using UnityEngine.Events;
using VRTK;

/// <summary>
/// SDK controller events belbenor script.
/// </summary>
public class SDKEvents : SDKControllerReady
{
    /// <summary>
    /// This is an event for when SDK has loaded
    /// </summary>
    [Header("SDK Change Events")]
    public SDKLoadedEvent onSDKLoaded;

    /// <summary>
    /// This is an event for when controller is ready
    /// </summary>
    [Header("Controller Change Events")]
    public ControllerReadyEvent onControllerReady;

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
        // When no event is assigned, the null-conditional call does nothing.
        onSDKLoaded?.Invoke(loadedSDK);
    }

    protected override void ControllerReady(VRTK_ControllerReference controllerReference)
    {
        onControllerReady?.Invoke(controllerReference);
    }

    /// <summary>
    /// This is an event to change VR setup.
    /// </summary>
    [System.Serializable]
    public class SDKLoadedEvent : UnityEvent<VRTK_SDKSetup> { }

    /// <summary>
    /// This is an event to change controller references.
    /// </summary>
    [System.Serializable]
    public class ControllerReadyEvent : UnityEvent<VRTK_ControllerReference> { }
}
