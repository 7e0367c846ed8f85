/*
 * Points a Mixed Reality Toolkit solver handler at the VRTK headset camera or headset transform.
 * Registering with the SDK manager in Awake lets the behaviour be toggled when the setup changes.
 * OnEnable then runs again and picks the follow target from the newly loaded device before the
 * base enable logic runs.
 */
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using VRTK;

/// <summary>
/// Customization for transition solver friendly with changing VRTK setups.
/// </summary>
/// <inheritdoc />
public class SolverHandlerVRTK : SolverHandler
{
    /// <summary>
    /// Definition of a headset tracked VRTK members. 
    /// </summary>
    public enum DeviceToFollow { Camera, Headset };
     
    [Tooltip("The device member to follow for handler transition: Camera or Headset")]
    public DeviceToFollow deviceToFollow;

    /// <summary>
    /// Because unity passes down the OnEnable to children first, we get access of the child solver before SolverHandler defines its transform, so we prepare it.
    /// </summary>
    protected override void Awake()
    {
        // To handle device change in sims and HMD
        VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange(this);

        base.Awake();
    }

    protected override void OnDestroy()
    {
        // To stop the device change listener
        VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(this);

        base.OnDestroy();
    }

    /// <summary>
    /// Called when the script instance is being loaded. Update the transform to primary camera if transform is available on component load. This is also a good time to tap the active controller in case it's available on load too. 
    /// </summary>
    protected override void OnEnable()
    {
        // This local named transform hides the component's own transform property within this
        // method.
        Transform transform = null;
        if (deviceToFollow == DeviceToFollow.Camera)
        {
            transform = VRTK_DeviceFinder.HeadsetCamera();
        }
        else if (deviceToFollow == DeviceToFollow.Headset)
        {
            transform = VRTK_DeviceFinder.HeadsetTransform();
        }

        // If the chosen device is not found, TransformOverride keeps whatever value it already
        // had.
        if (transform != null)
        {
            TransformOverride = transform;
        }

        // The override is assigned before the base enable logic runs.
        base.OnEnable();
    }
}
