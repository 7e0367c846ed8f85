// The start of the program: registers the scenes of the build, loads the launcher and runs the
// player's frame loop on the input device (commands from standard input) until the program quits.
// The relay server's port is the launcher's (1300) unless "--port N" or RELAY_PORT says otherwise.
// Given "legacy", it is the legacy program instead, whose scene 0 is the older networking layer.
using System;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int index = Array.IndexOf(args, "--port");
            string port = index >= 0 && index + 1 < args.Length ? args[index + 1] : Environment.GetEnvironmentVariable("RELAY_PORT");
            if (Array.IndexOf(args, "legacy") >= 0)
            {
                Scenes.RegisterLegacy();
            }
            else
            {
                Scenes.Register(string.IsNullOrEmpty(port) ? (int?)null : int.Parse(port));
            }
            Console.WriteLine(InputDevice.Help);
            InputDevice.Listen(Console.In);
            SceneManager.LoadScene(0);
            Host.Run();
        }
    }
}
