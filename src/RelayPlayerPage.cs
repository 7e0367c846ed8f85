using UnityEngine;

/// <summary>
/// Singleton player menu that spawns networked scene objects (models, measurement tools, drones,
/// drone viewers and collision detectors) near itself or the headset and then closes. Each spawn
/// creates the object through RelaySceneManager, sets its pose, writes the pose into the scene
/// object and only then sends a network update. Opening and closing go through a UIPager on the
/// same object and are gated by the static toggleable flag.
/// </summary>
public class RelayPlayerPage : MonoBehaviour
{
    public static bool toggleable = true;

    public static RelayPlayerPage instance;

    private UIPager pager;

    public bool IsOpen { get { return gameObject.activeSelf; } }

    protected virtual void Awake()
    {
        // check and set singleton
        if (instance != null && instance != this)
        {
            // A second instance destroys its whole game object and leaves the first one in place
            // as instance.
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    public virtual void ToggleMenu()
    {
        ToggleMenu(!IsOpen);
    }

    public virtual void ToggleMenu(bool open)
    {
        if (!toggleable)
            return;

        // The UIPager is fetched on the first toggle and cached.
        if (pager == null)
            pager = GetComponent<UIPager>();

        pager.Open = open;
    }

    public virtual void SpawnSceneModel(RelayModel model)
    {
        RelaySceneObject_Model sceneObject = RelaySceneManager.instance.CreateNewSceneModel(model.name);
        PlaceSceneModel(sceneObject.Mono.gameObject);
        sceneObject.Mono.WriteToSceneObject();
        sceneObject.Mono.SendNetworkUpdate();
        ToggleMenu(false);
    }

    protected virtual void PlaceSceneModel(GameObject sceneModelGameObject)
    {
        GetComponentInParent<CustomFollow>().Follow();

        // raise the position to be in front and on top of this pillar
        Vector3 rootPos = transform.position;
        // The base point is this page's position dropped to y = 0, and forwardDir is its forward
        // direction flattened to the horizontal.
        rootPos.y = 0;
        Vector3 forwardDir = Vector3.ProjectOnPlane(transform.forward, Vector3.up);

        // now get the bounds of the thing and figure how to center it
        Bounds bounds;
        sceneModelGameObject.GetMeshFilterBounds(out bounds, 0);
        // Example: with the base at the origin, forward (0,0,1) and extents (1, 0.5, 2), the point
        // is (0, 0.5, 2), which puts the model's near face on the base and its bottom on the
        // floor.
        Vector3 position = rootPos + forwardDir * bounds.extents.z + Vector3.up * bounds.extents.y;

        // center in the transform
        Vector3 offset = bounds.center - sceneModelGameObject.transform.parent.position;
        // Shifts by the bounds center's offset from the parent, so the bounds center lands on the
        // point. For example, a center 0.3 above the parent gives a parent y of 0.5 − 0.3 = 0.2.
        position -= offset;
        // clamp so the object is never below the cart
        position.y = Mathf.Clamp(position.y, transform.position.y, Mathf.Infinity);

        // The parent is moved because the offset above was measured from the parent's position.
        sceneModelGameObject.transform.parent.position = position;
        // make the scene object look at the player
        sceneModelGameObject.transform.parent.forward = forwardDir; // point the scene object to the LookAt Point
    }

    public virtual void SpawnMeasurementTool()
    {
        RelaySceneObject_MeasurementTool sceneObject = RelaySceneManager.instance.CreateNewMeasurementTool();
        GetComponentInParent<CustomFollow>().Follow();
        sceneObject.Mono.transform.position = transform.position;
        sceneObject.Mono.transform.rotation = transform.rotation;
        sceneObject.Mono.WriteToSceneObject();
        sceneObject.Mono.SendNetworkUpdate();
        ToggleMenu(false);
    }

    public virtual void SpawnNewDrone()
    {
        RelaySceneObject_Drone sceneObject = RelaySceneManager.instance.CreateNewDrone();

        Transform headset = VRTK.VRTK_DeviceFinder.HeadsetCamera();
        // Places the drone 2 units behind the headset horizontally and 1 unit up. Example: a
        // headset at (0, 1.6, 0) facing +z puts the drone at (0, 2.6, −2). The direction is
        // normalized, so tilting the head up or down does not shorten the distance.
        sceneObject.Mono.transform.position = headset.position + Vector3.ProjectOnPlane(-headset.forward, Vector3.up).normalized * 2 + Vector3.up;
        // Turns the drone to face the headset.
        sceneObject.Mono.transform.rotation = Quaternion.LookRotation(headset.position - sceneObject.Mono.transform.position, Vector3.up);
        sceneObject.Mono.WriteToSceneObject();
        sceneObject.Mono.SendNetworkUpdate();
        // The player takes control of the new drone right away.
        ControlDrone(sceneObject.Mono.GetComponent<RelayDrone>());
        ToggleMenu(false);
    }

    public virtual void ControlDrone(RelayDrone drone)
    {
        // A drone that is already controlled is refused with an error, and the menu stays open.
        if(drone.controlling)
        {
            Debug.LogError("Selected drone is being controlled by another player");
            return;
        }
        ToggleMenu(false);
        drone.TakeControl();
    }

    public virtual void SpawnDroneViewer(RelayDrone drone)
    {
        RelaySceneObject_DroneViewer sceneObject = RelaySceneManager.instance.CreateNewDroneViewer();
        GetComponentInParent<CustomFollow>().Follow();
        sceneObject.Mono.transform.position = transform.position;
        sceneObject.Mono.transform.rotation = transform.rotation;
        // The viewer is bound to its drone before its state is written and sent.
        sceneObject.Mono.GetComponent<DroneViewer>().Initialize(drone);
        sceneObject.Mono.WriteToSceneObject();
        sceneObject.Mono.SendNetworkUpdate();
        ToggleMenu(false);
    }

    public virtual void SpawnCollisionDetector()
    {
        RelaySceneObject_CollisionDetector sceneObject = RelaySceneManager.instance.CreateNewCollisionDetector();
        GetComponentInParent<CustomFollow>().Follow();
        sceneObject.Mono.transform.position = transform.position;
        sceneObject.Mono.transform.rotation = transform.rotation;
        sceneObject.Mono.WriteToSceneObject();
        sceneObject.Mono.SendNetworkUpdate();
        ToggleMenu(false);
    }
}
