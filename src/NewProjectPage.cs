/*
 * A form for a new project's name and parent folder; the project path is Path.Combine(location,
 * projectName). On enable, after one frame, the name is reset to NewProject and the location is
 * restored from PlayerPrefs, using the same handlers the input fields call. The create action
 * validates the form and awaits CreateProjectAsync. The page closes through UIPager only when
 * creation succeeds.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewProjectPage : MonoBehaviour
{
    private static string locationPrefKey = "projectsaveloc";

    public TMP_InputField projectNameInputField;
    public TMP_InputField locationInputField;

    public string projectName;
    public string location;

    public FeedbackText feedbackText;
    public Popup popup;

    /// <summary>
    /// For example, a location of "C:\Work" and a name of "Demo" give "C:\Work\Demo".
    /// </summary>
    public string NewProjectPath { get { return Path.Combine(location, projectName); } }

    public bool IsOpen { get { return gameObject.activeSelf; } }

    public void Open()
    {
        GetComponent<UIPager>().OpenPage();
    }

    public void Close()
    {
        GetComponent<UIPager>().ClosePage();
    }

    public void OnProjectNameEntered(string projectName)
    {
        this.projectName = projectName.Trim(); //trim space for validation

        // IsNullOrWhiteSpace is true for input made only of spaces, so "   " is also replaced by
        // NewProject.
        if (string.IsNullOrWhiteSpace(projectName))
        {
            projectName = "NewProject";
            projectNameInputField.text = projectName;
            this.projectName = projectName;
        }
    }

    public void OnLocationEntered(string location)
    {
        // The trimmed value is kept for validation, while the field and the saved preference get
        // the text as it was entered.
        this.location = location.Trim();  //trim space for validation
        locationInputField.text = location;

        PlayerPrefs.SetString(locationPrefKey, location);
    }

    public void OnBrowseButtonPressed()
    {
        //open folder selection file browser
        var paths = SFB.StandaloneFileBrowser.OpenFolderPanel("Select Project Directory", null, false);
        // Only one selected folder that exists is accepted; a cancelled dialog gives no paths and
        // changes nothing.
        if (paths != null && paths.Length == 1)
        {
            var path = paths[0];
            if (Directory.Exists(path))
            {
                locationInputField.text = path;
                OnLocationEntered(path);
            }
        }
    }

    public async void OnCreateButtonPressed()
    {
        if (ValidInput())
        {
            bool result = await RelayWorkspaceUIManager.instance.CreateProjectAsync(NewProjectPath);

            // On failure the page stays open, so the user can change the inputs and try again.
            if (result == true)
            {
                Close();
            }
        }
    }

    public void OnEnable()
    {
        Listen(true);

        StartCoroutine(WaitToSetInputFields());

        // Any feedback left over from the last visit is hidden when the page opens.
        feedbackText.Close();
    }

    public void OnDisable()
    {
        Listen(false);
    }

    private void Listen(bool listen)
    {
        if (listen)
        {
            projectNameInputField.onEndEdit.AddListener(OnProjectNameEntered);
            locationInputField.onEndEdit.AddListener(OnLocationEntered);
        }
        else
        {
            projectNameInputField.onEndEdit.RemoveListener(OnProjectNameEntered);
            locationInputField.onEndEdit.RemoveListener(OnLocationEntered);
        }
    }

    System.Collections.IEnumerator WaitToSetInputFields()
    {
        yield return new WaitForEndOfFrame();

        SetInputFields();
    }

    private void SetInputFields()
    {
        string projectName = "NewProject";
        projectNameInputField.text = projectName;
        // Setting text from code does not raise onEndEdit, so the handler is called to update the
        // stored values.
        OnProjectNameEntered(projectName);

        string location = PlayerPrefs.GetString(locationPrefKey);
        if (string.IsNullOrWhiteSpace(location) == false)
        {
            locationInputField.text = location;
            OnLocationEntered(location);
        }
    }

    private bool ValidInput()
    {
        // The first three checks all run, so every field with a problem is highlighted together.
        bool valueIsValid = true;

        if (string.IsNullOrWhiteSpace(projectName))
        {
            valueIsValid = false;
            CustomTweeners.HighlightInputField(projectNameInputField);
            Debug.Log("Enter a project name");
        }

        if (string.IsNullOrWhiteSpace(location))
        {
            valueIsValid = false;
            CustomTweeners.HighlightInputField(locationInputField);
            Debug.Log("Choose a location to create the project");
        }

        // Directory.Exists returns false for an empty location, so a blank location also shows
        // this popup.
        if (Directory.Exists(location) == false)
        {
            valueIsValid = false;
            CustomTweeners.HighlightInputField(locationInputField);
            Debug.Log("Location does not exist");
            popup.ShowPopup("Relay", "Location does not exist");
        }

        // The combined path is only checked once the name and location are both valid.
        if (!valueIsValid)
        {
            return valueIsValid;
        }

        // An existing folder at the target path blocks creation, so nothing is created over it.
        if (Directory.Exists(NewProjectPath))
        {
            valueIsValid = false;
            Debug.Log("A folder with that name already exists");
            popup.ShowPopup("Relay", "A folder with the same name already exists in that location");
        }

        return valueIsValid;
    }
}
