// Key combos (from a prefab and made in code) and keystroke sequences typed on the input device,
// the logged key events, the runtime timer, coroutines run from static code, and the test object
// instantiator's buttons.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using W = Example.Widgets;

namespace Tests.UIWidgets
{
    public class KeysAndHelpersTests : PlayerTest
    {
        /// <summary>
        /// Names of the events the listeners under test raise, in the order they fire.
        /// </summary>
        readonly List<string> raised = new List<string>();

        /// <summary>
        /// Each command is followed by a frame, so key state changes one frame at a time.
        /// </summary>
        void Keys(params string[] commands)
        {
            foreach (var command in commands)
            {
                InputDevice.Execute(command);
                Host.RunFrame();
            }
        }

        [Fact]
        public void AKeyComboFromThePrefabFiresDownHeldAndUpAsItsKeysAreTypedAndReleased()
        {
            var listener = Object.Instantiate(Resources.Load<GameObject>("Shortcuts")).GetComponent<KeyComboListener>();
            // The prefab's listener must hold exactly one combo, read from its keyCombos field.
            var save = Inspector.Get<List<KeyCombo>>(listener, "keyCombos").Single();
            save.OnKeyComboDown.AddListener(() => raised.Add("down"));
            save.OnKeyCombo.AddListener(() => raised.Add("held"));
            save.OnKeyComboUp.AddListener(() => raised.Add("up"));

            Keys("hold S", "release S", "hold LeftControl");
            // S alone, and then LeftControl alone, raise nothing.
            Assert.Empty(raised);
            // With LeftControl held, pressing S raises down and held, and releasing the keys
            // raises up, each once.
            Keys("hold S", "release S", "release LeftControl");
            Assert.Equal(new[] { "down", "held", "up" }, raised);
        }

        [Fact]
        public void AKeyComboMadeInCodeFiresDownHeldAndUpToTheListenersItsCallerAdds()
        {
            // The combo is built in code with no component added, yet it still fires as the keys
            // are typed.
            var combo = new KeyCombo(new List<KeyCode> { KeyCode.LeftAlt, KeyCode.X });
            combo.OnKeyComboDown.AddListener(() => raised.Add("down"));
            combo.OnKeyCombo.AddListener(() => raised.Add("held"));
            combo.OnKeyComboUp.AddListener(() => raised.Add("up"));

            Keys("hold LeftAlt", "hold X", "release X", "release LeftAlt");
            Assert.Equal(new[] { "down", "held", "up" }, raised);
        }

        [Fact]
        public void AKeyComboThatQuitsOnItsPressLeavesTheOthersOnTheSameKeysListening()
        {
            var once = new KeyCombo(new List<KeyCode> { KeyCode.LeftAlt, KeyCode.X });
            var always = new KeyCombo(new List<KeyCode> { KeyCode.LeftAlt, KeyCode.X });
            // Once quits inside its own down handler, while always, on the same keys, fires on
            // both X presses, so the log reads once, always, always.
            once.OnKeyComboDown.AddListener(() => { raised.Add("once"); once.Quit(); });
            always.OnKeyComboDown.AddListener(() => raised.Add("always"));

            Keys("hold LeftAlt", "hold X", "release X", "hold X", "release X", "release LeftAlt");
            Assert.Equal(new[] { "once", "always", "always" }, raised);
        }

        [Fact]
        public void KeyboardEventsLogsTheKeyEventsOfEachFrame()
        {
            new GameObject("Keyboard").AddComponent<KeyboardEvents>();

            Keys("key A");
            // The log must reach two entries, and they must be exactly A's down and up events.
            Assert.True(Host.RunUntil(() => Host.Log.Length >= 2));
            Assert.Equal(new[] { "Event:KeyDown KeyCode:A", "Event:KeyUp KeyCode:A" }, Host.Log);
        }

