/*
 * Applies a RelayModel's scale uniformly to its GameObject once at initialization and again each
 * time the model raises ScaleUpdated.
 */
using UnityEngine;

public class RelayModelMono : MonoBehaviour
{
    public RelayModel relayModel;

    public void Initialize(RelayModel relayModel)
    {
        this.relayModel = relayModel;
        SetScale();

        relayModel.ScaleUpdated += SetScale;
    }

    public void SetScale()
    {
        transform.localScale = Vector3.one * relayModel.Scale;
    }
}
