using UnityEngine;

/// <summary>
/// Attaches the Object that the Script is on to a desired Local Object
/// </summary>
public class LocalObjectReference : MonoBehaviour
{
    // Public Variables
    public GameObject localObject;
}
