/*
 * Makes an object selectable and movable by controllers that carry InteractTransform, and tracks
 * which controllers are selecting it. When the first controller selects it, the object pulls in
 * the other controller too, moves its hierarchy to the Ignore Raycast layer, swaps its renderers
 * to transparent copies of their materials, recolors itself and raises
 * TransformableObjectSelected. When the last controller lets go, all of that is undone and
 * TransformableObjectUnselected is raised. The object also keeps a parent–child link with the
 * nearest TransformableObject above it, and a linked child stays unselectable. Highlight colors go
 * over property blocks saved while the object shows its original look, and transparent materials
 * are cached by name in one static table.
 */
using UnityEngine;
using UnityEngine.Events;
using VRTK;
using System.Collections.Generic;
using Siccity.GLTFUtility;

public class TransformableObjectEventArgs
{
    public GameObject interactingObject;
}

public delegate void TransformableObjectEventHandler(object sender, TransformableObjectEventArgs e);

// This script is directly related to the TransformableObject prefab
// It abstracts how the object is moved

public class TransformableObject : MonoBehaviour
{
    /// <summary>
    /// Cleared while a second controller selects the object or while the player stands on it; while
    /// it is false, IsTouched always reports false.
    /// </summary>
    public bool isTransformable = true;
    [SerializeField]
    private TransformableObject parent;
    public Color touchedColor = new Color(1, 1, 0, 0.5f); // This is the color the object is highlighted when your hand is on it
    public Color selectedColor = new Color(1, 0, 0, 0.5f); // This is the color the object is highlighted when someone is moving it
    /// <summary>
    /// Passed as StopAt to every layer and color helper.
    /// </summary>
    public List<GameObject> stopAt = new List<GameObject>();
    public List<TransformableObject> children = new List<TransformableObject>();
    /// <summary>
    /// Controllers selecting this object, in selection order: index 0 is the primary and index 1
    /// the secondary.
    /// </summary>
    protected List<GameObject> transformingControllers = new List<GameObject>();
    /// <summary>
    /// Clear means the object shows its original property blocks, and those blocks are re-saved
    /// only in that state.
    /// </summary>
    protected Color currentColor = Color.clear;
    protected Dictionary<Renderer, MaterialPropertyBlock> originalPropertyBlocks = new Dictionary<Renderer, MaterialPropertyBlock>();
    [HideInInspector]
    public VRTK_InteractableObject interactableObject;
    protected Transform headset;

    public virtual void OnTransformableObjectSelected(TransformableObjectEventArgs e)
    {
        if (TransformableObjectSelected != null)
        {
            TransformableObjectSelected(this, e);
        }
    }

    public virtual void OnTransformableObjectUnselected(TransformableObjectEventArgs e)
    {
        if (TransformableObjectUnselected != null)
        {
            TransformableObjectUnselected(this, e);
        }
    }

    /// <summary>
    /// Write-only; it switches this component together with the VRTK interactable's enabled and
    /// disableWhenIdle flags.
    /// </summary>
    public bool IsSelectable
    {
        set
        {
            enabled = value;
            interactableObject.disableWhenIdle = value;
            interactableObject.enabled = value;
        }
    }

    public TransformableObject Parent
    {
        get
        {
            return parent;
        }
        set
        {
            parent = value;
        }
    }

    protected List<GameObject> StopAt
    {
        get
        {
            return stopAt;
        }
    }

    public virtual void MakeChildrenSelectable()
    {
    }

    /// <summary>
    /// The selecting controller is read before ForceUnselect so it is still known after the
    /// release. The other object is made selectable first because linked children are not.
    /// </summary>
    public virtual void SelectOther(TransformableObject other)
    {
        if (IsSelected() && other != null)
        {
            var selectingController = GetTransformingObject();
            ForceUnselect();
            other.IsSelectable = true;
            selectingController.GetComponentInChildren<InteractTransform>().ForceSelect(other.gameObject);
        }
    }

    public virtual void SetParent(TransformableObject parent)
    {
        if (parent != null)
        {
            transform.parent = parent.transform;
        }
    }

    /// <summary>
    /// Null and duplicate children are ignored, and a newly linked child becomes unselectable.
    /// </summary>
    public virtual void AddChild(TransformableObject child)
    {
        if (child == null || children.Contains(child))
        {
            return;
        }
        children.Add(child);
        child.Parent = this;
        child.IsSelectable = false;
    }

