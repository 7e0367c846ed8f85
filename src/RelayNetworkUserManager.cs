/*
 * Repositions the local user on respawn by waiting, one frame at a time, until VRTK reports a
 * loaded SDK setup. It then moves the local user to the inherited pos and rot and force-teleports
 * the first VRTK_BasicTeleport in the scene to the same pose.
 */
using BeamNetworking;
using System.Collections;
using UnityEngine;
using VRTK;

public class RelayNetworkUserManager : NetworkUserManager
{
    public override void RespawnLocalUser()
    {
        StartCoroutine(WaitToRespawn());
    }

    protected virtual IEnumerator WaitToRespawn()
    {
        while(VRTK_SDKManager.GetLoadedSDKSetup() == null)
        {
            yield return null;
        }
        RespawnLocalVRTKUser();
    }

    protected virtual void RespawnLocalVRTKUser()
    {
        if (localUser != null)
        {
            localUser.gameObject.transform.position = pos;
            localUser.gameObject.transform.rotation = rot;
        }

        FindObjectOfType<VRTK_BasicTeleport>().ForceTeleport(pos, rot);
    }
}
