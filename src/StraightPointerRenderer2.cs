/*
 * Builds on the custom pointer to change how the beam behaves while an item is grabbed at the
 * pointer tip. On grab, it saves the current maximum length and shrinks it, either to grabLength
 * or to the forward ray length at that moment. It also moves the item's whole hierarchy onto the
 * Ignore Raycast layer so the item cannot block the beam. On ungrab, it restores both the length
 * and the original layers. Alternatively, lockLengthOnGrab freezes the beam length for as long as
 * the item is held. Hits are accepted only when closer than maximumTransportLength.
 */
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class StraightPointerRenderer2 : StraightPointerRenderer
{
    [Header("Grab Settings")]
    [Tooltip("If true, when the controller grabs something with the pointer, the pointer will stay that same length until the item is dropped")]
    public bool lockLengthOnGrab = false;
    [Tooltip("If true, when the controller grabs something with the pointer, the pointer will use that length as the maximum while still being able to collider with other objects")]
    public bool useLengthAtGrabAsMaximum = false;
    /// <summary>
    /// Holds the maximum length from before a grab; a value of zero means nothing is saved.
    /// </summary>
    public float standardLength;
    public float grabLength = 0.2f;

    protected GameObject grabbedObject;
    /// <summary>
    /// Maps each object in the grabbed hierarchy to its original layer; it is null while nothing is
    /// grabbed this way.
    /// </summary>
    protected Dictionary<GameObject, LayerMask> savedLayers = null;
    protected VRTK_InteractTouch touch;

    [Header("Transport Settings")]

    public float maximumTransportLength = 10f;

    protected Vector3 savedForward = Vector3.zero;

    protected override void OnEnable()
    {
        base.OnEnable();
        VRTK_InteractGrab interactGrab = GetComponent<VRTK_InteractGrab>();
        if (interactGrab != null)
        {
            interactGrab.ControllerStartGrabInteractableObject += ObjectGrabbed;
            interactGrab.ControllerStartUngrabInteractableObject += ObjectUngrabbed;
        }
        // Cached so that UpdateObjectInteractor can mirror the touch component's enabled state.
        touch = GetComponent<VRTK_InteractTouch>();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Unsubscribing here mirrors OnEnable, so a disabled pointer no longer reacts to grabs.
        VRTK_InteractGrab interactGrab = GetComponent<VRTK_InteractGrab>();
        if (interactGrab != null)
        {
            interactGrab.ControllerStartGrabInteractableObject -= ObjectGrabbed;
            interactGrab.ControllerStartUngrabInteractableObject -= ObjectUngrabbed;
        }
    }

    protected override float OverrideBeamLength(float currentLength)
    {
        if (controllerGrabScript == null || !controllerGrabScript.GetGrabbedObject())
        {
            // With nothing held, the saved length is cleared so a later locked grab records a new
            // one.
            savedBeamLength = 0f;
        }
        if (controllingPointer != null && controllingPointer.interactWithObjects && controllingPointer.grabToPointerTip && attachedToInteractorAttachPoint && controllerGrabScript != null && controllerGrabScript.GetGrabbedObject() && lockLengthOnGrab)
        {
            // The first locked frame stores the current length, and later frames reuse it. For
            // example, a grab at 3.2 keeps the beam at 3.2 until release resets the length to
            // zero.
            savedBeamLength = savedBeamLength == 0f ? currentLength : savedBeamLength;
            return savedBeamLength;
        }
        return currentLength;
    }

    protected virtual void ObjectGrabbed(object sender, ObjectInteractEventArgs e)
    {
        // This path runs only when lockLengthOnGrab is off, so length locking and length shrinking
        // never apply together.
        if (controllingPointer.interactWithObjects && controllingPointer.grabToPointerTip && !lockLengthOnGrab)
        {
            grabbedObject = e.target;
            standardLength = maximumLength;
            if (useLengthAtGrabAsMaximum)
            {
                maximumLength = CastRayForward();
            }
            else
            {
                maximumLength = grabLength;
            }
            // Layers are read before they are overwritten, so the originals are what gets restored
            // on ungrab.
            savedLayers = GetLayers(grabbedObject);
            SetLayers(e.target, LayerMask.NameToLayer("Ignore Raycast"));
        }
    }

    protected virtual void ObjectUngrabbed(object sender, ObjectInteractEventArgs e)
    {
        if (controllingPointer.interactWithObjects && controllingPointer.grabToPointerTip && !lockLengthOnGrab)
        {
            // Only a positive saved length is restored; it is then zeroed so a second ungrab
            // cannot reapply it.
            if (standardLength > 0f)
            {
                maximumLength = standardLength;
                standardLength = 0f;
            }
            SetLayers(grabbedObject, savedLayers);
            grabbedObject = null;
            savedLayers = null;
        }
    }

    protected virtual void UpdateGrabbedObjectLayers()
    {
        // Objects in the grabbed hierarchy are recorded and moved to Ignore Raycast when the add
        // call succeeds. Children that appear after the grab are therefore also covered by the
        // restore on release.
        if (grabbedObject != null && savedLayers != null)
        {
            Transform[] allTransforms = grabbedObject.GetComponentsInChildren<Transform>(true);
            foreach (Transform aChild in allTransforms)
            {
                if (SharedMethods.AddDictionaryValue(savedLayers, aChild.gameObject, aChild.gameObject.layer))
                {
                    aChild.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                }
            }
        }
    }

    public virtual Dictionary<GameObject, LayerMask> GetLayers(GameObject parent)
    {
        Dictionary<GameObject, LayerMask> returnDict = new Dictionary<GameObject, LayerMask>();
        // Passing true includes inactive children, so hidden parts are captured as well.
        Transform[] allTransforms = parent.GetComponentsInChildren<Transform>(true);
        foreach (Transform aChild in allTransforms)
        {
            SharedMethods.AddDictionaryValue(returnDict, aChild.gameObject, aChild.gameObject.layer);
        }
        return returnDict;
    }

    public void SetLayers(GameObject parent, int newLayer)
    {
        Transform[] allTransforms = parent.GetComponentsInChildren<Transform>(true);
        foreach (Transform aChild in allTransforms)
        {
            aChild.gameObject.layer = newLayer;
        }
    }

    public void SetLayers(GameObject parent, Dictionary<GameObject, LayerMask> newLayers)
    {
        Transform[] allTransforms = parent.GetComponentsInChildren<Transform>(true);
        // Objects missing from the dictionary keep their current layer.
        foreach (Transform aChild in allTransforms)
        {
            LayerMask aChildNewLayer;
            if (newLayers.TryGetValue(aChild.gameObject, out aChildNewLayer))
            {
                aChild.gameObject.layer = aChildNewLayer;
            }
        }
    }

    protected override void UpdateObjectInteractor()
    {
        base.UpdateObjectInteractor();
        // Keeps the tip attach point active only while the grab script is enabled, and the
        // interactor active only while touch is enabled.
        if (controllerGrabScript != null && objectInteractorAttachPoint != null && objectInteractorAttachPoint.activeSelf != controllerGrabScript.enabled)
        {
            objectInteractorAttachPoint.SetActive(controllerGrabScript.enabled);
        }
        if (touch != null && objectInteractor != null && objectInteractor.activeSelf != touch.enabled)
        {
            objectInteractor.SetActive(touch.enabled);
        }
    }

    protected override void CheckRayMiss(bool rayHit, RaycastHit pointerCollidedWith)
    {
        // A miss happens when there is no hit, when the ray hits a different collider from the
        // stored destination, or when the hit lies beyond the transport limit. The old destination
        // gets an exit first, then the destination is cleared and the beam turns invalid.
        if (!rayHit || (destinationHit.collider != null && destinationHit.collider != pointerCollidedWith.collider) || pointerCollidedWith.distance > maximumTransportLength)
        {
            if (destinationHit.collider != null)
            {
                PointerExit(destinationHit);
            }
            destinationHit = new RaycastHit();
            ChangeColor(invalidCollisionColor);
        }
    }

    protected override void CheckRayHit(bool rayHit, RaycastHit pointerCollidedWith)
    {
        // A close enough hit triggers an enter, becomes the stored destination and turns the beam
        // valid.
        if (rayHit && pointerCollidedWith.distance < maximumTransportLength)
        {
            PointerEnter(pointerCollidedWith);
            destinationHit = pointerCollidedWith;
            ChangeColor(validCollisionColor);
        }
    }
}
