/*
 * Adjusts VRTK body physics for this rig. The headset reference is redirected in the simulator
 * setup, and velocity resets are skipped when there is no body rigidbody. Floor snapping casts a
 * ray straight down from the play area. Snapping reads and writes base-class state such as
 * initialFloorDrop, lastFrameFloorY and hitFloorYDelta, so each call builds on the previous one.
 */
using UnityEngine;
using VRTK;

/// <summary>
/// Overridden player manager for player physics.
/// </summary>
public class PlayerBodyPhysics : VRTK_BodyPhysics
{
    /// <summary>
    /// Is player using headset and body collisions?
    /// </summary>
    public bool EnableBodyCollisions { get; set; } = false;


    protected override void SetupHeadset()
    {
        base.SetupHeadset();

        VRTK_SDKSetup setup = VRTK_SDKManager.GetLoadedSDKSetup();
        if (setup != null && setup.name == "VRSimulator")
        {
            // In the setup named VRSimulator the headset reference moves up to its parent
            // transform, so later height and floor checks measure from that parent.
            headset = headset.parent;
        }
    }

    public override void ResetVelocities()
    {
        if (bodyRigidbody != null)
        {
            base.ResetVelocities();
        }
    }

    protected override void SnapToNearestFloor()
    {
        if (!preventSnapToFloor)
        {
            if (enableBodyCollisions || enableTeleport)
            {
                // Snapping is only attempted while the headset sits above the play area origin.
                if (headset != null && headset.transform.position.y > playArea.position.y)
                {
                    bool validFloorY = false;
                    RaycastHit floorRayHitInformation = new RaycastHit();
                    Ray downRay = new Ray(playArea.transform.position, -playArea.up);
                    if (VRTK_CustomRaycast.Raycast(customRaycast, downRay, out floorRayHitInformation, defaultIgnoreLayer, Mathf.Infinity, QueryTriggerInteraction.Ignore))
                    {
                        validFloorY = true;
                    }
                    // Height of the play area above the hit point; for example, a play area at 2.0
                    // and a floor hit at 0.5 give 1.5.
                    hitFloorYDelta = playArea.position.y - floorRayHitInformation.point.y;

                    // The first pass only sets initialFloorDrop and records the floor height, so a
                    // drop can start from the next call on.
                    if (initialFloorDrop)
                    {
                        if (ValidDrop(validFloorY, floorRayHitInformation, floorRayHitInformation.point.y) || retogglePhysicsOnCanFall)
                        {
                            // The current physics state is stored before physics is turned off for
                            // the fall.
                            storedCurrentPhysics = ArePhysicsEnabled();
                            resetPhysicsAfterTeleport = false;
                            TogglePhysics(false);
                            HandleFall(floorRayHitInformation.point.y, floorRayHitInformation);
                        }
                    }

                    initialFloorDrop = true;
                    lastFrameFloorY = floorRayHitInformation.point.y;
                }
            }
        }
    }
}
