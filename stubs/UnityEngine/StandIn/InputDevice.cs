// Part of the Unity engine stand-in (see README.md): the player's input device, standing in for
// the keyboard, the mouse pointing at the UI and the file dialogs' user. It takes commands, one a
// line, from standard input (or from tests) and applies each between frames.
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    /// <summary>The answers the user gave ahead to the next file dialogs: a path, or null for cancel.</summary>
    public static class FileDialogAnswers
    {
        static readonly ConcurrentQueue<string> answers = new ConcurrentQueue<string>();

        [ModuleInitializer]
        internal static void Install()
        {
            Host.Resetting += answers.Clear;
        }

        public static void Give(string path)
        {
            answers.Enqueue(path);
        }

        /// <summary>Takes the answer to a dialog being opened; false if the user gave none.</summary>
        public static bool TryTake(out string path)
        {
            return answers.TryDequeue(out path);
        }
    }
}
