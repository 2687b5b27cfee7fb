// Stand-in for Unity's Texture and Texture2D: a Texture2D keeps real pixels (bottom row first, as
// Unity's pixel arrays are); Apply marks them uploaded.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_width, m_height;
        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_width = width;
            m_height = height;
            this.format = format;
            m_pixels = new Color[width * height];
        }

        public TextureFormat format { get; private set; }
        // How many times Apply has sent the pixels to the graphics card.
        public int AppliedCount { get; private set; }

        public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_pixels.Length)
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available in the texture");
            Array.Copy(colors, m_pixels, colors.Length);
        }
        public Color GetPixel(int x, int y)
        {
            // Coordinates out of range are always clamped here, whereas Unity clamps or repeats
            // them according to wrapMode.
            x = Mathf.Clamp(x, 0, m_width - 1);
            y = Mathf.Clamp(y, 0, m_height - 1);
            return m_pixels[y * m_width + x];
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_width && y < m_height)
                m_pixels[y * m_width + x] = color;
        }
        /// <summary>
        /// This only counts the call, and the updateMipmaps flag is ignored; Unity uploads the
        /// pixels to the graphics card.
        /// </summary>
        public void Apply() { ++AppliedCount; }
        public void Apply(bool updateMipmaps) { Apply(); }

        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.m_pixels = (Color[])m_pixels.Clone();
            return copy;
        }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
}
