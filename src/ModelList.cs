/*
 * Shows the loaded models as ModelListItem rows, copied from a template. The list is rebuilt on
 * every enable and kept current through ModelLoaded. On disable, the rows are destroyed and the
 * empty-list text is shown again.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelList : MonoBehaviour
{
    public ModelListItem demoModelListItem;
    public GameObject modelFeedbackText;

    public List<ModelListItem> modelListItems = new List<ModelListItem>();

    private void OnEnable()
    {
        //init list display
        foreach (RelayModel sceneModel in RelaySceneManager.instance.loadedModels)
        {
            // Models loaded before the list was enabled get their rows here; later models arrive
            // through ModelLoaded.
            CreateModelListItem(sceneModel);
        }

        //listen for more
        RelaySceneManager.instance.ModelLoaded += CreateModelListItem;
    }

    private void OnDisable()
    {
        //remove spawned items
        RelaySceneManager.instance.ModelLoaded -= CreateModelListItem;

        // The empty-list text stays visible until CreateModelListItem hides it.
        modelFeedbackText.SetActive(true);
        foreach (ModelListItem modelListItem in modelListItems)
        {
            Destroy(modelListItem.gameObject);
        }
        modelListItems.Clear();
    }

    protected virtual void CreateModelListItem(RelayModel sceneModel)
    {
        ModelListItem newModelListItem = Instantiate(demoModelListItem.gameObject, demoModelListItem.transform.parent).GetComponent<ModelListItem>();
        newModelListItem.gameObject.SetActive(true);
        newModelListItem.Initialize(sceneModel);
        modelFeedbackText.SetActive(false);

        modelListItems.Add(newModelListItem);
    }
}
