/*
 * Tests for parts fitted onto the rig. CustomController swaps in a custom model and hands its
 * colliders, attach point and pointer origin to the touch, grab and pointer scripts.
 * ControllersComponentsCopier copies its object's other components to both controllers. The button
 * listener and a press-anywhere-else popup respond to controller buttons, including a controller
 * that becomes active later. The tests also cover TrueClosestPoint on a box collider, and zoom and
 * control hints on the flat simulator.
 */
using InteractionSystem;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using VRTK.StandIn;
using Xunit;

namespace Tests.VR
{
    public class RigPartsTests : RigTest
    {
        /// <summary>
        /// SetParent with false keeps the new part at zero local position under its parent.
        /// </summary>
        static T Part<T>(string name, Transform parent) where T : Component
        {
            var part = new GameObject(name).AddComponent<T>();
            part.transform.SetParent(parent, false);
            return part;
        }

        [Fact]
        public void ACustomControllerReplacesTheHandModelAndTheTouchGrabAndPointerOrigins()
        {
            Host.RunFrames(2);
            var model = new GameObject("CustomModel");
            var colliders = Part<SphereCollider>("Colliders", model.transform).gameObject;
            var attach = Part<Rigidbody>("Attach", model.transform);
            var origin = Part<Transform>("Origin", model.transform);
            var holder = new GameObject("CustomController");
            // The holder stays inactive until all four fields are set, so CustomController's setup
            // sees them when the holder is activated.
            holder.SetActive(false);
            var custom = holder.AddComponent<CustomController>();
            custom.customController = model;
            custom.touchColliders = colliders;
            custom.grabAttachPoint = attach;
            custom.pointerOrigin = origin;
            holder.SetActive(true);

            Assert.Equal(Alias.transform, model.transform.parent);
            Assert.Equal(Vector3.zero, model.transform.localPosition);
            // The rig's own hand model is expected to be turned off once the custom model replaces
            // it.
            Assert.False(Hand.Find("Hand").gameObject.activeSelf);
            Assert.Equal(colliders, Alias.GetComponent<VRTK_InteractTouch>().customColliderContainer);
            Assert.Equal(attach, Alias.GetComponent<VRTK_InteractGrab>().controllerAttachPoint);
            Assert.Equal(origin, Alias.GetComponent<VRTK_Pointer>().customOrigin);
            Assert.Equal(origin, Alias.GetComponent<VRTK_UIPointer>().customOrigin);
        }

        [Fact]
        public void TheCopierPutsItsComponentsOnBothControllers()
        {
            Host.RunFrames(2);
            var template = new GameObject("ControllerExtras");
            // The template is kept inactive until both controllers are assigned; the loop checks
            // that the copies arrive active and that the copier itself is not copied.
            template.SetActive(false);
            template.AddComponent<GazeTrackerObject>().gazeObjectID = "hand";
            var copier = template.AddComponent<ControllersComponentsCopier>();
            copier.rightController = Alias;
            copier.leftController = VRTK_DeviceFinder.GetControllerLeftHand();
            template.SetActive(true);

            foreach (var controller in new[] { copier.rightController, copier.leftController })
            {
                Assert.Equal("hand", controller.GetComponent<GazeTrackerObject>().gazeObjectID);
                Assert.Null(controller.GetComponent<ControllersComponentsCopier>());
                Assert.True(controller.activeSelf);
            }
        }

        [Fact]
        public void TheButtonListenerRaisesItsEventAndPressingAnywhereElseDismisses()
        {
            var listener = new GameObject("Listener").AddComponent<VRTKControllerButtonListener>();
            var listened = new ButtonListener { buttonAlias = VRTK_ControllerEvents.ButtonAlias.TriggerPress, startEvent = true, buttonPressed = new ControllerInteractionEvent() };
            int triggers = 0;
            listened.buttonPressed.AddListener((sender, e) => triggers++);
            listener.buttonListeners.Add(listened);
            Host.RunFrames(2);
            var popup = new GameObject("Popup").AddComponent<VRTKUIButtonPressAnywhereElse>();
            int dismissed = 0;
            popup.ControllerInteractedWithNotMe.AddListener(() => dismissed++);
            // The box under the popup sits at the hand, so a press there counts as on the popup
            // and must not dismiss it.
            Box(Hand.position).transform.SetParent(popup.transform);
            Host.RunFrames(2);

            // Mouse0 is the trigger press that the listener's TriggerPress alias hears.
            Tap(KeyCode.Mouse0);
            Assert.Equal(1, triggers);
            Tap(KeyCode.Mouse1);
            Assert.Equal(0, dismissed);
            // Moving the popup a metre right takes its box away from the hand, so the next press
            // is somewhere else.
            popup.transform.position += Vector3.right;
            Host.RunFrames(2);
            Tap(KeyCode.Mouse1);
            Assert.Equal(1, dismissed);
        }

