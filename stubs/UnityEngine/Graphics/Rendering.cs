// Plain stand-in of Unity's rendering types (Camera, Material, Shader, Graphics, Renderer, Gizmos, Gradient, QualitySettings): state kept, nothing drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }
    public enum RenderingPath { UsePlayerSettings = -1, Forward = 1, DeferredShading = 3 }

    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60;
        [SerializeField] float m_OrthographicSize = 5;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_Depth;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] Color m_BackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0);
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] DepthTextureMode m_DepthTextureMode;
        [SerializeField] RenderingPath m_RenderingPath = RenderingPath.UsePlayerSettings;
        [SerializeField] bool m_AllowHDR = true;
        [SerializeField] bool m_AllowMSAA = true;
        [SerializeField] bool m_UseOcclusionCulling = true;
        float m_Aspect;

        static Camera() => GraphicsHost.Hook();

        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
        // The camera being rendered, else null.
        public static Camera current { get; private set; }

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public DepthTextureMode depthTextureMode { get => m_DepthTextureMode; set => m_DepthTextureMode = value; }
        public RenderingPath renderingPath { get => m_RenderingPath; set => m_RenderingPath = value; }
        public bool allowHDR { get => m_AllowHDR; set => m_AllowHDR = value; }
        public bool allowMSAA { get => m_AllowMSAA; set => m_AllowMSAA = value; }
        public bool useOcclusionCulling { get => m_UseOcclusionCulling; set => m_UseOcclusionCulling = value; }
        public int pixelWidth => m_TargetTexture ? m_TargetTexture.width : Screen.width;
        public int pixelHeight => m_TargetTexture ? m_TargetTexture.height : Screen.height;
        // Width over height of the target (texture or screen) unless set.
        public float aspect { get => m_Aspect > 0 ? m_Aspect : (float)pixelWidth / pixelHeight; set => m_Aspect = value; }

        // A perspective ray from the near plane through a screen point in pixels (origin bottom left).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = transform.rotation * new Vector3((pos.x / pixelWidth * 2 - 1) * tan * aspect, (pos.y / pixelHeight * 2 - 1) * tan, 1);
            return new Ray(transform.position + dir * m_NearClipPlane, dir);
        }

        // Copies the other camera's settings, pose and layer, as Unity does.
        public void CopyFrom(Camera other)
        {
            foreach (FieldInfo f in typeof(Camera).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                f.SetValue(this, f.GetValue(other));
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        // No renderer: sets current and hands a source image to the OnRenderImage of this object's enabled scripts.
        public void Render()
        {
            Camera previous = current;
            current = this;
            try
            {
                RenderTexture source = RenderTexture.GetTemporary(pixelWidth, pixelHeight, 24);
                foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
                    if (mb.enabled && mb.m_Started)
                        mb.Send("OnRenderImage", source, m_TargetTexture);
                RenderTexture.ReleaseTemporary(source);
            }
            finally
            {
                current = previous;
            }
        }

        public void RenderWithShader(Shader shader, string replacementTag) { }
        public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }

        // Each frame every enabled camera on an active object renders, lowest depth first.
        internal static void RenderAll()
        {
            foreach (Camera c in FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.m_Depth))
                if (c) c.Render();
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        // There are no shader files: every name gives one named Shader.
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader s) || !s)
                s_Shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id))
                s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        [SerializeField] int m_RenderQueue = -1;
        Dictionary<int, object> m_Properties;

        public Material(Shader shader) { m_Shader = shader; }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            m_Properties = new Dictionary<int, object>(source.Properties);
            name = source.name;
        }

        Dictionary<int, object> Properties => m_Properties ??= new Dictionary<int, object>();

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : 2000; set => m_RenderQueue = value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => Properties[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => Get<Color>(nameID);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => Properties[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Get<float>(nameID);
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => Properties[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => Get<Texture>(nameID);
        T Get<T>(int id) => Properties.TryGetValue(id, out object v) && v is T t ? t : default;
    }

    public static class Graphics
    {
        // No shaders run: the source's pixels are copied when it has some and the sizes match.
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source && dest && source.m_Pixels != null && source.width == dest.width && source.height == dest.height)
                dest.m_Pixels = (Color32[])source.m_Pixels.Clone();
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat) => Blit(source, dest);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) => Blit(source, dest);
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool m_Instanced;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])(value ?? new Material[0]).Clone(); }

        // Like Unity, the first read gives this renderer its own copies of its materials (a default one when it has none).
        public Material material { get => materials[0]; set { sharedMaterial = value; m_Instanced = true; } }

        public Material[] materials
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
                if (!m_Instanced)
                    m_Materials = m_Materials.Select(m => m ? new Material(m) { name = m.name + " (Instance)" } : m).ToArray();
                m_Instanced = true;
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; m_Instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public static class QualitySettings
    {
        static QualitySettings() => GraphicsHost.Hook();
        public static float shadowDistance { get; set; } = 150;
    }

    // Nothing is drawn: each call is recorded in Drawn (kind "Cube", "WireCube", "Line", "Sphere"; b = size, end or (radius, 0, 0)).
    public static class Gizmos
    {
        static Gizmos() => GraphicsHost.Hook();

        public static readonly List<(string kind, Vector3 a, Vector3 b, Color color)> Drawn = new List<(string, Vector3, Vector3, Color)>();
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) => Drawn.Add(("Cube", center, size, color));
        public static void DrawWireCube(Vector3 center, Vector3 size) => Drawn.Add(("WireCube", center, size, color));
        public static void DrawLine(Vector3 from, Vector3 to) => Drawn.Add(("Line", from, to, color));
        public static void DrawSphere(Vector3 center, float radius) => Drawn.Add(("Sphere", center, new Vector3(radius, 0, 0), color));
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_ColorKeys.Clone(); set => m_ColorKeys = value.OrderBy(k => k.time).ToArray(); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_AlphaKeys.Clone(); set => m_AlphaKeys = value.OrderBy(k => k.time).ToArray(); }

        // Colour and alpha each blended linearly between the keys around time, held beyond the ends.
        public Color Evaluate(float time)
        {
            Color c = Blend(m_ColorKeys.Select(k => (k.time, k.color)).ToArray(), time, Color.white);
            c.a = Blend(m_AlphaKeys.Select(k => (k.time, new Color(0, 0, 0, k.alpha))).ToArray(), time, Color.white).a;
            return c;
        }

        static Color Blend((float time, Color value)[] keys, float t, Color none)
        {
            if (keys.Length == 0) return none;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                    return Color.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, t));
            return keys[keys.Length - 1].value;
        }
    }
}
