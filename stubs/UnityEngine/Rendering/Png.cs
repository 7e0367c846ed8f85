// Part of the Unity engine stand-in (see README.md): the PNG codec behind Texture2D.EncodeToPNG,
// LoadImage and the images Resources reads. It writes 8-bit RGB or RGBA images and reads every
// non-interlaced PNG (grey, RGB, palette, with alpha or tRNS transparency, 1 to 16 bits), with the
// zlib streams of System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine.StandIn
{
    internal static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static readonly uint[] crcTable = CrcTable();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            AssetReader.imageReader = (file, name) =>
            {
                var texture = new Texture2D(0, 0) { name = name };
                return Decode(File.ReadAllBytes(file), texture) ? texture : null;
            };
        }

        internal static byte[] Encode(Texture2D texture)
        {
            bool alpha = texture.format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            int w = texture.width, h = texture.height;
            var raw = new byte[(w * channels + 1) * h];
            for (int row = 0; row < h; row++)
            {
                int o = row * (w * channels + 1) + 1;
                for (int x = 0; x < w; x++)
                {
                    // PNG rows run from the top, Unity's from the bottom.
                    var c = texture.pixels[(h - 1 - row) * w + x];
                    raw[o++] = c.r;
                    raw[o++] = c.g;
                    raw[o++] = c.b;
                    if (alpha)
                    {
                        raw[o++] = c.a;
                    }
                }
            }
            var output = new MemoryStream();
            output.Write(Signature);
            var header = new byte[13];
            WriteUInt(header, 0, (uint)w);
            WriteUInt(header, 4, (uint)h);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            WriteChunk(output, "IHDR", header);
            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                zlib.Write(raw);
            }
            WriteChunk(output, "IDAT", compressed.ToArray());
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        internal static bool Decode(byte[] data, Texture2D texture)
        {
            // Only PNG data is read. JPG data, which Unity's LoadImage also reads, gives false
            // here and leaves the texture as it was.
            if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(Signature))
            {
                return false;
            }
            int w = 0, h = 0, depth = 0, type = 0, interlace = 0;
            byte[] palette = new byte[0], transparency = null;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= data.Length;)
            {
                int length = (int)ReadUInt(data, p);
                var kind = Encoding.ASCII.GetString(data, p + 4, 4);
                var body = new ArraySegment<byte>(data, p + 8, length);
                switch (kind)
                {
                    case "IHDR":
                        w = (int)ReadUInt(data, p + 8);
                        h = (int)ReadUInt(data, p + 12);
                        depth = data[p + 16];
                        type = data[p + 17];
                        interlace = data[p + 20];
                        break;
                    case "PLTE":
                        palette = body.ToArray();
                        break;
                    case "tRNS":
                        transparency = body.ToArray();
                        break;
                    case "IDAT":
                        idat.Write(body);
                        break;
                }
                p += 12 + length;
            }
            int channels = type == 2 ? 3 : type == 4 ? 2 : type == 6 ? 4 : 1;
            // Interlaced images give false here, while Unity's LoadImage reads them.
            if (w <= 0 || h <= 0 || interlace != 0 || !(type == 0 || type == 2 || type == 3 || type == 4 || type == 6))
            {
                return false;
            }
            int bitsPerPixel = channels * depth;
            int stride = (w * bitsPerPixel + 7) / 8;
            int step = Math.Max(1, bitsPerPixel / 8);
            var raw = new byte[(stride + 1) * h];
            idat.Position = 0;
            using (var zlib = new ZLibStream(idat, CompressionMode.Decompress))
            {
                zlib.ReadExactly(raw);
            }
            var pixels = new Color32[w * h];
            var previous = new byte[stride];
            var line = new byte[stride];
            for (int row = 0; row < h; row++)
            {
                int filter = raw[row * (stride + 1)];
                Array.Copy(raw, row * (stride + 1) + 1, line, 0, stride);
                Unfilter(filter, line, previous, step);
                for (int x = 0; x < w; x++)
                {
                    pixels[(h - 1 - row) * w + x] = Pixel(line, x, depth, type, channels, palette, transparency);
                }
                (previous, line) = (line, previous);
            }
            // Every decoded image becomes RGBA32 here, whatever its PNG colour type, while Unity
            // loads PNG data into ARGB32.
            texture.format = TextureFormat.RGBA32;
            texture.Resize(w, h);
            texture.pixels = pixels;
            return true;
        }

        static void Unfilter(int filter, byte[] line, byte[] previous, int step)
        {
            for (int i = 0; i < line.Length; i++)
            {
                int a = i >= step ? line[i - step] : 0;
                int b = previous[i];
                int c = i >= step ? previous[i - step] : 0;
                int add = filter switch
                {
                    1 => a,
                    2 => b,
                    3 => (a + b) / 2,
                    4 => Paeth(a, b, c),
                    _ => 0
                };
                line[i] = (byte)(line[i] + add);
            }
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        /// <summary>Sample i of pixel x in the line, scaled to 8 bits (palette indices stay raw).</summary>
        static int Sample(byte[] line, int x, int i, int depth, int channels, bool scale)
        {
            if (depth == 16)
            {
                int at = (x * channels + i) * 2;
                return scale ? line[at] : (line[at] << 8) | line[at + 1];
            }
            if (depth == 8)
            {
                return line[x * channels + i];
            }
            int bit = (x * channels + i) * depth;
            int value = (line[bit / 8] >> (8 - depth - bit % 8)) & ((1 << depth) - 1);
            return scale ? value * 255 / ((1 << depth) - 1) : value;
        }

        static Color32 Pixel(byte[] line, int x, int depth, int type, int channels, byte[] palette, byte[] transparency)
        {
            switch (type)
            {
                case 3:
                    int index = Sample(line, x, 0, depth, 1, false);
                    byte alpha = transparency != null && index < transparency.Length ? transparency[index] : (byte)255;
                    return 3 * index + 2 < palette.Length ? new Color32(palette[3 * index], palette[3 * index + 1], palette[3 * index + 2], alpha) : new Color32(0, 0, 0, alpha);
                case 0:
                case 4:
                    byte grey = (byte)Sample(line, x, 0, depth, channels, true);
                    byte greyAlpha = type == 4 ? (byte)Sample(line, x, 1, depth, channels, true)
                        : Transparent(transparency, Sample(line, x, 0, depth, channels, false)) ? (byte)0 : (byte)255;
                    return new Color32(grey, grey, grey, greyAlpha);
                default:
                    byte r = (byte)Sample(line, x, 0, depth, channels, true);
                    byte g = (byte)Sample(line, x, 1, depth, channels, true);
                    byte b = (byte)Sample(line, x, 2, depth, channels, true);
                    byte a = type == 6 ? (byte)Sample(line, x, 3, depth, channels, true)
                        : Transparent(transparency, Sample(line, x, 0, depth, channels, false), Sample(line, x, 1, depth, channels, false), Sample(line, x, 2, depth, channels, false)) ? (byte)0 : (byte)255;
                    return new Color32(r, g, b, a);
            }
        }

        /// <summary>Whether raw samples match the tRNS colour key (16-bit values per channel).</summary>
        static bool Transparent(byte[] transparency, params int[] samples)
        {
            if (transparency == null || transparency.Length < samples.Length * 2)
            {
                return false;
            }
            for (int i = 0; i < samples.Length; i++)
            {
                if (((transparency[2 * i] << 8) | transparency[2 * i + 1]) != samples[i])
                {
                    return false;
                }
            }
            return true;
        }

        static void WriteChunk(Stream output, string kind, byte[] body)
        {
            var head = new byte[8];
            WriteUInt(head, 0, (uint)body.Length);
            Encoding.ASCII.GetBytes(kind, 0, 4, head, 4);
            output.Write(head);
            output.Write(body);
            var crc = new byte[4];
            WriteUInt(crc, 0, Crc(head.AsSpan(4), body));
            output.Write(crc);
        }

        static void WriteUInt(byte[] buffer, int at, uint value)
        {
            buffer[at] = (byte)(value >> 24);
            buffer[at + 1] = (byte)(value >> 16);
            buffer[at + 2] = (byte)(value >> 8);
            buffer[at + 3] = (byte)value;
        }

        static uint ReadUInt(byte[] buffer, int at)
        {
            return (uint)(buffer[at] << 24 | buffer[at + 1] << 16 | buffer[at + 2] << 8 | buffer[at + 3]);
        }

        static uint[] CrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        static uint Crc(ReadOnlySpan<byte> kind, byte[] body)
        {
            uint c = 0xFFFFFFFFu;
            foreach (var b in kind)
            {
                c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            }
            foreach (var b in body)
            {
                c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            }
            return c ^ 0xFFFFFFFFu;
        }
    }
}
