/*
 * A modal page that asks the user to open a local project matching the project named in a network
 * info hashtable. OpenNetworkProject shows the page, offers a matching recent project and then
 * awaits a TaskCompletionSource. That source completes with true after a matching project opens,
 * with false when Leave is pressed, or is cancelled through Close. The browse dialog and the
 * suggested-project button both go through OpenProject, which compares names before calling
 * OpenProjectAsync.
 */
using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OpenNetworkProjectPage2 : MonoBehaviour
{
    public TextMeshProUGUI networkProjectNameText;
    public Button browseButton;
    public Button leaveButton;

    public RecentProjectListItem suggestedProjectItem;

    protected System.Collections.Hashtable nextProjectInfo;
    protected TaskCompletionSource<bool> tcs; //needed to pause while browser is open

    /// <summary>
    /// This only works after OpenNetworkProject has stored the info, and the "name" entry must be a
    /// string for the cast.
    /// </summary>
    protected string projectName { get { return (string)nextProjectInfo["name"]; } }

    public bool IsOpen { get { return gameObject.activeSelf; } }

    public void Close()
    {
        // Cancelling makes the await in OpenNetworkProject throw instead of returning false; this
        // method then hides the page itself.
        if (tcs != null && tcs.Task.IsCompleted == false)
        {
            tcs.SetCanceled();
        }

        gameObject.SetActive(false);
    }

    public void OnEnable()
    {
        Listen(true);
    }

    public void OnDisable()
    {
        Listen(false);
    }

    private void Listen(bool listen)
    {
        if (listen)
        {
            browseButton.onClick.AddListener(OnBrowseButtonPressed);
            leaveButton.onClick.AddListener(OnLeaveButtonPressed);
        }
        else
        {
            browseButton.onClick.RemoveListener(OnBrowseButtonPressed);
            leaveButton.onClick.RemoveListener(OnLeaveButtonPressed);
        }
    }

    public async Task<bool> OpenNetworkProject(System.Collections.Hashtable nextProjectInfo)
    {
        this.nextProjectInfo = nextProjectInfo;

        networkProjectNameText.text = projectName;
        SuggestProject();

        gameObject.SetActive(true);

        // A new source is created for each call; the buttons complete whichever source is current.
        tcs = new TaskCompletionSource<bool>(); //wait till the project opens to complete, or canceled
        var result = await tcs.Task;

        gameObject.SetActive(false);
        return result;
    }

    private void SuggestProject()
    {
        RelayProject project = GetSuggestedProject();
        if (project != null)
        {
            suggestedProjectItem.Initialize(project);
            suggestedProjectItem.onOpenProjectButtonPressed.AddListener(OnOpenProjectButtonPressed);
            suggestedProjectItem.gameObject.SetActive(true);
        }
        else
        {
            // With no matching recent project, the suggestion row is hidden and only browsing
            // remains.
            suggestedProjectItem.gameObject.SetActive(false);
        }
    }

    private RelayProject GetSuggestedProject()
    {
        //search the recents projects and find a folder name that matches the name we're looking for
        foreach (RelayProject recent in RecentProjectsManager.GetRecents())
        {
            // The first recent project with exactly the same name is returned; later matches are
            // ignored.
            if (recent.Name == projectName)
            {
                return recent;
            }
        }

        return null;
    }

    public virtual void OnBrowseButtonPressed()
    {
        //open folder selection file browser
        var paths = SFB.StandaloneFileBrowser.OpenFolderPanel("Open Project: " + projectName, null, false);
        if (paths != null && paths.Length == 1)
        {
            var path = paths[0];
            RelayProject project = new RelayProject(path);
            OpenProject(project);
        }
    }

    public virtual void OnOpenProjectButtonPressed(RelayProject project)
    {
        OpenProject(project);
    }

    public virtual async void OpenProject(RelayProject project)
    {
        // On a mismatch the task stays pending, so the page stays open for another choice.
        if (ProjectMatchesNetworkProject(project) == false)
        {
            Debug.LogError("The selected Project does not match the network project");
            return; //nothing to do - user will need to select ok/cancel
        }

        bool result = await RelayWorkspaceUIManager.instance.OpenProjectAsync(project);
        // If the open fails, the task also stays pending and the user can pick again or leave.
        if (result == true)
        {
            tcs.TrySetResult(true);
        }
    }

    public virtual bool ProjectMatchesNetworkProject(RelayProject project)
    {
        //just compare name
        if (project.Name != projectName)
        {
            return false;
        }

        return true;
    }

    public virtual void OnLeaveButtonPressed()
    {
        // Leave completes the task with false, and the awaiting OpenNetworkProject then hides the
        // page.
        tcs.TrySetResult(false);
    }
}
