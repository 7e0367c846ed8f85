using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using Xunit;

namespace Tests.Transformables
{
    public class MenuPointerTests : TransformTest
    {
        /// <summary>Turns the view a degree at a time towards the target until the UI pointer's ray is on it; false if it never is.</summary>
        static bool AimAt(GameObject target)
        {
            var hovered = Alias.GetComponent<VRTK_UIPointer>().pointerEventData.hovered;
            for (int step = 0; step < 360 && !hovered.Contains(target); step++)
            {
                var to = Quaternion.Inverse(Hand.rotation) * (target.transform.position - Hand.position);
                InputState.MoveMouse(Mathf.Clamp(Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg, -1f, 1f), Mathf.Clamp(Mathf.Atan2(to.y, to.z) * Mathf.Rad2Deg, -1f, 1f));
                Host.RunFrame();
            }
            return hovered.Contains(target);
        }

        [Fact]
        public void ThePointerAimedAtTheMenusUndoAndPressedUndoesTheMove()
        {
            // The object a metre ahead, so that the player can step back to face its menu.
            Walk(new Vector3(0, 0, 1f));
            var t = Begin("Translate");
            var before = new TransformData(t.transform);
            Drag(new Vector3(0.4f, 0, 0), new Vector3(0, 0, 0.2f));
            OpenMenu(t);
            Walk(new Vector3(0, 0, -1f));

            Tap(KeyCode.Space);
            Assert.True(AimAt(t.GetComponentInChildren<TransformableMenu>(true).undoButton.gameObject));
            Tap(KeyCode.F);
            Same(before, t.transform);
            Assert.True(t.IsSelected());
        }
    }
}
