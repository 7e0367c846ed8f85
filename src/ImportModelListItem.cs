/*
 * A list row that shows a loaded model's name and scale, and writes a newly entered scale back to
 * the model.
 */
using TMPro;
using UnityEngine;

public class ImportModelListItem : MonoBehaviour
{
    public RelayModel model;
    public TextMeshProUGUI modelNameText;
    public TMP_InputField modelScaleInputField;

    public void Initialize(RelayModel model)
    {
        this.model = model;

        modelNameText.text = model.name;

        modelScaleInputField.SetTextWithoutNotify(model.Scale.ToString());  //don't trigger unnecessary scaling
    }

    public void OnScaleEntered(string scaleText)
    {
        float scale;
        // Text that does not parse is ignored: the model keeps its old scale, while the field
        // keeps the text that was typed.
        if (float.TryParse(scaleText, out scale))
        {
            model.Scale = scale;
        }
    }
}
