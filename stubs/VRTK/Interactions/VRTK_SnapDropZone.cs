// Stand-in for VRTK.VRTK_SnapDropZone (VRTK stand-in, see README.md): a zone interactable objects
// snap into. The base keeps the zone's settings and state, raises its events, builds the highlight
// container with a copy of the highlight prefab in Awake (inactive until an object hovers), and
// frees a joint on unsnap. The steps of hovering, snapping and unsnapping are the project's
// SuperDropZone's, the one zone here: in the base they are overridable steps that do nothing.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRTK.Highlighters;

namespace VRTK
{
    public struct SnapDropZoneEventArgs
    {
        public GameObject snappedObject;
    }

    public delegate void SnapDropZoneEventHandler(object sender, SnapDropZoneEventArgs e);

    public class VRTK_SnapDropZone : MonoBehaviour
    {
        public enum SnapTypes
        {
            UseKinematic,
            UseJoint,
            UseParenting
        }

        protected const string HIGHLIGHT_CONTAINER_NAME = "HighlightContainer";
        protected const string HIGHLIGHT_OBJECT_NAME = "HighlightObject";
        protected const string HIGHLIGHT_EDITOR_OBJECT_NAME = "EditorHighlightObject";

        public GameObject highlightObjectPrefab;
        public SnapTypes snapType = SnapTypes.UseKinematic;
        public float snapDuration;
        public bool applyScalingOnSnap;
        public bool cloneNewOnUnsnap;
        public Color highlightColor = Color.clear;
        public Color validHighlightColor = Color.clear;
        public bool highlightAlwaysActive;
        public VRTK_PolicyList validObjectListPolicy;
        public bool displayDropZoneInEditor = true;
        public GameObject defaultSnappedObject;
        public VRTK_InteractableObject defaultSnappedInteractableObject;

        public event SnapDropZoneEventHandler ObjectEnteredSnapDropZone;
        public event SnapDropZoneEventHandler ObjectExitedSnapDropZone;
        public event SnapDropZoneEventHandler ObjectSnappedToDropZone;
        public event SnapDropZoneEventHandler ObjectUnsnappedFromDropZone;

        protected List<VRTK_InteractableObject> currentValidSnapInteractableObjects = new List<VRTK_InteractableObject>();
        protected GameObject currentSnappedObject;
        protected GameObject objectToClone;
        protected bool[] clonedObjectColliderStates = new bool[0];
        protected bool isHighlighted;
        protected bool isSnapped;
        protected bool originalJointCollisionState;
        protected Coroutine overridePreviousStateAtEndOfFrameRoutine;
        protected GameObject previousPrefab;
        protected GameObject highlightContainer;
        protected GameObject highlightObject;
        protected GameObject highlightEditorObject;
        protected VRTK_BaseHighlighter objectHighlighter;

        public virtual void OnObjectEnteredSnapDropZone(SnapDropZoneEventArgs e)
        {
            ObjectEnteredSnapDropZone?.Invoke(this, e);
        }

        public virtual void OnObjectExitedSnapDropZone(SnapDropZoneEventArgs e)
        {
            ObjectExitedSnapDropZone?.Invoke(this, e);
        }

        public virtual void OnObjectSnappedToDropZone(SnapDropZoneEventArgs e)
        {
            ObjectSnappedToDropZone?.Invoke(this, e);
        }

        public virtual void OnObjectUnsnappedFromDropZone(SnapDropZoneEventArgs e)
        {
            ObjectUnsnappedFromDropZone?.Invoke(this, e);
        }

        public SnapDropZoneEventArgs SetSnapDropZoneEvent(GameObject interactableObject)
        {
            return new SnapDropZoneEventArgs { snappedObject = interactableObject };
        }

        /// <summary>
        /// This does nothing in this stub. VRTK snaps the given object's interactable object into
        /// the zone without it having to hover there first.
        /// </summary>
        public virtual void ForceSnap(GameObject objectToSnap)
        {
        }

        /// <summary>
        /// This does nothing here. VRTK takes the snapped object out of the zone.
        /// </summary>
        public virtual void ForceUnsnap()
        {
        }

        /// <summary>
        /// This is always false here. VRTK gives true when a valid object hovering in the zone is
        /// held by a controller.
        /// </summary>
        public virtual bool ValidSnappableObjectIsHovering()
        {
            return false;
        }

        public virtual bool IsObjectHovering(GameObject checkObject)
        {
            return false;
        }

        public virtual bool IsInteractableObjectHovering(VRTK_InteractableObject checkObject)
        {
            return false;
        }

        /// <summary>
        /// This always returns a new empty list here. VRTK lists the valid objects hovering in the
        /// zone.
        /// </summary>
        public virtual List<GameObject> GetHoveringObjects()
        {
            return new List<GameObject>();
        }

