// Stand-in for VRTK.VRTK_BasicTeleport (VRTK stand-in, see README.md): the teleporter of the play
// area, announcing each teleport.
using UnityEngine;

namespace VRTK
{
    public delegate void TeleportEventHandler(object sender, DestinationMarkerEventArgs e);

    public class VRTK_BasicTeleport : MonoBehaviour
    {
        public event TeleportEventHandler Teleported;
    }
}
