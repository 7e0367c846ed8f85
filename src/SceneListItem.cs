/*
 * One scene entry whose button opens the named scene through RelayWorkspaceUIManager and is
 * disabled for the scene that is already open.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SceneListItem : MonoBehaviour
{
    public string sceneName;

    public Button button;

    public TextMeshProUGUI text;

    public void Initialize(string sceneName)
    {
        this.sceneName = sceneName;
        text.text = sceneName;
        // Compared with the current scene's name only here at Initialize, so the button does not
        // update if the open scene changes later.
        button.interactable = sceneName != RelaySceneManager.instance.currentScene.name;
    }

    public void OnOpenSceneButtonPressed()
    {
        RelayWorkspaceUIManager.instance.OpenScene(sceneName);
    }
}
