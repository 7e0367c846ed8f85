using UnityEngine;
using Siccity.GLTFUtility;

public class GLTF_ImportTest : MonoBehaviour
{
    public string path;
    public string copySource;
    public string copyDest;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}