        [Fact]
        public void AKeystrokerCompletesWhenItsKeysFollowInTimeAndNotWhenTooLate()
        {
            var controller = new GameObject("Cheats").AddComponent<CoroutineRunnerExtension.CoroutineRunner>();
            var konami = new List<KeyCode> { KeyCode.K, KeyCode.O, KeyCode.N };

            Keys("key K");
            new Keystroker(controller, konami, 0.5f, () => raised.Add("complete"));
            // O and N come 0.3 seconds apart, under the 0.5 second limit, so complete fires.
            Keys("key O", "wait 0.3", "key N");
            Assert.Equal(new[] { "complete" }, raised);

            Keys("key K");
            new Keystroker(controller, konami, 0.5f, () => raised.Add("late"));
            // A 0.6 second gap is over 0.5, so late never fires and the log still holds only
            // complete.
            Keys("key O", "wait 0.6", "key N");
            Assert.Equal(new[] { "complete" }, raised);
        }

        [Fact]
        public void RuntimeTimerShowsMinutesAndSecondsSinceItWasEnabled()
        {
            // The object starts inactive so the text field is set before enabling it starts the
            // count.
            var go = new GameObject("Timer");
            go.SetActive(false);
            var timer = go.AddComponent<RuntimeTimer>();
            timer.text = go.AddComponent<TextMeshProUGUI>();
            go.SetActive(true);

            Host.RunFor(65.5f);
            // 65.5 seconds shows as 01:05, whole seconds only.
            Assert.Equal("01:05", timer.text.text);
            // Disabling and enabling again restarts the count, so 1.5 seconds later it reads
            // 00:01.
            go.SetActive(false);
            go.SetActive(true);
            Host.RunFor(1.5f);
            Assert.Equal("00:01", timer.text.text);
        }

        /// <summary>
        /// Adds "ran" to the list after 0.1 seconds of game time.
        /// </summary>
        static IEnumerator Later(List<string> log)
        {
            yield return new WaitForSeconds(0.1f);
            log.Add("ran");
        }

        [Fact]
        public void CoroutineRunnerExtensionRunsACoroutineFromStaticCode()
        {
            // RunCoroutine is called on the enumerator itself, with no component to start it from;
            // 0.2 seconds covers the 0.1 second wait.
            Later(raised).RunCoroutine();
            Host.RunFor(0.2f);
            Assert.Equal(new[] { "ran" }, raised);
        }

        [Fact]
        public void TestObjectInstantiatorButtonsMakeACopyThatOutlivesTheScene()
        {
            // In scene 0, Spawn instantiates a Cube copy and Keep marks it to survive scene loads;
            // scene 1 is empty.
            Host.RegisterScene(0, "Test", () =>
            {
                W.EventSystem();
                var canvas = W.Canvas("Canvas");
                var instantiator = canvas.gameObject.AddComponent<TestObjectInstantiator>();
                instantiator.objectToInstantiate = new GameObject("Cube");
                // The clicks are wired as persistent listeners, as a saved scene stores them, not
                // as runtime listeners.
                Inspector.AddPersistentListener(W.Button(canvas, "Spawn", "spawn").onClick, instantiator, nameof(TestObjectInstantiator.InstantiateObject));
                Inspector.AddPersistentListener(W.Button(canvas, "Keep", "keep").onClick, instantiator, nameof(TestObjectInstantiator.DontDestroyObject));
            });
            Host.RegisterScene(1, "Other", () => { });
            SceneManager.LoadScene(0);
            Host.RunFrame();

            InputDevice.Execute("click Canvas/Spawn");
            InputDevice.Execute("click Canvas/Keep");
            // After the empty scene loads, the Canvas is gone but Cube(Clone) remains.
            SceneManager.LoadScene(1);
            Host.RunFrame();
            Assert.NotNull(GameObject.Find("Cube(Clone)"));
            Assert.Null(GameObject.Find("Canvas"));
        }
    }
}
