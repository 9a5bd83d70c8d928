/*
 * Reads a map file into memory as header fields, a tag class table, a tag index, tag names and a
 * string table. Each table is a nested class whose constructor takes the HaloMap, calls OpenIO,
 * reads at offsets taken from tables already loaded, and calls CloseIO, so ReloadMap must build
 * them in sequence. IndexHeader stores Primary_Magic and Secondary_Magic on the map; these are
 * subtracted from stored memory addresses to get file offsets. SpecialIndexItems then overwrites
 * offset, size and magic on the index items its entries name. The lookup and tree methods
 * afterwards read only the in-memory lists.
 */
using System;
using System.Collections.Generic;
using Eclipse_Developer.IO;
using Eclipse_Developer.Helpers;
using Eclipse_Developer.Map.Raw;
using System.Windows.Forms;

namespace Eclipse_Developer.Map
{
    /// <summary>
    /// This is the main map class for all haloMap objects and functions
    /// </summary>
    public class HaloMap
    {

        // ----------------------------- MAP CLASS # 1 ----------------------------- \\
        #region Halo Map Class

        //Variables
        private string _filename;
        /// <summary>
        /// The single open reader for the map. OpenIO closes it before opening another and CloseIO
        /// sets it to null, so the table constructors never share an open stream.
        /// </summary>
        private EndianIO _io;
        /// <summary>
        /// Set by IndexHeader and subtracted from pointers stored in the index header to turn them
        /// into file offsets.
        /// </summary>
        private int _primarymagic;
        /// <summary>
        /// Set by IndexHeader and subtracted from each tag's memory offset to get its file offset,
        /// except for the items SpecialIndexItems rewrites.
        /// </summary>
        private int _secondarymagic;
        private MapHeader _mapheader;
        private IndexHeader _indexheader;
        private FileNameEntries _filenametable;
        private IndexClasses _indexclasses;
        private IndexItems _indexitems;
        private SpecialIndexItems _specialindexitems;
        private StringEntries _stringentries;
        private TagHierarchy _taghierarchy;
        #endregion
        #region Variable Getters/Setters

        public string FileName
        {
            get { return _filename; }
            set { _filename = value; }
        }
        public EndianIO IO
        {
            get { return _io; }
            set { _io = value; }
        }
        public int Primary_Magic
        {
            get { return _primarymagic; }
            set { _primarymagic = value; }
        }
        public int Secondary_Magic
        {
            get { return _secondarymagic; }
            set { _secondarymagic = value; }
        }
        public MapHeader Map_Header
        {
            get { return _mapheader; }
            set { _mapheader = value; }
        }
        public IndexHeader Index_Header
        {
            get { return _indexheader; }
            set { _indexheader = value; }
        }
        public FileNameEntries File_Name_Table
        {
            get { return _filenametable; }
            set { _filenametable = value; }
        }
        public IndexClasses Index_Classes
        {
            get { return _indexclasses; }
            set { _indexclasses = value; }
        }
        public IndexItems Index_Items
        {
            get { return _indexitems; }
            set { _indexitems = value; }
        }
        public SpecialIndexItems Special_Index_Items
        {
            get { return _specialindexitems; }
            set { _specialindexitems = value; }
        }
        public StringEntries String_Entries
        {
            get { return _stringentries; }
            set { _stringentries = value; }
        }
        public TagHierarchy Tag_Hierarchy
        {
            get { return _taghierarchy; }
            set { _taghierarchy = value; }
        }

        #endregion
        #region Main Map Functions

