/*
 * Keeps a set of linked BeamViews owned by the same player as this object's view. It registers for
 * owner-change callbacks on its own view and on each linked view, and for network callbacks. Every
 * view's transfer mode is set from request. When the local player gains any of these views, it
 * claims this view first and then the linked views one at a time, and ownership requests for any
 * of them are granted.
 */
using System.Collections.Generic;
using UnityEngine;

using BeamNetworking;


public class PVLink : MonoBehaviourBeam, IOnBeamViewOwnerChange, IBeamOwnershipCallbacks
{
    /// <summary>
    /// When true, views use Request transfer and are claimed with RequestOwnership; when false,
    /// they use Takeover and are claimed with a direct TransferOwnership.
    /// </summary>
    public bool request;

    [Header("Link Settings")]
    public List<BeamView> linkedObjects = new List<BeamView>();

    protected int ownerActorNumber = -1;
    private PVLink linkedTo;

    public bool debugging;

    public PVLink LinkedTo
    {
        get
        {
            return linkedTo;
        }
        set
        {
            linkedTo = value;
        }
    }

    public virtual void AddLinkedObject(GameObject linkedObject)
    {
        if (linkedObject != null)
        {
            AddLinkedObject(linkedObject.GetComponent<BeamView>());
        }
    }

    public virtual void RemoveLinkedObject(GameObject linkedObject)
    {
        if (linkedObject != null)
        {
            RemoveLinkedObject(linkedObject.GetComponent<BeamView>());
        }
    }

    public virtual void AddLinkedObject(BeamView linkedObject)
    {
        // Setup and callback registration run only when AddListValue reports that the view was
        // added.
        if (linkedObject != null && linkedObjects.AddListValue(linkedObject, true))
        {
            if (request)
            {
                linkedObject.OwnershipTransfer = OwnershipOption.Request;
            }
            else
            {
                linkedObject.OwnershipTransfer = OwnershipOption.Takeover;
            }
            // Only the local owner of this view pushes ownership onto a newly linked view, so
            // other clients never transfer views they do not control.
            if (linkedObject.Owner != beamView.Owner && beamView.Owner == BeamNetwork.LocalPlayer)
            {
                linkedObject.TransferOwnership(beamView.Owner);
            }
            linkedObject.AddCallbackTarget(this);
        }
    }

    public virtual void RemoveLinkedObject(BeamView linkedObject)
    {
        if (linkedObject != null && linkedObjects.Remove(linkedObject))
        {
            linkedObject.RemoveCallbackTarget(this);
        }
    }

    public void OnOwnerChange(Player newOwner, Player previousOwner)
    {
        if (debugging)
        {
            Debug.Log(name + " - OnOwnerChange", this);
        }
        // This callback fires for this view and for every linked view. If the local player has not
        // yet gained this view, it claims this view. Otherwise it claims the first linked view
        // still owned by someone else and returns, so that view's own owner-change callback
        // continues the chain. Example: with linked views A and B both remote, gaining this view
        // claims A, and gaining A then claims B.
        if (newOwner != null && newOwner == BeamNetwork.LocalPlayer)
        {
            if (beamView.Owner != newOwner)
            {
                if (request)
                {
                    beamView.RequestOwnership();
                }
                else
                {
                    beamView.TransferOwnership(newOwner);
                }
            }
            else
            {				
                foreach (BeamView view in linkedObjects)
                {
                    if (view.Owner != newOwner)
                    {
                        if (request)
                        {
                            view.RequestOwnership();
                        }
                        else
                        {
                            view.TransferOwnership(newOwner);
                        }
                        return;
                    }
                }
            }	
        }
    }

    public void OnOwnershipRequest(BeamView targetView, Player requestingPlayer)
    {
        if (requestingPlayer != null)
        {
            // Requests from any player are granted, but only for this view or a linked one.
            if (targetView == beamView || linkedObjects.Contains(targetView))
            {
                targetView.TransferOwnership(requestingPlayer);
            }
        }
    }

    public void OnOwnershipTransfered(BeamView targetView, Player previousOwner)
    {}

    protected virtual void OnEnable()
    {
        if (request)
        {
            beamView.OwnershipTransfer = OwnershipOption.Request;
        }
        else
        {
            beamView.OwnershipTransfer = OwnershipOption.Takeover;
        }
        beamView.AddCallbackTarget(this);
        BeamNetwork.AddCallbackTarget(this);
        foreach (BeamView linkedObject in linkedObjects)
        {
            linkedObject.AddCallbackTarget(this);
        }
    }

    protected virtual void OnDisable()
    {
        beamView.RemoveCallbackTarget(this);
        BeamNetwork.RemoveCallbackTarget(this);
        foreach (BeamView linkedObject in linkedObjects)
        {
            linkedObject.RemoveCallbackTarget(this);
        }
    }

    protected virtual void IsParented()
    {
        bool parented = GetComponentInParent<BeamView>() != null;
    }

    /// <summary>
    /// ResumeTracking sets UnreliableOnChange rather than restoring whatever mode was set before
    /// the pause.
    /// </summary>
    protected virtual void PauseTracking(BeamView beamView)
    {
        beamView.Synchronization = ViewSynchronization.Off;
    }

    protected virtual void ResumeTracking(BeamView beamView)
    {
        beamView.Synchronization = ViewSynchronization.UnreliableOnChange;
    }
}
