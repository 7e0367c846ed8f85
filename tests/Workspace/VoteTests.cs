/*
 * Checks with two connected programs that the leader's change of project goes to a vote before it
 * opens anywhere. Alice starts the change from the pause menu. A first vote is declined, which
 * shows on her player list, and her cancel removes the vote from Bob's screen. A second vote,
 * accepted with Bob's own copy of Plaza, enables her Open project button. Opening then switches
 * Bob to Plaza, and a model Alice adds shows in his scene.
 */
using Tests.Support;
using Xunit;
using static Tests.Workspace.Workspace;

namespace Tests.Workspace
{
    public class VoteTests : PlayerTest
    {
        const string Vote = "Canvas/Vote/";

        [Fact]
        public void TheLeadersChangeOfProjectGoesToAVoteThatOpensItOnEveryPlayerOnceAllAccept()
        {
            using var session = new Session();
            session.OpenProject("Bridge", "deck");
            string plaza = WriteProject("Plaza", "gate");

            session.Do(session.Alice, "key Escape", "click " + Pause + "ChangeProject", "choose " + plaza, "click " + Select + "Open");
            Assert.True(session.Until(() => session.Bob.Do("show").Contains(Vote + "Message  text \"Opening Plaza\"")));
            Assert.Contains(Vote + "OpenProject  button \"Open project\" disabled", session.Alice.Do("show"));
            session.Do(session.Bob, "click " + Vote + "Decline");
            Assert.True(session.Until(() => session.Alice.Do("show").Contains(Vote + "List/Player(Clone)/Status  text \"Declined\"")));
            session.Do(session.Alice, "click " + Vote + "Cancel");
            Assert.True(session.Until(() => !session.Bob.Do("show").Contains(Vote)));

            session.Do(session.Alice, "click " + Pause + "ChangeProject", "choose " + plaza, "click " + Select + "Open");
            Assert.True(session.Until(() => session.Bob.Do("show").Contains(Vote + "Accept")));
            // Each WriteProject call makes a new folder, so Bob picks his own copy of Plaza while
            // he accepts.
            session.Do(session.Bob, "click " + Vote + "Accept", "choose " + WriteProject("Plaza", "gate"), "click Canvas/Popup/Buttons/Button(Clone)[0]");
            // The line break right after the label rules out the disabled suffix, so this waits
            // until the button is enabled.
            Assert.True(session.Until(() => session.Alice.Do("show").Contains(Vote + "OpenProject  button \"Open project\"\n")));
            session.Do(session.Alice, "click " + Vote + "OpenProject");

            Assert.True(session.Until(() => !session.Alice.Do("show").Contains(Vote) && session.Ask<string>(session.Bob, nameof(Project)) == "Plaza: gate"));
            session.Do(session.Alice, "click Canvas/MenuButton", "click " + Menu + "Tabs/Models", "click " + Menu + "Models/List/Model(Clone)");
            Assert.True(session.Until(() => session.Ask<string>(session.Bob, nameof(SceneObjects)) == ": gate Model in Transformable, Transformable Transformable"));
            // Bob already chose his copy during the vote, so no locate page opens for him.
            Assert.DoesNotContain("Canvas/Locate", session.Bob.Do("show"));
        }
    }
}
