// Test support: a running program on the launcher, in its own copy of the program (so its network
// client is its own), driven through the input device, and the relay server stand-in beside it.
using System;
using BeamNetworking;
using Example;
using RelayServer;
using Tests.Support;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Tests.Launcher
{
    public sealed class LauncherProgram : IDisposable
    {
        public const string Connection = "Canvas/Pages/Start/Connection/";
        public const string Join = "Canvas/Pages/Join/";

        readonly ProgramCopy copy;

        public LauncherProgram(string name, int port)
        {
            copy = new ProgramCopy(name);
            copy.Call(typeof(LauncherProgram).FullName + "." + nameof(Start), port);
        }

        public ProgramCopy Copy
        {
            get { return copy; }
        }

        /// <summary>Applies input device commands, one after another, and returns what the last showed.</summary>
        public string Do(params string[] commands)
        {
            return copy.Call<string>(typeof(LauncherProgram).FullName + "." + nameof(Execute), (object)commands);
        }

        /// <summary>The active scene's index, whether the network dispatches, and the room: "1 running Local Session offline".</summary>
        public string State
        {
            get { return copy.Call<string>(typeof(LauncherProgram).FullName + "." + nameof(Describe)); }
        }

        public void Connect(string userID)
        {
            Do("type " + Connection + "ServerAddress 127.0.0.1", "type " + Connection + "UserID " + userID, "click " + Connection + "Connect");
        }

        /// <summary>Connects and waits for the join page with its pre-filled session name; false if it did not open.</summary>
        public bool Connected(string userID)
        {
            Connect(userID);
            return ProgramCopy.RunUntil(() => Do("show").Contains(Join + "Create/Name  input \"Network Session"), 10, copy);
        }

        /// <summary>Starts the relay server stand-in on a free port; disposing it stops it.</summary>
        public static Relay StartServer()
        {
            return new Relay();
        }

        public sealed class Relay : IDisposable
        {
            readonly Server server = Server.Start(0);

            public int Port
            {
                get { return server.Port; }
            }

            public void Dispose()
            {
                server.Stop();
            }
        }

        static void Start(int port)
        {
            Scenes.Register(port);
            SceneManager.LoadScene(0);
            Host.RunFor(0.1f);
        }

        static string Execute(string[] commands)
        {
            string shown = "";
            foreach (var command in commands)
            {
                shown = InputDevice.Execute(command);
            }
            return shown;
        }

        static string Describe()
        {
            return SceneManager.GetActiveScene().buildIndex + (BeamNetwork.IsMessageQueueRunning ? " running " : " paused ")
                + BeamNetwork.CurrentRoom?.Name + (BeamNetwork.OfflineMode ? " offline" : "");
        }

        static void Stop()
        {
            BeamNetwork.Disconnect();
        }

        public void Dispose()
        {
            copy.Call(typeof(LauncherProgram).FullName + "." + nameof(Stop));
            copy.Dispose();
        }
    }
}
