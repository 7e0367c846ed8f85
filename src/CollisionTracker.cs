/*
 * Relays its GameObject's trigger messages as events, so another object can follow what enters and
 * leaves a collider it does not sit on. The project's twin of VRTK's collision tracker.
 */
using UnityEngine;

public struct CollisionTrackerEventArgs
{
    public Collider collider;
}

public delegate void CollisionTrackerEventHandler(object sender, CollisionTrackerEventArgs e);

public class CollisionTracker : MonoBehaviour
{
    public event CollisionTrackerEventHandler TriggerEnter;
    public event CollisionTrackerEventHandler TriggerExit;

    protected virtual void OnTriggerEnter(Collider collider)
    {
        TriggerEnter?.Invoke(this, new CollisionTrackerEventArgs { collider = collider });
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        TriggerExit?.Invoke(this, new CollisionTrackerEventArgs { collider = collider });
    }
}
