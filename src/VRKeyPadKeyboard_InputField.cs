/*
 * Links a TMP input field to the shared keypad keyboard: selecting the field opens the keyboard,
 * and ending the edit or disabling this component closes it when it is editing this field.
 */
using UnityEngine;
using TMPro;

public class VRKeyPadKeyboard_InputField : MonoBehaviour
{
    public TMP_InputField inputField;

    private void OnEnable()
    {
        if (inputField == null)
        {
            inputField = GetComponentInChildren<TMP_InputField>();
        }
        inputField.onSelect.AddListener(OnInputFieldSelected);
        inputField.onEndEdit.AddListener(OnInputFieldEndEdit);
        inputField.onSubmit.AddListener(OnInputFieldSubmit);
    }

    private void OnDisable()
    {
        // Reading Instance here may load the keyboard from Resources if none exists in the scene.
        VRKeyPadKeyboard.Instance.Close(inputField);
        inputField.onSelect.RemoveListener(OnInputFieldSelected);
        inputField.onEndEdit.RemoveListener(OnInputFieldEndEdit);
        inputField.onSubmit.RemoveListener(OnInputFieldSubmit);
    }

    void OnInputFieldSelected(string text)
    {
        VRKeyPadKeyboard.Instance.Open(inputField);
    }

    void OnInputFieldEndEdit(string text)
    {
        VRKeyPadKeyboard.Instance.Close(inputField);
    }

    void OnInputFieldSubmit(string text)
    {

    }
}
