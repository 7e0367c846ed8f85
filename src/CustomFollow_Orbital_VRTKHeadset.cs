/*
 * Points the CustomFollow_Orbital base at the VRTK headset camera or headset transform, chosen by
 * deviceToFollow, just before the base OnEnable runs. Registering with the SDK manager lets a
 * re-enable after a setup change find the new device.
 */
using UnityEngine;

public class CustomFollow_Orbital_VRTKHeadset : CustomFollow_Orbital
{
	public enum DeviceToFollow
	{
		Camera, Headset
	};
	public DeviceToFollow deviceToFollow;

	protected virtual void Awake ()
	{
		VRTK.VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange (this);
	}

	protected virtual void OnDestroy ()
	{
		VRTK.VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange (this);
	}

	protected override void OnEnable ()
	{
		Transform toGet = null;
		switch (deviceToFollow) {
		case DeviceToFollow.Camera:
			toGet = VRTK.VRTK_DeviceFinder.HeadsetCamera ();
			break;
		case DeviceToFollow.Headset:
			toGet = VRTK.VRTK_DeviceFinder.HeadsetTransform ();
			break;
		}
		// If the device is not found, the previously set gameObjectToFollow is kept.
		if (toGet != null) {
			gameObjectToFollow = toGet.gameObject;
		}
		base.OnEnable ();
	}
}
