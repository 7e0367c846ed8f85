// Uploader and ObjFromStream pointed at a server on this machine: a file of the user's posted as
// fileToUpload, a server error and a refused connection reported; an OBJ served here built into
// its object.
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Tests.Support;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.UIWidgets
{
    public class WebRequestTests : PlayerTest
    {
        /// <summary>A server on a free port of this machine answering each request with the body and status given; its address ends with a slash.</summary>
        static HttpListener Serve(string answer, out string address, TaskCompletionSource<string> received = null, int status = 200)
        {
            // Binding to port 0 lets the system pick a free port. The probe is stopped so that
            // HttpListener can bind the same port under the address it built.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var server = new HttpListener { Prefixes = { address } };
            server.Start();
            // The background task takes one request, passes its body to received when one was
            // given, then writes the answer with the given status and closes the response.
            Task.Run(() =>
            {
                var context = server.GetContext();
                received?.SetResult(new StreamReader(context.Request.InputStream).ReadToEnd());
                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            return server;
        }

        [Fact]
        public void UploaderPostsTheFileAsFileToUploadAndReportsAServerErrorAndARefusedConnection()
        {
            var received = new TaskCompletionSource<string>();
            // received is completed with the raw body the uploader posted.
            using var server = Serve("", out string address, received);
            string file = Path.Combine(Application.persistentDataPath, "notes.txt");
            // The folder is created first because WriteAllText does not create missing folders.
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, "measured 2.5 m");
            var uploader = new GameObject("Uploader").AddComponent<Uploader>();
            uploader.uploadAddress = address + "index.php";

            uploader.StartCoroutine(uploader.Upload(file));
            // Waits both for the uploader's "Uploaded" log line and for the server to have read
            // the body, so Result below does not block.
            Assert.True(Host.RunUntil(() => Host.Log.Contains("Uploaded") && received.Task.IsCompleted));
            // The body must be a multipart form whose file part is named fileToUpload and carries
            // the file's text.
            Assert.Contains("name=fileToUpload; filename=", received.Task.Result);
            Assert.Contains("measured 2.5 m", received.Task.Result);

            server.Stop();
            // The log length before the upload lets the next waits count exactly the new lines:
            // two for each failed upload.
            int logged = Host.Log.Length;
            uploader.StartCoroutine(uploader.Upload(file));
            Assert.True(Host.RunUntil(() => Host.Log.Length == logged + 2));
            // With the server stopped, the last of the two new lines must mention the refused
            // connection.
            Assert.Contains("refused", Host.Log.Last());

            using var failing = Serve("", out address, status: 500);
            uploader.uploadAddress = address + "index.php";
            uploader.StartCoroutine(uploader.Upload(file));
            Assert.True(Host.RunUntil(() => Host.Log.Length == logged + 4));
            // A server answering 500 must be reported by its full HTTP status line as the last log
            // line.
            Assert.Equal("HTTP/1.1 500 Internal Server Error", Host.Log.Last());
        }

        [Fact]
        public void ObjFromStreamBuildsTheObjectOfAnObjServedHere()
        {
            // The served OBJ has one object named Lamp with three vertices and one triangle.
            using var server = Serve("o Lamp\nv 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n", out string address);
            new GameObject("Loader").AddComponent<ObjFromStream>().modelAddress = address + "lamp.obj";

            // The loader builds the object under a parent named WavefrontObject, and its mesh
            // keeps all three vertices.
            Assert.True(Host.RunUntil(() => GameObject.Find("WavefrontObject/Lamp") != null));
            Assert.Equal(3, GameObject.Find("WavefrontObject/Lamp").GetComponent<MeshFilter>().mesh.vertices.Length);
        }
    }
}
