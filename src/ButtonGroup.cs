/*
 * Keeps one selected button among a set of UI buttons, marking the selected one by making it
 * non-interactable and all the others interactable. Awake gathers the child buttons and picks a
 * template, OnEnable wires each button's click to SetCurrentSelection with its own index, and
 * Start applies the default selection, so listeners exist before the first selection. AddButton
 * clones the template into the holder and appends it, but hooks its click only while listening is
 * true. Every selection raises SelectionChanged with the chosen index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

/// <summary>
/// This script does not have support for toggle groups, but acts a certain way like a toggle group.
/// Set a reference to the buttonsHolder object and the prefab for the standard button.
/// </summary>
public class ButtonGroup : MonoBehaviour
{
    /// <summary>
    /// Setting this writes the same value to every button, the selected one included, so it
    /// overrides the selected and unselected look until the next selection.
    /// </summary>
    public bool Interactable
    {
        get => interactable;
        set
        {
            foreach (Button b in buttons)
            {
                b.interactable = value;
            }
            interactable = value;
        }
    }
    private bool interactable = true;

    public int CurrentSelection
    {
        get => currentSelection;
        set => SetCurrentSelection(value);
    }

    public GameObject buttonsHolder;
    public GameObject standardButtonPrefab;

    protected List<Button> buttons;
    public int defaultSelection;
    public bool startWithDefault = true;
    protected bool listening;

    [SerializeField]
    private int currentSelection = -1;

    public ButtonGroupEvent SelectionChanged;

    private void Awake()
    {
        buttons = new List<Button>();
        buttons.AddRange(GetComponentsInChildren<Button>());
        // With no prefab assigned, the first child button becomes the template that AddButton
        // clones.
        if (buttons.Count > 0 && standardButtonPrefab == null)
        {
            standardButtonPrefab = buttons[0].gameObject;
        }
        if (buttonsHolder == null)
        {
            buttonsHolder = gameObject;
        }
    }

    // Start is called before the first frame update
    private void Start()
    {
        if (startWithDefault)
        {
            SetCurrentSelection(defaultSelection);
        }
    }

    private void OnEnable()
    {
        ListenToAllButtons(true);
    }

    private void OnDisable()
    {
        ListenToAllButtons(false);
    }

    /// <summary>
    /// The index must lie in 0..buttons.Count-1. With three buttons and index 1, button 1 becomes
    /// non-interactable, buttons 0 and 2 interactable, and SelectionChanged receives 1; the event
    /// fires even if 1 was already selected.
    /// </summary>
    public void SetCurrentSelection(int index)
    {
        currentSelection = index;
        SetToggled(buttons[currentSelection]);
        for (int i = 0; i < buttons.Count; i++)
        {
            if (i != currentSelection)
            {
                SetUntoggled(buttons[i]);
            }
        }
        SelectionChanged.Invoke(index);
    }

    private void SetToggled(Button button)
    {
        button.interactable = false;
    }

    private void SetUntoggled(Button button)
    {
        button.interactable = true;
    }

    public void AddButton(string text)
    {
        // Before the first clone the template is hidden so it does not show as a button; each
        // clone is then switched active on its own.
        if (buttons == null || buttons.Count == 0)
        {
            if (standardButtonPrefab != null)
            {
                standardButtonPrefab.SetActive(false);
            }
        }
        Button newButton = Instantiate(standardButtonPrefab, buttonsHolder.transform).GetComponent<Button>();
        newButton.gameObject.SetActive(true);
        newButton.name = text;
        newButton.GetComponentInChildren<TextMeshProUGUI>().text = text;
        buttons.Add(newButton);
        if (listening)
        {
            // The index is copied into a local so the lambda keeps this button's position.
            int index = buttons.Count - 1;
            newButton.onClick.AddListener(() => { SetCurrentSelection(index); });
        }
    }

    private void ListenToAllButtons(bool listen)
    {
        if (listen)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                int index = i; // Cannot use the variable directly as the number would then be the count when added.
                buttons[index].onClick.AddListener(() => { SetCurrentSelection(index); });
            }
        }
        else
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                // This clears every runtime listener on the button's onClick, not only the
                // selection listener added here.
                buttons[i].onClick.RemoveAllListeners();
            }
        }
        listening = listen;
    }

    [System.Serializable]
    public class ButtonGroupEvent : UnityEvent<int>
    {

    }
}
