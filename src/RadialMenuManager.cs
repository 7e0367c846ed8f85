/*
 * Builds one radial menu instance from the prefab for each entry in menus, then steps through them
 * each time the configured controller button is pressed. Initialize chooses the input mode from
 * the headset type, rebuilds the menus and subscribes to both hand controllers; OnDestroy
 * unsubscribes. Each press first moves the menu root, either onto the pressing controller or to
 * the interactable object. It then opens the first menu, moves to the next one, or closes the last
 * one and returns to having no menu open. Each instance is named after its entry's menuName, and
 * buttons find their menu by that child name.
 */
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public delegate void RadialMenuManagerEventHandler(object sender);

[System.Serializable]
public class RadialMenuObject
{
    public string menuName;
}

/// <summary>
/// Based on VRTK_RadialMenu to create multiple menus as per the DeviceFinder.GetHeadSet function
/// </summary>
[ExecuteInEditMode]
public class RadialMenuManager : MonoBehaviour
{
    [Tooltip("The menus that will be created")]
    public List<RadialMenuObject> menus = new List<RadialMenuObject>();
    protected List<GameObject> menuInstances = new List<GameObject>();
    public VRTK_ControllerEvents.ButtonAlias controllerMenuButton = VRTK_ControllerEvents.ButtonAlias.ButtonOnePress;

    public enum InputType
    {
        Controller,
        Object
    }
    public InputType inputType = InputType.Object;

    public VRTK.VRTK_InteractableObject interactableObject;
    public GameObject radialMenuPrefab;

    public event RadialMenuManagerEventHandler RadialMenuOpened;
    public event RadialMenuManagerEventHandler RadialMenuClosed;
    public event RadialMenuManagerEventHandler RadialMenuButtonPressed;

    /// <summary>
    /// Index into menuInstances of the menu now shown, or -1 when none is open.
    /// </summary>
    protected int currentOpenMenu = -1;

    public virtual void Initialize(VRTK_InteractableObject controllingObject = null)
    {
        // The input mode is chosen before the menus are built, because RegenerateMenus attaches
        // the controller component that matches it.
        inputType = FindInputType();

        if (controllingObject != null)
            interactableObject = controllingObject;

        RegenerateMenus();
        ListenForControllerMenuButtonPress(true);
   }

    public virtual void RegenerateMenus()
    {
        // Existing instances are destroyed first, so calling this again does not leave duplicate
        // menus behind.
        RemoveAllMenus();

        int i = 0;
        foreach (RadialMenuObject menuEntry in menus)
        {
            GameObject menuInstance = Instantiate(radialMenuPrefab, this.transform);

            // In the editor the instances are spread along x in steps of 0.275, so the third menu
            // sits at x 0.55.
            if (Application.isEditor)
                menuInstance.transform.position = new Vector3(i * .275f, 0);

            menuInstance.name = menuEntry.menuName;
            menuInstances.Add(menuInstance);

            RadialMenu menu = menuInstance.GetComponentInChildren<RadialMenu>();
            if (menu == null)
            {
                Debug.LogError("RadialMenuUI not found in prefab");
            }

            // Each menu gets exactly one driver component, matching inputType: a touchpad
            // controller or an independent controller.
            if (inputType == InputType.Controller)
            {
                menu.gameObject.AddComponent<ControllerTouchpadRadialMenuController>();
            }
            else if(inputType == InputType.Object)
            {
                menu.gameObject.AddComponent<IndependentRadialMenuController>();
            }

            i++;
        }
    }



    public virtual void AddButtonToMenu(string menuName, VRTK_RadialMenu.RadialMenuButton button)
    {
        GameObject currMenu;
        // Looks up the child whose name equals menuName; if two entries share a name, the child
        // that Transform.Find returns is used.
        GetMenu(menuName, out currMenu);
        currMenu.GetComponentInChildren<RadialMenu>().AddButton(button);
    }

    protected virtual void RemoveAllMenus()
    {
        if (menuInstances != null)
        {
            for (int i = 0; i < menuInstances.Count; i++)
            {
                DestroyImmediate(menuInstances[i]);
            }
            menuInstances.Clear();
        }
    }

    protected virtual void GetMenu(string menuName, out GameObject menu)
    {
        Transform menuTransform;
        if ((menuTransform = base.transform.Find(menuName)) != null)
        {
            menu = menuTransform.gameObject;
            return;
        }

        Debug.LogError("No menu by the name of \"" + menuName + "\" was found");
        menu = null;
    }

