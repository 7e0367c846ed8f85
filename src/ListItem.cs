using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Class that assist in ListManager to assign some standard methods onto an item created by it.
/// By all means, if you prefer things your own way, feel free to ignore this class.
/// </summary>
public class ListItem : MonoBehaviour
{
    public object value;

    public virtual void SetValue(object value)
    {
        this.value = value;
    }
}
