/*
 * Subscribes to the click of every Button under this object, inactive ones included, while the
 * component is enabled and unsubscribes on disable, passing each click to the overridable
 * ButtonClicked with the clicked button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CanvasListener : MonoBehaviour
{
    public Button[] buttons;
    public bool debugging = false;
    /// <summary>
    /// Holds the exact delegate added to each button, because RemoveListener only removes a
    /// listener when given the same delegate instance.
    /// </summary>
    protected Dictionary<Button, UnityAction> buttonActions = new Dictionary<Button, UnityAction>();

    protected virtual void OnEnable()
    {
        Initiliaze();
    }

    protected virtual void Initiliaze()
    {
        buttons = GetComponentsInChildren<Button>(true);
        foreach(Button button in buttons)
        {
            ListenToButton(button, true);
        }
    }

    protected virtual void OnDisable()
    {
        if (buttons != null)
        {
            foreach (Button button in buttons)
            {
                ListenToButton(button, false);
            }
            // Clearing the array makes the next enable search the children again, picking up
            // buttons added or removed in the meantime.
            buttons = null;
        }
    }

    protected virtual void ListenToButton(Button button, bool listen)
    {
        if (listen)
        {
            // use a lambda so that it can be debugged, having a name to differentiaye from each other
            // and have the correct reference to the calling button
            UnityAction action = () => { ButtonClicked(button); };
            buttonActions[button] = action;
            button.onClick.AddListener(action);
        }
        else if (buttonActions.TryGetValue(button, out UnityAction action))
        {
            button.onClick.RemoveListener(action);
            buttonActions.Remove(button);
        }
    }

    /// <summary>
    /// Hook for subclasses; the base only logs when debugging is on.
    /// </summary>
    public virtual void ButtonClicked(Button button)
    {
        if (debugging)
        {
            Debug.Log(button.name + " - Button Clicked", button);
        }
    }
}
