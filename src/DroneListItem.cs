/*
 * A list row for one drone scene object. It shows the drone's video feed on a RawImage and sends
 * the control, view and delete buttons on to RelayPlayerPage or to the scene object. Control and
 * delete are enabled or disabled from the drone's ControlTaken and ControlReleased events.
 * OnDisable drops the feed and the event handlers. OnEnable runs Initialize again, so a row that
 * is shown again subscribes again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DroneListItem : MonoBehaviour
{
    public RelaySceneObject_Drone sceneDrone;
    public RelayDrone drone;
    public RawImage rawImage;
    public GameObject buttonsObject;
    public Button controlButton;
    public Button viewButton;
    public Button deleteButton;

    public void Initialize(RelaySceneObject_Drone sceneDrone)
    {
        this.sceneDrone = sceneDrone;
        this.drone = sceneDrone.Mono.GetComponent<RelayDrone>();
        // The row itself is passed as the subscriber; OnDisable hands the same row to
        // UnsubscribeToDroneView to release the feed.
        this.rawImage.texture = drone.SubscribeToDroneView(this);  //setup video feed

        drone.ControlTaken += OnControlTaken;
        drone.ControlReleased += OnControlReleased;

        UpdateButtons();
    }

    public void OnControlDroneButtonPressed()
    {
        RelayPlayerPage.instance.ControlDrone(drone);
    }

    public void OnViewDroneButtonPressed()
    {
        RelayPlayerPage.instance.SpawnDroneViewer(drone);
    }

    public void OnDeleteDroneButtonPressed()
    {
        sceneDrone.Mono.Destroy();
    }

    public void ShowButtons(bool show)
    {
        buttonsObject.gameObject.SetActive(show);
    }

    private void OnEnable()
    {
        // drone stays null until Initialize has run. DronesPage activates a fresh copy before
        // calling Initialize, and this check skips that first enable.
        if (drone != null)
        {
            Initialize(sceneDrone);
        }
    }

    private void OnDisable()
    {
        if (drone != null)
        {
            drone.UnsubscribeToDroneView(this);

            drone.ControlTaken -= OnControlTaken;
            drone.ControlReleased -= OnControlReleased;
        }
    }

    private void OnControlTaken()
    {
        UpdateButtons();
    }

    private void OnControlReleased()
    {
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        // While this drone is under control, control and delete are disabled; the view button is
        // left unchanged.
        controlButton.interactable = !drone.controlling;
        deleteButton.interactable = !drone.controlling;
    }
}
