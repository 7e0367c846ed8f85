// Stand-in for UnityEngine.Application (Unity engine stand-in, see README.md). The version is the
// one the project's build file gives its assembly; the data folders are writable folders the
// player chooses; Quit ends the player's frame loop.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        internal static string dataFolder, persistentFolder;

        public static string version
        {
            get
            {
                var project = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Application).Assembly)
                    .Assemblies.FirstOrDefault(a => a.GetName().Name == "Assembly-CSharp");
                var info = project?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "";
                return info.Split('+')[0];
            }
        }

        public static string dataPath
        {
            get { return Folder(ref dataFolder, "Data"); }
        }

        public static string persistentDataPath
        {
            get { return Folder(ref persistentFolder, "PersistentData"); }
        }

        static string Folder(ref string folder, string fallback)
        {
            if (folder == null)
            {
                folder = Path.Combine(AppContext.BaseDirectory, fallback);
            }
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isFocused
        {
            get { return true; }
        }

        public static void Quit()
        {
            Host.Quit();
        }
    }
}
