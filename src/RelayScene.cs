/*
 * Holds a named scene as a serializable list of scene objects and tracks whether it differs from
 * what was last captured. Dirty is true after an add or remove, or when any object reports that
 * its live state differs from its stored data. UpdateData pulls each object's live state in and
 * clears the flag. Lookups work by ID, name or type, and objects with an empty ID are treated like
 * null. TreeNode is a small parent-child container keyed by ID.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[System.Serializable]
public class RelayScene
{
    public string name;
    public List<RelaySceneObject> sceneObjects = new List<RelaySceneObject>();

    /// <summary>
    /// Not serialized, so a freshly loaded scene starts clean until an edit or an object change
    /// marks it.
    /// </summary>
    [System.NonSerialized]
    private bool dirty;
    public bool Dirty
    {
        get
        {
            if (dirty)
                return true;

            foreach (RelaySceneObject relaySceneObject in sceneObjects)
            {
                if (relaySceneObject.Dirty)
                    return true;
            }
                return false;
        }
    }

    public RelayScene()
    {

    }

    public void UpdateData()
    {
        foreach (RelaySceneObject relaySceneObject in sceneObjects)
        {
            relaySceneObject.UpdateData();
        }
        // Cleared only after every object has written its live state back.
        dirty = false;
    }

    /// <summary>
    /// Creates one TreeNode per distinct scene-object ID in a local dictionary; repeated IDs reuse
    /// the first node.
    /// </summary>
    public void BuildSceneObjectTree()
    {
        Dictionary<string, TreeNode> dict = new Dictionary<string, TreeNode>();

        foreach (RelaySceneObject so in sceneObjects)
        {
            if (!dict.ContainsKey(so.ID))
            {
                dict.Add(so.ID, new TreeNode(so.ID));
            }
            dict.TryGetValue(so.ID, out TreeNode node);
            if (node == null)
            {
                node = new TreeNode(so.ID);
                dict.Add(so.ID, node);
            }
        }
    }

    public void AddSceneObject(RelaySceneObject sceneObject)
    {
        // Null objects, objects with an empty ID and objects whose ID is already present are all
        // ignored.
        if (RelaySceneObject.IsNull(sceneObject))
            return;

        if (ContainsSceneObject(sceneObject))
            return;

        sceneObjects.Add(sceneObject);
        dirty = true;
    }

    public void RemoveSceneObject(RelaySceneObject sceneObject)
    {
        // Removal matches by ID through Equals, and the flag is set only when something was
        // actually removed.
        if (sceneObjects.Remove(sceneObject))
            dirty = true;
    }

    public bool ContainsSceneObject(RelaySceneObject sceneObject)
    {
        return sceneObjects.Contains(sceneObject);
    }

    public bool ContainsSceneObject(string ID)
    {
        return !RelaySceneObject.IsNull(GetSceneObject(ID));
    }

    public RelaySceneObject GetSceneObject(string ID)
    {
        return sceneObjects.Find(so => so.ID == ID);        
    }

    /// <summary>
    /// Returns null both when no object has the ID and when the object found is of another type.
    /// </summary>
    public T GetSceneObject<T>(string ID) where T : RelaySceneObject
    {
        RelaySceneObject sceneObject = GetSceneObject(ID);
        if (!RelaySceneObject.IsNull(sceneObject))
        {
            if (sceneObject is T t)
            {
                return t;
            }
        }
        return null;
    }


    /// <summary>
    /// Returns the object's live component, which stays null until its Mono has been assigned.
    /// </summary>
    public RelaySceneObjectMono GetSceneObjectMono(string ID)
    {
        RelaySceneObject sceneObject = GetSceneObject(ID);
        if (!RelaySceneObject.IsNull(sceneObject))
        {
            return sceneObject.Mono;
        }
        return null;
    }

    public T GetSceneObjectMono<T>(string ID) where T : RelaySceneObjectMono
    {
        RelaySceneObjectMono sceneObjectMono = GetSceneObjectMono(ID);
        if (sceneObjectMono != null)
        {
            if (sceneObjectMono is T t)
            {
                return t;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the name unchanged when it is unused; otherwise applies NameDuplicateFile repeatedly
    /// until the result is free.
    /// </summary>
    public string CreateNewSceneObjectName(string name)
    {
        while (!RelaySceneObject.IsNull(GetSceneObjectByName(name)))
        {
            name = FileHandling.NameDuplicateFile(name);
        }
        return name;
    }

    protected RelaySceneObject GetSceneObjectByName(string name)
    {
        return sceneObjects.Find(so => so.Name == name);
    }

    /// <summary>
    /// Comparing with null gives true for a scene with an empty name, which IsNull relies on to
    /// treat unnamed scenes as absent.
    /// </summary>
    public override bool Equals(object obj)
    {
        if(obj == null)
        {
            return string.IsNullOrEmpty(this.name);
        }

        if (obj is RelayScene relayScene)
        {
            return this.name == relayScene.name;
        }
        return false;
    }

    public override int GetHashCode()
    {
        return name.GetHashCode();
    }

    public static bool IsNull(RelayScene scene)
    {
        return scene == null || scene.Equals(null);
    }
}

/// <summary>
/// Keeps children in a dictionary keyed by ID. Adding a second child with the same ID throws, and
/// GetChild throws on an unknown ID.
/// </summary>
class TreeNode : IEnumerable<TreeNode>
{
    public readonly string ID;
    public TreeNode Parent { get; private set; }
    readonly Dictionary<string, TreeNode> _children = new Dictionary<string, TreeNode>();

    public TreeNode(string id)
    {
        this.ID = id;
    }

    public TreeNode GetChild(string id)
    {
        return _children[id];
    }

    public void Add(TreeNode item)
    {
        // Detaches the node from its previous parent first, so a node has at most one parent.
        if (item.Parent != null)
        {
            item.Parent._children.Remove(item.ID);
        }

        item.Parent = this;
        _children.Add(item.ID, item);
    }

    public IEnumerator<TreeNode> GetEnumerator()
    {
        return _children.Values.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public int Count
    {
        get { return _children.Count; }
    }
}
