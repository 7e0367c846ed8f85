/*
 * Narrows which destination markers this height-adjusting teleporter listens to: both hand
 * controllers, plus every registered marker that is neither on those controllers nor a pointer.
 */
using UnityEngine;
using VRTK;

public class NetworkTeleporter : VRTK_HeightAdjustTeleport
{
    protected override void InitDestinationMarkerListeners (bool state)
    {
        GameObject leftController = VRTK_DeviceFinder.GetControllerLeftHand(false);
        GameObject rightController = VRTK_DeviceFinder.GetControllerRightHand(false);

        InitDestinationSetListener(leftController, state);
        InitDestinationSetListener(rightController, state);

        // Other destination markers
        for (var i = 0; i < VRTK_ObjectCache.registeredDestinationMarkers.Count; i++)
        {
            VRTK_DestinationMarker marker = VRTK_ObjectCache.registeredDestinationMarkers[i];
            bool isNotPointer = !(marker is VRTK_Pointer);
            // A marker on either controller object is skipped because it was wired above, and
            // pointer markers are excluded, so pointer destination events are not hooked up
            // through this loop.
            if (marker.gameObject != leftController && marker.gameObject != rightController && isNotPointer)
            {
                InitDestinationSetListener(marker.gameObject, state);
            }
        }
    }
}
