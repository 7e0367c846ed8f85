/*
 * Shared helpers used across the project: adding to lists without duplicates, and hierarchy
 * paths that GameObject.Find and Transform.Find resolve again.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SharedMethods
{
    /// <summary>
    /// Adds value to list, unless preventDuplicates is set and the list holds it already. Returns
    /// whether it was added.
    /// </summary>
    public static bool AddListValue<T>(this List<T> list, T value, bool preventDuplicates = false)
    {
        if (list == null || (preventDuplicates && list.Contains(value)))
        {
            return false;
        }
        list.Add(value);
        return true;
    }

    /// <summary>
    /// The full hierarchy path, "Root/Child/Grandchild", as GameObject.Find takes it.
    /// </summary>
    public static string GetPath(this GameObject gameObject)
    {
        return GetPathTo(null, gameObject.transform);
    }

    /// <summary>
    /// The path from root down to target, as root.Find takes it; with a null root, the path from
    /// the top of the hierarchy.
    /// </summary>
    public static string GetPathTo(this Transform root, Transform target)
    {
        string path = target.name;
        for (Transform parent = target.parent; parent != null && parent != root; parent = parent.parent)
        {
            path = parent.name + "/" + path;
        }
        return path;
    }
}
