/*
 * Outline highlighter that builds combined-mesh copies of the objects to highlight under a
 * container child of the affected object and draws them with one cloned outline material.
 * Initialise loads the material and rebuilds the copies; Highlight sets thickness and colour on
 * the material and shows the container, and Unhighlight hides it. While the container is active,
 * Update compares each source's current mesh filters with those recorded in copiedModels and
 * rebuilds everything when they differ. Copies are tagged as Highlighter player objects, which
 * both the cleanup and the mesh filter search use to skip them.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using VRTK;
using VRTK.Highlighters;

public class OutlineHighlighter : VRTK_BaseHighlighter
{
    [Tooltip("The thickness of the outline effect")]
    public float thickness = 0.1f;
    /// <summary>
    /// Chooses how source meshes are combined; see CreateHighlightModel.
    /// </summary>
    public bool enableSubmeshHighlight = true;
    /// <summary>
    /// Sources to copy; a null or empty array is replaced with this GameObject on reset.
    /// </summary>
    public GameObject[] objectsToHighlight;
    /// <summary>
    /// Subtrees skipped when collecting mesh filters, together with the highlight container.
    /// </summary>
    public GameObject[] objectsToIgnore;

    protected Material stencilOutline;
    protected GameObject highlightModelsContainer;
    protected List<GameObject> highlightModels;
    /// <summary>
    /// Per source, the mesh filters copied at the last build, which Update compares against to
    /// detect changes.
    /// </summary>
    protected Dictionary<GameObject, MeshFilterInfo[]> copiedModels;

    public override void Initialise(Color? color = null, GameObject affectObject = null, Dictionary<string, object> options = null)
    {
        // A null or destroyed affectObject falls back to this GameObject.
        objectToAffect = (affectObject ? affectObject : gameObject);
        usesClonedObject = true;

        // The material is cloned once and kept across resets, so setting its properties leaves the
        // loaded resource untouched.
        if (stencilOutline == null)
        {
            stencilOutline = Instantiate<Material>(Resources.Load("OutlineBasic") as Material);
        }

        // Options are applied before the reset so a customOutlineModels option decides which
        // objects are copied.
        SetOptions(options);
        ResetHighlighter();
    }

    public override void ResetHighlighter()
    {
        // Destroys every Highlighter-tagged object under the affected object, inactive ones
        // included, and then the old container.
        DeleteExistingHighlightModels();
        if (highlightModelsContainer != null)
        {
            Destroy(highlightModelsContainer);
        }

        highlightModelsContainer = new GameObject(objectToAffect.name + "_HighlightModels");
        highlightModelsContainer.transform.parent = objectToAffect.transform;
        TransformHelpers.ResetLocal(highlightModelsContainer.transform);

        highlightModels = new List<GameObject>();
        copiedModels = new Dictionary<GameObject, MeshFilterInfo[]>();

        if (objectsToHighlight == null || objectsToHighlight.Length == 0)
        {
            // Defaults to this GameObject, not to objectToAffect.
            objectsToHighlight = new[] { gameObject };
        }

        for (int t = 0; t < objectsToHighlight.Length; t++)
        {
            // A null entry adds null to highlightModels.
            highlightModels.Add(CreateHighlightModel(objectsToHighlight[t]));
        }
    }

    public override void Highlight(Color? color, float duration = 0f)
    {
        // Does nothing until models have been built and the material loaded.
        if (highlightModels != null && highlightModels.Count > 0 && stencilOutline != null)
        {
            stencilOutline.SetFloat("_Thickness", thickness);
            stencilOutline.SetColor("_OutlineColor", color.Value);
            if (highlightModelsContainer != null)
            {
                highlightModelsContainer.SetActive(true);

                // Every renderer under the container, inactive ones included, gets the shared
                // outline material in each slot, so all copies follow its thickness and colour.
                Renderer[] renderers = highlightModelsContainer.GetComponentsInChildren<Renderer>(true);
                foreach (var renderer in renderers)
                {
                    Material[] materials = renderer.sharedMaterials;
                    for (int i = 0; i < materials.Length; i++)
                        materials[i] = stencilOutline;
                    renderer.sharedMaterials = materials;
                }
            }
        }
    }

    public override void Unhighlight(Color? color = null, float duration = 0f)
    {
        if (objectToAffect == null)
        {
            return;
        }

        if (highlightModelsContainer != null)
        {
            highlightModelsContainer.SetActive(false);
        }
    }

    protected virtual void OnDestroy()
    {
        Destroy(highlightModelsContainer);
        Destroy(stencilOutline);
    }

    protected virtual void Update()
    {
        // Checked only while the container is active in the hierarchy, so hidden highlights are
        // not rebuilt until shown.
        if (highlightModelsContainer != null && highlightModelsContainer.activeInHierarchy && ObjectsToHighlightHaveChanged())
        {
            ResetHighlighter();
        }
    }

    /// <summary>
    /// True when a source has no record, its filter count changed, or a current filter is missing
    /// from the record. Example: a source recorded with filters A and B that now has A and C keeps
    /// the count of two, but C is not found, so the whole set is rebuilt.
    /// </summary>
    protected virtual bool ObjectsToHighlightHaveChanged()
    {
        foreach (GameObject objToHighlight in objectsToHighlight)
        {
            if (!copiedModels.ContainsKey(objToHighlight))
            {
                return true;
            }

            MeshFilterInfo[] oldFilters = copiedModels[objToHighlight];
            MeshFilter[] newFilters = GetMeshFiltersInChildren(objToHighlight);
            if (newFilters.Length != oldFilters.Length)
            {
                return true;
            }

            foreach (MeshFilter newFilter in newFilters)
            {
                // Contains compares the struct by its wrapped filter, so a fresh wrapper matches a
                // recorded one.
                if (!copiedModels[objToHighlight].Contains(new MeshFilterInfo(newFilter)))
                {
                    return true;
                }
            }
        }
        return false;
    }

    protected virtual void SetOptions(Dictionary<string, object> options = null)
    {
        // Only a positive value replaces thickness; otherwise the inspector value stays.
        float defaultThickness = GetOption<float>(options, "thickness");
        if (defaultThickness > 0f)
        {
            thickness = defaultThickness;
        }

        // A non-null customOutlineModels array replaces objectsToHighlight.
        GameObject[] customOutlineModels = GetOption<GameObject[]>(options, "customOutlineModels");
        if (customOutlineModels != null)
        {
            objectsToHighlight = customOutlineModels;
        }
    }

 

    protected virtual void DeleteExistingHighlightModels()
    {
        // Includes inactive children.
        VRTK_PlayerObject[] playerObjects = objectToAffect.GetComponentsInChildren<VRTK_PlayerObject>(true);
        for (int i = 0; i < playerObjects.Length; i++)
        {
            if (playerObjects[i].objectType == VRTK_PlayerObject.ObjectTypes.Highlighter)
            {
                Destroy(playerObjects[i].gameObject);
            }
        }
    }

    protected virtual GameObject CreateHighlightModel(GameObject objectToHighlight)
    {
        if (objectToHighlight == null)
        {
            return null;
        }

        GameObject highlightModel = new GameObject(objectToHighlight.name + "_HighlightModel");
        VRTK_PlayerObject.SetPlayerObject(highlightModel, VRTK_PlayerObject.ObjectTypes.Highlighter);
        TransformHelpers.CopyGlobalTransform(highlightModel.transform, objectToHighlight.transform);
        highlightModel.transform.parent = highlightModelsContainer.transform;

        MeshFilter highlightFilter = highlightModel.AddComponent<MeshFilter>();
        MeshRenderer highlightRenderer = highlightModel.AddComponent<MeshRenderer>();

        MeshFilter[] objectToHighlightMeshFilters = GetMeshFiltersInChildren(objectToHighlight);
        // Stores an array sized to the filters found, which the loop fills in order.
        SharedMethods.AddDictionaryValue(copiedModels, objectToHighlight, new MeshFilterInfo[objectToHighlightMeshFilters.Length], true);
        List<CombineInstance> combine = new List<CombineInstance>();
        for (int i = 0; i < objectToHighlightMeshFilters.Length; i++)
        {
            MeshFilter objectToHighlightMeshFilter = objectToHighlightMeshFilters[i];
            copiedModels[objectToHighlight][i] = new MeshFilterInfo(objectToHighlightMeshFilter);
            // When true every submesh of each mesh is added and CombineMeshes merges them into one
            // submesh; when false only each mesh's first submesh is added and each stays a
            // separate submesh. Example: two filters with three submeshes each give six instances
            // and one submesh, or two instances and two submeshes.
            if (enableSubmeshHighlight)
            {
                for (int j = 0; j < objectToHighlightMeshFilter.mesh.subMeshCount; j++)
                {
                    CombineInstance combineInstance = new CombineInstance();
                    combineInstance.mesh = objectToHighlightMeshFilter.mesh;
                    combineInstance.subMeshIndex = j;
                    // Expresses each mesh in the source object's local space, so the combined mesh
                    // keeps the filters' positions relative to the source.
                    combineInstance.transform = objectToHighlight.transform.worldToLocalMatrix * objectToHighlightMeshFilter.transform.localToWorldMatrix;
                    combine.Add(combineInstance);
                }
            }
            else
            {
                CombineInstance combineInstance = new CombineInstance();
                combineInstance.mesh = objectToHighlightMeshFilter.mesh;
                combineInstance.transform = objectToHighlight.transform.worldToLocalMatrix * objectToHighlightMeshFilter.transform.localToWorldMatrix;
                combine.Add(combineInstance);
            }
        }
        // A new mesh is made on every build; the combine flag is the merge setting described
        // above.
        highlightFilter.mesh = new Mesh();
        highlightFilter.mesh.CombineMeshes(combine.ToArray(), enableSubmeshHighlight);

        highlightRenderer.material = stencilOutline;
        // Outline copies cast no shadows.
        highlightRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        highlightModel.SetActive(true);
        return highlightModel;
    }

    protected virtual MeshFilter[] GetMeshFiltersInChildren(GameObject gameObject)
    {
        List<MeshFilter> meshFilters = new List<MeshFilter>();
        // Filters on Highlighter-tagged objects are skipped so copies are never copied again.
        System.Action<GameObject> process = delegate (GameObject g)
        {
            MeshFilter meshFilter = g.GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                VRTK_PlayerObject playerObject = g.GetComponent<VRTK_PlayerObject>();
                if (playerObject != null && playerObject.objectType == VRTK_PlayerObject.ObjectTypes.Highlighter)
                {
                    return;
                }
                meshFilters.Add(meshFilter);
            }
        };
        List<GameObject> headsToIgnore = new List<GameObject>();
        // The container is always ignored so existing copies are not collected as sources.
        headsToIgnore.Add(highlightModelsContainer);
        if (objectsToIgnore != null)
        {
            headsToIgnore.AddRange(objectsToIgnore);
        }
        SharedMethods.RunOnChildrenRecursive(gameObject, process, headsToIgnore);
        return meshFilters.ToArray();
    }
}
