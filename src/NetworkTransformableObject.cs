/*
 * Networks a grabbable TransformableObject. A grab or drop by a controller owned by this client is
 * passed to the base logic and then sent to the other clients. The receivers force the matching
 * remote controller to select or unselect the object. When a local grab needs ownership from
 * another player, view synchronisation is switched off by a coroutine. That coroutine checks a
 * list of resume conditions each frame and turns synchronisation back on once every condition has
 * held. The coroutine and its condition list persist across disable and enable, so a pause
 * interrupted by disabling resumes waiting when the object is enabled again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BeamNetworking;
using VRTK;

public class NetworkTransformableObject : TransformableObject, IOnBeamViewOwnerChange, IBeamViewCallback, IBeamOwnershipCallbacks
{
    public bool debugging = false;

    protected int pauses = 0;
    /// <summary>
    /// Non-null only while WaitToResumeTracking is running, which is how SuspendTracking avoids
    /// starting a second coroutine.
    /// </summary>
    protected Coroutine trackingCoroutine;
    /// <summary>
    /// Pending resume conditions; synchronisation stays off until this list is empty.
    /// </summary>
    protected List<System.Func<bool>> resumeConditions = new List<System.Func<bool>>();
    protected BeamView beamView;

    protected override void Awake()
    {
        base.Awake();

        // Keeps a view assigned by a subclass or earlier code and only falls back to a BeamView on
        // the same GameObject.
        if (beamView == null)
        {
            beamView = GetComponent<BeamView>();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        beamView.AddCallbackTarget(this);
        BeamNetwork.AddCallbackTarget(this);

        // If tracking was suspended while disabled: Wait again to resume it
        if (resumeConditions.Count > 0)
            trackingCoroutine = StartCoroutine(WaitToResumeTracking(resumeConditions[0]));
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Stop waiting to resume tracking [OnEnable waits again]
        if (trackingCoroutine != null)
        {
            // Stopped explicitly and nulled so OnEnable and SuspendTracking see that no coroutine
            // is running.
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
            if (debugging) { Debug.Log(interactableObject.name + " - Ownership Requested", this); }
        }
    }

    public void OnOwnershipTransfered(BeamView targetView, Player previousOwner)
    {

    }

    public void OnOwnerChange(Player newOwner, Player previousOwner)
    {
        if (debugging) { Debug.Log(name + " - Ownership Changed", this); }
    }

    protected override void PrimaryControllerSelect(GameObject currentSelectingGameObject)
    {
        BeamView grabbingView = NetworkUtilities.GetBeamView(currentSelectingGameObject);
        // Only the client owning the grabbing controller runs the grab; remote clients get it
        // through RPC_IO_Grabbed.
        if (grabbingView.IsMine)
        {
            base.PrimaryControllerSelect(currentSelectingGameObject);

            if (beamView.IsMine == false)
            {
                // The resume condition is registered before the transfer request, so
                // synchronisation is already off when the request goes out. It turns back on only
                // once this client reports ownership.
                SuspendTracking(() => { return beamView.IsMine; });

                beamView.TransferOwnership(BeamNetwork.LocalPlayer);
            }

            SendActionRPC("Grabbed", grabbingView.ViewID.ToString(), true);
        }
    }

    public override void SetSelectedColor()
    {
        // Takes the "tshirtColor" of whoever owns the first transforming controller's view and
        // keeps the existing alpha. For example, an alpha of 0.5 stays 0.5 while the RGB changes.
        // This needs at least one entry in transformingControllers.
        Color col = SharedMethods.ToColor((float[])NetworkUtilities.GetBeamView(transformingControllers[0]).Owner.CustomProperties["tshirtColor"]);
        col.a = selectedColor.a;
        selectedColor = col;

        base.SetSelectedColor();
    }

    public override void Unselected(InteractTransform previousSelectingObject)
    {
        // The base unselect always runs; the network message is added only when a previous
        // selector is known and is owned by this client.
        base.Unselected(previousSelectingObject);

        if (previousSelectingObject == null) return;

        BeamView grabbingView = NetworkUtilities.GetBeamView(previousSelectingObject.gameObject);
        if (grabbingView.IsMine)
        {
            SendActionRPC("Dropped", grabbingView.ViewID.ToString(), true);
        }
    }

    protected virtual void SendActionRPC(string action, string ID, bool local)					// Send all of this to others so they see it
	{
		// The action names the target RPC: "Grabbed" becomes "RPC_IO_Grabbed", and "Dropped"
		// becomes "RPC_IO_Dropped".
		string method_name = "RPC_IO_" + action;

		if (debugging) { Debug.Log(name + " - Sending " + method_name + " ID: " + ID, interactableObject); }

		beamView.RPC(method_name, RpcTarget.Others, new object[]{ID, local});
	}

	[BeamRPC]
	private void RPC_IO_Grabbed(string controllerID, bool local)
	{
		BeamView grabbingView = NetworkUtilities.FindBeamView(controllerID);

		if (grabbingView != null)
        {
			// A receiver that owns the grabbing controller skips it, because the grab already
			// happened there locally.
			if (grabbingView.IsMine == false)
			{
				if (debugging) { Debug.Log(name + " - Received: Grabbed by " + grabbingView.name, interactableObject); }

				InteractTransform interactTransform = grabbingView.GetComponentInChildren<InteractTransform>();

				// Forcing the remote controller to select the object makes it appear held by that
				// player on this client.
				interactTransform.ForceSelect(interactableObject.gameObject);
			}
        }
	}

	[BeamRPC]
	private void RPC_IO_Dropped(string controllerID, bool local)
	{
		BeamView grabbingView = NetworkUtilities.FindBeamView(controllerID);

		if (grabbingView != null)
        {
			if (grabbingView.IsMine == false)
			{
				if (debugging) { Debug.Log(name + " - Received: Dropped by " + grabbingView.name, interactableObject); }

				InteractTransform interactTransform = grabbingView.GetComponentInChildren<InteractTransform>();

				interactTransform.ForceUnselect();
			}
        }
	}

	public virtual void SuspendTracking(System.Func<bool> ResumeCondition)							// Suspend Tracking Component
	{
		// Each call adds a condition even while a pause is already running; the running coroutine
		// then waits for the new one too.
		resumeConditions.Add(ResumeCondition);
		if (trackingCoroutine == null)
		{
			trackingCoroutine = StartCoroutine(WaitToResumeTracking(ResumeCondition));
		}
	}

	protected IEnumerator WaitToResumeTracking(System.Func<bool> ResumeCondition)					// Turns off synchronization until all resume conditions are met.
	{
		// Starting
		if (debugging) { Debug.Log(interactableObject.name + " - Pause Tracking", this); }
		// Synchronisation is off for the whole wait, so this view sends no updates while ownership
		// is changing.
		beamView.Synchronization = ViewSynchronization.Off;

		// Specific logic
		while (resumeConditions.Count > 0)
		{
			// Each frame, every condition is evaluated and those returning true are removed. For
			// example, with conditions A and B, A may clear on one frame and B several frames
			// later. The loop ends on the first check that finds the list empty.
			resumeConditions.RemoveAll(r => { return r(); });
			yield return null;
		}

		// Ending
		if (debugging) { Debug.Log(interactableObject.name + " - Resume Tracking", this); }
		// Restores the synchronisation mode and clears the handle, so a later SuspendTracking
		// starts a new coroutine.
		beamView.Synchronization = ViewSynchronization.UnreliableOnChange;
		trackingCoroutine = null;
	}
}
