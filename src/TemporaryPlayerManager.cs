/*
 * Keeps public references to the headset, its type and both controllers current. While enabled, it
 * listens for loaded-setup changes and fetches the device transforms from VRTK_DeviceFinder again
 * after each change.
 */
using UnityEngine;
using VRTK;

/// <summary>
/// Player manager (stub) that gets device transforms.
/// </summary>
public class TemporaryPlayerManager : MonoBehaviour
{
    /// <summary>
    /// Player headset.
    /// </summary>
    public Transform headset;

    /// <summary>
    /// Center of player boundary outline.
    /// </summary>
    public Transform centerOfPlayAreaTransform;

    /// <summary>
    /// Player right controller.
    /// </summary>
    public Transform rightController;

    /// <summary>
    /// Player left controller.
    /// </summary>
    public Transform leftController;

    /// <summary>
    /// Player headset type.
    /// </summary>
    public VRTK.SDK_BaseHeadset.HeadsetType headsetType;

    private void OnEnable()
    {
        // This subscription is paired with the unsubscribe in OnDisable, so a disabled manager
        // gets no setup-change calls.
        VRTK.VRTK_SDKManager.SubscribeLoadedSetupChanged(OnLoadedSetupChanged);
    }

    private void OnDisable()
    {
        VRTK.VRTK_SDKManager.UnsubscribeLoadedSetupChanged(OnLoadedSetupChanged);
    }

    protected virtual void OnLoadedSetupChanged(VRTK_SDKManager sender, VRTK_SDKManager.LoadedSetupChangeEventArgs e)
    {
        GetDeviceTransforms();
    }

    /// <summary>
    /// Gets device transforms from players input and VR setup.
    /// </summary>
    protected virtual void GetDeviceTransforms()
    {
        // Any exception is swallowed. Assignments made before the failure stay, and the remaining
        // fields keep their previous values.
        try
        {
            headset = VRTK_DeviceFinder.DeviceTransform(VRTK_DeviceFinder.Devices.Headset);
            headsetType = VRTK_DeviceFinder.GetHeadsetType();
            rightController = VRTK_DeviceFinder.DeviceTransform(VRTK_DeviceFinder.Devices.RightController);
            leftController = VRTK_DeviceFinder.DeviceTransform(VRTK_DeviceFinder.Devices.LeftController);
        }
        catch { }
    }

    /// <summary>
    /// Loads new player setup.
    /// </summary>
    protected virtual void LoadNewSetup()
    {
    }
}
