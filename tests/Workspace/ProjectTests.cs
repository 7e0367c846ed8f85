/*
 * Opens projects and checks what follows: a second player waits and then finds its own copy,
 * switching to a project with the same model names loads the new project's files, and a project
 * created offline reopens from the recent list after a restart. The tests go through the select,
 * pause and new-project pages, and wait with RunUntil on Project() before checking folders and
 * loaded models on disk.
 */
using System.IO;
using Tests.Support;
using UnityEngine.StandIn;
using Xunit;
using static Tests.Workspace.Workspace;

namespace Tests.Workspace
{
    public class ProjectTests : PlayerTest
    {
        [Fact]
        public void TheLeaderOpensAProjectFolderAndTheOtherPlayerLocatesItsOwnCopy()
        {
            using var session = new Session();
            // Before any project is open, Bob sits on the waiting page.
            Assert.Contains("Canvas/Waiting/Message", session.Bob.Do("show"));

            session.OpenProject("Bridge", "deck", "pylon");

            // After the project opens, Bob must no longer show the Locate page.
            Assert.DoesNotContain("Canvas/Locate", session.Bob.Do("show"));
            Assert.Contains("Canvas/Feedback/Text  text \"Bridge Opened\"", session.Alice.Do("show"));
        }

        [Fact]
        public void ChangingToAProjectWhoseModelsShareTheOpenOnesNamesLoadsTheNewProjectsModels()
        {
            StartLocalSession();
            Do("choose " + WriteProject("Bridge", "Deck", "Pillar"), "click " + Select + "Open");
            Assert.True(Host.RunUntil(() => Project() == "Bridge: Deck, Pillar"));
            // The second project reuses the model names Deck and Pillar, so names alone cannot
            // tell the two projects' models apart.
            string harbour = WriteProject("Harbour", "Deck", "Pillar");

            Do("key Escape", "click " + Pause + "ChangeProject", "choose " + harbour, "click " + Select + "Open");
            Assert.True(Host.RunUntil(() => Project() == "Harbour: Deck, Pillar" && RelaySceneManager.instance.ProjectIsLoaded));
            // Every loaded model's path must lie under the Harbour folder, so models of the same
            // name from Bridge were not kept.
            Assert.All(RelaySceneManager.instance.loadedModels, model => Assert.StartsWith(harbour, model.path));
            Do("click " + Pause + "SaveAs", "type Canvas/PopupInput/Input Layout", "click Canvas/PopupInput/Submit");
            // Save As must write into the newly opened project's folder.
            Assert.True(File.Exists(Path.Combine(harbour, "Layout.rscene")));
        }

        [Fact]
        public void ANewProjectIsCreatedOfflineAndOpensAgainFromTheRecentListAfterARestart()
        {
            // A random folder under the temp path gives each run its own fresh app data; passing
            // the same folder to both Resets lets the recent list survive the restart.
            string data = Path.Combine(Path.GetTempPath(), "workspace-tests", Path.GetRandomFileName());
            string location = Path.GetDirectoryName(WriteProject("Unused"));
            Host.Reset(data);
            StartLocalSession();
            Do("click " + Select + "Create");

            // Creating with an empty location must fail and mark the location input with a colour
            // instead of creating anything.
            Do("type Canvas/NewProject/Location", "click Canvas/NewProject/Create");
            Assert.Contains("Canvas/NewProject/Location  input \"\" colour", Do("show"));
            Do("type Canvas/NewProject/Name Harbour", "type Canvas/NewProject/Location " + location, "click Canvas/NewProject/Create");
            Assert.True(Host.RunUntil(() => Project() == "Harbour: "));
            // The new project is created under the chosen location with its own Models folder.
            Assert.True(Directory.Exists(Path.Combine(location, "Harbour", "Models")));

            Host.Reset(data);
            StartLocalSession();
            Do("click " + Select + "Recent/List/Project(Clone)");
            Assert.True(Host.RunUntil(() => Project() == "Harbour: "));
        }
    }
}
