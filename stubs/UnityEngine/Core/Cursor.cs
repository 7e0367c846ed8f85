// Stand-in for UnityEngine.Cursor (Unity engine stand-in, see README.md): its state is kept and
// shown on the player's text screen.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        public static bool visible { get; set; } = true;
    }
}
