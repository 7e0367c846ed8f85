/*
 * Static input helper whose GetKeyDown reports false for every button and controller passed.
 */
using UnityEngine;

public class InputVR{

    public static string inputString;
    private static string lastInputString;

    public static bool GetKeyDown(VRTK.SDK_BaseController.ButtonTypes button, VRTK.VRTK_ControllerReference controllerReference)
    {
        return false;
    }
}
