// Stand-in for VRTK.VRTK_HeightAdjustTeleport (VRTK stand-in, see README.md): a teleport that puts
// the play area on the floor under the destination, as a ray cast down from above it finds it.
using UnityEngine;

namespace VRTK
{
    public class VRTK_HeightAdjustTeleport : VRTK_BasicTeleport
    {
        public VRTK_CustomRaycast customRaycast;

        protected override Vector3 GetNewPosition(Vector3 tipPosition)
        {
            Vector3 position = base.GetNewPosition(tipPosition);
            var down = new Ray(tipPosition + Vector3.up * 0.1f, Vector3.down);
            if (VRTK_CustomRaycast.Raycast(customRaycast, down, out RaycastHit floor, 1 << 2, Mathf.Infinity, QueryTriggerInteraction.Ignore))
            {
                position.y = floor.point.y;
            }
            return position;
        }
    }
}
