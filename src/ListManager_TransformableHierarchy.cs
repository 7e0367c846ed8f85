/*
 * Lists the children of one transformable object. Assigning TransformableObject stores the object
 * and rebuilds the items at once through UpdateItems.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListManager_TransformableHierarchy : ListManager
{

    private TransformableObject transformableObject;
    public TransformableObject TransformableObject {
        get
        {
            return transformableObject;
        }
        set
        {
            transformableObject = value;
            UpdateItems();
        }
    }

    protected override List<object> GetAllValues()
    {
        List<object> objects = new List<object>();

        // With no object assigned, the list is empty rather than failing; otherwise the children
        // are copied into a new list.
        if (transformableObject != null)
        {
            objects = new List<object>(transformableObject.children);
        }

        return objects;
    }
}
