// Test support for the workspace scene: project folders with small glTF models written on disk,
// a local session in this program, and two programs in one network session with the relay server
// stand-in. The static methods also run inside program copies (ProgramCopy.Call), where they see
// that copy's classes.
using System;
using System.IO;
using System.Linq;
using BeamNetworking;
using Example;
using Tests.Launcher;
using Tests.Support;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Workspace
{
    public static class Workspace
    {
        public const string Select = "Canvas/SelectProject/", Menu = "Canvas/Menu/", Pause = "Canvas/Pause/";

        /// <summary>A one-triangle glTF model with its buffer inline.</summary>
        public static string WriteModel(string file)
        {
            var data = new byte[42];
            float[] positions = { 0, 0, 0, 1, 0, 0, 0, 1, 0 };
            Buffer.BlockCopy(positions, 0, data, 0, 36);
            Buffer.BlockCopy(new ushort[] { 0, 1, 2 }, 0, data, 36, 6);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "{\"asset\":{\"version\":\"2.0\"},\"scene\":0,\"scenes\":[{\"nodes\":[0]}],\"nodes\":[{\"name\":\"Triangle\",\"mesh\":0}],"
                + "\"meshes\":[{\"primitives\":[{\"attributes\":{\"POSITION\":0},\"indices\":1}]}],"
                + "\"buffers\":[{\"byteLength\":42,\"uri\":\"data:application/octet-stream;base64," + Convert.ToBase64String(data) + "\"}],"
                + "\"bufferViews\":[{\"buffer\":0,\"byteLength\":36},{\"buffer\":0,\"byteOffset\":36,\"byteLength\":6}],"
                + "\"accessors\":[{\"bufferView\":0,\"componentType\":5126,\"count\":3,\"type\":\"VEC3\",\"min\":[0,0,0],\"max\":[1,1,0]},"
                + "{\"bufferView\":1,\"componentType\":5123,\"count\":3,\"type\":\"SCALAR\"}]}");
            return file;
        }

        /// <summary>A project folder named name under a new folder, with a model of each name given.</summary>
        public static string WriteProject(string name, params string[] models)
        {
            string project = Path.Combine(Path.GetTempPath(), "workspace-tests", Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(Path.Combine(project, "ProjectSettings"));
            Directory.CreateDirectory(Path.Combine(project, "Models"));
            foreach (var model in models)
            {
                WriteModel(Path.Combine(project, "Models", model, model + ".gltf"));
            }
            return project;
        }

        /// <summary>Applies input device commands, a frame after each as the running program does, and returns what the last showed.</summary>
        public static string Do(params string[] commands)
        {
            string shown = "";
            foreach (var command in commands)
            {
                shown = InputDevice.Execute(command);
                Host.RunFrame();
            }
            return shown;
        }

        public static bool Shows(string text)
        {
            return Do("show").Contains(text);
        }

        /// <summary>Starts the program in this process and a local session in it; the leader's project page opens.</summary>
        public static void StartLocalSession()
        {
            Scenes.Register();
            SceneManager.LoadScene(0);
            Do("click Canvas/Pages/Start/LocalSession");
            Assert.True(Host.RunUntil(() => Shows(Select + "Open")));
        }

        /// <summary>The open project's name and its loaded models: "P: box, crate".</summary>
        public static string Project()
        {
            var manager = RelaySceneManager.instance;
            return manager.currentProject?.Name + ": " + string.Join(", ", manager.loadedModels.Select(m => m.name).OrderBy(n => n));
        }

        /// <summary>The current scene's objects, each with its type and parent's name, and the scene's name.</summary>
        public static string SceneObjects()
        {
            var scene = RelaySceneManager.instance.currentScene;
            return scene.name + ": " + string.Join(", ", scene.sceneObjects.Select(o => o.Name + " " + o.GetType().Name.Replace("RelaySceneObject_", "")
                + (o.Mono == null || o.Mono.transform.parent == null ? "" : " in " + o.Mono.transform.parent.name)));
        }

        /// <summary>How many copies of its model the scene object of that name holds.</summary>
        public static int ModelCopies(string name)
        {
            var mono = RelaySceneManager.instance.currentScene.sceneObjects.First(o => o.Name == name).Mono;
            return mono.GetComponentsInChildren<RelayModelMono>().Count(copy => copy.GetComponentInChildren<UnityEngine.MeshFilter>() != null);
        }

        /// <summary>The player list's rows: name, colour, border (2 while the player has no project), leader and the buttons shown.</summary>
        public static string PlayerRows()
        {
            return string.Join(", ", UnityEngine.Object.FindObjectsOfType<PlayerListItem>().Select(row => row.text.text + " " + row.colorIndicator.color
                + " " + row.colorIndicator.BorderWidth + (row.leaderIndicator.activeSelf ? " leader" : "")
                + (row.promoteButton.gameObject.activeSelf ? " promote" : "") + (row.kickButton.gameObject.activeSelf ? " kick" : "")));
        }

        /// <summary>The exceptions logged so far, one a line.</summary>
        public static string Exceptions()
        {
            return string.Join("\n", Host.Log.Where(line => line.StartsWith("Exception")));
        }

        /// <summary>The names of the users the user manager lists.</summary>
        public static string Users()
        {
            return string.Join(", ", NetworkUserManager.instance.allUsers.Select(user => user.name));
        }

        public static bool IsLeader()
        {
            return BeamNetwork.IsMasterClient;
        }

        /// <summary>Two programs, alice leading a network session on the relay server and bob in it, both in the workspace.</summary>
        public sealed class Session : IDisposable
        {
            readonly LauncherProgram.Relay server = LauncherProgram.StartServer();
            public readonly LauncherProgram Alice, Bob;

            public Session()
            {
                Alice = new LauncherProgram("alice", server.Port);
                Bob = new LauncherProgram("bob", server.Port);
                Assert.True(Alice.Connected("alice") && Bob.Connected("bob"));
                Alice.Do("click " + LauncherProgram.Join + "Create/Create");
                Assert.True(Until(() => Bob.Do("show").Contains("Session(Clone)")));
                Bob.Do("click " + LauncherProgram.Join + "Sessions/List/Session(Clone)");
                Assert.True(Until(() => Alice.Do("show").Contains(Select + "Open") && Bob.Do("show").Contains("Canvas/Waiting/Exit")));
            }

            public bool Until(Func<bool> condition)
            {
                return ProgramCopy.RunUntil(condition, 20, Alice.Copy, Bob.Copy);
            }

            /// <summary>Applies commands to one program, both running a frame after each, and returns what the last showed.</summary>
            public string Do(LauncherProgram program, params string[] commands)
            {
                string shown = "";
                foreach (var command in commands)
                {
                    shown = program.Do(command);
                    ProgramCopy.RunFrames(1, Alice.Copy, Bob.Copy);
                }
                return shown;
            }

            public T Ask<T>(LauncherProgram program, string method, params object[] args)
            {
                return program.Copy.Call<T>(typeof(Workspace).FullName + "." + method, args);
            }

            /// <summary>Alice opens her copy of project name, bob locates his; both hold the models given.</summary>
            public void OpenProject(string name, params string[] models)
            {
                Alice.Do("choose " + WriteProject(name, models), "click " + Select + "Open");
                Assert.True(Until(() => Bob.Do("show").Contains("Canvas/Locate/Project  text \"" + name + "\"")));
                Bob.Do("choose " + WriteProject(name, models), "click Canvas/Locate/Browse");
                string loaded = name + ": " + string.Join(", ", models);
                Assert.True(Until(() => Ask<string>(Alice, nameof(Project)) == loaded && Ask<string>(Bob, nameof(Project)) == loaded));
            }

            public void Dispose()
            {
                Alice.Dispose();
                Bob.Dispose();
                server.Dispose();
            }
        }
    }
}
