/*
 * Follows the same flow as the image sample, but reads the first chosen text file through WWW and
 * puts its text into the output label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SFB;
using UnityEngine.EventSystems;

/// <summary>
/// Sample script demonstrating use of the OpenFilePanel() function to load a (single) text file at runtime
/// </summary>
[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileText : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    public void OnPointerDown (PointerEventData eventData)
    {
    }

    void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    private void OnClick ()
    {
        // Open file with filter
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Title", "", "txt", false);

        if (paths.Length > 0)
        {
            // Cancelling returns no paths, so nothing is read and the label keeps its text.
            StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
        }
    }

    private IEnumerator OutputRoutine(string url)
    {
        var loader = new WWW(url);
        yield return loader;
        output.text = loader.text;
    }
}
