/*
 * Shows Application.version prefixed with "v" each time the object is enabled.
 */
using TMPro;
using UnityEngine;

public class VersionText : MonoBehaviour
{
    public TextMeshProUGUI versionText;

    private void OnEnable()
    {
        versionText.text = "v" + Application.version;
    }
}
