using UnityEngine;
using VRTK;
using Xunit;

namespace Tests.Transformables
{
    public class SelectTests : TransformTest
    {
        [Fact]
        public void ATouchTintsTheObjectTheTriggerSelectsItWithBothHandsAndAgainReleasesIt()
        {
            var t = Spawn(Hand.position);
            var model = t.transform.Find("Model").GetComponent<Renderer>();
            var material = model.sharedMaterial;
            Assert.Equal(t.touchedColor, ColorSetter.GetColor(model));

            Tap(KeyCode.Mouse0);
            Assert.Equal(new[] { Alias, VRTK_DeviceFinder.GetControllerLeftHand() }, new[] { t.GetTransformingObject(), t.GetSecondaryTransformingObject() });
            Assert.Equal(t.selectedColor, ColorSetter.GetColor(model));
            Assert.Equal(LayerMask.NameToLayer("Ignore Raycast"), model.gameObject.layer);
            Assert.True(StandardShaderUtils.IsRenderMode(model.sharedMaterial, StandardShaderUtils.BlendMode.Transparent));
            Assert.True(t.GetComponentInChildren<TransformToolsManager>().startingTool.gameObject.activeInHierarchy);

            Tap(KeyCode.Mouse0);
            Walk(Vector3.back);
            Assert.False(t.IsSelected());
            Assert.Equal(LayerMask.NameToLayer("Default"), model.gameObject.layer);
            Assert.Same(material, model.sharedMaterial);
            Assert.Equal(Color.clear, ColorSetter.GetColor(model));
        }
    }
}
