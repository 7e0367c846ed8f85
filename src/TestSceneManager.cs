/*
 * Provides test hooks for the networking layer. Public methods connect to a master server at the
 * configured ip and port, disconnect, and create, join or leave one fixed room. Each overridden
 * callback logs its event name and then calls the base implementation, so the base behaviour for
 * these events still runs. Failed room creation and failed joins also log the message that comes
 * back.
 */
using BeamNetworking;
using System.Collections;
using UnityEngine;

public class TestSceneManager : MonoBehaviourBeamCallbacks
{
    /// <summary>
    /// These are the target for Connect, and since both are public they can be set in the
    /// Inspector.
    /// </summary>
    public string ip = "127.0.0.1";
    public int port = 3333;

    public void Connect()
    {
        BeamNetwork.ConnectToMaster(ip, port);
    }

    public void Disconnect()
    {
        BeamNetwork.Disconnect();
    }

    public void CreateRoom()
    {
        // Creating and joining both use the literal name TestRoom, so one client creates the room
        // and the others join that same room.
        BeamNetwork.CreateRoom("TestRoom", null, null);
    }

    public void JoinRoom()
    {
        BeamNetwork.JoinRoom("TestRoom", null);
    }

    public void LeaveRoom()
    {
        BeamNetwork.LeaveRoom();
    }

    public override void OnConnected()
    {
        Debug.Log("OnConnected");
        base.OnConnected();
    }

    public override void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToMaster");
        base.OnConnectedToMaster();
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.Log("OnDisconnected");
        base.OnDisconnected(cause);
    }

    public override void OnCreatedRoom()
    {
        Debug.Log("OnCreatedRoom");
        base.OnCreatedRoom();
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        Debug.Log("OnCreateRoomFailed " + message);
        base.OnCreateRoomFailed(returnCode, message);
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom");
        base.OnJoinedRoom();
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        Debug.Log("OnJoinRoomFailed " + message);
        base.OnJoinRoomFailed(returnCode, message);
    }

    public override void OnLeftRoom()
    {
        Debug.Log("OnLeftRoom");
        base.OnLeftRoom();
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        Debug.Log("OnPlayerEnteredRoom");
        base.OnPlayerEnteredRoom(newPlayer);
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        Debug.Log("OnPlayerLeftRoom");
        base.OnPlayerLeftRoom(otherPlayer);
    }

    public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
    {
        Debug.Log("OnPlayerPropertiesUpdate");
        base.OnPlayerPropertiesUpdate(targetPlayer, changedProps);
    }

    public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {
        Debug.Log("OnRoomPropertiesUpdate");
        base.OnRoomPropertiesUpdate(propertiesThatChanged);
    }
}
