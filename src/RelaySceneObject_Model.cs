/*
 * Scene object that places an imported model, identified by modelName, which is written to and
 * read back from Data under the modelName key.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class RelaySceneObject_Model : RelaySceneObject
{
    public string modelName;

    public override string GetPrefabPath()
    {
        return "RelaySceneModel";
    }

    public override Hashtable Data
    {
        get
        {
            Hashtable data = base.Data;
            data["modelName"] = modelName;
            return data;
        }
        set
        {
            base.Data = value;

            modelName = (string)value["modelName"];
        }
    }
}
