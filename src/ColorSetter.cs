/*
 * Tints and fades renderers across a GameObject and all its descendants by editing each renderer's
 * MaterialPropertyBlock "_Color" value, so the shared materials are left unchanged. The recursive
 * methods walk the hierarchy depth-first and skip any object in stopAt together with its whole
 * subtree. GetPropertyBlocksRecursive snapshots the current blocks, and SetPropertyBlocksRecursive
 * writes such a snapshot back, so callers can tint or fade for a while and then restore the
 * earlier look.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ColorSetter
{
    /// <summary>
    /// Returns null when parent is null or listed in stopAt. Otherwise it returns the single
    /// dictionary d, which is created on the outer call and passed down so every descendant adds to
    /// the same map. The recursive calls ignore their return values.
    /// </summary>
    public static Dictionary<Renderer, MaterialPropertyBlock> GetPropertyBlocksRecursive(
        this GameObject parent, 
        List<GameObject> stopAt = null,
        Dictionary<Renderer, MaterialPropertyBlock> d=null
    )
    {
        if (stopAt == null) 
        { 
            stopAt = new List<GameObject>(); 
        }
        if (parent == null || stopAt.Contains(parent)) { return null; }

        if (d == null) { d = new Dictionary<Renderer, MaterialPropertyBlock>(); }
        {

            Renderer[] renderers = parent.GetComponents<Renderer>();
            foreach (Renderer rend in renderers)
            {
                // A fresh block is filled from the renderer, so the stored block is a separate
                // snapshot and later SetColor calls do not change it.
                MaterialPropertyBlock block = new MaterialPropertyBlock();
                rend.GetPropertyBlock(block);
                d.AddDictionaryValue(rend, block, false);
            }
            for (int childIndex = 0, count = parent.transform.childCount; childIndex < count; childIndex++)
            {
                // Passing stopAt and d down means an excluded child cuts off its whole branch, and
                // all entries land in one map.
                GetPropertyBlocksRecursive(parent.transform.GetChild(childIndex).gameObject, stopAt, d);
            }
        }

        return d;
    }

    /// <summary>
    /// Writes blocks from a map such as the one GetPropertyBlocksRecursive returns, walking the
    /// same hierarchy and skipping the same stopAt branches.
    /// </summary>
    public static void SetPropertyBlocksRecursive(
        this GameObject parent, 
        Dictionary<Renderer,MaterialPropertyBlock> newLayers, 
        List<GameObject> stopAt = null
    )
    {
        if (stopAt == null)
        {
            stopAt = new List<GameObject>();
        }
        if (parent == null || stopAt.Contains(parent)) { return; }

        {
            Renderer[] renderers = parent.GetComponents<Renderer>();
            foreach (Renderer rend in renderers)
            {
                MaterialPropertyBlock block;
                // Renderers with no entry, or with a null entry, keep whatever block they have
                // now.
                if (newLayers.TryGetValue(rend, out block) && block != null)
                {
                    rend.SetPropertyBlock(block);
                }
            }
            for (int childIndex = 0, count = parent.transform.childCount; childIndex < count; childIndex++)
            {
                SetPropertyBlocksRecursive(parent.transform.GetChild(childIndex).gameObject, newLayers, stopAt);
            }
        }
    }

    /// <summary>
    /// Applies SetColor to every renderer in the subtree except excluded branches; with alpha false
    /// each renderer keeps its own current alpha.
    /// </summary>
    public static void SetColorRecursive(this GameObject parent, Color color, List<GameObject> stopAt = null,bool alpha = true)
    {
        if (stopAt == null)
        {
            stopAt = new List<GameObject>();
        }
        if (parent == null || stopAt.Contains(parent)) { return ; }

        SetColor(parent,color,alpha);
        for (int childIndex = 0, count = parent.transform.childCount; childIndex < count; childIndex++)
        {
            SetColorRecursive(parent.transform.GetChild(childIndex).gameObject, color,stopAt,alpha);
        }
    }

    /// <summary>
    /// Changes only the alpha of each renderer's property-block color and keeps its rgb.
    /// </summary>
    public static void SetAlphaRecursive(this GameObject parent, float alpha, List<GameObject> stopAt = null)
    {
        if (stopAt == null)
        {
            stopAt = new List<GameObject>();
        }
        if (parent == null || stopAt.Contains(parent)) { return; }
        {
            Renderer[] renderers = parent.GetComponents<Renderer>();
            if (renderers != null)
                foreach (Renderer rend in renderers)
                {
                    Color c1 = GetColor(rend);
                    // Renderers whose block color equals Color.clear are skipped, so a fully
                    // transparent black tint is never faded.
                    if (c1 != Color.clear)
                    {
                        Color c2 = new Color(c1.r, c1.g, c1.b, alpha);
                        SetColor(rend, c2);
                    }
                }
            for (int childIndex = 0, count = parent.transform.childCount; childIndex < count; childIndex++)
            {
                SetAlphaRecursive(parent.transform.GetChild(childIndex).gameObject, alpha, stopAt);
            }
        }
    }

    public static void SetColor(this GameObject g, Color c,bool alpha = true)
    {
        if (g != null)
        {
            Renderer[] renderers = g.GetComponents<Renderer>();
            foreach (Renderer rend in renderers)
            {
                SetColor(rend,c,alpha);
            }
        }
    }

    /// <summary>
    /// Reads the renderer's current block first so other properties in it survive the write, and
    /// skips the write when the color already matches.
    /// </summary>
    public static void SetColor(Renderer r, Color c, bool alpha = true)
    {
        if (r != null)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            r.GetPropertyBlock(block);
            Color currentColor = block.GetColor("_Color");
            if (currentColor != c)
            {
                // Example: the current color is (1,0,0,0.5), c is (0,1,0,1) and alpha is false, so
                // (0,1,0,0.5) is written.
                if (!alpha)
                {
                    c.a = currentColor.a;
                }
                block.SetColor("_Color", c);
                r.SetPropertyBlock(block);
            }
        }
    }

    /// <summary>
    /// Returns Color.clear both for a null renderer and when the block's color is clear, so callers
    /// cannot tell these cases apart.
    /// </summary>
    public static Color GetColor(Renderer r)
    {
        if (r != null)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            r.GetPropertyBlock(block);
            Color currentColor = block.GetColor("_Color");
            if (currentColor != Color.clear)
            {
                return currentColor;
            }
        }
        return Color.clear;
    }
}
