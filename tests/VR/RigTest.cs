// Test support for the VR rig: each test builds the workspace scene's rig as the example does (or
// has the workspace scene build it), lets the simulator setup load, and works the keyboard and
// mouse through the player's input.
using Example;
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using VRTK;

namespace Tests.VR
{
    public abstract class RigTest : PlayerTest
    {
        protected readonly VRTK_SDKManager manager;

        protected RigTest(bool buildRig = true)
        {
            if (buildRig)
            {
                manager = VRRig.Build();
            }
        }

        protected static Transform Hand
        {
            get { return VRTK_DeviceFinder.GetControllerRightHand(true).transform; }
        }

        protected static GameObject Alias
        {
            get { return VRTK_DeviceFinder.GetControllerRightHand(); }
        }

        protected static void Tap(KeyCode key)
        {
            InputState.Tap(key);
            Host.RunFrames(2);
        }

        protected static void Hold(KeyCode key, float seconds)
        {
            InputState.Press(key);
            Host.RunFor(seconds);
            InputState.Release(key);
            Host.RunFrame();
        }

        /// <summary>A grabbable box of the project's interactable object, toggled by the grab key.</summary>
        protected static InteractableObject Box(Vector3 position)
        {
            var box = new GameObject("Box");
            box.transform.position = position;
            box.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
            var interactable = box.AddComponent<InteractableObject>();
            interactable.isGrabbable = true;
            interactable.holdButtonToGrab = false;
            return interactable;
        }
    }
}
