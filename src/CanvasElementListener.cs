/*
 * Relays the event system's pointer and drag callbacks for a UI element to serializable
 * UnityEvents that carry the PointerEventData. Enter and exit go through pointerIn instead of
 * straight through: PointerEnter fires only when the list goes from empty to one entry, and
 * PointerExit only when it drops back to empty, with removal deferred to the end of the frame. On
 * enable, each listed child gets a CanvasElementListener whose enter and exit events feed the same
 * bookkeeping, so hovering a child counts as hovering this element. A testing mode records the
 * last click and can replay it from LateUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Class that provides custom events and overrides for anything that inherits from the UI class, such as Button, TMPInputField...
/// </summary>
public class CanvasElementListener : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler,
IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Child objects whose hover counts as hovering this element; a CanvasElementListener is added
    /// to any that lacks one.
    /// </summary>
    public List<GameObject> children = new List<GameObject>();

    public CanvasElementListenerEventHandler PointerEnter = new CanvasElementListenerEventHandler();
    public CanvasElementListenerEventHandler PointerExit = new CanvasElementListenerEventHandler();
    public CanvasElementListenerEventHandler PointerDown = new CanvasElementListenerEventHandler();
    public CanvasElementListenerEventHandler PointerUp = new CanvasElementListenerEventHandler();
    public CanvasElementListenerEventHandler PointerClick = new CanvasElementListenerEventHandler();
    public CanvasElementListenerEventHandler BeginDrag = new CanvasElementListenerEventHandler();
    public CanvasElementListenerEventHandler Drag = new CanvasElementListenerEventHandler();
    public CanvasElementListenerEventHandler EndDrag = new CanvasElementListenerEventHandler();

    /// <summary>
    /// Listeners counted as hovered; enter and exit events are raised only when it changes between
    /// empty and non-empty.
    /// </summary>
    protected List<CanvasElementListener> pointerIn = new List<CanvasElementListener>();

    [Header("FOR TESTING")]
    public bool debugging = false;
    public bool testing = false;
    public bool click = false;
    /// <summary>
    /// Last click received while testing is on; LateUpdate replays it when click is set.
    /// </summary>
    protected PointerEventData lastEventData;
    
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"{gameObject.name} - OnPointerEnter", this);
        }
        // Entry goes through the hover list instead of raising PointerEnter directly.
        AddPointerIn(this, eventData);
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"{gameObject.name} - OnPointerExit", this);
        }
        // Exit is deferred, so PointerExit fires at the end of the frame, and only if the list is
        // empty by then.
        RemovePointerIn(this, eventData);
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"{gameObject.name} - OnPointerDown", this);
        }
        PointerDown?.Invoke(eventData);
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"{gameObject.name} - OnPointerUp", this);
        }
        PointerUp?.Invoke(eventData);
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"{gameObject.name} - OnPointerClick", this);
        }
        if (testing)
        {
            // Recorded only when testing, so the click flag has nothing to replay until a real
            // click has come in.
            lastEventData = eventData;
        }
        PointerClick?.Invoke(eventData);
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"{gameObject.name} - OnBeginDrag", this);
        }
        BeginDrag?.Invoke(eventData);
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"{gameObject.name} - OnDrag", this);
        }
        Drag?.Invoke(eventData);
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if(debugging)
        {
            Debug.Log($"{gameObject.name} - OnEndDrag", this);
        }
        EndDrag?.Invoke(eventData);
    }

    protected virtual void LateUpdate()
    {
        // only for testing when this is attached to a button and you can't simulate the click
        if (click && lastEventData != null)
        {
            // ExecuteHierarchy sends the stored event to the first object, from here upward, that
            // handles pointer clicks, so components such as a Button on this object receive it as
            // a real click.
            ForcePointerClick(lastEventData);
            // Clearing the flag makes the replay happen once each time it is set.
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

    private void OnEnable()
    {
        if(children != null && children.Count > 0)
        {
            foreach(GameObject child in children)
            {
                if (child != null)
                {
                    // The child's listener is found or added, then its enter and exit events are
                    // routed into this element's hover bookkeeping.
                    CanvasElementListener childListener = child.GetOrAddComponent<CanvasElementListener>();
                    childListener.PointerEnter?.AddListener(OnChildPointerEnter);
                    childListener.PointerExit?.AddListener(OnChildPointerExit);
                }
            }
        }   
    }

    public virtual void OnChildPointerEnter(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log($"{gameObject.name} - OnChildPointerEnter", this);
        }
        // A child's enter is counted the same way as a direct enter on this element.
        AddPointerIn(this, eventData);
    }

    public virtual void OnChildPointerExit(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log($"{gameObject.name} - OnChildPointerExit", this);
        }
        RemovePointerIn(this, eventData);
    }

    public virtual void OnChildPointerDown(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log($"{gameObject.name} - OnChildPointerDown", this);
        }
        // These child handlers re-raise a child's event on this element's own event with the
        // child's event data.
        PointerDown?.Invoke(eventData);
    }

    public virtual void OnChildPointerUp(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log($"{gameObject.name} - OnChildPointerUp", this);
        }
        PointerUp?.Invoke(eventData);
    }

    public virtual void OnChildPointerClick(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log($"{gameObject.name} - OnChildPointerClick", this);
        }
        if (testing)
        {
            lastEventData = eventData;
        }
        PointerClick?.Invoke(eventData);
    }

    public virtual void OnChildBeginDrag(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log($"{gameObject.name} - OnChildBeginDrag", this);
        }
        BeginDrag?.Invoke(eventData);
    }

    public virtual void OnChildDrag(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log($"{gameObject.name} - OnChildDrag", this);
        }
        Drag?.Invoke(eventData);
    }

    public virtual void OnChildEndDrag(PointerEventData eventData)
    {
        if (debugging)
        {
            Debug.Log($"{gameObject.name} - OnChildEndDrag", this);
        }
        EndDrag?.Invoke(eventData);
    }

    protected virtual void AddPointerIn(CanvasElementListener listener, PointerEventData eventData)
    {
        // PointerEnter is raised only when AddListValue reports the value as added and the list
        // then holds exactly one entry, that is, on the change from empty to hovered.
        if(SharedMethods.AddListValue(pointerIn, listener) && pointerIn.Count == 1)
        {
            PointerEnter?.Invoke(eventData);
        }
    }

    protected virtual void RemovePointerIn(CanvasElementListener listener, PointerEventData eventData)
    {
        StartCoroutine(WaitAndRemovePointerIn(listener, eventData));
    }

    protected virtual IEnumerator WaitAndRemovePointerIn(CanvasElementListener listener, PointerEventData eventData)
    {
        // The check runs at the end of the frame, after the event system has handled that frame's
        // other pointer events.
        yield return new WaitForEndOfFrame();
        // PointerExit fires only if this call removed an entry and left the list empty.
        if(pointerIn.Remove(listener) && pointerIn.Count == 0)
        {
            PointerExit?.Invoke(eventData);
        }
    }

    [System.Serializable]
    public class CanvasElementListenerEventHandler : UnityEvent<PointerEventData>
    {

    }
}
