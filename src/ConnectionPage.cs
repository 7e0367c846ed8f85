/*
 * Lets the user enter a server address and a user ID, saves both to PlayerPrefs and copies them
 * into NetworkLauncher.instance, which is what the connect check reads. While the page is enabled,
 * its handlers are attached to the two input fields and the connect button. After the end of the
 * first frame, the saved values are restored by calling the same handlers the fields use. Because
 * of this, the launcher is filled in even if the user never edits a field. Connect is only called
 * once the launcher's address passes the IPv4 check and its user ID is not blank.
 */
using UnityEngine;
using System.Linq;
using System.Net;
using TMPro;
using UnityEngine.UI;

public class ConnectionPage : MonoBehaviour
{
    /// <summary>
    /// These are the PlayerPrefs keys for the saved values; renaming either one makes previously
    /// saved values unreachable.
    /// </summary>
    private static string serverAddressPrefKey = "servAdd";
    private static string userIDPrefKey = "uID";

    public TMP_InputField serverAddressInputField;
    public TMP_InputField userIDInputField;
    public Button connectButton;

    public void OnServerAddressEntered(string serverAddress)
    {
        serverAddress = serverAddress.Trim();
        // A blank entry falls back to the loopback address, and that address is written back into
        // the field so the field shows what was stored.
        if (string.IsNullOrWhiteSpace(serverAddress))
        {
            serverAddress = "127.0.0.1";
            serverAddressInputField.text = serverAddress;
        }

        PlayerPrefs.SetString(serverAddressPrefKey, serverAddress);
        NetworkLauncher.instance.serverAddress = serverAddress;
    }

    public void OnUserIDEntered(string userID)
    {
        // A blank ID is still stored here; it is only rejected later, when Connect is pressed.
        userID = userID.Trim();

        PlayerPrefs.SetString(userIDPrefKey, userID);
        NetworkLauncher.instance.userID = userID;
    }

    public void OnConnectButtonPressed()
    {
        if (ValidateInput())
        {
            NetworkLauncher.instance.Connect();
        }
    }

    private void OnEnable()
    {
        // Listeners are added here and removed in OnDisable, so enabling the page again does not
        // attach a second copy of each handler.
        Listen(true);

        StartCoroutine(WaitToSetInputFields());
    }

    private void OnDisable()
    {
        Listen(false);
    }

    private void Listen(bool listen)
    {
        if (listen)
        {
            serverAddressInputField.onEndEdit.AddListener(OnServerAddressEntered);
            userIDInputField.onEndEdit.AddListener(OnUserIDEntered);
            connectButton.onClick.AddListener(OnConnectButtonPressed);
        }
        else
        {
            serverAddressInputField.onEndEdit.RemoveListener(OnServerAddressEntered);
            userIDInputField.onEndEdit.RemoveListener(OnUserIDEntered);
            connectButton.onClick.RemoveListener(OnConnectButtonPressed);
        }
    }

    System.Collections.IEnumerator WaitToSetInputFields()
    {
        yield return new WaitForEndOfFrame();  //wait a frame before accessing beam

        SetInputFields();
    }

    private void SetInputFields()
    {
        string serverAddress = PlayerPrefs.GetString(serverAddressPrefKey);
        if (string.IsNullOrWhiteSpace(serverAddress))
        {
            serverAddress = "127.0.0.1";
        }
        serverAddressInputField.text = serverAddress;
        // The handler is called directly because setting text from code does not raise onEndEdit,
        // so without this call PlayerPrefs and the launcher would not get the value.
        OnServerAddressEntered(serverAddress);

        string userID = PlayerPrefs.GetString(userIDPrefKey);
        // A blank saved ID leaves the field and the launcher as they were.
        if (string.IsNullOrWhiteSpace(userID) == false)
        {
            userIDInputField.text = userID;
            OnUserIDEntered(userID);
        }
    }

    private bool ValidateInput()
    {
        // Both checks always run, so two bad fields are highlighted together instead of one at a
        // time.
        bool valueIsValid = true;

        if (ValidateIPv4(NetworkLauncher.instance.serverAddress) == false)
        {
            valueIsValid = false;
            CustomTweeners.HighlightInputField(serverAddressInputField);
        }

        if (string.IsNullOrWhiteSpace(NetworkLauncher.instance.userID))
        {
            valueIsValid = false;
            CustomTweeners.HighlightInputField(userIDInputField);
        }

        return valueIsValid;
    }

    protected bool ValidateIPv4(string ipString)
    {
        if (ipString.Count(c => c == '.') != 3)
            return false;

        IPAddress address;
        if (IPAddress.TryParse(ipString, out address) == false)
            return false;

        return true;
    }
}
