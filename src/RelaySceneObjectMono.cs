/*
 * Binds a networked GameObject to a RelaySceneObject record and keeps the two in step across
 * clients. The owner sends the record's Data, tagged with its type name, as a buffered RPC. Other
 * clients wait for the network project to load, build or update their own record from that data,
 * and apply its name, world transform and parent. Parents travel as scene object IDs and are
 * resolved by polling the current scene until a match appears. Local reparents update the PVLink,
 * and the owner rebroadcasts them.
 */
using BeamNetworking;
using System.Collections;
using UnityEngine;

public class RelaySceneObjectMono : MonoBehaviourBeam
{
    /// <summary>
    /// Record this component mirrors; on a remote client it stays null until the first
    /// RPC_Initialize builds it.
    /// </summary>
    public RelaySceneObject sceneObject;
    public string parentID = string.Empty;

    private PVLink pVLink;
    private Coroutine initializeCoroutine;
    private Coroutine setParentCoroutine;
    private Coroutine setParentAfterProjectLoadCoroutine;

    public virtual T GetSceneObject<T>() where T : RelaySceneObject
    {
        if(!RelaySceneObject.IsNull(sceneObject))
        {
            if(sceneObject is T o) return o;
        }
        return null;
    }

    public virtual void Initialize(RelaySceneObject sceneObject)
    {
        this.sceneObject = sceneObject;
        sceneObject.Mono = this;
        ReadFromSceneObject();
    }

    public virtual void ReadFromSceneObject()
    {
        // Only the owner sends the record; the type name lets receivers build the right
        // RelaySceneObject subclass in Initialize(Hashtable).
        if(beamView.IsMine)
        {
            var data = sceneObject.Data;
            data["type"] = sceneObject.GetType().Name;
            beamView.RPC(nameof(RPC_Initialize), RpcTarget.OthersBuffered, data);
        }

        name = sceneObject.Name;
        sceneObject.stransform.ApplyTo(transform);
        // Unity's parent setter keeps the world pose, so the transform applied above survives the
        // reparent, which may happen frames later through SetParent.
        InternalSetParent(sceneObject.parentID);
    }

    public virtual void WriteToSceneObject()
    {
        sceneObject.stransform.CopyFrom(transform);
        sceneObject.parentID = parentID;
    }

    public virtual void SendNetworkUpdate()
    {
        if(beamView.IsMine)
        {
            var data = sceneObject.Data;
            data["type"] = sceneObject.GetType().Name;
            beamView.RPC(nameof(RPC_Initialize), RpcTarget.OthersBuffered, data);
        }
    }

    /// <summary>
    /// The owner destroys through the network layer; any other client sends RPC_Destroy to the
    /// owner instead.
    /// </summary>
    public virtual void Destroy()
    {
        if(beamView.IsMine)
        {
            BeamNetwork.Destroy(gameObject);
        }
        else
        {
            beamView.RPC(nameof(RPC_Destroy), beamView.Owner);
        }
    }

    #region Unity_Methods
    protected virtual void Awake()
    {
        if(pVLink == null)
        {
            pVLink = gameObject.GetOrAddComponent<PVLink>();
        }
    }

    /// <summary>
    /// Unity calls this when this transform's parent or any ancestor changes, including reparents
    /// made by InternalSetParent; the early return filters out changes that leave the nearest
    /// tracked parent the same.
    /// </summary>
    protected virtual void OnTransformParentChanged()
    {
        var parentID = CurrentParentID();
        if(parentID == this.parentID) return;

        if(!string.IsNullOrEmpty(this.parentID))
        {
            RemoveParentReference(this.parentID);
        }
        AddParentReference(parentID);

        this.parentID = parentID;
        // Remote clients also reach this after their SetParent coroutine runs, but only the owner
        // rebroadcasts, so received parent IDs are not echoed back.
        if(beamView.IsMine)
        {
            beamView.RPC(nameof(RPC_SetParent), RpcTarget.OthersBuffered, parentID);
        }
    }

    protected virtual void OnDestroy()
    {
        RelaySceneManager.instance.DestroySceneObject(sceneObject);
    }

    #endregion Unity_Methods

    #region Object_Parent

