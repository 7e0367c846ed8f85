using System.Collections.Generic;
using UnityEngine;

public class ObjectAssembly : MonoBehaviour
{
    [Header("FOR TESTING")]
    public bool initializeOnAwake = false;
    public GameObject testObject;

    [Header("Assembly Info")]
    [Tooltip("This Assemblies ID")]
    public int assemblyID;
    [Tooltip("The objects or assemblies contained within this Assembly")]
    public List<Transform> containedObjects = new List<Transform>();
    public Dictionary<int, Transform> ContainedObjects = new Dictionary<int, Transform>();
    [Tooltip("If true, this assembly can only contain one object")]
    public bool isBaseAssembly = false;
    protected Renderer[] heldRenderers;
    public List<Material[]> defaultMaterials = new List<Material[]>();
    protected List<Material[]> materialsSelected = new List<Material[]>();
    protected Material transparentMaterial;
    protected NetworkManager_OLD networkManager;
    protected int localPlayer;
    protected int ownerPlayer;
    protected bool owned = false;
    protected Vector3 networkPosition;
    protected Vector3 networkRotation;
    protected Vector3 networkScale;
    protected TransformableObject transformable;
    public bool editingPivot = false;

    protected virtual void Start()
    {
        networkManager = NetworkManager_OLD.instance;

        if (networkManager != null && networkManager.playerID != -1)
        {
            localPlayer = networkManager.playerID;
        }
        else
        {
            localPlayer = 0;
        }

        transparentMaterial = new Material((Material)Resources.Load("Materials/Material_ObjectModel_Transparent"));

        //If attached to a prefab, this can be used to automatically initialize the contained prefab
        if (initializeOnAwake)
        {
            GameObject t = Instantiate(testObject);
            Initialize(t, true);
        }
    }

    /// <summary>
    /// Function called By a networkManager or by code when making a new assembly with a single known root (e.g., when a player spawns another model)
    /// </summary>
    /// <param name="_containedObject">The object to include in the assembly</param>
    /// <param name="makeInteractable">Set this bool to true in order to activate custom interation</param>
    public virtual void Initialize(GameObject _containedObject, bool makeInteractable = true)
    {
        NetworkObject no = _containedObject.GetComponent<NetworkObject>();
        if (no != null)
        {
            isBaseAssembly = no.objectType == NetworkObjectType.Model;
        }

        AddObjectToAssembly(_containedObject);
        if (makeInteractable)
            ActivateInteraction();

        if (isBaseAssembly)
            SaveDefaultColors();
    }

    /// <summary>
    /// Function called By a networkManager or by code when making a new assembly with multiple known roots (e.g. an assembly for a new object combination)
    /// </summary>
    /// <param name="_containedObjects">List of objects to include in the assembly</param>
    public virtual void Initialize(List<GameObject> _containedObjects, bool makeInteractable = true)
    {
        isBaseAssembly = false;
        foreach (GameObject g in _containedObjects)
        {
            AddObjectToAssembly(g);
        }
        if (makeInteractable)
            ActivateInteraction();
    }

    public void AssignIDs(int _playerID, int _objectID)
    {
        localPlayer = _playerID;
        assemblyID = _objectID;
    }

    //Apply the interaction borders and send a message to the NetworkManager that this object has been activated
    protected virtual void OnTransformableSelected(object sender, TransformableObjectEventArgs e)
    {
        SetObjectOwner(localPlayer);
    }

    //Remove the interaction borders and send a message to that the Network Manager that this object has been deactivated.
    protected virtual void OnTransformableUnselected(object sender, TransformableObjectEventArgs e)
    {
        SetObjectOwner();
    }

    /// <summary>
    /// Function to assign an owner to the assembly.
    /// Any changes to the assembly must be made by this player.
    /// NOTE: This should NOT be called directly from your code, unless your trying to change a networked assembly's state.
    /// </summary>
    /// <param name="owner">The PlayerID of the owner. Default, sets the owner to no owner</param>
    /// <param name="networkOverride">When true, the assembly will not broadcast its change to the NetworkManager</param>
    public void SetObjectOwner(int owner = -1, bool networkOverride = false)
    {
        Color networkColor = Color.clear;
        
        if (networkOverride)
        {
            if (ownerPlayer == localPlayer && owner != localPlayer)
            {
                if(networkManager != null)
                    networkManager.ObjectDropped(this.gameObject, false);
            }
        }


        if (owner == -1)
        {
            owned = false;  
            if (ownerPlayer == localPlayer)
            {
                if (!networkOverride)
                {
                    if (networkManager != null)
                        networkManager.ObjectDropped(this.gameObject, true);
                }
            }
            else
            {
                if (networkOverride && transformable == null)
                {
                    ActivateInteraction();
                }
            }

            editingPivot = false;
        }
        else
        {
            owned = true;
            if (networkManager != null)
                networkColor = networkManager.GetPlayerColor(owner);
            
            if (networkColor == Color.clear)
                networkColor = Color.red;

            networkColor.a = .5f;

            if (owner == localPlayer && !networkOverride)
            {
                if (networkManager != null)
                    networkManager.ObjectGrabbed(this.gameObject);
            }
            else
            {
                if (transformable != null)
                {
                    DeactivateInteraction();
                }
            }


        }


        ownerPlayer = owner;

        if (networkColor != Color.clear)
        {
            SetAssemblyColor(networkColor);
        }
        else
        {
            SetAssemblyColor( Color.clear);
        }
    }

