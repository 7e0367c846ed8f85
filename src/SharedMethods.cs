/*
 * The project's own twin of VRTK's shared helper methods, in the global namespace so that files
 * without a VRTK import can use them as extension methods.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SharedMethods
{
    /// <summary>Adds the value unless the list is null, or the value is already there and duplicates are prevented; true when it added.</summary>
    public static bool AddListValue<T>(this List<T> list, T value, bool preventDuplicates = false)
    {
        if (list != null && (!preventDuplicates || !list.Contains(value)))
        {
            list.Add(value);
            return true;
        }
        return false;
    }

    /// <summary>Adds the key, or overwrites its value when allowed; true when it wrote.</summary>
    public static bool AddDictionaryValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value, bool overwriteExisting = false)
    {
        if (dictionary != null && (overwriteExisting || !dictionary.ContainsKey(key)))
        {
            dictionary[key] = value;
            return true;
        }
        return false;
    }

    /// <summary>The object's component of the type, added when it has none.</summary>
    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        return component != null ? component : gameObject.AddComponent<T>();
    }

    /// <summary>Sets the local scale so that the world (lossy) scale becomes the given one.</summary>
    public static void SetGlobalScale(this Transform transform, Vector3 globalScale)
    {
        transform.localScale = Vector3.one;
        var lossy = transform.lossyScale;
        transform.localScale = new Vector3(globalScale.x / lossy.x, globalScale.y / lossy.y, globalScale.z / lossy.z);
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

    /// <summary>The first component of that type in the active scene, on an active or inactive object; null if none.</summary>
    public static T FindEvenInactiveComponent<T>() where T : Component
    {
        return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<T>(true)).FirstOrDefault();
    }
}
