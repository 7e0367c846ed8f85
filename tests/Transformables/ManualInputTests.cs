/*
 * Drives the manual input fields by typing into them through InputDevice and checking the selected
 * transform. Valid expressions set values as one undoable step. Invalid text changes nothing and
 * resets the field, and the uniform field sets all scale axes. Fields initialised for another
 * object write to that object instead.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Transformables
{
    public class ManualInputTests : TransformTest
    {
        /// <summary>
        /// Types text into a field under Site/ManualInput/Fields, asserts the command returned an
        /// empty string, then runs two frames so the value is applied.
        /// </summary>
        static void Type(string field, string text)
        {
            Assert.Equal("", InputDevice.Execute("type Site/ManualInput/Fields/" + field + " " + text));
            Host.RunFrames(2);
        }

        [Fact]
        public void AnExpressionSetsItsValueAsOneStepABadOneChangesNothingAndTheUniformFieldSetsAllScales()
        {
            var t = Begin("ManualInput");
            var before = new TransformData(t.transform);
            Type("Position/X", "1+0.5");
            Assert.Equal(1.5f, t.transform.localPosition.x);
            // The change from "1+0.5" is expected to undo and redo as a single step.
            UndoRedo(t, before);

            Click("Site/Menu/ManualInput");
            var y = t.transform.localPosition.y;
            Type("Position/Y", "abc");
            Assert.Equal(y, t.transform.localPosition.y);
            // After invalid input, the field's text reverts to the unchanged value's ToString.
            Assert.Equal(y.ToString(), TextScreen.Find("Site/ManualInput/Fields/Position/Y").GetComponent<TMPro.TMP_InputField>().text);

            Type("Rotation/Y", "90");
            // Compared to 3 decimal places, since the Euler angle read back may not be exactly 90.
            Assert.Equal(90f, t.transform.localEulerAngles.y, 3);
            Type("Uniform", "4/2");
            // "4/2" evaluates to 2, applied to x, y and z.
            Assert.Equal(Vector3.one * 2, t.transform.localScale);
        }

        [Fact]
        public void TheFieldsInitializedForAnotherObjectSetThatObject()
        {
            var t = Begin("ManualInput");
            var other = Spawn(Hand.position + new Vector3(0, 0, 1));
            var x = t.transform.localPosition.x;
            // Points the fields at another object; typed values then go to it and leave the
            // selected one unchanged.
            TextScreen.Find("Site/ManualInput/Fields").GetComponent<ManualInputMenuManager>().Initialize(other.transform);
            Type("Position/X", "2");
            Assert.Equal(2f, other.transform.localPosition.x);
            Assert.Equal(x, t.transform.localPosition.x);
        }
    }
}
