/*
 * Lets one end of a measuring tool stick to an object carrying CollisionDetection. On enable, each
 * child collider becomes a trigger with a CollisionTracker whose events are relayed to
 * OnTriggerEnter and OnTriggerExit. While the endpoint is held, overlapping objects collect in
 * collidingObjects. On release they move to attachedObjects, and the first becomes the
 * CustomFollow target. Grabbing it again turns the attached objects back into collisions and
 * detaches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VRTK.GrabAttachMechanics;

[RequireComponent(typeof(CustomFollow))]
public class MeasurementToolEndpoint : MonoBehaviour
{
    /// <summary>
    /// ProcessEnterCollision adds to collidingObjects only objects found in neither list; Grabbed
    /// and Ungrabbed move entries between the two.
    /// </summary>
    public List<CollisionDetection> collidingObjects = new List<CollisionDetection>();
    public List<CollisionDetection> attachedObjects = new List<CollisionDetection>();

    public CollisionDetection attachedTo;

    /// <summary>
    /// Colliders that already have relays, so re-enabling does not subscribe a second set.
    /// </summary>
    private List<Collider> listening = new List<Collider>();

    public CustomFollow customFollow;
    private VRTK.VRTK_InteractableObject interactable;

    public virtual void AddAttachedObject(CollisionDetection attachedObject)
    {
        if (attachedObject != null && !attachedObjects.Contains(attachedObject))
        {
            // Only the first candidate becomes the follow target; later ones are just listed.
            if (attachedObjects.Count == 0)
            {
                AttachToObject(attachedObject);
            }
            attachedObjects.Add(attachedObject);
        }
    }

    public virtual void AttachToObject(CollisionDetection attachTo)
    {
        // Stores this endpoint's position in the target's local space as the follow offset.
        Vector3 focusPoint = attachTo.transform.InverseTransformPoint(transform.position);
        customFollow.focusPoint = focusPoint;
        customFollow.gameObjectToFollow = attachTo.gameObject;

        attachedTo = attachTo;
    }

    public virtual void RemoveAttachedObject(CollisionDetection attachedObject)
    {
        if (attachedObject != null && attachedObjects.Contains(attachedObject))
        {
            // Removing the current target detaches, but no remaining candidate takes its place.
            if (attachedTo == attachedObject)
            {
                DetachFromObject();
            }
            attachedObjects.Remove(attachedObject);
        }
    }

    public virtual void DetachFromObject()
    {
        customFollow.gameObjectToFollow = null;
        attachedTo = null;
    }

    public virtual void ProcessEnterCollision(GameObject collidingObject)
    {
        CollisionDetection collision = GetCollisionDetectionScript(collidingObject);
        if (collision != null)
        {
            // Re-entering the current target is ignored.
            if (collision == attachedTo)
            {
                return;
            }

            if (!collidingObjects.Contains(collision) && !attachedObjects.Contains(collision))
            {
                collidingObjects.Add(collision);
            }
        }
    }
    public virtual void ProcessExitCollision(GameObject collidingObject)
    {
        CollisionDetection collision = GetCollisionDetectionScript(collidingObject);
        if (collision != null)
        {
            // The target leaving while the endpoint is not held is ignored, so it stays attached;
            // once the endpoint is held, leaving also removes the target from the candidates.
            if (collision == attachedTo && !IsGrabbed())
            {
                return;
            }

            collidingObjects.Remove(collision);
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
        return !IsGrabbed() && collidingObjects.Contains(collidingObject);
    }

    protected virtual void Awake()
    {
        if (interactable == null)
        {
            interactable = GetComponent<VRTK.VRTK_InteractableObject>();
        }

        if (customFollow == null)
        {
            customFollow = GetComponent<CustomFollow>();
        }
    }

    protected virtual void OnEnable()
    {
        Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders)
        {
            if (!listening.Contains(collider))
            {
                // Trigger mode makes the collider report overlaps through trigger events instead
                // of physical contact.
                collider.isTrigger = true;
                CollisionTracker collisionTracker = SharedMethods.GetOrAddComponent<CollisionTracker>(collider.gameObject);
                // The relays are anonymous lambdas that are never unsubscribed, which is why
                // listening records the colliders already handled.
                collisionTracker.TriggerEnter += (object s, CollisionTrackerEventArgs e) =>
                {
                    OnTriggerEnter(e.collider);
                };
                collisionTracker.TriggerExit += (object s, CollisionTrackerEventArgs e) =>
                {
                    OnTriggerExit(e.collider);
                };
                listening.Add(collider);
            }
        }
        Listen(true);
    }

    protected virtual void OnDisable()
    {
        Listen(false);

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

    protected virtual void Listen(bool listen)
    {
        if (listen)
        {
            interactable.InteractableObjectGrabbed += Grabbed;
            interactable.InteractableObjectUngrabbed += Ungrabbed;
        }
        else
        {
            interactable.InteractableObjectGrabbed -= Grabbed;
            interactable.InteractableObjectUngrabbed -= Ungrabbed;
        }
    }

    protected virtual void Grabbed(object sender, VRTK.InteractableObjectEventArgs e)
    {
        // Attached objects are copied into collidingObjects before being removed, so they count as
        // collisions again while held; RemoveAttachedObject detaches from the target along the
        // way.
        if (attachedObjects.Count > 0)
        {
            List<CollisionDetection> attachedObjectsCopy = new List<CollisionDetection>(attachedObjects);
            collidingObjects.AddRange(attachedObjectsCopy);

            foreach (CollisionDetection attachedObject in attachedObjectsCopy)
            {
                RemoveAttachedObject(attachedObject);
            }
            attachedObjects.Clear();
        }
    }

    protected virtual void Ungrabbed(object sender, VRTK.InteractableObjectEventArgs e)
    {
        // Every current collision becomes an attach candidate. attachedObjects is empty after
        // Grabbed, so the first collision becomes the follow target.
        if (IsColliding())
        {
            foreach (CollisionDetection collidingObject in collidingObjects)
            {
                AddAttachedObject(collidingObject);
            }
            collidingObjects.Clear();
        }
    }

    /// <summary>
    /// Reached from the CollisionTracker relays and possibly from Unity's own trigger messages; the
    /// Contains checks stop repeated enters from duplicating entries.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider other)
    {
        ProcessEnterCollision(other.gameObject);
    }

    /// <summary>
    /// Empty virtual hooks that can be overridden.
    /// </summary>
    protected virtual void OnTriggerStay(Collider other)
    {
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        ProcessExitCollision(other.gameObject);

    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
    }

    protected virtual void OnCollisionStay(Collision collision)
    {
    }

    protected virtual void OnCollisionExit(Collision collision)
    {
    }

    protected virtual CollisionDetection GetCollisionDetectionScript(GameObject gameObject)
    {
        // Searches the hit object and its ancestors, so a child collider resolves to the
        // CollisionDetection above it.
        return gameObject.GetComponentInParent<CollisionDetection>();
    }
}
