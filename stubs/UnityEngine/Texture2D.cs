// Plain stand-in for Unity's Texture2D (UnityEngine): pixels kept in memory.
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public partial class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public void SetPixel(int x, int y, Color c) => pixels[y * width + x] = c;
        /// <summary>
        /// Out-of-range coordinates are always clamped here, whereas Unity clamps or repeats them
        /// by the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Min(Mathf.Max(y, 0), height - 1) * width + Mathf.Min(Mathf.Max(x, 0), width - 1)];
        /// <summary>
        /// Empty body, whereas Unity uploads the changed pixels to the graphics card; here reads
        /// already see each SetPixel.
        /// </summary>
        public void Apply() { }

        /// <summary>The pixels around (u, v) across the texture (0..1, clamped at the edges), blended.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color Mix(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
            return Mix(Mix(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx), Mix(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx), fy);
        }

        /// <summary>A PNG file of the pixels (8-bit RGBA; the top row, y = height - 1, first).</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                    foreach (float c in new[] { pixels[y * width + x].r, pixels[y * width + x].g, pixels[y * width + x].b, pixels[y * width + x].a })
                        raw.WriteByte((byte)Mathf.Round(Mathf.Clamp01(c) * 255));
            }
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            void Chunk(string type, byte[] data)
            {
                byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                uint crc = 0xFFFFFFFF;
                foreach (byte b in body)
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
                png.Write(BigEndian((uint)data.Length)); png.Write(body); png.Write(BigEndian(~crc));
            }
            Chunk("IHDR", BigEndian((uint)width).Concat(BigEndian((uint)height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk("IDAT", idat.ToArray());
            Chunk("IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }
}
