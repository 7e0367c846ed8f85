/*
 * Lazy singleton: reading Instance with no live instance creates a GameObject named
 * [UndoRedoManager] and adds this component to it.
 */
using UnityEngine;
public class UndoRedoManager : MonoBehaviour
{
    static UndoRedoManager instance;
    public static UndoRedoManager Instance
    {
        get
        {
            if(instance == null)
            {
                var go = new GameObject("[UndoRedoManager]");

                instance = go.AddComponent<UndoRedoManager>();
            }

            return instance;
        }
    }
    public virtual void Add(UndoRedoCommand command)
    {

    }
}
