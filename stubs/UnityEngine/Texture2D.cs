// Plain stand-in for Unity's Texture2D (UnityEngine): pixels kept in memory.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public void SetPixel(int x, int y, Color c) => pixels[y * width + x] = c;
        public Color GetPixel(int x, int y) => pixels[Mathf.Min(Mathf.Max(y, 0), height - 1) * width + Mathf.Min(Mathf.Max(x, 0), width - 1)];
        public void Apply() { }
    }
}
