/*
 * Mirrors focus on a FocusableObject across the network. When a controller owned by this client
 * focuses the object, this client takes ownership of the object's BeamView if needed. It then
 * sends the controller's view ID to the other clients. Each receiver finds that controller's view
 * and forces its InteractTransform to select, or later unselect, the object, so remote players see
 * the same focus. Event handlers are attached in OnEnable and detached in OnDisable, so they are
 * subscribed only while the component is enabled.
 */
using UnityEngine;
using BeamNetworking;
using VRTK;

public class FocusableObjectView : MonoBehaviourBeam, IOnBeamViewOwnerChange, IBeamViewCallback, IBeamOwnershipCallbacks
{
	[HideInInspector]
	public FocusableObject focusableObject;
	public bool debugging = false;

	public virtual void Awake()
	{
		// Keeps a value assigned in the inspector and only falls back to a FocusableObject on the
		// same GameObject.
		if (focusableObject == null)
		{
			focusableObject = GetComponent<FocusableObject>();
		}
	}

	public virtual void OnEnable()
	{
		beamView.AddCallbackTarget(this);
		BeamNetwork.AddCallbackTarget(this);

		// The ownership option is set here, before Listen attaches the handlers, so it is already
		// in place when ObjectFocused calls TransferOwnership.
		beamView.OwnershipTransfer = OwnershipOption.Takeover;
		Listen(true);
	}

	public virtual void OnDisable()
	{
		// Handlers are detached before the callback targets are removed, mirroring OnEnable in
		// reverse; the paired += and -= keep a re-enabled component from receiving each event
		// twice.
		Listen(false);
		beamView.RemoveCallbackTarget(this);
		BeamNetwork.RemoveCallbackTarget(this);
	}

	public void OnOwnershipRequest(BeamView targetView, Player requestingPlayer)
	{
		if (targetView == beamView && requestingPlayer != null)
		{
			if (debugging) { Debug.Log(focusableObject.name + " - Ownership Requested", this); }
		}
	}

	public void OnOwnershipTransfered(BeamView targetView, Player previousOwner)
	{

	}

	public void OnOwnerChange(Player newOwner, Player previousOwner)
	{
		if (debugging) { Debug.Log(name + " - Ownership Changed", this); }
	}

	protected virtual void Listen(bool listen)											// Every action triggers function
	{
		// With no FocusableObject found, nothing is subscribed and this component stays silent.
		if (focusableObject != null)
		{
			if (listen)
			{
				focusableObject.FocusableObjectFocused += ObjectFocused;
				focusableObject.FocusableObjectUnfocused += ObjectUnfocused;
			}
			else
			{
				focusableObject.FocusableObjectFocused -= ObjectFocused;
				focusableObject.FocusableObjectUnfocused -= ObjectUnfocused;
			}
		}
	}

	protected virtual void ObjectFocused(object sender, FocusableObjectEventArgs e)
	{
		BeamView focusingView = NetworkUtilities.GetBeamView(e.interactingObject);
        // Only the client that owns the focusing controller acts; other clients learn of the focus
        // through the RPC instead of their own event.
        if (focusingView.IsMine)
        {
            if (!beamView.IsMine)
            {
                beamView.TransferOwnership(BeamNetwork.LocalPlayer);
            }

            // The ownership transfer is requested first and the RPC is sent straight after,
            // without waiting for the transfer to complete.
            SendActionRPC("Focused", focusingView.ViewID.ToString(), true);
        }
    }

    protected virtual void ObjectUnfocused(object sender, FocusableObjectEventArgs e)
    {
        BeamView focusingView = NetworkUtilities.GetBeamView(e.interactingObject);
        if (focusingView.IsMine)
        {
			SendActionRPC("Unfocused", focusingView.ViewID.ToString(), true);
        }
    }

	protected virtual void SendActionRPC(string action, string ID, bool local)					// Send all of this to others so they see it
	{
		// The action must match a BeamRPC method suffix: "Focused" becomes "RPC_IO_Focused", and
		// "Unfocused" becomes "RPC_IO_Unfocused".
		string method_name = "RPC_IO_" + action;

		if (debugging) { Debug.Log(name + " - Sending " + method_name + " ID: " + ID, focusableObject); }

		// Sent to Others only, because the sender's own focus already happened locally through the
		// FocusableObject event.
		beamView.RPC(method_name, RpcTarget.Others, new object[] { ID, local });
	}

	[BeamRPC]
	private void RPC_IO_Focused(string controllerID, bool local)
	{
		BeamView interactingView = NetworkUtilities.FindBeamView(controllerID);

		// An ID that resolves to no view, for example a controller that has since left, is
		// ignored.
		if (interactingView != null)
        {
			// A receiver that owns the named controller does nothing, because that controller
			// already did the focusing itself.
			if (interactingView.IsMine == false)
			{
				if (debugging) { Debug.Log(name + " - Received: Focused by " + interactingView.name, focusableObject); }

				InteractTransform interactTransform = interactingView.GetComponentInChildren<InteractTransform>();

				// Forcing the remote controller's InteractTransform to select the object
				// reproduces the focus on this client.
				interactTransform.ForceSelect(focusableObject.gameObject);
			}
        }
	}

	[BeamRPC]
	private void RPC_IO_Unfocused(string controllerID, bool local)
	{
		BeamView interactingView = NetworkUtilities.FindBeamView(controllerID);

		if (interactingView != null)
        {
			if (interactingView.IsMine == false)
			{
				if (debugging) { Debug.Log(name + " - Received: Unfocused by " + interactingView.name, focusableObject); }

				InteractTransform interactTransform = interactingView.GetComponentInChildren<InteractTransform>();

				// ForceUnselect takes no target, so it clears whatever the remote controller's
				// InteractTransform currently holds.
				interactTransform.ForceUnselect();
			}
        }
	}
}
