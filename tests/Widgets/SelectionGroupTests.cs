// The selection groups as a scene places them (a group over its buttons or toggles, its fields
// set before it wakes), clicked through the input device.
using System.Collections.Generic;
using System.Linq;
using W = Example.Widgets;
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests.UIWidgets
{
    public class SelectionGroupTests : PlayerTest
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own canvas and an
        /// empty raised list.
        /// </summary>
        readonly Transform canvas;
        /// <summary>
        /// Records event calls in the order they are raised, so assertions can check both the count
        /// and the sequence.
        /// </summary>
        readonly List<string> raised = new List<string>();

        public SelectionGroupTests()
        {
            W.EventSystem();
            canvas = W.Canvas("Canvas");
        }

        /// <summary>
        /// The text dump has one line per element: the path, two spaces, the kind and state, the
        /// quoted label, and a trailing "disabled" when the element is not interactable.
        /// </summary>
        static string Show()
        {
            return InputDevice.Execute("show");
        }

        /// <summary>
        /// Makes toggles T0 up to T(count-1) under the group, each with a Label reading "option i".
        /// ToArray makes the lazy Select create them now, before the caller hands them to the
        /// group.
        /// </summary>
        Toggle[] Toggles(Transform group, int count)
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                var toggle = W.Add<Toggle>(group, "T" + i);
                W.Text(toggle.transform, "Label", "option " + i);
                return toggle;
            }).ToArray();
        }

        [Fact]
        public void ButtonGroupStartsOnItsDefaultAndAClickMovesTheSelection()
        {
            // The holder is created inactive so the group's fields can be set before it wakes;
            // SetActive(true) then runs its start-up with defaultSelection already at 1.
            var holder = W.Object(canvas, "Tabs", false);
            var group = holder.AddComponent<ButtonGroup>();
            for (int i = 0; i < 3; i++)
            {
                W.Button(holder.transform, "B" + i, "tab " + i);
            }
            group.defaultSelection = 1;
            group.SelectionChanged.AddListener(i => raised.Add("tab " + i));
            holder.SetActive(true);
            Host.RunFrame();
            // The selected button shows as disabled, so it cannot be clicked again.
            Assert.Contains("Canvas/Tabs/B1  button \"tab 1\" disabled", Show());

            InputDevice.Execute("click Canvas/Tabs/B2");
            // "tab 1" comes from the start-up selection and "tab 2" from the click, so
            // SelectionChanged is also raised for the default.
            Assert.Equal(new[] { "tab 1", "tab 2" }, raised);
            // The newline straight after the label shows that B1 lost its "disabled" flag once B2
            // took the selection.
            Assert.Contains("Canvas/Tabs/B1  button \"tab 1\"\n", Show());
            Assert.Contains("Canvas/Tabs/B2  button \"tab 2\" disabled", Show());
        }

        [Fact]
        public void BetterToggleGroupSwitchesToTheClickedToggleAndRaisesItsEventOnTheNewSelection()
        {
            var holder = W.Object(canvas, "Group", false);
            var group = holder.AddComponent<BetterToggleGroup>();
            group.toggles = Toggles(holder.transform, 3);
            group.selectOnStart = 1;
            group.onValueChanged.AddListener(() => raised.Add("changed to " + group.GetCurrentSelection()));
            holder.SetActive(true);
            Assert.Contains("Canvas/Group/T1  toggle on", Show());
            // Start-up may raise onValueChanged more than once, but every entry must read "changed
            // to 1", so the selection is already current when the event fires.
            Assert.Equal("changed to 1", raised.Distinct().Single());

            // Cleared so that only the click's events are counted.
            raised.Clear();
            InputDevice.Execute("click Canvas/Group/T2");
            Assert.Contains("Canvas/Group/T1  toggle off", Show());
            Assert.Contains("Canvas/Group/T2  toggle on", Show());
            // One event, and GetCurrentSelection already returns the clicked toggle when it is
            // raised.
            Assert.Equal(new[] { "changed to 2" }, raised);
        }

        [Fact]
        public void BetterToggleGroup2SelectsOneAtATimeAndLocksTheSelectedToggle()
        {
            var holder = W.Object(canvas, "Group", false);
            var group = holder.AddComponent<BetterToggleGroup2>();
            var toggles = Toggles(holder.transform, 3);
            group.toggles.AddRange(toggles);
            // This group takes its start selection as a list of toggles instead of an index.
            group.selectOnStart.Add(toggles[0]);
            group.onValueChanged.AddListener(() => raised.Add("changed"));
            holder.SetActive(true);
            Host.RunFrame();
            // The selected toggle is on and disabled, which is how it is locked against being
            // switched off.
            Assert.Contains("Canvas/Group/T0  toggle on \"option 0\" disabled", Show());

            InputDevice.Execute("click Canvas/Group/T2");
            Assert.Contains("Canvas/Group/T0  toggle off \"option 0\"\n", Show());
            Assert.Contains("Canvas/Group/T2  toggle on \"option 2\" disabled", Show());
            Assert.Equal(new[] { toggles[2] }, group.GetCurrentSelection());
            // Two events: one from the start selection and one from the click.
            Assert.Equal(new[] { "changed", "changed" }, raised);
        }

        [Fact]
        public void BetterToggleGroup2WithNoStartSelectionSelectsItsFirstToggle()
        {
            var holder = W.Object(canvas, "Group", false);
            var group = holder.AddComponent<BetterToggleGroup2>();
            group.toggles.AddRange(Toggles(holder.transform, 2));
            // selectOnStart is left empty, and the group still turns its first toggle on and locks
            // it.
            holder.SetActive(true);
            Host.RunFrame();
            Assert.Contains("Canvas/Group/T0  toggle on \"option 0\" disabled", Show());
            Assert.Contains("Canvas/Group/T1  toggle off", Show());
        }

        [Fact]
        public void AButtonWiredToToggleTriggerFlipsItsValueOnEachClick()
        {
            var button = W.Button(canvas, "Mute", "mute");
            var trigger = button.gameObject.AddComponent<ToggleTrigger>();
            Inspector.AddPersistentListener(button.onClick, trigger, nameof(ToggleTrigger.Toggle));
            trigger.onValueChange.AddListener(on => raised.Add("mute " + on));

            InputDevice.Execute("click Canvas/Mute");
            InputDevice.Execute("click Canvas/Mute");
            // The first click reports True and the second False, so the trigger starts off and
            // flips on each call.
            Assert.Equal(new[] { "mute True", "mute False" }, raised);
        }
    }
}
