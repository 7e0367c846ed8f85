using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using Xunit;

namespace Tests.VR
{
    public class InteractionTests : RigTest
    {
        [Fact]
        public void TheRightHandTouchesGrabsCarriesAndDropsAnInteractableObject()
        {
            Host.RunFrames(2);
            var box = Box(Hand.position);
            var events = new List<string>();
            box.InteractableObjectTouched += (s, e) => events.Add("touched by " + e.interactingObject.name);
            box.InteractableObjectGrabbed += (s, e) => events.Add("grabbed");
            box.InteractableObjectUngrabbed += (s, e) => events.Add("ungrabbed");
            box.InteractableObjectUntouched += (s, e) => events.Add("untouched");

            Host.RunFrames(2);
            Tap(KeyCode.F);
            Assert.True(box.IsGrabbed());
            Hold(KeyCode.D, 0.5f);
            Assert.True(Vector3.Distance(Hand.position, box.transform.position) < 0.001f);

            Tap(KeyCode.F);
            var dropped = box.transform.position;
            Hold(KeyCode.A, 0.5f);
            Assert.Equal(dropped, box.transform.position);
            Assert.Equal(new[] { "touched by RightController", "grabbed", "ungrabbed", "untouched" }, events);
        }

        [Fact]
        public void TwoQuickGrabPressesOnAnObjectDestroyItButSlowOnesDoNot()
        {
            Host.RunFrames(2);
            var box = Box(Hand.position);
            box.gameObject.AddComponent<DestroyOnDoubleGrab>();
            Host.RunFrames(2);

            Tap(KeyCode.F);
            Host.RunFor(0.6f);
            Tap(KeyCode.F);
            Host.RunFor(0.6f);
            Assert.True(box != null);

            Tap(KeyCode.F);
            Tap(KeyCode.F);
            Assert.True(box == null);
        }
    }
}
