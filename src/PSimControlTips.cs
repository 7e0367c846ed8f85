using System;
using UnityEngine;
using TMPro;


/// <summary>
/// Control hints on screen when viewing VR Simulator and inspecting configurables etc.
/// </summary>
public class PSimControlTips : MonoBehaviour
{
    #region editor settings
    public KeyCode toggleControlHints = KeyCode.M;

    #endregion

    #region References 
    public InteractionSystem.SDK_PSimInputSimulator inputSimulator; //Cache a handle to the simple flat camera simulator
    public PSimZoom zoom;
    public TextMeshProUGUI hintText; //hintsText is the actual overlay
    public bool showControlHints = false;

    #endregion
    void Update()
    {
        if (Input.GetKeyDown(toggleControlHints)) //Toggle
        {
            showControlHints = !showControlHints;
        }

        UpdateHints();

    }

    //My pattern of sorts for overlay text on scene
    protected virtual void UpdateHints()
    {
        string controlHints = "";
        Func<KeyCode, string> getBold = (k) => { return "<b>" + k.ToString() + "</b>"; }; //Reformat string to <b>Name of Key</b> while still being able to see it in code 


        if (showControlHints)
        {
            controlHints += "Hide Control Hints: " + getBold(toggleControlHints) + "\n";
            controlHints += "Unlock Mouse: " + getBold(inputSimulator.toggleMouseLock) + "\n";


            //Movement Explanation
            string moveKeysExpl = inputSimulator.moveForward.ToString() + inputSimulator.moveLeft.ToString() + inputSimulator.moveBackward.ToString() + inputSimulator.moveRight.ToString();

            controlHints += "Move Player: <b>" + moveKeysExpl + "</b>\n";

            if (zoom.zoomMode)
            {
                controlHints += "\n\nToggle Zoom: " + getBold(zoom.toggleZoomKey) + "\n";
                controlHints += "Increase/Decrease Zoom: <b>Scroll Wheel</b>\n\n";
            }
            else
            {
                controlHints += "Sprint Modifier: " + getBold(inputSimulator.sprint) + "\n\n";
                controlHints += "Toggle Zoom: " + getBold(zoom.toggleZoomKey) + "\n\n\n";
            }


            controlHints += "Touchpad: " + getBold(inputSimulator.touchpadAlias) + "\n";
            controlHints += "Grip: " + getBold(inputSimulator.gripAlias) + "\n";
            controlHints += "Trigger: " + getBold(inputSimulator.triggerAlias) + "\n";
            controlHints += "Button One: " + getBold(inputSimulator.buttonOneAlias) + "\n";
            controlHints += "Button Two: " + getBold(inputSimulator.buttonTwoAlias) + "\n";


        }
        else
        {
            controlHints += "Show Control Hints: " + getBold(toggleControlHints);
        }


        //Show hints on canvas
        hintText.text = controlHints.TrimEnd(); //Something added a jillion lines, this should drop that cancer
    }

}
