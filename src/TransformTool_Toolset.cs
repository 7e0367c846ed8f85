using System.Collections.Generic;
using UnityEngine;

public class TransformTool_Toolset : TransformTool_Base
{
    public List<TransformTool_Base> toolset;

    public override void Initialize(Transform transformable)
    {
        this.transformable = transformable;
        //1. Set all handles to the given transformable object's transform
        foreach (TransformTool_Base tool in toolset)
            tool.Initialize(transformable);
    }

    public override void Activate()
    {
        transform.CopyGlobalTransform(transformable);
        gameObject.SetActive(true);

        //Call activate on all transform tools
        foreach (TransformTool_Base t in toolset)
        {
            //VERY IMPORTANT
            t.Activate();

            t.ObjectStartMoving += OnObjectStartMoving;
            t.ObjectStopMoving += OnObjectStopMoving;
            t.CommandExecuted += OnSubToolCommandExecuted;
        }
    }

    public override void Deactivate()
    {
        //Call deactivate on all transform tools
        foreach (TransformTool_Base t in toolset)
        {
            //VERY IMPORTANT
            t.Deactivate();

            t.ObjectStartMoving -= OnObjectStartMoving;
            t.ObjectStopMoving -= OnObjectStopMoving;
            t.CommandExecuted -= OnSubToolCommandExecuted;
        }

        gameObject.SetActive(false);
    }

    protected virtual void OnObjectStartMoving(object sender, TransformToolsEventArgs e)
	{
        //Set grabbed handle
        TransformTool_Base h = sender as TransformTool_Base;
        if (h != null)
        {
            //Deactivate all tools except the one that is in use
            if (toolset.Count > 1)
            {
                foreach (TransformTool_Base t in toolset)
                    if (t != h)
                        t.gameObject.SetActive(false);
            }
        }

        OnObjectStartMoving(e);
    }

    protected virtual void OnObjectStopMoving(object sender, TransformToolsEventArgs e)
    {
        OnObjectStopMoving(e);
        //Set grabbed handle
        TransformTool_Base h = sender as TransformTool_Base;
        if (h != null)
        {
            //Activate all deactivated tools
            if (toolset.Count > 1)
            {
                foreach (TransformTool_Base t in toolset)
                    if (t != h)
                        t.gameObject.SetActive(true);
            }
        }
    }

    protected virtual void OnSubToolCommandExecuted(TransformToolUndoRedoCommand command)
    {
        TransformToolUndoRedoCommand standardizedCommand = new TransformToolUndoRedoCommand(this, transformable, command.move);
        OnCommandExecuted(standardizedCommand);
    }

	protected override void Update()
	{
        FollowObject();//then update the orientation of the toolset so that it follows the currently active tool
    }

    protected override void UpdateMoveObjectTransform()
    {
        //No Move, only the SubTools move it
    }
}
