/*
 * Flips a serialized bool on each Toggle call and broadcasts the new value through onValueChange.
 */
using UnityEngine;
using UnityEngine.Events;

// A button that toggles a bool
public class ToggleTrigger : MonoBehaviour
{
#region Components
	[System.Serializable]
	public class ToggleTriggerEvent : UnityEvent<bool> {}
#endregion
#region Editor Exposed
	/// <summary>
	/// Starting state; the first Toggle call sends its inverse.
	/// </summary>
	[SerializeField]
	private bool value = false;
#endregion
#region Broadcasting Events
	public ToggleTriggerEvent onValueChange;
#endregion

	public virtual void Toggle()
	{
		value = !value;
		onValueChange.Invoke(value);
	}
}
