/*
 * Shows a drone's camera image in a RawImage by subscribing to the drone's view on Initialize, and
 * drops the subscription when the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using BeamNetworking;
using VRTK;

public class DroneViewer : MonoBehaviour
{
    public RelayDrone drone;
    public RawImage rawImage;
    public GameObject droneColorObject;

    public void Initialize(RelayDrone drone)
    {
        this.drone = drone;
        rawImage.texture = drone.SubscribeToDroneView(this);
    }

    private void OnDisable()
    {
        // When this is the drone's last viewer, unsubscribing turns the drone's view camera off.
        drone.UnsubscribeToDroneView(this);
    }
}
