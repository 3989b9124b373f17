// Plain stand-in of Unity's Time, Application, Screen, Input, Debug and Random, settable by the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // UnityHost.Reset puts the statics below back to their initializers by running the type initializer again.
    public static class Time
    {
        public static float deltaTime { get; internal set; } = 0f;
        public static float unscaledDeltaTime { get; internal set; } = 0f;
        public static float time { get; internal set; } = 0f;
        public static float unscaledTime { get; internal set; } = 0f;
        public static float realtimeSinceStartup { get; internal set; } = 0f;
        public static int frameCount { get; internal set; } = 0;
        public static float timeScale { get; set; } = 1f;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        static string s_Persistent = null;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get; set; } = false;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isPlaying { get; set; } = true;
        public static string productName { get; set; } = "Mirotra";
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(s_Persistent ?? Path.Combine(Path.GetTempPath(), "unity-standin", productName)).FullName;
            set => s_Persistent = value;
        }

        public static void OpenURL(string url) => UnityHost.OpenedUrls.Add(url);
        public static void Quit() => UnityHost.QuitRequested = true;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; } = false;
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1280, height = 720 };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static readonly HashSet<string> s_Buttons = new HashSet<string>();
        static readonly bool[] s_Held = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
        static bool s_AnyKeyDown = false;

        public static Vector3 mousePosition { get; set; } = Vector3.zero;
        public static Vector2 mouseScrollDelta { get; set; } = Vector2.zero;
        public static bool mousePresent { get; set; } = true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static List<Touch> touches { get; set; } = new List<Touch>();
        public static bool anyKeyDown { get => s_AnyKeyDown || s_Keys.Count + s_Buttons.Count > 0 || Array.IndexOf(s_Down, true) >= 0; set => s_AnyKeyDown = value; }
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key);
        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static bool GetButtonDown(string buttonName) => s_Buttons.Contains(buttonName);
        public static bool GetMouseButton(int button) => s_Held[button];
        public static bool GetMouseButtonDown(int button) => s_Down[button];
        public static bool GetMouseButtonUp(int button) => s_Up[button];

        // Host controls: a key or button is down for the next frame only; a mouse button stays held.
        public static void PressKey(KeyCode key) => s_Keys.Add(key);
        public static void PressButton(string buttonName) => s_Buttons.Add(buttonName);

        public static void SetMouseButton(int button, bool held)
        {
            if (s_Held[button] != held)
                (held ? s_Down : s_Up)[button] = true;
            s_Held[button] = held;
        }

        internal static void EndFrame()
        {
            s_Keys.Clear();
            s_Buttons.Clear();
            s_AnyKeyDown = false;
            Array.Clear(s_Down, 0, 3);
            Array.Clear(s_Up, 0, 3);
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            lock (UnityHost.Logs)
                UnityHost.Logs.Add((type, text));
            Console.WriteLine("[" + type + "] " + text);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message);
            Console.WriteLine(exception.StackTrace);
        }
    }

    public static class Random
    {
        static System.Random s_Random = new System.Random(0);
        public static void InitState(int seed) => s_Random = new System.Random(seed);
        public static float value => (float)s_Random.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
    }
}