    public virtual void RemoveChild(TransformableObject child)
    {
        if (child == null || !children.Contains(child)) {
            return;
        }
        children.Remove(child);
        child.Parent = null;
        child.IsSelectable = true;
    }

    void OnTransformParentChanged()
    {
        UpdateParent();
    }

    /// <summary>
    /// Runs on enable and whenever Unity reports a change of transform parent. It moves this object
    /// from the old parent's children list to the new one's, and does nothing when the nearest
    /// TransformableObject above it hasn't changed.
    /// </summary>
    void UpdateParent()
    {
        // found the new parent
        var newParent = FindCurrentParent();
        if (newParent == Parent)
            return; // no change in parenting
        if (Parent != null)
        {
            Parent.RemoveChild(this);
        }
        if (newParent != null)
        {
            newParent.AddChild(this);
        }
        Parent = newParent;
    }

    /// <summary>
    /// The search starts at transform.parent because GetComponentInParent also checks the object
    /// itself and would always find this component.
    /// </summary>
    protected virtual TransformableObject FindCurrentParent()
    {
        if (transform.parent != null)
        {
            var transformable = transform.parent.GetComponentInParent<TransformableObject>();
            if (transformable != null)
            {
                return transformable;
            }
        }
        return null;
    }

    /// <summary>
    /// Given a controller, tells whether that controller is one of the selectors; with no argument,
    /// whether any controller is.
    /// </summary>
    public virtual bool IsSelected(GameObject selectedBy = null)
    {
        if (selectedBy != null)
        {
            return transformingControllers.Contains(selectedBy);
        }
        return transformingControllers.Count > 0;
    }

    public virtual GameObject GetTransformingObject()
    {
        if (!IsSelected())
        {
            return null;
        }
        return transformingControllers[0];
    } 

    public virtual GameObject GetSecondaryTransformingObject()
    {
        if (transformingControllers.Count <= 1) {
            return null;
        }
        return transformingControllers[1];
    }

    /// <summary>
    /// Releases only through the primary controller's InteractTransform, and only if it has one.
    /// </summary>
    public virtual void ForceUnselect()
    {
        if (IsSelected())
        {
            var releaseObject = GetTransformingObject().GetComponentInChildren<InteractTransform>();
            if (releaseObject != null)
            {
                releaseObject.ForceUnselect();
            }
        }
    }

    /// <summary>
    /// Null or already-listed controllers are ignored. Only the first controller runs the selection
    /// effects, while any later one just clears isTransformable. Example: the left controller
    /// selects, the count becomes 1, the effects run and the right controller is asked to select
    /// too; if that reaches here, the count becomes 2.
    /// </summary>
    public virtual void Selected(InteractTransform currentSelectingObject)
    {
        if (currentSelectingObject == null)
        {
            return;
        }
        var selectingObject = currentSelectingObject.gameObject;
        if (transformingControllers.Contains(selectingObject))
        {
            return;
        }
        SharedMethods.AddListValue(transformingControllers, selectingObject);
        if (transformingControllers.Count == 1)
        {
            PrimaryControllerSelect(selectingObject);
            SetIgnoreRaycast(true);
            SetMaterialTransparent(true);
            UpdateObjectColor();
            OnTransformableObjectSelected(SetTransformableObjectEventArgs(selectingObject));
        }
        else {
            isTransformable = false;
        }
    }

    /// <summary>
    /// Releasing one of two controllers leaves the other in the list, so ForceUnselect is asked to
    /// release that one as well. Only when none remain are the layer, materials, transformable flag
    /// and color restored and the event raised. A linked child is then made unselectable again.
    /// </summary>
    public virtual void Unselected(InteractTransform previousSelectingObject)
    {
        if (previousSelectingObject == null)
        {
            return;
        }
        var selectingObject = previousSelectingObject.gameObject;
        if (!transformingControllers.Contains(selectingObject))
        {
            return;
        }
        transformingControllers.Remove(selectingObject);
        if (IsSelected())
        {
            ForceUnselect();
        }
        else
        {
            SetIgnoreRaycast(false);
            SetMaterialTransparent(false);
            isTransformable = true;
            UpdateObjectColor();
            OnTransformableObjectUnselected(SetTransformableObjectEventArgs(selectingObject));
            if (Parent)
            {
                IsSelectable = false;
            }
        }
    }

