/*
 * Swaps a custom controller model and its interaction points onto a VRTK controller, or back to
 * the standard ones, according to useCustom. On each enable it finds the controller for
 * controllerHand and parents the custom model under it. ToggleVisibility then shows the custom or
 * standard model and points the touch, grab and pointer components at the custom colliders, attach
 * point and origin. A ControllerEnabled subscription reapplies the standard-model visibility when
 * the controller comes back, and Awake/OnDestroy register and unregister with the SDK manager.
 */
using UnityEngine;

public class CustomController : MonoBehaviour
{
	[Header ("Custom Controller")]
	public VRTK.SDK_BaseController.ControllerHand controllerHand = VRTK.SDK_BaseController.ControllerHand.Right;
	public GameObject customController;
	//add touch colliders
	//set touch collider
	public GameObject touchColliders;
	//add grab attach point
	//set grab attach nodel
	public Rigidbody grabAttachPoint;
	//add pointer
	public Transform pointerOrigin;
	public Transform grabPointerOrigin;
	public bool hideStandardControllerModel = true;

	[Header ("VRTK Controller")]
	public GameObject controller;
	public VRTK.VRTK_ControllerReference controllerReference;

	[Header ("Toggle Status")]
	public bool useCustom = true;

	protected virtual void Awake ()
	{
		// Lets the SDK manager toggle this behaviour when the loaded setup changes, which reruns
		// OnEnable against the new controllers.
		VRTK.VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange (this);
	}

	protected virtual void OnEnable ()
	{
		GetControllers ();
		SetupCustomController ();
		ToggleVisibility ();

		if (controller != null) {
			// The search includes inactive children; OnDisable removes the handler through the
			// same lookup, so each enable/disable pair leaves no extra subscription.
			controller.GetComponentInChildren<VRTK.VRTK_ControllerEvents> (true).ControllerEnabled += ControllerEnabled;
		}
	}

	protected virtual void OnDisable ()
	{
		if (controller != null) {
			controller.GetComponentInChildren<VRTK.VRTK_ControllerEvents> (true).ControllerEnabled -= ControllerEnabled;
		}

		StopAllCoroutines ();
	}

	void ControllerEnabled (object sender, VRTK.ControllerInteractionEventArgs e)
	{
		SetSDKVisibility ();
	}

	protected virtual void OnDestroy ()
	{
		VRTK.VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange (this);
	}

	protected virtual void GetControllers ()
	{
		// Values set in the Inspector are kept; only missing ones are looked up, and a hand other
		// than Right or Left leaves controller null.
		if (controllerReference == null) {
			controllerReference = VRTK.VRTK_DeviceFinder.GetControllerReferenceForHand (controllerHand);
		}

		if (controller == null) {
			if (controllerHand == VRTK.SDK_BaseController.ControllerHand.Right) {
				controller = VRTK.VRTK_DeviceFinder.GetControllerRightHand ();
			} else if (controllerHand == VRTK.SDK_BaseController.ControllerHand.Left) {
				controller = VRTK.VRTK_DeviceFinder.GetControllerLeftHand ();
			}
		}
	}

	protected virtual void SetupCustomController ()
	{
		if (controller != null && customController != null) {

			// A rootCount of zero means the object is not in a loaded scene, such as a prefab
			// asset, so a scene instance is made and stored back in the field for later enables to
			// reuse.
			if (customController.scene.rootCount == 0) {
				customController = GameObject.Instantiate (customController);
			}

			customController.transform.parent = controller.transform;
			customController.transform.ResetLocal (true, true, true);
		}
	}

	protected virtual void ToggleVisibility ()
	{
		SetCustomControllerVisibility ();
		SetSDKVisibility ();
		SetScriptAlias ();
	}

	protected virtual void SetCustomControllerVisibility ()
	{
		if (customController != null) {
			customController.SetActive (useCustom);
		}
	}

