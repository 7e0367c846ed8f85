/*
 * Holds one room's RoomInfo, shows the room's name, and re-raises its button press with that
 * RoomInfo attached.
 */
using UnityEngine;
using UnityEngine.Events;
using BeamNetworking;
using TMPro;

public class RoomsListItem : MonoBehaviour
{
	public RoomInfo item;
	public TextMeshProUGUI nameText;
	
	public RoomInfoUnityEvent onButtonPressed;

	public void Initialize(RoomInfo item)
	{
		this.item = item;
		nameText.text = item.Name;
	}

	public void OnButtonPressed()
	{
		if (onButtonPressed != null)
		{
			onButtonPressed.Invoke(item);
		}
	}
}
