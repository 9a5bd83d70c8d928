using System;
using System.Collections.Generic;
using static Eclipse_Developer.Map.HaloMap;
using Eclipse_Developer.Map.Meta.Editors.Plugins;
using Eclipse_Developer.IO;

namespace Eclipse_Developer.Map.Meta.Parser
{
    /// <summary>
    /// This class is used to load, get, and manipulate the meta of a Halo MAP file
    /// </summary>
    public class MetaParser
    {
        /// <summary>
        /// The meta of the file being parsed
        /// </summary>
        private IndexItem _meta;
        /// <summary>
        /// The header of the meta
        /// </summary>
        private MetaHeader _meta_header;
        /// <summary>
        /// A list of reflexives dumped from the meta
        /// </summary>
        private List<Reflexive> _reflexives;
        /// <summary>
        /// A list of idents dumped from the meta
        /// </summary>
        private List<Ident> _idents;
        /// <summary>
        /// A list of string ids dumped from the meta
        /// </summary>
        private List<StringID> _stringids;

        /// <summary>
        /// Represents the meta being parsed
        /// </summary>
        public IndexItem Meta
        {
            get { return _meta; }
            set { _meta = value; }
        }
        /// <summary>
        /// Represents the meta header of the tag being parsed
        /// </summary>
        public MetaHeader Meta_Header
        {
            get { return _meta_header; }
            set { _meta_header = value; }
        }
        /// <summary>
        /// Represents a list of reflexives recieved from the meta being parsed
        /// </summary>
        public List<Reflexive> Reflexives
        {
            get { return _reflexives; }
            set { _reflexives = value; }
        }
        /// <summary>
        /// Represents a list of Idents recieved from the meta being parsed
        /// </summary>
        public List<Ident> Idents
        {
            get { return _idents; }
            set { _idents = value; }
        }
        /// <summary>
        /// Represents a list of string IDs recieved from the meta being parsed
        /// </summary>
        public List<StringID> StringIDs
        {
            get { return _stringids; }
            set { _stringids = value; }
        }

        public MetaParser(IndexItem meta)
        {
            Meta = meta;
            Reflexives = new List<Reflexive>();
            Idents = new List<Ident>();
            StringIDs = new List<StringID>();
            Meta_Header = new MetaHeader();
        }

        public MetaParser() { }

        /// <summary>
        /// Loads the meta structure using a plugin
        /// </summary>
        /// <param name="Plugin_Parser">A plugin parser containing a plugin to assist the loading</param>
        public void LoadMetaStructure(PluginParser Plugin_Parser)
        {
            Meta_Header = new MetaHeader();

            // The header is seeded from the index item so that top-level attribute offsets are
            // file offsets: each attribute's Offset is this container's Offset plus its plugin
            // offset.
            Meta_Header.Memory_Offset = Meta.Memory_Offset;
            Meta_Header.Offset = Meta.Offset;
            Meta_Header.Size = Meta.Size;
            Meta_Header.Inside_Tag = Meta;

            // The public overload is used only for the header level; it hands each chunk to the
            // private overload, which in turn calls back here, so names get a " [i]" suffix only
            // at alternating depths.
            LoadAttributeStructure(Meta.Map, Plugin_Parser.ValueList, Meta_Header, true);
            // Flattening runs after the whole tree is built, because it walks Chunks that the
            // loader fills in.
            RecursivelyAddMetaAttributesToList(Meta_Header.Meta_Attributes);
            // The IO is closed once here, after all nested loads, since every recursive call
            // reuses the same open reader.
            Meta.Map.CloseIO();
        }

