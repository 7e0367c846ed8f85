// The pointer-event relays on UI elements as a scene places them, pointed at and clicked through
// the input device.
using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using W = Example.Widgets;

namespace Tests.UIWidgets
{
    /// <summary>
    /// Each test adds elements to a canvas that already holds an Elsewhere button, clicked to move
    /// the pointer off the element under test.
    /// </summary>
    public class PointerRelayTests : PlayerTest
    {
        readonly Transform canvas;
        readonly List<string> raised = new List<string>();

        public PointerRelayTests()
        {
            W.EventSystem();
            canvas = W.Canvas("Canvas");
            W.Button(canvas, "Elsewhere", "elsewhere");
        }

        /// <summary>
        /// One input device click with no frame after it; tests run frames where events come later.
        /// </summary>
        void Click(string name)
        {
            InputDevice.Execute("click Canvas/" + name);
        }

        [Fact]
        public void CanvasElementListenerTreatsItsChildrenAsPartOfItselfForHoverAndRelaysPresses()
        {
            // Panel stays inactive until the listener and its child list are set up.
            var panel = W.Add<Image>(canvas, "Panel", false).gameObject;
            var listener = panel.AddComponent<CanvasElementListener>();
            // Dropdown is a sibling on the canvas, not a child of Panel, but being in the list
            // means pointing at it still counts as being over Panel.
            listener.children.Add(W.Add<Image>(canvas, "Dropdown").gameObject);
            foreach (var (name, e) in new[] { ("enter", listener.PointerEnter), ("exit", listener.PointerExit), ("down", listener.PointerDown),
                ("up", listener.PointerUp), ("click", listener.PointerClick) })
            {
                e.AddListener(data => raised.Add(name));
            }
            panel.SetActive(true);

            Click("Panel");
            // Clicking Panel raises enter, down, up and click; exit waits until the pointer
            // leaves.
            Assert.Equal(new[] { "enter", "down", "up", "click" }, raised);
            raised.Clear();
            // Moving to Dropdown raises nothing, as it counts as part of Panel; only clicking
            // Elsewhere raises exit.
            Click("Dropdown");
            Host.RunFrames(3);
            Assert.Empty(raised);
            Click("Elsewhere");
            Host.RunFrames(3);
            Assert.Equal(new[] { "exit" }, raised);
        }

        [Fact]
        public void UnityEventRelaysRaiseEnterDownUpClickAndExit()
        {
            var relay = W.Add<CanvasElementListener_UnityEvents>(canvas, "Relay");
            var events = W.Add<OnPointerEvents>(canvas, "Events");
            foreach (var (name, e) in new[] { ("enter", relay.PointerEnter), ("exit", relay.PointerExit), ("down", relay.PointerDown),
                ("up", relay.PointerUp), ("click", relay.PointerClick), ("enter 2", events.PointerEnter), ("exit 2", events.PointerExit),
                ("down 2", events.PointerDown), ("up 2", events.PointerUp), ("click 2", events.PointerClick) })
            {
                e.AddListener(() => raised.Add(name));
            }

            Click("Relay");
            Click("Events");
            Click("Elsewhere");
            // Each click moves the pointer, so leaving Relay for Events raises Relay's exit before
            // Events' enter, and Elsewhere raises Events' exit.
            Assert.Equal(new[] { "enter", "down", "up", "click", "exit", "enter 2", "down 2", "up 2", "click 2", "exit 2" }, raised);
        }

        [Fact]
        public void EscapeableRaisesOnEscapeOnlyWhileThePointerIsOverIt()
        {
            var escapeable = W.Add<Escapeable>(canvas, "Popup");
            escapeable.onEscape.AddListener(() => raised.Add("escape"));

            // Escape is pressed once with the pointer over Popup and once after it moves to
            // Elsewhere; only the first press raises escape.
            Click("Popup");
            InputDevice.Execute("key Escape");
            Host.RunFrames(2);
            Click("Elsewhere");
            InputDevice.Execute("key Escape");
            Host.RunFrames(2);
            Assert.Equal(new[] { "escape" }, raised);
        }

        [Fact]
        public void EventTriggerListenersAddedByTheExtensionsRunOnClickUntilRemoved()
        {
            var trigger = W.Add<EventTrigger>(canvas, "Target");
            UnityEngine.Events.UnityAction<BaseEventData> clicked = data => raised.Add("click");
            trigger.AddListener(EventTriggerType.PointerClick, clicked);
            trigger.AddListener(EventTriggerType.PointerDown, data => raised.Add("down"));

            Click("Target");
            // Removing the click listener leaves down in place, and RemoveAllListeners then clears
            // down too, so the three clicks log down, click, down.
            trigger.RemoveListener(EventTriggerType.PointerClick, clicked);
            Click("Target");
            trigger.RemoveAllListeners();
            Click("Target");
            Assert.Equal(new[] { "down", "click", "down" }, raised);
        }

        [Fact]
        public void RectTransformColliderKeepsATriggerBoxOverItsRectWithPadding()
        {
            var panel = W.Object(canvas, "Panel", false);
            var rect = (RectTransform)panel.transform;
            rect.sizeDelta = new Vector2(200f, 100f);
            // With the pivot at zero the rect starts at the origin, so a 200 by 100 rect is
            // centred at 100, 50.
            rect.pivot = Vector2.zero;
            panel.AddComponent<RectTransformCollider>();
            panel.SetActive(true);

            var box = panel.transform.Find("RectTransformBackground").GetComponent<BoxCollider>();
            Assert.True(box.isTrigger && box.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(new Vector3(100f, 50f), (Vector3)(Vector2)box.bounds.center);
            // The box is the rect's size plus 5 on each axis: 200 by 100 gives 205 by 105.
            Assert.Equal(new Vector3(205f, 105f), (Vector3)(Vector2)box.bounds.size);

            // Widening to 300 shows in the box at once, with no frame run, giving 305, and the
            // collider object stays the panel's only child.
            rect.sizeDelta = new Vector2(300f, 100f);
            Assert.Equal(new Vector3(305f, 105f), (Vector3)(Vector2)box.bounds.size);
            Assert.Equal(1, panel.transform.childCount);
        }
    }
}
