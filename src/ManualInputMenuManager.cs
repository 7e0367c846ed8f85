/*
 * Coordinates a menu of per-axis input fields that edit a target transform. Initialize stores the
 * target and hands it to every child ManualInputMenu_InputField. It subscribes once to each
 * field's ValueGiven and ValueChanged and re-raises them as the manager's own events. It then
 * points a child orbital follower and the origin visualizer at the target. RefreshInputFields
 * re-reads the transform into every registered field.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;

public class ManualInputMenuManager : MonoBehaviour
{
    /// <summary>
    /// These are the registered fields, kept so that re-initializing for a new target does not
    /// subscribe twice.
    /// </summary>
    protected List<ManualInputMenu_InputField> inputFields = new List<ManualInputMenu_InputField>();
    public Transform objectToManipulate;
    public GameObject originVisualizer;

    public event ManualInputMenuEventHandler ValueGiven;
    public event ManualInputMenuEventHandler ValueChanged;

    /// <summary>
    /// Initialize the input menu using the given transform.
    /// </summary>
    /// <param name="objectToManipulate"></param>
    public virtual void Initialize(Transform objectToManipulate)
	{
        this.objectToManipulate = objectToManipulate;
        InitializeInputFields();
        SetFollowScript();
        SetOriginVisualizer();
	}

    public virtual void RefreshInputFields()
    {
        foreach (ManualInputMenu_InputField field in inputFields)
            field.UpdateValue();
    }

    protected virtual void InitializeInputFields()
    {
        //foreach ManualInputField in children list, pass the objectToManipulate
        foreach (ManualInputMenu_InputField field in GetComponentsInChildren<ManualInputMenu_InputField>())
        {
            field.Initialize(objectToManipulate);
            // Repeated Initialize calls re-target every child field but subscribe only once per
            // field; without this check each call would add another handler and each event would
            // fire several times.
            if (!inputFields.Contains(field))
            {
                field.ValueGiven += InputField_ValueGiven;
                field.ValueChanged += InputField_ValueChanged;
                inputFields.Add(field);
            }
        }
    }

    protected virtual void DeinitializeInputFields()
    {
        // The loop iterates over a copy because inputFields is modified inside it, and removing
        // from the list being enumerated would throw.
        foreach (ManualInputMenu_InputField field in new List<ManualInputMenu_InputField>(inputFields))
        {
            field.ValueGiven -= InputField_ValueGiven;
            field.ValueChanged -= InputField_ValueChanged;
            inputFields.Remove(field);
        }
    }

    private void InputField_ValueGiven()
    {
        ValueGiven?.Invoke();
    }

    private void InputField_ValueChanged()
    {
        ValueChanged?.Invoke();
    }

    /// <summary>
    /// Updates the component responsible for updating the menu positioning for the given new object to manipulate.
    /// </summary>
    protected virtual void SetFollowScript()
	{
        //Get following script
        CustomFollow_Orbital followScript = gameObject.GetComponentInChildren<CustomFollow_Orbital>();

        if (followScript != null)
        {
            followScript.orbitTowards = objectToManipulate.gameObject;
            followScript.Follow();
        }
    }

    protected virtual void SetOriginVisualizer()
	{
        //Get following script
        CustomFollow followScript = originVisualizer.GetComponent<CustomFollow>();
        if (followScript != null)
        {
            followScript.gameObjectToFollow = objectToManipulate.gameObject;
        }
	}

    void OnDestroy()
    {
        objectToManipulate = null;
	}
}