        /// <summary>
        /// Inits the map as a filename
        /// </summary>
        /// <param name="filename"></param>
        public HaloMap(string filename)
        {
            // The map is parsed at once, so a missing or malformed file makes the constructor
            // itself throw.
            FileName = filename;
            ReloadMap();
        }
        /// <summary>
        /// Opens FileName for little-endian reads; any stream already open is closed first, so a
        /// second call replaces it instead of adding one.
        /// </summary>
        public void OpenIO()
        {
            CloseIO();
            this.IO = new EndianIO(FileName, EndianType.LittleEndian);
            IO.Open();
        }
        public void OpenIO(RawChunk.RawLocation location)
        {
            // Settings are loaded before the switch because the MainMenu, Shared and
            // SinglePlayerShared cases take their file paths from them.
            EclipseDeveloper.Settings.AppSettings.LoadSettings();
            CloseIO();
            switch (location)
            {
                case (RawChunk.RawLocation.Internal):
                    {
                        // The parameterless OpenIO already opens the map's own file, so this case
                        // returns rather than reaching the second Open below.
                        OpenIO();
                        return;
                    }
                case (RawChunk.RawLocation.MainMenu):
                    {
                        this.IO = new EndianIO(EclipseDeveloper.Settings.AppSettings.Settings.Mainmenu_Map, EndianType.LittleEndian);
                        break;
                    }
                case (RawChunk.RawLocation.Shared):
                    {
                        this.IO = new EndianIO(EclipseDeveloper.Settings.AppSettings.Settings.Shared_Map, EndianType.LittleEndian);
                        break;
                    }
                case (RawChunk.RawLocation.SinglePlayerShared):
                    {
                        this.IO = new EndianIO(EclipseDeveloper.Settings.AppSettings.Settings.SinglePlayerShared_Map, EndianType.LittleEndian);
                        break;
                    }
            }
            IO.Open();
        }
        public void CloseIO()
        {
            // Every exception is swallowed, including the one raised when IO is already null, so
            // callers may close unconditionally. IO becomes null only when Close succeeds.
            try
            {
                IO.Close();
                IO = null;
            }
            catch { }
        }
        /// <summary>
        /// Rebuilds every table from FileName. If one throws, the properties before it already hold
        /// new data, while the failing one and those after it keep their previous values.
        /// </summary>
        public void ReloadMap()
        {
            // The order matters. Each part reads what earlier parts stored: the index header needs
            // the map header, tag names need Tag_Count, tags need names and the secondary magic,
            // and the special items rewrite entries in Index_Items. A part that throws leaves its
            // stream open, so it is closed here before the exception goes on.
            try
            {
                Map_Header = new MapHeader(this);
                Index_Header = new IndexHeader(this);
                File_Name_Table = new FileNameEntries(this);
                Index_Classes = new IndexClasses(this);
                Index_Items = new IndexItems(this);
                Special_Index_Items = new SpecialIndexItems(this);
                String_Entries = new StringEntries(this);
                Tag_Hierarchy = new TagHierarchy(this);
            }
            catch
            {
                CloseIO();
                throw;
            }
        }
        /// <summary>
        /// Groups tags by class: one node per entry of Index_Classes that has at least one matching
        /// item, with a child per item carrying its Name as text and its Ident in Tag. Every item
        /// is scanned once per class, so work grows with classes times tags.
        /// </summary>
        public TreeNode[] BuildTagsIntoTreeNodes()
        {
            List<TreeNode> returnItems = new List<TreeNode>();
            foreach (IndexClass i in Index_Classes)
            {
                TreeNode node = new TreeNode(i.Base_Class);
                foreach (IndexItem item in Index_Items)
                {
                    // Class codes compare by exact string equality; an item whose Class matches no
                    // Base_Class appears under no node.
                    if (item.Class == i.Base_Class)
                    {
                        TreeNode t = new TreeNode(item.Name);
                        t.Tag = item.Ident;
                        node.Nodes.Add(t);
                    }
                }
                if (node.Nodes.Count > 0)
                    returnItems.Add(node);
            }
            return returnItems.ToArray();
        }
        /// <summary>
        /// Uses the same grouping, limited to classes listed in filterClasses. Nodes follow
        /// Index_Classes order, not the filter's order, and List.Contains matches class codes with
        /// exact, case-sensitive equality.
        /// </summary>
        public TreeNode[] BuildTagsIntoTreeNodes(List<string> filterClasses)
        {
            List<TreeNode> returnItems = new List<TreeNode>();
            foreach (IndexClass i in Index_Classes)
                if (filterClasses.Contains(i.Base_Class))
                {
                    TreeNode node = new TreeNode(i.Base_Class);
                    foreach (IndexItem item in Index_Items)
                    {
                        if (item.Class == i.Base_Class)
                        {
                            TreeNode t = new TreeNode(item.Name);
                            t.Tag = item.Ident;
                            node.Nodes.Add(t);
                        }

                    }
                    if (node.Nodes.Count > 0)
                        returnItems.Add(node);
                }
            return returnItems.ToArray();
        }
        /// <summary>
        /// Returns names in index order, or an empty array when no item has that class; the class
        /// comparison is exact and case-sensitive.
        /// </summary>
        public string[] GetItemsForTagClass(string tagClass)
        {
            List<string> ReturnItems = new List<string>();
            foreach (IndexItem item in Index_Items)
            {
                if (item.Class == tagClass)
                {
                    ReturnItems.Add(item.Name);
                }
            }
            return ReturnItems.ToArray();
        }
        /// <summary>
        /// Linear search over the first Tag_Count items, returning the position of the first
        /// matching Ident or -1. Index_Items holds exactly Tag_Count entries, because IndexItems
        /// adds one per tag.
        /// </summary>
        public int GetTagIndexByIdent(int ident)
        {
            int index = -1;
            for (int i = 0; i < Index_Header.Tag_Count; i++)
            {
                if (Index_Items[i].Ident == ident)
                {
                    index = i;
                    break;
                }

            }
            return index;
        }
        /// <summary>
        /// Both class code and name must match exactly, so a name differing only in letter case
        /// gives -1.
        /// </summary>
        public int GetTagIndexByName(string tagClass, string tagName)
        {
            int index = -1;
            for (int i = 0; i < Index_Header.Tag_Count; i++)
            {
                if (Index_Items[i].Class == tagClass && Index_Items[i].Name == tagName)
                {
                    index = i;
                    break;
                }

            }
            return index;
        }
        /// <summary>
        /// Throws when offset or length is negative or when the span runs past the end of the open
        /// stream; the sum is taken in long so large int inputs cannot wrap. With a 120-byte file,
        /// offset 100 and length 50 give 150 &gt; 120 and throw, while offset 120 with length 0
        /// passes.
        /// </summary>
        private static void CheckRange(HaloMap map, long offset, long length)
        {
            if (offset < 0 || length < 0 || offset + length > map.IO.In.BaseStream.Length)
                throw new Exception("The map contains a table that lies outside of the file and therefore the map was not loaded.");
        }
        #endregion

