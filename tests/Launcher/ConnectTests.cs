using Tests.Support;
using Xunit;
using static Tests.Launcher.LauncherProgram;

namespace Tests.Launcher
{
    public class ConnectTests
    {
        [Fact]
        public void AValidAddressAndUserIDOpenTheJoinPageWithTheSessionList()
        {
            using var server = StartServer();
            using var program = new LauncherProgram("alice", server.Port);

            Assert.True(program.Connected("alice"));

            Assert.Contains(Join + "Sessions/Feedback  text \"No network sessions found\"", program.Do("show"));
            // The Connect button no longer being shown proves the start page was left, not just
            // that the join page appeared beside it.
            Assert.DoesNotContain(Connection + "Connect  button", program.Do("show"));
        }

        [Fact]
        public void AnAddressThatIsNotIPv4AndAnEmptyUserIDAreHighlightedAndDoNotConnect()
        {
            using var program = new LauncherProgram("nobody", 1300);

            // "10.0.1" has three parts, so it is not an IPv4 address. Typing UserID with no text
            // after it leaves that field empty.
            program.Do("type " + Connection + "ServerAddress 10.0.1", "type " + Connection + "UserID", "click " + Connection + "Connect");
            ProgramCopy.RunFrames(5, program.Copy);

            string shown = program.Do("show");
            Assert.Contains("ServerAddress  input \"10.0.1\" colour", shown);
            Assert.Contains("UserID  input \"\" colour", shown);
            // Thirty more frames give any connection attempt time to begin. Still seeing Connect
            // and no Loading therefore shows that none began.
            ProgramCopy.RunFrames(30, program.Copy);
            Assert.Contains(Connection + "Connect", program.Do("show"));
            Assert.DoesNotContain("Loading", program.Do("show"));
        }

        [Fact]
        public void WithNoServerRunningTheFeedbackSaysTheConnectionFailed()
        {
            int port;
            // The relay is started only to obtain a free port and is stopped at once, so nothing
            // is listening there when the program connects.
            using (var server = StartServer())
            {
                port = server.Port;
            }
            using var program = new LauncherProgram("alice", port);

            program.Connect("alice");

            Assert.True(ProgramCopy.RunUntil(() => program.Do("show").Contains("Canvas/Feedback  text \"Failed to connect to network - "), 15, program.Copy));
        }
    }
}
