// Replacement of CUDLR's Server: serves the console over HTTP on 127.0.0.1 while enabled, written from this project's callers.
using System;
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

        // One server for the session, kept across scene loads.
        void Awake()
        {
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
            if (s_Instance != this)
                return;
            var listener = new HttpListener();
            try
            {
                listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
                listener.Start();
            }
            catch (Exception e)
            {
                Debug.LogError("CUDLR server could not listen on port " + Port + ": " + e.Message);
                return;
            }
            m_Listener = listener;
            new Thread(() => Listen(listener)) { IsBackground = true }.Start();
        }

        void OnDisable()
        {
            m_Listener?.Close();
            m_Listener = null;
        }

        void Update() => Console.Update();

        // /console/run?command=LINE types a line (echoed in the output); /console/out gives the output.
        static void Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                // Only these two paths get an answer and every other path gives 404, while CUDLR's
                // own server also serves the files of its browser page.
                string path = context.Request.Url.AbsolutePath.TrimEnd('/'), answer = null;
                if (path == "/console/run")
                {
                    Console.Run(context.Request.QueryString["command"] ?? "");
                    answer = "OK";
                }
                else if (path == "/console/out")
                    answer = Console.Output;
                var response = context.Response;
                response.StatusCode = answer == null ? 404 : 200;
                response.ContentType = "text/plain; charset=utf-8";
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "Not found");
                try { response.OutputStream.Write(bytes, 0, bytes.Length); response.Close(); }
                catch (Exception) { }
            }
        }
    }
}
