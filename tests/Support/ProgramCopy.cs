// Test support: another copy of the program in this process. Each copy is loaded into its own
// AssemblyLoadContext, so it has its own engine, statics and network client, as a second program
// on another machine would. Code runs inside a copy by naming a static method of this test
// assembly; that method then sees the copy's classes.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading;
using UnityEngine.StandIn;

namespace Tests.Support
{
    public sealed class ProgramCopy : IDisposable
    {
        /// <summary>
        /// The assemblies each copy loads for itself, BinaryFormatter's package among them as it keeps
        /// the types it has resolved by name; the framework and the other packages are shared.
        /// </summary>
        static readonly string[] ownAssemblies = { "UnityEngine", "Assembly-CSharp", "VRTK", "Plugins", "Example", "Tests", "System.Runtime.Serialization.Formatters" };

        readonly AssemblyLoadContext context;
        readonly Assembly tests;
        readonly SynchronizationContext player;

        public ProgramCopy(string name)
        {
            context = new CopyContext(name);
            tests = context.LoadFromAssemblyPath(typeof(ProgramCopy).Assembly.Location);
            player = Call<SynchronizationContext>(typeof(ProgramCopy).FullName + "." + nameof(StartCopy));
        }

        /// <summary>Starts the copy's player and returns its main thread's SynchronizationContext.</summary>
        static SynchronizationContext StartCopy()
        {
            Host.Reset();
            Host.EchoLog = false;
            return SynchronizationContext.Current;
        }

        /// <summary>Runs a static method of this test assembly ("Namespace.Class.Method") inside the copy.</summary>
        public object Call(string method, params object[] args)
        {
            int dot = method.LastIndexOf('.');
            var type = tests.GetType(method.Substring(0, dot), true);
            var target = type.GetMethod(method.Substring(dot + 1), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            // The code runs as the copy's main thread between frames: under its player's
            // SynchronizationContext, so that what it starts (async continuations) comes back to
            // the copy's frame loop, not to this program's or the test runner's. This program's
            // is put back afterwards.
            var ours = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(player);
            using (context.EnterContextualReflection())
            {
                try
                {
                    return target.Invoke(null, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(ours);
                }
            }
        }

        public T Call<T>(string method, params object[] args)
        {
            return (T)Call(method, args);
        }

        public void RunFrame()
        {
            Call(typeof(ProgramCopy).FullName + "." + nameof(RunOneFrame));
        }

        static void RunOneFrame()
        {
            Host.RunFrame();
        }

        /// <summary>Runs frames of this program and of the copies, no faster than the wall clock, until the condition holds.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds, params ProgramCopy[] copies)
        {
            var clock = Stopwatch.StartNew();
            int frames = 0;
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > timeoutSeconds)
                {
                    return false;
                }
                double ahead = frames * 0.02 - clock.Elapsed.TotalSeconds;
                if (ahead > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
                Host.RunFrame();
                foreach (var copy in copies)
                {
                    copy.RunFrame();
                }
                frames++;
            }
            return true;
        }

        /// <summary>Runs the given number of frames of this program and of the copies, at the wall clock's pace.</summary>
        public static void RunFrames(int count, params ProgramCopy[] copies)
        {
            int frames = 0;
            RunUntil(() => frames++ >= count, float.MaxValue, copies);
        }

        public void Dispose()
        {
            Call(typeof(ProgramCopy).FullName + "." + nameof(StartCopy));
            context.Unload();
        }

        sealed class CopyContext : AssemblyLoadContext
        {
            public CopyContext(string name) : base(name, isCollectible: true)
            {
            }

            protected override Assembly Load(AssemblyName name)
            {
                var file = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return ownAssemblies.Contains(name.Name) && File.Exists(file) ? LoadFromAssemblyPath(file) : null;
            }
        }
    }
}
