// Stand-in for UnityEngine.Texture and Texture2D: an RGBA32 image whose pixels are kept in memory; nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
    }

    public class Texture2D : Texture
    {
        readonly Color32[] m_Pixels;

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
        }

        readonly int m_Width, m_Height;

        public override int width => m_Width;
        public override int height => m_Height;

        public Color GetPixel(int x, int y) => m_Pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color) => m_Pixels[Index(x, y)] = color;

        public Color[] GetPixels() => Array.ConvertAll(m_Pixels, p => (Color)p);

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_Pixels.Length)
                throw new ArgumentException("SetPixels called with invalid number of pixels in the array");
            for (int i = 0; i < colors.Length; i++)
                m_Pixels[i] = colors[i];
        }

        // Sends the pixels to the graphics card: there is none.
        public void Apply() { }

        // Coordinates outside the texture repeat it, as the default wrap mode does.
        int Index(int x, int y) => (y % height + height) % height * width + (x % width + width) % width;
    }
}
