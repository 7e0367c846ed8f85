/*
 * Keeps this object following the active VR headset, looking the headset up again on every enable
 * so a changed SDK setup gives a new target.
 */
using UnityEngine;
using VRTK;

public class FollowVRTKHeadset : VRTK_TransformFollow
{
    protected virtual void Awake()
    {
        VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected virtual void OnDestroy()
    {
        VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected override void OnEnable()
    {
        gameObjectToFollow = VRTK_DeviceFinder.HeadsetTransform().gameObject;
        base.OnEnable();
    }
}
