/*
 * Replaces VRTK's canvas setup. A world-space Canvas is required; without one, an error is logged
 * and nothing else happens. The method adds VRTK_UIGraphicRaycaster2 if it is missing and copies
 * the settings of any enabled GraphicRaycaster into it. Those settings include the non-public
 * blocking mask, read and written by reflection. It then disables the original raycaster. If
 * createCollider is set, it adds a trigger box covering the rect and a kinematic rigidbody.
 * Finally it starts the base class's draggable panel coroutine and creates the activator.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using VRTK;

public class VRTKCanvas : VRTK_UICanvas {

    public bool createCollider;

    protected override void SetupCanvas()
    {
        Canvas canvas = GetComponent<Canvas>();
        if (canvas == null || canvas.renderMode != RenderMode.WorldSpace)
        {
            VRTK_Logger.Error(VRTK_Logger.GetCommonMessage(VRTK_Logger.CommonMessageKeys.REQUIRED_COMPONENT_MISSING_FROM_GAMEOBJECT, new object[] { "VRTK_UICanvas", "Canvas", "the same", " that is set to `Render Mode = World Space`" }), false);
            return;
        }

        RectTransform rectTransform = canvas.GetComponent<RectTransform>();
        // sizeDelta, in the canvas's local units, serves as the size for the collider, the
        // draggable panel and the activator.
        Vector2 baseSize = rectTransform.sizeDelta;
        GraphicRaycaster graphicRaycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();
        VRTK_UIGraphicRaycaster2 graphicRaycaster2 = canvas.gameObject.GetComponent<VRTK_UIGraphicRaycaster2>();
        if (graphicRaycaster2 == null)
        {
            graphicRaycaster2 = canvas.gameObject.AddComponent<VRTK_UIGraphicRaycaster2>();
        }

        if (graphicRaycaster != null && graphicRaycaster.enabled)
        {
            graphicRaycaster2.ignoreReversedGraphics = graphicRaycaster.ignoreReversedGraphics;
            graphicRaycaster2.blockingObjects = graphicRaycaster.blockingObjects;
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            graphicRaycaster2.GetType().GetField("m_BlockingMask", flags).SetValue(graphicRaycaster2, graphicRaycaster.GetType().GetField("m_BlockingMask", flags).GetValue(graphicRaycaster));
            // The original raycaster is disabled so only the replacement answers UI raycasts.
            graphicRaycaster.enabled = false;
        }

        if (createCollider)
        {
            if (canvas.gameObject.GetComponent<BoxCollider>() == null)
            {
                Vector2 pivot = rectTransform.pivot;
                // Keeps the box 0.1 world units thick whatever the scale. Example: a z scale of
                // 0.01 gives a local depth of 10.
                float boxColliderDepth = 0.1f / rectTransform.localScale.z;
                canvasBoxCollider = canvas.gameObject.AddComponent<BoxCollider>();
                canvasBoxCollider.size = new Vector3(baseSize.x, baseSize.y, boxColliderDepth);
                // Shifts the box so it covers the rect whatever its pivot. Example: a width of 200
                // with pivot x 0 gives center x 100, and pivot 0.5 gives 0.
                canvasBoxCollider.center = new Vector3(baseSize.x / 2 - baseSize.x * pivot.x, baseSize.y / 2 - baseSize.y * pivot.y, boxColliderDepth / 2);
                canvasBoxCollider.isTrigger = true;
            }
            if (canvas.gameObject.GetComponent<Rigidbody>() == null)
            {
                canvasRigidBody = canvas.gameObject.AddComponent<Rigidbody>();
                // Kinematic so physics never moves the canvas. Unity needs a rigidbody on one side
                // of a pair before trigger contacts are reported.
                canvasRigidBody.isKinematic = true;
            }
        }

        draggablePanelCreation = StartCoroutine(CreateDraggablePanel(canvas, baseSize));
        CreateActivator(canvas, baseSize);
    }
}
