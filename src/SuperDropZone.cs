/*
 * Extends the VRTK snap drop zone so that one zone tracks many interactable objects at once. Each
 * object gets its own SuperDropZoneObject status record, which holds its snap flags, the colliders
 * it has inside the zone and handles to its pending coroutines. On trigger entry an object is
 * registered and subscribed to grab events, and while it is held it is marked to snap and
 * highlighted. Releasing it schedules an end-of-frame snap that moves it into place and applies
 * the snap type. When its last collider leaves, it is unsnapped at once if held, or after a delay
 * when unsnapOnExit is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VRTK;

/// <summary>
/// ExecuteAlways makes Update run in edit mode too, which is where CreateHighlightersInEditor
/// builds the highlight objects; steps that must act only in play mode test Application.isPlaying
/// themselves.
/// </summary>
[ExecuteAlways]
public class SuperDropZone : VRTK_SnapDropZone
{
    [Tooltip("If this is checked objects will be snapped to the drop location (this objects transform) and only 1 object will be allowed at a time")]
    public bool snapObjects = true;
    /// <summary>
    /// When set, an object left free in the zone is checked for unsnapping once its last collider
    /// has been outside the trigger for unsnapTimeAfterExit seconds.
    /// </summary>
    public bool unsnapOnExit;
    /// <summary>
    /// Delay in seconds passed to WaitToCheckCanUnsnap; re-entering the trigger before it ends
    /// cancels the pending check.
    /// </summary>
    public float unsnapTimeAfterExit = 0.5f;
    
    [SerializeField] private List<VRTK_InteractableObject> currentObjectsInDropZone; // preview of objects in the drop zone (for inspector)
    [SerializeField] private List<VRTK_InteractableObject> currentSnappedObjects; // preview of snapped objects in the drop zone (for inspector)
    [SerializeField] private List<VRTK_InteractableObject> defaultSnappedObjects;

    /// <summary>
    /// Per-object status keyed by the interactable; entries are ensured in
    /// AddCurrentValidSnapObject and removed in CheckCanUnsnap only for an object that is still
    /// held when it leaves.
    /// </summary>
    [SerializeField] private Dictionary<VRTK_InteractableObject, SuperDropZoneObject> statuses;

    [Header("FOR TESTING")]

    public bool debugging;

    protected float currentFlashTime;
    /// <summary>
    /// While true, snapping skips the end-of-frame delay and the movement coroutine and places
    /// objects at once; ResnapObjects sets it only for the length of its loop.
    /// </summary>
    protected bool skipTransition;

    /// <summary>
    /// Raised from SnapObject as soon as a drop is accepted, before the object is added to
    /// CurrentSnappedObjects and before it has moved; OnObjectSnappedToDropZone fires later, once
    /// the snap type has been applied.
    /// </summary>
    public event SnapDropZoneEventHandler ObjectDroppedInDropZone;

    /// <summary>
    /// Lazily creates the serialized list so callers never receive null; the same pattern backs the
    /// other two lists and Statuses below.
    /// </summary>
    public List<VRTK_InteractableObject> CurrentObjectsInDropZone 
    {
        get { 
            if (currentObjectsInDropZone == null)
                currentObjectsInDropZone = new List<VRTK_InteractableObject>();
            
            return currentObjectsInDropZone; 
        }
    }

    public List<VRTK_InteractableObject> CurrentSnappedObjects
    {
        get { 
            if (currentSnappedObjects == null)
                currentSnappedObjects = new List<VRTK_InteractableObject>();
            
            return currentSnappedObjects; 
        }
    }

    public List<VRTK_InteractableObject> DefaultSnappedObjects
    {
        get { 
            if (defaultSnappedObjects == null)
                defaultSnappedObjects = new List<VRTK_InteractableObject>();
            
            return defaultSnappedObjects; 
        }
    }

    protected Dictionary<VRTK_InteractableObject, SuperDropZoneObject> Statuses
    {
        get
        {
            if (statuses == null)
                statuses = new Dictionary<VRTK_InteractableObject, SuperDropZoneObject>();

            return statuses;
        }
    }

    public override void OnObjectEnteredSnapDropZone(SnapDropZoneEventArgs e)
    {
        // The object is passed as the log context so selecting the message in the console points
        // at it; the other debug logs follow the same pattern.
        if(debugging) Debug.Log("OnObjectEnteredSnapDropZone", e.snappedObject);
        base.OnObjectEnteredSnapDropZone(e);
    }

    public override void OnObjectExitedSnapDropZone(SnapDropZoneEventArgs e)
    {
        if(debugging) Debug.Log("OnObjectExitedSnapDropZone", e.snappedObject);
        base.OnObjectExitedSnapDropZone(e);
    }

    /// <summary>
    /// Raises ObjectDroppedInDropZone only when it has subscribers, so a zone with no listeners
    /// only logs.
    /// </summary>
    public virtual void OnObjectDroppedInDropZone(SnapDropZoneEventArgs e)
    {
        if(debugging) Debug.Log("OnObjectDroppedInDropZone", e.snappedObject);
        if (ObjectDroppedInDropZone != null)
        {
            ObjectDroppedInDropZone(this, e);
        }
    }

    public override void OnObjectSnappedToDropZone(SnapDropZoneEventArgs e)
    {
        if(debugging) Debug.Log("OnObjectSnappedToDropZone", e.snappedObject);
        base.OnObjectSnappedToDropZone(e);
    }

    /// <summary>
    /// Runs this zone's per-object unsnap bookkeeping before the base event fires, so listeners
    /// already see the object gone from CurrentSnappedObjects.
    /// </summary>
    public override void OnObjectUnsnappedFromDropZone(SnapDropZoneEventArgs e)
    {
        if(debugging) Debug.Log("OnObjectUnsnappedFromDropZone", e.snappedObject);
        UnsnapObject(e.snappedObject.GetComponent<VRTK_InteractableObject>());
        base.OnObjectUnsnappedFromDropZone(e);
    }

    public override void ForceSnap(GameObject interactableObject)
    {
        // Looks up the interactable on the object or its parents so a child object may be passed;
        // a null result is ignored by the overload below.
        ForceSnap(interactableObject.GetComponentInParent<VRTK_InteractableObject>());
    }

    protected override void ForceSnap(VRTK_InteractableObject interactableObject)
    {
        if (interactableObject != null)
        {
            if(debugging) Debug.Log("Force Snap " + interactableObject.name);
            
            // Registration ensures the status record that the following lines read; the return
            // below only guards against a record still being absent.
            AddCurrentValidSnapObject(interactableObject);

            if (!Statuses.ContainsKey(interactableObject))
                return;

            if (Statuses[interactableObject].attemptTransitionAtEndOfFrameRoutine != null)
            {
                StopCoroutine(Statuses[interactableObject].attemptTransitionAtEndOfFrameRoutine);
            }

            if (Statuses[interactableObject].checkCanSnapRoutine != null)
            {
                StopCoroutine(Statuses[interactableObject].checkCanSnapRoutine);
            }

            // A held object would fail the not-grabbed test in SnapObjectToZone, so any hand is
            // made to release it first.
            if (interactableObject.IsGrabbed())
            {
                interactableObject.ForceStopInteracting();
            }

            // Coroutines cannot start on an inactive object, so an inactive zone does nothing
            // further here.
            if (gameObject.activeInHierarchy)
            {
                // In the editor, or while ResnapObjects runs, the snap happens at once; in play it
                // waits for the end of the frame so the release has settled before SnapObject
                // checks grab state.
                if (!Application.isPlaying || skipTransition)
                {
                    AttemptForceSnap(interactableObject);
                }
                else
                {
                    Statuses[interactableObject].attemptTransitionAtEndOfFrameRoutine = StartCoroutine(AttemptForceSnapAtEndOfFrame(interactableObject));
                }
            }
        }
    }

    public override void ForceUnsnap()
    {
        if (snapObjects && CurrentSnappedObjects.Count > 0)
        {
            // Iterates a copy because each unsnap can remove the object from
            // CurrentSnappedObjects.
            foreach (var interactableObject in new List<VRTK_InteractableObject>(CurrentSnappedObjects)) ForceUnsnap(interactableObject);
        }
    }
        
    public virtual void ForceUnsnap(VRTK_InteractableObject interactableObject)
    {
        // Unsnaps only an object that is listed, flagged as snapped, not held and accepted by the
        // policy check.
        if (interactableObject != null && CurrentSnappedObjects.Contains(interactableObject) && Statuses[interactableObject].isSnapped && ValidSnapObject(interactableObject, false))
        {
            if(debugging) Debug.Log("Force Unsnap " + interactableObject.name);
            interactableObject.ToggleSnapDropZone(this, false);
        }
    }

    /// <summary>
    /// True when any object in the valid list is currently held; a resting snapped object alone
    /// does not count, which lets an optional highlight hide once nothing is carried over the zone.
    /// </summary>
    public override bool ValidSnappableObjectIsHovering()
    {
        for(int i = 0; i < currentValidSnapInteractableObjects.Count; i++)
        {
            if (currentValidSnapInteractableObjects[i].IsGrabbed())
            {
                return true;
            }
        }
        return false;
    }

    public override bool IsObjectHovering(GameObject interactableObject)
    {
        VRTK_InteractableObject io = interactableObject.GetComponentInParent<VRTK_InteractableObject>();
        return io != null ? currentValidSnapInteractableObjects.Contains(io) : false;
    }

    public override bool IsInteractableObjectHovering(VRTK_InteractableObject interactableObject)
    {
        return interactableObject != null ? currentValidSnapInteractableObjects.Contains(interactableObject) : false;
    }

    public override List<GameObject> GetHoveringObjects()
    {
        List<GameObject> returnList = new List<GameObject>();
        for (int i = 0; i < currentValidSnapInteractableObjects.Count; i++)
        {
            VRTK_SharedMethods.AddListValue(returnList, currentValidSnapInteractableObjects[i].gameObject);
        }
        return returnList;
    }

    public virtual bool IsObjectSnapped(GameObject interactableObject)
    {
        VRTK_InteractableObject io = interactableObject.GetComponentInParent<VRTK_InteractableObject>();
        return io != null ? CurrentSnappedObjects.Contains(io) : false;
    }

    /// <summary>
    /// Returns false for an object with no status, so it reports true only between SnapObject
    /// starting the move and CompleteSnap finishing it.
    /// </summary>
    public virtual bool IsObjectBeingSnapped(GameObject interactableObject)
    {
        VRTK_InteractableObject io = interactableObject.GetComponentInParent<VRTK_InteractableObject>();
        return io != null && Statuses.ContainsKey(io) ? Statuses[io].isBeingSnapped : false;
    }

    #region Monobehaviour Overrides

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Runs from Start in play mode to re-apply the snaps stored in the serialized list. Each
    /// object is activated and taken out of the list first so SnapObject can add it back, and
    /// skipTransition makes ForceSnap place it at once instead of by coroutine. A copy is iterated
    /// because the list changes inside the loop.
    /// </summary>
    protected virtual void ResnapObjects()
    {
        skipTransition = true;
        foreach( VRTK_InteractableObject io in new List<VRTK_InteractableObject>(CurrentSnappedObjects))
        {
            io.gameObject.SetActive(true);
            CurrentSnappedObjects.Remove(io);
            ForceSnap(io);
        }
        skipTransition = false;
    }

    /// <summary>
    /// Resets clone and highlight state, resolves the default object's interactable from the
    /// configured GameObject, turns off highlight shadows, and in play mode force-snaps the default
    /// object.
    /// </summary>
    protected override void OnEnable()
    {
        objectToClone = null;
        clonedObjectColliderStates = new bool[0];
        isHighlighted = false;
        if (defaultSnappedObject != null && defaultSnappedInteractableObject == null)
        {
            defaultSnappedInteractableObject = defaultSnappedObject.GetComponentInParent<VRTK_InteractableObject>();
        }
        DisableHighlightShadows();
        if (!VRTK_SharedMethods.IsEditTime() && Application.isPlaying && defaultSnappedInteractableObject != null)
        {
            ForceSnap(defaultSnappedInteractableObject);
        }
    }

    protected virtual void Start()
    {
        if (Application.isPlaying)
        {
            ResnapObjects();
        }
    }

    /// <summary>
    /// Stops every per-object coroutine. Only checkCanUnsnapRoutine is reset to null, because
    /// CheckObjectColliders uses a null handle to decide whether a new delayed unsnap check may
    /// start.
    /// </summary>
    protected override void OnDisable()
    {
        foreach (SuperDropZoneObject status in Statuses.Values)
        {
            if (status.transitionInPlaceRoutine != null)
            {
                StopCoroutine(status.transitionInPlaceRoutine);
            }
            if (status.attemptTransitionAtEndOfFrameRoutine != null)
            {
                StopCoroutine(status.attemptTransitionAtEndOfFrameRoutine);
            }
            if (status.checkCanSnapRoutine != null)
            {
                StopCoroutine(status.checkCanSnapRoutine);
            }
            if (status.checkCanUnsnapRoutine != null)
            {
                StopCoroutine(status.checkCanUnsnapRoutine);
                status.checkCanUnsnapRoutine = null;
            }
        }
        if (overridePreviousStateAtEndOfFrameRoutine != null)
        {
            StopCoroutine(overridePreviousStateAtEndOfFrameRoutine);
        }
        SetHighlightObjectActive(false);
        // Grab and ungrab handlers are removed here, but the objects stay in the valid list.
        UnregisterAllUngrabEvents();
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Order matters: CheckForNull removes destroyed entries before the collider, snapped-item and
    /// validity checks touch them, and previousPrefab is stored only after CheckPrefabUpdate has
    /// compared it, so a prefab change is acted on once.
    /// </summary>
    protected override void Update()
    {
        CheckForNull();
        CheckObjectColliders();
        CheckSnappedItemExists();
        CheckPrefabUpdate();
        CreateHighlightersInEditor();
        CheckCurrentValidSnapObjectStillValid();
        previousPrefab = highlightObjectPrefab;
        SetObjectHighlight();
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        ProcessEnteredCollider(collider);
    }

    protected override void OnTriggerExit(Collider collider)
    {
        ProcessExitedCollider(collider);
    }

    #endregion

    protected virtual VRTK_InteractableObject GetInteractable(Collider collider)
    {
        // Searches parents so any child collider maps to the interactable above it; one object can
        // therefore enter through several colliders, each tracked separately in its status.
        return collider.GetComponentInParent<VRTK_InteractableObject>(); 
    }

    protected virtual void ProcessEnteredCollider(Collider collider)
    {
        VRTK_InteractableObject io = GetInteractable(collider);
        // Passing false as checkGrabState skips the grab test, so a resting or thrown object is
        // registered too; only the policy list can reject it here.
        if (io != null && ValidSnapObject(io, true, false) && enabled)
        {
            AddCurrentValidSnapObject(io);
            // Colliders are added without duplicates so each of the object's colliders counts once
            // toward collidersInDropZone.
            VRTK_SharedMethods.AddListValue(Statuses[io].collidersInDropZone, collider, true);
            // Coming back in cancels a pending delayed unsnap. Example: with unsnapTimeAfterExit
            // 0.5, an object that leaves and re-enters after 0.3 seconds stays snapped.
            if (Statuses[io].checkCanUnsnapRoutine != null)
            {
                StopCoroutine(Statuses[io].checkCanUnsnapRoutine);
                Statuses[io].checkCanUnsnapRoutine = null;
            }
            CheckCanSnap(io);
        }
    }

    protected virtual void ProcessExitedCollider(Collider collider)
    {
        VRTK_InteractableObject io = GetInteractable(collider);
        // Exits of unregistered objects are ignored, and so are exits while an object is moving
        // into place, so the snap transition itself cannot trigger an unsnap.
        if (io != null)
            if (currentValidSnapInteractableObjects.Contains(io) && !Statuses[io].isBeingSnapped)
            {
                Statuses[io].collidersInDropZone.Remove(collider);
                // Only the last collider leaving counts as the object exiting; with two colliders
                // inside, the first exit just shortens the list.
                if (Statuses[io].collidersInDropZone.Count == 0)
                {
                    // A held object is checked for unsnap at once; a free one only after the
                    // delay, and only when unsnapOnExit is set.
                    if (io.IsGrabbed())
                    {
                        CheckCanUnsnap(io);
                    }   
                    else
                    {
                        if (unsnapOnExit)
                            Statuses[io].checkCanUnsnapRoutine = StartCoroutine(WaitToCheckCanUnsnap(io, unsnapTimeAfterExit));
                    }
                }
            }
    }

    protected override void CheckCanSnap(VRTK_InteractableObject interactableObject)
    {
        // ValidSnapObject with grabState true requires the object to be held, so only an object
        // carried over the zone is highlighted and marked to snap.
        if (interactableObject != null && ValidSnapObject(interactableObject, true))
        {
            AddCurrentValidSnapObject(interactableObject);
            // With snapObjects set and one object already snapped the zone is full, so a second
            // object is registered but gets no highlight and no willSnap.
            if (!DropZoneIsFull())
            {
                ToggleHighlight(interactableObject, true);
                interactableObject.SetSnapDropZoneHover(this, true);
                // The entered event fires once per change of willSnap from false to true, not on
                // every collider or grab.
                if (!Statuses[interactableObject].willSnap)
                {
                    OnObjectEnteredSnapDropZone(SetSnapDropZoneEvent(interactableObject.gameObject));
                }
                Statuses[interactableObject].willSnap = true;
                ToggleHighlightColor();
            }
        }
    }

    protected override void CheckCanUnsnap(VRTK_InteractableObject interactableObject)
    {
        // The isBeingSnapped test keeps an object that is mid-transition from being unsnapped.
        if (interactableObject != null && currentValidSnapInteractableObjects.Contains(interactableObject) && ValidUnsnap(interactableObject) && !Statuses[interactableObject].isBeingSnapped)
        {
            if (Statuses[interactableObject].isSnapped && CurrentSnappedObjects.Contains(interactableObject))
            {
                ForceUnsnap(interactableObject);
            }

            // Removal also unsubscribes its grab events and drops it from
            // CurrentObjectsInDropZone, but leaves its status record.
            RemoveCurrentValidSnapObject(interactableObject);

            // The highlight and willSnap are kept while another held valid object still hovers
            // over the zone.
            if (!ValidSnappableObjectIsHovering())
            {
                ToggleHighlight(interactableObject, false);
                Statuses[interactableObject].willSnap = false;
            }
            interactableObject.SetSnapDropZoneHover(this, false);
            // The exited event and the removal of the status happen only if the object is still
            // held and passes policy; a free object that drifted out keeps its status record.
            if (ValidSnapObject(interactableObject, true))
            {
                ToggleHighlightColor();
                OnObjectExitedSnapDropZone(SetSnapDropZoneEvent(interactableObject.gameObject));
                Statuses.Remove(interactableObject);
            }
        }
    }

    /// <summary>
    /// Returns false for null, or when checkGrabState is true and the object's grab state differs
    /// from grabState; otherwise true unless the policy list rejects it. Example:
    /// ValidSnapObject(io, false) on a held object is false.
    /// </summary>
    protected override bool ValidSnapObject(VRTK_InteractableObject interactableObject, bool grabState, bool checkGrabState = true)
    {
        if (interactableObject != null && (!checkGrabState || interactableObject.IsGrabbed() == grabState))
        {
            return !VRTK_PolicyList.Check(interactableObject.gameObject, validObjectListPolicy);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// A held object may always unsnap. A free one may only when it is allowed to drop anywhere
    /// and, with the joint snap type, the joint's breakForce is finite; an infinite breakForce
    /// keeps a free object snapped.
    /// </summary>
    protected override bool ValidUnsnap(VRTK_InteractableObject interactableObject)
    {
        return (interactableObject.IsGrabbed()) || ((snapType != SnapTypes.UseJoint || !float.IsInfinity(GetComponent<Joint>().breakForce)) && interactableObject.validDrop == VRTK_InteractableObject.ValidDropTypes.DropAnywhere);
    }

    /// <summary>
    /// Never full when snapObjects is off, so any number of objects can snap; with it on, one
    /// snapped object fills the zone.
    /// </summary>
    protected virtual bool DropZoneIsFull()
    {
        return snapObjects && CurrentSnappedObjects.Count >= 1; 
    }
    
    protected override void SnapObject(VRTK_InteractableObject interactableObject)
    {
        bool emptyDropZone = !DropZoneIsFull();
        // Snapping needs willSnap, set by CheckCanSnap or AttemptForceSnap, plus an object that is
        // not yet snapped, not held and accepted by policy; an object already in a snap drop zone
        // is refused below as well.
        bool validSnapObject = Statuses[interactableObject].willSnap && !Statuses[interactableObject].isSnapped && ValidSnapObject(interactableObject, false);

        if (emptyDropZone && validSnapObject && !interactableObject.IsInSnapDropZone())
        {
            if (highlightObject != null)
            {
                SetHighlightObjectActive(false);
            }
            // The target scale is taken before the move starts, storing the object's local scale
            // first when scaling on snap is enabled.
            Vector3 newScale = GetNewLocalScale(interactableObject);
            if (Statuses[interactableObject].transitionInPlaceRoutine != null)
            {
                StopCoroutine(Statuses[interactableObject].transitionInPlaceRoutine);
            }
            // isBeingSnapped blocks exits and unsnaps until CompleteSnap clears it; isSnapped is
            // set now so a repeated attempt before the move ends is refused.
            Statuses[interactableObject].isBeingSnapped = true;
            Statuses[interactableObject].isSnapped = true;

            OnObjectDroppedInDropZone(SetSnapDropZoneEvent(interactableObject.gameObject));
            // When AddListValue reports false, the parent and kinematic flag returned by
            // GetPreviousState are put back on the object.
            if (!SharedMethods.AddListValue(CurrentSnappedObjects, interactableObject, true))
            {
                Transform previousParent;
                bool previousKinematic;
                bool previousGrabbable;
                interactableObject.GetPreviousState(out previousParent, out previousKinematic, out previousGrabbable);
                interactableObject.transform.parent = previousParent;
                interactableObject.isKinematic = previousKinematic;
            }

            // The inherited zone-wide isSnapped flag follows whether the zone is full, separately
            // from the per-object flags; UnsnapObject clears it again.
            if (DropZoneIsFull()) isSnapped = true;

            if (cloneNewOnUnsnap)
            {
                CreatePermanentClone();
            }

            if (gameObject.activeInHierarchy)
            {
                GameObject targetSettings;
                // With snapObjects the object moves to the highlight object, or to the zone when
                // there is none; otherwise it is its own target, so only its scale changes.
                if (snapObjects)
                {
                    targetSettings = (highlightObject != null ? highlightObject : this.gameObject);
                }
                else
                {
                    targetSettings = interactableObject.gameObject;
                }

                if (!Application.isPlaying || skipTransition)
                {
                    CompleteSnap(interactableObject, targetSettings, newScale);
                }
                else
                {
                    Statuses[interactableObject].transitionInPlaceRoutine = StartCoroutine(UpdateTransformDimensions(interactableObject, targetSettings, newScale, snapDuration));
                }
            }
            // Records this zone on the object, which the IsInSnapDropZone test above reads on
            // later attempts.
            interactableObject.ToggleSnapDropZone(this, true);
        }

        // Runs even when the snap was refused. A snapped object that is now held loses isSnapped,
        // and willSnap becomes its opposite: a snapped free object ends with isSnapped true and
        // willSnap false, while a refused one keeps willSnap true for the next attempt.
        Statuses[interactableObject].isSnapped = Statuses[interactableObject].isSnapped && (interactableObject == null || !interactableObject.IsGrabbed());
        Statuses[interactableObject].willSnap = !Statuses[interactableObject].isSnapped;
        Statuses[interactableObject].wasSnapped = false;
    }

    protected override void UnsnapObject()
    {

    }

    /// <summary>
    /// Removes a listed object from the valid and snapped lists, clears the zone-wide flag when no
    /// longer full, marks the status wasSnapped, resets the joint and stops any move in progress.
    /// It then restores the permanent clone when cloning is on and schedules CheckCanSnap at the
    /// end of the frame, so an object still held over the zone is highlighted again.
    /// </summary>
    protected virtual void UnsnapObject(VRTK_InteractableObject interactableObject)
    {
        if (CurrentSnappedObjects.Contains(interactableObject))
        {
            if (debugging) Debug.Log("Unsnapping " + interactableObject.name, this);
            ResetPermanentCloneColliders(interactableObject.gameObject);
            RemoveCurrentValidSnapObject(interactableObject);
            CurrentSnappedObjects.Remove(interactableObject);
            if (!DropZoneIsFull()) isSnapped = false;
        }
        Statuses[interactableObject].isSnapped = false;
        Statuses[interactableObject].wasSnapped = true;
        ResetSnapDropZoneJoint();

        if (Statuses[interactableObject].transitionInPlaceRoutine != null)
        {
            StopCoroutine(Statuses[interactableObject].transitionInPlaceRoutine);
        }
        if (cloneNewOnUnsnap)
        {
            ResnapPermanentClone();
        }

        if (Statuses[interactableObject].checkCanSnapRoutine != null)
            StopCoroutine(Statuses[interactableObject].checkCanSnapRoutine);

        if (gameObject.activeInHierarchy)
        {
            Statuses[interactableObject].checkCanSnapRoutine = StartCoroutine(CheckCanSnapObjectAtEndOfFrame(interactableObject));
        }
    }

    /// <summary>
    /// Subscribes to grab and ungrab only when the object is newly added to the valid list, so
    /// repeated calls do not stack handlers; the status record and the CurrentObjectsInDropZone
    /// entry are ensured on every call.
    /// </summary>
    protected override void AddCurrentValidSnapObject(VRTK_InteractableObject interactableObject)
    {
        if (interactableObject != null)
        {
            if (VRTK_SharedMethods.AddListValue(currentValidSnapInteractableObjects, interactableObject, true))
            {
                if(debugging) Debug.Log(interactableObject.name + " - Added Valid Object", interactableObject);
                interactableObject.InteractableObjectGrabbed += InteractableObjectGrabbed;
                interactableObject.InteractableObjectUngrabbed += InteractableObjectUngrabbed;
            }

            VRTK_SharedMethods.AddDictionaryValue(Statuses, interactableObject, new SuperDropZoneObject());

            VRTK_SharedMethods.AddListValue(CurrentObjectsInDropZone, interactableObject, true);
        }
    }

    /// <summary>
    /// Unsubscribes only when the object was really in the valid list, mirroring the subscription
    /// above; the status record is left in place.
    /// </summary>
    protected override void RemoveCurrentValidSnapObject(VRTK_InteractableObject interactableObject)
    {
        if (interactableObject != null && currentValidSnapInteractableObjects.Remove(interactableObject))
        {
            if(debugging) Debug.Log("Removed Valid Object", interactableObject);
            interactableObject.InteractableObjectGrabbed -= InteractableObjectGrabbed;
            interactableObject.InteractableObjectUngrabbed -= InteractableObjectUngrabbed;

            CurrentObjectsInDropZone.Remove(interactableObject);
        }
    }

    protected override void UnregisterAllUngrabEvents()
    {
        for (int i = 0; i < currentValidSnapInteractableObjects.Count; i++)
        {
            if (currentValidSnapInteractableObjects[i] != null)
            {
                currentValidSnapInteractableObjects[i].InteractableObjectGrabbed -= InteractableObjectGrabbed;
                currentValidSnapInteractableObjects[i].InteractableObjectUngrabbed -= InteractableObjectUngrabbed;
            }
        }
    }

    /// <summary>
    /// A copy is iterated because ForceUnsnap can change the list. A snapped object whose
    /// GameObject has become inactive is unsnapped and the unsnapped event is raised, which also
    /// runs UnsnapObject for it.
    /// </summary>
    protected override void CheckSnappedItemExists()
    {
        foreach (var io in new List<VRTK_InteractableObject>(CurrentSnappedObjects))
        {
            bool statusExists = io != null ? Statuses.ContainsKey(io) : false;
            if (io != null && statusExists && Statuses[io].isSnapped && (!CurrentSnappedObjects.Contains(io) || !io.gameObject.activeInHierarchy))
            {
                ForceUnsnap(io);
                OnObjectUnsnappedFromDropZone(SetSnapDropZoneEvent(io != null ? io.gameObject : null));
            }
        }
    }

    /// <summary>
    /// When the highlight prefab has changed since the last frame, the old highlight object is
    /// deleted; Update then records the new prefab.
    /// </summary>
    protected override void CheckPrefabUpdate()
    {
        if (previousPrefab != null && previousPrefab != highlightObjectPrefab)
        {
            DeleteHighlightObject();
        }
    }

    /// <summary>
    /// True when at least one status is not snapped; false for an empty dictionary.
    /// </summary>
    protected virtual bool AnyNotSnapped()
    {
        foreach (SuperDropZoneObject record in Statuses.Values)
        {
            if (!record.isSnapped)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when at least one status is marked to snap; false for an empty dictionary.
    /// </summary>
    protected virtual bool AnyWillSnap()
    {
        foreach (SuperDropZoneObject record in Statuses.Values)
        {
            if (record.willSnap)
            {
                return true;
            }
        }
        return false;
    }


    protected override void ToggleHighlight(VRTK_InteractableObject interactableObject, bool state)
    {
        // With state true the grab test is kept, so only a held object turns the highlight on;
        // with state false the grab test is skipped and only policy decides.
        if (highlightObject != null && ValidSnapObject(interactableObject, true, state))
        {
            SetHighlightObjectActive(state);
        }
    }

    /// <summary>
    /// In snap mode an always-active highlight is turned on while the zone is not full, and an
    /// optional one hides once no held valid object hovers. Without snapObjects an always-active
    /// highlight stays on, and an optional one hides only when every status is snapped, including
    /// when there are none.
    /// </summary>
    protected override void SetObjectHighlight()
    {
        if (snapObjects)
        {
            if (highlightAlwaysActive && !isSnapped && !isHighlighted)
            {
                SetHighlightObjectActive(true);
                ToggleHighlightColor();
            }
            if (!highlightAlwaysActive && isHighlighted && !ValidSnappableObjectIsHovering())
            {
                SetHighlightObjectActive(false);
            }
        }
        else
        {
            if (highlightAlwaysActive && !isHighlighted)
            {
                SetHighlightObjectActive(true);
                ToggleHighlightColor();
            }
            if (!highlightAlwaysActive && isHighlighted && !AnyNotSnapped())
            {
                SetHighlightObjectActive(false);
            }
        }
    }

    /// <summary>
    /// isHighlighted follows the highlight object's active state and stays unchanged when no
    /// highlight object exists.
    /// </summary>
    protected override void SetHighlightObjectActive(bool state)
    {
        if (highlightObject != null)
        {
            highlightObject.SetActive(state);
            isHighlighted = state;
        }
    }

    /// <summary>
    /// Colours only in play mode, with an always-active highlight and at least one unsnapped
    /// status. The valid colour is used when some status will snap and that colour is not clear;
    /// otherwise the normal highlight colour is used.
    /// </summary>
    protected override void ToggleHighlightColor()
    {
        if (Application.isPlaying && highlightAlwaysActive && AnyNotSnapped() && objectHighlighter != null)
        {
            Color highlightToUse;
            if (AnyWillSnap() && validHighlightColor != Color.clear)
            {
                highlightToUse = validHighlightColor;
            }
            else
            {
                highlightToUse = highlightColor;    
            }
            objectHighlighter.Highlight(highlightToUse);
        }
    }

    /// <summary>
    /// At edit time only: builds the highlight objects, warns when the joint snap type has no
    /// Joint, re-links child objects and shows the editor preview according to
    /// displayDropZoneInEditor.
    /// </summary>
    protected override void CreateHighlightersInEditor()
    {
        if (VRTK_SharedMethods.IsEditTime())
        {
            GenerateHighlightObject();
            if (snapType == SnapTypes.UseJoint && GetComponent<Joint>() == null)
            {
                VRTK_Logger.Warn(VRTK_Logger.GetCommonMessage(VRTK_Logger.CommonMessageKeys.REQUIRED_COMPONENT_MISSING_FROM_GAMEOBJECT, "SnapDropZone:" + this.name, "Joint", "the same", " because the `Snap Type` is set to `Use Joint`"));
            }
            GenerateEditorHighlightObject();
            ForceSetObjects();
            if (highlightEditorObject != null)
            {
                highlightEditorObject.SetActive(displayDropZoneInEditor);
            }
        }
    }

    /// <summary>
    /// Drops an object from the valid list once it reports a different stored snap drop zone, and
    /// hides an optional highlight when that happens.
    /// </summary>
    protected override void CheckCurrentValidSnapObjectStillValid()
    {
        for (int i = 0; i < currentValidSnapInteractableObjects.Count; i++)
        {
            VRTK_InteractableObject io = currentValidSnapInteractableObjects[i];
            if (io != null && io.GetStoredSnapDropZone() != null && io.GetStoredSnapDropZone() != this)
            {
                RemoveCurrentValidSnapObject(io);
                if (isHighlighted && highlightObject != null && !highlightAlwaysActive)
                {
                    SetHighlightObjectActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Unity's overloaded equality makes destroyed objects compare equal to null, so this also
    /// prunes entries whose GameObjects were destroyed.
    /// </summary>
    protected virtual void CheckForNull()
    {
        currentValidSnapInteractableObjects.RemoveAll(io => io == null);
        CurrentObjectsInDropZone.RemoveAll(io => io == null);
        CurrentSnappedObjects.RemoveAll(io => io == null);
    }

    /// <summary>
    /// Polled every frame so that destroyed, disabled or deactivated colliders are handled even
    /// without a trigger exit call, then applies the same exit rules when none of an object's
    /// colliders remain.
    /// </summary>
    protected virtual void CheckObjectColliders()
    {
        for (int i = 0; i < currentValidSnapInteractableObjects.Count; i++)
        {
            VRTK_InteractableObject io = currentValidSnapInteractableObjects[i];
            if (io != null && Statuses.ContainsKey(io))
            {
                // A copy is iterated because ProcessExitedCollider removes from the original list.
                foreach (Collider col in new List<Collider>(Statuses[io].collidersInDropZone))
                {
                    if (col == null)
                    {
                        Statuses[io].collidersInDropZone.Remove(col);
                    }
                    else if (!col.enabled || !col.gameObject.activeInHierarchy)
                    {
                        ProcessExitedCollider(col);
                    }
                }

                // The status is checked again because the exit processing above may already have
                // removed it.
                bool canCheckUnsnap = Application.isPlaying && Statuses.ContainsKey(io);
                if (canCheckUnsnap && Statuses[io].collidersInDropZone.Count == 0)
                {
                    if (io.IsGrabbed())
                    {
                        CheckCanUnsnap(io);
                    }
                    else
                    {
                        // The null check keeps to one delayed check per object; without it a new
                        // wait would start every frame while a free object lies outside.
                        if (unsnapOnExit && Statuses[io].checkCanUnsnapRoutine == null)
                            Statuses[io].checkCanUnsnapRoutine = StartCoroutine(WaitToCheckCanUnsnap(io, unsnapTimeAfterExit));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills any empty highlight field from an existing child found by name; nothing is created
    /// here.
    /// </summary>
    protected override void ForceSetObjects()
    {
        // Editor Object
        if (highlightEditorObject == null)
        {
            Transform highlightEditorObjectTransform = this.transform.Find(ObjectPath(HIGHLIGHT_EDITOR_OBJECT_NAME));
            highlightEditorObject = highlightEditorObjectTransform ? highlightEditorObjectTransform.gameObject : null;
        }
        // Highlight Object
        if (highlightObject == null)
        {
            Transform highlightObjectTransform = this.transform.Find(ObjectPath(HIGHLIGHT_OBJECT_NAME));
            highlightObject = highlightObjectTransform ? highlightObjectTransform.gameObject : null;
        }
        // Container
        if (highlightContainer == null)
        {
            Transform highlightContainerTransform = this.transform.Find(HIGHLIGHT_CONTAINER_NAME);
            highlightContainer = highlightContainerTransform ? highlightContainerTransform.gameObject : null;
        }
    }

    protected override void GenerateContainer()
    {
        // A new container is created when the field is empty or no child of that name exists, with
        // an identity local transform so highlights line up with the zone.
        if (highlightContainer == null || this.transform.Find(HIGHLIGHT_CONTAINER_NAME) == null)
        {
            highlightContainer = new GameObject(HIGHLIGHT_CONTAINER_NAME);
            highlightContainer.transform.SetParent(this.transform);
            highlightContainer.transform.localPosition = Vector3.zero;
            highlightContainer.transform.localRotation = Quaternion.identity;
            highlightContainer.transform.localScale = Vector3.one;
        }
    }

    protected override void DisableHighlightShadows()
    {
        if (highlightObject != null)
        {
            Renderer[] highlightRenderers = highlightObject.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < highlightRenderers.Length; i++)
            {
                highlightRenderers[i].receiveShadows = false;
                highlightRenderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }
    }

    protected override void SetContainer()
    {
        Transform highlightContainerTransform = this.transform.Find(HIGHLIGHT_CONTAINER_NAME);
        if (highlightContainerTransform != null)
        {
            highlightContainer = highlightContainerTransform.gameObject;
        }
    }

    protected override void GenerateObjects()
    {
        GenerateHighlightObject();
        if (highlightObject != null && objectHighlighter == null)
        {
            InitialiseHighlighter();
        }
    }

    /// <summary>
    /// Restores isTrigger on the object's colliders from the states stored for the clone, matched
    /// by index. Example: three colliders and two stored states leave the third unchanged; with no
    /// stored states nothing changes.
    /// </summary>
    protected override void ResetPermanentCloneColliders(GameObject objectToReset)
    {
        if (objectToReset != null && clonedObjectColliderStates.Length > 0)
        {
            Collider[] allColliders = objectToReset.GetComponentsInChildren<Collider>();
            for (int i = 0; i < allColliders.Length; i++)
            {
                Collider collider = allColliders[i];
                if (clonedObjectColliderStates.Length > i)
                {
                    collider.isTrigger = clonedObjectColliderStates[i];
                }
            }
        }
    }

    /// <summary>
    /// Reactivates the stored clone and force-snaps it into the zone with snapDuration set to zero
    /// during the call, then restores the configured duration.
    /// </summary>
    protected override void ResnapPermanentClone()
    {
        if (objectToClone != null)
        {
            float initialSnapDuration = snapDuration;
            snapDuration = 0f;
            objectToClone.SetActive(true);
            ResetPermanentCloneColliders(objectToClone);
            ForceSnap(objectToClone);
            snapDuration = initialSnapDuration;
        }
    }

    /// <summary>
    /// With applyScalingOnSnap the object's local scale is stored and the zone's world scale is
    /// returned as the target; otherwise the object's current local scale is returned.
    /// </summary>
    protected override Vector3 GetNewLocalScale(VRTK_InteractableObject interactableObject)
    {
        Vector3 newScale = interactableObject.transform.localScale;
        if (applyScalingOnSnap)
        {
            interactableObject.StoreLocalScale();
            newScale = transform.lossyScale;
        }
        return newScale;
    }


    /// <summary>
    /// Waiting for the end of the frame lets the unsnap finish before the object is checked for
    /// snapping again.
    /// </summary>
    protected override IEnumerator CheckCanSnapObjectAtEndOfFrame(VRTK_InteractableObject interactableObject)
    {
        yield return new WaitForEndOfFrame();
        CheckCanSnap(interactableObject);
        yield break;
    }

    /// <summary>
    /// The handle is cleared before CheckCanUnsnap so CheckObjectColliders may start a new wait if
    /// the object is still outside afterwards.
    /// </summary>
    protected virtual IEnumerator WaitToCheckCanUnsnap(VRTK_InteractableObject interactableObject, float duration)
    {
        yield return new WaitForSeconds(duration);
        if (Statuses.ContainsKey(interactableObject)) Statuses[interactableObject].checkCanUnsnapRoutine = null;
        CheckCanUnsnap(interactableObject);
        yield break;
    }

    /// <summary>
    /// Moves the object from its start pose and world scale toward the target over duration
    /// seconds, with physics and grabbing turned off during the move and restored before
    /// CompleteSnap sets the final values.
    /// </summary>
    protected override IEnumerator UpdateTransformDimensions(VRTK_InteractableObject interactableObject, GameObject endSettings, Vector3 endScale, float duration)
    {
        if(debugging) Debug.Log(interactableObject.name + " - Moving Object", interactableObject);
        float elapsedTime = 0f;

        Transform ioTransform = interactableObject.transform;
        Vector3 startPosition = ioTransform.position;
        Quaternion startRotation = ioTransform.rotation;
        Vector3 startScale = ioTransform.lossyScale;

        bool storedKinematicState = interactableObject.isKinematic;
        bool storedGrabState = interactableObject.isGrabbable;

        interactableObject.isKinematic = true;
        interactableObject.isGrabbable = false;

        if(debugging) Debug.Log(interactableObject.name + " - Stored State - " + storedGrabState, interactableObject);

        // The fraction is elapsedTime / duration, with elapsedTime advanced first. Example:
        // duration 0.5 at 0.1 seconds per frame gives about 0.2, 0.4 up to 1.0, and Lerp clamps
        // any fraction above 1. A zero duration runs one pass whose fraction clamps to 1.
        while (elapsedTime <= duration)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime > 0 && ioTransform != null)
            {
                // Without snapObjects only the scale is interpolated and the object stays where it
                // was dropped.
                if (snapObjects && endSettings != null)
                {
                    ioTransform.position = Vector3.Lerp(startPosition, endSettings.transform.position, elapsedTime / duration);
                    ioTransform.rotation = Quaternion.Lerp(startRotation, endSettings.transform.rotation, elapsedTime / duration);
                }
                
                SharedMethods.SetGlobalScale(ioTransform, Vector3.Lerp(startScale, endScale, elapsedTime / duration));
            }
            yield return null;
        }

        interactableObject.isKinematic = storedKinematicState;
        interactableObject.isGrabbable = storedGrabState;

        // With no duration, one more wait for the end of the frame passes before the final
        // placement.
        if (duration <= 0)
        {
            yield return new WaitForEndOfFrame();
        }

        CompleteSnap(interactableObject, endSettings, endScale);
    }

    /// <summary>
    /// Applies the final scale and, when a target exists, its position and rotation, then clears
    /// isBeingSnapped so exits and unsnaps are honoured again, and applies the snap type.
    /// </summary>
    protected virtual void CompleteSnap(VRTK_InteractableObject interactableObject, GameObject endSettings, Vector3 endScale)
    {
        Transform ioTransform = interactableObject.transform;
        if (ioTransform != null)
        {
            SharedMethods.SetGlobalScale(ioTransform, endScale);
            
            if (endSettings != null)
            {
                ioTransform.position = endSettings.transform.position;
                ioTransform.rotation = endSettings.transform.rotation;
            }
        }
        Statuses[interactableObject].isBeingSnapped = false;
        if (debugging) Debug.Log(interactableObject.name + " - Snap Complete");
        SetDropSnapType(interactableObject);
    }

    /// <summary>
    /// Kinematic and parenting save the object's state before changing it; the joint type connects
    /// the object's Rigidbody. The snapped event fires after this, once the object is fully in
    /// place.
    /// </summary>
    protected override void SetDropSnapType(VRTK_InteractableObject interactableObject)
    {
        switch (snapType)
        {
            case SnapTypes.UseKinematic:
                interactableObject.SaveCurrentState();
                interactableObject.isKinematic = true;
                break;
            case SnapTypes.UseParenting:
                interactableObject.SaveCurrentState();
                interactableObject.isKinematic = true;
                interactableObject.transform.SetParent(this.transform);
                break;
            case SnapTypes.UseJoint:
                SetSnapDropZoneJoint(interactableObject.GetComponent<Rigidbody>());
                break;
            default:
                break;
        }
        OnObjectSnappedToDropZone(SetSnapDropZoneEvent(interactableObject.gameObject));
    }

    /// <summary>
    /// Logs an error and leaves the joint unchanged when the zone has no Joint or the object has no
    /// Rigidbody; otherwise connects it and saves the joint's collision flag before enabling
    /// collision.
    /// </summary>
    protected override void SetSnapDropZoneJoint(Rigidbody snapTo)
    {
        Joint joint = GetComponent<Joint>();
        if (joint == null)
        {
            VRTK_Logger.Error(VRTK_Logger.GetCommonMessage(VRTK_Logger.CommonMessageKeys.REQUIRED_COMPONENT_MISSING_FROM_GAMEOBJECT, "SnapDropZone:" + this.name, "Joint", "the same", " because the `Snap Type` is set to `Use Joint`"));
            return;
        }

        if (snapTo == null)
        {
            VRTK_Logger.Error(VRTK_Logger.GetCommonMessage(VRTK_Logger.CommonMessageKeys.REQUIRED_COMPONENT_MISSING_FROM_GAMEOBJECT, "VRTK_SnapDropZone", "Rigidbody", "the `VRTK_InteractableObject`"));
            return;
        }

        joint.connectedBody = snapTo;

        originalJointCollisionState = joint.enableCollision;
        joint.enableCollision = true;
    }

    /// <summary>
    /// Picking up a registered object that is not in a snap drop zone re-runs CheckCanSnap, so it
    /// gets the highlight and willSnap again.
    /// </summary>
    protected override void InteractableObjectGrabbed(object sender, InteractableObjectEventArgs e)
    {
        VRTK_InteractableObject grabbedObject = sender as VRTK_InteractableObject;
        if (!grabbedObject.IsInSnapDropZone())
        {
            CheckCanSnap(grabbedObject);
        }
    }

    /// <summary>
    /// Releasing a registered object restarts its end-of-frame snap attempt, so only the latest
    /// release leads to a snap.
    /// </summary>
    protected override void InteractableObjectUngrabbed(object sender, InteractableObjectEventArgs e)
    {
        VRTK_InteractableObject ungrabbedObject = sender as VRTK_InteractableObject;
        if (Statuses[ungrabbedObject].attemptTransitionAtEndOfFrameRoutine != null)
            StopCoroutine(Statuses[ungrabbedObject].attemptTransitionAtEndOfFrameRoutine);

        Statuses[ungrabbedObject].attemptTransitionAtEndOfFrameRoutine = StartCoroutine(AttemptForceSnapAtEndOfFrame(ungrabbedObject));
    }

    /// <summary>
    /// Sets willSnap itself, so a forced snap does not depend on CheckCanSnap having run.
    /// </summary>
    protected override void AttemptForceSnap(VRTK_InteractableObject interactableObject)
    {
        if(debugging) Debug.Log("Attempt Force Snap", interactableObject);
        Statuses[interactableObject].willSnap = true;
        SnapObjectToZone(interactableObject);
    }

    protected override IEnumerator AttemptForceSnapAtEndOfFrame(VRTK_InteractableObject interactableObject)
    {
        // WaitForEndOfFrame injects a frame delay before attempting the transition to allow the system to settle
        yield return new WaitForEndOfFrame();
        // The object's current state is saved just before the attempt, after the frame has
        // settled.
        interactableObject.SaveCurrentState();
        AttemptForceSnap(interactableObject);
        yield break;
    }

    /// <summary>
    /// Skips objects already snapped, held or rejected by policy before calling SnapObject, which
    /// repeats its own checks.
    /// </summary>
    protected override void SnapObjectToZone(VRTK_InteractableObject interactableObject)
    {
        if (!Statuses[interactableObject].isSnapped && ValidSnapObject(interactableObject, false))
        {
            SnapObject(interactableObject);
        }
    }

    /// <summary>
    /// Builds one log entry listing every status flag and collider name per object. Keys and values
    /// are copied to separate lists and paired by index, which relies on a Dictionary enumerating
    /// both in the same order.
    /// </summary>
    public virtual void PrintStatuses()
    {
        string returnString = "";

        returnString += "Number of Statuses: " + Statuses.Count + "\n\n";

        List<VRTK_InteractableObject> keys = new List<VRTK_InteractableObject>(Statuses.Keys);
        List<SuperDropZoneObject> vals = new List<SuperDropZoneObject>(Statuses.Values);

        for (int i = 0; i < Statuses.Count; i++)
        {
            VRTK_InteractableObject key = keys[i];
            SuperDropZoneObject val = vals[i];
            returnString += " --- " + i + " " + key.name + " --- \n";

            returnString += " - willSnap: " + val.willSnap + "\n";
            returnString += " - isBeingSnapped: " + val.isBeingSnapped + "\n";
            returnString += " - isSnapped: " + val.isSnapped + "\n";
            returnString += " - wasSnapped: " + val.wasSnapped + "\n";

            returnString += " - collidersInDropZone: \n";

            foreach (Collider c in val.collidersInDropZone)
            {
                returnString += "     - " + c.name + "\n";
            }

            returnString += "\n\n";

        }

        Debug.Log(returnString, this);
    }

    protected override void OnDrawGizmosSelected()
    {
    }
}
