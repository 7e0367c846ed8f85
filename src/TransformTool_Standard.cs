using UnityEngine;

public class TransformTool_Standard : TransformTool_Base
{
    public bool followRotation;

	protected override void UpdateMoveObjectTransform()
	{
        //Get transform delta from handle
        TransformData delta = grabbedHandle.GetDelta();

        //Apply translation and rotation (if applicable) first to the transformable
        TransformData finale = new TransformData(initial);
        finale.position += delta.position;

        if (followRotation)
            finale.rotation = delta.rotation * finale.rotation;

        finale.ApplyTo(transformable);
    }
}
