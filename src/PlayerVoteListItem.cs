/*
 * One row in the project vote list, holding the player it stands for and a VoteStatus shown as
 * indicator color and text.
 */
using BeamNetworking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class PlayerVoteListItem : MonoBehaviour
{
    public enum VoteStatus {Waiting, Accepted, Declined}

    public Player player;

    public TextMeshProUGUI nicknameText;
    public TextMeshProUGUI statusText;
    public Image statusIndicator;

    /// <summary>
    /// Starts as Waiting, the enum's default value.
    /// </summary>
    private VoteStatus status;

    public VoteStatus Status
    {
        get { return status; }
        set
        {
            // Setting the current value does nothing, so setting Waiting on a fresh row leaves its
            // indicator and text as they were laid out.
            if (value != status)
            {
                Color color = Color.clear;
                switch (value)
                {
                    // Waiting is grey, Accepted green and Declined red.
                    case VoteStatus.Waiting:
                        color = Color.grey;
                        break;
                    case VoteStatus.Accepted:
                        color = Color.green;
                        break;
                    case VoteStatus.Declined:
                        color = Color.red;
                        break;
                }

                statusIndicator.color = color;
                statusText.text = value.ToString();
                status = value;
            }
        }
    }

    public void Initialize(Player player)
    {
        this.player = player;
    }
}
