/*
 * A UI element a pointer can drag onto a UIDropZone, the project's twin of VRTK's draggable item.
 * While dragged it follows the pointer; dropped on a valid zone it raises DraggableItemDropped with
 * the zone as target, otherwise it goes back where it started.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public struct UIDraggableItemEventArgs
{
    public GameObject target;
}

public delegate void UIDraggableItemEventHandler(object sender, UIDraggableItemEventArgs e);

public class UIDraggableItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public GameObject validDropZone;

    public event UIDraggableItemEventHandler DraggableItemDropped;

    protected Transform startParent;
    protected Vector3 startPosition;
    protected int startSiblingIndex;

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        startParent = transform.parent;
        startPosition = transform.position;
        startSiblingIndex = transform.GetSiblingIndex();
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerCurrentRaycast.isValid)
        {
            transform.position = eventData.pointerCurrentRaycast.worldPosition;
        }
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (validDropZone != null)
        {
            DraggableItemDropped?.Invoke(this, new UIDraggableItemEventArgs { target = validDropZone });
        }
        else
        {
            transform.SetParent(startParent);
            transform.position = startPosition;
            transform.SetSiblingIndex(startSiblingIndex);
        }
    }
}
