using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using B83.ExpressionParser;

public class ManualInputMenu_InputField_Multiple : MonoBehaviour
{
    public TMP_InputField inputField;
    public List<TMP_InputField> fieldsToMultiply = new List<TMP_InputField>();

    #region UNITY FUNCTIONS
    void Awake()
	{
        Listen();
	}
    #endregion

    protected virtual void OnEnable()
	{
        inputField.SetTextWithoutNotify("");
    }

    protected virtual void Listen()
	{
        if (inputField == null)
        {
            inputField = gameObject.GetComponent<TMP_InputField>();
        }

        inputField.onSubmit.AddListener(OnValueSubmitted);
    }

    protected virtual void OnValueSubmitted(string newValue)
	{
        //Calculate the new value based on the text
        ExpressionParser parser = new ExpressionParser();
        float val = (float)parser.Evaluate(newValue);

        //Then use the result to adjust the transform value of all the follower fields (including scaling)
        foreach (TMP_InputField field in fieldsToMultiply)
        {
            field.text = val.ToString();
            field.onEndEdit.Invoke(val.ToString());
        }

        inputField.SetTextWithoutNotify("");
	}
}
