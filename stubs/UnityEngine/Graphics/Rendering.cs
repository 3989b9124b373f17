// Plain stand-in of Unity's rendering, textures, meshes and colliders: state kept, nothing drawn; Physics.Raycast hits box colliders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum CameraClearFlags { Nothing = 4 }
    public enum DepthTextureMode { None }
    public enum RenderingPath { Forward = 1 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;
        public CameraClearFlags clearFlags;
        public Color backgroundColor;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;
        public RenderingPath renderingPath;
        public bool allowHDR, allowMSAA, useOcclusionCulling = true;

        static Camera() => GraphicsHost.Hook();

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
        public static Camera current { get; private set; }

        int pixelWidth => targetTexture ? targetTexture.width : Screen.width;
        int pixelHeight => targetTexture ? targetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // A perspective ray from the near plane through a screen point in pixels (origin bottom left).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            // Nothing here reads orthographicSize, unlike Unity, which casts parallel rays when
            // the camera is orthographic.
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = transform.rotation * new Vector3((pos.x / pixelWidth * 2 - 1) * tan * aspect, (pos.y / pixelHeight * 2 - 1) * tan, 1);
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

        // Copies the other camera's settings, pose and layer, as Unity does.
        public void CopyFrom(Camera other)
        {
            foreach (FieldInfo f in typeof(Camera).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                f.SetValue(this, f.GetValue(other));
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        // Hands a source image to the OnRenderImage of this object's enabled scripts.
        public void Render()
        {
            Camera previous = current;
            current = this;
            // Each call gets a new blank texture with no scene drawn into it, whereas in Unity
            // OnRenderImage receives the camera's rendered image.
            RenderTexture source = RenderTexture.GetTemporary(pixelWidth, pixelHeight, 24);
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
                if (mb.enabled && mb.m_Started) mb.Send("OnRenderImage", source, targetTexture);
            RenderTexture.ReleaseTemporary(source);
            current = previous;
        }

        /// <summary>
        /// Empty in this stub, so nothing is rendered, while Unity renders the camera once with the
        /// replacement shader.
        /// </summary>
        public void RenderWithShader(Shader shader, string replacementTag) { }
        /// <summary>
        /// Empty in this stub, so the buffers are ignored, while Unity makes the camera render into
        /// them.
        /// </summary>
        public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        // There are no shader files: every name gives one named Shader.
        public static Shader Find(string name) => s_Shaders.TryGetValue(name, out Shader s) && s ? s : s_Shaders[name] = new Shader { name = name };
        public static int PropertyToID(string name) => s_Ids.TryGetValue(name, out int id) ? id : s_Ids[name] = s_Ids.Count + 1;
    }

    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        public int renderQueue = 2000; // the shader's (Geometry) until set
        Dictionary<int, object> m_Properties = new Dictionary<int, object>();

        public Material(Shader shader) { m_Shader = shader; }

        public Material(Material source) : this(source.m_Shader) => (renderQueue, m_Properties, name) = (source.renderQueue, new Dictionary<int, object>(source.m_Properties), source.name);

        public Texture mainTexture => m_Properties.TryGetValue(Shader.PropertyToID("_MainTex"), out object t) ? t as Texture : null;

        public void SetColor(string name, Color value) => m_Properties[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => m_Properties[nameID] = value;
        public void SetTexture(string name, Texture value) => m_Properties[Shader.PropertyToID(name)] = value;
    }

    public static class Graphics
    {
        // No shader runs: the destination's pixels stay as they are.
        public static void Blit(Texture source, RenderTexture dest, Material mat = null, int pass = -1) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool m_Instanced;

        public Material sharedMaterial { set => m_Materials = new[] { value }.Concat(m_Materials.Skip(1)).ToArray(); }
        public Material[] sharedMaterials { set => m_Materials = (Material[])value.Clone(); }

        // As Unity, the first read gives the renderer its own copies (a default material when it has none).
        public Material material { get => materials[0]; set { sharedMaterial = value; m_Instanced = true; } }

        public Material[] materials
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
                if (!m_Instanced) m_Materials = m_Materials.Select(m => m ? new Material(m) { name = m.name + " (Instance)" } : m).ToArray();
                m_Instanced = true;
                return (Material[])m_Materials.Clone();
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer { public Sprite sprite; }

    public static class QualitySettings
    {
        static QualitySettings() => GraphicsHost.Hook();
        public static float shadowDistance = 150;
    }

    // Nothing is drawn: each call is recorded in Drawn (kind "Cube", "WireCube", "Line"; b = size or end).
    public static class Gizmos
    {
        static Gizmos() => GraphicsHost.Hook();

        public static readonly List<(string kind, Vector3 a, Vector3 b, Color color)> Drawn = new List<(string, Vector3, Vector3, Color)>();
        public static Color color = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) => Drawn.Add(("Cube", center, size, color));
        public static void DrawWireCube(Vector3 center, Vector3 size) => Drawn.Add(("WireCube", center, size, color));
        public static void DrawLine(Vector3 from, Vector3 to) => Drawn.Add(("Line", from, to, color));
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

        // Colour and alpha each blended linearly between the keys around time, held beyond the ends.
        public Color Evaluate(float time)
        {
            Color c = Blend(colorKeys.Select(k => (k.time, k.color)).ToArray(), time);
            c.a = Blend(alphaKeys.Select(k => (k.time, new Color(0, 0, 0, k.alpha))).ToArray(), time).a;
            return c;
        }

        static Color Blend((float time, Color value)[] k, float t)
        {
            int i = Array.FindIndex(k, x => t <= x.time);
            return i == 0 ? k[0].value : i < 0 ? k[k.Length - 1].value : Color.Lerp(k[i - 1].value, k[i].value, Mathf.InverseLerp(k[i - 1].time, k[i].time, t));
        }
    }

    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum RenderTextureFormat { Default = 7, R8 = 16 }
    public struct RenderBuffer { }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode;
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        [SerializeField] Color32[] m_Pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat = TextureFormat.ARGB32, bool mipChain = true) =>
            (this.width, this.height, m_Pixels) = (width, height, new Color32[width * height]);

        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();

        public void SetPixels32(Color32[] colors) => m_Pixels = (Color32[])colors.Clone();

        public void Apply() { }
        // Nothing is ever drawn into a render texture, so reading one leaves the pixels as they are.
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture() => GraphicsHost.Hook();

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default) => (this.width, this.height) = (width, height);

        public static RenderTexture active { get; set; }
        public RenderBuffer colorBuffer => default;
        public RenderBuffer depthBuffer => default;

        // A released temporary texture is destroyed, not kept for reuse.
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default) =>
            new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" };

        public static void ReleaseTemporary(RenderTexture temp) => DestroyImmediate(temp);
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Only the texture is kept here, and rect, pivot and pixelsPerUnit are ignored, though
        /// Unity uses them for the sprite's area and size.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) => new Sprite { texture = texture };
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] Vector3[] m_Normals = new Vector3[0];
        [SerializeField] internal Bounds m_Bounds;

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }

        public void RecalculateBounds()
        {
            var b = m_Vertices.Length == 0 ? new Bounds() : new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

        // Vertices go through their instance's matrix, normals through its inverse transpose (zero where a mesh has none).
        public void CombineMeshes(CombineInstance[] combine)
        {
            var vs = new List<Vector3>();
            var ns = new List<Vector3>();
            bool anyNormals = combine.Any(c => c.mesh && c.mesh.m_Normals.Length > 0);
            foreach (CombineInstance c in combine.Where(c => c.mesh))
            {
                Matrix4x4 m = c.transform, inv = m.inverse;
                vs.AddRange(c.mesh.m_Vertices.Select(v => m.MultiplyPoint3x4(v)));
                for (int i = 0; anyNormals && i < c.mesh.m_Vertices.Length; i++)
                {
                    Vector3 n = i < c.mesh.m_Normals.Length ? c.mesh.m_Normals[i] : Vector3.zero;
                    ns.Add(new Vector3(Vector3.Dot(inv.Column(0), n), Vector3.Dot(inv.Column(1), n), Vector3.Dot(inv.Column(2), n)).normalized);
                }
            }
            m_Vertices = vs.ToArray();
            m_Normals = ns.ToArray();
            RecalculateBounds();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { set => sharedMesh = value; }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        internal virtual Bounds localBounds => new Bounds();

        public Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                Bounds local = localBounds, world = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    world.Encapsulate(m.MultiplyPoint3x4(local.center + Vector3.Scale(local.extents, new Vector3(i & 1, i >> 1 & 1, i >> 2) * 2 - Vector3.one)));
                return world;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds localBounds => new Bounds(center, size);
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override Bounds localBounds => sharedMesh ? sharedMesh.m_Bounds : new Bounds();
    }

    public class Rigidbody : Component { }
    public class Rigidbody2D : Component { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        // The nearest enabled BoxCollider, on an active object outside layer 2 (Ignore Raycast), that the ray enters.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            // Only BoxColliders are tested here, so MeshColliders and other colliders are never
            // hit, unlike Unity, and the hit carries only the collider, not Unity's point, normal
            // or distance.
            foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!c.enabled || c.gameObject.layer == 2) continue;
                // In the box's own space the ray is o + t * d with the same t as in world space.
                Matrix4x4 m = c.transform.worldToLocalMatrix;
                float t = c.localBounds.Enter(m.MultiplyPoint3x4(ray.origin), m.MultiplyVector(ray.direction));
                if (t < 0 || t > best) continue;
                best = t;
                hitInfo.collider = c;
            }
            return hitInfo.collider;
        }
    }
}
