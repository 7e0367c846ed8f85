/*
 * Defines the text wire format for network messages: command-name constants, delimiter characters
 * and the chunk size. Builders join a type, a player ID and a payload into one command string.
 * Object payloads are turned into JSON first, and user names are stripped of the delimiters so
 * they cannot split a message.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NetworkDataProtocol {
    public enum NetworkCode {
        AssemblyUpdate,
        AssignHost,
        AssignID,
        AvatarUpdate,
        ConnectedUsers,
        HostDisconnect,
        HostScene,
        ObjectCreate,
        ObjectUpdate,
        PlayerDisconnect,
        RequestHost,
        RequestID,
        RequestScene,
        ResetScene,
        SceneInfo
    }
    public const string CODE_ASSEMBLYCREATE = "AssemblyCreate";
    public const string CODE_ASSEMBLYUPDATE = "AssemblyUpdate";

    public const string CODE_AVATARUPDATE = "AvatarUpdate";
    public const string CODE_AVATARUPDATES = "AvatarUpdates";

    public const string CODE_ASSIGNHOST = "AssignHost";
    public const string CODE_ASSIGNID = "AssignID";

    public const string CODE_CONNECTEDPLAYERS = "ConnectedPlayers";

    public const string CODE_DRONECREATE = "DroneCreate";
    public const string CODE_DRONEUPDATE = "DroneUpdate";

    public const string CODE_HOSTDISCONNECT = "HostDisconnect";
    public const string CODE_HOSTSCENE = "HostScene";

    public const string CODE_NETWORKOBJECT = "NetworkObject";
    public const string CODE_NETWORKOBJECTDONE = "NetworkObjectDone";
    public const string CODE_NETWORKOBJECTS = "NetworkObjects";

    public const string CODE_OBJECTCREATE = "ObjectCreate";
    public const string CODE_OBJECTUPDATE = "ObjectUpdate";

    public const string CODE_PLAYERDISCONNECT = "PlayerDisconnect";

    public const string CODE_REQUESTHOST = "RequestHost";
    public const string CODE_REQUESTID = "RequestID";
    public const string CODE_REQUESTOBJECT = "RequestObject";

    public const string CODE_REQUESTSCENE = "RequestScene";
    public const string CODE_RESETSCENE = "ResetScene";
    public const string CODE_SCENEINFO = "SceneInfo";

    // Network Indicators
    public static char INDICATOR_PARAMETER = '|';
    /// <summary>
    /// The command marker ends each message built by FormMessage, and the parameter marker
    /// separates its fields.
    /// </summary>
    public static char INDICATOR_COMMAND = '~';
    public static char INDICATOR_ENDOFMESSAGE = '`';
    /// <summary>
    /// Number of characters per chunk in ModelTransfer.
    /// </summary>
    public static int SIZE_STRINGCHUNK = 2048;

    // Formatting Messages
    public static string FormMessage(string messageType, int playerID, object obj) {
        // A failed serialization gives an empty payload rather than an error.
        string str = Helper.ToJson(obj);
        return FormMessage(messageType, playerID, str);
    }
    public static string FormMessage(string messageType, int playerID, string str = "") {
        // E.g. ("AssignID", 0, "7") gives AssignID|0|7~. A payload containing | or ~ would add
        // fields or end the command early.
        return $"{ messageType }{ INDICATOR_PARAMETER }{ playerID }{ INDICATOR_PARAMETER }{ str }{ INDICATOR_COMMAND }";
    }

    /// <summary>
    /// Builds a Client ID message.
    /// </summary>
    public static string HandshakeMessage(int id) {
        // The ID travels as the payload with 0 as the player ID, e.g. AssignID|0|7~ for 7.
        return FormMessage(CODE_ASSIGNID, 0, id.ToString());
    }

    public static string EnsureUsername(string username) {
        // Drops every delimiter character, then keeps at most 20 characters: "a|b~c" gives "abc".
        // A null name throws.
        string filteredName = "";
        var badWords = new List<char> { INDICATOR_PARAMETER, INDICATOR_COMMAND, INDICATOR_ENDOFMESSAGE };
        foreach(char c in username) {
            if(!badWords.Contains(c))
                filteredName += c;
        }
        if(filteredName.Length > 20)
            filteredName = filteredName.Substring(0, 20);
        return filteredName;
    }
}
