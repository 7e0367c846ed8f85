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

    public override void Undo()
    {
        TransformData fromTranform = new TransformData(transformable);
        TransformData toTransform = move;
        TransformData newTransform = new TransformData() {
            position = fromTranform.position - toTransform.position,
            rotation = Quaternion.Inverse(toTransform.rotation) * fromTranform.rotation,
            scale = fromTranform.scale - toTransform.scale
        };
        newTransform.ApplyTo(transformable);
    }
}
