/// <summary>
/// Base for reversible actions: subclasses define Execute and Undo; sender records the originator.
/// </summary>
public abstract class UndoRedoCommand
{
    public object sender;

    public abstract void Execute();
    public abstract void Undo();

    public UndoRedoCommand(object sender)
    {
        this.sender = sender;
    }
}
