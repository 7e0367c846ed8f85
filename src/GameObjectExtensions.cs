/*
 * The project's GameObject extensions: the world-space bounds of the meshes under an object, and
 * switching the materials under an object between the Standard shader's opaque and transparent
 * (fade) rendering modes, as a player avatar does when its status changes.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>The world-space bounds of every mesh under the object, grown by padding on each side; false when it holds no mesh.</summary>
    public static bool GetMeshFilterBounds(this GameObject gameObject, out Bounds bounds, float padding)
    {
        bool found = false;
        bounds = new Bounds(gameObject.transform.position, Vector3.zero);
        foreach (MeshFilter meshFilter in gameObject.GetComponentsInChildren<MeshFilter>())
        {
            Mesh mesh = meshFilter.sharedMesh;
            if (mesh == null)
            {
                continue;
            }
            Bounds local = mesh.bounds;
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 point = local.center + Vector3.Scale(local.extents, new Vector3((corner & 1) == 0 ? -1 : 1, (corner & 2) == 0 ? -1 : 1, (corner & 4) == 0 ? -1 : 1));
                point = meshFilter.transform.TransformPoint(point);
                if (found)
                {
                    bounds.Encapsulate(point);
                }
                else
                {
                    bounds = new Bounds(point, Vector3.zero);
                    found = true;
                }
            }
        }
        bounds.Expand(padding * 2);
        return found;
    }

    public static void OpaqueToTransparent(this GameObject gameObject)
    {
        SetRenderingMode(gameObject, true);
    }

    public static void TransparentToOpaque(this GameObject gameObject)
    {
        SetRenderingMode(gameObject, false);
    }

    static void SetRenderingMode(GameObject gameObject, bool transparent)
    {
        foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
        {
            foreach (Material material in renderer.materials)
            {
                material.SetFloat("_Mode", transparent ? 2 : 0);
                material.SetInt("_SrcBlend", transparent ? 5 : 1);
                material.SetInt("_DstBlend", transparent ? 10 : 0);
                material.SetInt("_ZWrite", transparent ? 0 : 1);
                if (transparent)
                {
                    material.EnableKeyword("_ALPHABLEND_ON");
                }
                else
                {
                    material.DisableKeyword("_ALPHABLEND_ON");
                }
                material.renderQueue = transparent ? 3000 : -1;
            }
        }
    }
}
