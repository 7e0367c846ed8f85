/*
 * Keeps one DroneListItem row for each drone in the current scene. Each row is made by copying a
 * template row under the same parent. On enable, it builds rows for the drones that already exist,
 * then follows RelaySceneManager's spawn and destroy events. On disable, it unsubscribes and
 * destroys every row. A feedback text object is shown whenever the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class DronesPage : MonoBehaviour
{
    public DroneListItem demoDroneListItem;
    public GameObject droneFeedbackText;

    public List<DroneListItem> droneListItems = new List<DroneListItem>();

    private void OnEnable()
    {
        //init list display
        foreach (RelaySceneObject sceneObject in RelaySceneManager.instance.currentScene.sceneObjects)
        {
            // Scene objects that are not drones are skipped.
            RelaySceneObject_Drone sceneDrone = sceneObject as RelaySceneObject_Drone;
            if (sceneDrone != null)
            {
                CreateDroneListItem(sceneDrone);
            }
        }

        //listen for more
        RelaySceneManager.instance.SceneObjectSpawned += OnSceneObjectSpawned;
        RelaySceneManager.instance.SceneObjectDestroyed += OnSceneObjectDestroyed;
    }

    private void OnDisable()
    {
        //remove spawned items
        RelaySceneManager.instance.SceneObjectSpawned -= OnSceneObjectSpawned;
        RelaySceneManager.instance.SceneObjectDestroyed -= OnSceneObjectDestroyed;

        // The list is about to be emptied, so the empty-list text is shown again for the next time
        // the page opens.
        droneFeedbackText.SetActive(true);
        foreach (DroneListItem droneListItem in droneListItems)
        {
            Destroy(droneListItem.gameObject);
        }
        droneListItems.Clear();
    }

    protected virtual void CreateDroneListItem(RelaySceneObject_Drone sceneDrone)
    {
        // The copy goes under the template's parent so it appears in the same layout; the template
        // object itself is never added to the list.
        DroneListItem newDroneListItem = Instantiate(demoDroneListItem.gameObject, demoDroneListItem.transform.parent).GetComponent<DroneListItem>();
        newDroneListItem.gameObject.SetActive(true);
        newDroneListItem.Initialize(sceneDrone);
        // Once at least one row exists, the empty-list text is hidden.
        droneFeedbackText.SetActive(false);

        droneListItems.Add(newDroneListItem);
    }

    protected virtual void OnSceneObjectSpawned(RelaySceneObject sceneObject)
    {
        RelaySceneObject_Drone sceneDrone = sceneObject as RelaySceneObject_Drone;
        if (sceneDrone != null)
        {
            CreateDroneListItem(sceneDrone);
        }
    }

    protected virtual void OnSceneObjectDestroyed(RelaySceneObject sceneObject)
    {
        RelaySceneObject_Drone sceneDrone = sceneObject as RelaySceneObject_Drone;
        if (sceneDrone != null)
        {
            //just search thru the drones
            foreach (var listItem in new List<DroneListItem>(droneListItems))  //iterate a copy to avoid enumerator removal
            {
                // Every row that points at the destroyed drone is removed, not just the first one.
                if (listItem.sceneDrone == sceneDrone)
                {
                    Destroy(listItem.gameObject);
                    droneListItems.Remove(listItem);
                }
            }
        }

        // This check runs for every destroyed object, including non-drones, so the empty-list text
        // stays in step with the list.
        if (droneListItems.Count == 0)
        {
            droneFeedbackText.SetActive(true);
        }
    }
}
