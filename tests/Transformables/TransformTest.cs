// Test support for transformable objects: the workspace scene in a local session (its rig, and the
// user whose controller views the hands report to the network), and RelayTransformableObjects
// spawned through the network with a cube for a model. The left hand is switched on, as a headset
// with two controllers has it (the simulator drives the right one only).
using System;
using BeamNetworking;
using Tests.VR;
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;
using Xunit;

namespace Tests.Transformables
{
    public abstract class TransformTest : RigTest
    {
        protected TransformTest() : base(false)
        {
            Workspace.Workspace.StartLocalSession();
            Assert.True(Host.RunUntil(() => Alias.GetComponent<BeamViewReference>() != null));
            VRTK_DeviceFinder.GetControllerLeftHand(true).SetActive(true);
        }

        protected static InteractTransform Select
        {
            get { return Alias.GetComponent<InteractTransform>(); }
        }

        /// <summary>A transformable whose model, a 0.2 m cube, sits at the given point.</summary>
        protected static TransformableObject Spawn(Vector3 position)
        {
            var spawned = BeamNetwork.Instantiate("RelayTransformableObject", position, Quaternion.identity);
            AddModel(spawned);
            Host.RunFrames(2);
            return spawned.GetComponent<TransformableObject>();
        }

        internal static void AddModel(GameObject transformable)
        {
            var model = new GameObject("Model", typeof(MeshRenderer));
            // Each its own material name: the transparent twins are kept by name (slip S9, left alone).
            model.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = Guid.NewGuid().ToString() };
            model.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
            model.transform.SetParent(transformable.transform, false);
        }

        /// <summary>A selected object under a moved parent, with the tool chosen from its menu; the object is prepared, if asked, before it is selected.</summary>
        protected static TransformableObject Begin(string tool, Action<TransformableObject> prepare = null)
        {
            var site = new GameObject("Site").transform;
            site.position = new Vector3(1, 0, 0);
            var t = Spawn(Hand.position);
            t.transform.SetParent(site, true);
            prepare?.Invoke(t);
            Tap(KeyCode.Mouse0);
            OpenMenu(t);
            Click("Site/Menu/" + tool);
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
            Click("Site/Menu/Undo");
            Same(before, t.transform);
            Assert.Equal(earlierSteps, menu.undoButton.interactable);
            Click("Site/Menu/Redo");
            Same(after, t.transform);
        }

        /// <summary>Moves the player (and so the hands) by the offset, over a few frames.</summary>
        protected static void Walk(Vector3 offset)
        {
            Move(offset);
            Host.RunFrames(3);
        }

        /// <summary>Moves the player along the floor and the head (with the hand before it) up or down, as the floor keeps the player on it.</summary>
        internal static void Move(Vector3 offset)
        {
            VRTK_DeviceFinder.PlayAreaTransform().position += new Vector3(offset.x, 0, offset.z);
            VRTK_DeviceFinder.HeadsetTransform().parent.position += new Vector3(0, offset.y, 0);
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
