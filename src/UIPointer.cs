/*
 * Extends the VRTK UI pointer so it can take its on/off state and ray length from a VRTK_Pointer
 * and straight pointer renderer on the same object, both looked up once in Awake. Each LateUpdate
 * copies the renderer's length before the base update runs. It then moves an optional test cursor
 * to the current UI raycast hit, green when the hit is valid and red when it is not.
 */
using UnityEngine;
using VRTK;

public class UIPointer : VRTK_UIPointer
{
    public bool activeWithPointer;
    public bool usePointerRendererLength;

    [Header("FOR TESTING")]
    public GameObject cursorObject;

    protected VRTK_Pointer pointer;
    protected VRTK_StraightPointerRenderer straightPointerRenderer;

    /// <summary>
    /// Exposes the activation mode as a plain int by casting to and from ActivationMethods.
    /// </summary>
    public int ActivationMode
    {
        get { return (int) activationMode; }
        set { activationMode = (ActivationMethods) value; }
    }

    protected override void Awake()
    {
        base.Awake();

        pointer = GetComponent<VRTK_Pointer>();
        straightPointerRenderer = GetComponent<VRTK_StraightPointerRenderer>();
    }

    protected override void LateUpdate()
    {
        if (usePointerRendererLength && straightPointerRenderer != null)
        {
            // Copied before base.LateUpdate so the base update uses this frame's renderer length.
            maximumLength = straightPointerRenderer.maximumLength;
        }
        base.LateUpdate();
        UpdateShowCursor();
    }

    public override bool PointerActive()
    {
        if (activeWithPointer && pointer != null)
        {
            return pointer.IsPointerActive();
        }
        
        return base.PointerActive();
    }

    private void UpdateShowCursor()
    {
        if (cursorObject != null && pointerEventData != null)
        {
            // Recoloured on every frame, so the cursor follows the pointer's hit state with no
            // lag.
            Color col = pointerEventData.pointerCurrentRaycast.isValid? Color.green : Color.red;
            ColorSetter.SetColorRecursive(cursorObject, col, null, true);

            cursorObject.transform.position = pointerEventData.pointerCurrentRaycast.worldPosition;
        }
    }
}
