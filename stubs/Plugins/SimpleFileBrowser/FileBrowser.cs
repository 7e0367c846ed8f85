// Stand-in for SimpleFileBrowser's FileBrowser (the older API with OnSuccess and OnCancel
// delegates): the in-game load and save dialogs, answered by the input device's `choose <path>` or
// `choose cancel` given before the dialog opens. The callback runs on the main thread when its
// continuations next run; a dialog opened with no answer given is cancelled, and says so in the log.
using System.Threading;
using SFB;

namespace SimpleFileBrowser
{
    public class FileBrowser
    {
        public delegate void OnSuccess(string path);
        public delegate void OnCancel();

        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode, string initialPath, string title, string loadButtonText)
        {
            return Show(onSuccess, onCancel, title);
        }

        public static bool ShowSaveDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode, string initialPath, string title, string saveButtonText)
        {
            return Show(onSuccess, onCancel, title);
        }

        static bool Show(OnSuccess onSuccess, OnCancel onCancel, string title)
        {
            var path = StandaloneFileBrowser.Answer(title);
            SynchronizationContext.Current.Post(_ =>
            {
                if (path == null)
                {
                    onCancel();
                }
                else
                {
                    onSuccess(path);
                }
            }, null);
            return true;
        }
    }
}
