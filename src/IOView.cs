using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRTK;
using BeamNetworking;





public class IOView : MonoBehaviourBeam, IOnBeamViewOwnerChange, IBeamViewCallback, IBeamOwnershipCallbacks
{
    [HideInInspector]
    public VRTK_InteractableObject interactableObject;

    public bool debugging;
    public float confirmSnapWaitTime = 0.5f;
    protected bool wasKinematic;
    protected int pauses;
    protected List<Func<bool>> resumeConditions = new List<Func<bool>>();
    protected Coroutine trackingCoroutine;
    protected VRTK_SnapDropZone networkDropZone;
    protected Coroutine unsnapCoroutine;

    

    #region - MonoBehaviour Functions -

    public virtual void Awake ()
    {
        // Get the InteractableObject
        if (interactableObject == null)
        {
            interactableObject = GetComponent<VRTK_InteractableObject>();
        }

        // Record default kinematic setting
        Rigidbody rigidBody = interactableObject.GetComponent<Rigidbody>();
        if (rigidBody != null)
            wasKinematic = rigidBody.isKinematic;

    }

    public virtual void OnEnable()
    {
        beamView.AddCallbackTarget(this);
        BeamNetwork.AddCallbackTarget(this);


        // Request Takeover is default
        beamView.OwnershipTransfer = OwnershipOption.Takeover;

        // Start Listening for Interactable Object Events
        ListenToInteractableObject(true);

        // If tracking was suspended while disabled: Wait again to resume it
        if (resumeConditions.Count > 0)
            trackingCoroutine = StartCoroutine(WaitToResumeTracking(resumeConditions[0]));
    }

    void Start ()
    {
        // If I'm Owner: then enable isKinematic
        if (beamView.IsMine)
        {
            SetKinematic(wasKinematic);
        // Else: Disable isKinematic
        } else
        {
            SetKinematic(true);
        }
    }

    public virtual void OnDisable ()
    {
        // Stop Listening for Interactable Object Events
        ListenToInteractableObject(false);

        // Stop waiting to resume tracking [OnEnable waits again]
        if (trackingCoroutine != null)
        {
            StopCoroutine(trackingCoroutine);
            trackingCoroutine = null;
        }

        beamView.RemoveCallbackTarget(this);
        BeamNetwork.RemoveCallbackTarget(this);
    }

    #endregion - MonoBehaviour -


    #region - IBeamOwnershipCallbacks -

    public void OnOwnershipRequest(BeamView targetView, Player requestingPlayer)
    {
        // If this is my view
        if (targetView == beamView)
        {
            // And if the requesting player isn't null
            if (requestingPlayer != null)
            {
                // Debug
                if (debugging)
                    Debug.Log(interactableObject.name + " - Ownership Requested", this);

                // Suspend tracking until the request is canceled or accepted
                SuspendTracking(() => (targetView.Owner == requestingPlayer));
            }
        }
    }

    public void OnOwnershipTransfered(BeamView targetView, Player previousOwner)
    {
    }

    #endregion - IBeamOwnershipCallbacks -


    #region - IOnBeamViewOwnerChange -

    /// <summary>
    /// Called after the owner of the view has changed [even if the owner is null].
    /// </summary>
    public void OnOwnerChange(Player newOwner, Player previousOwner)
    {
        // Debug
        if (debugging)
            Debug.Log(name + " - Ownership Changed", this);

        // If a new owner has been set
        if (newOwner != null)
        {
            // If I'm the new owner: Enable any former isKinematic setting
            if (newOwner.ActorNumber == BeamNetwork.LocalPlayer.ActorNumber)
            {
                SetKinematic(wasKinematic);
            }
            // Else I'm not the new owner: enable isKinematic on Owner
            else
            {
                SetKinematic(true);
            }
        }
    }

    #endregion - IOnBeamViewOwnerChange -


    #region - Physics Settings -

