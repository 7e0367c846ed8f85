// Stand-in for UnityEngine.RectTransform (Unity engine stand-in, see README.md): a transform with
// a size and pivot; a change of size sends OnRectTransformDimensionsChange.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set
            {
                if (m_SizeDelta != value)
                {
                    m_SizeDelta = value;
                    if (go.activeInHierarchy)
                    {
                        Lifecycle.SendToObject(go, "OnRectTransformDimensionsChange");
                    }
                }
            }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        /// <summary>
        /// There are no anchors here, so the rect's size is always sizeDelta, as in Unity only when
        /// both anchors meet at one point.
        /// </summary>
        public Rect rect
        {
            get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); }
        }

        /// <summary>Turns an object's Transform into a RectTransform, as adding a UI component does in Unity.</summary>
        internal static void Replace(GameObject go)
        {
            var old = go.transformComponent;
            var rect = new RectTransform { go = go, awoken = old.awoken };
            rect.localPosition = old.localPosition;
            rect.localRotation = old.localRotation;
            rect.localScale = old.localScale;
            rect.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
            {
                var siblings = old.parentTransform.children;
                siblings[siblings.IndexOf(old)] = rect;
            }
            rect.children.AddRange(old.children);
            foreach (var child in rect.children)
            {
                child.parentTransform = rect;
            }
            go.components[go.components.IndexOf(old)] = rect;
            go.transformComponent = rect;
        }
    }
}
