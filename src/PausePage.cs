/*
 * Pause menu that wires its buttons while visible and routes presses to RelayWorkspaceUIManager
 * and to the project and scene pages. Listeners are added in OnEnable and removed in OnDisable, so
 * each press fires once however often the menu reopens. Interactability is refreshed on enable and
 * when the master client changes: offline-only buttons, master-only buttons, and save, which needs
 * unsaved changes. The static toggleable flag blocks both ToggleMenu overloads, but Open and Close
 * ignore it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BeamNetworking;
using System;

public class PausePage : MonoBehaviourBeamCallbacks
{
    /// <summary>
    /// Static, so one flag gates the ToggleMenu calls of every PausePage.
    /// </summary>
    public static bool toggleable = true;

    public SelectProjectPage selectProjectPage;
    public OpenScenePage openScenePage;

    [Header("Buttons")]
    public Button backgroundButton;
    public Button closeButton;
    public Button changeProjectButton;
    public Button newSceneButton;
    public Button openSceneButton;
    public Button saveSceneButton;
    public Button saveSceneAsButton;
    public Button importModelButton;
    public Button exitButton;

    /// <summary>
    /// Buttons that are interactable only in offline mode.
    /// </summary>
    public List<Button> localButtons = new List<Button>();
    /// <summary>
    /// Buttons that are interactable only for the master client.
    /// </summary>
    public List<Button> masterButtons = new List<Button>();

    public bool IsOpen { get { return gameObject.activeSelf; } }
    public virtual void ToggleMenu()
    {
        if (!toggleable)
            return;
        
        ToggleMenu(!IsOpen);
    }
    public virtual void ToggleMenu(bool open)
    {
        if (!toggleable)
            return;
        
        // Nothing happens when the menu is already in the requested state.
        if (IsOpen != open)
        {
            if (open)
                 Open();
            else Close();
        }
    }
    public void Open()
    {
        gameObject.SetActive(true);
    }
    public void Close()
    {
        gameObject.SetActive(false);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Pairs with Listen(false) in OnDisable. Adding without removing would stack a duplicate
        // handler on each button every time the menu opens.
        Listen(true);
        UpdateButtons();
    }

    public override void OnDisable()
    {
        base.OnDisable();
        Listen(false);
    }

    private void Listen(bool listen)
    {
        if (listen)
        {
            backgroundButton.onClick.AddListener(Close);
            closeButton.onClick.AddListener(Close);
            changeProjectButton.onClick.AddListener(OnChangeProjectButtonPressed);
            newSceneButton.onClick.AddListener(OnNewSceneButtonPressed);
            openSceneButton.onClick.AddListener(OnOpenSceneButtonPressed);
            saveSceneButton.onClick.AddListener(OnSaveSceneButtonPressed);
            saveSceneAsButton.onClick.AddListener(OnSaveSceneAsButtonPressed);
            importModelButton.onClick.AddListener(OnImportModelButtonPressed);
            exitButton.onClick.AddListener(OnExitButtonPressed);
        }
        else
        {
            backgroundButton.onClick.RemoveListener(Close);
            closeButton.onClick.RemoveListener(Close);
            changeProjectButton.onClick.RemoveListener(OnChangeProjectButtonPressed);
            newSceneButton.onClick.RemoveListener(OnNewSceneButtonPressed);
            openSceneButton.onClick.RemoveListener(OnOpenSceneButtonPressed);
            saveSceneButton.onClick.RemoveListener(OnSaveSceneButtonPressed);
            saveSceneAsButton.onClick.RemoveListener(OnSaveSceneAsButtonPressed);
            importModelButton.onClick.RemoveListener(OnImportModelButtonPressed);
            exitButton.onClick.RemoveListener(OnExitButtonPressed);
        }
    }

    public void OnChangeProjectButtonPressed()
    {
        selectProjectPage.Open();
    }

    public async void OnNewSceneButtonPressed()
    {
        bool result = await RelayWorkspaceUIManager.instance.NewSceneAsync();
        // The menu closes only when a new scene was created; on false it stays open.
        if (result == true)
            ToggleMenu(false);
    }

    public void OnOpenSceneButtonPressed()
    {
        openScenePage.Open();
    }

    public async void OnSaveSceneButtonPressed()
    {
        await RelayWorkspaceUIManager.instance.SaveSceneAsync();
    }

    public async void OnSaveSceneAsButtonPressed()
    {
        await RelayWorkspaceUIManager.instance.SaveSceneAsAsync();
    }

    public void OnImportModelButtonPressed()
    {
        RelayWorkspaceUIManager.instance.ImportModel();
    }

    public void OnExitButtonPressed()
    {
        // The returned task is not awaited, so this handler returns without waiting for the
        // session to be left.
        RelayWorkspaceUIManager.instance.LeaveSessionAsync();
    }

    public void OnSetDesktopModeButtonPressed(bool toggle)
    {
        // true selects Desktop and false selects VR.
        PlayerPlatform platform = toggle ? PlayerPlatform.Desktop : PlayerPlatform.VR;
        RelayWorkspaceUIManager.instance.SetPlayerPlatform(platform);
    }

    public override void OnMasterClientSwitched(Player newMasterClient)
    {
        base.OnMasterClientSwitched(newMasterClient);
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        foreach (Button b in localButtons)
        {
            // Offline mode makes every local button interactable, and online none of them are.
            bool shouldBeActive = BeamNetwork.OfflineMode;
            if (b.interactable != shouldBeActive)
                b.interactable = shouldBeActive;
        }

        // This loop runs after the local one, so a button listed in both ends up following the
        // master-client check.
        foreach (Button b in masterButtons)
        {
            bool shouldBeActive = BeamNetwork.IsMasterClient;
            if (b.interactable != shouldBeActive)
                b.interactable = shouldBeActive;
        }

        // Save is interactable only while the current scene has unsaved changes. It is only
        // re-read on enable or a master switch, so edits made while the menu stays open do not
        // update it.
        saveSceneButton.interactable = RelaySceneManager.instance.currentScene.Dirty;
    }
}
