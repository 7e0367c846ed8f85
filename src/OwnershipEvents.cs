/*
 * Turns BeamView ownership into UnityEvents. On enable it registers for owner-change callbacks and
 * fires onIsMine or onIsNotMine for the current state. Each later owner change fires the matching
 * event again, chosen by comparing the new owner with the local player.
 */
using UnityEngine;
using UnityEngine.Events;
using BeamNetworking;

public class OwnershipEvents : MonoBehaviourBeam, IOnBeamViewOwnerChange
{
    public UnityEvent onIsMine;
    public UnityEvent onIsNotMine;

    void OnEnable()
    {
        beamView.AddCallbackTarget(this);
        if (beamView.IsMine)
        {
            onIsMine.Invoke();
        }
        else
        {
            onIsNotMine.Invoke();
        }
    }
    protected virtual void OnDisable()
    {
        beamView.RemoveCallbackTarget(this);
    }

    public void OnOwnerChange(Player newOwner, Player previousOwner)
    {
        if (newOwner == BeamNetwork.LocalPlayer)
        {
            onIsMine.Invoke();
        }
        else
        {
            onIsNotMine.Invoke();
        }
    }
}
