/*
 * Tracks which GazeTrackerObject components overlap a gaze collider and raises EnterGaze and
 * ExitGaze as they arrive and leave. Trigger events from a CollisionTracker on the collider's
 * GameObject feed ProcessColliderEnter and ProcessColliderExit. These map each collider to the
 * nearest GazeTrackerObject up its hierarchy and record the collider per object. An object counts
 * as in gaze while any of its colliders is inside. OnEnable builds fresh collections and
 * subscribes; OnDisable raises ExitGaze for everything still tracked, then unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class GazeTrackerEventArgs
{
    public GazeTrackerObject gazeObject;
}

public delegate void GazeTrackerEventHandler(object sender, GazeTrackerEventArgs e);

public class GazeTracker : MonoBehaviour 
{
    /// <summary>
    /// Holds the same objects as the keys of objectsCollidersInGaze, in the order they entered.
    /// </summary>
    public List<GazeTrackerObject> objectsInGaze = new List<GazeTrackerObject>();
    public Collider gazeCollider;
    /// <summary>
    /// Maps each tracked object to its colliders currently inside the gaze collider.
    /// </summary>
    protected Dictionary<GazeTrackerObject, List<Collider>> objectsCollidersInGaze;
    protected CollisionTracker collisionTracker;

    public event GazeTrackerEventHandler EnterGaze;
    public event GazeTrackerEventHandler ExitGaze;
    protected virtual void OnEnterGaze(GazeTrackerEventArgs e) 
    {
        if (EnterGaze != null)
        {
            EnterGaze(this, e);
        }
    }
    protected virtual void OnExitGaze(GazeTrackerEventArgs e) 
    {
        if (ExitGaze != null)
        {
            ExitGaze(this, e);
        }
    }

    protected virtual void Awake()
    {
        if (gazeCollider == null)
        {
            gazeCollider = GetComponent<Collider>();
        }
    }

    protected virtual void OnEnable()
    {
        objectsInGaze = new List<GazeTrackerObject>();
        objectsCollidersInGaze = new Dictionary<GazeTrackerObject, List<Collider>>();
        
        if (gazeCollider != null) 
        {
            collisionTracker = gazeCollider.gameObject.GetOrAddComponent<CollisionTracker>();
            collisionTracker.TriggerEnter += OnTriggerEnterEvent;
            collisionTracker.TriggerExit += OnTriggerExitEvent;
        }
    }
    protected virtual void OnDisable()
    {
        // Iterates over a copy because RemoveObjectInGaze removes entries from objectsInGaze.
        foreach (GazeTrackerObject gazeObject in new List<GazeTrackerObject>(objectsInGaze))
        {
            RemoveObjectInGaze(gazeObject);
        }
        
        if (collisionTracker != null) 
        {
            collisionTracker.TriggerEnter -= OnTriggerEnterEvent;
            collisionTracker.TriggerExit -= OnTriggerExitEvent;
        }

        objectsInGaze.Clear();
        objectsCollidersInGaze.Clear();
    }

    protected virtual void OnTriggerEnterEvent(object sender, CollisionTrackerEventArgs e) 
    {
        ProcessColliderEnter(e.collider);
    }

    protected virtual void OnTriggerExitEvent(object sender, CollisionTrackerEventArgs e) 
    {
        ProcessColliderExit(e.collider);
    }

    protected virtual void ProcessColliderEnter(Collider collider)
    {
        if (collider != null)
        {
            // GetComponentInParent checks the collider's own GameObject first, so a collider may
            // sit on the tracked object or on any of its children.
            GazeTrackerObject gazeObject = collider.gameObject.GetComponentInParent<GazeTrackerObject>();

            if (gazeObject != null)
            {
                AddObjectInGaze(gazeObject);
                // AddObjectInGaze creates the dictionary entry on first entry, so this indexer
                // always finds a list.
                objectsCollidersInGaze[gazeObject].Add(collider);
            }
        }
    }

    protected virtual void ProcessColliderExit(Collider collider) 
    {
        if (collider != null)
        {
            GazeTrackerObject gazeObject = collider.gameObject.GetComponentInParent<GazeTrackerObject>();

            // Exits of objects not being tracked, such as ones that entered before this component
            // was enabled, are ignored.
            if (gazeObject != null && objectsInGaze.Contains(gazeObject))
            {
                objectsCollidersInGaze[gazeObject].Remove(collider);

                // For example, an object with two colliders inside drops to a count of one when
                // one collider leaves and stays in gaze; ExitGaze fires only when the second
                // collider leaves.
                if (objectsCollidersInGaze[gazeObject].Count == 0)
                {
                    RemoveObjectInGaze(gazeObject);
                }
            }
        }
    }

    protected virtual void AddObjectInGaze(GazeTrackerObject obj) 
    {
        if (!objectsInGaze.Contains(obj))
        {
            objectsInGaze.Add(obj);
            objectsCollidersInGaze.Add(obj, new List<Collider>());

            // The event fires after the collections are updated, so handlers already see the
            // object as in gaze.
            OnEnterGaze(new GazeTrackerEventArgs() { gazeObject = obj});
        }
    }
    protected virtual void RemoveObjectInGaze(GazeTrackerObject obj)
    {
        if (objectsInGaze.Contains(obj))
        {
            objectsInGaze.Remove(obj);
            objectsCollidersInGaze.Remove(obj);

            // Likewise, the object is already removed when ExitGaze handlers run.
            OnExitGaze(new GazeTrackerEventArgs() { gazeObject = obj});
        }
    }
}
