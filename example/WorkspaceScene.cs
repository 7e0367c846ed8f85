// Scene 1, the relay workspace: the scene manager, the workspace UI manager and the network user
// manager with the user prefab and its spawn points; the pages the UI manager opens (project
// selection with the recent list and new-project page, waiting, locating the network project,
// pause, open scene, project vote), the player menu (session info, model list, model import, scene
// objects, players, drones, and the buttons that spawn the tools; it steps before the headset to
// place what it spawns), the feedback text, the loading page, the popups, the event system, the VR
// rig with a desktop and a VR setup and a teleporter, and behind the players a table with a tray and
// a networked box (its grabs and snaps are logged; a double grab deletes it; the gaze that follows
// the headset sees it) and a ball with a radial menu, and the floor with the fall protection below
// it. Pages that read the managers when enabled start inactive; the managers wake last, once their
// fields are set.
using BeamNetworking;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using VRTK.StandIn;

namespace Example
{
    public static class WorkspaceScene
    {
        /// <summary>How long feedback stays up, and how long its open and close animations take.</summary>
        const float FeedbackDuration = 4f, Animation = 0.1f;

        public static void Build()
        {
            var canvas = Widgets.Canvas("Canvas");
            var sceneManager = Inactive<RelaySceneManager>("RelaySceneManager");
            var ui = Inactive<RelayWorkspaceUIManager>("RelayWorkspaceUIManager");
            var users = Inactive<RelayNetworkUserManager>("NetworkUserManager");

            ui.selectProjectPage = SelectProjectPage(canvas);
            var waiting = Widgets.Add<WaitingPage>(canvas, "Waiting", false);
            Widgets.Text(waiting.transform, "Message", "Waiting for the session leader to open a project");
            Inspector.AddPersistentListener(Widgets.Button(waiting.transform, "Exit", "Leave").onClick, waiting, nameof(WaitingPage.OnExitButtonPressed));
            ui.waitingPage = waiting;
            var locate = Widgets.Add<OpenNetworkProjectPage2>(canvas, "Locate", false);
            locate.networkProjectNameText = Widgets.Text(locate.transform, "Project");
            locate.suggestedProjectItem = ProjectItem(locate.transform, "Suggested");
            locate.browseButton = Widgets.Button(locate.transform, "Browse", "Browse");
            locate.leaveButton = Widgets.Button(locate.transform, "Leave", "Leave");
            ui.openNetworkProjectPage = locate;
            ui.openScenePage = OpenScenePage(canvas);
            ui.pausePage = PausePage(canvas, ui);
            ui.popup = Popup(canvas);
            ui.inputPopup = InputPopup(canvas);
            ui.selectProjectPage.newProjectPage.popup = ui.popup;
            ui.openProjectVotingPage = VotingPage(canvas, ui.popup);
            var menu = PlayerMenu(canvas);
            Inspector.AddPersistentListener(Widgets.Button(canvas, "MenuButton", "Menu").onClick, menu, nameof(RelayPlayerPage.ToggleMenu));
            ui.feedbackText = sceneManager.feedbackText = FeedbackText(canvas, "Feedback");
            sceneManager.loadingPage = LauncherScene.LoadingPage(canvas);
            ui.playerPlatform = PlayerPlatform.Desktop;

            users.userPrefab = Resources.Load<GameObject>("RelayNetworkUser");
            var spawnPoints = new GameObject("SpawnPoints").transform;
            users.spawnPoints = new Transform[4];
            for (int i = 0; i < users.spawnPoints.Length; i++)
            {
                users.spawnPoints[i] = new GameObject("SpawnPoint" + i).transform;
                users.spawnPoints[i].SetParent(spawnPoints, false);
                users.spawnPoints[i].localPosition = new Vector3(i * 1.5f, 0f, 0f);
            }

            Widgets.EventSystem();
            // The setups in PlayerPlatform's order: the desktop simulator, then VR (the simulator
            // again here, as there is no headset, under a name that does not count as one).
            var sdk = VRRig.Build();
            SimulatorRig.Build(sdk, "SteamVR", typeof(InputSimulator), typeof(SimulatorController));
            Table();
            Floor();
            RadialMenus(sdk);
            Gaze();
            foreach (var manager in new MonoBehaviour[] { sceneManager, ui, users })
            {
                manager.gameObject.SetActive(true);
            }
        }

