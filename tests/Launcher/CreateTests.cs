using Tests.Support;
using Xunit;
using static Tests.Launcher.LauncherProgram;

namespace Tests.Launcher
{
    public class CreateTests
    {
        [Fact]
        public void ATypedNameCreatesTheSession()
        {
            using var server = StartServer();
            using var program = new LauncherProgram("alice", server.Port);
            Assert.True(program.Connected("alice"));

            program.Do("type " + Join + "Create/Name Design review", "click " + Join + "Create/Create");

            Assert.True(ProgramCopy.RunUntil(() => program.State == "1 running Design review", 10, program.Copy));
        }

        [Fact]
        public void ABlankNameIsHighlightedAndRefused()
        {
            using var server = StartServer();
            using var program = new LauncherProgram("alice", server.Port);
            Assert.True(program.Connected("alice"));

            program.Do("type " + Join + "Create/Name", "click " + Join + "Create/Create");
            ProgramCopy.RunFrames(5, program.Copy);

            Assert.Contains("Create/Name  input \"\" colour", program.Do("show"));
            ProgramCopy.RunFrames(30, program.Copy);
            // "0 running " with nothing after it means scene 0 is still active and no room exists,
            // because a null room name concatenates as empty.
            Assert.Equal("0 running ", program.State);
        }

        [Fact]
        public void AnExistingNameIsRefusedWithTheServersMessage()
        {
            using var server = StartServer();
            using var first = new LauncherProgram("first", server.Port);
            using var second = new LauncherProgram("second", server.Port);
            Assert.True(first.Connected("alice") && second.Connected("bob"));
            // first creates with its pre-filled name, which the later message shows is "Network
            // Session 1". Both copies are run so that second's list receives it as a
            // Session(Clone) entry.
            first.Do("click " + Join + "Create/Create");
            Assert.True(ProgramCopy.RunUntil(() => second.Do("show").Contains("Session(Clone)"), 10, first.Copy, second.Copy));

            // second types exactly the name first already used, so the server must reject it.
            second.Do("type " + Join + "Create/Name Network Session 1", "click " + Join + "Create/Create");

            Assert.True(ProgramCopy.RunUntil(() => second.Do("show").Contains("Canvas/Feedback  text \"Failed to create session - A session named 'Network Session 1' already exists.\""), 10, first.Copy, second.Copy));
            Assert.Equal("0 running ", second.State);
        }
    }
}
