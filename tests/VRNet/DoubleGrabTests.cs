/*
 * A single grab and drop of the workspace box leaves it in both programs, and a second grab soon
 * after deletes it in both. Bob points at the box, grabs and drops it, waits for alice to log the
 * drop, then grabs again. The test ends with no logged exceptions or errors.
 */
using System.Linq;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.VRNet
{
    public class DoubleGrabTests : VRNetTest
    {
        /// <summary>The workspace scene's shared box.</summary>
        const int Box = 2;

        /// <summary>How many times the program logged that the box was dropped (run inside a copy).</summary>
        static int Drops() { return Host.Log.Count(l => l.StartsWith("Box - ") && l.Contains("Dropped")); }

        [Fact]
        public void ADoubleGrabOfTheTablesBoxDeletesItInBothProgramsAndASingleGrabDoesNot()
        {
            Type(bob, "mouse 180 0", "key Space");
            Until(() => Ask<bool>(bob, nameof(Touched), Box), "the tip of bob's pointer to touch the box");
            Type(bob, "hold F", "release F");
            // Drops is called through its own class name rather than Ask, which would look it up
            // in VRNetTest; it runs in alice's copy, so a logged drop there means bob's grab and
            // release reached her.
            Until(() => alice.Copy.Call<int>(typeof(DoubleGrabTests).FullName + "." + nameof(Drops)) > 0, "bob's grab and drop to reach alice");
            Assert.True(Ask<bool>(alice, nameof(Exists), Box) && Ask<bool>(bob, nameof(Exists), Box));

            // With a frame after each command, the release is followed at once by a new hold,
            // which makes the double grab.
            Type(bob, "hold F", "release F", "hold F");
            Until(() => !Ask<bool>(alice, nameof(Exists), Box) && !Ask<bool>(bob, nameof(Exists), Box), "the box to go in both programs");
            Assert.Equal("", Problems());
        }
    }
}
