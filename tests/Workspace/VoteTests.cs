using Tests.Support;
using Xunit;
using static Tests.Workspace.Workspace;

namespace Tests.Workspace
{
    public class VoteTests : PlayerTest
    {
        [Fact]
        public void TheVoteOnAProjectRunsToItsOpeningOnEveryPlayer()
        {
            using var session = new Session();
            session.Ask<object>(session.Alice, nameof(StartVote), "Plaza");
            session.Ask<object>(session.Bob, nameof(StartVote), "Plaza");
            Assert.Contains("Canvas/Vote/OpenProject  button \"Open project\" disabled", session.Alice.Do("show"));

            session.Do(session.Bob, "click Canvas/Vote/Accept", "choose " + WriteProject("Plaza"), "click Canvas/Popup/Buttons/Button(Clone)[0]");
            Assert.True(session.Until(() => session.Alice.Do("show").Contains("Canvas/Vote/OpenProject  button \"Open project\"\n")));
            Assert.Contains("Canvas/Vote/List/Player(Clone)/Status  text \"Accepted\"", session.Alice.Do("show"));
            session.Do(session.Alice, "click Canvas/Vote/OpenProject");

            Assert.True(session.Until(() => session.Ask<string>(session.Bob, nameof(Project)) == "Plaza: "));
            Assert.Contains("Canvas/Feedback/Text  text \"Selected folder is not a valid Project folder\"", session.Alice.Do("show"));
        }
    }
}
