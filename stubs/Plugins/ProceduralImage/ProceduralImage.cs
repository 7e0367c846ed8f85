// Stand-in for the ProceduralImage plug-in (stubs/Plugins, see README.md): ProceduralImage, an
// Image with a border width whose corner radii come from the modifier beside it, the modifiers'
// base class and their ID attribute. The plug-in's own modifiers (ModifiersExtra.cs) and
// EmptySprite are in src. Nothing is drawn.
using System;

namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
        [SerializeField] float borderWidth;

        public float BorderWidth
        {
            get { return borderWidth; }
            set
            {
                borderWidth = value;
                SetVerticesDirty();
            }
        }

        /// <summary>The corner radii its modifier gives for its rect, as drawing would take them.</summary>
        public Vector4 Radius
        {
            get { return GetComponent<ProceduralImageModifier>().CalculateRadius(((RectTransform)transform).rect); }
        }
    }

    public abstract class ProceduralImageModifier : MonoBehaviour
    {
        protected Graphic _Graphic
        {
            get { return GetComponent<Graphic>(); }
        }

        public abstract Vector4 CalculateRadius(Rect imageRect);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ModifierIDAttribute : Attribute
    {
        public ModifierIDAttribute(string name)
        {
        }
    }
}
