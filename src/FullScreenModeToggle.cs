/*
 * Switches the display between exclusive fullscreen and windowed mode and reports the resulting
 * state through onFullscreenSet, also once at Start so listeners match the current mode.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Using code toggle initialization of fullscreen to either windowed or fullscreen.
/// </summary>
public class FullScreenModeToggle : MonoBehaviour
{
    public FullscreenEvent onFullscreenSet;

    /// <summary>
    /// A borderless fullscreen window counts as not fullscreen here, so toggling from it goes to
    /// exclusive fullscreen.
    /// </summary>
    public bool IsFullscreen => Screen.fullScreenMode == FullScreenMode.ExclusiveFullScreen;

    private void Start()
    {
        if (onFullscreenSet != null)
        {
            onFullscreenSet.Invoke(IsFullscreen);
        }
    }

    public void ToggleFullscreen()
    {
        ToggleFullscreen(!IsFullscreen);
    }

    public void ToggleFullscreen(bool fullscreen)
    {
        Screen.fullScreenMode = fullscreen ? FullScreenMode.ExclusiveFullScreen : FullScreenMode.Windowed;
        if (onFullscreenSet != null)
        {
            onFullscreenSet.Invoke(fullscreen);
        }
    }

    [System.Serializable]
    public class FullscreenEvent : UnityEvent<bool>
    {

    }
}
