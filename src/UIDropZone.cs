/*
 * Tracks a dragged UIDraggableItem while the pointer is over this object, naming this object as
 * the item's drop target and raising enter and exit events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UIDropZone : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public bool parentItem;

    protected UIDraggableItem droppableItem;

    public UnityEvent onDroppableItemEnter;
    public UnityEvent onDroppableItemExit;
    public UnityEvent onDroppableItemDropped;

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        // Only a pointer that is dragging an object with UIDraggableItem counts; hovering without
        // a drag does nothing.
        if (eventData.pointerDrag != null)
        {
            UIDraggableItem draggableItem = eventData.pointerDrag.GetComponent<UIDraggableItem>();
            if (draggableItem != null)
            {
                draggableItem.validDropZone = gameObject;
                droppableItem = draggableItem;
                if (onDroppableItemEnter != null)
                {
                    onDroppableItemEnter.Invoke();
                }
            }
        }
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (droppableItem != null)
        {
            droppableItem.validDropZone = null;
        }
        // Exit clears the remembered item and raises its event even when nothing was being
        // dragged.
        droppableItem = null;
        if (onDroppableItemExit != null)
        {
            onDroppableItemExit.Invoke();
        }
    }
}
