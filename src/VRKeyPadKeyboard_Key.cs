/*
 * Turns a button click into onKeyPressed carrying this key's KeyCode, taking the KeyCode from the
 * label text when none is set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VRKeyPadKeyboard_Key : MonoBehaviour
{
    public KeyCode key;
    public Button button;

    public KeyCode Key
    {
        get
        {
            if (key == KeyCode.None)
            {
                // The trimmed label must spell a KeyCode name, such as Keypad7; a failed parse
                // leaves None, so the parse is tried again on every read.
                System.Enum.TryParse<KeyCode>(GetComponentInChildren<TextMeshProUGUI>().text.Trim(), out key);
            }
            return key;
        }
        set
        {
            key = value;
        }
    }

    public UnityEventKeycode onKeyPressed;

    private void OnEnable()
    {
        if(button == null)
        {
            button = GetComponentInChildren<Button>();
        }
        button.onClick.AddListener(OnButtonPressed);
    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(OnButtonPressed);
    }

    public void OnButtonPressed()
    {
        if(onKeyPressed != null)
        {
            onKeyPressed.Invoke(Key);
        }
    }
}
