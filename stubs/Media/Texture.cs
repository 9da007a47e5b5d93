// Stand-in for Unity's textures (Texture2D, RenderTexture, Cubemap, WebCamTexture, Sprite, Graphics, ScreenCapture): real Color pixel buffers, PNG/JPG through StbImageSharp/StbImageWriteSharp.
using System;
using System.IO;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14, RGBAHalf = 17, RGBAFloat = 20 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum CubemapFace { Unknown = -1, PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

    public class Texture : Object
    {
        // Rows bottom-up as in Unity: index = y * width + x.
        [SerializeField] internal Color[] m_Pixels = new Color[0];
        [SerializeField] internal int m_Width, m_Height;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public int anisoLevel = 1;
        [SerializeField] TextureDimension m_Dimension = TextureDimension.Tex2D;

        public virtual int width { get { return m_Width; } set { Allocate(value, m_Height); } }
        public virtual int height { get { return m_Height; } set { Allocate(m_Width, value); } }
        public virtual TextureDimension dimension { get { return m_Dimension; } set { m_Dimension = value; } }

        internal void Allocate(int w, int h, Color fill = default)
        {
            m_Width = Math.Max(0, w); m_Height = Math.Max(0, h);
            m_Pixels = new Color[m_Width * m_Height];
            if (fill != default) for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = fill;
        }

        int Wrap(int v, int n)
        {
            if (n <= 0) return 0;
            if (wrapMode == TextureWrapMode.Repeat) return ((v % n) + n) % n;
            return v < 0 ? 0 : v >= n ? n - 1 : v;
        }
        internal int Index(int x, int y) => Wrap(y, m_Height) * m_Width + Wrap(x, m_Width);

        // Bilinear read at texture coordinates u, v in 0..1 (clamped), for Blit and ConvertTexture.
        internal Color Sample(float u, float v)
        {
            if (m_Pixels.Length == 0) return default;
            float fx = Mathf.Clamp(u * m_Width - 0.5f, 0, m_Width - 1), fy = Mathf.Clamp(v * m_Height - 0.5f, 0, m_Height - 1);
            int x0 = (int)fx, y0 = (int)fy, x1 = Math.Min(x0 + 1, m_Width - 1), y1 = Math.Min(y0 + 1, m_Height - 1);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(m_Pixels[y0 * m_Width + x0], m_Pixels[y0 * m_Width + x1], tx);
            Color b = Color.Lerp(m_Pixels[y1 * m_Width + x0], m_Pixels[y1 * m_Width + x1], tx);
            return Color.Lerp(a, b, ty);
        }

        // Fills this texture (or one face of a cubemap) scaled from src.
        internal virtual void DrawFrom(Texture src, int element)
        {
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                    m_Pixels[y * m_Width + x] = src.Sample((x + 0.5f) / m_Width, (y + 0.5f) / m_Height);
        }
    }

    public class Texture2D : Texture
    {
        [SerializeField] TextureFormat m_Format = TextureFormat.RGBA32;
        public TextureFormat format => m_Format;

        internal Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored: the stub keeps only one full-size level of pixels, unlike Unity,
        /// which builds mip levels when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { m_Format = textureFormat; Allocate(width, height); }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        /// <summary>
        /// The GraphicsFormat and flags are ignored in this stub, so format reads RGBA32, unlike
        /// Unity, which creates the texture in the requested format.
        /// </summary>
        public Texture2D(int width, int height, GraphicsFormat format, TextureCreationFlags flags) : this(width, height) { }
        public Texture2D(int width, int height, GraphicsFormat format, int mipCount, TextureCreationFlags flags) : this(width, height) { }

        public Color GetPixel(int x, int y) => m_Pixels.Length == 0 ? default : m_Pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color color) { if (m_Pixels.Length > 0) m_Pixels[Index(x, y)] = color; }

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                {
                    int sx = Mathf.Clamp(x + i, 0, m_Width - 1), sy = Mathf.Clamp(y + j, 0, m_Height - 1);
                    if (m_Pixels.Length > 0) r[j * blockWidth + i] = m_Pixels[sy * m_Width + sx];
                }
            return r;
        }
        public void SetPixels(Color[] colors) => SetPixels(0, 0, m_Width, m_Height, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                {
                    int dx = x + i, dy = y + j;
                    if (dx >= 0 && dy >= 0 && dx < m_Width && dy < m_Height) m_Pixels[dy * m_Width + dx] = colors[j * blockWidth + i];
                }
        }
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = colors[i];
        }

        /// <summary>
        /// Apply does nothing in this stub, because pixels live only in m_Pixels and SetPixel
        /// already changed them; in Unity, changes are not uploaded to the GPU until Apply is
        /// called.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Reinitialize(int width, int height) { Allocate(width, height); return true; }
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap) { m_Format = format; return Reinitialize(width, height); }
        public bool Resize(int width, int height) => Reinitialize(width, height);

        // Decodes PNG/JPG (and whatever else stb_image reads); PNG rows are top-down, Unity's bottom-up.
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        /// <summary>
        /// markNonReadable is ignored in this stub, so the texture stays readable. In Unity, true
        /// makes it non-readable afterwards. format is also left as it was, while Unity changes it
        /// to match the decoded image.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Data == null) return false;
            Allocate(img.Width, img.Height);
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int s = ((img.Height - 1 - y) * img.Width + x) * 4;
                    m_Pixels[y * img.Width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            return true;
        }

        byte[] TopDownRgba()
        {
            var b = new byte[m_Width * m_Height * 4];
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    int d = ((m_Height - 1 - y) * m_Width + x) * 4;
                    b[d] = c.r; b[d + 1] = c.g; b[d + 2] = c.b; b[d + 3] = c.a;
                }
            return b;
        }
        public byte[] EncodeToPNG()
        {
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(TopDownRgba(), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality)
        {
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownRgba(), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                return ms.ToArray();
            }
        }

        // Copies a rectangle of the active RenderTexture (or of the blank screen) into this texture.
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            Texture src = RenderTexture.active;
            if (src == null) { src = new Texture2D(); src.Allocate(Screen.width, Screen.height, Color.black); }
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j, dx = destX + i, dy = destY + j;
                    if (sx < 0 || sy < 0 || sx >= src.m_Width || sy >= src.m_Height || dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height) continue;
                    m_Pixels[dy * m_Width + dx] = src.m_Pixels[sy * src.m_Width + sx];
                }
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(Texture2D tex, byte[] data) => tex.LoadImage(data);
        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable) => tex.LoadImage(data, markNonReadable);
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth;
        public RenderTextureFormat format = RenderTextureFormat.Default;

        internal RenderTexture() { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.depth = depth; this.format = format; Allocate(width, height); }
        /// <summary>
        /// The GraphicsFormat is ignored in this stub, and format stays
        /// RenderTextureFormat.Default, unlike Unity, which uses the requested format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, GraphicsFormat format) : this(width, height, depth) { }
    }

    public class Cubemap : Texture
    {
        [SerializeField] internal Color[][] m_Faces = new Color[6][];
        public TextureFormat format;

        internal Cubemap() { }
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat; Allocate(width, width); dimension = TextureDimension.Cube;
            for (int f = 0; f < 6; f++) m_Faces[f] = new Color[width * width];
        }
        public override TextureDimension dimension { get { return TextureDimension.Cube; } set { } }
        public void SetPixels(Color[] colors, CubemapFace face) => SetPixels(colors, face, 0);
        /// <summary>
        /// miplevel is ignored in this stub, and the face's single level is always written, unlike
        /// Unity, which writes the given mip level.
        /// </summary>
        public void SetPixels(Color[] colors, CubemapFace face, int miplevel)
        {
            if (colors == null || colors.Length < m_Width * m_Width) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Faces[(int)face], m_Width * m_Width);
        }
        public Color[] GetPixels(CubemapFace face) => (Color[])m_Faces[(int)face].Clone();
        /// <summary>
        /// Both Apply overloads do nothing in this stub, since the face arrays are the only copy.
        /// Unity uploads the faces to the GPU here.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        internal override void DrawFrom(Texture src, int element)
        {
            if (element < 0 || element > 5) return;
            Color[] keep = m_Pixels; m_Pixels = m_Faces[element];
            base.DrawFrom(src, element);
            m_Pixels = keep;
        }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    // The one stand-in camera: blank frames of the asked size (640x480 when none is asked).
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Stand-in Camera" } };
        public string deviceName;
        public int requestedWidth = 640, requestedHeight = 480;
        public float requestedFPS = 30;
        [NonSerialized] bool m_Playing;

        public WebCamTexture() : this("", 0, 0, 0) { }
        public WebCamTexture(string deviceName) : this(deviceName, 0, 0, 0) { }
        public WebCamTexture(int requestedWidth, int requestedHeight) : this("", requestedWidth, requestedHeight, 0) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) : this(deviceName, requestedWidth, requestedHeight, 0) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = string.IsNullOrEmpty(deviceName) ? devices[0].name : deviceName;
            if (requestedWidth > 0) this.requestedWidth = requestedWidth;
            if (requestedHeight > 0) this.requestedHeight = requestedHeight;
            if (requestedFPS > 0) this.requestedFPS = requestedFPS;
            Allocate(16, 16, Color.black);
        }
        public bool isPlaying => m_Playing;
        public void Play() { if (m_Width != requestedWidth || m_Height != requestedHeight) Allocate(requestedWidth, requestedHeight, Color.black); m_Playing = true; }
        public void Pause() { m_Playing = false; }
        public void Stop() { m_Playing = false; }
    }

    public class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;
        [SerializeField] float m_PixelsPerUnit = 100;
        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_PixelsPerUnit;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_PixelsPerUnit = pixelsPerUnit };
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { if (source != null) (dest ?? RenderTexture.active)?.DrawFrom(source, 0); }
        public static bool ConvertTexture(Texture src, Texture dst) { if (src == null || dst == null) return false; dst.DrawFrom(src, 0); return true; }
        public static bool ConvertTexture(Texture src, int srcElement, Texture dst, int dstElement)
        {
            if (src == null || dst == null) return false;
            if (src is Cubemap c && srcElement >= 0 && srcElement < 6)
            {
                var face = new Texture2D(); face.Allocate(c.width, c.height); face.m_Pixels = c.GetPixels((CubemapFace)srcElement);
                src = face;
            }
            dst.DrawFrom(src, dstElement);
            return true;
        }
    }

    // There is no renderer: a screenshot is a blank (black) Screen.width x Screen.height texture.
    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture() => CaptureScreenshotAsTexture(1);
        public static Texture2D CaptureScreenshotAsTexture(int superSize)
        {
            int s = Math.Max(1, superSize);
            var t = new Texture2D(Screen.width * s, Screen.height * s, TextureFormat.RGBA32, false);
            t.Allocate(t.width, t.height, Color.black);
            return t;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum TextureDimension { Unknown = -1, None = 0, Any = 1, Tex2D = 2, Tex3D = 3, Cube = 4, Tex2DArray = 5, CubeArray = 6 }
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { None = 0, R8G8B8A8_SRGB = 8, R8G8B8A8_UNorm = 12, B8G8R8A8_SRGB = 56, B8G8R8A8_UNorm = 60 }
    [Flags] public enum TextureCreationFlags { None = 0, MipChain = 1, Crunch = 64 }
}
