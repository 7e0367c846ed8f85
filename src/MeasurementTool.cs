/*
 * Measures and shows the straight-line distance between two endpoint objects. Each LateUpdate,
 * UpdateMeasurementTool turns the endpoints along the line between them, places the midpoint and
 * the display above it, and writes the length to lengthText. Grabbing the tool itself aligns it
 * with the grabbing object and lays the endpoints back out around it, detached.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// A UI element that shows the distance between 2 objects
/// </summary>
public class MeasurementTool : MonoBehaviour
{
    [SerializeField]
    protected float distance = 0.5f;
    public MeasurementToolEndpoint[] endpoints = new MeasurementToolEndpoint[2];


    [Tooltip("How far above the midpoint the display should be placed")]
    public float displayYOffset = 0.1f;

    public GameObject midpoint;
    public GameObject display;

    /// <summary>
    /// Text that displays the length
    /// </summary>
    public TextMeshProUGUI lengthText;

    protected bool measure = true;

    public virtual void ResetMeasurementTool()
    {
        // The midpoint takes the tool's position and facing, and the endpoints are then placed
        // 0.25 to either side along its right axis, so they start 0.5 apart.
        midpoint.transform.position = transform.position;
        midpoint.transform.forward = transform.forward;

        for (int i = 0; i < endpoints.Length; i++)
        {
            endpoints[i].DetachFromObject();
            float localX = (1 - (2 * i)) * 0.25f; //0.25 if i is 0, or -0.25 if i is 1
            endpoints[i].transform.position = midpoint.transform.position + (midpoint.transform.right * localX);
        }
    }

    private void OnEnable()
    {
        InteractableObject interactableObject = gameObject.GetComponent<InteractableObject>();
        if (interactableObject != null)
        {
            interactableObject.InteractableObjectGrabbed += MeasurementToolGrabbed;
            interactableObject.InteractableObjectUngrabbed += MeasurementToolUngrabbed;
        }

        foreach (MeasurementToolEndpoint endpoint in endpoints)
        {
            InteractableObject endpointInteractableObject = endpoint.GetComponent<InteractableObject>();
            if (endpointInteractableObject != null)
            {
                endpointInteractableObject.InteractableObjectGrabbed += PointGrabbed;
                endpointInteractableObject.InteractableObjectUngrabbed += PointUngrabbed;
            }
        }

        // Runs once on enable so the display is right before the first LateUpdate.
        UpdateMeasurementTool();
        measure = false;
    }

    private void OnDisable()
    {
        InteractableObject interactableObject = gameObject.GetComponent<InteractableObject>();
        if (interactableObject != null)
        {
            interactableObject.InteractableObjectGrabbed -= MeasurementToolGrabbed;
            interactableObject.InteractableObjectUngrabbed -= MeasurementToolUngrabbed;
        }

        foreach (MeasurementToolEndpoint endpoint in endpoints)
        {
            InteractableObject endpointInteractableObject = endpoint.GetComponent<InteractableObject>();
            if (endpointInteractableObject != null)
            {
                endpointInteractableObject.InteractableObjectGrabbed -= PointGrabbed;
                endpointInteractableObject.InteractableObjectUngrabbed -= PointUngrabbed;
            }
        }
    }

    private void MeasurementToolGrabbed(object sender, VRTK.InteractableObjectEventArgs e)
    {
        GameObject grabbingObject = e.interactingObject;
        // Facing the grabbing object first makes the reset lay the endpoints out relative to that
        // object's orientation.
        transform.forward = grabbingObject.transform.forward;
        ResetMeasurementTool();

        measure = true;
    }

    private void MeasurementToolUngrabbed(object sender, VRTK.InteractableObjectEventArgs e)
    {
        measure = false;
    }

    private void PointGrabbed(object sender, VRTK.InteractableObjectEventArgs e)
    {
        measure = true;
    }

    private void PointUngrabbed(object sender, VRTK.InteractableObjectEventArgs e)
    {
        measure = false;
    }

    private void LateUpdate()
    {
        // LateUpdate runs after every Update, so endpoint moves made this frame are shown.
        UpdateMeasurementTool();
    }

    protected virtual void UpdateMeasurementTool()
    {
        UpdateMidpoint();
        UpdateDisplayTransform();
        UpdateDistance();
    }

    protected virtual void UpdateMidpoint()
    {
        Vector3 direction = (endpoints[1].transform.position - endpoints[0].transform.position).normalized; // Direction from endpoint 0 to endpoint 1

        for (int i = 0; i < endpoints.Length; i++)
        {
            // Endpoint 0's up points away from endpoint 1 (−direction), and endpoint 1's up points
            // away from endpoint 0 (+direction).
            endpoints[i].transform.up = (-1 + (2 * i)) * direction;
        }

        midpoint.transform.position = Vector3.Lerp(endpoints[0].transform.position, endpoints[1].transform.position, 0.5f);
        // The extra rotation turns forward onto right, so the midpoint's right axis points from
        // endpoint 1 to endpoint 0, matching the layout in ResetMeasurementTool. Its up axis stays
        // the world-up-based one from LookRotation.
        midpoint.transform.rotation = Quaternion.LookRotation(direction, Vector3.up) * Quaternion.FromToRotation(Vector3.forward, Vector3.right);
    }

    protected virtual void UpdateDisplayTransform()
    {
        // The offset runs along the midpoint's up axis, which is world up tilted to stay
        // perpendicular to the line.
        display.transform.position = midpoint.transform.position + (midpoint.transform.up * displayYOffset);
    }

    protected virtual void UpdateDistance()
    {
        distance = MeasureDistance();
        DisplayDistance(distance);
    }

    protected virtual float MeasureDistance()
    {
        return Vector3.Distance(endpoints[0].transform.position, endpoints[1].transform.position);
    }

    protected virtual void DisplayDistance(float distance)
    {
        // Uses two decimals and the current culture's separator, so 0.4567 shows as 0.46 m.
        lengthText.text = $"{distance:0.00} m";
    }
}