        public void LoadAttributeStructure(HaloMap map, List<mValue> ValueList, MetaContainer Container, bool GetLocation)
        {
            // Both overloads reopen IO only when it is null, so one stream is shared across the
            // whole recursion.
            if (map.IO == null)
                map.OpenIO();

            if (Container.Meta_Attributes == null)
                Container.Meta_Attributes = new List<MetaAttribute>();

            foreach (mValue Plugin_Value in ValueList) //Recursive algorithm to load meta
            {
                switch (Plugin_Value.Attributes)
                {
                    case mValue.ObjectAttributes.Reflexive:
                        mReflexive Reflexive_Plugin = (mReflexive)Plugin_Value;
                        Reflexive Meta_Reflexive = new Reflexive();

                        Meta_Reflexive.Name = Reflexive_Plugin.Name;
                        Meta_Reflexive.Offset_In_Parent = Reflexive_Plugin.Offset;
                        Meta_Reflexive.Chunk_Size = Reflexive_Plugin.Size;
                        Meta_Reflexive.Offset = Container.Offset + Reflexive_Plugin.Offset;

                        // A reflexive entry is 8 bytes at its offset: a 32-bit chunk count
                        // followed by a 32-bit memory pointer.
                        map.IO.In.BaseStream.Position = Meta_Reflexive.Offset;

                        int Chunk_Count = map.IO.In.ReadInt32();

                        // Both branches read the same 4 bytes into a uint; for "sbsp" the value is
                        // read unsigned directly rather than cast from a signed read, and the
                        // stored bits are the same either way.
                        if(Meta.Class != "sbsp")
                            Meta_Reflexive.Memory_Pointer = (uint)map.IO.In.ReadInt32();
                        else
                            Meta_Reflexive.Memory_Pointer = map.IO.In.ReadUInt32();

                        // The file pointer is the memory pointer minus the tag's magic; with a
                        // memory pointer of 0x80001000 and a magic of 0x7FFF0000, the result is
                        // 0x11000.
                        Meta_Reflexive.Pointer = (int)Meta_Reflexive.Memory_Pointer - Meta.Magic;

                        // GetLocations must run before Offset_In_Meta is computed, because it sets
                        // Inside_Tag; if no index item contains Offset, Inside_Tag stays null and
                        // Offset_In_Meta is left at zero, as for idents and string ids.
                        if (GetLocation)
                        {
                            Meta_Reflexive.GetLocations(map);
                            if (Meta_Reflexive.Inside_Tag != null)
                                Meta_Reflexive.Offset_In_Meta = Meta_Reflexive.Offset - Meta_Reflexive.Inside_Tag.Offset;
                        }

                        // Entries with a non-positive or out-of-file pointer, an empty block, or
                        // 100000 or more chunks are dropped from the tree, so they are never
                        // flattened or rewritten.
                        if (Meta_Reflexive.Pointer > 0 && Meta_Reflexive.Pointer < map.IO.In.BaseStream.Length && Chunk_Count > 0 && Chunk_Count < 100000)
                        {

                            Container.Meta_Attributes.Add(Meta_Reflexive);
                            for (int i = 0; i < Chunk_Count; i++)
                            {
                                ReflexiveChunk Chunk = new ReflexiveChunk();
                                Chunk.Name = Meta_Reflexive.Name;
                                Chunk.Meta_Container_Type = MetaContainer.ContainerType.ReflexiveChunk;

                                Chunk.Size = Meta_Reflexive.Chunk_Size;

                                Chunk.Parent = Meta_Reflexive;

                                // Chunks are laid out back to back; with a chunk size of 16, chunk
                                // 2 starts 32 bytes past the pointer, and the memory offset moves
                                // by the same amount.
                                Chunk.Offset = Meta_Reflexive.Pointer + (i * Meta_Reflexive.Chunk_Size);

                                Chunk.Memory_Offset = Meta_Reflexive.Memory_Pointer + (uint)(i * Meta_Reflexive.Chunk_Size);
                                // Nested offsets are measured against the tag the block points
                                // into, not the tag that holds the reflexive entry.
                                Chunk.Inside_Tag = Meta_Reflexive.Points_To_Tag;

                                LoadAttributeStructure(map, Reflexive_Plugin.Values, Chunk, GetLocation, i);

                                Meta_Reflexive.Chunks.Add(Chunk);
                            }
                        }
                        break;
                    case mValue.ObjectAttributes.Ident:
                        mIdent Ident_Plugin = (mIdent)Plugin_Value;
                        Ident Meta_Ident = new Ident();

                        Meta_Ident.Parent = Container;
                        Meta_Ident.Name = Ident_Plugin.Name;
                        Meta_Ident.Offset_In_Parent = Ident_Plugin.Offset;
                        Meta_Ident.Offset = Container.Offset + Ident_Plugin.Offset;

                        if (GetLocation)
                        {
                            // Offset_In_Meta is left at zero when the container has no known tag,
                            // which happens for chunks whose pointer lies in no index item.
                            if(Container.Inside_Tag != null)
                                Meta_Ident.Offset_In_Meta = Meta_Ident.Offset - Container.Inside_Tag.Offset;
                        }
                        map.IO.In.BaseStream.Position = Meta_Ident.Offset;
                        Meta_Ident.Identifier = map.IO.In.ReadInt32();

                        // An ident that matches no tag keeps its raw Identifier but has the
                        // literal text "null" as class and name; relinking such an entry later
                        // finds no match and writes -1 unless a tag is really named "null".
                        int Index = map.GetTagIndexByIdent(Meta_Ident.Identifier);

                        if (Index == -1)
                        {
                            Meta_Ident.Tag_Class = "null";
                            Meta_Ident.Tag_Name = "null";
                        }
                        else
                        {
                            Meta_Ident.Tag_Class = map.Index_Items[Index].Class;
                            Meta_Ident.Tag_Name = map.Index_Items[Index].Name;
                        }

                        Container.Meta_Attributes.Add(Meta_Ident);
                        break;
                    case mValue.ObjectAttributes.StringID:
                        mStringID StringID_Plugin = (mStringID)Plugin_Value;
                        StringID Meta_StringID = new StringID();

                        Meta_StringID.Parent = Container;
                        Meta_StringID.Name = StringID_Plugin.Name;
                        Meta_StringID.Offset_In_Parent = StringID_Plugin.Offset;
                        Meta_StringID.Offset = Container.Offset + StringID_Plugin.Offset;

                        if (GetLocation)
                        {
                            if (Container.Inside_Tag != null)
                                Meta_StringID.Offset_In_Meta = Meta_StringID.Offset - Container.Inside_Tag.Offset;
                        }

                        map.IO.In.BaseStream.Position = Meta_StringID.Offset;
                        // Only the low 16 bits are read as the string index; the upper two bytes
                        // are not read.
                        Meta_StringID.String_Index = map.IO.In.ReadInt16();
                        // A negative or too-large index falls back to the name of entry 0; this
                        // itself throws if the map has no string entries.
                        try
                        {
                            Meta_StringID.String_Name = map.String_Entries[Meta_StringID.String_Index].Name;
                        }
                        catch
                        {
                            Meta_StringID.String_Name = map.String_Entries[0].Name;
                        }

                        Container.Meta_Attributes.Add(Meta_StringID);
                        break;
                }
            }
        }
        /// <summary>
        /// This overload differs from the public one only by appending " [chunkindex]" to the names
        /// of the attributes it creates; it calls the public overload for the next level down.
        /// </summary>
        private void LoadAttributeStructure(HaloMap map, List<mValue> ValueList, MetaContainer Container, bool GetLocation, int chunkindex)
        {
            if (map.IO == null)
                map.OpenIO();

            if (Container.Meta_Attributes == null)
                Container.Meta_Attributes = new List<MetaAttribute>();

            foreach (mValue Plugin_Value in ValueList) //Recursive algorithm to load meta
            {
                switch (Plugin_Value.Attributes)
                {
                    case mValue.ObjectAttributes.Reflexive:
                        mReflexive Reflexive_Plugin = (mReflexive)Plugin_Value;
                        Reflexive Meta_Reflexive = new Reflexive();

                        Meta_Reflexive.Name = Reflexive_Plugin.Name + " [" + chunkindex.ToString() + "]";
                        Meta_Reflexive.Offset_In_Parent = Reflexive_Plugin.Offset;
                        Meta_Reflexive.Chunk_Size = Reflexive_Plugin.Size;
                        Meta_Reflexive.Offset = Container.Offset + Reflexive_Plugin.Offset;

                        map.IO.In.BaseStream.Position = Meta_Reflexive.Offset;

                        int Chunk_Count = map.IO.In.ReadInt32();

                        if(Meta.Class != "sbsp")
                            Meta_Reflexive.Memory_Pointer = (uint)map.IO.In.ReadInt32();
                        else
                            Meta_Reflexive.Memory_Pointer = map.IO.In.ReadUInt32();

                        Meta_Reflexive.Pointer = (int)Meta_Reflexive.Memory_Pointer - Meta.Magic;

                        if (GetLocation)
                        {
                            Meta_Reflexive.GetLocations(map);
                            if (Meta_Reflexive.Inside_Tag != null)
                                Meta_Reflexive.Offset_In_Meta = Meta_Reflexive.Offset - Meta_Reflexive.Inside_Tag.Offset;
                        }

                        if (Meta_Reflexive.Pointer > 0 && Meta_Reflexive.Pointer < map.IO.In.BaseStream.Length && Chunk_Count > 0 && Chunk_Count < 100000)
                        {

                            Container.Meta_Attributes.Add(Meta_Reflexive);
                            for (int i = 0; i < Chunk_Count; i++)
                            {
                                ReflexiveChunk Chunk = new ReflexiveChunk();
                                Chunk.Name = Meta_Reflexive.Name;
                                Chunk.Meta_Container_Type = MetaContainer.ContainerType.ReflexiveChunk;

                                Chunk.Size = Meta_Reflexive.Chunk_Size;

                                Chunk.Parent = Meta_Reflexive;

                                Chunk.Offset = Meta_Reflexive.Pointer + (i * Meta_Reflexive.Chunk_Size);

                                Chunk.Memory_Offset = Meta_Reflexive.Memory_Pointer + (uint)(i * Meta_Reflexive.Chunk_Size);
                                Chunk.Inside_Tag = Meta_Reflexive.Points_To_Tag;

                                LoadAttributeStructure(map, Reflexive_Plugin.Values, Chunk, GetLocation);

                                Meta_Reflexive.Chunks.Add(Chunk);
                            }
                        }
                        break;
                    case mValue.ObjectAttributes.Ident:
                        mIdent Ident_Plugin = (mIdent)Plugin_Value;
                        Ident Meta_Ident = new Ident();

                        Meta_Ident.Parent = Container;
                        Meta_Ident.Name = Ident_Plugin.Name + " [" + chunkindex.ToString() + "]";
                        Meta_Ident.Offset_In_Parent = Ident_Plugin.Offset;
                        Meta_Ident.Offset = Container.Offset + Ident_Plugin.Offset;

                        if (GetLocation)
                        {
                            if (Container.Inside_Tag != null)
                                Meta_Ident.Offset_In_Meta = Meta_Ident.Offset - Container.Inside_Tag.Offset;
                        }
                        map.IO.In.BaseStream.Position = Meta_Ident.Offset;
                        Meta_Ident.Identifier = map.IO.In.ReadInt32();

                        int Index = map.GetTagIndexByIdent(Meta_Ident.Identifier);

                        if (Index == -1)
                        {
                            Meta_Ident.Tag_Class = "null";
                            Meta_Ident.Tag_Name = "null";
                        }
                        else
                        {
                            Meta_Ident.Tag_Class = map.Index_Items[Index].Class;
                            Meta_Ident.Tag_Name = map.Index_Items[Index].Name;
                        }

                        Container.Meta_Attributes.Add(Meta_Ident);
                        break;
                    case mValue.ObjectAttributes.StringID:
                        mStringID StringID_Plugin = (mStringID)Plugin_Value;
                        StringID Meta_StringID = new StringID();

                        Meta_StringID.Parent = Container;
                        Meta_StringID.Name = StringID_Plugin.Name + " [" + chunkindex.ToString() + "]";
                        Meta_StringID.Offset_In_Parent = StringID_Plugin.Offset;
                        Meta_StringID.Offset = Container.Offset + StringID_Plugin.Offset;

                        if (GetLocation)
                        {
                            if (Container.Inside_Tag != null)
                                Meta_StringID.Offset_In_Meta = Meta_StringID.Offset - Container.Inside_Tag.Offset;
                        }

                        map.IO.In.BaseStream.Position = Meta_StringID.Offset;
                        Meta_StringID.String_Index = map.IO.In.ReadInt16();
                        try
                        {
                            Meta_StringID.String_Name = map.String_Entries[Meta_StringID.String_Index].Name;
                        }
                        catch
                        {
                            Meta_StringID.String_Name = map.String_Entries[0].Name;
                        }

                        Container.Meta_Attributes.Add(Meta_StringID);
                        break;
                }
            }
        }
        /// <summary>
        /// Reflexives found at this level are appended to the end of the list, so the last
        /// ReflexiveCount entries are exactly this level's reflexives; their chunks are flattened
        /// after the loop, so parents are always listed before their children.
        /// </summary>
        private void RecursivelyAddMetaAttributesToList(List<MetaAttribute> Meta_Attributes)
        {
            int ReflexiveCount = 0;
            foreach (MetaAttribute Attribute in Meta_Attributes)
            {
                switch (Attribute.Attribute_Type)
                {
                    case MetaAttribute.AttributeType.Reflexive:
                        Reflexives.Add((Reflexive)Attribute);
                        ReflexiveCount++;
                        break;
                    case MetaAttribute.AttributeType.Ident:
                        Idents.Add((Ident)Attribute);
                        break;
                    case MetaAttribute.AttributeType.StringID:
                        StringIDs.Add((StringID)Attribute);
                        break;
                }
            }
            // This indexing relies on the foreach above being the only thing that has added to
            // Reflexives since this call started; the end is taken before the loop, since the
            // recursion appends the children's reflexives after this level's.
            int End = Reflexives.Count;
            for (int i = End - ReflexiveCount; i < End; i++)
            {
                for (int j = 0; j < Reflexives[i].Chunk_Count; j++)
                {
                    RecursivelyAddMetaAttributesToList(Reflexives[i].Chunks[j].Meta_Attributes);
                }
            }
        }

