using UnityEngine;
using Xunit;

namespace Tests.VRNet
{
    public class GrabTests : VRNetTest
    {
        [Fact]
        public void AGrabTakesTheObjectOverAndTheOtherProgramsAvatarHandHoldsItUntilItIsDropped()
        {
            var hand = bob.Call<float[]>(M(nameof(HandPosition)));
            int box = ann.Call<int>(M(nameof(SpawnBox)), hand[0], hand[1], hand[2]);
            Until(() => bob.Call<bool>(M(nameof(Exists)), box), "the box at bob");
            Frames(3);

            Type(bob, "hold F");
            Until(() => ann.Call<string>(M(nameof(Holder)), box) == "Controller of bob", "bob's avatar at ann to hold the box");
            Assert.True(bob.Call<bool>(M(nameof(IsMine)), box));
            Assert.Equal("RightController", bob.Call<string>(M(nameof(Holder)), box));

            Type(bob, "hold D", "wait 0.2", "release D");
            Until(() => Near(ann.Call<float[]>(M(nameof(Position)), box), bob.Call<float[]>(M(nameof(Position)), box)), "the box to move with bob's hand at ann");
            Assert.False(Near(hand, bob.Call<float[]>(M(nameof(Position)), box)));

            Type(bob, "release F");
            Until(() => ann.Call<string>(M(nameof(Holder)), box) == "", "ann's copy of bob's hand to let go");
            Assert.Equal("", bob.Call<string>(M(nameof(Holder)), box));
            Assert.Equal("", ann.Call<string>(M(nameof(Problems))) + bob.Call<string>(M(nameof(Problems))));
        }

        [Fact]
        public void AnObjectSnappedIntoADropZoneIsSnappedIntoItInTheOtherProgramToo()
        {
            var hand = bob.Call<float[]>(M(nameof(HandPosition)));
            foreach (var copy in new[] { ann, bob })
            {
                copy.Call(M(nameof(PlaceZone)), hand[0], hand[1], hand[2] + 1f);
            }
            int box = ann.Call<int>(M(nameof(SpawnBox)), hand[0], hand[1], hand[2]);
            Until(() => bob.Call<bool>(M(nameof(Exists)), box), "the box at bob");
            Frames(3);

            Type(bob, "hold F");
            Until(() => bob.Call<bool>(M(nameof(IsMine)), box), "bob to own the box he holds");
            Type(bob, "hold W", "wait 0.18", "release W", "release F");
            Until(() => ann.Call<string>(M(nameof(SnappedTo)), box) == "Zone", "the snap at ann");
            Assert.Equal("Zone", bob.Call<string>(M(nameof(SnappedTo)), box));
            Frames(5);
            Assert.Equal(new[] { hand[0], hand[1], hand[2] + 1f }, ann.Call<float[]>(M(nameof(Position)), box));
            Assert.Equal("", ann.Call<string>(M(nameof(Problems))) + bob.Call<string>(M(nameof(Problems))));
        }
    }
}
