// Stand-in for SFB (StandaloneFileBrowser): the native open-folder, open-file and save-file
// dialogs. Like the real ones they block the calling thread until answered, so the answer must
// already be given through the input device's `choose <path>` or `choose cancel`; a dialog opened
// with none given is cancelled, and says so in the log. The answer of a multi-select dialog may
// name several paths separated by '|'.
using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace SFB
{
    public struct ExtensionFilter
    {
        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
        }
    }

    public static class StandaloneFileBrowser
    {
        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            return Paths(title, multiselect);
        }

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            return Paths(title, multiselect);
        }

        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            return Paths(title, multiselect);
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            return Answer(title) ?? "";
        }

        static string[] Paths(string title, bool multiselect)
        {
            var answer = Answer(title);
            if (answer == null)
            {
                return new string[0];
            }
            return multiselect ? answer.Split('|', StringSplitOptions.RemoveEmptyEntries) : new[] { answer };
        }

        /// <summary>The path given for this dialog, or null when it is cancelled (SimpleFileBrowser's dialogs take theirs here too).</summary>
        internal static string Answer(string title)
        {
            if (!FileDialogAnswers.TryTake(out var path))
            {
                Debug.Log("File dialog \"" + title + "\": no answer was given (choose <path> before opening it), so it is cancelled");
                return null;
            }
            Debug.Log("File dialog \"" + title + "\": " + (path ?? "cancelled"));
            return path;
        }
    }
}
