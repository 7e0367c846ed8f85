using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BeamNetworking;
using TMPro;


public class NetworkLauncher : MonoBehaviourBeamCallbacks
{
    public static NetworkLauncher instance;

    // Public Variables
    [Header("UI")]
    public UIPager startPage;
    public UIPager joinRoomPage;
    public TextMeshProUGUI feedbackText;

    [Header("Loading Page")]
    public LoadingPage loadingPage;

    [Space(15)]
    [Header("User Info")]
    public string userID;

    [Header("Network Info")]
    public string serverAddress;
    public string version;
    public string roomID;

    [Header("FOR TESTING")]
    public bool debugging;
    public bool testing;

    // Protected Variables
    protected bool skipSetup;

    // Private Variables
    private bool isConnecting;


    #region - Properties -

    /// <summary>
    /// Stores the running project version
    /// </summary>
    private void GetApplicationVersion ()
    {
        version = "v" + Application.version;
    }

    /// <summary>
    /// Editor only functions - to assist with proper global settings
    /// </summary>

    private void OnValidate ()
    {
        // Always stay in Sync with the Project Version
        GetApplicationVersion();
    }

    #endregion - Properties -


    protected virtual void Awake ()
    {
        // Find instances of multiple launchers and delete all but this one
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
        }

        if (debugging)
            Debug.Log(gameObject.name + " - Awake");
    }

    public override void OnEnable ()
    {
        base.OnEnable();

        // Clear any feedback
        feedbackText.text = string.Empty;

        // Close the loading page
        loadingPage.Close();

        // Disconnect: Reset the network connection
        if (BeamNetwork.IsConnected)
            Disconnect();

        startPage.OpenPage();
    }


    #region External Functions

    public virtual void CloseApplication ()
    {
        Application.Quit();
    }
    
    public void StartLocalSession ()
    {
        feedbackText.text = string.Empty;

        userID = "Local User";
        BeamNetwork.OfflineMode = true;
    }

    public void Connect ()
    {
        feedbackText.text = string.Empty;

        if (isConnecting)
            return;

        // Connect to designated server
        if (debugging)
            Debug.Log(gameObject.name + " - Connect");

        isConnecting = true;
        BeamNetwork.ConnectToMaster(serverAddress, port);


        // Open the loading page
        loadingPage.Open("Connecting to network");
    }

    /// <summary>
    /// Called after connecting: Assigns the UserID to the local user
    /// </summary>

    protected virtual void SetUserInfo ()
    {
        // Set the userID of the local user
        Hashtable properties = new Hashtable();
        properties.Add("userID", userID);
        BeamNetwork.LocalPlayer.SetCustomProperties(properties);
        BeamNetwork.NickName = userID;

        if (debugging)
            Debug.Log(gameObject.name + " - Set User Nickname to " + BeamNetwork.NickName);
    }

    /// <summary>
    /// Create a Room with the given roomID
    /// </summary>
    public void CreateRoom(string roomID)
    {
        // Debug
        if (debugging)
            Debug.Log(gameObject.name + " - CreateRoom - " + roomID);

        // Set the roomOptions
        RoomOptions roomOptions = new RoomOptions() { MaxPlayers = 15 };
        this.roomID = roomID;


        // Attempt to create the room with requested properties
        BeamNetwork.CreateRoom(roomID, roomOptions);

        // Open the loading page
        loadingPage.Open("Creating " + roomID);
    }

    /// <summary>
    /// Join the room with the given RoomInfo
    /// </summary>
    /// <param name="room"></param>
    public void JoinRoom (RoomInfo room)
    {
        JoinRoom(room.Name);
    }

    /// <summary>
    /// Join the room with the given name [roomID]
    /// </summary>
    public void JoinRoom (string roomID)
    {
        feedbackText.text = string.Empty;

        // Set the roomID
        this.roomID = roomID;

        // Debug
        if (debugging)
            Debug.Log(gameObject.name + " - JoinRoom - " + roomID);

        // Attempt to join the room
        BeamNetwork.JoinRoom(roomID);


        // Open the loading page
        loadingPage.Open("Joining " + roomID);
    }

    public void Disconnect ()
    {
        feedbackText.text = string.Empty;

        if (debugging)
            Debug.Log(gameObject.name + " - Disconnect");

        BeamNetwork.Disconnect();

    }

    #endregion External Functions


    #region - MonoBehaviourBeamCallbacks -

    public override void OnConnectedToMaster ()
    {
        // Set the userName
        SetUserInfo();

        // Connected
        isConnecting = false;

        // Close LoadingPage
        loadingPage.Close();

        // If in offlinemode: Go straight to creating a local session. Else: Open the JoinRoomPage
        if (BeamNetwork.OfflineMode)
            CreateRoom("Local Session");
        else
            joinRoomPage.OpenPage();
    }

    public override void OnCreatedRoom ()
    {
        // Debug
        if (debugging)
            Debug.Log(gameObject.name + " - OnCreatedRoom - " + BeamNetwork.CurrentRoom.Name);
    }

    public override void OnCreateRoomFailed (short returnCode, string message)
    {
        // Debug
        if (debugging)
            Debug.Log(gameObject.name + " - OnCreateRoomFailed - " + message);

        // Close LoadingPage
        loadingPage.Close();

        // Provide feedback
        feedbackText.text = "Failed to create session - " + message;
    }

    public override void OnJoinedRoom()
    {
        // Debug
        if (debugging)
            Debug.Log(gameObject.name + " - OnJoinedRoom - " + BeamNetwork.CurrentRoom.Name);

        // Close LoadingPage
        loadingPage.Close();

        // Load workspace scene
        SceneLoader.instance.LoadScene(RelaySceneIndex.WORKSPACE, "Loading Relay Workspace", false);
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        // Debug
        if (debugging)
            Debug.Log(gameObject.name + " - OnJoinRoomFailed - " + message, this);

        // Close LoadingPage
        loadingPage.Close();

        // Provide feedback
        feedbackText.text = "Failed to join session - " + message;
    }

    public override void OnLeftRoom ()
    {
        // Debug
        if (debugging)
            Debug.Log(gameObject.name + " - OnLeftRoom", this);

        // Close LoadingPage
        loadingPage.Close();
    }

    public override void OnDisconnected (DisconnectCause cause)
    {
        // Debug
        if (debugging)
            Debug.Log(gameObject.name + " - OnDisconnected", this);

        // Close the LoadingPage
        if (loadingPage != null)
            loadingPage.Close();

        // If Connecting: Provide feedback
        if (isConnecting)
        {
            feedbackText.text = "Failed to connect to network - " + cause.ToString();
            isConnecting = false;
        }
    }

    public override void OnPlayerEnteredRoom (Player newPlayer)
    {
        // Debug
        if (debugging)
            Debug.Log(gameObject.name + " - OnPlayerEnteredRoom - " + newPlayer.NickName, this);

    }

    public override void OnPlayerLeftRoom (Player otherPlayer)
    {
        // Debug
        if (debugging)
            Debug.Log(gameObject.name + " - OnPlayerLeftRoom - " + otherPlayer.NickName, this);

    }

    public override void OnPlayerPropertiesUpdate (Player targetPlayer, Hashtable changedProps)
    {
        // Debug
        if (debugging)
            Debug.Log(gameObject.name + " - OnPlayerPropertiesUpdate", this);

        base.OnPlayerPropertiesUpdate(targetPlayer, changedProps);
    }

    public override void OnRoomPropertiesUpdate (Hashtable propertiesThatChanged)
    {
        // Debug
        if (debugging)
            Debug.Log(gameObject.name + " - OnRoomPropertiesUpdate", this);

        base.OnRoomPropertiesUpdate(propertiesThatChanged);
    }

    public override void OnRoomListUpdate (List<RoomInfo> roomList)
    {
        // Update the known rooms
        foreach (RoomInfo room in roomList)
        {
            if (rooms.ContainsKey(room.Name))
            {
                if (room.RemovedFromList)
                    rooms.Remove(room.Name);
                else
                    rooms[room.Name] = room;
            }
            else if (!room.RemovedFromList)
            {
                rooms[room.Name] = room;
            }
        }

        // Debug
        if (debugging)
        {
            string roomNames = "";
            foreach (KeyValuePair<string, RoomInfo> entry in rooms)
                roomNames = roomNames + " - " + entry.Key + "\n";

            Debug.Log(gameObject.name + " - OnRoomListUpdate\nRooms:\n" + roomNames, this);
        }
    }

    #endregion - MonoBehaviourBeamCallbacks -


    #region - Testing -

    private void OnGUI()
    {
    }
    #endregion - Testing -

    public int port = 1300;
    public Dictionary<string, RoomInfo> rooms = new Dictionary<string, RoomInfo>();
    private string testRoomID = "testroom";
}
