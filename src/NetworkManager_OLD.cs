/*
 * Keeps the local side of a shared multi-user scene in step with a server over a text protocol,
 * acting as a singleton that other scripts reach through its static instance. Incoming text is
 * split into commands by ReceiveCommands and dispatched in ReceiveCommand to handlers that update
 * drones, assemblies, model objects and remote avatars, each looked up by integer ID in shared
 * dictionaries. Outgoing traffic is built by SendCommands, which drains the queued request names,
 * the held assemblies, the controlled drone and the one-shot update lists into one string closed
 * by the end-of-message indicator, then clears those queues. Creating, grabbing, dropping and
 * duplicating objects all write into networkObjects and heldAssemblies, so the IDs that
 * GetNewObjectID hands out depend on what is already registered there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRTK;
using Siccity.GLTFUtility;

/// <summary>
/// Awake must run before any other member is used, because it creates every collection the other
/// methods read.
/// </summary>
public class NetworkManager_OLD : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so if several of these components exist, the one whose Awake runs last is
    /// the one other scripts reach.
    /// </summary>
    public static NetworkManager_OLD instance;

    public e_NetworkType networkType;

    /// <summary>
    /// Taken from the scene in Awake or added in StartTCPClient; the host-refused and
    /// host-disconnect paths call it to drop the connection.
    /// </summary>
    Client_OLD client;

    /// <summary>
    /// Stays -1 until an AssignID command arrives; it is stamped on every outgoing message and used
    /// as the holder ID in held-assembly updates.
    /// </summary>
    public int playerID = -1;

    /// <summary>
    /// Overwritten in place by UpdateAvatar each time an AvatarUpdate is sent, so the same instance
    /// is returned every time.
    /// </summary>
    public AvatarUpdate localAvatar;

    /// <summary>
    /// Names of requests for the next SendCommands. QueueRequest and RequestSceneReset skip
    /// duplicates, but AssignHost adds "HostScene" directly; the list is emptied at the end of
    /// SendCommands and at the start of RequestID and RequestScene.
    /// </summary>
    public List<string> queuedCommands;

    [Tooltip("Port the server connects on, and any client should attempt to connect to.")]
    public int serverPort = 3333;
    [Tooltip("Timeout for TCP connections (ms)")]
    public int timeout = 5000;
    [HideInInspector]
    public bool restartable;

    /// <summary>
    /// Looked up in Start and again by UpdateAvatar whenever it is still null.
    /// </summary>
    Transform headset;

    //NETWORK ENTITIES
    List<NetworkPlayer> otherPlayers;

    [Header("Network Players")]
    [SerializeField]
    NetworkPlayer networkPlayerPrefab;
    [SerializeField]
    Color[] playerColors;

    [Header("Network Objects")]
    [SerializeField]
    NetworkObject networkObjectPrefab;
    [SerializeField]
    ObjectAssembly networkAssemblyPrefab;

    /// <summary>
    /// Prototype objects keyed by model ID; CreateNetworkObject(ModelObjectSave) clones
    /// loadedObject from the entry named by the save's mID.
    /// </summary>
    public Dictionary<int, LoadedModel> loadedModels;
    /// <summary>
    /// Drones, assemblies and model objects by object ID. Drones found in Start take IDs 0 to n-1
    /// before anything else is registered.
    /// </summary>
    public Dictionary<int, NetworkObject> networkObjects;
    /// <summary>
    /// While set, SendCommands appends a DroneUpdate for this drone on every call.
    /// </summary>
    public NetworkDrone controlledDrone;
    /// <summary>
    /// Assemblies grabbed locally, keyed by assembly ID; their transforms go out on every
    /// SendCommands unless editingPivot is true.
    /// </summary>
    public Dictionary<int, ObjectAssembly> heldAssemblies;

    //filtering & updates
    public List<AssemblyUpdate> extraAssemblyUpdates;
    /// <summary>
    /// Like extraAssemblyUpdates, filled between sends and emptied after each SendCommands, so
    /// every entry goes out in exactly one message.
    /// </summary>
    public List<DroneUpdate> extraDroneUpdates;
    public List<ObjectUpdate> extraNetworkUpdates;

    [Header("Temporary/Hard-Coded")]
    public bool editingPivot;

    public LayerMask layerMaskObjectGrabbingDefault;
    public LayerMask layerMaskGrabbedObject;

    [Header("Save Data")]
    public SceneSave saveData;
    /// <summary>
    /// Set by a SceneInfo command; PrepareSceneLoad refuses to load while it is null.
    /// </summary>
    public SceneInfo sceneInfo;
    public string scenePath;

    [SerializeField]
    [Header("Unity Events")]
    public UnityEventString PopUpEvent;
    /// <summary>
    /// Receives the local scene folder path when a matching scene should be loaded.
    /// </summary>
    public UnityEventString ClientSceneLoadEvent;


    /// <summary>
    /// Runs before any Start in the scene, so the dictionaries exist by the time Start registers
    /// drones.
    /// </summary>
    private void Awake()
    {

        instance = this;
        queuedCommands = new List<string>();

        // The field is not serialized, so it is null here; an existing Client_OLD in the scene is
        // reused, otherwise StartTCPClient adds one later.
        if (client == null)
        {
            client = FindObjectOfType<Client_OLD>();
        }

        otherPlayers = new List<NetworkPlayer>();
        networkObjects = new Dictionary<int, NetworkObject>();
        loadedModels = new Dictionary<int, LoadedModel>();
        heldAssemblies = new Dictionary<int, ObjectAssembly>();

        extraAssemblyUpdates = new List<AssemblyUpdate>();
        extraDroneUpdates = new List<DroneUpdate>();
        extraNetworkUpdates = new List<ObjectUpdate>();

        saveData = new SceneSave();

    }

    void Start()
    {
        // May still be null if no headset is found yet; UpdateAvatar retries the lookup.
        headset = VRTK_DeviceFinder.DeviceTransform(VRTK_DeviceFinder.Devices.Headset);

        // Drones receive IDs by their position in this array, taking 0 to n-1 before
        // GetNewObjectID is ever asked for one.
        NetworkDrone[] drones = FindObjectsOfType<NetworkDrone>();
        for (int i = 0; i < drones.Length; i++)
        {
            networkObjects.Add(i, drones[i]);
        }
    }

    /// <summary>
    /// Re-stamps every registered object with the new owner while keeping its own object ID, so
    /// objects created before the server replied carry the right player ID.
    /// </summary>
    void AssignID(int id)
    {
        playerID = id;

        foreach (KeyValuePair<int, NetworkObject> pair in networkObjects)
        {
            NetworkObject netObj = pair.Value;
            netObj.AssignIDs(playerID, netObj.objectID);
        }
    }

    /// <summary>
    /// A request queued several times between sends goes out once, because duplicates are dropped.
    /// </summary>
    public void QueueRequest(string request)
    {

        if (!queuedCommands.Contains(request))
        {
            queuedCommands.Add(request);
        }

    }

    ///<summary>
    ///Processes the incomming commands from the network and triggers the approriate behaviors.
    ///<para>Each command (which are seperated by NetworkDataProtocol.INDICATOR_COMMAND) can further contain information inside of it (seperated by NetworkDataProtocol.INDICATOR_PARAMETER)</para>
    ///<para>Examples:</para>
    ///<para>CommandPI1PI|ChatMessagePI|`UserMessage',PI</para>
    ///<para></para>
    ///<para>AvatarUpdatePI{id: PI0PI,pos: {x: PI2.6246719639784093`10^-6PI,y: PI0PI,z: PI0PI,},rot: {x: PI0PI,y: PI1PI,z: PI5.1402557785404345`10^-7PI,w: PI1PI}}PI,PI</para>
    ///<para></para>
    ///<para>AssemblyUpdatePI{oID: PI-PI1,hID: PI-PI1,pos: {x: PI8.281801223754883PI,y: PI2.9072749614715578PI,z: PI-PI0.77235674858093261PI},rot: {x: PI-PI0.5476151108741760254PI,y: PI-PI0.006285125017166138PI,z: PI-PI0.8366934061050415PI,w: PI-PI4.7237962484359742`10^-9PI}PI},PI</para>
    ///<para></para>
    ///<para>ChatMessagePI|`HUG!',PI</para>
    ///</summary>
    ///<param name="received">String of commands to process.</param>
    public void ReceiveCommands(string received)
    {

        Debug.LogFormat("Received: {0}", received);

        // A trailing separator leaves an empty last piece; it splits into a single field and
        // ReceiveCommand ignores it.
        string[] commandsSplit = received.Split(new char[] { NetworkDataProtocol.INDICATOR_COMMAND });

        if (commandsSplit.Length > 0)
        {
            foreach (string str in commandsSplit)
            {
                ReceiveCommand(str);
            }
        }

    }

    public void ReceiveCommand(string command)
    {

        // Field 0 names the command and the payload is read from field 2; names not listed in the
        // switch are ignored.
        string[] commandSplit = command.Split(new char[] { NetworkDataProtocol.INDICATOR_PARAMETER });

        if (commandSplit.Length >= 2)
        {
            switch (commandSplit[0])
            {

                case "AssemblyUpdate":

                    AssemblyUpdate aUp = Helper.FromJson<AssemblyUpdate>(commandSplit[2]);
                    UpdateNetworkAssembly(aUp);

                    break;

                case "AssignHost":

                    // "true" queues HostScene so the next SendCommands sends a create command for
                    // every registered object; otherwise the restart is scheduled before
                    // disconnecting, so the reload still happens after four seconds.
                    if (bool.Parse(commandSplit[2]))
                    {
                        queuedCommands.Add("HostScene");
                    }
                    else
                    {
                        PopUpEvent.Invoke("The Server you attempted to join already had a Host present, returning to the main menu...");
                        StartCoroutine(DelayedRestart(4.0f));
                        client.ForceClientDisconnect();
                    }

                    break;

                case "AssignID":

                    // See AssignID: this also re-stamps every registered object with the new
                    // player ID.
                    AssignID(int.Parse(commandSplit[2]));

                    break;

                case "AvatarUpdate":

                    AvatarUpdate avaUp = Helper.FromJson<AvatarUpdate>(commandSplit[2]);
                    // UpdateNetworkPlayer creates the remote avatar the first time its ID appears.
                    UpdateNetworkPlayer(avaUp);

                    break;

                case "HostDisconnect":

                    PopUpEvent.Invoke("The Host of this server has disconnected, returning to the main menu...");
                    StartCoroutine(DelayedRestart(4.0f));
                    client.ForceClientDisconnect();

                    break;

                case "DroneUpdate":

                    DroneUpdate drUp = Helper.FromJson<DroneUpdate>(commandSplit[2]);
                    UpdateNetworkDrone(drUp);

                    break;

                case "ObjectUpdate":

                    ObjectUpdate oUp = Helper.FromJson<ObjectUpdate>(commandSplit[2]);
                    UpdateNetworkObject(oUp);

                    break;

                case "PlayerDisconnect":

                    // -1 doubles as "no valid ID", so both an unparsable payload and a literal
                    // "-1" are ignored.
                    int id = -1;

                    try
                    {
                        id = int.Parse(commandSplit[2]);
                    }
                    catch
                    {
                        //id will already be -1 here, so fall through if no ability to parse it as int.
                    }


                    if (id != -1)
                    {
                        RemoveNetworkPlayer(id);
                    }

                    break;

                case "SceneInfo":

                    SceneInfo scInfo = Helper.FromJson<SceneInfo>(commandSplit[2]);
                    // Kept for a later PrepareSceneLoad call rather than acted on here.
                    sceneInfo = scInfo;

                    break;

            }
        }

    }

    /// <summary>
    /// Discards pending requests and builds a message at once; with host set, RequestHost carrying
    /// saveData's scene info follows RequestID in the same string. Held-assembly, drone and extra
    /// updates are appended and cleared as in any SendCommands.
    /// </summary>
    public string RequestID(bool host = false)
    {

        queuedCommands.Clear();
        queuedCommands.Add("RequestID");
        if (host) { queuedCommands.Add("RequestHost"); }
        return SendCommands();

    }

    /// <summary>
    /// Discards pending requests and returns a message whose only request is RequestScene, followed
    /// by any held, drone and extra updates.
    /// </summary>
    public string RequestScene(bool host = false)
    {
        queuedCommands.Clear();
        queuedCommands.Add("RequestScene");
        return SendCommands();
    }

    /// <summary>
    /// Falls back to serverPort when port is not an integer and to the loopback address when ip is
    /// empty, then hands this manager to InitializeClient. Example: port "abc" gives portInt 3333
    /// (the default serverPort) and client.serverPort 3333.
    /// </summary>
    public void StartTCPClient(string ip = "127.0.0.1", string port = "3333")
    {

        if (client == null)
        {
            client = gameObject.AddComponent<Client_OLD>();
        }

        int portInt = serverPort;

        try
        {
            portInt = int.Parse(port);
        }
        catch { }

        if (ip.Equals(""))
        {
            ip = "127.0.0.1";
        }

        try
        {
            client.serverPort = int.Parse(port);

        }
        catch
        {
            client.serverPort = serverPort;
        }

        client.InitializeClient(this, ip, portInt);

    }

    /// <summary>
    /// Output order: queued requests in queue order, held assemblies, the controlled drone, extra
    /// assembly, drone and object updates, then the end-of-message indicator. With nothing queued
    /// or held the result is just the indicator. Held assemblies and the controlled drone are
    /// re-sent on every call, while queued and extra entries are cleared after one.
    /// </summary>
    public string SendCommands()
    {

        string output = "";

        foreach (string command in queuedCommands)
        {
            switch (command)
            {
                case "AvatarUpdate":
                    // UpdateAvatar refreshes localAvatar from the headset before it is formatted.
                    output += NetworkDataProtocol.FormMessage(command, playerID, UpdateAvatar());
                    break;

                //BEGIN SERVER-ONLY COMMANDS


                case "HostScene":

                    // Expands to one create command per registered object.
                    output += SendNetworkObjects();

                    break;

                //END SERVER-ONLY COMMANDS


                case "RequestHost":
                    output += NetworkDataProtocol.FormMessage(command, playerID, saveData.GetSceneInfo());
                    break;
                case "RequestID":
                case "RequestScene":
                case "ResetScene":
                    output += NetworkDataProtocol.FormMessage(command, playerID);
                    break;
                // Unlisted names add nothing to the output but are still cleared below.
                default:
                    break;
            }
        }

        // The holder ID is this player's ID, which marks the assembly as held by this client.
        if (!editingPivot)
        {
            foreach (KeyValuePair<int, ObjectAssembly> pair in heldAssemblies)
            {
                ObjectAssembly assembly = pair.Value;
                AssemblyUpdate update = new AssemblyUpdate();
                update.oID = pair.Key;
                update.hID = playerID;
                update.UpdateFromTransform(assembly.transform);
                output += NetworkDataProtocol.FormMessage("AssemblyUpdate", playerID, update);
            }
        }

        if (controlledDrone != null) { output += NetworkDataProtocol.FormMessage("DroneUpdate", playerID, controlledDrone.CreateDroneUpdate()); }

        foreach (AssemblyUpdate update in extraAssemblyUpdates)
        {
            output += NetworkDataProtocol.FormMessage("AssemblyUpdate", playerID, update);

        }
        foreach (DroneUpdate update in extraDroneUpdates)
        {
            output += NetworkDataProtocol.FormMessage("DroneUpdate", playerID, update);
        }
        foreach (ObjectUpdate update in extraNetworkUpdates)
        {
            output += NetworkDataProtocol.FormMessage("ObjectUpdate", playerID, update);
        }

        // Cleared after formatting so each one-shot update goes out in exactly one message.
        extraNetworkUpdates.Clear();
        extraDroneUpdates.Clear();
        extraAssemblyUpdates.Clear();

        output += NetworkDataProtocol.INDICATOR_ENDOFMESSAGE.ToString();

        queuedCommands.Clear();

        return output;

    }

    public bool PrepareSceneLoad()
    {

        // Checks the scene last announced by a SceneInfo command.
        return PrepareSceneLoad(sceneInfo);
    }

    /// <summary>
    /// Passes only when the scene exists as a folder under Application.dataPath/SceneData, holds a
    /// scenesave.json, and that save's modelTimestamp equals the server's. On success it returns
    /// true; every failure schedules a restart after four seconds and returns false. A timestamp
    /// mismatch shows no message but still reaches that restart.
    /// </summary>
    public bool PrepareSceneLoad(SceneInfo scI)
    {
        if (sceneInfo == null)
        {
            UI_Client.instance.ShowMessage("Server is not hosted yet. Returning to main menu...");

            StartCoroutine(DelayedRestart(4.0f));

            return false;
        }

        List<string> sceneFolders = Helper.ReturnProperFileNamesList(Helper.GetAllDirectoriesInDirectory(Application.dataPath + "/SceneData"));

        string name = scI.name;

        if (sceneFolders.Contains(name))
        {

            string path = Application.dataPath + "/SceneData/" + name;

            List<string> files = Helper.ReturnProperFileNamesList(Helper.GetAllFilesInDirectory(path));

            SceneSave localSaveData = null;

            if (files.Contains("scenesave.json"))
            {
                localSaveData = Helper.FromJson<SceneSave>(Helper.StringFromFile(path + "/scenesave.json"));
            }

            if (localSaveData != null && sceneInfo != null)
            {
                if (localSaveData.modelTimestamp.Equals(sceneInfo.modelTimestamp))
                {
                    // A client that loaded this scene itself (LoadClientScene) does not load it again.
                    if (saveData.name != name)
                        ClientSceneLoadEvent.Invoke(path);

                    return true;
                }

            }
            else
            {
                UI_Client.instance.ShowMessage("The version of the Scene being hosted in this Server does not match with the version available on your machine. Returning to main menu...");
            }

        }
        else
        {
            UI_Client.instance.ShowMessage("The Scene being hosted in this server is not available on your machine. Returning to main menu...");
        }

        StartCoroutine(DelayedRestart(4.0f));

        return false;
    }

    /// <summary>
    /// Lets other scripts schedule the same delayed reload used by the failure paths here.
    /// </summary>
    public void TriggerRestart(float delay)
    {
        StartCoroutine(DelayedRestart(delay));
    }

    /// <summary>
    /// Returns -1 if the requested ID is taken. With the default -1 it picks the smallest free
    /// non-negative ID: keys {0, 1, 3} give 2.
    /// </summary>
    public int AddLoadedModel(GameObject model, int id = -1)
    {

        if (loadedModels.ContainsKey(id))
        {
            return -1;
        }
        else
        {
            int toAssign = id;

            if (toAssign == -1)
            {
                for (int i = 0; toAssign == -1; i++)
                {
                    if (!loadedModels.ContainsKey(i))
                    {
                        toAssign = i;
                        break;
                    }
                }
            }

            // The LoadedModel's name is the ID as text, e.g. "2".
            loadedModels.Add(toAssign, new LoadedModel(model, toAssign.ToString()));

            return toAssign;
        }

    }

    /// <summary>
    /// Instantiates the assembly prefab, links its NetworkObject back to the ObjectAssembly and
    /// gives both the same ID. Dictionary.Add throws if that ID is already registered, so an
    /// explicit id must be free.
    /// </summary>
    public ObjectAssembly CreateNetworkAssembly(int id = -1)
    {

        ObjectAssembly assembly = Instantiate(networkAssemblyPrefab).GetComponent<ObjectAssembly>();
        NetworkObject netObj = assembly.gameObject.GetComponent<NetworkObject>();
        netObj.assembly = assembly;

        if (id == -1)
        {
            id = GetNewObjectID();
        }

        assembly.assemblyID = id;
        netObj.objectID = id;

        networkObjects.Add(id, netObj);

        return assembly;
    }

    /// <summary>
    /// Wraps meshObj in a new model object: one MeshCollider per child mesh filter is added to the
    /// wrapper, child transforms are reset, the mesh is parented under the wrapper and the wrapper
    /// is scaled down by the smallest x scale found.
    /// </summary>
    public NetworkObject CreateNetworkObject(GameObject meshObj, int id = -1)
    {

        NetworkObjectModel netObj = Instantiate(networkObjectPrefab).GetComponent<NetworkObjectModel>();

        if (id == -1)
        {
            id = GetNewObjectID();
        }

        netObj.AssignIDs(playerID, id);

        MeshFilter[] meshFilters = meshObj.GetComponentsInChildren<MeshFilter>();
        Transform[] transforms = meshObj.GetComponentsInChildren<Transform>();

        foreach (MeshFilter filter in meshFilters)
        {

            if (filter.mesh != null)
            {
                MeshCollider mC = netObj.gameObject.AddComponent<MeshCollider>();

                // A mesh the collider rejects is skipped and the loop moves on to the next filter.
                try
                {
                    mC.sharedMesh = filter.mesh;
                    mC.convex = false; ;
                }
                catch
                {
                    continue;
                }
            }

        }

        // Starting at 1 means only x scales below 1 shrink the wrapper: child x scales 1, 0.01 and
        // 0.5 give 0.01. Only the x axis is considered.
        float scaleFactor = 1.0f;

        foreach (Transform t in transforms)
        {
            Transform tC = t;
            scaleFactor = tC.localScale.x < scaleFactor ? tC.localScale.x : scaleFactor;
            // GetComponentsInChildren includes meshObj itself, so its root transform is reset too,
            // after its scale was read.
            Helper.ResetTransform(ref tC);
        }

        meshObj.transform.parent = netObj.transform;
        meshObj.transform.localPosition = Vector3.zero;
        netObj.transform.localScale *= scaleFactor;

        networkObjects.Add(id, netObj);

        return netObj;
    }

    /// <summary>
    /// Clones the prototype for the save's model ID, wraps it under the save's object ID, applies
    /// the saved pose to the wrapper, then re-parents the clone and resets it to sit at the
    /// wrapper's origin. Any exception, such as an unknown mID or a taken oID, is logged and null
    /// is returned.
    /// </summary>
    public NetworkObjectModel CreateNetworkObject(ModelObjectSave modelObjSave)
    {
        NetworkObjectModel netObj = null;

        try
        {
            int mID = modelObjSave.mID;
            int oID = modelObjSave.data.oID;

            GameObject go = GameObject.Instantiate(loadedModels[mID].loadedObject);
            go.SetActive(true);

            // The cast holds because the overload above builds its object from the model prefab's
            // NetworkObjectModel.
            NetworkObjectModel oModel = (NetworkObjectModel)CreateNetworkObject(go, oID);
            oModel.mID = mID;

            Transform origin = oModel.transform;
            Helper.UpdateTransformFromModelSave(ref origin, modelObjSave);

            origin = go.transform;
            // Re-parented after the wrapper's pose is applied, so the reset below places the clone
            // at the wrapper's origin.
            Helper.ParentTransform(oModel.transform, ref origin, false);
            Helper.ResetTransform(ref origin);

            netObj = oModel;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

        return netObj;
    }

    /// <summary>
    /// Finishes constructuion of the object/assembly hierarchy for the local scene. Should be called after objects are created and the network objects dictionary is updated, which should then also assign the references between assemblies and them being each others respective child
    /// </summary>
    public void BuildObjectHierarchy(List<AssemblySave> assemblySaves)
    {

        // Saves whose assembly ID is not registered are skipped. Each assembly is initialized with
        // the last registered child parented to it, or with null if none was, and an exception
        // there is logged so the remaining assemblies are still built.
        if (assemblySaves != null)
        {
            foreach (AssemblySave assembSave in assemblySaves)
            {
                int aID = assembSave.data.oID;

                ///for each assembly defined in the save, see if there is an associated network object.
                if (networkObjects.ContainsKey(aID))
                {
                    ObjectAssembly assembly = networkObjects[aID].assembly;
                    GameObject modelObj = null;

                    ///create a reference for the child of this assembly
                    if (assembSave.childObjects != null)
                    {
                        foreach (int cID in assembSave.childObjects)
                        {
                            ///for each child network object in the list, if it exists on this scene, parent it to this assembly
                            if (networkObjects.ContainsKey(cID))
                            {
                                Component c = networkObjects[cID];
                                modelObj = c.gameObject;
                                Transform origin = c.transform;
                                Helper.ParentTransform(assembly.transform, ref origin, true);
                            }

                        }
                    }

                    ///create a reference to the grandchild contained by this child
                    try
                    {
                        assembly.Initialize(modelObj, true);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(e);
                    }
                }
            }
        }

    }

    /// <summary>
    /// For every held base assembly, each contained object whose model is loaded gets a new
    /// assembly and a new model object with fresh IDs, copying the original assembly's pose and the
    /// object's state. The copies are not added to heldAssemblies, so the held-assembly loop in
    /// SendCommands does not send them.
    /// </summary>
    public void DuplicateSelection()
    {

        foreach (KeyValuePair<int, ObjectAssembly> pair in heldAssemblies)
        {
            ObjectAssembly operatingAssembly = pair.Value;

            if (operatingAssembly.isBaseAssembly && operatingAssembly.containedObjects.Count > 0)
            {

                foreach (Transform t in operatingAssembly.containedObjects)
                {
                    NetworkObjectModel oModel = (NetworkObjectModel)t.GetComponent<NetworkObject>();
                    int mID = oModel.mID;

                    if (loadedModels.ContainsKey(mID))
                    {
                        //Sets up the assembly and model object for the duplicate object
                        ObjectAssembly dAssembly = CreateNetworkAssembly();
                        NetworkObject dAssemNetObj = networkObjects[dAssembly.assemblyID];
                        ModelObjectSave MOS = new ModelObjectSave(dAssembly.assemblyID, mID, oModel.transform);
                        // The new assembly is already registered by now, so the fresh ID differs
                        // from the assembly's.
                        MOS.data.oID = GetNewObjectID();
                        NetworkObjectModel dModel = CreateNetworkObject(MOS);

                        ///sets up the assembly so that it is connected with child and the network object is updated to reflect this
                        dAssemNetObj.assembly = dAssembly;
                        dAssembly.Initialize(dModel.gameObject, true);

                        ///updates the new assemblies transform values to match the duplicated assembly
                        dAssembly.UpdateAssembly(Helper.BuildAssemblyUpdate(dAssembly.assemblyID, -1, operatingAssembly), true);

                        ///parents the new model object to the new assembly
                        Transform modelOrigin = dModel.transform;
                        Helper.ParentTransform(dAssembly.transform, ref modelOrigin, true);

                        ObjectUpdate objUp = Helper.BuildObjectUpdate(dModel.objectID, -1, oModel);
                        dModel.UpdateObject(objUp);
                    }
                }

            }

        }

        print("Duplicated Selection");
    }

    /// <summary>
    /// Returns the smallest non-negative ID not in networkObjects, so freed IDs are reused: keys 0,
    /// 1, 2, 4 give 3. Only this client's dictionary is consulted.
    /// </summary>
    private int GetNewObjectID()
    {
        int id = 0;

        while (true)
        {
            if (networkObjects.ContainsKey(id))
            {
                id++;
            }
            else
            {
                break;
            }
        }

        return id;
    }

    /// <summary>
    /// Removes the assembly from the held set and, when send is true, queues one final update with
    /// holder -1, marking it as no longer held. An object without an ObjectAssembly or not
    /// currently held makes the lookup throw, and the catch ignores it.
    /// </summary>
    public void ObjectDropped(GameObject droppedObj, bool send = true)
    {
        try
        {
            int id = droppedObj.GetComponent<ObjectAssembly>().assemblyID;
            ObjectAssembly dropped = heldAssemblies[id];
            heldAssemblies.Remove(id);

            if (send)
            {
                AssemblyUpdate aU = new AssemblyUpdate();
                aU.oID = id;
                aU.hID = -1;
                aU.UpdateFromTransform(dropped.transform);

                extraAssemblyUpdates.Add(aU);
            }
        }
        catch { }
    }

    /// <summary>
    /// Registers the assembly as held under its assembly ID; grabbing one already held changes
    /// nothing, and an unregistered ID is swallowed by the catch.
    /// </summary>
    public void ObjectGrabbed(GameObject grabbedObj)
    {
        try
        {
            int id = grabbedObj.GetComponent<ObjectAssembly>().assemblyID;
            ObjectAssembly grabbed = networkObjects[id].assembly;

            if (!heldAssemblies.ContainsKey(id))
            {
                heldAssemblies.Add(id, grabbed);
            }
        }
        catch { }
    }

    /// <summary>
    /// Clearing the field stops SendCommands from emitting DroneUpdates for this drone.
    /// </summary>
    public void ReleaseDroneControl()
    {
        if (controlledDrone != null)
        {
            controlledDrone.ReleaseControl();
            controlledDrone = null;
        }
    }

    /// <summary>
    /// The ID must belong to a drone, because the cast throws otherwise. Only a successful
    /// RequestControl makes it the controlled drone that SendCommands reports on each call.
    /// </summary>
    public bool RequestDroneControl(int id)
    {
        if (networkObjects.ContainsKey(id))
        {
            NetworkDrone netObj = (NetworkDrone)networkObjects[id];
            bool success = netObj.RequestControl(playerID, true);

            if (success)
            {
                controlledDrone = netObj;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Queued at most once and sent by the next SendCommands as a plain ResetScene message.
    /// </summary>
    public void RequestSceneReset()
    {

        if (!queuedCommands.Contains("ResetScene"))
        {
            queuedCommands.Add("ResetScene");
        }

    }

    /// <summary>
    /// Goes through and forms a command for every NetworkObject, TO ONLY BE USED BY THE HOST.
    /// </summary>
    private string SendNetworkObjects()
    {

        // Assemblies become AssemblyCreate with holder -1, drones DroneCreate and models
        // ObjectCreate; any other object type adds nothing.
        string outputString = "";

        foreach (KeyValuePair<int, NetworkObject> pair in networkObjects)
        {
            int objectID = pair.Key;
            NetworkObject netObj = pair.Value;

            switch (netObj.objectType)
            {

                case NetworkObjectType.Assembly:

                    ObjectAssembly assembly = pair.Value.assembly;
                    AssemblyUpdate aUp = Helper.BuildAssemblyUpdate(objectID, -1, assembly);
                    outputString += NetworkDataProtocol.FormMessage("AssemblyCreate", playerID, aUp);
                    break;

                case NetworkObjectType.Drone:

                    NetworkDrone nDrone = (NetworkDrone)pair.Value;
                    DroneUpdate drUp = Helper.BuildDroneUpdate(objectID, nDrone);
                    outputString += NetworkDataProtocol.FormMessage("DroneCreate", playerID, drUp);
                    break;

                case NetworkObjectType.Model:

                    ObjectUpdate objUp = Helper.BuildObjectUpdate(objectID, -1, netObj);

                    outputString += NetworkDataProtocol.FormMessage("ObjectCreate", playerID, objUp);

                    break;

            }
        }

        return outputString;

    }

    /// <summary>
    /// Updates for unregistered IDs are ignored.
    /// </summary>
    private void UpdateNetworkAssembly(AssemblyUpdate assemblyUpdate)
    {

        int targetID = assemblyUpdate.oID;

        //if the target network object is in the network objects list...
        if (networkObjects.ContainsKey(targetID))
        {

            networkObjects[targetID].assembly.UpdateAssembly(assemblyUpdate, true);

        }

    }

    /// <summary>
    /// The target ID must be a drone, because the cast throws otherwise; unknown IDs are ignored.
    /// </summary>
    public void UpdateNetworkDrone(DroneUpdate droneUpdate)
    {

        int targetID = droneUpdate.oID;

        //if the target network object is in the network objects list...
        if (networkObjects.ContainsKey(targetID))
        {

            ((NetworkDrone)networkObjects[targetID]).UpdateDrone(droneUpdate);

        }

    }

    private void UpdateNetworkObject(ObjectUpdate objUpdate)
    {

        int targetID = objUpdate.oID;

        //if the target network object is in the network objects list...
        if (networkObjects.ContainsKey(targetID))
        {

            networkObjects[targetID].UpdateObject(objUpdate);

        }

    }

    /// <summary>
    /// Does nothing when no prefab is assigned.
    /// </summary>
    public void AddNetworkPlayer(AvatarUpdate avaUpdate)
    {
        if (networkPlayerPrefab != null)
        {
            NetworkPlayer player = Instantiate(networkPlayerPrefab).GetComponent<NetworkPlayer>();
            player.SetPlayerID(avaUpdate.id);
            player.UpdateAvatar(avaUpdate);

            otherPlayers.Add(player);
        }
    }

    /// <summary>
    /// With four colors, ID 6 picks index 2. C# remainder keeps the sign, so an ID of -1 gives
    /// index -1 and throws; callers need a non-negative ID.
    /// </summary>
    public Color GetPlayerColor(int id)
    {
        return playerColors[id % playerColors.Length];
    }

    /// <summary>
    /// Removes and destroys the first avatar with this ID and returns false if there is none.
    /// </summary>
    public bool RemoveNetworkPlayer(int id)
    {

        NetworkPlayer toRemove = null;

        foreach (NetworkPlayer nP in otherPlayers)
        {

            if (nP.GetPlayerID() == id)
            {
                toRemove = nP;
                break;
            }

        }

        if (toRemove != null)
        {

            otherPlayers.Remove(toRemove);
            Destroy(toRemove.gameObject);

            return true;

        }

        return false;

    }

    /// <summary>
    /// Keeps only the headset's yaw so the avatar stays upright: a head pitched 30 degrees and
    /// turned 90 degrees sends a rotation of 0, 90, 0. localAvatar must be assigned before this
    /// runs.
    /// </summary>
    public AvatarUpdate UpdateAvatar()
    {

        if (headset == null)
        {
            headset = VRTK_DeviceFinder.DeviceTransform(VRTK_DeviceFinder.Devices.Headset);
        }

        Vector3 pos = headset.position;
        Quaternion rot = Quaternion.Euler(0.0f, headset.rotation.eulerAngles.y, 0.0f);

        localAvatar.id = playerID;
        localAvatar.pos = new SerializableVector3(pos.x, pos.y, pos.z);
        localAvatar.rot = new SerializableQuaternion(rot.x, rot.y, rot.z, rot.w);

        return localAvatar;

    }

    /// <summary>
    /// ID -1 is rejected. Otherwise an existing avatar is updated or a new one added, and true is
    /// returned even if AddNetworkPlayer created nothing for lack of a prefab.
    /// </summary>
    public bool UpdateNetworkPlayer(AvatarUpdate avaUpdate)
    {

        int id = avaUpdate.id;

        if (id != -1)
        {

            for (int i = 0; i < otherPlayers.Count; i++)
            {

                if (otherPlayers[i].GetPlayerID() == id)
                {
                    otherPlayers[i].UpdateAvatar(avaUpdate);

                    return true;
                }

            }

            AddNetworkPlayer(avaUpdate);

            return true;

        }

        return false;

    }

    /// <summary>
    /// WaitForSeconds uses scaled time; afterwards UI updates are paused and the application
    /// reloads, and nothing happens if no UI_Client exists.
    /// </summary>
    IEnumerator DelayedRestart(float seconds)
    {

        yield return new WaitForSeconds(seconds);

        UI_Client uic = UI_Client.instance;

        if (uic != null)
        {
            uic.PauseUpdate(true);
            uic.ReloadApplication();
        }

        yield return null;
    }

}

/// <summary>
/// Role of this instance, held in NetworkManager_OLD.networkType.
/// </summary>
public enum e_NetworkType { Undefined, Client, Host }
