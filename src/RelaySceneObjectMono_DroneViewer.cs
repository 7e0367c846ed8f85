/*
 * Syncs a DroneViewer with the drone it watches, stored as the drone's scene object ID, and
 * destroys the viewer when that drone's record is destroyed.
 */
using UnityEngine;

public class RelaySceneObjectMono_DroneViewer : RelaySceneObjectMono
{
    public DroneViewer droneViewer
    {
        get
        {
            if(_droneViewer == null)
            {
                _droneViewer = GetComponentInChildren<DroneViewer>();
            }
            return _droneViewer;
        }
    }
    private DroneViewer _droneViewer;

    #region Read_Write
    public override void ReadFromSceneObject()
    {
        base.ReadFromSceneObject();

        // If the drone has not spawned on this client yet, the viewer stays uninitialized for this
        // read.
        var droneMono = RelaySceneManager.instance.currentScene.GetSceneObjectMono(GetSceneObject<RelaySceneObject_DroneViewer>().droneID);
        if(droneMono != null)
        {
            droneViewer.Initialize(droneMono.GetComponent<RelayDrone>());
        }
    }

    public override void WriteToSceneObject()
    {
        base.WriteToSceneObject();

        GetSceneObject<RelaySceneObject_DroneViewer>().droneID = droneViewer.drone.GetComponent<RelaySceneObjectMono>().sceneObject.ID;
    }
    #endregion Read_Write

    #region Unity_Methods

    /// <summary>
    /// Subscribed only while enabled, so a disabled viewer ignores destroyed drones.
    /// </summary>
    protected virtual void OnEnable()
    {
        RelaySceneManager.instance.SceneObjectDestroyed += OnSceneObjectDestroyed;
    }

    protected virtual void OnDisable()
    {
        RelaySceneManager.instance.SceneObjectDestroyed -= OnSceneObjectDestroyed;
    }
    #endregion Unity_Methods

    protected virtual void OnSceneObjectDestroyed(RelaySceneObject sceneObject)
    {
        #region Drone_Destroyed
        var id = GetSceneObject<RelaySceneObject_DroneViewer>().droneID;
        if(sceneObject.ID == id)
        {
            // One-argument Destroy resolves to Unity's Object.Destroy, so this removes the viewer
            // locally rather than through the networked Destroy().
            Destroy(gameObject);
        }
        #endregion Drone_Destroyed
    }
}
