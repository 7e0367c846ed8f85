// Stand-in for UnityEngine.Physics, RaycastHit and QueryTriggerInteraction (Unity engine stand-in,
// see README.md): ray queries against the live colliders, honouring layer masks (by default every
// layer but "Ignore Raycast"), triggers as asked, and disabled or inactive colliders; the pairs of
// colliders told to ignore each other.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;

        public Vector3 point
        {
            get { return m_Point; }
        }

        public Vector3 normal
        {
            get { return m_Normal; }
        }

        public float distance
        {
            get { return m_Distance; }
        }

        public Collider collider
        {
            get { return m_Collider; }
        }

        public Rigidbody rigidbody
        {
            get { return m_Collider?.attachedRigidbody; }
        }

        /// <summary>The transform of the Rigidbody that was hit, or of the collider when it has none.</summary>
        public Transform transform
        {
            get
            {
                var body = rigidbody;
                return body != null ? body.transform : m_Collider?.transform;
            }
        }
    }

    public static class Physics
    {
        /// <summary>Every layer but "Ignore Raycast" (2).</summary>
        const int DefaultRaycastLayers = ~(1 << 2);

        static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore)
            {
                ignoredPairs.Add((collider1, collider2));
                ignoredPairs.Add((collider2, collider1));
            }
            else
            {
                ignoredPairs.Remove((collider1, collider2));
                ignoredPairs.Remove((collider2, collider1));
            }
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return ignoredPairs.Contains((collider1, collider2));
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>The nearest hit along the ray within the distance; triggers are hit unless asked to be ignored (queriesHitTriggers is on).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            bool found = false;
            foreach (Collider c in Lifecycle.FindObjects(typeof(Collider)))
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore))
                {
                    continue;
                }
                if (c.Raycast(ray, out var hit, found ? hitInfo.m_Distance : maxDistance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }
    }
}