        protected virtual void Awake()
        {
            GenerateContainer();
            GenerateObjects();
            SetHighlightObjectActive(false);
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void Update()
        {
        }

        /// <summary>
        /// This is empty here, so no entering collider makes an object a snap candidate. VRTK
        /// checks the interactable object that the collider belongs to.
        /// </summary>
        protected virtual void OnTriggerEnter(Collider collider)
        {
        }

        protected virtual void OnTriggerExit(Collider collider)
        {
        }

        protected virtual void OnDrawGizmosSelected()
        {
        }

        protected virtual void ForceSnap(VRTK_InteractableObject interactableObjectCheck)
        {
        }

        protected virtual void CheckCanSnap(VRTK_InteractableObject interactableObjectCheck)
        {
        }

        protected virtual void CheckCanUnsnap(VRTK_InteractableObject interactableObjectCheck)
        {
        }

        protected virtual void SnapObject(VRTK_InteractableObject interactableObjectCheck)
        {
        }

        protected virtual void UnsnapObject()
        {
        }

        protected virtual void AddCurrentValidSnapObject(VRTK_InteractableObject givenObject)
        {
        }

        protected virtual void RemoveCurrentValidSnapObject(VRTK_InteractableObject givenObject)
        {
        }

        protected virtual void SetDropSnapType(VRTK_InteractableObject ioCheck)
        {
        }

        protected virtual void AttemptForceSnap(VRTK_InteractableObject objectToSnap)
        {
        }

        protected virtual void SnapObjectToZone(VRTK_InteractableObject objectToSnap)
        {
        }

        protected virtual bool ValidUnsnap(VRTK_InteractableObject interactableObjectCheck)
        {
            return false;
        }

        protected virtual bool ValidSnapObject(VRTK_InteractableObject interactableObjectCheck, bool grabState, bool checkGrabState = true)
        {
            return false;
        }

        /// <summary>
        /// This stub ignores applyScalingOnSnap and returns the object's scale unchanged. With that
        /// flag set, VRTK stores the object's scale and multiplies it by the zone's.
        /// </summary>
        protected virtual Vector3 GetNewLocalScale(VRTK_InteractableObject ioCheck)
        {
            return ioCheck.transform.localScale;
        }

        protected virtual IEnumerator CheckCanSnapObjectAtEndOfFrame(VRTK_InteractableObject interactableObjectCheck)
        {
            yield break;
        }

        protected virtual IEnumerator AttemptForceSnapAtEndOfFrame(VRTK_InteractableObject objectToSnap)
        {
            yield break;
        }

        protected virtual IEnumerator UpdateTransformDimensions(VRTK_InteractableObject ioCheck, GameObject endSettings, Vector3 endScale, float duration)
        {
            yield break;
        }

        protected virtual void UnregisterAllUngrabEvents()
        {
        }

        protected virtual void CheckSnappedItemExists()
        {
        }

        protected virtual void CheckPrefabUpdate()
        {
        }

        protected virtual void SetObjectHighlight()
        {
        }

        protected virtual void ToggleHighlight(VRTK_InteractableObject checkObject, bool state)
        {
        }

        protected virtual void ToggleHighlightColor()
        {
        }

        protected virtual void CreateHighlightersInEditor()
        {
        }

        protected virtual void CheckCurrentValidSnapObjectStillValid()
        {
        }

        protected virtual void ForceSetObjects()
        {
        }

        protected virtual void DisableHighlightShadows()
        {
        }

        protected virtual void SetContainer()
        {
        }

        protected virtual void ResnapPermanentClone()
        {
        }

        protected virtual void ResetPermanentCloneColliders(GameObject objectToReset)
        {
        }

        protected virtual void SetSnapDropZoneJoint(Rigidbody snapTo)
        {
        }

        protected virtual void InteractableObjectGrabbed(object sender, InteractableObjectEventArgs e)
        {
        }

        protected virtual void InteractableObjectUngrabbed(object sender, InteractableObjectEventArgs e)
        {
        }

        /// <summary>The container the highlight objects sit in, made when missing.</summary>
        protected virtual void GenerateContainer()
        {
            if (highlightContainer == null)
            {
                highlightContainer = new GameObject(HIGHLIGHT_CONTAINER_NAME);
                highlightContainer.transform.SetParent(transform, false);
            }
        }

        protected virtual void GenerateObjects()
        {
            GenerateHighlightObject();
            if (highlightObject != null && objectHighlighter == null)
            {
                InitialiseHighlighter();
            }
        }

        protected virtual void SetHighlightObjectActive(bool state)
        {
            if (highlightObject != null)
            {
                highlightObject.SetActive(state);
                isHighlighted = state;
            }
        }

        protected virtual string ObjectPath(string name)
        {
            return HIGHLIGHT_CONTAINER_NAME + "/" + name;
        }

        protected virtual void GenerateHighlightObject()
        {
            if (highlightObjectPrefab != null && highlightObject == null)
            {
                highlightObject = CopyIntoContainer(highlightObjectPrefab, HIGHLIGHT_OBJECT_NAME);
            }
        }

        protected virtual void GenerateEditorHighlightObject()
        {
            if (highlightObject != null && highlightEditorObject == null)
            {
                highlightEditorObject = CopyIntoContainer(highlightObject, HIGHLIGHT_EDITOR_OBJECT_NAME);
            }
        }

        protected virtual void DeleteHighlightObject()
        {
            Destroy(highlightContainer);
            highlightContainer = highlightObject = highlightEditorObject = null;
            objectHighlighter = null;
        }

        /// <summary>Uses the highlighter the highlight object carries, if it has one.</summary>
        protected virtual void InitialiseHighlighter()
        {
            objectHighlighter = highlightObject.GetComponentInChildren<VRTK_BaseHighlighter>(true);
            if (objectHighlighter != null)
            {
                objectHighlighter.Initialise(highlightColor);
            }
        }

        /// <summary>Keeps an inactive copy of the snapped object, to snap in when that one is taken out.</summary>
        protected virtual void CreatePermanentClone()
        {
            objectToClone = Instantiate(currentSnappedObject, currentSnappedObject.transform.position, currentSnappedObject.transform.rotation);
            objectToClone.SetActive(false);
        }

        protected virtual void ResetSnapDropZoneJoint()
        {
            Joint joint = GetComponent<Joint>();
            if (joint != null)
            {
                joint.connectedBody = null;
                joint.enableCollision = originalJointCollisionState;
            }
        }

        GameObject CopyIntoContainer(GameObject original, string name)
        {
            var copy = Instantiate(original, highlightContainer.transform);
            copy.name = name;
            copy.transform.localPosition = Vector3.zero;
            copy.transform.localRotation = Quaternion.identity;
            return copy;
        }
    }
}
