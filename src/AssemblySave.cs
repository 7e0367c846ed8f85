/*
 * Save record for a group of objects. It holds the group's own ID and local pose through
 * ObjectData, plus the IDs of the nested groups and objects it contains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AssemblySave {
    public ObjectData data;
    public List<int> childAssemblies;
    public List<int> childObjects;

    public AssemblySave(int id, List<int> assemblies, List<int> objects, Transform transform) {
        this.data = new ObjectData(id, transform);
        this.childAssemblies = assemblies;
        this.childObjects = objects;
    }
}
