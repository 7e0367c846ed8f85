using UnityEngine;
using UnityEngine.Events;
using BeamNetworking;

public class MasterClientEvents : MonoBehaviourBeamCallbacks
{
    // Public Variables
    public UnityEvent onIsMasterClient;
    public UnityEvent onIsNotMasterClient;


    #region - MonoBehaviour -

    /// <summary>
    /// Invoke the right MasterClient Event based on its current state
    /// </summary>
    public override void OnEnable ()
    {
        base.OnEnable();

        // Invoke event based on current status
        if (BeamNetwork.IsMasterClient)
            onIsMasterClient.Invoke();
        else
            onIsNotMasterClient.Invoke();
    }

    #endregion - MonoBehaviour -


    #region - MonoBehaviourBeamCallbacks -

    /// <summary>
    /// Called whenever the MasterClient changes
    /// </summary>
    public override void OnMasterClientSwitched (Player newMasterClient)
    {
        base.OnMasterClientSwitched(newMasterClient);

        // Invoke the right master client event
        if (BeamNetwork.IsMasterClient)
            onIsMasterClient.Invoke();
        else
            onIsNotMasterClient.Invoke();
    }

    #endregion - MonoBehaviourBeamCallbacks -
}
