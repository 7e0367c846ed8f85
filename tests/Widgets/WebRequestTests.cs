// Uploader and ObjFromStream name fixed hosts that cannot be reached here, so their paths run with
// the same classes on local input: the upload to a server on this machine, the OBJ from a file URL.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Dummiesman;
using Tests.Support;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.UIWidgets
{
    public class WebRequestTests : PlayerTest
    {
        readonly List<string> log = new List<string>();

        IEnumerator Upload(string url, string file)
        {
            var form = new WWWForm();
            form.AddBinaryData("fileToUpload", File.ReadAllBytes(file), file, "text/txt");
            var request = UnityWebRequest.Post(url, form);
            yield return request.SendWebRequest();
            log.Add(request.isNetworkError ? request.error : "Uploaded");
        }

        [Fact]
        public void TheUploadPathPostsTheFileAsFileToUploadAndReportsAnUnreachableServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/index.php";
            probe.Stop();
            using var server = new HttpListener { Prefixes = { url.Replace("index.php", "") } };
            server.Start();
            string received = null;
            Task.Run(() =>
            {
                var context = server.GetContext();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.Close();
                received = body;
            });
            string file = Path.Combine(Application.persistentDataPath, "notes.txt");
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, "measured 2.5 m");
            var uploader = new GameObject("Uploader").AddComponent<Uploader>();

            uploader.StartCoroutine(Upload(url, file));
            Assert.True(Host.RunUntil(() => log.Count == 1 && received != null));
            Assert.Equal("Uploaded", log[0]);
            Assert.Contains("name=fileToUpload; filename=", received);
            Assert.Contains("measured 2.5 m", received);

            server.Stop();
            uploader.StartCoroutine(Upload(url, file));
            Assert.True(Host.RunUntil(() => log.Count == 2));
            Assert.NotEqual("Uploaded", log[1]);
        }

        [Fact]
        public void TheObjStreamPathBuildsTheModelFromAFileUrl()
        {
            string file = Path.Combine(Application.persistentDataPath, "lamp.obj");
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, "o Lamp\nv 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");

            var www = new WWW(new System.Uri(file).AbsoluteUri);
            while (!www.isDone)
            {
                System.Threading.Thread.Sleep(1);
            }
            var model = new OBJLoader().Load(new MemoryStream(Encoding.UTF8.GetBytes(www.text)));
            Assert.Equal(3, model.GetComponentInChildren<MeshFilter>().mesh.vertices.Length);
        }
    }
}
