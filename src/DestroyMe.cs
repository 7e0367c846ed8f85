/*
 * Destroys its GameObject while respecting BeamNetworking ownership. An owned networked object
 * goes through BeamNetwork.Destroy, a non-owned one asks its owner through RPC_DestroyMe, and an
 * object without a BeamView is destroyed locally.
 */
using UnityEngine;
using BeamNetworking;

public class DestroyMe : MonoBehaviour
{
    public virtual void Destroy()
    {
        BeamView beamView = GetComponent<BeamView>();
        if (beamView != null)
        {
            if (beamView.IsMine)
            { 
                BeamNetwork.Destroy(gameObject);
            }
            else 
            {
                beamView.RPC("RPC_DestroyMe", beamView.Owner);
            }
        }
        else 
        {
            Destroy(gameObject);
        }
    }

    [BeamRPC]
    protected virtual void RPC_DestroyMe()
    {
        // Ownership is checked again on arrival, so only the owner acts on the request.
        if (GetComponent<BeamView>().IsMine)
        {
            BeamNetwork.Destroy(gameObject);
        }
    }
}
