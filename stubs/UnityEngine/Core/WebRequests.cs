// Stand-in for UnityEngine's web requests (Unity engine stand-in, see README.md): WWWForm, the
// older WWW (file and http URLs, yieldable, text and a PNG texture) and
// UnityEngine.Networking.UnityWebRequest (Post of a form, SendWebRequest yieldable, network
// and HTTP errors, Dispose). Requests go out through HttpClient; a WWW of a file URL reads the
// file at once.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly MultipartFormDataContent content = new MultipartFormDataContent();

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            var part = new ByteArrayContent(contents);
            part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
            content.Add(part, fieldName, fileName);
        }
    }

    /// <summary>Downloads a URL; a coroutine yielding it resumes when it is done. A failed download gives no bytes.</summary>
    public class WWW : CustomYieldInstruction
    {
        internal static readonly HttpClient client = new HttpClient();

        readonly Task<byte[]> download;

        public WWW(string url)
        {
            var uri = new Uri(url);
            download = uri.IsFile ? Task.FromResult(File.ReadAllBytes(uri.LocalPath)) : client.GetByteArrayAsync(uri);
        }

        public bool isDone
        {
            get { return download.IsCompleted; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        byte[] bytes
        {
            get { return download.IsCompletedSuccessfully ? download.Result : new byte[0]; }
        }

        public string text
        {
            get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); }
        }

        public Texture2D texture
        {
            get
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);
                return texture;
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        readonly HttpContent body;

        UnityWebRequest(string url, HttpContent body)
        {
            this.url = url;
            this.body = body;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, formData.content);
        }

        /// <summary>True when the server could not be reached.</summary>
        public bool isNetworkError { get; private set; }

        /// <summary>True when the server answered with an error status (400 and above).</summary>
        public bool isHttpError { get; private set; }

        public string error { get; private set; }

        /// <summary>Sends the request; the operation is done (on the frame loop when sent from it) once the answer or the failure is in.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            Send(operation);
            return operation;
        }

        async void Send(UnityWebRequestAsyncOperation operation)
        {
            try
            {
                using var response = await WWW.client.PostAsync(url, body);
                if ((int)response.StatusCode >= 400)
                {
                    isHttpError = true;
                    error = $"HTTP/{response.Version} {(int)response.StatusCode} {response.ReasonPhrase}";
                }
            }
            catch (HttpRequestException e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            operation.Complete();
        }

        public void Dispose()
        {
            body.Dispose();
        }
    }
}
