using System.Collections.Generic;
using UnityEngine;
using BeamNetworking;

public delegate void NetworkUserManagerEventHandler(NetworkUserManagerEventArgs e);

public class NetworkUserManagerEventArgs
{
    public NetworkUser user;
}

public class NetworkUserManager : MonoBehaviourBeamCallbacks, IOnEventCallback
{
    public static NetworkUserManager instance;

    public event NetworkUserManagerEventHandler UserCreated;
    public event NetworkUserManagerEventHandler UserDestroyed;

    [Header("User Spawning")]
    public string resourcesPath = "";

    [Header("Local User")]
    public NetworkUser localUser;

    [Header("All Users")]
    public List<NetworkUser> allUsers;

    public GameObject userPrefab;
    public Transform[] spawnPoints;
    public bool autoCreateUser = true;
    public bool dontDestroyOnLoad;

    [Header("FOR TESTING")]
    public bool debugging;

    // Protected Variables
    protected Vector3 pos = Vector3.zero;
    protected Quaternion rot = Quaternion.identity;

    // Constant Variables
    public const byte USER_CREATED = 175;
    public const byte USER_DESTROYED = 176;


    /// <summary>
    /// Create a non-instance of the local user for each individual
    /// </summary>
    public virtual void CreateLocalUser ()
    {
        // If the NetworkUser exists: return
        if (NetworkUser.localUserInstance != null)
            return;

        // Debug
        if (debugging)
            Debug.Log(name + " - CreateLocalUser", gameObject);

        // Create the User
        string prefabPath = GetUserPrefabPath();

        GameObject userObject;

        // If spawn points exist, assign based on assigned order
        if (spawnPoints != null && spawnPoints.Length > 0)
        {
            int index = (BeamNetwork.PlayerList.Length - 1) % spawnPoints.Length;
            pos = spawnPoints[index].position;
            rot = spawnPoints[index].rotation;
        }
        // Else: Spawn in the awake position

        userObject = BeamNetwork.Instantiate(prefabPath, pos, rot);

        // Don't Destroy user on load
        if (dontDestroyOnLoad)
            DontDestroyOnLoad(userObject);

        // Register the NetworkUser
        localUser = userObject.GetComponent<NetworkUser>();
        int userViewID = BeamView.Get(userObject).ViewID;

        // Send event letting everyone know this NetworkUser was created
        SendUserCreated(userViewID);
    }

    /// <summary>
    /// Destroy the NetworkUser that was registered to the NetworkUserController on First Join
    /// </summary>
    public virtual void DestroyLocalUser ()
    {
        // If user is not null: Destroy
        if (localUser != null)
            BeamNetwork.Destroy(localUser.gameObject);
    }

    public virtual void RespawnLocalUser ()
    {
        if (localUser != null)
        {
            // Teleport User to spawn point
            Transform userTransform = localUser.gameObject.transform;
            userTransform.position = pos;
            userTransform.rotation = rot;
        }
    }

    /// <summary>
    /// Returns the user with the corresponding assigned player
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public virtual NetworkUser GetUser (Player player)
    {
        foreach (NetworkUser user in allUsers)
        {
            if (user.Player == player)
                return user;
        }
        return null;
    }

    protected virtual void Awake ()
    {
        // Find instances of multiple managers and delete all but this one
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
            Debug.Log(name + " - Awake", gameObject);
    }

    protected virtual void Start ()
    {
        // If in the right scene: Create the network user
        if (BeamNetwork.InRoom)
        {
            if (autoCreateUser)
                CreateLocalUser();

            RespawnLocalUser();
        }
    }

    /// <summary>
    /// Returns string path of user prefab based on modality
    /// </summary>
    /// <returns></returns>
    protected virtual string GetUserPrefabPath ()
    {
        return resourcesPath + userPrefab.name;
    }


    #region - Events -

    protected virtual void SendUserCreated(int beamViewID)
    {
        // Debug
        if (debugging)
            Debug.Log(name + " - SendUserCreated", gameObject);

        // Set data content
        object[] content = new object[] { beamViewID };

        // Send to all users and cache in the room
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All, CachingOption = EventCaching.AddToRoomCache };

        // Send Join Request from this user
        BeamNetwork.RaiseEvent(USER_CREATED, content, raiseEventOptions, SendOptions.SendReliable);
    }

    protected virtual void OnUserCreated (int beamViewID)
    {
        // Get the NetworkUser
        BeamView view = BeamView.Find(beamViewID);
        NetworkUser user = view.gameObject.GetComponent<NetworkUser>();

        // Debug
        if (debugging)
            Debug.Log(name + " - OnUserCreated", user.gameObject);

        // Add the user to our users
        SharedMethods.AddListValue(allUsers, user, true);

        // Invoke any corresponding user manager events
        UserCreated?.Invoke(SetUserEventArgs(user));
    }

    protected virtual NetworkUserManagerEventArgs SetUserEventArgs(NetworkUser user)
    {
        return new NetworkUserManagerEventArgs
        {
            user = user
        };
    }


    public void OnEvent (EventData beamEvent)
    {
        if (beamEvent.Code == USER_CREATED)
        {
            // Parse content
            object[] dataArray = (object[])beamEvent.CustomData;
            int beamViewID = (int)dataArray[0];

            // User created: Add to active users
            OnUserCreated(beamViewID);
        }
    }

    #endregion - Events -


    #region - MonoBehaviourBeamCallbacks -

    public override void OnJoinedRoom ()
    {
    }

    public override void OnLeftRoom ()
    {
        // Destroy the local user
        DestroyLocalUser();
    }

    public override void OnPlayerLeftRoom (Player otherPlayer)
    {
        // User left: Remove from active users
        NetworkUser user = allUsers.Find(u => u.BeamView.OwnerActorNr == otherPlayer.ActorNumber);
        if (user != null)
        {
            allUsers.Remove(user);
            UserDestroyed?.Invoke(SetUserEventArgs(user));
        }
    }

    #endregion - MonoBehaviourBeamCallbacks -
}
