/*
 * Simulates a single VR controller with keyboard and mouse. On enable it resets the key bindings,
 * finds the rig's child objects and pushes the button mapping to the simulated controller SDK.
 * Each frame Update handles the hint, mouse-lock and zoom toggles, eases the head camera along its
 * local z while zooming, turns the body with horizontal mouse movement and the neck with vertical
 * movement, moves the rig with the movement keys, and forwards the touch keys to AuxInput as the
 * touch modifier plus a button. Last, it pins the right hand at a fixed offset from the head
 * camera. Zoom mode scales down both movement and mouse turning.
 */
using UnityEngine.UI;
using VRTK;
using UnityEngine;
using System.Collections.Generic;
using System;

public class InputSimulator : SDK_InputSimulator
{
    public KeyCode touchpadTouch; // Specifically map to VR_TouchpadTouch if you're using Touch & want to simulate hovering
    public KeyCode triggerTouch; // Specifically map to VR_TriggerTouch if you're using Touch & want to simulate hovering
    public KeyCode zoomKey = KeyCode.LeftControl;
    /// <summary>
    /// Forward offset added to the head camera's resting local z while zoom mode is on, kept within
    /// zoomMin..zoomMax by UpdateZoomPosition.
    /// </summary>
    public float zoom = 0.4f;
    public float zoomMin = 0.25f;
    public float zoomMax = 0.6f;
    /// <summary>
    /// Largest distance per second the camera travels toward its zoom target, so a 0.4 jump at
    /// speed 5 takes about 0.08 s.
    /// </summary>
    public float zoomSpeed = 5f;

    /// <summary>
    /// Scales movement and mouse turning while zoomed; at 0.5 the rig moves and turns at half
    /// speed, and the sprint multiplier is ignored.
    /// </summary>
    public float zoomMovementMultiplier = 0.5f;
    public float zoomRotationMultiplier = 0.5f;

    [Tooltip("The position of the controller relative to the Neck")]
    public Vector3 controllerPosition = new Vector3(0, -0.15f, 0.3f);
    /// <summary>
    /// Euler offset in degrees, applied after the camera's rotation to tilt the hand.
    /// </summary>
    public Vector3 controllerRotation = Vector3.zero;

    protected Camera headCamera;
    protected bool zoomMode;
    /// <summary>
    /// Camera local position captured at enable; the zoom target is measured from it, and turning
    /// zoom off glides the camera back to it.
    /// </summary>
    protected Vector3 standardCameraPosition;

    /// <summary>
    /// Runs first in OnEnable and overwrites the inherited settings and the two touch keys, so
    /// values set on these fields before enabling do not survive it.
    /// </summary>
    protected virtual void SetVariables()
    {
        leftHandColor = Color.clear; // We don't want a second hand
        mouseMovementKey = KeyCode.None; // Rotate on Right Click is false
        changeHands = KeyCode.None; // We don't need a hand button; single-handed controllers just change what is showing now
        handsOnOff = KeyCode.None; // We don'thave a hands on off button for single-handed controllers
        rotationPosition = KeyCode.None; // We don't have a rotate on right-click
        changeAxis = KeyCode.None; // We don't have any extra axes aside from horizontal vertical for this

        touchModifier = KeyCode.PageUp; // We are in Touching mode for hover events
        hairTouchModifier = KeyCode.PageDown; // We are in Touching mode for hover events

        lockMouseToView = true;
        mouseMovementInput = MouseInputMode.Always;
        rightHandColor = Color.cyan; // Override default
        distancePickupModifier = KeyCode.None; // We don't have distance stuff
        distancePickupRight = KeyCode.None; // We don't have distance stuff
        distancePickupLeft = KeyCode.None; // We don't have a left-hand, actually.

        // Input Overrides
        touchpadAlias = KeyCode.Space;
        gripAlias = KeyCode.F;
        triggerAlias = KeyCode.Mouse0;
        buttonOneAlias = KeyCode.Mouse1;
        toggleControlHints = KeyCode.F1;
        toggleMouseLock = KeyCode.Escape;
        // Shares F1 with toggleControlHints, so a single press both toggles the hints and acts as
        // button two.
        buttonTwoAlias = KeyCode.F1; // Used as the menu button in the editor
        startMenuAlias = KeyCode.None; // We don't have a start menu. The button two alias will do fine instead.

        touchpadTouch = KeyCode.None;
        triggerTouch = KeyCode.None;
    }

