using System;
using UnityEngine;

public class TransformTool_Origin : TransformTool_Base
{
    protected Transform fake;

    public override void Activate()
	{
        if (fake == null)
        {
            //Add a fake copy of the transformable from the transformable's parent
            fake = TransformHelpers.CreateEmptyTransformCopy(transformable, "[Origin]");
        }

        //3. Make the handles attach to the fake instead (dependency injection)
        foreach (TransformTools_Handles_Base handle in handles)
        {
            handle.transformable = fake;
        }

        base.Activate();
    }

	public override void Deactivate()
	{
        if (fake != null)
        {
            //Remove the fake copy
            Destroy(fake.gameObject);
            fake = null;
        }

        foreach (TransformTools_Handles_Base handle in handles)
        {
            handle.transformable = transformable;
        }

        base.Deactivate();
    }

	protected override void OnHandleGrabbed(object sender, TransformToolsEventArgs e)
	{
        base.OnHandleGrabbed(sender, e);
    }

	protected override void OnHandleUngrabbed(object sender, TransformToolsEventArgs e)
	{
        //On grab we simply move from the original object's parent without affecting itself.
        //We use just the fake transform directly to determine how much to move the parent
        //of the original object. We move only the parent of the original object.
        TransformHelpers.MoveOnlyParent(transformable, fake.position, fake.rotation, fake.lossyScale);
        base.OnHandleUngrabbed(sender, e);
    }

	protected override void UpdateMoveObjectTransform()
	{
        TransformData delta = grabbedHandle.GetDelta();
        (initial + delta).ApplyTo(fake);
    }

	protected override void FollowObject()
	{
        transform.CopyGlobalTransform(fake);
    }

	protected override void OnCommandExecuted(TransformToolUndoRedoCommand command)
	{
        base.OnCommandExecuted(command);
	}

	protected override TransformToolUndoRedoCommand SetCommand()
	{
        return new OriginTransformToolUndoRedoCommand(this, transformable, new TransformData(transformable.transform) - initial);
	}
}

public class OriginTransformToolUndoRedoCommand : TransformToolUndoRedoCommand
{
    /// <summary>
    /// Create an undo-able/redo-able command with the given tool.
    /// </summary>
    /// <param name="sender">Object requesting the command object creation.</param>
    /// <param name="transformable">Object tied to this command that is being moved and that can be undone/redone.</param>
    /// <param name="move">Transform details of the move that this command dictates.</param>
    public OriginTransformToolUndoRedoCommand(TransformTool_Base sender, Transform transformable, TransformData move) : base(sender, transformable, move)
    {

    }

    public override void Execute()
    {
        TransformData cur = new TransformData(transformable) + move;
        TransformHelpers.MoveOnlyParent(transformable, cur.position, cur.rotation, cur.scale);
    }

    public override void Undo()
    {
        TransformData cur = new TransformData(transformable) - move;
        TransformHelpers.MoveOnlyParent(transformable, cur.position, cur.rotation, cur.scale);
    }
}
