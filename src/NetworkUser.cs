/*
 * Exposes a networked user's view and owning player, stores the locally owned instance in a static
 * field, and renames the object after its owner's nickname.
 */
using UnityEngine;
using BeamNetworking;

public class NetworkUser : MonoBehaviourBeam
{
    public static NetworkUser localUserInstance;

    public BeamView BeamView {
        get
        {
            return beamView;
        }
    }

    public Player Player
    {
        get
        {
            return beamView.Owner;
        }
    }

    protected virtual void Awake()
    {
        if (beamView.IsMine)
            localUserInstance = this;

        // Rename user
        gameObject.name = beamView.Owner.NickName;
    }
}
