// Plain stand-in of Unity's Resources: .prefab.json, .asset.json, .png and text files under UnityHost.ResourcesPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            string full = Path.Combine(UnityHost.ResourcesPath, path), dir = Path.GetDirectoryName(full);
            return !Directory.Exists(dir) ? null : Directory.GetFiles(dir).Where(f => Stem(f) == Path.GetFileName(full))
                .OrderBy(f => f, StringComparer.Ordinal).Select(f => LoadFile(f, type)).FirstOrDefault(o => o != null);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(UnityHost.ResourcesPath, path);
            return !Directory.Exists(dir) ? new T[0] : Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => Stem(f) != null)
                .OrderBy(f => f, StringComparer.Ordinal).Select(f => LoadFile(f, typeof(T)) as T).Where(o => o != null).ToArray();
        }

        static string Stem(string file)
        {
            string n = Path.GetFileName(file);
            foreach (string ext in new[] { ".prefab.json", ".asset.json" })
                if (n.EndsWith(ext))
                    return n.Substring(0, n.Length - ext.Length);
            return n.EndsWith(".meta") ? null : Path.GetFileNameWithoutExtension(n);
        }

        // Each file loads once (same instance each time) until it is destroyed.
        static Object Cached(string key, Func<Object> load)
        {
            if (!s_Cache.TryGetValue(key, out Object o) || !o)
                s_Cache[key] = o = load();
            return o;
        }

        static Object LoadFile(string file, Type type)
        {
            Object asset;
            if (file.EndsWith(".prefab.json"))
            {
                var go = (GameObject)Cached(file, () => LoadPrefab(file));
                return type.IsInstanceOfType(go) ? go : typeof(Component).IsAssignableFrom(type) || type.IsInterface ? go?.GetComponent(type) : null;
            }
            if (file.EndsWith(".asset.json"))
                asset = Cached(file, () => LoadAsset(file));
            else if (file.EndsWith(".png"))
            {
                var tex = (Texture2D)Cached(file, () => LoadTexture(file));
                asset = type != typeof(Sprite) ? tex : Cached(file + "#sprite", () => Named(Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)), file));
            }
            else
                asset = Cached(file, () => Named(new TextAsset(File.ReadAllBytes(file)), file));
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        static Object Named(Object o, string file)
        {
            o.name = Stem(file);
            return o;
        }

        // The size comes from the PNG header; pixels are not decoded.
        static Object LoadTexture(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            Func<int, int> int32 = i => b.Length < 24 ? 1 : (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
            return Named(new Texture2D(int32(16), int32(20)), file);
        }

        static Object LoadAsset(string file)
        {
            JObject jo = JObject.Parse(File.ReadAllText(file));
            Type type = Serial.FindType((string)jo["type"] ?? "");
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("No ScriptableObject type '" + jo["type"] + "' for " + file);
                return null;
            }
            var so = (ScriptableObject)Named((Object)Serial.New(type), file);
            Serial.Fill(so, jo, Resolver(null));
            Serial.AfterDeserialize(so);
            so.Wake();
            return so;
        }

        // A prefab is a tree of asset GameObjects (in no scene, never awakened); Instantiate makes live clones.
        static Object LoadPrefab(string file)
        {
            JObject jo = JObject.Parse(File.ReadAllText(file));
            var pending = new List<(Component c, JObject j)>();
            GameObject root = Build(jo, null, pending);
            if (jo["name"] == null)
                Named(root, file);
            pending.ForEach(p => Serial.Fill(p.c, p.j, Resolver(root)));
            pending.ForEach(p => Serial.AfterDeserialize(p.c));
            return root;
        }

        static GameObject Build(JObject j, Transform parent, List<(Component c, JObject j)> pending)
        {
            var go = new GameObject((string)j["name"] ?? "GameObject", true)
            {
                m_ActiveSelf = (bool?)j["active"] ?? true, layer = (int?)j["layer"] ?? 0, tag = (string)j["tag"] ?? "Untagged"
            };
            Transform t = go.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
                go.m_Asset = false;
            }
            if (j["rect"] is JObject r)
            {
                var rt = (RectTransform)(t = go.AddComponentQuiet(typeof(RectTransform)) as Transform);
                rt.anchorMin = V2(r["anchorMin"], rt.anchorMin);
                rt.anchorMax = V2(r["anchorMax"], rt.anchorMax);
                rt.pivot = V2(r["pivot"], rt.pivot);
                rt.sizeDelta = V2(r["sizeDelta"], rt.sizeDelta);
            }
            if (j["position"] != null)
                t.localPosition = (Vector3)Serial.Read(j["position"], typeof(Vector3), null, null);
            if (j["rotation"] != null)
                t.localEulerAngles = (Vector3)Serial.Read(j["rotation"], typeof(Vector3), null, null);
            if (j["scale"] != null)
                t.localScale = (Vector3)Serial.Read(j["scale"], typeof(Vector3), null, null);
            if (j["rect"]?["anchoredPosition"] != null)
                ((RectTransform)t).anchoredPosition = V2(j["rect"]["anchoredPosition"], Vector2.zero);
            foreach (JObject cj in j["components"] ?? new JArray())
            {
                Type ct = Serial.FindType((string)cj["type"] ?? "");
                if (ct == null || !typeof(Component).IsAssignableFrom(ct))
                    Debug.LogError("Unknown component type '" + cj["type"] + "' in prefab object " + go.name);
                else if ((go.m_Components.Find(x => x.GetType() == ct && !pending.Any(p => p.c == x)) ?? go.AddComponentQuiet(ct)) is Component c)
                    pending.Add((c, cj));
            }
            foreach (JObject child in j["children"] ?? new JArray())
                Build(child, go.transform, pending);
            return go;
        }

        static Vector2 V2(JToken tok, Vector2 fallback) => tok == null ? fallback : (Vector2)Serial.Read(tok, typeof(Vector2), fallback, null);

        // {"ref": "child/path", "type": "T"}: an object of this prefab; {"asset": "path"}: Resources.Load of it.
        static Func<JObject, Type, Object> Resolver(GameObject root) => (jo, fieldType) =>
        {
            if (jo["asset"] != null)
                return Load((string)jo["asset"], fieldType);
            if (jo["ref"] == null || root == null)
                return null;
            Transform t = (string)jo["ref"] == "" ? root.transform : root.transform.Find((string)jo["ref"]);
            Type want = jo["type"] != null ? Serial.FindType((string)jo["type"]) : fieldType;
            if (t == null || want == null)
                Debug.LogError("Can't resolve " + jo.ToString(Newtonsoft.Json.Formatting.None) + " in prefab " + root.name);
            return t == null || want == null ? null : want.IsInstanceOfType(t.gameObject) ? t.gameObject : t.gameObject.GetComponent(want);
        };
    }
}