        /// <summary>Behind the players, a table to teleport onto, and above it a tray (a drop zone) and a box that players grab, a scene view of the network, deleted by a double grab and watched by the gaze.</summary>
        static void Table()
        {
            var table = new GameObject("Table").AddComponent<BoxCollider>();
            table.transform.position = new Vector3(0.75f, 0.35f, -0.9f);
            table.size = new Vector3(4f, 0.7f, 1.2f);
            var tray = new GameObject("Tray").AddComponent<BoxCollider>();
            tray.transform.position = new Vector3(2.25f, 1.45f, -0.55f);
            tray.isTrigger = true;
            tray.size = Vector3.one * 0.5f;
            tray.gameObject.AddComponent<SuperDropZone>();
            var box = Inactive<BeamView>("Box");
            Inspector.Set(box, "viewIdField", 2);
            box.transform.position = new Vector3(1.5f, 1.45f, -1f);
            box.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
            box.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            box.gameObject.AddComponent<InteractableObject>().isGrabbable = true;
            box.gameObject.AddComponent<IOView>().debugging = true;
            box.gameObject.AddComponent<DestroyOnDoubleGrab>();
            box.gameObject.AddComponent<DestroyMe>();
            box.gameObject.AddComponent<GazeTrackerObject>().gazeObjectID = "Box";
            box.gameObject.SetActive(true);
        }

        /// <summary>The floor the players stand on, and far below it the trigger of the fall protection, which puts a player who falls off back at the respawn point.</summary>
        static void Floor()
        {
            var floor = new GameObject("Floor").AddComponent<BoxCollider>();
            floor.transform.position = new Vector3(2.25f, -0.05f, 0f);
            floor.size = new Vector3(8f, 0.1f, 6f);
            var fall = new GameObject("FallProtection").AddComponent<BoxCollider>();
            fall.transform.position = new Vector3(2.25f, -5f, 0f);
            fall.size = new Vector3(100f, 2f, 100f);
            fall.isTrigger = true;
            fall.gameObject.AddComponent<FallProtection>().respawnPoint = new GameObject("RespawnPoint").transform;
        }

        /// <summary>Above the table, a ball that holds the radial menu: set up once the SDK has loaded, the controllers' menu button opens it, and the pointer's tip on the ball picks its buttons.</summary>
        static void RadialMenus(VRTK.VRTK_SDKManager sdk)
        {
            var ball = new GameObject("MenuBall").AddComponent<SphereCollider>();
            ball.transform.position = new Vector3(0f, 1.45f, -1f);
            ball.radius = 0.05f;
            var menus = new GameObject("RadialMenus").AddComponent<RadialMenuManager>();
            menus.menus.Add(new RadialMenuObject { menuName = "Menu" });
            menus.radialMenuPrefab = Resources.Load<GameObject>("RadialMenu");
            Inspector.AddPersistentListener(sdk.GetComponent<SDKEvents>().onSDKLoaded, menus, nameof(RadialMenuManager.Initialize), ball.gameObject.AddComponent<InteractableObject>());
        }

        /// <summary>A gaze that follows the headset: what lies up to three metres before it is in gaze.</summary>
        static void Gaze()
        {
            var gaze = new GameObject("Gaze");
            gaze.layer = 2;
            var view = gaze.AddComponent<BoxCollider>();
            view.isTrigger = true;
            view.center = new Vector3(0f, 0f, 1.5f);
            view.size = new Vector3(0.5f, 0.5f, 3f);
            gaze.AddComponent<FollowVRTKHeadset>().moment = VRTK.VRTK_TransformFollow.FollowMoment.OnUpdate;
            gaze.AddComponent<GazeTracker>();
        }

        static T Inactive<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        static SelectProjectPage SelectProjectPage(Transform canvas)
        {
            var page = Widgets.Add<SelectProjectPage>(canvas, "SelectProject", false);
            Widgets.Text(page.transform, "Title", "Open a project");
            page.openButton = Widgets.Button(page.transform, "Open", "Open a project folder");
            page.createButton = Widgets.Button(page.transform, "Create", "New project");
            page.closeButton = Widgets.Button(page.transform, "Close", "Close");
            var recent = Widgets.Add<RecentProjectList>(page.transform, "Recent");
            recent.demoListItem = ProjectItem(List(recent.transform), "Project");
            recent.feedbackText = Widgets.Text(recent.transform, "None", "No recent projects").gameObject;
            page.recentProjectList = recent;

            var create = Widgets.Add<NewProjectPage>(canvas, "NewProject", false);
            create.gameObject.AddComponent<UIPager>();
            create.projectNameInputField = Widgets.InputField(create.transform, "Name");
            create.locationInputField = Widgets.InputField(create.transform, "Location");
            Inspector.AddPersistentListener(Widgets.Button(create.transform, "Browse", "Browse").onClick, create, nameof(NewProjectPage.OnBrowseButtonPressed));
            Inspector.AddPersistentListener(Widgets.Button(create.transform, "Create", "Create").onClick, create, nameof(NewProjectPage.OnCreateButtonPressed));
            create.feedbackText = FeedbackText(create.transform, "Feedback");
            page.newProjectPage = create;
            return page;
        }

