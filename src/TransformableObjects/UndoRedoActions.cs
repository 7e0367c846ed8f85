/*
 * UndoRedoCommand pairs an Execute with an Undo and records its sender. UndoRedoManager is a
 * component that is created on first access. UndoRedoManagerS is a static front over one shared
 * action history.
 */
using UnityEngine;

namespace TransformableObjects
{
	public abstract class UndoRedoCommand {
		public object sender;
		public abstract void Execute();
		public abstract void Undo();

		public UndoRedoCommand(object sender){
			this.sender = sender;
		}
	}

	public class UndoRedoManager : MonoBehaviour
	{
		private static UndoRedoManager instance = null;
		public static UndoRedoManager Instance
		{
			get { 
				// The first access creates a GameObject that carries the component; the static
				// field makes later calls reuse it.
				if (instance == null) {
					// create GameObject and assign the component
					GameObject myGO = new GameObject("[UndoRedoManager]"); // create GameObject
					instance = myGO.AddComponent<UndoRedoManager>();
				}
				return instance; 
			}
		}
		public virtual void Add(UndoRedoCommand command){
		}
	}

	public static class UndoRedoManagerS
	{
		/// <summary>
		/// This single static history holds every command added through this class.
		/// </summary>
		static UndoRedoActionClass<UndoRedoCommand> history = new UndoRedoActionClass<UndoRedoCommand>();
		static UndoRedoManagerS() 
		{
		}

		public static void Add(UndoRedoCommand command){
			history.Add(command);
		}

		public static void Remove(object sender){
		}
		public static void Remove(UndoRedoCommand command){
		}

		public static void Undo(){
			
			// Moves the newest command onto the redo stack and calls its own Undo method.
			history.Undo().Undo();
		}
		public static void Redo(){
			history.Redo().Execute();
		}
		public static bool CanUndo()
		{
			return history.CanUndo();
		}
		public static bool CanRedo()
		{
			return history.CanRedo();
		}
		public static UndoRedoCommand[] UndoItems()
		{
			return history.UndoItems();
		}
		public static UndoRedoCommand[] RedoItems()
		{
			return history.RedoItems();
		}
		public static void Clear()
		{
			history.Clear();
		}
	}
}