    /// <summary>
    /// Falls back to a VRTK_InteractableObject on the same object. Grabbing is turned off, so
    /// interaction goes through Selected and Unselected instead.
    /// </summary>
    protected virtual void Awake()
    {
        if (interactableObject == null)
        {
            interactableObject = gameObject.GetComponent<VRTK_InteractableObject>();
        }
        interactableObject.isGrabbable = false;
    }

    protected virtual void Start()
    {
        SaveOriginalPropertyBlocks();
    }

    protected virtual void OnEnable()
    {
        if (interactableObject != null)
        {
            interactableObject.InteractableObjectTouched += OnTouch;
            interactableObject.InteractableObjectUntouched += OnUntouch;
        }
        // Rebuilds the parent link every time the object is enabled.
        UpdateParent();
    }

    protected virtual void OnDisable()
    {
        if (interactableObject != null)
        {
            interactableObject.InteractableObjectTouched -= OnTouch;
            interactableObject.InteractableObjectUntouched -= OnUntouch;
        }
    }

    protected virtual void PrimaryControllerSelect(GameObject currentSelectingGameObject)
    {
        ForceSecondaryControllerSelect(currentSelectingGameObject);
    }

    /// <summary>
    /// Finds the other hand through VRTKUtilities and, if it carries InteractTransform, makes it
    /// select this object as well.
    /// </summary>
    protected virtual void ForceSecondaryControllerSelect(GameObject primarySelectingObject)
    {
        var otherController = VRTKUtilities.GetOtherController(primarySelectingObject);
        if (otherController != null)
        {
            var otherSelect = otherController.GetComponent<InteractTransform>();
            if (otherSelect != null)
            {
                otherSelect.ForceSelect(gameObject);
            }
        }
    }

    protected virtual void OnTouch(object sender, InteractableObjectEventArgs e)
    {
        UpdateObjectColor();
    }

    void OnUntouch(object sender, InteractableObjectEventArgs e)
    {
        UpdateObjectColor();
    }

    protected virtual void SetIgnoreRaycast(bool ignoreRaycast)
    {
        var layer = ignoreRaycast ? LayerMask.NameToLayer("Ignore Raycast") : LayerMask.NameToLayer("Default");

        LayersHelper.SetLayersRecursive(gameObject, layer, StopAt);
    }

