using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CreateRoomPage : MonoBehaviour
{
	public TMP_InputField inputField;
	public Button createButton;

    public bool generate = true;

	public void OnUserIDEntered(string userID)
	{
		userID = userID.Trim();
		NetworkLauncher.instance.userID = userID;
	}

	public void OnCreateButtonPressed()
	{
		if (ValidateInput())
		{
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
			inputField.onEndEdit.AddListener(OnUserIDEntered);
            createButton.onClick.AddListener(OnCreateButtonPressed);
		}
		else
		{
            inputField.onEndEdit.RemoveListener(OnUserIDEntered);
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
        string userID = inputField.text;
        if (string.IsNullOrWhiteSpace(userID) && generate)
        {
            userID = string.Format("Network Session {0}", NetworkLauncher.instance.rooms.Count + 1);
            inputField.text = userID;
            OnUserIDEntered(userID);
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
