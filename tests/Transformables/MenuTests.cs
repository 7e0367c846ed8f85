/*
 * Drives one selected transformable through its menu. The focus button opens the menu, a tool
 * button closes it and switches the active tool, and a drag records a step so undo becomes
 * available. Done releases the object and leaves the menu object parented back under the menu
 * component.
 */
using UnityEngine;
using Xunit;

namespace Tests.Transformables
{
    public class MenuTests : TransformTest
    {
        [Fact]
        public void TheFocusButtonOpensTheMenuWithUndoAsHistoryAllowsItSwitchesToolsAndDoneReleases()
        {
            var t = Begin("Translate");
            var menu = t.GetComponentInChildren<TransformableMenu>();
            var tools = t.GetComponentInChildren<TransformToolsManager>();
            Assert.False(menu.IsOpen);
            Assert.Equal("Translate", tools.currentTool.name);

            // While the menu is open no tool is current, and both undo and redo are off because
            // nothing has moved yet.
            OpenMenu(t);
            Assert.True(menu.IsOpen);
            Assert.False(menu.undoButton.interactable);
            Assert.False(menu.redoButton.interactable);
            Assert.Null(tools.currentTool);

            Click("Site/Menu/Rotate");
            Assert.False(menu.IsOpen);
            Assert.True(tools.currentTool.name == "Rotate" && tools.currentTool.IsActive);
            Drag(new Vector3(0.4f, 0, 0), new Vector3(0, 0, 0.2f));
            OpenMenu(t);
            Assert.True(menu.undoButton.interactable);
            Assert.False(menu.redoButton.interactable);

            Click("Site/Menu/Done");
            Assert.False(t.IsSelected());
            Assert.False(menu.IsOpen);
            Assert.Same(menu.transform, menu.menuGameObject.transform.parent);
        }
    }
}
