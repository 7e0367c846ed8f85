/*
 * Changes the display mode from keypad hotkeys and offers the same changes as public methods for
 * UI bindings. Update checks all six keys separately, so if several are pressed in one frame, each
 * change applies in the order below and the last one wins.
 */
using UnityEngine;

public class FullScreenModeChanger : MonoBehaviour
{
    public KeyCode exclusiveFullScreen = KeyCode.Keypad1;
    public KeyCode fullScreenWindow = KeyCode.Keypad2;
    public KeyCode maximizedWindow = KeyCode.Keypad3;
    public KeyCode windowed = KeyCode.Keypad4;
    public KeyCode toggleFullScreen = KeyCode.Keypad0;
    public KeyCode toggleMaximized = KeyCode.KeypadEnter;

    private void Update()
    {
        if (Input.GetKeyDown(toggleFullScreen))
        {
            ToggleFullScreen();
        }
        if (Input.GetKeyDown(toggleMaximized)) 
        {
            ToggleMaximized();
        }
        if (Input.GetKeyDown(exclusiveFullScreen))
        {
            Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
        }
        if (Input.GetKeyDown(fullScreenWindow)) 
        {
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
        }
        if (Input.GetKeyDown(maximizedWindow)) 
        {
            Screen.fullScreenMode = FullScreenMode.MaximizedWindow;
        }
        if (Input.GetKeyDown(windowed)) 
        {
            Screen.fullScreenMode = FullScreenMode.Windowed;
        }
    }

    public void ToggleFullScreen()
    {
        // Toggles between windowed and exclusive full screen based on Screen.fullScreen. The
        // resolution is set to the size reported by Screen.currentResolution.
        FullScreenMode m = Screen.fullScreen ? FullScreenMode.Windowed : FullScreenMode.ExclusiveFullScreen;

        Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, m);
    }
    
    public void ToggleMaximized() 
    {
        // Any mode other than MaximizedWindow switches to maximized, and maximized goes back to
        // windowed.
        FullScreenMode m = Screen.fullScreenMode == FullScreenMode.MaximizedWindow ? FullScreenMode.Windowed : FullScreenMode.MaximizedWindow;

        Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, m);
    }

    public void SetFullScreenMode(int mode) 
    {
        // Casts an int, such as one passed by a UnityEvent, to the enum. In Unity's
        // FullScreenMode, 0 is ExclusiveFullScreen and 3 is Windowed.
        SetFullScreenMode((FullScreenMode)mode);
    }

    public void SetFullScreenMode(FullScreenMode mode) 
    {
        Screen.fullScreenMode = mode;
    }
}
