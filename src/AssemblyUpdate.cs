/*
 * Network message carrying a group's holder, object and parent IDs along with its local position,
 * rotation and scale. Helper.BuildAssemblyUpdate fills it from an ObjectAssembly's transform.
 */
using System;
using UnityEngine;

[Serializable]
public class AssemblyUpdate {
    public int hID;
    public int oID;
    public int pID;
    public SerializableVector3 pos;
    public SerializableQuaternion rot;
    public SerializableVector3 sca;

    /// <summary>
    /// IDs start at -1 and every vector and quaternion component starts at zero until they are set.
    /// </summary>
    public AssemblyUpdate() {
        this.hID = -1;
        this.oID = -1;
        this.pID = -1;
        this.pos = new SerializableVector3(0f, 0f, 0f);
        this.rot = new SerializableQuaternion(0f, 0f, 0f, 0f);
        this.sca = new SerializableVector3(0f, 0f, 0f);
    }

    public void UpdateFromTransform(Transform transform) {
        // A null transform leaves the previous pose values in place.
        if(transform == null) return;
        pos = new SerializableVector3(transform.localPosition);
        rot = new SerializableQuaternion(transform.localRotation);
        sca = new SerializableVector3(transform.localScale);
    }
}
