/*
 * Plain scene object that only supplies the prefab path for transformable objects.
 */
using UnityEngine;
using UnityEngine.Rendering;

[System.Serializable]
public class RelaySceneObject_Transformable : RelaySceneObject
{
    public override string GetPrefabPath()
    {
        return "RelayTransformableObject";
    }
}
