// The VR keypad: a scene's input field carrying VRKeyPadKeyboard_InputField (with the keypad's
// own field, VRKeyPadKeyboard_InputField2) and no keypad of its own, so the keypad comes from its
// prefab in Resources; clicked through the input device.
using System.Collections.Generic;
using Example;
using TMPro;
using Tests.Support;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VRTK;
using Xunit;
using W = Example.Widgets;

namespace Tests.UIWidgets
{
    public class KeypadTests : PlayerTest
    {
        /// <summary>
        /// The instance of the keypad prefab, named with the Clone suffix that instantiation gives;
        /// its keys are clicked by paths under this name.
        /// </summary>
        const string Keypad = "VRKeyPadKeyboard(Clone)";
        /// <summary>
        /// Each value change and each end of edit on the field, in order, with end edits prefixed
        /// by "end".
        /// </summary>
        readonly List<string> changes = new List<string>();

        /// <summary>
        /// The Radius object stays inactive until both keypad components and the listeners are in
        /// place.
        /// </summary>
        TMP_InputField Field(string text)
        {
            W.EventSystem();
            var go = W.Object(W.Canvas("Canvas"), "Radius", false);
            go.AddComponent<Image>();
            var field = go.AddComponent<VRKeyPadKeyboard_InputField2>();
            field.text = text;
            go.AddComponent<VRKeyPadKeyboard_InputField>().inputField = field;
            field.onValueChanged.AddListener(changes.Add);
            field.onEndEdit.AddListener(t => changes.Add("end " + t));
            go.SetActive(true);
            return field;
        }

        /// <summary>
        /// Runs one command and then a frame, so a click takes effect before the next command;
        /// returns what the command printed.
        /// </summary>
        static string Do(string command)
        {
            string shown = InputDevice.Execute(command);
            Host.RunFrame();
            return shown;
        }

        static void Press(params string[] keys)
        {
            foreach (var key in keys)
            {
                Do("click " + Keypad + "/" + key);
            }
        }

        [Fact]
        public void SelectingTheFieldOpensTheKeypadWhoseKeysTypeDeleteRestoreAndEndTheEdit()
        {
            var field = Field("0.5");
            Do("click Canvas/Radius");
            Assert.Contains(Keypad + "/Keypad7  button \"7\"", Do("show"));

            // Types 1, period and 2, deletes the 2 and types 5, so the field reads 1.5 while
            // editing.
            Press("Keypad1", "KeypadPeriod", "Keypad2", "Backspace", "Keypad5");
            Assert.Contains("Canvas/Radius  input \"1.5\" editing", Do("show"));
            Press("Escape");
            // Escape restores the text from before the edit, 0.5, and closes the keypad.
            Assert.Equal("0.5", field.text);
            Assert.DoesNotContain(Keypad, Do("show"));

            Do("click Canvas/Radius");
            Press("Keypad3", "KeypadEnter");
            // The first edit logs 1, 1., 1.2, 1. after the backspace and 1.5, and Escape ends it
            // with 0.5 restored; the second types 3 and Enter ends it with 3.
            Assert.Equal(new[] { "1", "1.", "1.2", "1.", "1.5", "end 0.5", "3", "end 3" }, changes);
            Assert.DoesNotContain(Keypad, Do("show"));
            Assert.False(field.isFocused);
        }

        [Fact]
        public void UnderTheSimulatorSetupTheKeypadStaysClosedAndTheFieldTakesTheKeyboard()
        {
            // With the VR rig built and its SDK setup loaded, clicking the field opens no keypad
            // and typed text goes straight into the field.
            VRRig.Build();
            Assert.True(Host.RunUntil(() => VRTK_SDKManager.GetLoadedSDKSetup() != null));
            Field("0.5");

            Do("click Canvas/Radius");
            Assert.DoesNotContain(Keypad, Do("show"));
            Do("type Canvas/Radius 2");
            Assert.Equal(new[] { "2", "end 2" }, changes);
        }
    }
}
