// Stands in for Unity's textures (PNG in and out), sprites, materials, text assets, audio and particles.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture2D : Texture
    {
        Color32[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color32[width * height];
        }

        /// <summary>
        /// format and mipChain are ignored: pixels are always kept as Color32 and no mip levels
        /// exist, while Unity builds the texture in the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>
        /// Any array is taken as the new pixels, whatever its length, whereas Unity rejects one
        /// whose length is not width * height.
        /// </summary>
        public void SetPixels32(Color32[] colors) => _pixels = (Color32[])colors.Clone();
        /// <summary>
        /// Empty here, as the pixels live only in the array; Unity uploads them to the GPU.
        /// </summary>
        public void Apply() { }

        // Reads from the screen, which is never drawn here: the pixels read are blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = destY; y < destY + (int)source.height && y < height; y++)
            {
                for (int x = destX; x < destX + (int)source.width && x < width; x++) { _pixels[y * width + x] = default; }
            }
        }

        // PNG (8-bit, not interlaced) is decoded to pixels; for JPEG only the size is read, the pixels stay blank.
        public bool LoadImage(byte[] data)
        {
            if (data is null || data.Length < 24) { return false; }
            var png = Png.Decode(data);
            if (png.pixels is not null)
            {
                width = png.w;
                height = png.h;
                _pixels = png.pixels;
                return true;
            }
            var size = Png.JpegSize(data);
            if (size.w <= 0) { return false; }
            width = size.w;
            height = size.h;
            _pixels = new Color32[width * height];
            return true;
        }

        public byte[] EncodeToPNG() => Png.Encode(width, height, _pixels);
    }

    // PNG rows run top to bottom; texture rows bottom to top.
    static class Png
    {
        static uint[] s_crc;

        internal static (int w, int h, Color32[] pixels) Decode(byte[] d)
        {
            if (d[0] != 0x89 || d[1] != 'P') { return default; }
            int w = 0, h = 0, type = 0;
            byte[] palette = null, alpha = null;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= d.Length;)
            {
                int len = (d[p] << 24) | (d[p + 1] << 16) | (d[p + 2] << 8) | d[p + 3];
                string kind = Encoding.ASCII.GetString(d, p + 4, 4);
                int s = p + 8;
                if (kind == "IHDR")
                {
                    w = (d[s] << 24) | (d[s + 1] << 16) | (d[s + 2] << 8) | d[s + 3];
                    h = (d[s + 4] << 24) | (d[s + 5] << 16) | (d[s + 6] << 8) | d[s + 7];
                    type = d[s + 9];
                    if (d[s + 8] != 8 || d[s + 12] != 0) { return (w, h, new Color32[w * h]); }
                }
                else if (kind == "PLTE") { palette = d.AsSpan(s, len).ToArray(); }
                else if (kind == "tRNS") { alpha = d.AsSpan(s, len).ToArray(); }
                else if (kind == "IDAT") { idat.Write(d, s, len); }
                p = s + len + 4;
            }
            int bpp = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (bpp == 0 || w <= 0) { return (w, h, null); }
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) { z.CopyTo(raw); }
            var buf = raw.ToArray();
            int stride = w * bpp;
            var prev = new byte[stride];
            var px = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int rowStart = y * (stride + 1) + 1;
                byte filter = buf[rowStart - 1];
                var row = buf.AsSpan(rowStart, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? row[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    int pred = filter switch
                    {
                        1 => a,
                        2 => b,
                        3 => (a + b) / 2,
                        4 => Paeth(a, b, c),
                        _ => 0
                    };
                    row[i] = (byte)(row[i] + pred);
                }
                for (int x = 0; x < w; x++)
                {
                    int o = x * bpp;
                    Color32 col = type switch
                    {
                        0 => new Color32(row[o], row[o], row[o], 255),
                        2 => new Color32(row[o], row[o + 1], row[o + 2], 255),
                        3 => new Color32(palette[row[o] * 3], palette[row[o] * 3 + 1], palette[row[o] * 3 + 2],
                            alpha is not null && row[o] < alpha.Length ? alpha[row[o]] : (byte)255),
                        4 => new Color32(row[o], row[o], row[o], row[o + 1]),
                        _ => new Color32(row[o], row[o + 1], row[o + 2], row[o + 3])
                    };
                    px[(h - 1 - y) * w + x] = col;
                }
                prev = row.ToArray();
            }
            return (w, h, px);
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        internal static (int w, int h) JpegSize(byte[] d)
        {
            if (d[0] != 0xFF || d[1] != 0xD8) { return default; }
            for (int p = 2; p + 9 < d.Length;)
            {
                if (d[p] != 0xFF) { p++; continue; }
                byte m = d[p + 1];
                int len = (d[p + 2] << 8) | d[p + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    return ((d[p + 7] << 8) | d[p + 8], (d[p + 5] << 8) | d[p + 6]);
                }
                p += 2 + len;
            }
            return default;
        }

        internal static byte[] Encode(int w, int h, Color32[] px)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[w * 4 + 1];
                for (int y = h - 1; y >= 0; y--)
                {
                    for (int x = 0; x < w; x++)
                    {
                        var c = px[y * w + x];
                        row[1 + x * 4] = c.r; row[2 + x * 4] = c.g; row[3 + x * 4] = c.b; row[4 + x * 4] = c.a;
                    }
                    z.Write(row);
                }
            }
            var o = new MemoryStream();
            o.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            var ihdr = new byte[13];
            Be(ihdr, 0, w);
            Be(ihdr, 4, h);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(o, "IHDR", ihdr);
            Chunk(o, "IDAT", raw.ToArray());
            Chunk(o, "IEND", Array.Empty<byte>());
            return o.ToArray();
        }

        static void Be(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream o, string kind, byte[] data)
        {
            var head = new byte[8];
            Be(head, 0, data.Length);
            Encoding.ASCII.GetBytes(kind, 0, 4, head, 4);
            o.Write(head);
            o.Write(data);
            if (s_crc is null)
            {
                s_crc = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) { c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
                    s_crc[n] = c;
                }
            }
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) { crc = s_crc[(crc ^ head[i]) & 0xFF] ^ (crc >> 8); }
            foreach (var b in data) { crc = s_crc[(crc ^ b) & 0xFF] ^ (crc >> 8); }
            var tail = new byte[4];
            Be(tail, 0, (int)~crc);
            o.Write(tail);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// pivot is ignored and no pivot is stored, unlike Unity, whose sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
        }

        // A blank placeholder (sprites of atlases and prefabs).
        internal static Sprite Blank(string name)
        {
            var t = new Texture2D(4, 4) { name = name };
            return Create(t, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        }
    }

    public class Material : Object
    {
        /// <summary>
        /// Only the name is copied, unlike Unity, which also copies the shader and property values.
        /// </summary>
        public Material(Material source) { name = source?.name ?? ""; }
    }

    public static class Graphics
    {
        // Nothing is drawn here.
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    // No script sets colour keys, so every gradient is Unity's default: white from end to end.
    public class Gradient
    {
        public Color Evaluate(float time) => Color.white;
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);

        public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] data) { bytes = data; }

        public override string ToString() => text;
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float time { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        /// <summary>
        /// Play starts nothing and time never advances here, unlike Unity, where time moves on
        /// while the clip plays.
        /// </summary>
        public void Play() { }
        // Nothing sounds here; a one-shot leaves no state.
        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Empty here: no particles are emitted, unlike Unity.
        /// </summary>
        public void Play() { }
    }
}

namespace UnityEngine.U2D
{
    // An atlas placeholder: any sprite name gives a blank sprite of that name.
    public class SpriteAtlas : Object
    {
        readonly System.Collections.Generic.Dictionary<string, Sprite> _sprites = new();

        public Sprite GetSprite(string name)
        {
            // Each name gives the same cached sprite on every call, while Unity returns a new
            // clone each time and null for a name not in the atlas.
            if (!_sprites.TryGetValue(name, out var s)) { _sprites[name] = s = Sprite.Blank(name); }
            return s;
        }
    }
}
