/*
 * Checks scenes inside a local session: saving under a name, the unsaved mark, reopening with
 * objects where they were left, a name prompt that rejects bad input, and the pause page's desktop
 * toggle. Helpers read the session info from the menu and reach the one Transformable object, so
 * tests can move it directly and then compare what the menu reports.
 */
using System.IO;
using System.Linq;
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Tests.Workspace.Workspace;

namespace Tests.Workspace
{
    public class SceneTests : PlayerTest
    {
        /// <summary>
        /// Single throws unless exactly one scene object is named Transformable.
        /// </summary>
        static Transform Transformable
        {
            get { return RelaySceneManager.instance.currentScene.sceneObjects.Single(o => o.Name == "Transformable").Mono.transform; }
        }

        /// <summary>
        /// Opens the menu to read it and closes it again, then joins the first quoted value of each
        /// Info line, giving text such as "Harbour NewScene*".
        /// </summary>
        static string SessionInfo()
        {
            string shown = Do("click Canvas/MenuButton", "show");
            Do("click Canvas/MenuButton");
            // Split('"')[1] takes the first quoted value on each line.
            return string.Join(" ", shown.Split('\n').Where(l => l.StartsWith(Menu + "Info/")).Select(l => l.Split('"')[1]));
        }

        [Fact]
        public void ScenesAreSavedUnderANameAndOpenAgainFromTheListWithTheirObjectsWhereTheyWere()
        {
            string project = WriteProject("Harbour", "crane");
            StartLocalSession();
            Do("choose " + project, "click " + Select + "Open");
            Assert.True(Host.RunUntil(() => Project() == "Harbour: crane"));
            Do("click Canvas/MenuButton", "click " + Menu + "Tabs/Models", "click " + Menu + "Models/List/Model(Clone)");
            Transformable.position = new Vector3(3, 0, 4);
            // Moving the object adds the star, which marks the scene as unsaved.
            Assert.Equal("Harbour NewScene*", SessionInfo());

            Do("key Escape", "click " + Pause + "SaveAs", "type Canvas/PopupInput/Input", "click Canvas/PopupInput/Submit");
            // An empty name is refused: the prompt stays open and colours its input.
            Assert.Contains("Canvas/PopupInput/Input  input \"\" colour", Do("show"));
            Do("type Canvas/PopupInput/Input Layout", "click Canvas/PopupInput/Submit");
            Assert.Equal("Harbour Layout", SessionInfo());
            Transformable.position = new Vector3(5, 0, 0);
            // Any move after saving brings the star back, and Save removes it again.
            Assert.Equal("Harbour Layout*", SessionInfo());
            Do("click " + Pause + "Save");
            Assert.Equal("Harbour Layout", SessionInfo());
            Assert.True(File.Exists(Path.Combine(project, "Layout.rscene")));

            Do("click " + Pause + "NewScene");
            // New Scene leaves an unnamed, empty scene.
            Assert.Equal(": ", SceneObjects());
            Do("key Escape", "click " + Pause + "OpenScene", "click Canvas/OpenScene/List/Scene(Clone)");
            // The reopened scene is the saved layout, and the position it restores is the one from
            // the last Save, not from Save As.
            Assert.True(Host.RunUntil(() => SceneObjects() == "Layout: crane Model in Transformable, Transformable Transformable"));
            Assert.Equal(new Vector3(5, 0, 0), Transformable.position);
        }

        [Fact]
        public void TheSceneNamePromptShownThreeTimesTakesOneAnswerForEachClick()
        {
            string project = WriteProject("Harbour");
            StartLocalSession();
            Do("choose " + project, "click " + Select + "Open");
            Assert.True(Host.RunUntil(() => Project() == "Harbour: "));

            Do("key Escape", "click " + Pause + "SaveAs");
            // Two rounds of bad input plus the valid name below make three prompts, each answered
            // once.
            for (int shown = 1; shown < 3; shown++)
            {
                // A name with a slash is refused, and the error popup is dismissed before the next
                // try.
                Assert.Contains("Canvas/Popup/Message  text \"Invalid File Name\"", Do("type Canvas/PopupInput/Input bad/name", "click Canvas/PopupInput/Submit", "show"));
                Do("click Canvas/Popup/Buttons/Button(Clone)");
            }
            Do("type Canvas/PopupInput/Input Layout", "click Canvas/PopupInput/Submit");

            Assert.True(File.Exists(Path.Combine(project, "Layout.rscene")));
            Assert.DoesNotContain("Canvas/Popup", Do("show"));
            // No error or exception lines may appear in the log.
            Assert.DoesNotContain(Host.Log, line => line.StartsWith("Error") || line.StartsWith("Exception"));
        }

        [Fact]
        public void EscapeOpensThePausePageWhoseDesktopToggleSwitchesTheLoadedSetup()
        {
            StartLocalSession();
            Do("choose " + WriteProject("Harbour"), "click " + Select + "Open");

            // Escape opens the pause page, and Close removes it from the dump.
            Assert.Contains(Pause + "Close", Do("key Escape", "show"));
            Assert.DoesNotContain(Pause, Do("click " + Pause + "Close", "show"));
            Do("key Escape", "click " + Pause + "Desktop");
            // The first Desktop click loads the SteamVR setup and the second returns to
            // VRSimulator.
            Assert.Equal("SteamVR", VRTK.VRTK_SDKManager.GetLoadedSDKSetup().name);
            Do("click " + Pause + "Desktop");
            Assert.Equal("VRSimulator", VRTK.VRTK_SDKManager.GetLoadedSDKSetup().name);
        }
    }
}
