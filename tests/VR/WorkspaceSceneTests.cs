/*
 * Tests run in a local session of the workspace scene, with commands typed through Do, checking
 * falling off the floor and respawning, teleporting onto the table, opening the ball's radial
 * menu, and gaze on the box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using Xunit;
using static Tests.Workspace.Workspace;

namespace Tests.VR
{
    /// <summary>The parts of the workspace scene's rig and table, in a local session, worked through the input device.</summary>
    public class WorkspaceSceneTests : RigTest
    {
        /// <summary>
        /// The workspace scene builds its own rig, so the base constructor is told not to build
        /// one.
        /// </summary>
        public WorkspaceSceneTests() : base(false)
        {
            StartLocalSession();
        }

        [Fact]
        public void APlayerWhoWalksOffTheFloorFallsAndIsPutBackAtTheRespawnPoint()
        {
            var playArea = VRTK_DeviceFinder.PlayAreaTransform();
            Do("hold W");
            // The play area must drop below -0.5 before W is released, which shows the player
            // walked off the floor.
            Assert.True(Host.RunUntil(() => playArea.position.y < -0.5f));
            Do("release W");
            // Respawn brings the play area back to height 0 and the headset over x = 0, z = 0.
            Assert.True(Host.RunUntil(() => Mathf.Abs(playArea.position.y) < 0.001f));
            var head = VRTK_DeviceFinder.HeadsetTransform().position;
            Assert.Equal(0f, head.x, 3);
            Assert.Equal(0f, head.z, 3);
        }

        [Fact]
        public void APlayerTeleportedOntoTheTableStaysOnItsTop()
        {
            var playArea = VRTK_DeviceFinder.PlayAreaTransform();
            // The turn of 180 degrees and fifteen short A steps place the player where the beam,
            // aimed 60 degrees down, lands on the table.
            Do("mouse 180 0");
            for (int step = 0; step < 15; step++)
            {
                Do("hold A", "release A");
            }
            Do("key Space", "mouse 0 -60", "key Space");
            Assert.True(Host.RunUntil(() => playArea.position.y > 0.5f));
            // The extra second checks that the player stays on the table top at 0.7 instead of
            // passing through it.
            Host.RunFor(1f);
            Assert.Equal(0.7f, playArea.position.y, 3);
        }

        [Fact]
        public void TheMenuButtonOpensTheRadialMenuOfTheBallAndClosesIt()
        {
            var menu = Object.FindObjectOfType<RadialMenu>();
            Assert.False(menu.isShown);
            Tap(KeyCode.Mouse1);
            Assert.Contains("Open Menu 0", Host.Log);
            Assert.True(menu.isShown);
            // The scene's radial menu is expected to have three buttons.
            Assert.Equal(3, menu.menuButtons.Count);
            Tap(KeyCode.Mouse1);
            Assert.False(menu.isShown);
        }

        [Fact]
        public void TheGazeSeesTheBoxWhileThePlayerLooksAtIt()
        {
            var gaze = Object.FindObjectOfType<GazeTracker>();
            var seen = new List<string>();
            gaze.EnterGaze += (s, e) => seen.Add("enter " + e.gazeObject.gazeObjectID);
            gaze.ExitGaze += (s, e) => seen.Add("exit " + e.gazeObject.gazeObjectID);
            // A 124 degree turn brings the box into gaze, and turning back the same amount takes
            // it out again.
            Do("mouse 124 0");
            Assert.True(Host.RunUntil(() => gaze.objectsInGaze.Count == 1));
            Do("mouse -124 0");
            Assert.True(Host.RunUntil(() => gaze.objectsInGaze.Count == 0));
            Assert.Equal(new[] { "enter Box", "exit Box" }, seen);
        }
    }
}
