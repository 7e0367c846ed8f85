// Scene 0, the launcher: the network launcher, the scene loader with its own loading page, the
// start page (connection and local session), the join page (the session list and session
// creation), the feedback text, the loading page, the version, the quit button, the window mode
// keys and the event system, with their inspector fields and persistent listeners.
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    public static class LauncherScene
    {
        /// <summary>How long the loading pages' open and close animations take.</summary>
        const float Animation = 0.1f;

        public static void Build(int? port)
        {
            var launcher = new GameObject("NetworkLauncher").AddComponent<NetworkLauncher>();
            if (port.HasValue)
            {
                launcher.port = port.Value;
            }

            var sceneLoader = new GameObject("SceneLoader").AddComponent<SceneLoader>();
            var loaderCanvas = Widgets.Canvas("Canvas");
            loaderCanvas.SetParent(sceneLoader.transform, false);
            sceneLoader.loadingPage = LoadingPage(loaderCanvas);

            var canvas = Widgets.Canvas("Canvas");
            var pages = Widgets.Add<UIPager>(canvas, "Pages");
            pages.enableOnOpen = false;

            var start = Widgets.Add<UIPager>(pages.transform, "Start");
            Widgets.Text(start.transform, "Title", "Relay Workspace");
            var connection = Widgets.Add<ConnectionPage>(start.transform, "Connection");
            connection.serverAddressInputField = Widgets.InputField(connection.transform, "ServerAddress");
            connection.userIDInputField = Widgets.InputField(connection.transform, "UserID");
            connection.connectButton = Widgets.Button(connection.transform, "Connect", "Connect");
            var local = Widgets.Button(start.transform, "LocalSession", "Start a local session");
            Inspector.AddPersistentListener(local.onClick, launcher, nameof(NetworkLauncher.StartLocalSession));

            var join = Widgets.Add<UIPager>(pages.transform, "Join", false);
            var sessions = Widgets.Add<RoomsList>(join.transform, "Sessions");
            var item = Widgets.Add<RoomsListItem>(Widgets.Object(sessions.transform, "List").transform, "Session", false);
            item.nameText = Widgets.Text(item.transform, "Name");
            item.gameObject.AddComponent<Image>();
            Inspector.AddPersistentListener(item.gameObject.AddComponent<Button>().onClick, item, nameof(RoomsListItem.OnButtonPressed));
            sessions.demoListItem = item;
            sessions.feedbackText = Widgets.Text(sessions.transform, "Feedback");
            Inspector.AddPersistentListener(sessions.onButtonPressed, launcher, nameof(NetworkLauncher.JoinRoom));
            var create = Widgets.Add<CreateRoomPage>(join.transform, "Create");
            create.inputField = Widgets.InputField(create.transform, "Name");
            create.createButton = Widgets.Button(create.transform, "Create", "Create");
            pages.subPages.Add(start);
            pages.subPages.Add(join);

            launcher.startPage = start;
            launcher.joinRoomPage = join;
            launcher.feedbackText = Widgets.Text(canvas, "Feedback");
            launcher.loadingPage = LoadingPage(canvas);
            var version = Widgets.Text(canvas, "Version");
            version.gameObject.AddComponent<VersionText>().versionText = version;
            Inspector.AddPersistentListener(Widgets.Button(canvas, "Quit", "Quit").onClick, launcher, nameof(NetworkLauncher.CloseApplication));

            new GameObject("FullScreenModeChanger").AddComponent<FullScreenModeChanger>();
            Widgets.EventSystem();
        }

        /// <summary>A loading page: hidden until opened, its status shown in a text, its animations calling Opened and Closed.</summary>
        public static LoadingPage LoadingPage(Transform parent)
        {
            var page = Widgets.Add<LoadingPage>(parent, "Loading", false);
            page.enableOnOpen = true;
            var animator = page.gameObject.AddComponent<Animator>();
            AnimatorClips.Add(animator, "open", true, Animation, nameof(global::LoadingPage.Opened));
            AnimatorClips.Add(animator, "open", false, Animation, nameof(global::LoadingPage.Closed));
            Inspector.AddPersistentListener(page.StatusUpdated, Widgets.Text(page.transform, "Status"), "set_text");
            return page;
        }
    }
}
