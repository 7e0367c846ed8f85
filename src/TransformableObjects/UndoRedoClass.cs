/*
 * Two undo/redo histories. UndoRedoClass keeps a current state between a stack of earlier states
 * and a stack of undone ones. UndoRedoActionClass keeps only two stacks of actions and moves the
 * top action between them. In both, Add clears the redo stack, and Undo or Redo raise their event
 * after the move. Popping an empty stack throws InvalidOperationException, so callers check
 * CanUndo or CanRedo first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace TransformableObjects
{ 
	public class UndoRedoClass<T> 
	{
		private Stack<T> undoStack;
		private Stack<T> redoStack;

		public T currentItem;

		public event UndoRedoEventHandler UndoHappened;
		public event UndoRedoEventHandler RedoHappened;


		public UndoRedoClass ()
		{
			undoStack = new Stack<T>();
			redoStack = new Stack<T>();
		}
		public void Clear(){
			undoStack.Clear ();
			redoStack.Clear ();
			currentItem = default(T);
		}
		public void Add(T item)
		{
			// A null current item, as after construction or Clear, is not pushed, so for reference
			// types the undo history starts with the second state added.
			if(currentItem != null){
				undoStack.Push(currentItem);
			}
			currentItem = item;
			redoStack.Clear();
		}
		public T Undo()
		{
			// Example: after adding A, B and C, the undo stack holds B and A and the current item
			// is C. Undo makes B current and puts C on redo; Redo puts B back and makes C current
			// again.
			redoStack.Push(currentItem);
			currentItem = undoStack.Pop();
			if(UndoHappened != null)
				UndoHappened(new UndoRedoEventArgs { currentObject = currentItem });
			return currentItem;
		}
		public T Redo()
		{
			undoStack.Push(currentItem);
			currentItem = redoStack.Pop();
			if(RedoHappened != null)
				RedoHappened(new UndoRedoEventArgs { currentObject = currentItem });
			return currentItem;
		}
		public bool CanUndo()
		{
			return (undoStack.Count > 0);
		}
		public bool CanRedo()
		{
			return (redoStack.Count > 0);
		}
		/// <summary>
		/// Stack.ToArray returns the newest entry first.
		/// </summary>
		public T[] UndoItems()
		{
			return undoStack.ToArray();
		}
		public T[] RedoItems()
		{
			return redoStack.ToArray();
		}
		public override string ToString()
		{
			return string.Format("Undo:\n{0} \n\n Current:\n{1} \n\n Redo:\n{2}",
				string.Join (",\n", UndoItems ()), 
				currentItem, 
				string.Join (",\n", RedoItems ()) );
		}
	}

	public class UndoRedoActionClass<T> 
	{
		private Stack<T> undoStack;
		private Stack<T> redoStack;

		public event UndoRedoEventHandler UndoHappened;
		public event UndoRedoEventHandler RedoHappened;

		public UndoRedoActionClass ()
		{
			undoStack = new Stack<T>();
			redoStack = new Stack<T>();
		}
		public void Clear(){
			undoStack.Clear ();
			redoStack.Clear ();
		}
		public void Add(T item)
		{
			undoStack.Push(item);
			redoStack.Clear();
		}
		public T Undo()
		{
			// Only moves the newest action and returns it; reversing its effect is left to the
			// caller or the event handlers.
			T item = undoStack.Pop ();
			redoStack.Push(item);
			if(UndoHappened != null)
				UndoHappened(new UndoRedoEventArgs { currentObject = item });
			return item;
		}
		public T Redo()
		{
			T item = redoStack.Pop ();
			undoStack.Push(item);
			if(RedoHappened != null)
				RedoHappened(new UndoRedoEventArgs { currentObject = item });
			return item;
		}
		public bool CanUndo()
		{
			return (undoStack.Count > 0);
		}
		public bool CanRedo()
		{
			return (redoStack.Count > 0);
		}
		public T[] UndoItems()
		{
			return undoStack.ToArray();
		}
		public T[] RedoItems()
		{
			return redoStack.ToArray();
		}
		public override string ToString()
		{
			return "Undo:\n" + string.Join (",\n", UndoItems ()) + " \n\n Redo:\n" + string.Join (",\n", RedoItems ());
		}
	}
}
