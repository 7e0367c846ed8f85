/*
 * Forwards VRTK controller button and axis events from both hands to UnityEvents configured in the
 * inspector. OnEnable starts a coroutine that calls Listen at the end of each frame until two
 * controller event components have been recorded. Controllers may not be available at once, hence
 * the retries. Listen subscribes every configured listener to each newly found component and
 * records it in `listened`, which stops a second subscription. OnDisable calls Unlisten, which
 * removes the subscriptions and clears those entries so the next enable subscribes again.
 */
using VRTK;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Serializable so that listeners receiving the sender and event args can be assigned in the
/// inspector.
/// </summary>
[System.Serializable]
public class ControllerInteractionEvent : UnityEvent<object, ControllerInteractionEventArgs> { }

[System.Serializable]
public class ButtonListener
{
    public VRTK_ControllerEvents.ButtonAlias buttonAlias;
    public bool startEvent;
    public ControllerInteractionEvent buttonPressed;
}

[System.Serializable]
public class AxisListener
{
    public SDK_BaseController.ButtonTypes buttonType;
    public VRTK_ControllerEvents.AxisType axisType;
    public ControllerInteractionEvent axisChanged;
}

public class VRTKControllerButtonListener : MonoBehaviour {

    public List<ButtonListener> buttonListeners = new List<ButtonListener>();
    public List<AxisListener> axisListeners = new List<AxisListener>();
    private List<VRTK_ControllerEvents> listened = new List<VRTK_ControllerEvents>();

    private void OnEnable()
    {
        StartCoroutine(WaitAndListen());
    }

    private void OnDisable()
    {
        Unlisten();
    }

    IEnumerator WaitAndListen()
    {
        // Ends only after two distinct components are recorded. If a controller never appears,
        // polling continues each frame while the coroutine runs.
        while (listened.Count < 2)
        {
            yield return new WaitForEndOfFrame();
            Listen();
        }
    }

    public virtual void Listen()
    {
        GameObject[] toListen = { VRTK_DeviceFinder.GetControllerLeftHand(), VRTK_DeviceFinder.GetControllerRightHand() };
        foreach (GameObject controller in toListen)
        {
            if (controller == null)
            {
                continue;
            }

            VRTK_ControllerEvents ce = controller.GetComponentInChildren<VRTK_ControllerEvents>();
            if (ce != null)
            {
                if (listened.Contains(ce))
                {
                    continue;
                }
                foreach (ButtonListener bl in buttonListeners)
                {
                    // Passes the Invoke method group. Delegates for the same instance and method
                    // compare equal, so Unlisten's matching call removes this exact subscription.
                    ce.SubscribeToButtonAliasEvent(bl.buttonAlias, bl.startEvent, bl.buttonPressed.Invoke);
                }
                foreach (AxisListener al in axisListeners)
                {
                    ce.SubscribeToAxisAliasEvent(al.buttonType, al.axisType, al.axisChanged.Invoke);
                }
                listened.Add(ce);
            }
        }
    }

    public virtual void Unlisten()
    {
        // Iterates over a copy because entries are removed from `listened` inside the loop.
        List<VRTK_ControllerEvents> listenedCpy = new List<VRTK_ControllerEvents>(listened);
        for (int i = 0; i < listenedCpy.Count; i++)
        {
            VRTK_ControllerEvents ce = listenedCpy[i];
            if (ce == null)
            {
                continue;
            }

            // The component is looked up again beneath the stored one. The unsubscribe and the
            // removal act on the result of that lookup.
            VRTK_ControllerEvents controllerEvents = ce.GetComponentInChildren<VRTK_ControllerEvents>();
            if (controllerEvents != null)
            {
                foreach (ButtonListener bl in buttonListeners)
                {
                    controllerEvents.UnsubscribeToButtonAliasEvent(bl.buttonAlias, bl.startEvent, bl.buttonPressed.Invoke);
                }
                foreach (AxisListener al in axisListeners)
                {
                    controllerEvents.UnsubscribeToAxisAliasEvent(al.buttonType, al.axisType, al.axisChanged.Invoke);
                }
                listened.Remove(controllerEvents);
            }
        }
    }
}