    protected virtual void SaveDefaultColors()
    {
        heldRenderers = this.GetComponentsInChildren<Renderer>();

        for (int i = 0; i < heldRenderers.Length; i++)
        {
            Material[] tempMat = heldRenderers[i].materials;
            defaultMaterials.Add(tempMat);

            Material[] tempMat2 = new Material[tempMat.Length];
            for (int j = 0; j < tempMat.Length; j++)
            {
                tempMat2[j] = transparentMaterial;
            }
            materialsSelected.Add(tempMat2);
        }

        for (int i = 0; i < heldRenderers.Length; i++)
        {
            heldRenderers[i].materials = defaultMaterials[i];
        }
    }

    /// <summary>
    /// Function to change the selected color of the assembly. To disable color, set color to Clear
    /// </summary>
    /// <param name="c">color to set</param>
    public virtual void SetAssemblyColor(Color c)
    {
        if (!isBaseAssembly)
        {
            ObjectAssembly[] rO = this.GetComponentsInChildren<ObjectAssembly>();
            foreach (ObjectAssembly o in rO)
            {
                if (o != this)
                    o.SetAssemblyColor(c);
            }

            return;
        }
        else
        {
            List<Material[]> listToSet = materialsSelected;
            if (c != Color.clear)
            {
                for (int i = 0; i < listToSet.Count; i++)
                {
                    for (int j = 0; j < listToSet[i].Length; j++)
                    {
                        listToSet[i][j] = transparentMaterial;
                        listToSet[i][j].color = c;
                    }
                }
            }
            else
            {
                listToSet = defaultMaterials;
            }


            for (int i = 0; i < heldRenderers.Length; i++)
            {
                heldRenderers[i].materials = listToSet[i];
            }
        }
    }


    /// <summary>
    /// Tell the object what to do when a message update has been received
    /// Note the object will not set itself as owned if the mesage was sent by this player.
    /// </summary>
    /// <param name="assemblyUpdate">the update holding the sending player, position, rotation and scale of the object</param>
    /// <param name="serverOverride">when true, the transform is applied immediately</param>
    public void UpdateAssembly(AssemblyUpdate assemblyUpdate, bool serverOverride = false)
    {

        SetObjectOwner(assemblyUpdate.hID, true);
        UpdateObjectTransform(assemblyUpdate.pos.toVector3(), assemblyUpdate.rot.toQuaternion().eulerAngles, assemblyUpdate.sca.toVector3(), serverOverride);
    }

    public void UpdateObjectTransform(Vector3 networkPosition, Vector3 networkRotation, Vector3 networkScale, bool serverOverride = false)
    {
        if (serverOverride)
        {
            this.transform.localPosition = networkPosition;
            this.transform.localRotation = Quaternion.Euler(networkRotation);
            this.transform.localScale = networkScale;
        }

        this.networkPosition = networkPosition;
        this.networkRotation = networkRotation;
        this.networkScale = networkScale;
    }

    private void Update()
    {
        //if the assembly is held by someone else, linearly interpolate its position to the value sent last update
        if (owned && ownerPlayer != localPlayer)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, networkPosition, Time.deltaTime * 10f);
            transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(networkRotation), Time.deltaTime * 10f);
            transform.localScale = Vector3.Lerp(transform.localScale, networkScale, Time.deltaTime * 10f);
        }
    }

    /// <summary>
    /// Function used to Add another object(s) into the same assembly given only a game object's root.
    /// </summary>
    /// <param name="g"></param>
    public virtual void AddObjectToAssembly(GameObject g)
    {
        if (!isBaseAssembly || containedObjects.Count == 0)
        {
            g.transform.parent = this.transform;

            AddContainedObject(g);
        }
    }

    public virtual void ActivateInteraction()
    {
        transformable = this.gameObject.AddComponent<TransformableObject>();
        transformable.TransformableObjectSelected += OnTransformableSelected;
        transformable.TransformableObjectUnselected += OnTransformableUnselected;
    }

    public virtual void DeactivateInteraction()
    {
        Destroy(transformable);
    }

    /// <summary>
    /// Called By AddObjectToAssembly
    /// Used to add a child 
    /// </summary>
    /// <param name="g"></param>
    protected virtual void AddContainedObject(GameObject g)
    {
        VRTK.VRTK_SharedMethods.AddListValue(containedObjects, g.transform);
        int childID = -1;

        NetworkObject no = g.GetComponent<NetworkObject>();
        if (no != null)
        {
            childID = no.objectID;
        }

        if (childID == -1)
            childID = containedObjects.Count + 1;

        VRTK.VRTK_SharedMethods.AddDictionaryValue(ContainedObjects, childID, g.transform);
    }

    /// <summary>
    /// Used to remove a child
    /// </summary>
    /// <param name="g"></param>
    protected virtual void RemoveContainedObject(GameObject g)
    {
    }

    /// <summary>
    /// Function to add the initial listeners to a sub-assembly
    /// </summary>
    public virtual void ActivateSubAssemblyInteraction()
    {

    }

    /// <summary>
    /// Function to remove the initial listeners from a sub-assembly
    /// </summary>
    public virtual void DeactivateSubAssemblyInteraction()
    {

    }
}
