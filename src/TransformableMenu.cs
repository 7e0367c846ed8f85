/*
 * Shows and hides the menu of the TransformableObject found in this component's parents, finding
 * that object's TransformToolsManager lazily and caching both. Opening pauses the tools and
 * refreshes the undo and redo buttons, and closing resumes the tools. Both are no-ops while
 * Toggleable is false. Selection moves the menu GameObject out beside the object. Unselection or
 * activating a tool closes the menu, and unselection also parents it back under this component.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Transformable Menu component controls the menu functionality of Transformable Objects.
/// </summary>
public class TransformableMenu : MonoBehaviour
{
    [SerializeField]
    private bool toggleable = true;

    /// <summary>
    /// <para>Indicates whether the menu can be toggled.</para>
    /// </summary>
    public bool Toggleable
    {
        get
        {
            return toggleable;
        }
        set
        {
            toggleable = value;
        }
    }

    public ListItem_TransformableHierarchy listItem_TransformableHierarchy;
    public GameObject menuGameObject;
    public Button undoButton;
    public Button redoButton;

    private TransformableObject transformableObject;
    private TransformToolsManager transformToolsManager;

    public TransformableObject TransformableObject
    {
        get
        {
            if (transformableObject == null)
            {
                transformableObject = GetComponentInParent<TransformableObject>();
            }
            return transformableObject;
        }
    }

    public TransformToolsManager TransformToolsManager
    {
        get
        {
            if (transformToolsManager == null)
            {
                // Searches the object's children including inactive ones, so a disabled tools
                // hierarchy is still found.
                transformToolsManager = TransformableObject.GetComponentInChildren<TransformToolsManager>(true);
            }
            return transformToolsManager;
        }
    }

    /// <summary>
    /// <para>Determines whether the menu is currently opened.</para>
    /// </summary>
    public bool IsOpen
    {
        get
        {
            return menuGameObject != null && menuGameObject.activeSelf;
        }
    }

    /// <summary>
    /// <para>Opens the menu.</para>
    /// </summary>
    public void Open()
    {
        if (!Toggleable)
            return;
        
        if (!IsOpen)
        {
            // Pausing first keeps the tools idle while the menu is shown, and the buttons are
            // refreshed to match the current history.
            TransformToolsManager.Pause();
            UpdateUndoRedoButtons();
            menuGameObject.SetActive(true);
        }
    }

    /// <summary>
    /// <para>Closes the menu.</para>
    /// </summary>
    public void Close()
    {
        if (!Toggleable)
            return;

        if (IsOpen)
        {
            menuGameObject.SetActive(false);
            TransformToolsManager.Resume();
        }
    }

    public void OnActivateTransformToolButtonPressed(TransformTool_Base tool)
    {
        TransformToolsManager.ActivateTransformTool(tool);
    }

    public void OnDoneButtonPressed()
    {
        // Done hands the release to the object's ForceUnselect rather than closing the menu
        // directly.
        TransformableObject.ForceUnselect();
    }

    public void OnUndoButtonPressed()
    {
        TransformToolsManager.Undo();
        // Each button's interactable state is reset from CanUndo and CanRedo after the history
        // changes.
        UpdateUndoRedoButtons();
    }

    public void OnRedoButtonPressed()
    {
        TransformToolsManager.Redo();
        UpdateUndoRedoButtons();
    }

    /// <summary>
    /// <para>Registers events.</para>
    /// </summary>
    private void OnEnable()
    {
        // Reading the properties here resolves and caches both references. OnDisable removes the
        // same three handlers.
        TransformableObject.TransformableObjectSelected += TransformableObject_TransformableObjectSelected;
        TransformableObject.TransformableObjectUnselected += TransformableObject_TransformableObjectUnselected;
        TransformToolsManager.TransformToolsActivated += TransformToolsManager_TransformToolsActivated;

        if (listItem_TransformableHierarchy != null)
        {
            listItem_TransformableHierarchy.SetValue(TransformableObject);
        }
    }

    /// <summary>
    /// <para>Unregisters events.</para>
    /// </summary>
    private void OnDisable()
    {
        TransformableObject.TransformableObjectSelected -= TransformableObject_TransformableObjectSelected;
        TransformToolsManager.TransformToolsActivated -= TransformToolsManager_TransformToolsActivated;
        TransformableObject.TransformableObjectUnselected -= TransformableObject_TransformableObjectUnselected;
    }

    private void OnDestroy()
    {
        if (menuGameObject != null)
        {
            // While selected, the menu is parented outside this hierarchy, so it is destroyed
            // explicitly rather than along with this GameObject.
            Destroy(menuGameObject);
        }
    }

    /// <summary>
    /// <para>Event handler for the menu transformable object's select event.</para>
    /// </summary>
    private void TransformableObject_TransformableObjectSelected(object sender, TransformableObjectEventArgs e)
    {
        // Parenting the menu to the object's parent stops it from moving, rotating or scaling
        // along with the object.
        menuGameObject.transform.parent = TransformableObject.transform.parent;
    }

    /// <summary>
    /// <para>Event handler for the menu transformable object's unselect event.</para>
    /// </summary>
    private void TransformableObject_TransformableObjectUnselected(object sender, TransformableObjectEventArgs e)
    {
        // Closing before reparenting resumes the tools, and the menu returns under this component
        // so it again follows the object.
        Close();
        menuGameObject.transform.parent = transform;
    }

    /// <summary>
    /// <para>Event handler for the menu transformable object's transform tool activation event.</para>
    /// </summary>
    private void TransformToolsManager_TransformToolsActivated(TransformToolsManagerEventArgs e)
    {
        // Activating a tool closes the menu, which also resumes the paused tools.
        Close();
    }

    protected virtual void UpdateUndoRedoButtons()
    {
        undoButton.interactable = TransformToolsManager.CanUndo();
        redoButton.interactable = TransformToolsManager.CanRedo();
    }
}
