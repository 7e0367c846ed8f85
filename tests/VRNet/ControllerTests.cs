using Xunit;

namespace Tests.VRNet
{
    public class ControllerTests : VRNetTest
    {
        [Fact]
        public void TheControllerTypeAndButtonsReachTheAvatarControllerWhichFollowsTheOwnersHeadAndHands()
        {
            Until(() => ann.Call<string>(M(nameof(OtherControllerState))) == "tip hidden", "bob's controller type at ann");

            Type(bob, "hold Space");
            Until(() => ann.Call<string>(M(nameof(OtherControllerState))) == "tip shown pressed", "bob's touchpad press at ann");
            Type(bob, "release Space");
            Until(() => ann.Call<string>(M(nameof(OtherControllerState))) == "tip shown", "bob's touchpad release at ann");

            Type(bob, "hold W", "mouse 40 -20", "wait 0.2", "release W");
            Until(() => Near(bob.Call<float[]>(M(nameof(HeadAndHand)), false), ann.Call<float[]>(M(nameof(HeadAndHand)), true)), "bob's avatar at ann to follow his head and hand");
            Assert.Equal("", ann.Call<string>(M(nameof(Problems))) + bob.Call<string>(M(nameof(Problems))));
        }
    }
}
