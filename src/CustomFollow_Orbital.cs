/*
 * Extends CustomFollow so the offset direction is measured against a second object, orbitTowards.
 * The direction from the followed object toward it, optionally flattened onto the horizontal
 * plane, is turned by directionAngles: the y angle around world up and the x angle around a
 * horizontal axis. When followOrbitRotation is set, the rotation target also comes from
 * orbitTowards. Follow caches transforms, then runs the position, rotation and scale steps in that
 * order, as the inherited flags allow.
 */
using UnityEngine;
using System;

public class CustomFollow_Orbital : CustomFollow
{
    [Header("Orbital Settings")]
    public GameObject orbitTowards;
    public bool followOrbitRotation = false;
    public bool ignoreOffsetDirectX = true;
    protected Transform orbitTowardsTransform;

    public override void Follow()
    {
        CacheTransforms();
        
        // With nothing to follow, no step runs.
        if (gameObjectToFollow == null) { return; }
        
        if (followsPosition) 
        { 
            FollowPosition(); 
        }

        if (followsRotation) 
        { 
            FollowRotation(); 
        }

        if (followsScale)
        {
            FollowScale();
        }
    }

    protected override void CacheTransforms()
    {
        if (orbitTowards == null || orbitTowardsTransform != null) { return; }

        base.CacheTransforms();
        orbitTowardsTransform = orbitTowards.transform;
    }

    protected override Vector3 GetOffset()
    {
        Vector3 dir = offsetDirection.normalized;

        if (orbitTowards != null) 
        {
            dir = (orbitTowards.transform.position - gameObjectToFollow.transform.position).normalized;
        }

        if (ignoreOffsetDirectX) 
        {
            // Removing the vertical part makes the pitch axis below well defined. If dir points
            // straight up or down, it becomes zero and the returned offset is zero as well.
            dir = Vector3.ProjectOnPlane(dir, Vector3.up);
        }

        // This is the horizontal axis perpendicular to dir, so rotating about it tilts dir up or
        // down. For example, dir forward gives the right axis.
        Vector3 rAxis = Vector3.Cross(Vector3.up, dir).normalized;
        Quaternion rotA = Quaternion.AngleAxis(directionAngles.y, Vector3.up);
        Quaternion rotB = Quaternion.AngleAxis(directionAngles.x, rAxis);
        // rotB (pitch) is applied first, then rotA (yaw). With dir forward and angles (0, 90), the
        // result points along world right.
        dir = rotA * rotB * dir;

        return dir.normalized;
    }

    protected override Quaternion GetRotationToFollow()
    {
        if (!followOrbitRotation) { return base.GetRotationToFollow(); }

        switch (followRotationMode) 
        {
            case FollowRotationMode.FollowRotation:
                // FollowRotation copies the orbit target's rotation directly. Every other mode
                // aims from gameObjectToChange toward orbitTowards, reversed for
                // LookAwayFromObject.
                return orbitTowards.transform.rotation;
            default:
                Vector3 direction = Vector3.Normalize(orbitTowards.transform.position - gameObjectToChange.transform.position);
                if (followRotationMode == FollowRotationMode.LookAwayFromObject)
                {
                    direction *= -1;
                }

                // When both objects share a position, the direction is near zero and LookRotation
                // has nothing to aim at, so the orbit target's rotation is returned instead.
                if (!direction.IsEqual(Vector3.zero, 0.0001f))
                {
                    return Quaternion.LookRotation(direction, Vector3.up);
                }

                return orbitTowards.transform.rotation;
        }
    } 
}