        /// <summary>A recent-project row: its name and folder, the row a button that opens it.</summary>
        static RecentProjectListItem ProjectItem(Transform parent, string name)
        {
            var item = Item<RecentProjectListItem>(parent, name, nameof(RecentProjectListItem.OnOpenProjectButtonPressed));
            item.nameText = Widgets.Text(item.transform, "Name");
            item.pathText = Widgets.Text(item.transform, "Path");
            return item;
        }

        static OpenScenePage OpenScenePage(Transform canvas)
        {
            var page = Widgets.Add<OpenScenePage>(canvas, "OpenScene", false);
            page.openScenePageHighlight = page.gameObject.AddComponent<Image>();
            var item = Item<SceneListItem>(List(page.transform), "Scene", nameof(SceneListItem.OnOpenSceneButtonPressed));
            item.button = item.GetComponent<Button>();
            item.text = Widgets.Text(item.transform, "Name");
            page.demoSceneListItem = item;
            page.sceneFeedbackText = Widgets.Text(page.transform, "None", "No saved scenes").gameObject;
            return page;
        }

        static PausePage PausePage(Transform canvas, RelayWorkspaceUIManager ui)
        {
            var page = Widgets.Add<PausePage>(canvas, "Pause", false);
            page.selectProjectPage = ui.selectProjectPage;
            page.openScenePage = ui.openScenePage;
            page.backgroundButton = Widgets.Button(page.transform, "Background", "");
            page.closeButton = Widgets.Button(page.transform, "Close", "Close");
            page.changeProjectButton = Widgets.Button(page.transform, "ChangeProject", "Change project");
            page.newSceneButton = Widgets.Button(page.transform, "NewScene", "New scene");
            page.openSceneButton = Widgets.Button(page.transform, "OpenScene", "Open scene");
            page.saveSceneButton = Widgets.Button(page.transform, "Save", "Save");
            page.saveSceneAsButton = Widgets.Button(page.transform, "SaveAs", "Save as");
            page.importModelButton = Widgets.Button(page.transform, "Import", "Import models");
            page.exitButton = Widgets.Button(page.transform, "Exit", "Leave the session");
            page.masterButtons.AddRange(new[] { page.changeProjectButton, page.newSceneButton, page.openSceneButton });
            var desktop = Widgets.Add<Image>(page.transform, "Desktop").gameObject.AddComponent<Toggle>();
            Widgets.Text(desktop.transform, "Label", "Desktop mode");
            desktop.isOn = true;
            Inspector.AddPersistentListener(desktop.onValueChanged, page, nameof(global::PausePage.OnSetDesktopModeButtonPressed));
            return page;
        }

        /// <summary>A hidden dialog with its highlight, title and message.</summary>
        static T Dialog<T>(Transform canvas, string name) where T : Component
        {
            var dialog = Widgets.Add<T>(canvas, name, false);
            Inspector.Set(dialog, "highlightImage", dialog.gameObject.AddComponent<Image>());
            Inspector.Set(dialog, "titleText", Widgets.Text(dialog.transform, "Title"));
            Inspector.Set(dialog, "messageText", Widgets.Text(dialog.transform, "Message"));
            return dialog;
        }

        static Popup Popup(Transform canvas)
        {
            var popup = Dialog<Popup>(canvas, "Popup");
            popup.closeButton = Widgets.Button(popup.transform, "Close", "X");
            popup.demoButton = Widgets.Button(Widgets.Object(popup.transform, "Buttons").transform, "Button", "");
            popup.demoButton.gameObject.SetActive(false);
            return popup;
        }

        static Popup_Input InputPopup(Transform canvas)
        {
            var popup = Dialog<Popup_Input>(canvas, "PopupInput");
            popup.inputField = Widgets.InputField(popup.transform, "Input");
            popup.submitButton = Widgets.Button(popup.transform, "Submit", "Submit");
            popup.cancelButton = Widgets.Button(popup.transform, "Cancel", "Cancel");
            popup.closeButton = Widgets.Button(popup.transform, "Close", "X");
            return popup;
        }

