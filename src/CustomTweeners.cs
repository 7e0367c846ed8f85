/*
 * DOTween extension helpers. The highlight methods flash an Image, or the Image on a TMP input
 * field, to a color and back. The GameObject DOColor and DOFade methods start one tween per
 * material collected under the object and return the tweens so callers can chain, await or kill
 * them. Each highlight is tagged with its component as the tween target, and no new highlight
 * starts while that target is still tweening.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using System.Collections.Generic;
using UnityEngine.UI;

public static class CustomTweeners
{
    /// <summary>Highlight the input field.</summary>
    public static void HighlightInputField(this TMP_InputField inputField, Color? color = null)
    {
        Color fadeColor = color == null ? new Color(1f, .5f, .5f) : (Color)color;
        if (!DOTween.IsTweening(inputField, true))
        {
            // The target is the input field, not the Image, so the IsTweening check above finds
            // this tween. Two yoyo loops go to the color and back over 0.5 seconds in total.
            inputField.GetComponent<Image>().DOColor(fadeColor, 0.25f).SetLoops(2, LoopType.Yoyo).SetTarget(inputField);
        }
    }

    /// <summary>Highlight the image.</summary>
    public static void HighlightImage(this Image image, Color? color = null)
    {
        Color fadeColor = color == null ? new Color(1f, .5f, .5f) : (Color)color;
        // Forwards to the overload below with a 0.25 second duration and two loops.
        HighlightImage(image, fadeColor, 0.25f, 2);
    }
    
    /// <summary>Highlight the image.</summary>
    public static void HighlightImage(this Image image, Color color, float duration = 0.25f, int n = 2)
    {
        if (!DOTween.IsTweening(image, true))
        {
            // With yoyo loops, an even n ends on the starting color and an odd n stays on the
            // target color.
            image.DOColor(color, duration).SetLoops(n, LoopType.Yoyo).SetTarget(image);
        }
    }

    /// <summary>Tweens the color of all materials on all renderers within the gameObject to the color specified.</summary>
    public static List<Tween> DOColor(this GameObject gameObject, Color to, float duration)
    {
        List<Tween> tweens = new List<Tween>();
        List<Material> materials = new List<Material>();
        foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>())
        {
            // Unity's Renderer.materials hands back per-renderer material instances, so these
            // tweens change only this hierarchy's renderers.
            foreach (Material material in renderer.materials)
            {
                materials.AddListValue(material, false);
            }
        }

        foreach (Material material in materials)
        {
            // Each tween animates the material's main color. An object with no renderers returns
            // an empty list.
            TweenerCore<Color, Color, ColorOptions> t = material.DOColor(to, duration);
            tweens.Add(t);
        }

        return tweens;
    }

    public static List<Tween> DOFade(this GameObject gameObject, float to, float duration)
    {
        List<Tween> tweens = new List<Tween>();
        List<Material> materials = new List<Material>();
        foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>())
        {
            foreach (Material material in renderer.materials)
            {
                materials.AddListValue(material, false);
            }
        }

        foreach (Material material in materials)
        {
            // Unlike DOColor above, this changes only the alpha of each material's main color.
            TweenerCore<Color, Color, ColorOptions> t = material.DOFade(to, duration);
            tweens.Add(t);
        }

        return tweens;
    }
}
