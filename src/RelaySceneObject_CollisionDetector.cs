/*
 * Scene object for a collision detector that also stores its radius and the IDs of the scene
 * objects attached to it. Both are added to Data and to the Dirty check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RelaySceneObject_CollisionDetector : RelaySceneObject
{
    public List<string> attached = new List<string>();

    public float radius;

    public override string GetPrefabPath()
    {
        return "RelaySceneCollisionDetector";
    }

    public override bool Dirty
    {
        get
        {
            if (base.Dirty)
                return true;

            CollisionDetector collisionDetector = Mono.GetComponentInChildren<CollisionDetector>();
            // Radii are compared with SharedMethods.AlmostEquals and a 0.01 tolerance rather than
            // exactly.
            if (!SharedMethods.AlmostEquals(collisionDetector.Radius, radius, 0.01f))
            {
                return true;
            }

            // Counts are compared first. The loop then checks that each live attachment's ID is
            // stored, which together catch additions, removals and swapped objects.
            if (attached.Count != collisionDetector.attachedObjects.Count)
            {
                return true;
            }

            foreach (CollisionDetection collisionDetection in collisionDetector.attachedObjects)
            {
                if (!attached.Contains(collisionDetection.GetComponent<RelaySceneObjectMono>().sceneObject.ID))
                {
                    return true;
                }
            }

            return false;
        }
    }

    public override Hashtable Data
    {
        get
        {
            Hashtable data = base.Data;
            data["radius"] = radius;
            data["attached"] = attached.ToArray();
            return data;
        }
        set
        {
            base.Data = value;

            // The radius must be stored as a boxed float for this unboxing cast to succeed.
            radius = (float)value["radius"];
            attached = new List<string>((string[])value["attached"]);
        }
    }
}
