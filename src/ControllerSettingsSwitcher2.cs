/*
 * Applies one of two sets of grab-pointer lengths and grab-to-tip settings to sibling components.
 * The simulator set is used when the ready controller reports Simulator_Hand, and the VR set is
 * used for any other type. Awake caches the sibling StraightPointerRenderer2 and VRTK_Pointer.
 * ControllerReady keeps only this object's own controller and passes its type to
 * ControllerTypeSet, which skips any sibling that is missing.
 */
using UnityEngine;

public class ControllerSettingsSwitcher2 : SDKControllerReady
{
	[Header ("Simulator Settings")]
	public float simulatorGrabPointerStandardLength = 1f;
	public float simulatorGrabPointerGrabLength = 0.25f;
	public bool simulatorgrabToPointerTip;

	[Header ("VR Settings")]
	public float VRGrabPointerStandardLength = 2.5f;
	public float VRGrabPointerGrabLength = 2.5f;
	public bool VRgrabToPointerTip;

	protected StraightPointerRenderer2 grabPointer;
	protected VRTK.VRTK_Pointer pointer;

	public virtual void ControllerTypeSet (VRTK.SDK_BaseController.ControllerType controllerType)
	{
		// Only Simulator_Hand selects the simulator values; every other controller type falls to
		// the VR branch.
		if (controllerType == VRTK.SDK_BaseController.ControllerType.Simulator_Hand) {
			if (grabPointer != null) {
				grabPointer.standardLength = simulatorGrabPointerStandardLength;
				grabPointer.grabLength = simulatorGrabPointerGrabLength;
			}

			if (pointer != null) {
				pointer.grabToPointerTip = simulatorgrabToPointerTip;
			}
		} else {
			if (grabPointer != null) {
				grabPointer.standardLength = VRGrabPointerStandardLength;
				grabPointer.grabLength = VRGrabPointerGrabLength;
			}
			if (pointer != null) {
				pointer.grabToPointerTip = VRgrabToPointerTip;
			}
		}
	}

	protected virtual void Awake ()
	{
		// These are looked up once here, so a component added after Awake is never configured by
		// ControllerTypeSet.
		grabPointer = GetComponent<StraightPointerRenderer2> ();
		pointer = GetComponent<VRTK.VRTK_Pointer> ();
	}

	protected override void ControllerReady (VRTK.VRTK_ControllerReference controllerReference)
	{
		//make sure it's this controller
		if (controllerReference.scriptAlias == this.gameObject) {
			// The type is read fresh on each ready event, so switching between simulator and
			// headset reapplies the matching settings.
			VRTK.SDK_BaseController.ControllerType currentControllerType = VRTK.VRTK_DeviceFinder.GetCurrentControllerType (controllerReference);
			ControllerTypeSet (currentControllerType);
		}
	}
}
