/*
 * Checks components that track the simulated rig after the player walks and turns the mouse. The
 * avatar's head copies the headset's parent, and its right hand copies the hand. A follower copies
 * the headset position, a face object turns toward the headset, and a solver sits one unit ahead
 * of the headset camera.
 */
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using Xunit;

namespace Tests.VR
{
    public class FollowTests : RigTest
    {
        [Fact]
        public void TheAvatarFollowsTheHeadsetAndHands()
        {
            var avatar = new GameObject("Avatar").AddComponent<VRTKAvatar>();
            avatar.headset = new GameObject("Head");
            avatar.rightController = new GameObject("RightHand");
            Host.RunFrames(2);

            // Holding W and then turning the mouse moves and turns the rig, so values that match
            // cannot come from a rig at rest.
            Hold(KeyCode.W, 0.3f);
            InputState.MoveMouse(45f, 10f);
            Host.RunFrames(2);
            var neck = VRTK_DeviceFinder.HeadsetTransform().parent;
            Assert.Equal(neck.position, avatar.headset.transform.position);
            Assert.Equal(neck.rotation, avatar.headset.transform.rotation);
            Assert.Equal(Hand.position, avatar.rightController.transform.position);
        }

        [Fact]
        public void FaceHeadsetFollowVRTKHeadsetAndSolverHandlerVRTKFollowTheHeadset()
        {
            var follower = new GameObject("Follower").AddComponent<FollowVRTKHeadset>();
            var face = new GameObject("Face").AddComponent<FaceHeadset>();
            face.transform.position = new Vector3(0f, 1.6f, 3f);
            var solver = new GameObject("Solver").AddComponent<SolverHandlerVRTK>();
            // A custom override with a forward offset of one unit; the check expects the solver at
            // the camera plus one unit along the camera's forward.
            solver.TrackedTargetType = Microsoft.MixedReality.Toolkit.Utilities.TrackedObjectType.CustomOverride;
            solver.AdditionalOffset = Vector3.forward;
            Host.RunFrames(2);

            Hold(KeyCode.D, 0.3f);
            InputState.MoveMouse(30f, 0f);
            Host.RunFrames(2);
            var head = VRTK_DeviceFinder.HeadsetTransform();
            var camera = VRTK_DeviceFinder.HeadsetCamera();
            Assert.Equal(head.position, follower.transform.position);
            // The face object's forward must point from the head toward it, to within 0.1°.
            Assert.True(Vector3.Angle(face.transform.position - head.position, face.transform.forward) < 0.1f);
            Assert.True(Vector3.Distance(camera.position + camera.forward, solver.transform.position) < 0.001f);
        }
    }
}
