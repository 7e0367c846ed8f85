/*
 * Stretches this object between the handle's transformable and an endpoint after each frame's
 * updates, placing it at their midpoint with X and Z scale set to width and Y scale set to their
 * distance. Handle grab and ungrab events are subscribed only while the component is enabled, and
 * an ungrab reshapes the object at once.
 */
using UnityEngine;
using VRTK;

public class HandleLineObject : MonoBehaviour
{
    public TransformTools_Handles_Base handle;
    public GameObject endpoint;
    public float width = 0.005f;
    private bool moving;

    private void OnEnable()
    {
        Listen(true);
    }

    private void OnDisable()
    {
        Listen(false);
    }

    /// <summary>
    /// Adds or removes the same two handlers, so handle must already be assigned whenever the
    /// component is enabled or disabled.
    /// </summary>
    private void Listen(bool listen)
    {
        if (listen)
        {
            handle.HandleGrabbed += OnHandleGrabbed;
            handle.HandleUngrabbed += OnHandleUngrabbed;
        }
        else
        {
            handle.HandleGrabbed -= OnHandleGrabbed;
            handle.HandleUngrabbed -= OnHandleUngrabbed;
        }
    }

    private void OnHandleGrabbed(object sender, TransformToolsEventArgs e)
    {
        moving = true;
    }

    private void OnHandleUngrabbed(object sender, TransformToolsEventArgs e)
    {
        moving = false;
        UpdateObject();
    }

    protected virtual void LateUpdate()
    {
        UpdateObject();
    }
    
    protected virtual void UpdateObject()
    {
        if (handle == null || endpoint == null || handle.transformable == null)
        {
            return;
        }
        gameObject.transform.position = (handle.transformable.position + endpoint.transform.position) / 2;
        
        // The distance is measured in the handle's local space, so the handle's scale changes it.
        // Points (0,0,0) and (0,2,0) under a handle with uniform scale 2 give a Y scale of 1,
        // while the midpoint (0,1,0) is unaffected.
        Vector3 tTransformablePos = handle.transform.InverseTransformPoint(handle.transformable.position);
        Vector3 tEndpointPos = handle.transform.InverseTransformPoint(endpoint.transform.position);
        gameObject.transform.localScale = new Vector3(width, Vector3.Distance(tTransformablePos, tEndpointPos), width);
    }
}
