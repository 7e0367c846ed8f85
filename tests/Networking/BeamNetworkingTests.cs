// The BeamNetworking client against the relay server stand-in on loopback. Each client is a copy
// of the program (BeamNetwork is static); the static methods at the bottom run inside a copy and
// drive its BeamNetwork, BeamView and callbacks, and NetLog records what reaches it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BeamNetworking;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Networking
{
    public class BeamNetworkingTests : PlayerTest, IDisposable
    {
        /// <summary>
        /// Started with 0; the port it then reports through Port is the one every client, and the
        /// relay in the clock test, connects to.
        /// </summary>
        readonly RelayServer.Server server = RelayServer.Server.Start(0);
        /// <summary>
        /// Every copy a test makes goes in here, so Until runs its frames while waiting and Dispose
        /// unloads it. A copy left out of this list would not advance.
        /// </summary>
        readonly List<ProgramCopy> copies = new List<ProgramCopy>();

        /// <summary>
        /// All copies are disposed before the server is stopped.
        /// </summary>
        public void Dispose()
        {
            foreach (var copy in copies)
            {
                copy.Dispose();
            }
            server.Stop();
        }

        /// <summary>
        /// Builds the "Namespace.Class.Method" name that ProgramCopy.Call resolves inside a copy.
        /// For example, M("InLog") gives "Tests.Networking.BeamNetworkingTests.InLog".
        /// </summary>
        static string M(string method)
        {
            return typeof(BeamNetworkingTests).FullName + "." + method;
        }

        /// <summary>
        /// Runs frames of this program and of every copy made so far, for up to 10 s, until the
        /// condition holds. Otherwise the assertion fails with the given text.
        /// </summary>
        void Until(Func<bool> condition, string what)
        {
            Assert.True(ProgramCopy.RunUntil(condition, 10f, copies.ToArray()), "timed out waiting for " + what);
        }

        /// <summary>
        /// Matches a whole entry of the copy's NetLog exactly, not a prefix.
        /// </summary>
        static bool Has(ProgramCopy copy, string entry)
        {
            return copy.Call<bool>(M(nameof(InLog)), entry);
        }

        void Sees(ProgramCopy copy, string entry)
        {
            // The copy's log text is read when Sees is called. A timeout therefore shows the log
            // as it was before the wait, with the awaited entry after it.
            Until(() => Has(copy, entry), copy.Call<string>(M(nameof(LogText))) + "\n  to contain: " + entry);
        }

        /// <summary>
        /// Each new copy is appended to copies, so copies.Count afterwards is the number of clients
        /// in the test so far.
        /// </summary>
        ProgramCopy Connect(string name)
        {
            var copy = new ProgramCopy(name);
            copies.Add(copy);
            copy.Call(M(nameof(StartClient)), server.Port, name);
            Sees(copy, "connected");
            return copy;
        }

        /// <summary>
        /// Expects actor numbers to follow the order of copies. The first copy creates the room and
        /// should log "joined:1", and the n-th copy should log "joined:n". This holds only if every
        /// earlier copy in the test also came through Joined. Only copies[0] is checked for the
        /// "entered" callback.
        /// </summary>
        ProgramCopy Joined(string name, string room = "Room")
        {
            var copy = Connect(name);
            // The first copy creates the room; each later one joins it by name.
            copy.Call(M(copies.Count == 1 ? nameof(CreateRoom) : nameof(JoinRoom)), room);
            Sees(copy, "joined:" + copies.Count);
            if (copies.Count > 1)
            {
                Sees(copies[0], "entered:" + name);
            }
            return copy;
        }

        [Fact]
        public void ClientsConnectSeeARoomListedAndJoinIt()
        {
            var a = Connect("ann");
            var b = Connect("bob");
            // Before any room exists, the list callback logs "rooms:" with nothing after the
            // colon.
            Sees(b, "rooms:");

            a.Call(M(nameof(CreateRoom)), "Design review");
            Sees(a, "created");
            Sees(a, "joined:1");
            Sees(b, "rooms:Design review");

            b.Call(M(nameof(JoinRoom)), "Design review");
            Sees(b, "joined:2");
            Sees(a, "entered:bob");
            // Players joins ActorNumber:NickName pairs in PlayerList order, so ann is 1 and bob is
            // 2.
            Assert.Equal("1:ann,2:bob", b.Call<string>(M(nameof(Players))));
        }

        [Fact]
        public void AClientStaysConnectedToAServerWhoseClockRunsBehindItsOwn()
        {
            // Port 0 lets the OS pick a free loopback port. The client connects to this relay
            // instead of the server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // AcceptTcpClient blocks, so it runs on a task while the test thread starts the client
            // it waits for.
            Task.Run(() => RelayWithClockBehind(listener.AcceptTcpClient(), server.Port));
            var copy = new ProgramCopy("ann");
            copies.Add(copy);
            copy.Call(M(nameof(StartClient)), ((IPEndPoint)listener.LocalEndpoint).Port, "ann");
            Sees(copy, "connected");
            // Stopping the listener only ends accepting; the connection it already accepted keeps
            // running in the task.
            listener.Stop();
        }

        /// <summary>
        /// Passes frames between a client and the server, the server's stamped 20 s earlier than its
        /// clock, and each time reply (FetchTime) after the frame that follows it.
        /// </summary>
        static void RelayWithClockBehind(TcpClient client, int serverPort)
        {
            using var toServer = new TcpClient();
            toServer.Connect(IPAddress.Loopback, serverPort);
            // The client-to-server direction is copied unchanged and not awaited; only
            // server-to-client frames are rewritten below.
            client.GetStream().CopyToAsync(toServer.GetStream());
            byte[] timeReply = null;
            try
            {
                while (true)
                {
                    // Reads 9 bytes: two 4-byte ints and the command byte at index 8.
                    var frame = new byte[9];
                    toServer.GetStream().ReadExactly(frame);
                    // The second int is the payload length counted from byte 8. For example, a
                    // length of 5 grows the array to 13 bytes, and 4 more bytes are then read into
                    // index 9 onward.
                    Array.Resize(ref frame, 8 + BitConverter.ToInt32(frame, 4));
                    toServer.GetStream().ReadExactly(frame, 9, frame.Length - 9);
                    // Rewrites the first four bytes in place by the subtraction shown, in
                    // BitConverter's machine byte order, before the frame is forwarded or held.
                    BitConverter.TryWriteBytes(frame.AsSpan(0, 4), BitConverter.ToInt32(frame, 0) - 1000000000 - 20000);
                    // A FetchTime frame is held back and written right after the next other frame.
                    // A second FetchTime arriving before that replaces the held one.
                    if (frame[8] == CommandCode.FetchTime)
                    {
                        timeReply = frame;
                        continue;
                    }
                    client.GetStream().Write(frame);
                    if (timeReply != null)
                    {
                        client.GetStream().Write(timeReply);
                        timeReply = null;
                    }
                }
            }
            catch (Exception)
            {
                // Any read or write failure, such as either side closing, ends the loop and closes
                // the client's side. The using statement closes the server side.
                client.Dispose();
            }
        }

        [Fact]
        public void JoiningAMissingRoomReportsTheServersMessage()
        {
            var a = Connect("ann");
            a.Call(M(nameof(JoinRoom)), "Nowhere");
            // The server's message text is compared word for word.
            Sees(a, "join failed:No session named 'Nowhere' exists.");
        }

        [Fact]
        public void PlayerAndRoomPropertiesReachEveryoneAndNullRemovesAKey()
        {
            var a = Joined("ann");
            var b = Joined("bob");

            // Bob is actor 2, so the property is read back below by actor number 2.
            b.Call(M(nameof(SetPlayerProperty)), "userID", "bob-42");
            a.Call(M(nameof(SetRoomProperty)), "project", "Bridge");
            Sees(a, "player props:bob:userID=bob-42");
            Sees(b, "room props:project=Bridge");
            Assert.Equal("bob-42", a.Call<string>(M(nameof(PlayerProperty)), 2, "userID"));

            // A null value removes the key. The update still reaches bob, with Describe turning
            // the null into an empty value: "project=".
            a.Call(M(nameof(SetRoomProperty)), "project", null);
            Sees(b, "room props:project=");
            Assert.False(b.Call<bool>(M(nameof(RoomHas)), "project"));
        }

        [Fact]
        public void EventsReachTheirReceiversAndTheRoomCacheReachesALateJoiner()
        {
            var a = Joined("ann");
            var b = Joined("bob");
            var c = Joined("cat");

            // Bob, actor 2, is the sender of every event in this block. Targets {3} with Others
            // reaches cat alone, and 300 more such events check that none are lost or reordered.
            b.Call(M(nameof(Raise)), (byte)1, "others", (int)ReceiverGroup.Others, null, (int)EventCaching.DoNotCache);
            b.Call(M(nameof(Raise)), (byte)2, "all", (int)ReceiverGroup.All, null, (int)EventCaching.DoNotCache);
            b.Call(M(nameof(Raise)), (byte)3, "master", (int)ReceiverGroup.MasterClient, null, (int)EventCaching.DoNotCache);
            b.Call(M(nameof(Raise)), (byte)4, "cat", (int)ReceiverGroup.Others, new[] { 3 }, (int)EventCaching.DoNotCache);
            for (int i = 0; i < 300; i++)
            {
                b.Call(M(nameof(Raise)), (byte)5, i, (int)ReceiverGroup.Others, new[] { 3 }, (int)EventCaching.DoNotCache);
            }
            // Waiting for the last of the 300 first lets the earlier, uncached events settle
            // before the exact-order assertions.
            Sees(c, "event 5 from 2:299");
            Sees(a, "event 3 from 2:master");
            Sees(b, "event 2 from 2:all");
            Assert.Equal(Enumerable.Range(0, 300).Select(i => "event 5 from 2:" + i), c.Call<string[]>(M(nameof(Log))).Where(e => e.StartsWith("event 5")));
            // Ann is actor 1 and master, so she gets Others, All and MasterClient but not the
            // event targeted at cat.
            Assert.Equal(new[] { "event 1 from 2:others", "event 2 from 2:all", "event 3 from 2:master" }, a.Call<string[]>(M(nameof(Log))).Where(e => e.StartsWith("event")));
            // Bob gets only his own All event; Others and MasterClient leave the sender out.
            Assert.Equal(new[] { "event 2 from 2:all" }, b.Call<string[]>(M(nameof(Log))).Where(e => e.StartsWith("event")));
            Assert.Equal(new[] { "event 1 from 2:others", "event 2 from 2:all", "event 4 from 2:cat" }, c.Call<string[]>(M(nameof(Log))).Where(e => e.StartsWith("event") && !e.StartsWith("event 5")));

            a.Call(M(nameof(Raise)), (byte)6, new Hashtable { { "n", 1 } }, (int)ReceiverGroup.Others, null, (int)EventCaching.AddToRoomCache);
            a.Call(M(nameof(Raise)), (byte)6, new Hashtable { { "n", 2 } }, (int)ReceiverGroup.Others, null, (int)EventCaching.AddToRoomCache);
            // The remove carries the same content as the first add. After it, only the n=2 event
            // is expected to remain in the room cache.
            a.Call(M(nameof(Raise)), (byte)6, new Hashtable { { "n", 1 } }, (int)ReceiverGroup.Others, null, (int)EventCaching.RemoveFromRoomCache);
            Sees(b, "event 6 from 1:n=2");
            var d = Joined("dan");
            // Dan joins after the cache changes and is expected to receive only the event still
            // cached.
            Sees(d, "event 6 from 1:n=2");
            Assert.DoesNotContain("event 6 from 1:n=1", d.Call<string[]>(M(nameof(Log))));
        }

        [Fact]
        public void InstantiatedObjectsAndTheirMovesReachOthersAndLateJoinersUntilDestroyed()
        {
            var a = Joined("ann");
            var b = Joined("bob");

            int kept = a.Call<int>(M(nameof(Spawn)), "NetProbe", 1f);
            int gone = a.Call<int>(M(nameof(Spawn)), "NetProbe", 2f);
            // The test expects ann's first instantiated view to get ID 1001.
            Assert.Equal(1001, kept);
            // Only the later spawn is awaited, on the expectation that the earlier one has arrived
            // by then.
            Until(() => b.Call<bool>(M(nameof(Exists)), gone), "the objects at bob");
            Assert.Equal(1, b.Call<int>(M(nameof(Owner)), kept));
            Assert.False(b.Call<bool>(M(nameof(IsMine)), kept));

            // Only ann's transform changes here; bob's copy must pick up the move through
            // synchronisation.
            a.Call(M(nameof(Move)), kept, 5f);
            Until(() => b.Call<float>(M(nameof(PositionX)), kept) == 5f, "the move at bob");

            a.Call(M(nameof(Destroy)), gone);
            Until(() => !b.Call<bool>(M(nameof(Exists)), gone), "the destroy at bob");

            var c = Joined("cat");
            // A late joiner must see the moved position 5, not the spawn position 1.
            Until(() => c.Call<bool>(M(nameof(Exists)), kept) && c.Call<float>(M(nameof(PositionX)), kept) == 5f, "the kept object at cat");
            Assert.False(c.Call<bool>(M(nameof(Exists)), gone));
        }

        [Fact]
        public void RpcsRunOnTheirTargetsAndBufferedOnesReachALateJoiner()
        {
            var a = Joined("ann");
            var b = Joined("bob");
            int view = a.Call<int>(M(nameof(Spawn)), "NetProbe", 0f);
            Until(() => b.Call<bool>(M(nameof(Exists)), view), "the object at bob");

            // From ann, All reaches both; Others with 7 reaches bob's Say(int) only; bob's
            // RpcToPlayer to actor 1 reaches ann. The buffered ones also reach cat, who joins
            // later.
            a.Call(M(nameof(Rpc)), view, (int)RpcTarget.All, "to all");
            a.Call(M(nameof(Rpc)), view, (int)RpcTarget.Others, 7);
            b.Call(M(nameof(RpcToPlayer)), view, 1, "to ann");
            a.Call(M(nameof(Rpc)), view, (int)RpcTarget.AllBuffered, "kept for all");
            a.Call(M(nameof(Rpc)), view, (int)RpcTarget.OthersBuffered, "kept for others");
            Sees(b, "said:kept for others");
            Sees(a, "said:to ann");
            Assert.Equal(new[] { "said:to all", "said:kept for all", "said:to ann" }, a.Call<string[]>(M(nameof(Log))).Where(e => e.StartsWith("said")));
            Assert.Equal(new[] { "said:to all", "said number:7", "said:kept for all", "said:kept for others" }, b.Call<string[]>(M(nameof(Log))).Where(e => e.StartsWith("said")));

            var c = Joined("cat");
            Sees(c, "said:kept for others");
            // Cat gets only the two buffered calls, both AllBuffered and OthersBuffered, in the
            // order they were sent.
            Assert.Equal(new[] { "said:kept for all", "said:kept for others" }, c.Call<string[]>(M(nameof(Log))).Where(e => e.StartsWith("said")));
        }

        [Fact]
        public void OwnershipIsTransferredAndGrantedOnRequest()
        {
            var a = Joined("ann");
            var b = Joined("bob");
            var c = Joined("cat");
            int view = a.Call<int>(M(nameof(Spawn)), "NetProbe", 0f);
            Until(() => b.Call<bool>(M(nameof(Exists)), view) && c.Call<bool>(M(nameof(Exists)), view), "the object at bob and cat");

            // Ann hands the view to bob, actor 2, directly.
            a.Call(M(nameof(Transfer)), view, 2);
            Until(() => b.Call<bool>(M(nameof(IsMine)), view), "bob to own the object");
            Until(() => a.Call<int>(M(nameof(Owner)), view) == 2 && c.Call<int>(M(nameof(Owner)), view) == 2, "everyone to see bob as owner");

            // Cat's request is expected to be granted by bob, the current owner.
            c.Call(M(nameof(RequestOwnership)), view);
            Until(() => c.Call<bool>(M(nameof(IsMine)), view), "cat's request to be granted by bob");
            Until(() => a.Call<int>(M(nameof(Owner)), view) == 3 && b.Call<int>(M(nameof(Owner)), view) == 3, "everyone to see cat as owner");
        }

        [Fact]
        public void TheMasterCanBeHandedOnAndPassesToTheLowestWhenTheMasterLeaves()
        {
            var a = Joined("ann");
            var b = Joined("bob");
            var c = Joined("cat");

            // Hands the master role to bob, actor 2.
            a.Call(M(nameof(SetMaster)), 2);
            Sees(c, "master:bob");
            Sees(b, "master:bob");
            Assert.True(b.Call<bool>(M(nameof(IsMasterClient))));

            b.Call(M(nameof(LeaveRoom)));
            Sees(b, "left");
            Sees(c, "player left:bob");
            // After bob leaves, master goes to ann, the lowest remaining actor: 1 rather than 3.
            Sees(c, "master:ann");
            Sees(a, "master:ann");
            Assert.True(a.Call<bool>(M(nameof(IsMasterClient))));
        }

        [Fact]
        public void TheMasterClosesAnotherPlayersConnection()
        {
            var a = Joined("ann");
            var b = Joined("bob");

            // Bob is expected to log "left" and then a disconnect with the cause
            // DisconnectByClientLogic.
            a.Call(M(nameof(CloseConnection)), 2);
            Sees(b, "left");
            Sees(b, "disconnected:DisconnectByClientLogic");
            Sees(a, "player left:bob");
        }

        [Fact]
        public void OfflineModeCreatesALocalRoomAndInstantiatesWithoutAServer()
        {
            var a = new ProgramCopy("offline");
            copies.Add(a);
            a.Call(M(nameof(StartOffline)));
            Sees(a, "joined:1");
            // The offline session's room is expected to be named "MyRoom".
            Assert.Equal("MyRoom", a.Call<string>(M(nameof(RoomName))));

            int view = a.Call<int>(M(nameof(Spawn)), "NetProbe", 0f);
            Assert.True(a.Call<bool>(M(nameof(IsMine)), view));
            a.Call(M(nameof(Rpc)), view, (int)RpcTarget.All, "alone");
            // With All and no server, ann is expected to deliver the event to herself as sender 1.
            a.Call(M(nameof(Raise)), (byte)9, "to me", (int)ReceiverGroup.All, null, (int)EventCaching.AddToRoomCache);
            Assert.Contains("said:alone", a.Call<string[]>(M(nameof(Log))));
            Assert.Contains("event 9 from 1:to me", a.Call<string[]>(M(nameof(Log))));
        }

        [Fact]
        public void NetworkBehaviourStateReachesOtherClientsEvenWhileInactive()
        {
            var a = Joined("ann");
            var b = Joined("bob");
            // SetProbeEnabled looks up a NetProbe on the view, so the "NetState" prefab has to
            // carry one.
            int view = a.Call<int>(M(nameof(Spawn)), "NetState", 0f);
            Until(() => b.Call<bool>(M(nameof(Exists)), view), "the object at bob");

            a.Call(M(nameof(SetProbeEnabled)), view, false);
            Until(() => !b.Call<bool>(M(nameof(ProbeEnabled)), view), "the component to be disabled at bob");

            // While the object is inactive, the later reactivation must still reach bob's copy.
            a.Call(M(nameof(SetActive)), view, false);
            Until(() => !b.Call<bool>(M(nameof(Active)), view), "the object to be deactivated at bob");
            a.Call(M(nameof(SetActive)), view, true);
            Until(() => b.Call<bool>(M(nameof(Active)), view), "the object to be reactivated at bob");
        }

        // Run inside a copy.

        static void StartClient(int port, string name)
        {
            // NetLog is created before connecting so that it is there for the OnConnectedToMaster
            // callback. Every NetLog in one copy writes to the same static Entries.
            new GameObject("NetLog").AddComponent<NetLog>();
            BeamNetwork.NickName = name;
            BeamNetwork.ConnectToMaster("127.0.0.1", port);
        }

        static void StartOffline()
        {
            new GameObject("NetLog").AddComponent<NetLog>();
            new GameObject("Local").AddComponent<LocalSessionStarter>();
        }

        /// <summary>
        /// Exact match against whole entries.
        /// </summary>
        static bool InLog(string entry) { return NetLog.Entries.Contains(entry); }
        static string[] Log() { return NetLog.Entries.ToArray(); }
        static string LogText() { return string.Join("\n", NetLog.Entries); }
        static void CreateRoom(string name) { BeamNetwork.CreateRoom(name, new RoomOptions { MaxPlayers = 15 }); }
        static void JoinRoom(string name) { BeamNetwork.JoinRoom(name); }
        static void LeaveRoom() { BeamNetwork.LeaveRoom(); }
        static string RoomName() { return BeamNetwork.CurrentRoom.Name; }
        static string Players() { return string.Join(",", BeamNetwork.PlayerList.Select(p => p.ActorNumber + ":" + p.NickName)); }
        static bool IsMasterClient() { return BeamNetwork.IsMasterClient; }
        static void SetMaster(int actor) { BeamNetwork.SetMasterClient(BeamNetwork.CurrentRoom.GetPlayer(actor)); }
        static void CloseConnection(int actor) { BeamNetwork.CloseConnection(BeamNetwork.CurrentRoom.GetPlayer(actor)); }
        /// <summary>
        /// A single-key Hashtable; a null value is passed on as it is.
        /// </summary>
        static void SetPlayerProperty(string key, object value) { BeamNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { key, value } }); }
        static void SetRoomProperty(string key, object value) { BeamNetwork.CurrentRoom.SetCustomProperties(new Hashtable { { key, value } }); }
        static object PlayerProperty(int actor, string key) { return BeamNetwork.CurrentRoom.GetPlayer(actor).CustomProperties[key]; }
        static bool RoomHas(string key) { return BeamNetwork.CurrentRoom.CustomProperties.ContainsKey(key); }

        /// <summary>
        /// Receiver group and caching arrive as ints and are cast here, inside the copy, so the
        /// enum values belong to the copy's own types. Every event is sent reliably.
        /// </summary>
        static void Raise(byte code, object content, int receivers, int[] targets, int caching)
        {
            BeamNetwork.RaiseEvent(code, content, new RaiseEventOptions { Receivers = (ReceiverGroup)receivers, TargetActors = targets, CachingOption = (EventCaching)caching }, SendOptions.SendReliable);
        }

        /// <summary>
        /// Returns the ViewID, which every other helper uses to find the object again through
        /// BeamView.Find.
        /// </summary>
        static int Spawn(string prefab, float x) { return BeamView.Get(BeamNetwork.Instantiate(prefab, new Vector3(x, 0, 0), Quaternion.identity)).ViewID; }
        /// <summary>
        /// Find returns null for an unknown ID. The helpers below dereference its result, so they
        /// throw on a missing view.
        /// </summary>
        static bool Exists(int view) { return BeamView.Find(view) != null; }
        static void Destroy(int view) { BeamNetwork.Destroy(BeamView.Find(view).gameObject); }
        static void Move(int view, float x) { BeamView.Find(view).transform.position = new Vector3(x, 0, 0); }
        static float PositionX(int view) { return BeamView.Find(view).transform.position.x; }
        static int Owner(int view) { return BeamView.Find(view).OwnerActorNr; }
        static bool IsMine(int view) { return BeamView.Find(view).IsMine; }
        static void Transfer(int view, int actor) { BeamView.Find(view).TransferOwnership(BeamNetwork.CurrentRoom.GetPlayer(actor)); }
        static void RequestOwnership(int view) { BeamView.Find(view).RequestOwnership(); }
        /// <summary>
        /// A string argument is expected to reach Say(string) and an int to reach Say(int), as the
        /// RPC test asserts.
        /// </summary>
        static void Rpc(int view, int target, object argument) { BeamView.Find(view).RPC("Say", (RpcTarget)target, argument); }
        static void RpcToPlayer(int view, int actor, object argument) { BeamView.Find(view).RPC("Say", BeamNetwork.CurrentRoom.GetPlayer(actor), argument); }
        static void SetActive(int view, bool active) { BeamView.Find(view).gameObject.SetActive(active); }
        /// <summary>
        /// Reads activeSelf, the object's own flag, not activeInHierarchy.
        /// </summary>
        static bool Active(int view) { return BeamView.Find(view).gameObject.activeSelf; }
        static void SetProbeEnabled(int view, bool enabled) { BeamView.Find(view).GetComponent<NetProbe>().enabled = enabled; }
        static bool ProbeEnabled(int view) { return BeamView.Find(view).GetComponent<NetProbe>().enabled; }
    }
}
