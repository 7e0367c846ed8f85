// ButtonsView and UIElementView across two programs in one session on the relay stand-in. Each
// program is a copy with the same canvas: a toolbar (ButtonsView with a scene BeamView) whose Grid
// button shows a panel, and a Share button with a UIElementView that shows another. The static
// methods at the bottom run inside a copy.
using System;
using BeamNetworking;
using Tests.Networking;
using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;
using W = Example.Widgets;

namespace Tests.UIWidgets
{
    /// <summary>
    /// Each test starts a relay server and two program copies, ann and bob, and both copies are in
    /// one room before the test body runs.
    /// </summary>
    public class MirroredUITests : IDisposable
    {
        /// <summary>
        /// Started on port 0; the copies connect to whatever port server.Port then reports.
        /// </summary>
        readonly RelayServer.Server server = RelayServer.Server.Start(0);
        readonly ProgramCopy ann = new ProgramCopy("ann"), bob = new ProgramCopy("bob");

        public MirroredUITests()
        {
            // Ann creates the room and must log joined:1 before bob starts; setup ends once bob
            // logs joined:2 and ann logs that bob entered.
            ann.Call(M(nameof(Join)), server.Port, "ann", true);
            Assert.True(ProgramCopy.RunUntil(() => Has(ann, "joined:1"), 10f, ann));
            bob.Call(M(nameof(Join)), server.Port, "bob", false);
            Assert.True(ProgramCopy.RunUntil(() => Has(bob, "joined:2") && Has(ann, "entered:bob"), 10f, ann, bob));
        }

        public void Dispose()
        {
            // Both copies are disposed before the server they connect through is stopped.
            ann.Dispose();
            bob.Dispose();
            server.Stop();
        }

        /// <summary>
        /// The full name of a static method here, the form Call needs to run it inside a copy.
        /// </summary>
        static string M(string method)
        {
            return typeof(MirroredUITests).FullName + "." + method;
        }

        static bool Has(ProgramCopy copy, string entry)
        {
            return copy.Call<bool>(M(nameof(InLog)), entry);
        }

        /// <summary>
        /// True when the copy's show output contains the line.
        /// </summary>
        static bool Shows(ProgramCopy copy, string line)
        {
            return copy.Call<string>(M(nameof(Do)), "show").Contains(line);
        }

        [Fact]
        public void AButtonClickedUnderButtonsViewIsClickedOnTheOtherProgramOnce()
        {
            ann.Call(M(nameof(Do)), "click Canvas/Toolbar/Grid");
            Assert.True(ProgramCopy.RunUntil(() => Shows(bob, "Canvas/GridPanel/Label"), 10f, ann, bob));
            // Ten more frames pass and both panels must still show; since each click flips the
            // panel, a second relayed click would hide them again.
            ProgramCopy.RunFrames(10, ann, bob);
            Assert.True(Shows(ann, "Canvas/GridPanel/Label"));
            Assert.True(Shows(bob, "Canvas/GridPanel/Label"));
        }

        [Fact]
        public void APointerClickOnAUIElementViewIsReplayedOnTheOtherProgram()
        {
            // The click goes straight to the Share button as a pointer event, not through the
            // input device.
            ann.Call(M(nameof(PointerClick)), "Canvas/Share");
            Assert.True(ProgramCopy.RunUntil(() => Shows(bob, "Canvas/SharePanel/Label"), 10f, ann, bob));
            Assert.True(Shows(ann, "Canvas/SharePanel/Label"));
        }

        // Run inside a copy.

        static void Join(int port, string name, bool create)
        {
            new GameObject("NetLog").AddComponent<NetLog>();
            BeamNetwork.NickName = name;
            // Connects to the relay on this machine and waits for NetLog to record the connection
            // before creating or joining the room.
            BeamNetwork.ConnectToMaster("127.0.0.1", port);
            Host.RunUntil(() => NetLog.Entries.Contains("connected"));
            if (create)
            {
                BeamNetwork.CreateRoom("Review", new RoomOptions { MaxPlayers = 4 });
            }
            else
            {
                BeamNetwork.JoinRoom("Review");
            }
            // The canvas is built only once the copy is in the room.
            Host.RunUntil(() => BeamNetwork.InRoom);
            Build();
        }

        static void Build()
        {
            W.EventSystem();
            var canvas = W.Canvas("Canvas");
            var toolbar = W.Object(canvas, "Toolbar", false);
            toolbar.AddComponent<ButtonsView>();
            // Both copies give the toolbar's BeamView the same ID, 7, so its messages match across
            // programs.
            Inspector.Set(toolbar.GetComponent<BeamView>(), "viewIdField", 7);
            ShowsPanel(W.Button(toolbar.transform, "Grid", "grid"), canvas, "GridPanel");
            var share = W.Button(canvas, "Share", "share");
            share.gameObject.AddComponent<UIElementView>();
            ShowsPanel(share, canvas, "SharePanel");
            toolbar.SetActive(true);
        }

        /// <summary>Wires the button to flip a ToggleTrigger that shows or hides a panel.</summary>
        static void ShowsPanel(UnityEngine.UI.Button button, Transform canvas, string panel)
        {
            // The panel starts hidden; its Label child is the line the tests look for in the show
            // output.
            var shown = W.Object(canvas, panel, false);
            W.Text(shown.transform, "Label", panel);
            var trigger = button.gameObject.AddComponent<ToggleTrigger>();
            Inspector.AddPersistentListener(button.onClick, trigger, nameof(ToggleTrigger.Toggle));
            // The trigger's value change feeds SetActive, so each click flips the panel's
            // visibility.
            Inspector.AddPersistentListener(trigger.onValueChange, shown, nameof(GameObject.SetActive));
        }

        /// <summary>A click from a VR UI pointer, whose pointer IDs are positive.</summary>
        static void PointerClick(string path)
        {
            // Pointer ID 1 is positive, as for a VR UI pointer.
            var data = new PointerEventData(EventSystem.current) { pointerId = 1 };
            ExecuteEvents.Execute(TextScreen.Find(path), data, ExecuteEvents.pointerClickHandler);
        }

        static string Do(string command) { return InputDevice.Execute(command); }
        static bool InLog(string entry) { return NetLog.Entries.Contains(entry); }
    }
}
