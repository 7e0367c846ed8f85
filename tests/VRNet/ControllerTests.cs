using Xunit;

namespace Tests.VRNet
{
    public class ControllerTests : VRNetTest
    {
        [Fact]
        public void TheControllerTypeAndButtonsReachTheAvatarControllerWhichFollowsTheOwnersHeadAndHands()
        {
            Until(() => Ask<string>(alice, nameof(OtherControllerState)) == "tip hidden", "bob's controller type at alice");

            Type(bob, "hold Space");
            Until(() => Ask<string>(alice, nameof(OtherControllerState)) == "tip shown pressed", "bob's touchpad press at alice");
            Type(bob, "release Space");
            Until(() => Ask<string>(alice, nameof(OtherControllerState)) == "tip shown", "bob's touchpad release at alice");

            Type(bob, "hold W", "mouse 40 -20", "wait 0.2", "release W");
            Until(() => Near(Ask<float[]>(bob, nameof(HeadAndHand), false), Ask<float[]>(alice, nameof(HeadAndHand), true)), "bob's avatar at alice to follow his head and hand");
            Assert.Equal("", Problems());
        }
    }
}
