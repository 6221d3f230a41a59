// Plain stand-in for Unity's image loading (UnityEngine): Texture2D.LoadImage reads a PNG file
// (8 bits per channel, grey, grey-alpha, RGB or RGBA, not interlaced) into the texture's size and
// pixels, the file's first row at the top (y = height - 1). Anything else is refused with false.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public partial class Texture2D
    {
        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 };
            if (data == null || data.Length < 8 || !data.Take(8).SequenceEqual(signature)) return false;
            int w = 0, h = 0, channels = 0;
            var idat = new MemoryStream();
            for (int at = 8; at + 12 <= data.Length;)
            {
                int length = (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
                string type = Encoding.ASCII.GetString(data, at + 4, 4);
                if (length < 0 || at + 12 + length > data.Length) return false;
                int body = at + 8;
                if (type == "IHDR")
                {
                    w = (data[body] << 24) | (data[body + 1] << 16) | (data[body + 2] << 8) | data[body + 3];
                    h = (data[body + 4] << 24) | (data[body + 5] << 16) | (data[body + 6] << 8) | data[body + 7];
                    int colorType = data[body + 9];
                    channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
                    if (data[body + 8] != 8 || data[body + 12] != 0) channels = 0;
                }
                else if (type == "IDAT") idat.Write(data, body, length);
                else if (type == "IEND") break;
                at = body + length + 4;
            }
            if (channels == 0 || w <= 0 || h <= 0) return false;
            int stride = w * channels;
            byte[] raw = new byte[(stride + 1) * h];
            try
            {
                idat.Position = 0;
                using (var z = new ZLibStream(idat, CompressionMode.Decompress))
                    for (int read = 0, n; read < raw.Length; read += n)
                        if ((n = z.Read(raw, read, raw.Length - read)) == 0) return false;
            }
            catch (InvalidDataException) { return false; }
            var px = new Color[w * h];
            byte[] prev = new byte[stride], line = new byte[stride];
            for (int row = 0; row < h; row++)
            {
                int filter = raw[row * (stride + 1)];
                if (filter > 4) return false;
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? line[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int predictor = filter == 0 ? 0 : filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2
                        : pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                    line[i] = (byte)(raw[row * (stride + 1) + 1 + i] + predictor);
                }
                for (int x = 0; x < w; x++)
                {
                    float Ch(int k) => line[x * channels + k] / 255f;
                    px[(h - 1 - row) * w + x] = channels == 1 ? new Color(Ch(0), Ch(0), Ch(0)) : channels == 2 ? new Color(Ch(0), Ch(0), Ch(0), Ch(1))
                        : new Color(Ch(0), Ch(1), Ch(2), channels == 4 ? Ch(3) : 1);
                }
                (prev, line) = (line, prev);
            }
            width = w; height = h; pixels = px;
            return true;
        }
    }
}
