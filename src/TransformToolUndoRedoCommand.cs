/*
 * Reapplies or reverts one recorded tool change on a transform in world space. Execute adds the
 * stored delta to the current state. Undo subtracts position and scale and pre-multiplies the
 * inverse rotation, matching the move.rotation * current order of TransformData's + operator.
 */
using UnityEngine;

public class TransformToolUndoRedoCommand : UndoRedoCommand
{
    public Transform transformable; // Transform being operated on
    public TransformData move; // The change of the transform, so +move is forward -move is backwards
    
    public TransformToolUndoRedoCommand(TransformTool_Base sender, Transform transformable, TransformData move) : base(sender)
    {
        this.transformable = transformable;
        this.move = move;
    }

    public override void Execute()
    {
        TransformData newTransform = new TransformData(transformable) + move;
        newTransform.ApplyTo(transformable);
    }

    /// <summary>
    /// Example: at position (1,2,0) with a move of (0,2,0), Undo returns the transform to (1,0,0).
    /// </summary>
    public override void Undo()
    {
        TransformData fromTransform = new TransformData(transformable);
        TransformData newTransform = new TransformData() {
            position = fromTransform.position - move.position,
            rotation = Quaternion.Inverse(move.rotation) * fromTransform.rotation,
            scale = fromTransform.scale - move.scale
        };
        newTransform.ApplyTo(transformable);
    }
}
