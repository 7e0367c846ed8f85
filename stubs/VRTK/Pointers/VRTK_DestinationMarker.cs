// Stand-in for VRTK.VRTK_DestinationMarker (VRTK stand-in, see README.md): something that marks
// destinations in the world (a pointer, the body physics) and reports the target it enters and
// exits, and the destination it sets. While enabled it is listed in VRTK_ObjectCache.
using UnityEngine;

namespace VRTK
{
    /// <summary>
    /// Unlike VRTK's event arguments, these have no forceDestinationPosition or
    /// destinationRotation. A listener here cannot be told to keep the exact destination point or
    /// to turn the play area.
    /// </summary>
    public struct DestinationMarkerEventArgs
    {
        public float distance;
        public Transform target;
        public RaycastHit raycastHit;
        public Vector3 destinationPosition;
        public bool enableTeleport;
        public VRTK_ControllerReference controllerReference;
    }

    public delegate void DestinationMarkerEventHandler(object sender, DestinationMarkerEventArgs e);

    public abstract class VRTK_DestinationMarker : MonoBehaviour
    {
        public bool enableTeleport = true;

        public event DestinationMarkerEventHandler DestinationMarkerEnter;
        public event DestinationMarkerEventHandler DestinationMarkerExit;
        public event DestinationMarkerEventHandler DestinationMarkerSet;

        [SerializeField] protected bool headsetPositionCompensation = true;
        protected VRTK_NavMeshData navmeshData;

        protected virtual void OnEnable()
        {
            VRTK_SharedMethods.AddListValue(VRTK_ObjectCache.registeredDestinationMarkers, this, true);
        }

        protected virtual void OnDisable()
        {
            VRTK_ObjectCache.registeredDestinationMarkers.Remove(this);
        }

        internal void OnDestinationMarkerEnter(DestinationMarkerEventArgs e)
        {
            DestinationMarkerEnter?.Invoke(this, e);
        }

        internal void OnDestinationMarkerExit(DestinationMarkerEventArgs e)
        {
            DestinationMarkerExit?.Invoke(this, e);
        }

        internal void OnDestinationMarkerSet(DestinationMarkerEventArgs e)
        {
            DestinationMarkerSet?.Invoke(this, e);
        }

        internal DestinationMarkerEventArgs SetDestinationMarkerEvent(RaycastHit hit)
        {
            return new DestinationMarkerEventArgs
            {
                distance = hit.distance,
                target = hit.transform,
                raycastHit = hit,
                destinationPosition = hit.point,
                enableTeleport = enableTeleport,
                controllerReference = VRTK_ControllerReference.GetControllerReference(gameObject)
            };
        }
    }
}
