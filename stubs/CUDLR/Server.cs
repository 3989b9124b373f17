// Replacement of CUDLR's Server: serves the console over HTTP on 127.0.0.1 while enabled, written from this project's callers.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

namespace CUDLR
{
    public class Server : MonoBehaviour
    {
        [SerializeField] int Port = 55055;

        static Server s_Instance;
        HttpListener m_Listener;
        readonly ConcurrentQueue<string> m_Lines = new ConcurrentQueue<string>();

        void Awake()
        {
            // One server for the session, kept across scene loads.
            if (s_Instance && s_Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            s_Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void OnEnable()
        {
            if (s_Instance != this) return;
            try
            {
                m_Listener = new HttpListener();
                m_Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
                m_Listener.Start();
            }
            catch (Exception e)
            {
                Debug.LogError("CUDLR server could not listen on port " + Port + ": " + e.Message);
                m_Listener = null;
                return;
            }
            var listener = m_Listener;
            new Thread(() => Listen(listener)) { IsBackground = true }.Start();
        }

        void OnDisable()
        {
            if (m_Listener != null) m_Listener.Close();
            m_Listener = null;
        }

        void Update()
        {
            while (m_Lines.TryDequeue(out string line)) Console.Run(line);
            Console.Update();
        }

        void Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                string answer = null;
                if (path == "/console/run")
                {
                    m_Lines.Enqueue(context.Request.QueryString["command"] ?? "");
                    answer = "OK";
                }
                else if (path == "/console/out")
                {
                    answer = Console.Output;
                }
                var response = context.Response;
                response.StatusCode = answer == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "Not found");
                response.ContentType = "text/plain; charset=utf-8";
                try { response.OutputStream.Write(bytes, 0, bytes.Length); response.Close(); }
                catch (Exception) { }
            }
        }
    }
}
