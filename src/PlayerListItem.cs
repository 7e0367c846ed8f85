/*
 * One row of the player list. It shows a player's id and shirt color, marks the master client, and
 * offers promote and kick buttons to the master. Values are read from the player's custom
 * properties on Initialize and refreshed from each property change for that player. Button
 * visibility is recomputed when the status changes and when the master client switches.
 */
using System.Collections;
using BeamNetworking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class PlayerListItem : MonoBehaviourBeamCallbacks
{
    public Player player;

    public ProceduralImage colorIndicator;
    public TextMeshProUGUI text;
    public GameObject leaderIndicator;

    public Button promoteButton;
    public Button kickButton;

    private string userID;
    private Color tshirtColor;
    private RelayNetworkPlayerStatus status;

    public void Initialize(Player player)
    {
        this.player = player;
        GetUserInfo(player.CustomProperties);
        UpdateButtons();
    }

    public override void OnPlayerPropertiesUpdate(Player targetPlayer, System.Collections.Hashtable changedProps)
    {
        if (targetPlayer == player)
        {
            // Only the changed keys are passed in, so GetUserInfo updates just the fields present
            // in them.
            GetUserInfo(changedProps);
        }
    }

    protected virtual void GetUserInfo(System.Collections.Hashtable props)
    {
        if (props.ContainsKey(RelayNetworkPlayer.userIDKey))
        {
            userID = ((string) props[RelayNetworkPlayer.userIDKey]);
            text.text = userID;
        }

        if (props.ContainsKey(RelayNetworkPlayer.tshirtColorKey))
        {
            // The shirt color is stored as a float array and turned into a Color by ToColor.
            tshirtColor = ((float[])props[RelayNetworkPlayer.tshirtColorKey]).ToColor();
            colorIndicator.color = tshirtColor;
        }

        if (props.ContainsKey(RelayNetworkPlayer.playerStatusKey))
        {
            // The key is checked in props, but the value is read from the player's full custom
            // property table.
            status = (RelayNetworkPlayerStatus)player.CustomProperties[RelayNetworkPlayer.playerStatusKey];
            if (status == RelayNetworkPlayerStatus.Active)
            {
                // An Active player gets no border; any other status gets a border 2 wide.
                colorIndicator.BorderWidth = 0;
            }
            else
            {
                colorIndicator.BorderWidth = 2;
            }

            UpdateButtons();
        }
    }

    public override void OnMasterClientSwitched(Player newMasterClient)
    {
        base.OnMasterClientSwitched(newMasterClient);
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        leaderIndicator.SetActive(BeamNetwork.MasterClient == player);
        // Promote appears only for the master client, only on other players' rows, and only if
        // that player is Active. Kick appears for the master client on every row except its own.
        promoteButton.gameObject.SetActive(BeamNetwork.IsMasterClient && player != BeamNetwork.LocalPlayer &&
                                           status == RelayNetworkPlayerStatus.Active);
        kickButton.gameObject.SetActive(BeamNetwork.IsMasterClient && !(player == BeamNetwork.LocalPlayer));
    }

    public void OnKickButtonPressed()
    {
        BeamNetwork.CloseConnection(player);
    }

    public void OnPromoteButtonPressed()
    {
        Debug.Log("OnPromoteButtonPressed - " + player.NickName);
        BeamNetwork.SetMasterClient(this.player);
    }
}
