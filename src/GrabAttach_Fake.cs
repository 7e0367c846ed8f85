using System.Collections;
using UnityEngine;
using VRTK;
using VRTK.GrabAttachMechanics;

/// <summary>
/// A fake grab mechanic for preventing Hover events from triggering.
/// </summary>
public class GrabAttach_Fake : VRTK_BaseGrabAttach
{
    public float dropTime;
    protected override void Initialise()
    {
        tracked = false;
        climbable = false;
        kinematic = true;
    }

    public override bool StartGrab(GameObject grabbingObject, GameObject givenGrabbedObject, Rigidbody givenControllerAttachPoint)
    {
        // Drop the object immediately
        StartCoroutine(DelayedDrop(dropTime, grabbingObject));
        return base.StartGrab(grabbingObject, givenGrabbedObject, givenControllerAttachPoint);
    }

    protected IEnumerator DelayedDrop(float time, GameObject grabbingObject)
    {
        // We need add a frame so that the UI knows what's focused, before dropping
        yield return new WaitForEndOfFrame();
        float t = 0;
        while (t < time)
        {
            t += Time.deltaTime;
            yield return null;
        }
        grabbingObject.GetComponent<VRTK_InteractGrab>().ForceRelease(false);
    }
}
