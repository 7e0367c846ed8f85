// Stand-in for UnityEngine.Collider and its shapes: BoxCollider, SphereCollider, CapsuleCollider and
// MeshCollider (Unity engine stand-in, see README.md). Each shape gives its world bounds from the
// transform and answers rays: boxes, spheres and capsules exactly, meshes by their front-facing
// triangles (or their oriented bounds when the mesh has none). A ray that starts inside a shape
// does not hit it, as in Unity.
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get { return (Rigidbody)go.ComponentsInParent(typeof(Rigidbody), true).FirstOrDefault(); }
        }

        /// <summary>The world-space box around the shape.</summary>
        public Bounds bounds
        {
            get { return WorldBounds(); }
        }

        /// <summary>Whether the collider takes part in queries and triggers: enabled, on an active object, with a shape.</summary>
        internal bool Live
        {
            get { return !destroyed && m_Enabled && !go.isAsset && go.activeInHierarchy && HasShape; }
        }

        internal virtual bool HasShape
        {
            get { return true; }
        }

        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        /// <summary>The world sphere of a sphere collider, for the exact sphere overlap; other shapes overlap by their bounds.</summary>
        internal virtual bool WorldSphere(out Vector3 center, out float radius)
        {
            center = Vector3.zero;
            radius = 0f;
            return false;
        }

        /// <summary>A ray against this collider alone.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Live || !Raycast(ray, maxDistance, out var distance, out var normal))
            {
                return false;
            }
            hitInfo = new RaycastHit { m_Point = ray.GetPoint(distance), m_Normal = normal, m_Distance = distance, m_Collider = this };
            return true;
        }

        /// <summary>The distance along the (unit) ray to the shape's surface, with the world normal there.</summary>
        internal virtual bool Raycast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        /// <summary>The world box around a box given in the space of a matrix.</summary>
        internal static Bounds Transform(Bounds local, Matrix4x4 matrix)
        {
            var result = new Bounds(matrix.MultiplyPoint3x4(local.center), Vector3.zero);
            var e = local.extents;
            for (int i = 0; i < 8; i++)
            {
                var corner = local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                result.Encapsulate(matrix.MultiplyPoint3x4(corner));
            }
            return result;
        }

        /// <summary>A world ray against a box given in this object's local space (an oriented box in the world).</summary>
        internal bool RaycastLocalBox(Ray ray, Bounds box, float maxDistance, out float distance, out Vector3 normal)
        {
            var toLocal = transform.worldToLocalMatrix;
            var origin = toLocal.MultiplyPoint3x4(ray.origin);
            var direction = toLocal.MultiplyVector(ray.direction);
            distance = 0f;
            normal = Vector3.zero;
            // From inside the box a ray misses it; from a face (within rounding) into the box it hits that face at distance 0.
            const float onFace = 1e-5f;
            if (new Bounds(box.center, box.size - Vector3.one * (2f * onFace)).Contains(origin))
            {
                return false;
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            var localNormal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(direction[axis]) < 1e-12f)
                {
                    if (origin[axis] < box.min[axis] || origin[axis] > box.max[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (box.min[axis] - origin[axis]) / direction[axis];
                float t2 = (box.max[axis] - origin[axis]) / direction[axis];
                float face = -1f;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    face = 1f;
                }
                if (t1 > near)
                {
                    near = t1;
                    localNormal = Vector3.zero;
                    localNormal[axis] = face;
                }
                far = Mathf.Min(far, t2);
            }
            if (near > far || near < -onFace || near > maxDistance)
            {
                return false;
            }
            distance = Mathf.Max(near, 0f);
            normal = WorldNormal(localNormal);
            return true;
        }

        /// <summary>A local normal in world space (by the inverse transpose, so non-uniform scale keeps it perpendicular).</summary>
        internal Vector3 WorldNormal(Vector3 localNormal)
        {
            return transform.worldToLocalMatrix.transpose.MultiplyVector(localNormal).normalized;
        }

        /// <summary>A unit ray against a world sphere: the entry distance, none when the ray starts inside.</summary>
        internal static bool RaycastSphere(Ray ray, Vector3 center, float radius, float maxDistance, out float distance)
        {
            distance = 0f;
            var offset = ray.origin - center;
            float c = offset.sqrMagnitude - radius * radius;
            if (c <= 0f)
            {
                return false;
            }
            float b = Vector3.Dot(offset, ray.direction);
            float discriminant = b * b - c;
            if (b > 0f || discriminant < 0f)
            {
                return false;
            }
            distance = -b - Mathf.Sqrt(discriminant);
            return distance <= maxDistance;
        }

        internal static float MaxAbs(float a, float b)
        {
            return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Bounds WorldBounds()
        {
            return Transform(new Bounds(m_Center, m_Size), transform.localToWorldMatrix);
        }

        internal override bool Raycast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            return RaycastLocalBox(ray, new Bounds(m_Center, m_Size), maxDistance, out distance, out normal);
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override bool WorldSphere(out Vector3 center, out float radius)
        {
            var scale = transform.lossyScale;
            center = transform.TransformPoint(m_Center);
            radius = m_Radius * MaxAbs(MaxAbs(scale.x, scale.y), scale.z);
            return true;
        }

        internal override Bounds WorldBounds()
        {
            WorldSphere(out var center, out var radius);
            return new Bounds(center, Vector3.one * (2f * radius));
        }

        internal override bool Raycast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            WorldSphere(out var center, out var radius);
            normal = Vector3.zero;
            if (!RaycastSphere(ray, center, radius, maxDistance, out distance))
            {
                return false;
            }
            normal = (ray.GetPoint(distance) - center).normalized;
            return true;
        }
    }

    /// <summary>A capsule along the local Y axis.</summary>
    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        /// <summary>The world segment between the centres of the two end spheres, and their radius.</summary>
        void WorldSegment(out Vector3 a, out Vector3 b, out float radius)
        {
            var scale = transform.lossyScale;
            radius = m_Radius * MaxAbs(scale.x, scale.z);
            float half = Mathf.Max(m_Height * Mathf.Abs(scale.y) * 0.5f - radius, 0f);
            var center = transform.TransformPoint(m_Center);
            var axis = transform.up;
            a = center + axis * half;
            b = center - axis * half;
        }

        internal override Bounds WorldBounds()
        {
            WorldSegment(out var a, out var b, out var radius);
            var result = new Bounds(a, Vector3.one * (2f * radius));
            result.Encapsulate(new Bounds(b, Vector3.one * (2f * radius)));
            return result;
        }

        internal override bool Raycast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            WorldSegment(out var a, out var b, out var radius);
            distance = 0f;
            normal = Vector3.zero;
            var axis = b - a;
            float length = axis.magnitude;
            var along = length > 0f ? axis / length : Vector3.up;
            // No hit from inside: the origin's distance to the segment is under the radius.
            float s = Mathf.Clamp(Vector3.Dot(ray.origin - a, along), 0f, length);
            if ((ray.origin - (a + along * s)).sqrMagnitude <= radius * radius)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            // The side: the ray against the infinite cylinder, kept where it meets the segment's span.
            var d = ray.direction - along * Vector3.Dot(ray.direction, along);
            var o = (ray.origin - a) - along * Vector3.Dot(ray.origin - a, along);
            float qa = d.sqrMagnitude, qb = Vector3.Dot(o, d), qc = o.sqrMagnitude - radius * radius;
            if (qa > 1e-12f && qb * qb - qa * qc >= 0f)
            {
                float t = (-qb - Mathf.Sqrt(qb * qb - qa * qc)) / qa;
                float at = Vector3.Dot(ray.GetPoint(t) - a, along);
                if (t >= 0f && at >= 0f && at <= length)
                {
                    best = t;
                }
            }
            // The caps: the two end spheres.
            foreach (var end in new[] { a, b })
            {
                if (RaycastSphere(ray, end, radius, float.PositiveInfinity, out var t) && t < best)
                {
                    best = t;
                }
            }
            if (best > maxDistance)
            {
                return false;
            }
            distance = best;
            var point = ray.GetPoint(best);
            var onAxis = a + along * Mathf.Clamp(Vector3.Dot(point - a, along), 0f, length);
            normal = (point - onAxis).normalized;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;
        [SerializeField] bool m_Convex;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        public bool convex
        {
            get { return m_Convex; }
            set { m_Convex = value; }
        }

        /// <summary>Added to an object with a MeshFilter, the collider takes its mesh, as Unity does.</summary>
        void Awake()
        {
            if (m_Mesh == null)
            {
                m_Mesh = GetComponent<MeshFilter>()?.sharedMesh;
            }
        }

        internal override bool HasShape
        {
            get { return m_Mesh != null; }
        }

        internal override Bounds WorldBounds()
        {
            return m_Mesh == null ? base.WorldBounds() : Transform(m_Mesh.bounds, transform.localToWorldMatrix);
        }

        /// <summary>The ray in the mesh's local space against its front faces; the parameter stays the world distance.</summary>
        internal override bool Raycast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            var triangles = m_Mesh.TriangleIndices();
            if (triangles.Length == 0)
            {
                return RaycastLocalBox(ray, m_Mesh.bounds, maxDistance, out distance, out normal);
            }
            var toLocal = transform.worldToLocalMatrix;
            var origin = toLocal.MultiplyPoint3x4(ray.origin);
            var direction = toLocal.MultiplyVector(ray.direction);
            var vertices = m_Mesh.VertexArray();
            float best = maxDistance;
            var bestNormal = Vector3.zero;
            bool found = false;
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                var v0 = vertices[triangles[i]];
                var e1 = vertices[triangles[i + 1]] - v0;
                var e2 = vertices[triangles[i + 2]] - v0;
                var face = Vector3.Cross(e1, e2);
                if (Vector3.Dot(face, direction) >= 0f)
                {
                    continue;
                }
                var p = Vector3.Cross(direction, e2);
                float det = Vector3.Dot(e1, p);
                var s = origin - v0;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0f || u > 1f)
                {
                    continue;
                }
                var q = Vector3.Cross(s, e1);
                float v = Vector3.Dot(direction, q) / det;
                float t = Vector3.Dot(e2, q) / det;
                if (v >= 0f && u + v <= 1f && t >= 0f && t <= best)
                {
                    best = t;
                    bestNormal = face;
                    found = true;
                }
            }
            if (!found)
            {
                return false;
            }
            distance = best;
            normal = WorldNormal(bestNormal);
            return true;
        }
    }
}
