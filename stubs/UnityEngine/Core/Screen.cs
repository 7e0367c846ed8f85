// Stand-in for UnityEngine.Screen (Unity engine stand-in, see README.md): the player's window, its
// size and full-screen mode, as the text screen shows them. The display is 1920 by 1080.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public override string ToString()
        {
            return width + " x " + height;
        }
    }

    public static class Screen
    {
        static readonly Resolution display = new Resolution { width = 1920, height = 1080 };
        static Resolution window;

        static Screen()
        {
            Reset();
            Host.Resetting += Reset;
        }

        static void Reset()
        {
            window = new Resolution { width = 1280, height = 720 };
            fullScreenMode = FullScreenMode.Windowed;
        }

        public static FullScreenMode fullScreenMode { get; set; }

        public static bool fullScreen
        {
            get { return fullScreenMode != FullScreenMode.Windowed; }
        }

        public static Resolution currentResolution
        {
            get { return display; }
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            window = new Resolution { width = width, height = height };
            fullScreenMode = fullscreenMode;
        }

        /// <summary>The window as the text screen shows it: its mode and size.</summary>
        internal static string Describe()
        {
            return fullScreenMode + " " + window;
        }
    }
}
