// Stand-in for TextMeshPro's TMP_Text and TextMeshProUGUI (Unity engine stand-in, see README.md):
// a UI text that keeps its text and colour for the player's text screen.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
