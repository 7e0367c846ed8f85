// Stand-in for the InteractionSystem plug-in's GrabPointer (plug-in stand-ins, see README.md): the
// plug-in's own grabbing pointer, cast from its custom origin when one is set.
using UnityEngine;

namespace InteractionSystem
{
    public class GrabPointer : MonoBehaviour
    {
        public Transform customOrigin;
    }
}
