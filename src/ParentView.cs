/*
 * Registers a network behaviour under the property key parv and ignores any state it receives.
 */
using System.Collections;
using UnityEngine;
using BeamNetworking;
using NetBase;

public class ParentView : NetworkBehaviour
{
    protected override string PROP_KEY_ID => "parv";

    protected override void ReceiveState(Hashtable content)
    {
        
    }
}