        // ----------------------------- MAP CLASS # 2 ----------------------------- \\
        #region Map Header Class
        /// <summary>
        /// A class that holds information from a loaded maps header to be processed later on
        /// </summary>
        public class MapHeader
        {
            //Constants
            public const string Header_String = "daeh";
            /// <summary>
            /// The four bytes after the signature must read as this value or the load stops.
            /// </summary>
            public const int MapVersion = 0x8;

            //Variables
            private int _decompiledsize;
            private int _indexoffset;
            private int _indexheadersize;
            private int _metasize;
            private int _combinedsize;
            private string _builddate;
            private MapSizeType _mapsizetype;
            private int _crazyoffset;
            private int _crazysize;
            private int _string128tableoffset;
            private int _stringitemcount;
            private int _stringtablesize;
            private int _stringindexoffset;
            private int _stringtableoffset;
            private string _internalmapname;
            private string _mapscenario;
            private int _filenamescount;
            private int _filenamesoffset;
            private int _filenamessize;
            private int _filenamesindexoffset;
            private int _mapsignature;

            #region Variable Getters/Setters

            public int Decompiled_Size
            {
                get { return _decompiledsize; }
                set { _decompiledsize = value; }
            }
            public int Index_Offset
            {
                get { return _indexoffset; }
                set { _indexoffset = value; }
            }
            public int Index_Header_Size
            {
                get { return _indexheadersize; }
                set { _indexheadersize = value; }
            }
            public int Meta_Size
            {
                get { return _metasize; }
                set { _metasize = value; }
            }
            public int Combined_Size
            {
                get { return _combinedsize; }
                set { _combinedsize = value; }
            }
            public string Build_Date
            {
                get { return _builddate; }
                set { _builddate = value; }
            }
            public MapSizeType Map_Size_Type
            {
                get { return _mapsizetype; }
                set { _mapsizetype = value; }
            }
            public int Crazy_Offset
            {
                get { return _crazyoffset; }
                set { _crazyoffset = value; }
            }
            public int Crazy_Size
            {
                get { return _crazysize; }
                set { _crazysize = value; }
            }
            public int String_128_Table_Offset
            {
                get { return _string128tableoffset; }
                set { _string128tableoffset = value; }
            }
            public int String_Items_Count
            {
                get { return _stringitemcount; }
                set { _stringitemcount = value; }
            }
            public int String_Table_Size
            {
                get { return _stringtablesize; }
                set { _stringtablesize = value; }
            }
            public int String_Index_Offset
            {
                get { return _stringindexoffset; }
                set { _stringindexoffset = value; }
            }
            public int String_Table_Offset
            {
                get { return _stringtableoffset; }
                set { _stringtableoffset = value; }
            }
            public string Internal_Map_Name
            {
                get { return _internalmapname; }
                set { _internalmapname = value; }
            }
            public string Map_Scenario
            {
                get { return _mapscenario; }
                set { _mapscenario = value; }
            }
            public int File_Names_Count
            {
                get { return _filenamescount; }
                set { _filenamescount = value; }
            }
            public int File_Names_Offset
            {
                get { return _filenamesoffset; }
                set { _filenamesoffset = value; }
            }
            public int File_Names_Size
            {
                get { return _filenamessize; }
                set { _filenamessize = value; }
            }
            public int File_Names_Index_Offset
            {
                get { return _filenamesindexoffset; }
                set { _filenamesindexoffset = value; }
            }
            public int Map_Signature
            {
                get { return _mapsignature; }
                set { _mapsignature = value; }
            }

            #endregion
            /// <summary>
            /// Processes the map and fills in variables
            /// </summary>
            /// <param name="map">The map class to process from</param>
            public MapHeader(HaloMap map)
            {
                map.OpenIO();
                // The signature is compared as the four bytes read, with no StrReverse, unlike the
                // class codes in the index.
                if (map.IO.In.ReadAsciiString(0x4) != Header_String)
                    throw new Exception("The header signature was invalid and therefore the map was not loaded.");
                if (map.IO.In.ReadInt32() != MapVersion)
                    throw new Exception("The header showed a different map version, therefore the map is not a valid Halo 2 Map.");
                Decompiled_Size = map.IO.In.ReadInt32();
                map.IO.In.BaseStream.Position += 0x4; //Seems to be a second total file size without the index or headers
                Index_Offset = map.IO.In.ReadInt32();
                Index_Header_Size = map.IO.In.ReadInt32();
                Meta_Size = map.IO.In.ReadInt32();
                Combined_Size = map.IO.In.ReadInt32();
                map.IO.In.BaseStream.Position = 0x120;
                Build_Date = map.IO.In.ReadAsciiString(32);
                // The raw int is cast without a check, so a value outside 0 to 4 is kept as an
                // unnamed MapSizeType rather than rejected.
                Map_Size_Type = (MapSizeType)map.IO.In.ReadInt32();
                map.IO.In.BaseStream.Position = 0x158;
                // The seven ints from here are read back to back, so Crazy_Offset through
                // String_Table_Offset sit at 0x158, 0x15C and so on up to 0x170.
                Crazy_Offset = map.IO.In.ReadInt32();
                Crazy_Size = map.IO.In.ReadInt32();
                String_128_Table_Offset = map.IO.In.ReadInt32();
                String_Items_Count = map.IO.In.ReadInt32();
                String_Table_Size = map.IO.In.ReadInt32();
                String_Index_Offset = map.IO.In.ReadInt32();
                String_Table_Offset = map.IO.In.ReadInt32();
                map.IO.In.BaseStream.Position = 0x198;
                Internal_Map_Name = map.IO.In.ReadAsciiString(32);
                // Four bytes after each name string are skipped, so every position from here on
                // depends on ReadAsciiString consuming exactly the length it is given.
                map.IO.In.BaseStream.Position += 0x4;
                Map_Scenario = map.IO.In.ReadAsciiString(256);
                map.IO.In.BaseStream.Position += 0x4;
                // This count is stored, but FileNameEntries sizes the name table by
                // Index_Header.Tag_Count instead.
                File_Names_Count = map.IO.In.ReadInt32();
                File_Names_Offset = map.IO.In.ReadInt32();
                File_Names_Size = map.IO.In.ReadInt32();
                File_Names_Index_Offset = map.IO.In.ReadInt32();
                // Read last and stored as read; nothing in this class compares it with the file's
                // contents.
                Map_Signature = map.IO.In.ReadInt32();
                map.CloseIO();
            }

