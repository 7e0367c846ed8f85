/*
 * Runs one shared on-screen keypad that types into whichever TMP input field opened it. Open
 * stores the field and its text and activates the keyboard; enabling gathers the child keys and
 * subscribes to their presses, and disabling unsubscribes. Each press becomes a synthetic key-down
 * event that the field processes; Escape restores the stored text, and both Escape and keypad
 * Enter end the edit. Close clears the selection, deselects the field and deactivates the
 * keyboard. The stored field reference decides whether Open and Close act at all.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using UnityEngine.EventSystems;

public class VRKeyPadKeyboard : MonoBehaviour
{
    /// <summary>
    /// Name of the prefab loaded from a Resources folder when no keyboard exists in the scene.
    /// </summary>
    public static string resourcesPath = "VRKeyPadKeyboard";

    /// <summary>
    /// The single keyboard; Awake sets it and destroys later copies.
    /// </summary>
    public static VRKeyPadKeyboard instance;
    public static VRKeyPadKeyboard Instance
    {
        get
        {
            // Resolves the keyboard lazily: it searches the scene through
            // SharedMethods.FindEvenInactiveComponent first and instantiates the prefab only when
            // that returns nothing, so a scene without a keyboard still gets one on first use.
            if (instance == null)
            {
                instance = SharedMethods.FindEvenInactiveComponent<VRKeyPadKeyboard>();
                if (instance == null)
                {
                    instance = Instantiate(Resources.Load<GameObject>(resourcesPath)).GetComponent<VRKeyPadKeyboard>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Keys whose presses are handled; entries set in the inspector are kept, and GetKeys appends
    /// the active keys found under this object.
    /// </summary>
    public List<VRKeyPadKeyboard_Key> keys = new List<VRKeyPadKeyboard_Key>();
    public RectTransform keyboard;
    /// <summary>
    /// The field being edited, or null when closed; Open and Close compare against it.
    /// </summary>
    public TMP_InputField inputField;
    /// <summary>
    /// Text the field had when opened, put back when Escape is pressed.
    /// </summary>
    private string m_OriginalText = "";

    public bool IsOpen
    {
        get
        {
            // Uses activeSelf, so the keyboard counts as open even while a parent is inactive.
            return gameObject.activeSelf;
        }
    }


    public void Open(TMP_InputField inputField)
    {
        // When VRTKUtilities.IsCurrentSDKSimulator returns true, nothing opens.
        if (VRTKUtilities.IsCurrentSDKSimulator())
        {
            return;
        }
        // Re-selecting the field already being edited keeps the text stored at first opening,
        // rather than capturing the partly typed text again.
        if (inputField == this.inputField)
        {
            return;
        }

        ConfigureControllers(true);
        // Opening for another field while open just retargets the keyboard; the object is already
        // active, so OnEnable does not run again.
        this.inputField = inputField;
        m_OriginalText = inputField.text;
        PlaceKeyboard();
        gameObject.SetActive(true);
    }

    public void Close(TMP_InputField inputField)
    {
        // Only the field being edited may close the keyboard, so a different field ending its edit
        // leaves it open.
        if (this.inputField == inputField)
        {
            Close();
        }
    }

    public void Close()
    {
        // A null field means already closed, so repeated calls do nothing.
        if (inputField != null)
        {
            // If the field is a VRKeyPadKeyboard_InputField2, its deferred deselect then finds
            // nothing selected and ends editing instead of reselecting the field.
            EventSystem.current.SetSelectedGameObject(null);
            inputField.OnDeselect(null);
            ConfigureControllers(false);
            gameObject.SetActive(false);
            // Clearing the field lets a later Open of the same field go through.
            inputField = null;
        };
    }

    void PlaceKeyboard()
    {
    }

    void ConfigureControllers(bool configure)
    {
    }

    protected virtual void Awake()
    {
        // A second keyboard destroys its own object, leaving instance on the first.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    void OnEnable()
    {
        // Keys are gathered on every enable, so keys added under the keyboard since then are
        // picked up; the Contains check keeps each key listed once, so it gets one listener.
        GetKeys();
        Listen(true);
    }


    void OnDisable()
    {
        // Unsubscribing balances the AddListener calls, so presses while closed reach no field.
        Listen(false);
    }

    void GetKeys()
    {
        // Without includeInactive, keys on inactive children are not found.
        VRKeyPadKeyboard_Key[] keysInHierarchy = GetComponentsInChildren<VRKeyPadKeyboard_Key>();
        foreach (var key in keysInHierarchy)
        {
            if (!keys.Contains(key))
            {
                keys.Add(key);
            }
        }
    }

    void Listen(bool listen)
    {
        foreach (var key in keys)
        {
            // Entries for destroyed keys compare equal to null and are skipped.
            if (key != null)
            {
                if (listen)
                {
                    key.onKeyPressed.AddListener(OnKeyPressed);
                }
                else
                {
                    key.onKeyPressed.RemoveListener(OnKeyPressed);
                }
            }
        }
    }

    void OnKeyPressed(KeyCode key)
    {
        switch (key)
        {
            // Escape puts back the opening text without raising onValueChanged, then ends the edit
            // the same way Enter does.
            case KeyCode.Escape:
                inputField.SetTextWithoutNotify(m_OriginalText);
                Submit();
                break;
            case KeyCode.KeypadEnter:
                Submit();
                break;
            // Every other key needs an entry in keyCodeKeyStrings; ProcessKey throws
            // KeyNotFoundException for a missing one.
            default:
                ProcessKey(key);
                break;
        }
    }

    void ProcessKey(KeyCode key)
    {
        // Unity's Event.KeyboardEvent turns the table string, for example "[5]" for Keypad5, into
        // a key-down event that the field processes like a real key press.
        Event inputEvent = Event.KeyboardEvent(keyCodeKeyStrings[key]);
        inputField.ProcessEvent(inputEvent);
        // Redraws the text right away instead of waiting for the field's next update.
        inputField.ForceLabelUpdate();
        inputEvent.Use();
    }

    void Submit()
    {
        // Deactivating the field normally raises its onEndEdit, which VRKeyPadKeyboard_InputField
        // routes to Close.
        inputField.DeactivateInputField();
    }

    /// <summary>
    /// Maps each keypad KeyCode to the string handed to Event.KeyboardEvent. Escape and KeypadEnter
    /// are handled in OnKeyPressed before this table is ever read.
    /// </summary>
    public static Dictionary<KeyCode, string> keyCodeKeyStrings = new Dictionary<KeyCode, string>()
	{
		{ KeyCode.Backspace, "backspace" },
		{ KeyCode.Keypad0, "[0]" },
		{ KeyCode.Keypad1, "[1]" },
		{ KeyCode.Keypad2, "[2]" },
		{ KeyCode.Keypad3, "[3]" },
		{ KeyCode.Keypad4, "[4]" },
		{ KeyCode.Keypad5, "[5]" },
		{ KeyCode.Keypad6, "[6]" },
		{ KeyCode.Keypad7, "[7]" },
		{ KeyCode.Keypad8, "[8]" },
		{ KeyCode.Keypad9, "[9]" },
		{ KeyCode.KeypadPeriod, "[.]" },
		{ KeyCode.KeypadDivide, "[/]" },
		{ KeyCode.KeypadMultiply, "*" },
		{ KeyCode.KeypadMinus, "[-]" },
		{ KeyCode.KeypadPlus, "[+]" },
		{ KeyCode.KeypadEquals, "[=]" },
		{ KeyCode.KeypadEnter, "[enter]" },
		{ KeyCode.Escape, "[esc]" }
	};

    /// <summary>
    /// Builds a KeyDown event from a key string: leading &amp;, ^, % and # add Alt, Control,
    /// Command and Shift, and the rest, lowercased, names the key. For example, "#[5]" gives Shift
    /// with character '5' and KeyCode Keypad5, while a null or empty string gives a bare KeyDown
    /// with no key.
    /// </summary>
    public static Event KeyboardEvent(string key)
    {
        Event returnEvent = new Event();
        returnEvent.type = EventType.KeyDown;

        if (string.IsNullOrEmpty(key))
        {
            return returnEvent;
        }

        int modCount = 0;
        bool readingModifiers;
        // Each pass consumes one modifier sign; the first other character, or the end of the
        // string, stops the loop with modCount at the start of the key name.
        do
        {
            readingModifiers = true;
            // A string made only of modifiers, such as "^#", leaves an empty key name, which
            // reaches the default case and fails Enum.Parse, so keyCode stays None.
            if (modCount >= key.Length)
            {
                readingModifiers = false;
                break;
            }
            switch (key[modCount])
            {
                case '&':
                    returnEvent.modifiers |= EventModifiers.Alt;
                    modCount++;
                    break;
                case '^':
                    returnEvent.modifiers |= EventModifiers.Control;
                    modCount++;
                    break;
                case '%':
                    returnEvent.modifiers |= EventModifiers.Command;
                    modCount++;
                    break;
                case '#':
                    returnEvent.modifiers |= EventModifiers.Shift;
                    modCount++;
                    break;
                default:
                    readingModifiers = false;
                    break;
            }
        }
        while (readingModifiers);

        string keyString = key.Substring(modCount, key.Length - modCount).ToLowerInvariant();

        switch (keyString)
        {
            case "[0]":
                returnEvent.character = '0';
                returnEvent.keyCode = KeyCode.Keypad0;
                break;
            case "[1]":
                returnEvent.character = '1';
                returnEvent.keyCode = KeyCode.Keypad1;
                break;
            case "[2]":
                returnEvent.character = '2';
                returnEvent.keyCode = KeyCode.Keypad2;
                break;
            case "[3]":
                returnEvent.character = '3';
                returnEvent.keyCode = KeyCode.Keypad3;
                break;
            case "[4]":
                returnEvent.character = '4';
                returnEvent.keyCode = KeyCode.Keypad4;
                break;
            case "[5]":
                returnEvent.character = '5';
                returnEvent.keyCode = KeyCode.Keypad5;
                break;
            case "[6]":
                returnEvent.character = '6';
                returnEvent.keyCode = KeyCode.Keypad6;
                break;
            case "[7]":
                returnEvent.character = '7';
                returnEvent.keyCode = KeyCode.Keypad7;
                break;
            case "[8]":
                returnEvent.character = '8';
                returnEvent.keyCode = KeyCode.Keypad8;
                break;
            case "[9]":
                returnEvent.character = '9';
                returnEvent.keyCode = KeyCode.Keypad9;
                break;
            case "[.]":
                returnEvent.character = '.';
                returnEvent.keyCode = KeyCode.KeypadPeriod;
                break;
            case "[/]":
                returnEvent.character = '/';
                returnEvent.keyCode = KeyCode.KeypadDivide;
                break;
            case "[-]":
                returnEvent.character = '-';
                returnEvent.keyCode = KeyCode.KeypadMinus;
                break;
            case "[+]":
                returnEvent.character = '+';
                returnEvent.keyCode = KeyCode.KeypadPlus;
                break;
            case "[=]":
                returnEvent.character = '=';
                returnEvent.keyCode = KeyCode.KeypadEquals;
                break;
            case "[equals]":
                returnEvent.character = '=';
                returnEvent.keyCode = KeyCode.KeypadEquals;
                break;
            case "[enter]":
                returnEvent.character = '\n';
                returnEvent.keyCode = KeyCode.KeypadEnter;
                break;
            // Navigation, editing and function keys carry no character and set FunctionKey.
            case "up":
                returnEvent.keyCode = KeyCode.UpArrow;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "down":
                returnEvent.keyCode = KeyCode.DownArrow;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "left":
                returnEvent.keyCode = KeyCode.LeftArrow;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "right":
                returnEvent.keyCode = KeyCode.RightArrow;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "insert":
                returnEvent.keyCode = KeyCode.Insert;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "home":
                returnEvent.keyCode = KeyCode.Home;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "end":
                returnEvent.keyCode = KeyCode.End;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "pgup":
                returnEvent.keyCode = KeyCode.PageUp;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "page up":
                returnEvent.keyCode = KeyCode.PageUp;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "pgdown":
                returnEvent.keyCode = KeyCode.PageDown;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "page down":
                returnEvent.keyCode = KeyCode.PageDown;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "backspace":
                returnEvent.keyCode = KeyCode.Backspace;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "delete":
                returnEvent.keyCode = KeyCode.Delete;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            // Tab and Escape set only a KeyCode, with neither a character nor FunctionKey.
            case "tab":
                returnEvent.keyCode = KeyCode.Tab;
                break;
            case "f1":
                returnEvent.keyCode = KeyCode.F1;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f2":
                returnEvent.keyCode = KeyCode.F2;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f3":
                returnEvent.keyCode = KeyCode.F3;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f4":
                returnEvent.keyCode = KeyCode.F4;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f5":
                returnEvent.keyCode = KeyCode.F5;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f6":
                returnEvent.keyCode = KeyCode.F6;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f7":
                returnEvent.keyCode = KeyCode.F7;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f8":
                returnEvent.keyCode = KeyCode.F8;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f9":
                returnEvent.keyCode = KeyCode.F9;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f10":
                returnEvent.keyCode = KeyCode.F10;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f11":
                returnEvent.keyCode = KeyCode.F11;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f12":
                returnEvent.keyCode = KeyCode.F12;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f13":
                returnEvent.keyCode = KeyCode.F13;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f14":
                returnEvent.keyCode = KeyCode.F14;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "f15":
                returnEvent.keyCode = KeyCode.F15;
                returnEvent.modifiers |= EventModifiers.FunctionKey;
                break;
            case "[esc]":
                returnEvent.keyCode = KeyCode.Escape;
                break;
            case "return":
                returnEvent.character = '\n';
                returnEvent.keyCode = KeyCode.Return;
                // FunctionKey is cleared so these keys never carry it.
                returnEvent.modifiers &= ~EventModifiers.FunctionKey;
                break;
            case "space":
                returnEvent.keyCode = KeyCode.Space;
                returnEvent.character = ' ';
                returnEvent.modifiers &= ~EventModifiers.FunctionKey;
                break;
            default:
                // Longer names fall back to a case-insensitive KeyCode parse, so "escape" gives
                // KeyCode.Escape; an unknown name throws ArgumentException, which is swallowed and
                // leaves keyCode None.
                if (keyString.Length != 1)
                {
                    try
                    {
                        returnEvent.keyCode = (KeyCode)System.Enum.Parse(typeof(KeyCode), keyString, true);
                    }
                    catch (ArgumentException)
                    { }
                }
                else
                {
                    // A single character becomes both the character and the KeyCode with the same
                    // numeric value, so "a" gives 'a' and KeyCode.A.
                    returnEvent.character = keyString.ToLower()[0];
                    returnEvent.keyCode = (KeyCode)returnEvent.character;
                    // With any modifier the character is dropped, so "^a" is Control plus
                    // KeyCode.A with no text to insert.
                    if (returnEvent.modifiers != EventModifiers.None)
                    {
                        returnEvent.character = '\0';
                    }
                }
                break;
        }
        return returnEvent;
    }

}