        /// <summary>
        /// Represents a MetaAttribute - the base for Reflexive, Ident and StringID attributes.
        /// </summary>
        public class MetaAttribute
        {
            /// <summary>
            /// The type of attribute
            /// </summary>
            public enum AttributeType
            {
                Reflexive,
                Ident,
                StringID
            }
            private string _name;
            private int _offset_in_parent;
            private int _offset_in_meta;
            private int _offset;
            private AttributeType _attribute_type;
            private MetaContainer _parent;

            /// <summary>
            /// The name of the MetaAttribute (as defined by the plugin)
            /// </summary>
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            /// <summary>
            /// This contains the Offset in the Parent object
            /// </summary>
            public int Offset_In_Parent
            {
                get { return _offset_in_parent; }
                set { _offset_in_parent = value; }
            }
            /// <summary>
            /// This contains the Offset in the tag's meta
            /// </summary>
            public int Offset_In_Meta
            {
                get { return _offset_in_meta; }
                set { _offset_in_meta = value; }
            }
            /// <summary>
            /// This is the total offset (indluding parent offset)
            /// </summary>
            public int Offset
            {
                get { return _offset; }
                set { _offset = value; }
            }
            /// <summary>
            /// The Attribute type of this entity
            /// </summary>
            public AttributeType Attribute_Type
            {
                get { return _attribute_type; }
                set { _attribute_type = value; }
            }
            /// <summary>
            /// The Container Parent that holds this entity
            /// </summary>
            public MetaContainer Parent
            {
                get { return _parent; }
                set { _parent = value; }
            }
            public MetaAttribute() { }
        }

