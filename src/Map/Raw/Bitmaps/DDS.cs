using System;
using System.Collections.Generic;
using System.IO;
using BitmapType = Eclipse_Developer.Map.Raw.Bitmaps.H2Bitmap.BitmapProperties.BitmapType;

namespace Eclipse_Developer.Map.Raw.Bitmaps
{
    /// <summary>
    /// Moves the first level of detail of a bitmap in and out of the DDS file format
    /// </summary>
    public abstract class DDS
    {
        /// <summary>
        /// Writes a DDS header for bitmap index, then its LOD 0 raw data level by level, each
        /// level unswizzled where the bitmap is swizzled.
        /// </summary>
        public static void ExtractDDS(HaloMap.IndexItem meta, H2Bitmap bitmap, ref BinaryWriter writer, int index)
        {
            H2Bitmap.BitmapProperties properties = bitmap.Properties[index];
            List<byte[]> levels = SplitLevels(properties, FindChunk(meta, index).ReadRawData(), false);
            BitmapType format = properties.Format_Name;
            bool compressed = H2Bitmap.IsCompressed(format);
            int[] pixelFormat = PixelFormat(format);
            writer.Write(0x20534444); // "DDS "
            writer.Write(124);
            // Caps, height, width and pixel format are always set; then the pitch or linear size,
            // and the mipmap count where there is more than one level.
            writer.Write(0x1007 | (compressed ? 0x80000 : 0x8) | (levels.Count > 1 ? 0x20000 : 0));
            writer.Write((int)properties.Height);
            writer.Write((int)properties.Width);
            writer.Write(compressed ? levels[0].Length : (properties.Width * H2Bitmap.BitsPerPixel(format) + 7) / 8);
            writer.Write(0);
            writer.Write(levels.Count);
            writer.Write(new byte[44]);
            writer.Write(32);
            writer.Write(pixelFormat[0]);
            writer.Write(pixelFormat[1]);
            writer.Write(compressed ? 0 : H2Bitmap.BitsPerPixel(format));
            for (int i = 2; i < 6; i++)
                writer.Write(pixelFormat[i]);
            writer.Write(0x1000 | (levels.Count > 1 ? 0x400008 : 0));
            writer.Write(new byte[16]);
            foreach (byte[] level in levels)
                writer.Write(level);
            writer.Flush();
        }

        /// <summary>
        /// Reads a DDS of the bitmap's format and size, swizzles each level where the bitmap is
        /// swizzled, and writes the pixels over the LOD 0 raw data of bitmap index, in the file
        /// its location names and never past the chunk's size.
        /// </summary>
        public static void InjectDDS(HaloMap.IndexItem meta, H2Bitmap bitmap, ref BinaryReader reader, int index)
        {
            H2Bitmap.BitmapProperties properties = bitmap.Properties[index];
            byte[] header = reader.ReadBytes(128);
            if (header.Length != 128 || BitConverter.ToInt32(header, 0) != 0x20534444)
                throw new InvalidDataException("The file is not a DDS file.");
            if (BitConverter.ToInt32(header, 12) != properties.Height || BitConverter.ToInt32(header, 16) != properties.Width)
                throw new InvalidDataException("The DDS file is not the size of the bitmap.");
            byte[] pixels = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            MemoryStream data = new MemoryStream();
            foreach (byte[] level in SplitLevels(properties, pixels, true))
                data.Write(level, 0, level.Length);

            RawChunk chunk = FindChunk(meta, index);
            meta.Map.OpenIO(chunk.Raw_Location);
            meta.Map.IO.Out.BaseStream.Position = chunk.Offset;
            meta.Map.IO.Out.Write(data.ToArray(), 0, (int)Math.Min(data.Length, chunk.Size));
            meta.Map.CloseIO();
        }

        private static RawChunk FindChunk(HaloMap.IndexItem meta, int index)
        {
            foreach (BitmapRawChunk chunk in meta.Raw_Container.Chunks)
                if (chunk.Chunk_Number == index && chunk.LOD_Number == 0)
                    return chunk;
            throw new InvalidDataException("The bitmap has no raw data.");
        }

        /// <summary>
        /// Cuts data into the base level and the mipmap levels that follow it, as many as the
        /// bitmap counts and the data holds, swizzling or unswizzling each where the bitmap is
        /// swizzled.
        /// </summary>
        private static List<byte[]> SplitLevels(H2Bitmap.BitmapProperties properties, byte[] data, bool swizzle)
        {
            List<byte[]> levels = new List<byte[]>();
            int position = 0;
            for (int i = 0; i <= properties.Mip_Map_Count; i++)
            {
                int width = Math.Max(1, properties.Width >> i);
                int height = Math.Max(1, properties.Height >> i);
                int size = H2Bitmap.LevelSize(properties.Format_Name, width, height);
                if (position + size > data.Length)
                    break;
                byte[] level = new byte[size];
                Array.Copy(data, position, level, 0, size);
                if (properties.Swizzle && !H2Bitmap.IsCompressed(properties.Format_Name))
                    level = H2Bitmap.Swizzle(level, width, height, size / (width * height), swizzle);
                levels.Add(level);
                position += size;
            }
            return levels;
        }

        /// <summary>
        /// The DDS pixel format of a bitmap format: flags, FourCC, then the red, green, blue and
        /// alpha masks. Formats with no DDS match of their own (AY8, P8) are written as luminance.
        /// </summary>
        private static int[] PixelFormat(BitmapType format)
        {
            switch (format)
            {
                case BitmapType.BITM_FORMAT_A8: return new int[] { 0x2, 0, 0, 0, 0, 0xFF };
                case BitmapType.BITM_FORMAT_A8Y8: return new int[] { 0x20001, 0, 0xFF, 0, 0, 0xFF00 };
                case BitmapType.BITM_FORMAT_R5G6B5: return new int[] { 0x40, 0, 0xF800, 0x7E0, 0x1F, 0 };
                case BitmapType.BITM_FORMAT_A1R5G5B5: return new int[] { 0x41, 0, 0x7C00, 0x3E0, 0x1F, 0x8000 };
                case BitmapType.BITM_FORMAT_A4R4G4B4: return new int[] { 0x41, 0, 0xF00, 0xF0, 0xF, 0xF000 };
                case BitmapType.BITM_FORMAT_X8R8G8B8: return new int[] { 0x40, 0, 0xFF0000, 0xFF00, 0xFF, 0 };
                case BitmapType.BITM_FORMAT_A8R8G8B8: return new int[] { 0x41, 0, 0xFF0000, 0xFF00, 0xFF, unchecked((int)0xFF000000) };
                case BitmapType.BITM_FORMAT_DXT1: return new int[] { 0x4, 0x31545844, 0, 0, 0, 0 };
                case BitmapType.BITM_FORMAT_DXT2AND3: return new int[] { 0x4, 0x33545844, 0, 0, 0, 0 };
                case BitmapType.BITM_FORMAT_DXT4AND5: return new int[] { 0x4, 0x35545844, 0, 0, 0, 0 };
                default: return new int[] { 0x20000, 0, 0xFF, 0, 0, 0 };
            }
        }
    }
}
