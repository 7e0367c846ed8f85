/*
 * Pulses a ProceduralImage outline by yoyo-tweening its color to highlightColor and its border
 * width up by widthIncrease, for example 3 to 5 and back when widthIncrease is 2.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

public class OutlineImageHighlighter : MonoBehaviour
{
    public ProceduralImage outlineImage;
    public Color highlightColor;
    public int loops;
    public float duration = 0.25f, widthIncrease = 2f;
    public void Highlight()
    {
        // Both tweens target outlineImage, so a call while a pulse is running is ignored.
        if (!DOTween.IsTweening(outlineImage))
        {
            outlineImage.DOColor(highlightColor, duration).SetLoops(loops, LoopType.Yoyo).SetTarget(outlineImage);

            float targetBorderWidth = outlineImage.BorderWidth + widthIncrease;
            DOTween.To(() => outlineImage.BorderWidth, (x) => outlineImage.BorderWidth = x, targetBorderWidth, duration)
                .SetLoops(loops, LoopType.Yoyo).SetTarget(outlineImage);
        }
    }
}
