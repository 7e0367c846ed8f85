/*
 * Modal text-input dialog whose answer arrives as a Task<string>. The submit, cancel and close
 * buttons each complete a TaskCompletionSource with themselves; ShowPopup keeps waiting while
 * submit is pressed with a blank field, and returns the typed text on a valid submit or an empty
 * string for cancel or close. Spawn loads the prefab from Resources, awaits the answer and
 * destroys the popup object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Input : MonoBehaviour
{
    public static string resourcesPath = "PopupInput";
    public static GameObject popupPrefab;

    public TextMeshProUGUI titleText, messageText;
    public Image highlightImage;
    public TMP_InputField inputField;
    public Button closeButton, submitButton, cancelButton;

    protected List<Button> buttons = new List<Button>();
    bool poppedUp;
    TaskCompletionSource<Button> tcs;

    #region Static Methods

    public static async Task<string> Spawn(string title, string message, string submitButtonName = null)
    {
        var prefab = Resources.Load<GameObject>(resourcesPath);

        var popupObject = GameObject.Instantiate(prefab);
        var popup = popupObject.GetComponentInChildren<Popup_Input>();
        var result = await popup.ShowPopup(title, message, submitButtonName);
        Destroy(popup.gameObject);

        return result;
    }

    #endregion
    void Awake()
    {
        // Hidden on first activation unless ShowPopup activated it, since poppedUp is set before
        // SetActive(true).
        if (!poppedUp)
        {
            gameObject.SetActive(false);
        }
    }

    #region Adding and Removing Buttons
    void OnEnable()
    {
        // Each of the three buttons is passed to SharedMethods.AddListValue with buttons, then
        // every listed button is wired to ButtonSelected; OnDisable removes all listeners when the
        // popup hides.
        SharedMethods.AddListValue(buttons, submitButton, true);
        SharedMethods.AddListValue(buttons, cancelButton, true);
        SharedMethods.AddListValue(buttons, closeButton, true);

        foreach (var b in buttons)
        {
            b.onClick.AddListener(() => ButtonSelected(b));
        }
    }
    void OnDisable()
    {
        foreach (var b in buttons)
        {
            b.onClick.RemoveAllListeners();
        }
    }
    #endregion

    #region Show/Close Functions
    public async Task<string> ShowPopup(string title, string message, string buttonName = null, string defaultText = null)
    {
        if (tcs != null && tcs.Task.IsCompleted == false)
        {
            Debug.LogError("TASK NOT COMPLETE YET");
        }
        titleText.text = title;
        messageText.text = message;
        // defaultText pre-fills the field; a null or empty buttonName falls back to the label
        // "Submit".
        inputField.text = defaultText;

        if (string.IsNullOrEmpty(buttonName))
        {
            buttonName = "Submit";
        }
        submitButton.GetComponentInChildren<TextMeshProUGUI>().text = buttonName;

        return await ShowPopup();
    }
    public async Task<string> ShowPopup()
    {
        if (tcs != null && tcs.Task.IsCompleted == false)
        {
            Debug.LogError("TASK NOT COMPLETE YET");
        }

        poppedUp = true;
        gameObject.SetActive(true);

        tcs = new TaskCompletionSource<Button>();
        Button button = await tcs.Task;

        string input = string.Empty;

        // Loops until cancel or close, or a submit with real text. Example: submitting "  "
        // highlights the field and waits for a fresh click; typing "abc" and submitting again
        // returns "abc".
        while (button == submitButton && string.IsNullOrEmpty(input))
        {
            // Whitespace-only text counts as empty, but non-blank text is returned with its
            // spaces.
            if (string.IsNullOrWhiteSpace(inputField.text))
            {
                CustomTweeners.HighlightInputField(inputField);
                tcs = new TaskCompletionSource<Button>();
                button = await tcs.Task;
            }

            else
            {
                input = inputField.text;
            }
        }

        gameObject.SetActive(false);
        poppedUp = false;

        return input;
    }
    public void Highlight()
    {
        CustomTweeners.HighlightImage(highlightImage);
    }
    #endregion

    #region Button Control
    void ButtonSelected(Button selectedButton)
    {
        // Taken before answering: the answer may at once show the popup again with a new source.
        var answered = tcs;
        tcs = null;
        answered.SetResult(selectedButton);
    }
    #endregion
}
