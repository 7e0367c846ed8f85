using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// Adding this to a GameObject, containing UI components, will add the ability to detect the escape key when hovering over it.
/// </summary>
public class Escapeable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public UnityEvent onEscape;
    private bool hovering;

    public void OnPointerEnter(PointerEventData eventData)
    {
        hovering = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hovering = false;
    }

    private void Update()
    {
        if (hovering && Input.GetKeyDown(KeyCode.Escape) && onEscape != null)
        {
            onEscape.Invoke();
        }
    }
}
