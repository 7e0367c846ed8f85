/*
 * Locomotion tests that build box colliders with Block and move the player with the simulator's
 * keys and mouse, reading the play area through VRTK_DeviceFinder. They check a teleport onto a
 * platform, and that a second pointer built as another player's raises its own destination event
 * without moving this player. They also check snapping to a floor and respawning from a
 * fall-protection trigger, and that loading another SDK setup keeps the play area's position and
 * refreshes the device references held by TemporaryPlayerManager.
 */
using InteractionSystem;
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using VRTK.StandIn;
using Xunit;

namespace Tests.VR
{
    public class LocomotionTests : RigTest
    {
        static Transform PlayArea
        {
            get { return VRTK_DeviceFinder.PlayAreaTransform(); }
        }

        /// <summary>
        /// The collider's object takes the given name, which is how the fall-protection test finds
        /// it again with GameObject.Find.
        /// </summary>
        static void Block(string name, Vector3 center, Vector3 size, bool trigger = false)
        {
            var block = new GameObject(name).AddComponent<BoxCollider>();
            block.transform.position = center;
            block.size = size;
            block.isTrigger = trigger;
        }

        /// <summary>Another player's controller as this program shows it: its pointer works from replayed button events.</summary>
        static VRTK_Pointer OtherPlayersPointer(Vector3 position, Quaternion rotation)
        {
            // The hand is a separate object with FakeControllerEvents, so the test presses its
            // touchpad by direct calls instead of through the keyboard, which only drives this
            // player's controller.
            var hand = new GameObject("OtherPlayersHand");
            hand.transform.SetPositionAndRotation(position, rotation);
            hand.AddComponent<VRTK_ControllerEvents>();
            hand.AddComponent<FakeControllerEvents>();
            var pointer = hand.AddComponent<Pointer>();
            pointer.pointerRenderer = hand.AddComponent<VRTK_StraightPointerRenderer>();
            return pointer;
        }

        [Fact]
        public void ThePointerTeleportsThePlayerOntoThePlatformItPointsAtButAnotherPlayersPointerDoesNot()
        {
            // The platform's top is at 0.25 + 0.25 = 0.5, the height the destination and play area
            // are expected to reach.
            Block("Platform", new Vector3(0f, 0.25f, 2.8f), new Vector3(6f, 0.5f, 5f));
            var other = OtherPlayersPointer(new Vector3(2f, 1.5f, 0f), Quaternion.Euler(45f, 0f, 0f));
            int othersDestinations = 0;
            other.DestinationMarkerSet += (s, e) => othersDestinations++;
            Host.RunFrames(2);
            var teleporter = Object.FindObjectOfType<NetworkTeleporter>();
            // Turning the teleporter off and on runs its disable and enable steps again now that
            // the other player's pointer exists in the scene.
            teleporter.enabled = false;
            teleporter.enabled = true;

            // Pitching the view 60 degrees down aims the right controller's beam at the platform.
            InputState.MoveMouse(0f, -60f);
            Host.RunFrames(2);
            Vector3 destination = Vector3.zero;
            Alias.GetComponent<VRTK_Pointer>().DestinationMarkerSet += (s, e) => destination = e.destinationPosition;
            Tap(KeyCode.Space);
            // Two Space taps happen before the assertions; after one tap, as PointerTests shows,
            // only the beam is on.
            Tap(KeyCode.Space);
            Assert.Equal(0.5f, destination.y, 3);
            Assert.Equal(0.5f, PlayArea.position.y, 3);
            var head = VRTK_DeviceFinder.HeadsetTransform().position;
            // The teleport places the headset, not the play area's origin, over the destination in
            // x and z.
            Assert.Equal(destination.x, head.x, 3);
            Assert.Equal(destination.z, head.z, 3);

            // The other pointer's press and release must raise exactly one destination event of
            // its own while this play area stays where it was.
            var before = PlayArea.position;
            var fake = other.GetComponent<FakeControllerEvents>();
            fake.OnTouchpadPressed();
            Host.RunFrames(2);
            fake.OnTouchpadReleased();
            Host.RunFrames(2);
            Assert.Equal(1, othersDestinations);
            Assert.Equal(before, PlayArea.position);
        }

        [Fact]
        public void TheBodySnapsToTheFloorBelowAndFallProtectionRespawnsAPlayerWhoFallsThroughIt()
        {
            // The floor's top is at -1.5 + 0.5 = -1, the height the play area must snap down to.
            Block("Floor", new Vector3(0f, -1.5f, 0f), new Vector3(6f, 1f, 6f));
            var respawn = new GameObject("Respawn").transform;
            respawn.position = new Vector3(1f, 0f, 1f);
            // The trigger spans y from -25 to -15, far below the floor, so only a player pushed
            // through the floor reaches it.
            Block("FallProtection", new Vector3(0f, -20f, 0f), new Vector3(100f, 10f, 100f), true);
            GameObject.Find("FallProtection").AddComponent<FallProtection>().respawnPoint = respawn;
            Host.RunFrames(4);
            Assert.Equal(-1f, PlayArea.position.y, 3);

            // Putting the play area at y = -20 places it inside the fall-protection trigger.
            PlayArea.position = new Vector3(3f, -20f, 0f);
            Host.RunFrames(2);
            Assert.Equal(-1f, PlayArea.position.y, 3);
            var head = VRTK_DeviceFinder.HeadsetTransform().position;
            // The respawn point is at (1, 0, 1), and the headset lands over it in x and z while
            // the height snaps back to the floor at -1.
            Assert.Equal(1f, head.x, 3);
            Assert.Equal(1f, head.z, 3);
        }

        [Fact]
        public void ASetupChangeKeepsThePlayAreaWhereItWasAndRefreshesTheDeviceReferences()
        {
            // A second, flat simulator setup is built, which AttemptTryLoadSDKSetup later loads by
            // index 1.
            var flat = SimulatorRig.Build(manager, "PSimulator", typeof(SDK_PSimInputSimulator), typeof(SimulatorController));
            var keeper = new GameObject("Keeper");
            keeper.AddComponent<PlayAreaConsistency>();
            var devices = keeper.AddComponent<TemporaryPlayerManager>();
            Host.RunFrames(2);
            Assert.Equal(VRTK_DeviceFinder.HeadsetTransform(), devices.headset);
            // Walking forward moves the play area off the origin, so keeping its position can be
            // told apart from a reset.
            Hold(KeyCode.W, 0.3f);
            var walked = PlayArea.position;
            Assert.NotEqual(Vector3.zero, walked);

            // After the switch, the play area is the flat rig's boundaries, yet it must sit at the
            // walked position, and the held references must point into the flat rig.
            VRTK_SDKManager.AttemptTryLoadSDKSetup(1, false, manager.setups);
            Host.RunFrames(2);
            Assert.Equal(flat.actualBoundaries.transform, PlayArea);
            Assert.Equal(walked, PlayArea.position);
            Assert.Equal(VRTK_DeviceFinder.DeviceTransform(VRTK_DeviceFinder.Devices.RightController), devices.rightController);
            Assert.True(devices.rightController.IsChildOf(flat.transform));
            Assert.Equal(SDK_BaseHeadset.HeadsetType.Simulator, devices.headsetType);
        }
    }
}
