/*
 * Shows or hides a VRTK pointer from a key press or from code, first making sure the pointer and
 * its renderer found among the children are enabled. Start and every OnEnable both reapply
 * activateOnStart, so re-enabling the object resets the pointer to that state.
 */
using UnityEngine;
using VRTK;

public class TogglePointer : MonoBehaviour
{
	public bool activateOnStart = true;
	public KeyCode toggleButton;

	[SerializeField]
	private VRTK_Pointer pointer;
	[SerializeField]
	private VRTK_BasePointerRenderer pointerRenderer;
	[SerializeField]
	protected bool active;

	public VRTK_Pointer Pointer
	{
		get
		{
			// A VRTK_Pointer must exist among the children, inactive ones included; the search
			// runs only while the field is still unset.
			if (pointer == null)
			{
				pointer = gameObject.GetComponentInChildren<VRTK_Pointer>(true);
			}
			// Before enabling it, the pointer is taken off the SDK manager's list of behaviours
			// toggled on a loaded setup change, so a later setup change does not switch it back.
			if (!pointer.enabled)
			{
				VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(pointer);
				pointer.enabled = true;
			}
			return pointer;
		}
	}

	public VRTK_BasePointerRenderer PointerRenderer
	{
		get
		{
			if (pointerRenderer == null)
			{
				pointerRenderer = gameObject.GetComponentInChildren<VRTK_BasePointerRenderer>(true);
			}
			if (!pointerRenderer.enabled)
			{
				VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(pointerRenderer);
				pointerRenderer.enabled = true;
			}
			return pointerRenderer;
		}
	}

	protected virtual void Start()
	{
		Toggle(activateOnStart);
	}

	protected virtual void OnEnable()
	{
		Toggle(activateOnStart);
	}

	public virtual void Toggle(bool state)
	{
		Pointer.enabled = true;
		PointerRenderer.enabled = true;
		active = state;
		Pointer.Toggle(state);
	}

	protected virtual void Update()
	{
		if (Input.GetKeyDown(toggleButton))
		{
			// active holds the last requested state, so each press of toggleButton flips it.
			Toggle(!active);
		}
	}
}
