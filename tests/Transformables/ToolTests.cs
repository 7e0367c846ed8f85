/*
 * Each test starts from Begin, which selects an object under a site at x = 1 and picks a tool from
 * its menu. Drag then walks the hand to a handle at an offset, grips it with F, walks by the move
 * and lets go. The result is checked against the expected transform with Same. Most tests then use
 * UndoRedo to check that the menu takes that drag back and forth as one step.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Transformables
{
    /// <summary>Each tool, chosen from the object's menu, moves the object by a handle; the move is one step that the menu's undo and redo take back and forth.</summary>
    public class ToolTests : TransformTest
    {
        /// <summary>
        /// The handle offset used by most tools: 0.4 m to the right of the object, which starts at
        /// the hand.
        /// </summary>
        static readonly Vector3 Right = new Vector3(0.4f, 0, 0);

        [Theory]
        [InlineData("Translate")]
        [InlineData("Standard")]
        [InlineData("Toolset")]
        public void TheMovingToolsCarryTheObjectAsTheHandleGoes(string tool)
        {
            var t = Begin(tool);
            var before = new TransformData(t.transform);
            Drag(Right, new Vector3(0, 0.2f, 0.1f));
            // The position follows the hand's move exactly, while rotation and lossy scale stay as
            // they were.
            Same(new TransformData(before.position + new Vector3(0, 0.2f, 0.1f), before.rotation, before.scale), t.transform);
            UndoRedo(t, before);
        }

        [Fact]
        public void TheRotateToolTurnsTheObjectAsTheHandleGoesRoundIt()
        {
            var t = Begin("Rotate");
            var before = new TransformData(t.transform);
            Drag(Right, new Vector3(0, 0, 0.4f));
            // The handle goes from (0.4, 0, 0) to (0.4, 0, 0.4) around the centre, a 45° sweep
            // from +x toward +z. In Unity's left-handed, Y-up frame that is a yaw of -45.
            Same(new TransformData(before.position, Quaternion.Euler(0, -45, 0), before.scale), t.transform);
            UndoRedo(t, before);
        }

        [Fact]
        public void TheScaleToolStretchesOneAxisByItsHandleAndAllByTheCentre()
        {
            var t = Begin("Scale");
            // The right handle is pulled 0.3 m further out, so only x grows.
            Drag(Right, new Vector3(0.3f, 0, 0));
            Assert.True(t.transform.localScale.x > 1.2f, t.transform.localScale.ToString());
            Assert.Equal(1f, t.transform.localScale.y);
            Assert.Equal(1f, t.transform.localScale.z);

            var before = new TransformData(t.transform);
            // Walking 0.7 m left cancels the 0.4 m and 0.3 m taken to the right, bringing the hand
            // back over the object. The handle 0.4 m above is then lifted 0.1 m, which scales
            // every axis.
            Walk(new Vector3(-0.7f, 0, 0));
            Drag(new Vector3(0, 0.4f, 0), new Vector3(0, 0.1f, 0));
            var grown = t.transform.localScale;
            Assert.True(grown.x > before.scale.x && grown.y > 1.2f && grown.y == grown.z, grown.ToString());
            // Two steps are on the undo stack, so undo stays available after the centre drag is
            // undone.
            UndoRedo(t, before, true);
        }

        [Fact]
        public void TheCentrePushedInShrinksATurnedObjectAlikeOnEveryAxis()
        {
            var t = Begin("Scale");
            // The turn sets the object's x and z axes off the world axes, yet the pushed-in centre
            // must still shrink all three alike.
            t.transform.rotation = Quaternion.Euler(0, 45, 0);
            Drag(new Vector3(0, 0.4f, 0), new Vector3(0, -0.1f, 0));
            var shrunk = t.transform.localScale;
            Assert.True(shrunk.x < 0.9f && Mathf.Abs(shrunk.x - shrunk.y) < 1e-4f && Mathf.Abs(shrunk.x - shrunk.z) < 1e-4f, shrunk.ToString());
        }

        [Fact]
        public void TheOriginToolMovesThePivotAndLeavesTheModelWhereItIs()
        {
            var t = Begin("Origin");
            var before = new TransformData(t.transform);
            var model = t.transform.Find("Model");
            var modelAt = model.position;
            Drag(Right, new Vector3(0, 0.2f, 0));
            // The pivot moves with the drag while the model's world position holds, so the model's
            // local offset shifts the other way.
            Same(new TransformData(before.position + new Vector3(0, 0.2f, 0), before.rotation, before.scale), t.transform);
            Assert.Equal(modelAt, model.position);
            UndoRedo(t, before);
            Assert.Equal(modelAt, model.position);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheVoodooDollMovesTheObjectAsTheDollIsMovedAsOneStep(bool savedConnected)
        {
            // Sets the doll's connected field before selection, so both saved states are covered.
            var t = Begin("Voodoo", spawned => Inspector.Set(spawned.GetComponentInChildren<VoodooDoll>(true), "connected", savedConnected));
            var before = new TransformData(t.transform);
            // The doll is gripped 0.1 m right of and 0.5 m above the hand; carrying it 0.2 m
            // forward must move the object the same 0.2 m.
            Drag(new Vector3(0.1f, 0.5f, 0), new Vector3(0, 0, 0.2f));
            Assert.True(Vector3.Distance(before.position + new Vector3(0, 0, 0.2f), t.transform.position) < 1e-4f, t.transform.position.ToString());
            UndoRedo(t, before);
        }

        [Fact]
        public void AToolsManagerEnabledOnASelectedObjectKeepsItsMovesForUndo()
        {
            TransformToolsManager tools = null;
            // The manager is disabled before selection and enabled after it, yet its drag must
            // still reach the undo stack.
            var t = Begin("Standard", spawned => (tools = spawned.GetComponentInChildren<TransformToolsManager>()).enabled = false);
            tools.enabled = true;
            var before = new TransformData(t.transform);
            Drag(Right, new Vector3(0, 0.2f, 0.1f));
            UndoRedo(t, before);
        }
    
        [Fact]
        public void ReleasingTheObjectWhileAHandleIsHeldLetsGoOfBoth()
        {
            var t = Begin("Translate");
            Walk(Right);
            // F holds the handle while Mouse0 releases the object; letting go of F afterwards must
            // not log an exception.
            Press(KeyCode.F);
            Tap(KeyCode.Mouse0);
            Release(KeyCode.F);
            Assert.False(t.IsSelected());
            Assert.Null(Select.GetSelectedObject());
            Assert.DoesNotContain(Host.Log, line => line.Contains("Exception"));
        }
    }
}
