/*
 * Serializable state for one item in a drop zone: snap flags, the colliders inside the zone,
 * running coroutines, and the parent and kinematic setting from before snapping.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SuperDropZoneObject
{
    //Snapping

    public bool willSnap;

    public bool isBeingSnapped;


    public bool isSnapped;

    public bool wasSnapped;

    public List<Collider> collidersInDropZone = new List<Collider>();

    public Coroutine transitionInPlaceRoutine;

    public Coroutine attemptTransitionAtEndOfFrameRoutine;

    public Coroutine checkCanSnapRoutine;

    public Coroutine checkCanUnsnapRoutine;

    public bool snappedInEditor = false;

    public Transform previousParent = null;

    /// <summary>
    /// Null means no kinematic value has been stored yet.
    /// </summary>
    public bool? previousKinematic = null;
}
