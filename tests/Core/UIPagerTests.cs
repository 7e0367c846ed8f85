using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Core
{
    public class UIPagerTests : PlayerTest
    {
        [Fact]
        public void OpeningAPageOpensItsFirstSubPageAndClosingEachAdvancesUntilTheParentCloses()
        {
            var parent = new GameObject("menu");
            parent.SetActive(false);
            var menu = parent.AddComponent<UIPager>();
            var pages = new UIPager[3];
            for (int i = 0; i < pages.Length; i++)
            {
                var page = new GameObject("page" + i);
                page.transform.SetParent(parent.transform, false);
                page.SetActive(false);
                pages[i] = page.AddComponent<UIPager>();
                menu.subPages.Add(pages[i]);
            }

            menu.Open = true;
            Host.RunFrame();
            Assert.True(parent.activeSelf);
            Assert.Equal(0, menu.currentSubPage);
            Assert.True(pages[0].gameObject.activeSelf);
            Assert.False(pages[1].gameObject.activeSelf);

            pages[0].Open = false;
            Assert.Equal(1, menu.currentSubPage);
            Assert.True(pages[1].gameObject.activeSelf);

            pages[2].gameObject.SetActive(true);
            Assert.Equal(2, menu.currentSubPage);
            Assert.False(pages[1].gameObject.activeSelf);

            menu.NextSubPage();
            Assert.False(menu.Open);
            Assert.False(parent.activeSelf);
            Assert.False(pages[2].gameObject.activeSelf);
        }
    }
}
