using System.Collections.Generic;
using UnityEngine;

public class TransformToolsEventArgs
{
}

public delegate void TransformToolsEventHandler(object sender, TransformToolsEventArgs e);
public delegate void TransformToolUndoRedoCommandEventHandler(TransformToolUndoRedoCommand command);

public abstract class TransformTool_Base : MonoBehaviour
{
	public Transform transformable;
	public List<TransformTools_Handles_Base> handles = new List<TransformTools_Handles_Base>();
	public TransformTools_Handles_Base grabbedHandle;

	protected TransformData initial;

	public bool IsActive
	{
		get
		{
			return gameObject.activeSelf;
		}
	}

	public event TransformToolsEventHandler ObjectStartMoving;
	public event TransformToolsEventHandler ObjectStopMoving;

	public event TransformToolUndoRedoCommandEventHandler CommandExecuted;

	protected virtual void Awake()
	{
		foreach (TransformTools_Handles_Base handle in handles)
		{
			handle.HandleGrabbed += OnHandleGrabbed;
			handle.HandleUngrabbed += OnHandleUngrabbed;
		}
	}

	protected virtual void OnDestroy()
	{
		//Unsubscribe from all methods, just in case
		foreach (TransformTools_Handles_Base handle in handles)
		{
			handle.HandleGrabbed -= OnHandleGrabbed;
			handle.HandleUngrabbed -= OnHandleUngrabbed;
		}
	}

	public virtual void Initialize(Transform transformable)
	{
		this.transformable = transformable;
		//1. Set all handles to the given transformable object's transform
		foreach (TransformTools_Handles_Base handle in handles)
			handle.transformable = transformable;
	}

	public virtual void Activate()
	{
		//GameObject object and children active, enable grab ability
		//Call once at first activate/initialize
		gameObject.SetActive(true);
		
		//Make handles grabbable
		foreach (TransformTools_Handles_Base h in handles)
		{
			h.SetHandleGrabbable(true);
		}
	}

	public virtual void Deactivate()//1
	{
		//if deactivation forced due to selection changed, no need to record changes
		//better off creating another method for force deactivations
		if (grabbedHandle != null)
			grabbedHandle.interactable.ForceStopInteracting();
		gameObject.SetActive(false);
	}

	protected virtual void OnHandleGrabbed(object sender, TransformToolsEventArgs e)
	{
		//Set grabbed handle
		TransformTools_Handles_Base h = sender as TransformTools_Handles_Base;
		if (h != null)
		{
			grabbedHandle = h;

			//Unparent the grabbed handle, parenting it to the transformable object's parent, 
			//in case the hierarchy changes (happens with standalone scaling tool)
			h.transform.parent = transformable.parent;

			//Record the initial transform of the transformable object (grabbed object)
			initial = new TransformData(transformable);

			//Disable all other handles
			foreach (TransformTools_Handles_Base handle in handles)
				if (handle != h)
					handle.SetHandleGrabbable(false);

			OnObjectStartMoving(e);
		}
	}

	protected virtual void OnHandleUngrabbed(object sender, TransformToolsEventArgs e)
	{
		//Set grabbed handle
		TransformTools_Handles_Base h = sender as TransformTools_Handles_Base;
		if (h != null && h == grabbedHandle)
		{
			OnObjectStopMoving(e);

			OnCommandExecuted(SetCommand());

			//reset grabbed handle
			grabbedHandle.transform.parent = transform;
			grabbedHandle = null;
			initial = null;

			//Enable all other handles
			foreach (TransformTools_Handles_Base handle in handles)
				handle.SetHandleGrabbable(true);
		}
	}

	//Update:
	//Maintain same size in view for scale tool - that's why it follows the player still. Also for dynamic size. All handle/tool gets bigger in size, based on the distance the player has from it. The further, the bigger.
	protected virtual void Update()
	{
		//Determine whether this tool is actually moving the transformable, 
		//or still attached to the transformable as a non-moving handle
		//Angular velocity cannot be used, no rigidbody attached to the hands to initiate physics calculations
		if (grabbedHandle == null)
		{
			UpdateHandlesScale();
		}
		//If there was a grab then there is a grabbed handle, and we can use it to move the object
		else
		{
			UpdateMoveObjectTransform();
		}
		FollowObject();
	}

	protected virtual void UpdateHandlesScale()
	{
		transform.SetGlobalScale(Vector3.one * VRTKUtilities.DistanceToHeadset(transform));
	}

	protected virtual void UpdateMoveObjectTransform()
	{
		//Get transform delta from handle (applies for all)
		TransformData delta = grabbedHandle.GetDelta();
		//Apply the transform delta to the transformable object
		(initial + delta).ApplyTo(transformable);
	}

	protected virtual void FollowObject()
	{
		transform.CopyGlobalTransform(transformable);
	}

	protected virtual void OnObjectStartMoving(TransformToolsEventArgs e)
	{
		if (ObjectStartMoving != null)
			ObjectStartMoving(this, e);
	}

	protected virtual void OnObjectStopMoving(TransformToolsEventArgs e)
	{
		if (ObjectStopMoving != null)
			ObjectStopMoving(this, e);
	}

	protected virtual void OnCommandExecuted(TransformToolUndoRedoCommand command)
	{
		if (CommandExecuted != null)
			CommandExecuted(command);
	}

	protected virtual TransformToolUndoRedoCommand SetCommand()
	{
		//Create transform tool command from this script
		return new TransformToolUndoRedoCommand(this, transformable, new TransformData(transformable.transform) - initial);
	}
}

/*
	Notes:
	1 - For certain cases during force deactivation, the following code executes much to late on certain code. A more correct approach would be to 
	check objects that have been deactivated, having had a script deactivate itself through the OnDisable event. So in a way, communicate OnDisable event
	to the TransformTool_Base script,
	
	OR, check before executing the code if the gameObject is active. False positives could occur though. The first approach is better.
*/