    // Most of the below is copied/modified from the original class.
    // The major departures from the original class are the zoom and controller placement code
    // and the new UpdateRotation method.
    protected override void OnEnable()
    {
        // Must come before the mapping dictionary below is built, since that dictionary reads the
        // aliases set here.
        SetVariables();

        // Child paths are fixed; Find returns null for a missing child and the chained gameObject
        // access then throws, so the rig must contain these children.
        hintCanvas = transform.Find("Canvas/Control Hints").gameObject;
        crossHairPanel = transform.Find("Canvas/CrosshairPanel").gameObject;
        hintText = hintCanvas.GetComponentInChildren<Text>();

        rightHand = transform.Find("RightHand");
        // Both hands stay inactive while colors and controllers are set up; only the right one is
        // activated again further down.
        rightHand.gameObject.SetActive(false);
        leftHand = transform.Find("LeftHand");
        leftHand.gameObject.SetActive(false);
        leftHandHorizontalAxisGuide = leftHand.Find("Guides/HorizontalPlane");
        leftHandVerticalAxisGuide = leftHand.Find("Guides/VerticalPlane");
        rightHandHorizontalAxisGuide = rightHand.Find("Guides/HorizontalPlane");
        rightHandVerticalAxisGuide = rightHand.Find("Guides/VerticalPlane");
        currentHand = rightHand;
        oldPos = Input.mousePosition;
        neck = transform.Find("Neck");

        SetHandColor(leftHand, leftHandColor);
        SetHandColor(rightHand, rightHandColor);

        rightController = rightHand.GetComponent<SDK_ControllerSim>();
        leftController = leftHand.GetComponent<SDK_ControllerSim>();

        // Only the right controller is selected, since the left hand stays hidden.
        rightController.selected = true;
        leftController.selected = false;

        destroyed = false;

        // The mapping is pushed only when the active controller SDK is the simulator one; with any
        // other SDK the cast gives null and the block is skipped.
        SDK_SimController simController = VRTK_SDK_Bridge.GetControllerSDK() as SDK_SimController;
        if (simController != null)
        {
            // Keys are the button names the simulated controller is given; values are whatever
            // SetVariables assigned, including None for StartMenu.
            Dictionary<string, KeyCode> inputList = new Dictionary<string, KeyCode>();
            inputList.Add("Trigger", triggerAlias);
            inputList.Add("Grip", gripAlias);
            inputList.Add("TouchpadPress", touchpadAlias);
            inputList.Add("ButtonOne", buttonOneAlias);
            inputList.Add("ButtonTwo", buttonTwoAlias);
            inputList.Add("StartMenu", startMenuAlias);
            inputList.Add("TouchModifier", touchModifier);
            inputList.Add("HairTouchModifier", hairTouchModifier);

            simController.SetKeyMappings(inputList);
        }

        rightHand.gameObject.SetActive(true);
        leftHand.gameObject.SetActive(false);
        crossHairPanel.SetActive(false);
        // Passing true also searches inactive children, so a disabled camera is still found.
        headCamera = neck.GetComponentInChildren<Camera>(true);
        standardCameraPosition = headCamera.transform.localPosition;
    }

