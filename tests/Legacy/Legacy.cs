// Test support for the legacy program: scene folders written under the data folder, the program in
// this process or in copies of it (each with its own data folder and client), driven through the
// input device, and the legacy server stand-in. The static methods also run inside program copies
// (ProgramCopy.Call), where they see that copy's classes.
using System;
using System.IO;
using System.Linq;
using Example;
using Tests.Support;
using Tests.Workspace;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Tests.Legacy
{
    public static class Legacy
    {
        public const string Main = "Canvas/MainMenu/", Options = "Canvas/Options/";

        static readonly string Pose = "\"position\":{\"x\":%X,\"y\":0,\"z\":2},\"rotation\":{\"x\":0,\"y\":0,\"z\":0,\"w\":1},\"scale\":{\"x\":1,\"y\":1,\"z\":1}";

        /// <summary>Writes SceneData/name: assembly 1 at x = 1 holding model object 2 of model 0 (a triangle); the drone is object 0.</summary>
        public static string WriteScene(string name)
        {
            string folder = Path.Combine(Application.dataPath, "SceneData", name);
            Tests.Workspace.Workspace.WriteModel(Path.Combine(folder, "Models", "0", "triangle.gltf"));
            File.WriteAllText(Path.Combine(folder, "scenesave.json"), "{\"version\":\"1.0\",\"name\":\"" + name + "\",\"timestamp\":\"t\",\"modelTimestamp\":\"m\","
                + "\"savedModels\":[{\"modelName\":\"0\",\"mID\":0,\"timestamp\":\"m\"}],"
                + "\"objectSaveIndexes\":[{\"objectType\":0,\"saveInd\":0},{\"objectType\":2,\"saveInd\":0}],\"objectSaves\":{"
                + "\"modelObjects\":[{\"data\":{\"oID\":2," + Pose.Replace("%X", "0") + "},\"mID\":0}],"
                + "\"assemblyObjects\":[{\"data\":{\"oID\":1," + Pose.Replace("%X", "1") + "},\"childAssemblies\":[],\"childObjects\":[2]}],"
                + "\"droneObjects\":[]}}");
            return folder;
        }

        public static void Start()
        {
            Scenes.RegisterLegacy();
            SceneManager.LoadScene(0);
            Host.RunFrames(2);
        }

        /// <summary>Applies input device commands, a frame after each, and returns what the last showed.</summary>
        public static string Do(params string[] commands)
        {
            return Tests.Workspace.Workspace.Do(commands);
        }

        /// <summary>The network objects: id, type and position, the model's mesh and the assembly's interaction: "0 Drone (0.00, 1.50, 2.00), 1 Assembly (1.00, 0.00, 2.00) movable, 2 Model mesh".</summary>
        public static string Objects()
        {
            return string.Join(", ", NetworkManager_OLD.instance.networkObjects.OrderBy(p => p.Key).Select(p => p.Key + " " + p.Value.objectType
                + (p.Value.objectType == NetworkObjectType.Model ? (p.Value.GetComponentInChildren<MeshFilter>() != null ? " mesh" : "")
                : " " + p.Value.transform.position + (p.Value.GetComponent<TransformableObject>() != null ? " movable" : ""))));
        }

        /// <summary>Who holds the drone (object 0): a player id, or -1.</summary>
        public static int DroneHolder()
        {
            return NetworkManager_OLD.instance.networkObjects[0].holderID;
        }

        public static void Select(int id)
        {
            var assembly = NetworkManager_OLD.instance.networkObjects[id].gameObject;
            VRTK.VRTK_DeviceFinder.GetControllerRightHand().GetComponent<InteractTransform>().ForceSelect(assembly);
        }

        public static void Move(int id, float x)
        {
            NetworkManager_OLD.instance.networkObjects[id].transform.position = new Vector3(x, 0f, 2f);
        }

        /// <summary>The colour the first renderer under that object shows.</summary>
        public static string Tint(int id)
        {
            return NetworkManager_OLD.instance.networkObjects[id].GetComponentInChildren<Renderer>().material.color.ToString();
        }

        /// <summary>The player's colour with the alpha given.</summary>
        public static string PlayerColor(int player, float alpha)
        {
            var color = NetworkManager_OLD.instance.GetPlayerColor(player);
            color.a = alpha;
            return color.ToString();
        }

        public static int PlayerID()
        {
            return NetworkManager_OLD.instance.playerID;
        }

        /// <summary>The other players' avatars: name and colour.</summary>
        public static string Avatars()
        {
            return string.Join(", ", UnityEngine.Object.FindObjectsOfType<NetworkPlayer>().Select(p => p.usernameText.text + " " + p.meshRenderer.material.color));
        }

        /// <summary>The log lines that start so.</summary>
        public static string[] Logged(string start)
        {
            return Host.Log.Where(line => line.StartsWith(start)).ToArray();
        }

        /// <summary>Ends the program's connection to the server, as its quitting would.</summary>
        public static void Stop()
        {
            UnityEngine.Object.FindObjectOfType<Client_OLD>()?.ForceClientDisconnect();
        }

        /// <summary>The legacy program in a copy of its own, driven by commands.</summary>
        public sealed class Program : IDisposable
        {
            public readonly ProgramCopy Copy;

            public Program(string name)
            {
                Copy = new ProgramCopy(name);
                Copy.Call(typeof(Legacy).FullName + "." + nameof(Start));
            }

            /// <summary>Applies the commands, this copy running a frame after each.</summary>
            public string Do(params string[] commands)
            {
                return Ask<string>(nameof(Legacy.Do), (object)commands);
            }

            public T Ask<T>(string method, params object[] args)
            {
                return Copy.Call<T>(typeof(Legacy).FullName + "." + method, args);
            }

            /// <summary>Names the player, points it at the server and presses the button given.</summary>
            public void Start(string name, int port, string button)
            {
                Do("type " + Main + "Username " + name, "type " + Main + "ServerPort " + port, "click " + Main + button);
            }

            public void Dispose()
            {
                Copy.Call(typeof(Legacy).FullName + "." + nameof(Stop));
                Copy.Dispose();
            }
        }
    }
}
