/*
 * Two-player tests: what bob does must show on the avatar controller at alice, and alice's avatar
 * hand must handle an interrupted force grab. Queries named with nameof are answered by each
 * player through Ask, while the static methods below are called inside alice's copy through
 * AtAlice and share the completed counter there.
 */
using BeamNetworking;
using VRTK;
using Xunit;

namespace Tests.VRNet
{
    public class ControllerTests : VRNetTest
    {
        [Fact]
        public void TheControllerTypeAndButtonsReachTheAvatarControllerWhichFollowsTheOwnersHeadAndHands()
        {
            // Until repeats the query until the state matches, failing with the given text, since
            // bob's state reaches alice only after some frames.
            Until(() => Ask<string>(alice, nameof(OtherControllerState)) == "tip hidden", "bob's controller type at alice");

            Type(bob, "hold Space");
            Until(() => Ask<string>(alice, nameof(OtherControllerState)) == "tip shown pressed", "bob's touchpad press at alice");
            Type(bob, "release Space");
            Until(() => Ask<string>(alice, nameof(OtherControllerState)) == "tip shown", "bob's touchpad release at alice");

            Type(bob, "hold W", "mouse 40 -20", "wait 0.2", "release W");
            // Bob's own head and hand are compared with his avatar at alice; the bool argument
            // picks which of the two the query answers for.
            Until(() => Near(Ask<float[]>(bob, nameof(HeadAndHand), false), Ask<float[]>(alice, nameof(HeadAndHand), true)), "bob's avatar at alice to follow his head and hand");
            Assert.Equal("", Problems());
        }

        [Fact]
        public void TheAvatarHandGivesEachBoxBackItsIdleSettingWhenAnotherGrabOrADropCutsItsForceGrabShort()
        {
            int first = Ask<int>(alice, nameof(SpawnBox), 0f, 1f, 1f);
            int second = Ask<int>(alice, nameof(SpawnBox), 0f, 1f, 2f);
            AtAlice<object>(nameof(ForceGrabAndDrop), first);
            // A grab stopped in the same frame leaves the box with disableWhenIdle true, and no
            // completion is counted.
            Assert.Equal("True True 0", AtAlice<string>(nameof(IdleAndCompleted), first, second));

            AtAlice<object>(nameof(ForceGrab), first, second);
            // The second ForceGrab cuts the first short, so one completion is expected, and both
            // boxes end with disableWhenIdle true.
            Until(() => !AtAlice<string>(nameof(IdleAndCompleted), first, second).EndsWith(" 0"), "the avatar hand's force grab at alice to complete");
            Assert.Equal("True True 1", AtAlice<string>(nameof(IdleAndCompleted), first, second));
        }

        T AtAlice<T>(string method, params object[] args)
        {
            // The method is named by its full type name plus method name, so it runs inside
            // alice's copy with that copy's static state.
            return alice.Copy.Call<T>(typeof(ControllerTests).FullName + "." + method, args);
        }

        // Run inside a copy.

        static int completed;

        /// <summary>The other player's avatar hand is given the grab and the drop message of the box in one frame.</summary>
        static void ForceGrabAndDrop(int box)
        {
            var interactable = BeamView.Find(box).GetComponent<VRTK_InteractableObject>();
            var force = OtherController().GetComponentInChildren<InteractForceGrab>();
            // The counter is static, so completions add up across calls within the same copy.
            force.ForceGrabCompleted += sender => completed++;
            force.ForceGrab(interactable);
            // The stop and the grab's forced release come right after the start, before any frame
            // can complete it.
            force.StopForceGrab(interactable);
            OtherController().GetComponentInChildren<VRTK_InteractGrab>().ForceRelease(false);
        }

        /// <summary>The other player's avatar hand is made to grab the first box, and the second before that is done, as the boxes' grab messages would.</summary>
        static void ForceGrab(int first, int second)
        {
            var force = OtherController().GetComponentInChildren<InteractForceGrab>();
            force.ForceGrab(BeamView.Find(first).gameObject);
            // The second grab starts before the first one has completed.
            force.ForceGrab(BeamView.Find(second).gameObject);
        }

        static string IdleAndCompleted(int first, int second)
        {
            // Gives each box's disableWhenIdle and the completion count, joined by spaces, for
            // example "True True 1".
            return BeamView.Find(first).GetComponent<VRTK_InteractableObject>().disableWhenIdle + " " + BeamView.Find(second).GetComponent<VRTK_InteractableObject>().disableWhenIdle + " " + completed;
        }
    }
}
