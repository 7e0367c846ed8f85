/*
 * The project's twin of VRTK's controller-ready helper, the base of the scripts that react to SDK
 * setups loading and controllers becoming ready. While enabled it follows the SDK manager's loaded
 * setup and the ready events of that setup's controller SDK, and on enable it reports each
 * controller that is ready already.
 */
using UnityEngine;
using VRTK;

public abstract class SDKControllerReady : MonoBehaviour
{
    SDK_BaseController controllerSDK;

    protected virtual void OnEnable()
    {
        VRTK_SDKManager.SubscribeLoadedSetupChanged(LoadedSetupChanged);
        ListenToControllerSDK(VRTK_SDK_Bridge.GetControllerSDK());
        foreach (SDK_BaseController.ControllerHand hand in new[] { SDK_BaseController.ControllerHand.Left, SDK_BaseController.ControllerHand.Right })
        {
            VRTK_ControllerReference reference = VRTK_DeviceFinder.GetControllerReferenceForHand(hand);
            if (VRTK_ControllerReference.IsValid(reference))
            {
                ControllerReady(reference);
            }
        }
    }

    protected virtual void OnDisable()
    {
        VRTK_SDKManager.UnsubscribeLoadedSetupChanged(LoadedSetupChanged);
        ListenToControllerSDK(null);
    }

    protected virtual void LoadedSetupChanged(VRTK_SDKManager sender, VRTK_SDKManager.LoadedSetupChangeEventArgs e)
    {
        ListenToControllerSDK(VRTK_SDK_Bridge.GetControllerSDK());
    }

    protected virtual void ControllerReady(VRTK_ControllerReference controllerReference)
    {
    }

    void ListenToControllerSDK(SDK_BaseController sdk)
    {
        if (controllerSDK != null)
        {
            controllerSDK.LeftControllerReady -= ControllerReadyEvent;
            controllerSDK.RightControllerReady -= ControllerReadyEvent;
        }
        controllerSDK = sdk;
        if (controllerSDK != null)
        {
            controllerSDK.LeftControllerReady += ControllerReadyEvent;
            controllerSDK.RightControllerReady += ControllerReadyEvent;
        }
    }

    void ControllerReadyEvent(object sender, ControllerReadyEventArgs e)
    {
        ControllerReady(e.controllerReference);
    }
}
