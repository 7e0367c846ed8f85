// Test support for transformable objects: the workspace scene's rig and event system, an offline
// session with a stand-in of the user's avatar (its hand view is what the controllers report to
// the network, as the user prefab sets it up), and RelayTransformableObjects spawned through the
// network with a cube for a model. The left hand is switched on, as a headset with two controllers
// has it (the simulator drives the right one only).
using System;
using BeamNetworking;
using Example;
using Tests.VR;
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using Xunit;

namespace Tests.Transformables
{
    public abstract class TransformTest : RigTest, IDisposable
    {
        protected TransformTest()
        {
            Widgets.EventSystem();
            Host.RunFrames(2);
            VRTK_DeviceFinder.GetControllerLeftHand(true).SetActive(true);
            BeamNetwork.OfflineMode = true;
            BeamNetwork.CreateRoom("Room");
            var avatar = BeamNetwork.Instantiate("TestAvatar", Vector3.zero, Quaternion.identity).GetComponent<BeamView>();
            Alias.AddComponent<BeamViewReference>().beamView = avatar;
            VRTK_DeviceFinder.GetControllerLeftHand().AddComponent<BeamViewReference>().beamView = avatar;
        }

        public void Dispose()
        {
            BeamNetwork.OfflineMode = false;
        }

        protected static InteractTransform Select
        {
            get { return Alias.GetComponent<InteractTransform>(); }
        }

        /// <summary>A transformable whose model, a 0.2 m cube, sits at the given point.</summary>
        protected static TransformableObject Spawn(Vector3 position)
        {
            var spawned = BeamNetwork.Instantiate("RelayTransformableObject", position, Quaternion.identity);
            var model = new GameObject("Model", typeof(MeshRenderer));
            // Each its own material name: the transparent twins are kept by name (slip S9, left alone).
            model.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = Guid.NewGuid().ToString() };
            model.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
            model.transform.SetParent(spawned.transform, false);
            Host.RunFrames(2);
            return spawned.GetComponent<TransformableObject>();
        }

        /// <summary>A selected object under a moved workspace, with the tool chosen from its menu.</summary>
        protected static TransformableObject Begin(string tool)
        {
            var workspace = new GameObject("Workspace").transform;
            workspace.position = new Vector3(1, 0, 0);
            var t = Spawn(Hand.position);
            t.transform.SetParent(workspace, true);
            Tap(KeyCode.Mouse0);
            OpenMenu(t);
            Click("Workspace/Menu/" + tool);
            return t;
        }

        protected static void Same(TransformData expected, Transform actual)
        {
            Assert.True(Vector3.Distance(expected.position, actual.position) < 1e-4f, expected.position + " != " + actual.position);
            Assert.True(Quaternion.Angle(expected.rotation, actual.rotation) < 0.01f, expected.rotation + " != " + actual.rotation);
            Assert.True(Vector3.Distance(expected.scale, actual.lossyScale) < 1e-4f, expected.scale + " != " + actual.lossyScale);
        }

        /// <summary>The menu offers undo for the last step made (the only one, unless said); undo puts the object back, redo forth again.</summary>
        protected static void UndoRedo(TransformableObject t, TransformData before, bool earlierSteps = false)
        {
            var after = new TransformData(t.transform);
            var menu = t.GetComponentInChildren<TransformableMenu>();
            OpenMenu(t);
            Assert.True(menu.undoButton.interactable);
            Assert.False(menu.redoButton.interactable);
            Click("Workspace/Menu/Undo");
            Same(before, t.transform);
            Assert.Equal(earlierSteps, menu.undoButton.interactable);
            Click("Workspace/Menu/Redo");
            Same(after, t.transform);
        }

        /// <summary>Moves the player (and so the hands) by the offset, over a few frames.</summary>
        protected static void Walk(Vector3 offset)
        {
            VRTK_DeviceFinder.PlayAreaTransform().position += offset;
            Host.RunFrames(3);
        }

        /// <summary>The focus button focuses the object, which opens its menu (a second press unfocuses).</summary>
        protected static void OpenMenu(TransformableObject t)
        {
            if (t.GetComponent<FocusableObject>().IsFocused())
            {
                Tap(KeyCode.F1);
            }
            Tap(KeyCode.F1);
        }

        protected static void Click(string path)
        {
            Assert.Equal("", InputDevice.Execute("click " + path));
            Host.RunFrames(2);
        }

        /// <summary>Grabs the handle that sits at the offset from the hand with the grip, carries it by the move and lets go.</summary>
        protected static void Drag(Vector3 handle, Vector3 move)
        {
            Walk(handle);
            Press(KeyCode.F);
            Walk(move);
            Release(KeyCode.F);
        }

        protected static void Press(KeyCode key)
        {
            InputState.Press(key);
            Host.RunFrames(2);
        }

        protected static void Release(KeyCode key)
        {
            InputState.Release(key);
            Host.RunFrames(2);
        }
    }
}
