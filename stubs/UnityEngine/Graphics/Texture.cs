// Plain stand-in of Unity's textures (Texture, Texture2D, RenderTexture, Sprite): sizes and pixels kept in memory, no renderer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7, R8 = 16 }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width;
        [SerializeField] protected int m_Height;
        [SerializeField] TextureWrapMode m_WrapMode;
        [SerializeField] FilterMode m_FilterMode = FilterMode.Bilinear;
        // Pixels row by row from the bottom left, as Unity; null when nothing was drawn (render textures).
        [SerializeField] internal Color32[] m_Pixels;

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public TextureWrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
        public FilterMode filterMode { get => m_FilterMode; set => m_FilterMode = value; }
    }

    public class Texture2D : Texture
    {
        [SerializeField] TextureFormat m_Format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_Pixels = new Color32[width * height];
        }

        public TextureFormat format => m_Format;

        public Color32[] GetPixels32() => (Color32[])Pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != m_Width * m_Height) throw new ArgumentException("Array size must be at least width*height");
            m_Pixels = (Color32[])colors.Clone();
        }

        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = color;
        }

        public void Apply() { }

        // Copies the given rectangle of RenderTexture.active into this texture at (destX, destY);
        // a render texture nothing was drawn into leaves the pixels as they are.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture src = RenderTexture.active;
            if (!src || src.m_Pixels == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < src.width && sy < src.height && dx < m_Width && dy < m_Height) Pixels[dy * m_Width + dx] = src.m_Pixels[sy * src.width + sx];
                }
        }

        Color32[] Pixels => m_Pixels ??= new Color32[m_Width * m_Height];
    }

    public struct RenderBuffer { }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Free = new List<RenderTexture>();

        [SerializeField] int m_Depth;
        [SerializeField] RenderTextureFormat m_Format;

        static RenderTexture() => GraphicsHost.Hook();

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            m_Depth = depth;
            m_Format = format;
        }

        public static RenderTexture active { get; set; }

        public RenderBuffer colorBuffer => new RenderBuffer();
        public RenderBuffer depthBuffer => new RenderBuffer();

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            GraphicsHost.Hook();
            RenderTexture rt = s_Free.Find(t => t && t.m_Width == width && t.m_Height == height && t.m_Depth == depthBuffer && t.m_Format == format);
            s_Free.Remove(rt);
            return rt ? rt : new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp && !s_Free.Contains(temp)) s_Free.Add(temp);
        }

        internal static void ResetStatics() { active = null; s_Free.Clear(); }
    }

    public class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;
        [SerializeField] float m_PixelsPerUnit = 100;

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        // Pivot in pixels from the rect's bottom left, as Unity reports it.
        public Vector2 pivot => Vector2.Scale(m_Pivot, m_Rect.size);
        public float pixelsPerUnit => m_PixelsPerUnit;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit };
    }
}
