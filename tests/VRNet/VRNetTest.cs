// Test support for VR across the network: two copies of the program, ann's and bob's, each with the
// VR rig, in one room on the relay stand-in, each with its user (tests/Resources/VRNetUser, the
// avatar with its networked head and controllers). Ann's player stands two metres to the right of
// bob's. The static methods at the bottom run inside a copy; they pass values as text and arrays,
// as the copies' engine types differ from this program's.
using System;
using System.Linq;
using BeamNetworking;
using Example;
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using Xunit;

namespace Tests.VRNet
{
    public abstract class VRNetTest : PlayerTest, IDisposable
    {
        readonly RelayServer.Server server = RelayServer.Server.Start(0);
        protected readonly ProgramCopy ann;
        protected readonly ProgramCopy bob;

        protected VRNetTest()
        {
            ann = new ProgramCopy("ann");
            ann.Call(M(nameof(StartProgram)), server.Port, "ann", 2f, true);
            Until(() => ann.Call<int>(M(nameof(Users))) == 1, "ann's user");
            bob = new ProgramCopy("bob");
            bob.Call(M(nameof(StartProgram)), server.Port, "bob", 0f, false);
            Until(() => ann.Call<int>(M(nameof(Users))) == 2 && bob.Call<int>(M(nameof(Users))) == 2, "both users in both programs");
        }

        public void Dispose()
        {
            ann.Dispose();
            bob?.Dispose();
            server.Stop();
        }

        protected static string M(string method)
        {
            return typeof(VRNetTest).FullName + "." + method;
        }

        protected void Until(Func<bool> condition, string what)
        {
            var copies = bob == null ? new[] { ann } : new[] { ann, bob };
            Assert.True(ProgramCopy.RunUntil(condition, 10f, copies), "timed out waiting for " + what);
        }

        protected void Frames(int count)
        {
            ProgramCopy.RunFrames(count, ann, bob);
        }

        /// <summary>Types input device commands to the program, one a frame.</summary>
        protected void Type(ProgramCopy copy, params string[] commands)
        {
            foreach (var command in commands)
            {
                copy.Call(M(nameof(Execute)), command);
                Frames(1);
            }
        }

        protected static bool Near(float[] a, float[] b)
        {
            return a.Length == b.Length && a.Zip(b, (x, y) => Math.Abs(x - y)).All(d => d < 0.01f);
        }

        // Run inside a copy.

        static void StartProgram(int port, string name, float x, bool create)
        {
            VRRig.Build();
            new GameObject("Session").AddComponent<Session>().create = create;
            Host.RunFrames(2);
            VRTK_DeviceFinder.PlayAreaTransform().position = new Vector3(x, 0f, 0f);
            BeamNetwork.NickName = name;
            BeamNetwork.ConnectToMaster("127.0.0.1", port);
        }

        protected static string Problems() { return string.Join("\n", Host.Log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error"))); }
        protected static void Execute(string command) { InputDevice.Execute(command); }
        protected static int Users() { return UnityEngine.Object.FindObjectsOfType<NetworkVRTKAvatar>().Length; }
        protected static float[] Floats(Vector3 v) { return new[] { v.x, v.y, v.z }; }
        protected static float[] HandPosition() { return Floats(VRTK_DeviceFinder.GetControllerRightHand(true).transform.position); }
        protected static int SpawnBox(float x, float y, float z) { return BeamView.Get(BeamNetwork.Instantiate("VRNetBox", new Vector3(x, y, z), Quaternion.identity)).ViewID; }
        protected static bool Exists(int view) { return BeamView.Find(view) != null; }
        protected static bool IsMine(int view) { return BeamView.Find(view).IsMine; }
        protected static float[] Position(int view) { return Floats(BeamView.Find(view).transform.position); }
        protected static void PlaceZone(float x, float y, float z)
        {
            var zone = new GameObject("Zone");
            zone.transform.position = new Vector3(x, y, z);
            var trigger = zone.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = Vector3.one * 0.4f;
            zone.AddComponent<SuperDropZone>();
        }

        /// <summary>The drop zone the box is snapped into, empty when none.</summary>
        protected static string SnappedTo(int view)
        {
            var box = BeamView.Find(view).GetComponent<VRTK_InteractableObject>();
            return box.IsInSnapDropZone() ? box.GetStoredSnapDropZone().name : "";
        }

        /// <summary>The other player's avatar controller here: whether its pointer grabs at the tip (the simulator's setting), is shown, and its touchpad is pressed.</summary>
        protected static string OtherControllerState()
        {
            var controller = OtherController();
            var pointer = controller.GetComponent<VRTK_Pointer>();
            return (pointer.grabToPointerTip ? "tip" : "hand") + (pointer.IsPointerActive() ? " shown" : " hidden")
                + (controller.GetComponent<VRTK_ControllerEvents>().touchpadPressed ? " pressed" : "");
        }

        /// <summary>This player's neck and right hand, or the other player's avatar head and right hand here.</summary>
        protected static float[] HeadAndHand(bool other)
        {
            var head = other ? OtherUser().transform.Find("Head") : VRTK_DeviceFinder.HeadsetTransform().parent;
            var hand = other ? OtherUser().transform.Find("RightHand") : VRTK_DeviceFinder.GetControllerRightHand(true).transform;
            return Floats(head.position).Concat(Floats(hand.position)).Concat(new[] { head.eulerAngles.x, head.eulerAngles.y }).ToArray();
        }

        protected static void DestroyMe(int view) { BeamView.Find(view).GetComponent<DestroyMe>().Destroy(); }

        /// <summary>The user view of the other player, as this program shows it.</summary>
        protected static BeamView OtherUser()
        {
            return UnityEngine.Object.FindObjectsOfType<NetworkVRTKAvatar>().Select(a => a.BeamView).Single(v => !v.IsMine);
        }

        protected static GameObject OtherController()
        {
            return OtherUser().transform.Find("RightHand/Controller").gameObject;
        }

        /// <summary>Which hand holds the box, "Controller of bob" or "RightController"; empty when none does.</summary>
        protected static string Holder(int view)
        {
            var box = BeamView.Find(view).GetComponent<VRTK_InteractableObject>();
            if (!box.IsGrabbed())
            {
                return "";
            }
            var holder = box.transform.parent;
            return holder.name + (holder.IsChildOf(OtherUser().transform) ? " of " + OtherUser().Owner.NickName : "");
        }
    }

    /// <summary>Creates the room (or joins it) once connected, and puts the user in it once joined.</summary>
    public class Session : MonoBehaviourBeamCallbacks
    {
        public bool create;

        public override void OnConnectedToMaster()
        {
            if (create)
            {
                BeamNetwork.CreateRoom("Room", new RoomOptions { MaxPlayers = 4 });
            }
            else
            {
                BeamNetwork.JoinRoom("Room");
            }
        }

        public override void OnJoinedRoom()
        {
            BeamNetwork.Instantiate("VRNetUser", VRTK_DeviceFinder.PlayAreaTransform().position, Quaternion.identity);
        }
    }
}
