// Plain stand-in of Unity's host part (UnityHost), Time, Application, Screen, Input, Debug, Random, attributes and SceneManagement.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class UnityHost
    {
        public static List<(LogType type, string message)> Logs { get; } = new List<(LogType, string)>();
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static bool QuitRequested { get; set; }
        public static string ResourcesPath { get; set; } = Path.Combine(Path.GetDirectoryName(new Uri(typeof(UnityHost).Assembly.CodeBase).LocalPath), "Resources");
        internal static Action OnReset, OnRender;

        // Runs the game's [RuntimeInitializeOnLoadMethod] methods.
        public static void Boot()
        {
            Assembly game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Assembly-CSharp") ?? Assembly.Load("Assembly-CSharp");
            foreach (MethodInfo m in game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) Messages.Try(() => m.Invoke(null, null));
        }

        // Build index = order of registration.
        public static void AddScene(string name, Action<Scene> build) => SceneManager.s_Build.Add((name, build));

        // Steps frames until the count is reached or the game called Application.Quit.
        public static void Run(int frames, float delta = 1f / 60)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Step(delta);
        }

        // One frame, in Unity's order.
        public static void Step(float delta = 1f / 60)
        {
            Coroutine.s_Frame++;
            Time.unscaledDeltaTime = delta;
            Time.deltaTime = delta * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += delta;
            Time.realtimeSinceStartup += delta;
            SceneManager.ProcessPending();
            Behaviour.s_All.RemoveAll(b => b.m_Destroyed);
            Behaviour[] all = Behaviour.s_All.ToArray();
            foreach (Behaviour b in all)
                if (!b.m_Started && b.m_Awoken && b.isActiveAndEnabled)
                {
                    b.m_Started = true;
                    if (Messages.Send(b, "Start") is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
                }
            Send(all, "Update", true);
            Coroutine.ResumeAll(false);
            Send(all, "LateUpdate", true);
            DestroyPending();
            OnRender?.Invoke();
            Coroutine.ResumeAll(true);
            DestroyPending();
            Input.EndFrame();
            Time.frameCount++;
        }

        static void DestroyPending()
        {
            while (Object.s_PendingDestroy.Count > 0)
            {
                Object[] dead = Object.s_PendingDestroy.ToArray();
                Object.s_PendingDestroy.Clear();
                Array.ForEach(dead, Object.DestroyImmediate);
            }
        }

        // To active and enabled behaviours: started ones, or MonoBehaviours for the host's messages.
        static void Send(Behaviour[] all, string message, bool started, params object[] args)
        {
            foreach (Behaviour b in all)
                if ((started ? b.m_Started : b is MonoBehaviour) && b.isActiveAndEnabled) Messages.Send(b, message, args);
        }

        public static void SetFocus(bool focus) => Send(Behaviour.s_All.ToArray(), "OnApplicationFocus", false, focus);
        public static void DrawGizmos() => Send(Behaviour.s_All.ToArray(), "OnDrawGizmos", false);

        public static void Reset()
        {
            foreach (Transform root in SceneManager.s_Loaded.Append(SceneManager.s_DontDestroy).SelectMany(s => s.roots).ToArray())
                Object.DestroyImmediate(root.gameObject);
            foreach (Object o in Object.s_Live.ToArray())
                if (!(o is Component)) Object.DestroyImmediate(o);
            Object.s_Live.Clear();
            Object.s_PendingDestroy.Clear();
            Behaviour.s_All.Clear();
            Coroutine.s_All.Clear();
            Resources.s_Cache.Clear();
            SceneManager.Reset();
            foreach (Type t in new[] { typeof(Time), typeof(Input), typeof(Screen), typeof(Application), typeof(Random) })
                t.TypeInitializer.Invoke(null, null);
            Logs.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            OnReset?.Invoke();
        }
    }

    // UnityHost.Reset puts these statics back to their initializers.
    public static class Time
    {
        public static float deltaTime { get; internal set; } = 0;
        public static float unscaledDeltaTime { get; internal set; } = 0;
        public static float time { get; internal set; } = 0;
        public static float unscaledTime { get; internal set; } = 0;
        public static float realtimeSinceStartup { get; internal set; } = 0;
        public static int frameCount { get; internal set; } = 0;
        public static float timeScale = 1;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public static class Application
    {
        static string s_Persistent = null;
        /// <summary>
        /// Platform, editor flag and product name are fixed values here rather than read from a
        /// running build.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isEditor = false, isPlaying = true;
        public static string productName = "Mirotra", dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        public static int targetFrameRate = -1;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;

        public static string persistentDataPath
        {
            // The path is made under the temp folder, created again on each read, and can be set.
            // Unity's persistentDataPath is read-only and is a per-company, per-product folder.
            get => Directory.CreateDirectory(s_Persistent ?? Path.Combine(Path.GetTempPath(), "unity-standin", productName)).FullName;
            set => s_Persistent = value;
        }

        /// <summary>
        /// The URL is only recorded in UnityHost.OpenedUrls. Unity opens it in the default browser
        /// or handler app.
        /// </summary>
        public static void OpenURL(string url) => UnityHost.OpenedUrls.Add(url);
        /// <summary>
        /// This only sets UnityHost.QuitRequested, which Run checks before each frame. Unity shuts
        /// the player down.
        /// </summary>
        public static void Quit() => UnityHost.QuitRequested = true;
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static float dpi = 96;
        public static bool fullScreen = false;
        public static Resolution currentResolution = new Resolution { width = 1280, height = 720 };

        /// <summary>
        /// The new size is applied at once here, while Unity makes the switch only when the current
        /// frame has finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) => (Screen.width, Screen.height, fullScreen) = (width, height, fullscreen);
    }

    public enum TouchPhase { Began, Moved, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position, deltaPosition;
    }

    public enum KeyCode
    {
        None = 0, Escape = 27, Space = 32,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
        JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
        JoystickButton18, JoystickButton19
    }

    // Host: PressKey/PressButton are down for the next frame only; SetMouseButton holds a button.
    public static class Input
    {
        static readonly HashSet<object> s_Pressed = new HashSet<object>(); // this frame's keys, buttons and mouse (button, down) changes
        static readonly bool[] s_Held = new bool[3];
        public static Vector3 mousePosition = Vector3.zero;
        public static Vector2 mouseScrollDelta = Vector2.zero;
        public static bool mousePresent = true, multiTouchEnabled = true, simulateMouseWithTouches = true;
        public static List<Touch> touches = new List<Touch>();

        public static bool anyKeyDown => s_Pressed.Any(x => !(x is ValueTuple<int, bool> m) || m.Item2);
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => s_Pressed.Contains(key);
        /// <summary>
        /// A button name that was never set up just gives false here, whereas Unity throws an
        /// ArgumentException.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => s_Pressed.Contains(buttonName);
        public static bool GetMouseButton(int button) => s_Held[button];
        public static bool GetMouseButtonDown(int button) => s_Pressed.Contains((button, true));
        public static bool GetMouseButtonUp(int button) => s_Pressed.Contains((button, false));
        public static void PressKey(KeyCode key) => s_Pressed.Add(key);
        public static void PressButton(string buttonName) => s_Pressed.Add(buttonName);

        public static void SetMouseButton(int button, bool held)
        {
            if (s_Held[button] != held) s_Pressed.Add((button, held));
            s_Held[button] = held;
        }

        internal static void EndFrame() => s_Pressed.Clear();
    }

    public enum LogType { Error, Warning, Log, Exception }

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
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        /// <summary>
        /// Only the exception's type name and message are kept here. Unity logs the full exception
        /// with its stack trace.
        /// </summary>
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message);
    }

    public static class Random
    {
        /// <summary>
        /// The generator is seeded with 0, so each run repeats the same sequence. Unity seeds its
        /// generator differently at each startup.
        /// </summary>
        static System.Random s_Random = new System.Random(0);
        public static void InitState(int seed) => s_Random = new System.Random(seed);
        /// <summary>
        /// NextDouble never returns 1, so value and the float Range never reach their upper bound
        /// here, while Unity's ranges include it.
        /// </summary>
        public static float value => (float)s_Random.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public class ExecuteInEditMode : Attribute { }
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
    public class CreateAssetMenuAttribute : Attribute { public string menuName; }
    public abstract class PropertyAttribute : Attribute { }
    /// <summary>
    /// Header, Tooltip and Range drop their arguments here. Unity keeps them in public fields:
    /// header, tooltip, min and max.
    /// </summary>
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public class DelayedAttribute : PropertyAttribute { }
    public class ColorUsageAttribute : PropertyAttribute { public ColorUsageAttribute(bool showAlpha, bool hdr) { } }
    /// <summary>
    /// Only two members exist here, with Unity's values. Unity also defines None, HideInHierarchy
    /// and other flags.
    /// </summary>
    [Flags] public enum HideFlags { DontSave = 52, HideAndDontSave = 61 }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type[] m_Types;
        public RequireComponent(params Type[] types) => m_Types = types;
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public string name;
        public int buildIndex;
        public readonly List<Transform> roots = new List<Transform>();
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) => m_Data = data;
        public string name => m_Data?.name;
        public GameObject[] GetRootGameObjects() => m_Data.roots.Select(t => t.gameObject).ToArray();
    }

    public enum LoadSceneMode { Single, Additive }

    // Loads and unloads happen at the start of the next frame, as in Unity.
    public static class SceneManager
    {
        internal static readonly List<(string name, Action<Scene> build)> s_Build = new List<(string, Action<Scene>)>();
        internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Action> s_Pending = new List<Action>();
        static SceneData s_Active, s_Building;
        internal static SceneData s_DontDestroy;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() => Reset();

        // Where new GameObjects go: the scene being built, else the active one.
        internal static SceneData TargetScene => s_Building ?? s_Active;
        public static int sceneCount => s_Loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(s_Loaded[index]);
        public static Scene GetActiveScene() => new Scene(s_Active);
        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.Find(s => s.name == name));
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(s_Loaded.Find(s => s.buildIndex == buildIndex));
        public static bool SetActiveScene(Scene scene) => s_Loaded.Contains(scene.m_Data) && (s_Active = scene.m_Data) != null;
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = s_Build.FindIndex(b => b.name == sceneName);
            if (index >= 0) return Later(() => Load(index, mode));
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            return null;
        }

        // Unity refuses to unload the last scene.
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData s = s_Loaded.Find(x => x.name == sceneName);
            return s != null && s_Loaded.Count > 1 ? Later(() => Unload(s)) : null;
        }

        static AsyncOperation Later(Action run)
        {
            var op = new AsyncOperation();
            s_Pending.Add(run + (() => op.isDone = true));
            return op;
        }

        internal static void ProcessPending()
        {
            Action[] now = s_Pending.ToArray();
            s_Pending.Clear();
            Array.ForEach(now, a => a());
        }

        // Objects made by the build action go into the new scene.
        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) s_Loaded.ToList().ForEach(Unload);
            var data = new SceneData { name = s_Build[index].name, buildIndex = index };
            s_Loaded.Add(data);
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = data;
            s_Building = data;
            Messages.Try(() => s_Build[index].build?.Invoke(new Scene(data)));
            s_Building = null;
            Messages.Try(() => sceneLoaded?.Invoke(new Scene(data), mode));
        }

        // Like Unity, roots marked DontSave go to the DontDestroyOnLoad scene.
        static void Unload(SceneData s)
        {
            foreach (Transform root in s.roots.ToArray())
                if ((root.gameObject.hideFlags & HideFlags.DontSave) == HideFlags.DontSave) root.gameObject.MoveToScene(s_DontDestroy);
                else Object.DestroyImmediate(root.gameObject);
            s_Loaded.Remove(s);
            if (s_Active == s) s_Active = s_Loaded.FirstOrDefault();
        }

        internal static void Reset()
        {
            s_Build.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            sceneLoaded = null;
            s_DontDestroy = new SceneData { name = "DontDestroyOnLoad" };
            s_Build.Add(("Main", null));
            s_Loaded.Add(s_Active = new SceneData { name = "Main", buildIndex = 0 });
        }
    }

    // Scenes have no files here: a build scene's path is made from its name; "" past the build list, as in Unity.
    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < SceneManager.s_Build.Count ? "Assets/Scenes/" + SceneManager.s_Build[buildIndex].name + ".unity" : "";
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
