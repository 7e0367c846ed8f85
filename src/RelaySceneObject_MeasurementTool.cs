/*
 * Scene object for a two-ended measurement tool. p0 and p1 hold the endpoint transforms, and each
 * endpoint has its own list of attached object IDs. Data nests each endpoint's STransform table
 * and attachment array, and Dirty adds endpoint checks to the base comparison.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RelaySceneObject_MeasurementTool : RelaySceneObject
{
    public STransform p0;
    public STransform p1;

    public List<string> p0Attached = new List<string>();
    public List<string> p1Attached = new List<string>();

    public RelaySceneObject_MeasurementTool()
    {
        p0 = new STransform();
        p1 = new STransform();
    }

    public override string GetPrefabPath()
    {
        return "RelaySceneMeasurementTool";
    }

    public override bool Dirty
    {
        get
        {
            if (base.Dirty)
                return true;

            // Endpoint 0 maps to p0 and endpoint 1 to p1, so the MeasurementTool component needs
            // at least two endpoints.
            MeasurementTool measurementTool = mono.GetComponent<MeasurementTool>();
            if (!p0.Equals(measurementTool.endpoints[0].transform, true))
                return true;

            if (!p1.Equals(measurementTool.endpoints[1].transform, true))
                return true;

            // Attachments are compared by count only, so swapping one attached object for another
            // leaves the tool clean.
            if (p0Attached.Count != measurementTool.endpoints[0].attachedObjects.Count)
                return true;

            if (p1Attached.Count != measurementTool.endpoints[1].attachedObjects.Count)
                return true;

            return false;
        }
    }

    public override Hashtable Data
    {
        get
        {
            Hashtable data = base.Data;
            data["p0"] = p0.Data;
            data["p0Attached"] = p0Attached.ToArray();
            data["p1"] = p1.Data;
            data["p1Attached"] = p1Attached.ToArray();
            return data;
        }
        set
        {
            base.Data = value;

            // New STransform instances are built from the nested tables instead of updating the
            // existing ones.
            p0 = new STransform((Hashtable)value["p0"]);
            p0Attached = new List<string>((string[])value["p0Attached"]);

            p1 = new STransform((Hashtable)value["p1"]);
            p1Attached = new List<string>((string[])value["p1Attached"]);
        }
    }
}
