/*
 * Keeps one row per player in the room. Rows are built from BeamNetwork.PlayerList on enable,
 * added and removed by the join and leave callbacks, and all destroyed on disable. GetItem matches
 * a row to its player by reference.
 */
using BeamNetworking;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PlayerList : MonoBehaviourBeamCallbacks
{
    public List<PlayerListItem> playerListItems = new List<PlayerListItem>();
    public TextMeshProUGUI session;
    public PlayerListItem demoPlayerListItem;

    public override void OnEnable()
    {
        base.OnEnable();
        // Reads the current room's name, so the list expects to be inside a room when it is
        // enabled.
        session.text = BeamNetwork.CurrentRoom.Name;
        CreateItems();
    }

    public override void OnDisable()
    {
        base.OnDisable();
        DestroyItems();
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        base.OnPlayerEnteredRoom(newPlayer);
        CreateItem(newPlayer);
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        base.OnPlayerLeftRoom(otherPlayer);
        DestroyItem(otherPlayer);
    }

    private PlayerListItem GetItem(Player player)
    {
        return playerListItems.Find(delegate (PlayerListItem p) { return p.player == player; });
    }

    private void CreateItem(Player player)
    {
        // Skips players who already have a row, so each player gets at most one.
        if (GetItem(player) != null)
            return;

        PlayerListItem item = Instantiate(demoPlayerListItem.gameObject, demoPlayerListItem.transform.parent).GetComponent<PlayerListItem>();
        item.gameObject.SetActive(true);
        item.Initialize(player);
        playerListItems.Add(item);
    }

    private void CreateItems()
    {
        foreach (Player p in BeamNetwork.PlayerList)
            CreateItem(p);
    }

    private void DestroyItem(Player player)
    {
        var item = GetItem(player);
        if (item != null)
            DestroyItem(item);
    }

    private void DestroyItem(PlayerListItem item)
    {
        if (item != null)
        {
            playerListItems.Remove(item);
            Destroy(item.gameObject);
        }
    }

    private void DestroyItems()
    {
        // Iterates over a copy because DestroyItem removes each row from playerListItems, which
        // would break enumeration of the original list.
        foreach (PlayerListItem item in new List<PlayerListItem>(playerListItems))
            DestroyItem(item);
        playerListItems.Clear();
    }
}
