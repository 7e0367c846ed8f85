/*
 * Synchronises who is controlling a RelayDrone. It listens to the drone's ControlTaken and
 * ControlReleased events, which fire on the client where control changed. That client takes
 * ownership of the BeamView and broadcasts its actor number. The RPC handlers set the drone's
 * controlling flag, this component's controller field and the indicator colours, using the
 * controller's "tshirtColor" player property.
 */
using UnityEngine;
using BeamNetworking;

public class NetworkRelayDrone : MonoBehaviourBeam
{
    public RelayDrone drone;

    /// <summary>
    /// Holds the controlling player's actor number; -1 means no one is controlling the drone.
    /// </summary>
    public int controller = -1;

    private void OnEnable()
    {
        // Subscribed only while enabled, so the broadcasts stop when this component is disabled.
        drone.ControlTaken += OnControlTaken;
        drone.ControlReleased += OnControlReleased;
    }

    private void OnDisable()
    {
        drone.ControlTaken -= OnControlTaken;
        drone.ControlReleased -= OnControlReleased;
    }

    private void OnControlTaken()
    {
        // Request ownership
        if (beamView.IsMine == false)
        {
            // Ownership is requested only when this client does not already own the view.
            beamView.TransferOwnership(BeamNetwork.LocalPlayer);
        }

        // Broadcast that control has been gained
        beamView.RPC(nameof(RPC_OnControlTaken), RpcTarget.AllBuffered, new object[] { BeamNetwork.LocalPlayer.ActorNumber });
    }

    private void OnControlReleased()
    {
        // Broadcast that control's release
        beamView.RPC(nameof(RPC_OnControlReleased), RpcTarget.AllBuffered, new object[] { BeamNetwork.LocalPlayer.ActorNumber });
    }

    [BeamRPC]
    private void RPC_OnControlTaken(int controller)
    {
        // The handler sets drone.controlling itself, because receiving clients never go through
        // RelayDrone.TakeControl.
        drone.controlling = true;
        this.controller = controller;

        // Reads the controller's "tshirtColor" custom property as a float array and converts it,
        // so the indicator takes that player's colour instead of the red set by
        // RelayDrone.TakeControl.
        Color color = SharedMethods.ToColor((float[])BeamNetwork.CurrentRoom.GetPlayer(controller).CustomProperties["tshirtColor"]);

        ColorSetter.SetColorRecursive(drone.droneControllingIndicator, color, null, false);
        drone.onScreenControllingIndicator.color = color;
        drone.onScreenControllingIndicator.gameObject.SetActive(true);
    }

    [BeamRPC]
    private void RPC_OnControlReleased(int controller)
    {
        drone.controlling = false;
        // The actor number passed in is not needed here; the field is reset to the -1 "no
        // controller" value.
        this.controller = -1;

        ColorSetter.SetColorRecursive(drone.droneControllingIndicator, Color.white, null, false);

        drone.onScreenControllingIndicator.gameObject.SetActive(false);
    }
}
