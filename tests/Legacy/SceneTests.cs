// The legacy program's scenes, offline: a saved scene folder loads into network objects and
// assemblies; a scene saved into a folder loads again with its models and poses; a glTF model is
// imported at runtime, and the selection duplicated.
using System;
using System.IO;
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Legacy
{
    public class SceneTests : PlayerTest
    {
        const string Loaded = "0 Drone (0.00, 1.50, 2.00), 1 Assembly (1.00, 0.00, 2.00) movable, 2 Model mesh";

        public SceneTests()
        {
            Legacy.Start();
        }

        [Fact]
        public void ASavedSceneLoadsOffline()
        {
            Legacy.Do("choose " + Legacy.WriteScene("Demo"), "click " + Legacy.Main + "LoadOfflineScene");
            Assert.True(Host.RunUntil(() => Legacy.Objects() == Loaded));
            Assert.DoesNotContain(Legacy.Main, Legacy.Do("show"));
        }

        [Fact]
        public void ASavedSceneLoadsAgainWithItsModelsAndPoses()
        {
            Legacy.Do("choose " + Legacy.WriteScene("Demo"), "click " + Legacy.Main + "LoadOfflineScene");
            Assert.True(Host.RunUntil(() => Legacy.Objects() == Loaded));
            Legacy.Move(1, 3f);
            string copy = Path.Combine(Application.dataPath, "SceneData", "Copy");
            Legacy.Do("key Escape", "choose " + copy, "click " + Legacy.Options + "SaveScene", "click " + Legacy.Options + "ReloadApplication");
            Legacy.Do("choose " + copy, "click " + Legacy.Main + "LoadOfflineScene");
            Assert.True(Host.RunUntil(() => Legacy.Objects() == Loaded.Replace("(1.00", "(3.00")));
        }

        [Fact]
        public void AnImportedModelBecomesAnAssemblyAndTheSelectionIsDuplicated()
        {
            string model = Tests.Workspace.Workspace.WriteModel(Path.Combine(Path.GetTempPath(), "legacy-tests", Guid.NewGuid().ToString("N"), "triangle.gltf"));
            Legacy.Do("click " + Legacy.Main + "StartOffline", "key Escape", "choose " + model, "click " + Legacy.Options + "LoadModel");
            Assert.True(Host.RunUntil(() => Legacy.Objects() == "0 Drone (0.00, 1.50, 2.00), 1 Model mesh, 2 Assembly (0.00, 0.00, 0.00) movable"));
            Legacy.Select(2);
            Legacy.Do("key Escape", "click " + Legacy.Options + "DuplicateSelection");
            Assert.EndsWith("3 Assembly (0.00, 0.00, 0.00) movable, 4 Model mesh", Legacy.Objects());
        }
    }
}
