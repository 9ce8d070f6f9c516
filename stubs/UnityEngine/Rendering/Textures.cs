// Stand-in for UnityEngine.Texture2D members, RenderTexture, RenderTextureFormat and UnityEngine.Rendering.TextureDimension (Unity engine): textures hold RGBA32 pixels in memory; a render texture holds what the last Camera.Render cleared it to.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine.Rendering
{
    public enum TextureDimension { Unknown = -1, None = 0, Any = 1, Tex2D = 2, Tex3D = 3, Cube = 4, Tex2DArray = 5, CubeArray = 6 }
}

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9 }

    public partial class Texture2D
    {
        Color32[] m_pixels; // row 0 is the bottom row, as in Unity

        Color32[] Pixels
        {
            get
            {
                int n = Math.Max(0, width) * Math.Max(0, height);
                if (m_pixels == null || m_pixels.Length != n) m_pixels = new Color32[n];
                return m_pixels;
            }
        }

        internal override Object CloneAsset()
        {
            var copy = (Texture2D)base.CloneAsset();
            if (m_pixels != null) copy.m_pixels = (Color32[])m_pixels.Clone();
            return copy;
        }

        /// <summary>
        /// This stub makes no readability check here or in the other pixel getters and setters,
        /// while Unity throws for a texture whose pixels are not readable on the CPU; Apply's
        /// makeNoLongerReadable is likewise ignored.
        /// </summary>
        public Color[] GetPixels()
        {
            var p = Pixels;
            var result = new Color[p.Length];
            for (int i = 0; i < p.Length; i++) result[i] = p[i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            var p = Pixels;
            if (colors == null || colors.Length < p.Length)
                throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < p.Length; i++) p[i] = colors[i];
        }

        public Color32[] GetPixels32() => (Color32[])Pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            var p = Pixels;
            if (colors == null || colors.Length < p.Length)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, p, p.Length);
        }

        /// <summary>Pixels outside the texture are left alone.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels[y * width + x] = color;
        }

        /// <summary>Uploads to the GPU in Unity; here the pixels are already where they are read from.</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>New size; the pixels are cleared.</summary>
        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_pixels = null;
            return true;
        }

        /// <summary>Copies a region of the active render texture (the screen when none: black, nothing is drawn) into the texture at destX, destY.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, sw = (int)source.width, sh = (int)source.height;
            var p = Pixels;
            for (int y = 0; y < sh; y++)
                for (int x = 0; x < sw; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx < 0 || ty < 0 || tx >= width || ty >= height) continue;
                    p[ty * width + tx] = rt != null ? rt.ReadPixel(sx + x, sy + y) : new Color32(0, 0, 0, 255);
                }
        }

        /// <summary>The pixels as a PNG file (8-bit RGBA).</summary>
        public byte[] EncodeToPNG() => PngEncoder.Encode(width, height, Pixels);
    }

    public class RenderTexture : Texture
    {
        Color32[] m_buffer;

        static RenderTexture()
        {
            Engine.Resetting += () => active = null;
        }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>The target that ReadPixels reads from (set by Camera.Render while its callbacks run).</summary>
        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public Rendering.TextureDimension dimension { get; set; } = Rendering.TextureDimension.Tex2D;

        internal void Clear(Color color)
        {
            int n = Math.Max(0, width) * Math.Max(0, height);
            if (m_buffer == null || m_buffer.Length != n) m_buffer = new Color32[n];
            Color32 c = color;
            for (int i = 0; i < n; i++) m_buffer[i] = c;
        }

        internal Color32 ReadPixel(int x, int y)
        {
            if (m_buffer == null || x < 0 || y < 0 || x >= width || y >= height) return new Color32(0, 0, 0, 0);
            return m_buffer[y * width + x];
        }
    }

    /// <summary>PNG writer: IHDR (8-bit RGBA), one zlib IDAT, IEND; rows written top first.</summary>
    internal static class PngEncoder
    {
        static readonly uint[] s_crcTable = MakeCrcTable();

        static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        internal static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var raw = new byte[height * (1 + width * 4)];
            int o = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[o++] = 0; // filter: none
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b; raw[o++] = c.a;
                }
            }
            byte[] idat;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                idat = ms.ToArray();
            }
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                var ihdr = new byte[13];
                WriteBE(ihdr, 0, (uint)width);
                WriteBE(ihdr, 4, (uint)height);
                ihdr[8] = 8;  // bit depth
                ihdr[9] = 6;  // colour type: RGBA
                Chunk(png, "IHDR", ihdr);
                Chunk(png, "IDAT", idat);
                Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++) crc = s_crcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
            foreach (byte b in data) crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            var tail = new byte[4];
            WriteBE(tail, 0, crc ^ 0xFFFFFFFFu);
            s.Write(tail, 0, 4);
        }

        static void WriteBE(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }
    }
}
