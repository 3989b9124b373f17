// Host controls of the plain Unity stand-in: boot, frames, scenes and reset (the part Unity itself plays).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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

        // Runs every static [RuntimeInitializeOnLoadMethod] method of the game assembly.
        public static void Boot()
        {
            Assembly game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Assembly-CSharp") ?? Assembly.Load("Assembly-CSharp");
            foreach (MethodInfo m in game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        public static void AddScene(string name, Action<Scene> build) => SceneManager.AddScene(name, build);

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
            AsyncOperation.RaiseCompleted();
            Behaviour.s_All.RemoveAll(b => b.m_Destroyed);
            Behaviour[] all = Behaviour.s_All.ToArray();
            foreach (Behaviour b in all)
                if (!b.m_Started && b.m_Awoken && b.isActiveAndEnabled)
                {
                    b.m_Started = true;
                    if (Messages.Send(b, "Start") is IEnumerator routine && b is MonoBehaviour mb)
                        mb.StartCoroutine(routine);
                }
            Send(all, "Update");
            Coroutine.ResumeAll(false);
            Send(all, "LateUpdate");
            DestroyPending();
            OnRender?.Invoke();
            Coroutine.ResumeAll(true);
            DestroyPending();
            Input.EndFrame();
            Time.frameCount++;
        }

        // Unity destroys after the update loop, before rendering.
        static void DestroyPending()
        {
            while (Object.s_PendingDestroy.Count > 0)
            {
                Object[] dead = Object.s_PendingDestroy.ToArray();
                Object.s_PendingDestroy.Clear();
                Array.ForEach(dead, Object.DestroyImmediate);
            }
        }

        static void Send(Behaviour[] all, string message)
        {
            foreach (Behaviour b in all)
                if (b.m_Started && b.isActiveAndEnabled)
                    Messages.Send(b, message);
        }

        public static void Run(int frames, float delta = 1f / 60)
        {
            for (int i = 0; i < frames; i++)
                Step(delta);
        }

        // Steps until Application.Quit or maxFrames; true when it quit.
        public static bool RunUntilQuit(int maxFrames, float delta = 1f / 60)
        {
            for (int i = 0; i < maxFrames && !QuitRequested; i++)
                Step(delta);
            return QuitRequested;
        }

        public static void SetFocus(bool focus) => MonoBehaviour.SendMessageToAll("OnApplicationFocus", focus);
        public static void DrawGizmos() => MonoBehaviour.SendMessageToAll("OnDrawGizmos");

        // Destroys every object and puts the stand-in's state back to its start.
        public static void Reset()
        {
            foreach (Transform root in SceneManager.AllRoots().ToArray())
                Object.DestroyImmediate(root.gameObject);
            foreach (Object o in Object.s_Live.ToArray())
                if (!(o is Component))
                    Object.DestroyImmediate(o);
            Object.s_Live.Clear();
            Object.s_PendingDestroy.Clear();
            Behaviour.s_All.Clear();
            Coroutine.s_All.Clear();
            lock (AsyncOperation.s_Pending)
                AsyncOperation.s_Pending.Clear();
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
}
