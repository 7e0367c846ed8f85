/*
 * Tests selection through the InteractTransform on the rig alias. A touch tints the model, and the
 * trigger selects with the rig alias as the primary transforming object and the left hand as the
 * secondary one. While selected, the model is transparent and off raycasts; a second press
 * releases it and restores the shared material. Two tests set holdToUnselect with a 0.5 s
 * selection lookahead and time presses against unselectWait.
 */
using UnityEngine;
using UnityEngine.StandIn;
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
            // The model is spawned at the hand, so it is already touched.
            Assert.Equal(t.touchedColor, ColorSetter.GetColor(model));

            Tap(KeyCode.Mouse0);
            Assert.Equal(new[] { Alias, VRTK_DeviceFinder.GetControllerLeftHand() }, new[] { t.GetTransformingObject(), t.GetSecondaryTransformingObject() });
            Assert.Equal(t.selectedColor, ColorSetter.GetColor(model));
            Assert.Equal(LayerMask.NameToLayer("Ignore Raycast"), model.gameObject.layer);
            Assert.True(StandardShaderUtils.IsRenderMode(model.sharedMaterial, StandardShaderUtils.BlendMode.Transparent));
            Assert.True(t.GetComponentInChildren<TransformToolsManager>().startingTool.gameObject.activeInHierarchy);

            Tap(KeyCode.Mouse0);
            // Stepping back ends the touch, so the colour returns to clear rather than to the
            // touched tint.
            Walk(Vector3.back);
            Assert.False(t.IsSelected());
            Assert.Equal(LayerMask.NameToLayer("Default"), model.gameObject.layer);
            Assert.Same(material, model.sharedMaterial);
            Assert.Equal(Color.clear, ColorSetter.GetColor(model));
        }

        [Fact]
        public void WithHoldToUnselectAQuickPressBeforeTheTouchSelectsAndNoTimerReleasesItAfterwards()
        {
            Select.holdToUnselect = true;
            // A press up to 0.5 s before the touch still selects; here the hand reaches the object
            // only after the tap.
            Select.selectPrecognition = 0.5f;
            var t = Spawn(Hand.position + new Vector3(0, 0, 0.5f));

            Tap(KeyCode.Mouse0);
            Walk(new Vector3(0, 0, 0.5f));
            Assert.True(t.IsSelected());
            Host.RunFor(Select.unselectWait * 2);
            Assert.True(t.IsSelected());
        }

        [Fact]
        public void WithHoldToUnselectAPressCarriedPastAnotherObjectOntoOneReleasesItWhenHeldForTheWaitAfterTheSelectNotSooner()
        {
            Select.holdToUnselect = true;
            Select.selectPrecognition = 0.5f;
            Box(Hand.position + new Vector3(0, 0, 0.25f));
            var t = Spawn(Hand.position + new Vector3(0, 0, 0.5f));

            Press(KeyCode.Mouse0);
            Walk(new Vector3(0, 0, 0.25f));
            // After 0.3 s the hand is between the box and t. The second step reaches t, so the
            // unselect wait runs from this select and not from the press.
            Host.RunFor(0.3f);
            Walk(new Vector3(0, 0, 0.25f));
            Assert.True(t.IsSelected());
            // 0.8 of the wait is too soon, while 1.2 of it in all releases the still-held press.
            Host.RunFor(Select.unselectWait * 0.8f);
            Assert.True(t.IsSelected());
            Host.RunFor(Select.unselectWait * 0.4f);
            Assert.False(t.IsSelected());
        }
    }
}
