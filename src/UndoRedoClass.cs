/*
 * Value history with a present item: currentItem is the present, undoStack holds earlier items and
 * redoStack later ones. After Add(A), Add(B), Add(C), Undo makes B current with C on redo; a
 * following Add(D) pushes B, makes D current and discards C.
 */
using System.Collections.Generic;

public delegate void UndoRedoEventHandler(UndoRedoEventArgs args);
public class UndoRedoEventArgs
{
    public object currentObject;
}
public class UndoRedoClass<T>
{
    Stack<T> undoStack;
    Stack<T> redoStack;
    public event UndoRedoEventHandler UndoHappened;
    public event UndoRedoEventHandler RedoHappened;

    public T currentItem;

    public UndoRedoClass()
    {
        undoStack = new Stack<T>();
        redoStack = new Stack<T>();
    }

    public void Clear()
    {
        undoStack.Clear();
        redoStack.Clear();
        currentItem = default(T);
    }
    public void Add(T item)
    {
        // Null is never pushed, so the first Add after Clear leaves undo empty; for value types
        // the check always passes and the default value is pushed.
        if (currentItem != null)
        {
            undoStack.Push(currentItem);
        }

        currentItem = item;

        redoStack.Clear();
    }

    public T Undo()
    {
        // Pop throws on an empty stack, so call this only when CanUndo is true; Redo likewise
        // needs CanRedo.
        redoStack.Push(currentItem);

        currentItem = undoStack.Pop();

        UndoHappened?.Invoke(new UndoRedoEventArgs { currentObject = currentItem });
        return currentItem;
    }
    public T Redo()
    {
        undoStack.Push(currentItem);

        currentItem = redoStack.Pop();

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
        return undoStack.ToArray();
    }
    public T[] RedoItems()
    {
        return redoStack.ToArray();
    }

    public override string ToString()
    {
        return string.Format("Undo:\n{0} \n\n Current:\n{1} \n\n Redo:\n{2}", 
            string.Join<T>(",\n", UndoItems()), 
            currentItem, 
            string.Join<T>(",\n", RedoItems()));
    }
}
