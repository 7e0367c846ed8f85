// Part of the Unity engine stand-in (see README.md): trigger messages. After each fixed step the
// live colliders are tested in pairs where one is a trigger and one of the two has a Rigidbody
// (spheres exactly, other shapes by their world bounds). OnTriggerEnter, OnTriggerStay and
// OnTriggerExit(Collider) go to both colliders' objects and to their Rigidbodies' objects. As in
// Unity, a pair gets OnTriggerExit when the two part, not when a collider is disabled, deactivated
// or destroyed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    internal static class Triggers
    {
        /// <summary>The overlapping pairs of the last step, keyed by instance IDs (destroyed colliders compare equal to each other).</summary>
        static Dictionary<(int, int), (Collider, Collider)> touching = new Dictionary<(int, int), (Collider, Collider)>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            Host.FixedStep += Step;
            Host.Resetting += () => touching.Clear();
        }

        static void Step()
        {
            var live = Lifecycle.FindObjects(typeof(Collider)).Cast<Collider>().Where(c => c.Live).ToList();
            var now = new Dictionary<(int, int), (Collider, Collider)>();
            foreach (var trigger in live.Where(c => c.isTrigger))
            {
                var body = trigger.attachedRigidbody;
                foreach (var other in live)
                {
                    var pair = trigger.GetInstanceID() < other.GetInstanceID() ? (trigger, other) : (other, trigger);
                    var key = (pair.Item1.GetInstanceID(), pair.Item2.GetInstanceID());
                    var otherBody = other.attachedRigidbody;
                    if (other == trigger || now.ContainsKey(key) || (body == null && otherBody == null) || (body != null && body == otherBody))
                    {
                        continue;
                    }
                    if (Overlap(trigger, other))
                    {
                        now.Add(key, pair);
                    }
                }
            }
            var before = touching;
            touching = now;
            foreach (var pair in now)
            {
                Send(pair.Value, before.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach (var pair in before.Where(p => !now.ContainsKey(p.Key) && p.Value.Item1.Live && p.Value.Item2.Live))
            {
                Send(pair.Value, "OnTriggerExit");
            }
        }

        static bool Overlap(Collider a, Collider b)
        {
            bool aSphere = a.WorldSphere(out var aCenter, out var aRadius);
            bool bSphere = b.WorldSphere(out var bCenter, out var bRadius);
            if (aSphere && bSphere)
            {
                return (aCenter - bCenter).sqrMagnitude <= (aRadius + bRadius) * (aRadius + bRadius);
            }
            if (aSphere || bSphere)
            {
                var box = aSphere ? b.bounds : a.bounds;
                return box.SqrDistance(aSphere ? aCenter : bCenter) <= (aSphere ? aRadius * aRadius : bRadius * bRadius);
            }
            return a.bounds.Intersects(b.bounds);
        }

        /// <summary>Each side's object, and its Rigidbody's object, is told about the other side, while it is still active.</summary>
        static void Send((Collider, Collider) pair, string message)
        {
            var (a, b) = pair;
            Tell(a, b, message);
            Tell(b, a, message);
        }

        static void Tell(Collider self, Collider other, string message)
        {
            var targets = new List<GameObject> { self.gameObject };
            var body = self.destroyed ? null : self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                targets.Add(body.gameObject);
            }
            foreach (var go in targets.Where(g => !g.destroyed && g.activeInHierarchy))
            {
                Lifecycle.SendToObject(go, message, other);
            }
        }
    }
}
