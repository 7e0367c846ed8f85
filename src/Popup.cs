/*
 * Modal choice dialog whose result arrives as a Task. The static SpawnAsync loads a prefab from
 * Resources, fills it, awaits the click and destroys the popup object. ShowPopupAsync clones
 * demoButton once per label, activates the popup and awaits a TaskCompletionSource that a button
 * click completes with that button, or the close button with null; the result is the button's
 * index in buttons, or -1 for close.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Popup : MonoBehaviour
{
    public static string resourcesPath = "Popup";
    public static GameObject popupPrefab;

    public TextMeshProUGUI titleText, messageText;
    public Image highlightImage;

    bool poppedUp;
    TaskCompletionSource<Button> tcs;

    public Button closeButton;
    public Button demoButton;
    public List<Button> buttons = new List<Button>();

    #region Static Methods

    public static async Task<bool> SpawnAsync(string title, string message)
    {
        // True only when the first button, "Accept", is chosen; "Decline" gives 1 and the close
        // button -1, both false.
        return (await SpawnAsync(title, message, "Accept", "Decline") == 0);
    }
    public static async Task<int> SpawnAsync(string title, string message, params string[] buttons)
    {
        var prefab = Resources.Load<GameObject>(resourcesPath);

        var popupObject = GameObject.Instantiate(prefab);
        var popup = popupObject.GetComponentInChildren<Popup>();
        var result = await popup.ShowPopupAsync(title, message, buttons);
        Destroy(popup.gameObject);

        return result;
    }

    #endregion
    void Awake()
    {
        // demoButton is only the template for cloned buttons, so it stays hidden.
        demoButton.gameObject.SetActive(false);

        // Awake runs on first activation; if that came from ShowPopupAsync, poppedUp is already
        // true and the popup stays visible, otherwise it starts hidden.
        if (!poppedUp)
        {
            gameObject.SetActive(false);
        }
    }

    #region Adding and Removing Buttons

    void OnEnable()
    {
        closeButton.onClick.AddListener(ClosePopup);
    }
    void OnDisable()
    {
        closeButton.onClick.RemoveListener(ClosePopup);
    }

    #endregion

    #region Show/Close Functions
    public async void ShowPopup(string title, string message)
    {
        await ShowPopupAsync(title, message, "Close");
    }

    public async Task<int> ShowPopupAsync(string title, string message, params string[] buttonNames)
    {
        if (tcs != null && tcs.Task.IsCompleted == false)
        {
            Debug.LogError("TASK NOT COMPLETE YET");
        }

        titleText.text = title;
        messageText.text = message;

        foreach (var b in buttonNames)
        {
            CreateButton(b);
        }

        // Labels were appended in order, so the returned index equals the label's position when
        // buttons started empty; the clones are destroyed once the answer is in.
        int result = await ShowPopupAsync();

        ClearAddedButtons();

        return result;
    }

    public async Task<int> ShowPopupAsync()
    {
        if (tcs != null && tcs.Task.IsCompleted == false)
        {
            Debug.LogError("TASK NOT COMPLETE YET");
        }

        // Set before activation so a first-time Awake does not hide the popup again.
        poppedUp = true;
        gameObject.SetActive(true);

        Listen(true);
        tcs = new TaskCompletionSource<Button>();
        var result = await tcs.Task;

        int buttonIndex = -1;
        if (result != null)
        {
            buttonIndex = buttons.IndexOf(result);
        }

        gameObject.SetActive(false);
        poppedUp = false;

        Listen(false);
        tcs = null;
        return buttonIndex;
    }

    public virtual void ClosePopup()
    {
        tcs?.SetResult(null);
    }

    public void Highlight()
    {
        CustomTweeners.HighlightImage(highlightImage);
    }

    #endregion

    #region Button Control

    protected virtual Button CreateButton(string buttonText)
    {
        var button = Instantiate(demoButton.gameObject, demoButton.transform.parent).GetComponent<Button>();
        button.gameObject.SetActive(true);

        button.GetComponentInChildren<TextMeshProUGUI>().text = buttonText;
        buttons.Add(button);

        return button;
    }
    protected virtual void ClearAddedButtons()
    {
        foreach (var b in buttons)
        {
            Destroy(b.gameObject);
        }
        buttons.Clear();
    }
    void Listen(bool listen)
    {
        foreach (var b in buttons)
        {
            if (listen)
            {
                // foreach gives each lambda its own b, so every listener reports the button it was
                // added to.
                b.onClick.AddListener(() => ButtonSelected(b));
            }
            else
            {
                b.onClick.RemoveAllListeners();
            }
        }
    }
    protected virtual void ButtonSelected(Button selectedButton)
    {
        // Rejects a click after the result is already set, such as a second click before the popup
        // hides.
        if (tcs == null || tcs.Task.IsCompleted)
        {
            Debug.LogError("TASK ALREADY COMPLETE!");
            return;
        }

        tcs.SetResult(selectedButton);
    }

    #endregion
}
