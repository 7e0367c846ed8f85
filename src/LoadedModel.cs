/*
 * Pairs a loaded model's GameObject with the folder it came from.
 */
using System;
using UnityEngine;

[Serializable]
public class LoadedModel {
    public GameObject loadedObject;
    public string modelFolder;

    public LoadedModel(GameObject obj, string fold) {
        loadedObject = obj;
        modelFolder = fold;
    }
}
