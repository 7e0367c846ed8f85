/*
 * Builds one row per object in the currently loaded scene each time the panel is enabled, and
 * destroys every row when it is disabled, so the list is rebuilt from scratch on each showing.
 * Rows are clones of a hidden template placed under the template's own parent. They are tracked in
 * listItems, which DestroyAllItems empties after destroying them. A feedback object stays visible
 * whenever the scene has no objects.
 */
using NetBase;
using System.Collections.Generic;
using UnityEngine;

public class SceneObjectList : MonoBehaviour
{
    public List<SceneObjectListItem> listItems = new List<SceneObjectListItem>();
    public SceneObjectListItem demoListItem;
    public GameObject feedbackText;
    public RelayProjectUnityEvent onOpenProjectButtonPressed;

    private void OnEnable()
    {
        CreateAllItems();
    }

    private void OnDisable()
    {
        DestroyAllItems();
    }

    public void OnOpenProjectButtonPressed(RelayProject project)
    {
        if (onOpenProjectButtonPressed != null)
        {
            onOpenProjectButtonPressed.Invoke(project);
        }
    }

    private void CreateAllItems()
    {
        // The template itself is never shown; each clone is switched on separately in
        // CreateListItem.
        demoListItem.gameObject.SetActive(false);
        List<RelaySceneObject> list = RelaySceneManager.instance.currentScene.sceneObjects;
        // An empty list leaves the feedback object showing, and a null list also returns before
        // any row is made.
        if (list != null && list.Count > 0)
        {
            feedbackText.SetActive(false);
        }
        if (list == null)
        {
            return;
        }
        foreach (RelaySceneObject value in list)
        {
            CreateListItem(value);
        }
    }

    private void DestroyAllItems()
    {
        feedbackText.SetActive(true);
        foreach (SceneObjectListItem item in listItems)
        {
            Destroy(item.gameObject);
        }
        listItems.Clear();
    }

    private void CreateListItem(RelaySceneObject itemValue)
    {
        SceneObjectListItem sceneObjectListItem = Instantiate(demoListItem.gameObject, demoListItem.transform.parent).GetComponent<SceneObjectListItem>();
        sceneObjectListItem.gameObject.SetActive(true);
        sceneObjectListItem.Initialize(itemValue, this);
        listItems.Add(sceneObjectListItem);
    }
}
