/*
 * Checks that tinting and fading a renderer hierarchy goes through per-renderer property blocks
 * rather than materials, that listed objects are skipped, and that property blocks saved
 * beforehand put the earlier look back.
 */
using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Core
{
    public class ColorSetterTests : PlayerTest
    {
        [Fact]
        public void TintsAndFadesAHierarchyThroughPropertyBlocksAndRestoresTheSavedLook()
        {
            var root = new GameObject("model", typeof(MeshRenderer));
            var part = new GameObject("part", typeof(MeshRenderer));
            part.transform.SetParent(root.transform);
            var outline = new GameObject("outline", typeof(MeshRenderer));
            outline.transform.SetParent(root.transform);
            // The shared material is white here and is checked again after tinting, so the test
            // would fail if any step wrote to the material instead of to a property block.
            var shared = new Material(Shader.Find("Standard")) { color = Color.white };
            part.GetComponent<Renderer>().sharedMaterial = shared;

            // These blocks are saved before any tint, so they hold no color; restoring them later
            // is expected to read back as Color.clear.
            var saved = root.GetPropertyBlocksRecursive();
            root.SetColorRecursive(new Color(1, 0, 0, 0.5f), new List<GameObject> { outline });
            // The fade replaces the alpha of 0.5 set just above and keeps the red, giving (1, 0,
            // 0, 0.25) on the part.
            root.SetAlphaRecursive(0.25f);

            Assert.Equal(new Color(1, 0, 0, 0.25f), ColorSetter.GetColor(part.GetComponent<Renderer>()));
            // The outline was in the exclusion list, so neither the tint nor the fade reached it
            // and it still reads as clear.
            Assert.Equal(Color.clear, ColorSetter.GetColor(outline.GetComponent<Renderer>()));
            Assert.Equal(Color.white, shared.color);

            root.SetPropertyBlocksRecursive(saved);
            Assert.Equal(Color.clear, ColorSetter.GetColor(root.GetComponent<Renderer>()));
            Assert.Equal(Color.clear, ColorSetter.GetColor(part.GetComponent<Renderer>()));
        }
    }
}
