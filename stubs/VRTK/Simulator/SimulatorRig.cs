// Part of the VRTK stand-in (see README.md): the simulator camera rig that VRTK ships as a prefab,
// built in code as an SDK setup of the manager. Its layout is the one the simulator reads:
//
//   <setup name> (VRTK_SDKSetup)
//     VRSimulatorCameraRig (the input simulator; the play area)
//       Canvas/Control Hints (Text), Canvas/CrosshairPanel
//       RightHand, LeftHand (SDK_ControllerSim; Hand renderer, Guides/HorizontalPlane, Guides/VerticalPlane)
//       Neck/Camera (the headset, tagged MainCamera)
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VRTK.StandIn
{
    public static class SimulatorRig
    {
        public const float NeckHeight = 1.6f;

        /// <summary>Adds a setup to the manager's list, inactive until the manager loads it.</summary>
        public static VRTK_SDKSetup Build(VRTK_SDKManager manager, string setupName, Type inputSimulator, Type controllerSDK)
        {
            var setupObject = new GameObject(setupName);
            setupObject.SetActive(false);
            setupObject.transform.SetParent(manager.transform, false);
            var setup = setupObject.AddComponent<VRTK_SDKSetup>();
            setup.controllerSDKType = controllerSDK.Name;

            var rig = Child(setupObject.transform, "VRSimulatorCameraRig", Vector3.zero);
            var canvasObject = Child(rig, "Canvas", Vector3.zero).gameObject;
            canvasObject.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            Child(canvasObject.transform, "Control Hints", Vector3.zero).gameObject.AddComponent<Text>();
            Child(canvasObject.transform, "CrosshairPanel", Vector3.zero).gameObject.AddComponent<Image>();

            setup.actualRightController = Hand(rig, "RightHand", new Vector3(0.2f, NeckHeight - 0.2f, 0.3f));
            setup.actualLeftController = Hand(rig, "LeftHand", new Vector3(-0.2f, NeckHeight - 0.2f, 0.3f));
            var neck = Child(rig, "Neck", new Vector3(0f, NeckHeight, 0f));
            var camera = Child(neck, "Camera", Vector3.zero).gameObject;
            camera.AddComponent<Camera>();
            camera.tag = "MainCamera";
            setup.actualHeadset = camera;
            setup.actualBoundaries = rig.gameObject;

            rig.gameObject.AddComponent(inputSimulator);
            manager.setups = manager.setups.Concat(new[] { setup }).ToArray();
            return setup;
        }

        static GameObject Hand(Transform rig, string name, Vector3 position)
        {
            var hand = Child(rig, name, position);
            hand.gameObject.AddComponent<SDK_ControllerSim>();
            var model = Child(hand, "Hand", Vector3.zero);
            model.localScale = Vector3.one * 0.05f;
            model.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            var guides = Child(hand, "Guides", Vector3.zero);
            Child(guides, "HorizontalPlane", Vector3.zero).gameObject.SetActive(false);
            Child(guides, "VerticalPlane", Vector3.zero).gameObject.SetActive(false);
            return hand.gameObject;
        }

        static Transform Child(Transform parent, string name, Vector3 localPosition)
        {
            var child = new GameObject(name).transform;
            child.SetParent(parent, false);
            child.localPosition = localPosition;
            return child;
        }
    }
}
