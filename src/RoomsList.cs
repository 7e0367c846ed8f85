/*
 * Shows the launcher's cached rooms as clones of a hidden template item. On enable it builds one
 * item per cached room and subscribes to lobby callbacks. OnRoomListUpdate then refreshes, removes
 * or adds items by room name, and disabling unsubscribes and destroys every clone. Item button
 * presses are forwarded through onButtonPressed, and a feedback message appears when no items
 * exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using BeamNetworking;
using TMPro;
using UnityEngine.UI;

[System.Serializable]
public class RoomInfoUnityEvent : UnityEvent<RoomInfo> { }

public class RoomsList : MonoBehaviour, ILobbyCallbacks
{
	public RoomsListItem demoListItem;
	public List<RoomsListItem> listItems = new List<RoomsListItem>();

	public TextMeshProUGUI feedbackText;

	public RoomInfoUnityEvent onButtonPressed;

	void OnEnable()
	{
		// The template stays inactive and serves only as the source for Instantiate, so it never
		// appears as a room.
		demoListItem.gameObject.SetActive(false);
		CreateAllItems();
        BeamNetwork.AddCallbackTarget(this);
    }

	void OnDisable()
	{
        BeamNetwork.RemoveCallbackTarget(this);
        DestroyAllItems();
	}

	void CreateAllItems()
	{
        foreach (RoomInfo room in GetValues())
		{
			CreateListItem(room);
		}
		UpdateFeedbackText();
	}

    List<RoomInfo> GetValues()
    {
        List<RoomInfo> roomInfos = new List<RoomInfo>();
        foreach (KeyValuePair<string, RoomInfo> kvp in NetworkLauncher.instance.rooms)
        {
            roomInfos.Add(kvp.Value);
        }
        return roomInfos;
    }

	void DestroyAllItems()
	{
		foreach (RoomsListItem item in listItems)
		{
			Destroy(item.gameObject);
		}
		listItems.Clear();
	}

	public void OnRoomListUpdate(List<RoomInfo> roomList)
	{
        foreach (RoomInfo room in roomList)
		{
			// Items are matched by room name. A known name is refreshed in place or removed, and a
			// removal for an unknown name is ignored.
			RoomsListItem existingRoomListItem = listItems.Find(li => li.item.Name == room.Name);
			if (existingRoomListItem != null)
			{
                if (room.RemovedFromList)
				{
					listItems.Remove(existingRoomListItem);
					Destroy(existingRoomListItem.gameObject);
				}
				else
				{
					existingRoomListItem.Initialize(room);
				}
			}
			else
			{
                if (!room.RemovedFromList)
				{
					CreateListItem(room);
				}
			}
		}
		UpdateFeedbackText();
	}

    void CreateListItem(RoomInfo itemValue)
	{
        // Clones go under the template's parent, so they appear in the same layout container.
        RoomsListItem item = Instantiate(demoListItem.gameObject, demoListItem.transform.parent).GetComponent<RoomsListItem>();
		item.gameObject.SetActive(true);
		item.Initialize(itemValue);
		item.onButtonPressed.AddListener(OnButtonPressed);
		listItems.Add(item);
	}

    public void OnButtonPressed(RoomInfo room)
	{
		if (onButtonPressed != null)
		{
			onButtonPressed.Invoke(room);
		}
	}

	void UpdateFeedbackText()
	{
		if (listItems.Count == 0)
		{
			feedbackText.text = "No network sessions found";
		}
		else
		{
			feedbackText.text = string.Empty;
		}
	}
}
