/*
 * Mirrors pointer and drag events on a UI element to other players. Each local Unity event
 * handler, if its flag is on, calls SendState, which publishes the event name and the local actor
 * number through SetProperties. ReceiveState on other clients looks up the matching Force method
 * by reflection and replays the event with ExecuteEvents, which walks up from this GameObject to
 * the first handler.
 */
using BeamNetworking;
using System.Collections;
using System.Reflection;
using UnityEngine.EventSystems;

public class UIElementView : NetBase.NetworkBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
    protected override string PROP_KEY_ID => "uiev";


    /// <summary>
    /// Each flag turns off sending for one event type on this instance; events received from others
    /// are still replayed.
    /// </summary>
    public bool PointerEnter = true;
    public bool PointerExit = true;
    public bool PointerDown = true;
    public bool PointerUp = true;
    public bool PointerClick = true;
    public bool BeginDrag = true;
    public bool Drag = true;
    public bool EndDrag = true;
    public void OnPointerEnter(PointerEventData eventData) {
        if(PointerEnter)
            SendState("PointerEnter", eventData);
        
    }

    public void OnPointerExit(PointerEventData eventData) {
        if(PointerExit)
            SendState("PointerExit", eventData);
    }

    public void OnPointerDown(PointerEventData eventData) {
        if(PointerDown)
            SendState("PointerDown", eventData);
    }

    public void OnPointerUp(PointerEventData eventData) {
        if(PointerUp)
            SendState("PointerUp", eventData);
    }

    public void OnPointerClick(PointerEventData eventData) {
        if(PointerClick)
            SendState("PointerClick", eventData);
    }

    public void OnBeginDrag(PointerEventData eventData) {
        if(BeginDrag)
            SendState("BeginDrag", eventData);
    }

    public void OnDrag(PointerEventData eventData) {
        if(Drag)
            SendState("Drag", eventData);
    }

    public void OnEndDrag(PointerEventData eventData) {
        if(EndDrag)
            SendState("EndDrag", eventData);
    }

    protected virtual void SendState(string eventName, PointerEventData eventData) {
        // Only pointer IDs above zero are sent. The PointerEventData built in ReceiveState keeps
        // Unity's default ID of -1, so a replayed event that reaches these handlers again is not
        // sent back out.
        if(eventData.pointerId > 0) {
            Hashtable hash = new Hashtable();
            hash.Add("sender", BeamNetwork.LocalPlayer.ActorNumber);
            hash.Add("name", eventName);
            SetProperties(hash);
        }
    }

    protected override void ReceiveState(Hashtable content) {
        // Ignores changes this player published. The sender entry must hold an int, or the cast
        // throws.
        if((int)content["sender"] != BeamNetwork.LocalPlayer.ActorNumber) {
            string forceMethodName = "Force" + (string)content["name"];
            // The name picks a public Force method, e.g. "Drag" gives ForceDrag, and names with no
            // such method are ignored. GetType also finds methods declared by subclasses.
            MethodInfo method = GetType().GetMethod(forceMethodName);
            if(method != null) {
                // The fresh event carries none of the sender's positions or deltas, only the event
                // type.
                PointerEventData eventData = new PointerEventData(EventSystem.current);
                if(debugging)
                    UnityEngine.Debug.Log(name + " - Calling Method - " + method.Name, this);
                method.Invoke(this, new object[] { eventData });
            }
        }
    }

    public void ForcePointerEnter(PointerEventData eventData) {
        // ExecuteHierarchy runs the handler on this GameObject or on the nearest parent that
        // implements it.
        ExecuteEvents.ExecuteHierarchy(gameObject, eventData, ExecuteEvents.pointerEnterHandler);
    }
    public void ForcePointerExit(PointerEventData eventData) {
        ExecuteEvents.ExecuteHierarchy(gameObject, eventData, ExecuteEvents.pointerExitHandler);
    }
    public void ForcePointerDown(PointerEventData eventData) {
        ExecuteEvents.ExecuteHierarchy(gameObject, eventData, ExecuteEvents.pointerDownHandler);
    }
    public void ForcePointerUp(PointerEventData eventData) {
        ExecuteEvents.ExecuteHierarchy(gameObject, eventData, ExecuteEvents.pointerUpHandler);
    }
    public void ForcePointerClick(PointerEventData eventData) {
        ExecuteEvents.ExecuteHierarchy(gameObject, eventData, ExecuteEvents.pointerClickHandler);
    }
    public void ForceBeginDrag(PointerEventData eventData) {
        ExecuteEvents.ExecuteHierarchy(gameObject, eventData, ExecuteEvents.beginDragHandler);
    }
    public void ForceDrag(PointerEventData eventData) {
        ExecuteEvents.ExecuteHierarchy(gameObject, eventData, ExecuteEvents.dragHandler);
    }
    public void ForceEndDrag(PointerEventData eventData) {
        ExecuteEvents.ExecuteHierarchy(gameObject, eventData, ExecuteEvents.endDragHandler);
    }
}
