/*
 * Coroutine, run with StartCoroutine, that reads the whole file at path s into memory, posts it as
 * the multipart form field fileToUpload named by that path, and logs the error or success.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class Uploader : MonoBehaviour
{
    public string uploadAddress = "https://uploads.example/teleport/index.php";

    public IEnumerator Upload(string s)
    {
        print(s);
        byte[] bytes = File.ReadAllBytes(s);
        WWWForm form = new WWWForm();
        form.AddBinaryData("fileToUpload", bytes, s, "text/txt");
        UnityWebRequest www = UnityWebRequest.Post(uploadAddress, form);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log("Uploaded");
        }
        www.Dispose();
    }
}
