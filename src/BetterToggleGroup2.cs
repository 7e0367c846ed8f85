using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BetterToggleGroup2 : MonoBehaviour
{
	// Allows multiple to be on
	public bool allowSwitchOff;

	// Components
	[System.Serializable]
	public class ToggleGroupEvent : UnityEvent {}

	// Toggles
	public List<Toggle> toggles = new List<Toggle>();
	public List<Toggle> selectOnStart = new List<Toggle>();

	// Stuff
	public ToggleGroupEvent onValueChanged;
	public List<Toggle> selected = new List<Toggle>();
	
	// We register toggles individually, as other components might not be able to do so
	List<Toggle> registered = new List<Toggle>();
	Dictionary<Toggle, UnityAction<bool>> listeners = new Dictionary<Toggle, UnityAction<bool>>();

	public void RegisterToggle(Toggle toggle)
	{
		// Register
		if(SharedMethods.AddListValue(registered, toggle, true))
		{
			UnityAction<bool> listener = b => OnToggle(b, toggle);
			listeners[toggle] = listener;
			toggle.onValueChanged.AddListener(listener);
		}

		// Add to list of all toggles if not there
		SharedMethods.AddListValue(toggles, toggle, true);
	}

	public void UnregisterToggle(Toggle toggle)
	{
		if(registered.Remove(toggle) && listeners.TryGetValue(toggle, out UnityAction<bool> listener))
		{
			toggle.onValueChanged.RemoveListener(listener);
			listeners.Remove(toggle);
		}
	}

	public virtual List<Toggle> GetCurrentSelection()
	{
		List<Toggle> result = new List<Toggle>();
		foreach(Toggle toggle in toggles)
		{
			if(toggle != null && toggle.isOn)
				result.Add(toggle);
		}
		return result;
	}

	public virtual void Select(int toggle)
	{
		if(toggle >= 0 && toggle < toggles.Count)
			Select(toggles[toggle]);
	}

	// Adds to selection
	public virtual void Select(Toggle toggle)
	{
		// If the toggle is null or doesn't exist within the toggles, stop
		if(toggle == null || !toggles.Contains(toggle))
			return;
		
		// Select it true
		if(!selected.Contains(toggle))
		{
			// Select the toggle
			selected.Add(toggle);
			
			// Set its toggle value to true,
			if(!toggle.isOn)
				toggle.isOn = true;

			// If allow multiple is false, then we want to disable all of the other toggles
			if(!allowSwitchOff)
			{
				// And disable it from future selections
				toggle.interactable = false;

				foreach(Toggle t in new List<Toggle>(selected))
				{
					if(t != toggle)
						Deselect(t);
				}
			}

			if(onValueChanged != null)
				onValueChanged.Invoke();
		}
	}

	public virtual void Deselect(Toggle toggle)
	{
		// If the toggle is null or doesn't exist within the toggles, stop
		if(toggle == null || !toggles.Contains(toggle))
			return;
		
		if(selected.Contains(toggle))
		{
			// Deselect it from the list
			selected.Remove(toggle);
			
			// Set its toggle value to false,
			if(toggle.isOn)
				toggle.isOn = false;
			
			if(!allowSwitchOff)
				toggle.interactable = true;
			else
			{
				if(onValueChanged != null)
				onValueChanged.Invoke();
			}
		}
	}

	void RegisterAll(bool register)
	{
		foreach(Toggle toggle in toggles)
		{
			if(toggle != null)
			{
				if(register)
					RegisterToggle(toggle);
				else
					UnregisterToggle(toggle);
			}
		}
	}
	
	protected virtual void OnToggle(bool value, Toggle toggle)
	{
		if(value)
		{
			if(!selected.Contains(toggle))
				Select(toggle);
		}
		else
		{
			if(selected.Contains(toggle))
				Deselect(toggle);
		}
	}

	protected virtual void Start()
	{
		if(selectOnStart != null && selectOnStart.Count > 0)
		{
			if(allowSwitchOff)
			{
				foreach(Toggle toggle in selectOnStart)
					Select(toggle);
			}
			else
				Select(selectOnStart[0]);
		}
		else
			Select(0);
	}

	protected virtual void OnEnable()
	{
		RegisterAll(true);
	}

	protected virtual void OnDisable()
	{
		RegisterAll(false);
	}
}