            /// <summary>
            /// Basic Enum for the size of the map
            /// </summary>
            public enum MapSizeType
            {
                Single_Player = 0,
                Multiplayer = 1,
                Mainmenu = 2,
                Shared = 3,
                Single_Player_Shared = 4

            }
        }
        #endregion 
        #region Index Header Class
        /// <summary>
        /// A class that holds information from a index header
        /// </summary>
        public class IndexHeader
        {
            //Constant
            public const string TagsString = "sgat";

            //Variables
            private int _indexmagic;
            private int _classcount;
            private int _indexitemsoffset;
            private int _scnrident;
            private int _matgident;
            private int _tagcount;
            #region Variable Getters/Setters

            public int Index_Magic
            {
                get { return _indexmagic; }
                set { _indexmagic = value; }
            }
            public int Class_Count
            {
                get { return _classcount; }
                set { _classcount = value; }
            }
            public int Index_Items_Offset
            {
                get { return _indexitemsoffset; }
                set { _indexitemsoffset = value; }
            }
            public int Scnr_Ident
            {
                get { return _scnrident; }
                set { _scnrident = value; }
            }
            public int Matg_Ident
            {
                get { return _matgident; }
                set { _matgident = value; }
            }
            public int Tag_Count
            {
                get { return _tagcount; }
                set { _tagcount = value; }
            }

            #endregion
            /// <summary>
            /// Processes the index header and calculates the map magics
            /// </summary>
            public IndexHeader(HaloMap map)
            {
                // Reads the index header field by field from Index_Offset: magic, class count,
                // items pointer, two idents, one discarded int, tag count, then the tags
                // signature.
                map.OpenIO();
                map.IO.In.BaseStream.Position = map.Map_Header.Index_Offset;
                //Index Header
                Index_Magic = map.IO.In.ReadInt32();
                // The class table starts at Index_Offset + 0x20, so Primary_Magic is the stored
                // first value minus that file position. With Index_Offset 0x1000 and Index_Magic
                // 0x5020, Primary_Magic is 0x4000, and an items pointer of 0x5200 becomes
                // Index_Items_Offset 0x1200.
                map.Primary_Magic = Index_Magic - (map.Map_Header.Index_Offset + 0x20);
                Class_Count = map.IO.In.ReadInt32();
                Index_Items_Offset = map.IO.In.ReadInt32() - map.Primary_Magic;
                Scnr_Ident = map.IO.In.ReadInt32();
                Matg_Ident = map.IO.In.ReadInt32();
                // Read only to move past these four bytes to Tag_Count.
                map.IO.In.ReadInt32();
                // Tag_Count sizes the tag table, the name index and every lookup loop over
                // Index_Items.
                Tag_Count = map.IO.In.ReadInt32();
                //Secondary Magic and position goes to index
                if (map.IO.In.ReadAsciiString(0x4) != TagsString)
                    throw new Exception("The index(tags) signature was invalid and therefore the map was not loaded.");
                // Class entries are 12 bytes (three four-character codes) and tag entries are 16
                // bytes (class, ident, memory offset, size). The products are taken in long so
                // huge counts cannot wrap, and negative counts fail as negative lengths.
                CheckRange(map, (long)map.Map_Header.Index_Offset + 0x20, (long)Class_Count * 12);
                CheckRange(map, Index_Items_Offset, (long)Tag_Count * 16);
                // Two independent estimates must agree. calc1 is Combined_Size - Meta_Size -
                // Index_Header_Size, added to Primary_Magic. calc2 is the first tag's memory
                // offset, read at entry +8, minus the file position just after the index. With
                // Primary_Magic 0x4000, Combined 0x9000, Meta 0x6000, header size 0x1000 and
                // Index_Offset 0x1000, Secondary_Magic is 0x6000, so the first tag's memory offset
                // must be 0x8000.
                int secondarymagiccalc1 = (map.Map_Header.Combined_Size - map.Map_Header.Meta_Size) - map.Map_Header.Index_Header_Size;
                map.IO.In.BaseStream.Position = Index_Items_Offset + 8;
                int secondarymagiccalc2 = map.IO.In.ReadInt32() - (map.Map_Header.Index_Offset + map.Map_Header.Index_Header_Size);
                map.Secondary_Magic = map.Primary_Magic + secondarymagiccalc1;
                if (map.Secondary_Magic != secondarymagiccalc2)
                    throw new Exception("The secondary map magic cannot be calculated correctly, either method1, method2 failed to work, or both. This error was put here so users don't break their map not knowing, or for development reasons so errors may be traced easier.");
                map.CloseIO();
            }
        }
        #endregion
        #region Index Class
        /// <summary>
        /// A Class to keep track of indexclasses
        /// </summary>
        public class IndexClass
        {
            //Variables
            private string _baseclass;
            private string _parentclass;
            private string _grandparentclass;
            #region Variable Getters/Setters

