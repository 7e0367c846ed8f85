using System;
using System.Collections.Generic;
using UnityEngine;
using VRTK;
using InteractionSystem;
using System.Linq;


/// <summary>
/// This manages UI state by keeping track of what menus are open and which one has priority and which one should be hidden etc.
/// Think like a hotel concierge to manage your menus (only WorldSpace elements though)
/// </summary>
public class VRTKUIManager : MonoBehaviour
{
    #region Neat things
    public static VRTKUIManager instance; //Only one fuck off
    #endregion

    #region Editor Props
    //Inits
    public GameObject simulatorUICamera; //The cameras
    public GameObject desktopCamera;
    public Canvas overlayCanvas; //The canvases
    public Canvas worldSpaceCanvas;

    //Things I want to control open state on
    public VRTKUIItem lookAtDesktopMessage; //A UIItem, but I added this in Awake() I don't trust that order of things.  Doesn't matter what canvas this is inside since options are all in WorldSpaceCanvas

    //Solitary
    public bool closeAllOnAwake = true; //When the manager is about to get up and go, will it close up all canvasItems
    public GameObject solitaryConfinement; //Will be used to hide everything when we're not in simulator

    #endregion

	#region Working props
    //Keep track of open menus
    public List<VRTKUIItem> overlayItems = new List<VRTKUIItem>();
    public List<VRTKUIItem> worldSpaceItems = new List<VRTKUIItem>();

    bool currentSDKIsSimulator = true; //Keep track of which SDK is loaded (by default it's simulator)
    bool quitting; //Set when disabled or quitting so items closing on their way out don't touch the manager
    #endregion


    #region Public Methods
    #endregion
    public bool OpenItem(VRTKUIItem item)
    {
        if (quitting)
        {
            return false;
        }

        switch (item.location)
        {
            case VRTKUIItemLocation.Overlay:
                return OpenOverlayItem(item);

            case VRTKUIItemLocation.WorldSpace:
                return OpenWorldSpaceItem(item);

            case VRTKUIItemLocation.Either:
                //Determine if the next loaded SDK uses a worldspace based camera - If not, will show in on StepsCanvas, which is a child of the screen space canvas camera and has same size properties.
                if (currentSDKIsSimulator)
                {
                    return OpenOverlayItem(item);
                }
                return OpenWorldSpaceItem(item);
			default:
				return false;
        }       
    }

    public bool CloseItem(VRTKUIItem item)
    {
        if (quitting)
        {
            return true;
        }

		switch (item.location)
		{
		case VRTKUIItemLocation.Overlay:
			return CloseOverlayItem(item);

		case VRTKUIItemLocation.WorldSpace:
			return CloseWorldSpaceItem(item);

		case VRTKUIItemLocation.Either:
			if (currentSDKIsSimulator)
			{
				return CloseOverlayItem(item);
			}
			return CloseWorldSpaceItem(item);
			default:
				return false;
		}
    }

    public bool IsItemOpen(VRTKUIItem item)
    {
		switch (item.location)
		{
		case VRTKUIItemLocation.Overlay:    
			return overlayItems.Contains(item);

		case VRTKUIItemLocation.WorldSpace:     
			return worldSpaceItems.Contains(item);

		case VRTKUIItemLocation.Either:     
			if (currentSDKIsSimulator)
			{
				 return overlayItems.Contains(item);
			}
			return worldSpaceItems.Contains(item);
			default:
				return false;
		}
    }

    public void CloseAll()
    {
        CloseAllOverlay();
        CloseAllWorldSpace();
    }

    public void CloseAllOverlay()
    {
        if (overlayItems.Count > 0)
        {
            List<VRTKUIItem> itemCopy = new List<VRTKUIItem>(overlayItems);
            for (int i = 0; i < itemCopy.Count; i++)
            {
                VRTKUIItem uItem = itemCopy[i];
                uItem.gameObject.SetActive(false); //CloseItem gets called from OnDisable
            }
        }
    }

    public void CloseAllWorldSpace()
    {
        if (worldSpaceItems.Count > 0)
        {
            List<VRTKUIItem> itemCopy = new List<VRTKUIItem>(worldSpaceItems);
            for (int i = 0; i < itemCopy.Count; i++)
            {
                VRTKUIItem uItem = itemCopy[i];
                uItem.gameObject.SetActive(false); //CloseItem called from OnDisable
            }
        }
    }
    #region OnSDKChange
    //Implement our handlers for when the SDK is loaded.
    public virtual void OnSimulatorLoaded(VRTK_SDKSetup sdk)
    {
        if (desktopCamera.activeInHierarchy) { desktopCamera.SetActive(false); } //Think sillyness sometimes results with both cams active (one pauses/unpauses SDK control)
        currentSDKIsSimulator = true; //Might need to update a property for other layouts (VR) to know which worldspace layout
        overlayCanvas.worldCamera = simulatorUICamera.GetComponentInChildren<Camera>(); //Just handle switching the camera

        PauseSimulator(overlayItems.Count > 0); //Will only pause if not first tutorial step
    }

