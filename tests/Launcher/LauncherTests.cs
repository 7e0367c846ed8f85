/*
 * Runs the launcher in this process, with its first scene loaded and one frame run before each
 * test. It checks the version label, the Quit button, and the keypad keys that switch the window
 * mode.
 */
using Example;
using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Launcher
{
    public class LauncherTests : PlayerTest
    {
        public LauncherTests()
        {
            Scenes.Register();
            SceneManager.LoadScene(0);
            Host.RunFrame();
        }

        [Fact]
        public void TheVersionTextShowsTheBuildFilesVersion()
        {
            // ToString(3) keeps major.minor.build, which is the form the label shows after "v".
            string version = typeof(NetworkLauncher).Assembly.GetName().Version.ToString(3);

            Assert.Contains("Canvas/Version  text \"v" + version + "\"", InputDevice.Execute("show"));
        }

        [Fact]
        public void TheQuitButtonEndsTheProgram()
        {
            InputDevice.Enqueue("click Canvas/Quit");

            // The click is only queued, so it is running the host that lets the button act and
            // request the quit.
            Host.Run();

            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void TheKeypadKeysChangeTheWindowMode()
        {
            InputDevice.Execute("key Keypad1");
            Host.RunFrame();
            Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);

            InputDevice.Execute("key Keypad4");
            Host.RunFrame();
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);

            // Keypad0 is checked through the shown window line rather than through Screen; it
            // expects exclusive full screen at 1920 x 1080.
            InputDevice.Execute("key Keypad0");
            Host.RunFrame();
            Assert.Contains("window ExclusiveFullScreen 1920 x 1080", InputDevice.Execute("show"));
        }
    }
}
