/*
 * When the loaded VRTK SDK setup changes, moves the new setup's play area boundaries to the
 * previous setup's position.
 */
using UnityEngine;
using VRTK;

public class PlayAreaConsistency : SDKControllerReady
{
    protected override void LoadedSetupChanged(VRTK_SDKManager sender, VRTK_SDKManager.LoadedSetupChangeEventArgs e)
    {
        // Skipped when either setup is null.
        if (e.previousSetup != null && e.currentSetup != null)
        {
            Transform previousPlayArea = e.previousSetup.actualBoundaries.transform;
            e.currentSetup.actualBoundaries.transform.position = previousPlayArea.position;
        }
    }
}
