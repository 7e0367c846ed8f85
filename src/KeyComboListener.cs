/*
 * Keeps a list of currently held keys and hands it to every registered KeyCombo. Key presses come
 * from OnGUI key events, which add or remove the event's keyCode; the two Shift keys are also
 * polled through Input in Update. The first instance to run Awake becomes the static instance that
 * the KeyCombo constructor registers with.
 */
using System.Collections.Generic;
using UnityEngine;

public class KeyComboListener : MonoBehaviour
{
    public static KeyComboListener instance;
    public bool listenOnEnable = true;
    KeyCode[] modifierKeys = new KeyCode[]
    {
        KeyCode.LeftShift,
        KeyCode.RightShift
    };
    [SerializeField] List<KeyCombo> keyCombos;
    List<KeyCode> currentlyPressedKeys = new List<KeyCode>();

    public virtual void AddKeyCombo(KeyCombo keyCombo)
    {
        keyCombos.AddListValue(keyCombo, true);
        keyCombo.keyComboListener = this;

        // Combos added while listenOnEnable is set are switched on even if they were not listening
        // before.
        if (listenOnEnable)
        {
            keyCombo.listening = true;
        }
    }

    public virtual void RemoveKeyCombo(KeyCombo keyCombo)
    {
        keyCombo.keyComboListener = null;
        keyCombos.Remove(keyCombo);
    }

    protected virtual void Awake()
    {
        // Later instances keep running but are not registered as the singleton.
        if (instance == null)
        {
            instance = this;
        }
    }

    protected virtual void OnEnable() 
    {
        if (listenOnEnable) 
        {
            foreach (KeyCombo keyCombo in keyCombos)
            {
                keyCombo.listening = true;
            }
        }
    }

    protected virtual void OnGUI()
    {
        // Combos are checked only when a key event arrives, so OnKeyCombo fires once per key
        // event, not once per frame.
        if (Event.current.isKey)
        {
            // Key events with no keyCode leave the list unchanged but still trigger the check
            // below.
            if (Event.current.keyCode != KeyCode.None)
            {
                if (Event.current.type == EventType.KeyDown)
                {
                    currentlyPressedKeys.AddListValue(Event.current.keyCode, true);
                }
                else if (Event.current.type == EventType.KeyUp)
                {
                    currentlyPressedKeys.Remove(Event.current.keyCode);
                }
            }

            // Iterates over a copy because a combo's event handlers may call Quit, which removes
            // it from keyCombos.
            foreach (KeyCombo keyCombo in new List<KeyCombo>(keyCombos))
            {
                // Combos that reached the list without AddKeyCombo, such as serialized ones, get
                // their listener reference here so that Quit works.
                if (keyCombo.keyComboListener == null)
                {
                    keyCombo.keyComboListener = this;
                }
                keyCombo.CheckPressed(currentlyPressedKeys);
            }
        }
    }

    protected virtual void Update() 
    {
        // Shift changes only update the list; combos see them at the next key event in OnGUI.
        foreach (KeyCode modifierKey in modifierKeys)
        {
            if (Input.GetKeyDown(modifierKey))
            {
                currentlyPressedKeys.AddListValue(modifierKey, true);
            }
            else if (Input.GetKeyUp(modifierKey)) 
            {
                currentlyPressedKeys.Remove(modifierKey);
            }
        }
    }
}
