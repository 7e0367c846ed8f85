/*
 * Keeps a straight connector between two GameObjects every frame. The endpoints are pulled inward
 * by offset at each end, and the result is pushed to whichever of a LineRenderer, an
 * XRLineRenderer or a stretched line object is assigned and active.
 */
using UnityEngine;
using Unity.XRTools.Rendering;

public class ConnectionLine : MonoBehaviour
{
    public GameObject point1;
    public GameObject point2;

    public LineRenderer lineRenderer;
    public XRLineRenderer XRLineRenderer;

    public GameObject lineGameObject;

    private GameObject[] points;
    /// <summary>
    /// The array is built once on first access, so changing point1 or point2 after that does not
    /// move the line.
    /// </summary>
    public GameObject[] Points
    {
        get
        {
            if (points == null)
            {
                points = new GameObject[] { point1, point2 };
            }
            return points;
        }
    }

    public float offset = 0.05f;
    public float width = 0.025f;

    protected virtual void Update()
    {
        UpdateLine();
    }

    protected virtual void UpdateLine()
    {
        foreach (GameObject g in Points)
        {
            // If either endpoint is missing, nothing is updated and the line keeps its last shape.
            if (g == null) { return; }
        }

        Vector3 direction = Points[1].transform.position - Points[0].transform.position;
        // Example: the points are at x=0 and x=1 with offset 0.05, so the line runs from 0.05 to
        // 0.95. When the points coincide, the normalized direction is zero and both ends sit on
        // the points.
        Vector3 newPosition1 = Points[0].transform.position + (direction.normalized * offset);
        Vector3 newPosition2 = Points[1].transform.position - (direction.normalized * offset);

        if (lineRenderer != null && lineRenderer.enabled)
        {
            lineRenderer.SetPosition(0, newPosition1);
            lineRenderer.SetPosition(1, newPosition2);
            lineRenderer.startWidth = width;
            lineRenderer.endWidth = width;
        }
        if (XRLineRenderer != null && XRLineRenderer.enabled)
        {
            XRLineRenderer.SetPosition(0, newPosition1);
            XRLineRenderer.SetPosition(1, newPosition2);
            XRLineRenderer.widthStart = width;
            XRLineRenderer.widthEnd = width;
        }
        if (lineGameObject != null && lineGameObject.activeInHierarchy)
        {
            // The line object is centred on the shortened segment, its z axis is aimed along it,
            // and it is scaled to width × width × segment length.
            lineGameObject.transform.position = Vector3.Lerp(newPosition1, newPosition2, 0.5f);
            // When the points coincide, the rotation is left as it was instead of looking along a
            // zero vector.
            if (!SharedMethods.AlmostEquals(direction, Vector3.zero))
            {
                lineGameObject.transform.rotation = Quaternion.LookRotation(direction);
            }

            lineGameObject.transform.SetGlobalScale( new Vector3(width, width, Vector3.Distance(newPosition1, newPosition2)));
        }
    }
}
