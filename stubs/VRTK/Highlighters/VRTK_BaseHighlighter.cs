// Stand-in for VRTK.Highlighters.VRTK_BaseHighlighter (VRTK stand-in, see README.md): the base of a
// highlighter that colours an object; a highlighter unhighlights when it is disabled, if asked to.
using System.Collections.Generic;
using UnityEngine;

namespace VRTK.Highlighters
{
    public abstract class VRTK_BaseHighlighter : MonoBehaviour
    {
        public bool unhighlightOnDisable = true;

        protected GameObject objectToAffect;
        protected bool usesClonedObject;

        public abstract void Initialise(Color? color = null, GameObject affectObject = null, Dictionary<string, object> options = null);

        public abstract void ResetHighlighter();

        public abstract void Highlight(Color? color = null, float duration = 0f);

        public abstract void Unhighlight(Color? color = null, float duration = 0f);

        /// <summary>The option of the given key, or the type's default when it is missing.</summary>
        public virtual T GetOption<T>(Dictionary<string, object> options, string key)
        {
            return options != null && options.TryGetValue(key, out var value) && value is T typed ? typed : default(T);
        }

        protected virtual void OnDisable()
        {
            if (unhighlightOnDisable)
            {
                Unhighlight();
            }
        }
    }
}
