/*
 * Marks an object as gaze-trackable and gives it a string ID.
 */
using UnityEngine;

public class GazeTrackerObject : MonoBehaviour
{
    public string gazeObjectID = "none";
}
