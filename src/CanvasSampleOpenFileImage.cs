/*
 * Opens a native file panel when the attached button is clicked and shows the first chosen PNG
 * image in a RawImage. The path becomes a file URI fetched with WWW in a coroutine, and the
 * texture is assigned once that download finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SFB;
using UnityEngine.EventSystems;

/// <summary>
/// Sample script demonstrating use of the OpenFilePanel() function to load a (single) image at runtime
/// </summary>
[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileImage : MonoBehaviour, IPointerDownHandler
{
    public RawImage output;
    private Texture2D loadedTexture;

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
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Title", "", ".png", false);

        if (paths.Length > 0)
        {
            StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
        }
    }

    private IEnumerator OutputRoutine(string url)
    {
        var loader = new WWW(url);
        yield return loader;
        if (loadedTexture != null)
        {
            Destroy(loadedTexture);
        }
        output.texture = loadedTexture = loader.texture;
    }
}
