/*
 * Tracks which objects carrying CollisionDetection overlap a trigger sphere held in
 * collisionDetectorObject, outlines this object while any overlap remains, and makes it follow one
 * of them after release. The CollisionTracker's enter and exit events feed ProcessEnterCollision
 * and ProcessExitCollision. These put each object into collidingObjects when this object is not
 * held, or into attachedObjects when it is. Grabbing detaches and moves every collision into
 * attachedObjects; releasing attaches through CustomFollow to the first entry of attachedObjects.
 * Awake must find the VRTK interactable and the highlighter before OnEnable uses both.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Linq;

public class CollisionDetector : MonoBehaviour
{
    public float Radius
    {
        // The getter reads the sphere's scale, not the radius field. The setter writes a diameter
        // of 2 × radius, so 0.1 gives a scale of 0.2 on every axis, and the getter then returns
        // 0.1 again.
        get => collisionDetectorObject.transform.localScale.x / 2f;
        set
        {
            radius = value;
            collisionDetectorObject.transform.localScale = Vector3.one * radius * 2;
            highlighter.ResetHighlighter();
            if (!IsColliding())
            {
                highlighter.Unhighlight();
            }
        }
    }

    /// <summary>
    /// The radius of the collision detection area
    /// </summary>
    [SerializeField]
    private float radius = 0.1f;

    /// <summary>
    /// The collision detection object. Should have a SphereCollider with IsTrigger enabled and a CollisionTracker component.
    /// </summary>
    public CollisionTracker collisionDetectorObject;

    /// <summary>
    /// List of objects that are colliding with this object. Only contains objects that are not attached to any object
    /// </summary>
    public List<CollisionDetection> collidingObjects = new List<CollisionDetection>();

    /// <summary>
    /// List of objects attached to this object
    /// </summary>
    public List<CollisionDetection> attachedObjects = new List<CollisionDetection>();

    #region Attaching
    /// <summary>
    /// Object to show when this object is attached
    /// </summary>
    public GameObject attachIndicator;

    /// <summary>
    /// The CollisionDetection script of the object this one is attached to
    /// </summary>
    public CollisionDetection attachedTo;

    /// <summary>
    /// The CustomFollow component that makes this object stick to another object
    /// </summary>
    public CustomFollow customFollow;
    #endregion Attaching

    public Color collidingColor = Color.red;

    private VRTK.VRTK_InteractableObject interactable;
    private OutlineHighlighter highlighter;

    /// <summary>
    /// Adds a collidingObject to collidingObjects, and highlights this and the collidingObject
    /// </summary>
    /// <param name="collidingObject"></param>
    public virtual void AddCollidingObject(CollisionDetection collidingObject)
    {
        // The other object is told about this detector too, so the pairing is recorded on both
        // sides. The Contains check makes a second add of the same object do nothing here.
        if (collidingObject != null && !collidingObjects.Contains(collidingObject))
        {
            collidingObjects.Add(collidingObject);
            collidingObject.AddCollidingObject(this);

            HighlightColliding();
        }
    }

    /// <summary>
    /// Removes a collidingObject from collidingObjects and removes the highlight from this object and from the collidingObject
    /// </summary>
    /// <param name="collidingObject"></param>
    public virtual void RemoveCollidingObject(CollisionDetection collidingObject)
    {
        // Mirrors AddCollidingObject: the other side is told as well, and the outline is removed
        // only once the last overlap is gone.
        if (collidingObject != null && collidingObjects.Contains(collidingObject))
        {
            collidingObjects.Remove(collidingObject);
            collidingObject.RemoveCollidingObject(this);

            if (collidingObjects.Count == 0)
            {
                UnhighlightColliding();
            }
        }
    }

    /// <summary>
    /// Adds an object to attachedObjects and shows the attach indicator
    /// </summary>
    public virtual void AddAttachedObject(CollisionDetection attachedObject)
    {
        // Entries here are follow candidates, and Ungrabbed attaches to the first of them.
        if (attachedObject != null && !attachedObjects.Contains(attachedObject))
        {
            attachedObjects.Add(attachedObject);
            if (!attachIndicator.activeInHierarchy)
            {
                attachIndicator.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Removes an object from attachedObjects and hides the attach indicator when none are left
    /// </summary>
    public virtual void RemoveAttachedObject(CollisionDetection attachedObject)
    {
        if (attachedObject != null && attachedObjects.Contains(attachedObject))
        {
            // Removing the current follow target detaches first, so this object does not keep
            // following something that is no longer listed.
            if (attachedTo == attachedObject)
            {
                DetachFromObject();
            }

            attachedObjects.Remove(attachedObject);
            if (attachedObjects.Count == 0)
            {
                attachIndicator.SetActive(false);
            }
        }
    }

    public virtual void AttachToObject(CollisionDetection attachTo)
    {
        // focusPoint is this object's position in the target's local space at attach time. With an
        // unrotated, unscaled target at (1, 0, 0) and this object at (1, 0.5, 0), it is (0, 0.5,
        // 0).
        Vector3 focusPoint = attachTo.transform.InverseTransformPoint(transform.position);
        customFollow.focusPoint = focusPoint;
        customFollow.gameObjectToFollow = attachTo.gameObject;

        attachedTo = attachTo;
    }

    public virtual void DetachFromObject()
    {
        // Clears only the target; focusPoint and attachedObjects are left as they are.
        customFollow.gameObjectToFollow = null;
        attachedTo = null;
    }

    public virtual void ProcessEnterCollision(GameObject collidingObject)
    {
        CollisionDetection collision = GetCollisionDetectionScript(collidingObject);
        if (collision != null)
        {
            // Re-entering the current follow target is ignored, so it is not also listed as a
            // collision.
            if (collision == attachedTo)
            {
                return;
            }

            // While held, overlaps become attach candidates instead of collisions, so no collision
            // outline is shown for them.
            if (IsGrabbed())
            {
                AddAttachedObject(collision);
            }
            else
            {
                AddCollidingObject(collision);
            }
        }
    }
    public virtual void ProcessExitCollision(GameObject collidingObject)
    {
        CollisionDetection collision = GetCollisionDetectionScript(collidingObject);
        if (collision != null)
        {
            // Leaving the follow target while not held is ignored; otherwise RemoveAttachedObject
            // would detach this object from it.
            if (collision == attachedTo && !IsGrabbed())
            {
                return;
            }

            // Both removals run because the object may sit in either list, depending on whether
            // this object was held when it entered.
            RemoveCollidingObject(collision);
            RemoveAttachedObject(collision);
        }
    }

    public virtual bool IsGrabbed()
    {
        return interactable.IsGrabbed();
    }

    public virtual bool IsColliding()
    {
        return collidingObjects != null && collidingObjects.Count > 0;
    }

    public virtual bool IsCollidingWith(CollisionDetection collidingObject)
    {
        // A held object never counts as colliding, whatever collidingObjects holds.
        return !IsGrabbed() && collidingObjects.Contains(collidingObject);
    }

    #region Unity events
    protected virtual void Awake()
    {
        // Components are fetched only when not already assigned, so values set in the Inspector
        // are kept.
        if (interactable == null)
        {
            interactable = GetComponent<VRTK.VRTK_InteractableObject>();
        }

        if (highlighter == null)
        {
            highlighter = GetComponent<OutlineHighlighter>();
        }

        if (customFollow == null)
        {
            customFollow = GetComponent<CustomFollow>();
        }
    }

    protected virtual void OnEnable()
    {
        //Set the highlight color and then it should turn off highlighting because it's not colliding
        highlighter.Initialise(collidingColor);
        highlighter.Unhighlight();

        Listen(true);
    }

    protected virtual void OnDisable()
    {
        highlighter.Unhighlight();

        Listen(false);

        // Exiting each tracked collision goes through RemoveCollidingObject, which also removes
        // this detector from each partner's list.
        StopCollidingWithAll();
    }

    protected virtual void StopCollidingWithAll()
    {
        // Iterates a copy because ProcessExitCollision removes entries from collidingObjects
        // during the loop.
        foreach (CollisionDetection collidingObject in new List<CollisionDetection>(collidingObjects))
        {
            if (collidingObject != null)
            {
                ProcessExitCollision(collidingObject.gameObject);
            }
        }
    }
    #endregion Unity events

    #region Listeners
    /// <summary>
    /// Adds or removes the same six handlers, so the calls from OnEnable and OnDisable pair up.
    /// </summary>
    protected virtual void Listen(bool listen)
    {
        if (listen)
        {
            interactable.InteractableObjectGrabbed += Grabbed;
            interactable.InteractableObjectUngrabbed += Ungrabbed;

            interactable.InteractableObjectTouched += Touched;
            interactable.InteractableObjectUntouched += Untouched;

            collisionDetectorObject.TriggerEnter += OnCollisionTrackerTriggerEnter;
            collisionDetectorObject.TriggerExit += OnCollisionTrackerTriggerExit;
        }
        else
        {
            interactable.InteractableObjectGrabbed -= Grabbed;
            interactable.InteractableObjectUngrabbed -= Ungrabbed;

            interactable.InteractableObjectTouched -= Touched;
            interactable.InteractableObjectUntouched -= Untouched;

            collisionDetectorObject.TriggerEnter -= OnCollisionTrackerTriggerEnter;
            collisionDetectorObject.TriggerExit -= OnCollisionTrackerTriggerExit;
        }
    }

    /// <summary>
    /// The touch handlers do nothing here; they are subscribed in Listen and can be overridden.
    /// </summary>
    protected virtual void Touched(object sender, VRTK.InteractableObjectEventArgs e)
    {
    }

    protected virtual void Untouched(object sender, VRTK.InteractableObjectEventArgs e)
    {
    }

    protected virtual void Grabbed(object sender, VRTK.InteractableObjectEventArgs e)
    {
        // Stops following the old target, then turns every current collision into an attach
        // candidate. The copy is needed because RemoveCollidingObject edits collidingObjects.
        DetachFromObject();

        foreach (CollisionDetection collidingObject in new List<CollisionDetection>(collidingObjects))
        {
            AddAttachedObject(collidingObject);
            RemoveCollidingObject(collidingObject);
        }
    }

    protected virtual void Ungrabbed(object sender, VRTK.InteractableObjectEventArgs e)
    {
        // Attaches to the earliest candidate still listed; with no candidates the object stays
        // free.
        if (attachedObjects.Count > 0)
        {
            AttachToObject(attachedObjects[0]);
        }
    }

    protected virtual void OnCollisionTrackerTriggerEnter(object sender, CollisionTrackerEventArgs e)
    {
        ProcessEnterCollision(e.collider.gameObject);
    }

    protected virtual void OnCollisionTrackerTriggerExit(object sender, CollisionTrackerEventArgs e)
    {
        ProcessExitCollision(e.collider.gameObject);
    }

    protected virtual CollisionDetection GetCollisionDetectionScript(GameObject gameObject)
    {
        // GetComponentInParent searches the object and its ancestors, so a hit on a child collider
        // resolves to the CollisionDetection above it.
        return gameObject.GetComponentInParent<CollisionDetection>();
    }
    #endregion Listeners

    #region Collision indicators
    public virtual void HighlightColliding()
    {
        // Both indicators use the highlighter initialised in OnEnable with collidingColor.
        highlighter.Highlight(collidingColor);
    }

    public virtual void UnhighlightColliding()
    {
        highlighter.Unhighlight();
    }
    #endregion Collision indicators
}
