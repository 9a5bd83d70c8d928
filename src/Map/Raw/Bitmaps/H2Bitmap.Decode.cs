using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using BitmapType = Eclipse_Developer.Map.Raw.Bitmaps.H2Bitmap.BitmapProperties.BitmapType;

namespace Eclipse_Developer.Map.Raw.Bitmaps
{
    public partial class H2Bitmap
    {
        /// <summary>
        /// Decodes the first level of a bitmap's raw data, which starts the data, into a 32-bit
        /// ARGB bitmap of width x height. Swizzled data is unswizzled first; DXT data never is.
        /// P8 has no palette in the map, so its index is shown as a gray level. Depth and the pixel
        /// offset are not needed to find that first level.
        /// </summary>
        public static Bitmap Decode(byte[] data, int height, int width, int depth, int pixelOffset, BitmapType format, bool swizzle)
        {
            int[] argb = new int[width * height];
            if (IsCompressed(format))
                DecodeDXT(data, width, height, format, argb);
            else
            {
                int bytes = BitsPerPixel(format) / 8;
                if (swizzle)
                    data = Swizzle(data, width, height, bytes, false);
                for (int i = 0; i < argb.Length; i++)
                    argb[i] = DecodePixel(data, i * bytes, format);
            }
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
                Marshal.Copy(argb, y * width, locked.Scan0 + (y * locked.Stride), width);
            bitmap.UnlockBits(locked);
            return bitmap;
        }

        internal static bool IsCompressed(BitmapType format)
        {
            return format == BitmapType.BITM_FORMAT_DXT1 || format == BitmapType.BITM_FORMAT_DXT2AND3 || format == BitmapType.BITM_FORMAT_DXT4AND5;
        }

        internal static int BitsPerPixel(BitmapType format)
        {
            switch (format)
            {
                case BitmapType.BITM_FORMAT_A8:
                case BitmapType.BITM_FORMAT_Y8:
                case BitmapType.BITM_FORMAT_AY8:
                case BitmapType.BITM_FORMAT_P8:
                case BitmapType.BITM_FORMAT_DXT2AND3:
                case BitmapType.BITM_FORMAT_DXT4AND5:
                    return 8;
                case BitmapType.BITM_FORMAT_A8Y8:
                case BitmapType.BITM_FORMAT_R5G6B5:
                case BitmapType.BITM_FORMAT_A1R5G5B5:
                case BitmapType.BITM_FORMAT_A4R4G4B4:
                    return 16;
                case BitmapType.BITM_FORMAT_X8R8G8B8:
                case BitmapType.BITM_FORMAT_A8R8G8B8:
                    return 32;
                case BitmapType.BITM_FORMAT_DXT1:
                    return 4;
            }
            throw new NotSupportedException("Unknown bitmap format " + format);
        }

        /// <summary>
        /// The byte size of one level; DXT levels are whole 4x4 blocks.
        /// </summary>
        internal static int LevelSize(BitmapType format, int width, int height)
        {
            if (IsCompressed(format))
                return Math.Max(1, (width + 3) / 4) * Math.Max(1, (height + 3) / 4) * BitsPerPixel(format) * 2;
            return width * height * BitsPerPixel(format) / 8;
        }

        /// <summary>
        /// Moves one level between row order and Xbox swizzled (Morton) order: swizzle true turns
        /// row order into swizzled, false turns swizzled into row order.
        /// </summary>
        internal static byte[] Swizzle(byte[] data, int width, int height, int bytesPerPixel, bool swizzle)
        {
            byte[] result = new byte[width * height * bytesPerPixel];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int linear = ((y * width) + x) * bytesPerPixel;
                    int morton = MortonIndex(x, y, width, height) * bytesPerPixel;
                    if (swizzle)
                        Array.Copy(data, linear, result, morton, bytesPerPixel);
                    else
                        Array.Copy(data, morton, result, linear, bytesPerPixel);
                }
            return result;
        }

        // Interleaves the bits of x and y, x in the lowest bit; once the smaller side runs out of
        // bits, the rest of the larger side's bits follow on top.
        private static int MortonIndex(int x, int y, int width, int height)
        {
            int index = 0;
            int bit = 0;
            for (int mask = 1; mask < width || mask < height; mask <<= 1)
            {
                if (mask < width)
                    index |= ((x & mask) != 0 ? 1 : 0) << bit++;
                if (mask < height)
                    index |= ((y & mask) != 0 ? 1 : 0) << bit++;
            }
            return index;
        }

        private static int Argb(int a, int r, int g, int b)
        {
            return (a << 24) | (r << 16) | (g << 8) | b;
        }

