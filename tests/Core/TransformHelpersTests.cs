/*
 * Checks the transform helpers: moving a parent while its children keep their world pose, saving
 * and restoring layers over a whole hierarchy, and the fake loading bar that fills over its
 * loading time.
 */
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Core
{
    public class TransformHelpersTests : PlayerTest
    {
        [Fact]
        public void MovingOnlyTheParentLeavesItsChildrenWhereTheyWere()
        {
            var parent = new GameObject("pivot").transform;
            var child = new GameObject("part").transform;
            child.SetParent(parent, false);
            child.localPosition = new Vector3(0, 1, 0);

            parent.MoveOnlyParent(new Vector3(5, 0, 0), Quaternion.Euler(0, 90, 0), new Vector3(2, 2, 2));
            Host.RunFrame();

            Assert.True(parent.position == new Vector3(5, 0, 0));
            // The parent moved, turned and grew, yet the child keeps its world position (0, 1, 0)
            // and scale 1 and stays under the same parent.
            Assert.True(child.position == new Vector3(0, 1, 0));
            Assert.True(child.lossyScale == Vector3.one);
            Assert.Same(parent, child.parent);
            // The test looks for the temporary "pivot Temp" object only after a frame has run, and
            // expects it to be gone by then.
            Assert.Null(GameObject.Find("pivot Temp"));
        }

        [Fact]
        public void LayersAreSetOnTheWholeHierarchyAndRestoredFromTheSavedOnes()
        {
            var root = new GameObject("model");
            var child = new GameObject("mesh");
            child.transform.SetParent(root.transform);
            // The child is inactive and on layer 4, which shows that saving and setting layers
            // also reach inactive objects.
            child.SetActive(false);
            child.layer = 4;

            var saved = root.GetLayers();
            root.SetLayers(LayerMask.NameToLayer("Ignore Raycast"));
            // "Ignore Raycast" is Unity's built-in layer 2.
            Assert.Equal(2, child.layer);

            root.SetLayers(saved);
            Assert.Equal(0, root.layer);
            Assert.Equal(4, child.layer);
        }

        [Fact]
        public void FakeLoadingBarFillsOverItsLoadingTimeThenReportsDone()
        {
            var bar = new GameObject("bar");
            bar.SetActive(false);
            new GameObject("fill").transform.SetParent(bar.transform);
            var loading = bar.AddComponent<FakeLoadingBar>();
            loading.loadingTime = 1f;
            bool done = false;
            loading.onDoneLoading.AddListener(() => done = true);

            bar.SetActive(true);
            Host.RunFor(0.5f);
            // With a loading time of 1 s, the first child's x scale is expected to be about half
            // after 0.5 s.
            Assert.InRange(bar.transform.GetChild(0).localScale.x, 0.4f, 0.6f);
            Assert.False(done);
            // A total of 1.1 s is past the loading time, so onDoneLoading has fired.
            Host.RunFor(0.6f);
            Assert.True(done);
        }
    }
}
