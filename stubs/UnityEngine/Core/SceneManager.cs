// Plain stand-in of Unity's SceneManagement: scenes are not files; the host registers each with a build action.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public string name;
        public int buildIndex;
        public bool loaded = true;
        public readonly List<Transform> roots = new List<Transform>();
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public string name => m_Data?.name;
        public int buildIndex => m_Data?.buildIndex ?? -1;
        public bool isLoaded => m_Data != null && m_Data.loaded;
        public bool IsValid() => m_Data != null;
        public GameObject[] GetRootGameObjects() => m_Data?.roots.Select(t => t.gameObject).ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public override bool Equals(object o) => o is Scene s && s.m_Data == m_Data;
        public override int GetHashCode() => m_Data?.GetHashCode() ?? 0;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly List<(string name, Action<Scene> build)> s_Build = new List<(string, Action<Scene>)>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<(AsyncOperation op, Action run)> s_Pending = new List<(AsyncOperation, Action)>();
        static SceneData s_Active, s_Building;
        internal static SceneData s_DontDestroy;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() => Reset();

        // Where new GameObjects go: the scene being built, else the active one.
        internal static SceneData TargetScene => s_Building ?? s_Active;
        public static int sceneCount => s_Loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(s_Loaded[index]);
        public static Scene GetActiveScene() => new Scene(s_Active);
        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.Find(s => s.name == name));
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(s_Loaded.Find(s => s.buildIndex == buildIndex));

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.isLoaded)
                SetActive(scene.m_Data);
            return scene.isLoaded;
        }

        static void SetActive(SceneData data)
        {
            SceneData old = s_Active;
            s_Active = data;
            if (old != data)
                Raise(() => activeSceneChanged?.Invoke(new Scene(old), new Scene(data)));
        }

        static void Raise(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        // Like Unity, the load happens at the start of the next frame.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int index = s_Build.FindIndex(b => b.name == sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            return Later(() => Load(index, mode));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData s = s_Loaded.Find(x => x.name == sceneName);
            if (s == null || s_Loaded.Count < 2)
            {
                Debug.LogError(s == null ? "Scene to unload is invalid" : "Unloading the last loaded scene is not supported.");
                return null;
            }
            return Later(() => Unload(s));
        }

        static AsyncOperation Later(Action run)
        {
            var op = new AsyncOperation();
            s_Pending.Add((op, run));
            return op;
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                s_Loaded.ToList().ForEach(Unload);
            var data = new SceneData { name = s_Build[index].name, buildIndex = index };
            s_Loaded.Add(data);
            if (mode == LoadSceneMode.Single || s_Active == null)
                SetActive(data);
            s_Building = data;
            Raise(() => s_Build[index].build?.Invoke(new Scene(data)));
            s_Building = null;
            Raise(() => sceneLoaded?.Invoke(new Scene(data), mode));
        }

        // Destroys the scene's roots; those marked DontSave go to the DontDestroyOnLoad scene, as in Unity.
        static void Unload(SceneData s)
        {
            foreach (Transform root in s.roots.ToArray())
                if ((root.gameObject.hideFlags & HideFlags.DontSave) == HideFlags.DontSave)
                    root.gameObject.MoveToScene(s_DontDestroy);
                else
                    Object.DestroyImmediate(root.gameObject);
            s.loaded = false;
            s_Loaded.Remove(s);
            if (s_Active == s)
                s_Active = s_Loaded.FirstOrDefault();
            Raise(() => sceneUnloaded?.Invoke(new Scene(s)));
        }

        internal static void ProcessPending()
        {
            foreach (var p in s_Pending.ToArray())
                if (p.op.allowSceneActivation)
                {
                    s_Pending.Remove(p);
                    p.run();
                    p.op.isDone = true;
                }
        }

        internal static void AddScene(string name, Action<Scene> build) => s_Build.Add((name, build));
        internal static IEnumerable<Transform> AllRoots() => s_Loaded.Append(s_DontDestroy).SelectMany(s => s.roots.ToArray());

        internal static void Reset()
        {
            s_Build.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
            s_Build.Add(("Main", null));
            s_Loaded.Add(s_Active = new SceneData { name = "Main", buildIndex = 0 });
        }
    }
}
