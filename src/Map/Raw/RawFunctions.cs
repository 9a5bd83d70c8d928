using Eclipse_Developer.Map.Raw.Bitmaps;

namespace Eclipse_Developer.Map.Raw
{
    public abstract class RawFunctions
    {
        /// <summary>
        /// Collects the raw chunks of a tag. A bitmap tag gets one chunk for each level of detail
        /// of each bitmap data block that holds data; other classes get an empty container.
        /// </summary>
        public static RawContainer GetRawContainer(HaloMap.IndexItem meta)
        {
            RawContainer container = new RawContainer();
            container.Map = meta.Map;
            if (meta.Class != "bitm")
                return container;
            meta.Map.OpenIO();
            meta.Map.IO.In.BaseStream.Position = meta.Offset + 68;
            int count = meta.Map.IO.In.ReadInt32();
            int blocks = meta.Map.IO.In.ReadInt32() - meta.Magic;
            for (int i = 0; i < count; i++)
            {
                // Each 116-byte block holds six raw pointers at +28 and their six sizes at +52.
                for (int lod = 0; lod < 6; lod++)
                {
                    BitmapRawChunk chunk = new BitmapRawChunk();
                    chunk.Raw_Container = container;
                    chunk.Raw_Type = RawChunk.RawType.bitm;
                    chunk.Offset_Of_Pointer = blocks + (i * 116) + 28 + (lod * 4);
                    meta.Map.IO.In.BaseStream.Position = chunk.Offset_Of_Pointer;
                    chunk.Offset = meta.Map.IO.In.ReadInt32();
                    meta.Map.IO.In.BaseStream.Position = chunk.Offset_Of_Pointer + 24;
                    chunk.Size = meta.Map.IO.In.ReadInt32();
                    chunk.Chunk_Number = i;
                    chunk.LOD_Number = lod;
                    if (chunk.Size <= 0 || chunk.Offset == -1)
                        continue;
                    chunk.GetRawLocation();
                    container.Chunks.Add(chunk);
                }
            }
            meta.Map.CloseIO();
            return container;
        }

        /// <summary>
        /// The top two bits of a raw pointer name the file it lies in, and the low 30 bits give
        /// the offset inside that file.
        /// </summary>
        public static void GetRawLocation(ref int offset, ref RawChunk.RawLocation location)
        {
            location = (RawChunk.RawLocation)((uint)offset >> 30);
            offset &= 0x3FFFFFFF;
        }
    }
}
