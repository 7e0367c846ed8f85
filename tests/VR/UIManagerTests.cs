/*
 * Tests for VRTKUIManager. Activating an overlay item pauses the simulator and controller events
 * and frees the cursor, and deactivating it restores them. Activating a world-space item with
 * forceFocus hides the items opened before it and leaves it as the only tracked world-space item.
 */
using UnityEngine;
using VRTK;
using Xunit;

namespace Tests.VR
{
    public class UIManagerTests : RigTest
    {
        [Fact]
        public void OpeningAnOverlayItemPausesTheSimulatorAndUnlocksTheCursorUntilItCloses()
        {
            UnityEngine.StandIn.Host.RunFrames(2);
            var item = new GameObject("Menu", typeof(RectTransform));
            // The item is parented and configured while inactive, so activating it is the step
            // that reaches the manager.
            item.SetActive(false);
            item.transform.SetParent(VRTKUIManager.instance.overlayCanvas.transform, false);
            item.AddComponent<VRTKUIItem>().location = VRTKUIItemLocation.Overlay;
            var simulator = VRTK_DeviceFinder.PlayAreaTransform().GetComponent<InputSimulator>();
            var controllerEvents = Alias.GetComponent<VRTK_ControllerEvents>();
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

            item.SetActive(true);
            Assert.False(simulator.enabled);
            Assert.False(controllerEvents.enabled);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);

            // Closing the only open overlay item must bring input and the cursor lock back.
            item.SetActive(false);
            Assert.True(simulator.enabled);
            Assert.True(controllerEvents.enabled);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }

        [Fact]
        public void AForceFocusWorldSpaceItemHidesTheItemsOpenBeforeIt()
        {
            UnityEngine.StandIn.Host.RunFrames(2);
            var open = WorldSpaceItem("Help", false);
            var focused = WorldSpaceItem("Step", true);

            // The plain item opens first, so the force-focus item opened after it must hide it.
            open.SetActive(true);
            focused.SetActive(true);
            Assert.False(open.activeSelf);
            Assert.True(focused.activeSelf);
            // Only the focused item is left in the manager's world-space list.
            Assert.Equal(new[] { focused.GetComponent<VRTKUIItem>() }, VRTKUIManager.instance.worldSpaceItems);
        }

        static GameObject WorldSpaceItem(string name, bool forceFocus)
        {
            var item = new GameObject(name, typeof(RectTransform));
            item.SetActive(false);
            item.transform.SetParent(VRTKUIManager.instance.worldSpaceCanvas.transform, false);
            var uiItem = item.AddComponent<VRTKUIItem>();
            uiItem.location = VRTKUIItemLocation.WorldSpace;
            uiItem.forceFocus = forceFocus;
            return item;
        }
    }
}