    /// <summary>
    /// Losing window focus releases the mouse and regaining it captures it again; Update applies
    /// the cursor state on the next frame.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        lockMouseToView = focus;
    }

    /// <summary>
    /// Order matters: toggles and cursor state come first, then zoom and rotation, then movement,
    /// hints and finally the hand, each step reading state the earlier ones set.
    /// </summary>
    protected override void Update()
    {
        if (Input.GetKeyDown(toggleControlHints))
        {
            showControlHints = !showControlHints;
        }

        // Escape releases the mouse only while it is captured, and a left click captures it again
        // only while it is released.
        if (lockMouseToView)
        {
            if (Input.GetKeyDown(toggleMouseLock))
            {
                lockMouseToView = false;
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                lockMouseToView = true;
            }
        }

        // SetVariables sets Always, so this branch runs only if mouseMovementInput is changed
        // after enable.
        if (mouseMovementInput == MouseInputMode.RequiresButtonPress)
        {
            if (lockMouseToView)
            {
                Cursor.lockState = Input.GetKey(mouseMovementKey) ? CursorLockMode.Locked : CursorLockMode.None;
            }
            else if (Input.GetKeyDown(mouseMovementKey))
            {
                oldPos = Input.mousePosition;
            }
        }
        else
        {
            // The cursor is hidden whenever it is locked and shown otherwise.
            Cursor.lockState = lockMouseToView ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = !lockMouseToView;
        }

        if (Input.GetKeyDown(zoomKey))
        {
            zoomMode = !zoomMode;
        }
        // Runs every frame even with zoom off, so switching zoom off eases the camera back to its
        // rest position.
        UpdateZoomPosition();
        

        UpdateRotation();

        // sprintMultiplier is read only by UpdatePosition's non-zoom branch.
        if (Input.GetKey(sprint))
        {
            sprintMultiplier = playerSprintMultiplier;
        }
        else
        {
            sprintMultiplier = 1;
        }

        // Each phase of the touch key (down, held, up) goes to AuxInput as the same phase of both
        // the touch modifier and the touchpad alias, the pair mapped as TouchModifier and
        // TouchpadPress in OnEnable.
        if (Input.GetKeyDown(touchpadTouch))
        {
            AuxInput.SetKeyDown(touchModifier);
            AuxInput.SetKeyDown(touchpadAlias);
        }
        else if (Input.GetKey(touchpadTouch))
        {
            AuxInput.SetKey(touchModifier);
            AuxInput.SetKey(touchpadAlias);
        }
        else if (Input.GetKeyUp(touchpadTouch))
        {
            AuxInput.SetKeyUp(touchModifier);
            AuxInput.SetKeyUp(touchpadAlias);
        }
        // Same forwarding for the trigger touch key, paired with the trigger alias; the two blocks
        // are independent, so both can fire in one frame.
        if (Input.GetKeyDown(triggerTouch))
        {
            AuxInput.SetKeyDown(touchModifier);
            AuxInput.SetKeyDown(triggerAlias);
        }
        else if (Input.GetKey(triggerTouch))
        {
            AuxInput.SetKey(touchModifier);
            AuxInput.SetKey(triggerAlias);
        }
        else if (Input.GetKeyUp(triggerTouch))
        {
            AuxInput.SetKeyUp(touchModifier);
            AuxInput.SetKeyUp(triggerAlias);
        }

        // Movement runs after rotation, so it uses this frame's body heading.
        UpdatePosition();
        UpdateHints();

        // The hand is placed last, after body, neck and zoom changes, so it matches the camera's
        // final pose for this frame.
        rightHand.position = headCamera.transform.TransformPoint(controllerPosition);
        rightHand.rotation = headCamera.transform.rotation * Quaternion.Euler(controllerRotation);
    }

    protected virtual void UpdateZoomPosition()
    {
        Vector3 toPosition = standardCameraPosition;

        if (zoomMode)
        {
            // Each scroll notch shifts zoom by 0.1; from 0.4, two notches give 0.6, and a third
            // gives 0.7, which is clamped to zoomMax 0.6.
            zoom += Input.mouseScrollDelta.y * 0.1f;
            zoom = Mathf.Clamp(zoom, zoomMin, zoomMax);
            toPosition += new Vector3(0, 0, zoom);
        }

        // MoveTowards caps each frame's step at zoomSpeed * deltaTime and never overshoots; at
        // speed 5 and 60 fps a step is at most about 0.083.
        headCamera.transform.localPosition = Vector3.MoveTowards(headCamera.transform.localPosition, toPosition, zoomSpeed * Time.deltaTime);
    }

    protected override void UpdatePosition()
    {
        // Per-frame distance; with deltaTime 0.02 and playerMoveMultiplier 5, zoom gives 0.02 * 5
        // * 0.5 = 0.05, and without zoom sprint scales it instead.
        float multiplier = 0;
        if (zoomMode)
        {
            multiplier = Time.deltaTime * playerMoveMultiplier * zoomMovementMultiplier;
        }
        else
        {
            multiplier = Time.deltaTime * playerMoveMultiplier * sprintMultiplier;
        }

        // Forward beats backward and left beats right when both are held, but a forward and a
        // sideways key add up, so diagonal travel is about 1.41 times faster.
        if (Input.GetKey(moveForward))
        {
            // transform.forward is already a world direction, so the move is applied in world
            // space; in self space the rotation would be applied twice.
            transform.Translate(transform.forward * multiplier, Space.World);
        }
        else if (Input.GetKey(moveBackward))
        {
            transform.Translate(-transform.forward * multiplier, Space.World);
        }
        if (Input.GetKey(moveLeft))
        {
            transform.Translate(-transform.right * multiplier, Space.World);
        }
        else if (Input.GetKey(moveRight))
        {
            transform.Translate(transform.right * multiplier, Space.World);
        }
    }

    protected override void UpdateRotation()
    {
        Vector3 mouseDelta = GetMouseDelta();

        // Rotation is skipped unless the cursor is locked, as required by IsAcceptingMouseInput
        // below.
        if (IsAcceptingMouseInput())
        {
            // Body rotation
            Vector3 eul = transform.localRotation.eulerAngles;
            if (zoomMode)
            {
                eul.y += (mouseDelta * playerRotationMultiplier * zoomRotationMultiplier).x;
            }
            else
            {
                eul.y += (mouseDelta * playerRotationMultiplier).x;
            }
            transform.localRotation = Quaternion.Euler(eul);

            // Head rotation
            eul = neck.rotation.eulerAngles;
            // eulerAngles gives pitch in 0..360; values above 180 become negative, for example 350
            // becomes -10, so the range test below works.
            if (eul.x > 180)
            {
                eul.x -= 360;
            }
            // Pitch changes only while strictly inside ±80, and the clamp to ±79 keeps it there,
            // so the neck cannot pass vertical; if something else puts it beyond 80, mouse pitch
            // stops.
            if (eul.x < 80 && eul.x > -80)
            {
                if (zoomMode)
                {
                    // Vertical mouse delta is negated because a negative x rotation tilts the view
                    // up in Unity, so moving the mouse up looks up.
                    eul.x += (mouseDelta * playerRotationMultiplier * zoomRotationMultiplier).y * -1;
                }
                else
                {
                    eul.x += (mouseDelta * playerRotationMultiplier).y * -1;
                }
                eul.x = Mathf.Clamp(eul.x, -79f, 79f);
                // Written through the world rotation, with the y and z just read from
                // neck.rotation written back unchanged.
                neck.rotation = Quaternion.Euler(eul);
            }
        }
    }

    protected override void UpdateHints()
    {
        string hints = "";
        // Rebuilt each frame from the current bindings; bold wraps a key name in rich-text bold
        // tags.
        Func<KeyCode, string> bold = (KeyCode k) => { return "<b>" + k.ToString() + "</b>"; };

        if (showControlHints)
        {
            hints += "Hide Control Hints: " + bold(toggleControlHints) + "\n";
            hints += "Show Mouse: " + bold(toggleMouseLock) + "\n";
            // Key names are joined with no separator, so keys W, A, S and D give WASD.
            string moveChars = moveForward.ToString() + moveLeft.ToString() + moveBackward.ToString() + moveRight.ToString();
            hints += "Move Player: <b>" + moveChars + "</b>\n";
            if (zoomMode)
            {
                // The sprint line is left out while zoomed because sprint has no effect then.
                hints += "\n\nToggle Zoom: " + bold(zoomKey) + "\n";
                hints += "Increase/Decrease Zoom: <b>Scroll Wheel</b>\n\n";
            }
            else
            {
                hints += "Sprint Modifier: " + bold(sprint) + "\n\n";
                hints += "Toggle Zoom: " + bold(zoomKey) + "\n\n\n";
            }
            hints += "Toggle Pointer: " + bold(touchpadAlias) + "\n";
            hints += "Toggle Grab Object: " + bold(gripAlias) + "\n";
        }
        else
        {
            hints += "Show Control Hints: " + bold(toggleControlHints);
        }

        // TrimEnd removes the trailing newlines left after the last hint line.
        hintText.text = hints.TrimEnd();
    }

    protected override bool IsAcceptingMouseInput()
    {
        // Adds a cursor-lock requirement to the base check, so a released mouse never turns the
        // view.
        return Cursor.lockState == CursorLockMode.Locked && base.IsAcceptingMouseInput();
    }
}
