// Stand-in for Unity XR Line Renderer's Unity.XRTools.Rendering.XRLineRenderer (plug-in stand-ins,
// see README.md): a line between points with a width at each end. Nothing is drawn; the values are
// kept.
using UnityEngine;

namespace Unity.XRTools.Rendering
{
    public class XRLineRenderer : MonoBehaviour
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[2];
        [SerializeField] float m_WidthStart = 1f;
        [SerializeField] float m_WidthEnd = 1f;

        public float widthStart
        {
            get { return m_WidthStart; }
            set { m_WidthStart = value; }
        }

        public float widthEnd
        {
            get { return m_WidthEnd; }
            set { m_WidthEnd = value; }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }
    }
}
