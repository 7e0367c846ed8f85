/*
 * Makes avatar objects follow the tracked VRTK devices. Awake registers with the SDK manager, or
 * switches the object off if there is no manager. OnEnable caches the headset, camera, hand and
 * play area transforms, and these cached transforms are the state that every later call reads.
 * Update calls Action each frame, and Action copies position, rotation and active state onto each
 * assigned avatar object through FollowTransform. The cache is filled only in OnEnable, so it is
 * refreshed only when the manager toggles this behaviour after a setup change.
 */
using UnityEngine;
using System;
using VRTK;

public class VRTKAvatar : MonoBehaviour
{
    [Header("Avatar Objects")]
    public GameObject playArea;
    public GameObject headset;
    public GameObject headsetCamera;
    public GameObject leftController;
    public GameObject rightController;
    [Header("VRTK Objects")]
    [SerializeField]
    protected Transform headsetTransform;
    [SerializeField] protected Transform headsetCameraTransform;
    [SerializeField] protected Transform leftHandTransform;
    [SerializeField] protected Transform rightHandTransform;
    [SerializeField] protected Transform playAreaTransform;

    protected virtual void Awake()
    {
        if (VRTK_SDKManager.instance == null)
        {
            // Without an SDK manager the object is deactivated, so the device lookups and
            // per-frame following never run.
            gameObject.SetActive(false);
            return;
        }

        // Once registered, the manager toggles this behaviour when the loaded setup changes, which
        // re-runs OnEnable and re-reads the device transforms.
        VRTK_SDKManager.instance.AddBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected virtual void OnDestroy()
    {
        if (VRTK_SDKManager.instance == null)
        {
            return;
        }

        VRTK_SDKManager.instance.RemoveBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected virtual void OnEnable()
    {
        GetObjectTransforms();
    }

    protected virtual void GetObjectTransforms()
    {
        headsetTransform = VRTK_DeviceFinder.DeviceTransform(VRTK_DeviceFinder.Devices.Headset).gameObject.transform;
        // Under the "VRSimulator" setup the parent of the headset device transform is followed
        // instead of the transform itself.
        if (VRTK_SDKManager.GetLoadedSDKSetup().name == "VRSimulator")
        {
            headsetTransform = headsetTransform.parent;
        }
        headsetCameraTransform = VRTK_DeviceFinder.HeadsetCamera();
        leftHandTransform = VRTK_DeviceFinder.DeviceTransform(VRTK_DeviceFinder.Devices.LeftController).gameObject.transform;
        rightHandTransform = VRTK_DeviceFinder.DeviceTransform(VRTK_DeviceFinder.Devices.RightController).gameObject.transform;
        playAreaTransform = VRTK_DeviceFinder.PlayAreaTransform();
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void OnCamPreRender(Camera cam)
    {
        bool eyeCameraPreRender = cam.gameObject.transform == VRTK_SDK_Bridge.GetHeadsetCamera();
    }

    private void Update()
    {
        Action();
    }

    private void FixedUpdate()
    {
    }

    protected virtual void Action()
    {
        // The play area takes x and z from the headset but its height and rotation from the real
        // play area. It therefore stays on the floor directly below the user's head.
        FollowTransform(playArea, headsetTransform, playAreaTransform, playAreaTransform);
        FollowTransform(headset, headsetTransform, headsetTransform, headsetTransform);
        FollowTransform(headsetCamera, headsetCameraTransform, headsetCameraTransform, headsetCameraTransform);
        FollowTransform(leftController, leftHandTransform, leftHandTransform, leftHandTransform);
        FollowTransform(rightController, rightHandTransform, rightHandTransform, rightHandTransform);
    }

    /// <summary>
    /// followXZ must be non-null whenever avatarComponent is set, because both its position and its
    /// active state are read.
    /// </summary>
    protected virtual void FollowTransform(GameObject avatarComponent, Transform followXZ, Transform followY, Transform followRotation)
    {
        if (avatarComponent != null)
        {
            // Mirrors the source's active state, so an avatar part hides while its device is
            // inactive.
            if (avatarComponent.activeInHierarchy != followXZ.gameObject.activeInHierarchy)
            {
                avatarComponent.SetActive(followXZ.gameObject.activeInHierarchy);
            }
            // Example: followXZ at (1, 1.7, 2) and followY at height 0 give (1, 0, 2).
            var newPosition = new Vector3(followXZ.position.x, followY.position.y, followXZ.position.z);
            avatarComponent.transform.position = newPosition;
            if (followRotation != null)
            {
                avatarComponent.transform.rotation = followRotation.rotation;
            }
        }
    }
}
