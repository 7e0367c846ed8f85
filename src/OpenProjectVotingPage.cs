/*
 * Runs a network vote before every player switches to another project. The chooser calls
 * StartVote, which sends Open to all players by RPC; each copy lists the other players, gives the
 * chooser open and cancel buttons, and gives everyone else accept and decline. Votes travel as
 * RPC_StatusChange calls carrying an actor number and a VoteStatus cast to int. The chooser's open
 * button becomes interactable only once every listed row reads Accepted. Opening stores the
 * project info in the room properties and sends RPC_OpenProject to all, and each player then opens
 * the folder it holds locally. Disabling the page destroys the rows and resets the vote state.
 */
using System.Collections.Generic;
using UnityEngine;
using BeamNetworking;
using System.Threading.Tasks;
using TMPro;
using UnityEngine.UI;
using SFB;
using System.IO;

public class OpenProjectVotingPage : MonoBehaviourBeam
{
    public List<PlayerVoteListItem> playerVoteListItems = new List<PlayerVoteListItem>();

    public TextMeshProUGUI messageText;

    public Button accept;
    public Button decline;
    public Button openProject;
    public Button cancel;

    public PlayerVoteListItem demoPlayerVoteListItem;
    public Popup popup;

    /// <summary>
    /// Local folder of the project under vote. The chooser sets it in StartVote and each voter sets
    /// it on accepting; RPC_OpenProject reads it.
    /// </summary>
    private string nextProjectPath;
    private System.Collections.Hashtable nextProjectInfo;
    /// <summary>
    /// Actor number of the player who started the vote; -1 while no vote is open.
    /// </summary>
    private int sender;

    public bool IsOpen
    {
        get { return gameObject.activeSelf; }
    }

    /// <summary>The chooser's start of the vote on the project it chose: the page opens on every player.</summary>
    public void StartVote(RelayProject project)
    {
        // The project info Hashtable travels with the RPC; Open reads its "name" entry, which must
        // hold a string.
        beamView.RPC(nameof(Open), RpcTarget.All, BeamNetwork.LocalPlayer.ActorNumber, project.Info);
        nextProjectPath = project.projectFolder;
    }

    [BeamRPC]
    public void Open(int sender, System.Collections.Hashtable nextProjectInfo)
    {
        this.nextProjectInfo = nextProjectInfo;
        this.sender = sender;

        messageText.text = "Opening " + (string) nextProjectInfo["name"];

        foreach (Player player in BeamNetwork.PlayerList)
        {
            if (player != BeamNetwork.LocalPlayer)
                CreatePlayerVoteListItem(player);
        }

        // The initiator gets only open and cancel, and every other player gets only accept and
        // decline.
        bool isLocalPlayerTheInitiator = sender == BeamNetwork.LocalPlayer.ActorNumber;
        openProject.gameObject.SetActive(isLocalPlayerTheInitiator);
        cancel.gameObject.SetActive(isLocalPlayerTheInitiator);
        accept.gameObject.SetActive(!isLocalPlayerTheInitiator);
        decline.gameObject.SetActive(!isLocalPlayerTheInitiator);

        // Has an effect only on the initiator; with no other players the list is empty,
        // AllAccepted returns true and open is enabled at once.
        CheckVotes();

        if (!gameObject.activeInHierarchy)
            gameObject.SetActive(true);
    }

