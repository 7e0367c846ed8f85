/*
 * Radial menu tests: a RadialMenuManager builds two named menus for a box, gets buttons added by
 * menu name, and the menu button then opens the menus in turn. While the pointer touches the box,
 * the use button clicks the menu's first button, and no exception may be logged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using Xunit;

namespace Tests.VR
{
    public class RadialMenuTests : RigTest
    {
        /// <summary>
        /// Each button appends its name to the shared list when clicked, so the list records which
        /// buttons fired and in what order.
        /// </summary>
        static VRTK_RadialMenu.RadialMenuButton Button(List<string> clicks, string name)
        {
            var button = new VRTK_RadialMenu.RadialMenuButton();
            button.OnClick.AddListener(() => clicks.Add(name));
            return button;
        }

        [Fact]
        public void TheMenuButtonOpensTheMenusInTurnAndUsingTheObjectClicksTheButtonThePointerTouches()
        {
            Host.RunFrames(2);
            // The box 2.5 metres ahead is the object the menus are built for and the one the
            // pointer must touch.
            var target = Box(Hand.position + Vector3.forward * 2.5f);
            var menus = new GameObject("Menus").AddComponent<RadialMenuManager>();
            menus.menus.Add(new RadialMenuObject { menuName = "Tools" });
            menus.menus.Add(new RadialMenuObject { menuName = "Views" });
            menus.radialMenuPrefab = Resources.Load<GameObject>("TestRadialMenu");
            // Initialize runs before AddButtonToMenu, and the menus are then found as children
            // named after menuName.
            menus.Initialize(target);
            var clicks = new List<string>();
            menus.AddButtonToMenu("Tools", Button(clicks, "measure"));
            menus.AddButtonToMenu("Tools", Button(clicks, "drone"));
            menus.AddButtonToMenu("Views", Button(clicks, "top view"));
            var tools = menus.transform.Find("Tools").GetComponent<RadialMenu>();
            var views = menus.transform.Find("Views").GetComponent<RadialMenu>();
            Assert.Equal(2, tools.menuButtons.Count);

            Tap(KeyCode.Mouse1);
            Assert.True(tools.isShown);
            // Space shows the beam, and the frames after it let the touch on the box register
            // before the use key.
            Tap(KeyCode.Space);
            Host.RunFrames(2);
            Assert.Equal(target.gameObject, Alias.GetComponent<VRTK_InteractTouch>().GetTouchedObject());
            // Only the first button of the open Tools menu, "measure", is expected to fire.
            Tap(KeyCode.Mouse0);
            Assert.Equal(new[] { "measure" }, clicks);

            // Each Mouse1 tap moves on one step: Tools closes and Views opens, then Views closes
            // with no menu shown.
            Tap(KeyCode.Mouse1);
            Assert.False(tools.isShown);
            Assert.True(views.isShown);
            Tap(KeyCode.Mouse1);
            Assert.False(views.isShown);
            Assert.DoesNotContain(Host.Log, line => line.StartsWith("Exception"));
        }
    }
}
