/*
 * In Start, downloads an OBJ model as text and waits, a frame at a time, until the request is done.
 * It then wraps the text's UTF-8 bytes in a memory stream and hands that stream to OBJLoader, which
 * builds a GameObject from it.
 */
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

public class ObjFromStream : MonoBehaviour
{
    public string modelAddress = "https://models.example/data/obj/lamp.obj";

    IEnumerator Start()
    {
        WWW www = new WWW(modelAddress);

        while (www.isDone == false)
        {
            yield return null;
        }

        MemoryStream textStream = new MemoryStream(Encoding.UTF8.GetBytes(www.text));
        Dummiesman.OBJLoader loader = new Dummiesman.OBJLoader();
        GameObject loadedObject = loader.Load(textStream);
    }
}
