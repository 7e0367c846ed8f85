/*
 * Holds one row of the scene-object list: Initialize stores the scene object and its owning list
 * and writes the object's Name into the row's text.
 */
using NetBase;
using TMPro;
using UnityEngine;
using BeamNetworking;

public class SceneObjectListItem : MonoBehaviour
{
    // Reference holders
    public SceneObjectList manager;
    public RelaySceneObject itemValue;

    // UI
    public TextMeshProUGUI nameText;

    public void Initialize(RelaySceneObject itemValue, SceneObjectList manager)
    {
        this.manager = manager;
        this.itemValue = itemValue;

        nameText.text = itemValue.Name;
    }

    public void OnOpenProjectButtonPressed()
    {

    }
}
