/*
 * Checks the player list and how leadership passes in a two-player session. Alice opens the
 * Players tab, promotes Bob, and Bob kicks her; in the other case the leader exits to the launcher
 * and the other player becomes leader. Each step waits with Until on values read inside each
 * program, and the checks end by requiring Bob to have no exceptions logged.
 */
using Tests.Support;
using Xunit;
using static Tests.Workspace.Workspace;

namespace Tests.Workspace
{
    public class PlayerTests : PlayerTest
    {
        /// <summary>
        /// Prefix of the player rows; an index such as [1] picks the second row.
        /// </summary>
        const string Rows = Menu + "Players/List/Player(Clone)";

        [Fact]
        public void ThePlayerListShowsThePlayersAndTheLeaderPromotesAnotherWhoKicksTheFirst()
        {
            using var session = new Session();
            session.OpenProject("Bridge");
            Assert.Contains("bob/Nameplate/Name  text \"bob\"", session.Do(session.Alice, "click Canvas/MenuButton", "click " + Menu + "Tabs/Players", "show"));

            // Each row reads name, colour, a count of 0, then "leader" for the leader or the
            // promote and kick buttons that the leader sees on the other rows.
            Assert.True(session.Until(() => session.Ask<string>(session.Alice, nameof(PlayerRows))
                == "alice RGBA(1.000, 0.000, 0.000, 1.000) 0 leader, bob RGBA(1.000, 0.900, 0.000, 1.000) 0 promote kick"));
            session.Do(session.Alice, "click " + Rows + "[1]/Promote");
            Assert.True(session.Until(() => session.Ask<bool>(session.Bob, nameof(IsLeader))));
            // After promotion the last row, Bob's, must end in "leader".
            Assert.True(session.Until(() => session.Ask<string>(session.Alice, nameof(PlayerRows)).EndsWith("0 leader")));

            session.Do(session.Bob, "click Canvas/MenuButton", "click " + Menu + "Tabs/Players", "click " + Rows + "[0]/Kick");
            // Being kicked sends Alice back to a state starting with 0.
            Assert.True(session.Until(() => session.Alice.State.StartsWith("0")));
            Assert.True(session.Until(() => !session.Ask<string>(session.Bob, nameof(PlayerRows)).Contains("alice")));
            Assert.Equal("", session.Ask<string>(session.Bob, nameof(Exceptions)));
        }

        [Fact]
        public void TheLeaderLeavesForTheLauncherAndTheOtherPlayerBecomesLeader()
        {
            using var session = new Session();
            session.OpenProject("Bridge");

            // Escape opens the pause page, Exit asks for confirmation, and the popup's first
            // button confirms.
            session.Do(session.Alice, "key Escape", "click " + Pause + "Exit", "click Canvas/Popup/Buttons/Button(Clone)[0]");

            Assert.True(session.Until(() => session.Alice.State.StartsWith("0") && session.Ask<bool>(session.Bob, nameof(IsLeader))));
            Assert.Contains("Canvas/Feedback/Text  text \"You are now the Session Leader\"", session.Bob.Do("show"));
            Assert.Equal("bob", session.Ask<string>(session.Bob, nameof(Users)));
            Assert.Equal("", session.Ask<string>(session.Bob, nameof(Exceptions)));
        }
    }
}
