// Stand-in part of GdPicture14 (the commercial imaging library is not served by any registry):
// multi-page TIFF writing and reading with the IPTC data sets (tag 33723), as Mono's System.Drawing
// can neither add pages to a TIFF nor store 1 bpp pages. Compressed pages are written with Deflate;
// other images, and TIFFs this reader does not handle, are read through System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace GdPicture14
{
    internal static unsafe class TiffCodec
    {
        private const ushort Short = 3;
        private const ushort Long = 4;
        private const ushort Rational = 5;
        private const ushort Undefined = 7;
        private const int IptcTag = 33723;

        public static void Write(Stream target, IList<Frame> pages, IList<KeyValuePair<IPTCTags, byte[]>> iptc, TiffCompression compression)
        {
            var file = new MemoryStream();
            var writer = new BinaryWriter(file);
            writer.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
            long nextPointer = file.Position;
            writer.Write(0);

            for (int page = 0; page < pages.Count; page++)
            {
                Frame frame = pages[page];
                int samples = frame.BitDepth == 24 ? 3 : frame.BitDepth == 32 ? 4 : 1;
                int bits = frame.BitDepth == 1 ? 1 : 8;
                int rowBytes = (frame.Width * frame.BitDepth + 7) / 8;
                var raw = new byte[rowBytes * frame.Height];
                for (int y = 0; y < frame.Height; y++)
                {
                    byte* row = frame.Row(y);
                    int at = y * rowBytes;
                    if (samples == 1)
                    {
                        Marshal.Copy((IntPtr)row, raw, at, rowBytes);
                        continue;
                    }

                    for (int x = 0; x < frame.Width; x++)
                    {
                        raw[at + x * samples] = row[x * samples + 2];
                        raw[at + x * samples + 1] = row[x * samples + 1];
                        raw[at + x * samples + 2] = row[x * samples];
                        if (samples == 4)
                        {
                            raw[at + x * 4 + 3] = row[x * 4 + 3];
                        }
                    }
                }

                bool deflate = compression != TiffCompression.TiffCompressionNONE;
                byte[] data = deflate ? Zlib(raw) : raw;
                uint dataOffset = (uint)file.Position;
                writer.Write(data);
                Align(writer);

                var entries = new SortedDictionary<int, Tuple<ushort, int, byte[]>>();
                void Add(int tag, ushort type, int count, byte[] value) => entries[tag] = Tuple.Create(type, count, value);
                void AddShorts(int tag, params int[] values)
                {
                    var bytes = new byte[values.Length * 2];
                    for (int i = 0; i < values.Length; i++)
                    {
                        BitConverter.GetBytes((ushort)values[i]).CopyTo(bytes, i * 2);
                    }
                    Add(tag, Short, values.Length, bytes);
                }
                void AddLong(int tag, uint value) => Add(tag, Long, 1, BitConverter.GetBytes(value));
                byte[] Resolution(float dpi)
                {
                    var bytes = new byte[8];
                    BitConverter.GetBytes((uint)Math.Round(dpi * 100)).CopyTo(bytes, 0);
                    BitConverter.GetBytes(100u).CopyTo(bytes, 4);
                    return bytes;
                }

                int photometric = 2;
                if (samples == 1)
                {
                    bool grey = IsGrey(frame.Palette, bits);
                    photometric = grey ? 1 : bits == 1 ? 0 : 3;
                }

                AddLong(254, pages.Count > 1 ? 2u : 0u);
                AddLong(256, (uint)frame.Width);
                AddLong(257, (uint)frame.Height);
                AddShorts(258, samples == 1 ? new[] { bits } : samples == 3 ? new[] { 8, 8, 8 } : new[] { 8, 8, 8, 8 });
                AddShorts(259, deflate ? 8 : 1);
                AddShorts(262, photometric);
                AddLong(273, dataOffset);
                AddShorts(277, samples);
                AddLong(278, (uint)frame.Height);
                AddLong(279, (uint)data.Length);
                Add(282, Rational, 1, Resolution(frame.DpiX));
                Add(283, Rational, 1, Resolution(frame.DpiY));
                AddShorts(284, 1);
                AddShorts(296, 2);
                AddShorts(297, page, pages.Count);
                if (photometric == 3)
                {
                    var map = new int[3 * 256];
                    for (int i = 0; i < 256; i++)
                    {
                        Color c = i < frame.Palette.Length ? frame.Palette[i] : Color.Black;
                        map[i] = c.R * 257;
                        map[256 + i] = c.G * 257;
                        map[512 + i] = c.B * 257;
                    }
                    AddShorts(320, map);
                }
                if (samples == 4)
                {
                    AddShorts(338, 2);
                }
                if (page == 0 && iptc != null && iptc.Count > 0)
                {
                    byte[] iim = Iim(iptc);
                    Add(IptcTag, Undefined, iim.Length, iim);
                }

                var offsets = new Dictionary<int, uint>();
                foreach (var entry in entries)
                {
                    if (entry.Value.Item3.Length > 4)
                    {
                        offsets[entry.Key] = (uint)file.Position;
                        writer.Write(entry.Value.Item3);
                        Align(writer);
                    }
                }

                uint ifdOffset = (uint)file.Position;
                file.Position = nextPointer;
                writer.Write(ifdOffset);
                file.Position = ifdOffset;
                writer.Write((ushort)entries.Count);
                foreach (var entry in entries)
                {
                    writer.Write((ushort)entry.Key);
                    writer.Write(entry.Value.Item1);
                    writer.Write(entry.Value.Item2);
                    if (offsets.TryGetValue(entry.Key, out uint offset))
                    {
                        writer.Write(offset);
                    }
                    else
                    {
                        var inline = new byte[4];
                        entry.Value.Item3.CopyTo(inline, 0);
                        writer.Write(inline);
                    }
                }
                nextPointer = file.Position;
                writer.Write(0);
            }

            writer.Flush();
            file.Position = 0;
            file.CopyTo(target);
        }

        private static bool IsGrey(Color[] palette, int bits)
        {
            if (bits == 1)
            {
                return palette[0].GetBrightness() <= palette[1].GetBrightness();
            }
            for (int i = 0; i < palette.Length; i++)
            {
                if (palette[i].R != i || palette[i].G != i || palette[i].B != i)
                {
                    return false;
                }
            }
            return palette.Length == 256;
        }

        private static void Align(BinaryWriter writer)
        {
            if (writer.BaseStream.Position % 2 != 0)
            {
                writer.Write((byte)0);
            }
        }

        private static byte[] Iim(IList<KeyValuePair<IPTCTags, byte[]>> iptc)
        {
            var iim = new MemoryStream();
            foreach (var entry in iptc)
            {
                int length = Math.Min(entry.Value.Length, 0x7FFF);
                iim.WriteByte(0x1C);
                iim.WriteByte(2);
                iim.WriteByte((byte)entry.Key);
                iim.WriteByte((byte)(length >> 8));
                iim.WriteByte((byte)length);
                iim.Write(entry.Value, 0, length);
            }
            return iim.ToArray();
        }

        private static byte[] Zlib(byte[] raw)
        {
            var output = new MemoryStream();
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
            {
                deflate.Write(raw, 0, raw.Length);
            }
            uint a = 1, b = 0;
            foreach (byte value in raw)
            {
                a = (a + value) % 65521;
                b = (b + a) % 65521;
            }
            uint adler = (b << 16) | a;
            output.WriteByte((byte)(adler >> 24));
            output.WriteByte((byte)(adler >> 16));
            output.WriteByte((byte)(adler >> 8));
            output.WriteByte((byte)adler);
            return output.ToArray();
        }

        private static byte[] Unzlib(byte[] data)
        {
            using (var input = new MemoryStream(data, 2, data.Length - 2))
            using (var inflate = new DeflateStream(input, CompressionMode.Decompress))
            {
                var output = new MemoryStream();
                inflate.CopyTo(output);
                return output.ToArray();
            }
        }

        /// <summary>All pages of the image in the bytes (TIFF or any format System.Drawing reads), or null.</summary>
        public static StoredImage Read(byte[] bytes)
        {
            StoredImage image = bytes.Length > 8 && ((bytes[0] == 'I' && bytes[1] == 'I') || (bytes[0] == 'M' && bytes[1] == 'M')) ? ReadTiff(bytes) : null;
            return image ?? ReadOther(bytes);
        }

        private static StoredImage ReadOther(byte[] bytes)
        {
            using (var stream = new MemoryStream(bytes))
            using (var bitmap = new Bitmap(stream))
            {
                int count = 1;
                try
                {
                    count = bitmap.GetFrameCount(FrameDimension.Page);
                }
                catch (Exception)
                {
                }

                StoredImage image = null;
                for (int i = 0; i < count; i++)
                {
                    if (count > 1)
                    {
                        bitmap.SelectActiveFrame(FrameDimension.Page, i);
                    }
                    Frame frame = Frame.FromBitmap(bitmap);
                    if (image == null)
                    {
                        image = new StoredImage(frame);
                    }
                    else
                    {
                        image.Pages.Add(frame);
                    }
                }
                return image;
            }
        }

        /// <summary>Reads strip TIFFs without compression or with Deflate (1 bpp, 8 bpp grey or palette, 8-bit RGB/RGBA); null for others.</summary>
        private static StoredImage ReadTiff(byte[] bytes)
        {
            bool little = bytes[0] == 'I';
            uint U32(long at) => little ? BitConverter.ToUInt32(bytes, (int)at) : (uint)((bytes[at] << 24) | (bytes[at + 1] << 16) | (bytes[at + 2] << 8) | bytes[at + 3]);
            ushort U16(long at) => little ? BitConverter.ToUInt16(bytes, (int)at) : (ushort)((bytes[at] << 8) | bytes[at + 1]);

            StoredImage image = null;
            var iptc = new List<KeyValuePair<IPTCTags, byte[]>>();
            uint ifd = U32(4);
            try
            {
                while (ifd != 0 && ifd < bytes.Length)
                {
                    var tags = new Dictionary<int, Tuple<ushort, uint, long>>();
                    int count = U16(ifd);
                    for (int i = 0; i < count; i++)
                    {
                        long at = ifd + 2 + i * 12;
                        ushort type = U16(at + 2);
                        uint n = U32(at + 4);
                        int size = (type == 3 ? 2 : type == 4 || type == 9 ? 4 : type == 5 || type == 10 ? 8 : 1) * (int)n;
                        tags[U16(at)] = Tuple.Create(type, n, size > 4 ? U32(at + 8) : at + 8);
                    }

                    uint[] Values(int tag)
                    {
                        if (!tags.TryGetValue(tag, out var t))
                        {
                            return null;
                        }
                        var values = new uint[t.Item2];
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = t.Item1 == 3 ? U16(t.Item3 + i * 2) : t.Item1 == 4 ? U32(t.Item3 + i * 4) : bytes[t.Item3 + i];
                        }
                        return values;
                    }
                    uint Value(int tag, uint fallback) => Values(tag)?[0] ?? fallback;
                    float Dpi(int tag)
                    {
                        if (!tags.TryGetValue(tag, out var t) || t.Item1 != 5)
                        {
                            return 96;
                        }
                        float dpi = (float)U32(t.Item3) / Math.Max(1, U32(t.Item3 + 4));
                        return Value(296, 2) == 3 ? dpi * 2.54f : dpi;
                    }

                    int width = (int)Value(256, 0);
                    int height = (int)Value(257, 0);
                    int samples = (int)Value(277, 1);
                    int bits = (int)Value(258, 1);
                    uint compression = Value(259, 1);
                    uint photometric = Value(262, 1);
                    if ((compression != 1 && compression != 8 && compression != 32946) || Value(284, 1) != 1 || Value(317, 1) != 1 || tags.ContainsKey(322)
                        || !((samples == 1 && (bits == 1 || bits == 8) && photometric <= 3) || (bits == 8 && photometric == 2 && (samples == 3 || samples == 4))))
                    {
                        return null;
                    }

                    uint[] offsets = Values(273);
                    uint[] counts = Values(279);
                    var raw = new MemoryStream();
                    for (int i = 0; i < offsets.Length; i++)
                    {
                        var strip = new byte[counts[i]];
                        Array.Copy(bytes, offsets[i], strip, 0, strip.Length);
                        strip = compression == 1 ? strip : Unzlib(strip);
                        raw.Write(strip, 0, strip.Length);
                    }
                    byte[] pixels = raw.ToArray();

                    Color[] palette = null;
                    if (samples == 1 && photometric == 3)
                    {
                        uint[] map = Values(320);
                        int entries = 1 << bits;
                        palette = new Color[entries];
                        for (int i = 0; i < entries; i++)
                        {
                            palette[i] = Color.FromArgb((int)(map[i] >> 8), (int)(map[entries + i] >> 8), (int)(map[2 * entries + i] >> 8));
                        }
                    }
                    else if (samples == 1 && photometric == 0)
                    {
                        palette = bits == 1 ? new[] { Color.White, Color.Black } : null;
                        if (bits == 8)
                        {
                            palette = new Color[256];
                            for (int i = 0; i < 256; i++)
                            {
                                palette[i] = Color.FromArgb(255 - i, 255 - i, 255 - i);
                            }
                        }
                    }

                    PixelFormat format = samples == 1 ? (bits == 1 ? PixelFormat.Format1bppIndexed : PixelFormat.Format8bppIndexed) : samples == 3 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
                    var frame = new Frame(width, height, format, palette) { DpiX = Dpi(282), DpiY = Dpi(283) };
                    int rowBytes = (width * samples * bits + 7) / 8;
                    for (int y = 0; y < height; y++)
                    {
                        byte* row = frame.Row(y);
                        int at = y * rowBytes;
                        if (samples == 1)
                        {
                            Marshal.Copy(pixels, at, (IntPtr)row, rowBytes);
                            continue;
                        }
                        for (int x = 0; x < width; x++)
                        {
                            row[x * samples] = pixels[at + x * samples + 2];
                            row[x * samples + 1] = pixels[at + x * samples + 1];
                            row[x * samples + 2] = pixels[at + x * samples];
                            if (samples == 4)
                            {
                                row[x * 4 + 3] = pixels[at + x * 4 + 3];
                            }
                        }
                    }

                    if (image == null)
                    {
                        image = new StoredImage(frame);
                        if (tags.TryGetValue(IptcTag, out var t))
                        {
                            int length = (int)t.Item2 * (t.Item1 == 4 ? 4 : 1);
                            for (long at = t.Item3; at + 5 <= t.Item3 + length && bytes[at] == 0x1C;)
                            {
                                int size = (bytes[at + 3] << 8) | bytes[at + 4];
                                var value = new byte[size];
                                Array.Copy(bytes, at + 5, value, 0, size);
                                if (bytes[at + 1] == 2)
                                {
                                    image.Iptc.Add(new KeyValuePair<IPTCTags, byte[]>((IPTCTags)bytes[at + 2], value));
                                }
                                at += 5 + size;
                            }
                        }
                    }
                    else
                    {
                        image.Pages.Add(frame);
                    }

                    ifd = U32(ifd + 2 + count * 12);
                }
            }
            catch (Exception)
            {
                image?.Dispose();
                return null;
            }
            return image;
        }
    }
}
