/*
 * Rewrites a plugin description file in place. The file is read line by line as loose XML-like
 * text, rebuilt as a tree of typed field records, and written back as indented XML in which every
 * offset, struct size and the header size is an explicit number. BrokenPluginParser first runs a
 * counting pass (RefreshDeclarations) that sizes one array per field kind. It then runs a fill
 * pass (ParseENT2) that fills those arrays, nests each field under the innermost open struct, and
 * derives missing offsets and sizes through GetOffset. FixPlugin then recreates the file and
 * writes the tree recursively with WriteSubItems.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Threading;
using System.Windows.Forms;

namespace Eclipse_Developer.Map.Meta.Editors.Plugins
{
    /// <summary>
    /// Holds no state of its own and, being abstract, is used only through its static members. All
    /// parsed data lives in the BrokenPluginParser that FixPlugin creates on each call, so two
    /// fixes do not share counters, arrays or item lists.
    /// </summary>
    public abstract class BrokenPluginFixer
    {
        /// <summary>
        /// The whole file is parsed before the output stream is opened, because that stream is
        /// created on the same path with FileMode.Create, which truncates the file. Reversing the
        /// two steps would leave the parser nothing to read. Elements come out in the order their
        /// opening lines appeared under each parent, and offsets the parser derived are written as
        /// explicit numbers.
        /// </summary>
        public static void FixPlugin(string pluginPath)
        {
            // A fresh parser on each call, so its counters, typed arrays and item lists start
            // empty and RefreshDeclarations sizes them for this file alone.
            BrokenPluginParser bpp = new BrokenPluginParser();
            bpp.ParsePluginIntoMemory(pluginPath); // retrieves the entire plugin into memory waiting to be written
            // Written as UTF-8, the encoding XML readers assume without a declaration, so
            // non-ASCII names read back unchanged.
            XmlTextWriter xtw = new XmlTextWriter(new FileStream(pluginPath, System.IO.FileMode.Create), Encoding.UTF8); // overwrite the broken plugin
            xtw.Formatting = Formatting.Indented; // make the xml output look nice, spaced, and indented.
            xtw.WriteStartElement("plugin"); // create the root element "plugin"
            // The root attributes come from the parsed plugin line. Version is written from the
            // parsed float, so a value like "1.0" comes back as "1". The float text uses the
            // invariant culture, just as float.Parse does on reading and PluginParser on loading.
            xtw.WriteAttributeString("class", bpp.PluginClass);
            // The author attribute is a fixed string and not the parsed Author value, so whatever
            // author the input declared is replaced in the output.
            xtw.WriteAttributeString("author", "Kestrel9");
            xtw.WriteAttributeString("version", bpp.Version.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // By now HeaderSize has been filled in. When the plugin line had no usable headersize,
            // the fill pass set it to the end of the last top-level item, so a last top-level int
            // at offset 20 gives 24.
            xtw.WriteAttributeString("headersize", bpp.HeaderSize.ToString());
            // A single revision child records the rewrite. It repeats the root's author and
            // version and carries a fixed text, and its end element is written before any field so
            // it stays first under the root.
            xtw.WriteStartElement("revision");
            xtw.WriteAttributeString("author", "Kestrel9");
            xtw.WriteAttributeString("version", bpp.Version.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xtw.WriteString("Rewrote and fixed plugin using Eclipse.");
            xtw.WriteEndElement();
            WriteSubItems(xtw, bpp.itemlist); // Now go through each itemlist recursively and write each item.
            // Ends the root element. Closing the XmlTextWriter also closes the FileStream it was
            // built on, which flushes the new file to disk.
            xtw.WriteEndElement();
            xtw.Close();
        }

        // This method will loop through the entire collection, and write each found struct, enum, tag, etc. all recursive.
        private static void WriteSubItems(XmlTextWriter xtw, List<BrokenPluginParser.BaseClass> itemlist)
        {
            // Writes the items in list order, which for each parent is the order their opening
            // lines appeared in the input. Each case downcasts by the Attributes tag set in the
            // subtype's constructor, so the tag and the runtime type must agree or the cast throws
            // InvalidCastException.
            foreach (BrokenPluginParser.BaseClass bc in itemlist)
            {
                switch (bc.Attributes)
                {
                    // Bitmask and enum kinds write their options as child option elements. When a
                    // list has no options, WriteEndElement emits a self-closing tag, which the
                    // parser later recognises by its trailing slash and so reads no option lines
                    // for it.
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Bitmask8:
                        BrokenPluginParser.Bitmask8 bitmask8 = (BrokenPluginParser.Bitmask8)bc;
                        xtw.WriteStartElement("bitmask8");
                        xtw.WriteAttributeString("name", bitmask8.Name);
                        xtw.WriteAttributeString("offset", bitmask8.Offset.ToString());
                        // bool.ToString gives True or False. The parser lowercases the visible
                        // value before comparing it with true, so either spelling reads back
                        // unchanged.
                        xtw.WriteAttributeString("visible", bitmask8.Visible.ToString());
                        // Children is never null for a parsed bitmask8, because the fill pass
                        // creates the list before it looks for any option lines.
                        foreach (BrokenPluginParser.Bitmask8Children bitmask8c in bitmask8.Children)
                        {
                            xtw.WriteStartElement("option");
                            xtw.WriteAttributeString("name", bitmask8c.Name);
                            // Values are written as decimal ints exactly as the fill pass stored
                            // them, so any value the parser converted comes out in its converted
                            // form.
                            xtw.WriteAttributeString("value", bitmask8c.Value.ToString());
                            xtw.WriteEndElement();
                        }
                        xtw.WriteEndElement();
                        break;
                    // Same layout as bitmask8; only the element name and the type of the option
                    // records differ.
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Bitmask16:
                        BrokenPluginParser.Bitmask16 bitmask16 = (BrokenPluginParser.Bitmask16)bc;
                        xtw.WriteStartElement("bitmask16");
                        xtw.WriteAttributeString("name", bitmask16.Name);
                        xtw.WriteAttributeString("offset", bitmask16.Offset.ToString());
                        xtw.WriteAttributeString("visible", bitmask16.Visible.ToString());
                        foreach (BrokenPluginParser.Bitmask16Children bitmask16c in bitmask16.Children)
                        {
                            xtw.WriteStartElement("option");
                            xtw.WriteAttributeString("name", bitmask16c.Name);
                            xtw.WriteAttributeString("value", bitmask16c.Value.ToString());
                            xtw.WriteEndElement();
                        }
                        xtw.WriteEndElement();
                        break;
                    // Option values here went through an Int64 parse and a cast to int, so under
                    // the default unchecked conversion a value such as 4294967295 in the input is
                    // written out as -1.
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Bitmask32:
                        BrokenPluginParser.Bitmask32 bitmask32 = (BrokenPluginParser.Bitmask32)bc;
                        xtw.WriteStartElement("bitmask32");
                        xtw.WriteAttributeString("name", bitmask32.Name);
                        xtw.WriteAttributeString("offset", bitmask32.Offset.ToString());
                        xtw.WriteAttributeString("visible", bitmask32.Visible.ToString());
                        foreach (BrokenPluginParser.Bitmask32Children bitmask32c in bitmask32.Children)
                        {
                            xtw.WriteStartElement("option");
                            xtw.WriteAttributeString("name", bitmask32c.Name);
                            xtw.WriteAttributeString("value", bitmask32c.Value.ToString());
                            xtw.WriteEndElement();
                        }
                        xtw.WriteEndElement();
                        break;
                    // Enum kinds use the same option element as bitmask kinds, so in the output
                    // the two are told apart only by the parent element name.
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Enum8:
                        BrokenPluginParser.Enum8 enum8 = (BrokenPluginParser.Enum8)bc;
                        xtw.WriteStartElement("enum8");
                        xtw.WriteAttributeString("name", enum8.Name);
                        xtw.WriteAttributeString("offset", enum8.Offset.ToString());
                        xtw.WriteAttributeString("visible", enum8.Visible.ToString());
                        foreach (BrokenPluginParser.Enum8Children enum8c in enum8.Children)
                        {
                            xtw.WriteStartElement("option");
                            xtw.WriteAttributeString("name", enum8c.Name);
                            xtw.WriteAttributeString("value", enum8c.Value.ToString());
                            xtw.WriteEndElement();
                        }
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Enum16:
                        BrokenPluginParser.Enum16 enum16 = (BrokenPluginParser.Enum16)bc;
                        xtw.WriteStartElement("enum16");
                        xtw.WriteAttributeString("name", enum16.Name);
                        xtw.WriteAttributeString("offset", enum16.Offset.ToString());
                        xtw.WriteAttributeString("visible", enum16.Visible.ToString());
                        foreach (BrokenPluginParser.Enum16Children enum16c in enum16.Children)
                        {
                            xtw.WriteStartElement("option");
                            xtw.WriteAttributeString("name", enum16c.Name);
                            xtw.WriteAttributeString("value", enum16c.Value.ToString());
                            xtw.WriteEndElement();
                        }
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Enum32:
                        BrokenPluginParser.Enum32 enum32 = (BrokenPluginParser.Enum32)bc;
                        xtw.WriteStartElement("enum32");
                        xtw.WriteAttributeString("name", enum32.Name);
                        xtw.WriteAttributeString("offset", enum32.Offset.ToString());
                        xtw.WriteAttributeString("visible", enum32.Visible.ToString());
                        foreach (BrokenPluginParser.Enum32Children enum32c in enum32.Children)
                        {
                            xtw.WriteStartElement("option");
                            xtw.WriteAttributeString("name", enum32c.Name);
                            xtw.WriteAttributeString("value", enum32c.Value.ToString());
                            xtw.WriteEndElement();
                        }
                        xtw.WriteEndElement();
                        break;
                    // The plain scalar kinds from here on carry only name, offset and visible and
                    // have no child elements.
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Byte:
                        BrokenPluginParser.Byte byteo = (BrokenPluginParser.Byte)bc;
                        xtw.WriteStartElement("byte");
                        xtw.WriteAttributeString("name", byteo.Name);
                        xtw.WriteAttributeString("offset", byteo.Offset.ToString());
                        xtw.WriteAttributeString("visible", byteo.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Float:
                        BrokenPluginParser.Float floato = (BrokenPluginParser.Float)bc;
                        xtw.WriteStartElement("float");
                        xtw.WriteAttributeString("name", floato.Name);
                        xtw.WriteAttributeString("offset", floato.Offset.ToString());
                        xtw.WriteAttributeString("visible", floato.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Id:
                        BrokenPluginParser.Id ido = (BrokenPluginParser.Id)bc;
                        xtw.WriteStartElement("id");
                        xtw.WriteAttributeString("name", ido.Name);
                        xtw.WriteAttributeString("offset", ido.Offset.ToString());
                        xtw.WriteAttributeString("visible", ido.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Int:
                        BrokenPluginParser.Int into = (BrokenPluginParser.Int)bc;
                        xtw.WriteStartElement("int");
                        xtw.WriteAttributeString("name", into.Name);
                        xtw.WriteAttributeString("offset", into.Offset.ToString());
                        xtw.WriteAttributeString("visible", into.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Short:
                        BrokenPluginParser.Short shorto = (BrokenPluginParser.Short)bc;
                        xtw.WriteStartElement("short");
                        xtw.WriteAttributeString("name", shorto.Name);
                        xtw.WriteAttributeString("offset", shorto.Offset.ToString());
                        xtw.WriteAttributeString("visible", shorto.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.UShort:
                        BrokenPluginParser.UShort ushorto = (BrokenPluginParser.UShort)bc;
                        xtw.WriteStartElement("ushort");
                        xtw.WriteAttributeString("name", ushorto.Name);
                        xtw.WriteAttributeString("offset", ushorto.Offset.ToString());
                        xtw.WriteAttributeString("visible", ushorto.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.String32:
                        BrokenPluginParser.String32 string32o = (BrokenPluginParser.String32)bc;
                        xtw.WriteStartElement("string32");
                        xtw.WriteAttributeString("name", string32o.Name);
                        xtw.WriteAttributeString("offset", string32o.Offset.ToString());
                        xtw.WriteAttributeString("visible", string32o.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.String256:
                        BrokenPluginParser.String256 string256o = (BrokenPluginParser.String256)bc;
                        xtw.WriteStartElement("string256");
                        xtw.WriteAttributeString("name", string256o.Name);
                        xtw.WriteAttributeString("offset", string256o.Offset.ToString());
                        xtw.WriteAttributeString("visible", string256o.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Tag:
                        BrokenPluginParser.Tag tago = (BrokenPluginParser.Tag)bc;
                        xtw.WriteStartElement("tag");
                        xtw.WriteAttributeString("name", tago.Name);
                        xtw.WriteAttributeString("offset", tago.Offset.ToString());
                        xtw.WriteAttributeString("visible", tago.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.UByte:
                        BrokenPluginParser.UByte ubyteo = (BrokenPluginParser.UByte)bc;
                        xtw.WriteStartElement("ubyte");
                        xtw.WriteAttributeString("name", ubyteo.Name);
                        xtw.WriteAttributeString("offset", ubyteo.Offset.ToString());
                        xtw.WriteAttributeString("visible", ubyteo.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.UInt:
                        BrokenPluginParser.UInt uinto = (BrokenPluginParser.UInt)bc;
                        xtw.WriteStartElement("uint");
                        xtw.WriteAttributeString("name", uinto.Name);
                        xtw.WriteAttributeString("offset", uinto.Offset.ToString());
                        xtw.WriteAttributeString("visible", uinto.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Undefined:
                        BrokenPluginParser.Undefined undefinedo = (BrokenPluginParser.Undefined)bc;
                        xtw.WriteStartElement("undefined");
                        xtw.WriteAttributeString("name", undefinedo.Name);
                        xtw.WriteAttributeString("offset", undefinedo.Offset.ToString());
                        xtw.WriteAttributeString("visible", undefinedo.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Unicode64:
                        BrokenPluginParser.Unicode64 unicode64o = (BrokenPluginParser.Unicode64)bc;
                        xtw.WriteStartElement("unicode64");
                        xtw.WriteAttributeString("name", unicode64o.Name);
                        xtw.WriteAttributeString("offset", unicode64o.Offset.ToString());
                        xtw.WriteAttributeString("visible", unicode64o.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Unicode256:
                        BrokenPluginParser.Unicode256 unicode256o = (BrokenPluginParser.Unicode256)bc;
                        xtw.WriteStartElement("unicode256");
                        xtw.WriteAttributeString("name", unicode256o.Name);
                        xtw.WriteAttributeString("offset", unicode256o.Offset.ToString());
                        xtw.WriteAttributeString("visible", unicode256o.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    // The only kind written without name or visible. Its size attribute is both
                    // the width GetOffset adds to its offset and the value the parser requires in
                    // order to keep the line at all.
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Unused:
                        BrokenPluginParser.Unused unusedo = (BrokenPluginParser.Unused)bc;
                        xtw.WriteStartElement("unused");
                        xtw.WriteAttributeString("offset", unusedo.Offset.ToString());
                        xtw.WriteAttributeString("size", unusedo.Size.ToString());
                        xtw.WriteEndElement();
                        break;
                    // Reflexive records are written as struct elements. The size attribute is the
                    // declared size or the one derived when the struct closed, and the struct's
                    // children are written inside it.
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Reflexive:
                        BrokenPluginParser.Reflexives refo = (BrokenPluginParser.Reflexives)bc;
                        xtw.WriteStartElement("struct");
                        xtw.WriteAttributeString("name", refo.Name);
                        xtw.WriteAttributeString("offset", refo.Offset.ToString());
                        xtw.WriteAttributeString("visible", refo.Visible.ToString());
                        xtw.WriteAttributeString("size", refo.Size.ToString());
                        // Recursion depth equals struct nesting depth; each nested list holds only
                        // the items whose innermost open struct was this one when they were read.
                        WriteSubItems(xtw, refo.itemlist);
                        xtw.WriteEndElement();
                        break;
                    case BrokenPluginParser.BaseClass.ObjectAttributes.StringId:
                        BrokenPluginParser.StringID stringido = (BrokenPluginParser.StringID)bc;
                        xtw.WriteStartElement("stringid");
                        xtw.WriteAttributeString("name", stringido.Name);
                        xtw.WriteAttributeString("offset", stringido.Offset.ToString());
                        xtw.WriteAttributeString("visible", stringido.Visible.ToString());
                        xtw.WriteEndElement();
                        break;
                    // Reached only for an Attributes value that has no case above; such an item is
                    // left out of the output.
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Reads a plugin file in two passes over the same text and keeps the result in two forms:
        /// per-kind arrays used for offset arithmetic, and item lists used for writing. ParentRef
        /// and ParentBit hold array indices rather than references, so the arrays must keep their
        /// order and size between the fill pass and later use.
        /// </summary>
        public class BrokenPluginParser
        {
            #region VARIABLES

            /// <summary>
            /// Shared by both passes and by the inline option loops, which read ahead on this same
            /// reader. Any read from it advances the main loop's position, so lines consumed by an
            /// option loop are never seen by the main loop.
            /// </summary>
            private StreamReader _sr;
            private string _pluginpath;
            private string _pluginclass;
            private string _author;
            private float _version;
            /// <summary>
            /// After the fill pass this holds either the header size declared on the plugin line or
            /// the end of the last top-level item.
            /// </summary>
            private int _headersize;
            /// <summary>
            /// Each field kind has an array and a count. After RefreshDeclarations the arrays have
            /// exactly the counted sizes and the counts are zero; during ParseENT2 each count is
            /// the next free slot, and afterwards it is the number of filled slots.
            /// </summary>
            private Reflexives[] _reflexives;
            private int _reflexivecount;
            private Tag[] _tag;
            private int _tagcount;
            private Id[] _id;
            private int _idcount;
            private StringID[] _stringid;
            private int _stringidcount;
            private Unicode64[] _unicode64;
            private int _unicode64count;
            private Unicode256[] _unicode256;
            private int _unicode256count;
            private String32[] _string32;
            private int _string32count;
            private String256[] _string256;
            private int _string256count;
            private Bitmask8[] _bitmask8;
            private int _bitmask8count;
            /// <summary>
            /// Option records for every bitmask8 element in one flat array. Each points back
            /// through ParentBit, and the same objects also sit in their owner's Children list.
            /// </summary>
            private Bitmask8Children[] _bitmask8children;
            private int _bitmask8childrencount;
            private Bitmask16[] _bitmask16;
            private int _bitmask16count;
            private Bitmask16Children[] _bitmask16children;
            private int _bitmask16childrencount;
            private Bitmask32[] _bitmask32;
            private int _bitmask32count;
            private Bitmask32Children[] _bitmask32children;
            private int _bitmask32childrencount;
            private Float[] _float;
            private int _floatcount;
            private Short[] _short;
            private int _shortcount;
            private UShort[] _ushort;
            private int _ushortcount;
            private Int[] _int;
            private int _intcount;
            private UInt[] _uint;
            private int _uintcount;
            private Byte[] _byte;
            private int _bytecount;
            private UByte[] _ubyte;
            private int _ubytecount;
            private Enum8[] _enum8;
            private int _enum8count;
            private Enum8Children[] _enum8children;
            private int _enum8childrencount;
            private Enum16[] _enum16;
            private int _enum16count;
            private Enum16Children[] _enum16children;
            private int _enum16childrencount;
            private Enum32[] _enum32;
            private int _enum32count;
            private Enum32Children[] _enum32children;
            private int _enum32childrencount;
            private Undefined[] _undefined;
            private int _undefinedcount;
            private Unused[] _unused;
            private int _unusedcount;
            /// <summary>
            /// Top-level items, the ones with ParentRef -1, in file order. Nested items live in
            /// their struct's own itemlist instead, and GetOffset uses this list when asked for
            /// parent -1.
            /// </summary>
            private List<BaseClass> _itemlist;

            #endregion

            /// <summary>
            /// The parsing code goes through these properties rather than the fields, so a
            /// statement such as REFLEXIVECOUNT++ is a get followed by a set.
            /// </summary>
            public StreamReader sr { get { return _sr; } set { _sr = value; } }
            public string Plugin_Path { get { return _pluginpath; } set { _pluginpath = value; } }
            public string PluginClass { get { return _pluginclass; } set { _pluginclass = value; } }
            public string Author { get { return _author; } set { _author = value; } }
            public float Version { get { return _version; } set { _version = value; } }
            public int HeaderSize { get { return _headersize; } set { _headersize = value; } }
            public Reflexives[] REFLEXIVES { get { return _reflexives; } set { _reflexives = value; } }
            public int REFLEXIVECOUNT { get { return _reflexivecount; } set { _reflexivecount = value; } }
            public Tag[] TAG { get { return _tag; } set { _tag = value; } }
            public int TAGCOUNT { get { return _tagcount; } set { _tagcount = value; } }
            public Id[] ID { get { return _id; } set { _id = value; } }
            public int IDCOUNT { get { return _idcount; } set { _idcount = value; } }
            public StringID[] STRINGID { get { return _stringid; } set { _stringid = value; } }
            public int STRINGIDCOUNT { get { return _stringidcount; } set { _stringidcount = value; } }
            public Unicode64[] UNICODE64 { get { return _unicode64; } set { _unicode64 = value; } }
            public int UNICODE64COUNT { get { return _unicode64count; } set { _unicode64count = value; } }
            public Unicode256[] UNICODE256 { get { return _unicode256; } set { _unicode256 = value; } }
            public int UNICODE256COUNT { get { return _unicode256count; } set { _unicode256count = value; } }
            public String32[] STRING32 { get { return _string32; } set { _string32 = value; } }
            public int STRING32COUNT { get { return _string32count; } set { _string32count = value; } }
            public String256[] STRING256 { get { return _string256; } set { _string256 = value; } }
            public int STRING256COUNT { get { return _string256count; } set { _string256count = value; } }
            public Bitmask8[] BITMASK8 { get { return _bitmask8; } set { _bitmask8 = value; } }
            public int BITMASK8COUNT { get { return _bitmask8count; } set { _bitmask8count = value; } }
            public Bitmask8Children[] BITMASK8CHILDREN { get { return _bitmask8children; } set { _bitmask8children = value; } }
            public int BITMASK8CHILDRENCOUNT { get { return _bitmask8childrencount; } set { _bitmask8childrencount = value; } }
            public Bitmask16[] BITMASK16 { get { return _bitmask16; } set { _bitmask16 = value; } }
            public int BITMASK16COUNT { get { return _bitmask16count; } set { _bitmask16count = value; } }
            public Bitmask16Children[] BITMASK16CHILDREN { get { return _bitmask16children; } set { _bitmask16children = value; } }
            public int BITMASK16CHILDRENCOUNT { get { return _bitmask16childrencount; } set { _bitmask16childrencount = value; } }
            public Bitmask32[] BITMASK32 { get { return _bitmask32; } set { _bitmask32 = value; } }
            public int BITMASK32COUNT { get { return _bitmask32count; } set { _bitmask32count = value; } }
            public Bitmask32Children[] BITMASK32CHILDREN { get { return _bitmask32children; } set { _bitmask32children = value; } }
            public int BITMASK32CHILDRENCOUNT { get { return _bitmask32childrencount; } set { _bitmask32childrencount = value; } }
            public Float[] FLOAT { get { return _float; } set { _float = value; } }
            public int FLOATCOUNT { get { return _floatcount; } set { _floatcount = value; } }
            public Short[] SHORT { get { return _short; } set { _short = value; } }
            public int SHORTCOUNT { get { return _shortcount; } set { _shortcount = value; } }
            public UShort[] USHORT { get { return _ushort; } set { _ushort = value; } }
            public int USHORTCOUNT { get { return _ushortcount; } set { _ushortcount = value; } }
            public Int[] INT { get { return _int; } set { _int = value; } }
            public int INTCOUNT { get { return _intcount; } set { _intcount = value; } }
            public UInt[] UINT { get { return _uint; } set { _uint = value; } }
            public int UINTCOUNT { get { return _uintcount; } set { _uintcount = value; } }
            public Byte[] BYTE { get { return _byte; } set { _byte = value; } }
            public int BYTECOUNT { get { return _bytecount; } set { _bytecount = value; } }
            public UByte[] UBYTE { get { return _ubyte; } set { _ubyte = value; } }
            public int UBYTECOUNT { get { return _ubytecount; } set { _ubytecount = value; } }
            public Enum8[] ENUM8 { get { return _enum8; } set { _enum8 = value; } }
            public int ENUM8COUNT { get { return _enum8count; } set { _enum8count = value; } }
            public Enum8Children[] ENUM8CHILDREN { get { return _enum8children; } set { _enum8children = value; } }
            public int ENUM8CHILDRENCOUNT { get { return _enum8childrencount; } set { _enum8childrencount = value; } }
            public Enum16[] ENUM16 { get { return _enum16; } set { _enum16 = value; } }
            public int ENUM16COUNT { get { return _enum16count; } set { _enum16count = value; } }
            public Enum16Children[] ENUM16CHILDREN { get { return _enum16children; } set { _enum16children = value; } }
            public int ENUM16CHILDRENCOUNT { get { return _enum16childrencount; } set { _enum16childrencount = value; } }
            public Enum32[] ENUM32 { get { return _enum32; } set { _enum32 = value; } }
            public int ENUM32COUNT { get { return _enum32count; } set { _enum32count = value; } }
            public Enum32Children[] ENUM32CHILDREN { get { return _enum32children; } set { _enum32children = value; } }
            public int ENUM32CHILDRENCOUNT { get { return _enum32childrencount; } set { _enum32childrencount = value; } }
            public Undefined[] UNDEFINED { get { return _undefined; } set { _undefined = value; } }
            public int UNDEFINEDCOUNT { get { return _undefinedcount; } set { _undefinedcount = value; } }
            public Unused[] UNUSED { get { return _unused; } set { _unused = value; } }
            public int UNUSEDCOUNT { get { return _unusedcount; } set { _unusedcount = value; } }
            /// <summary>
            /// Replaced with a new list by each pass; the list built by the fill pass is the one
            /// FixPlugin hands to WriteSubItems.
            /// </summary>
            public List<BaseClass> itemlist { get { return _itemlist; } set { _itemlist = value; } }

            /// <summary>
            /// Returns the line from its first '&lt;' onward, so an indented element line loses
            /// only its leading whitespace. The last character is never examined. A line with no
            /// '&lt;' before its last character yields an empty string, and a null line, from
            /// reading past the end, throws here.
            /// </summary>
            public string FixString(string str) { for (int i = 0; i < str.Length - 1; i++) { if (str.Substring(i, 1) == "<") return str.Substring(i, str.Length - i); } return ""; }

            /// <summary>
            /// Runs the parse on a separate thread, and the caller waits until that thread has
            /// ended. The parsed fields are read by FixPlugin only after this returns.
            /// </summary>
            public void ParsePluginIntoMemory(string pluginpath)
            {
                // ParseENT2 takes no parameters so it can serve as a thread start, and the path
                // reaches it through this property.
                Plugin_Path = pluginpath;
                Thread t2 = new Thread(ParseENT2);
                t2.Start();
                t2.Join();
            }

            /// <summary>
            /// The fill pass. For each line it strips indentation and brackets and recognises the
            /// element by a name prefix. It fills the next slot of that kind's array and finds the
            /// innermost open struct as parent. It takes the offset from the line or derives it
            /// with GetOffset, then attaches the record to the parent's list or to the top-level
            /// list. Bitmask and enum blocks read their option lines ahead on the same reader, and
            /// /struct lines close structs and settle sizes left at -1.
            /// </summary>
            private void ParseENT2()
            {
                // Must run first. It allocates every typed array at its counted size and zeroes
                // the counters; without it the array properties are still null when the first
                // element line is stored.
                RefreshDeclarations(Plugin_Path);
                // Reopens the file for the fill pass with the same path mapping as the counting
                // pass, where angle brackets become underscores, so both passes read the same
                // file.
                sr = new StreamReader(Plugin_Path.Replace('<', '_').Replace('>', '_'));
                RichTextBox rb = new RichTextBox(); rb.Text = sr.ReadToEnd(); int lines = rb.Lines.Length; sr.BaseStream.Position = 0; // lame way to get it to read the file another way to instead load a text copy of the plugin
                itemlist = new List<BaseClass>(lines - 1);// Create a list with a constant capacity based on how many lines are in the original stream
                HeaderSize = -1; // Default it to -1, because some tool cases don't declare themselves with a headersize value
                // At most lines - 1 lines are read in all, because each line an option loop reads
                // ahead also advances i. Example: for 12 lines, if one bitmask consumed 3 lines
                // ahead, two options and its closing tag, the body runs at most 11 - 3 = 8 times.
                for (int i = 0; i < lines - 1; i++)
                {
                    string tmpStr = sr.ReadLine(); // Read the text line
                    // Compared before any trimming, so only an unindented closing root line ends
                    // the loop early. An indented one trims to /plugin, matches no test below and
                    // is passed over.
                    if (tmpStr == "</plugin>") // end of file, stop reading
                        break;
                    // After this the line starts at its first '<' or is empty.
                    tmpStr = FixString(tmpStr);
                    // Skips blank and near-empty lines; anything shorter than 3 characters cannot
                    // hold a bracketed element name.
                    if (tmpStr.Length < 3)
                        continue;
                    // Drops the first and last characters, normally the two angle brackets. For
                    // example, '<int name="a" offset="4" />' becomes 'int name="a" offset="4" /',
                    // so a self-closing element now ends in '/', which the option loops test for.
                    tmpStr = tmpStr.Substring(1, tmpStr.Length - 2);
                    // The root line. Each test below is a separate if and compares only a name
                    // prefix of fixed length, so any element whose name begins with int is read as
                    // an int. The length check keeps Substring in range and requires at least one
                    // character after the name, so a bare tag line does not match.
                    if (tmpStr.Length > 6 && tmpStr.Substring(0, 6) == "plugin")
                    {
                        // A missing or non-numeric headersize leaves the -1 in place, and a
                        // missing or non-numeric version leaves 0.
                        try { HeaderSize = int.Parse(GetValue(tmpStr, "headersize")); }
                        catch { }
                        // A missing class attribute is stored as GetValue's fallback text, and
                        // that text is what FixPlugin writes as the class.
                        PluginClass = GetValue(tmpStr, "class");
                        // FixPlugin does not write this value; it writes a fixed author string
                        // instead.
                        Author = GetValue(tmpStr, "author");
                        try { Version = float.Parse(GetValue(tmpStr, "version"), System.Globalization.CultureInfo.InvariantCulture); }
                        catch { }
                    }
                    // collect the data to be used to make a plugin chart
                    if (tmpStr.Length > 6 && tmpStr.Substring(0, 6) == "struct")
                    {
                        // A struct's opening line. The slot index is the running count, which the
                        // counting pass sized the array for. A closing /struct line fails this
                        // prefix test because of its leading slash.
                        REFLEXIVES[REFLEXIVECOUNT] = new Reflexives();
                        REFLEXIVES[REFLEXIVECOUNT].Name = GetValue(tmpStr, "name");
                        // Created at once so later lines can attach children to this struct while
                        // it stays open.
                        REFLEXIVES[REFLEXIVECOUNT].itemlist = new List<BaseClass>();
                        // Compared case-insensitively. A missing attribute yields the fallback
                        // text and therefore false, and WriteSubItems writes the flag back as True
                        // or False.
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            REFLEXIVES[REFLEXIVECOUNT].Visible = true;
                        else
                            REFLEXIVES[REFLEXIVECOUNT].Visible = false;
                        // A missing or non-numeric size leaves -1, the marker that tells the close
                        // handling to derive the size from the struct's own children.
                        try
                        {
                            REFLEXIVES[REFLEXIVECOUNT].Size = int.Parse(GetValue(tmpStr, "size"));
                        }
                        catch
                        {
                            REFLEXIVES[REFLEXIVECOUNT].Size = -1;
                        }
                        // Marked open before the parent search. That search starts at k = 1, so it
                        // never picks the struct itself as its own parent.
                        REFLEXIVES[REFLEXIVECOUNT].open = true;
                        // Walks back from the newest earlier struct and takes the first one still
                        // open, which is the innermost enclosing struct. Example: struct 0 opens,
                        // struct 1 opens and closes, then struct 2 opens; struct 1 is closed, so
                        // struct 2's parent is 0. With no open struct, ParentRef keeps -1.
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                REFLEXIVES[REFLEXIVECOUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        // An explicit offset wins. Otherwise GetOffset places the struct right
                        // after the parent's current last item, so a last sibling that is an int
                        // at 8 gives offset 12. This runs before the struct joins that list, so it
                        // does not count itself.
                        try
                        {
                            REFLEXIVES[REFLEXIVECOUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            REFLEXIVES[REFLEXIVECOUNT].Offset = GetOffset(REFLEXIVES[REFLEXIVECOUNT].ParentRef);
                        }
                        // A struct that opens and closes on the same line has no children. It is
                        // closed at once, and a missing size is derived from the end of its own
                        // fields.
                        if (tmpStr.Contains("</struct"))
                        {
                            REFLEXIVES[REFLEXIVECOUNT].open = false;
                            // Its own item list is still empty here, so GetOffset returns 0 and a
                            // childless struct without a size attribute gets size 0.
                            if (REFLEXIVES[REFLEXIVECOUNT].Size == -1)
                                REFLEXIVES[REFLEXIVECOUNT].Size = GetOffset(REFLEXIVECOUNT);
                        }
                        // With ParentRef -1 the array access throws IndexOutOfRangeException, and
                        // the catch puts the struct in the top-level list. Every kind below
                        // attaches to its parent the same way.
                        try
                        {
                            REFLEXIVES[REFLEXIVES[REFLEXIVECOUNT].ParentRef].itemlist.Add(REFLEXIVES[REFLEXIVECOUNT]);
                        }
                        catch
                        {
                            itemlist.Add(REFLEXIVES[REFLEXIVECOUNT]);
                        }
                        // Advanced only after the record is complete; every step above used the
                        // current count as this struct's own index.
                        REFLEXIVECOUNT++;
                    }
                    // A bare closing tag closes the most recently opened struct that is still
                    // open. Any struct whose size was missing (-1) gets GetOffset of that struct
                    // itself, the end of its own fields. The closing line is also the point where
                    // nested fields stop attaching to it.
                    if (tmpStr == "/struct")
                    {
                        // The same backward search as for a parent, so the newest struct still
                        // open is the one this line closes. Example: a struct with no size whose
                        // last child is a float at offset 28 gets size 32. A closing line with no
                        // open struct changes nothing.
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                REFLEXIVES[REFLEXIVECOUNT - k].open = false;
                                if (REFLEXIVES[REFLEXIVECOUNT - k].Size == -1)
                                    REFLEXIVES[REFLEXIVECOUNT - k].Size = GetOffset(REFLEXIVECOUNT - k);
                                break;
                            }
                        }
                    }
                    // Tag fields. GetOffset gives each one a width of 4 when it places the next
                    // sibling.
                    if (tmpStr.Length > 3 && tmpStr.Substring(0, 3) == "tag")
                    {
                        TAG[TAGCOUNT] = new Tag();
                        TAG[TAGCOUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            TAG[TAGCOUNT].Visible = true;
                        else
                            TAG[TAGCOUNT].Visible = false;
                        // The parent is found by the same backward search for the newest open
                        // struct used for structs, and this search repeats in every kind below.
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                TAG[TAGCOUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        // A missing or unparsable offset falls back to the end of the previous
                        // item in the same parent, or to 0 if the parent has no items yet.
                        try
                        {
                            TAG[TAGCOUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            TAG[TAGCOUNT].Offset = GetOffset(TAG[TAGCOUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[TAG[TAGCOUNT].ParentRef].itemlist.Add(TAG[TAGCOUNT]);
                        }
                        catch
                        {
                            itemlist.Add(TAG[TAGCOUNT]);
                        }
                        // Incremented last, so every step above wrote into the same slot.
                        TAGCOUNT++;
                    }
                    // Any element whose name starts with id is read here; GetOffset treats it as 4
                    // wide.
                    if (tmpStr.Length > 2 && tmpStr.Substring(0, 2) == "id")
                    {
                        ID[IDCOUNT] = new Id();
                        ID[IDCOUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            ID[IDCOUNT].Visible = true;
                        else
                            ID[IDCOUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                ID[IDCOUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            ID[IDCOUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            ID[IDCOUNT].Offset = GetOffset(ID[IDCOUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[ID[IDCOUNT].ParentRef].itemlist.Add(ID[IDCOUNT]);
                        }
                        catch
                        {
                            itemlist.Add(ID[IDCOUNT]);
                        }
                        IDCOUNT++;
                    }
                    // stringid fields are 4 wide in GetOffset. The name shares its first six
                    // letters with string32 and string256, but the eight-character compare keeps
                    // the three kinds apart.
                    if (tmpStr.Length > 8 && tmpStr.Substring(0, 8) == "stringid")
                    {
                        STRINGID[STRINGIDCOUNT] = new StringID();
                        STRINGID[STRINGIDCOUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            STRINGID[STRINGIDCOUNT].Visible = true;
                        else
                            STRINGID[STRINGIDCOUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                STRINGID[STRINGIDCOUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            STRINGID[STRINGIDCOUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            STRINGID[STRINGIDCOUNT].Offset = GetOffset(STRINGID[STRINGIDCOUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[STRINGID[STRINGIDCOUNT].ParentRef].itemlist.Add(STRINGID[STRINGIDCOUNT]);
                        }
                        catch
                        {
                            itemlist.Add(STRINGID[STRINGIDCOUNT]);
                        }
                        STRINGIDCOUNT++;
                    }
                    // unicode64 fields are 64 wide in GetOffset. The nine-character compare does
                    // not match unicode256, whose first nine characters differ.
                    if (tmpStr.Length > 9 && tmpStr.Substring(0, 9) == "unicode64")
                    {
                        UNICODE64[UNICODE64COUNT] = new Unicode64();
                        UNICODE64[UNICODE64COUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            UNICODE64[UNICODE64COUNT].Visible = true;
                        else
                            UNICODE64[UNICODE64COUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                UNICODE64[UNICODE64COUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            UNICODE64[UNICODE64COUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            UNICODE64[UNICODE64COUNT].Offset = GetOffset(UNICODE64[UNICODE64COUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[UNICODE64[UNICODE64COUNT].ParentRef].itemlist.Add(UNICODE64[UNICODE64COUNT]);
                        }
                        catch
                        {
                            itemlist.Add(UNICODE64[UNICODE64COUNT]);
                        }
                        UNICODE64COUNT++;
                    }
                    // unicode256 fields are 256 wide in GetOffset.
                    if (tmpStr.Length > 10 && tmpStr.Substring(0, 10) == "unicode256")
                    {
                        UNICODE256[UNICODE256COUNT] = new Unicode256();
                        UNICODE256[UNICODE256COUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            UNICODE256[UNICODE256COUNT].Visible = true;
                        else
                            UNICODE256[UNICODE256COUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                UNICODE256[UNICODE256COUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            UNICODE256[UNICODE256COUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            UNICODE256[UNICODE256COUNT].Offset = GetOffset(UNICODE256[UNICODE256COUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[UNICODE256[UNICODE256COUNT].ParentRef].itemlist.Add(UNICODE256[UNICODE256COUNT]);
                        }
                        catch
                        {
                            itemlist.Add(UNICODE256[UNICODE256COUNT]);
                        }
                        UNICODE256COUNT++;
                    }
                    // string32 fields are 32 wide in GetOffset.
                    if (tmpStr.Length > 8 && tmpStr.Substring(0, 8) == "string32")
                    {
                        STRING32[STRING32COUNT] = new String32();
                        STRING32[STRING32COUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            STRING32[STRING32COUNT].Visible = true;
                        else
                            STRING32[STRING32COUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                STRING32[STRING32COUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            STRING32[STRING32COUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            STRING32[STRING32COUNT].Offset = GetOffset(STRING32[STRING32COUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[STRING32[STRING32COUNT].ParentRef].itemlist.Add(STRING32[STRING32COUNT]);
                        }
                        catch
                        {
                            itemlist.Add(STRING32[STRING32COUNT]);
                        }
                        STRING32COUNT++;
                    }
                    // string256 fields are 256 wide in GetOffset.
                    if (tmpStr.Length > 9 && tmpStr.Substring(0, 9) == "string256")
                    {
                        STRING256[STRING256COUNT] = new String256();
                        STRING256[STRING256COUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            STRING256[STRING256COUNT].Visible = true;
                        else
                            STRING256[STRING256COUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                STRING256[STRING256COUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            STRING256[STRING256COUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            STRING256[STRING256COUNT].Offset = GetOffset(STRING256[STRING256COUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[STRING256[STRING256COUNT].ParentRef].itemlist.Add(STRING256[STRING256COUNT]);
                        }
                        catch
                        {
                            itemlist.Add(STRING256[STRING256COUNT]);
                        }
                        STRING256COUNT++;
                    }
                    // bitmask8 fields are 1 wide in GetOffset. Besides the field line itself, this
                    // block may consume the following option lines from the shared reader, up to
                    // its closing tag.
                    if (tmpStr.Length > 8 && tmpStr.Substring(0, 8) == "bitmask8")
                    {
                        BITMASK8[BITMASK8COUNT] = new Bitmask8();
                        BITMASK8[BITMASK8COUNT].Name = GetValue(tmpStr, "name");
                        // Created even when no options follow, so WriteSubItems can enumerate
                        // Children without a null check.
                        BITMASK8[BITMASK8COUNT].Children = new List<Bitmask8Children>();
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            BITMASK8[BITMASK8COUNT].Visible = true;
                        else
                            BITMASK8[BITMASK8COUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                BITMASK8[BITMASK8COUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            BITMASK8[BITMASK8COUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            BITMASK8[BITMASK8COUNT].Offset = GetOffset(BITMASK8[BITMASK8COUNT].ParentRef);
                        }
                        // An inline closing tag on the opening line means nothing is read ahead.
                        // For example, the line bitmask8 name="x"></bitmask8, left after bracket
                        // stripping, contains the closing text and is treated as complete.
                        if (!tmpStr.Contains("</bitmask8"))
                        {
                            // Reads at most 200 lines ahead for one element. Lines that are
                            // neither an option nor this element's closing tag are consumed and
                            // dropped without advancing i.
                            for (int j = 0; j < 200; j++)
                            {
                                try
                                {
                                    // A self-closing opening line, one that ends in '/' after
                                    // bracket stripping, has no options, so the loop stops before
                                    // reading anything.
                                    if (tmpStr.Substring(tmpStr.Length - 1, 1) == "/")
                                        break;
                                    // Reads past the main loop's current line on the shared
                                    // reader; these lines are not seen again by the main loop.
                                    string tmpStr2 = sr.ReadLine();
                                    tmpStr2 = FixString(tmpStr2);
                                    // A line shorter than two characters after FixString makes
                                    // Substring throw. The empty catch swallows the exception and
                                    // the loop moves on to the next line.
                                    tmpStr2 = tmpStr2.Substring(1, tmpStr2.Length - 2);
                                    if (tmpStr2.Length > 6 && tmpStr2.Substring(0, 6) == "option")
                                    {
                                        // Each consumed option line is added to the outer line
                                        // counter before its value is parsed, so an option that
                                        // fails to parse still counts. The outer loop then stops
                                        // after the same total number of lines.
                                        i++;
                                        BITMASK8CHILDREN[BITMASK8CHILDRENCOUNT] = new Bitmask8Children();
                                        BITMASK8CHILDREN[BITMASK8CHILDRENCOUNT].Name = GetValue(tmpStr2, "name");
                                        // If the value does not parse, the catch is reached after
                                        // i was counted. The half-filled record stays in its slot,
                                        // is not added to Children, and the count is not advanced,
                                        // so the next option overwrites that slot.
                                        BITMASK8CHILDREN[BITMASK8CHILDRENCOUNT].Value = int.Parse(GetValue(tmpStr2, "value"));
                                        // This is the owner's index in BITMASK8; the owner's count
                                        // has not been advanced yet, so it still names the owner's
                                        // slot.
                                        BITMASK8CHILDREN[BITMASK8CHILDRENCOUNT].ParentBit = BITMASK8COUNT;
                                        BITMASK8[BITMASK8COUNT].Children.Add(BITMASK8CHILDREN[BITMASK8CHILDRENCOUNT]);
                                        BITMASK8CHILDRENCOUNT++;
                                    }
                                    // The closing tag also counts as a consumed line. If it is
                                    // never found, the loop ends after 200 reads.
                                    if (tmpStr2 == "/bitmask8")
                                    {
                                        i++;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        try
                        {
                            REFLEXIVES[BITMASK8[BITMASK8COUNT].ParentRef].itemlist.Add(BITMASK8[BITMASK8COUNT]);
                        }
                        catch
                        {
                            itemlist.Add(BITMASK8[BITMASK8COUNT]);
                        }
                        BITMASK8COUNT++;
                    }
                    // bitmask16 fields are 2 wide in GetOffset, and their option handling matches
                    // bitmask8's line for line.
                    if (tmpStr.Length > 9 && tmpStr.Substring(0, 9) == "bitmask16")
                    {
                        BITMASK16[BITMASK16COUNT] = new Bitmask16();
                        BITMASK16[BITMASK16COUNT].Name = GetValue(tmpStr, "name");
                        BITMASK16[BITMASK16COUNT].Children = new List<Bitmask16Children>();
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            BITMASK16[BITMASK16COUNT].Visible = true;
                        else
                            BITMASK16[BITMASK16COUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                BITMASK16[BITMASK16COUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            BITMASK16[BITMASK16COUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            BITMASK16[BITMASK16COUNT].Offset = GetOffset(BITMASK16[BITMASK16COUNT].ParentRef);
                        }
                        if (!tmpStr.Contains("</bitmask16"))
                        {
                            for (int j = 0; j < 200; j++)
                            {
                                try
                                {
                                    if (tmpStr.Substring(tmpStr.Length - 1, 1) == "/")
                                        break;
                                    string tmpStr2 = sr.ReadLine();
                                    tmpStr2 = FixString(tmpStr2);
                                    tmpStr2 = tmpStr2.Substring(1, tmpStr2.Length - 2);
                                    if (tmpStr2.Length > 6 && tmpStr2.Substring(0, 6) == "option")
                                    {
                                        i++;
                                        BITMASK16CHILDREN[BITMASK16CHILDRENCOUNT] = new Bitmask16Children();
                                        BITMASK16CHILDREN[BITMASK16CHILDRENCOUNT].Name = GetValue(tmpStr2, "name");
                                        // Values outside the int range fail to parse here, unlike
                                        // bitmask32 options, which go through an Int64 parse.
                                        BITMASK16CHILDREN[BITMASK16CHILDRENCOUNT].Value = int.Parse(GetValue(tmpStr2, "value"));
                                        BITMASK16CHILDREN[BITMASK16CHILDRENCOUNT].ParentBit = BITMASK16COUNT;
                                        BITMASK16[BITMASK16COUNT].Children.Add(BITMASK16CHILDREN[BITMASK16CHILDRENCOUNT]);
                                        BITMASK16CHILDRENCOUNT++;
                                    }
                                    if (tmpStr2 == "/bitmask16")
                                    {
                                        i++;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        try
                        {
                            REFLEXIVES[BITMASK16[BITMASK16COUNT].ParentRef].itemlist.Add(BITMASK16[BITMASK16COUNT]);
                        }
                        catch
                        {
                            itemlist.Add(BITMASK16[BITMASK16COUNT]);
                        }
                        BITMASK16COUNT++;
                    }
                    // bitmask32 fields are 4 wide in GetOffset.
                    if (tmpStr.Length > 9 && tmpStr.Substring(0, 9) == "bitmask32")
                    {
                        BITMASK32[BITMASK32COUNT] = new Bitmask32();
                        BITMASK32[BITMASK32COUNT].Name = GetValue(tmpStr, "name");
                        BITMASK32[BITMASK32COUNT].Children = new List<Bitmask32Children>();
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            BITMASK32[BITMASK32COUNT].Visible = true;
                        else
                            BITMASK32[BITMASK32COUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                BITMASK32[BITMASK32COUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            BITMASK32[BITMASK32COUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            BITMASK32[BITMASK32COUNT].Offset = GetOffset(BITMASK32[BITMASK32COUNT].ParentRef);
                        }
                        if (!tmpStr.Contains("</bitmask32"))
                        {
                            for (int j = 0; j < 200; j++)
                            {
                                try
                                {
                                    if (tmpStr.Substring(tmpStr.Length - 1, 1) == "/")
                                        break;
                                    string tmpStr2 = sr.ReadLine();
                                    tmpStr2 = FixString(tmpStr2);
                                    tmpStr2 = tmpStr2.Substring(1, tmpStr2.Length - 2);
                                    if (tmpStr2.Length > 6 && tmpStr2.Substring(0, 6) == "option")
                                    {
                                        i++;
                                        BITMASK32CHILDREN[BITMASK32CHILDRENCOUNT] = new Bitmask32Children();
                                        BITMASK32CHILDREN[BITMASK32CHILDRENCOUNT].Name = GetValue(tmpStr2, "name");
                                        // Parsed as Int64 and then cast, so values up to
                                        // 4294967295 are accepted. Under the default unchecked
                                        // conversion they keep their low 32 bits, so 4294967295 is
                                        // stored as -1. Values beyond the Int64 range still fail
                                        // and take the same path as any unparsable option.
                                        BITMASK32CHILDREN[BITMASK32CHILDRENCOUNT].Value = (int)Int64.Parse(GetValue(tmpStr2, "value"));
                                        BITMASK32CHILDREN[BITMASK32CHILDRENCOUNT].ParentBit = BITMASK32COUNT;
                                        BITMASK32[BITMASK32COUNT].Children.Add(BITMASK32CHILDREN[BITMASK32CHILDRENCOUNT]);
                                        BITMASK32CHILDRENCOUNT++;
                                    }
                                    if (tmpStr2 == "/bitmask32")
                                    {
                                        i++;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        try
                        {
                            REFLEXIVES[BITMASK32[BITMASK32COUNT].ParentRef].itemlist.Add(BITMASK32[BITMASK32COUNT]);
                        }
                        catch
                        {
                            itemlist.Add(BITMASK32[BITMASK32COUNT]);
                        }
                        BITMASK32COUNT++;
                    }
                    // float fields are 4 wide in GetOffset.
                    if (tmpStr.Length > 5 && tmpStr.Substring(0, 5) == "float")
                    {
                        FLOAT[FLOATCOUNT] = new Float();
                        FLOAT[FLOATCOUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            FLOAT[FLOATCOUNT].Visible = true;
                        else
                            FLOAT[FLOATCOUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                FLOAT[FLOATCOUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            FLOAT[FLOATCOUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            FLOAT[FLOATCOUNT].Offset = GetOffset(FLOAT[FLOATCOUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[FLOAT[FLOATCOUNT].ParentRef].itemlist.Add(FLOAT[FLOATCOUNT]);
                        }
                        catch
                        {
                            itemlist.Add(FLOAT[FLOATCOUNT]);
                        }
                        FLOATCOUNT++;
                    }
                    // short fields are 2 wide in GetOffset.
                    if (tmpStr.Length > 5 && tmpStr.Substring(0, 5) == "short")
                    {
                        SHORT[SHORTCOUNT] = new Short();
                        SHORT[SHORTCOUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            SHORT[SHORTCOUNT].Visible = true;
                        else
                            SHORT[SHORTCOUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                SHORT[SHORTCOUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            SHORT[SHORTCOUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            SHORT[SHORTCOUNT].Offset = GetOffset(SHORT[SHORTCOUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[SHORT[SHORTCOUNT].ParentRef].itemlist.Add(SHORT[SHORTCOUNT]);
                        }
                        catch
                        {
                            itemlist.Add(SHORT[SHORTCOUNT]);
                        }
                        SHORTCOUNT++;
                    }
                    // This test and the "short" test are separate.
                    if (tmpStr.Length > 6 && tmpStr.Substring(0, 6) == "ushort")
                    {
                        // ushort fields are 2 wide in GetOffset.
                        USHORT[USHORTCOUNT] = new UShort();
                        USHORT[USHORTCOUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            USHORT[USHORTCOUNT].Visible = true;
                        else
                            USHORT[USHORTCOUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                USHORT[USHORTCOUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            USHORT[USHORTCOUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            USHORT[USHORTCOUNT].Offset = GetOffset(USHORT[USHORTCOUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[USHORT[USHORTCOUNT].ParentRef].itemlist.Add(USHORT[USHORTCOUNT]);
                        }
                        catch
                        {
                            itemlist.Add(USHORT[USHORTCOUNT]);
                        }
                        USHORTCOUNT++;
                    }
                    // int fields are 4 wide in GetOffset. Because only a three-character prefix is
                    // compared, any element name starting with int is read as an int.
                    if (tmpStr.Length > 3 && tmpStr.Substring(0, 3) == "int")
                    {
                        INT[INTCOUNT] = new Int();
                        INT[INTCOUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            INT[INTCOUNT].Visible = true;
                        else
                            INT[INTCOUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                INT[INTCOUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            INT[INTCOUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            INT[INTCOUNT].Offset = GetOffset(INT[INTCOUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[INT[INTCOUNT].ParentRef].itemlist.Add(INT[INTCOUNT]);
                        }
                        catch
                        {
                            itemlist.Add(INT[INTCOUNT]);
                        }
                        INTCOUNT++;
                    }
                    // uint fields are 4 wide in GetOffset.
                    if (tmpStr.Length > 4 && tmpStr.Substring(0, 4) == "uint")
                    {
                        UINT[UINTCOUNT] = new UInt();
                        UINT[UINTCOUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            UINT[UINTCOUNT].Visible = true;
                        else
                            UINT[UINTCOUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                UINT[UINTCOUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            UINT[UINTCOUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            UINT[UINTCOUNT].Offset = GetOffset(UINT[UINTCOUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[UINT[UINTCOUNT].ParentRef].itemlist.Add(UINT[UINTCOUNT]);
                        }
                        catch
                        {
                            itemlist.Add(UINT[UINTCOUNT]);
                        }
                        UINTCOUNT++;
                    }
                    // byte fields are 1 wide in GetOffset.
                    if (tmpStr.Length > 4 && tmpStr.Substring(0, 4) == "byte")
                    {
                        BYTE[BYTECOUNT] = new Byte();
                        BYTE[BYTECOUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            BYTE[BYTECOUNT].Visible = true;
                        else
                            BYTE[BYTECOUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                BYTE[BYTECOUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            BYTE[BYTECOUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            BYTE[BYTECOUNT].Offset = GetOffset(BYTE[BYTECOUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[BYTE[BYTECOUNT].ParentRef].itemlist.Add(BYTE[BYTECOUNT]);
                        }
                        catch
                        {
                            itemlist.Add(BYTE[BYTECOUNT]);
                        }
                        BYTECOUNT++;
                    }
                    // ubyte fields are 1 wide in GetOffset.
                    if (tmpStr.Length > 5 && tmpStr.Substring(0, 5) == "ubyte")
                    {
                        UBYTE[UBYTECOUNT] = new UByte();
                        UBYTE[UBYTECOUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            UBYTE[UBYTECOUNT].Visible = true;
                        else
                            UBYTE[UBYTECOUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                UBYTE[UBYTECOUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            UBYTE[UBYTECOUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            UBYTE[UBYTECOUNT].Offset = GetOffset(UBYTE[UBYTECOUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[UBYTE[UBYTECOUNT].ParentRef].itemlist.Add(UBYTE[UBYTECOUNT]);
                        }
                        catch
                        {
                            itemlist.Add(UBYTE[UBYTECOUNT]);
                        }
                        UBYTECOUNT++;
                    }
                    // enum8 fields are 1 wide in GetOffset. Options are read ahead exactly as for
                    // the bitmask kinds, ending at this element's own closing tag.
                    if (tmpStr.Length > 5 && tmpStr.Substring(0, 5) == "enum8")
                    {
                        ENUM8[ENUM8COUNT] = new Enum8();
                        ENUM8[ENUM8COUNT].Name = GetValue(tmpStr, "name");
                        ENUM8[ENUM8COUNT].Children = new List<Enum8Children>();
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            ENUM8[ENUM8COUNT].Visible = true;
                        else
                            ENUM8[ENUM8COUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                ENUM8[ENUM8COUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            ENUM8[ENUM8COUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            ENUM8[ENUM8COUNT].Offset = GetOffset(ENUM8[ENUM8COUNT].ParentRef);
                        }
                        if (!tmpStr.Contains("</enum8"))
                        {
                            for (int j = 0; j < 200; j++)
                            {
                                try
                                {
                                    if (tmpStr.Substring(tmpStr.Length - 1, 1) == "/")
                                        break;
                                    string tmpStr2 = sr.ReadLine();
                                    tmpStr2 = FixString(tmpStr2);
                                    tmpStr2 = tmpStr2.Substring(1, tmpStr2.Length - 2);
                                    if (tmpStr2.Length > 6 && tmpStr2.Substring(0, 6) == "option")
                                    {
                                        i++;
                                        ENUM8CHILDREN[ENUM8CHILDRENCOUNT] = new Enum8Children();
                                        ENUM8CHILDREN[ENUM8CHILDRENCOUNT].Name = GetValue(tmpStr2, "name");
                                        ENUM8CHILDREN[ENUM8CHILDRENCOUNT].Value = int.Parse(GetValue(tmpStr2, "value"));
                                        // The owning enum's index in ENUM8, which is its slot,
                                        // since ENUM8COUNT has not advanced yet.
                                        ENUM8CHILDREN[ENUM8CHILDRENCOUNT].ParentBit = ENUM8COUNT;
                                        ENUM8[ENUM8COUNT].Children.Add(ENUM8CHILDREN[ENUM8CHILDRENCOUNT]);
                                        ENUM8CHILDRENCOUNT++;
                                    }
                                    if (tmpStr2 == "/enum8")
                                    {
                                        i++;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        try
                        {
                            REFLEXIVES[ENUM8[ENUM8COUNT].ParentRef].itemlist.Add(ENUM8[ENUM8COUNT]);
                        }
                        catch
                        {
                            itemlist.Add(ENUM8[ENUM8COUNT]);
                        }
                        ENUM8COUNT++;
                    }
                    // enum16 fields are 2 wide in GetOffset.
                    if (tmpStr.Length > 6 && tmpStr.Substring(0, 6) == "enum16")
                    {
                        ENUM16[ENUM16COUNT] = new Enum16();
                        ENUM16[ENUM16COUNT].Name = GetValue(tmpStr, "name");
                        ENUM16[ENUM16COUNT].Children = new List<Enum16Children>();
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            ENUM16[ENUM16COUNT].Visible = true;
                        else
                            ENUM16[ENUM16COUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                ENUM16[ENUM16COUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            ENUM16[ENUM16COUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            ENUM16[ENUM16COUNT].Offset = GetOffset(ENUM16[ENUM16COUNT].ParentRef);
                        }
                        if (!tmpStr.Contains("</enum16"))
                        {
                            for (int j = 0; j < 200; j++)
                            {
                                try
                                {
                                    if (tmpStr.Substring(tmpStr.Length - 1, 1) == "/")
                                        break;
                                    string tmpStr2 = sr.ReadLine();
                                    tmpStr2 = FixString(tmpStr2);
                                    tmpStr2 = tmpStr2.Substring(1, tmpStr2.Length - 2);
                                    if (tmpStr2.Length > 6 && tmpStr2.Substring(0, 6) == "option")
                                    {
                                        i++;
                                        ENUM16CHILDREN[ENUM16CHILDRENCOUNT] = new Enum16Children();
                                        ENUM16CHILDREN[ENUM16CHILDRENCOUNT].Name = GetValue(tmpStr2, "name");
                                        ENUM16CHILDREN[ENUM16CHILDRENCOUNT].Value = int.Parse(GetValue(tmpStr2, "value"));
                                        ENUM16CHILDREN[ENUM16CHILDRENCOUNT].ParentBit = ENUM16COUNT;
                                        ENUM16[ENUM16COUNT].Children.Add(ENUM16CHILDREN[ENUM16CHILDRENCOUNT]);
                                        ENUM16CHILDRENCOUNT++;
                                    }
                                    if (tmpStr2 == "/enum16")
                                    {
                                        i++;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        try
                        {
                            REFLEXIVES[ENUM16[ENUM16COUNT].ParentRef].itemlist.Add(ENUM16[ENUM16COUNT]);
                        }
                        catch
                        {
                            itemlist.Add(ENUM16[ENUM16COUNT]);
                        }
                        ENUM16COUNT++;
                    }
                    // enum32 fields are 4 wide in GetOffset. Their option values parse as int, so
                    // unlike bitmask32 a value above int.MaxValue fails and that option is not
                    // added to Children.
                    if (tmpStr.Length > 6 && tmpStr.Substring(0, 6) == "enum32")
                    {
                        ENUM32[ENUM32COUNT] = new Enum32();
                        ENUM32[ENUM32COUNT].Name = GetValue(tmpStr, "name");
                        ENUM32[ENUM32COUNT].Children = new List<Enum32Children>();
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            ENUM32[ENUM32COUNT].Visible = true;
                        else
                            ENUM32[ENUM32COUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                ENUM32[ENUM32COUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            ENUM32[ENUM32COUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            ENUM32[ENUM32COUNT].Offset = GetOffset(ENUM32[ENUM32COUNT].ParentRef);
                        }
                        if (!tmpStr.Contains("</enum32"))
                        {
                            for (int j = 0; j < 200; j++)
                            {
                                try
                                {
                                    if (tmpStr.Substring(tmpStr.Length - 1, 1) == "/")
                                        break;
                                    string tmpStr2 = sr.ReadLine();
                                    tmpStr2 = FixString(tmpStr2);
                                    tmpStr2 = tmpStr2.Substring(1, tmpStr2.Length - 2);
                                    if (tmpStr2.Length > 6 && tmpStr2.Substring(0, 6) == "option")
                                    {
                                        i++;
                                        ENUM32CHILDREN[ENUM32CHILDRENCOUNT] = new Enum32Children();
                                        ENUM32CHILDREN[ENUM32CHILDRENCOUNT].Name = GetValue(tmpStr2, "name");
                                        ENUM32CHILDREN[ENUM32CHILDRENCOUNT].Value = int.Parse(GetValue(tmpStr2, "value"));
                                        ENUM32CHILDREN[ENUM32CHILDRENCOUNT].ParentBit = ENUM32COUNT;
                                        ENUM32[ENUM32COUNT].Children.Add(ENUM32CHILDREN[ENUM32CHILDRENCOUNT]);
                                        ENUM32CHILDRENCOUNT++;
                                    }
                                    if (tmpStr2 == "/enum32")
                                    {
                                        i++;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        try
                        {
                            REFLEXIVES[ENUM32[ENUM32COUNT].ParentRef].itemlist.Add(ENUM32[ENUM32COUNT]);
                        }
                        catch
                        {
                            itemlist.Add(ENUM32[ENUM32COUNT]);
                        }
                        ENUM32COUNT++;
                    }
                    // undefined fields are 4 wide in GetOffset.
                    if (tmpStr.Length > 9 && tmpStr.Substring(0, 9) == "undefined")
                    {
                        UNDEFINED[UNDEFINEDCOUNT] = new Undefined();
                        UNDEFINED[UNDEFINEDCOUNT].Name = GetValue(tmpStr, "name");
                        if (GetValue(tmpStr, "visible").ToLower() == "true")
                            UNDEFINED[UNDEFINEDCOUNT].Visible = true;
                        else
                            UNDEFINED[UNDEFINEDCOUNT].Visible = false;
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                UNDEFINED[UNDEFINEDCOUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            UNDEFINED[UNDEFINEDCOUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            UNDEFINED[UNDEFINEDCOUNT].Offset = GetOffset(UNDEFINED[UNDEFINEDCOUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[UNDEFINED[UNDEFINEDCOUNT].ParentRef].itemlist.Add(UNDEFINED[UNDEFINEDCOUNT]);
                        }
                        catch
                        {
                            itemlist.Add(UNDEFINED[UNDEFINEDCOUNT]);
                        }
                        UNDEFINEDCOUNT++;
                    }
                    // unused blocks have no name or visible attribute, and their width in
                    // GetOffset is their own size.
                    if (tmpStr.Length > 6 && tmpStr.Substring(0, 6) == "unused")
                    {
                        UNUSED[UNUSEDCOUNT] = new Unused();
                        // Size is required. Without a parsable size the line is skipped entirely:
                        // the record is not attached, the count is not advanced, and the next
                        // unused line reuses this slot.
                        try
                        {
                            UNUSED[UNUSEDCOUNT].Size = int.Parse(GetValue(tmpStr, "size"));
                        }
                        catch { continue; }
                        for (int k = 1; k < REFLEXIVECOUNT + 1; k++)
                        {
                            if (REFLEXIVES[REFLEXIVECOUNT - k].open)
                            {
                                UNUSED[UNUSEDCOUNT].ParentRef = REFLEXIVECOUNT - k;
                                break;
                            }
                        }
                        try
                        {
                            UNUSED[UNUSEDCOUNT].Offset = int.Parse(GetValue(tmpStr, "offset"));
                        }
                        catch
                        {
                            UNUSED[UNUSEDCOUNT].Offset = GetOffset(UNUSED[UNUSEDCOUNT].ParentRef);
                        }
                        try
                        {
                            REFLEXIVES[UNUSED[UNUSEDCOUNT].ParentRef].itemlist.Add(UNUSED[UNUSEDCOUNT]);
                        }
                        catch
                        {
                            itemlist.Add(UNUSED[UNUSEDCOUNT]);
                        }
                        UNUSEDCOUNT++;
                    }
                }
                // Derived after all lines are read, as the end of the last top-level item.
                // Example: a last top-level struct at offset 16 gives 24, since GetOffset counts a
                // struct as 8 wide.
                if (HeaderSize == -1)
                    HeaderSize = GetOffset(-1);
                // Closes the file, so FixPlugin can recreate it once this thread has ended.
                sr.Close();
            }

            /// <summary>
            /// Splits the line on double quotes, so odd indexes hold values and even indexes the
            /// text before them. It returns the first value whose preceding text contains the name,
            /// ignoring case. For 'int name="Health" offset="4" /' the pieces are 'int name=',
            /// 'Health', ' offset=', '4' and ' /', so offset yields 4. A name also matches a longer
            /// earlier attribute that contains it.
            /// </summary>
            public string GetValue(string ReadLine, string ValueName)
            {
                string[] args = ReadLine.Split('"');
                for (int i = 1; i < args.Length; i += 2)
                    if (args[i - 1].ToLower().Contains(ValueName.ToLower()))
                        return args[i];
                // Returned when no attribute matches. Callers rely on int.Parse failing on this
                // text to reach their fallbacks, and on it not equalling true to read visible as
                // false.
                return "Could Not Read String";
            }

            /// <summary>
            /// Derives the next free offset inside a parent struct: the end of the last field
            /// already placed there. It walks the parent's own item list (the top-level list for
            /// a parentIndex of -1) from the newest entry backwards. For each entry's type, it
            /// searches that type's array from newest to oldest for an element whose ParentRef
            /// equals parentIndex, and returns that element's Offset plus a fixed width for the
            /// type. Example: if the newest match is an int at offset 12, the result is 16.
            /// </summary>
            public int GetOffset(int parentIndex)
            {
                // A parentIndex of -1 selects the top-level list; any other value must be a filled
                // REFLEXIVES slot.
                List<BaseClass> list = parentIndex == -1 ? itemlist : REFLEXIVES[parentIndex].itemlist;
                // i counts back from the newest entry. Normally the newest entry decides the
                // result, and older entries are tried only when no element of the newest entry's
                // type has this ParentRef.
                for (int i = 0; i < list.Count; i++)
                {
                    // The newest entry's type chooses the typed array, and the newest element of
                    // that type in this parent is that entry itself.
                    switch (list[list.Count - i - 1].Attributes)
                    {
                        // Widths by kind: 1 for bitmask8, byte, ubyte and enum8; 2 for bitmask16,
                        // enum16, short and ushort. Bitmask32, enum32, float, id, int, uint,
                        // stringid, tag and undefined take 4, and the string kinds 32, 64 or 256
                        // as named. A struct takes 8, and an unused block its own size.
                        case BaseClass.ObjectAttributes.Bitmask8:
                            for (int j = 1; j < BITMASK8COUNT + 1; j++)
                                if (BITMASK8[BITMASK8COUNT - j].ParentRef == parentIndex)
                                    return BITMASK8[BITMASK8COUNT - j].Offset + 1;
                            break;
                        case BaseClass.ObjectAttributes.Bitmask16:
                            for (int j = 1; j < BITMASK16COUNT + 1; j++)
                                if (BITMASK16[BITMASK16COUNT - j].ParentRef == parentIndex)
                                    return BITMASK16[BITMASK16COUNT - j].Offset + 2;
                            break;
                        case BaseClass.ObjectAttributes.Bitmask32:
                            for (int j = 1; j < BITMASK32COUNT + 1; j++)
                                if (BITMASK32[BITMASK32COUNT - j].ParentRef == parentIndex)
                                    return BITMASK32[BITMASK32COUNT - j].Offset + 4;
                            break;
                        case BaseClass.ObjectAttributes.Byte:
                            for (int j = 1; j < BYTECOUNT + 1; j++)
                                if (BYTE[BYTECOUNT - j].ParentRef == parentIndex)
                                    return BYTE[BYTECOUNT - j].Offset + 1;
                            break;
                        case BaseClass.ObjectAttributes.Enum8:
                            for (int j = 1; j < ENUM8COUNT + 1; j++)
                                if (ENUM8[ENUM8COUNT - j].ParentRef == parentIndex)
                                    return ENUM8[ENUM8COUNT - j].Offset + 1;
                            break;
                        case BaseClass.ObjectAttributes.Enum16:
                            for (int j = 1; j < ENUM16COUNT + 1; j++)
                                if (ENUM16[ENUM16COUNT - j].ParentRef == parentIndex)
                                    return ENUM16[ENUM16COUNT - j].Offset + 2;
                            break;
                        case BaseClass.ObjectAttributes.Enum32:
                            for (int j = 1; j < ENUM32COUNT + 1; j++)
                                if (ENUM32[ENUM32COUNT - j].ParentRef == parentIndex)
                                    return ENUM32[ENUM32COUNT - j].Offset + 4;
                            break;
                        case BaseClass.ObjectAttributes.Float:
                            for (int j = 1; j < FLOATCOUNT + 1; j++)
                                if (FLOAT[FLOATCOUNT - j].ParentRef == parentIndex)
                                    return FLOAT[FLOATCOUNT - j].Offset + 4;
                            break;
                        case BaseClass.ObjectAttributes.Id:
                            for (int j = 1; j < IDCOUNT + 1; j++)
                                if (ID[IDCOUNT - j].ParentRef == parentIndex)
                                    return ID[IDCOUNT - j].Offset + 4;
                            break;
                        case BaseClass.ObjectAttributes.Int:
                            for (int j = 1; j < INTCOUNT + 1; j++)
                                if (INT[INTCOUNT - j].ParentRef == parentIndex)
                                    return INT[INTCOUNT - j].Offset + 4;
                            break;
                        // A nested struct counts as 8 wide in its parent, whatever its own Size
                        // is; Size is derived from the struct's own children.
                        case BaseClass.ObjectAttributes.Reflexive:
                            for (int j = 1; j < REFLEXIVECOUNT + 1; j++)
                                if (REFLEXIVES[REFLEXIVECOUNT - j].ParentRef == parentIndex)
                                    return REFLEXIVES[REFLEXIVECOUNT - j].Offset + 8;
                            break;
                        case BaseClass.ObjectAttributes.Short:
                            for (int j = 1; j < SHORTCOUNT + 1; j++)
                                if (SHORT[SHORTCOUNT - j].ParentRef == parentIndex)
                                    return SHORT[SHORTCOUNT - j].Offset + 2;
                            break;
                        case BaseClass.ObjectAttributes.UShort:
                            for (int j = 1; j < USHORTCOUNT + 1; j++)
                                if (USHORT[USHORTCOUNT - j].ParentRef == parentIndex)
                                    return USHORT[USHORTCOUNT - j].Offset + 2;
                            break;
                        case BaseClass.ObjectAttributes.String256:
                            for (int j = 1; j < STRING256COUNT + 1; j++)
                                if (STRING256[STRING256COUNT - j].ParentRef == parentIndex)
                                    return STRING256[STRING256COUNT - j].Offset + 256;
                            break;
                        case BaseClass.ObjectAttributes.String32:
                            for (int j = 1; j < STRING32COUNT + 1; j++)
                                if (STRING32[STRING32COUNT - j].ParentRef == parentIndex)
                                    return STRING32[STRING32COUNT - j].Offset + 32;
                            break;
                        case BaseClass.ObjectAttributes.StringId:
                            for (int j = 1; j < STRINGIDCOUNT + 1; j++)
                                if (STRINGID[STRINGIDCOUNT - j].ParentRef == parentIndex)
                                    return STRINGID[STRINGIDCOUNT - j].Offset + 4;
                            break;
                        case BaseClass.ObjectAttributes.Tag:
                            for (int j = 1; j < TAGCOUNT + 1; j++)
                                if (TAG[TAGCOUNT - j].ParentRef == parentIndex)
                                    return TAG[TAGCOUNT - j].Offset + 4;
                            break;
                        case BaseClass.ObjectAttributes.UByte:
                            for (int j = 1; j < UBYTECOUNT + 1; j++)
                                if (UBYTE[UBYTECOUNT - j].ParentRef == parentIndex)
                                    return UBYTE[UBYTECOUNT - j].Offset + 1;
                            break;
                        case BaseClass.ObjectAttributes.UInt:
                            for (int j = 1; j < UINTCOUNT + 1; j++)
                                if (UINT[UINTCOUNT - j].ParentRef == parentIndex)
                                    return UINT[UINTCOUNT - j].Offset + 4;
                            break;
                        case BaseClass.ObjectAttributes.Undefined:
                            for (int j = 1; j < UNDEFINEDCOUNT + 1; j++)
                                if (UNDEFINED[UNDEFINEDCOUNT - j].ParentRef == parentIndex)
                                    return UNDEFINED[UNDEFINEDCOUNT - j].Offset + 4;
                            break;
                        case BaseClass.ObjectAttributes.Unicode256:
                            for (int j = 1; j < UNICODE256COUNT + 1; j++)
                                if (UNICODE256[UNICODE256COUNT - j].ParentRef == parentIndex)
                                    return UNICODE256[UNICODE256COUNT - j].Offset + 256;
                            break;
                        case BaseClass.ObjectAttributes.Unicode64:
                            for (int j = 1; j < UNICODE64COUNT + 1; j++)
                                if (UNICODE64[UNICODE64COUNT - j].ParentRef == parentIndex)
                                    return UNICODE64[UNICODE64COUNT - j].Offset + 64;
                            break;
                        // The only width read from the record: an unused block at offset 40 with
                        // size 12 puts the next field at 52.
                        case BaseClass.ObjectAttributes.Unused:
                            for (int j = 1; j < UNUSEDCOUNT + 1; j++)
                                if (UNUSED[UNUSEDCOUNT - j].ParentRef == parentIndex)
                                    return UNUSED[UNUSEDCOUNT - j].Offset + UNUSED[UNUSEDCOUNT - j].Size;
                            break;
                    }
                }
                // Reached for an empty list or when no match is found, so the first item of any
                // struct, or of the top level, starts at 0.
                return 0;
            }

            /// <summary>
            /// Counts occurrences of an ASCII string in the file's raw bytes, overlapping ones
            /// included, so "aa" occurs 3 times in "aaaa".
            /// </summary>
            public int GetAmountOfType(string path, string type)
            {
                int count = 0;
                // Opened with ReadWrite access and ReadWrite sharing, so another handle may have
                // the file open at the same time.
                BinaryReader br = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite));
                // Tries every start position where the whole string fits; for a 10-byte file and a
                // 3-character type, that is positions 0 to 7.
                for (int i = 0; i < br.BaseStream.Length - (type.Length - 1); i++)
                {
                    // Seeks to each position, so every window is read fresh from the stream: one
                    // seek and one short read per start position.
                    br.BaseStream.Position = i;
                    // The bytes are decoded as ASCII and compared with ordinary string equality,
                    // so the match is exact and case-sensitive.
                    if (System.Text.Encoding.ASCII.GetString(br.ReadBytes(type.Length)) == type) count++;
                }
                br.Close();
                return count;
            }

            /// <summary>
            /// The counting pass. It reads the file with the same loop bound, trimming and prefix
            /// tests as ParseENT2 but only increments counters. It then allocates each array at its
            /// count and zeroes the counters. Both passes must agree on which lines match which
            /// kind and which lines the option loops consume; if the fill pass finds more of a kind
            /// than was counted, it indexes past that array's end.
            /// </summary>
            public void RefreshDeclarations(string entpath)
            {
                #region Search Pattern Information

                // Zeroed first because the loop below only ever increments them.
                BITMASK8COUNT = 0;
                BITMASK8CHILDRENCOUNT = 0;
                BITMASK16COUNT = 0;
                BITMASK16CHILDRENCOUNT = 0;
                BITMASK32COUNT = 0;
                BITMASK32CHILDRENCOUNT = 0;
                BYTECOUNT = 0;
                ENUM8COUNT = 0;
                ENUM8CHILDRENCOUNT = 0;
                ENUM16COUNT = 0;
                ENUM16CHILDRENCOUNT = 0;
                ENUM32COUNT = 0;
                ENUM32CHILDRENCOUNT = 0;
                FLOATCOUNT = 0;
                IDCOUNT = 0;
                INTCOUNT = 0;
                REFLEXIVECOUNT = 0;
                SHORTCOUNT = 0;
                STRING32COUNT = 0;
                STRING256COUNT = 0;
                STRINGIDCOUNT = 0;
                TAGCOUNT = 0;
                UBYTECOUNT = 0;
                UINTCOUNT = 0;
                UNDEFINEDCOUNT = 0;
                UNICODE64COUNT = 0;
                UNICODE256COUNT = 0;
                UNUSEDCOUNT = 0;
                USHORTCOUNT = 0;
                #endregion

                // The same mapping of angle brackets to underscores as in ParseENT2, so both
                // passes read the same file.
                sr = new StreamReader(entpath.Replace('<', '_').Replace('>', '_'));
                RichTextBox rb = new RichTextBox(); 
                rb.Text = sr.ReadToEnd(); 
                int lines = rb.Lines.Length; 
                sr.BaseStream.Position = 0; // lame way to get it to read the file another way to instead load a text copy of the plugin
                itemlist = new List<BaseClass>(lines - 1);// Create a list with a constant capacity based on how many lines are in the original stream
                // The same bound and the same i++ bookkeeping as the fill pass, so both passes
                // stop after the same lines.
                for (int i = 0; i < lines - 1; i++)
                {
                    string tmpStr = sr.ReadLine(); // Read the text line
                    if (tmpStr == "</plugin>") // end of file, stop reading
                        break;
                    tmpStr = FixString(tmpStr);
                    if (tmpStr.Length < 3)
                        continue;
                    tmpStr = tmpStr.Substring(1, tmpStr.Length - 2);
                    // Counts opening lines only; a /struct line fails the prefix test.
                    if (tmpStr.Length > 6 && tmpStr.Substring(0, 6) == "struct")
                        REFLEXIVECOUNT++;
                    if (tmpStr.Length > 3 && tmpStr.Substring(0, 3) == "tag")
                        TAGCOUNT++;
                    if (tmpStr.Length > 2 && tmpStr.Substring(0, 2) == "id")
                        IDCOUNT++;
                    if (tmpStr.Length > 8 && tmpStr.Substring(0, 8) == "stringid")
                        STRINGIDCOUNT++;
                    if (tmpStr.Length > 9 && tmpStr.Substring(0, 9) == "unicode64")
                        UNICODE64COUNT++;
                    if (tmpStr.Length > 10 && tmpStr.Substring(0, 10) == "unicode256")
                        UNICODE256COUNT++;
                    if (tmpStr.Length > 8 && tmpStr.Substring(0, 8) == "string32")
                        STRING32COUNT++;
                    if (tmpStr.Length > 9 && tmpStr.Substring(0, 9) == "string256")
                        STRING256COUNT++;
                    // Reads ahead over option lines exactly as the fill pass does, so the lines
                    // consumed here match what ParseENT2 will see. Every option line is counted,
                    // even one whose value later fails to parse.
                    if (tmpStr.Length > 8 && tmpStr.Substring(0, 8) == "bitmask8")
                    {
                        if (!tmpStr.Contains("</bitmask8"))
                        {
                            for (int j = 0; j < 200; j++)
                            {
                                try
                                {
                                    if (tmpStr.Substring(tmpStr.Length - 1, 1) == "/")
                                        break;
                                    string tmpStr2 = sr.ReadLine();
                                    tmpStr2 = FixString(tmpStr2);
                                    tmpStr2 = tmpStr2.Substring(1, tmpStr2.Length - 2);
                                    if (tmpStr2.Length > 6 && tmpStr2.Substring(0, 6) == "option")
                                    {
                                        // One slot per option line. When values fail to parse, the
                                        // fill pass fills fewer slots than counted.
                                        BITMASK8CHILDRENCOUNT++;
                                        i++;
                                    }
                                    if (tmpStr2 == "/bitmask8")
                                    {
                                        i++;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        BITMASK8COUNT++;
                    }
                    if (tmpStr.Length > 9 && tmpStr.Substring(0, 9) == "bitmask16")
                    {
                        if (!tmpStr.Contains("</bitmask16"))
                        {
                            for (int j = 0; j < 200; j++)
                            {
                                try
                                {
                                    if (tmpStr.Substring(tmpStr.Length - 1, 1) == "/")
                                        break;
                                    string tmpStr2 = sr.ReadLine();
                                    tmpStr2 = FixString(tmpStr2);
                                    tmpStr2 = tmpStr2.Substring(1, tmpStr2.Length - 2);
                                    if (tmpStr2.Length > 6 && tmpStr2.Substring(0, 6) == "option")
                                    {
                                        BITMASK16CHILDRENCOUNT++;
                                        i++;
                                    }
                                    if (tmpStr2 == "/bitmask16")
                                    {
                                        i++;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        BITMASK16COUNT++;
                    }
                    if (tmpStr.Length > 9 && tmpStr.Substring(0, 9) == "bitmask32")
                    {
                        if (!tmpStr.Contains("</bitmask32"))
                        {
                            for (int j = 0; j < 200; j++)
                            {
                                try
                                {
                                    if (tmpStr.Substring(tmpStr.Length - 1, 1) == "/")
                                        break;
                                    string tmpStr2 = sr.ReadLine();
                                    tmpStr2 = FixString(tmpStr2);
                                    tmpStr2 = tmpStr2.Substring(1, tmpStr2.Length - 2);
                                    if (tmpStr2.Length > 6 && tmpStr2.Substring(0, 6) == "option")
                                    {
                                        BITMASK32CHILDRENCOUNT++;
                                        i++;
                                    }
                                    if (tmpStr2 == "/bitmask32")
                                    {
                                        i++;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        BITMASK32COUNT++;
                    }
                    // Here too short and ushort are separate tests, as are byte and ubyte and int
                    // and uint; each unsigned name begins with u, so its signed prefix test does
                    // not match it.
                    if (tmpStr.Length > 5 && tmpStr.Substring(0, 5) == "float")
                        FLOATCOUNT++;
                    if (tmpStr.Length > 5 && tmpStr.Substring(0, 5) == "short")
                        SHORTCOUNT++;
                    if (tmpStr.Length > 6 && tmpStr.Substring(0, 6) == "ushort")
                        USHORTCOUNT++;
                    if (tmpStr.Length > 3 && tmpStr.Substring(0, 3) == "int")
                        INTCOUNT++;
                    if (tmpStr.Length > 4 && tmpStr.Substring(0, 4) == "uint")
                        UINTCOUNT++;
                    if (tmpStr.Length > 4 && tmpStr.Substring(0, 4) == "byte")
                        BYTECOUNT++;
                    if (tmpStr.Length > 5 && tmpStr.Substring(0, 5) == "ubyte")
                        UBYTECOUNT++;
                    if (tmpStr.Length > 5 && tmpStr.Substring(0, 5) == "enum8")
                    {
                        if (!tmpStr.Contains("</enum8"))
                        {
                            for (int j = 0; j < 200; j++)
                            {
                                try
                                {
                                    if (tmpStr.Substring(tmpStr.Length - 1, 1) == "/")
                                        break;
                                    string tmpStr2 = sr.ReadLine();
                                    tmpStr2 = FixString(tmpStr2);
                                    tmpStr2 = tmpStr2.Substring(1, tmpStr2.Length - 2);
                                    if (tmpStr2.Length > 6 && tmpStr2.Substring(0, 6) == "option")
                                    {
                                        ENUM8CHILDRENCOUNT++;
                                        i++;
                                    }
                                    if (tmpStr2 == "/enum8")
                                    {
                                        i++;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        ENUM8COUNT++;
                    }
                    if (tmpStr.Length > 6 && tmpStr.Substring(0, 6) == "enum16")
                    {
                        if (!tmpStr.Contains("</enum16"))
                        {
                            for (int j = 0; j < 200; j++)
                            {
                                try
                                {
                                    if (tmpStr.Substring(tmpStr.Length - 1, 1) == "/")
                                        break;
                                    string tmpStr2 = sr.ReadLine();
                                    tmpStr2 = FixString(tmpStr2);
                                    tmpStr2 = tmpStr2.Substring(1, tmpStr2.Length - 2);
                                    if (tmpStr2.Length > 6 && tmpStr2.Substring(0, 6) == "option")
                                    {
                                        ENUM16CHILDRENCOUNT++;
                                        i++;
                                    }
                                    if (tmpStr2 == "/enum16")
                                    {
                                        i++;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        ENUM16COUNT++;
                    }
                    if (tmpStr.Length > 6 && tmpStr.Substring(0, 6) == "enum32")
                    {
                        if (!tmpStr.Contains("</enum32"))
                        {
                            for (int j = 0; j < 200; j++)
                            {
                                try
                                {
                                    if (tmpStr.Substring(tmpStr.Length - 1, 1) == "/")
                                        break;
                                    string tmpStr2 = sr.ReadLine();
                                    tmpStr2 = FixString(tmpStr2);
                                    tmpStr2 = tmpStr2.Substring(1, tmpStr2.Length - 2);
                                    if (tmpStr2.Length > 6 && tmpStr2.Substring(0, 6) == "option")
                                    {
                                        ENUM32CHILDRENCOUNT++;
                                        i++;
                                    }
                                    if (tmpStr2 == "/enum32")
                                    {
                                        i++;
                                        break;
                                    }
                                }
                                catch { }
                            }
                        }
                        ENUM32COUNT++;
                    }
                    if (tmpStr.Length > 9 && tmpStr.Substring(0, 9) == "undefined")
                        UNDEFINEDCOUNT++;
                    // Counted even when the size is missing, in which case the fill pass leaves
                    // this slot to be reused or unfilled.
                    if (tmpStr.Length > 6 && tmpStr.Substring(0, 6) == "unused")
                        UNUSEDCOUNT++;
                }
                // Closes this reader; ParseENT2 opens a new one on the same file for the fill
                // pass.
                sr.Close();
                // Each array gets exactly its counted size, and its slots stay null until the fill
                // pass creates each record. A kind with a count of 0 gets an empty array.
                BITMASK8 = new Bitmask8[BITMASK8COUNT];
                BITMASK8CHILDREN = new Bitmask8Children[BITMASK8CHILDRENCOUNT];
                BITMASK16 = new Bitmask16[BITMASK16COUNT];
                BITMASK16CHILDREN = new Bitmask16Children[BITMASK16CHILDRENCOUNT];
                BITMASK32 = new Bitmask32[BITMASK32COUNT];
                BITMASK32CHILDREN = new Bitmask32Children[BITMASK32CHILDRENCOUNT];
                BYTE = new Byte[BYTECOUNT];
                ENUM8 = new Enum8[ENUM8COUNT];
                ENUM8CHILDREN = new Enum8Children[ENUM8CHILDRENCOUNT];
                ENUM16 = new Enum16[ENUM16COUNT];
                ENUM16CHILDREN = new Enum16Children[ENUM16CHILDRENCOUNT];
                ENUM32 = new Enum32[ENUM32COUNT];
                ENUM32CHILDREN = new Enum32Children[ENUM32CHILDRENCOUNT];
                FLOAT = new Float[FLOATCOUNT];
                ID = new Id[IDCOUNT];
                INT = new Int[INTCOUNT];
                REFLEXIVES = new Reflexives[REFLEXIVECOUNT];
                SHORT = new Short[SHORTCOUNT];
                STRING32 = new String32[STRING32COUNT];
                STRING256 = new String256[STRING256COUNT];
                STRINGID = new StringID[STRINGIDCOUNT];
                TAG = new Tag[TAGCOUNT];
                UBYTE = new UByte[UBYTECOUNT];
                UINT = new UInt[UINTCOUNT];
                UNDEFINED = new Undefined[UNDEFINEDCOUNT];
                UNICODE64 = new Unicode64[UNICODE64COUNT];
                UNICODE256 = new Unicode256[UNICODE256COUNT];
                UNUSED = new Unused[UNUSEDCOUNT];
                USHORT = new UShort[USHORTCOUNT];
                // Zeroed again so that in ParseENT2 each count starts as the index of the first
                // free slot.
                BITMASK8COUNT = 0;
                BITMASK8CHILDRENCOUNT = 0;
                BITMASK16COUNT = 0;
                BITMASK16CHILDRENCOUNT = 0;
                BITMASK32COUNT = 0;
                BITMASK32CHILDRENCOUNT = 0;
                BYTECOUNT = 0;
                ENUM8COUNT = 0;
                ENUM8CHILDRENCOUNT = 0;
                ENUM16COUNT = 0;
                ENUM16CHILDRENCOUNT = 0;
                ENUM32COUNT = 0;
                ENUM32CHILDRENCOUNT = 0;
                FLOATCOUNT = 0;
                IDCOUNT = 0;
                INTCOUNT = 0;
                REFLEXIVECOUNT = 0;
                SHORTCOUNT = 0;
                STRING32COUNT = 0;
                STRING256COUNT = 0;
                STRINGIDCOUNT = 0;
                TAGCOUNT = 0;
                UBYTECOUNT = 0;
                UINTCOUNT = 0;
                UNDEFINEDCOUNT = 0;
                UNICODE64COUNT = 0;
                UNICODE256COUNT = 0;
                UNUSEDCOUNT = 0;
                USHORTCOUNT = 0;
            }

            /// <summary>
            /// The common base for every record that can sit in an item list. Attributes tags the
            /// concrete kind, and both WriteSubItems and GetOffset switch on it before downcasting.
            /// </summary>
            public class BaseClass
            {
                public ObjectAttributes Attributes;

                /// <summary>
                /// Adding a kind takes a member here, a subclass that sets it in its constructor, a
                /// case in WriteSubItems and in GetOffset, and matching blocks in both parsing
                /// passes.
                /// </summary>
                public enum ObjectAttributes
                {
                    Reflexive, Tag, Id, StringId, Unicode64, Unicode256, String32
                    , String256, Bitmask8, Bitmask16, Bitmask32, Float, Short
                    , UShort, Int, UInt, Byte, UByte, Enum8, Enum16, Enum32
                    , Undefined, Unused
                };
            }

            /// <summary>
            /// A struct. It is written as a struct element, counts as 8 wide in its parent's offset
            /// arithmetic and holds its own list of children.
            /// </summary>
            public class Reflexives : BaseClass
            {
                private List<BaseClass> _itemlist;
                /// <summary>
                /// Children in file order; the list is created when the struct's opening line is
                /// read.
                /// </summary>
                public List<BaseClass> itemlist { get { return _itemlist; } set { _itemlist = value; } }
                public string Name = "";
                public int Offset = 0;
                /// <summary>
                /// -1 while unknown; it is settled when the struct closes, from the end of its last
                /// child.
                /// </summary>
                public int Size = 0;
                /// <summary>
                /// Index of the enclosing struct in REFLEXIVES; -1 puts the struct in the top-level
                /// list.
                /// </summary>
                public int ParentRef = -1; // none
                public bool Visible = false;
                /// <summary>
                /// True from the opening line until a closing line; only open structs can receive
                /// new children.
                /// </summary>
                public bool open = false;

                public Reflexives()
                {
                    Attributes = ObjectAttributes.Reflexive;
                }
            }

            /// <summary>
            /// A tag field, 4 wide in GetOffset. As in the other field kinds, ParentRef indexes
            /// REFLEXIVES, and derived offsets start at 0 within each parent.
            /// </summary>
            public class Tag : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Tag()
                {
                    Attributes = ObjectAttributes.Tag;
                }
            }

            /// <summary>
            /// An id field, 4 wide in GetOffset and written as an id element.
            /// </summary>
            public class Id : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Id()
                {
                    Attributes = ObjectAttributes.Id;
                }
            }

            /// <summary>
            /// A stringid field, 4 wide in GetOffset; its Attributes value is StringId.
            /// </summary>
            public class StringID : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public StringID()
                {
                    Attributes = ObjectAttributes.StringId;
                }
            }

            /// <summary>
            /// A unicode64 field, 64 wide in GetOffset.
            /// </summary>
            public class Unicode64 : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Unicode64()
                {
                    Attributes = ObjectAttributes.Unicode64;
                }
            }

            /// <summary>
            /// A unicode256 field, 256 wide in GetOffset.
            /// </summary>
            public class Unicode256 : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Unicode256()
                {
                    Attributes = ObjectAttributes.Unicode256;
                }
            }

            /// <summary>
            /// A string32 field, 32 wide in GetOffset.
            /// </summary>
            public class String32 : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public String32()
                {
                    Attributes = ObjectAttributes.String32;
                }
            }

            /// <summary>
            /// A string256 field, 256 wide in GetOffset.
            /// </summary>
            public class String256 : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public String256()
                {
                    Attributes = ObjectAttributes.String256;
                }
            }

            /// <summary>
            /// A bitmask8 field, 1 wide in GetOffset. Children holds its options and stays null
            /// until the fill pass creates the list.
            /// </summary>
            public class Bitmask8 : BaseClass
            {
                public List<Bitmask8Children> Children;
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Bitmask8()
                {
                    Attributes = ObjectAttributes.Bitmask8;
                }
            }

            /// <summary>
            /// One option of a bitmask8; ParentBit is the owner's index in BITMASK8. It derives
            /// from BaseClass but is stored only in Children lists, never in an item list, so
            /// neither switch sees it.
            /// </summary>
            public class Bitmask8Children : BaseClass
            {
                public string Name = "";
                public int Value = 0;
                public int ParentBit = -1; // none
            }

            /// <summary>
            /// A bitmask16 field, 2 wide in GetOffset.
            /// </summary>
            public class Bitmask16 : BaseClass
            {
                public List<Bitmask16Children> Children;
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Bitmask16()
                {
                    Attributes = ObjectAttributes.Bitmask16;
                }
            }

            /// <summary>
            /// One option of a bitmask16, with ParentBit as the owner's index in BITMASK16.
            /// </summary>
            public class Bitmask16Children
            {
                public string Name = "";
                public int Value = 0;
                public int ParentBit = -1; // none
            }

            /// <summary>
            /// A bitmask32 field, 4 wide in GetOffset.
            /// </summary>
            public class Bitmask32 : BaseClass
            {
                public List<Bitmask32Children> Children;
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Bitmask32()
                {
                    Attributes = ObjectAttributes.Bitmask32;
                }
            }

            /// <summary>
            /// One option of a bitmask32; Value holds the low 32 bits of the parsed number.
            /// </summary>
            public class Bitmask32Children : BaseClass
            {
                public string Name = "";
                public int Value = 0;
                public int ParentBit = -1; // none
            }

            /// <summary>
            /// A float field, 4 wide in GetOffset.
            /// </summary>
            public class Float : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Float()
                {
                    Attributes = ObjectAttributes.Float;
                }
            }

            /// <summary>
            /// A ushort field, 2 wide in GetOffset.
            /// </summary>
            public class UShort : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public UShort()
                {
                    Attributes = ObjectAttributes.UShort;
                }
            }

            /// <summary>
            /// A short field, 2 wide in GetOffset.
            /// </summary>
            public class Short : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Short()
                {
                    Attributes = ObjectAttributes.Short;
                }
            }

            /// <summary>
            /// An int field, 4 wide in GetOffset.
            /// </summary>
            public class Int : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Int()
                {
                    Attributes = ObjectAttributes.Int;
                }
            }

            /// <summary>
            /// A uint field, 4 wide in GetOffset.
            /// </summary>
            public class UInt : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public UInt()
                {
                    Attributes = ObjectAttributes.UInt;
                }
            }

            /// <summary>
            /// A byte field, 1 wide in GetOffset. Inside BrokenPluginParser the name Byte refers to
            /// this nested type rather than to System.Byte, because nested types are found before
            /// names from using directives.
            /// </summary>
            public class Byte : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Byte()
                {
                    Attributes = ObjectAttributes.Byte;
                }
            }

            /// <summary>
            /// A ubyte field, 1 wide in GetOffset.
            /// </summary>
            public class UByte : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public UByte()
                {
                    Attributes = ObjectAttributes.UByte;
                }
            }

            /// <summary>
            /// An enum8 field, 1 wide in GetOffset, with its options in Children.
            /// </summary>
            public class Enum8 : BaseClass
            {
                public List<Enum8Children> Children;
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Enum8()
                {
                    Attributes = ObjectAttributes.Enum8;
                }
            }

            /// <summary>
            /// One option of an enum8, with ParentBit as the owner's index in ENUM8.
            /// </summary>
            public class Enum8Children
            {
                public string Name = "";
                public int Value = 0;
                public int ParentBit = -1; // none
            }

            /// <summary>
            /// An enum16 field, 2 wide in GetOffset.
            /// </summary>
            public class Enum16 : BaseClass
            {
                public List<Enum16Children> Children;
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Enum16()
                {
                    Attributes = ObjectAttributes.Enum16;
                }
            }

            public class Enum16Children
            {
                public string Name = "";
                public int Value = 0;
                public int ParentBit = -1; // none
            }

            /// <summary>
            /// An enum32 field, 4 wide in GetOffset.
            /// </summary>
            public class Enum32 : BaseClass
            {
                public List<Enum32Children> Children;
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Enum32()
                {
                    Attributes = ObjectAttributes.Enum32;
                }
            }

            public class Enum32Children
            {
                public string Name = "";
                public int Value = 0;
                public int ParentBit = -1; // none
            }

            /// <summary>
            /// An undefined field, 4 wide in GetOffset.
            /// </summary>
            public class Undefined : BaseClass
            {
                public string Name = "";
                public int Offset = 0;
                public int ParentRef = -1; // none
                public bool Visible = false;

                public Undefined()
                {
                    Attributes = ObjectAttributes.Undefined;
                }
            }

            /// <summary>
            /// A gap of Size. It is the only kind without Name or Visible, and the only one whose
            /// GetOffset width is read from the record.
            /// </summary>
            public class Unused : BaseClass
            {
                public int Offset = 0;
                public int Size = 0;
                public int ParentRef = -1; // none

                public Unused()
                {
                    Attributes = ObjectAttributes.Unused;
                }
            }
        }
    }
}
