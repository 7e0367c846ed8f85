// The legacy program's menus: Escape opens the options menu during a session, whose buttons restart
// the scene, reload the program's first scene and exit.
using Tests.Support;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Legacy
{
    public class MenuTests : PlayerTest
    {
        /// <summary>
        /// Every test starts with the legacy program's first scene loaded and two frames run.
        /// </summary>
        public MenuTests()
        {
            Legacy.Start();
        }

        string StartOffline()
        {
            // Starting offline and then pressing Escape should open the options menu; the final
            // show returns what is on screen so the caller can check it.
            return Legacy.Do("click " + Legacy.Main + "StartOffline", "key Escape", "show");
        }

        [Fact]
        public void EscapeOpensTheOptionsWhoseButtonsRestartReloadAndExit()
        {
            // Escape on the main menu, before any session exists, opens no options.
            Assert.DoesNotContain(Legacy.Options, Legacy.Do("key Escape", "show"));
            Assert.Contains(Legacy.Options + "RestartScene", StartOffline());
            // A second Escape closes the options again.
            Assert.DoesNotContain(Legacy.Options, Legacy.Do("key Escape", "show"));

            // RestartScene from within a session brings back the main menu. ReloadApplication does
            // the same and also leaves build index 0 active.
            Legacy.Do("key Escape", "click " + Legacy.Options + "RestartScene");
            Assert.Contains(Legacy.Main + "StartClient", Legacy.Do("show"));
            StartOffline();
            Legacy.Do("click " + Legacy.Options + "ReloadApplication");
            Assert.Contains(Legacy.Main + "StartClient", Legacy.Do("show"));
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

            StartOffline();
            Legacy.Do("click " + Legacy.Options + "ExitApplication");
            Assert.True(Host.QuitRequested);
        }
    }
}