    protected virtual void SetKinematic (bool kinematic)
    {
        // Debug
        if (debugging)
            Debug.Log(interactableObject.name + " - SetKinematic(" + kinematic + ")", this);

        // If the Object is currently grabbed or is in a snap drop zone 
        if (interactableObject.IsGrabbed() || interactableObject.IsInSnapDropZone())
        {
            // Debug
            if (debugging)
                Debug.Log(interactableObject.name + " - Overriding Previous State", this);

            // Override its previous state for when it is released/unsnapped [If possible]
            Transform followTransform;
            bool precisionGrab, precisionSnap;
            interactableObject.GetPreviousState(out followTransform, out precisionGrab, out precisionSnap);
            interactableObject.OverridePreviousState(followTransform, kinematic, precisionSnap);
        }
        // Else: Not in dynamic state
        else
        {
            // Debug
            if (debugging)
                Debug.Log(interactableObject.name + " - Setting Kinematic", this);

            // Set InteractableObject isKinematic accordingly
            interactableObject.isKinematic = kinematic;
        }
    }

    #endregion - Physics -


    #region - Interactable Object Events -

    protected virtual void ListenToInteractableObject (bool listen)
    {
        // If there is an interactableObject
        if (interactableObject != null)
        {


            // If listening: Subscribe to events
            if (listen)
            {
                interactableObject.InteractableObjectGrabbed += ObjectGrabbed;
                interactableObject.InteractableObjectUngrabbed += ObjectDropped;
                interactableObject.InteractableObjectSnappedToDropZone += ObjectSnapped;
                interactableObject.InteractableObjectUnsnappedFromDropZone += ObjectUnsnapped;
            }
            // Else: Unsubscribe to Events
            else
            {
                interactableObject.InteractableObjectGrabbed -= ObjectGrabbed;
                interactableObject.InteractableObjectUngrabbed -= ObjectDropped;
                interactableObject.InteractableObjectSnappedToDropZone -= ObjectSnapped;
                interactableObject.InteractableObjectUnsnappedFromDropZone -= ObjectUnsnapped;
            }
        }
    }

    protected virtual void ObjectGrabbed (object sender, InteractableObjectEventArgs e)
    {
        // Debug
        if (debugging)
            Debug.Log(name + " - Object Grabbed", interactableObject);

        // Get the grabbing Beam View
        BeamView controllerBeamView = NetworkUtilities.GetBeamView(e.interactingObject);

        // If the grabbing Beam View is mine: Send RPCs
        if (controllerBeamView.IsMine)
        {
            // If I'm not the owner: Transfer ownership, then send RPCs  [Owner is receiving wrong order]
            if (!beamView.IsMine)
            {
                SuspendTracking(() => beamView.IsMine);
                beamView.TransferOwnership(BeamNetwork.LocalPlayer);
            }
            SendActionRPC("Grabbed", controllerBeamView.ViewID.ToString(), true);
        }
    }

    protected virtual void ObjectDropped (object sender, InteractableObjectEventArgs e)
    {
        // Debug
        if (debugging)
            Debug.Log(name + " - Object Dropped", interactableObject);

        // Get the grabbing Beam View
        BeamView controllerBeamView = NetworkUtilities.GetBeamView(e.interactingObject);

        // If the dropping Beam View is mine: Send RPCs
        if (controllerBeamView.IsMine)
        {
            SendActionRPC("Dropped", controllerBeamView.ViewID.ToString(), true);
        }
    }

