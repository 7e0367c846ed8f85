// Stand-in for the ProceduralImage plug-in (stubs/Plugins, see README.md): an Image whose outline
// is drawn procedurally; here it keeps its border width (0 fills the shape).
namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
        [SerializeField] float borderWidth;

        public float BorderWidth
        {
            get { return borderWidth; }
            set { borderWidth = value; }
        }
    }
}
