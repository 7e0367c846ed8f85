/*
 * A transform tool driven by the manual input menu rather than by grabbed handles. Activate finds
 * the child menu, even if it is inactive, then initializes it and subscribes to it. ValueGiven
 * snapshots the target and raises start-moving. ValueChanged raises stop-moving and emits an undo
 * command holding the change since that snapshot. Update is empty, so the base scaling and
 * following never run.
 */
using UnityEngine;

public class TransformTool_ManualInput : TransformTool_Base
{
    protected ManualInputMenuManager manualInputMenuManager;

    public override void Activate()
    {
        base.Activate();
        if (manualInputMenuManager == null)
        {
            manualInputMenuManager = GetComponentInChildren<ManualInputMenuManager>(true);
        }

        manualInputMenuManager.Initialize(transformable);
        manualInputMenuManager.ValueGiven += ManualInputMenuManager_ValueGiven;
        manualInputMenuManager.ValueChanged += ManualInputMenuManager_ValueChanged;
    }

	public override void Deactivate()
    {
        // This relies on Activate having found the menu, and each Activate subscribes again, so
        // the two calls must stay paired.
        manualInputMenuManager.ValueGiven -= ManualInputMenuManager_ValueGiven;
        manualInputMenuManager.ValueChanged -= ManualInputMenuManager_ValueChanged;
        base.Deactivate();
    }

	void ManualInputMenuManager_ValueGiven()
	{
        initial = new TransformData(transformable);
        OnObjectStartMoving(new TransformToolsEventArgs());
    }

    void ManualInputMenuManager_ValueChanged()
    {
        OnObjectStopMoving(new TransformToolsEventArgs());
        OnCommandExecuted(SetCommand());
        initial = null;
    }

	protected override void UpdateMoveObjectTransform()
	{
        //Do nothing, Input is handled through the UI objects themselves
	}

	protected override void Update()
	{
        //Do nothing because this tool doesn't require the updating mechanism in the base script
	}
}