    protected virtual void ObjectSnapped (object sender, InteractableObjectEventArgs e)
    {
        // Get the snap drop zone
        VRTK_SnapDropZone snapDropZone = e.interactingObject.GetComponent<VRTK_SnapDropZone>();

        // Debug
        if (debugging)
            Debug.Log(name + " - Object Snapped", interactableObject);

        // If I'm the owner: Send RPCs
        if (beamView.IsMine)
        {
            string dropZoneID = NetworkUtilities.GetID(snapDropZone.gameObject);
            SendActionRPC("Snapped", dropZoneID, beamView.IsMine);
        }
        // Else I'm not the owner
        else
        {
            // If snapDropZone != the networkDropZone: Resist the Snap
            if (snapDropZone != networkDropZone)
            {
                // If networkDropZone is null: wait to confirm snap
                if (networkDropZone == null)
                {
                    // Stop last validation sequence
                    if (unsnapCoroutine != null)
                        StopCoroutine(unsnapCoroutine);

                    // Start to wait for snap confirmation
                    unsnapCoroutine = StartCoroutine(WaitForSnapConfirmation());

                }
                // Else: Unsnap from current drop zone
                else
                {
                    if (snapDropZone is SuperDropZone)
                    {
                        ((SuperDropZone)snapDropZone).ForceUnsnap(interactableObject);
                    } else
                    {
                        snapDropZone.ForceUnsnap();
                    }

                    // Snap to received drop zone
                    networkDropZone.ForceSnap(interactableObject.gameObject);
                }
            }
        }
    }

    protected virtual void ObjectUnsnapped (object sender, InteractableObjectEventArgs e)
    {
        // Debug
        if (debugging)
            Debug.Log(name + " - Object Unsnapped", interactableObject);

        // If I'm the owner: Send RPCs
        if (beamView.IsMine)
        {
            string dropZoneID = NetworkUtilities.GetID(e.interactingObject.GetComponent<VRTK_SnapDropZone>().gameObject);
            SendActionRPC("Unsnapped", dropZoneID, beamView.IsMine);
        }
    }

    #region - Send RPCs -

    protected virtual void SendActionRPC (string action, string ID, bool local)
    {
        string rpcMethod = "RPC_IO_" + action;

        if (debugging)
            Debug.Log(name + " - Sending " + rpcMethod + " ID: " + ID, interactableObject);

        beamView.RPC(rpcMethod, RpcTarget.Others, ID, local);
    }

    #endregion - Send RPCs -

    #region - Receive RPCs -

    [BeamRPC]
    void RPC_IO_Grabbed (string controllerID, bool local)
    {
        BeamView targetBeamView = NetworkUtilities.FindBeamView(controllerID);
        if (targetBeamView != null)
        {
            // Only Force the Grab if I'm not the one who grabbed it
            if (!targetBeamView.IsMine)
            {
                if (debugging)
                    Debug.Log(name + " - Received: Grabbed by " + targetBeamView.name, interactableObject);

                targetBeamView.GetComponentInChildren<InteractForceGrab>().ForceGrab(interactableObject);
            }
        }
    }

    [BeamRPC]
    void RPC_IO_Dropped (string controllerID, bool local)
    {
        BeamView targetBeamView = NetworkUtilities.FindBeamView(controllerID);
        if (targetBeamView != null)
        {
            // Only Force the Release if I'm not the one who grabbed it
            if (!targetBeamView.IsMine)
            {
                if (debugging)
                    Debug.Log(name + " - Received: Dropped by " + targetBeamView.name, interactableObject);

                // Force Release with Instantiator
                targetBeamView.GetComponentInChildren<InteractForceGrab>().StopForceGrab(interactableObject);

                // Force Release with Controller
                targetBeamView.GetComponentInChildren<VRTK_InteractGrab>().ForceRelease(false);
            }
        }
    }