        /// <summary>
        /// Represents a Reflexive Attribute
        /// </summary>
        public class Reflexive : MetaAttribute
        {
            private uint _memory_pointer;
            private Int32 _pointer;
            private Int32 _chunksize;
            private IndexItem _inside_tag;
            private IndexItem _points_to_tag;
            private List<ReflexiveChunk> _chunks;
            public Reflexive() { Attribute_Type = MetaAttribute.AttributeType.Reflexive; Chunks = new List<ReflexiveChunk>(); }
            /// <summary>
            /// The Pointer (in memory) to the offset in file
            /// </summary>
            public uint Memory_Pointer
            {
                get { return _memory_pointer; }
                set { _memory_pointer = value; }
            }
            /// <summary>
            /// The pointer to the offset in the file (will be the same as offset if not a reflexive to another tag, such as color_table or scenario structures
            /// (which points from Scnr to another tag))
            /// </summary>
            public Int32 Pointer
            {
                get { return _pointer; }
                set { _pointer = value; }
            }
            /// <summary>
            /// Count of the chunks in this reflexive
            /// </summary>
            public int Chunk_Count
            {
                // The count comes from the chunks actually loaded, not from the value read from
                // the file, so a reflexive that was skipped or emptied writes back a count of
                // zero.
                get { if (Chunks == null) return 0; else return Chunks.Count; }
            }
            /// <summary>
            /// This is the size of each reflexive chunk
            /// </summary>
            public int Chunk_Size
            {
                get { return _chunksize; }
                set { _chunksize = value; }
            }
            /// <summary>
            /// Represents the tag which the Reflexive itself is in
            /// </summary>
            public IndexItem Inside_Tag
            {
                get { return _inside_tag; }
                set { _inside_tag = value; }
            }
            /// <summary>
            /// This is used to find which tag the reflexive points to, if any
            /// </summary>
            public IndexItem Points_To_Tag
            {
                get { return _points_to_tag; }
                set { _points_to_tag = value; }
            }
            /// <summary>
            /// This is a list of chunks that make up this reflexive
            /// </summary>
            public List<ReflexiveChunk> Chunks
            {
                get { return _chunks; }
                set { _chunks = value; }
            }

