using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using TMPro;
using System.Text.RegularExpressions;

public class UI_Client : MonoBehaviour {

    /// <summary>
    /// Set in Awake; the last instance to wake is the one other code reaches through this field.
    /// </summary>
    public static UI_Client instance;

    /* Public  */
    [Header("TCP Networking")]
    public bool serverMenu = true;

    public int tcp_serverport = 3333;
    public int tcp_clientport = 3334;

    [Header("General Menu")]
    public GameObject optionsMenuObject;
    public TMP_InputField customIPText;
    public TMP_InputField customPortText;
    public TMP_InputField customUsername;

    /// <summary>
    /// Tracks whether the options menu is open; PauseUpdate() flips on this value, so it must stay
    /// in step with optionsMenuObject's active state.
    /// </summary>
    public bool optionsMenu = false;

    public GameObject popUpBox;
    public Text popUpText;

    /* Private */
    private GameObject UICamera;

    public GameObject playerController;

    /* Interface Type for Designation */
    private e_NetworkType networkType;

    /* Awake */
    private void Awake()
    {
        instance = this;
    }

    /* OnEnable */
    private void OnEnable()
    {
        // Every enable shows the menu camera in place of the player controller, so the object
        // starts in menu view.
        ActivateUICamera(true);
    }

    /* Update */
    private void Update()
    {
        if (!serverMenu)
        {
            // Escape releases any held drone before toggling the options menu, whether the menu is
            // opening or closing.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                NetworkManager_OLD.instance.ReleaseDroneControl();
                PauseUpdate();
            }

            else if (!optionsMenu)
            {
                // Attempt to drone switch
                if (Input.GetKeyDown(KeyCode.I))
                {
                    NetworkManager_OLD nManager = NetworkManager_OLD.instance;
                    bool droneState = playerController.activeInHierarchy;

                    playerController.SetActive(false);
                    // RequestDroneControl sits left of the &&, so it runs on every press. Traced:
                    // with the player controller active beforehand the result is false and the
                    // controller stays off; with it inactive and the request returning true, the
                    // controller is switched back on and control released.
                    bool enable = nManager.RequestDroneControl(0) && !droneState;

                    if (enable)
                    {
                        playerController.SetActive(true);
                        nManager.ReleaseDroneControl();
                    }
                }

                // Request scene reset
                if (Input.GetKeyDown(KeyCode.M))
                {
                    NetworkManager_OLD.instance.RequestSceneReset();
                }
            }
        }
    }

    /* Main Menu */
    public void StartClient()
    {
        // Main menu entry: starts as a client and leaves the options menu shut.
        StartClient(e_NetworkType.Client, false);
    }

    /* Option Menu */
    public void StartClient(e_NetworkType netType, bool pauseUpdate = true)
    {
        NetworkManager_OLD nManager = NetworkManager_OLD.instance;

        // Tell manager what type of network it is on
        if (nManager != null)
        {
            nManager.networkType = netType;
            // IP and port go through as the raw text of the input fields; nothing is parsed here.
            nManager.StartTCPClient(customIPText.text, customPortText.text);
        }

        // Menu camera off and player controller on, then the cursor is locked for play.
        ActivateUICamera(false);

        serverMenu = false;
        LockCursor(true);

        // Set username
        string username = NetworkDataProtocol.EnsureUsername(customUsername.text);
        if (username != "")
        {
            nManager.localAvatar.name = username;
        }

        // LoadSceneSuccess keeps the default true and calls PauseUpdate again afterwards, so the
        // two toggles cancel out.
        if (pauseUpdate)
        {
            PauseUpdate();
        }
    }

    /* Option Menu */
    public void StartOffline(bool loadedScene)
    {
        serverMenu = false;

        NetworkManager_OLD nManager = NetworkManager_OLD.instance;

        // Offline sessions always run as player 0.
        nManager.playerID = 0;

        // A loaded scene skips this cleanup because LoadSceneSuccess has just copied the scene's
        // models into this same Models folder, and deleting it here would remove them.
        if (!loadedScene)
        {
            LockCursor(true);
            ActivateUICamera(false);

            // Delete Models
            string pathString = Path.Combine(Application.dataPath, "Models");
            // Recursive delete, so model files left from an earlier session go too; a missing
            // folder is simply skipped.
            if (Directory.Exists(pathString))
            {
                Directory.Delete(pathString, true);
            }
        }

        else
        {
            PauseUpdate();
        }
    }

    /* Option Menu */
    public void RestartScene()
    {
        // Reloads the current scene by name, dropping every object created at runtime.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /* Option Menu */
    public void ReloadApplication()
    {
        // Build index 0, the first scene in the build settings.
        SceneManager.LoadScene(0);
    }

    /* Option Menu */
    public void ExitApplication()
    {
        Application.Quit();
    }

    /* Cursor */
    public void LockCursor(bool state)
    {
        if (state)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }

    /* Option Menu */
    public void PauseUpdate()
    {
        // Toggles: opens the menu when it is shut and shuts it when it is open.
        PauseUpdate(!optionsMenu);
    }

    /* Option Menu */
    public void PauseUpdate(bool pause)
    {
        // Closing hides the menu, locks the cursor and hands the view back to the player
        // controller; opening does the reverse.
        if (!pause)
        {
            optionsMenuObject.SetActive(false);
            optionsMenu = false;

            LockCursor(true);

            ActivateUICamera(false);
        }

        else
        {
            optionsMenuObject.SetActive(true);
            optionsMenu = true;

            LockCursor(false);

            ActivateUICamera(true);
        }
    }

    /// <summary>
    /// Enabling always destroys any previous UICamera and builds a new one, placed at the headset
    /// pose when VRTK finds a headset and at the origin otherwise. Disabling re-enables the player
    /// controller only while a UICamera exists, so a repeat call after the camera is gone leaves
    /// the controller untouched.
    /// </summary>
    public void ActivateUICamera(bool enable)
    {
        if (enable)
        {
            Transform headsetTransform = VRTK.VRTK_DeviceFinder.DeviceTransform(VRTK.VRTK_DeviceFinder.Devices.Headset);

            playerController.SetActive(false);

            if (UICamera != null)
            {
                Destroy(UICamera);
            }

            UICamera = new GameObject("UICamera");
            UnityEngine.Camera component = UICamera.AddComponent<Camera>();
            // The MainCamera tag lets Camera.main find this camera while the player rig is off.
            component.tag = "MainCamera";


            if (headsetTransform != null)
            {
                UICamera.transform.SetPositionAndRotation(headsetTransform.position, headsetTransform.rotation);
            }

            UICamera.SetActive(true);
        }

        else
        {
            if (UICamera != null)
            {
                playerController.SetActive(true);
                Destroy(UICamera);
            }
        }
    }

    /* Option Menu */
    public void DuplicateSelection()
    {
        NetworkManager_OLD.instance.DuplicateSelection();
    }

    /* Option Menu */
    public void LoadModel()
    {
        Debug.Log("Loading Model");
        SimpleFileBrowser.FileBrowser.OnSuccess s = new SimpleFileBrowser.FileBrowser.OnSuccess(LoadModelSuccess);
        SimpleFileBrowser.FileBrowser.OnCancel c = new SimpleFileBrowser.FileBrowser.OnCancel(LoadModelCancel);
        // File mode (folderMode false), starting in Application.dataPath; the extension is checked
        // only afterwards, in LoadModelSuccess.
        SimpleFileBrowser.FileBrowser.ShowLoadDialog(s, c, false, Application.dataPath, "Load .glb or .gltf model", "Load");
    }

    /* Load Model */
    public void LoadModelSuccess(string path)
    {
        // Case-sensitive test on the whole path: "C:/m/car.glb" passes, while "car.GLB" and
        // "car.gltf.bak" fail.
        if (!Regex.IsMatch(path, @"^.*[.](glb|gltf)$"))
        {
            // ShowPopup is started directly, bypassing ShowMessage's checks, so it shows even from
            // the main menu or over a visible message.
            StartCoroutine(ShowPopup("File chosen is not of type .glb or .gltf", 4));
            PauseUpdate();
            return;
        }

        try
        {
            NetworkManager_OLD networkManager = NetworkManager_OLD.instance;

            // Load Object
            GameObject loadedObject = FileHandling.LoadObjectFromGLTF(path);
            // The returned asset ID is used both for the copied file and for the scene object's
            // mID, so both refer to the same loaded model.
            int assetID = networkManager.AddLoadedModel(loadedObject, -1);

            // Copy file to Object (until more advanced save method)
            FileHandling.CopyModelToTemporarySave(path, assetID);

            // The clone goes into the scene. The original is deactivated only after cloning, so
            // the clone stays active and the original stays registered under assetID.
            GameObject newObject = Instantiate(loadedObject);
            loadedObject.SetActive(false);

            // Packet Data
            NetworkObjectModel networkObject = (NetworkObjectModel)networkManager.CreateNetworkObject(newObject, -1);
            networkObject.mID = assetID;

            // A new assembly wraps the single object, which is parented to it and then has its
            // position and rotation reset while its scale is kept.
            ObjectAssembly tempAssembly = networkManager.CreateNetworkAssembly(-1);
            networkObject.transform.parent = tempAssembly.transform;

            Transform myTransform = networkObject.transform;
            Helper.ParentTransform(tempAssembly.transform, ref myTransform, false);

            Helper.ResetTransformMinusScale(ref myTransform);

            // Add Component
            tempAssembly.Initialize(networkObject.gameObject, true);
        }
        catch (Exception ex)
        {
            // Any failure along the way is only logged, and the menu toggle below still runs.
            Debug.LogErrorFormat("File load error: {0}", ex); 
        }

        Debug.Log(string.Format("File selected '{0}'", path));

        // Toggles the menu, which closes it when the dialog was opened from the open options menu.
        PauseUpdate();
    }

    /* Load Model */
    public void LoadModelCancel()
    {
        Debug.Log("Cancelled model load");
        PauseUpdate();
    }

    /* Option Menu */
    public void LoadHostScene()
    {
        networkType = e_NetworkType.Host;
        LoadScene(networkType);
    }

    /* Option Menu */
    public void LoadClientScene()
    {
        networkType = e_NetworkType.Client;
        LoadScene(networkType);
    }

    /* Option Menu */
    public void LoadOfflineScene()
    {
        // Undefined marks offline; LoadSceneSuccess then starts the session through
        // StartOffline(true).
        networkType = e_NetworkType.Undefined;
        NetworkManager_OLD nManager = NetworkManager_OLD.instance;
        nManager.playerID = 0;

        LoadScene(networkType);
    }

    /* Provide Save File options to user */
    public void LoadScene(e_NetworkType networkType)
    {
        Debug.Log("Loading Scene");
        SimpleFileBrowser.FileBrowser.OnSuccess s = new SimpleFileBrowser.FileBrowser.OnSuccess(LoadSceneSuccess);
        SimpleFileBrowser.FileBrowser.OnCancel c = new SimpleFileBrowser.FileBrowser.OnCancel(LoadSceneCancel);
        // Folder mode: the user picks a scene folder, starting under
        // Application.dataPath/SceneData.
        SimpleFileBrowser.FileBrowser.ShowLoadDialog(s, c, true, Application.dataPath + "/SceneData", "Choose folder to load", "Load");
    }

    /* Load Scene */
    public void LoadSceneSuccess(string folderpath)
    {
        NetworkManager_OLD nManager = NetworkManager_OLD.instance;

        // The working Models folder is cleared and recreated on every load, so only this scene's
        // models remain in it.
        string pathString = Path.Combine(Application.dataPath, "Models");
        if (Directory.Exists(pathString))
        {
            Directory.Delete(pathString, true);
        }
        Directory.CreateDirectory(pathString);

        DirectoryInfo localDirectory = new DirectoryInfo(folderpath);
        FileInfo[] info = localDirectory.GetFiles();
        List<string> fileNames = new List<string>();
        // fileNames mirrors info in order, so an index found in fileNames addresses the same
        // FileInfo.
        foreach (FileInfo infoN in info)
        {
            fileNames.Add(infoN.Name);
        }

        // version.json is optional; scenesave.json is required.
        if (fileNames.Contains("version.json"))
        {
            int fileInfoIndex = fileNames.IndexOf("version.json");
            FileHandling.CheckCurrentVersion(info[fileInfoIndex].FullName);
        }

        SceneSave save = null;
        if (fileNames.Contains("scenesave.json"))
        {
            int fileInfoIndex = fileNames.IndexOf("scenesave.json");
            save = Helper.FromJson<SceneSave>(Helper.StringFromFile(info[fileInfoIndex].FullName));
        }

        // A missing scenesave.json or JSON that parses to null ends up here. The message appears
        // only if serverMenu is already false, and the manager restarts after 1 second.
        if (save == null)
        {
            ShowMessage("Invalid Scene has been selected. Returning to main menu.");
            nManager.TriggerRestart(1f);
            return;
        }

        // The loaded save becomes the manager's saveData, which SaveSceneSuccess later writes
        // back.
        nManager.saveData = save;

        // Load Models
        List<ModelSave> modelSaves = save.savedModels;
        if (modelSaves.Count > 0)
        {
            // Locate .gltf
            Dictionary <string, string> gltfNameToLocation = new Dictionary<string, string>();
            // Saved models sit in a Models subfolder of the scene folder, one subfolder per model,
            // and each subfolder's name is matched against ModelSave.modelName.
            string savedModelsPath = Path.Combine(folderpath, "Models");
            if (Directory.Exists(savedModelsPath))
            {
                FileHandling.CopyDirectory(savedModelsPath, pathString, true);

                DirectoryInfo modelDirectory = new DirectoryInfo(pathString);
                DirectoryInfo[] modelInfo = modelDirectory.GetDirectories();

                foreach (DirectoryInfo modelInfoN in modelInfo)
                {
                    FileInfo[] modelFileInfo = modelInfoN.GetFiles();

                    foreach (FileInfo modelFileInfoN in modelFileInfo)
                    {
                        if (Regex.IsMatch(modelFileInfoN.Name, @"^.*[.](glb|gltf)$"))
                        {
                            // Dictionary.Add throws on a repeated key, so each model subfolder
                            // must hold only one .glb or .gltf file.
                            gltfNameToLocation.Add(modelInfoN.Name, modelFileInfoN.FullName);
                        }
                    }
                }
            }

            // Models are registered under their saved mID before any scene object is rebuilt; a
            // ModelSave with no matching folder is skipped.
            foreach (ModelSave modelSave in modelSaves)
            {
                string modelFolderName = modelSave.modelName;

                if (gltfNameToLocation.ContainsKey(modelFolderName))
                {
                    GameObject loadedObject = FileHandling.LoadObjectFromGLTF(gltfNameToLocation[modelFolderName]);

                    int modelKey = modelSave.mID;
                    nManager.AddLoadedModel(loadedObject, modelKey);

                    // The loaded copy stays inactive and remains registered as the source for that
                    // mID.
                    loadedObject.SetActive(false);
                }
            }
        }

        List<SerializableObjectSaveIndex> allSaveIndex = save.objectSaveIndexes;
        ObjectSaves objectSaves = save.objectSaves;
        // Assemblies are collected in index order and reparented by BuildObjectHierarchy only
        // after all objects exist.
        List<AssemblySave> bottomUpAssemblies = new List<AssemblySave>();

        foreach (SerializableObjectSaveIndex saveIndex in allSaveIndex)
        {
            // Object types without a case are skipped, and a null from GetObjectSave also skips
            // the entry.
            switch (saveIndex.objectType)
            {
                case NetworkObjectType.Assembly:
                    {
                        AssemblySave assemblySave = (AssemblySave)objectSaves.GetObjectSave(saveIndex);

                        if (assemblySave != null)
                        {
                            bottomUpAssemblies.Add(assemblySave);
                            GameObject assembly = nManager.CreateNetworkAssembly(assemblySave.data.oID).gameObject;

                            Transform myTransform = assembly.transform;
                            Helper.UpdateTransformFromAssemblySave(ref myTransform, assemblySave);
                        }

                        break;
                    }
                case NetworkObjectType.Drone:
                    {
                        DroneSave droneSave = (DroneSave)objectSaves.GetObjectSave(saveIndex);

                        if (droneSave != null)
                        {
                            DroneUpdate update = new DroneUpdate(droneSave);
                            nManager.UpdateNetworkDrone(update);
                        }

                        break;
                    }

                case NetworkObjectType.Model:
                    {
                        ModelObjectSave modelObjectSave = (ModelObjectSave)objectSaves.GetObjectSave(saveIndex);

                        if (modelObjectSave != null)
                        {
                            nManager.CreateNetworkObject(modelObjectSave);
                        }
                        break;
                    }
            }
        }

        // Reconstruct Assembly Structure
        nManager.BuildObjectHierarchy(bottomUpAssemblies);

        // Each branch toggles the menu once and the PauseUpdate below toggles it back, so the
        // session starts with the menu in the state it had before the load.
        switch (networkType)
        {
            case e_NetworkType.Host:
                StartClient(networkType);
                break;
            case e_NetworkType.Client:
                StartClient(networkType);
                break;
            case e_NetworkType.Undefined:
                StartOffline(true);
                break;
            default:
                break;
        }

        PauseUpdate();
    }

    /* Load Scene */
    private void LoadSceneCancel()
    {
        // Cancelling the folder choice returns to build scene 0.
        ReloadApplication();
    }

    /* Option Menu */
    public void SaveScene()
    {
        SimpleFileBrowser.FileBrowser.OnSuccess s = new SimpleFileBrowser.FileBrowser.OnSuccess(SaveSceneSuccess);
        SimpleFileBrowser.FileBrowser.OnCancel c = new SimpleFileBrowser.FileBrowser.OnCancel(SaveSceneCancel);
        // Folder mode: the chosen or typed folder becomes the scene folder.
        SimpleFileBrowser.FileBrowser.ShowSaveDialog(s, c, true, Application.dataPath + "/SceneData", "Select file to save over or enter new scene name", "Save");
    }

    /* Save Scene */
    private void SaveSceneSuccess(string foldername)
    {
        SaveScene(foldername, NetworkManager_OLD.instance.saveData);
    }

    /* Save Scene */
    private void SaveSceneCancel()
    {
        Debug.Log("Cancelled scene save");
        return;
    }

    /// <summary>
    /// Writes the model entries and the Models folder, then one save per network object, then
    /// scenesave.json. Errors are logged rather than thrown, so a partly written folder can remain.
    /// </summary>
    public void SaveScene(string folderpath, SceneSave saveData)
    {
        NetworkManager_OLD nManager = NetworkManager_OLD.instance;
        // The cleaned name is stored as the save's name, while the unaltered folderpath is still
        // used for every file write.
        string fixedFolderpath = Helper.ReturnProperFileName(folderpath);
        saveData.name = fixedFolderpath;
        // One timestamp, in the current culture's default format, stamps both the scene and its
        // models.
        string timestamp = System.DateTime.Now.ToString();

        if (!Directory.Exists(folderpath))
        {
            Directory.CreateDirectory(folderpath);
        }

        List<NetworkObject> objects = new List<NetworkObject>();
        foreach (KeyValuePair<int, NetworkObject> nObject in nManager.networkObjects)
        {
            objects.Add(nObject.Value);
        }

        // When called from SaveSceneSuccess, saveData is this same object. The lists are replaced
        // so entries from an earlier load or save don't pile up.
        SceneSave localSave = nManager.saveData;
        localSave.objectSaveIndexes = new List<SerializableObjectSaveIndex>();
        localSave.savedModels = new List<ModelSave>();
        localSave.objectSaves = new ObjectSaves();
        localSave.timestamp = timestamp;

        // Save models
        try
        {
            bool modelSaved = false;
            foreach (KeyValuePair<int, LoadedModel> entry in nManager.loadedModels)
            {
                string modelFolder = entry.Value.modelFolder;
                int mID = entry.Key;

                ModelSave modelSave = new ModelSave(modelFolder, mID);
                localSave.savedModels.Add(modelSave);
                localSave.modelTimestamp = timestamp;

                modelSaved = true;
            }

            // The working Models folder is copied only when at least one model is loaded;
            // otherwise the save gets no Models folder.
            if (modelSaved) {
                string sourcePath = Path.Combine(Application.dataPath, "Models");
                string targetPath = string.Format("{0}/{1}", folderpath, "Models");
                FileHandling.CopyDirectory(sourcePath, targetPath, true);
            }
        }
        catch (Exception ex)
        {
            // A failed model copy is logged, and the scene JSON is still written.
            Debug.LogError(ex);
        }

        // Save Objects
        foreach (NetworkObject obj in objects)
        {
            // Objects for which AddObjectSave returns null get no index entry and are left out of
            // the load order.
            SerializableObjectSaveIndex index = localSave.objectSaves.AddObjectSave(obj);
            if (index != null)
            {
                localSave.objectSaveIndexes.Add(index);
            }
        }

        // Create Json file
        string saveFilePath = folderpath + "/scenesave.json";
        // Written as scenesave.json, the name LoadSceneSuccess looks for; an existing file is
        // overwritten.
        string fileContents = Helper.ToJson(localSave);

        try
        {
            using (StreamWriter outputFile = new StreamWriter(saveFilePath))
            {
                outputFile.Write(fileContents);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    /* Pop up box new message */
    public void ShowMessage(string message)
    {
        // Six seconds by default.
        ShowMessage(message, 6);
    }

    /* Pop up box new message */
    public void ShowMessage(string message, float duration)
    {
        // Skipped while on the main menu or while another message is showing; the new message is
        // dropped, not queued.
        if (!serverMenu && !popUpBox.activeInHierarchy)
        {
            StartCoroutine(ShowPopup(message, duration));
        }
    }

    /* Timed message coroutine */
    IEnumerator ShowPopup(string message, float duration = 4.0f)
    {
        popUpBox.SetActive(true);
        popUpText.text = message;

        // WaitForSeconds counts scaled time, so the box stays up longer while Time.timeScale is
        // below 1 and indefinitely at 0.
        yield return new WaitForSeconds(duration);

        popUpBox.SetActive(false);
        yield return null;
    }
}
