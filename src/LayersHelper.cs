/*
 * Extension methods to snapshot and restore layers across a GameObject hierarchy. A snapshot maps
 * each GameObject to its layer number stored as a LayerMask. The Set methods either assign one
 * layer everywhere or restore layers from such a map, leaving objects missing from it unchanged.
 * The plain variants use GetComponentsInChildren with inactive objects included, which also covers
 * the parent itself. The Recursive variants walk the children by hand, so a stopAt list can skip
 * whole subtrees.
 */
using System.Collections.Generic;
using UnityEngine;

#nullable enable
public static class LayersHelper
{
    /// <summary>
    /// Gets the layers of all the children.
    /// </summary>
    public static Dictionary<GameObject, LayerMask> GetLayers(this GameObject parent)
    {
        Dictionary<GameObject, LayerMask> d = new Dictionary<GameObject, LayerMask>();

        foreach (Transform transform in parent.GetComponentsInChildren<Transform>(true))
        {
            // The cast stores the layer index as the mask's value, not as a bit: layer 8 is stored
            // as 8, not 256. Converting it back to int restores 8.
            d.AddDictionaryValue(transform.gameObject, (LayerMask)transform.gameObject.layer, false);
        }

        return d;
    }

    /// <summary>
    /// Gets the layers of all the parent's children recursively.
    /// </summary>
    public static Dictionary<GameObject, LayerMask>? GetLayersRecursive(this GameObject parent, Dictionary<GameObject, LayerMask>? d = null)
    {
        // Only the top-level call's return value matters; recursive calls fill the same dictionary
        // d.
        if (parent == null) { return null; }
        if (d == null) { d = new Dictionary<GameObject, LayerMask>(); }
        d.AddDictionaryValue(parent, (LayerMask)parent.layer, false);

        Transform thisT = parent.transform;
        for (int i = 0, n = thisT.childCount; i < n; ++i)
        {
            GetLayersRecursive(thisT.GetChild(i).gameObject, d);
        }

        return d;
    }

    public static Dictionary<GameObject, LayerMask>? GetLayersRecursive(this GameObject parent, List<GameObject> stopAt, Dictionary<GameObject, LayerMask>? d = null)
    {
        // A GameObject in stopAt is skipped together with its whole subtree. If the parent itself
        // is listed, the result is null rather than an empty dictionary.
        if (parent == null || stopAt.Contains(parent)) { return null; }
        if (d == null) { d = new Dictionary<GameObject, LayerMask>(); }
        d.AddDictionaryValue(parent, (LayerMask)parent.layer, false);

        Transform thisT = parent.transform;
        for (int i = 0, n = thisT.childCount; i < n; ++i)
        {
            GetLayersRecursive(thisT.GetChild(i).gameObject, stopAt, d);
        }

        return d;
    }


    /// <summary>
    /// Set the layer of the object.
    /// </summary>
    public static void SetLayers(this GameObject parent, int newLayer)
    {
        foreach (Transform transform in parent.GetComponentsInChildren<Transform>(true))
        {
            transform.gameObject.layer = newLayer;
        }
    }
    public static void SetLayers(this GameObject parent, Dictionary<GameObject, LayerMask> newLayers)
    {
        foreach (Transform transform in parent.GetComponentsInChildren<Transform>(true))
        {
            if (newLayers.TryGetValue(transform.gameObject, out LayerMask layer))
            {
                // LayerMask converts implicitly to int, so the stored index is assigned back
                // unchanged.
                transform.gameObject.layer = layer;
            }
        }
    }

    /// <summary>
    /// Set the layer of the object and recursively set the layer for every child.
    /// </summary>
    public static void SetLayersRecursive(this GameObject parent, int newLayer) 
    {
        if (parent == null) { return; }

        // The parent's layer is set before its children's, in depth-first order.
        parent.layer = newLayer;
        Transform thisT = parent.transform;
        for (int i = 0, n = thisT.childCount; i < n; ++i)
        {
            SetLayersRecursive(thisT.GetChild(i).gameObject, newLayer);
        }
    }

    public static void SetLayersRecursive(this GameObject parent, Dictionary<GameObject, LayerMask> newLayers)
    {
        if (parent == null) { return; }

        // Objects without an entry keep their layer, but their children are still visited.
        if (newLayers.TryGetValue(parent, out LayerMask layer))
        {
            parent.layer = layer;
        }

        Transform thisT = parent.transform;
        for (int i = 0, n = thisT.childCount; i < n; i++)
        {
            SetLayersRecursive(thisT.GetChild(i).gameObject, newLayers);
        }
    }

    /// <summary>
    /// A call with only a layer runs the overload above, because C# prefers the candidate that
    /// needs no default arguments. This one runs when stopAt is passed, even as null.
    /// </summary>
    public static void SetLayersRecursive(this GameObject parent, int newLayer, List<GameObject>? stopAt = null) 
    {
        // A null stopAt becomes an empty list, which the recursive calls below then share.
        if (stopAt == null) { stopAt = new List<GameObject>(); }
        if (parent == null || stopAt.Contains(parent)) { return; }

        parent.layer = newLayer;
        Transform thisT = parent.transform;
        for (int i = 0, n = thisT.childCount; i < n; i++)
        {
            SetLayersRecursive(thisT.GetChild(i).gameObject, newLayer, stopAt);
        }
    }

    /// <summary>
    /// As with the int overload, a call with only a map resolves to the two-parameter overload
    /// above.
    /// </summary>
    public static void SetLayersRecursive(this GameObject parent, Dictionary<GameObject, LayerMask> newLayers, List<GameObject>? stopAt = null)
    {
        if (stopAt == null) { stopAt = new List<GameObject>(); }
        // A listed object and everything below it keep their current layers.
        if (parent == null || stopAt.Contains(parent)) { return; }

        if (newLayers.TryGetValue(parent, out LayerMask layer))
        {
            parent.layer = layer;
        }

        Transform thisT = parent.transform;
        for (int i = 0, n = thisT.childCount; i < n; i++)
        {
            SetLayersRecursive(thisT.GetChild(i).gameObject, newLayers, stopAt);
        }
    }
}
