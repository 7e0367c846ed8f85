/*
 * Turns this object each frame relative to the headset. Update looks the headset up through VRTK
 * whenever none is set, and OnDisable clears it so a fresh lookup happens after re-enabling.
 * RotateTowardsHeadset then snaps or slerps toward the target.
 */
using UnityEngine;

public class FaceHeadset : MonoBehaviour
{
	public Transform headset;

	[Header ("Rotation Settings")]
	public bool faceAway = false;
	public float rotationSpeed;
	Vector3 targetDirection;
	Quaternion targetRotation;

	protected virtual void Awake ()
	{
		VRTK.VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange (this);
	}

	protected virtual void OnDestroy ()
	{
		VRTK.VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange (this);
	}

	private void OnDisable ()
	{
		//for if the gameobject gets pooled or whatever
		headset = null;
	}

	void Update ()
	{
		if (headset == null) {
			headset = VRTK.VRTK_DeviceFinder.DeviceTransform (VRTK.VRTK_DeviceFinder.Devices.Headset);
		}

		if (headset != null) {
			RotateTowardsHeadset ();
		}
	}

	void RotateTowardsHeadset ()
	{
		if (headset != null) {
			// The multiplier is -1 when faceAway is false and +1 when true (-1 + 2·1). With false,
			// forward points from the headset through this object; with true, it points at the
			// headset.
			targetDirection = (headset.position - transform.position).normalized * (-1 + 2 * System.Convert.ToInt32 (faceAway));
			targetRotation = Quaternion.LookRotation (targetDirection);
			// Zero snaps; otherwise each frame covers deltaTime·rotationSpeed of the remaining
			// angle, e.g. speed 5 at 0.02 s covers 10%.
			if (rotationSpeed == 0f) {
				transform.rotation = targetRotation;
			} else {
				transform.rotation = Quaternion.Slerp (transform.rotation, targetRotation, Time.deltaTime * rotationSpeed);
			}
		}
	}
}