        private static int DecodePixel(byte[] data, int i, BitmapType format)
        {
            int p = (BitsPerPixel(format) == 16) ? data[i] | (data[i + 1] << 8) : 0;
            switch (format)
            {
                case BitmapType.BITM_FORMAT_A8:
                    return Argb(data[i], 255, 255, 255);
                case BitmapType.BITM_FORMAT_AY8:
                    return Argb(data[i], data[i], data[i], data[i]);
                case BitmapType.BITM_FORMAT_A8Y8:
                    return Argb(data[i + 1], data[i], data[i], data[i]);
                case BitmapType.BITM_FORMAT_R5G6B5:
                    return Argb(255, (p >> 11) * 255 / 31, ((p >> 5) & 63) * 255 / 63, (p & 31) * 255 / 31);
                case BitmapType.BITM_FORMAT_A1R5G5B5:
                    return Argb((p >> 15) * 255, ((p >> 10) & 31) * 255 / 31, ((p >> 5) & 31) * 255 / 31, (p & 31) * 255 / 31);
                case BitmapType.BITM_FORMAT_A4R4G4B4:
                    return Argb((p >> 12) * 17, ((p >> 8) & 15) * 17, ((p >> 4) & 15) * 17, (p & 15) * 17);
                case BitmapType.BITM_FORMAT_X8R8G8B8:
                    return Argb(255, data[i + 2], data[i + 1], data[i]);
                case BitmapType.BITM_FORMAT_A8R8G8B8:
                    return Argb(data[i + 3], data[i + 2], data[i + 1], data[i]);
                default:
                    // Y8 and P8: one byte shown as a gray level.
                    return Argb(255, data[i], data[i], data[i]);
            }
        }

        private static int Rgb565(int c)
        {
            return Argb(255, (c >> 11) * 255 / 31, ((c >> 5) & 63) * 255 / 63, (c & 31) * 255 / 31);
        }

        // Weighs each channel of two opaque colours: (a * wa + b * wb) / (wa + wb).
        private static int Mix(int a, int b, int wa, int wb)
        {
            int result = 255 << 24;
            for (int shift = 0; shift < 24; shift += 8)
                result |= ((((a >> shift) & 255) * wa + ((b >> shift) & 255) * wb) / (wa + wb)) << shift;
            return result;
        }

        private static void DecodeDXT(byte[] data, int width, int height, BitmapType format, int[] argb)
        {
            int blockBytes = format == BitmapType.BITM_FORMAT_DXT1 ? 8 : 16;
            int block = 0;
            for (int by = 0; by < height; by += 4)
                for (int bx = 0; bx < width; bx += 4, block += blockBytes)
                {
                    // DXT3 and DXT5 keep 8 bytes of alpha before the colour part.
                    int c = block + blockBytes - 8;
                    int c0 = data[c] | (data[c + 1] << 8);
                    int c1 = data[c + 2] | (data[c + 3] << 8);
                    int[] colors = { Rgb565(c0), Rgb565(c1), 0, 0 };
                    if (c0 > c1 || format != BitmapType.BITM_FORMAT_DXT1)
                    {
                        colors[2] = Mix(colors[0], colors[1], 2, 1);
                        colors[3] = Mix(colors[0], colors[1], 1, 2);
                    }
                    else
                        colors[2] = Mix(colors[0], colors[1], 1, 1); // colors[3] stays transparent black
                    uint indices = BitConverter.ToUInt32(data, c + 4);
                    ulong alphaBits = blockBytes == 16 ? BitConverter.ToUInt64(data, block) : 0;
                    int[] alphas = new int[8];
                    if (format == BitmapType.BITM_FORMAT_DXT4AND5)
                    {
                        int a0 = data[block], a1 = data[block + 1];
                        alphas[0] = a0;
                        alphas[1] = a1;
                        int steps = a0 > a1 ? 7 : 5;
                        for (int k = 1; k < steps; k++)
                            alphas[k + 1] = ((steps - k) * a0 + k * a1) / steps;
                        if (steps == 5)
                            alphas[7] = 255; // alphas[6] stays 0
                        alphaBits >>= 16;
                    }
                    for (int p = 0; p < 16; p++)
                    {
                        int x = bx + (p % 4), y = by + (p / 4);
                        if (x >= width || y >= height)
                            continue;
                        int color = colors[(indices >> (2 * p)) & 3];
                        if (format == BitmapType.BITM_FORMAT_DXT2AND3)
                            color = (color & 0xFFFFFF) | ((int)((alphaBits >> (4 * p)) & 15) * 17 << 24);
                        else if (format == BitmapType.BITM_FORMAT_DXT4AND5)
                            color = (color & 0xFFFFFF) | (alphas[(alphaBits >> (3 * p)) & 7] << 24);
                        argb[(y * width) + x] = color;
                    }
                }
        }
    }
}
