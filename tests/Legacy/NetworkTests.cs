// The legacy program across the network, on the legacy server stand-in: alice hosts her scene
// folder and bob joins with his copy of it, from the main menu or having loaded it; each sees the other's avatar; an assembly alice holds
// and moves moves on bob's side in her colour; the drone she pilots moves for bob, and M resets the
// scene; a host who reloads the program leaves the session; a second host is refused once and
// asks no more, so that when the first leaves a new host can be had; a client that cannot connect
// says so and prepares no scene load, and a host whose connection the server resets connects again.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Tests.Support;
using Xunit;

namespace Tests.Legacy
{
    public class NetworkTests : PlayerTest, IDisposable
    {
        readonly LegacyServer.Server server = LegacyServer.Server.Start(0);
        /// <summary>
        /// alice and bob each run in a program copy of their own, created anew for each test
        /// instance.
        /// </summary>
        readonly Legacy.Program alice = new Legacy.Program("alice"), bob = new Legacy.Program("bob");

        /// <summary>
        /// Runs both copies until the condition holds, giving up at the limit of 20, so both sides
        /// keep exchanging messages while the test waits.
        /// </summary>
        bool Until(Func<bool> condition)
        {
            return ProgramCopy.RunUntil(condition, 20, alice.Copy, bob.Copy);
        }

        string Drone(Legacy.Program program)
        {
            string objects = program.Ask<string>(nameof(Legacy.Objects));
            // Objects lists entries ordered by id, so the drone (object 0) comes first. Cutting
            // after the first ")" keeps, for example, "0 Drone (0.00, 1.50, 2.00)".
            return objects.Substring(0, objects.IndexOf(')') + 1);
        }

        /// <summary>Alice hosts Demo, bob joins by the button given; both see the other's avatar, named and in its player's colour.</summary>
        void Join(string bobButton = "StartClient")
        {
            // WriteScene runs inside alice's copy, so the folder lands under that copy's data
            // folder. choose then selects that folder for the host load.
            alice.Do("choose " + alice.Ask<string>(nameof(Legacy.WriteScene), "Demo"));
            alice.Start("alice", server.Port, "LoadHostScene");
            // A player ID above zero shows that alice was accepted. bob starts only after that, so
            // he joins an existing host.
            Assert.True(Until(() => alice.Ask<int>(nameof(Legacy.PlayerID)) > 0));
            bob.Do("choose " + bob.Ask<string>(nameof(Legacy.WriteScene), "Demo"));
            bob.Start("bob", server.Port, bobButton);
            Assert.True(Until(() => bob.Ask<int>(nameof(Legacy.PlayerID)) > 0));
            int alicePlayer = alice.Ask<int>(nameof(Legacy.PlayerID)), bobPlayer = bob.Ask<int>(nameof(Legacy.PlayerID));
            // Each side computes the other's expected colour in its own copy from the other's
            // player ID at full alpha, so both sides must agree on the IDs and the names.
            Assert.True(Until(() => alice.Ask<string>(nameof(Legacy.Avatars)) == "bob " + alice.Ask<string>(nameof(Legacy.PlayerColor), bobPlayer, 1f)
                && bob.Ask<string>(nameof(Legacy.Avatars)) == "alice " + bob.Ask<string>(nameof(Legacy.PlayerColor), alicePlayer, 1f)));
        }

        [Fact]
        public void HostAndClientSeeEachOthersAvatars()
        {
            Join();
            // bob's objects match the scene alice hosts: assembly 1 at x = 1, and the model with
            // its mesh.
            Assert.Contains("1 Assembly (1.00, 0.00, 2.00) movable, 2 Model mesh", bob.Ask<string>(nameof(Legacy.Objects)));
        }

        [Fact]
        public void AClientThatLoadedTheHostsSceneItselfJoins()
        {
            Join("LoadClientScene");
            Assert.Contains("1 Assembly (1.00, 0.00, 2.00) movable, 2 Model mesh", bob.Ask<string>(nameof(Legacy.Objects)));
        }

        [Fact]
        public void AnAssemblyHeldAndMovedByOneMovesOnTheOtherInTheHoldersColour()
        {
            Join();
            // Selecting assembly 1 makes alice its holder; moving it to x = 3 then changes its
            // pose on her side.
            alice.Ask<object>(nameof(Legacy.Select), 1);
            alice.Ask<object>(nameof(Legacy.Move), 1, 3f);
            // The expected tint is alice's colour at half alpha, computed on bob's side.
            string colour = bob.Ask<string>(nameof(Legacy.PlayerColor), alice.Ask<int>(nameof(Legacy.PlayerID)), 0.5f);
            Assert.True(Until(() => bob.Ask<string>(nameof(Legacy.Objects)).Contains("1 Assembly (3.00, 0.00, 2.00), ")
                && bob.Ask<string>(nameof(Legacy.Tint), 1) == colour));
        }

        [Fact]
        public void ThePilotedDroneMovesForTheOtherAndMResetsTheScene()
        {
            Join();
            string start = Drone(bob);
            alice.Do("key I", "hold W");
            Assert.True(Until(() => Drone(bob) != start));
            alice.Do("release W", "key I");
            Assert.True(Until(() => bob.Ask<int>(nameof(Legacy.DroneHolder)) == -1));
            alice.Do("key M");
            Assert.True(Until(() => Drone(alice) == start && Drone(bob) == start));
        }

