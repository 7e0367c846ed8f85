/*
 * Tests that drive the rig's right controller with keyboard taps and holds against boxes from
 * RigTest.Box. They check the order of touch, grab, ungrab and untouch events, that a box is
 * carried and then left where it was dropped, and that two quick grab presses destroy a box with
 * DestroyOnDoubleGrab. They also check that the hand's InteractFocus subscribes once to the
 * InteractTransform select event and unsubscribes when disabled. Each test runs frames first so
 * that Hand resolves to the loaded controller before anything is placed at it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
            // Two frames let the simulator setup load, so Hand is the loaded right controller when
            // the box is placed on it.
            Host.RunFrames(2);
            var box = Box(Hand.position);
            var events = new List<string>();
            box.InteractableObjectTouched += (s, e) => events.Add("touched by " + e.interactingObject.name);
            box.InteractableObjectGrabbed += (s, e) => events.Add("grabbed");
            box.InteractableObjectUngrabbed += (s, e) => events.Add("ungrabbed");
            box.InteractableObjectUntouched += (s, e) => events.Add("untouched");

            // The extra frames let the hand's touch reach the box before F is pressed, which is
            // why "touched" comes first in the expected list.
            Host.RunFrames(2);
            Tap(KeyCode.F);
            Assert.True(box.IsGrabbed());
            // If the box is carried, it is still within a millimetre of the hand after D has been
            // held for half a second.
            Hold(KeyCode.D, 0.5f);
            Assert.True(Vector3.Distance(Hand.position, box.transform.position) < 0.001f);

            // Box sets holdButtonToGrab to false, so a second F tap releases the box instead of
            // needing the key held.
            Tap(KeyCode.F);
            var dropped = box.transform.position;
            // Moving the hand away must leave the box where it was dropped, and leaving the box
            // raises the final untouched event.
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
            // A 0.6 second gap between the two taps is slow enough that the box must survive.
            Host.RunFor(0.6f);
            Tap(KeyCode.F);
            Host.RunFor(0.6f);
            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // this checks that the box still exists.
            Assert.True(box != null);

            Tap(KeyCode.F);
            // The two taps are only Tap's two frames apart, which counts as quick and destroys the
            // box.
            Tap(KeyCode.F);
            Assert.True(box == null);
        }

        [Fact]
        public void TheHandsFocusListensOnceToItsSelectHoweverManyFramesPassAndNotAtAllOnceDisabled()
        {
            // Five frames check that running more frames does not add the handler again.
            Host.RunFrames(5);
            Assert.Equal(1, FocusHandlers());
            Alias.GetComponent<InteractFocus>().enabled = false;
            Assert.Equal(0, FocusHandlers());
        }

        /// <summary>How many handlers of the hand's focus its select event holds.</summary>
        static int FocusHandlers()
        {
            // An event's invocation list cannot be read from outside its class, so this reads the
            // private backing field of the same name by reflection; a null field means no
            // subscribers and gives 0.
            var handlers = (Delegate)typeof(InteractTransform).GetField(nameof(InteractTransform.ControllerSelectInteractableObject), BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Alias.GetComponent<InteractTransform>());
            return handlers == null ? 0 : handlers.GetInvocationList().Count(h => h.Target is InteractFocus);
        }
    }
}
