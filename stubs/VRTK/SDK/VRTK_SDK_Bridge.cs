// Stand-in for VRTK.VRTK_SDK_Bridge (VRTK stand-in, see README.md): the SDKs of the loaded setup.
// With no setup loaded there is no controller SDK, camera or collider prefab.
using UnityEngine;

namespace VRTK
{
    public static class VRTK_SDK_Bridge
    {
        public static SDK_BaseController GetControllerSDK()
        {
            var setup = VRTK_SDKManager.GetLoadedSDKSetup();
            return setup != null ? setup.controllerSDK : null;
        }

        public static Transform GetHeadsetCamera()
        {
            var setup = VRTK_SDKManager.GetLoadedSDKSetup();
            return setup != null ? setup.headsetCamera : null;
        }

        public static string GetControllerDefaultColliderPath(SDK_BaseController.ControllerHand hand)
        {
            var sdk = GetControllerSDK();
            return sdk != null ? sdk.GetControllerDefaultColliderPath(hand) : "";
        }
    }
}
