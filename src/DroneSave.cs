/*
 * Save record for a drone, holding its ID and the model transform's local pose.
 */
using System;
using UnityEngine;
[Serializable]
public class DroneSave {
    public ObjectData data;
    public DroneSave(int id, Transform modelTransform) {
        this.data = new ObjectData(id, modelTransform);
    }
}
