/*
 * Syncs the two endpoints of a MeasurementTool, each as a local-space STransform plus the scene
 * object IDs it is attached to. Endpoint 0 maps to p0 and p0Attached, endpoint 1 to p1 and
 * p1Attached, with the same steps repeated for each.
 */
using UnityEngine;

public class RelaySceneObjectMono_MeasurementTool : RelaySceneObjectMono
{
    public MeasurementTool MeasurementTool
    {
        get
        {
            if(measurementTool == null)
            {
                measurementTool = GetComponentInChildren<MeasurementTool>();
            }
            return measurementTool;
        }
    }
    private MeasurementTool measurementTool;

    #region Read_Write

    public override void ReadFromSceneObject()
    {
        base.ReadFromSceneObject();

        var so = GetSceneObject<RelaySceneObject_MeasurementTool>();

        // STransform.zero is the default pose (origin, identity, unit scale) and Equals uses a
        // tolerance, so an endpoint saved at or very near that pose is not applied and its
        // attachments are not restored.
        if(!so.p0.Equals(STransform.zero))
        {
            // Local space keeps the endpoint's position relative to the tool when the tool itself
            // moves.
            so.p0.ApplyTo(MeasurementTool.endpoints[0].transform, true);
            foreach(var attachedID in so.p0Attached)
            {
                var attachedObjectMono = RelaySceneManager.instance.currentScene.GetSceneObjectMono(attachedID);
                if(attachedObjectMono != null)
                {
                    MeasurementTool.endpoints[0].AddAttachedObject(attachedObjectMono.GetComponent<CollisionDetection>());
                }
            }
        }

        if(!so.p1.Equals(STransform.zero))
        {
            so.p1.ApplyTo(MeasurementTool.endpoints[1].transform, true);
            foreach(var attachedID in so.p1Attached)
            {
                var attachedObjectMono = RelaySceneManager.instance.currentScene.GetSceneObjectMono(attachedID);
                if(attachedObjectMono != null)
                {
                    MeasurementTool.endpoints[1].AddAttachedObject(attachedObjectMono.GetComponent<CollisionDetection>());
                }
            }
        }
    }

    public override void WriteToSceneObject()
    {
        base.WriteToSceneObject();

        var so = GetSceneObject<RelaySceneObject_MeasurementTool>();

        // Written in local space to match the local ApplyTo in ReadFromSceneObject.
        so.p0.CopyFrom(MeasurementTool.endpoints[0].transform, true);
        // Each list is cleared before refilling, so the stored IDs mirror exactly the endpoint's
        // current non-null attachments.
        so.p0Attached.Clear();
        MeasurementTool.endpoints[0].attachedObjects.RemoveAll(a => a == null); // objects deleted while attached
        foreach(var attached in MeasurementTool.endpoints[0].attachedObjects)
        {
            var attachedObjectMono = attached.GetComponent<RelaySceneObjectMono>();
            so.p0Attached.AddListValue(attachedObjectMono.sceneObject.ID);
        }

        so.p1.CopyFrom(MeasurementTool.endpoints[1].transform, true);
        so.p1Attached.Clear();
        MeasurementTool.endpoints[1].attachedObjects.RemoveAll(a => a == null); // objects deleted while attached
        foreach(var attached in MeasurementTool.endpoints[1].attachedObjects)
        {
            var attachedObjectMono = attached.GetComponent<RelaySceneObjectMono>();
            so.p1Attached.AddListValue(attachedObjectMono.sceneObject.ID);
        }
    }
    #endregion Read_Write

}
