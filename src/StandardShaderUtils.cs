/*
 * Switches a material of Unity's Standard shader between its rendering modes, as the shader's own
 * inspector does: the _Mode value, the blend factors, depth writing, the alpha keywords and the
 * render queue.
 */
using UnityEngine;

public static class StandardShaderUtils
{
    public enum BlendMode
    {
        Opaque,
        Cutout,
        Fade,
        Transparent
    }

    // Blend factors as UnityEngine.Rendering.BlendMode numbers them.
    const int Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10;

    public static void ChangeRenderMode(Material material, BlendMode blendMode)
    {
        bool blended = blendMode == BlendMode.Fade || blendMode == BlendMode.Transparent;
        material.SetFloat("_Mode", (float)blendMode);
        material.SetInt("_SrcBlend", blendMode == BlendMode.Fade ? SrcAlpha : One);
        material.SetInt("_DstBlend", blended ? OneMinusSrcAlpha : Zero);
        material.SetInt("_ZWrite", blended ? 0 : 1);
        SetKeyword(material, "_ALPHATEST_ON", blendMode == BlendMode.Cutout);
        SetKeyword(material, "_ALPHABLEND_ON", blendMode == BlendMode.Fade);
        SetKeyword(material, "_ALPHAPREMULTIPLY_ON", blendMode == BlendMode.Transparent);
        material.renderQueue = blended ? 3000 : blendMode == BlendMode.Cutout ? 2450 : -1;
    }

    public static bool IsRenderMode(Material material, BlendMode blendMode)
    {
        return (int)material.GetFloat("_Mode") == (int)blendMode;
    }

    static void SetKeyword(Material material, string keyword, bool state)
    {
        if (state)
        {
            material.EnableKeyword(keyword);
        }
        else
        {
            material.DisableKeyword(keyword);
        }
    }
}
