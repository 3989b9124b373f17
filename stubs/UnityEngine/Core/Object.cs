// Plain stand-in of Unity's Object, GameObject, Component, MonoBehaviour, coroutines and Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
#pragma warning disable 660, 661 // Equals and GetHashCode stay by reference
    public class Object
    {
        internal static readonly List<Object> s_Live = new List<Object>(), s_PendingDestroy = new List<Object>();
        internal bool m_Destroyed;
        internal string m_Name = "";

        public Object() => s_Live.Add(this);

        public string name
        {
            get => this is Component c ? c.gameObject.m_Name : m_Name;
            set { if (this is Component c) c.gameObject.m_Name = value; else m_Name = value; }
        }

        public HideFlags hideFlags { get; set; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        internal static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;
        public static bool operator ==(Object x, Object y) => IsNull(x) || IsNull(y) ? IsNull(x) && IsNull(y) : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);
        public static void Destroy(Object obj) => s_PendingDestroy.Add(obj);

        public static void DestroyImmediate(Object obj)
        {
            if (obj) obj.DestroyNow();
        }

        // An asset (ScriptableObject ...) hears OnDisable and OnDestroy.
        internal virtual void DestroyNow()
        {
            Messages.Send(this, "OnDisable");
            Messages.Send(this, "OnDestroy");
            MarkDestroyed();
        }

        internal void MarkDestroyed()
        {
            m_Destroyed = true;
            s_Live.Remove(this);
        }

        // Unity keeps only roots.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go && go.transform.parent) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else if (go) go.MoveToScene(SceneManager.s_DontDestroy);
        }

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object => (T)Cloner.Instantiate(original, parent);

        // Unity finds GameObjects and components only when active.
        static IEnumerable<T> Find<T>() where T : Object => s_Live.ToArray().OfType<T>().Where(o => (o as GameObject ?? (o as Component)?.gameObject)?.activeInHierarchy != false);
        public static T FindObjectOfType<T>() where T : Object => Find<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find<T>().ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)((ScriptableObject)Activator.CreateInstance(typeof(T), true)).Wake();

        internal ScriptableObject Wake()
        {
            Messages.Send(this, "Awake");
            Messages.Send(this, "OnEnable");
            return this;
        }
    }

    public class TextAsset : Object
    {
        internal byte[] m_Bytes;
        public string text => Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF');
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true, m_Asset; // m_Asset: root of a loaded prefab or of a clone being built
        internal SceneData m_Scene; // on roots only
        /// <summary>
        /// Any int is kept here; Unity refuses a layer outside 0 to 31 and logs an error.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object") : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            m_Name = name;
            m_Asset = asset;
            Attach(m_Transform = new Transform());
            if (!asset) MoveToScene(SceneManager.TargetScene);
        }

        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && !m_Destroyed && !m_Asset && (m_Transform.m_Parent?.m_GameObject.activeInHierarchy ?? true);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Changed(was);
        }

        internal void Changed(bool was)
        {
            if (was != activeInHierarchy) ActivateTree(!was);
        }

        void ActivateTree(bool on)
        {
            foreach (Component c in m_Components.ToArray())
                if (!on || activeInHierarchy) c.Activate(on);
            foreach (Transform child in m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf && (!on || activeInHierarchy)) child.m_GameObject.ActivateTree(on);
        }

        internal void MoveToScene(SceneData scene)
        {
            m_Transform.Siblings.Remove(m_Transform);
            (m_Scene = scene)?.roots.Add(m_Transform);
        }

        // OnDisable through the tree, then OnDestroy, children first.
        internal override void DestroyNow()
        {
            if (activeInHierarchy) ActivateTree(false);
            m_Transform.Siblings.Remove(m_Transform);
            foreach (Transform child in m_Transform.m_Children.ToArray())
                child.m_GameObject.DestroyNow();
            foreach (Component c in m_Components.ToArray())
            {
                if (c.m_Awoken) Messages.Send(c, "OnDestroy");
                c.MarkDestroyed();
            }
            MarkDestroyed();
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is Behaviour b) Behaviour.s_All.Add(b);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = AddComponentQuiet(type);
            if (activeInHierarchy) c.Activate(true);
            return c;
        }

        internal Component AddComponentQuiet(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return type == typeof(RectTransform) ? MakeRectTransform() : m_Transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in r.m_Types)
                    if (!t.IsAbstract && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            Serial.FillDefaults(c);
            Attach(c);
            return c;
        }

        // Unity replaces the Transform, keeping its values, place and children.
        RectTransform MakeRectTransform()
        {
            Transform old = m_Transform;
            if (old is RectTransform r) return r;
            var rt = new RectTransform { m_GameObject = this, m_Parent = old.m_Parent, m_Children = old.m_Children, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rt.m_Children.ForEach(child => child.m_Parent = rt);
            List<Transform> siblings = old.Siblings;
            int i = siblings.IndexOf(old);
            if (i >= 0) siblings[i] = rt;
            m_Components[0] = m_Transform = rt;
            old.MarkDestroyed();
            return rt;
        }

        public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        IEnumerable<T> InChildren<T>(bool all) => !all && !activeInHierarchy ? new T[0] : m_Components.OfType<T>().Concat(m_Transform.m_Children.ToArray().SelectMany(c => c.m_GameObject.InChildren<T>(all)));
        public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_EnabledCalled;

        /// <summary>
        /// After a component is destroyed, these still return the old objects here; in Unity, going
        /// through a destroyed component throws MissingReferenceException.
        /// </summary>
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.m_Transform;
        public string tag => m_GameObject.tag;
        internal virtual bool enabledSelf => true;
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.activeInHierarchy && GetComponent<T>() is T c ? c : transform.m_Parent is Transform p ? p.GetComponentInParent<T>() : default;

        internal void Activate(bool on)
        {
            if (on && !m_Awoken)
            {
                m_Awoken = true;
                Messages.Send(this, "Awake");
            }
            Enable(on);
            if (!on) (this as MonoBehaviour)?.StopAllCoroutines();
        }

        internal void Enable(bool on = true)
        {
            bool now = on && enabledSelf && m_GameObject.activeInHierarchy;
            if (now != m_EnabledCalled) Messages.Send(this, (m_EnabledCalled = now) ? "OnEnable" : "OnDisable");
        }

        // A Transform goes only with its GameObject.
        internal override void DestroyNow()
        {
            // Destroying a Transform is ignored here without a message, while Unity logs an error
            // that this is not permitted.
            if (this is Transform) return;
            Activate(false);
            if (m_Awoken) Messages.Send(this, "OnDestroy");
            // Nothing here stops removing a component that another component needs through
            // RequireComponent; Unity refuses that removal with an error.
            m_GameObject.m_Components.Remove(this);
            MarkDestroyed();
        }
    }

    public class Behaviour : Component
    {
        internal static readonly List<Behaviour> s_All = new List<Behaviour>();
        [SerializeField] bool m_Enabled = true;
        internal bool m_Started;

        internal override bool enabledSelf => m_Enabled;
        public bool isActiveAndEnabled => m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                m_Enabled = value;
                if (m_Awoken && !m_Destroyed) Enable();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs to the first yield at once; Unity refuses an inactive object.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_Destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = this };
            co.m_Stack.Push(routine);
            Coroutine.s_All.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(Coroutine routine) => Coroutine.s_All.ForEach(co => co.m_Done |= co == routine);
        public void StopAllCoroutines() => Coroutine.s_All.ForEach(co => co.m_Done |= co.m_Owner == this);
        public static void print(object message) => Debug.Log(message);
        internal void Send(string name, params object[] args) => Messages.Send(this, name, args);
    }

    // Unity's messages: methods found by name.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static object Send(object target, string name, params object[] args)
        {
            Type type = target.GetType();
            if (!s_Cache.TryGetValue((type, name), out MethodInfo m))
                for (Type t = type; m == null && t != typeof(Object); t = t.BaseType)
                    s_Cache[(type, name)] = m = t.GetMethods(Serial.InstanceMembers | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            int n = m?.GetParameters().Length ?? -1;
            object result = null;
            if (n == 0 || (n > 0 && n == args.Length)) Try(() => result = m.Invoke(target, n == 0 ? null : args));
            return result;
        }

        // Like Unity, logs an exception of the game's code.
        internal static bool Try(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
                return false;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> s_All = new List<Coroutine>();
        internal static int s_Frame; // the host's steps
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        object m_Wait;
        int m_Frame;
        float m_Until;

        internal Coroutine() { }

        // A yielded IEnumerator runs nested.
        internal void Advance()
        {
            while (!m_Done)
            {
                IEnumerator e = m_Stack.Peek();
                bool more = false;
                if (!Messages.Try(() => more = e.MoveNext())) m_Done = true;
                else if (!more)
                {
                    m_Stack.Pop();
                    m_Done = m_Stack.Count == 0;
                }
                else if (e.Current is IEnumerator nested) m_Stack.Push(nested);
                else
                {
                    m_Wait = e.Current;
                    m_Frame = s_Frame;
                    m_Until = m_Wait is WaitForSeconds w ? Time.time + w.m_Seconds : 0f;
                    return;
                }
            }
        }

        bool Ready(bool endOfFrame) => m_Wait is WaitForEndOfFrame || endOfFrame || s_Frame <= m_Frame ? m_Wait is WaitForEndOfFrame && endOfFrame : m_Wait switch
        {
            WaitForSeconds _ => Time.time >= m_Until,
            WaitForSecondsRealtime r => Time.realtimeSinceStartup >= r.m_Until,
            WaitUntil u => u.m_Predicate(),
            AsyncOperation op => op.isDone,
            Coroutine co => co.m_Done,
            _ => true
        };

        internal static void ResumeAll(bool endOfFrame)
        {
            foreach (Coroutine co in s_All.ToArray())
            {
                co.m_Done |= !co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy;
                if (!co.m_Done && co.Ready(endOfFrame)) co.Advance();
            }
            s_All.RemoveAll(c => c.m_Done);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_Until;
        public WaitForSecondsRealtime(float time) => m_Until = Time.realtimeSinceStartup + time;
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) => m_Predicate = predicate;
    }

    // A stand-in piece sets isDone (from any thread); coroutines poll it.
    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_IsDone;
        internal AsyncOperation() { }
        public bool isDone { get => m_IsDone; internal set => m_IsDone = value; }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();

        internal Transform() { }

        public Vector3 position { get => m_Parent?.TransformPoint(localPosition) ?? localPosition; set => localPosition = m_Parent?.InverseTransformPoint(value) ?? value; }

        public Quaternion rotation
        {
            get => m_Parent?.rotation * localRotation ?? localRotation;
            set => localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_Parent is null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Matrix4x4 localToWorldMatrix => m_Parent is null ? Local : m_Parent.localToWorldMatrix * Local;
        Matrix4x4 Local => Matrix4x4.TRS(localPosition, localRotation, localScale);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
        public Vector3 InverseTransformPoint(Vector3 position) => worldToLocalMatrix.MultiplyPoint3x4(position);
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            if ((worldPosition - position).sqrMagnitude > 0f) rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }

        public Transform parent => m_Parent;
        public Transform root => m_Parent?.root ?? this;
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
        bool IsChildOf(Transform p) => this == p || (m_Parent?.IsChildOf(p) ?? false);

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
                if ((t = t.m_Children.Find(c => c.m_GameObject.m_Name == part)) == null) return null;
            return t;
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == m_Parent || (p != null && p.IsChildOf(this))) return; // Unity refuses a child as parent
            bool was = m_GameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            SceneData scene = root.m_GameObject.m_Scene;
            Siblings.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else m_GameObject.MoveToScene(scene);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p?.lossyScale ?? Vector3.one;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            m_GameObject.Changed(was);
        }

        // Its parent's children, or its scene's roots.
        internal List<Transform> Siblings => m_Parent?.m_Children ?? m_GameObject.m_Scene?.roots ?? new List<Transform>();
        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = Siblings;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100f, 100f), pivot = new Vector2(0.5f, 0.5f);
        Rect ParentRect => (m_Parent as RectTransform)?.rect ?? new Rect(0, 0, 0, 0);
        Vector2 AnchorPoint => new Vector2(ParentRect.x, ParentRect.y) + Vector2.Scale(ParentRect.size, anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot));

        public Rect rect
        {
            get
            {
                Vector2 s = sizeDelta + Vector2.Scale(ParentRect.size, anchorMax - anchorMin);
                return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
            }
        }

        // The pivot's offset from the anchors' point in the parent's rect.
        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorPoint;
            set => localPosition = new Vector3(value.x + AnchorPoint.x, value.y + AnchorPoint.y, localPosition.z);
        }
    }
}
