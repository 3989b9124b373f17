// Plain stand-in of Unity's UnityEngine.Object (lifetime, null semantics, Instantiate, Find), ScriptableObject and TextAsset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal static readonly List<Object> s_Live = new List<Object>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal bool m_Destroyed;
        internal string m_Name = "";
        int m_InstanceID;

        public Object()
        {
            m_InstanceID = --s_NextId;
            s_Live.Add(this);
        }

        public string name
        {
            get => this is Component c ? c.gameObject.m_Name : m_Name;
            set { if (this is Component c) c.gameObject.m_Name = value; else m_Name = value; }
        }

        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => m_InstanceID;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => m_InstanceID;

        internal static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;
        public static bool operator ==(Object x, Object y) => IsNull(x) || IsNull(y) ? IsNull(x) && IsNull(y) : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj) && !s_PendingDestroy.Contains(obj))
                s_PendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject go && !IsNull(go))
                go.DestroyTree();
            else if (obj is Component c && !IsNull(c))
                c.DestroyComponent();
            else if (!IsNull(obj))
            {
                if (obj is ScriptableObject)
                {
                    Messages.Send(obj, "OnDisable");
                    Messages.Send(obj, "OnDestroy");
                }
                obj.MarkDestroyed();
            }
        }

        internal void MarkDestroyed()
        {
            m_Destroyed = true;
            s_Live.Remove(this);
        }

        // A shallow copy with its own identity (Instantiate of a plain asset such as a Material).
        internal Object CloneRaw()
        {
            var o = (Object)MemberwiseClone();
            o.m_InstanceID = --s_NextId;
            s_Live.Add(o);
            return o;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsNull(go) && go.transform.parent)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else if (!IsNull(go))
                go.MoveToScene(SceneManagement.SceneManager.s_DontDestroy);
        }

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent);

        // Live objects Unity would find: GameObjects and components only when active in a scene.
        static IEnumerable<T> Find<T>() => s_Live.ToArray().OfType<T>().Where(o =>
            !(o is Object u && (u.m_Destroyed || (u as GameObject ?? (u as Component)?.gameObject)?.activeInHierarchy == false)));

        public static T FindObjectOfType<T>() where T : Object => Find<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find<T>().ToArray();
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Wake();
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        internal void Wake()
        {
            Messages.Send(this, "Awake");
            Messages.Send(this, "OnEnable");
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] data) { bytes = data; }
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }
}
