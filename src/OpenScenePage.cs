/*
 * Lists the scenes of the current project while the page is active. Enabling clones the hidden
 * template once per scene in RelaySceneManager's current project, and disabling destroys the
 * clones, so the list is rebuilt from the project on each open. The feedback text shows only while
 * no rows exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpenScenePage : MonoBehaviour
{
    public List<SceneListItem> sceneListItems = new List<SceneListItem>();

    public Image openScenePageHighlight;

    public SceneListItem demoSceneListItem;

    public GameObject sceneFeedbackText;

    public bool IsOpen
    {
        get { return gameObject.activeSelf; }
    }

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
        // The template stays hidden so only its clones appear in the list.
        demoSceneListItem.gameObject.SetActive(false);
        foreach (RelayScene scene in RelaySceneManager.instance.currentProject.ScenesInProject)
        {
            CreateSceneListItem(scene.name);
        }
    }

    private void OnDisable()
    {
        // The feedback text is shown again here, so a project with no scenes displays it on the
        // next open.
        sceneFeedbackText.SetActive(true);
        foreach (SceneListItem item in sceneListItems)
        {
            Destroy(item.gameObject);
        }

        sceneListItems.Clear();
    }


    public void HighlightOpenScenePage()
    {
        CustomTweeners.HighlightImage(openScenePageHighlight);
    }

    private void CreateSceneListItem(string sceneName)
    {
        SceneListItem sceneItem =
            Instantiate(demoSceneListItem.gameObject, demoSceneListItem.transform.parent)
                .GetComponent<SceneListItem>();
        sceneItem.gameObject.SetActive(true);
        sceneItem.Initialize(sceneName);
        // The first row created hides the feedback text.
        sceneFeedbackText.SetActive(false);
        sceneListItems.Add(sceneItem);
    }
}