        [Fact]
        public void TheListenersAlsoHearAControllerThatComesUpAfterTheOther()
        {
            // The right controller is off while the listener and popup start, so both must pick it
            // up when it is activated later.
            Alias.SetActive(false);
            var listener = new GameObject("Listener").AddComponent<VRTKControllerButtonListener>();
            var listened = new ButtonListener { buttonAlias = VRTK_ControllerEvents.ButtonAlias.TriggerPress, startEvent = true, buttonPressed = new ControllerInteractionEvent() };
            int triggers = 0;
            listened.buttonPressed.AddListener((sender, e) => triggers++);
            listener.buttonListeners.Add(listened);
            var popup = new GameObject("Popup").AddComponent<VRTKUIButtonPressAnywhereElse>();
            int dismissed = 0;
            popup.ControllerInteractedWithNotMe.AddListener(() => dismissed++);
            Host.RunFrames(2);
            Alias.SetActive(true);
            Host.RunFrames(2);

            Tap(KeyCode.Mouse0);
            Assert.Equal(1, triggers);
            // This popup has no children, so the trigger press counts as pressing elsewhere and
            // dismisses it.
            Assert.Equal(1, dismissed);
        }

        [Fact]
        public void TheTrueClosestPointOfAColliderIsOnItsSideFacingThePoint()
        {
            var box = Box(new Vector3(50f, 0f, 0f)).GetComponent<BoxCollider>();
            // A second box sits on the far side, 3 metres away, and must not change the point
            // found for the first.
            Box(new Vector3(50f, 0f, -3f));

            var point = box.TrueClosestPoint(new Vector3(50f, 0f, 3f));
            // The first box is 0.1 wide around z = 0, so its face towards the point at z = 3 is at
            // z = 0.05.
            Assert.True(point == new Vector3(50f, 0f, 0.05f), point.ToString());
        }

        [Fact]
        public void OnTheFlatSimulatorControlZoomsTheCameraAndMShowsTheControlHints()
        {
            var flat = SimulatorRig.Build(manager, "PSimulator", typeof(SDK_PSimInputSimulator), typeof(SimulatorController));
            var rig = flat.actualBoundaries;
            var zoom = rig.AddComponent<PSimZoom>();
            var tips = rig.AddComponent<PSimControlTips>();
            tips.inputSimulator = rig.GetComponent<SDK_PSimInputSimulator>();
            tips.zoom = zoom;
            tips.hintText = new GameObject("Hints").AddComponent<TextMeshProUGUI>();
            Host.RunFrames(2);
            // Setup index 1 is the flat simulator just built.
            VRTK_SDKManager.AttemptTryLoadSDKSetup(1, false, manager.setups);
            var camera = rig.GetComponentInChildren<Camera>(true);
            float fieldOfView = camera.fieldOfView;

            // LeftControl turns zoom mode on, and one scroll step must bring the field of view to
            // 50 with the camera moved 0.35 forward.
            Tap(KeyCode.LeftControl);
            InputState.Scroll(1);
            Assert.True(Host.RunUntil(() => camera.fieldOfView == 50f));
            Assert.True(zoom.zoomMode);
            Assert.Equal(0.35f, camera.transform.localPosition.z, 3);
            // With zoom on, M shows hints that include the zoom control.
            Tap(KeyCode.M);
            Assert.Contains("Increase/Decrease Zoom", tips.hintText.text);

            // A second LeftControl turns zoom off, restoring the field of view and camera
            // position, and the hints go back to the normal list.
            Tap(KeyCode.LeftControl);
            Assert.True(Host.RunUntil(() => camera.fieldOfView == fieldOfView));
            Assert.Equal(0f, camera.transform.localPosition.z, 3);
            Assert.Contains("Sprint Modifier: <b>LeftShift</b>", tips.hintText.text);
        }
    }
}
