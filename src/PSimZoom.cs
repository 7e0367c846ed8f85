using UnityEngine;
using VRTK;


/// <summary>
/// Like a FOV zoom, but better (reset transform to origin, then move foward/back adjusting FOV)
/// If you want to have a fixed relative position, try and achieve it by adjusting cameraArmX_Left/Z_Back instead of this
/// </summary>
public class PSimZoom : MonoBehaviour
{
    #region editor properties
    public KeyCode toggleZoomKey = KeyCode.LeftControl; //Control is just going to toggle, not power zoom, good enough for the explorer though

    //Relative Adjustments
    public float currentZoom = .25f; //.25f will give you close-up at start, but better ot choose a nice position from start and not bother setting this.

    //Clamps
    public float zoomMin = .25f; //For relative camera adjustments, Z means Left (+) Right (-)
    public float zoomMax = .5f;
    public float scrollStepSize = .1f;

    //I like to see what the player will see 
    public float zoomTransitionSpeed = 5f; //speed which we'll transition to the new camera pos (inverse to transition time)

    [Header("Player Movement Multipliers")]
    public float zoomMovementMultiplier = 1; //Allowing size of relative position to determine move/turn speed and doing it with out own ratios.  
    public float zoomRotationMultiplier = 1;
    public float zoomSprintMultiplier = 1;

    [Header("Camera Adjustments")]
    public float zoomFOV = 50f;

    #endregion

    #region Working
    public bool zoomMode = false;
    public GameObject zoomIndicator; //In case you want an "enlarge" effect over the camera.

    #region SDK Operations
    protected InteractionSystem.SDK_PSimInputSimulator inputSimulator; //Different from my base simulator class, search was going through all the other abstracted inherrits and I'm namespacing this as well to make it's own folder set.  Just tryna keep things tidy.
    protected Camera simulatorCamera;

    //Saved For Reset
    protected Vector3 standardCameraPosition; //The camera arm is on it's own so to not mess with both we use relative value.  ie. Will rotate around position of cameraArmX_Left/Z_Back then return to reset transform
    protected float standardFOV;
    protected float savedMoveMultiplier; //To keep track of original multipliers
    protected float savedRotationMultiplier;
    protected float savedSprintMultiplier;
    #endregion

    #region runtime updates
    protected virtual void Awake()
    {
        VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected virtual void OnDestroy()
    {
        VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected virtual void OnEnable()
    {
        inputSimulator = GetComponent<InteractionSystem.SDK_PSimInputSimulator>();
        if (inputSimulator != null)
        {
            simulatorCamera = inputSimulator.GetComponentInChildren<Camera>(true);
            standardCameraPosition = simulatorCamera.transform.localPosition;
            standardFOV = simulatorCamera.fieldOfView;
        }
    }

    protected virtual void Update()
    {
        if (!inputSimulator.enabled) { return; } //Simulator input is paused

        #region Check Toggle
        if (Input.GetKeyDown(toggleZoomKey))
        {
            //Toggle zoom mode
            zoomMode = !zoomMode;

            //Make the player juuust a touch slower when greater than 0
            if (zoomMode)
            {
                savedMoveMultiplier = inputSimulator.playerMoveMultiplier; //Save simulator player (non - explorer) - values for reset
                savedRotationMultiplier = inputSimulator.playerRotationMultiplier;
                savedSprintMultiplier = inputSimulator.playerSprintMultiplier;

                inputSimulator.playerMoveMultiplier = zoomMovementMultiplier;
                inputSimulator.playerRotationMultiplier = zoomRotationMultiplier;
                inputSimulator.playerSprintMultiplier = zoomSprintMultiplier;
            }
            else
            {
                //return to original vlaues, can mostly work on a flip flop as long as things don't get stuck when turning off
                inputSimulator.playerMoveMultiplier = savedMoveMultiplier;
                inputSimulator.playerRotationMultiplier = savedRotationMultiplier;
                inputSimulator.playerSprintMultiplier = savedSprintMultiplier;

                savedMoveMultiplier = -1;
                savedRotationMultiplier = -1;
                savedSprintMultiplier = -1;
            }
        }

        #endregion

        #region Update multipliers
        UpdateZoomPosition();
        UpdateFOV(); //Done as relative properties not as standards        

        //Update zoom indicator
        if (zoomIndicator != null)
        {
            if (zoomIndicator.activeSelf != zoomMode)
            {
                zoomIndicator.SetActive(zoomMode);
            }
        }
        #endregion
    }

    //Rotate around the new position
    protected virtual void UpdateZoomPosition()
    {
        Vector3 zoomPos = standardCameraPosition; //Reset transform
        if (zoomMode)
        {
            currentZoom += Input.mouseScrollDelta.y * scrollStepSize;
            currentZoom = Mathf.Clamp(currentZoom, zoomMin, zoomMax);

            //Greatness
            zoomPos += new Vector3(0, 0, currentZoom);
        }

        simulatorCamera.transform.localPosition = Vector3.MoveTowards(simulatorCamera.transform.localPosition, zoomPos, zoomTransitionSpeed * Time.deltaTime); //Nice Zoom! //Should probably have time test first incase it can bounce around the final destination (lower movespeed or unlock does it for me anyway)

        inputSimulator.UpdateControllers(); //Harass the simulator to face direction front and center
    }

    protected virtual void UpdateFOV()
    {
        float targetFOV = zoomMode ? zoomFOV : standardFOV;
        simulatorCamera.fieldOfView = Mathf.MoveTowards(simulatorCamera.fieldOfView, targetFOV, zoomTransitionSpeed * Time.deltaTime);
    }
    #endregion
    #endregion
}
