/*
 * Drives local and two-player sessions through menu clicks to check how models enter a project and
 * its scenes. Importing copies an outside file into the project's Models folder and keeps a scale
 * typed into its row, an info file that cannot be read leaves scale one, and a model that fails to
 * load stays on disk while the others load. A model spawned from the list must reach both players'
 * scene listings. Each test writes its project, opens it through the select page, and waits with
 * RunUntil or Until before it asserts.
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
    public class ModelTests : PlayerTest
    {
        [Fact]
        public void AnImportedModelIsCopiedIntoTheProjectAndLoadedAndItsScaleIsKept()
        {
            string project = WriteProject("Harbour");
            // The model is written outside the project, in a sibling Downloads folder, so
            // importing it has to copy it in.
            string model = WriteModel(Path.Combine(Path.GetDirectoryName(project), "Downloads", "crane.gltf"));
            StartLocalSession();
            Do("choose " + project, "click " + Select + "Open");
            // Project() reads as name, colon and model names, so "Harbour: " means the project is
            // open with no models yet.
            Assert.True(Host.RunUntil(() => Project() == "Harbour: "));
            Do("click Canvas/MenuButton", "click " + Menu + "Tabs/Import");

            Do("choose " + model, "click " + Menu + "Import/Import");
            Assert.True(Host.RunUntil(() => Project() == "Harbour: crane"));
            // A newly imported model's row starts with scale 1 before 2.5 is typed.
            Assert.Contains(Menu + "Import/List/Model(Clone)/Scale  input \"1\"", Do("show"));
            Do("type " + Menu + "Import/List/Model(Clone)/Scale 2.5");

            // The imported file is copied to Models/crane/crane.gltf inside the project.
            Assert.True(File.Exists(Path.Combine(project, "Models", "crane", "crane.gltf")));
            Assert.Equal(Vector3.one * 2.5f, RelaySceneManager.instance.loadedModels.Single().GameObject.transform.localScale);
            // The typed scale reaches the loaded model's transform and is stored, since a fresh
            // RelayModel read from the folder also returns 2.5.
            Assert.Equal(2.5f, new RelayModel(Path.Combine(project, "Models", "crane")).Scale);
        }

        [Fact]
        public void AModelWhoseInfoFileCannotBeReadLoadsAtScaleOne()
        {
            string project = WriteProject("Harbour", "crane");
            // The info file gets content the loader cannot read, so the model must fall back to
            // scale 1 in both the list row and the transform.
            File.WriteAllText(Path.Combine(project, "Models", "crane", "info.rminfo"), "scale 2");
            StartLocalSession();
            Do("choose " + project, "click " + Select + "Open");
            Assert.True(Host.RunUntil(() => Project() == "Harbour: crane"));

            Do("click Canvas/MenuButton", "click " + Menu + "Tabs/Import");
            Assert.Contains(Menu + "Import/List/Model(Clone)/Scale  input \"1\"", Do("show"));
            Assert.Equal(Vector3.one, RelaySceneManager.instance.loadedModels.Single().GameObject.transform.localScale);
        }

        [Fact]
        public void AModelThatCannotBeLoadedStaysInTheProjectFolderAndTheOthersLoad()
        {
            string project = WriteProject("Harbour", "crane");
            string broken = Path.Combine(project, "Models", "barge");
            Directory.CreateDirectory(broken);
            // barge.gltf holds plain text, so this model fails to load.
            File.WriteAllText(Path.Combine(broken, "barge.gltf"), "not a model");
            StartLocalSession();
            Do("choose " + project, "click " + Select + "Open");

            // The wait ends on the "Harbour Opened" feedback, with a longer limit of 30, because
            // Project() alone could match before loading has finished.
            Assert.True(Host.RunUntil(() => Shows("Canvas/Feedback/Text  text \"Harbour Opened\""), 30));
            Assert.Equal("Harbour: crane", Project());
            // The failed model's file must stay in the project folder.
            Assert.True(File.Exists(Path.Combine(broken, "barge.gltf")));
        }

        [Fact]
        public void AModelSpawnedFromTheModelListAppearsInBothScenesAndInTheSceneObjectList()
        {
            using var session = new Session();
            session.OpenProject("Bridge", "deck");
            session.Alice.Do("click Canvas/MenuButton", "click " + Menu + "Tabs/Models");

            session.Alice.Do("click " + Menu + "Models/List/Model(Clone)");

            // The scene listing both programs must agree on after the spawn.
            string spawned = ": deck Model in Transformable, Transformable Transformable";
            Assert.True(session.Until(() => session.Ask<string>(session.Bob, nameof(SceneObjects)) == spawned));
            Assert.Equal(spawned, session.Ask<string>(session.Alice, nameof(SceneObjects)));
            session.Alice.Do("click Canvas/MenuButton", "click " + Menu + "Tabs/Objects");
            Assert.Contains(Menu + "Objects/List/Object(Clone)[0]/Name  text \"deck\"", session.Alice.Do("show"));

            // The second spawn reaches bob after all the first one sent.
            session.Alice.Do("click " + Menu + "Tabs/Models", "click " + Menu + "Models/List/Model(Clone)");
            Assert.True(session.Until(() => session.Ask<string>(session.Bob, nameof(SceneObjects)).Contains("deck 1 Model")));
            // Bob must hold exactly one copy of the deck model even though two objects from it
            // were spawned.
            Assert.Equal(1, session.Ask<int>(session.Bob, nameof(ModelCopies), "deck"));
        }
    }
}
