/*
 * Two grab scenarios between alice and bob, each waiting with Until for the other program to catch
 * up and ending with no logged problems. In the first, a box spawned at bob's hand is grabbed,
 * moved and dropped, and the test checks its holder and position in each program. In the second, a
 * drop zone placed in both programs snaps the box bob carries into it, at alice as well.
 */
using System.Linq;
using Xunit;

namespace Tests.VRNet
{
    public class GrabTests : VRNetTest
    {
        [Fact]
        public void AGrabTakesTheObjectOverAndTheOtherProgramsAvatarHandHoldsItUntilItIsDropped()
        {
            var hand = Ask<float[]>(bob, nameof(HandPosition));
            // Spawning at bob's hand puts the box where his hand already touches it, so he can
            // grab it without moving first.
            int box = Ask<int>(alice, nameof(SpawnBox), hand[0], hand[1], hand[2]);
            Until(() => Ask<bool>(bob, nameof(Exists), box), "the box at bob");
            Until(() => Ask<bool>(bob, nameof(Touched), box), "bob's hand to touch the box");

            Type(bob, "hold F");
            // At alice the box hangs under bob's avatar controller, so Holder adds his nickname.
            Until(() => Ask<string>(alice, nameof(Holder), box) == "Controller of bob", "bob's avatar at alice to hold the box");
            Assert.True(Ask<bool>(bob, nameof(IsMine), box));
            Assert.Equal("RightController", Ask<string>(bob, nameof(Holder), box));

            Type(bob, "hold D");
            // The box counts as moved once it is 0.01 or more from the starting hand point on some
            // axis.
            Until(() => !Near(hand, Ask<float[]>(bob, nameof(Position), box)), "the box to move with bob's hand");
            Type(bob, "release D");
            Until(() => Near(Ask<float[]>(alice, nameof(Position), box), Ask<float[]>(bob, nameof(Position), box)), "the box to move with bob's hand at alice");

            Type(bob, "release F");
            Until(() => Ask<string>(alice, nameof(Holder), box) == "", "alice's copy of bob's hand to let go");
            Assert.Equal("", Ask<string>(bob, nameof(Holder), box));
            Assert.Equal("", Problems());
        }

        [Fact]
        public void AnObjectSnappedIntoADropZoneIsSnappedIntoItInTheOtherProgramToo()
        {
            var hand = Ask<float[]>(bob, nameof(HandPosition));
            foreach (var copy in new[] { alice, bob })
            {
                // The zone must exist in each program, 1 unit along z from the hand, for the snap
                // to happen on both sides.
                Ask<object>(copy, nameof(PlaceZone), hand[0], hand[1], hand[2] + 1f);
            }
            int box = Ask<int>(alice, nameof(SpawnBox), hand[0], hand[1], hand[2]);
            Until(() => Ask<bool>(bob, nameof(Exists), box), "the box at bob");
            // Lets both copies run three frames after the box arrives, before the grab.
            Frames(3);

            Type(bob, "hold F");
            // Bob grabs at once, since the box spawns at his hand.
            Until(() => Ask<bool>(bob, nameof(IsMine), box), "bob to own the box he holds");
            Type(bob, "hold W");
            Until(() => Ask<bool>(bob, nameof(OverZone), box), "bob's box over the zone");
            Type(bob, "release W", "release F");
            Until(() => Ask<string>(alice, nameof(SnappedTo), box) == "Zone", "the snap at alice");
            Assert.Equal("Zone", Ask<string>(bob, nameof(SnappedTo), box));
            var centre = new[] { hand[0], hand[1], hand[2] + 1f };
            // Exact equality, not Near: a snapped box sits on the zone's centre, the hand plus 1
            // on z.
            Until(() => centre.SequenceEqual(Ask<float[]>(alice, nameof(Position), box)), "the box at the zone's centre at alice");
            Assert.Equal("", Problems());
        }
    }
}
