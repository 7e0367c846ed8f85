// Scene 0 of the legacy program, the older networking layer: UI_Client with its main menu (server
// address, port and name, and the ways to start), its options menu and popup; NetworkManager_OLD
// with its player, object and assembly prefabs, player colours, and its popup and client scene
// load events wired to UI_Client; a drone; the event system and the VR rig, whose headset camera is
// the player controller that the menu camera and the drone camera take turns with. UI_Client and the
// manager wake last, once their fields are set.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    public static class LegacyScene
    {
        public static void Build()
        {
            var manager = new GameObject("NetworkManager_OLD");
            manager.SetActive(false);
            var network = manager.AddComponent<NetworkManager_OLD>();
            Inspector.Set(network, "networkPlayerPrefab", Resources.Load<GameObject>("LegacyNetworkPlayer").GetComponent<NetworkPlayer>());
            Inspector.Set(network, "networkObjectPrefab", Resources.Load<GameObject>("LegacyNetworkObject").GetComponent<NetworkObject>());
            Inspector.Set(network, "networkAssemblyPrefab", Resources.Load<GameObject>("LegacyNetworkAssembly").GetComponent<ObjectAssembly>());
            Inspector.Set(network, "playerColors", new[] { new Color(1f, 0.3f, 0.3f, 1f), new Color(0.3f, 0.5f, 1f, 1f), new Color(0.3f, 1f, 0.4f, 1f), new Color(1f, 0.9f, 0.3f, 1f) });

            var uiObject = new GameObject("UI_Client");
            uiObject.SetActive(false);
            var ui = uiObject.AddComponent<UI_Client>();
            var canvas = Widgets.Canvas("Canvas");
            var main = Widgets.Object(canvas, "MainMenu");
            ui.customIPText = Widgets.InputField(main.transform, "ServerIP");
            ui.customPortText = Widgets.InputField(main.transform, "ServerPort");
            ui.customUsername = Widgets.InputField(main.transform, "Username");
            MenuButton(main, "StartClient", "Join as a client", ui, nameof(UI_Client.StartClient));
            MenuButton(main, "StartOffline", "Start offline", ui, nameof(UI_Client.StartOffline), false);
            MenuButton(main, "LoadHostScene", "Host a scene", ui, nameof(UI_Client.LoadHostScene));
            MenuButton(main, "LoadClientScene", "Join with a scene", ui, nameof(UI_Client.LoadClientScene));
            MenuButton(main, "LoadOfflineScene", "Load a scene offline", ui, nameof(UI_Client.LoadOfflineScene));
            Inspector.AddPersistentListener(Widgets.Button(main.transform, "Exit", "Exit").onClick, ui, nameof(UI_Client.ExitApplication));

            var options = Widgets.Object(canvas, "Options", false);
            ui.optionsMenuObject = options;
            foreach (var method in new[] { nameof(UI_Client.LoadModel), nameof(UI_Client.SaveScene), nameof(UI_Client.DuplicateSelection),
                nameof(UI_Client.RestartScene), nameof(UI_Client.ReloadApplication), nameof(UI_Client.ExitApplication), nameof(UI_Client.PauseUpdate) })
            {
                Inspector.AddPersistentListener(Widgets.Button(options.transform, method, method).onClick, ui, method);
            }
            ui.popUpBox = Widgets.Object(canvas, "PopUp", false);
            ui.popUpText = Widgets.Add<Text>(ui.popUpBox.transform, "Text");

            Inspector.AddPersistentListener(network.PopUpEvent, ui, nameof(UI_Client.ShowMessage));
            Inspector.AddPersistentListener(network.ClientSceneLoadEvent, ui, nameof(UI_Client.LoadSceneSuccess));

            Drone();
            Widgets.EventSystem();
            var rig = VRRig.Build(false);
            ui.playerController = rig.setups[0].transform.Find("VRSimulatorCameraRig/Neck/Camera").gameObject;
            manager.SetActive(true);
            uiObject.SetActive(true);
        }

        /// <summary>A main menu button: calls UI_Client's method (with the argument given) and hides the main menu.</summary>
        static void MenuButton(GameObject menu, string name, string label, UI_Client ui, string method, object argument = null)
        {
            var onClick = Widgets.Button(menu.transform, name, label).onClick;
            if (argument == null)
            {
                Inspector.AddPersistentListener(onClick, ui, method);
            }
            else
            {
                Inspector.AddPersistentListener(onClick, ui, method, argument);
            }
            Inspector.AddPersistentListener(onClick, menu, nameof(GameObject.SetActive), false);
        }

        /// <summary>The scene's drone, object 0 of the network objects, with its body and its camera (off until piloted).</summary>
        static void Drone()
        {
            var drone = new GameObject("Drone");
            drone.transform.position = new Vector3(0f, 1.5f, 2f);
            var body = new GameObject("Body").AddComponent<MeshRenderer>();
            body.transform.SetParent(drone.transform, false);
            body.sharedMaterial = Resources.Load<Material>("Materials/Material_Default");
            var view = new GameObject("Camera").AddComponent<Camera>();
            view.transform.SetParent(drone.transform, false);
            view.enabled = false;
            var networkDrone = drone.AddComponent<NetworkDrone>();
            networkDrone.objectType = NetworkObjectType.Drone;
            networkDrone.objectID = 0;
            networkDrone.meshRenderer = body;
            networkDrone.droneCamera = view;
        }
    }
}
