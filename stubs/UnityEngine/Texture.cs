// Stands in for Unity's engine: textures (pixels kept row 0 at the bottom), sprites and the sprite renderer.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    public enum SpriteMeshType { FullRect, Tight }

    public sealed class Texture2D : Object
    {
        [SerializeField] int m_Width, m_Height;
        [SerializeField] Color32[] m_Pixels;
        [SerializeField] Color32[] m_Applied;

        Texture2D() { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
        }

        public int width => m_Width;
        public int height => m_Height;

        // As the default wrap mode, Repeat: coordinates outside the texture wrap round.
        int Index(int x, int y) => ((y % m_Height + m_Height) % m_Height) * m_Width + (x % m_Width + m_Width) % m_Width;

        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
        public void SetPixels32(Color32[] colors) => Array.Copy(colors, m_Pixels, m_Pixels.Length);

        public Color GetPixel(int x, int y) => m_Pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color color) => m_Pixels[Index(x, y)] = color;

        public Color[] GetPixels() => GetPixels(0, 0, m_Width, m_Height);
        public void SetPixels(Color[] colors) => SetPixels(0, 0, m_Width, m_Height, colors);

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var colors = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    colors[j * blockWidth + i] = m_Pixels[Index(x + i, y + j)];
            return colors;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    m_Pixels[Index(x + i, y + j)] = colors[j * blockWidth + i];
        }

        // Sends the pixels to the screen: what renderers show is the last applied state.
        public void Apply() => m_Applied = (Color32[])m_Pixels.Clone();

        // host's part: the applied pixel that the screen shows (clear before any Apply)
        public Color32 GetAppliedPixel(int x, int y) => m_Applied == null ? new Color32() : m_Applied[Index(x, y)];

        // PNG or JPEG: the texture takes the image's size and pixels; false on data that is no image.
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            m_Width = image.Width;
            m_Height = image.Height;
            m_Pixels = new Color32[m_Width * m_Height];
            for (int y = 0; y < m_Height; y++)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    int s = ((m_Height - 1 - y) * m_Width + x) * 4;
                    m_Pixels[y * m_Width + x] = new Color32(image.Data[s], image.Data[s + 1], image.Data[s + 2], image.Data[s + 3]);
                }
            }
            Apply();
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;
        [SerializeField] float m_PixelsPerUnit;
        [SerializeField] Vector4 m_Border;

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_PixelsPerUnit;
        public Vector4 border => m_Border;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) =>
            Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, new Vector4());

        // pivot is given relative to the rect, and kept in pixels as Unity does
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) =>
            new Sprite
            {
                m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit, m_Border = border,
            };
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Vector2 m_Size = new Vector2(1f, 1f);

        // A new sprite resets the size to the sprite's own, in world units.
        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                m_Sprite = value;
                if (value) m_Size = new Vector2(value.rect.width / value.pixelsPerUnit, value.rect.height / value.pixelsPerUnit);
            }
        }

        public Vector2 size { get => m_Size; set => m_Size = value; }
    }
}