        /// <summary>The project vote: a row per other player, accept and decline for them, open and cancel for the one who asks; a scene view carries its calls, so the page starts open (its view awake) and the UI manager closes it.</summary>
        static OpenProjectVotingPage VotingPage(Transform canvas, Popup popup)
        {
            var page = Widgets.Add<OpenProjectVotingPage>(canvas, "Vote", false);
            Inspector.Set(page.gameObject.AddComponent<BeamNetworking.BeamView>(), "viewIdField", 1);
            page.popup = popup;
            page.messageText = Widgets.Text(page.transform, "Message");
            var item = Widgets.Add<PlayerVoteListItem>(List(page.transform), "Player", false);
            item.nicknameText = Widgets.Text(item.transform, "Name");
            item.statusText = Widgets.Text(item.transform, "Status");
            item.statusIndicator = Widgets.Add<Image>(item.transform, "Indicator");
            page.demoPlayerVoteListItem = item;
            page.accept = Widgets.Button(page.transform, "Accept", "Accept");
            page.decline = Widgets.Button(page.transform, "Decline", "Decline");
            page.openProject = Widgets.Button(page.transform, "OpenProject", "Open project");
            page.cancel = Widgets.Button(page.transform, "Cancel", "Cancel");
            Inspector.AddPersistentListener(page.accept.onClick, page, nameof(OpenProjectVotingPage.OnAcceptButtonPressed));
            Inspector.AddPersistentListener(page.decline.onClick, page, nameof(OpenProjectVotingPage.OnDeclineButtonPressed));
            Inspector.AddPersistentListener(page.openProject.onClick, page, nameof(OpenProjectVotingPage.OnOpenProjectButtonPressed));
            Inspector.AddPersistentListener(page.cancel.onClick, page, nameof(OpenProjectVotingPage.OnCancelButtonPressed));
            page.gameObject.SetActive(true);
            return page;
        }