            /// <summary>
            /// Scans the index for the tags that contain this reflexive's entry and its target; it
            /// stops early only once both are found, so if a range overlaps, the match kept is the
            /// first one or, without an early stop, the last.
            /// </summary>
            public void GetLocations(HaloMap map)
            {
                foreach (IndexItem Item in map.Index_Items)
                {
                    //Get offsets (inside of the Tag or points to)
                    if (Offset >= Item.Offset && Offset < Item.Offset + Item.Size)
                        Inside_Tag = Item;

                    if (Pointer >= Item.Offset && Pointer < Item.Offset + Item.Size)
                        Points_To_Tag = Item;

                    if (Points_To_Tag != null && Inside_Tag != null)
                        break;
                }
            }
        }

        /// <summary>
        /// Represents an Ident Attribute
        /// </summary>
        public class Ident : MetaAttribute
        {
            private string _tag_class;
            private string _tag_name;
            private int _identifier;
            public Ident() { Attribute_Type = MetaAttribute.AttributeType.Ident; }
            /// <summary>
            /// The class that the Ident points to
            /// </summary>
            public string Tag_Class
            {
                get { return _tag_class; }
                set { _tag_class = value; }
            }
            /// <summary>
            /// The name that the Ident points to
            /// </summary>
            public string Tag_Name
            {
                get { return _tag_name; }
                set { _tag_name = value; }
            }
            /// <summary>
            /// The identifier number (index number)
            /// </summary>
            public int Identifier
            {
                get { return _identifier; }
                set { _identifier = value; }
            }

