/*
 * A key combination that fires UnityEvents when exactly its keys are held: OnKeyComboDown once on
 * press, OnKeyCombo at every check while held, and OnKeyComboUp on release. The constructor
 * registers the combo with the KeyComboListener singleton, creating that listener's GameObject
 * first if there is none. The listener then calls CheckPressed with its list of held keys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class KeyCombo
{
    [HideInInspector] public KeyComboListener keyComboListener;
    public List<KeyCode> keys;
    public UnityEvent OnKeyComboDown = new UnityEvent();
    public UnityEvent OnKeyCombo = new UnityEvent();
    public UnityEvent OnKeyComboUp = new UnityEvent();
    public bool pressed = false;
    public bool listening = true;

    public KeyCombo(List<KeyCode> keys = null)
    {
        this.keys = keys;

        if (KeyComboListener.instance == null)
        {
            GameObject g = new GameObject("KeyComboListener");
            // AddComponent runs the listener's Awake immediately, which sets instance before the
            // next line uses it.
            g.AddComponent<KeyComboListener>();
        }

        KeyComboListener.instance.AddKeyCombo(this);
    }

    public void CheckPressed(List<KeyCode> currentlyPressedKeys)
    {
        if (listening)
        {
            if (IsPressed(currentlyPressedKeys))
            {
                if (!pressed)
                {
                    OnKeyComboDown.Invoke();
                    pressed = true;
                }

                OnKeyCombo.Invoke();
            }
            else if (pressed)
            {
                OnKeyComboUp.Invoke();
                pressed = false;
            }
        }
    }

    private bool IsPressed(List<KeyCode> currentlyPressedKeys)
    {
        // The match must be exact: the same count and every key present, in any order. For
        // example, keys {LeftShift, A} do not match while LeftShift, A and B are held, because 3
        // differs from 2.
        if (currentlyPressedKeys.Count == keys.Count)
        {
            foreach (KeyCode key in keys)
            {
                if (!currentlyPressedKeys.Contains(key))
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Unregisters from the listener and stops reacting even if some caller still holds this combo.
    /// </summary>
    public void Quit()
    {
        keyComboListener.RemoveKeyCombo(this);
        listening = false;
    }
}