        /// <summary>The player menu, closed until toggled: tabs for its pages, which are the session info, the model list, the model import, the scene objects and the players.</summary>
        static RelayPlayerPage PlayerMenu(Transform canvas)
        {
            var menu = Widgets.Add<RelayPlayerPage>(canvas, "Menu", false);
            VRRig.BeforeHeadset(menu.gameObject, 0.5f);
            var pager = menu.gameObject.AddComponent<UIPager>();
            var tabs = Widgets.Object(menu.transform, "Tabs").transform;

            var info = Page<SessionInfoPage>(pager, tabs, "Info", "Session");
            info.project = Widgets.Text(info.transform, "Project");
            info.scene = Widgets.Text(info.transform, "Scene");

            var models = Page<ModelList>(pager, tabs, "Models", "Models");
            var model = Item<ModelListItem>(List(models.transform), "Model", nameof(ModelListItem.SpawnModelButtonPressed));
            model.text = Widgets.Text(model.transform, "Name");
            models.demoModelListItem = model;
            models.modelFeedbackText = Widgets.Text(models.transform, "None", "No models").gameObject;

            var import = Page<ImportModelsPage>(pager, tabs, "Import", "Import");
            import.importModelButton = Widgets.Button(import.transform, "Import", "Import models");
            Inspector.AddPersistentListener(import.importModelButton.onClick, import, nameof(ImportModelsPage.OnImportModelButtonPressed));
            var imported = Widgets.Add<ImportModelListItem>(List(import.transform), "Model", false);
            imported.modelNameText = Widgets.Text(imported.transform, "Name");
            imported.modelScaleInputField = Widgets.InputField(imported.transform, "Scale");
            Inspector.AddPersistentListener(imported.modelScaleInputField.onEndEdit, imported, nameof(ImportModelListItem.OnScaleEntered));
            import.demoModelListItem = imported;
            import.modelFeedbackText = Widgets.Text(import.transform, "None", "No models").gameObject;

            var objects = Page<SceneObjectList>(pager, tabs, "Objects", "Scene objects");
            objects.demoListItem = Widgets.Add<SceneObjectListItem>(List(objects.transform), "Object", false);
            objects.demoListItem.nameText = Widgets.Text(objects.demoListItem.transform, "Name");
            objects.feedbackText = Widgets.Text(objects.transform, "None", "No objects").gameObject;

            var players = Page<PlayerList>(pager, tabs, "Players", "Players");
            players.session = Widgets.Text(players.transform, "Session");
            var player = Widgets.Add<PlayerListItem>(List(players.transform), "Player", false);
            player.colorIndicator = Widgets.Add<ProceduralImage>(player.transform, "Colour");
            player.text = Widgets.Text(player.transform, "Name");
            player.leaderIndicator = Widgets.Text(player.transform, "Leader", "Leader").gameObject;
            player.promoteButton = Widgets.Button(player.transform, "Promote", "Make leader");
            player.kickButton = Widgets.Button(player.transform, "Kick", "Kick");
            Inspector.AddPersistentListener(player.promoteButton.onClick, player, nameof(PlayerListItem.OnPromoteButtonPressed));
            Inspector.AddPersistentListener(player.kickButton.onClick, player, nameof(PlayerListItem.OnKickButtonPressed));
            players.demoPlayerListItem = player;

            var tools = Widgets.Object(menu.transform, "Tools").transform;
            Wired(tools, "MeasurementTool", "Measurement tool", menu, nameof(RelayPlayerPage.SpawnMeasurementTool));
            Wired(tools, "CollisionDetector", "Collision detector", menu, nameof(RelayPlayerPage.SpawnCollisionDetector));
            Wired(tools, "Drone", "Drone", menu, nameof(RelayPlayerPage.SpawnNewDrone));

            var drones = Page<DronesPage>(pager, tabs, "Drones", "Drones");
            var drone = Widgets.Add<DroneListItem>(List(drones.transform), "Drone", false);
            drone.rawImage = Widgets.Add<RawImage>(drone.transform, "Feed");
            drone.buttonsObject = Widgets.Object(drone.transform, "Buttons");
            drone.controlButton = Wired(drone.buttonsObject.transform, "Control", "Control", drone, nameof(DroneListItem.OnControlDroneButtonPressed));
            drone.viewButton = Wired(drone.buttonsObject.transform, "View", "View", drone, nameof(DroneListItem.OnViewDroneButtonPressed));
            drone.deleteButton = Wired(drone.buttonsObject.transform, "Delete", "Delete", drone, nameof(DroneListItem.OnDeleteDroneButtonPressed));
            drones.demoDroneListItem = drone;
            drones.droneFeedbackText = Widgets.Text(drones.transform, "None", "No drones").gameObject;
            return menu;
        }

        /// <summary>A button whose click calls the handler.</summary>
        static Button Wired(Transform parent, string name, string label, Object target, string handler)
        {
            var button = Widgets.Button(parent, name, label);
            Inspector.AddPersistentListener(button.onClick, target, handler);
            return button;
        }

        /// <summary>A page of the menu, closed, with its tab.</summary>
        static T Page<T>(UIPager menu, Transform tabs, string name, string title) where T : Component
        {
            var page = Widgets.Add<T>(menu.transform, name, false);
            menu.subPages.Add(page.gameObject.AddComponent<UIPager>());
            Inspector.AddPersistentListener(Widgets.Button(tabs, name, title).onClick, menu, nameof(UIPager.OpenSubPage), menu.subPages.Count - 1);
            return page;
        }

        /// <summary>The parent of a list's rows.</summary>
        static Transform List(Transform page)
        {
            return Widgets.Object(page, "List").transform;
        }

        /// <summary>A list's hidden row template: a button whose click calls the row's handler.</summary>
        static T Item<T>(Transform list, string name, string handler) where T : Component
        {
            var item = Widgets.Add<T>(list, name, false);
            item.gameObject.AddComponent<Image>();
            Inspector.AddPersistentListener(item.gameObject.AddComponent<Button>().onClick, item, handler);
            return item;
        }

        /// <summary>Feedback: hidden until shown, its animations calling Opened and Closed.</summary>
        static FeedbackText FeedbackText(Transform parent, string name)
        {
            var feedback = Widgets.Add<FeedbackText>(parent, name, false);
            feedback.enableOnOpen = true;
            Inspector.Set(feedback, "duration", FeedbackDuration);
            Inspector.Set(feedback, "text", Widgets.Text(feedback.transform, "Text"));
            var animator = feedback.gameObject.AddComponent<Animator>();
            AnimatorClips.Add(animator, "open", true, Animation, nameof(global::FeedbackText.Opened));
            AnimatorClips.Add(animator, "open", false, Animation, nameof(global::FeedbackText.Closed));
            return feedback;
        }
    }
}
