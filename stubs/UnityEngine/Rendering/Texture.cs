// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat, RenderTexture, Sprite and
// ImageConversion (Unity engine stand-in, see README.md). A Texture2D keeps its pixels (row 0 at
// the bottom, as in Unity) and encodes and decodes real PNG files; a RenderTexture keeps only its
// size and whether it was created, since nothing is drawn. Resources reads <path>.png as a
// Texture2D, or as a Sprite over the whole image when a Sprite is asked for.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        public virtual int width
        {
            get { return 0; }
        }

        public virtual int height
        {
            get { return 0; }
        }
    }

    public sealed class Texture2D : Texture
    {
        int m_Width;
        int m_Height;
        internal TextureFormat format;
        internal Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public override int width
        {
            get { return m_Width; }
        }

        public override int height
        {
            get { return m_Height; }
        }

        internal void Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            pixels = new Color32[width * height];
        }

        /// <summary>Sets one pixel; a format without alpha keeps it opaque. Outside the texture nothing happens.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
            {
                pixels[y * m_Width + x] = Stored(color);
            }
        }

        /// <summary>Reads one pixel; coordinates outside the texture are clamped to its edge.</summary>
        public Color GetPixel(int x, int y)
        {
            return pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)];
        }

        /// <summary>Sets every pixel, row by row from the bottom.</summary>
        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < pixels.Length && i < colors.Length; i++)
            {
                pixels[i] = Stored(colors[i]);
            }
        }

        public Color[] GetPixels()
        {
            var colors = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                colors[i] = pixels[i];
            }
            return colors;
        }

        /// <summary>Uploads the pixels to the graphics card in Unity; here the pixels are already where they are read.</summary>
        public void Apply()
        {
        }

        Color32 Stored(Color color)
        {
            Color32 c = color;
            if (format == TextureFormat.RGB24)
            {
                c.a = 255;
            }
            return c;
        }
    }

    /// <summary>The PNG encoding and decoding of textures.</summary>
    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            return Png.Encode(tex);
        }

        /// <summary>Replaces the texture's size and pixels with a PNG image's; false (texture unchanged) when the data is not a PNG it can read.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            return Png.Decode(data, tex);
        }
    }

    public class RenderTexture : Texture
    {
        readonly int m_Width;
        readonly int m_Height;
        bool created;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        public override int width
        {
            get { return m_Width; }
        }

        public override int height
        {
            get { return m_Height; }
        }

        public bool Create()
        {
            created = true;
            return true;
        }

        public void Release()
        {
            created = false;
        }

        public bool IsCreated()
        {
            return created;
        }
    }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;

        Sprite()
        {
        }

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect };
        }
    }
}
