/*
 * Switches transform tools on the selected TransformableObject and keeps an undo history of the
 * commands those tools report, lasting one selection. Selecting the transformable moves the tools
 * holder beside it and activates the starting tool. Unselecting deactivates the current tool,
 * returns the holder under this object and drops the history. Only one tool is current at a time.
 * Toggleable decides whether tools are really activated and deactivated or only tracked, and it
 * also gates undo and redo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class TransformToolsManagerEventArgs
{
    public TransformTool_Base transformTool;
}

public delegate void TransformToolsManagerEventHandler(TransformToolsManagerEventArgs e);

public class TransformToolsManager : MonoBehaviour
{
    public List<TransformTool_Base> allTools = new List<TransformTool_Base>(); // Used to initialize all tools hidden inheirited from transformTool_Base
    [SerializeField]
    private bool toggleable = true;
    private TransformableObject transformable;
    public Transform toolsHolder;
    public TransformTool_Base startingTool; // The tool that is activated when the player selects the object
    public TransformTool_Base currentTool; // The current tool being used to manipulate the transformable. Null if not using a tool
    private TransformTool_Base lastTool; // Used for transformUI, where we need to cache the UI when the player is in move/rotate mode

    //Undo Redo
    protected UndoRedoActionClass<TransformToolUndoRedoCommand> history;
    public event TransformToolsManagerEventHandler TransformToolsActivated;
    public event TransformToolsManagerEventHandler TransformToolsDeactivated;

    /// <summary>
    /// A change applies at once to the current tool, so a tool that was only tracked while toggling
    /// was off becomes active when toggling is turned on.
    /// </summary>
    public bool Toggleable
    {
        get
        {
            return toggleable;
        }
        set
        {
            if (toggleable != value)
            {
                toggleable = value;
                if (currentTool != null)
                {
                    // If toggleable, we activate the tool
                    if (value)
                    {
                        currentTool.Activate();
                    }
                    // Isnt toggled, deactivate 
                    else
                    {
                        currentTool.Deactivate();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unless it is assigned, the first read looks on this object or its ancestors.
    /// </summary>
    public TransformableObject Transformable
    {
        get
        {
            if (transformable == null)
            {
                transformable = GetComponentInParent<TransformableObject>();
            }
            return transformable;
        }
        set
        {
            transformable = value;
        }
    }

    // Used for UI
    public virtual void Pause()
    {
        if (lastTool == null && currentTool != null)
        {
            lastTool = currentTool;
            DeactivateTransformTool(currentTool);
        }
    }

    /// <summary>
    /// Reactivates the remembered tool only if no other tool became current in the meantime, and
    /// forgets it in either case.
    /// </summary>
    public virtual void Resume()
    {
        if (lastTool != null && currentTool == null)
        {
            ActivateTransformTool(lastTool);
        }
        lastTool = null;
    }

    /// <summary>
    /// Activating the current tool again does nothing. Otherwise the old tool is deactivated first
    /// and the new tool is aligned to the transformable through TransformHelpers. The activated
    /// event fires after currentTool is set, so handlers see the new tool.
    /// </summary>
    public virtual void ActivateTransformTool(TransformTool_Base newTool)
    {
        if (currentTool != newTool)
        {
            DeactivateTransformTool(currentTool);
            TransformHelpers.CopyLocalTransform(newTool.transform, Transformable.transform, true, true, false);
            if (Toggleable)
            {
                newTool.Activate();
            }
            currentTool = newTool;

            if(TransformToolsActivated != null)
            {
                TransformToolsActivated(new TransformToolsManagerEventArgs { transformTool = currentTool });
            }
        }
    }

    /// <summary>
    /// Ignores null tools and tools that aren't current. The tool is parked under toolsHolder with
    /// its local transform reset, and currentTool is cleared even when toggling is off.
    /// </summary>
    public virtual void DeactivateTransformTool(TransformTool_Base tool) 
    {
        if (tool != null && currentTool == tool)
        {
            tool.transform.parent = toolsHolder;
            TransformHelpers.ResetLocal(tool.transform, true, true, true);
            if (Toggleable)
            {
                tool.Deactivate();
            }
            currentTool = null;
        }
    }

    /// <summary>
    /// Each tool is bound to the transformable and subscribed here. If the object is already
    /// selected on enable, the selection setup runs directly so the object still gets a history and
    /// a starting tool.
    /// </summary>
    private void OnEnable()
    {
        foreach (TransformTool_Base tool in allTools)
        {
            tool.Initialize(Transformable.transform);
            tool.ObjectStartMoving += OnObjectStartMoving;
            tool.ObjectStopMoving += OnObjectStopMoving;
            tool.CommandExecuted += OnCommandExecuted;
        }
        Transformable.TransformableObjectSelected += TransformableObject_TransformableObjectSelected;
        Transformable.TransformableObjectUnselected += TransformableObject_TransformableObjectUnselected;

        if (Transformable.IsSelected())
        {
            InitializeUndoRedo();
            toolsHolder.parent = Transformable.transform.parent;
            ActivateTransformTool(startingTool);
        }
    }

    private void OnDisable()
    {
        if (allTools != null)
        {
            foreach (TransformTool_Base tool in allTools)
            {
                if (tool != null)
                {
                    tool.ObjectStartMoving -= OnObjectStartMoving;
                    tool.ObjectStopMoving -= OnObjectStopMoving;
                    tool.CommandExecuted -= OnCommandExecuted;
                }
            }
        }
        Transformable.TransformableObjectSelected -= TransformableObject_TransformableObjectSelected;
        Transformable.TransformableObjectUnselected -= TransformableObject_TransformableObjectUnselected;
    }

    /// <summary>
    /// The holder is destroyed explicitly because during a selection it is parented beside the
    /// transformable, outside this object's hierarchy.
    /// </summary>
    private void OnDestroy()
    {
        lastTool = null;
        if (currentTool != null)
        {
            Destroy(currentTool.gameObject);
            currentTool = null;
        }
        if (toolsHolder != null) {
            Destroy(toolsHolder.gameObject);
        }
    }

    private void TransformableObject_TransformableObjectSelected(object sender, TransformableObjectEventArgs e)
    {
        InitializeUndoRedo();

        toolsHolder.parent = Transformable.transform.parent;
        ActivateTransformTool(startingTool);
    }

    /// <summary>
    /// Reverses the selection setup: the tool is parked before the holder returns under this
    /// object, and any paused tool is forgotten.
    /// </summary>
    private void TransformableObject_TransformableObjectUnselected(object sender, TransformableObjectEventArgs e)
    {
        DeactivateTransformTool(currentTool);
        DeinitializeUndoRedo();
        toolsHolder.parent = transform;
        lastTool = null;
    }

    /// <summary>
    /// Compares against the text between the first and second underscore of each tool's type name.
    /// For example, a tool of type TransformTool_Move answers to "Move".
    /// </summary>
    protected virtual TransformTool_Base GetTransformTool(string name)
    {
        foreach (TransformTool_Base tool in allTools)
        {
            string toolName = tool.GetType().Name.Split('_')[1];
            if (name == toolName)
            {
                return tool;
            }
        }
        return null;
    }

    protected virtual void OnObjectStartMoving(object sender, TransformToolsEventArgs e)
    {
    }

    protected virtual void OnObjectStopMoving(object sender, TransformToolsEventArgs e)
    {
    }

    protected virtual void OnCommandExecuted(TransformToolUndoRedoCommand command)
    {
        history.Add(command);
    }

    /// <summary>
    /// Each selection gets a fresh history, so undo never reaches changes made during an earlier
    /// selection.
    /// </summary>
    protected virtual void InitializeUndoRedo() {
        history = new UndoRedoActionClass<TransformToolUndoRedoCommand>();
    }
    
    protected virtual void DeinitializeUndoRedo() {
        history = null;
    }

    /// <summary>
    /// history.Undo() yields the command to revert, and that command restores the transform by
    /// subtracting its delta. Redo likewise reapplies the command through Execute.
    /// </summary>
    public virtual void Undo() {
        if(Transformable.IsSelected() && toggleable && history != null && history.CanUndo()) {
            history.Undo().Undo();
        }
    }

    public virtual void Redo() {
        if (Transformable.IsSelected() && toggleable && history != null && history.CanRedo()) {
            history.Redo().Execute();
        }
    }

    /// <summary>
    /// These report whether Undo and Redo would act, using the same checks.
    /// </summary>
    public virtual bool CanUndo() {
        return Transformable.IsSelected() && toggleable && history != null && history.CanUndo();
    }

    public virtual bool CanRedo() {
        return Transformable.IsSelected() && toggleable && history != null && history.CanRedo();
    }
}
