/*
 * A list row that shows a model's name and asks RelayPlayerPage to spawn that model when its
 * button is pressed.
 */
using TMPro;
using UnityEngine;

public class ModelListItem : MonoBehaviour
{
    public RelayModel model;
    public TextMeshProUGUI text;

    public void Initialize(RelayModel model)
    {
        this.model = model;

        text.text = model.name;
    }

    public void SpawnModelButtonPressed()
    {
        RelayPlayerPage.instance.SpawnSceneModel(model);
    }
}
