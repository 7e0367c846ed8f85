/*
 * Drives the project-selection page, from which the user opens a project, creates one, closes the
 * page or picks from the recent list. While the page is enabled, the pause page cannot be toggled
 * and the button listeners are attached. Disabling reverses both, so listeners never pile up
 * across repeated openings. Both ways of opening close the page only when the workspace manager
 * reports success. Closing with no project loaded leaves the session instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BeamNetworking;

public class SelectProjectPage : MonoBehaviour
{
    public NewProjectPage newProjectPage;
    public RecentProjectList recentProjectList;
    public Button openButton;
    public Button createButton;
    public Button closeButton;

    public bool IsOpen => gameObject.activeSelf;

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        PausePage.toggleable = false;
        // Creation is offered only in offline mode, and OnCreateButtonPressed still refuses while
        // connected to an online session.
        createButton.interactable = BeamNetwork.OfflineMode;
        Listen(true);
    }

    private void OnDisable()
    {
        PausePage.toggleable = true;
        Listen(false);
    }

    private void Listen(bool listen)
    {
        if (listen)
        {
            openButton.onClick.AddListener(OnOpenButtonPressed);
            createButton.onClick.AddListener(OnCreateButtonPressed);
            closeButton.onClick.AddListener(OnCloseButtonPressed);
            recentProjectList.onOpenProjectButtonPressed.AddListener(OnOpenProjectButtonPressed);
            return;
        }
        openButton.onClick.RemoveListener(OnOpenButtonPressed);
        createButton.onClick.RemoveListener(OnCreateButtonPressed);
        closeButton.onClick.RemoveListener(OnCloseButtonPressed);
        recentProjectList.onOpenProjectButtonPressed.RemoveListener(OnOpenProjectButtonPressed);
    }

    public async void OnOpenProjectButtonPressed(RelayProject project)
    {
        // The result is awaited before closing, so a failed open leaves the page up for another
        // attempt.
        bool success = await RelayWorkspaceUIManager.instance.OpenProjectAsync(project);
        if (success)
        {
            Close();
        }
    }

    public void OnCreateButtonPressed()
    {
        if (BeamNetwork.IsConnected && !BeamNetwork.OfflineMode)
        {
            Debug.LogError("You cannot create a new Project while in a network session");
        }
        else
        {
            newProjectPage.Open();
        }
    }

    public async void OnOpenButtonPressed()
    {
        bool success = await RelayWorkspaceUIManager.instance.OpenProjectAsync();
        if (success)
        {
           Close();
        }
    }

    public void OnCloseButtonPressed()
    {
        // With no project loaded there is nothing to go back to, so the close button leaves the
        // session instead of hiding the page.
        if (!RelaySceneManager.instance.ProjectIsLoaded)
        {
            RelayWorkspaceUIManager.instance.LeaveSessionAsync();
        }
        else
        {
            Close();
        }
    }
}
