// The legacy program's scenes, offline: a saved scene folder loads into network objects and
// assemblies; a scene saved into a folder loads again with its models and poses; a glTF model is
// imported at runtime, and the selection duplicated; a combination holding an assembly is selected
// in the player's colour, and the assembly, held by another player, keeps the place the update
// gives it in the moved combination; a model file is copied into a folder not made yet, and a
// binary model and buffer are read for sending with their bytes intact.
using System;
using System.Collections.Generic;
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

        /// <summary>Loads Demo offline and puts assembly 1 into a new interactable assembly, as a combination of objects is made, moved to x = 5; returns its id.</summary>
        static int Combine()
        {
            Legacy.Do("choose " + Legacy.WriteScene("Demo"), "click " + Legacy.Main + "LoadOfflineScene");
            Assert.True(Host.RunUntil(() => Legacy.Objects() == Loaded));
            var manager = NetworkManager_OLD.instance;
            ObjectAssembly combination = manager.CreateNetworkAssembly();
            combination.Initialize(new List<GameObject> { manager.networkObjects[1].gameObject }, true);
            combination.transform.position = new Vector3(5f, 0f, 0f);
            Host.RunFrames(1);
            return combination.assemblyID;
        }

        [Fact]
        public void ACombinationIsSelectedInThePlayersColour()
        {
            Legacy.Select(Combine());
            Assert.Equal(Legacy.PlayerColor(0, 0.5f), Legacy.Tint(1));
        }

        [Fact]
        public void AnAssemblyInAMovedCombinationHeldByAnotherPlayerStaysWhereTheUpdatePutsIt()
        {
            Combine();
            var update = Helper.BuildAssemblyUpdate(1, 5, NetworkManager_OLD.instance.networkObjects[1].assembly);
            NetworkManager_OLD.instance.ReceiveCommands(NetworkDataProtocol.FormMessage("AssemblyUpdate", 5, update));
            Host.RunFrames(1);
            Assert.Contains("1 Assembly (6.00, 0.00, 2.00)", Legacy.Objects());
        }

        /// <summary>The one-triangle model saved under a new folder as a glTF with its .bin buffer and as a GLB; returns the folder.</summary>
        static string WriteModels()
        {
            string folder = Path.Combine(Path.GetTempPath(), "legacy-tests", Guid.NewGuid().ToString("N"));
            var model = SharpGLTF.Schema2.ModelRoot.Load(Tests.Workspace.Workspace.WriteModel(Path.Combine(folder, "inline", "triangle.gltf")));
            model.SaveGLTF(Path.Combine(folder, "triangle.gltf"));
            model.SaveGLB(Path.Combine(folder, "triangle.glb"));
            return folder;
        }

        [Fact]
        public void AModelIsCopiedIntoAFolderNotMadeYet()
        {
            string folder = WriteModels();
            string copy = FileHandling.CopyFile(Path.Combine(folder, "triangle.gltf"), Path.Combine(folder, "Models", "0"));
            Assert.Equal(Path.Combine(folder, "Models", "0", "triangle.gltf"), copy);
            Assert.Equal(File.ReadAllText(Path.Combine(folder, "triangle.gltf")), File.ReadAllText(copy));
        }

        [Fact]
        public void ABinaryModelAndBufferAreReadForSendingWithTheirBytes()
        {
            string folder = WriteModels();
            Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "triangle.glb")), Convert.FromBase64String(Helper.GetGlbString(Path.Combine(folder, "triangle.glb"))));
            Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "triangle.bin")), Convert.FromBase64String(Helper.GetGltfAndBinString(Path.Combine(folder, "triangle.gltf")).Item2));
        }
    }
}
