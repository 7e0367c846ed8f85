/*
 * Scene object for a drone viewer that records the ID of the drone it is linked to and carries it
 * in Data under droneID.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class RelaySceneObject_DroneViewer : RelaySceneObject
{
    public string droneID = string.Empty;

    public override string GetPrefabPath()
    {
        return "DroneViewer";
    }

    public override Hashtable Data
    {
        get
        {
            Hashtable data = base.Data;
            data["droneID"] = droneID;
            return data;
        }
        set
        {
            base.Data = value;

            droneID = (string)value["droneID"];
        }
    }
}
