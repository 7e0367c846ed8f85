/*
 * Represents a camera drone with a colour, a control state and a shared camera view. TakeControl
 * and ReleaseControl toggle the controlling indicators and forward the change to the attached
 * controllers. They then raise ControlTaken or ControlReleased, which networking code listens to.
 * The view camera renders into one RenderTexture and is active only while at least one Behaviour
 * is subscribed to the view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RelayDrone : MonoBehaviour
{
    public bool controlling = false;
    /// <summary>
    /// TakeControl forwards only to enabled controllers, while ReleaseControl calls every
    /// controller.
    /// </summary>
    public List<RelayDroneController> controllers = new List<RelayDroneController>();

    [Header("Drone Objects")]
    public GameObject droneColorIndicator;
    public GameObject droneControllingIndicator;

    [Header("Screen Objects")]
    [SerializeField]
    private RenderTexture renderTexture;
    public Camera viewCamera;
    public Image onScreenColorIndicator;
    public Image onScreenControllingIndicator;

    private Color droneColor = Color.white;
    public Color DroneColor
    {
        get
        {
            return droneColor;
        }
        set
        {
            // Setting the colour also recolours the drone's indicator object and the on-screen
            // indicator image.
            droneColor = value;

            ColorSetter.SetColorRecursive(droneColorIndicator, droneColor, null, true);
            onScreenColorIndicator.color = droneColor;
        }
    }

    public System.Action ControlTaken;
    public System.Action ControlReleased;

    /// <summary>
    /// The Behaviours currently showing the view; the camera is switched on only while this list is
    /// non-empty.
    /// </summary>
    private List<Behaviour> viewing = new List<Behaviour>();

    private void Awake()
    {
        if (renderTexture == null)
        {
            renderTexture = new RenderTexture(3840, 2160, 24);
            renderTexture.Create();
        }
        viewCamera.targetTexture = renderTexture;

        // The colour is chosen once, in Awake, from the number of drones found at that time.
        SetColor();
    }

    private void OnDestroy()
    {
        viewing.Clear();

        if (renderTexture != null)
        {
            // Released even when the texture came from the inspector.
            renderTexture.Release();
        }
    }

    // Control

    public virtual void TakeControl()
    {
        // Calling TakeControl while already controlling does nothing, so the controllers and the
        // event are not triggered twice.
        if (controlling == false)
        {
            ColorSetter.SetColorRecursive(droneControllingIndicator, Color.red, null, false);
            onScreenControllingIndicator.gameObject.SetActive(true);

            foreach (RelayDroneController rdc in controllers)
            {
                if (rdc.enabled) rdc.TakeControl();
            }

            // The flag is set after the controllers run and before the event fires, so
            // ControlTaken handlers already see the drone as controlled.
            controlling = true;

            ControlTaken?.Invoke();
        }
    }

    public virtual void ReleaseControl()
    {
        if (controlling == true)
        {
            // The flag is cleared first, so a nested ReleaseControl call during the loop, for
            // example from a controller's OnDisable, returns immediately.
            controlling = false;

            ColorSetter.SetColorRecursive(droneControllingIndicator, Color.white, null, false);
            onScreenControllingIndicator.gameObject.SetActive(false);

            foreach (RelayDroneController rdc in controllers)
            {
                rdc.ReleaseControl();
            }

            ControlReleased?.Invoke();
        }
    }

    // RenderTexture

    public virtual RenderTexture SubscribeToDroneView(Behaviour givenBehaviour)
    {
        // A repeated subscription is ignored but still receives the texture.
        if (viewing.Contains(givenBehaviour) == false)
        {
            if (viewing.Count == 0)
            {
                // The first subscriber turns the camera on.
                viewCamera.gameObject.SetActive(true);
            }

            viewing.Add(givenBehaviour);
        }

        return renderTexture;
    }

    public virtual void UnsubscribeToDroneView(Behaviour givenBehaviour)
    {
        // Remove returns false for a Behaviour that was not subscribed, so an unknown caller
        // cannot switch the camera off.
        if (viewing.Remove(givenBehaviour))
        {
            if (viewing.Count == 0)
            {
                viewCamera.gameObject.SetActive(false);
            }
        }
    }

    private void SetColor()
    {
        int droneCount = SharedMethods.FindEvenInactiveComponents<RelayDrone>(false).Length;
        // Steps the hue by 0.15 per drone counted, wrapping within 0 to 1. For example, 1 gives h
        // = 0.85, 2 gives 0.7, and 7 gives 1 - 0.05 = 0.95; 0 gives h = 1, the same hue as 0.
        float h = 1 - ((droneCount * 0.15f) % 1);
        DroneColor = Color.HSVToRGB(h, 1, 1);
    }
}
