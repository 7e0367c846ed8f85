/// <summary>
/// Static, app-wide command history backed by one UndoRedoActionClass&lt;UndoRedoCommand&gt; built
/// in the static constructor. Undo and Redo move a command between its stacks and call its Undo or
/// Execute, and they throw when CanUndo or CanRedo is false.
/// </summary>
public static class UndoRedoManagerS
{
    static UndoRedoActionClass<UndoRedoCommand> history;

    static UndoRedoManagerS()
    {
        history = new UndoRedoActionClass<UndoRedoCommand>();
    }

    public static void Add(UndoRedoCommand command)
    {
        history.Add(command);
    }
    public static void Remove(object sender)
    {

    }
    public static void Remove(UndoRedoCommand command)
    {

    }

    public static void Undo()
    {
        history.Undo().Undo();
    }
    public static void Redo()
    {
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
