using System.Threading.Tasks;
using TMPro;
using UnityEngine;

public class OpenNetworkProjectPage : MonoBehaviour
{
    public TextMeshProUGUI text;

    protected System.Collections.Hashtable nextProjectInfo;
    protected TaskCompletionSource<bool> tcs; //needed to pause while browser is open

    protected string projectName { get { return (string)nextProjectInfo["name"]; } }

    public async Task<bool> OpenNetworkProject(System.Collections.Hashtable nextProjectInfo)
    {
        this.nextProjectInfo = nextProjectInfo;

        text.text = "To continue,\n locate the following project folder:\n\n" + projectName;
        gameObject.SetActive(true);

        tcs = new TaskCompletionSource<bool>(); //wait till the project opens to complete, or canceled
        var result = await tcs.Task;

        gameObject.SetActive(false);
        return result;
    }

    public virtual async void OnSelectButtonPressed()
    {
        //open folder selection file browser
        var paths = SFB.StandaloneFileBrowser.OpenFolderPanel("Select Project: " + projectName, null, false);
        if (paths != null && paths.Length == 1)
        {
            var path = paths[0];

            var folderName = System.IO.Path.GetFileName(path);

            //error message if the project name from the network does not match
            if (folderName != projectName)
            {
                Debug.LogError("The Project you selected has a different name than the one on the network");
                return; //try again
            }

            RelayProject project = new RelayProject(path);
            bool result = await RelayWorkspaceUIManager.instance.OpenProjectAsync(project);

            if (result == true)
            {
                tcs.TrySetResult(true);
            }
        }
    }

    public virtual void OnLeaveButtonPressed()
    {
        tcs.TrySetResult(false);
    }
}
