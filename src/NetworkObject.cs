using UnityEngine;
using Siccity.GLTFUtility;
using System;

public class NetworkObject : MonoBehaviour
{
    //manager passes each player their network id. NOTE: Each client IS running their own Network Manager
    //All interactions passed from the Manager will have a network id per player
    public int objectID = -1;
    public int holderID = -1;//placed for now. Prefas or types might become necessary.

    Vector3 targetPosition;
    Quaternion targetRotation;

    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;

    // top level properties
    public (string head, string tail) meshString = ("", "");

    //The type of object being networked.
    public NetworkObjectType objectType;
    public ObjectAssembly assembly;

    public bool updateFlag = false;

    #region Editing Object Functions
    //assign both the ID of the object and the ID of the player controlling the object
    public void AssignIDs(int _playerID, int _objectID)
    {
        objectID = _objectID;
        if (assembly != null)
            assembly.AssignIDs(_playerID, _objectID);
    }
    //update this object: set its transform (or its assembly's transform and owner) from the object update
    public void UpdateObject(ObjectUpdate objUpdate)
    {
        switch(this.objectType)
        {
            case NetworkObjectType.Model:
                Transform objTransform = transform;
                Helper.UpdateTransformFromObjectUpdate(ref objTransform, objUpdate);
                break;
            case NetworkObjectType.Assembly:
                assembly.SetObjectOwner(objUpdate.pID, true);//only change the owner if you need to claim it.
                assembly.UpdateObjectTransform(objUpdate.pos.toVector3(), objUpdate.rot.toQuaternion().eulerAngles, objUpdate.sca.toVector3(), false);
                break;
        }
    }

    public void PullChildColliders()
    {
        Collider[] childColliders = GetComponentsInChildren<Collider>();
        foreach (Collider c in childColliders)
        {
            ComponentCopier.AddComponent<Collider>(gameObject, c);
        }
    }
    #endregion
}

public enum NetworkObjectType { Assembly, Drone, Model }
