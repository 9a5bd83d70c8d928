/*
 * Reads the bitmap properties blocks of one tag from its map file and decodes one chunk at one
 * level of detail into a System.Drawing.Bitmap. LoadH2Bitmap finds the properties array through a
 * count and pointer in the tag's meta, and builds one BitmapProperties per 116-byte block. Each
 * BitmapProperties reads its header fields in order and, in FindBitmap, takes the matching raw
 * chunk from the tag's Raw_Container and passes its bytes to Decode. The constructor calls LoadRaw
 * before loading the properties, and ObtainBitmap reloads the properties on every call. DDS export
 * and import go through the DDS class with this instance and its tag.
 */
using System;
using System.IO;

namespace Eclipse_Developer.Map.Raw.Bitmaps
{
    public partial class H2Bitmap
    {
        /// <summary>
        /// The tag whose properties are loaded; ObtainBitmap, ExtractDDS and InjectDDS all work on
        /// it.
        /// </summary>
        HaloMap.IndexItem _meta;
        public HaloMap.IndexItem Meta
        {
            get { return _meta; }
            set { _meta = value; }
        }

        public partial class BitmapProperties
        {

            char[] _tagtype; //the type of tag this is
            public char[] Tag_Type
            {
                get { return _tagtype; }
                set { _tagtype = value; }
            }

            int _dimensionoffset; //the offset of the dimensions
            public int Dimension_Offset
            {
                get { return _dimensionoffset; }
                set { _dimensionoffset = value; }
            }

            ushort _width; //the width of the overall "image"
            public ushort Width
            {
                get { return _width; }
                set { _width = value; }
            }

            ushort _height; //the height of the overall "image"
            public ushort Height
            {
                get { return _height; }
                set { _height = value; }
            }

            ushort _depth; //the depth of the overall "image"
            public ushort Depth
            {
                get { return _depth; }
                set { _depth = value; }
            }

            ushort _type; // the type of bitmap
            public ushort Type
            {
                get { return _type; }
                set { _type = value; }
            }

            ushort _format; // the format of the bitmap
            public ushort Format
            {
                get { return _format; }
                set { _format = value; }
            }

            BitmapType _formatname; // the name of the format
            public BitmapType Format_Name
            {
                get { return _formatname; }
                set { _formatname = value; }
            }

            bool _swizzle; // the image swizzle flag. True if it's swizzled
            public bool Swizzle
            {
                get { return _swizzle; }
                set { _swizzle = value; }
            }

            ushort _flags; // the bitmap flags
            public ushort Flags
            {
                get { return _flags; }
                set { _flags = value; }
            }

            ushort _regpointx; // the X registration point
            public ushort Reg_Point_X
            {
                get { return _regpointx; }
                set { _regpointx = value; }
            }

            ushort _regpointy; // the Y registration point
            public ushort Reg_Point_Y
            {
                get { return _regpointy; }
                set { _regpointy = value; }
            }

            ushort _mipmapcount; // the amount of mipmaps or levels of detail
            public ushort Mip_Map_Count
            {
                get { return _mipmapcount; }
                set { _mipmapcount = value; }
            }

            ushort _pixeloffset; // the offset to the pixel data
            public ushort Pixel_Offset
            {
                get { return _pixeloffset; }
                set { _pixeloffset = value; }
            }

            /// <summary>
            /// Reads two-byte fields in sequence after four tag-type characters: width, height,
            /// depth, type, format, flags, the two registration points, mipmap count and pixel
            /// offset.
            /// </summary>
            public BitmapProperties(int propertiesOffset, HaloMap Map)
            {
                Map.OpenIO();
                Map.IO.In.BaseStream.Position = propertiesOffset;

                Tag_Type = Map.IO.In.ReadChars(4);
                // This is the stream position just past the tag-type characters, where Width is
                // read from.
                Dimension_Offset = (int)Map.IO.In.BaseStream.Position;

                Width = Map.IO.In.ReadUInt16();
                Height = Map.IO.In.ReadUInt16();
                Depth = Map.IO.In.ReadUInt16();
                Type = Map.IO.In.ReadUInt16();
                Format_Name = (BitmapType)Map.IO.In.ReadUInt16();
                Flags = Map.IO.In.ReadUInt16();
                // Swizzle keeps its default of false unless bit 0x8 of Flags is set.
                if ((Flags & 0x8) == 0x8)
                {
                    Swizzle = true;
                }
                Reg_Point_X = Map.IO.In.ReadUInt16();
                Reg_Point_Y = Map.IO.In.ReadUInt16();
                Mip_Map_Count = Map.IO.In.ReadUInt16();
                Pixel_Offset = Map.IO.In.ReadUInt16();
            }

