// Stand-in for VRTK.VRTK_BasicTeleport (VRTK stand-in, see README.md): moves the loaded setup's
// play area to a destination at once, turned to the rotation given, and announces the teleport.
using UnityEngine;

namespace VRTK
{
    public delegate void TeleportEventHandler(object sender, DestinationMarkerEventArgs e);

    public class VRTK_BasicTeleport : MonoBehaviour
    {
        public event TeleportEventHandler Teleported;

        public virtual void ForceTeleport(Vector3 destinationPosition, Quaternion? destinationRotation = null)
        {
            Transform playArea = VRTK_DeviceFinder.PlayAreaTransform();
            if (playArea == null)
            {
                return;
            }
            playArea.position = destinationPosition;
            if (destinationRotation.HasValue)
            {
                playArea.rotation = destinationRotation.Value;
            }
            Teleported?.Invoke(this, new DestinationMarkerEventArgs { destinationPosition = destinationPosition });
        }
    }
}
