// Stand-in for VRTK.VRTK_BasicTeleport (VRTK stand-in, see README.md): moves the play area when a
// destination marker it listens to sets a destination (every registered marker, unless a subclass
// chooses), or when told to, so that the headset stands above the destination, and raises
// Teleported. It is off while no SDK setup is loaded.
using UnityEngine;

namespace VRTK
{
    public delegate void TeleportEventHandler(object sender, DestinationMarkerEventArgs e);

    public class VRTK_BasicTeleport : MonoBehaviour
    {
        public bool headsetPositionCompensation = true;

        public event TeleportEventHandler Teleported;

        protected Transform playArea;
        protected Transform headset;

        public virtual void InitDestinationSetListener(GameObject markerMaker, bool register)
        {
            if (markerMaker == null)
            {
                return;
            }
            foreach (var marker in markerMaker.GetComponents<VRTK_DestinationMarker>())
            {
                if (register)
                {
                    marker.DestinationMarkerSet += DoTeleport;
                }
                else
                {
                    marker.DestinationMarkerSet -= DoTeleport;
                }
            }
        }

        public virtual void ForceTeleport(Vector3 destinationPosition, Quaternion? destinationRotation = null)
        {
            var e = new DestinationMarkerEventArgs { destinationPosition = destinationPosition, enableTeleport = true };
            Teleport(e, destinationRotation);
        }

        protected virtual void Awake()
        {
            VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange(this);
        }

        protected virtual void OnDestroy()
        {
            VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(this);
        }

        protected virtual void OnEnable()
        {
            playArea = VRTK_DeviceFinder.PlayAreaTransform();
            headset = VRTK_DeviceFinder.HeadsetTransform();
            InitDestinationMarkerListeners(true);
        }

        protected virtual void OnDisable()
        {
            InitDestinationMarkerListeners(false);
        }

        protected virtual void InitDestinationMarkerListeners(bool state)
        {
            foreach (var marker in VRTK_ObjectCache.registeredDestinationMarkers.ToArray())
            {
                InitDestinationSetListener(marker.gameObject, state);
            }
        }

        /// <summary>The play area's new position: under the destination, shifted by where the headset stands in it.</summary>
        protected virtual Vector3 GetNewPosition(Vector3 tipPosition)
        {
            Vector3 offset = headsetPositionCompensation ? headset.position - playArea.position : Vector3.zero;
            return new Vector3(tipPosition.x - offset.x, tipPosition.y, tipPosition.z - offset.z);
        }

        void DoTeleport(object sender, DestinationMarkerEventArgs e)
        {
            if (enabled && e.enableTeleport)
            {
                Teleport(e, null);
            }
        }

        void Teleport(DestinationMarkerEventArgs e, Quaternion? rotation)
        {
            if (playArea == null)
            {
                return;
            }
            if (rotation.HasValue)
            {
                playArea.rotation = rotation.Value;
            }
            playArea.position = GetNewPosition(e.destinationPosition);
            Teleported?.Invoke(this, e);
        }
    }
}
