using System.Collections;
using System.Collections.Generic;
using VRTK;
using UnityEngine;
using UnityEngine.Events;

//Will invoke a UnityEvent if a controller interacts with something thats not this element (ie. the touchpad)
//Wanted to capture use events with it but SDK breaks... Suppose I could make it like the grab action on advanced templates but no need rn.
public class VRTKUIButtonPressAnywhereElse : MonoBehaviour {
    public List<VRTK_ControllerEvents.ButtonAlias> buttons = new List<VRTK_ControllerEvents.ButtonAlias>() { VRTK_ControllerEvents.ButtonAlias.TriggerPress, VRTK_ControllerEvents.ButtonAlias.GripPress, VRTK_ControllerEvents.ButtonAlias.ButtonOnePress, VRTK_ControllerEvents.ButtonAlias.ButtonTwoPress}; //The buttons to listen for on the controllers
    public UnityEvent ControllerInteractedWithNotMe; //Fired when any of the buttons are pressed on a controller that's not touching/pointing at this UI element

	private List<VRTK_ControllerEvents> listened = new List<VRTK_ControllerEvents>(); //Internal keep track of the currently listened to controllers
   
    private void OnEnable()
    {
        StartCoroutine(WaitAndListen()); //Start up when the element is enabled (by default should be when the canvas is enabled)
    }

    private void OnDisable()
    {
        Unlisten(); //Unhook
    }

    IEnumerator WaitAndListen() //Will keep checking for the existance of the controllers till we find both
    {
        while (listened.Count < 2)
        {
            yield return new WaitForEndOfFrame();
            Listen();
        }
    }

    //Hook up to events
    public virtual void Listen()
    {
        GameObject[] controllers = new GameObject[] { VRTK_DeviceFinder.GetControllerLeftHand(), VRTK_DeviceFinder.GetControllerRightHand() }; //Merge the left and right controllers into one array
        foreach (GameObject controllerPair in controllers)
        {
            if (controllerPair != null)
            {
                VRTK_ControllerEvents controller = controllerPair.GetComponentInChildren<VRTK_ControllerEvents>(); //Fetch handles to the controller components
                if (controller != null)
                {
                    if(listened.Contains(controller)) { continue; } //Already listened to (don't need to relisten)
                    foreach (VRTK_ControllerEvents.ButtonAlias button in buttons)
                    {
                        controller.SubscribeToButtonAliasEvent(button, true, OnControllerButtonPressed);
                    }
                    listened.Add(controller);
                }
            }
        }
    }

    //Unhook
    public virtual void Unlisten()
    {
        List<VRTK_ControllerEvents> listenedCopy = new List<VRTK_ControllerEvents>(listened); //make copy to prevent yelling for modifitng while iterating
        for (int i = 0; i < listenedCopy.Count; i++)
        {
            VRTK_ControllerEvents eventHandle = listenedCopy[i];
            if (eventHandle != null)
            {
                foreach (VRTK_ControllerEvents.ButtonAlias button in buttons)
                {
                    eventHandle.UnsubscribeToButtonAliasEvent(button, true, OnControllerButtonPressed);
                }
                listened.Remove(eventHandle);
            }

        }
    }

    //Controller events
    protected void OnControllerButtonPressed(object sender, ControllerInteractionEventArgs e)
    {
        VRTK_ControllerEvents eventHandle = sender as VRTK_ControllerEvents;
        if(eventHandle != null)
        {
            if (!IsControllerInteractingWithMe(eventHandle.gameObject))
            {
                OnControllerInteractedWithNotMe();
            }
        }
    }
    
    //See if a controller is interacting with this
    protected bool IsControllerInteractingWithMe(GameObject controller)
    {
        VRTK_InteractTouch interactTouchHandle = controller.GetComponent<VRTK_InteractTouch>();
        if(interactTouchHandle != null) //Check interactTouch
        {
            GameObject lastTouched = interactTouchHandle.GetTouchedObject(); //interactTouch stores the last thing its touching so can check that even after we stop touching
            if(lastTouched != null)
            {
                VRTKUIButtonPressAnywhereElse[] somethingsIBelongTo = lastTouched.GetComponentsInParent<VRTKUIButtonPressAnywhereElse>();
                foreach(VRTKUIButtonPressAnywhereElse possibleParent in somethingsIBelongTo)
                {
                    if(possibleParent == this) {  return true; }
                }
               
            }
        }

        VRTK_UIPointer pointerHandle = controller.GetComponent<VRTK_UIPointer>(); //If you use the UI pointer (ray cast) method
        if (pointerHandle != null) //Check the UI pointer GameObject events stuff
        {
            if(pointerHandle.pointerEventData != null)
            {
                foreach(GameObject go in pointerHandle.pointerEventData.hovered) //pointerEvenData stores GameObjects its hovering over (like did above)
                {
                    if(go != null)
                    {
                        VRTKUIButtonPressAnywhereElse[] somethingsIBelongTo = go.GetComponentsInParent<VRTKUIButtonPressAnywhereElse>();
                        foreach (VRTKUIButtonPressAnywhereElse possibleParent in somethingsIBelongTo)
                        {
                            if (possibleParent == this) { return true; }
                        }
                    }
                }
            }
        }
        return false;
    }

    //Fire our UnityEvent
    protected virtual void OnControllerInteractedWithNotMe()
    {
        if (ControllerInteractedWithNotMe != null)
        {
            ControllerInteractedWithNotMe.Invoke();
        }
    }

}
