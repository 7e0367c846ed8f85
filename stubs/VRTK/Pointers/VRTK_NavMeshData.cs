// Stand-in for VRTK.VRTK_NavMeshData (VRTK stand-in, see README.md): navigation-mesh limits for
// destinations. There are no navigation meshes here, so it limits nothing.
using UnityEngine;

namespace VRTK
{
    public class VRTK_NavMeshData : MonoBehaviour
    {
    }
}
