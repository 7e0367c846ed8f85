/*
 * Removes every menu button at once, ignoring any exception raised while destroying an entry, then
 * empties the button list.
 */
using UnityEngine;
using UnityEngine.UI;
using VRTK;

public class RadialMenu : VRTK_RadialMenu
{
    [Tooltip("If true, then all of the buttons will be cleared on Awake")]
    public bool clearButtonsOnAwake = true;
    protected override void RemoveAllButtons()
    {
        if (menuButtons != null)
        {
            for (int i = 0; i < menuButtons.Count; i++)
            {
                try
                {
                    // DestroyImmediate removes the button in the same frame, before the list is
                    // cleared.
                    DestroyImmediate(menuButtons[i]);
                }
                catch { }
            }
            menuButtons.Clear();
        }
    }

}
