/*
 * Checks that the Local Session button creates an offline room and reaches scene 1 with dispatch
 * running, even though no relay is started on the port given.
 */
using Tests.Support;
using Xunit;

namespace Tests.Launcher
{
    public class LocalSessionTests
    {
        [Fact]
        public void StartingALocalSessionCreatesItOfflineAndLoadsTheWorkspaceWithNoServer()
        {
            using var program = new LauncherProgram("local", 1300);

            program.Do("click Canvas/Pages/Start/LocalSession");

            Assert.True(ProgramCopy.RunUntil(() => program.State == "1 running Local Session offline", 10, program.Copy));
        }
    }
}
