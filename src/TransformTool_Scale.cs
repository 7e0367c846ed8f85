using UnityEngine;

public class TransformTool_Scale : TransformTool_Base
{
    float multiplier = 3.33333f;//1

	protected override void UpdateMoveObjectTransform()//2
	{
        //Get transform delta from handle
        TransformData delta = grabbedHandle.GetDelta();

        //Apply transform aside from scale first to the transformable object, and reverse that change afterwards
        TransformData finale = new TransformData(initial);

        Vector3 displacement = transform.InverseTransformVector(delta.position);

        finale.scale = Vector3.Scale(initial.scale, displacement * multiplier + Vector3.one);

        finale.ApplyTo(transformable);
    }
}

/*
	Notes:
	1 - So that the number input as the displacement is negative, or positive, depending on what it should be. Because the displacement distance has an
	inherent magnitude speed attached to it, 
	
	2 - Because it uses the InverseTRansformVector method, it is room/setting dependent, and not scale dependent. You can use it even when the scene is on a ratio scale.
*/
