// Plain stand-in of Unity's UnityEngine.Networking (real HTTP on a worker thread), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Fields sent as application/x-www-form-urlencoded, UTF-8.
    public class WWWForm
    {
        readonly List<string> m_Fields = new List<string>();
        public void AddField(string fieldName, string value) => m_Fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", m_Fields));
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly string m_Url;
        readonly byte[] m_Body;

        internal UnityWebRequest(string url, DownloadHandler handler, byte[] body = null) => (m_Url, downloadHandler, m_Body) = (url, handler, body);

        public DownloadHandler downloadHandler { get; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => !isNetworkError && responseCode >= 400;

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, new DownloadHandler(), formData.data);

        // Everything is read and set before isDone turns true.
        public AsyncOperation Send()
        {
            var operation = new AsyncOperation();
            // The request runs on a thread-pool thread and isDone is set from there, whereas Unity
            // advances its operations on the main thread.
            Task.Run(() =>
            {
                Run();
                operation.isDone = true;
            });
            return operation;
        }

        /// <summary>
        /// Nothing is released here, whereas Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose() { }

        void Run()
        {
            try
            {
                // WEB_HOSTS="host=http://127.0.0.1:PORT;host2=..." sends a listed host's requests to that base, path and query kept.
                var uri = new Uri(m_Url);
                string mappedBase = (Environment.GetEnvironmentVariable("WEB_HOSTS") ?? "").Split(';').Select(e => e.Split(new[] { '=' }, 2))
                    .FirstOrDefault(e => e.Length == 2 && string.Equals(e[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))?[1];
                var request = (HttpWebRequest)WebRequest.Create(mappedBase == null ? m_Url : mappedBase.Trim().TrimEnd('/') + uri.PathAndQuery);
                if (mappedBase != null)
                    request.Proxy = null;
                if (m_Body != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    using (var stream = request.GetRequestStream())
                        stream.Write(m_Body, 0, m_Body.Length);
                }
                HttpWebResponse response;
                try { response = (HttpWebResponse)request.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse r) { response = r; }
                using (response)
                using (var body = new MemoryStream())
                {
                    response.GetResponseStream().CopyTo(body);
                    downloadHandler.data = body.ToArray();
                    responseCode = (long)response.StatusCode;
                    if (responseCode >= 400)
                        error = $"HTTP/{response.ProtocolVersion} {responseCode} {response.StatusDescription}";
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        // A texture sized from the PNG header of the data (pixels are not decoded); throws for other data.
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var png = (www.downloadHandler as DownloadHandlerTexture)?.data ?? throw new InvalidOperationException("No texture downloaded");
            if (png.Length < 24 || png[0] != 0x89 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G')
                throw new InvalidOperationException("Unknown image data: not PNG");
            int At(int i) => png[i] << 24 | png[i + 1] << 16 | png[i + 2] << 8 | png[i + 3];
            return new Texture2D(At(16), At(20));
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }
}
