/*
 * Plain scene object whose only addition is the prefab path used for drones.
 */
using UnityEngine;

[System.Serializable]
public class RelaySceneObject_Drone : RelaySceneObject
{

    public override string GetPrefabPath()
    {
        return "RelaySceneDrone";
    }
}
