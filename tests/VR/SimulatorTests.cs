/*
 * Checks the simulator's keyboard and mouse controls: W walks forward and the mouse turns the
 * body, so W then walks along the new heading. F1 switches the control hints text, and Escape
 * unlocks and shows the cursor.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VRTK;
using Xunit;

namespace Tests.VR
{
    public class SimulatorTests : RigTest
    {
        [Fact]
        public void WasdMoveAndTheMouseTurnsThePlayerWhileF1TogglesHintsAndEscapeTheMouseLock()
        {
            Host.RunFrames(2);
            var body = VRTK_DeviceFinder.PlayAreaTransform();
            var hints = body.Find("Canvas/Control Hints").GetComponent<Text>();
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.StartsWith("Hide Control Hints", hints.text);

            Hold(KeyCode.W, 0.5f);
            // Half a second of W moves the body more than a metre along z, with almost no sideways
            // drift.
            Assert.True(body.position.z > 1f && Mathf.Abs(body.position.x) < 0.01f, body.position.ToString());

            InputState.MoveMouse(90f, 0f);
            Host.RunFrame();
            // A 90 degree mouse move turns the body's yaw to 90, so forward becomes +x.
            Assert.Equal(90f, body.eulerAngles.y, 1);
            var before = body.position;
            Hold(KeyCode.W, 0.5f);
            Assert.True(body.position.x - before.x > 1f && Mathf.Abs(body.position.z - before.z) < 0.01f, body.position.ToString());

            Tap(KeyCode.F1);
            Assert.StartsWith("Show Control Hints", hints.text);
            Tap(KeyCode.Escape);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);
        }
    }
}
