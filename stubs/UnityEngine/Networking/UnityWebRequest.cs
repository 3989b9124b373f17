// Plain stand-in of Unity's UnityEngine.Networking (real HTTP on a worker thread), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using System.IO;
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
        byte[] m_Body;
        AsyncOperation m_Operation;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => !isNetworkError && responseCode >= 400;
        public bool isDone => m_Operation != null && m_Operation.isDone;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), m_Body = formData.data };

        public AsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin a request more than once");
            m_Operation = new AsyncOperation();
            Task.Run(Run);
            return m_Operation;
        }

        public AsyncOperation Send() => SendWebRequest();

        public void Dispose() { }

        // Everything is read and set before isDone turns true.
        void Run()
        {
            try
            {
                bool mapped;
                var request = (HttpWebRequest)WebRequest.Create(MapHost(url, out mapped));
                request.Method = method;
                if (mapped)
                    request.Proxy = null;
                if (m_Body != null)
                {
                    request.ContentType = "application/x-www-form-urlencoded";
                    using (var stream = request.GetRequestStream())
                        stream.Write(m_Body, 0, m_Body.Length);
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e) when (e.Response is HttpWebResponse r)
                {
                    response = r;
                }
                using (response)
                {
                    var body = new MemoryStream();
                    response.GetResponseStream().CopyTo(body);
                    if (downloadHandler != null)
                        downloadHandler.m_Data = body.ToArray();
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
            finally
            {
                m_Operation.isDone = true;
            }
        }

        // WEB_HOSTS="host=http://127.0.0.1:PORT;host2=..." sends a mapped host's requests to that base, path and query kept.
        static string MapHost(string url, out bool mapped)
        {
            mapped = false;
            var uri = new Uri(url);
            foreach (var entry in (Environment.GetEnvironmentVariable("WEB_HOSTS") ?? "").Split(';'))
            {
                int eq = entry.IndexOf('=');
                if (eq <= 0 || !string.Equals(entry.Substring(0, eq).Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                    continue;
                mapped = true;
                return entry.Substring(eq + 1).Trim().TrimEnd('/') + uri.PathAndQuery;
            }
            return url;
        }
    }

    public class DownloadHandler
    {
        internal byte[] m_Data;

        public byte[] data => m_Data;
        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        // A texture sized from the PNG or JPEG header of the data (pixels are not decoded); throws for other data.
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var b = (www.downloadHandler as DownloadHandlerTexture)?.data ?? throw new InvalidOperationException("No texture downloaded");
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                return new Texture2D(BigEndian(b, 16, 4), BigEndian(b, 20, 4));
            // JPEG: walk the segments to a start-of-frame marker.
            for (int i = 2; b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8 && i + 9 < b.Length && b[i] == 0xFF;)
            {
                int marker = b[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return new Texture2D(BigEndian(b, i + 7, 2), BigEndian(b, i + 5, 2));
                i += marker == 0xFF ? 1 : marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8) ? 2 : 2 + BigEndian(b, i + 2, 2);
            }
            throw new InvalidOperationException("Unknown image data: neither PNG nor JPEG");
        }

        static int BigEndian(byte[] b, int i, int count)
        {
            int value = 0;
            for (int k = 0; k < count; k++)
                value = value << 8 | b[i + k];
            return value;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }
}
