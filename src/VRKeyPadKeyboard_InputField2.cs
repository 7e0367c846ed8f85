/*
 * Delays the input field's deselect to the end of the frame, and keeps the field selected when the
 * new selection is the field itself or part of the keypad keyboard, so pressing keys does not end
 * editing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class VRKeyPadKeyboard_InputField2 : TMP_InputField
{
    public override void OnDeselect(BaseEventData eventData)
    {
        StartCoroutine(WaitToDeselect(eventData));
    }

    IEnumerator WaitToDeselect(BaseEventData eventData)
    {
        yield return new WaitForEndOfFrame();
        GameObject currentSelected = EventSystem.current.currentSelectedGameObject;
        if (currentSelected != this.gameObject && IsKeyboard(currentSelected) == false)
        {
            base.OnDeselect(eventData);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(this.gameObject); //Prevent mouse deselect when clicking or dragging on keyboard
        }
    }

    protected virtual bool IsKeyboard(GameObject gameObject)
    {
        // A null object, as when nothing is selected, counts as not the keyboard, so the deselect
        // goes ahead.
        if(gameObject != null && gameObject.GetComponentInParent<VRKeyPadKeyboard>() != null)
        {
            return true;
        }

        return false;
    }
}
