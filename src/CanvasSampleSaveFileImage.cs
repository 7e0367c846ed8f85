/*
 * Builds a 100 by 100 solid red PNG in memory at Awake and writes those bytes to the path the user
 * chooses in a native save panel each time the button is clicked.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using SFB;
using UnityEngine.EventSystems;

/// <summary>
/// Sample script demonstrating use of the SaveFilePanel() function to save an image file at runtime
/// </summary>
[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileImage : MonoBehaviour, IPointerDownHandler
{
    public Text output;
    private byte[] _textureBytes;

    void Awake ()
    {
        // create png (or other file type) of image as byte array

        int width = 100;
        int height = 100;
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        for (int x=0; x<width; x++)
        {
            for (int y=0; y<height; y++)
            {
                texture.SetPixel(x, y, Color.red);
            }
        }

        texture.Apply();

        // Only the encoded bytes are kept, so the texture is destroyed right away and every click
        // writes the same image.
        _textureBytes = texture.EncodeToPNG();
        Destroy(texture);
    }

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
        var path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "png");

        // An empty path means the panel was cancelled; an existing file at the chosen path is
        // overwritten.
        if (!string.IsNullOrEmpty(path))
        {            
            // save texture as PNG
            File.WriteAllBytes(path, _textureBytes);
        }
    }
}
