/*
 * Corner-radius modifiers for the ProceduralImage library, each returning a Vector4 of radii for
 * an image rect. The components run around the corners so that x,y share the top edge, y,z the
 * right, z,w the bottom and w,x the left, as the one-edge mapping below shows.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Free")]
public class FreeModifier : ProceduralImageModifier {
    [SerializeField] private Vector4 radius;
    public Vector4 Radius {
        get { return radius; }
        set {
            radius = value;
            // Marks the vertices dirty so the new radii are redrawn.
            _Graphic.SetVerticesDirty();
        }
    }

    public override Vector4 CalculateRadius(Rect imageRect) {
        return radius;
    }

    /// <summary>
    /// Editor validation clamps each corner radius to zero or more.
    /// </summary>
    protected void OnValidate() {
        radius.x = Mathf.Max(0.0f, radius.x);
        radius.y = Mathf.Max(0.0f, radius.y);
        radius.z = Mathf.Max(0.0f, radius.z);
        radius.w = Mathf.Max(0.0f, radius.w);
    }
}

[ModifierID("Only One Edge")]
public class OnlyOneEdgeModifier : ProceduralImageModifier {
    public enum ProceduralImageEdge {
        Top,
        Bottom,
        Left,
        Right,
    };

    [SerializeField] private float radius;
    [SerializeField] private ProceduralImageEdge side;

    public float Radius {
        get { return radius; }
        set {
            radius = value;
            _Graphic.SetVerticesDirty();
        }
    }

    public ProceduralImageEdge Side {
        get { return side; }
        set {
            side = value;
        }
    }

    /// <summary>
    /// Sets both corners bordering the chosen edge, e.g. Right with radius 10 gives (0,10,10,0).
    /// </summary>
    public override Vector4 CalculateRadius(Rect imageRect) {
        switch(side) {
            case ProceduralImageEdge.Top: {
                return new Vector4(radius, radius, 0, 0);
            }
            case ProceduralImageEdge.Right: {
                return new Vector4(0, radius, radius, 0);
            }
            case ProceduralImageEdge.Bottom: {
                return new Vector4(0, 0, radius, radius);
            }
            case ProceduralImageEdge.Left: {
                return new Vector4(radius, 0, 0, radius);
            }
            default: {
                return new Vector4(0, 0, 0, 0);
            }
        }
    }
}

[ModifierID("Round")]
public class RoundModifier : ProceduralImageModifier {
    public override Vector4 CalculateRadius(Rect imageRect) {
        // Half the shorter side gives a pill or circle shape: a 200 by 80 rect gets 40 on every
        // corner.
        float r = Mathf.Min(imageRect.width, imageRect.height) * 0.5f;
        return new Vector4(r, r, r, r);
    }
}

[ModifierID("Uniform")]
public class UniformModifier : ProceduralImageModifier {
    [SerializeField] private float radius;
    public float Radius {
        get { return radius; }
        set {
            radius = value;
            _Graphic.SetVerticesDirty();
        }
    }

    public override Vector4 CalculateRadius(Rect imageRect) {
        // Uses the same fixed radius on every corner, whatever the rect's size.
        float r = radius;
        return new Vector4(r, r, r, r);
    }
}
