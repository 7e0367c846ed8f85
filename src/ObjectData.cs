/*
 * Snapshot of an object's ID and its transform's local position, rotation and scale, taken once in
 * the constructor. Later changes to the transform are not reflected.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectData {
    public int oID;
    public SerializableVector3 position;
    public SerializableQuaternion rotation;
    public SerializableVector3 scale;

    public ObjectData(int id, Transform transform) {
        this.oID = id;
        position = new SerializableVector3(transform.localPosition);
        rotation = new SerializableQuaternion(transform.localRotation);
        scale = new SerializableVector3(transform.localScale);
    }
}