            public string Base_Class
            {
                get { return _baseclass; }
                set { _baseclass = value; }
            }
            public string Parent_Class
            {
                get { return _parentclass; }
                set { _parentclass = value; }
            }
            public string Grand_Parent_Class
            {
                get { return _grandparentclass; }
                set { _grandparentclass = value; }
            }

            #endregion
        }
        /// <summary>
        /// A list of IndexClass set
        /// </summary>
        public class IndexClasses : List<HaloMap.IndexClass>
        {
            /// <summary>
            /// Compiles the indexclasses in a map
            /// </summary>
            /// <param name="map"></param>
            public IndexClasses(HaloMap map)
            {
                // Reads Class_Count 12-byte entries from just after the index header. Each code
                // goes through StrReverse, as IndexItems does for tag classes, so Base_Class and
                // IndexItem.Class compare in the same form.
                map.OpenIO();
                map.IO.In.BaseStream.Position = map.Map_Header.Index_Offset + 0x20;
                for (int i = 0; i < map.Index_Header.Class_Count; i++)
                {
                    IndexClass c = new IndexClass();
                    c.Base_Class = ExtraFunctions.StrReverse(map.IO.In.ReadAsciiString(0x4));
                    c.Parent_Class = ExtraFunctions.StrReverse(map.IO.In.ReadAsciiString(0x4));
                    c.Grand_Parent_Class = ExtraFunctions.StrReverse(map.IO.In.ReadAsciiString(0x4));
                    Add(c);
                }
                map.CloseIO();
            }
        } 
        #endregion
        #region Index Item
        /// <summary>
        /// A class to keep track of indexitems in map
        /// </summary>
        public class IndexItem
        {
            //Variables
            private string _class;
            private int _ident;
            /// <summary>
            /// Kept as read from the tag entry; Offset is derived from it using Secondary_Magic.
            /// </summary>
            private uint _memoryoffset;
            /// <summary>
            /// Byte count as read from the tag entry; SpecialIndexItems can replace it with a chunk
            /// size.
            /// </summary>
            private int _size;
            private HaloMap _map;
            /// <summary>
            /// File position of the tag data; SpecialIndexItems may replace it with a chunk offset
            /// that is not derived from Memory_Offset.
            /// </summary>
            private int _offset;
            private string _name;
            private RawContainer _rawcontainer;

            /// <summary>
            /// Starts as Secondary_Magic; SpecialIndexItems replaces it with the chunk's own magic
            /// for the tags it rewrites.
            /// </summary>
            public int Magic; //Used for final size calculations
            #region Variable Getters/Setters

            /// <summary>
            /// Contains the class of tag
            /// </summary>
            public string Class
            {
                get { return _class; }
                set { _class = value; }
            }
            /// <summary>
            /// Contains the ident of the tag
            /// </summary>
            public int Ident
            {
                get { return _ident; }
                set { _ident = value; }
            }
            /// <summary>
            /// Contains the memory offset of the tag
            /// </summary>
            public uint Memory_Offset
            {
                get { return _memoryoffset; }
                set { _memoryoffset = value; }
            }
            /// <summary>
            /// Contains the size of the tag
            /// </summary>
            public int Size
            {
                get { return _size; }
                set { _size = value; }
            }
            /// <summary>
            /// Contains the parent map to the tag
            /// </summary>
            public HaloMap Map
            {
                get { return _map; }
                set { _map = value; }
            }
            /// <summary>
            /// Contains the file offset of the tag
            /// </summary>
            public int Offset
            {
                get { return _offset; }
                set { _offset = value; }
            }
            /// <summary>
            /// Contains the name of the tag
            /// </summary>
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            /// <summary>
            /// Contains all single raw chunks from the tag
            /// </summary>
            public RawContainer Raw_Container
            {
                get { return _rawcontainer; }
                set { _rawcontainer = value; }
            }

            #endregion

