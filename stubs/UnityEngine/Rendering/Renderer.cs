// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and
// UnityEngine.Rendering.ShadowCastingMode (Unity engine stand-in, see README.md). Nothing is drawn;
// a renderer keeps its materials, property block and shadow settings. Reading material or
// materials gives the renderer its own copies of the shared materials once, as Unity does.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
        [SerializeField] bool m_ReceiveShadows = true;
        /// <summary>The copies this renderer made; a clone shares the materials and copies them again.</summary>
        readonly HashSet<Material> own = new HashSet<Material>(ReferenceEqualityComparer.Instance);
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); }
        }

        /// <summary>The renderer's own copy of its first material.</summary>
        public Material material
        {
            get { return m_Materials.Length > 0 ? Own(0) : null; }
            set { sharedMaterial = value; }
        }

        /// <summary>A new array of the renderer's own copies of its materials.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Own(i);
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Own(int index)
        {
            var shared = m_Materials[index];
            if (shared != null && !own.Contains(shared))
            {
                var copy = new Material(shared) { name = shared.name + " (Instance)" };
                own.Add(copy);
                m_Materials[index] = copy;
            }
            return m_Materials[index];
        }

        public ShadowCastingMode shadowCastingMode
        {
            get { return m_CastShadows; }
            set { m_CastShadows = value; }
        }

        public bool receiveShadows
        {
            get { return m_ReceiveShadows; }
            set { m_ReceiveShadows = value; }
        }

        /// <summary>The world box around what the renderer shows.</summary>
        public Bounds bounds
        {
            get
            {
                var mesh = RenderedMesh();
                return mesh == null ? new Bounds(transform.position, Vector3.zero) : Collider.Transform(mesh.bounds, transform.localToWorldMatrix);
            }
        }

        internal virtual Mesh RenderedMesh()
        {
            return null;
        }

        /// <summary>Fills the given block with a copy of the renderer's values.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.CopyFrom(block);
        }

        /// <summary>Takes a copy of the block's values (none for null).</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block.CopyFrom(properties);
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh RenderedMesh()
        {
            return GetComponent<MeshFilter>()?.sharedMesh;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        internal override Mesh RenderedMesh()
        {
            return m_Mesh;
        }
    }
}
