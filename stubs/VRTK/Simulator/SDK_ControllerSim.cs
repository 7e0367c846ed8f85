// Stand-in for VRTK.SDK_ControllerSim (VRTK stand-in, see README.md): marks a simulated hand of the
// simulator rig; only the selected hand takes button presses.
using UnityEngine;

namespace VRTK
{
    public class SDK_ControllerSim : MonoBehaviour
    {
        public bool selected;
    }
}