            /// <summary>
            /// Uses Raw Class, gets all raw chunks from tag
            /// </summary>
            public void LoadRaw()
            {
                // Raw_Container stays null until this runs, and ReloadMap does not call it.
                Raw_Container = RawFunctions.GetRawContainer(this);
            }
        }
        /// <summary>
        /// A list of IndexItem objects, which compiles IndexItems of the map
        /// </summary>
        public class IndexItems : List<HaloMap.IndexItem>
        {
            /// <summary>
            /// Compiles the indexitems into a list
            /// </summary>
            /// <param name="map"></param>
            public IndexItems(HaloMap map)
            {
                // Reads Tag_Count 16-byte entries from Index_Items_Offset. Names come from
                // File_Name_Table by the same position, so the name table must already hold at
                // least Tag_Count entries in index order.
                map.OpenIO();
                map.IO.In.BaseStream.Position = map.Index_Header.Index_Items_Offset;
                for (int i = 0; i < map.Index_Header.Tag_Count; i++)
                {
                    IndexItem m = new IndexItem();
                    m.Class = ExtraFunctions.StrReverse(map.IO.In.ReadAsciiString(0x4));
                    // Ident is read with an explicit little-endian override; the other fields use
                    // the stream's own order, which OpenIO sets to little-endian.
                    m.Ident = map.IO.In.ReadInt32(EndianType.LittleEndian);
                    m.Memory_Offset = (uint)map.IO.In.ReadInt32();
                    m.Size = map.IO.In.ReadInt32();
                    // For example, memory offset 0x8000 with Secondary_Magic 0x6000 gives file
                    // offset 0x2000.
                    m.Offset = (int)m.Memory_Offset - map.Secondary_Magic;
                    m.Name = map.File_Name_Table[i].Name;
                    m.Map = map;
                    m.Magic = map.Secondary_Magic;
                    Add(m);
                }
                map.CloseIO();
            }
        }
        #endregion
        #region File Name Entry Class
        /// <summary>
        /// A class to keep track of all file names
        /// </summary>
        public class FileNameEntry
        {
            //Variables
            private string _name;
            /// <summary>
            /// File position of this entry's 4-byte slot in the name index.
            /// </summary>
            private int _fileindexoffset;
            private int _offset;
            private int _length;

            #region Variable Getters/Setters
            /// <summary>
            /// A file name
            /// </summary>
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            /// <summary>
            /// Offset related to the beginning of the file name indexes
            /// </summary>
            public int File_Index_Offset
            {
                get { return _fileindexoffset; }
                set { _fileindexoffset = value; }
            }
            /// <summary>
            /// Shows the offset of the file name in the file
            /// </summary>
            public int Offset
            {
                get { return _offset; }
                set { _offset = value; }
            }
            /// <summary>
            /// Shows the length of the file name
            /// </summary>
            public int Length
            {
                get { return _length; }
                set { _length = value; }
            }

            #endregion
        }
        /// <summary>
        /// A class to list all file names
        /// </summary>
        public class FileNameEntries : List<FileNameEntry>
        {
            /// <summary>
            /// Setups the file name structure
            /// </summary>
            /// <param name="map"></param>
            public FileNameEntries(HaloMap map)
            {
                // The name index is Tag_Count ints, each relative to File_Names_Offset. A name's
                // length is the distance to the next name's start, and the last name runs to
                // File_Names_Offset + File_Names_Size. Relative offsets 0, 12 and 30 with a size
                // of 40 give lengths 12, 18 and 10.
                map.OpenIO();
                CheckRange(map, map.Map_Header.File_Names_Index_Offset, (long)map.Index_Header.Tag_Count * 4);
                map.IO.In.BaseStream.Position = map.Map_Header.File_Names_Index_Offset;
                //Processes the offsets of the file names
                for (int i = 0; i < map.Index_Header.Tag_Count; i++)
                {
                    FileNameEntry file = new FileNameEntry();
                    file.File_Index_Offset = (int)map.IO.In.BaseStream.Position;
                    file.Offset = map.Map_Header.File_Names_Offset + map.IO.In.ReadInt32();
                    // Each entry's length is filled in only once the next entry's start is known,
                    // one step behind the loop.
                    if (i != 0)
                        this[i - 1].Length = file.Offset - this[i - 1].Offset;
                    // Only the last entry is sized from the end of the name block; with Tag_Count
                    // 0 neither loop runs and the table stays empty.
                    if (i == map.Index_Header.Tag_Count - 1)
                        file.Length = (map.Map_Header.File_Names_Offset + map.Map_Header.File_Names_Size) - file.Offset;
                    Add(file);
                }
                //Gets the file name from the offsets
                for (int i = 0; i < map.Index_Header.Tag_Count; i++)
                {
                    // Offsets that go backwards produce a negative length, which CheckRange
                    // rejects before any read.
                    CheckRange(map, this[i].Offset, this[i].Length);
                    map.IO.In.BaseStream.Position = this[i].Offset;
                    this[i].Name = map.IO.In.ReadAsciiString(this[i].Length);
                }
                map.CloseIO();
            }
        } 
        #endregion
        #region Map Specific Classes
        /// <summary>
        /// A class to hold a SBSP (scenario_structure_bsp) and a LTMP's (scenario_lightmap_bsp_data)
        /// </summary>
        public class SpecialIndexItem
        {
            //Variables
            private HaloMap.SpecialIndexItem.SpecialIndexType _indexitemtype;
            /// <summary>
            /// Absolute file position of this item's 68-byte entry; LTMP items leave it at 0.
            /// </summary>
            private int _offsetofchunkinscnr;
            private int _offset;
            private int _size;
            private int _ident;
            /// <summary>
            /// Subtracted from pointers inside the chunk to get file offsets; it equals the chunk's
            /// memory address minus its file offset.
            /// </summary>
            private int _magic;
            /// <summary>
            /// Position in Index_Items of the tag with this Ident, or -1 when none matches.
            /// </summary>
            private int _tagnumber;

