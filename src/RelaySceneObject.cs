/*
 * Base class for anything placed in a scene. It carries a unique ID, a display name, a
 * serializable transform and its parent's ID, and converts to and from a flat Hashtable through
 * Data. At runtime a RelaySceneObjectMono is linked once through Mono. UpdateData asks that
 * component to write its live state back, and Dirty compares the live state with the stored
 * transform and parent. An empty ID marks an object as null for Equals and IsNull.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class RelaySceneObject
{
    public string ID = string.Empty;

    public string name = "";

    public STransform stransform;

    public string parentID = string.Empty;

    [NonSerialized]
    protected RelaySceneObjectMono mono;

    public RelaySceneObject()
    {
        ID = Guid.NewGuid().ToString();
        // The RelaySceneObject_ prefix is dropped, so RelaySceneObject_Drone starts out named
        // Drone; the base class keeps its full type name.
        name = this.GetType().Name.Replace("RelaySceneObject_", "");
        stransform = new STransform();
        stransform.Position = Vector3.up;
    }

    public virtual string GetPrefabPath()
    {
        return string.Empty;
    }

    public virtual Hashtable Data
    {
        get
        {
            return new Hashtable { { "ID", ID }, { "name", name }, 
                { "position", stransform.position }, { "rotation", stransform.rotation }, { "scale", stransform.scale }, 
                { "parentID", parentID } };
        }
        // Expects every key the getter writes. Subclasses call this first and then read their own
        // keys.
        set
        {
            ID = (string)value["ID"];
            name = (string)value["name"];
            stransform.position = (float[])value["position"];
            stransform.rotation = (float[])value["rotation"];
            stransform.scale = (float[])value["scale"];
            parentID = (string)value["parentID"];
        }
    }

    public string Name
    {
        get
        {
            // A blank name is replaced on read with the default derived from the type name.
            if (string.IsNullOrWhiteSpace(name))
                name = GetType().Name.Replace("RelaySceneObject_", "");

            return name;
        }
        set
        {
            name = value;
        }
    }

    public virtual RelaySceneObjectMono Mono
    {
        get
        {
            return mono;
        }

        // Once a component is set, later assignments are ignored.
        set
        {
            if (mono == null)
            {
                mono = value;
            }
        }
    }

    public virtual void UpdateData()
    {
        if (Mono != null)
        {
            Mono.WriteToSceneObject();
        }
    }

    public virtual bool Dirty
    {
        get
        {
            if (!stransform.Equals(Mono.transform, false))
                return true;

            if (Mono.parentID != parentID)
                return true;

            return false;
        }
    }

    public override bool Equals(object obj)
    {
        if( obj == null)
        {
            return string.IsNullOrEmpty(ID);
        }

        if (obj is RelaySceneObject relaySceneObject)
        {
            return this.ID == relaySceneObject.ID;
        }
        return false;
    }

    public override int GetHashCode()
    {
        return ID.GetHashCode();
    }

    public override string ToString()
    {
        return name;
    }

    public static bool IsNull(RelaySceneObject sceneObject)
    {
        return sceneObject == null || sceneObject.Equals(null);
    }
}
