/*
 * Drives the follow components frame by frame and checks where they end up: following at Update or
 * before a camera renders, orbiting toward a centre object, changing the offset with mouse drag
 * and scroll, and turning a sign to face the camera tagged MainCamera.
 */
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Core
{
    public class FollowTests : PlayerTest
    {
        /// <summary>
        /// Fields are set while the object is inactive so that they are already in place when
        /// activation runs the component's OnEnable.
        /// </summary>
        static T Follower<T>(GameObject target, CustomFollow.FollowMoment moment) where T : CustomFollow
        {
            var go = new GameObject("follower");
            go.SetActive(false);
            var follow = go.AddComponent<T>();
            follow.gameObjectToFollow = target;
            follow.moment = moment;
            go.SetActive(true);
            return follow;
        }

        [Fact]
        public void FollowsAMovingTargetInUpdateAndBeforeEachCameraRenders()
        {
            var target = new GameObject("target");
            var onUpdate = Follower<CustomFollow>(target, CustomFollow.FollowMoment.OnUpdate);
            onUpdate.offsetDistance = 2f;
            var onRender = Follower<CustomFollow>(target, CustomFollow.FollowMoment.OnPreRender);
            var camera = new GameObject("camera").AddComponent<Camera>();
            // With the camera disabled no pre-render callback fires, so the OnPreRender follower
            // should stay at the origin during the first frame.
            camera.enabled = false;

            target.transform.SetPositionAndRotation(new Vector3(1, 0, 0), Quaternion.Euler(0, 90, 0));
            Host.RunFrame();
            // The target is turned 90° about Y, so the 2-unit offset goes along +X: 1 + 2 gives
            // (3, 0, 0).
            Assert.True(onUpdate.transform.position == new Vector3(3, 0, 0));
            Assert.True(onUpdate.transform.rotation == target.transform.rotation);
            Assert.True(onRender.transform.position == Vector3.zero);

            camera.enabled = true;
            // Once a camera is enabled, its pre-render moment moves the second follower onto the
            // target, which has no offset.
            Host.RunFrame();
            Assert.True(onRender.transform.position == new Vector3(1, 0, 0));
        }

        [Fact]
        public void OrbitsTheTargetOnTheSideFacingTheOrbitCentreAndLooksAtIt()
        {
            var head = new GameObject("head");
            head.transform.position = new Vector3(0, 1, 0);
            var centre = new GameObject("centre");
            centre.transform.position = new Vector3(0, 1, 4);
            var menu = Follower<CustomFollow_Orbital>(head, CustomFollow.FollowMoment.OnUpdate);
            menu.orbitTowards = centre;
            menu.offsetDistance = 1f;
            menu.followOrbitRotation = true;
            menu.followRotationMode = CustomFollow.FollowRotationMode.LookAtObject;

            Host.RunFrame();
            // The head is at z 0 and the centre at z 4, so a 1-unit offset on the side facing the
            // centre gives (0, 1, 1).
            Assert.True(menu.transform.position == new Vector3(0, 1, 1));
            Assert.True(menu.transform.forward == Vector3.forward);

            menu.followRotationMode = CustomFollow.FollowRotationMode.FollowRotation;
            centre.transform.rotation = Quaternion.Euler(0, 45, 0);
            Host.RunFrame();
            // The head keeps the identity rotation, so matching the 45° turn shows that
            // FollowRotation copies the centre's rotation, not the head's.
            Assert.True(menu.transform.rotation == centre.transform.rotation);
        }

        [Fact]
        public void DraggingWithTheMiddleButtonTurnsTheOffsetAndScrollingChangesTheDistance()
        {
            var follow = Follower<CustomFollow>(new GameObject("target"), CustomFollow.FollowMoment.OnUpdate);
            follow.offsetDistance = 1f;
            var input = follow.gameObject.AddComponent<CustomFollowInputController>();
            input.allowRotationChange = true;
            input.allowDistanceChange = true;

            InputState.Press(KeyCode.Mouse2);
            InputState.MoveMouse(20, 8);
            InputState.Scroll(-4);
            Host.RunFrame();

            // Mouse x and y swap places and the vertical move is negated: (-8 × 0.5 × 0.25, 20 ×
            // 0.5 × 0.75) = (-1, 7.5).
            Assert.Equal(new Vector2(-8 * 0.5f * 0.25f, 20 * 0.5f * 0.75f), follow.directionAngles);
            // Scrolling by -4 adds 4 × scrollMultiplier, so scrolling down moves the follower
            // further out.
            Assert.Equal(1f + 4 * input.scrollMultiplier, follow.offsetDistance, 4);
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
        }

        [Fact]
        public void FacesTheMainCamera()
        {
            var main = new GameObject("main", typeof(Camera)) { tag = "MainCamera" };
            main.transform.position = new Vector3(0, 0, -5);
            new GameObject("other", typeof(Camera)).transform.position = new Vector3(5, 0, 0);
            var sign = new GameObject("sign").AddComponent<FaceCamera>();

            Host.RunFrame();
            // The sign at the origin faces -Z, toward the tagged camera at z -5, and not toward
            // the other camera at x 5.
            Assert.True(sign.transform.forward == Vector3.back);
        }
    }
}
