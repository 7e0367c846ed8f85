using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Class that provides custom events and overrides for anything that inherits from the UI class, such as Button, TMPInputField...
/// </summary>
public class CanvasElementListener_UnityEvents : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler,
IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public UnityEvent BeginDrag;
    public UnityEvent Drag;
    public UnityEvent EndDrag;

    public UnityEvent PointerEnter;
    public UnityEvent PointerExit;
    public UnityEvent PointerDown;
    public UnityEvent PointerUp;
    public UnityEvent PointerClick;

    [Header("FOR TESTING")]
    public bool debugging = false;
    public bool testing = false;
    public bool click = false;
    protected PointerEventData lastEventData;
    
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"OnPointerEnter");
        }
        PointerEnter?.Invoke();
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"OnPointerExit");
        }
        PointerExit?.Invoke();
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"OnPointerDown");
        }
        PointerDown?.Invoke();
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"OnPointerUp");
        }
        PointerUp?.Invoke();
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"OnPointerClick");
        }
        if (testing)
        {
            lastEventData = eventData;
        }
        PointerClick?.Invoke();
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"OnBeginDrag");
        }
        BeginDrag?.Invoke();
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"OnDrag");
        }
        Drag?.Invoke();
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"OnEndDrag");
        }
        EndDrag?.Invoke();
    }

    protected virtual void LateUpdate()
    {
        // only for testing when this is attached to a button and you can't simulate the click
        if (click && lastEventData != null)
        {
            ForcePointerClick(lastEventData);
            click = false;
        }
    }

    /// <summary>
    /// Pretty much simulate a click that happened.
    /// </summary>
    /// <param name="eventData">The event data to be sent to the method listener.</param>
    public virtual void ForcePointerClick(PointerEventData eventData)
    {
        // simulate pointer click
        ExecuteEvents.ExecuteHierarchy(gameObject, eventData, ExecuteEvents.pointerClickHandler);
    }
}
