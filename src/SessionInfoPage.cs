/*
 * Shows the loaded project and scene names, refreshing them on enable and whenever the scene
 * manager reports a project load, a scene load or a scene save.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SessionInfoPage : MonoBehaviour
{
    public TextMeshProUGUI project;
    public TextMeshProUGUI scene;

    void Start()
    {
        RelaySceneManager.instance.ProjectLoaded += OnProjectLoaded;
        RelaySceneManager.instance.SceneLoaded += OnSceneChanged;
        RelaySceneManager.instance.SceneSaved += OnSceneChanged;
    }

    void OnDestroy()
    {
        if (RelaySceneManager.instance != null)
        {
            RelaySceneManager.instance.ProjectLoaded -= OnProjectLoaded;
            RelaySceneManager.instance.SceneLoaded -= OnSceneChanged;
            RelaySceneManager.instance.SceneSaved -= OnSceneChanged;
        }
    }

    void OnProjectLoaded(RelayProject loadedProject) { UpdateInfo(); }

    void OnSceneChanged(RelayScene changedScene) { UpdateInfo(); }

    private void OnEnable()
    {
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        string projectName = "None";
        string sceneName = "NewScene";
        if (RelaySceneManager.instance.ProjectIsLoaded)
        {
            projectName = RelaySceneManager.instance.currentProject.Name;
            if (RelaySceneManager.instance.SceneIsLoaded)
            {
                sceneName = RelaySceneManager.instance.currentScene.name;
            }
        }
        // The asterisk marks unsaved changes and is checked even when no project is loaded, so a
        // dirty scene without a project reads NewScene*.
        if (RelaySceneManager.instance.currentScene.Dirty)
        {
            sceneName += "*";
        }
        project.text = projectName;
        scene.text = sceneName;
    }
}
