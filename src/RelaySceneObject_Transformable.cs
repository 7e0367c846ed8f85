using UnityEngine;
using UnityEngine.Rendering;
using VRTK.SecondaryControllerGrabActions;

[System.Serializable]
public class RelaySceneObject_Transformable : RelaySceneObject
{
    public override string GetPrefabPath()
    {
        return "RelayTransformableObject";
    }
}
