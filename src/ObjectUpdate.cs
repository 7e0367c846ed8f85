using System;
using UnityEngine;

[System.Serializable]
public class ObjectUpdate
{
    public int hID;                     //holderID: ID of the player who is holding the object.Local Object if this is its player
    public int oID;                     //objectID: ID of the object model information
    public int pID;                     //ownerID: ID of the controlled object: object being moved by this player. -1 if this is the host local object
    public SerializableVector3 pos;     //position
    public SerializableQuaternion rot;  //rotation
    public SerializableVector3 sca;     //scale

    public ObjectUpdate()
    {
        oID = -1;
        pID = -1;
        pos = new SerializableVector3(0, 0, 0);
        rot = new SerializableQuaternion(0, 0, 0, 0);
        sca = new SerializableVector3(0, 0, 0);
    }
    public void UpdateFromTransform(Transform transform)
    {
        if(transform == null)
        {
            return;
        }

        pos = new SerializableVector3(transform.localPosition);
        rot = new SerializableQuaternion(transform.localRotation);
        sca = new SerializableVector3(transform.localScale);
    }
}
