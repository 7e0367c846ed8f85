/*
 * Forwards the event system's enter, exit, down, up and click callbacks to parameterless
 * UnityEvents set in the inspector, dropping the PointerEventData, and can log each callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Script for adding standard methods through UnityEvents without the need of accessing them through code.
/// These include PointerEnter and PointerExit, as well as PointerDown and PointerUp.
/// </summary>
public class OnPointerEvents : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerUpHandler, IPointerExitHandler, IPointerDownHandler
{
    /// <summary>
    /// Each event is invoked through a null-conditional call, so an unassigned field is skipped
    /// instead of throwing.
    /// </summary>
    public UnityEvent PointerEnter;
    public UnityEvent PointerExit;
    public UnityEvent PointerDown;
    public UnityEvent PointerUp;
    public UnityEvent PointerClick;

    /// <summary>
    /// When true, each handler writes its callback name to the console before invoking its event.
    /// </summary>
    public bool debugging = false;

    /// <summary>
    /// The event system calls these only when an EventSystem exists and a raycaster hits this
    /// object or one of its children.
    /// </summary>
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log($"OnPointerEnter");
        }
        PointerEnter?.Invoke();
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log($"OnPointerExit");
        }
        PointerExit?.Invoke();
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log($"OnPointerDown");
        }
        PointerDown?.Invoke();
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log($"OnPointerUp");
        }
        PointerUp?.Invoke();
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log($"OnPointerClick");
        }
        PointerClick?.Invoke();
    }
}
