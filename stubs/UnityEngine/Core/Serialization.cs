// Unity's serialization for the plain stand-in: Instantiate, Resources (.prefab.json, .asset.json, text) and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class Serial
    {
        internal const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        // Unity's rule: public or [SerializeField] fields, not readonly or [NonSerialized], of a type it serializes.
        internal static FieldInfo[] Fields(Type type) => s_Fields.TryGetValue(type, out FieldInfo[] f) ? f : s_Fields[type] = (type.BaseType == null ? new FieldInfo[0] : Fields(type.BaseType))
            .Concat(type.GetFields(InstanceMembers | BindingFlags.DeclaredOnly).Where(x => (x.IsPublic || x.IsDefined(typeof(SerializeField))) && !x.IsInitOnly && !x.IsNotSerialized && IsSerializable(x.FieldType))).ToArray();

        static bool IsSerializable(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray || IsList(t) ? (!t.IsArray || t.GetArrayRank() == 1) && IsSerializable(Element(t))
            : !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && (t.IsSerializable || (t.Namespace ?? "").StartsWith("UnityEngine")));

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static object ListOf(Type t, IEnumerable<object> items)
        {
            object[] a = items.ToArray();
            Array r = Array.CreateInstance(Element(t), a.Length);
            Array.Copy(a, r, a.Length);
            return t.IsArray ? r : Activator.CreateInstance(t, new object[] { r });
        }

        internal static object New(Type t) => Activator.CreateInstance(t, true);

        internal static Type FindType(string name)
        {
            if (!s_Types.TryGetValue(name, out Type found))
            {
                var types = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Assembly-CSharp").Append(typeof(Object).Assembly).SelectMany(a => a.GetTypes()).ToList();
                s_Types[name] = found = types.Find(t => t.FullName == name) ?? types.Find(t => t.Name == name);
            }
            return found;
        }

        // Deep copy; a reference into the cloned tree (map) goes to its twin.
        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            Type t = v?.GetType();
            if (v == null || depth > 10 || t.IsPrimitive || t.IsEnum || v is string) return depth > 10 ? null : v;
            if (v is Object o) return map.TryGetValue(o, out Object twin) ? twin : o;
            if (v is IList list && (t.IsArray || IsList(t))) return ListOf(t, list.Cast<object>().Select(x => Copy(x, map, depth + 1)));
            object copy = t.IsValueType ? v : New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), map, depth));
        }

        // Unity never leaves a serialized string, array, list or [Serializable] class null in a new component.
        internal static void FillDefaults(object obj, int depth = 0)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType || depth > 7) continue;
                object v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t);
                f.SetValue(obj, v);
                if (!t.IsArray && !IsList(t) && t != typeof(string)) FillDefaults(v, depth + 1);
            }
        }

        // resolve turns {"ref"}/{"asset"} into Objects.
        internal static object Read(JToken tok, Type t, object existing, Func<JObject, Type, Object> resolve)
        {
            if (tok.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t)) return tok is JObject ro && resolve != null ? resolve(ro, t) : null;
            if (t.IsEnum) return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok, true) : Enum.ToObject(t, (long)tok);
            if (t.IsArray || IsList(t)) return ListOf(t, tok.Select(x => Read(x, Element(t), null, resolve)));
            if (!(tok is JObject jo) || t == typeof(string)) return tok.ToObject(t);
            object obj = existing ?? New(t);
            Fill(obj, jo, resolve);
            return obj;
        }

        internal static void Fill(object obj, JObject jo, Func<JObject, Type, Object> resolve)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
                if (jo[f.Name] != null) Messages.Try(() => f.SetValue(obj, Read(jo[f.Name], f.FieldType, f.GetValue(obj), resolve)));
        }

        internal static void AfterDeserialize(object o)
        {
            if (o is ISerializationCallbackReceiver r) Messages.Try(r.OnAfterDeserialize);
        }
    }

    internal static class Cloner
    {
        // For a component, gives back its twin.
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only GameObjects and components are cloned here, because any other Object, such as a
            // ScriptableObject, fails this cast. Unity's Instantiate copies any Object.
            GameObject src = (original as Component)?.gameObject ?? (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(src, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToArray())
            {
                (pair.Key as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                Serial.CopyFields(pair.Key, pair.Value, map);
                Serial.AfterDeserialize(pair.Value);
            }
            root.m_Name += "(Clone)";
            if (parent == null)
            {
                root.transform.position = src.transform.position;
                root.transform.rotation = src.transform.rotation;
                root.MoveToScene(SceneManagement.SceneManager.TargetScene);
            }
            else
                root.transform.SetParent(parent, false);
            root.m_Asset = false;
            root.Changed(false);
            return original is Component c ? map[c] : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_Name, true) { m_ActiveSelf = src.m_ActiveSelf, layer = src.layer, tag = src.tag, hideFlags = src.hideFlags };
            if (src.transform is RectTransform) go.AddComponentQuiet(typeof(RectTransform));
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.m_Components.Skip(1))
                go.Attach((Component)(map[c] = (Object)Activator.CreateInstance(c.GetType(), true)));
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.m_Asset = false;
                cg.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cg.transform);
            }
            return go;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// This builds and fills any type, and Object-typed fields come out null because no
        /// resolver is passed. Unity's FromJson refuses MonoBehaviour and ScriptableObject types.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            object obj = Serial.New(typeof(T));
            Serial.Fill(obj, JObject.Parse(json), null);
            Serial.AfterDeserialize(obj);
            return (T)obj;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            string full = Path.Combine(UnityHost.ResourcesPath, path), dir = Path.GetDirectoryName(full);
            return Files(dir, SearchOption.TopDirectoryOnly).Where(f => Stem(f) == Path.GetFileName(full)).Select(f => LoadFile(f, type)).FirstOrDefault(o => o != null);
        }

        public static T[] LoadAll<T>(string path) where T : Object => Files(Path.Combine(UnityHost.ResourcesPath, path), SearchOption.AllDirectories).Select(f => LoadFile(f, typeof(T)) as T).Where(o => o != null).ToArray();
        static IEnumerable<string> Files(string dir, SearchOption o) => Directory.Exists(dir) ? Directory.GetFiles(dir, "*", o).OrderBy(f => f, StringComparer.Ordinal) : new string[0].AsEnumerable();

        static string Stem(string file)
        {
            string s = Path.GetFileNameWithoutExtension(file);
            return s.EndsWith(".prefab") || s.EndsWith(".asset") ? Path.GetFileNameWithoutExtension(s) : s;
        }

        // Same instance each time until destroyed; a prefab also gives its root's components.
        static Object LoadFile(string file, Type type)
        {
            // Any file that is not .prefab.json or .asset.json loads as a TextAsset of its raw
            // bytes. Unity imports images, audio and models from Resources as their own asset
            // types.
            if (!s_Cache.TryGetValue(file, out Object o) || !o)
                s_Cache[file] = o = file.EndsWith(".prefab.json") ? LoadPrefab(file) : file.EndsWith(".asset.json") ? LoadAsset(file) : new TextAsset { m_Bytes = File.ReadAllBytes(file), name = Stem(file) };
            return type.IsInstanceOfType(o) ? o : (o as GameObject)?.GetComponent(type);
        }

        static Object LoadAsset(string file)
        {
            JObject jo = JObject.Parse(File.ReadAllText(file));
            var so = (ScriptableObject)Serial.New(Serial.FindType((string)jo["type"]));
            so.name = Stem(file);
            Serial.Fill(so, jo, Resolver(null));
            Serial.AfterDeserialize(so);
            return so.Wake();
        }

        // A tree of asset GameObjects (in no scene, never awake); Instantiate makes live clones.
        static Object LoadPrefab(string file)
        {
            var pending = new List<(Component c, JObject j)>();
            GameObject root = Build(JObject.Parse(File.ReadAllText(file)), null, pending, Stem(file));
            pending.ForEach(p => Serial.Fill(p.c, p.j, Resolver(root)));
            pending.ForEach(p => Serial.AfterDeserialize(p.c));
            return root;
        }

        static GameObject Build(JObject j, Transform parent, List<(Component c, JObject j)> pending, string name = "GameObject")
        {
            var go = new GameObject((string)j["name"] ?? name, true) { layer = (int?)j["layer"] ?? 0 };
            Transform t = go.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
                go.m_Asset = false;
            }
            if (j["rect"] is JObject r) Serial.Fill(t = go.AddComponentQuiet(typeof(RectTransform)) as Transform, r, null);
            if (j["position"] != null) t.localPosition = (Vector3)Serial.Read(j["position"], typeof(Vector3), null, null);
            foreach (JObject cj in j["components"] ?? new JArray())
            {
                Type ct = Serial.FindType((string)cj["type"]);
                if (ct == null || !typeof(Component).IsAssignableFrom(ct)) Debug.LogError("Unknown component type " + cj["type"]);
                else pending.Add((go.m_Components.Find(x => x.GetType() == ct && !pending.Any(p => p.c == x)) ?? go.AddComponentQuiet(ct), cj));
            }
            foreach (JObject child in j["children"] ?? new JArray())
                Build(child, t, pending);
            return go;
        }

        // {"ref": "child/path", "type": "T"} is in the prefab; {"asset": "path"} is loaded.
        static Func<JObject, Type, Object> Resolver(GameObject root) => (jo, fieldType) =>
        {
            if (jo["asset"] != null) return Load((string)jo["asset"], fieldType);
            Transform t = (string)jo["ref"] == "" ? root.transform : root.transform.Find((string)jo["ref"]);
            Type want = jo["type"] != null ? Serial.FindType((string)jo["type"]) : fieldType;
            if (t == null || want == null) Debug.LogError("Can't resolve " + jo + " in " + root.name);
            return t == null || want == null ? null : want.IsInstanceOfType(t.gameObject) ? t.gameObject : t.gameObject.GetComponent(want);
        };
    }
}
