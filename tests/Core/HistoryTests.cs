/*
 * Covers the three undo histories: a command history that hands commands back for the caller to
 * run, the two static managers that run commands themselves, and a value history that keeps a
 * present item between its undo and redo stacks.
 */
using System;
using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Core
{
    public class HistoryTests : PlayerTest
    {
        class Move : UndoRedoCommand
        {
            readonly Transform target;
            readonly Vector3 from, to;

            /// <summary>
            /// The start position is read when the command is built, so a command has to be created
            /// before any earlier move it follows is undone.
            /// </summary>
            public Move(Transform target, Vector3 to) : base(target)
            {
                this.target = target;
                from = target.position;
                this.to = to;
            }

            public override void Execute() { target.position = to; }
            public override void Undo() { target.position = from; }
        }

        /// <summary>
        /// Built on the TransformableObjects command type with no target, so the second static
        /// manager can be run with plain actions.
        /// </summary>
        class Step : TransformableObjects.UndoRedoCommand
        {
            readonly Action execute, undo;

            public Step(Action execute, Action undo) : base(null)
            {
                this.execute = execute;
                this.undo = undo;
            }

            public override void Execute() { execute(); }
            public override void Undo() { undo(); }
        }

        [Fact]
        public void CommandHistoryUndoesAndRedoesMovesAsTheToolsManagerDoes()
        {
            var target = new GameObject("cube").transform;
            var history = new UndoRedoActionClass<UndoRedoCommand>();
            var undone = new List<object>();
            history.UndoHappened += e => undone.Add(e.currentObject);
            foreach (var x in new[] { 1f, 2f })
            {
                // The second move is built after the first has run, so its start point is (1, 0,
                // 0) and undoing it brings the cube back there.
                var move = new Move(target, new Vector3(x, 0, 0));
                move.Execute();
                history.Add(move);
            }

            // Undo only returns the command; the caller runs Undo on it, as the tools manager
            // does.
            history.Undo().Undo();
            Assert.True(target.position == new Vector3(1, 0, 0));
            history.Undo().Undo();
            Assert.True(target.position == Vector3.zero);
            Assert.False(history.CanUndo());
            history.Redo().Execute();
            Assert.True(target.position == new Vector3(1, 0, 0));
            // Two undos raised the event twice and the redo did not raise it, so the count stays
            // at 2.
            Assert.Equal(2, undone.Count);

            history.Add(new Move(target, new Vector3(5, 0, 0)));
            // Adding after an undo drops the redo stack.
            Assert.False(history.CanRedo());
        }

        [Fact]
        public void TheStaticHistoriesUndoAndRedoTheCommandsAddedToThem()
        {
            var target = new GameObject("cube").transform;
            var move = new Move(target, new Vector3(1, 0, 0));
            move.Execute();
            // The static histories are shared by every test, so each is cleared before use.
            UndoRedoManagerS.Clear();
            UndoRedoManagerS.Add(move);
            // Unlike the instance history, the static manager runs the command's Undo itself.
            UndoRedoManagerS.Undo();
            Assert.True(target.position == Vector3.zero);
            UndoRedoManagerS.Redo();
            Assert.True(target.position == new Vector3(1, 0, 0));

            int state = 1;
            TransformableObjects.UndoRedoManagerS.Clear();
            TransformableObjects.UndoRedoManagerS.Add(new Step(() => state = 1, () => state = 0));
            TransformableObjects.UndoRedoManagerS.Undo();
            Assert.Equal(0, state);
            TransformableObjects.UndoRedoManagerS.Redo();
            Assert.Equal(1, state);
        }

        [Fact]
        public void ValueHistoryKeepsAPresentItemBetweenItsStacks()
        {
            var history = new UndoRedoClass<string>();
            history.Add("A");
            history.Add("B");
            history.Add("C");

            // After A, B and C the present item is C, so the first undo makes B present and
            // returns it.
            Assert.Equal("B", history.Undo());
            Assert.Equal("A", history.Undo());
            Assert.False(history.CanUndo());
            Assert.Equal("B", history.Redo());
            history.Add("D");
            Assert.False(history.CanRedo());
            // After redoing to B, adding D pushes B onto the undo stack, so the stack reads from
            // the top as B then A.
            Assert.Equal(new[] { "B", "A" }, history.UndoItems());
        }
    }
}
