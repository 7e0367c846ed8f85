// Test support for VR across the network: the workspace in two programs on the relay stand-in
// (Workspace.Session: alice leads, bob joins), each with its user from the user prefab, the avatar
// with its networked head and controllers. The static methods at the bottom run inside a copy;
// they pass values as text and arrays, as the copies' engine types differ from this program's.
using System;
using System.Linq;
using BeamNetworking;
using Tests.Launcher;
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using Xunit;
using WorkspaceSession = Tests.Workspace.Workspace.Session;

namespace Tests.VRNet
{
    public abstract class VRNetTest : PlayerTest, IDisposable
    {
        readonly WorkspaceSession session = new WorkspaceSession();
        protected readonly LauncherProgram alice, bob;

        protected VRNetTest()
        {
            alice = session.Alice;
            bob = session.Bob;
            Until(() => Ask<int>(alice, nameof(Users)) == 2 && Ask<int>(bob, nameof(Users)) == 2, "both users in both programs");
        }

        public void Dispose()
        {
            session.Dispose();
        }

        protected static T Ask<T>(LauncherProgram program, string method, params object[] args)
        {
            return program.Copy.Call<T>(typeof(VRNetTest).FullName + "." + method, args);
        }

        protected void Until(Func<bool> condition, string what)
        {
            Assert.True(session.Until(condition), "timed out waiting for " + what);
        }

        protected void Frames(int count)
        {
            ProgramCopy.RunFrames(count, alice.Copy, bob.Copy);
        }

        /// <summary>Types input device commands to the program, a frame after each.</summary>
        protected void Type(LauncherProgram program, params string[] commands)
        {
            session.Do(program, commands);
        }

        protected static bool Near(float[] a, float[] b)
        {
            return a.Length == b.Length && a.Zip(b, (x, y) => Math.Abs(x - y)).All(d => d < 0.01f);
        }

        protected string Problems()
        {
            return Ask<string>(alice, nameof(Logged)) + Ask<string>(bob, nameof(Logged));
        }

        // Run inside a copy.

        protected static string Logged() { return string.Join("\n", Host.Log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error"))); }
        protected static int Users() { return UnityEngine.Object.FindObjectsOfType<NetworkVRTKAvatar>().Length; }
        protected static float[] Floats(Vector3 v) { return new[] { v.x, v.y, v.z }; }
        protected static float[] HandPosition() { return Floats(VRTK_DeviceFinder.GetControllerRightHand(true).transform.position); }
        protected static int SpawnBox(float x, float y, float z) { return BeamView.Get(BeamNetwork.Instantiate("VRNetBox", new Vector3(x, y, z), Quaternion.identity)).ViewID; }
        protected static bool Exists(int view) { return BeamView.Find(view) != null; }
        protected static bool IsMine(int view) { return BeamView.Find(view).IsMine; }
        protected static bool Touched(int view) { return BeamView.Find(view).GetComponent<VRTK.VRTK_InteractableObject>().GetTouchingObjects().Count > 0; }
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

        protected static bool OverZone(int view) { return GameObject.Find("Zone").GetComponent<SuperDropZone>().IsObjectHovering(BeamView.Find(view).gameObject); }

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
}
