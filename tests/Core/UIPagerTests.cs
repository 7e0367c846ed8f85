/*
 * Checks that opening a pager, either by setting Open or by activating an object saved open, opens
 * its first sub-page, and that closing or activating sub-pages moves the current index until the
 * pager closes itself after the last one.
 */
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Core
{
    public class UIPagerTests : PlayerTest
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OpeningAPageOpensItsFirstSubPageAndClosingEachAdvancesUntilTheParentCloses(bool savedOpen)
        {
            var parent = new GameObject("menu");
            parent.SetActive(false);
            var menu = parent.AddComponent<UIPager>();
            // Writes the pager's serialized "open" field while the object is still inactive, as a
            // saved scene would hold it.
            Inspector.Set(menu, "open", savedOpen);
            var pages = new UIPager[3];
            for (int i = 0; i < pages.Length; i++)
            {
                var page = new GameObject("page" + i);
                page.transform.SetParent(parent.transform, false);
                page.SetActive(false);
                pages[i] = page.AddComponent<UIPager>();
                menu.subPages.Add(pages[i]);
            }

            // A page saved open is opened by activating its object; its Start opens the first sub-page.
            if (savedOpen)
            {
                parent.SetActive(true);
            }
            else
            {
                menu.Open = true;
            }
            Host.RunFrame();
            Assert.True(parent.activeSelf);
            Assert.Equal(0, menu.currentSubPage);
            Assert.True(pages[0].gameObject.activeSelf);
            Assert.False(pages[1].gameObject.activeSelf);

            // Closing the current sub-page moves the index on to the next one and activates it.
            pages[0].Open = false;
            Assert.Equal(1, menu.currentSubPage);
            Assert.True(pages[1].gameObject.activeSelf);

            // Activating a later sub-page directly makes it the current one and deactivates the
            // one that was open.
            pages[2].gameObject.SetActive(true);
            Assert.Equal(2, menu.currentSubPage);
            Assert.False(pages[1].gameObject.activeSelf);

            // Going past the last of the three sub-pages closes the menu itself, which deactivates
            // both its object and the last page.
            menu.NextSubPage();
            Assert.False(menu.Open);
            Assert.False(parent.activeSelf);
            Assert.False(pages[2].gameObject.activeSelf);
        }
    }
}
