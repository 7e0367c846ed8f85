using VRTK;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

/// <summary>
/// A home for statics that can manage some common operations or inspections
/// </summary>
public static class VRTKUtilities
{
    //Neat arrays
    public static string[] simulatorNames = new string[] { "PSimulator", "VRSimulator" }; //Adding to this array to indicate what is treated as the simulator


    #region pausing
    //Fastest way to check if an SDK (including the sim) is loaded
    public static bool IsSDKLoaded()
    {
        return VRTK_SDKManager.GetLoadedSDKSetup() != null; //Don't know how else to see if the SDK is loaded with this greedy Unity version
    }

    //Check loaded SDK
    public static bool IsCurrentSDKSimulator()
    {
        VRTK_SDKSetup sdk = VRTK_SDKManager.GetLoadedSDKSetup();
        return sdk != null && simulatorNames.Contains(sdk.name);
    }

    //Check a specific SDK
    public static bool IsSDKSimulator(VRTK_SDKSetup sdk)
    {
        return sdk != null && simulatorNames.Contains(sdk.name);
    }

    public static GameObject GetOtherController(GameObject controller)
    {
        GameObject otherController = null;
        SDK_BaseController.ControllerHand controllerHand = VRTK_DeviceFinder.GetControllerHand(controller);
        //Make sure this does not get called after pausing because then the hand will already be in hide 'position'
        if (controllerHand == SDK_BaseController.ControllerHand.Right)
        {
            otherController = VRTK_DeviceFinder.GetControllerLeftHand();
        }
        else if (controllerHand == SDK_BaseController.ControllerHand.Left)
        {
            otherController = VRTK_DeviceFinder.GetControllerRightHand();
        }

        return otherController;
    }
    #endregion

    #region neat extentsions
    public static float DistanceToHeadset(this Transform transform)
    {
        Transform headset = VRTK_DeviceFinder.DeviceTransform(VRTK_DeviceFinder.Devices.Headset);
        return Vector3.Distance(transform.position,headset.position);
    }

    public static float DistanceToHeadset(this Vector3 position)
    {
        Transform headset = VRTK_DeviceFinder.DeviceTransform(VRTK_DeviceFinder.Devices.Headset);
        return Vector3.Distance(position,headset.position);
    }

    public static Vector3 TrueClosestPoint(this Collider c,Vector3 position)
    {
        RaycastHit rh;
        c.Raycast(new Ray(position, c.transform.position - position), out rh, Mathf.Infinity);
        return rh.point;
    }
    #endregion
    /// <summary>
    /// Will attempt to disable inputs for both the controllers and the current SDK (pause/unpause)
    /// Note that this only works for SDK and their desktop simulators.  Other simulators will not be paused (like VR Facepalm Sim)
    /// </summary>
    public static void PauseInput(bool pause)
    {


        #region Pause Things

        //Turn off simulator input
        VRTK_SDKSetup sdk = VRTK_SDKManager.GetLoadedSDKSetup();
        if (sdk != null)
        {
            if (sdk.name == "VRSimulator") //The VRSDK simulator
            {
                //Make sure in scene so it doesn't throw error when stopping in editor on this unloaded sdk
                if (sdk.gameObject.scene.isLoaded)
                {
                    SDK_InputSimulator simInput = sdk.gameObject.GetComponentInChildren<SDK_InputSimulator>();
                    simInput.enabled = !pause; //Use props created here for the Pause override, they're just more general forms of the simuator object
                }

            }
            else if (sdk.name == "PSimulator") //And my Simple Flat Camera adaptation
            {
                //Make sure in scene so it doesn't throw error when stopping in editor on this unloaded sdk
                if (sdk.gameObject.scene.isLoaded)
                {
                    InteractionSystem.SDK_PSimInputSimulator simInput = sdk.gameObject.GetComponentInChildren<InteractionSystem.SDK_PSimInputSimulator>();
                    simInput.enabled = !pause; //Use props created here for the Pause override, they're just more general forms of the simuator object
                }
            }
        } 
        #endregion
        //May want to cache this call to optimize, and not saerch for controllers every time we modify input (not consequential though on editor)
        PauseControllerInput(VRTK_SDKManager.instance.scriptAliasLeftController, pause); //Controllers are independent of SDK (even though desktop sdk evokes them as well (pseudo controllers?)
        PauseControllerInput(VRTK_SDKManager.instance.scriptAliasRightController, pause);
    }

    //Turn off respective components
    static void PauseControllerInput(GameObject controller, bool pause)
    {
        if (controller != null)
        {
            //The setups will move the game object to an off screen position and disable interaction (since node is moved, rendering affected too)
            if (controller.scene.isLoaded) //in Start it will throw an error about trying to use a game object that's not part of scene for some reason (even though it was fetched with FindObjectOfType)
            {
                VRTK_ControllerEvents events = controller.GetComponentInChildren<VRTK_ControllerEvents>(true);
                if (events != null) { events.enabled = !pause; }

                VRTK_InteractGrab grab = controller.GetComponentInChildren<VRTK_InteractGrab>(true);
                if (grab != null) { grab.enabled = !pause; }

                VRTK_InteractUse use = controller.GetComponentInChildren<VRTK_InteractUse>(true);
                if (use != null) { use.enabled = !pause; }

                VRTK_Pointer point = controller.GetComponentInChildren<VRTK_Pointer>(true);
                if (point != null) { point.enabled = !pause; }

                VRTK_UIPointer uipoint = controller.GetComponentInChildren<VRTK_UIPointer>(true);
                if (uipoint != null) { uipoint.enabled = !pause; }
            }
        }
    }

}
