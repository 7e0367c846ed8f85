/*
 * Save record for a placed model: its object ID and local pose, plus the model ID passed in.
 */
using System;
using UnityEngine;

[Serializable]
public class ModelObjectSave {
    public ObjectData data;
    public int mID;
    public ModelObjectSave(int id, int model, Transform transform) {
        this.data = new ObjectData(id, transform);
        this.mID = model;
    }
}