    //VR sdk loaded, maybe disable control and enable VR items (welp!  Turns out I can just destroy currentSDK) Also don't need to disable the cameras, only go and poke at them.
    public virtual void OnVRLoaded(VRTK_SDKSetup sdk)
    {
        PauseSimulator(false);
        //Turn Off Sim UI //Gonna perserve existing state with UI
        if (simulatorUICamera.activeInHierarchy) { simulatorUICamera.SetActive(false); } //Think sillyness sometimes results with both cams active (one pauses/unpauses SDK control)

        desktopCamera.SetActive(true);
        currentSDKIsSimulator = false;

        overlayCanvas.worldCamera = desktopCamera.GetComponentInChildren<Camera>(); //Map UIcam 

    }
    #endregion

    #region Neat Stuff
    protected void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject); //Don't act like you own your Awake call
            return;
        }
        else
        {
            instance = this;
        }

        #region Editor Buttons   
        
        //Default Start
        simulatorUICamera.SetActive(false);
        desktopCamera.SetActive(false);
        solitaryConfinement.SetActive(false);

        SetPriority();

        if (closeAllOnAwake) //Can persist menus for debugging
        {
            CloseAll();
        }
        #endregion
    }

    protected void OnEnable()
    {
        quitting = false;
    }

    protected void OnDisable()
    {
        quitting = true;
    }

    protected void OnApplicationQuit()
    {
        quitting = true; //This keeps the poor soul at the end of VRTKUIItem's disbale call from getting FObbed when child objets are OnDisable calling what used to be a destroyed manager
    }

    void SetPriority()
    {
        //Make sure LookAtDesktop is top when opened (instead of baking it into the canvas)
        for (int i = 0; i < overlayCanvas.transform.childCount; i++)
        {
            VRTKUIItem item = overlayCanvas.transform.GetChild(i).GetComponent<VRTKUIItem>();
            if(item != null)
            {
                item.location = VRTKUIItemLocation.Overlay;
                item.priority = i;
            }
        }

        for (int i = 0; i < worldSpaceCanvas.transform.childCount; i++)
        {
            VRTKUIItem item = worldSpaceCanvas.transform.GetChild(i).GetComponent<VRTKUIItem>();
            if (item != null)
            {
                item.location = VRTKUIItemLocation.WorldSpace;
                item.priority = i;
            } 
        }

        //Since its in worldSpaceCanvas.children, it'll get set in the transform reords.  So I'll dev force it BEFORE awake but that's not working so giving it an artbtrary high number here
        lookAtDesktopMessage.priority = 100;
    }

    bool OpenOverlayItem(VRTKUIItem item)
    {
        //Verify inclusion
        if (!overlayItems.Contains(item))
        {
            //Add
            overlayItems.Add(item);
            if (overlayItems.Count == 1 && currentSDKIsSimulator)
            {
                //It's the first overlay item on while on Simulator, pause control and show indicators etc.
                PauseSimulator(true);
            }

			//Parent under the overlay canvas (if not already)
			if (item.transform.parent != overlayCanvas.transform)
			{
				item.transform.parent = overlayCanvas.transform;
            }
            item.transform.SetSiblingIndex(item.priority); //Put on priority level


            //When you need to force focus away from other open UI (like forcing Look to desktop but in reality its a world thing like tutorial step help)
            if (item.forceFocus && !currentSDKIsSimulator)
            {
                OpenWorldSpaceItem(lookAtDesktopMessage); //Will put it on top once we actually re-parent later
            }
			
            return true;
		}
        return false;
    }

    bool OpenWorldSpaceItem(VRTKUIItem item)
    {
        //Verify inclusion
        if (!worldSpaceItems.Contains(item))
        {
            //Add some rules so we can't add another instance, unless told to rollover (forceFocus)
            if (worldSpaceItems.Count > 0)
            {
                if (item.forceFocus)
                {
                    //Close existing as long as focus not being forced (ie. if trying to open VR confiemd tut step size and there's already an argue tut step open)
                    List<VRTKUIItem> itemCopy = new List<VRTKUIItem>(worldSpaceItems);
                    for (int i = 0; i < itemCopy.Count; i++)
                    {
                        VRTKUIItem uItem = itemCopy[i];
                        CloseItem(uItem); //Drop it from the state list, then hide it (its OnDisable finds it closed already)
                        uItem.gameObject.SetActive(false);
                    }

                }
                else
                {
                    return false; //Won't allow if there's anything else open that can't be forced
                }
            }   
            
            //Append to the state list
            worldSpaceItems.Add(item);
            
            //Parent under the worldspace canvas (if not already)
            if (item.transform.parent != worldSpaceCanvas.transform) //Lets you be pretty stupid with when you want to call open here, plus adding others later will enfornce shared layout
            {
                item.transform.parent = worldSpaceCanvas.transform;
            }
            item.transform.SetSiblingIndex(item.priority); //Set on priority level within parent


            worldSpaceCanvas.GetComponent<CustomFollow_VRTKHeadset>().Follow(); //Starting the menu in front of user.  This is the first time we move the worldspacecanvas and from now on will continually be locked to user (its actually the SDKController that moves).  Not on desktop.
            if(item.forceFocus) { PauseVR(true); } //This shouldn't be called unless in VR, but just in the case that its as "worldspace" as it can be
			return true;
		}
		return false;
    }

    bool CloseOverlayItem(VRTKUIItem item)
    {
        //Verify inclusion
        if (overlayItems.Contains(item))
        {
            //Remove from state list
            overlayItems.Remove(item);

            //Check hitting zero items and do special actions
            if (overlayItems.Count == 0)
            {
                if (currentSDKIsSimulator)
                {
                    //If we're closing the last overlay item, unpause the simulator
                    PauseSimulator(false);
                }
                else
                {
                    //When you need to force focus away from other open UI (like forcing Look to desktop but in reality its a world thing like tutorial step help)
                    if (item.forceFocus)
                    {
                        CloseWorldSpaceItem(lookAtDesktopMessage);
                    }
                }
            }
            return true;
        }

        return false;
    }

    bool CloseWorldSpaceItem(VRTKUIItem item)
    {
        //Verify inclusion
        if(worldSpaceItems.Contains(item))
        {
            //Remove from state list
            worldSpaceItems.Remove(item);

			//Since we're only using one of these canvases now can be a bit more simple (at least for resetting position after dismissing)
			if (worldSpaceItems.Count == 0)
            {
                worldSpaceCanvas.transform.position = hidePosition; //Put off stage
                if(item.forceFocus) { PauseVR(false); }
            }          

            return true;
        }
        return false;
    }
    
    //A clear path to control the simulator (important that we set back to Awake() state if not)(only thing I ended up using the fucking method for is resetting the tut UI when closing)
    void PauseSimulator(bool pause)
    {

        if (simulator == null)
        {
            simulator = VRTK_SharedMethods.FindEvenInactiveComponent<SDK_InputSimulator>(true); //Either simulator: the VRSimulator's InputSimulator or my own plugin version
        }

        if(simulator != null)
        {
            Camera simulatorCamera = simulator.GetComponentInChildren<Camera>(true);
            VRTKUtilities.PauseInput(pause); //Let the utility take care of that

            if (simulator.gameObject.activeInHierarchy)
            {
                Cursor.lockState = pause ? CursorLockMode.None : CursorLockMode.Locked;
                Cursor.visible = pause; //Starts as True by default (not wrapped in anything), so if were resetting it for first go the cursor will show.  Later calls (whatever) are fine and will get called as if nothings happend if output same as state.
            }
            
            if (pause) //Toggle Cameras
            {
                 //Swap around cameras if were proactively using the simulator (if its disabled we're in VR)
                TransformHelpers.CopyGlobalTransform(simulatorUICamera.transform, simulatorCamera.transform,true,true,false); //Copy, match the transform of the simulator's camera (playerControls & others dependent on current position of simulation Camera)
                simulatorCamera.gameObject.SetActive(false); //Turn off simulator camera
                simulatorUICamera.SetActive(true); //Turn on sim UI camera
            }
            else //when returning to sim
            {
                simulatorUICamera.SetActive(false);
                simulatorCamera.gameObject.SetActive(true); //Turn the simulator camera back on
            }
            
        }
    }

    void PauseVR(bool pause)
    {
        //The world object follow script takes care of enabling this as needs be
        VRTKUtilities.PauseInput(pause); //Makes sure inputs aren't running on SDK side
        if (pause)
        {
            //Put the confinement under the user in the event they start moving (ie. menu, then moving to go check out more config walls)
            Transform playArea = VRTK_DeviceFinder.PlayAreaTransform();
            solitaryConfinement.transform.position = playArea.transform.position; //Not moving rotation
        }

        solitaryConfinement.SetActive(pause);
    }
    #endregion

    #region Neat Things 2
    private void OnDestroy() //Destroying the manager on reset to Tut01 DOES happen.  So give back cursor control
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    #endregion
    #region utilities
    static Vector3 hidePosition = new Vector3(0f, -100f, 0f); //If we need to leave a canvas where it is despite enabled status

    //We need these for switching behavior and optomizing how the canvases are used
    SDK_InputSimulator simulator;

    #endregion
}