    protected virtual void ListenForControllerMenuButtonPress(bool listen)
    {
        GameObject controllerLeft = VRTK.VRTK_DeviceFinder.GetControllerLeftHand(false);
        GameObject controllerRight = VRTK.VRTK_DeviceFinder.GetControllerRightHand(false);


        // Both hand controllers must be found; if either is missing, neither is subscribed or
        // unsubscribed.
        if (controllerLeft == null || controllerRight == null)
            return;

        if (listen)
        {
            controllerLeft.GetComponent<VRTK_ControllerEvents>().SubscribeToButtonAliasEvent(controllerMenuButton, true, OnControllerMenuButtonPressed);
            controllerRight.GetComponent<VRTK_ControllerEvents>().SubscribeToButtonAliasEvent(controllerMenuButton, true, OnControllerMenuButtonPressed);
        }
        else
        {
            controllerLeft.GetComponent<VRTK_ControllerEvents>().UnsubscribeToButtonAliasEvent(controllerMenuButton, true, OnControllerMenuButtonPressed);
            controllerRight.GetComponent<VRTK_ControllerEvents>().UnsubscribeToButtonAliasEvent(controllerMenuButton, true, OnControllerMenuButtonPressed);
        }
    }

    protected virtual void OnControllerMenuButtonPressed(object sender, ControllerInteractionEventArgs e)
    {
        ControllerMenuButtonPressed(e.controllerReference.scriptAlias);
    }

    protected virtual void ControllerMenuButtonPressed(GameObject controller)
    {
        if (inputType == InputType.Controller)
        {
            // In controller mode the menu root becomes a child of the pressing controller and
            // takes a fixed local pose, so it follows that hand.
            this.transform.parent = controller.transform;

            //x 85.979f
            //z -0.0494
            //y 0.0093
            this.transform.localPosition = new Vector3(0, 0.0093f, -0.0494f);
            this.transform.localEulerAngles = new Vector3(85.979f, 0, 0);
            this.transform.localScale = Vector3.one;
        }
        else if (inputType == InputType.Object)
        {
            // In object mode the menu moves to the interactable object, and the pressing
            // controller's current use and touch are forced to stop.
            this.transform.position = interactableObject.transform.position;
            controller.GetComponent<VRTK_InteractUse>().ForceStopUsing();
            controller.GetComponent<VRTK_InteractTouch>().ForceStopTouching();
        }

        // With three menus, successive presses give: open 0; close 0 and open 1; close 1 and open
        // 2; close 2 and set -1. The next press starts again at 0. RadialMenuOpened is raised only
        // when opening from the closed state.
        if (currentOpenMenu == -1)
        {
            RadialMenuOpened?.Invoke(this);
            OpenMenu(0);
            currentOpenMenu = 0;
        }
        else
        {
            CloseMenu(currentOpenMenu);
            int nextMenu = currentOpenMenu + 1;
            if (nextMenu < menuInstances.Count)
            {
                OpenMenu(nextMenu);
                currentOpenMenu = nextMenu;
            }
            else
            {
                currentOpenMenu = -1;
            }
        }
    }

    protected virtual void OpenMenu(int menuIndex)
    {
        Debug.Log("Open Menu " + menuIndex);
        menuInstances[menuIndex].GetComponentInChildren<RadialMenu>().ShowMenu();
    }

    protected virtual void CloseMenu(int menuIndex)
    {
        menuInstances[menuIndex].GetComponentInChildren<RadialMenu>().StopTouching();
        menuInstances[menuIndex].GetComponentInChildren<RadialMenu>().HideMenu(true);
    }

    protected virtual InputType FindInputType()
    {
        // Only the Simulator headset gives Object input; every other type, listed here or not,
        // gives Controller.
        switch (VRTK_DeviceFinder.GetHeadsetType())
        {
            case SDK_BaseHeadset.HeadsetType.Simulator:
                return InputType.Object;
            case SDK_BaseHeadset.HeadsetType.HpReverbVive:
            case SDK_BaseHeadset.HeadsetType.ViveCosmos:
            case SDK_BaseHeadset.HeadsetType.Vive:
            case SDK_BaseHeadset.HeadsetType.ViveObject:
            case SDK_BaseHeadset.HeadsetType.Index:
                return InputType.Controller;
            default:
                return InputType.Controller;
        }
    }

    protected virtual GameObject NewDummyInteractable()
    {
        return null;
    }

    protected virtual void OnDestroy()
    {
        // Removes the same handler from both controllers' button events that Initialize added.
        ListenForControllerMenuButtonPress(false);
    }
}