    public void Close()
    {
        if (gameObject.activeInHierarchy)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs whenever the page is hidden, after a cancel or after the project opens, so the next
    /// Open starts with no rows and sender at -1.
    /// </summary>
    private void OnDisable()
    {
        foreach (PlayerVoteListItem item in playerVoteListItems)
        {
            Destroy(item.gameObject);
        }
        playerVoteListItems.Clear();

        openProject.gameObject.SetActive(false);
        cancel.gameObject.SetActive(false);
        accept.gameObject.SetActive(false);
        decline.gameObject.SetActive(false);

        nextProjectPath = string.Empty;
        nextProjectInfo = null;
        sender = -1;
    }

    private void CreatePlayerVoteListItem(Player player)
    {
        PlayerVoteListItem item =
            Instantiate(demoPlayerVoteListItem.gameObject, demoPlayerVoteListItem.transform.parent)
                .GetComponent<PlayerVoteListItem>();
        item.gameObject.SetActive(true);
        item.Initialize(player);
        playerVoteListItems.Add(item);

        // On the other players' pages the initiator has a row, and it is marked Accepted at once
        // because starting the vote counts as its own yes.
        if (player.ActorNumber == sender)
            item.Status = PlayerVoteListItem.VoteStatus.Accepted;
    }

    public async void OnAcceptButtonPressed()
    {
        // Accepting first makes the player locate their own copy. An empty or whitespace path
        // (popup cancelled, no folder, wrong name) sends nothing, so this player stays Waiting
        // everywhere.
        nextProjectPath = await LocateProjectAsync(nextProjectInfo);
        if (!string.IsNullOrWhiteSpace(nextProjectPath))
        {
            // send a message to the players saying the local player accepts
            beamView.RPC(nameof(RPC_StatusChange), RpcTarget.Others,
                BeamNetwork.LocalPlayer.ActorNumber, (int)PlayerVoteListItem.VoteStatus.Accepted);
        }
    }

    /// <summary>
    /// Returns the folder only if exactly one was picked and its last path part equals the project
    /// name. For example, with name "Bridge", "D:/Work/Bridge" is returned and "D:/Work/Bridge2"
    /// gives string.Empty. Every other outcome also gives string.Empty.
    /// </summary>
    public async Task<string> LocateProjectAsync(System.Collections.Hashtable nextProjectInfo)
    {
        string nextProjectName = (string) nextProjectInfo["name"];
        int popUpResult = await popup.ShowPopupAsync("Locate Project",
            "Please locate the " + nextProjectName + " Project on your machine to continue",
            new string[] {"Select", "Cancel"});
        // Button index 0 is "Select"; any other result counts as cancelling.
        if (popUpResult != 0)
            return string.Empty;

        string[] paths = StandaloneFileBrowser.OpenFolderPanel("Select Project Folder", null,
            false);

        if (paths != null && paths.Length == 1)
        {
            var path = paths[0];
            if (Path.GetFileName(path) != nextProjectName)
            {
                Debug.LogError("The Project you selected has a different name than the one that is being run on the network");
                return string.Empty;
            }

            return path;
        }

        return string.Empty;

    }

    /// <summary>
    /// Sent to the other players only, because the local page has no row for the local player.
    /// </summary>
    public void OnDeclineButtonPressed()
    {
        // send a message to the players saying the local player declines
        beamView.RPC(nameof(RPC_StatusChange), RpcTarget.Others,
            BeamNetwork.LocalPlayer.ActorNumber, (int)PlayerVoteListItem.VoteStatus.Declined);
    }

    public void OnOpenProjectButtonPressed()
    {
        System.Collections.Hashtable custom = new System.Collections.Hashtable();
        // The project info goes into the room properties under the network project key before the
        // open RPC is sent.
        custom.Add(RelaySceneManager.networkProjectKey, nextProjectInfo);
        BeamNetwork.CurrentRoom.SetCustomProperties(custom);


        beamView.RPC(nameof(RPC_OpenProject), RpcTarget.All);

    }

    public void OnCancelButtonPressed()
    {
        // Sent to all, the initiator included. RPC_StatusChange sees actor == sender with Declined
        // and closes every page, the initiator's as well.
        beamView.RPC(nameof(RPC_StatusChange), RpcTarget.All,
            BeamNetwork.LocalPlayer.ActorNumber, (int)PlayerVoteListItem.VoteStatus.Declined);
    }

    private void CheckVotes()
    {
        if (sender == BeamNetwork.LocalPlayer.ActorNumber)
        {
            openProject.interactable = AllAccepted();
        }
    }

    private bool AllAccepted()
    {
        foreach (PlayerVoteListItem item in playerVoteListItems)
        {
            if (item.Status != PlayerVoteListItem.VoteStatus.Accepted)
            {
                return false;
            }
        }

        return true;
    }

    [BeamRPC]
    private void RPC_StatusChange(int actor, int status)
    {
        PlayerVoteListItem.VoteStatus voteStatus = (PlayerVoteListItem.VoteStatus) status;
        // A Declined from the initiator means the vote is cancelled. A decline from anyone else
        // only turns that player's row red.
        if (actor == sender && voteStatus == PlayerVoteListItem.VoteStatus.Declined)
        {
            // the sender has cancelled, close this tab.
            Close();
            return;
        }

        foreach (PlayerVoteListItem item in playerVoteListItems)
        {
            if (item.player.ActorNumber == actor)
            {
                item.Status = voteStatus;
            }
        }

        CheckVotes();
    }

    [BeamRPC]
    private async void RPC_OpenProject()
    {
        // Each player opens the folder in its own nextProjectPath, meaning its located copy, not
        // the chooser's path.
        RelayProject project = new RelayProject(nextProjectPath);
        await RelayWorkspaceUIManager.instance.OpenProjectAsync(project);
        // The page closes, and OnDisable resets its state, only after OpenProjectAsync has
        // completed.
        Close();
    }
}
