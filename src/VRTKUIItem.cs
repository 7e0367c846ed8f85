using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using VRTK;

/// <summary>
/// Attach this to anything you wish to treat as a VRTK UI element managed by VRTKUIManager
/// (ie. things that handle requests from VRTKUIManager to toggle visibility, after which will pause/unpause SDK controls)
/// </summary>
public class VRTKUIItem : MonoBehaviour {

    #region state variables
    public VRTKUIItemLocation location; //Where should this UI element go? (Overlay vs. World)
    public bool forceFocus; //Should this element ignore previously open things? (Only notable for worldspace (when currentSDK == VR))
    public int priority; //Lower number === on top
    public bool IsOpen { get { return VRTKUIManager.instance.IsItemOpen(this); }} //Getter Property for UIManager (current state open yes/no)
    #endregion

    #region Neat Things
    protected void OnEnable()
    {
        if (!IsOpen)
        {
            bool creationSuccessful = VRTKUIManager.instance.OpenItem(this);
            if (!creationSuccessful)
            {
                gameObject.SetActive(false);
            }
        } 
    }
    
    protected void OnDisable()
    {
        VRTKUIManager.instance.CloseItem(this);
    }
    #endregion 
}