            /// <summary>
            /// Relinks by exact class and name; the first match wins, and -1 is stored when nothing
            /// matches.
            /// </summary>
            public void RelinkIdentifier(HaloMap Map)
            {
                foreach (IndexItem Item in Map.Index_Items)
                {
                    if (Item.Class == Tag_Class && Item.Name == Tag_Name)
                    {
                        Identifier = Item.Ident;
                        return;
                    }
                }
                Identifier = -1;
            }

            public void RelinkIdentifier(List<IndexItem> IndexItems)
            {
                foreach (IndexItem Item in IndexItems)
                {
                    if (Item.Class == Tag_Class && Item.Name == Tag_Name)
                    {
                        Identifier = Item.Ident;
                        return;
                    }
                }
                Identifier = -1;
            }
        }

        /// <summary>
        /// Represents a string ID Attribute
        /// </summary>
        public class StringID : MetaAttribute
        {
            private short _stringindex;
            private string _string_name;
            public StringID() { Attribute_Type = MetaAttribute.AttributeType.StringID; }
            /// <summary>
            /// This is the string index that the string id represents
            /// </summary>
            public short String_Index
            {
                get { return _stringindex; }
                set { _stringindex = value; }
            }
            /// <summary>
            /// This is the string (shortname) that the string id represents
            /// </summary>
            public string String_Name
            {
                get { return _string_name; }
                set { _string_name = value; }
            }

