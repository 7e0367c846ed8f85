/*
 * Mirrors one VR controller's input events from the owning client to its remote copies over Beam
 * RPCs. On the owner, OnControllerReady binds to the VRTK_ControllerEvents of the matching hand,
 * and Listen hooks one handler per event. Each handler checks its group flag and sends a control
 * name and an action name through SendControllerEvent. On remote copies, RPC_OnControllerEvent
 * joins those names into an "On..." method name and invokes it on the FakeControllerEvents of
 * networkController if the name is listed. The owner also sends the controller type and,
 * optionally, the render model name, so remote copies can match their visuals.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using VRTK;
using BeamNetworking;

public class VRTKControllerView : MonoBehaviourBeam
{
    /// <summary>
    /// Only a VRTK_ControllerReference whose hand equals controllerHand is adopted in
    /// OnControllerReady, so each instance mirrors a single hand.
    /// </summary>
    [Header("Controller Settings")]
    public SDK_BaseController.ControllerHand controllerHand;
    public GameObject networkController = null;
    /// <summary>
    /// Assigned at runtime from controllerReference.scriptAlias in OnControllerReady and cleared in
    /// OnDisable; it is also compared against incoming aliases so the same alias is not bound
    /// twice.
    /// </summary>
    public GameObject localController = null;
    /// <summary>
    /// When true, enabling the local controller sends its SteamVR render model name to the other
    /// clients; when false, no model RPC is sent.
    /// </summary>
    public bool trackControllerModel = false;

    /// <summary>
    /// Custom leaves the per-group flags as set by hand; every other value makes SetQuickSelect
    /// overwrite all of them each frame.
    /// </summary>
    public enum EventQuickSelect { Custom, None, All, ButtonOnly, AxisOnly, SenseAxisOnly }
    [Header("Quick Select")]
    public EventQuickSelect quickSelect = EventQuickSelect.All;

    /// <summary>
    /// Button flags gate every discrete action for a control (press, release, touch, hairline,
    /// click) on the sending side only; remote copies do no filtering.
    /// </summary>
    [Header("Button Events")]
    public bool triggerButtonEvents = true;
    public bool gripButtonEvents = true;
    public bool touchpadButtonEvents = true;
    public bool touchpadTwoButtonEvents = true;
    public bool buttonOneButtonEvents = true;
    public bool buttonTwoButtonEvents = true;
    public bool startMenuButtonEvents = true;

    /// <summary>
    /// Axis flags gate only the AxisChanged events, which can fire often while a control moves,
    /// separately from that control's button actions.
    /// </summary>
    [Header("Axis Events")]
    public bool triggerAxisEvents = true;
    public bool gripAxisEvents = true;
    public bool touchpadAxisEvents = true;
    public bool touchpadTwoAxisEvents = true;

    /// <summary>
    /// Sense axis flags gate the SenseAxisChanged events for the trigger, touchpad and the three
    /// finger sensors.
    /// </summary>
    [Header("Sense Axis Events")]
    public bool triggerSenseAxisEvents = true;
    public bool touchpadSenseAxisEvents = true;
    public bool middleFingerSenseAxisEvents = true;
    public bool ringFingerSenseAxisEvents = true;
    public bool pinkyFingerSenseAxisEvents = true;

    /// <summary>
    /// When true, both sending and receiving ends log the "On" + button + action method name with
    /// this object as context.
    /// </summary>
    [Header("FOR TESTING")]
    public bool debugging = false;

    /// <summary>
    /// Events source of the bound local controller; null until OnControllerReady binds one and
    /// again after OnDisable, and Listen does nothing while it is null.
    /// </summary>
    protected VRTK_ControllerEvents localControllerEvents;
    /// <summary>
    /// Target of replayed events on remote copies. It is read once in Awake, so networkController
    /// must be assigned before the component wakes.
    /// </summary>
    protected FakeControllerEvents networkControllerEvents;

    /// <summary>
    /// Lists the only method names RPC_OnControllerEvent will look up by reflection. A received
    /// button and action pair whose joined name is not here is dropped, so a new event type must be
    /// added both to this set and to the sending handlers.
    /// </summary>
    private static readonly HashSet<string> controllerEventMethods = new HashSet<string>
    {
        "OnControllerEnabled", "OnControllerDisabled", "OnControllerIndexChanged",
        "OnTriggerPressed", "OnTriggerReleased", "OnTriggerTouchStart", "OnTriggerTouchEnd",
        "OnTriggerHairlineStart", "OnTriggerHairlineEnd", "OnTriggerClicked", "OnTriggerUnclicked",
        "OnTriggerAxisChanged", "OnTriggerSenseAxisChanged",
        "OnGripPressed", "OnGripReleased", "OnGripTouchStart", "OnGripTouchEnd",
        "OnGripHairlineStart", "OnGripHairlineEnd", "OnGripClicked", "OnGripUnclicked", "OnGripAxisChanged",
        "OnTouchpadPressed", "OnTouchpadReleased", "OnTouchpadTouchStart", "OnTouchpadTouchEnd",
        "OnTouchpadAxisChanged", "OnTouchpadSenseAxisChanged",
        "OnTouchpadTwoPressed", "OnTouchpadTwoReleased", "OnTouchpadTwoTouchStart", "OnTouchpadTwoTouchEnd",
        "OnTouchpadTwoAxisChanged",
        "OnButtonOnePressed", "OnButtonOneReleased", "OnButtonOneTouchStart", "OnButtonOneTouchEnd",
        "OnButtonTwoPressed", "OnButtonTwoReleased", "OnButtonTwoTouchStart", "OnButtonTwoTouchEnd",
        "OnStartMenuPressed", "OnStartMenuReleased",
        "OnMiddleFingerSenseAxisChanged", "OnRingFingerSenseAxisChanged", "OnPinkyFingerSenseAxisChanged"
    };

    /// <summary>
    /// Reads FakeControllerEvents before OnEnable runs, which on the owner destroys
    /// networkController; a null result only makes RPC_OnControllerEvent skip every event.
    /// </summary>
    protected virtual void Awake()
    {
        this.networkControllerEvents = this.networkController.GetComponent<FakeControllerEvents>();
    }

    #region Network Controller to Local Controller and RPCs
    /// <summary>
    /// Binds this view to a newly ready local controller. All three conditions must hold: the hand
    /// matches, this client owns the view, and the alias differs from the one already held, so a
    /// repeated call for the same alias does nothing.
    /// </summary>
    public virtual void OnControllerReady(VRTK_ControllerReference controllerReference)
    {
        if (controllerReference.hand == this.controllerHand && this.beamView.IsMine && this.localController != controllerReference.scriptAlias)
        {
            // Unsubscribes from the old controller's events before the fields are replaced; doing
            // it afterwards would leave the old handlers attached to the previous events object.
            this.Listen(false);
            this.localController = controllerReference.scriptAlias;
            this.localControllerEvents = this.localController.GetComponent<VRTK_ControllerEvents>();

            // Subscribes to the new events object; if the alias has no VRTK_ControllerEvents the
            // field is null and Listen skips it.
            this.Listen(true);
            // Stores this view's beamView on the local controller through BeamViewReference,
            // adding the component when it is missing.
            SharedMethods.GetOrAddComponent<BeamViewReference>(this.localController).beamView = this.beamView;

            SDK_BaseController.ControllerType controllerType = VRTK_DeviceFinder.GetCurrentControllerType(controllerReference);
            // The enum goes over the wire as an int and is cast back in RPC_ControllerTypeSet, so
            // both ends must share the same enum numbering.
            int asIntForTransfer = (int)controllerType;
            // Sent with RpcTarget.OthersBuffered, unlike the per-event RPCs that use
            // RpcTarget.Others.
            this.beamView.RPC("RPC_ControllerTypeSet", RpcTarget.OthersBuffered, asIntForTransfer);
        }
    }

    /// <summary>
    /// Runs from DoControllerEnabled right after the Enabled event is sent, so the model name is
    /// resent each time the local controller is enabled.
    /// </summary>
    protected virtual void OnLocalControllerEnabled(VRTK_ControllerReference controllerReference)
    {
        if (this.trackControllerModel == true)
        {
            // Searches the controller model's children, including the model object itself, for a
            // SteamVR_RenderModel; when none is found, no RPC is sent.
            SteamVR_RenderModel renderModel = controllerReference.model.GetComponentInChildren<SteamVR_RenderModel>();
            if (renderModel != null)
                this.beamView.RPC("RPC_SteamVRRenderModelSet", RpcTarget.OthersBuffered, renderModel.renderModelName);
        }

    }

    /// <summary>
    /// Receives the owner's controller type on remote copies. The IsMine check makes a call on the
    /// owning client do nothing.
    /// </summary>
    [BeamRPC]
    protected virtual void RPC_ControllerTypeSet(int controllerType)
    {
        if (this.beamView.IsMine == false)
        {
            SDK_BaseController.ControllerType rControllerType = (SDK_BaseController.ControllerType)controllerType;
            // Searches this object's hierarchy with includeInactive set, so a switcher on a
            // disabled child is still found; without a switcher the type is ignored.
            ControllerSettingsSwitcher2 switcher = GetComponentInChildren<ControllerSettingsSwitcher2>(includeInactive: true);
            if (switcher != null)
            {
                switcher.ControllerTypeSet(rControllerType);
            }
        }
    }

    /// <summary>
    /// Receives the owner's render model name on remote copies and passes it to the renderer under
    /// networkController.
    /// </summary>
    [BeamRPC]
    protected virtual void RPC_SteamVRRenderModelSet(string renderModelName)
    {
        if (this.beamView.IsMine == false)
        {
            // Unlike RPC_ControllerTypeSet, this uses the default GetComponentInChildren, which
            // skips inactive objects, and searches networkController instead of this object.
            SteamVRControllerRenderer switcher = this.networkController.GetComponentInChildren<SteamVRControllerRenderer>();
            if (switcher != null)
            {
                if (debugging == true)
                    Debug.Log(this.name + " - RPC_SteamVRRenderModelSet - " + renderModelName, this);
                switcher.SetModel(renderModelName);
            }
        }
    }

    #endregion

    public virtual void OnEnable()
    {
        if (this.beamView.IsMine == true)
        {
            // Unity's Destroy is deferred to the end of the frame, so networkController still
            // exists during the rest of this call.
            Destroy(this.networkController);
        }
        else
        {
            // Skipped when networkController is this same object or already has a
            // BeamViewReference, so re-enabling adds no second component.
            if (this.networkController != this.gameObject && this.networkController.GetComponent<BeamViewReference>() == null)
            {
                BeamViewReference beamViewReference = this.networkController.AddComponent<BeamViewReference>();
                beamViewReference.beamView = this.beamView;
            }
        }
    }

    /// <summary>
    /// The beamView null check allows disabling before a view is set. Clearing localController
    /// means a later OnControllerReady with the same alias passes its inequality check and
    /// subscribes again.
    /// </summary>
    public virtual void OnDisable()
    {
        if (this.beamView != null && this.beamView.IsMine == true)
        {
            this.Listen(false);
            this.localController = null;
            this.localControllerEvents = null;
        }
    }

    #region ControllerEvents

    /// <summary>
    /// Adds or removes one handler for each VRTK controller event on localControllerEvents. Removal
    /// builds new delegates, which still match the ones added because C# delegate equality compares
    /// target and method. The add branch and the remove branch must list the same events, or
    /// handlers can stay attached after a rebind or OnDisable.
    /// </summary>
    protected virtual void Listen(bool listen)
    {
        if (listen == true && this.localControllerEvents != null)
        {
            this.localControllerEvents.TriggerPressed += new ControllerInteractionEventHandler(DoTriggerPressed);
            this.localControllerEvents.TriggerReleased += new ControllerInteractionEventHandler(DoTriggerReleased);
            this.localControllerEvents.TriggerTouchStart += new ControllerInteractionEventHandler(DoTriggerTouchStart);
            this.localControllerEvents.TriggerTouchEnd += new ControllerInteractionEventHandler(DoTriggerTouchEnd);
            this.localControllerEvents.TriggerHairlineStart += new ControllerInteractionEventHandler(DoTriggerHairlineStart);
            this.localControllerEvents.TriggerHairlineEnd += new ControllerInteractionEventHandler(DoTriggerHairlineEnd);
            this.localControllerEvents.TriggerClicked += new ControllerInteractionEventHandler(DoTriggerClicked);
            this.localControllerEvents.TriggerUnclicked += new ControllerInteractionEventHandler(DoTriggerUnclicked);
            this.localControllerEvents.TriggerAxisChanged += new ControllerInteractionEventHandler(DoTriggerAxisChanged);
            this.localControllerEvents.TriggerSenseAxisChanged += new ControllerInteractionEventHandler(DoTriggerSenseAxisChanged);

            this.localControllerEvents.GripPressed += new ControllerInteractionEventHandler(DoGripPressed);
            this.localControllerEvents.GripReleased += new ControllerInteractionEventHandler(DoGripReleased);
            this.localControllerEvents.GripTouchStart += new ControllerInteractionEventHandler(DoGripTouchStart);
            this.localControllerEvents.GripTouchEnd += new ControllerInteractionEventHandler(DoGripTouchEnd);
            this.localControllerEvents.GripHairlineStart += new ControllerInteractionEventHandler(DoGripHairlineStart);
            this.localControllerEvents.GripHairlineEnd += new ControllerInteractionEventHandler(DoGripHairlineEnd);
            this.localControllerEvents.GripClicked += new ControllerInteractionEventHandler(DoGripClicked);
            this.localControllerEvents.GripUnclicked += new ControllerInteractionEventHandler(DoGripUnclicked);
            this.localControllerEvents.GripAxisChanged += new ControllerInteractionEventHandler(DoGripAxisChanged);

            this.localControllerEvents.TouchpadPressed += new ControllerInteractionEventHandler(DoTouchpadPressed);
            this.localControllerEvents.TouchpadReleased += new ControllerInteractionEventHandler(DoTouchpadReleased);
            this.localControllerEvents.TouchpadTouchStart += new ControllerInteractionEventHandler(DoTouchpadTouchStart);
            this.localControllerEvents.TouchpadTouchEnd += new ControllerInteractionEventHandler(DoTouchpadTouchEnd);
            this.localControllerEvents.TouchpadAxisChanged += new ControllerInteractionEventHandler(DoTouchpadAxisChanged);

            this.localControllerEvents.TouchpadTwoPressed += new ControllerInteractionEventHandler(DoTouchpadTwoPressed);
            this.localControllerEvents.TouchpadTwoReleased += new ControllerInteractionEventHandler(DoTouchpadTwoReleased);
            this.localControllerEvents.TouchpadTwoTouchStart += new ControllerInteractionEventHandler(DoTouchpadTwoTouchStart);
            this.localControllerEvents.TouchpadTwoTouchEnd += new ControllerInteractionEventHandler(DoTouchpadTwoTouchEnd);
            this.localControllerEvents.TouchpadTwoAxisChanged += new ControllerInteractionEventHandler(DoTouchpadTwoAxisChanged);
            // TouchpadSenseAxisChanged is hooked in the TouchpadTwo block, but its handler reports
            // the "Touchpad" control.
            this.localControllerEvents.TouchpadSenseAxisChanged += new ControllerInteractionEventHandler(DoTouchpadSenseAxisChanged);

            this.localControllerEvents.ButtonOnePressed += new ControllerInteractionEventHandler(DoButtonOnePressed);
            this.localControllerEvents.ButtonOneReleased += new ControllerInteractionEventHandler(DoButtonOneReleased);
            this.localControllerEvents.ButtonOneTouchStart += new ControllerInteractionEventHandler(DoButtonOneTouchStart);
            this.localControllerEvents.ButtonOneTouchEnd += new ControllerInteractionEventHandler(DoButtonOneTouchEnd);
            this.localControllerEvents.ButtonTwoPressed += new ControllerInteractionEventHandler(DoButtonTwoPressed);
            this.localControllerEvents.ButtonTwoReleased += new ControllerInteractionEventHandler(DoButtonTwoReleased);
            this.localControllerEvents.ButtonTwoTouchStart += new ControllerInteractionEventHandler(DoButtonTwoTouchStart);
            this.localControllerEvents.ButtonTwoTouchEnd += new ControllerInteractionEventHandler(DoButtonTwoTouchEnd);

            this.localControllerEvents.StartMenuPressed += new ControllerInteractionEventHandler(DoStartMenuPressed);
            this.localControllerEvents.StartMenuReleased += new ControllerInteractionEventHandler(DoStartMenuReleased);

            // Controller lifecycle events are always hooked and their handlers have no flag, so
            // quickSelect None still sends Enabled, Disabled and IndexChanged.
            this.localControllerEvents.ControllerEnabled += new ControllerInteractionEventHandler(DoControllerEnabled);
            this.localControllerEvents.ControllerDisabled += new ControllerInteractionEventHandler(DoControllerDisabled);
            this.localControllerEvents.ControllerIndexChanged += new ControllerInteractionEventHandler(DoControllerIndexChanged);

            this.localControllerEvents.MiddleFingerSenseAxisChanged += new ControllerInteractionEventHandler(DoMiddleFingerSenseAxisChanged);
            this.localControllerEvents.RingFingerSenseAxisChanged += new ControllerInteractionEventHandler(DoRingFingerSenseAxisChanged);
            this.localControllerEvents.PinkyFingerSenseAxisChanged += new ControllerInteractionEventHandler(DoPinkyFingerSenseAxisChanged);
        }
        else if (this.localControllerEvents != null)
        {
            this.localControllerEvents.TriggerPressed -= new ControllerInteractionEventHandler(DoTriggerPressed);
            this.localControllerEvents.TriggerReleased -= new ControllerInteractionEventHandler(DoTriggerReleased);
            this.localControllerEvents.TriggerTouchStart -= new ControllerInteractionEventHandler(DoTriggerTouchStart);
            this.localControllerEvents.TriggerTouchEnd -= new ControllerInteractionEventHandler(DoTriggerTouchEnd);
            this.localControllerEvents.TriggerHairlineStart -= new ControllerInteractionEventHandler(DoTriggerHairlineStart);
            this.localControllerEvents.TriggerHairlineEnd -= new ControllerInteractionEventHandler(DoTriggerHairlineEnd);
            this.localControllerEvents.TriggerClicked -= new ControllerInteractionEventHandler(DoTriggerClicked);
            this.localControllerEvents.TriggerUnclicked -= new ControllerInteractionEventHandler(DoTriggerUnclicked);
            this.localControllerEvents.TriggerAxisChanged -= new ControllerInteractionEventHandler(DoTriggerAxisChanged);
            this.localControllerEvents.TriggerSenseAxisChanged -= new ControllerInteractionEventHandler(DoTriggerSenseAxisChanged);

            this.localControllerEvents.GripPressed -= new ControllerInteractionEventHandler(DoGripPressed);
            this.localControllerEvents.GripReleased -= new ControllerInteractionEventHandler(DoGripReleased);
            this.localControllerEvents.GripTouchStart -= new ControllerInteractionEventHandler(DoGripTouchStart);
            this.localControllerEvents.GripTouchEnd -= new ControllerInteractionEventHandler(DoGripTouchEnd);
            this.localControllerEvents.GripHairlineStart -= new ControllerInteractionEventHandler(DoGripHairlineStart);
            this.localControllerEvents.GripHairlineEnd -= new ControllerInteractionEventHandler(DoGripHairlineEnd);
            this.localControllerEvents.GripClicked -= new ControllerInteractionEventHandler(DoGripClicked);
            this.localControllerEvents.GripUnclicked -= new ControllerInteractionEventHandler(DoGripUnclicked);
            this.localControllerEvents.GripAxisChanged -= new ControllerInteractionEventHandler(DoGripAxisChanged);

            this.localControllerEvents.TouchpadPressed -= new ControllerInteractionEventHandler(DoTouchpadPressed);
            this.localControllerEvents.TouchpadReleased -= new ControllerInteractionEventHandler(DoTouchpadReleased);
            this.localControllerEvents.TouchpadTouchStart -= new ControllerInteractionEventHandler(DoTouchpadTouchStart);
            this.localControllerEvents.TouchpadTouchEnd -= new ControllerInteractionEventHandler(DoTouchpadTouchEnd);
            this.localControllerEvents.TouchpadAxisChanged -= new ControllerInteractionEventHandler(DoTouchpadAxisChanged);

            this.localControllerEvents.TouchpadTwoPressed -= new ControllerInteractionEventHandler(DoTouchpadTwoPressed);
            this.localControllerEvents.TouchpadTwoReleased -= new ControllerInteractionEventHandler(DoTouchpadTwoReleased);
            this.localControllerEvents.TouchpadTwoTouchStart -= new ControllerInteractionEventHandler(DoTouchpadTwoTouchStart);
            this.localControllerEvents.TouchpadTwoTouchEnd -= new ControllerInteractionEventHandler(DoTouchpadTwoTouchEnd);
            this.localControllerEvents.TouchpadTwoAxisChanged -= new ControllerInteractionEventHandler(DoTouchpadTwoAxisChanged);
            this.localControllerEvents.TouchpadSenseAxisChanged -= new ControllerInteractionEventHandler(DoTouchpadSenseAxisChanged);

            this.localControllerEvents.ButtonOnePressed -= new ControllerInteractionEventHandler(DoButtonOnePressed);
            this.localControllerEvents.ButtonOneReleased -= new ControllerInteractionEventHandler(DoButtonOneReleased);
            this.localControllerEvents.ButtonOneTouchStart -= new ControllerInteractionEventHandler(DoButtonOneTouchStart);
            this.localControllerEvents.ButtonOneTouchEnd -= new ControllerInteractionEventHandler(DoButtonOneTouchEnd);
            this.localControllerEvents.ButtonTwoPressed -= new ControllerInteractionEventHandler(DoButtonTwoPressed);
            this.localControllerEvents.ButtonTwoReleased -= new ControllerInteractionEventHandler(DoButtonTwoReleased);
            this.localControllerEvents.ButtonTwoTouchStart -= new ControllerInteractionEventHandler(DoButtonTwoTouchStart);
            this.localControllerEvents.ButtonTwoTouchEnd -= new ControllerInteractionEventHandler(DoButtonTwoTouchEnd);

            this.localControllerEvents.StartMenuPressed -= new ControllerInteractionEventHandler(DoStartMenuPressed);
            this.localControllerEvents.StartMenuReleased -= new ControllerInteractionEventHandler(DoStartMenuReleased);

            this.localControllerEvents.ControllerEnabled -= new ControllerInteractionEventHandler(DoControllerEnabled);
            this.localControllerEvents.ControllerDisabled -= new ControllerInteractionEventHandler(DoControllerDisabled);
            this.localControllerEvents.ControllerIndexChanged -= new ControllerInteractionEventHandler(DoControllerIndexChanged);

            this.localControllerEvents.MiddleFingerSenseAxisChanged -= new ControllerInteractionEventHandler(DoMiddleFingerSenseAxisChanged);
            this.localControllerEvents.RingFingerSenseAxisChanged -= new ControllerInteractionEventHandler(DoRingFingerSenseAxisChanged);
            this.localControllerEvents.PinkyFingerSenseAxisChanged -= new ControllerInteractionEventHandler(DoPinkyFingerSenseAxisChanged);
        }
    }

    /// <summary>
    /// Runs every frame, so in any mode other than Custom a flag changed by hand or by code is
    /// reset within the same frame.
    /// </summary>
    void LateUpdate()
    {
        this.SetQuickSelect();
    }

    /// <summary>
    /// Maps the quickSelect preset onto the group flags. For example, AxisOnly turns on the four
    /// AxisChanged groups and turns off every button and sense axis group. Custom has no case and
    /// leaves the flags alone.
    /// </summary>
    protected virtual void SetQuickSelect()
    {
        switch (this.quickSelect)
        {
            case (EventQuickSelect.None):
                {
                    this.triggerButtonEvents = false;
                    this.gripButtonEvents = false;
                    this.touchpadButtonEvents = false;
                    this.touchpadTwoButtonEvents = false;
                    this.buttonOneButtonEvents = false;
                    this.buttonTwoButtonEvents = false;
                    this.startMenuButtonEvents = false;
                    this.triggerAxisEvents = false;
                    this.gripAxisEvents = false;
                    this.touchpadAxisEvents = false;
                    this.touchpadTwoAxisEvents = false;
                    this.triggerSenseAxisEvents = false;
                    this.touchpadSenseAxisEvents = false;
                    this.middleFingerSenseAxisEvents = false;
                    this.ringFingerSenseAxisEvents = false;
                    this.pinkyFingerSenseAxisEvents = false;
                    break;
                }
            case (EventQuickSelect.All):
                {
                    this.triggerButtonEvents = true;
                    this.gripButtonEvents = true;
                    this.touchpadButtonEvents = true;
                    this.touchpadTwoButtonEvents = true;
                    this.buttonOneButtonEvents = true;
                    this.buttonTwoButtonEvents = true;
                    this.startMenuButtonEvents = true;
                    this.triggerAxisEvents = true;
                    this.gripAxisEvents = true;
                    this.touchpadAxisEvents = true;
                    this.touchpadTwoAxisEvents = true;
                    this.triggerSenseAxisEvents = true;
                    this.touchpadSenseAxisEvents = true;
                    this.middleFingerSenseAxisEvents = true;
                    this.ringFingerSenseAxisEvents = true;
                    this.pinkyFingerSenseAxisEvents = true;
                    break;
                }
            case (EventQuickSelect.ButtonOnly):
                {
                    this.triggerButtonEvents = true;
                    this.gripButtonEvents = true;
                    this.touchpadButtonEvents = true;
                    this.touchpadTwoButtonEvents = true;
                    this.buttonOneButtonEvents = true;
                    this.buttonTwoButtonEvents = true;
                    this.startMenuButtonEvents = true;
                    this.triggerAxisEvents = false;
                    this.gripAxisEvents = false;
                    this.touchpadAxisEvents = false;
                    this.touchpadTwoAxisEvents = false;
                    this.triggerSenseAxisEvents = false;
                    this.touchpadSenseAxisEvents = false;
                    this.middleFingerSenseAxisEvents = false;
                    this.ringFingerSenseAxisEvents = false;
                    this.pinkyFingerSenseAxisEvents = false;
                    break;
                }
            case (EventQuickSelect.AxisOnly):
                {
                    this.triggerButtonEvents = false;
                    this.gripButtonEvents = false;
                    this.touchpadButtonEvents = false;
                    this.touchpadTwoButtonEvents = false;
                    this.buttonOneButtonEvents = false;
                    this.buttonTwoButtonEvents = false;
                    this.startMenuButtonEvents = false;
                    this.triggerAxisEvents = true;
                    this.gripAxisEvents = true;
                    this.touchpadAxisEvents = true;
                    this.touchpadTwoAxisEvents = true;
                    this.triggerSenseAxisEvents = false;
                    this.touchpadSenseAxisEvents = false;
                    this.middleFingerSenseAxisEvents = false;
                    this.ringFingerSenseAxisEvents = false;
                    this.pinkyFingerSenseAxisEvents = false;
                    break;
                }
            case (EventQuickSelect.SenseAxisOnly):
                {
                    this.triggerButtonEvents = false;
                    this.gripButtonEvents = false;
                    this.touchpadButtonEvents = false;
                    this.touchpadTwoButtonEvents = false;
                    this.buttonOneButtonEvents = false;
                    this.buttonTwoButtonEvents = false;
                    this.startMenuButtonEvents = false;
                    this.triggerAxisEvents = false;
                    this.gripAxisEvents = false;
                    this.touchpadAxisEvents = false;
                    this.touchpadTwoAxisEvents = false;
                    this.triggerSenseAxisEvents = true;
                    this.touchpadSenseAxisEvents = true;
                    this.middleFingerSenseAxisEvents = true;
                    this.ringFingerSenseAxisEvents = true;
                    this.pinkyFingerSenseAxisEvents = true;
                    break;
                }
        }
    }

    /// <summary>
    /// Besides sending the event, this triggers OnLocalControllerEnabled so the render model name
    /// can follow.
    /// </summary>
    private void DoControllerEnabled(object sender, ControllerInteractionEventArgs e)
    {
        // Every handler passes the controller's real index and the event args, but
        // SendControllerEvent sends only the two strings, so remote copies replay events without
        // index or axis values.
        this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Controller", "Enabled", e);
        this.OnLocalControllerEnabled(e.controllerReference);
    }

    /// <summary>
    /// Disabled and IndexChanged are forwarded unconditionally, like Enabled.
    /// </summary>
    private void DoControllerDisabled(object sender, ControllerInteractionEventArgs e)
    {
        this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Controller", "Disabled", e);
    }

    private void DoControllerIndexChanged(object sender, ControllerInteractionEventArgs e)
    {
        this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Controller", "IndexChanged", e);
    }

    /// <summary>
    /// Every discrete trigger action, from press to unclick, is gated by triggerButtonEvents alone.
    /// For example, "Trigger" and "Pressed" become "OnTriggerPressed" on the receiving side.
    /// </summary>
    private void DoTriggerPressed(object sender, ControllerInteractionEventArgs e)
    {
        if (this.triggerButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Trigger", "Pressed", e);
        }
    }

    private void DoTriggerReleased(object sender, ControllerInteractionEventArgs e)
    {
        if (this.triggerButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Trigger", "Released", e);
        }
    }

    private void DoTriggerTouchStart(object sender, ControllerInteractionEventArgs e)
    {
        if (this.triggerButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Trigger", "TouchStart", e);
        }
    }

    private void DoTriggerTouchEnd(object sender, ControllerInteractionEventArgs e)
    {
        if (this.triggerButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Trigger", "TouchEnd", e);
        }
    }

    private void DoTriggerHairlineStart(object sender, ControllerInteractionEventArgs e)
    {
        if (this.triggerButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Trigger", "HairlineStart", e);
        }
    }

    private void DoTriggerHairlineEnd(object sender, ControllerInteractionEventArgs e)
    {
        if (this.triggerButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Trigger", "HairlineEnd", e);
        }
    }

    private void DoTriggerClicked(object sender, ControllerInteractionEventArgs e)
    {
        if (this.triggerButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Trigger", "Clicked", e);
        }
    }

    private void DoTriggerUnclicked(object sender, ControllerInteractionEventArgs e)
    {
        if (this.triggerButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Trigger", "Unclicked", e);
        }
    }

    /// <summary>
    /// Trigger AxisChanged has its own flag, so AxisOnly forwards trigger movement while trigger
    /// presses stay local.
    /// </summary>
    private void DoTriggerAxisChanged(object sender, ControllerInteractionEventArgs e)
    {
        if (this.triggerAxisEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Trigger", "AxisChanged", e);
        }
    }

    /// <summary>
    /// The trigger's SenseAxisChanged uses triggerSenseAxisEvents, which only the All and
    /// SenseAxisOnly presets turn on.
    /// </summary>
    private void DoTriggerSenseAxisChanged(object sender, ControllerInteractionEventArgs e)
    {
        if (this.triggerSenseAxisEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Trigger", "SenseAxisChanged", e);
        }
    }

    /// <summary>
    /// All discrete grip actions share gripButtonEvents; the names sent are "Grip" plus the action,
    /// matching entries such as "OnGripHairlineStart" in controllerEventMethods.
    /// </summary>
    private void DoGripPressed(object sender, ControllerInteractionEventArgs e)
    {
        if (this.gripButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Grip", "Pressed", e);
        }
    }

    private void DoGripReleased(object sender, ControllerInteractionEventArgs e)
    {
        if (this.gripButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Grip", "Released", e);
        }
    }

    private void DoGripTouchStart(object sender, ControllerInteractionEventArgs e)
    {
        if (this.gripButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Grip", "TouchStart", e);
        }
    }

    private void DoGripTouchEnd(object sender, ControllerInteractionEventArgs e)
    {
        if (this.gripButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Grip", "TouchEnd", e);
        }
    }

    private void DoGripHairlineStart(object sender, ControllerInteractionEventArgs e)
    {
        if (this.gripButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Grip", "HairlineStart", e);
        }
    }

    private void DoGripHairlineEnd(object sender, ControllerInteractionEventArgs e)
    {
        if (this.gripButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Grip", "HairlineEnd", e);
        }
    }

    private void DoGripClicked(object sender, ControllerInteractionEventArgs e)
    {
        if (this.gripButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Grip", "Clicked", e);
        }
    }

    private void DoGripUnclicked(object sender, ControllerInteractionEventArgs e)
    {
        if (this.gripButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Grip", "Unclicked", e);
        }
    }

    /// <summary>
    /// Grip axis changes are gated separately from grip button actions by gripAxisEvents.
    /// </summary>
    private void DoGripAxisChanged(object sender, ControllerInteractionEventArgs e)
    {
        if (this.gripAxisEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Grip", "AxisChanged", e);
        }
    }

    /// <summary>
    /// Touchpad press, release and touch actions share touchpadButtonEvents; the touchpad has no
    /// hairline or click events here.
    /// </summary>
    private void DoTouchpadPressed(object sender, ControllerInteractionEventArgs e)
    {
        if (this.touchpadButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Touchpad", "Pressed", e);
        }
    }

    private void DoTouchpadReleased(object sender, ControllerInteractionEventArgs e)
    {
        if (this.touchpadButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Touchpad", "Released", e);
        }
    }

    private void DoTouchpadTouchStart(object sender, ControllerInteractionEventArgs e)
    {
        if (this.touchpadButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Touchpad", "TouchStart", e);
        }
    }

    private void DoTouchpadTouchEnd(object sender, ControllerInteractionEventArgs e)
    {
        if (this.touchpadButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Touchpad", "TouchEnd", e);
        }
    }

    /// <summary>
    /// Touchpad AxisChanged uses touchpadAxisEvents, so a preset can forward movement without
    /// presses.
    /// </summary>
    private void DoTouchpadAxisChanged(object sender, ControllerInteractionEventArgs e)
    {
        if (this.touchpadAxisEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Touchpad", "AxisChanged", e);
        }
    }

    /// <summary>
    /// The second touchpad is reported under the control name "TouchpadTwo", giving names such as
    /// "OnTouchpadTwoPressed" on the receiving side.
    /// </summary>
    private void DoTouchpadTwoPressed(object sender, ControllerInteractionEventArgs e)
    {
        if (this.touchpadTwoButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "TouchpadTwo", "Pressed", e);
        }
    }

    private void DoTouchpadTwoReleased(object sender, ControllerInteractionEventArgs e)
    {
        if (this.touchpadTwoButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "TouchpadTwo", "Released", e);
        }
    }

    private void DoTouchpadTwoTouchStart(object sender, ControllerInteractionEventArgs e)
    {
        if (this.touchpadTwoButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "TouchpadTwo", "TouchStart", e);
        }
    }

    private void DoTouchpadTwoTouchEnd(object sender, ControllerInteractionEventArgs e)
    {
        if (this.touchpadTwoButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "TouchpadTwo", "TouchEnd", e);
        }
    }

    /// <summary>
    /// The second touchpad's AxisChanged has its own flag, touchpadTwoAxisEvents.
    /// </summary>
    private void DoTouchpadTwoAxisChanged(object sender, ControllerInteractionEventArgs e)
    {
        if (this.touchpadTwoAxisEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "TouchpadTwo", "AxisChanged", e);
        }
    }

    /// <summary>
    /// Sends "Touchpad" rather than "TouchpadTwo", which yields "OnTouchpadSenseAxisChanged", the
    /// only touchpad sense axis name in controllerEventMethods.
    /// </summary>
    private void DoTouchpadSenseAxisChanged(object sender, ControllerInteractionEventArgs e)
    {
        if (this.touchpadSenseAxisEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "Touchpad", "SenseAxisChanged", e);
        }
    }

    /// <summary>
    /// ButtonOne press, release and touch actions are all gated by buttonOneButtonEvents.
    /// </summary>
    private void DoButtonOnePressed(object sender, ControllerInteractionEventArgs e)
    {
        if (this.buttonOneButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "ButtonOne", "Pressed", e);
        }
    }

    private void DoButtonOneReleased(object sender, ControllerInteractionEventArgs e)
    {
        if (this.buttonOneButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "ButtonOne", "Released", e);
        }
    }

    private void DoButtonOneTouchStart(object sender, ControllerInteractionEventArgs e)
    {
        if (this.buttonOneButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "ButtonOne", "TouchStart", e);
        }
    }

    private void DoButtonOneTouchEnd(object sender, ControllerInteractionEventArgs e)
    {
        if (this.buttonOneButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "ButtonOne", "TouchEnd", e);
        }
    }

    /// <summary>
    /// ButtonTwo mirrors ButtonOne under its own flag and the control name "ButtonTwo".
    /// </summary>
    private void DoButtonTwoPressed(object sender, ControllerInteractionEventArgs e)
    {
        if (this.buttonTwoButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "ButtonTwo", "Pressed", e);
        }
    }

    private void DoButtonTwoReleased(object sender, ControllerInteractionEventArgs e)
    {
        if (this.buttonTwoButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "ButtonTwo", "Released", e);
        }
    }

    private void DoButtonTwoTouchStart(object sender, ControllerInteractionEventArgs e)
    {
        if (this.buttonTwoButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "ButtonTwo", "TouchStart", e);
        }
    }

    private void DoButtonTwoTouchEnd(object sender, ControllerInteractionEventArgs e)
    {
        if (this.buttonTwoButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "ButtonTwo", "TouchEnd", e);
        }
    }

    /// <summary>
    /// The start menu sends only Pressed and Released, matching the two StartMenu names in
    /// controllerEventMethods.
    /// </summary>
    private void DoStartMenuPressed(object sender, ControllerInteractionEventArgs e)
    {
        if (this.startMenuButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "StartMenu", "Pressed", e);
        }
    }

    private void DoStartMenuReleased(object sender, ControllerInteractionEventArgs e)
    {
        if (this.startMenuButtonEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "StartMenu", "Released", e);
        }
    }

    /// <summary>
    /// Each finger sensor has its own flag, so one finger can be muted in Custom mode while the
    /// others are still sent.
    /// </summary>
    private void DoMiddleFingerSenseAxisChanged(object sender, ControllerInteractionEventArgs e)
    {
        if (this.middleFingerSenseAxisEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "MiddleFinger", "SenseAxisChanged", e);
        }
    }

    /// <summary>
    /// Sent as "RingFinger" plus "SenseAxisChanged", giving "OnRingFingerSenseAxisChanged" on the
    /// receiving side.
    /// </summary>
    private void DoRingFingerSenseAxisChanged(object sender, ControllerInteractionEventArgs e)
    {
        if (this.ringFingerSenseAxisEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "RingFinger", "SenseAxisChanged", e);
        }
    }

    /// <summary>
    /// Sent as "PinkyFinger" plus "SenseAxisChanged", giving "OnPinkyFingerSenseAxisChanged" on the
    /// receiving side.
    /// </summary>
    private void DoPinkyFingerSenseAxisChanged(object sender, ControllerInteractionEventArgs e)
    {
        if (this.pinkyFingerSenseAxisEvents == true)
        {
            this.SendControllerEvent(VRTK_ControllerReference.GetRealIndex(e.controllerReference), "PinkyFinger", "SenseAxisChanged", e);
        }
    }

    /// <summary>
    /// Forwards one event as its control and action names. When the network is not connected the
    /// event is dropped without a log, even with debugging on.
    /// </summary>
    protected virtual void SendControllerEvent(uint index, string button, string action, ControllerInteractionEventArgs e)
    {
        if (BeamNetwork.IsConnected)
        {
            if (this.debugging == true)
                Debug.Log(this.name + " - Sending ControllerEvent Method - On" + button + action, this);
            // Sent with RpcTarget.Others, not the buffered target used for controller type and
            // model, and only the two strings go into the payload.
            this.beamView.RPC("RPC_OnControllerEvent", RpcTarget.Others, new object[] { button, action });
        }
    }

    /// <summary>
    /// Replays a mirrored event on a remote copy. The owner ignores it, and replay requires both a
    /// FakeControllerEvents and a listed method name.
    /// </summary>
    [BeamRPC]
    protected virtual void RPC_OnControllerEvent(string button, string action)
    {
        if (this.beamView.IsMine == false)
        {
            // For example, button "Grip" and action "Unclicked" become "OnGripUnclicked", which is
            // listed, so it goes on to the reflection lookup.
            string methodName = "On" + button + action;
            if (this.networkControllerEvents != null && controllerEventMethods.Contains(methodName))
            {
                // GetMethod with only a name finds public methods, so a listed name whose method
                // is not public on the runtime type gives null and is skipped.
                MethodInfo method = networkControllerEvents.GetType().GetMethod(methodName);
                // The empty argument array means the invoked method must take no parameters;
                // MethodInfo.Invoke throws if the parameter count differs.
                object[] parameters = new object[0];
                if (method != null)
                {
                    if (this.debugging == true)
                        Debug.Log(this.name + " - Recieved ControllerEvent Method - On" + button + action, this);
                    // Runs on the component instance read in Awake, so whichever subclass of
                    // FakeControllerEvents is attached supplies the reaction to each replayed
                    // event.
                    method.Invoke(networkControllerEvents, parameters);
                }
            }
        }
    }
    #endregion
}