            #region Variable Getters/Setters
            /// <summary>
            /// Indicates if the chunk was a LTMP or SBSP
            /// </summary>
            public HaloMap.SpecialIndexItem.SpecialIndexType Index_Item_Type
            {
                get { return _indexitemtype; }
                set { _indexitemtype = value; }
            }
            /// <summary>
            /// Offset of the chunk from the scnr
            /// </summary>
            public int Offset_Of_Chunk_In_Scnr
            {
                get { return _offsetofchunkinscnr; }
                set { _offsetofchunkinscnr = value; }
            }
            /// <summary>
            /// Offset of the chunk from the map
            /// </summary>
            public int Offset
            {
                get { return _offset; }
                set { _offset = value; }
            }
            /// <summary>
            /// The size of the chunk
            /// </summary>
            public int Size
            {
                get { return _size; }
                set { _size = value; }
            }
            /// <summary>
            /// The ident to get the chunk by
            /// </summary>
            public int Ident
            {
                get { return _ident; }
                set { _ident = value; }
            }

            public int Magic
            {
                get { return _magic; }
                set { _magic = value; }
            }
            
            /// <summary>
            /// The indexitems id for it
            /// </summary>
            public int Tag_Number
            {
                get { return _tagnumber; }
                set { _tagnumber = value; }
            }

            #endregion
            /// <summary>
            /// Basic enum for the type of special index item
            /// </summary>
            public enum SpecialIndexType
            {
                SBSP = 0,
                LTMP = 1
            }
        }
        /// <summary>
        /// A class to store SBSP and LTMP information
        /// </summary>
        public class SpecialIndexItems
        {
            //Variables
            private List<HaloMap.SpecialIndexItem> _sbsps;
            private List<HaloMap.SpecialIndexItem> _ltmps;

            #region Variable Getters/Setters
            /// <summary>
            /// The list of linked SBSPs
            /// </summary>
            public List<HaloMap.SpecialIndexItem> SBSPs
            {
                get { return _sbsps; }
                set { _sbsps = value; }
            }
            /// <summary>
            /// The list of LTMPs linked to the SBSPs
            /// </summary>
            public List<HaloMap.SpecialIndexItem> LTMPs
            {
                get { return _ltmps; }
                set { _ltmps = value; }
            }

            #endregion
            /// <summary>
            /// Special Misc Map Processing
            /// </summary>
            public SpecialIndexItems(HaloMap map)
            {
                // Builds SBSPs and LTMPs in pairs, one of each per entry, so position i in either
                // list comes from the same 68-byte entry.
                SBSPs = new List<SpecialIndexItem>();
                LTMPs = new List<SpecialIndexItem>();
                map.OpenIO();
                // Counting from zero, index item 3's data holds, 528 bytes in, a count of 68-byte
                // entries and a pointer to them, which is converted with Secondary_Magic.
                // Index_Items must already hold at least four entries.
                map.IO.In.BaseStream.Position = map.Index_Items[3].Offset + 528;
                int amount = map.IO.In.ReadInt32();
                int start = map.IO.In.ReadInt32() - map.Secondary_Magic;
                // The range is checked only for a positive count; zero or negative counts skip the
                // loop and leave both lists empty.
                if (amount > 0)
                    CheckRange(map, start, (long)amount * 68);
                for (int i = 0; i < amount; i++)
                {
                    // Set absolutely each pass because the loop body moves the stream into the
                    // chunk itself.
                    map.IO.In.BaseStream.Position = start + (i * 68);
                    //Add SBSP
                    SpecialIndexItem SBSP = new SpecialIndexItem();
                    SBSP.Index_Item_Type = SpecialIndexItem.SpecialIndexType.SBSP;
                    SBSP.Offset_Of_Chunk_In_Scnr = (int)map.IO.In.BaseStream.Position;
                    // Entry +0 is the chunk's file offset, +4 its size and +8 its memory address.
                    // The magic is address minus offset, so offset 0x20000 with address 0x50000
                    // gives magic 0x30000. Skipping 8 bytes then puts the ident at entry +20.
                    SBSP.Offset = map.IO.In.ReadInt32();
                    SBSP.Size = map.IO.In.ReadInt32();
                    SBSP.Magic = map.IO.In.ReadInt32() - SBSP.Offset;
                    map.IO.In.BaseStream.Position += 0x8;
                    SBSP.Ident = map.IO.In.ReadInt32();
                    SBSP.Tag_Number = map.GetTagIndexByIdent(SBSP.Ident);
                    if (SBSP.Ident != -1)
                    {
                        int index = map.GetTagIndexByIdent(SBSP.Ident);
                        // The tag's index values are replaced, so its Offset becomes the chunk
                        // offset rather than Memory_Offset minus Secondary_Magic, and its Magic
                        // becomes the chunk's.
                        map.Index_Items[index].Offset = SBSP.Offset;
                        map.Index_Items[index].Size = SBSP.Size;
                        map.Index_Items[index].Magic = SBSP.Magic;
                    }
                    SBSPs.Add(SBSP);
                    //Add LTMP
                    SpecialIndexItem LTMP = new SpecialIndexItem();
                    LTMP.Index_Item_Type = SpecialIndexItem.SpecialIndexType.LTMP;
                    // The lightmap ident sits at entry +28.
                    map.IO.In.BaseStream.Position = SBSP.Offset_Of_Chunk_In_Scnr + 28;
                    LTMP.Ident = map.IO.In.ReadInt32();
                    LTMP.Tag_Number = map.GetTagIndexByIdent(LTMP.Ident);
                    // The chunk's own +8 value points to the lightmap part, which runs to the end
                    // of the chunk. With SBSP offset 0x20000, size 0x10000, magic 0x30000 and a
                    // pointer of 0x58000, the LTMP Offset is 0x28000 and its Size is 0x8000.
                    map.IO.In.BaseStream.Position = SBSP.Offset + 8;
                    // An offset of 0 or -1 is treated as no chunk: nothing is read, and the LTMP
                    // copies the SBSP offset and size.
                    if (SBSP.Offset != 0 && SBSP.Offset != -1)
                    {
                        LTMP.Offset = map.IO.In.ReadInt32() - SBSP.Magic;
                        LTMP.Size = (SBSP.Size + SBSP.Offset) - LTMP.Offset;
                    }
                    else
                    {
                        LTMP.Offset = SBSP.Offset;
                        LTMP.Size = SBSP.Size;
                    }
                    LTMP.Magic = SBSP.Magic;
                    // Rewritten only when the ident is not -1, the same rule used for the SBSP
                    // above.
                    if (LTMP.Ident != -1)
                    {
                        int index = map.GetTagIndexByIdent(LTMP.Ident);
                        map.Index_Items[index].Offset = LTMP.Offset;
                        map.Index_Items[index].Size = LTMP.Size;
                        map.Index_Items[index].Magic = LTMP.Magic;
                    }
                    LTMPs.Add(LTMP);
                }
                map.CloseIO();
            }

            
            /// <summary>
            /// Searches SBSPs first, then LTMPs, and returns a list position or -1. Because both
            /// lists are filled in pairs, the same position identifies the same entry in either
            /// list.
            /// </summary>
            public int GetSpecialTagIndexByIdent(int ident)
            {
                int index = -1;
                for (int i = 0; i < SBSPs.Count; i++)
                {
                    if (SBSPs[i].Ident == ident)
                    {
                        // SBSP matches return straight away, so an ident present in both lists
                        // reports its SBSP position.
                        return i;
                    }
                }
                for (int i = 0; i < LTMPs.Count; i++)
                {
                    if (LTMPs[i].Ident == ident)
                    {
                        index = i;
                        break;
                    }
                }
                return index;
            }
        }

