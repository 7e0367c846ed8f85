/*
 * Runs the workspace session flow and menus on top of RelaySceneManager. On Start a player outside
 * a room is sent to the launcher. The session leader (master client) chooses a project, and other
 * players read the project info the leader published in a room custom property and open it through
 * the network project page. Project changes by the leader go to a vote when others are present,
 * scene commands check for unsaved changes first, and the room-property and master-switch
 * callbacks keep each player's pages and project in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BeamNetworking;
using UnityEngine;
using VRTK;
using SFB;

public class RelayWorkspaceUIManager : MonoBehaviourBeamCallbacks
{
    public static RelayWorkspaceUIManager instance;

    private static readonly CancellationTokenSource s_cts = new CancellationTokenSource();

    public KeyCode openMainMenuKey = KeyCode.Escape;
    /// <summary>
    /// OnRoomPropertiesUpdate checks this key, while the leader publishes under
    /// RelaySceneManager.networkProjectKey; both hold the same text.
    /// </summary>
    public static string networkProjectKey = "netproj";

    [Header("Select Project Page")]
    public SelectProjectPage selectProjectPage;
    [Header("Waiting Page")]
    public WaitingPage waitingPage;
    [Header("Open Network Project Page")]
    public OpenNetworkProjectPage2 openNetworkProjectPage;
    [Header("Open Project Voting Page")]
    public OpenProjectVotingPage openProjectVotingPage;
    [Header("Pause Page")]
    public PausePage pausePage;
    [Header("Open Scene Page")]
    public OpenScenePage openScenePage;
    [Header("Feedback")]
    public FeedbackText feedbackText;

    [Header("Popups")]
    public Popup popup;
    public Popup_Input inputPopup;

    public PlayerPlatform playerPlatform;

    /// <summary>
    /// The project info last read from the room or published by this player; null when there is
    /// none.
    /// </summary>
    Hashtable networkProjectInfo;

    bool networkProjectIsLoaded;
    /// <summary>
    /// Events fire only when the value changes: true raises NetworkProjectLoaded with the current
    /// project, false raises NetworkProjectChanged.
    /// </summary>
    public bool NetworkProjectIsLoaded {
		get { return networkProjectIsLoaded; }
		set {
			if(networkProjectIsLoaded != value) {
                networkProjectIsLoaded = value;
                if(value) {
                    if(NetworkProjectLoaded != null)
                        NetworkProjectLoaded(RelaySceneManager.instance.currentProject);
				}
				else {
                    if(NetworkProjectChanged != null)
                        NetworkProjectChanged();
				}
			}
		}
	}
    
    public Action NetworkProjectChanged;
    public Action<RelayProject> NetworkProjectLoaded;

    #region Unity Methods
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            UnityEngine.Object.Destroy(this.gameObject);
            return;
        }
        instance = this;

        pausePage.Close();
        openScenePage.Close();
        openProjectVotingPage.Close();
    }
    /// <summary>
    /// The leader picks a project, and every other player fetches the one in the room.
    /// </summary>
    private void Start()
    {
        if(!BeamNetwork.InRoom)
		{
            BeamNetwork.LoadLevel(RelaySceneIndex.LAUNCHER);
            return;
		}

        if(BeamNetwork.IsMasterClient)
            selectProjectPage.Open();
        else
            GetNetworkProject();
    }

    /// <summary>
    /// Resets the local state and locks the pause page before fetching. If the room has no project
    /// yet, the waiting page stays open until OnRoomPropertiesUpdate calls this again. A failed
    /// open disconnects the player.
    /// </summary>
    async void GetNetworkProject()
    {
        if(BeamNetwork.IsMasterClient)
            return;
        
        networkProjectInfo = null;
        PausePage.toggleable = false;
        NetworkProjectIsLoaded = false;

        if(BeamNetwork.CurrentRoom.CustomProperties.ContainsKey(networkProjectKey))    
        {
            networkProjectInfo = (Hashtable)BeamNetwork.CurrentRoom.CustomProperties[networkProjectKey];

            Task<bool> getNetworkProjectTask = openNetworkProjectPage.OpenNetworkProject( networkProjectInfo );
            try
            {
                if(await getNetworkProjectTask)
                {
                    PausePage.toggleable = true;
                    NetworkProjectIsLoaded = true;
                }
                else
                    Disconnect();
            }
            catch (Exception e)
            {
                // Closing the page cancels the wait when this player becomes the leader, who
                // chooses the project instead.
                if(!(e is OperationCanceledException))
                {
                    Debug.LogException(e);
                    Disconnect();
                }
            }
        }
        else
            waitingPage.Open();
    }

    void Update()
    {
        if(Input.GetKeyDown(openMainMenuKey))
            pausePage.ToggleMenu( true );
    }
    #endregion

    /// <summary>
    /// Both pages close only when the scene actually opened.
    /// </summary>
    public async void OpenScene( string sceneName )
    {
        if (await instance.OpenSceneAsync(sceneName))
		{
		    openScenePage.Close();
            pausePage.Close();
        }
    }

    public async void ImportModel()
    {
        await instance.ImportModelAsync();
    }

    /// <summary>
    /// A leader with others present must confirm; button index 1 is Cancel. Choosing Cancel in the
    /// unsaved-changes prompt also keeps the player in the session.
    /// </summary>
    public async void LeaveSessionAsync()
    {
        if(BeamNetwork.IsMasterClient && BeamNetwork.CurrentRoom.PlayerCount > 1)
        {
           int result = await popup.ShowPopupAsync("Leave Network Session", "Are you sure you want to leave?\nIf you leave, another player will be made session leader", new string[]{"Leave", "Cancel"});

           if(result == 1)//Cancel
           {
                return;
           }
        }
         
        if(await CheckSceneSaveAsync())
            Disconnect();
    }

    /// <summary>
    /// Iterates over a copy of the other players while closing each of their connections, then
    /// leaves as well.
    /// </summary>
    void CloseSession()
    {
        foreach (Player player in new List<Player>(BeamNetwork.PlayerListOthers))
        {
            Debug.Log("Kicking " + player.NickName);
            BeamNetwork.CloseConnection(player);
        }
        Disconnect();
    }
    #region Platform Methods

    /// <summary>
    /// The platform's enum value is used as the SDK setup index, and the field changes only when
    /// VRTK reports a successful load.
    /// </summary>
    public void SetPlayerPlatform(PlayerPlatform playerPlatform)
    {
        if (this.playerPlatform != playerPlatform)
        {
            var xrSetups = VRTK_SDKManager.GetAllSDKSetups();
            bool successfulLoad = VRTK_SDKManager.AttemptTryLoadSDKSetup((int)playerPlatform, true, xrSetups);
            if (successfulLoad)
                this.playerPlatform = playerPlatform;
        }
    }
    #endregion

    #region Project Methods
    /// <summary>
    /// On failure, Start runs again, sending the player back to project selection, to the network
    /// fetch or to the launcher.
    /// </summary>
    public bool CheckProjectIsLoaded()
	{
        if(RelaySceneManager.instance.ProjectIsLoaded)
            return true;
        Debug.LogError("PROJECT NOT LOADED");
        Start();
        return false;
    }
    /// <summary>
    /// Refuses blank paths and existing folders, so CreateProject always starts from a new folder.
    /// Unsaved changes are handled before the folder is created.
    /// </summary>
    public async Task<bool> CreateProjectAsync(string projectPath)
    {
        if (!string.IsNullOrWhiteSpace(projectPath))
        {
            if(RelaySceneManager.instance.ProjectIsLoaded
                && !await CheckSceneSaveAsync())
                return false;

            if (Directory.Exists(projectPath))
            {
                Debug.Log("A folder with that name already exists");
                return false;
            }

            var projectToOpen = RelaySceneManager.instance.CreateProject(projectPath);

            if (await instance.OpenProjectAsync(projectToOpen))
                return true;
        }
        return false;
    }

    public async Task<bool> OpenProjectAsync()
    {
        if (!BeamNetwork.IsMasterClient)
        {
            Debug.LogError("Can not open Project unless you are the Session Leader");
            return false;
        }
        // Only a single chosen folder is accepted; any other result returns false.
        string[] paths = StandaloneFileBrowser.OpenFolderPanel("Open Project Folder", null, false);

        if (paths != null && paths.Length == 1)
        {
            RelayProject newProject = new RelayProject(paths[0]);
            return await OpenProjectAsync(newProject);
        }
        return false;
    }
    /// <summary>
    /// For the leader, when others are present, this returns true as soon as the vote starts,
    /// before any project has loaded. After loading, only the leader publishes the project info for
    /// the room. Every successful load is added to the recent projects.
    /// </summary>
    public async Task<bool> OpenProjectAsync(RelayProject project)
    {
        if(!project.IsValid)
        {
            feedbackText.ShowFeedback("Selected folder is not a valid Project folder", FeedbackText.FeedbackType.Error);
            return false;
        }
        if(RelaySceneManager.instance.ProjectIsLoaded && RelaySceneManager.instance.currentProject.Equals(project))
        {
            feedbackText.ShowFeedback("Selected Project is already open", FeedbackText.FeedbackType.Info);
            return false;
        }
        // The leader's change of project, while others are in the session, goes to their vote;
        // the vote's own opening comes back here while its page is still open.
        if(BeamNetwork.IsMasterClient && RelaySceneManager.instance.ProjectIsLoaded && BeamNetwork.CurrentRoom.PlayerCount > 1 && !openProjectVotingPage.IsOpen)
        {
            openProjectVotingPage.StartVote(project);
            return true;
        }
        if(RelaySceneManager.instance.ProjectIsLoaded
            && !await CheckSceneSaveAsync())
            return false;

        if (await RelaySceneManager.instance.LoadProjectAsync(project))
        {
            if(BeamNetwork.IsMasterClient)
            {
                NetworkProjectIsLoaded = true;

                networkProjectInfo = project.Info;
                Hashtable netprojHash = new Hashtable();
                netprojHash.Add(RelaySceneManager.networkProjectKey, networkProjectInfo);
                BeamNetwork.CurrentRoom.SetCustomProperties(netprojHash);
            }
            RecentProjectsManager.AddProjectToRecents( project );

            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when there is nothing to save, after a successful save, or for Don't Save. Any
    /// other popup result counts as Cancel and returns false.
    /// </summary>
    public async Task<bool> CheckSceneSaveAsync()
    {
        if(!RelaySceneManager.instance.currentScene.Dirty)
            return true;
        int result = await popup.ShowPopupAsync("Unsaved Scene Changes", "Save your changes to the current Scene?", new string[]{"Save", "Don't Save", "Cancel"});

        if(result == 0) // Save
        {
            return await SaveSceneAsync();
        }
        else if (result == 1) // Dont Save
        {
            return true;
        }
        else // Cancel
        {
            return false;
        }
    }
    #endregion


    #region Scene Methods
    public async Task<bool> NewSceneAsync()
    {
        if (!BeamNetwork.IsMasterClient)
        {
            Debug.LogError("Can not open new Scene unless you are the Session Leader");
            return false;
        }
        if(!CheckProjectIsLoaded())
            return false;

        // The && keeps NewScene from running when the save check is cancelled or fails.
        return await CheckSceneSaveAsync() && RelaySceneManager.instance.NewScene();
    }

    public async Task<bool> SaveSceneAsync()
    {
        if(!CheckProjectIsLoaded())
            return false;

        if(!RelaySceneManager.instance.currentScene.Dirty)
            return true;

        // A scene without a name, or one the project does not list, needs a name first; otherwise
        // its own file is overwritten.
        if(string.IsNullOrWhiteSpace(RelaySceneManager.instance.currentScene.name)
            || RelaySceneManager.instance.currentProject.GetScene(RelaySceneManager.instance.currentScene.name) == null)
            return await SaveSceneAsAsync();
        return RelaySceneManager.instance.SaveSceneAs( RelaySceneManager.instance.currentScene.name );
    }

    /// <summary>
    /// Asks repeatedly until it saves or the input popup returns a blank name, which gives false. A
    /// name such as "Plan/A" contains an invalid file-name character, so an error is shown and the
    /// prompt opens again with the same text. Declining to overwrite an existing scene also asks
    /// again.
    /// </summary>
    public async Task<bool> SaveSceneAsAsync()
    {
        if(!CheckProjectIsLoaded())
            return false;
        
        string sceneName = "New Scene";
        while(!string.IsNullOrWhiteSpace(sceneName))
        {
            sceneName = await inputPopup.ShowPopup("Save Scene", "Scene Name", "Save", sceneName);
            if(!string.IsNullOrWhiteSpace(sceneName))
            {
                if (sceneName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    // This popup is not awaited, so the name prompt reopens at once.
                    popup.ShowPopup("Error", "Invalid File Name");
                }
                else if(File.Exists(Path.Combine(RelaySceneManager.instance.currentProject.projectFolder, sceneName + ".rscene")))
                {
                    int result = await popup.ShowPopupAsync("Scene Already Exists", "A Scene with that name already exists.\nWould you like to overwrite it?", new string[]{"Overwrite", "Cancel"});
                    if(result == 0)
                    {
                        return RelaySceneManager.instance.SaveSceneAs(sceneName);
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                    return RelaySceneManager.instance.SaveSceneAs( sceneName );
            }
        }
        return false;
    }

    public async Task<bool> OpenSceneAsync( string sceneName )
    {
        if(!BeamNetwork.IsMasterClient)
        {
            Debug.LogError("Can not open scene unless you are the Session Leader");
            return false;
        }
        if(!CheckProjectIsLoaded())
            return false;

        if(!await CheckSceneSaveAsync())
            return false;

        // The scene is looked up by name in the current project and passed to LoadScene.
        RelayScene scene = RelaySceneManager.instance.currentProject.GetScene( sceneName );
        return RelaySceneManager.instance.LoadScene( scene );
    }

    /// <summary>
    /// Several files may be chosen, and they import one after another. The result is true whenever
    /// any files were chosen, even if individual imports fail.
    /// </summary>
    public async Task<bool> ImportModelAsync()
    {
        if(!CheckProjectIsLoaded())
            return false;

        var extensions = new[] {
            new ExtensionFilter("Model Files", "glb", "gltf"),
        };
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Import Model", null, extensions, true);
        if (paths != null && paths.Length >= 1)
        {
            foreach(string path in paths)
            {
                await RelaySceneManager.instance.ImportModel(path);
            }
            return true;
        }
        return false;
    }
    #endregion


    #region Networking Callbacks
    /// <summary>
    /// The leader ignores the change because it published the property. Other players refetch only
    /// when no vote page is open and the published name differs from their current project.
    /// </summary>
    public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {
        if(propertiesThatChanged.ContainsKey(networkProjectKey))
        {
            if(BeamNetwork.IsMasterClient)
            {
                return;
            }
            // A project the vote is opening here, or has opened, needs no locating.
            Hashtable info = propertiesThatChanged[networkProjectKey] as Hashtable;
            if(openProjectVotingPage.IsOpen || (info != null && (string)info["name"] == RelaySceneManager.instance.currentProject?.Name))
                return;
            if(waitingPage.IsOpen)
                waitingPage.Close();

            GetNetworkProject();
        }
    }

    /// <summary>
    /// A new leader that knows of a project it has not loaded hands leadership to the first other
    /// player whose status is Active. If no such player exists, it clears the published project and
    /// chooses one itself. A leader with no project info chooses one. A handed-off leadership
    /// returns before any feedback is shown.
    /// </summary>
    public override void OnMasterClientSwitched(Player newMasterClient) {
        base.OnMasterClientSwitched(newMasterClient);

        if(newMasterClient == BeamNetwork.LocalPlayer)
        {
            if (networkProjectInfo != null && !NetworkProjectIsLoaded)
            {
                // find player with project
                foreach (Player player in BeamNetwork.PlayerListOthers)
                {
                    if((RelayNetworkPlayerStatus)player.CustomProperties[RelayNetworkPlayer.playerStatusKey] == RelayNetworkPlayerStatus.Active)
                    {
                        BeamNetwork.SetMasterClient(player);
                        return;
                    }
                }
                openNetworkProjectPage.Close();
                networkProjectInfo = null;
                Hashtable netprojHash = new Hashtable();
                netprojHash.Add(RelaySceneManager.networkProjectKey, networkProjectInfo);
                BeamNetwork.CurrentRoom.SetCustomProperties(netprojHash);
                selectProjectPage.Open();
            }
            else if(networkProjectInfo == null)
            {
                if(waitingPage.IsOpen)
                    waitingPage.Close();
                selectProjectPage.Open();
            }
            feedbackText.ShowFeedback("You are now the Session Leader", FeedbackText.FeedbackType.Info);
        }
        else
        {
            feedbackText.ShowFeedback(newMasterClient.UserId + " is now the Session Leader", FeedbackText.FeedbackType.Info);
        }
    }

    public virtual void Disconnect()
    {
        BeamNetwork.Disconnect();
    }

    /// <summary>
    /// Leaving the room also disconnects, which leads to OnDisconnected.
    /// </summary>
    public override void OnLeftRoom()
    {
        base.OnLeftRoom();
        BeamNetwork.Disconnect();
    }

    /// <summary>
    /// Every disconnect, whatever its cause, returns the player to the launcher scene.
    /// </summary>
    public override void OnDisconnected(DisconnectCause cause)
    {
        SceneLoader.instance.LoadScene(RelaySceneIndex.LAUNCHER, "Loading Main Menu");
    }
    #endregion
}
