/*
 * Base class for input schemes that steer a RelayDrone. Each subclass keeps its own controlling
 * flag, set through TakeControl and ReleaseControl, and disabling any controller releases the
 * whole drone.
 */
using UnityEngine;
using BeamNetworking;

public abstract class RelayDroneController : MonoBehaviour
{
    public RelayDrone drone;
    protected bool controlling = false;

    public virtual void TakeControl()
    {
        controlling = true;
    }

    public virtual void ReleaseControl()
    {
        controlling = false;
    }

    protected virtual void OnDisable()
    {
        // Releasing goes through the drone, so every controller attached to it is released, not
        // just this one.
        if (drone.controlling)
        {
            drone.ReleaseControl();
        }
    }
}