	protected virtual void SetSDKVisibility ()
	{
		if (!hideStandardControllerModel) {
			return;
		}

		VRTK.VRTK_SDKSetup setup = VRTK.VRTK_SDKManager.GetLoadedSDKSetup ();
		if (setup != null) {
			// Refreshed from the controller here, overwriting whatever GetControllers found.
			controllerReference = VRTK.VRTK_ControllerReference.GetControllerReference (controller);

			if (controllerReference != null) {
				// A setup name not listed leaves the standard model untouched.
				switch (setup.name) {
				//Hand for simulators
				case "PSimulator":
				case "VRSimulator":
					SetControllerRenderer (controllerReference.actual, "Hand");
					break;

				//Model for real vr, hide the actual model instead, find the model shello to hide the tooltip
				case "SteamVR":
					SetControllerRenderer (controllerReference.actual, "Model");
					break;

				//Hide the model gameobject for oculus
				case "Oculus":
					SetControllerRenderer (controllerReference.model);
					break;

				//hide the actual model, not the wrapper that the tooltip needs
				case "WindowsMR":
					SetControllerRenderer (controllerReference.model, "glTFController");
					break;
				}
			}
		} else if (controller != null) {
			// With no loaded SDK setup, only a child named Model on the controller object is
			// toggled.
			SetControllerRenderer (controller, "Model");
		}
	}

	protected virtual void SetControllerRenderer (GameObject controller, string findPath = "")
	{
		//hide the model gameobject
		if (controller != null) {
			if (findPath == "") {
				// The standard model is active exactly when the custom one is not; an empty
				// findPath toggles the passed object itself.
				controller.SetActive (!useCustom);
			} else {
				// Find accepts a child name or slash path; when nothing matches, nothing changes.
				Transform renderer = controller.transform.Find (findPath);
				if (renderer != null) {
					renderer.gameObject.SetActive (!useCustom);
				}
			}
		}
	}

	protected virtual void SetScriptAlias ()
	{
		if (controller != null) {
			//do touch colliders
			if (touchColliders != null) {
				VRTK.VRTK_InteractTouch interact = controller.GetComponentInChildren<VRTK.VRTK_InteractTouch> (true);
				if (interact != null) {
					// Each component is disabled while its reference changes and re-enabled
					// afterwards, so its OnDisable and OnEnable run with the new value; a
					// component that was already disabled stays disabled.
					bool enabled = interact.enabled;
					if (enabled) {
						interact.enabled = false;
					}
					// Clearing first means useCustom false restores the default instead of keeping
					// the previous custom value.
					interact.customColliderContainer = null;
					if (useCustom) {
						interact.customColliderContainer = touchColliders;
					}
					if (enabled) {
						interact.enabled = enabled;
					}
				}
			}

			//do attach points
			if (grabAttachPoint != null) {
				VRTK.VRTK_InteractGrab interact = controller.GetComponentInChildren<VRTK.VRTK_InteractGrab> (true);
				if (interact != null) {
					bool enabled = interact.enabled;
					if (enabled) {
						interact.enabled = false;
					}
					// Same disable, clear, set-if-custom, re-enable sequence as for the touch
					// colliders.
					interact.ForceControllerAttachPoint (null);
					if (useCustom) {
						interact.ForceControllerAttachPoint (grabAttachPoint);
					}
					if (enabled) {
						interact.enabled = enabled;
					}
				}
			}

			//do pointers
			if (pointerOrigin != null) {
				VRTK.VRTK_Pointer pointer = controller.GetComponentInChildren<VRTK.VRTK_Pointer> (true);
				if (pointer != null) {
					bool enabled = pointer.enabled;
					if (enabled) {
						pointer.enabled = false;
					}
					pointer.customOrigin = null;
					if (useCustom) {
						pointer.customOrigin = pointerOrigin;
					}
					if (enabled) {
						pointer.enabled = enabled;
					}
				}

				// The same pointerOrigin goes to the UI pointer and the InteractionSystem grab
				// pointer; each is found separately, and any that is absent is skipped.
				VRTK.VRTK_UIPointer uiPointer = controller.GetComponentInChildren<VRTK.VRTK_UIPointer> (true);
				if (uiPointer != null) {
					bool enabled = uiPointer.enabled;
					if (enabled) {
						uiPointer.enabled = false;
					}
					uiPointer.customOrigin = null;
					if (useCustom) {
						uiPointer.customOrigin = pointerOrigin;
					}
					if (enabled) {
						uiPointer.enabled = enabled;
					}
				}

				InteractionSystem.GrabPointer packagedPointer = controller.GetComponentInChildren<InteractionSystem.GrabPointer> (true);
				if (packagedPointer != null) {
					bool enabled = packagedPointer.enabled;
					if (enabled) {
						packagedPointer.enabled = false;
					}
					packagedPointer.customOrigin = null;
					if (useCustom) {
						packagedPointer.customOrigin = pointerOrigin;
					}
					if (enabled) {
						packagedPointer.enabled = enabled;
					}
				}
			}
		}
	}
}
