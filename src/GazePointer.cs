/*
 * A GazeTracker whose gaze collider is the Target object of a TogglePointer's renderer. Start
 * fetches that object and hooks the inherited trigger handlers to its CollisionTracker.
 */
using UnityEngine;

public class GazePointer : GazeTracker
{
    public TogglePointer togglePointer;

    public GameObject GazePoint 
    {
        get 
        {
            return togglePointer.PointerRenderer.GetPointerObjects()[(int)PointerObjects.Target];
        }
    }

    protected virtual void Start() 
    {
        SetGazePoint();
    }

    protected virtual void SetGazePoint() 
    {
        GameObject gazeObject = GazePoint;
        gazeCollider = gazeObject.GetComponent<Collider>();
        collisionTracker = gazeObject.GetOrAddComponent<CollisionTracker>();
        collisionTracker.TriggerEnter += OnTriggerEnterEvent;
        collisionTracker.TriggerExit += OnTriggerExitEvent;
    }
}
