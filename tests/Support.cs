// Shared wiring for the tests: a fresh world per test, objects built as a scene would, game statics, the news server.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test a fresh UnityHost, its own persistent data folder, a way to run frames, and
/// reflection helpers that reach private or static members. Tests derive from GameTest, which
/// resets the host on construction and again on Dispose. NewsServerProcess starts the stub news
/// server under mono on a loopback port, waits until it accepts connections, and points WEB_HOSTS
/// at it until disposed. Parallel runs are off because the host, persistentDataPath and environment
/// variables are shared by the whole process.
/// </summary>
public abstract class GameTest : IDisposable
{
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    protected GameTest()
    {
        UnityHost.Reset();
        // Each test gets a new empty folder named by a GUID under the temp path, so files saved by
        // one test never reach another.
        Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"))).FullName;
    }

    public virtual void Dispose()
    {
        UnityHost.Reset();
    }

    /// <summary>An inactive GameObject (wire it, then SetActive(true)), under parent when given.</summary>
    protected static GameObject Make(string name, GameObject parent = null, bool rect = false)
    {
        var go = new GameObject(name);
        // Starts inactive so components can be added and fields set before Unity runs Awake and
        // OnEnable on activation.
        go.SetActive(false);
        if (rect) go.AddComponent<RectTransform>();
        // Passing false keeps the local position, rotation and scale instead of world values.
        if (parent) go.transform.SetParent(parent.transform, false);
        return go;
    }

    protected static void Frames(int count = 1) => UnityHost.Run(count);

    /// <summary>Sets a field as the Inspector would, private or static.</summary>
    protected static void Set(object target, string field, object value) => Field(target is Type t ? t : target.GetType(), field).SetValue(target is Type ? null : target, value);

    protected static T Get<T>(object target, string field) => (T)Field(target is Type t ? t : target.GetType(), field).GetValue(target is Type ? null : target);

    protected static object Call(object target, string method, params object[] args)
    {
        for (var t = target is Type s ? s : target.GetType(); t != null; t = t.BaseType)
        {
            var m = t.GetMethod(method, All | BindingFlags.DeclaredOnly);
            if (m != null) return m.Invoke(target is Type ? null : target, args);
        }
        throw new MissingMethodException(method);
    }

    /// <summary>
    /// Walks up the base types with DeclaredOnly, because GetField on a derived type does not
    /// return private fields of its bases; the nearest declaring type wins.
    /// </summary>
    static FieldInfo Field(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            var f = t.GetField(name, All | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(type.Name, name);
    }

    protected static bool Logged(string part) => UnityHost.Logs.Exists(l => l.message.Contains(part));

    protected static int FreePort() => NewsServerProcess.FreePort();
}

/// <summary>stubs/NewsServer on a free port of 127.0.0.1 with its shipped data; the news host is mapped to it.</summary>
public sealed class NewsServerProcess : IDisposable
{
    readonly Process m_Process;
    public readonly int Port;

    public NewsServerProcess(string dataFolder = null)
    {
        string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(GameTest).Assembly.CodeBase).LocalPath), "..", "..", "..", "..", "stubs", "NewsServer", "bin", "Debug", "net48", "NewsServer.exe");
        dataFolder = dataFolder ?? Path.Combine(Path.GetDirectoryName(exe), "data");
        Port = FreePort();
        m_Process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" \"{dataFolder}\" {Port}") { UseShellExecute = false, RedirectStandardOutput = true });
        // Output is redirected and drained by an empty handler so the child process is not blocked
        // by a full pipe.
        m_Process.OutputDataReceived += (s, e) => { };
        m_Process.BeginOutputReadLine();
        // Polls up to 100 times, 100 ms apart, about ten seconds; if the server never answers, the
        // constructor still returns.
        for (int i = 0; i < 100; i++)
        {
            try { using (new TcpClient("127.0.0.1", Port)) break; }
            catch (SocketException) { System.Threading.Thread.Sleep(100); }
        }
        Environment.SetEnvironmentVariable("WEB_HOSTS", $"www.studio.example=http://127.0.0.1:{Port}");
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        // Binding port 0 lets the OS choose an unused loopback port, read back before the listener
        // is released.
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public void Dispose()
    {
        // Cleared first so later tests do not resolve the news host to a stopped server.
        Environment.SetEnvironmentVariable("WEB_HOSTS", null);
        if (!m_Process.HasExited) m_Process.Kill();
        m_Process.Dispose();
    }
}