            /// <summary>
            /// Relinks by the first string entry with an equal name; when none matches, the index
            /// falls back to 0.
            /// </summary>
            public void RelinkStringIndex(HaloMap Map)
            {
                for(int i = 0; i < Map.String_Entries.Count; i++)
                {
                    if (Map.String_Entries[i].Name == this.String_Name)
                    {
                        this.String_Index = (short)i;
                        return;
                    }
                }
                String_Index = 0;
            }
        }

        /// <summary>
        /// Represents a MetaContainer, this is used as the base for the Header and each reflexive Chunk
        /// </summary>
        public class MetaContainer
        {
            public enum ContainerType
            {
                MetaHeader,
                ReflexiveChunk
            }
            /// <summary>
            /// The Type of container which we are.
            /// </summary>
            private ContainerType _meta_container_type;
            private int _offset;
            private uint _memory_offset;
            private int _size;

            /// <summary>
            /// This is used to find which tag the container is inside of, if any
            /// </summary>
            private IndexItem _inside_tag;

            /// <summary>
            /// Used to store a list of Attributes held in this container
            /// </summary>
            private List<MetaAttribute> _meta_attributes;
            /// <summary>
            /// Container data
            /// </summary>
            private byte[] _container_data;

            /// <summary>
            /// The Container Type
            /// </summary>
            public ContainerType Meta_Container_Type
            {
                get { return _meta_container_type; }
                set { _meta_container_type = value; }
            }
            /// <summary>
            /// The total offset of this container
            /// </summary>
            public int Offset
            {
                get { return _offset; }
                set { _offset = value; }
            }
            /// <summary>
            /// The location of the container in memory
            /// </summary>
            public uint Memory_Offset
            {
                get { return _memory_offset; }
                set { _memory_offset = value; }
            }
            /// <summary>
            /// The Size of the container
            /// </summary>
            public int Size
            {
                get { return _size; }
                set { _size = value; }
            }
            /// <summary>
            /// This is used to find which tag the container is inside of, if any
            /// </summary>
            public IndexItem Inside_Tag
            {
                get { return _inside_tag; }
                set { _inside_tag = value; }
            }
            /// <summary>
            /// The meta attributes (Ident, String_ID, and/or Reflexive) and/or sub-attribtes that are held or pointed to by this container. 
            /// </summary>
            public List<MetaAttribute> Meta_Attributes
            {
                get { return _meta_attributes; }
                set { _meta_attributes = value; }
            }
            /// <summary>
            /// Holds the data of the container
            /// </summary>
            public byte[] Container_Data
            {
                get { return _container_data; }
                set { _container_data = value; }
            }
            /// <summary>
            /// This closes the map IO after reading, so a later call must reopen it; Size bytes are
            /// read starting at Offset.
            /// </summary>
            public void LoadContainerData(HaloMap Map)
            {
                if (Map.IO == null)
                    Map.OpenIO();
                Map.IO.In.BaseStream.Position = this.Offset;
                Container_Data = Map.IO.In.ReadBytes(this.Size);
                Map.CloseIO();
            }

