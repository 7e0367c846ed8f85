/*
 * The callback interfaces that components implement and register with
 * BeamNetwork.AddCallbackTarget (connection, matchmaking, in-room, lobby, events, ownership) or
 * with BeamView.AddCallbackTarget (owner changes of one view).
 */
using System.Collections;
using System.Collections.Generic;

namespace BeamNetworking
{
    public interface IConnectionCallbacks
    {
        /// <summary>The socket is open and the server answered; authentication follows.</summary>
        void OnConnected();

        /// <summary>Authenticated (or offline mode switched on): rooms can be created and joined.</summary>
        void OnConnectedToMaster();

        void OnDisconnected(DisconnectCause cause);
    }

    public interface IMatchmakingCallbacks
    {
        void OnCreatedRoom();

        void OnCreateRoomFailed(short returnCode, string message);

        void OnJoinRoomFailed(short returnCode, string message);

        void OnJoinedRoom();

        void OnLeftRoom();
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);

        void OnPlayerLeftRoom(Player otherPlayer);

        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);

        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);

        void OnMasterClientSwitched(Player newMasterClient);
    }

    public interface ILobbyCallbacks
    {
        void OnRoomListUpdate(List<RoomInfo> roomList);
    }

    public interface IOnEventCallback
    {
        void OnEvent(EventData eventData);
    }

    public interface IBeamOwnershipCallbacks
    {
        /// <summary>Called on the client that controls targetView when another player asks for it.</summary>
        void OnOwnershipRequest(BeamView targetView, Player requestingPlayer);

        void OnOwnershipTransfered(BeamView targetView, Player previousOwner);
    }

    /// <summary>
    /// Marks what BeamView.AddCallbackTarget accepts.
    /// </summary>
    public interface IBeamViewCallback
    {
    }

    public interface IOnBeamViewOwnerChange : IBeamViewCallback
    {
        void OnOwnerChange(Player newOwner, Player previousOwner);
    }
}
