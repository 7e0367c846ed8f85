/*
 * Shares grabbing and dropping of a TransformableObject between clients over Beam. When the local
 * player's controller grabs an object whose view another client owns, the object takes the
 * grabber's color. View synchronization is then suspended until ownership arrives, and ownership
 * is requested. An RPC then tells the other clients to force their copy of that controller to
 * select the object. A drop sends a matching RPC to unselect. The suspension is a list of resume
 * conditions that a single coroutine checks every frame, and it is restarted on enable if
 * conditions remain.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using BeamNetworking;
using UnityEngine.EventSystems;

public class TOView : MonoBehaviourBeam, IOnBeamViewOwnerChange, IBeamViewCallback, IBeamOwnershipCallbacks
{
    [HideInInspector]
    public TransformableObject interactableObject;

    public bool debugging;

    protected int pauses;

    /// <summary>
    /// There is at most one waiting coroutine; null means synchronization is not being held off.
    /// </summary>
    protected Coroutine trackingCoroutine;

    public virtual void Awake()
    {
        if (interactableObject == null)
        {
            // If no object was assigned in the inspector, the TransformableObject on the same
            // GameObject is used.
            interactableObject = GetComponent<TransformableObject>();
        }
    }

    public virtual void OnEnable()
    {
        beamView.AddCallbackTarget(this);
        BeamNetwork.AddCallbackTarget(this);

        beamView.OwnershipTransfer = OwnershipOption.Takeover;

        Listen(true);

        // If tracking was suspended while disabled: Wait again to resume it
        if (resumeConditions.Count > 0)
            trackingCoroutine = StartCoroutine(WaitToResumeTracking(resumeConditions[0]));
    }

    public virtual void OnDisable()
    {
        Listen(false);

        // Stop waiting to resume tracking [OnEnable waits again]
        if (trackingCoroutine != null)
        {
            StopCoroutine(trackingCoroutine);
            trackingCoroutine = null;
        }

        beamView.RemoveCallbackTarget(this);
        BeamNetwork.RemoveCallbackTarget(this);
    }

    public void OnOwnershipRequest(BeamView targetView, Player requestingPlayer)
    {
        if (targetView == beamView && requestingPlayer != null)
        {
            if (debugging == true)
                Debug.Log(interactableObject.name + " - Ownership Requested", this);
        }
    }

    public void OnOwnershipTransfered(BeamView targetView, Player previousOwner)
    {
        
    }

    public void OnOwnerChange(Player newOwner, Player previousOwner)
    {
        if (debugging)
            Debug.Log(name + " - Ownership Changed", this);
    }

    protected virtual void Listen(bool listen)
    {
        if (interactableObject != null)
        {
            if (listen)
            {
                interactableObject.TransformableObjectSelected += ObjectGrabbed;
                interactableObject.TransformableObjectUnselected += ObjectDropped;
            }
            else
            {
                interactableObject.TransformableObjectSelected -= ObjectGrabbed;
                interactableObject.TransformableObjectUnselected -= ObjectDropped;
            }
        }
    }

    protected virtual void ObjectGrabbed(object sender, TransformableObjectEventArgs e)
    {
        BeamView interactingView = NetworkUtilities.GetBeamView(e.interactingObject);

        // Only the client that owns the grabbing controller acts here; other clients react through
        // the RPC.
        if (interactingView.IsMine)
        {
            //if there is ownership.. take it, but wait till it comes back before sending the RPC
            if (!beamView.IsMine)
            {
                //color visuals
                SetSelectedColor(interactingView);
                interactableObject.UpdateObjectColor();

                //take ownership
                SuspendTracking(()=>
                {
                    return beamView.IsMine;
                });
                beamView.TransferOwnership(BeamNetwork.LocalPlayer);
            }

            // The controller's view ID is sent as a string; receivers look the view up with
            // FindBeamView.
            SendActionRPC("Grabbed", interactingView.ViewID.ToString(), true);
        }
    }

    protected virtual void ObjectDropped(object sender, TransformableObjectEventArgs e)
    {
        BeamView interactingView = NetworkUtilities.GetBeamView(e.interactingObject);

        if (interactingView.IsMine)
        {
            SendActionRPC("Dropped", interactingView.ViewID.ToString(), true);
        }
    }

    protected virtual void SendActionRPC(string action, string ID, bool local)
    {
        string methodName = "RPC_IO_" + action;

        if (debugging)
            Debug.Log(name + " - Sending " + methodName + " ID: " + ID, interactableObject);

        // Targeting Others means the sender never runs its own RPC handler.
        beamView.RPC(methodName, RpcTarget.Others, ID, local);
    }

    #region RPC Methods

    [BeamRPC]
    void RPC_IO_Grabbed(string controllerID, bool local)
    {
        BeamView otherView = NetworkUtilities.FindBeamView(controllerID);
        // The message is skipped if the controller view cannot be found or belongs to this client.
        if (otherView != null && !otherView.IsMine)
        {

            if (debugging == true)
                Debug.Log(name + " - Received: Grabbed by " + otherView.name, interactableObject);

            //colorVisuals
            SetSelectedColor(otherView);

            //grab
            otherView.GetComponentInChildren<InteractTransform>().ForceSelect(interactableObject.gameObject);
        }
    }

    [BeamRPC]
    void RPC_IO_Dropped(string controllerID, bool local)
    {
        BeamView otherPlayerView = NetworkUtilities.FindBeamView(controllerID);
        if (otherPlayerView != null && !otherPlayerView.IsMine)
        {

            if (debugging == true)
                Debug.Log(name + " - Received: Dropped by " + otherPlayerView.name, interactableObject);

            // Forcing the controller's InteractTransform to unselect releases the object on this
            // client as well.
            otherPlayerView.GetComponentInChildren<InteractTransform>().ForceUnselect();
        }
    }

    #endregion

    protected virtual void SetSelectedColor(BeamView controllerView)
    {
        // The owner's "tshirtColor" custom property is read as a float array. The existing alpha
        // is kept, so only the hue changes and not the transparency.
        Color ownerColor = ((float[])controllerView.Owner.CustomProperties["tshirtColor"]).ToColor();
        ownerColor.a = interactableObject.selectedColor.a;
        interactableObject.selectedColor = ownerColor;
    }

    protected List<Func<bool>> resumeConditions = new List<Func<bool>>();

    public virtual void SuspendTracking(Func<bool> ResumeCondition)
    {
        resumeConditions.Add(ResumeCondition);  //add a condition to this list, we will remove it when it's completed and stop suspension if all conditions are complete
        // If a wait is already running, the new condition joins the list that the running wait
        // already checks.
        if (trackingCoroutine == null)
        {
            trackingCoroutine = StartCoroutine(WaitToResumeTracking(ResumeCondition));
        }
    }

    protected IEnumerator WaitToResumeTracking(Func<bool> ResumeCondition)
    {
        if (debugging)
            Debug.Log(interactableObject.name + " - Pause Tracking", this);
        beamView.Synchronization = ViewSynchronization.Off;

        //loop until condition to resume is met
        while (resumeConditions.Count > 0)
        {
            // Each frame, every condition that now returns true is removed. A condition added
            // during the wait keeps the loop running until that condition is true as well.
            resumeConditions.RemoveAll(r => r());
            yield return null;
        }

        if (debugging)
            Debug.Log(interactableObject.name + " - Resume Tracking", this);
        // When the wait ends, synchronization is set to UnreliableOnChange, whatever mode it had
        // before the suspension.
        beamView.Synchronization = ViewSynchronization.UnreliableOnChange;
        // Clearing this lets the next SuspendTracking call start a fresh wait.
        trackingCoroutine = null;
    }
}