    /// <summary>
    /// When GetStandard finds no matching pair it returns null, and the renderer keeps its current
    /// material.
    /// </summary>
    protected virtual void SetMaterialTransparent(bool transparent)
    {
        var renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            Material newMaterial = null;
            if (transparent)
            {
                newMaterial = GetTransparent(renderer.sharedMaterial);
            }
            else
            {
                newMaterial = GetStandard(renderer.sharedMaterial);
            }
            
            if (newMaterial != null)
            {
                renderer.sharedMaterial = newMaterial;
            }
        }
    }

    /// <summary>
    /// Saving only while currentColor is clear keeps a highlight color from ever being stored as an
    /// original.
    /// </summary>
    protected virtual void SaveOriginalPropertyBlocks()
    {
        if (currentColor == Color.clear)
        {
            originalPropertyBlocks = ColorSetter.GetPropertyBlocksRecursive(gameObject, StopAt);
        }
    }

    protected virtual void SetTouchedColor()
    {
        SaveOriginalPropertyBlocks();
        ColorSetter.SetColorRecursive(gameObject, touchedColor, StopAt);
        currentColor = touchedColor;
    }

    public virtual void SetSelectedColor()
    {
        SaveOriginalPropertyBlocks();
        ColorSetter.SetColorRecursive(gameObject, selectedColor, StopAt);
        currentColor = selectedColor;
    }

    protected virtual void SetDefaultColor()
    {
        ColorSetter.SetPropertyBlocksRecursive(gameObject, originalPropertyBlocks, StopAt);
        currentColor = Color.clear;
    } 

    /// <summary>
    /// Selection takes priority over touch, and touch over the original look, so an object that is
    /// both touched and selected shows selectedColor.
    /// </summary>
    public virtual void UpdateObjectColor()
    {
        SaveOriginalPropertyBlocks();
        if (IsSelected())
        {
            ColorSetter.SetColorRecursive(gameObject, selectedColor, StopAt);
            currentColor = selectedColor;
        }
        else if(IsTouched())
        {
            ColorSetter.SetColorRecursive(gameObject, touchedColor, StopAt);
            currentColor = touchedColor;
        }
        else
        {
            ColorSetter.SetPropertyBlocksRecursive(gameObject, originalPropertyBlocks, StopAt);
            currentColor = Color.clear;
        }
    }

    /// <summary>
    /// A touching controller counts only if it has InteractTransform and that component reports no
    /// selected object.
    /// </summary>
    public virtual bool IsTouched()
    {
        if (isTransformable)
        {
            var touchingObjects = interactableObject.GetTouchingObjects();
            foreach (var touchingObject in touchingObjects)
            {
                var selectClass = touchingObject != null ? touchingObject.GetComponent<InteractTransform>() : null;
                if (selectClass == null)
                {
                    continue;
                }
                if (selectClass.GetSelectedObject() != null)
                {
                    continue;
                }
                return true;
            }
        }
        return false;
    }

    protected virtual TransformableObjectEventArgs SetTransformableObjectEventArgs(GameObject controller)
    {
        return new TransformableObjectEventArgs
        {
            interactingObject = controller
        };
    }

    #region TexturePair

    /// <summary>
    /// Keyed by the standard material's name and shared by every TransformableObject, so materials
    /// with the same name share one pair.
    /// </summary>
    protected static Dictionary<string, MatPair> matPairs = new Dictionary<string, MatPair>();
    
    public class MatPair
    {
        public Material standard;
        public Material transparent;

        public MatPair(Material standard)
        {
            this.standard = standard;
            MakeTransparent(standard);
        }

        private static ShaderSettings shaderSettings = new ShaderSettings();

        /// <summary>
        /// A material that is already transparent is reused as it is. Otherwise a copy named with a
        /// TRANS suffix is made, and its shader or render mode is switched for the two custom
        /// shaders or the built-in Standard shader. With any other shader, the copy keeps the
        /// original shader.
        /// </summary>
        private void MakeTransparent(Material standard)
        {
            if (IsTransparent(standard))
            {
                transparent = standard;
                return;
            }
            
            transparent = new Material(standard);
            transparent.name = standard.name + "TRANS";
            
            // Only shaders I could find set to "Transparent" render mode, "Custom/Specular Standard" and "Custom/Metallic Specular" didnt respond
            if (standard.shader == shaderSettings.Metallic)
                transparent.shader = shaderSettings.MetallicBlend;
            else if (standard.shader == shaderSettings.Specular)
                transparent.shader = shaderSettings.SpecularBlend;
            // Normal Standard Shader (Accepts other modes)
            else if (standard.shader == Shader.Find("Standard"))
            {
                StandardShaderUtils.ChangeRenderMode(transparent, StandardShaderUtils.BlendMode.Transparent);
            }
        }

        /// <summary>
        /// The blend variants of the two custom shaders, or the Standard shader in Transparent
        /// mode, count as transparent.
        /// </summary>
        private bool IsTransparent(Material material)
        {
            return 
                (standard.shader == shaderSettings.MetallicBlend) ||
                (standard.shader == shaderSettings.SpecularBlend) ||
                (material.shader == Shader.Find("Standard") && StandardShaderUtils.IsRenderMode(material, StandardShaderUtils.BlendMode.Transparent));
        }
    }

    /// <summary>
    /// The first request for a name creates and caches the pair; later requests with that name
    /// return the cached copy.
    /// </summary>
    protected static Material GetTransparent(Material standard)
    {
        string standardName = standard.name;
        
        if (!matPairs.ContainsKey(standardName))
        {
            MatPair matPair = new MatPair(standard);
            matPairs.Add(standardName, matPair);
        }
        
        return matPairs[standardName].transparent;
    }

    /// <summary>
    /// The first lookup hits only when the name itself is a key, as with a material that was reused
    /// unchanged. A copy made by MatPair has TRANS appended, so the second lookup strips that
    /// five-letter suffix, turning "WoodTRANS" into "Wood".
    /// </summary>
    protected static Material GetStandard(Material transparent)
    {
        // Try to get original standard material
        string transparentName = transparent.name;
        if (matPairs.TryGetValue(transparentName, out MatPair matPair))
            return matPair.standard;
        
        // Incase the transparent material isnt mapped to the right key, remove trans from the name(incase the string ends with trans)
        transparentName = transparent.name.Substring(0, transparent.name.Length - "TRANS".Length);
        if (matPairs.TryGetValue(transparentName, out matPair))
            return matPair.standard;

        return null;
    }

    #endregion

    public event TransformableObjectEventHandler TransformableObjectSelected;
    public event TransformableObjectEventHandler TransformableObjectUnselected;
}
