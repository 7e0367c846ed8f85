/*
 * Lets the user pick any number of files with no type filter, turns each path into a file URI and
 * reads them all in one coroutine, then shows their text joined together in the output label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SFB;
using UnityEngine.EventSystems;

/// <summary>
/// Sample script demonstrating use of the OpenFilePanel() function to load multiple text files at runtime
/// </summary>
[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileTextMultiple : MonoBehaviour, IPointerDownHandler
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
        var paths = StandaloneFileBrowser.OpenFilePanel("Open File", "", "", true);
        if (paths.Length > 0)
        {            
			var urls = new List<string>(paths.Length);
			for (int i = 0; i < paths.Length; i++) {
				urls.Add(new System.Uri(paths[i]).AbsoluteUri);
			}

			StartCoroutine(OutputRoutine(urls.ToArray()));
        }
    }

    private IEnumerator OutputRoutine(string[] urlArr)
    {
		string outputText = "";
		// Each yield waits for one file before the next starts, and the texts are joined with no
		// separator, so files a and b show as their contents back to back; the label changes only
		// after the last file.
		for (int i=0;i<urlArr.Length;i++)
		{
			var loader = new WWW(urlArr[i]);
			yield return loader;
			outputText = outputText + loader.text;
		}

		output.text = outputText;        
    }
}
