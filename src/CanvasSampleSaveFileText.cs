/*
 * Writes a fixed sample string to the path chosen in a native save panel, offered as sample.txt,
 * each time the button is clicked.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using SFB;
using UnityEngine.EventSystems;

/// <summary>
/// Sample script demonstrating use of the SaveFilePanel() function to save a text file at runtime
/// </summary>
[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileText : MonoBehaviour, IPointerDownHandler
{
    public Text output;
    private string _data = "Example text created by StandaloneFileBrowser";

    public void OnPointerDown (PointerEventData eventData)
    {
    }

    void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }


    // Listen for button click event, open the Save file dialog box
    public void OnClick ()
    {
        var path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "txt");

        // Cancelling yields an empty path and writes nothing; an existing file is replaced.
        if (!string.IsNullOrEmpty(path))
        {            
            // save text as
            File.WriteAllText(path, _data);
        }
    }
}
