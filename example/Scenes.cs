// The scenes of the build, as Unity's build settings list them: 0 the launcher, 1 the workspace;
// the legacy program's build holds its one scene at 0.
using UnityEngine.StandIn;

namespace Example
{
    public static class Scenes
    {
        /// <summary>Registers the scenes; a port given replaces the launcher's relay server port.</summary>
        public static void Register(int? port = null)
        {
            Host.RegisterScene(0, "Launcher", () => LauncherScene.Build(port));
            Host.RegisterScene(1, "Relay Workspace", WorkspaceScene.Build);
        }

        /// <summary>Registers the legacy program's scene, the older networking layer.</summary>
        public static void RegisterLegacy()
        {
            Host.RegisterScene(0, "Legacy", LegacyScene.Build);
        }
    }
}
