// Stand-in for VRTK.VRTK_InteractUse (VRTK stand-in, see README.md): the "use" component of a
// controller. Nothing in this build uses objects; the component is there to be found, enabled and
// disabled with the others of its controller.
using UnityEngine;

namespace VRTK
{
    public class VRTK_InteractUse : MonoBehaviour
    {
    }
}
