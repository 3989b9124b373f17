// Unity's serialization rules for the plain stand-in: Instantiate's copy, reading .prefab.json/.asset.json values, JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Serialization;

namespace UnityEngine
{
    internal static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        // Public or [SerializeField] instance fields, not readonly or [NonSerialized], of a type Unity serializes; bases first.
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] fields))
                return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null; t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType)));
            return s_Fields[type] = list.ToArray();
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray || IsList(t))
                return (!t.IsArray || t.GetArrayRank() == 1) && IsSerializable(Element(t));
            return !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
                && (t.IsSerializable || (t.Namespace ?? "").StartsWith("UnityEngine"));
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        internal static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);

        // A type by full or simple name: the game's assembly first, then the stand-in, then the others.
        internal static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out Type found))
                return found;
            var asms = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : a == typeof(Object).Assembly ? 1 : 2).ToList();
            found = asms.Select(a => a.GetType(name)).FirstOrDefault(t => t != null) ?? asms.SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).FirstOrDefault(t => t.Name == name);
            return found == null ? null : s_Types[name] = found;
        }

        // Deep copy of a serialized value; a reference found in map (the cloned tree) goes to its twin.
        internal static object Copy(object v, Dictionary<Object, Object> map, int depth = 0)
        {
            if (v == null || depth > 10)
                return null;
            if (v is Object o)
                return map != null && map.TryGetValue(o, out Object twin) ? twin : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string)
                return v;
            if (v is IList list && (t.IsArray || IsList(t)))
            {
                IList r = t.IsArray ? Array.CreateInstance(Element(t), list.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < list.Count; i++)
                    if (t.IsArray)
                        r[i] = Copy(list[i], map, depth + 1);
                    else
                        r.Add(Copy(list[i], map, depth + 1));
                return r;
            }
            object copy = t.IsValueType ? v : New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        // Unity never leaves a serialized string, array, list or [Serializable] class null in a new component.
        internal static void FillDefaults(object obj, int depth = 0)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType || depth > 7)
                    continue;
                object v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t);
                f.SetValue(obj, v);
                if (!t.IsArray && !IsList(t) && t != typeof(string))
                    FillDefaults(v, depth + 1);
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), map, depth));
        }

        // A JSON value as type t; resolve turns {"ref"}/{"asset"} objects into Objects (none for JsonUtility).
        internal static object Read(JToken tok, Type t, object existing, Func<JObject, Type, Object> resolve)
        {
            if (tok.Type == JTokenType.Null)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t))
                return tok is JObject ro && resolve != null ? resolve(ro, t) : null;
            if (t.IsEnum)
                return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok, true) : Enum.ToObject(t, (long)tok);
            if (t.IsArray || IsList(t))
            {
                object[] items = tok.Select(x => Read(x, Element(t), null, resolve)).ToArray();
                IList r = t.IsArray ? Array.CreateInstance(Element(t), items.Length) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Length; i++)
                    if (t.IsArray)
                        r[i] = items[i];
                    else
                        r.Add(items[i]);
                return r;
            }
            if (!(tok is JObject jo) || t == typeof(string))
                return tok.ToObject(t);
            object obj = existing ?? New(t);
            Fill(obj, jo, resolve);
            return obj;
        }

        // Sets the serialized fields that jo names (also by a [FormerlySerializedAs] name).
        internal static void Fill(object obj, JObject jo, Func<JObject, Type, Object> resolve)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                string key = f.GetCustomAttributes<FormerlySerializedAsAttribute>().Select(a => a.oldName).Prepend(f.Name).FirstOrDefault(k => jo[k] != null);
                if (key != null)
                    Try(obj.GetType().Name + "." + f.Name, () => f.SetValue(obj, Read(jo[key], f.FieldType, f.GetValue(obj), resolve)));
            }
        }

        static void Try(string what, Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError("Can't read " + what + ": " + (e.InnerException ?? e).Message); }
        }

        internal static void AfterDeserialize(object o)
        {
            if (o is ISerializationCallbackReceiver r)
                Try(o.GetType().Name + ".OnAfterDeserialize", r.OnAfterDeserialize);
        }

        internal static JToken Write(object v, int depth = 0)
        {
            if (v == null || depth > 10)
                return JValue.CreateNull();
            if (v is Object o && depth > 0)
                return new JObject { ["instanceID"] = o.GetInstanceID() };
            if (v is Enum || v.GetType().IsPrimitive || v is string)
                return new JValue(v is Enum ? Convert.ToInt64(v) : v);
            if (v is IEnumerable list)
                return new JArray(list.Cast<object>().Select(x => Write(x, depth + 1)));
            return new JObject(Fields(v.GetType()).Select(f => new JProperty(f.Name, Write(f.GetValue(v), depth + 1))));
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
                return CloneAsset(original);
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(src, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToArray())
            {
                (pair.Key as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                Serial.CopyFields(pair.Key, pair.Value, map);
                Serial.AfterDeserialize(pair.Value);
            }
            root.m_Name = src.m_Name + "(Clone)";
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
            if (src.transform is RectTransform)
                go.AddComponentQuiet(typeof(RectTransform));
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.m_Components.Skip(1))
            {
                var twin = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(twin);
                map[c] = twin;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.m_Asset = false;
                cg.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cg.transform);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            Object clone = original is ScriptableObject ? (Object)Serial.New(original.GetType()) : original.CloneRaw();
            if (original is ScriptableObject)
                Serial.CopyFields(original, clone, null);
            clone.m_Name = original.m_Name + "(Clone)";
            Serial.AfterDeserialize(clone);
            (clone as ScriptableObject)?.Wake();
            return clone;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            object obj = Serial.New(typeof(T));
            Serial.Fill(obj, JObject.Parse(json), null);
            Serial.AfterDeserialize(obj);
            return (T)obj;
        }

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            return obj == null ? "" : Serial.Write(obj).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }
    }
}
