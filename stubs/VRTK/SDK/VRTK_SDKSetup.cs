// Stand-in for VRTK.VRTK_SDKSetup (VRTK stand-in, see README.md): one SDK setup of the manager,
// named by its GameObject ("VRSimulator" ...). It names its controller SDK by type (the SDK's
// SDK_Description gives the system it belongs to) and holds the actual objects the SDK drives:
// the play area, the headset and the two controllers.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace VRTK
{
    public class VRTK_SDKSetup : MonoBehaviour
    {
        /// <summary>The type name of the controller SDK, e.g. "SimulatorController".</summary>
        [SerializeField] internal string controllerSDKType = "SDK_SimController";

        public GameObject actualBoundaries;
        [SerializeField] internal GameObject actualHeadset;
        [SerializeField] internal GameObject actualLeftController;
        [SerializeField] internal GameObject actualRightController;

        internal SDK_BaseController controllerSDK { get; private set; }

        /// <summary>The system SDK the controller SDK describes itself with (SDK_SimSystem for the simulator).</summary>
        internal Type systemSDK { get; private set; }

        internal void CreateSDKs()
        {
            if (controllerSDK != null)
            {
                return;
            }
            var type = Inspector.FindType(controllerSDKType);
            controllerSDK = (SDK_BaseController)Activator.CreateInstance(type);
            controllerSDK.setup = this;
            systemSDK = type.GetCustomAttribute<SDK_DescriptionAttribute>()?.systemSDK;
        }

        internal Transform headsetCamera
        {
            get
            {
                var camera = actualHeadset.GetComponentInChildren<Camera>(true);
                return camera != null ? camera.transform : actualHeadset.transform;
            }
        }
    }
}
