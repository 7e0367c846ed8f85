/*
 * Mirrors the enabled flags of a listed set of components across participants. Every frame, the
 * owner compares the current flags with the array last sent and publishes the whole array when
 * anything differs. Other clients store each received array and force their components to match
 * it. The owner also publishes its starting state in Awake, so the initial flags are sent even if
 * nothing changes later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BeamNetworking;
using NetBase;

[RequireComponent(typeof(BeamView))]
public class ComponentsEnabledView : NetworkBehaviour
{
    protected BeamView pv;

    protected bool[] currentState;
    protected bool[] networkState;

    protected string enabledKey = "ena";

    public List<MonoBehaviour> trackedComponents = new List<MonoBehaviour>();

    protected override string PROP_KEY_ID => "cev";

    protected override void Awake()
    {
        base.Awake();
        pv = GetComponent<BeamView>();
        if (pv.IsMine)
        {
            currentState = GetState();
            // GetState builds a new array on every call, so sharing this one between both fields
            // does not tie later reads together.
            networkState = currentState;
            SendState();
        }
    }

    protected virtual void Update()
    {
        CheckState();
    }

    protected virtual bool[] GetState()
    {
        bool[] newBools = new bool[trackedComponents.Count];
        for(int i = 0; i < trackedComponents.Count; i++)
        {
            newBools[i] = trackedComponents[i].enabled;
        }
        return newBools;
    }

    protected virtual void SetState(bool[] state)
    {
        for(int i = 0; i < trackedComponents.Count; i++)
        {
            trackedComponents[i].enabled = state[i];
        }
    }

    protected virtual void SendState()
    {
        Hashtable content = new Hashtable();
        content.Add(enabledKey, networkState);
        SetProperties(content);
    }

    protected override void ReceiveState(Hashtable content)
    {
        networkState = (bool[])content[enabledKey];
    }

    protected static bool StatesDiffer(bool[] a, bool[] b)
    {
        // Two nulls count as equal and a single null as different; otherwise arrays are compared
        // element by element, so {true,false} against {true,true} differs.
        if (a == null || b == null) return a != b;
        return !a.SequenceEqual(b);
    }

    protected virtual void CheckState()
    {
        if(pv.IsMine)
        {
            currentState = GetState();
            if(StatesDiffer(currentState, networkState))
            {
                networkState = currentState;
                SendState();
            }
        }
        else
        {
            currentState = GetState();
            // On non-owners networkState stays null until the first state arrives, so nothing is
            // applied before then; SetState reads one received flag per tracked component, by
            // index.
            if (networkState != null && StatesDiffer(currentState, networkState))
            {
                SetState(networkState);
            }
        }
    }
}
