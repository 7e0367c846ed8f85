/*
 * Drives one networked player's avatar from that player's custom properties. The owning client
 * publishes its T-shirt color and an inactive status at start. It then marks itself active when a
 * workspace project loads and inactive when the project changes. Every client, including the
 * owner, reads the owner's properties at start and on each update. These set the nameplate text,
 * T-shirt color, opacity and the master-client indicator.
 */
using BeamNetworking;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VRTK;

public class RelayNetworkPlayer : MonoBehaviourBeamCallbacks {

    public static string userIDKey = "userID";

    public string userID;

    public static string tshirtColorKey = "tshirtColor";

    public Color tshirtColor;

    public static string playerStatusKey = "playerStatus";

    public NetworkVRTKAvatar avatar;

    public GameObject nameplate;
    public TextMeshProUGUI nameplateText;
    public GameObject masterIndicator;
    public GameObject tshirt;

    public RelayNetworkPlayerStatus playerStatus;

    protected virtual void Start()
    {
        if(beamView.IsMine)
        {
            SetTShirtColor();
            SetPlayerStatus(RelayNetworkPlayerStatus.Innactive);
            RelayWorkspaceUIManager.instance.NetworkProjectChanged += OnNetworkProjectChanged;
            RelayWorkspaceUIManager.instance.NetworkProjectLoaded += (p)=>{OnNetworkProjectLoaded();};
            // Only the local copy hides its own nameplate; remote copies of this player keep
            // theirs visible.
            nameplate.gameObject.SetActive(false);
        }
        GetUserInfo(beamView.Owner.CustomProperties);
        masterIndicator.SetActive(BeamNetwork.MasterClient == beamView.Owner);
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    protected virtual void OnNetworkProjectChanged()
    {
        SetPlayerStatus(RelayNetworkPlayerStatus.Innactive);
    }

    protected virtual void OnNetworkProjectLoaded()
    {
        SetPlayerStatus(RelayNetworkPlayerStatus.Active);
    }

    public virtual void SetTShirtColor()
    {
        // HSV palette color
        Color color = Color.HSVToRGB(((BeamNetwork.LocalPlayer.ActorNumber-1) * 0.15f) % 1.0f, 1.0f, 1.0f);
		Hashtable customProperties = new Hashtable();
		// Stored as a float array, which GetUserInfo casts back with (float[]) before converting
		// it to a Color.
		customProperties.Add(RelayNetworkPlayer.tshirtColorKey, color.ToFA());
		BeamNetwork.LocalPlayer.SetCustomProperties(customProperties);
    }

    public virtual void SetPlayerStatus(RelayNetworkPlayerStatus playerStatus)
    {
        Hashtable customProperties = new Hashtable();
        customProperties.Add(RelayNetworkPlayer.playerStatusKey, (int)playerStatus);
        BeamNetwork.LocalPlayer.SetCustomProperties(customProperties);
    }

    public override void OnPlayerPropertiesUpdate(BeamNetworking.Player targetPlayer, Hashtable changedProps)
    {
        // Property updates arrive for every player, so only those belonging to this avatar's owner
        // are applied.
        if(targetPlayer == beamView.Owner)
        {
            GetUserInfo(changedProps);
        }
    }

    /// <summary>
    /// Handles both full and partial property tables, applying each key only when present. An
    /// update carrying just the status therefore leaves the name and color untouched.
    /// </summary>
    protected virtual void GetUserInfo(Hashtable props)
    {
        if (props.ContainsKey(RelayNetworkPlayer.userIDKey))
        {
            userID = (string)props[RelayNetworkPlayer.userIDKey];
            nameplateText.text = userID;
        }

        if(props.ContainsKey(RelayNetworkPlayer.tshirtColorKey))
        {
            tshirtColor = ((float[])(props[RelayNetworkPlayer.tshirtColorKey])).ToColor();
            ColorSetter.SetColorRecursive(tshirt, tshirtColor);
        }

        if (props.ContainsKey(RelayNetworkPlayer.playerStatusKey))
        {
            playerStatus = (RelayNetworkPlayerStatus)props[RelayNetworkPlayer.playerStatusKey];
            if (playerStatus == RelayNetworkPlayerStatus.Active)
            {
                // Active players are drawn opaque at full alpha; any other status renders them at
                // half transparency.
                gameObject.TransparentToOpaque();
                gameObject.SetAlphaRecursive(1.0f);
            }
            else
            {
                gameObject.OpaqueToTransparent();
                gameObject.SetAlphaRecursive(0.5f);
            }

        }
    }

    public override void OnMasterClientSwitched(BeamNetworking.Player newMasterClient)
    {
        masterIndicator.SetActive(newMasterClient == beamView.Owner);
    }
}