    [BeamRPC]
    void RPC_IO_Snapped (string ID, bool local)
    {
        if (!beamView.IsMine)
        {
            // Stop last validation sequence
            if (unsnapCoroutine != null)
            {
                StopCoroutine(unsnapCoroutine);
                unsnapCoroutine = null;
            }

            // Get the received drop zone
            networkDropZone = NetworkUtilities.GetObjectFromID(ID).GetComponent<VRTK_SnapDropZone>();
            if (debugging)
                Debug.Log(name + " - Received: Snapped to " + networkDropZone.name, networkDropZone);

            // If I'm snapped: Unsnap from current drop zone
            if (interactableObject.IsInSnapDropZone())
            {
                VRTK_SnapDropZone snapDropZone = interactableObject.GetStoredSnapDropZone();
                if (snapDropZone != null && snapDropZone != networkDropZone)
                {
                    if (snapDropZone is SuperDropZone)
                    {
                        ((SuperDropZone)snapDropZone).ForceUnsnap(interactableObject);
                    }
                    else
                    {
                        snapDropZone.ForceUnsnap();
                    }
                }
            }
            // Snap to received drop zone
            networkDropZone.ForceSnap(gameObject);
        }
    }

    [BeamRPC]
    void RPC_IO_Unsnapped (string ID, bool local)
    {
        if (!beamView.IsMine)
        {
            // Debug
            VRTK_SnapDropZone unsnapDropZone = NetworkUtilities.GetObjectFromID(ID).GetComponent<VRTK_SnapDropZone>();
            if (debugging)
                Debug.Log(name + " - Received: Unsnapped from " + unsnapDropZone.name, interactableObject);

            // If I'm snapped: Unsnap from current drop zone
            if (interactableObject.IsInSnapDropZone())
            {
                VRTK_SnapDropZone snapDropZone = interactableObject.GetStoredSnapDropZone();
                if (snapDropZone != null)
                {
                    if (snapDropZone is SuperDropZone)
                    {
                        ((SuperDropZone)snapDropZone).ForceUnsnap(interactableObject);
                    }
                    else
                    {
                        snapDropZone.ForceUnsnap();
                    }
                }
            }
            // Clear the drop zone
            networkDropZone = null;
        }
    }

    #endregion - Receive RPCs -

    #endregion - Interactable Object Events -

    #region - State Options -

    public virtual void SuspendTracking (Func<bool> ResumeCondition)
    {
        resumeConditions.Add(ResumeCondition);

        if (trackingCoroutine == null)
            trackingCoroutine = StartCoroutine(WaitToResumeTracking(ResumeCondition));
    }

    /// <summary>
    /// Sequence to pause view synchronization until all resume conditions are met.
    /// </summary>
    protected IEnumerator WaitToResumeTracking (Func<bool> ResumeCondition)
    {
        // Debug
        if (debugging)
            Debug.Log(interactableObject.name + " - Pause Tracking", this);

        // Pause Beam View Synchronization
        beamView.Synchronization = ViewSynchronization.Off;

        while (resumeConditions.Count > 0)
        {
            // Clear all true conditions
            resumeConditions.RemoveAll(r => r());

            yield return null;
        }

        // Resume tracking
        // Debug
        if (debugging)
            Debug.Log(interactableObject.name + " - Resume Tracking", this);

        beamView.Synchronization = ViewSynchronization.UnreliableOnChange;
        trackingCoroutine = null;
    }

    protected IEnumerator WaitForSnapConfirmation()
    {
        // Debug
        if (debugging)
            Debug.Log(interactableObject.name + " - Waiting for snap confirmation", this);

        // Start time
        double startTime = BeamNetwork.Time;
        double waited = 0;

        while (waited < confirmSnapWaitTime)
        {
            waited = BeamNetwork.Time - startTime;

            yield return null;
        }

        // Debug
        if (debugging)
            Debug.Log(interactableObject.name + " - Snap not confirmed", this);

        // Unsnap interactableObject [If still snapped]
        VRTK_SnapDropZone snapDropZone = interactableObject.IsInSnapDropZone() ? interactableObject.GetStoredSnapDropZone() : null;
        if (snapDropZone is SuperDropZone)
            ((SuperDropZone)snapDropZone).ForceUnsnap(interactableObject);
        else if (snapDropZone != null)
            snapDropZone.ForceUnsnap();
    }

    #endregion - State Options -
}
