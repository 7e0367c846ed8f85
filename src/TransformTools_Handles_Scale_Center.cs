using UnityEngine;

public class TransformTools_Handles_Scale_Center : TransformTools_Handles_Base
{
    protected Transform controllerAttachPoint;
    protected Vector3 initialGrabPoint;
    
	protected override void OnHandleGrabbed(object sender, VRTK.InteractableObjectEventArgs args)
    {
        controllerAttachPoint = args.interactingObject.GetComponent<VRTK.VRTK_InteractGrab>().controllerAttachPoint.transform;
        initialGrabPoint = controllerAttachPoint.position;

        base.OnHandleGrabbed(sender, args);
    }

	protected override void OnHandleUngrabbed(object sender, VRTK.InteractableObjectEventArgs args)
    {
        base.OnHandleUngrabbed(sender, args);

        controllerAttachPoint = null;
        initialGrabPoint = Vector3.zero;
    }

    /// <summary>
    /// Get an indicator of what the object's current transform displacement should be, relative to the object's
    /// transform at time of grab. In the world space of the object transform.
    /// </summary>
    /// <returns>A TransformToolsTransformData that describes the current inferred handle transformation.</returns>
    public override TransformData GetDelta()
    {
        if (initial == null)
            return null;
        float displacement = Vector3.Distance(transformable.position, controllerAttachPoint.position) - Vector3.Distance(transformable.position, initialGrabPoint);
        TransformData delta = new TransformData();
        delta.position += transform.TransformDirection(Vector3.one) * displacement;
        return delta;
    }
}
