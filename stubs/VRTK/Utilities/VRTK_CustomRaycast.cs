// Stand-in for VRTK.VRTK_CustomRaycast (VRTK stand-in, see README.md): raycast settings a pointer or
// body can be given (layers to ignore, trigger hits); without one the caller's settings apply.
using UnityEngine;

namespace VRTK
{
    public class VRTK_CustomRaycast : MonoBehaviour
    {
        public LayerMask layersToIgnore = 1 << 2;
        public QueryTriggerInteraction triggerInteraction = QueryTriggerInteraction.UseGlobal;

        public static bool Raycast(VRTK_CustomRaycast customCast, Ray ray, out RaycastHit hitData, LayerMask ignoreLayers, float length = Mathf.Infinity, QueryTriggerInteraction affectTriggers = QueryTriggerInteraction.UseGlobal)
        {
            if (customCast != null)
            {
                ignoreLayers = customCast.layersToIgnore;
                affectTriggers = customCast.triggerInteraction;
            }
            return Physics.Raycast(ray, out hitData, length, ~ignoreLayers, affectTriggers);
        }
    }
}
