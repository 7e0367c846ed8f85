/*
 * Checks how selection and the player's body collider interact with an object the player stands
 * on. While underfoot, it is not transformable and cannot be selected. After the player walks off,
 * selecting it makes the body ignore its box collider. Walking back and unselecting restores
 * collision.
 */
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using Xunit;

namespace Tests.Transformables
{
    public class BodyPhysicsTests : TransformTest
    {
        [Fact]
        public void NobodySelectsTheObjectThePlayerStandsOnAndTheBodyIgnoresASelectedObject()
        {
            var floor = Spawn(new Vector3(0, -0.1f, 0));
            Assert.False(floor.isTransformable);
            Select.ForceSelect(floor.gameObject);
            Assert.False(floor.IsSelected());

            Walk(new Vector3(1, 0, 0));
            Assert.True(floor.isTransformable);
            Select.ForceSelect(floor.gameObject);
            var body = VRTK_DeviceFinder.PlayAreaTransform().Find("[BodyCollider]").GetComponent<Collider>();
            var model = floor.GetComponentInChildren<BoxCollider>();
            Assert.True(Physics.GetIgnoreCollision(body, model));

            Walk(new Vector3(-1, 0, 0));
            Select.ForceUnselect();
            Assert.False(Physics.GetIgnoreCollision(body, model));
            // isTransformable is checked again only after two more frames have run.
            Host.RunFrames(2);
            Assert.False(floor.isTransformable);
        }
    }
}
