/*
 * Binds a text field to a CollisionDetector's radius. Each edit is evaluated as an expression and
 * applied at once, and ending the edit rewrites the text with the radius actually in effect.
 */
using System;
using UnityEngine;
using TMPro;
using B83.ExpressionParser;
using Object = UnityEngine.Object;

public class CollisionDetectorRadiusInputField : MonoBehaviour
{
    public CollisionDetector collisionDetector;
    public TMP_InputField inputField;

    private void OnEnable()
    {
        // SetTextWithoutNotify fills the field without firing OnValueChanged, which would
        // otherwise reapply the radius.
        inputField.SetTextWithoutNotify(collisionDetector.Radius.ToString());
        inputField.onValueChanged.AddListener(OnValueChanged);
        inputField.onEndEdit.AddListener(OnEndEdit);
    }

    private void OnDisable()
    {
        inputField.onValueChanged.RemoveListener(OnValueChanged);
        inputField.onEndEdit.RemoveListener(OnEndEdit);
    }

    public void OnValueChanged(string text)
    {
        float value = CalculateValue(text);
        collisionDetector.Radius = value;
    }

    public void OnEndEdit(string text)
    {
        float value = CalculateValue(text);
        collisionDetector.Radius = value;
        // The text is replaced by the value read back from the detector, so an entered expression
        // is shown as its result.
        inputField.text = collisionDetector.Radius.ToString();
    }

    public float CalculateValue(string expression)
    {
        float value = collisionDetector.Radius;
        try
        {
            ExpressionParser parser = new ExpressionParser();
            // If Evaluate throws, the current radius is returned, so input that cannot be
            // evaluated leaves the size unchanged.
            value = (float)parser.Evaluate(expression);
        }
        catch (Exception)
        {
        }
        return value;
    }
}
