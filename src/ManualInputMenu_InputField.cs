using B83.ExpressionParser;
using System;
using System.Collections;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public enum ValueType
{
    Position,
    Rotation,
    Scale
}

public enum Axis
{
    X = 0,
    Y = 1,
    Z = 2
}

public delegate void ManualInputMenuEventHandler();

public class ManualInputMenu_InputField : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField inputField;
    public TMP_InputField InputField
	{
        get
		{
            if (inputField == null)
            {
                inputField = gameObject.GetComponentInChildren<TMP_InputField>();
            }

            return inputField;
		}
	}
    
    public ValueType valueType;
    public Axis axis;

    public float value;
    public float previousValue;

    private Transform objectToManipulate;
    private bool changing;

    public event ManualInputMenuEventHandler ValueGiven;
    public event ManualInputMenuEventHandler ValueChanged;

    #region PUBLIC FUNCTIONS
    /// <summary>
    /// Initializes the script for adjusting the given transform's properties.
    /// </summary>
    /// <param name="objectToManipulate"></param>
    public virtual void Initialize(Transform objectToManipulate)
	{
        this.objectToManipulate = objectToManipulate;
        UpdateValue();
    }

    /// <summary>
    /// Updates the value in the input field to reflect the current transform of the object.
    /// </summary>
    public virtual void UpdateValue()
	{
        if (objectToManipulate == null)
            return;

        Type type = typeof(Transform);
        string valueTypeAdjusted = "local" + valueType.ToString();
        valueTypeAdjusted = valueTypeAdjusted.Replace("Rotation", "EulerAngles");
        Vector3 vector = (Vector3)type.GetProperty(valueTypeAdjusted).GetValue(objectToManipulate);
        float value = vector[(int)axis];

        InputField.SetTextWithoutNotify(value.ToString());
    }

    /// <summary>
    /// Updates the value for the transform of the object based on the parameter.
    /// </summary>
    /// <param name="val">Value to set the transform property to.</param>
    public virtual void SetPropertyValue(float val)
	{
        if (objectToManipulate == null || float.IsNaN(val))
            return;

        Type type = typeof(Transform);
        string valueTypeAdjusted = "local" + valueType.ToString();
        valueTypeAdjusted = valueTypeAdjusted.Replace("Rotation", "EulerAngles");
        PropertyInfo info = type.GetProperty(valueTypeAdjusted);

        Vector3 vector = (Vector3)info.GetValue(objectToManipulate);
        try
        {
            vector[(int)axis] = val;
        }
        catch
        {

        }
        info.SetValue(objectToManipulate, vector);
    }
	#endregion


	#region UNITY FUNCTIONS
	protected virtual void Awake()
	{
        GetInputFieldTypeFromNames();
	}

    protected virtual void OnEnable()
	{
        StartCoroutine(DelayedUpdate());
        Listen(true);
	}

    protected virtual void OnDisable()
	{
        Listen(false);
	}
    #endregion

    protected virtual void GetInputFieldTypeFromNames()
	{
        try
        {
            valueType = (ValueType)Enum.Parse(typeof(ValueType), transform.parent.name);
            axis = (Axis)Enum.Parse(typeof(Axis), transform.name);
        }
        catch
        {

        }
    }

    protected virtual IEnumerator DelayedUpdate()
	{
        yield return new WaitForEndOfFrame();
        UpdateValue();
	}

    protected virtual void Listen(bool listen)
	{
        if (listen)
        {
            InputField.onValueChanged.AddListener(OnValueChanged);
            InputField.onEndEdit.AddListener(OnEndEdit);
        }
        else
        {
            InputField.onValueChanged.RemoveListener(OnValueChanged);
            InputField.onEndEdit.RemoveListener(OnEndEdit);
        }
	}

    protected virtual void OnValueChanged(string text)//1
    {
        if (!changing)
        {
            ValueGiven?.Invoke();
            changing = true;
        }

        float val = CalculateValue(text);
        SetPropertyValue(val);
    }

    protected virtual void OnEndEdit(string text)
    {
        if (!changing)
            return;

        //Evaluate the text data
        float val = CalculateValue(text);

        SetPropertyValue(val);
        ValueChanged?.Invoke();
        changing = false;

        UpdateValue();
    }

    protected virtual float CalculateValue(string expression)
	{
        //Calculate value based on the expression using ExpressionParser
        float result = float.NaN;

        try
		{
            ExpressionParser parser = new ExpressionParser();
            result = (float)parser.Evaluate(expression);
        }
        catch (Exception)
        {

        }

        return result;
	}
}

/*
Notes:
1 - although the actual input doesn't change, for the purpose of the menu I'd like to keep it cohesive. 
Visually, it changes because you're changing the transform property that the menu is displaying.
*/
