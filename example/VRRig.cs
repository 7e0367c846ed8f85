// The VR rig of the workspace scene, as the scene file sets it up in Unity: the SDK manager with
// its keyboard-and-mouse "VRSimulator" setup (the project's InputSimulator and SimulatorController),
// the two script-alias controllers with their VRTK scripts, the play area's teleporter and body
// physics, the SDK event scripts, and the UI state manager with its canvases and cameras.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VRTK;
using VRTK.StandIn;

namespace Example
{
    public static class VRRig
    {
        /// <summary>Builds the rig (the legacy scene's has no UI state manager); every part wakes at the end, in the order the scene holds them.</summary>
        public static VRTK_SDKManager Build(bool withUIManager = true)
        {
            var sdk = Root("[VRTK_SDKManager]");
            var manager = sdk.AddComponent<VRTK_SDKManager>();
            SimulatorRig.Build(manager, "VRSimulator", typeof(InputSimulator), typeof(SimulatorController));
            sdk.AddComponent<SDKEvents>();

            var scripts = Root("[VRTK_Scripts]");
            manager.scriptAliasLeftController = Controller(scripts.transform, "LeftController");
            manager.scriptAliasRightController = Controller(scripts.transform, "RightController");
            var playArea = new GameObject("PlayArea");
            playArea.transform.SetParent(scripts.transform, false);
            playArea.AddComponent<NetworkTeleporter>();
            playArea.AddComponent<TransformingPlayerBodyPhysics>();

            if (!withUIManager)
            {
                sdk.SetActive(true);
                scripts.SetActive(true);
                return manager;
            }
            var ui = Root("VRTKUIManager");
            var uiManager = ui.AddComponent<VRTKUIManager>();
            uiManager.simulatorUICamera = CameraObject(ui.transform, "SimulatorUICamera");
            uiManager.desktopCamera = CameraObject(ui.transform, "DesktopCamera");
            uiManager.overlayCanvas = CanvasObject(ui.transform, "OverlayCanvas", RenderMode.ScreenSpaceOverlay);
            uiManager.worldSpaceCanvas = CanvasObject(ui.transform, "WorldSpaceCanvas", RenderMode.WorldSpace);
            uiManager.worldSpaceCanvas.gameObject.AddComponent<VRTKCanvas>().createCollider = true;
            BeforeHeadset(uiManager.worldSpaceCanvas.gameObject, 1.5f);
            var message = UIObject(uiManager.worldSpaceCanvas.transform, "LookAtDesktopMessage");
            message.AddComponent<Text>().text = "Please look at the desktop screen";
            uiManager.lookAtDesktopMessage = message.AddComponent<VRTKUIItem>();
            message.SetActive(false);
            uiManager.solitaryConfinement = new GameObject("SolitaryConfinement");
            uiManager.solitaryConfinement.transform.SetParent(ui.transform, false);

            var checker = sdk.AddComponent<SimulatorChecker>();
            Inspector.AddPersistentListener(checker.onSimulatorSDKLoaded, uiManager, nameof(VRTKUIManager.OnSimulatorLoaded));
            Inspector.AddPersistentListener(checker.onVRSDKLoaded, uiManager, nameof(VRTKUIManager.OnVRLoaded));

            foreach (var root in new[] { sdk, scripts, ui })
            {
                root.SetActive(true);
            }
            return manager;
        }

        /// <summary>A script-alias controller: events, touch, grab and use, select (on the trigger, as grab has the grip) and focus, the beam with its UI pointer (pressing on the grip, as a trigger press releases what the hands select), and the pointer settings.</summary>
        static GameObject Controller(Transform parent, string name)
        {
            var alias = new GameObject(name);
            alias.transform.SetParent(parent, false);
            alias.AddComponent<VRTK_ControllerEvents>();
            alias.AddComponent<InteractTouch>();
            alias.AddComponent<InteractGrab>();
            alias.AddComponent<VRTK_InteractUse>();
            alias.AddComponent<InteractTransform>().selectButton = VRTK_ControllerEvents.ButtonAlias.TriggerPress;
            alias.AddComponent<InteractFocus>();
            var beam = alias.AddComponent<StraightPointerRenderer2>();
            var pointer = alias.AddComponent<Pointer>();
            pointer.pointerRenderer = beam;
            pointer.holdButtonToActivate = false;
            pointer.interactWithObjects = true;
            pointer.grabToPointerTip = true;
            var uiPointer = alias.AddComponent<UIPointer>();
            uiPointer.activeWithPointer = true;
            uiPointer.selectionButton = VRTK_ControllerEvents.ButtonAlias.GripPress;
            uiPointer.usePointerRendererLength = true;
            alias.AddComponent<PointerLengthManager>();
            alias.AddComponent<ControllerSettingsSwitcher2>().simulatorgrabToPointerTip = true;
            return alias;
        }

        /// <summary>Gives the object a follow that, when called, puts it that far before the headset, facing away from it.</summary>
        public static void BeforeHeadset(GameObject go, float distance)
        {
            var follow = go.AddComponent<CustomFollow_VRTKHeadset>();
            follow.deviceToFollow = CustomFollow_VRTKHeadset.DeviceToFollow.Headset;
            follow.moment = CustomFollow.FollowMoment.Manual;
            follow.offsetDistance = distance;
            follow.followsScale = false;
            follow.followRotationMode = CustomFollow.FollowRotationMode.LookAwayFromObject;
        }

        static GameObject Root(string name)
        {
            var root = new GameObject(name);
            root.SetActive(false);
            return root;
        }

        static GameObject CameraObject(Transform parent, string name)
        {
            var holder = new GameObject(name);
            holder.transform.SetParent(parent, false);
            var view = new GameObject("Camera");
            view.transform.SetParent(holder.transform, false);
            view.AddComponent<Camera>();
            return holder;
        }

        static Canvas CanvasObject(Transform parent, string name, RenderMode renderMode)
        {
            var canvasObject = UIObject(parent, name);
            var canvas = canvasObject.AddComponent<Canvas>();
            canvas.renderMode = renderMode;
            canvasObject.AddComponent<GraphicRaycaster>();
            return canvas;
        }

        static GameObject UIObject(Transform parent, string name)
        {
            var uiObject = new GameObject(name, typeof(RectTransform));
            uiObject.transform.SetParent(parent, false);
            return uiObject;
        }
    }
}
