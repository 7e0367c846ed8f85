// Stand-in for UnityEngine.SceneManagement (Unity engine stand-in, see README.md). Scenes are
// registered with the player by build index as code that builds their objects; loading one
// destroys what is not DontDestroyOnLoad, builds the new scene and raises the scene events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>The player's record of one loaded scene.</summary>
    internal sealed class SceneData
    {
        static int lastHandle;
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active;
        internal static SceneData dontDestroyOnLoad;

        internal readonly int handle = ++lastHandle;
        internal string name;
        internal int buildIndex;
        internal bool isLoaded = true;
        internal readonly List<GameObject> roots = new List<GameObject>();

        static SceneData()
        {
            Reset();
        }

        internal static void Reset()
        {
            loaded.Clear();
            active = new SceneData { name = "", buildIndex = -1 };
            loaded.Add(active);
            dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
        }

        internal static IEnumerable<SceneData> Loaded()
        {
            return loaded.Concat(new[] { dontDestroyOnLoad });
        }
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data?.name; }
        }

        public int buildIndex
        {
            get { return data?.buildIndex ?? -1; }
        }

        public bool isLoaded
        {
            get { return data != null && data.isLoaded; }
        }

        public int handle
        {
            get { return data?.handle ?? 0; }
        }

        public int rootCount
        {
            get { return data?.roots.Count ?? 0; }
        }

        public bool IsValid()
        {
            return data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            return data?.roots.ToArray() ?? new GameObject[0];
        }

        public bool Equals(Scene other)
        {
            return handle == other.handle;
        }

        public override bool Equals(object obj)
        {
            return obj is Scene s && Equals(s);
        }

        public override int GetHashCode()
        {
            return handle;
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.handle == b.handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.handle != b.handle;
        }
    }

    public static class SceneManager
    {
        internal sealed class Registered
        {
            internal int buildIndex;
            internal string name;
            internal Action build;
        }

        internal static readonly List<Registered> registry = new List<Registered>();
        static readonly List<(Registered scene, AsyncOperation operation)> queued = new List<(Registered, AsyncOperation)>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void Reset()
        {
            registry.Clear();
            queued.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        public static int sceneCount
        {
            get { return SceneData.loaded.Count; }
        }

        public static int sceneCountInBuildSettings
        {
            get { return registry.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(SceneData.active);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Queue(Find(s => s.buildIndex == sceneBuildIndex, sceneBuildIndex.ToString()));
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Queue(Find(s => s.name == sceneName, sceneName));
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Queue(Find(s => s.buildIndex == sceneBuildIndex, sceneBuildIndex.ToString()));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Queue(Find(s => s.name == sceneName, sceneName));
        }

        static Registered Find(Func<Registered, bool> match, string what)
        {
            var scene = registry.FirstOrDefault(match);
            if (scene == null)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings.");
            }
            return scene;
        }

        /// <summary>A load asked for during a frame happens at the end of that frame; outside a frame, at once.</summary>
        static AsyncOperation Queue(Registered scene)
        {
            var operation = new AsyncOperation();
            if (scene != null)
            {
                queued.Add((scene, operation));
                if (!Host.InFrame)
                {
                    LoadQueued();
                }
            }
            return operation;
        }

        internal static void LoadQueued()
        {
            while (queued.Count > 0)
            {
                var (scene, operation) = queued[0];
                queued.RemoveAt(0);
                Load(scene);
                operation.Complete();
            }
        }

        /// <summary>
        /// The load mode is ignored here: every load first unloads all loaded scenes and reports
        /// Single. An Additive load therefore acts like Single, while Unity keeps the scenes
        /// already loaded.
        /// </summary>
        static void Load(Registered scene)
        {
            foreach (var old in SceneData.loaded.ToList())
            {
                foreach (var root in old.roots.ToList())
                {
                    Lifecycle.DestroyNow(root);
                }
                old.isLoaded = false;
                SceneData.loaded.Remove(old);
                sceneUnloaded?.Invoke(new Scene(old));
            }
            var previous = SceneData.active;
            var data = new SceneData { name = scene.name, buildIndex = scene.buildIndex };
            SceneData.loaded.Add(data);
            SceneData.active = data;
            Lifecycle.BeginDefer();
            try
            {
                scene.build();
            }
            finally
            {
                Lifecycle.EndDefer();
            }
            activeSceneChanged?.Invoke(new Scene(previous), new Scene(data));
            sceneLoaded?.Invoke(new Scene(data), LoadSceneMode.Single);
        }
    }
}