            /// <summary>
            /// Searches every raw chunk for the one with both this chunk number and this level of
            /// detail, and decodes it with this block's depth, pixel offset, format and swizzle
            /// flag.
            /// </summary>
            public System.Drawing.Bitmap FindBitmap(int chunkNumber, int lodnumber, HaloMap.IndexItem meta)
            {
                for (int i = 0; i < meta.Raw_Container.Chunks.Count; i++)
                {
                    BitmapRawChunk chunk = (BitmapRawChunk)meta.Raw_Container.Chunks[i];
                    if (chunk.Chunk_Number == chunkNumber && chunk.LOD_Number == lodnumber)
                    {
                        // Each level of detail is half the size of the one before it, at least 1.
                        int height = Math.Max(1, this.Height >> lodnumber);
                        // For example, Width 256 at lodnumber 3 gives 32, while Width 4 at
                        // lodnumber 3 gives 0, which is raised to 1.
                        int width = Math.Max(1, this.Width >> lodnumber);

                        byte[] rawData = chunk.ReadRawData();
                        // The size is checked first so that Array.Copy below cannot read past the
                        // raw data; only the first Size bytes reach Decode.
                        if (rawData == null || chunk.Size < 0 || chunk.Size > rawData.Length)
                        {
                            throw new InvalidDataException("Bitmap raw chunk size does not match its raw data.");
                        }

                        byte[] chunkBytes = new byte[chunk.Size];
                        Array.Copy(rawData, 0, chunkBytes, 0, chunk.Size);

                        return Decode(chunkBytes, height, width, this.Depth, this.Pixel_Offset, this.Format_Name, this.Swizzle);
                    }
                }
                // Null means no raw chunk matched both numbers.
                return null;
            }

        }

        /// <summary>
        /// One entry per 116-byte properties block; ObtainBitmap uses the chunk number as the index
        /// into this array.
        /// </summary>
        BitmapProperties[] _properties;
        public BitmapProperties[] Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        public H2Bitmap(HaloMap.IndexItem meta)
        {
            // LoadRaw runs before the properties are read; FindBitmap later searches
            // meta.Raw_Container for its chunks.
            meta.LoadRaw();
            LoadH2Bitmap(meta);
        }

        public void LoadH2Bitmap(HaloMap.IndexItem meta)
        {
            this.Meta = meta;
            meta.Map.OpenIO();
            // At offset 68 into the tag's meta lie the block count and then the pointer to the
            // first block.
            meta.Map.IO.In.BaseStream.Position = meta.Offset + 68;
            int size = meta.Map.IO.In.ReadInt32();
            // Subtracting Secondary_Magic turns the stored pointer into a position in the file.
            int propertiesOffset = meta.Map.IO.In.ReadInt32() - meta.Map.Secondary_Magic;
            long streamLength = meta.Map.IO.In.BaseStream.Length;
            // The end is computed in long so that a large count cannot overflow. For example, 3
            // blocks at offset 1000 need the stream to reach 1348.
            if (size < 0 || propertiesOffset < 0 || propertiesOffset + 116L * size > streamLength)
            {
                // The map is closed before throwing so that the failed load does not leave its IO
                // open.
                meta.Map.CloseIO();
                throw new InvalidDataException("Bitmap properties block lies outside the map file.");
            }
            Properties = new BitmapProperties[size];
            for (int i = 0; i < size; i++)
            {
                Properties[i] = new BitmapProperties(propertiesOffset + 116 * i, meta.Map);

                // Lets the Windows Forms message loop run between blocks while the properties
                // load.
                System.Windows.Forms.Application.DoEvents();
            }
            meta.Map.CloseIO();
        }

        public System.Drawing.Bitmap ObtainBitmap(int chunkNumber, int LOD)
        {
            // The properties are read again from the map on every call, so chunkNumber must be
            // below the count found there.
            LoadH2Bitmap(this.Meta);
            return this.Properties[chunkNumber].FindBitmap(chunkNumber, LOD, this.Meta);
        }

        /// <summary>
        /// Both DDS methods wrap the caller's stream and pass this tag, this instance and the block
        /// index to DDS.
        /// </summary>
        public void ExtractDDS(Stream stream, int index)
        {
            BinaryWriter wStream = new BinaryWriter(stream);
            DDS.ExtractDDS(this.Meta, this, ref wStream, index);
        }
        public void InjectDDS(Stream stream, int index)
        {
            BinaryReader rStream = new BinaryReader(stream);
            DDS.InjectDDS(this.Meta, this, ref rStream, index);
        }
    }
}
