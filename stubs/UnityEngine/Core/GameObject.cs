// Plain stand-in of Unity's GameObject, Component and Behaviour: hierarchy, activation, component lookup, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene; // on roots only
        internal bool m_Asset;      // a root of a loaded prefab or of a clone being built: never active

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            m_Name = name;
            m_Asset = asset;
            Attach(m_Transform = (Transform)Activator.CreateInstance(typeof(Transform), true));
            if (!asset)
                MoveToScene(SceneManager.TargetScene);
        }

        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;
        public Scene scene => new Scene(m_Transform.root.gameObject.m_Scene);

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_Destroyed || (t.m_Parent == null && t.m_GameObject.m_Asset))
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Changed(was);
        }

        // Sends Awake/OnEnable or OnDisable through the tree when activeInHierarchy changed from was.
        internal void Changed(bool was)
        {
            if (was != activeInHierarchy)
                Tree(!was);
        }

        void Tree(bool on)
        {
            foreach (Component c in m_Components.ToArray())
                if (!on || activeInHierarchy)
                    c.Activate(on);
            foreach (Transform child in m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf && (!on || activeInHierarchy))
                    child.m_GameObject.Tree(on);
        }

        internal void MoveToScene(SceneData scene)
        {
            m_Transform.Siblings.Remove(m_Transform);
            m_Scene = scene;
            scene?.roots.Add(m_Transform);
        }

        internal void DestroyTree()
        {
            if (activeInHierarchy)
                Tree(false);
            m_Transform.Siblings.Remove(m_Transform);
            DestroyDown();
        }

        void DestroyDown()
        {
            foreach (Transform child in m_Transform.m_Children.ToArray())
                child.m_GameObject.DestroyDown();
            foreach (Component c in m_Components.ToArray())
            {
                if (c.m_Awoken)
                    Messages.Send(c, "OnDestroy");
                c.MarkDestroyed();
            }
            MarkDestroyed();
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is Behaviour b)
                Behaviour.s_All.Add(b);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = AddComponentQuiet(type);
            if (c != null && activeInHierarchy)
                c.Activate(true);
            return c;
        }

        // Adds the component, and those it requires, without sending its messages.
        internal Component AddComponentQuiet(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) ? MakeRectTransform() : m_Transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { r.m_Type0, r.m_Type1 })
                    if (t != null && !t.IsAbstract && GetComponent(t) == null)
                        AddComponent(t);
            if (type.IsAbstract)
            {
                Debug.LogError("Cannot add component of abstract type " + type.Name);
                return null;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Serial.FillDefaults(c);
            Attach(c);
            return c;
        }

        // Unity replaces the Transform by a RectTransform, keeping its values, place and children.
        RectTransform MakeRectTransform()
        {
            if (m_Transform is RectTransform r)
                return r;
            Transform old = m_Transform;
            var rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
            rt.m_GameObject = this;
            rt.CopyLocal(old);
            rt.m_Parent = old.m_Parent;
            rt.m_Children = old.m_Children;
            rt.m_Children.ForEach(child => child.m_Parent = rt);
            List<Transform> siblings = old.Siblings;
            int i = siblings.IndexOf(old);
            if (i >= 0)
                siblings[i] = rt;
            m_Components[0] = m_Transform = rt;
            old.MarkDestroyed();
            return rt;
        }

        public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

        internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return Enumerable.Empty<Component>();
            return m_Components.Where(type.IsInstanceOfType)
                .Concat(m_Transform.m_Children.ToArray().SelectMany(child => child.m_GameObject.InChildren(type, includeInactive)));
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)InChildren(typeof(T), includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                if (t.m_GameObject.activeInHierarchy && t.m_GameObject.GetComponent(typeof(T)) is T c)
                    return c;
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_EnabledCalled;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.m_Transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        internal virtual bool enabledSelf => true;

        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

        // Its object became active (Awake once, then OnEnable) or inactive (OnDisable, coroutines end).
        internal void Activate(bool on)
        {
            if (on && !m_Awoken)
            {
                m_Awoken = true;
                Messages.Send(this, "Awake");
            }
            Enable(on);
            if (!on)
                (this as MonoBehaviour)?.StopAllCoroutines();
        }

        // Sends OnEnable or OnDisable when the state Unity reports changed.
        internal void Enable(bool on = true)
        {
            bool now = on && enabledSelf && m_GameObject.activeInHierarchy;
            if (now != m_EnabledCalled)
                Messages.Send(this, (m_EnabledCalled = now) ? "OnEnable" : "OnDisable");
        }

        internal void DestroyComponent()
        {
            if (this is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'.");
                return;
            }
            Activate(false);
            if (m_Awoken)
                Messages.Send(this, "OnDestroy");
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
                if (m_Awoken && !m_Destroyed)
                    Enable();
            }
        }
    }

    // Unity's messages: found by name on the class and its bases, invoked by reflection; exceptions are logged.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static object Send(object target, string name, params object[] args)
        {
            if (!s_Cache.TryGetValue((target.GetType(), name), out MethodInfo m))
            {
                for (Type t = target.GetType(); m == null && t != typeof(Object); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && !x.IsAbstract);
                s_Cache[(target.GetType(), name)] = m;
            }
            int n = m?.GetParameters().Length ?? -1;
            if (n < 0 || (n != 0 && n != args.Length))
                return null;
            try
            {
                return m.Invoke(target, n == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }
}