    protected virtual string CurrentParentID()
    {
        var id = string.Empty;
        if(transform.parent != null)
        {
            // GetComponentInParent starts at the direct parent and walks upward, so the ID comes
            // from the nearest ancestor carrying this component, skipping plain intermediate
            // transforms.
            var parentSceneObjectMono = transform.parent.GetComponentInParent<RelaySceneObjectMono>();
            if(parentSceneObjectMono != null)
            {
                id = parentSceneObjectMono.sceneObject.ID;
            }
        }
        return id;
    }

    protected virtual void InternalSetParent(string parentID)
    {
        if(parentID == this.parentID) return;
        if(string.IsNullOrEmpty(parentID))
        {
            transform.parent = null;
            return;
        }

        if(setParentCoroutine != null)
        {
            StopCoroutine(setParentCoroutine);
        }
        setParentCoroutine = StartCoroutine(SetParent(parentID));
    }

    protected virtual IEnumerator SetParent(string parentID)
    {
        var newParent = RelaySceneManager.instance.currentScene.GetSceneObjectMono(parentID);
        // Checks once before yielding, so a parent that already exists is applied in the same
        // frame; otherwise it polls every frame with no timeout.
        while(newParent == null)
        {
            newParent = RelaySceneManager.instance.currentScene.GetSceneObjectMono(parentID);
            yield return null;
        }

        transform.parent = newParent.transform;
    }

    protected virtual void AddParentReference(string parentID)
    {
        var parent = RelaySceneManager.instance.currentScene.GetSceneObjectMono(parentID);
        if(parent != null)
        {
            pVLink.AddLinkedObject(parent.gameObject);
        }
    }

    protected virtual void RemoveParentReference(string parentID)
    {
        var parent = RelaySceneManager.instance.currentScene.GetSceneObjectMono(parentID);
        if(parent != null)
        {
            pVLink.RemoveLinkedObject(parent.gameObject);
        }
    }

    #endregion Object_Parent

    #region RPC

    /// <summary>
    /// Restarting the wait means only the latest data is applied once the project has loaded.
    /// </summary>
    [BeamRPC]
    protected virtual void RPC_Initialize(Hashtable data)
    {
        if(initializeCoroutine != null)
        {
            StopCoroutine(initializeCoroutine);
        }
        initializeCoroutine = StartCoroutine(InitializeAfterProjectToLoad(data));
    }

    protected virtual IEnumerator InitializeAfterProjectToLoad(Hashtable data)
    {
        while(!RelayWorkspaceUIManager.instance.NetworkProjectIsLoaded)
        {
            yield return null;
        }

        Initialize(data);
    }

    protected virtual void Initialize(Hashtable data)
    {
        // First update on a remote client builds an instance of the named RelaySceneObject
        // subclass; an unknown, abstract or unrelated type is logged and the data is dropped.
        if(RelaySceneObject.IsNull(sceneObject))
        {
            var type = System.Type.GetType((string)data["type"]);
            if(type == null || type.IsAbstract || !typeof(RelaySceneObject).IsAssignableFrom(type))
            {
                Debug.LogError("Unknown scene object type: " + data["type"]);
                return;
            }
            var so = (RelaySceneObject)System.Activator.CreateInstance(type);
            sceneObject = so;
            so.Mono = this;
        }
        sceneObject.Data = data;
        ReadFromSceneObject();

        // Registration comes after the data is read, so the scene receives a populated record; the
        // check avoids adding it twice on later updates.
        if(!RelaySceneManager.instance.currentScene.ContainsSceneObject(sceneObject))
        {
            RelaySceneManager.instance.currentScene.AddSceneObject(sceneObject);
        }
    }

    [BeamRPC]
    protected virtual void RPC_SetParent(string parentID)
    {
        if(setParentAfterProjectLoadCoroutine != null)
        {
            StopCoroutine(setParentAfterProjectLoadCoroutine);
        }
        setParentAfterProjectLoadCoroutine = StartCoroutine(SetParentAfterProjectToLoad(parentID));
    }

    protected virtual IEnumerator SetParentAfterProjectToLoad(string parentID)
    {
        while(!RelayWorkspaceUIManager.instance.NetworkProjectIsLoaded)
        {
            yield return null;
        }
        InternalSetParent(parentID);
    }

    [BeamRPC]
    protected virtual void RPC_Destroy()
    {
        if(beamView.IsMine)
        {
            BeamNetwork.Destroy(gameObject);
        }
    }

    #endregion RPC
}