        [Fact]
        public void AHostWhoReloadsTheProgramLeavesTheSession()
        {
            Join();
            alice.Do("key Escape", "click " + Legacy.Options + "ReloadApplication");
            Assert.True(Until(() => bob.Do("show").Contains("Canvas/PopUp/Text  text \"The Host of this server has disconnected")));
            // No logged line starting with "Exception" shows that the reload left the session
            // without throwing.
            Assert.Empty(alice.Ask<string[]>(nameof(Legacy.Logged), "Exception"));
        }

        [Fact]
        public void ASecondHostIsRefusedOnceAndNotMadeHostWhenTheFirstLeaves()
        {
            using var carol = new Legacy.Program("carol");
            bool All(Func<bool> condition) => ProgramCopy.RunUntil(condition, 20, alice.Copy, bob.Copy, carol.Copy);
            // Seeing the LoadHostScene button stands for being back on the main menu.
            string onMainMenu = Legacy.Main + "LoadHostScene";
            alice.Do("choose " + alice.Ask<string>(nameof(Legacy.WriteScene), "Demo"));
            alice.Start("alice", server.Port, "LoadHostScene");
            Assert.True(Until(() => alice.Ask<int>(nameof(Legacy.PlayerID)) > 0));
            string scene = carol.Ask<string>(nameof(Legacy.WriteScene), "Demo");
            carol.Start("carol", server.Port, "StartClient");
            // carol joins alice as a client before bob tries to host.
            Assert.True(All(() => carol.Ask<int>(nameof(Legacy.PlayerID)) > 0));
            bob.Do("choose " + bob.Ask<string>(nameof(Legacy.WriteScene), "Demo"));
            bob.Start("bob", server.Port, "LoadHostScene");
            // bob asks to host while alice is still host, and the server refuses him with this
            // popup.
            Assert.True(All(() => bob.Do("show").Contains("Canvas/PopUp/Text  text \"The Server you attempted to join already had a Host present")));

            alice.Ask<object>(nameof(Legacy.Stop));
            Assert.True(All(() => carol.Do("show").Contains("Canvas/PopUp/Text  text \"The Host of this server has disconnected")));
            // Once the host has left, both bob and carol return to the main menu.
            Assert.True(All(() => bob.Do("show").Contains(onMainMenu) && carol.Do("show").Contains(onMainMenu)));
            carol.Do("choose " + scene);
            carol.Start("carol", server.Port, "LoadHostScene");
            // carol becoming host is confirmed by a received AssignHost message carrying true.
            Assert.True(All(() => carol.Ask<string[]>(nameof(Legacy.Logged), "Received: ").Any(line => line.Contains("AssignHost|0|true"))));
            // bob sent exactly one message, so after the refusal he never asked again; he also
            // logged no errors.
            Assert.Single(bob.Ask<string[]>(nameof(Legacy.Logged), "Sent: "));
            Assert.Empty(bob.Ask<string[]>(nameof(Legacy.Logged), "Error: "));
        }

        [Fact]
        public void AClientThatCannotConnectSaysSoAndPreparesNoSceneLoad()
        {
            // Opening and then closing a listener on port 0 yields a loopback port with nothing
            // listening on it, so a connection there is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string refused = "Canvas/PopUp/Text  text \"Could not connect to the server";
            alice.Start("alice", port, "StartClient");
            Assert.True(Until(() => alice.Do("show").Contains(refused)));
            // The popup must then clear by itself, and the main menu is not shown afterwards.
            Assert.True(Until(() => !alice.Do("show").Contains(refused)));
            Assert.DoesNotContain(Legacy.Main, alice.Do("show"));
        }

        [Fact]
        public void AHostWhoseConnectionIsResetConnectsAgain()
        {
            // A bare listener takes the place of the server so that the test sees the raw
            // connections alice makes.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            alice.Do("choose " + alice.Ask<string>(nameof(Legacy.WriteScene), "Demo"));
            alice.Start("alice", ((IPEndPoint)listener.LocalEndpoint).Port, "LoadHostScene");
            // This runs twice. Each pass accepts alice's connection, waits for her first bytes,
            // then closes at once with a zero timeout, which resets the connection. The second
            // pass succeeding is what shows she connected again.
            for (int i = 0; i < 2; i++)
            {
                var accepted = listener.AcceptTcpClientAsync();
                Task<int> request = null;
                // The read starts only after the accept completes, and ??= keeps that same read
                // across polls instead of starting a new one each time.
                Assert.True(Until(() => accepted.IsCompleted && (request ??= accepted.Result.GetStream().ReadAsync(new byte[256], 0, 256)).IsCompleted));
                accepted.Result.Client.Close(0);
            }
            listener.Stop();
        }

        public void Dispose()
        {
            // The programs are disposed before the server stops, so each disconnects while the
            // server is still running.
            alice.Dispose();
            bob.Dispose();
            server.Stop();
        }
    }
}
