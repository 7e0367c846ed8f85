/*
 * Exercises two gaze reporters through the same recording helper. The first is a tracker that
 * reports watched objects entering and leaving its own trigger. The second is a pointer, driven by
 * a TogglePointer on the rig alias, that reports what its cursor touches. Each test places a
 * watched object in reach, moves it away and expects one enter and then one exit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.VR
{
    public class GazeTests : RigTest
    {
        /// <summary>
        /// The gaze meets the child's 0.2 m box collider, while the events name the id set on the
        /// parent.
        /// </summary>
        static GazeTrackerObject Watched(string id, Vector3 position)
        {
            var watched = new GameObject(id).AddComponent<GazeTrackerObject>();
            watched.gazeObjectID = id;
            watched.transform.position = position;
            var part = new GameObject("Part").AddComponent<BoxCollider>();
            part.size = Vector3.one * 0.2f;
            part.transform.SetParent(watched.transform, false);
            return watched;
        }

        static List<string> Record(GazeTracker tracker)
        {
            var events = new List<string>();
            tracker.EnterGaze += (s, e) => events.Add("enter " + e.gazeObject.gazeObjectID);
            tracker.ExitGaze += (s, e) => events.Add("exit " + e.gazeObject.gazeObjectID);
            return events;
        }

        [Fact]
        public void TheGazeTrackerReportsObjectsEnteringAndLeavingItsCollider()
        {
            var gaze = new GameObject("Gaze");
            gaze.transform.position = new Vector3(0f, 1.6f, 2f);
            gaze.AddComponent<SphereCollider>().isTrigger = true;
            // A kinematic rigidbody lets the trigger report the watched colliders, which have none
            // of their own.
            gaze.AddComponent<Rigidbody>().isKinematic = true;
            var tracker = gaze.AddComponent<GazeTracker>();
            var events = Record(tracker);
            var lamp = Watched("lamp", new Vector3(0f, 1.6f, 2.3f));
            // The desk is 3 m to the side, outside the sphere, so the lamp 0.3 m away is the only
            // one listed.
            Watched("desk", new Vector3(3f, 1.6f, 2f));
            Host.RunFrames(2);
            Assert.Equal(new[] { lamp }, tracker.objectsInGaze);

            lamp.transform.position = new Vector3(-3f, 1.6f, 2f);
            Host.RunFrames(2);
            Assert.Equal(new[] { "enter lamp", "exit lamp" }, events);
        }

        [Fact]
        public void TheGazePointerReportsTheObjectsItsCursorTouches()
        {
            Host.RunFrames(2);
            var toggle = Alias.AddComponent<TogglePointer>();
            var pointer = new GameObject("GazePointer").AddComponent<GazePointer>();
            pointer.togglePointer = toggle;
            var events = Record(pointer);
            // Placed 0.6 m along the hand's forward, then moved 2 m right to take it off the
            // cursor.
            var screen = Watched("screen", Hand.position + Hand.forward * 0.6f);
            Host.RunFrames(3);

            screen.transform.position += Vector3.right * 2f;
            Host.RunFrames(3);
            Assert.Equal(new[] { "enter screen", "exit screen" }, events);
        }
    }
}
