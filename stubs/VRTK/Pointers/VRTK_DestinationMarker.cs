// Stand-in for VRTK.VRTK_DestinationMarker (VRTK stand-in, see README.md): something that marks
// destinations in the world (a pointer) and reports the target it enters and exits.
using UnityEngine;

namespace VRTK
{
    public struct DestinationMarkerEventArgs
    {
        public float distance;
        public Transform target;
        public RaycastHit raycastHit;
        public Vector3 destinationPosition;
        public VRTK_ControllerReference controllerReference;
    }

    public delegate void DestinationMarkerEventHandler(object sender, DestinationMarkerEventArgs e);

    public abstract class VRTK_DestinationMarker : MonoBehaviour
    {
        public event DestinationMarkerEventHandler DestinationMarkerEnter;
        public event DestinationMarkerEventHandler DestinationMarkerExit;

        [SerializeField] protected bool headsetPositionCompensation = true;
        protected VRTK_NavMeshData navmeshData;

        internal void OnDestinationMarkerEnter(DestinationMarkerEventArgs e)
        {
            DestinationMarkerEnter?.Invoke(this, e);
        }

        internal void OnDestinationMarkerExit(DestinationMarkerEventArgs e)
        {
            DestinationMarkerExit?.Invoke(this, e);
        }

        internal DestinationMarkerEventArgs SetDestinationMarkerEvent(RaycastHit hit)
        {
            return new DestinationMarkerEventArgs
            {
                distance = hit.distance,
                target = hit.transform,
                raycastHit = hit,
                destinationPosition = hit.point,
                controllerReference = VRTK_ControllerReference.GetControllerReference(gameObject)
            };
        }
    }
}
