/*
 * Checks that STransform keeps a world pose, applies it under another parent, compares it with a
 * transform and rebuilds from its data.
 */
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Core
{
    public class STransformTests : PlayerTest
    {
        [Fact]
        public void CopiesAppliesAndComparesTheWorldPoseOfANestedTransform()
        {
            var parent = new GameObject("parent").transform;
            parent.position = new Vector3(1, 2, 3);
            parent.rotation = Quaternion.Euler(0, 90, 0);
            parent.localScale = new Vector3(2, 2, 2);
            var child = new GameObject("child").transform;
            child.SetParent(parent, false);
            child.localPosition = new Vector3(1, 0, 0);
            child.localScale = new Vector3(0.5f, 1, 1);

            var saved = new STransform(child);
            // Child (1, 0, 0) turned 90° about Y is (0, 0, -1), scaled by 2 is (0, 0, -2), plus
            // the parent's (1, 2, 3) gives (1, 2, 1); scale is (0.5, 1, 1) × 2 = (1, 2, 2).
            Assert.True(saved.Position == new Vector3(1, 2, 1));
            Assert.True(saved.Scale == new Vector3(1, 2, 2));

            var other = new GameObject("other").transform;
            other.SetParent(new GameObject("elsewhere").transform, false);
            other.parent.localScale = new Vector3(4, 1, 1);
            saved.ApplyTo(other);
            Assert.True(saved.Equals(other));
            // The new parent has x scale 4, yet the world scale still comes out (1, 2, 2), so
            // ApplyTo sets the world scale and not just the local one.
            Assert.True(other.lossyScale == new Vector3(1, 2, 2));

            other.position += new Vector3(0.1f, 0, 0);
            // A 0.1 shift in x is enough to make the comparison fail.
            Assert.False(saved.Equals(other));
            Assert.True(new STransform(saved.Data).Equals(saved));
        }
    }
}
