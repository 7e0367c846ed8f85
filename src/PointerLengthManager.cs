/*
 * Sets the straight pointer's maximum length by device and grab state. Reach is long while nothing
 * is held and short while an object is grabbed, with separate values for the simulator and a
 * headset. Registering with the SDK manager lets the behaviour be toggled on setup changes.
 * OnEnable then picks the length for the newly loaded device and attaches the grab handlers again.
 */
using UnityEngine;
using VRTK;
using VRTK.GrabAttachMechanics;

/// <summary>
/// Pointer collision length manages depending on HMD or simulator device status.
/// </summary>
public class PointerLengthManager : MonoBehaviour
{
    /// <summary>
    /// Maximum length of pointer within simulator mode.
    /// </summary>
    [Header("Simulator Settings")]
    public float simulatorDefaultLength = 1.0f;

    /// <summary>
    /// Maximum length of pointer within simulator and grabbing mode.
    /// </summary>
    public float simulatorGrabLength = 0.25f;

    /// <summary>
    /// Maximum length of pointer within HMD mode.
    /// </summary>
    [Header("HMD Settings")]
    public float hmdDefaultLength = 10.0f;

    /// <summary>
    /// Maximum length of pointer within HMD and grabbing mode.
    /// </summary>
    public float hmdGrabLength = 0.15f;

    /// <summary>
    /// These are taken from the same GameObject in OnEnable. A VRTK_Pointer and a
    /// StraightPointerRenderer must be present there, since OnEnable uses them without null checks.
    /// </summary>
    protected VRTK_InteractGrab interactGrab;
    protected VRTK_Pointer controllingPointer;
    protected StraightPointerRenderer pointerRenderer;

    protected virtual void Awake()
    {
        // Handle device change in sims and HMD
        VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange(this);
    }

    private void OnEnable()
    {
        if (this.interactGrab == null)
        {
            this.interactGrab = this.gameObject.GetComponent<VRTK_InteractGrab>();
        }

        if (this.controllingPointer == null)
        {
            this.controllingPointer = this.gameObject.GetComponent<VRTK_Pointer>();
        }

        if (this.pointerRenderer == null)
        {
            this.pointerRenderer = this.gameObject.GetComponent<StraightPointerRenderer>();
        }

        // Lengths are only managed when the pointer both interacts with objects and grabs to its
        // tip; otherwise no handlers are attached.
        if (this.controllingPointer.interactWithObjects && this.controllingPointer.grabToPointerTip)
        {
            if (VRTK_DeviceFinder.GetHeadsetType() == VRTK.SDK_BaseHeadset.HeadsetType.Simulator)
            {
                this.pointerRenderer.maximumLength = simulatorDefaultLength;
            }
            else
            {
                this.pointerRenderer.maximumLength = hmdDefaultLength;
            }
            // Each subscription here is removed in OnDisable under the same condition, so toggling
            // on setup changes does not stack handlers.
            this.interactGrab.ControllerStartGrabInteractableObject += OnObjectGrabbed;
            this.interactGrab.ControllerUngrabInteractableObject += OnObjectDropped;
        }
    }

    private void OnDisable()
    {
        if (this.interactGrab != null)
        {
            if (this.controllingPointer.interactWithObjects && this.controllingPointer.grabToPointerTip)
            {
                this.interactGrab.ControllerStartGrabInteractableObject -= OnObjectGrabbed;
                this.interactGrab.ControllerUngrabInteractableObject -= OnObjectDropped;
            }
        }
    }

    protected virtual void OnDestroy()
    {
        // Stop device change listener
        VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected virtual void OnObjectGrabbed(object sender, ObjectInteractEventArgs e)
    {
        if (VRTK_DeviceFinder.GetHeadsetType() == VRTK.SDK_BaseHeadset.HeadsetType.Simulator)
        {
            this.pointerRenderer.maximumLength = simulatorGrabLength;
        }
        else
        {
            // For example, in a headset the reach drops from 10 to 0.15 on grab and returns to 10
            // on drop.
            this.pointerRenderer.maximumLength = hmdGrabLength;
        }
    }

    protected virtual void OnObjectDropped(object sender, ObjectInteractEventArgs e)
    {
        if (VRTK_DeviceFinder.GetHeadsetType() == VRTK.SDK_BaseHeadset.HeadsetType.Simulator)
        {
            this.pointerRenderer.maximumLength = simulatorDefaultLength;
        }
        else
        {
            this.pointerRenderer.maximumLength = hmdDefaultLength;
        }
    }
}
