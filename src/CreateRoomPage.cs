/*
 * Drives a room-creation form. On enable it subscribes to the input field and the button, and at
 * the end of that frame it fills an empty field with a generated name if generate is set. Finished
 * edits are trimmed and stored in the launcher's userID. Pressing the button creates a room named
 * by the field's text, unless validation finds the field empty and highlights it instead.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CreateRoomPage : MonoBehaviour
{
	public TMP_InputField inputField;
	public Button createButton;

    public bool generate = true;

	public void OnRoomNameEntered(string roomName)
	{
		roomName = roomName.Trim();
		NetworkLauncher.instance.userID = roomName;
	}

	public void OnCreateButtonPressed()
	{
		if (ValidateInput())
		{
			// The room name comes from the raw field text, not from the trimmed userID value.
			NetworkLauncher.instance.CreateRoom(inputField.text);
		}
	}

	void OnEnable()
	{
		Listen(true);
        StartCoroutine(WaitToSetInputFields());
	}

	void OnDisable()
	{
		Listen(false);
	}

	void Listen(bool listen)
	{
		if (listen)
		{
			inputField.onEndEdit.AddListener(OnRoomNameEntered);
            createButton.onClick.AddListener(OnCreateButtonPressed);
		}
		else
		{
            inputField.onEndEdit.RemoveListener(OnRoomNameEntered);
            createButton.onClick.RemoveListener(OnCreateButtonPressed);
		}
	}

	IEnumerator WaitToSetInputFields()
    {
        yield return new WaitForEndOfFrame();
        SetInputFields();
    }

    private void SetInputFields()
    {
        string roomName = inputField.text;
        if (string.IsNullOrWhiteSpace(roomName) && generate)
        {
            // With three rooms cached, the generated name is "Network Session 4".
            roomName = string.Format("Network Session {0}", NetworkLauncher.instance.rooms.Count + 1);
            inputField.text = roomName;
            OnRoomNameEntered(roomName);
        }
    }

    bool ValidateInput()
	{
		bool valid = true;

		if (string.IsNullOrWhiteSpace(inputField.text))
		{
			valid = false;
			CustomTweeners.HighlightInputField(inputField);
		}

		return valid;
	}
}
