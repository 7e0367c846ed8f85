/*
 * Keeps a list of interactable objects and subscribes a set of empty virtual handlers to each
 * one's interaction events, for subclasses to override. On enable it collects every interactable
 * in the scene and subscribes to InteractableObject's static instantiation event to add ones
 * created later; on disable it stops hearing about new instances but keeps existing subscriptions.
 * AddIO and RemoveIO tie list membership to subscription, so an object is subscribed when it
 * enters the list and unsubscribed when it leaves.
 */
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class InteractableObjectsListener : MonoBehaviour
{


    /// <summary>
    /// Public so it shows in the inspector, but Awake replaces it with an empty list.
    /// </summary>
    public List<VRTK_InteractableObject> ios = new List<VRTK_InteractableObject>();

    public virtual bool AddIO(VRTK_InteractableObject io)
    {
        bool added = false;
        if (io != null)
        {
            // The true argument asks AddListValue to skip duplicates; handlers are subscribed only
            // when it reports an addition, so repeat calls do not double them.
            added = VRTK_SharedMethods.AddListValue(ios, io, true);
            if (added)
            {
                ListenTo(io, true);
            }
        }
        return added;
    }
    public virtual bool RemoveIO(VRTK_InteractableObject io)
    {
        bool removed = false;
        if (io != null)
        {
            // Unsubscribes only when the object was in the list, so removing an unknown object
            // changes nothing.
            removed = ios.Remove(io);
            if (removed)
            {
                ListenTo(io, false);
            }
        }
        return removed;
    }

    public virtual void GetAllIOs()
    {
        // get all the VRTK_InteractableObject in the current scene
        VRTK_InteractableObject[] all_IOs = FindObjectsOfType<VRTK_InteractableObject>();
        // AddIO skips objects already listed, so repeated scans only add new ones.
        foreach (VRTK_InteractableObject item in all_IOs)
        {
            AddIO(item);
        }
    }

    public virtual void RemoveAllIOs()
    {
        // Iterates over a copy because RemoveIO removes from ios, which would break a foreach over
        // ios itself.
        List<VRTK_InteractableObject> tmpIOS = new List<VRTK_InteractableObject>(ios);

        foreach (VRTK_InteractableObject io in tmpIOS)
        {
            RemoveIO(io);
        }
        tmpIOS.Clear();
    }

    protected virtual void Awake()
    {
       

        // Starts empty even if the inspector filled the list, so no object sits in it without
        // subscriptions.
        ios = new List<VRTK_InteractableObject>();
    }

    protected virtual void OnEnable()
    {
        // Runs on every enable; objects already listed are skipped.
        GetAllIOs();
        // Only the InteractableObject subclass raises this event, so plain VRTK_InteractableObject
        // instances created later are not added.
        InteractableObject.InteractableObjectInstantiated += Instantiated;
    }

    protected virtual void OnDisable()
    {
        // Listed objects and their subscriptions stay in place; only notices of new instances
        // stop.
        InteractableObject.InteractableObjectInstantiated -= Instantiated;

    }

    protected virtual void OnDestroy()
    {

      
    }

    protected virtual void Instantiated(object sender, InteractableObjectEventArgs e)
    {
        // the interactable object has been instantiated - so add it to the list.
        if (sender is VRTK_InteractableObject)
        {
            // Senders that are not interactable objects are ignored.
            VRTK_InteractableObject io = (VRTK_InteractableObject)sender;
            AddIO(io);
        }
    }

    /// <summary>
    /// Both branches cover the same fourteen events so removal mirrors addition; an event added to
    /// one branch needs the same line in the other.
    /// </summary>
    protected virtual void ListenTo(VRTK_InteractableObject io, bool listen)
    {
        if (io != null)
        {
            if (listen)
            {
                io.InteractableObjectEnabled += Enabled;
                io.InteractableObjectDisabled += Disabled;
                io.InteractableObjectNearTouched += NearTouched;
                io.InteractableObjectNearUntouched += NearUntouched;
                io.InteractableObjectTouched += Touched;
                io.InteractableObjectUntouched += Untouched;
                io.InteractableObjectGrabbed += Grabbed;
                io.InteractableObjectUngrabbed += Ungrabbed;
                io.InteractableObjectUsed += Used;
                io.InteractableObjectUnused += Unused;
                io.InteractableObjectEnteredSnapDropZone += EnteredSnapDropZone;
                io.InteractableObjectExitedSnapDropZone += ExitedSnapDropZone;
                io.InteractableObjectSnappedToDropZone += SnappedToDropZone;
                io.InteractableObjectUnsnappedFromDropZone += UnsnappedFromDropZone;



            }
            else
            {
                io.InteractableObjectEnabled -= Enabled;
                io.InteractableObjectDisabled -= Disabled;
                io.InteractableObjectNearTouched -= NearTouched;
                io.InteractableObjectNearUntouched -= NearUntouched;
                io.InteractableObjectTouched -= Touched;
                io.InteractableObjectUntouched -= Untouched;
                io.InteractableObjectGrabbed -= Grabbed;
                io.InteractableObjectUngrabbed -= Ungrabbed;
                io.InteractableObjectUsed -= Used;
                io.InteractableObjectUnused -= Unused;
                io.InteractableObjectEnteredSnapDropZone -= EnteredSnapDropZone;
                io.InteractableObjectExitedSnapDropZone -= ExitedSnapDropZone;
                io.InteractableObjectSnappedToDropZone -= SnappedToDropZone;
                io.InteractableObjectUnsnappedFromDropZone -= UnsnappedFromDropZone;

            }
        }
    }

    /// <summary>
    /// The handlers below are empty hooks for subclasses; sender is the interactable that raised
    /// the event.
    /// </summary>
    protected virtual void Enabled(object sender, InteractableObjectEventArgs e)
    {

    }

    protected virtual void Disabled(object sender, InteractableObjectEventArgs e)
    {

    }

    protected virtual void NearTouched(object sender, InteractableObjectEventArgs e)
    {

    }

    protected virtual void NearUntouched(object sender, InteractableObjectEventArgs e)
    {

    }

    protected virtual void Touched(object sender, InteractableObjectEventArgs e)
    {

    }

    protected virtual void Untouched(object sender, InteractableObjectEventArgs e)
    {

    }

    protected virtual void Grabbed(object sender, InteractableObjectEventArgs e)
    {

    }

    protected virtual void Ungrabbed(object sender, InteractableObjectEventArgs e)
    {

    }

    protected virtual void Used(object sender, InteractableObjectEventArgs e)
    {

    }

    protected virtual void Unused(object sender, InteractableObjectEventArgs e)
    {

    }

    protected virtual void EnteredSnapDropZone(object sender, InteractableObjectEventArgs e)
    {

    }

    protected virtual void ExitedSnapDropZone(object sender, InteractableObjectEventArgs e)
    {

    }

    protected virtual void SnappedToDropZone(object sender, InteractableObjectEventArgs e)
    {

    }

    protected virtual void UnsnappedFromDropZone(object sender, InteractableObjectEventArgs e)
    {

    }
}
