/*
 * Tracks object IDs in use; getNewID returns the smallest non-negative ID absent from the list
 * without adding it, e.g. {0,1,3} gives 2.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ServerObjects
{
    public List<int> objectIDs;

    public ServerObjects()
    {
        objectIDs = new List<int>();
    }
    public ServerObjects(int initialID)
    {
        objectIDs = new List<int>();
        objectIDs.Add(initialID);
    }

    public int getNewID()
    {
        int i = 0;
        while (objectIDs.Contains(i))
        {
            i++;
        }
        return i;
    }
}
