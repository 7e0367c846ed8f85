using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

#region Global Save Data Structures
[System.Serializable]
public class SceneInfo
{
    public string version;
    public string name;
    public string timestamp;
    public string modelTimestamp;
}
[System.Serializable]
public class SceneSave
{
    public string version;          //what is my project's version?
    public string name;
    public string timestamp;        //when was this file created?
    public string modelTimestamp;   //when was the path to these models created?(how recent are they?)
    public List<ModelSave> savedModels;                     //what are the data assets required to load the correct assets for Model objects?
    //this list might not be necessary if models keep track of their own IDs
    public List<SerializableObjectSaveIndex> objectSaveIndexes; //what are the indexes for objects that should be in the scene
    public ObjectSaves objectSaves;                         //a series of lists. Should each object save a single save? ONE single object save info or all of the scene objects?

    public SceneInfo GetSceneInfo()
    {
        return new SceneInfo() { version = version, name = name, timestamp = timestamp, modelTimestamp = modelTimestamp };
    }
}
[System.Serializable]
public class SerializableObjectSaveIndex
{
    public NetworkObjectType objectType;
    public int saveInd;

    public SerializableObjectSaveIndex(NetworkObjectType type, int id)
    {
        objectType = type;
        saveInd = id;
    }
}
[System.Serializable]
public class ObjectSaves
{
    public List<ModelObjectSave> modelObjects;
    public List<AssemblySave> assemblyObjects;
    public List<DroneSave> droneObjects;

    public ObjectSaves()
    {
        modelObjects = new List<ModelObjectSave>();
        assemblyObjects = new List<AssemblySave>();
        droneObjects = new List<DroneSave>();
    }
    //returns the index of the save file in the saves list
    public SerializableObjectSaveIndex AddObjectSave(NetworkObject obj)
    {
        if(obj == null)
        {
            return null;
        }
        try
        {
            switch (obj.objectType)
            {
                case NetworkObjectType.Assembly:
                    ObjectAssembly parentAssembly = obj.assembly;
                    List<int> containedObjects = new List<int>();
                    foreach(KeyValuePair<int,Transform> kv in parentAssembly.ContainedObjects)
                    {
                        int id = kv.Key;
                        if (!containedObjects.Contains(id))
                        {
                            containedObjects.Add(id);
                        }
                    }
                    AssemblySave assemblySave = new AssemblySave(obj.objectID, null, containedObjects, parentAssembly.transform);
                    assemblyObjects.Add(assemblySave);
                    int assemblyIndex = assemblyObjects.IndexOf(assemblySave);
                    return new SerializableObjectSaveIndex(obj.objectType, assemblyIndex);
                case NetworkObjectType.Drone:
                    NetworkDrone drone = (NetworkDrone)obj;
                    DroneSave droneSave = new DroneSave(drone.objectID, drone.transform);
                    droneObjects.Add(droneSave);
                    int droneIndex = droneObjects.IndexOf(droneSave);
                    return new SerializableObjectSaveIndex(obj.objectType, droneIndex);
                case NetworkObjectType.Model:
                    NetworkObjectModel model = (NetworkObjectModel)obj;
                    ModelObjectSave modelObjectSave = new ModelObjectSave(model.objectID, model.mID, model.transform);
                    modelObjects.Add(modelObjectSave);
                    int modelIndex = modelObjects.IndexOf(modelObjectSave);
                    return new SerializableObjectSaveIndex(obj.objectType, modelIndex);
            }
        }
        catch(Exception e)
        {
            Debug.LogError(e);
            return null;
        }
        
        return null;
    }
    public object GetObjectSave(SerializableObjectSaveIndex index)
    {
        try
        {
            switch (index.objectType)
            {
                case NetworkObjectType.Assembly:
                    return assemblyObjects[index.saveInd];
                case NetworkObjectType.Drone:
                    return droneObjects[index.saveInd];
                case NetworkObjectType.Model:
                    return modelObjects[index.saveInd];
                default:
                    return null;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return null;
        }
    }

}
#endregion
