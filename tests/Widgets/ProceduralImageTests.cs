// ProceduralImage's parts in src: the outline pulse a button starts, the corner-radius modifiers
// beside an image, and the default sprite from Resources.
using DG.Tweening;
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI.ProceduralImage;
using Xunit;
using W = Example.Widgets;

namespace Tests.UIWidgets
{
    public class ProceduralImageTests : PlayerTest
    {
        [Fact]
        public void AButtonWiredToOutlineImageHighlighterPulsesTheOutlineOnceAndBack()
        {
            W.EventSystem();
            var button = W.Button(W.Canvas("Canvas"), "Tool", "tool");
            var outline = W.Add<ProceduralImage>(button.transform, "Outline");
            // The base width of 3 is what the image must come back to once the pulse ends; the end
            // of the method checks for exactly 3.
            outline.BorderWidth = 3f;
            var highlighter = button.gameObject.AddComponent<OutlineImageHighlighter>();
            highlighter.outlineImage = outline;
            highlighter.highlightColor = Color.red;
            highlighter.loops = 2;
            // Binding Highlight as a persistent listener makes the click reach it the way a
            // listener stored on the button would, not through a runtime AddListener.
            Inspector.AddPersistentListener(button.onClick, highlighter, nameof(OutlineImageHighlighter.Highlight));

            InputDevice.Execute("click Canvas/Tool");
            Host.RunFor(0.24f);
            // At 0.24 s the width is expected near its peak, between 4.9 and 5, and the colour red
            // with green under 0.1.
            Assert.InRange(outline.BorderWidth, 4.9f, 5f);
            Assert.True(outline.color.g < 0.1f && outline.color.r == 1f);

            // A second click before the first pulse has settled, then 0.3 s more, must still leave
            // width 3, white and no running tween on the image.
            InputDevice.Execute("click Canvas/Tool");
            Host.RunFor(0.3f);
            Assert.Equal(3f, outline.BorderWidth);
            Assert.Equal(Color.white, outline.color);
            Assert.False(DOTween.IsTweening(outline));
        }

        /// <summary>
        /// Builds a 100 by 40 object, adds the image before the modifier, writes the modifier's
        /// serialized radius field only when a value is given, and returns the radius the image
        /// then reports. The object stays in the scene under the given name.
        /// </summary>
        static Vector4 Radius<T>(string name, object value = null) where T : ProceduralImageModifier
        {
            var go = new GameObject(name, typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = new Vector2(100f, 40f);
            var image = go.AddComponent<ProceduralImage>();
            var modifier = go.AddComponent<T>();
            if (value != null)
            {
                Inspector.Set(modifier, "radius", value);
            }
            return image.Radius;
        }

        [Fact]
        public void TheModifiersGiveTheirCornerRadii()
        {
            // The 20 on each corner is half of the 40 height set in Radius.
            Assert.Equal(new Vector4(20f, 20f, 20f, 20f), Radius<RoundModifier>("Round"));
            Assert.Equal(new Vector4(8f, 8f, 8f, 8f), Radius<UniformModifier>("Uniform", 8f));
            Assert.Equal(new Vector4(1f, 2f, 3f, 4f), Radius<FreeModifier>("Free", new Vector4(1f, 2f, 3f, 4f)));
            Assert.Equal(new Vector4(10f, 10f, 0f, 0f), Radius<OnlyOneEdgeModifier>("Top", 10f));

            // The object named Top by the previous line is found again; switching it to Left with
            // radius 6 moves the radius from the first two components to the first and last.
            var left = GameObject.Find("Top").GetComponent<OnlyOneEdgeModifier>();
            left.Side = OnlyOneEdgeModifier.ProceduralImageEdge.Left;
            left.Radius = 6f;
            Assert.Equal(new Vector4(6f, 0f, 0f, 6f), left.GetComponent<ProceduralImage>().Radius);
        }

        [Fact]
        public void EmptySpriteLoadsThePlaceholderSpriteOnce()
        {
            // Get must return a sprite, and the sprite loaded from Resources by that name must be
            // recognised by IsEmptySprite.
            var sprite = EmptySprite.Get();
            Assert.NotNull(sprite);
            Assert.True(EmptySprite.IsEmptySprite(Resources.Load<Sprite>("procedural_ui_image_default_sprite")));
        }
    }
}
