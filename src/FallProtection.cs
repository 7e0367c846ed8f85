using UnityEngine;
using VRTK;

/// <summary>
/// The Fall Protection script should be placed into a gameobject that spans the area of the play space in a way that 
/// someone who trips by the edge of the play area would cross the boundary of the script's bounds.
/// </summary>
public class FallProtection : MonoBehaviour
{
    /// <summary>
    /// The respawn point tracker that indicates where the player will be placed when they fall out of the play space.
    /// </summary>
    public Transform respawnPoint;

    private void OnTriggerEnter(Collider other)
    {
        VRTK_PlayerObject playerobject = other.GetComponent<VRTK_PlayerObject>();

        //Check if the hit object is an actual player collider
        if (playerobject != null && playerobject.objectType == VRTK_PlayerObject.ObjectTypes.Collider)
        {
            ResetPlayer();
        }
    }

    private void ResetPlayer()
    {
        //Get the basic teleporter from the scene to reset the player position when they fall out of the play space
        VRTK_BasicTeleport basicTeleport = FindObjectOfType<VRTK_BasicTeleport>();

        if (basicTeleport != null)
        {
            basicTeleport.ForceTeleport(respawnPoint.position, respawnPoint.rotation);
        }
    }
}
