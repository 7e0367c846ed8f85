/*
 * Keeps a GameObject's active state in sync across participants. On enable and on disable, the
 * view's owner publishes the matching active value as a property tagged with its actor number, and
 * other clients apply what they receive. Receivers skip updates carrying their own actor number.
 * They call SetActive only when the value differs from the current activeInHierarchy.
 */
using System.Collections;
using UnityEngine;
using BeamNetworking;
using NetBase;

public class ActiveView : NetworkBehaviour
{
    protected string activeKey = "act";

    protected override string PROP_KEY_ID => "actv";

    void OnEnable()
    {
        if (nref.IsBeamView && nref.GetBeamView().IsMine)
            SendActive(true);
    }

    void OnDisable()
    {
        // Unlike OnEnable, this also checks that the view is not null before testing ownership.
        if ((nref.IsBeamView) && (nref.GetBeamView() != null) && nref.GetBeamView().IsMine)
            SendActive(false);
    }

    protected virtual void SendActive(bool active)
    {
        if(debugging)
            Debug.Log(string.Format("{0} - SendActive - sender: {1} active = {2}", name, BeamNetwork.LocalPlayer.ActorNumber, active), this);

        Hashtable content = new Hashtable();
        content.Add("sender", BeamNetwork.LocalPlayer.ActorNumber);
        content.Add(activeKey, active);
        SetProperties(content);
    }

    protected override void ReceiveState(Hashtable content)
    {
        int sender = (int)content["sender"];
        if (debugging)
            Debug.Log(string.Format("{0} - ReceiveState - sender: {1} local: {2}", name, sender, BeamNetwork.LocalPlayer.ActorNumber), this);

        if (sender != BeamNetwork.LocalPlayer.ActorNumber)
        {
            bool newActive = (bool)content[activeKey];
            if (debugging)
                Debug.Log(string.Format("{0} - ReceiveState - active = {1}", name, newActive), this);

            if (this.gameObject.activeInHierarchy != newActive)
            {
                this.gameObject.SetActive(newActive);
            }
        }
    }
}
