/*
 * History of performed actions with no separate present item: the top of undoStack is the latest
 * action. Undo moves that action onto redoStack and Redo moves it back, each returning it and
 * raising an event with it; reverting or repeating the action is left to the caller or the event
 * subscribers.
 */
using System.Collections;
using System.Collections.Generic;

public class UndoRedoActionClass<T>
{
    Stack<T> undoStack;
    Stack<T> redoStack;
    public event UndoRedoEventHandler UndoHappened;
    public event UndoRedoEventHandler RedoHappened;

    public UndoRedoActionClass()
    {
        undoStack = new Stack<T>();
        redoStack = new Stack<T>();
    }

    public void Clear()
    {
        undoStack.Clear();
        redoStack.Clear();
    }
    public void Add(T item)
    {
        undoStack.Push(item);
        redoStack.Clear();
    }

    public T Undo()
    {
        // Pop throws on an empty stack, so check CanUndo first; Redo needs CanRedo.
        var currentItem = undoStack.Pop();
        redoStack.Push(currentItem);
        UndoHappened?.Invoke(new UndoRedoEventArgs { currentObject = currentItem });
        return currentItem;
    }
    public T Redo()
    {
        var currentItem = redoStack.Pop();
        undoStack.Push(currentItem);

        RedoHappened?.Invoke(new UndoRedoEventArgs { currentObject = currentItem });
        return currentItem;
    }

    public bool CanUndo()
    {
        return undoStack.Count > 0;
    }
    public bool CanRedo()
    {
        return redoStack.Count > 0;
    }

    public T[] UndoItems()
    {
        // ToArray lists items from the top of the stack, most recent first.
        return undoStack.ToArray();
    }
    public T[] RedoItems()
    {
        return redoStack.ToArray();
    }

    public override string ToString()
    {
        return "Undo:\n" + string.Join<T>(",\n", UndoItems()) + " \n\n Redo:\n" + string.Join<T>(",\n", RedoItems());
    }
}
