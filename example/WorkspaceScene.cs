// Scene 1, the relay workspace, as far as the project's files for it are brought in.
namespace Example
{
    public static class WorkspaceScene
    {
        public static void Build()
        {
            Widgets.EventSystem();
            VRRig.Build();
        }
    }
}
