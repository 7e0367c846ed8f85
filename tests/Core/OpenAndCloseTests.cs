/*
 * Checks that opening a panel activates it, sets its animator's "open" bool and fires onOpen once,
 * and that closing clears the bool and fires onClose but leaves the panel active until Closed is
 * called.
 */
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Core
{
    public class OpenAndCloseTests : PlayerTest
    {
        [Fact]
        public void OpeningActivatesThePanelAndSetsItsAnimatorBoolAndClosingClearsIt()
        {
            var panel = new GameObject("panel", typeof(Animator));
            var window = panel.AddComponent<OpenAndClose>();
            window.enableOnOpen = true;
            panel.SetActive(false);
            int opened = 0, closed = 0;
            window.onOpen.AddListener(() => opened++);
            window.onClose.AddListener(() => closed++);
            var animator = panel.GetComponent<Animator>();

            window.Open();
            // The second Open on a panel that is already open is expected to do nothing, so onOpen
            // still counts 1.
            window.Open();
            Assert.True(panel.activeSelf);
            Assert.True(animator.GetBool("open"));
            Assert.Equal(1, opened);

            window.Close();
            Assert.False(animator.GetBool("open"));
            Assert.Equal(1, closed);
            Assert.True(panel.activeSelf);
            // Close leaves the object active; only Closed deactivates it.
            window.Closed();
            Assert.False(panel.activeSelf);
        }
    }
}