        /// <summary>
        /// Holds one entry of the string table: an absolute Offset, a Length taken from the next
        /// entry's start, and the text read from that span.
        /// </summary>
        public class StringEntry
        {
            private string _name;
            private int _stringindexoffset;
            private int _offset;
            private int _length;

            /// <summary>
            /// A string
            /// </summary>
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            /// <summary>
            /// Offset related to the beginning of the string indexes
            /// </summary>
            public int String_Index_Offset
            {
                get { return _stringindexoffset; }
                set { _stringindexoffset = value; }
            }
            /// <summary>
            /// Shows the offset of the string in the file
            /// </summary>
            public int Offset
            {
                get { return _offset; }
                set { _offset = value; }
            }
            /// <summary>
            /// Shows the length of the string
            /// </summary>
            public int Length
            {
                get { return _length; }
                set { _length = value; }
            }
        }

        public class StringEntries : List<StringEntry>
        {
            /// <summary>
            /// Setups the string structure
            /// </summary>
            /// <param name="map"></param>
            public StringEntries(HaloMap map)
            {
                // Uses the same scheme as FileNameEntries, but the count, index, table offset and
                // size all come from the map header, so the string count is independent of
                // Tag_Count. Relative offsets 0 and 5 with a table size of 9 give lengths 5 and 4.
                map.OpenIO();
                CheckRange(map, map.Map_Header.String_Index_Offset, (long)map.Map_Header.String_Items_Count * 4);
                map.IO.In.BaseStream.Position = map.Map_Header.String_Index_Offset;
                //Processes the offsets of the strings
                for (int i = 0; i < map.Map_Header.String_Items_Count; i++)
                {
                    StringEntry entry = new StringEntry();
                    entry.String_Index_Offset = (int)map.IO.In.BaseStream.Position;
                    entry.Offset = map.Map_Header.String_Table_Offset + map.IO.In.ReadInt32();
                    if (i != 0)
                        this[i - 1].Length = entry.Offset - this[i - 1].Offset;
                    // With a count of 0 the index check passes at zero length and the table stays
                    // empty; a negative count fails that check.
                    if (i == map.Map_Header.String_Items_Count - 1)
                        entry.Length = (map.Map_Header.String_Table_Offset + map.Map_Header.String_Table_Size) - entry.Offset;
                    Add(entry);
                }
                //Gets the strings from the offsets
                for (int i = 0; i < map.Map_Header.String_Items_Count; i++)
                {
                    CheckRange(map, this[i].Offset, this[i].Length);
                    map.IO.In.BaseStream.Position = this[i].Offset;
                    this[i].Name = map.IO.In.ReadAsciiString(this[i].Length);
                }
                map.CloseIO();
            }
        }
        #endregion
    }
}
