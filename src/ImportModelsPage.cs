/*
 * A page that lists loaded models as ImportModelListItem rows and sends the import button on to
 * RelayWorkspaceUIManager. Open and Close only switch the page's active state, which triggers
 * OnEnable and OnDisable. Enabling builds rows for models that are already loaded and subscribes
 * to ModelLoaded, so later models are added as they arrive. Disabling unsubscribes and destroys
 * all rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImportModelsPage : MonoBehaviour
{
    public Button importModelButton;
    public ImportModelListItem demoModelListItem;
    public GameObject modelFeedbackText;

    public List<ImportModelListItem> modelListItems = new List<ImportModelListItem>();

    /// <summary>
    /// This reads only the page's own active flag; it stays true even if a parent object is
    /// inactive.
    /// </summary>
    public bool IsOpen { get { return gameObject.activeSelf; } }

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnImportModelButtonPressed()
    {
        RelayWorkspaceUIManager.instance.ImportModel();
    }

    private void OnEnable()
    {
        //init list display
        foreach (RelayModel sceneModel in RelaySceneManager.instance.loadedModels)
        {
             CreateModelListItem(sceneModel);
        }

        //listen for more
        RelaySceneManager.instance.ModelLoaded += CreateModelListItem;
    }

    private void OnDisable()
    {
        //remove spawned items
        RelaySceneManager.instance.ModelLoaded -= CreateModelListItem;

        // The empty-list text is reset here and stays visible until a new row is created.
        modelFeedbackText.SetActive(true);
        foreach (ImportModelListItem modelListItem in modelListItems)
        {
            Destroy(modelListItem.gameObject);
        }
        modelListItems.Clear();
    }

    protected virtual void CreateModelListItem(RelayModel sceneModel)
    {
        // Each row is a copy of the template placed under the template's parent; ModelLoaded calls
        // this same method directly.
        ImportModelListItem newModelListItem = Instantiate(demoModelListItem.gameObject, demoModelListItem.transform.parent).GetComponent<ImportModelListItem>();
        newModelListItem.gameObject.SetActive(true);
        newModelListItem.Initialize(sceneModel);
        modelFeedbackText.SetActive(false);

        modelListItems.Add(newModelListItem);
    }
}
