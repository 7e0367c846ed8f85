/*
 * Checks that two launcher copies on one relay share sessions. The second lists the session the
 * first created and joins it. Both end in scene 1 inside that room, and each must have been seen
 * paused at some point on the way.
 */
using Tests.Support;
using Xunit;
using static Tests.Launcher.LauncherProgram;

namespace Tests.Launcher
{
    public class SessionTests
    {
        [Fact]
        public void ASecondProgramSeesTheSessionTheFirstCreatedAndJoinsItAndBothLoadTheWorkspaceWithTheNetworkPaused()
        {
            using var server = StartServer();
            using var first = new LauncherProgram("first", server.Port);
            using var second = new LauncherProgram("second", server.Port);
            Assert.True(first.Connected("alice") && second.Connected("bob"));

            first.Do("click " + Join + "Create/Create");
            Assert.True(ProgramCopy.RunUntil(() => second.Do("show").Contains(Join + "Sessions/List/Session(Clone)  button \"Network Session 1\""), 10, first.Copy, second.Copy));
            second.Do("click " + Join + "Sessions/List/Session(Clone)");

            // A paused state may last only a few frames, so the flags are gathered on every poll
            // rather than checked once at the end.
            bool firstPaused = false, secondPaused = false;
            Assert.True(ProgramCopy.RunUntil(() =>
            {
                string a = first.State, b = second.State;
                firstPaused |= a.Contains("paused");
                secondPaused |= b.Contains("paused");
                return a == "1 running Network Session 1" && b == "1 running Network Session 1";
            }, 10, first.Copy, second.Copy));
            Assert.True(firstPaused && secondPaused);
        }
    }
}
