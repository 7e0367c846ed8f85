/*
 * A networked canvas component that holds a pointer-blocker object; its owner-change callback has
 * an empty body.
 */
using BeamNetworking;
using UnityEngine;

public class CanvasView : MonoBehaviourBeam, BeamNetworking.IOnBeamViewOwnerChange, BeamNetworking.IBeamViewCallback
{
    public GameObject pointerBlocker;

    public void OnOwnerChange(Player newOwner, Player previousOwner)
    {
    }
}
