// Stand-in for VRTK.UnityEventHelper.VRTK_UnityEvents<T> (VRTK stand-in, see README.md): the base of
// the helpers that hand a component's C# events on to UnityEvents set in the inspector. It listens
// to the component of its type on the same GameObject while enabled.
using UnityEngine;

namespace VRTK.UnityEventHelper
{
    public abstract class VRTK_UnityEvents<T> : MonoBehaviour where T : Component
    {
        T component;

        protected abstract void AddListeners(T component);

        protected abstract void RemoveListeners(T component);

        protected virtual void OnEnable()
        {
            component = GetComponent<T>();
            if (component != null)
            {
                AddListeners(component);
            }
        }

        protected virtual void OnDisable()
        {
            if (component != null)
            {
                RemoveListeners(component);
            }
        }
    }
}
