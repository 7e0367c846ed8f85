/*
 * Builds snap drop zones from scratch and moves kinematic boxes into them with the right hand. F
 * grabs and releases, and walking the play area carries the hand. The tests read each zone's
 * snapped list, its highlight child and its four events. They cover snapping to the centre,
 * objects saved as snapped at start, the unsnap-on-exit timer, and a non-snapping zone holding
 * several objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using Xunit;

namespace Tests.VR
{
    public class DropZoneTests : RigTest
    {
        /// <summary>
        /// The trigger is a 0.4 m box, and the highlight prefab is a bare object. Any objects
        /// passed in are listed as snapped before activation, to mimic a saved state.
        /// </summary>
        static SuperDropZone Zone(Vector3 position, bool snapObjects, params VRTK_InteractableObject[] snapped)
        {
            var zoneObject = new GameObject("Zone");
            // Kept inactive while configured, so the component's Awake and OnEnable run only once
            // the fields and snapped list are already set.
            zoneObject.SetActive(false);
            zoneObject.transform.position = position;
            var trigger = zoneObject.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = Vector3.one * 0.4f;
            var zone = zoneObject.AddComponent<SuperDropZone>();
            zone.snapObjects = snapObjects;
            zone.highlightObjectPrefab = new GameObject("Outline");
            zone.CurrentSnappedObjects.AddRange(snapped);
            zoneObject.SetActive(true);
            return zone;
        }

        static InteractableObject Body(Vector3 position)
        {
            var box = Box(position);
            // Kinematic, so a released box stays where it is left; a rigidbody on one side is also
            // what lets the trigger report it.
            box.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            return box;
        }

        /// <summary>
        /// Unlike the transformable tests' walk, this moves the play area on all three axes and
        /// runs two frames.
        /// </summary>
        static void Walk(Vector3 by)
        {
            VRTK_DeviceFinder.PlayAreaTransform().position += by;
            Host.RunFrames(2);
        }

        /// <summary>A box at the hand, which the hand takes a step forward into the zone there and lets go of.</summary>
        static InteractableObject SnappedByHand()
        {
            var box = Body(Hand.position);
            Host.RunFrames(2);
            Tap(KeyCode.F);
            // The zone's centre is 1 m ahead with a 0.2 m half-size, so a 0.9 m step puts the held
            // box inside it.
            Walk(Vector3.forward * 0.9f);
            Tap(KeyCode.F);
            Host.RunFrames(2);
            Assert.True(box.IsInSnapDropZone());
            return box;
        }

        [Fact]
        public void AnObjectReleasedOverTheZoneSnapsInAndUnsnapsWhenGrabbedOutWhileTheZoneHighlightsAndReports()
        {
            Host.RunFrames(2);
            var zone = Zone(Hand.position + Vector3.forward, true);
            var box = Body(Hand.position);
            var events = new List<string>();
            zone.ObjectEnteredSnapDropZone += (s, e) => events.Add("entered");
            zone.ObjectSnappedToDropZone += (s, e) => events.Add("snapped");
            zone.ObjectUnsnappedFromDropZone += (s, e) => events.Add("unsnapped");
            zone.ObjectExitedSnapDropZone += (s, e) => events.Add("exited");
            var outline = zone.transform.Find("HighlightContainer/HighlightObject").gameObject;
            Host.RunFrames(2);

            Tap(KeyCode.F);
            Walk(Vector3.forward * 0.9f);
            // The outline shows while a held box hovers in the zone and hides once the box snaps.
            Assert.True(outline.activeSelf);
            Tap(KeyCode.F);
            Host.RunFrames(2);
            Assert.False(outline.activeSelf);
            Assert.True(box.IsInSnapDropZone());
            // With snapObjects on, the box is moved to the zone's centre.
            Assert.Equal(zone.transform.position, box.transform.position);
            Assert.Equal(new[] { box }, zone.CurrentSnappedObjects);

            Tap(KeyCode.F);
            Walk(Vector3.back * 0.9f);
            Assert.False(box.IsInSnapDropZone());
            Assert.Empty(zone.CurrentSnappedObjects);
            // Grabbing the box unsnaps it while it is still inside the trigger. That fires a fresh
            // entered, and exited follows as the hand walks out.
            Assert.Equal(new[] { "entered", "snapped", "unsnapped", "entered", "exited" }, events);
        }

        [Fact]
        public void AnAlwaysHighlightedZoneHidesItsHighlightWhileAnObjectIsSnappedIn()
        {
            Host.RunFrames(2);
            var zone = Zone(Hand.position + Vector3.forward, true);
            zone.highlightAlwaysActive = true;
            var outline = zone.transform.Find("HighlightContainer/HighlightObject").gameObject;
            SnappedByHand();
            Assert.False(outline.activeSelf);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnObjectSavedAsSnappedIsSnappedInAtStartToTheCentreOrWhereItLiesWithoutSnapping(bool snapObjects)
        {
            var centre = new Vector3(0f, 1f, 2f);
            var box = Body(centre + Vector3.right * 0.1f);
            // The box lies 0.1 m off centre and is listed as snapped before the zone starts. With
            // snapping it is pulled to the centre; without it, it stays where it lies.
            var zone = Zone(centre, snapObjects, box);
            Host.RunFrames(2);
            Assert.True(box.IsInSnapDropZone());
            Assert.Equal(new[] { box }, zone.CurrentSnappedObjects);
            Assert.Equal(snapObjects ? centre : centre + Vector3.right * 0.1f, box.transform.position);
        }

        [Fact]
        public void WithUnsnapOnExitAnObjectPushedOutOfTheZoneIsLetGoOnlyIfItStaysOut()
        {
            Host.RunFrames(2);
            var zone = Zone(Hand.position + Vector3.forward, true);
            zone.unsnapOnExit = true;
            var box = SnappedByHand();

            // Lifted 1 m, the box is outside the trigger. It comes back within half the unsnap
            // time, so it must still be held after a further full period.
            box.transform.position += Vector3.up;
            Host.RunFor(zone.unsnapTimeAfterExit / 2);
            box.transform.position -= Vector3.up;
            Host.RunFor(zone.unsnapTimeAfterExit);
            Assert.True(box.IsInSnapDropZone());

            box.transform.position += Vector3.up;
            // Left outside, the box is released once the unsnap time passes.
            Assert.True(Host.RunUntil(() => !box.IsInSnapDropZone()));
            Assert.Empty(zone.CurrentSnappedObjects);
        }

        [Fact]
        public void WithoutSnappingTheZoneHoldsSeveralObjectsWhereTheyAreDroppedAndLetsGoOfOneThatIsDeactivated()
        {
            Host.RunFrames(2);
            var zone = Zone(Hand.position + Vector3.forward, false);
            var first = Body(Hand.position);
            var second = Body(Hand.position + Vector3.right * 0.15f);
            Host.RunFrames(2);

            foreach (var box in new[] { first, second })
            {
                Tap(KeyCode.F);
                Walk(Vector3.forward * 0.9f);
                Tap(KeyCode.F);
                Host.RunFrames(2);
                // Walks back out and 0.15 m right, which puts the hand on the second box for the
                // next pass.
                Walk(Vector3.back * 0.9f + Vector3.right * 0.15f);
            }
            Assert.Equal(new[] { first, second }, zone.CurrentSnappedObjects);
            // Without snapping, each box stays where it was dropped instead of moving to the
            // centre.
            Assert.NotEqual(zone.transform.position, second.transform.position);

            // A deactivated object must leave the list without an exception being logged.
            first.gameObject.SetActive(false);
            Host.RunFrames(2);
            Assert.Equal(new[] { second }, zone.CurrentSnappedObjects);
            Assert.DoesNotContain(Host.Log, line => line.Contains("Exception"));
        }
    }
}
