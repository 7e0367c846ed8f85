// Stand-in for VRTK.VRTK_PlayAreaCursor (VRTK stand-in, see README.md): the outline of the play
// area shown at a pointer's destination. It is active while enabled, and has collided while a
// collider overlaps it.
using UnityEngine;

namespace VRTK
{
    public class VRTK_PlayAreaCursor : MonoBehaviour
    {
        int overlaps;

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        public virtual bool HasCollided()
        {
            return overlaps > 0;
        }

        protected virtual void OnTriggerEnter(Collider collider)
        {
            overlaps++;
        }

        protected virtual void OnTriggerExit(Collider collider)
        {
            overlaps = Mathf.Max(0, overlaps - 1);
        }
    }
}
