using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component for attaching to a things with colliders (and also a highlight component).  This script will check for collisions and sometimes show highlights.
/// Intended to work with the WhatsGrabbed controller and PhysTestingController for modular collision & state management awesomeness.
/// </summary>
public class CollisionDetection : MonoBehaviour
{
    public List<CollisionDetector> collidingObjects = new List<CollisionDetector>(); //Objects currently colliding with this one
    public Color primaryColliderColor = Color.red;
    private OutlineHighlighter highlighter;

    //Public Methods (For when other scripts grab us
    public virtual void AddCollidingObject(CollisionDetector collidingObject)
    {
        if (collidingObject != null)
        {
            if (!collidingObjects.Contains(collidingObject))
            {
                collidingObjects.Add(collidingObject);
                SetPrimaryHighlight();
            }
        }
    }

    public virtual void RemoveCollidingObject(CollisionDetector collidingObject)
    {
        if (collidingObject != null)
        {
            if (collidingObjects.Contains(collidingObject))
            {
                collidingObjects.Remove(collidingObject);
                if (collidingObjects.Count == 0)
                {
                    Unhighlight();
                }
            }
        }
    }

    public virtual void SetPrimaryHighlight()
    {
        highlighter.Highlight(primaryColliderColor);
    }

    public virtual void Unhighlight()
    {
        highlighter.Unhighlight(null);
    }

    #region Neat stuff
    protected virtual void Awake()
    {
        if (highlighter == null)
        {
            highlighter = GetComponent<OutlineHighlighter>();
        }
    }

    protected virtual void OnEnable()
    {
        highlighter.Initialise(Color.red, null);
        highlighter.Unhighlight();
    }

    protected virtual void OnDisable()
    {
        highlighter.Unhighlight();
        StopCollidingWithAll();
    }

    protected virtual void StopCollidingWithAll()
    {
        foreach (CollisionDetector collidingObject in new List<CollisionDetector>(collidingObjects))//Use a list copy incase third party destruction removed any object before processing this loop
        {
            if (collidingObject != null)
            {
                collidingObject.RemoveCollidingObject(this);
            }
        }
    }
    #endregion
}
