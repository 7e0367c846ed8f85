// Part of the Unity engine stand-in (see README.md): the player. It registers scenes, runs the
// frame loop (input, FixedUpdate and physics, Update, coroutines, async continuations,
// LateUpdate, rendering callbacks, end of frame, destroys, scene loads) and keeps the log.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        static readonly MainThreadContext context = new MainThreadContext();
        static readonly List<string> log = new List<string>();

        internal static bool InFrame;
        /// <summary>Set by the engine's other parts: before the frame (input), after each fixed step (physics), before the end of the frame (cameras), on Reset.</summary>
        internal static event Action BeforeFrame, FixedStep, Render, Resetting;

        public static bool QuitRequested { get; private set; }

        /// <summary>Whether log lines are also written to standard output.</summary>
        public static bool EchoLog { get; set; } = true;

        /// <summary>The log so far: messages as given, warnings, errors and exceptions with their kind in front.</summary>
        public static string[] Log
        {
            get
            {
                lock (log)
                {
                    return log.ToArray();
                }
            }
        }

        /// <summary>Starts a fresh player: no objects, scenes or preferences, time at zero, data folders under the given one (a new temporary folder by default).</summary>
        public static void Reset(string dataFolder = null)
        {
            Enter();
            foreach (var root in Lifecycle.RootObjects())
            {
                Lifecycle.DestroyNow(root);
            }
            Lifecycle.Reset();
            Coroutines.Reset();
            SceneData.Reset();
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            InputState.Reset();
            PlayerPrefs.Reset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Resetting?.Invoke();
            QuitRequested = false;
            lock (log)
            {
                log.Clear();
            }
            dataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "unity-standin", Guid.NewGuid().ToString("N"));
            Application.dataFolder = Path.Combine(dataFolder, "Data");
            Application.persistentFolder = Path.Combine(dataFolder, "PersistentData");
        }

        /// <summary>Registers a scene of the build: its index, its name and the code that creates its objects and sets their fields.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            SceneManager.registry.Add(new SceneManager.Registered { buildIndex = buildIndex, name = name, build = build });
        }

        static SynchronizationContext Enter()
        {
            var previous = SynchronizationContext.Current;
            context.mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(context);
            return previous;
        }

        /// <summary>Runs code as the player's main thread does between frames: async continuations it starts come back to the frame loop.</summary>
        internal static T BetweenFrames<T>(Func<T> action)
        {
            var previous = Enter();
            try
            {
                return action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public static void RunFrame()
        {
            var previous = Enter();
            InFrame = true;
            try
            {
                BeforeFrame?.Invoke();
                Time.frameCount++;
                Time.unscaledElapsed += Time.FrameStep;
                Time.elapsed += Time.FrameStep * Time.timeScale;
                InputState.BeginFrame();
                Time.inFixedStep = true;
                while (Time.fixedDeltaTime > 0f && Time.fixedElapsed + Time.fixedDeltaTime <= Time.elapsed + 1e-6)
                {
                    Time.fixedElapsed += Time.fixedDeltaTime;
                    Lifecycle.RunUpdate("FixedUpdate");
                    FixedStep?.Invoke();
                    Coroutines.Resume(Coroutines.Wait.FixedUpdate);
                }
                Time.inFixedStep = false;
                Lifecycle.RunUpdate("Update");
                Coroutines.Resume(Coroutines.Wait.NextFrame);
                context.Pump();
                Lifecycle.RunUpdate("LateUpdate");
                Render?.Invoke();
                Coroutines.Resume(Coroutines.Wait.EndOfFrame);
                Lifecycle.ProcessDestroys();
                SceneManager.LoadQueued();
            }
            finally
            {
                Time.inFixedStep = false;
                InFrame = false;
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Runs as many frames as the given time of the player's clock takes.</summary>
        public static void RunFor(float seconds)
        {
            RunFrames(Mathf.CeilToInt(seconds / Time.FrameStep));
        }

        /// <summary>Runs frames, no faster than the wall clock, until the condition holds; false if it did not within the timeout.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f)
        {
            var clock = Stopwatch.StartNew();
            double start = Time.unscaledElapsed;
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > timeoutSeconds || QuitRequested)
                {
                    return false;
                }
                Pace(clock, start);
                RunFrame();
            }
            return true;
        }

        /// <summary>The interactive player: frames at the wall clock's pace until Application.Quit.</summary>
        public static void Run()
        {
            var clock = Stopwatch.StartNew();
            double start = Time.unscaledElapsed;
            while (!QuitRequested)
            {
                Pace(clock, start);
                RunFrame();
            }
        }

        static void Pace(Stopwatch clock, double start)
        {
            double ahead = (Time.unscaledElapsed - start) - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }

        internal static void Quit()
        {
            Lifecycle.Broadcast("OnApplicationQuit");
            QuitRequested = true;
        }

        internal static void Write(LogType type, object message)
        {
            string text = type == LogType.Log ? message?.ToString() : type + ": " + message;
            lock (log)
            {
                log.Add(text);
            }
            if (EchoLog)
            {
                Console.WriteLine(text);
            }
        }
    }
}
