/*
 * Drives a set of sub-tools against a doll copy instead of the real transform, and relays their
 * events as its own. Initialize gives the real transform to the VoodooDoll as its human and gives
 * each sub-tool the doll. Activate must follow: it places the doll under the real transform's
 * parent, matches it to this tool, and subscribes to each sub-tool; Deactivate undoes both. While
 * one sub-tool is moving, the doll is connected and the other sub-tools are hidden.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Like a TransformToolSet, however this uses aGameObject doll and voodoo doll to create a modular tool that can be controlled from any location
/// </summary>
public class TransformTool_Toolset_Voodoo : TransformTool_Base
{
    public List<TransformTool_Base> toolset;
    public VoodooDoll voodooDoll;

    public override void Initialize(Transform transformable)
    {
        voodooDoll.human = transformable;

        this.transformable = transformable;
        foreach (TransformTool_Base t in toolset)
        {
            t.Initialize(voodooDoll.doll);
        }
    }

    public override void Activate()
    {
        // The doll shares the real transform's parent while active; Deactivate parents it back
        // under this tool.
        voodooDoll.transform.parent = transformable.transform.parent;
        voodooDoll.gameObject.SetActive(true);

        voodooDoll.GetComponent<CustomFollow>().Follow();
        // Snaps the doll to this tool's global transform; Update repeats this copy every frame.
        TransformHelpers.CopyGlobalTransform(this.transform, voodooDoll.doll);

        this.gameObject.SetActive(true);
        foreach (TransformTool_Base t in toolset)
        {
            t.Activate();
            // Handlers are added on each Activate and removed in Deactivate, so the two calls must
            // alternate, or a handler is added twice.
            t.ObjectStartMoving += OnObjectStartMoving;
            t.ObjectStopMoving += OnObjectStopMoving;
            t.CommandExecuted += OnSubToolCommandExecuted;
        }
    }

    public override void Deactivate()
    {
        voodooDoll.transform.parent = this.transform;
        voodooDoll.gameObject.SetActive(false);

        foreach (TransformTool_Base t in toolset)
        {
            t.Deactivate();
            t.ObjectStartMoving -= OnObjectStartMoving;
            t.ObjectStopMoving -= OnObjectStopMoving;
            t.CommandExecuted -= OnSubToolCommandExecuted;
        }
        this.gameObject.SetActive(false);
    }

    protected virtual void OnObjectStartMoving(object sender, TransformToolsEventArgs e)
    {
        TransformTool_Base t;

        if ((t = sender as TransformTool_Base) != null)
        {
            voodooDoll.Connected = true;
            // With a single sub-tool there is nothing to hide.
            if (toolset.Count > 1)
            {
                foreach (TransformTool_Base tt in toolset)
                {
                    if (tt != t)
                    {
                        tt.gameObject.SetActive(false);
                    }
                }
            }
        }

        OnObjectStartMoving(e);
    }

    protected virtual void OnObjectStopMoving(object sender, TransformToolsEventArgs e)
    {
        // The stop event is relayed before the other sub-tools reappear, the reverse of the order
        // used on start.
        OnObjectStopMoving(e);
        TransformTool_Base t;


        if ((t = sender as TransformTool_Base) != null)
        {
            voodooDoll.Connected = false;
            if (toolset.Count > 1)
            {
                foreach (TransformTool_Base tt in toolset)
                {
                    if (tt != t)
                    {
                        tt.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    // The doll's move is the human's: the voodoo doll adds the doll's change to the human.
    protected virtual void OnSubToolCommandExecuted(TransformToolUndoRedoCommand command)
    {
        // The sub-tools were initialized with the doll, so each move is rewrapped with this tool
        // as the source and the real transform as the target.
        OnCommandExecuted(new TransformToolUndoRedoCommand(this, transformable, command.move));
    }

    protected override void Update()
    {
        TransformHelpers.CopyGlobalTransform(this.transform, voodooDoll.doll);
    }

    /// <summary>
    /// Overridden with no body, so this tool performs no move step of its own.
    /// </summary>
    protected override void UpdateMoveObjectTransform()
    {
    }
}