            /// <summary>
            /// Container_Data must already be loaded and must cover every Offset_In_Parent plus the
            /// bytes written there, since a MemoryStream built over an array cannot grow.
            /// </summary>
            public void RewriteContainerData()
            {
                System.IO.MemoryStream Data_Stream = new System.IO.MemoryStream(Container_Data);
                EndianIO Writer = new EndianIO(Data_Stream, EndianType.LittleEndian);
                Writer.Open();
                foreach(MetaAttribute Attribute in Meta_Attributes)
                {
                    switch(Attribute.Attribute_Type)
                    {
                        case MetaAttribute.AttributeType.Reflexive:
                            Reflexive Reflex = (Reflexive)Attribute;
                            // Positions are relative to this container's own data, so
                            // Offset_In_Parent is used rather than the file Offset.
                            Writer.Out.BaseStream.Position = Reflex.Offset_In_Parent;
                            Writer.Out.Write(Reflex.Chunk_Count);
                            Writer.Out.Write(Reflex.Memory_Pointer);
                            break;
                        case MetaAttribute.AttributeType.Ident:
                            Ident Id = (Ident)Attribute;
                            Writer.Out.BaseStream.Position = Id.Offset_In_Parent;
                            Writer.Out.Write(Id.Identifier);
                            break;
                        case MetaAttribute.AttributeType.StringID:
                            StringID Sid = (StringID)Attribute;
                            Writer.Out.BaseStream.Position = Sid.Offset_In_Parent;
                            // A string id is written as a 16-bit index, then a zero byte, then the
                            // name's length as a byte, which is 4 bytes in all.
                            Writer.Out.Write(Sid.String_Index);
                            Writer.Out.Write((byte)0);
                            Writer.Out.Write((byte)Sid.String_Name.Length);
                            break;
                    }
                }
                // ToArray copies the bytes back out before the writer and stream are closed.
                Container_Data = Data_Stream.ToArray();
                Writer.Close();
                Data_Stream.Close();
            }
        }

        /// <summary>
        /// Represents a ReflexiveChunk which is part of a Reflexive (see Reflexive for more info)
        /// </summary>
        public class ReflexiveChunk : MetaContainer
        {
            private Reflexive _parent;
            private string _name;
            public ReflexiveChunk() { Meta_Container_Type = ContainerType.ReflexiveChunk; Meta_Attributes = new List<MetaAttribute>(); }
            /// <summary>
            /// This is the parent reflexive holding which holds the chunk
            /// </summary>
            public Reflexive Parent
            {
                get { return _parent; }
                set { _parent = value; }
            }
            /// <summary>
            /// The displayable name of this chunk
            /// </summary>
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
        }

        /// <summary>
        /// Represetns the MetaHeader (see Meta Container for more info)
        /// </summary>
        public class MetaHeader : MetaContainer
        {
            public MetaHeader() { Meta_Container_Type = ContainerType.MetaHeader; Meta_Attributes = new List<MetaAttribute>(); }
        }
    }
}
