using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// A ToggleGroup extension that works better, has events, and doesn't have any constraints.
// Has a few small things from the original.
[RequireComponent(typeof(ToggleGroup))]
public class BetterToggleGroup : MonoBehaviour
{
#region Components
	[System.Serializable]
	public class ToggleGroupEvent : UnityEvent {}
#endregion
#region Editor
	// I changed selectOnStart to be one element because it's needed more!!! Majestic...!
	public int selectOnStart = -1;
	public Toggle[] toggles = null;
#endregion
#region Public Vars
	public ToggleGroupEvent onValueChanged;
#endregion
#region Private Vars
	// I'm using a toggle group to auto handle the weirdos of non unity selection toggle-ism
	private ToggleGroup toggleGroup;
	private bool interactable = true;
	private Dictionary<Toggle, UnityAction<bool>> listeners = new Dictionary<Toggle, UnityAction<bool>>();
#endregion

	public bool Interactable
	{
		get => interactable;
		set
		{
			foreach(Toggle toggle in toggles)
				toggle.interactable = value;
			interactable = value;
		}
	}

	// If allow switch off = false, then for now there will be no way to get the toggle that is now on
	public virtual int GetCurrentSelection()
	{
		if(toggles != null && toggleGroup != null && !toggleGroup.allowSwitchOff)
		{
			foreach(Toggle toggle in toggles)
			{
				// WHATT THE FUCK UNITY WHY WOULD YOU FETCH A DESTROYED OBJECT
				if(toggle != null && toggle.isOn)
				{
					return System.Array.IndexOf(toggles, toggle);	// This fucking sucks why the fuck do you have to do this
				}
			}
		}

		return -1;
	}

	// Toggle number. Yeah you should know how to start at 0 but inside if this func I changed it to not going to the default
	public virtual void Select(int toggle, bool forceEvent = false)
	{
		// Toggle 0 the fucking idiot of a default case,,,,
		if(toggle > 0 && toggle < toggles.Length)
			Select(toggles[toggle], forceEvent);
	}

	public virtual void Select(Toggle toggle, bool forceEvent = false)
	{
		bool changed = !toggle.isOn || forceEvent;
		toggle.isOn = true;
		if(changed)
			onValueChanged.Invoke();
	}

	public virtual Toggle[] GetActiveToggles()
	{
		List<Toggle> active = new List<Toggle>();
		foreach(Toggle toggle in toggles)
		{
			if(toggle != null && toggle.isOn)
				active.Add(toggle);
		}

		return active.ToArray();
	}

	// Original toggle group comp
	public virtual void Awake()
	{
		toggleGroup = GetComponent<ToggleGroup>();
	}
	
	protected virtual void OnEnable()
	{
		if(toggles != null)
		{
			foreach(Toggle toggle in toggles)
			{
				if(toggle != null)
				{
					// Register to the specified toggle group
					if(toggle.group == null || toggle.group == toggleGroup)
						toggle.group = toggleGroup;
					
					// Don't CHANGE THIS TO AN EVENT BECAUSE IT DOESNT WORK
					UnityAction<bool> listener = b => OnToggle(b, toggle);
					listeners[toggle] = listener;
					toggle.onValueChanged.AddListener(listener);
				}
			}
		}

		// Select the toggle specified, only when switch off is false
		Select(selectOnStart, true);
	}

	protected virtual void OnDisable()	// Unegister
	{
		if(toggles != null)
		{
			foreach(Toggle toggle in toggles)
			{
				if(toggle != null)
				{
					// Don't CHANGE THIS TO AN EVENT BECAUSE IT DOESNT WORK
					if(listeners.TryGetValue(toggle, out UnityAction<bool> listener))
					{
						toggle.onValueChanged.RemoveListener(listener);
						listeners.Remove(toggle);
					}
				}
			}
		}
	}

	protected virtual void OnToggle(bool value, Toggle toggle)
	{
		if(value)
			Select(toggle, true);
	}
}
