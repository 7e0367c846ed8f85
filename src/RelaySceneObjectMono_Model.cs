/*
 * Loads a visual model into a scene object once the network project is available. Reading the
 * record restarts a coroutine that waits for the project, then instantiates the named loaded model
 * as a child, adds mesh colliders and tags the hierarchy for teleporting. The model is created
 * only once per component, so later reads update the transform and parent but not the model.
 */
using UnityEngine;
using System.Linq;
using System.Collections;

public class RelaySceneObjectMono_Model : RelaySceneObjectMono
{
    /// <summary>
    /// Separate from the base class's private coroutine field, so model loading and network
    /// initialization can wait side by side.
    /// </summary>
    private Coroutine initializeCoroutine;
    private GameObject model;

    public override void ReadFromSceneObject()
    {
        base.ReadFromSceneObject();
        GetModel();
    }

    #region Model

    public virtual void GetModel()
    {
        if(initializeCoroutine != null)
        {
            StopCoroutine(initializeCoroutine);
        }
        initializeCoroutine = StartCoroutine(CopyModelAfterProjectToLoad());
    }

    protected virtual IEnumerator CopyModelAfterProjectToLoad()
    {
        while(!RelayWorkspaceUIManager.instance.NetworkProjectIsLoaded)
        {
            yield return null;
        }

        CopyModel();
    }

    protected virtual void CopyModel()
    {
        var so = GetSceneObject<RelaySceneObject_Model>();
        var loadedModel = RelaySceneManager.instance.GetLoadedModel(so.modelName);
        // A missing model is only logged and nothing retries, so the object stays empty until
        // ReadFromSceneObject runs again.
        if(loadedModel == null || loadedModel.GameObject == null)
        {
            Debug.LogError("Model Not Loaded");
            return;
        }
        // Guards against duplicate copies when the record is read repeatedly, for example on every
        // network update.
        if(model != null)
        {
            return;
        }

        model = Instantiate(loadedModel.GameObject, transform);
        model.SetActive(true);
        model.GetComponent<RelayModelMono>().Initialize(loadedModel);

        CreateMeshColliders(model);

        EnableTeleport();
    }

    protected void CreateCollidersWithSharedMethods(GameObject model)
    {
        SharedMethods.CreateColliders(model);
    }

    protected void CreateModelColliders2(GameObject model)
    {

    }

    protected void CreateMeshColliders(GameObject model)
    {
        var mfs = model.GetComponentsInChildren<MeshFilter>();
        foreach(var mf in mfs)
        {
            // In Unity, reading MeshFilter.mesh gives the filter its own mesh instance, and a
            // MeshCollider added to the same GameObject picks up that filter's mesh by default.
            if(mf.mesh != null)
            {
                mf.gameObject.AddComponent<MeshCollider>();
            }
        }
    }

    protected void CreateCombinedMeshCollider(GameObject model)
    {
        bool combineSubMeshes = true;
        System.Collections.Generic.List<CombineInstance> combine = new System.Collections.Generic.List<CombineInstance>();

        foreach(var mf in model.GetComponentsInChildren<MeshFilter>())
        {
            if(combineSubMeshes)
            {
                for(int submesh = 0; submesh < mf.mesh.subMeshCount; submesh++)
                {
                    var ci = new CombineInstance();
                    ci.mesh = mf.mesh;
                    ci.subMeshIndex = submesh;
                    // Maps the child's local vertices into this object's local space; e.g. a child
                    // at world (2,0,0) under this object at (1,0,0), both unrotated and unscaled,
                    // ends up offset by (1,0,0).
                    ci.transform = transform.worldToLocalMatrix * mf.transform.localToWorldMatrix;
                    combine.Add(ci);
                }
            }
            else
            {
                var ci = new CombineInstance();
                ci.mesh = mf.mesh;
                ci.transform = transform.worldToLocalMatrix * mf.transform.localToWorldMatrix;
                combine.Add(ci);
            }
        }

        foreach(var skinnedMeshRenderer in model.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            if(combineSubMeshes)
            {
                for(int submesh = 0; submesh < skinnedMeshRenderer.sharedMesh.subMeshCount; submesh++)
                {
                    var ci = new CombineInstance();
                    ci.mesh = skinnedMeshRenderer.sharedMesh;
                    ci.subMeshIndex = submesh;
                    ci.transform = transform.worldToLocalMatrix * skinnedMeshRenderer.transform.localToWorldMatrix;
                    combine.Add(ci);
                }
            }
            else
            {
                var ci = new CombineInstance();
                ci.mesh = skinnedMeshRenderer.sharedMesh;
                ci.transform = transform.worldToLocalMatrix * skinnedMeshRenderer.transform.localToWorldMatrix;
                combine.Add(ci);
            }
        }

        // The single combined collider sits on this GameObject, which is why every instance was
        // transformed into its local space.
        MeshCollider mc = gameObject.AddComponent<MeshCollider>();

        Mesh mesh = new Mesh();
        {
            mesh.CombineMeshes(combine.ToArray(), combineSubMeshes, true);
            mc.sharedMesh = mesh;
        }
    }

    protected virtual void EnableTeleport()
    {
        SharedMethods.RunOnChildrenRecursive(gameObject, (g) =>
        {
            g.tag = "TeleportEnabled";
        });
    }
    #endregion Model
}
