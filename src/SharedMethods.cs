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

    /// <summary>A colour from its RGBA values.</summary>
    public static Color ToColor(float[] rgba)
    {
        return new Color(rgba[0], rgba[1], rgba[2], rgba[3]);
    }

    /// <summary>Runs the action on the object and every object below it, skipping the subtrees of the objects in stopAt.</summary>
    public static void RunOnChildrenRecursive(GameObject root, System.Action<GameObject> action, List<GameObject> stopAt = null)
    {
        if (stopAt != null && stopAt.Contains(root))
        {
            return;
        }
        action(root);
        foreach (Transform child in root.transform)
        {
            RunOnChildrenRecursive(child.gameObject, action, stopAt);
        }
    }

    /// <summary>Gives every mesh under the object a mesh collider.</summary>
    public static void CreateColliders(GameObject root)
    {
        foreach (MeshFilter meshFilter in root.GetComponentsInChildren<MeshFilter>(true))
        {
            meshFilter.gameObject.GetOrAddComponent<MeshCollider>();
        }
    }

    /// <summary>The components of that type in the active scene (the player holds one at a time), on active and inactive objects.</summary>
    public static T[] FindEvenInactiveComponents<T>(bool searchAllScenes) where T : Component
    {
        return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<T>(true)).ToArray();
    }

    /// <summary>Whether the two values differ by no more than the tolerance.</summary>
    public static bool AlmostEquals(float a, float b, float tolerance)
    {
        return Mathf.Abs(a - b) <= tolerance;
    }

    /// <summary>The first component of that type in the active scene, on an active or inactive object; null if none.</summary>
    public static T FindEvenInactiveComponent<T>() where T : Component
    {
        return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<T>(true)).FirstOrDefault();
    }
}
