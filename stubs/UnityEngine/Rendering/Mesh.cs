// Stand-in for UnityEngine.Mesh, MeshFilter and CombineInstance (Unity engine stand-in, see
// README.md). A mesh keeps its vertices, normals, uvs and sub-meshes of triangles; MeshFilter.mesh
// gives the filter its own copy of a shared mesh once, as Unity does. A mesh's arrays are replaced,
// never changed in place, so copies may share them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        List<int[]> subMeshes = new List<int[]>();
        Bounds m_Bounds;

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                m_Vertices = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UV.Clone(); }
            set { m_UV = (Vector2[])value.Clone(); }
        }

        /// <summary>All sub-meshes' triangles; setting them makes one sub-mesh.</summary>
        public int[] triangles
        {
            get { return TriangleIndices(); }
            set
            {
                subMeshes = new List<int[]> { (int[])value.Clone() };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
        }

        public Bounds bounds
        {
            get { return m_Bounds; }
        }

        internal Vector3[] VertexArray()
        {
            return m_Vertices;
        }

        internal int[] TriangleIndices()
        {
            return subMeshes.SelectMany(s => s).ToArray();
        }

        public void RecalculateBounds()
        {
            m_Bounds = m_Vertices.Length == 0 ? default : new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices)
            {
                m_Bounds.Encapsulate(v);
            }
        }

        /// <summary>Each vertex's normal is the sum of its triangles' (area-weighted) face normals, normalised.</summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[m_Vertices.Length];
            var t = TriangleIndices();
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                var face = Vector3.Cross(m_Vertices[t[i + 1]] - m_Vertices[t[i]], m_Vertices[t[i + 2]] - m_Vertices[t[i]]);
                sums[t[i]] += face;
                sums[t[i + 1]] += face;
                sums[t[i + 2]] += face;
            }
            m_Normals = sums.Select(n => n.normalized).ToArray();
        }

        /// <summary>
        /// Replaces this mesh with the given ones: each instance adds its mesh's vertices (moved by its
        /// matrix when useMatrices) and the triangles of its sub-mesh, into one sub-mesh or one each.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var parts = new List<int[]>();
            foreach (var instance in combine.Where(c => c.mesh != null))
            {
                var mesh = instance.mesh;
                int first = vertices.Count;
                var matrix = useMatrices ? instance.transform : Matrix4x4.identity;
                var normalMatrix = matrix.inverse.transpose;
                vertices.AddRange(mesh.m_Vertices.Select(v => matrix.MultiplyPoint3x4(v)));
                normals.AddRange(mesh.m_Normals.Select(n => normalMatrix.MultiplyVector(n).normalized));
                uvs.AddRange(mesh.m_UV);
                var part = instance.subMeshIndex < mesh.subMeshes.Count ? mesh.subMeshes[instance.subMeshIndex] : new int[0];
                parts.Add(part.Select(i => i + first).ToArray());
            }
            m_Vertices = vertices.ToArray();
            m_Normals = normals.Count == vertices.Count ? normals.ToArray() : new Vector3[0];
            m_UV = uvs.Count == vertices.Count ? uvs.ToArray() : new Vector2[0];
            subMeshes = mergeSubMeshes ? new List<int[]> { parts.SelectMany(p => p).ToArray() } : parts;
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        /// <summary>The copy this filter made or was given through mesh; clones share the mesh and copy it again.</summary>
        Mesh own;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        /// <summary>The filter's own mesh: a copy of the shared one made on first use, or a new empty mesh when there is none.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = own = new Mesh();
                }
                else if (!ReferenceEquals(m_Mesh, own))
                {
                    var copy = (Mesh)m_Mesh.CloneAsset();
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = own = copy;
                }
                return m_Mesh;
            }
            set { m_Mesh = own = value; }
        }
    }
}
