/*
 * Builds a tree of typed field descriptions (name, offset, visibility, options, nested values)
 * from a plugin file, in one of two formats. ParsePlugin picks the path from the PluginType it is
 * given. ENT files are read as XML and every element goes through the recursive HandleNode. IFP
 * files are first loaded by BrokenPluginParser, and its item list is mapped by the recursive
 * RecursivelyParseIFP. Both paths fill the same ValueList, and the ENT path also fills the header
 * properties and Revisions.
 */
using System.Collections.Generic;
using System.Xml;
using static Eclipse_Developer.Map.Meta.Editors.Plugins.BrokenPluginFixer;

namespace Eclipse_Developer.Map.Meta.Editors.Plugins
{
    /// <summary>
    /// Holds the result of the most recent ParsePlugin call in its properties, so a caller reads
    /// TagClass, ValueList and the rest only after that call returns. A new call replaces ValueList
    /// but leaves header values from earlier calls in place unless the ENT branch overwrites them.
    /// </summary>
    public class PluginParser
    {
        /// <summary>
        /// Set only by the ENT branch, from the root element's author attribute; stays null on a
        /// new instance that parsed an IFP.
        /// </summary>
        private string _author;
        /// <summary>
        /// Read with int.Parse from the root's headersize attribute; zero until an ENT file is
        /// parsed.
        /// </summary>
        private int _headersize;
        /// <summary>
        /// Created fresh only in the ENT branch, so after an IFP or XML parse on a new instance it
        /// is still null, and callers must check before iterating.
        /// </summary>
        private List<mRevision> _revisions;
        /// <summary>
        /// Copied from the root element's class attribute in the ENT branch and not touched by the
        /// IFP path.
        /// </summary>
        private string _tagclass;
        /// <summary>
        /// Top-level parsed entries in file order; nested entries sit inside each mReflexive's
        /// Values rather than here.
        /// </summary>
        private List<mValue> _valuelist;
        /// <summary>
        /// Parsed with the invariant culture in the ENT branch; 0 until then.
        /// </summary>
        private float _version;

        /// <summary>
        /// Tag class read from an ENT root; unchanged by IFP parsing.
        /// </summary>
        public string TagClass
        {
            get { return this._tagclass; }
            set { this._tagclass = value; }
        }

        public string Author
        {
            get { return this._author; }
            set { this._author = value; }
        }

        public float Version
        {
            get { return this._version; }
            set { this._version = value; }
        }

        public int HeaderSize
        {
            get { return this._headersize; }
            set { this._headersize = value; }
        }

        /// <summary>
        /// Exposes the list object itself, so changes a caller makes to it are seen by this parser
        /// too.
        /// </summary>
        public List<mRevision> Revisions
        {
            get { return this._revisions; }
            set { this._revisions = value; }
        }

        /// <summary>
        /// Replaced with a new list at the start of every ParsePlugin call, so a reference kept
        /// from an earlier call keeps the old contents.
        /// </summary>
        public List<mValue> ValueList
        {
            get { return this._valuelist; }
            set { this._valuelist = value; }
        }

        /// <summary>
        /// Selects the branch in ParsePlugin; XML has no branch there, so passing it yields an
        /// empty ValueList and no header changes.
        /// </summary>
        public enum PluginType
        {
            ENT,
            IFP,
            XML
        }

        private PluginType _plugintype;

        /// <summary>
        /// Overwritten by ParsePlugin with the type it was called with, before any parsing happens.
        /// </summary>
        public PluginType Plugin_Type
        {
            get { return this._plugintype; }
            set { this._plugintype = value; }
        }

        /// <summary>
        /// Parses fileName as the given format into this instance. Exceptions from file loading,
        /// XML parsing, a missing attribute or an unparsable number leave the object half filled:
        /// ValueList holds whatever was added before the failure.
        /// </summary>
        public void ParsePlugin(string fileName, PluginType pluginType)
        {
            Plugin_Type = pluginType;
            // ValueList is reset before either branch runs, so entries from a previous file never
            // mix with the new ones.
            ValueList = new List<mValue>();

            if (Plugin_Type == PluginType.ENT)
            {
                //parse ENT, not IFP
                XmlDocument doc = new XmlDocument();
                // With no resolver, XmlDocument does not fetch external DTDs or entities that the
                // plugin file refers to.
                doc.XmlResolver = null;
                doc.Load(fileName);
                // The header attributes below are read from this root element; if one is missing
                // the indexer returns null and .Value throws a NullReferenceException.
                XmlElement root = doc.DocumentElement;

                //handle the headers right quick
                TagClass = root.Attributes["class"].Value;
                Author = root.Attributes["author"].Value;
                // float.Parse uses the invariant culture, so a version written "1.5" reads as 1.5
                // whatever the machine's culture, also where '.' is for grouping, as in German.
                Version = float.Parse(root.Attributes["version"].Value, System.Globalization.CultureInfo.InvariantCulture);
                // int.Parse here takes no culture argument, so it uses the current culture; plain
                // digits such as "340" read the same everywhere.
                HeaderSize = int.Parse(root.Attributes["headersize"].Value);
                // A new list per ENT parse, filled in document order from the revision elements.
                Revisions = new List<mRevision>();

                // Root children are visited in document order, so ValueList and Revisions keep the
                // order the file gives them.
                for (int i = 0; i < root.ChildNodes.Count; i++)
                {
                    // ChildNodes holds comment and text nodes as well as elements. Those reach
                    // HandleNode named "#comment" or "#text", fall to its default case and are
                    // dropped by the None check below. The "revision" test is lowercased, like
                    // the matching in HandleNode, so a "Revision" element is recorded as history.
                    if (root.ChildNodes[i].Name.ToLower() != "revision")
                    {
                        mValue HandledObject = HandleNode(root.ChildNodes[i]);
                        // HandleNode marks unknown elements by setting Attributes to None, and
                        // this check keeps them out of ValueList.
                        if (HandledObject.Attributes != mValue.ObjectAttributes.None)
                        {
                            ValueList.Add(HandledObject);
                        }
                    }
                    else
                    {
                        mRevision rev = new mRevision();
                        // A revision needs both author and version attributes; a missing one
                        // throws in the same way as a missing header attribute.
                        rev.Author = root.ChildNodes[i].Attributes["author"].Value;
                        rev.Version = float.Parse(root.ChildNodes[i].Attributes["version"].Value, System.Globalization.CultureInfo.InvariantCulture);
                        // InnerText joins all text beneath the revision element, so the element's
                        // text content becomes the description.
                        rev.Description = root.ChildNodes[i].InnerText;
                        Revisions.Add(rev);
                    }
                }
            }
            else if (Plugin_Type == PluginType.IFP)
            {
                //parse IFP
                BrokenPluginParser parser = new BrokenPluginParser();
                // The file is loaded by the other parser first, and its itemlist is then available
                // for mapping.
                parser.ParsePluginIntoMemory(fileName);
                // Fills ValueList in place; only the value tree is built for IFP, and the header
                // properties are left as they were.
                RecursivelyParseIFP(parser.itemlist, ValueList);
            }
        }

        /// <summary>
        /// Leaves every field at its default (null or zero) until ParsePlugin is called.
        /// </summary>
        public PluginParser()
        {
        }

        #region Parser

        /// <summary>
        /// Turns one XML element into the matching mValue subtype, going down through structure
        /// elements. Element names are compared after ToLower, so "Int32" and "int32" both match,
        /// and each group of case labels lists the accepted spellings for one type.
        /// </summary>
        private mValue HandleNode(XmlNode xmlNode)
        {
            // Comment and text nodes arrive here named "#comment" and "#text"; they match no case
            // and reach the default branch.
            switch (xmlNode.Name.ToLower())
            {
                case "reflexive":
                case "structure":
                case "reflex":
                case "struct":
                    // A structure needs name, offset, size and visible attributes; its children
                    // are parsed by calling this method again for each child.
                    mReflexive reflex = new mReflexive();
                    reflex.Name = xmlNode.Attributes["name"].Value;
                    reflex.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    reflex.Size = int.Parse(xmlNode.Attributes["size"].Value);
                    // bool.Parse accepts only "true" or "false" in any letter case, with
                    // surrounding whitespace; a value such as "1" or "yes" throws FormatException.
                    reflex.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    reflex.Values = new List<mValue>();
                    // Children are kept in document order; nesting depth is limited only by the
                    // call stack, since each nested structure adds one recursive call.
                    for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
                    {
                        mValue HandledNode = HandleNode(xmlNode.ChildNodes[i]);
                        // Same None filter as in ParsePlugin, so comments and unknown elements
                        // inside a structure are dropped instead of being stored.
                        if (HandledNode.Attributes != mValue.ObjectAttributes.None)
                        {
                            reflex.Values.Add(HandledNode);
                        }
                    }
                    return reflex;

                // Tag references carry only name, offset and visibility; any child elements are
                // ignored.
                case "tagref":
                case "tag":
                    mTagRef tag = new mTagRef();
                    tag.Name = xmlNode.Attributes["name"].Value;
                    tag.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    tag.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return tag;

                case "ident":
                case "id":
                case "tagid":
                    mIdent id = new mIdent();
                    id.Name = xmlNode.Attributes["name"].Value;
                    id.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    id.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return id;

                case "sid":
                case "stringid":
                case "stringidentifier":
                    mStringID sid = new mStringID();
                    sid.Name = xmlNode.Attributes["name"].Value;
                    sid.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    sid.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return sid;

                case "bitmask8":
                case "bit8":
                    mBitmask8 mask8 = new mBitmask8();
                    mask8.Name = xmlNode.Attributes["name"].Value;
                    mask8.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    mask8.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    mask8.Options = new List<mBitOption>();
                    // Only child elements named "option" (any case) become bit options; comments,
                    // text and other elements are skipped with no error.
                    foreach (XmlNode node in xmlNode.ChildNodes)
                    {
                        if (node.Name.ToLower() == "option")
                        {
                            mBitOption opt = new mBitOption();
                            opt.Name = node.Attributes["name"].Value;
                            // The option's value attribute is stored as BitIndex, so value="3"
                            // describes bit 3 and not a mask of 3.
                            opt.BitIndex = int.Parse(node.Attributes["value"].Value);
                            mask8.Options.Add(opt);
                        }
                    }
                    return mask8;

                case "bitmask16":
                case "bit16":
                    mBitmask16 mask16 = new mBitmask16();
                    mask16.Name = xmlNode.Attributes["name"].Value;
                    mask16.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    mask16.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    mask16.Options = new List<mBitOption>();
                    foreach (XmlNode node in xmlNode.ChildNodes)
                    {
                        if (node.Name.ToLower() == "option")
                        {
                            mBitOption opt = new mBitOption();
                            opt.Name = node.Attributes["name"].Value;
                            opt.BitIndex = int.Parse(node.Attributes["value"].Value);
                            mask16.Options.Add(opt);
                        }
                    }
                    return mask16;

                case "bitmask32":
                case "bit32":
                    mBitmask32 mask32 = new mBitmask32();
                    mask32.Name = xmlNode.Attributes["name"].Value;
                    mask32.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    mask32.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    mask32.Options = new List<mBitOption>();
                    foreach (XmlNode node in xmlNode.ChildNodes)
                    {
                        if (node.Name.ToLower() == "option")
                        {
                            mBitOption opt = new mBitOption();
                            opt.Name = node.Attributes["name"].Value;
                            opt.BitIndex = int.Parse(node.Attributes["value"].Value);
                            mask32.Options.Add(opt);
                        }
                    }
                    return mask32;

                // The enum types take no alias spellings: only enum8, enum16 and enum32 match.
                case "enum8":
                    mEnum8 enum8 = new mEnum8();
                    enum8.Name = xmlNode.Attributes["name"].Value;
                    enum8.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    enum8.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    enum8.Options = new List<mEnumOption>();
                    foreach (XmlNode node in xmlNode.ChildNodes)
                    {
                        if (node.Name.ToLower() == "option")
                        {
                            mEnumOption opt = new mEnumOption();
                            opt.Name = node.Attributes["name"].Value;
                            // For enums the value attribute is the stored number itself, so
                            // value="3" means the field holds 3.
                            opt.Value = int.Parse(node.Attributes["value"].Value);
                            enum8.Options.Add(opt);
                        }
                    }
                    return enum8;

                case "enum16":
                    mEnum16 enum16 = new mEnum16();
                    enum16.Name = xmlNode.Attributes["name"].Value;
                    enum16.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    enum16.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    enum16.Options = new List<mEnumOption>();
                    foreach (XmlNode node in xmlNode.ChildNodes)
                    {
                        if (node.Name.ToLower() == "option")
                        {
                            mEnumOption opt = new mEnumOption();
                            opt.Name = node.Attributes["name"].Value;
                            opt.Value = int.Parse(node.Attributes["value"].Value);
                            enum16.Options.Add(opt);
                        }
                    }
                    return enum16;

                case "enum32":
                    mEnum32 enum32 = new mEnum32();
                    enum32.Name = xmlNode.Attributes["name"].Value;
                    enum32.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    enum32.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    enum32.Options = new List<mEnumOption>();
                    foreach (XmlNode node in xmlNode.ChildNodes)
                    {
                        if (node.Name.ToLower() == "option")
                        {
                            mEnumOption opt = new mEnumOption();
                            opt.Name = node.Attributes["name"].Value;
                            opt.Value = int.Parse(node.Attributes["value"].Value);
                            enum32.Options.Add(opt);
                        }
                    }
                    return enum32;

                // Primitive entries share one pattern: name, offset and visible are required, and
                // nothing else on the element is read.
                case "int8":
                case "byte":
                    mByte mbyte = new mByte();
                    mbyte.Name = xmlNode.Attributes["name"].Value;
                    mbyte.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    mbyte.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return mbyte;

                case "int16":
                case "short":
                    mInt16 mint16 = new mInt16();
                    mint16.Name = xmlNode.Attributes["name"].Value;
                    mint16.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    mint16.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return mint16;

                case "uint16":
                case "ushort":
                    mUInt16 muint16 = new mUInt16();
                    muint16.Name = xmlNode.Attributes["name"].Value;
                    muint16.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    muint16.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return muint16;

                case "int32":
                // The aliases "long" and "int" both produce mInt32, and "ulong" and "uint" below
                // both produce mUInt32.
                case "long":
                case "int":
                    mInt32 mint32 = new mInt32();
                    mint32.Name = xmlNode.Attributes["name"].Value;
                    mint32.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    mint32.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return mint32;

                case "uint32":
                case "ulong":
                case "uint":
                    mUInt32 muint32 = new mUInt32();
                    muint32.Name = xmlNode.Attributes["name"].Value;
                    muint32.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    muint32.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return muint32;

                case "single":
                case "float":
                    mFloat mfloat = new mFloat();
                    mfloat.Name = xmlNode.Attributes["name"].Value;
                    mfloat.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    mfloat.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return mfloat;

                case "string32":
                case "32string":
                    mString32 string32 = new mString32();
                    string32.Name = xmlNode.Attributes["name"].Value;
                    string32.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    string32.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return string32;

                case "string256":
                case "256string":
                    mString256 string256 = new mString256();
                    string256.Name = xmlNode.Attributes["name"].Value;
                    string256.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    string256.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return string256;

                case "unic64":
                case "unicode64":
                case "64unic":
                case "64unicode":
                    mUnicode64 municode64 = new mUnicode64();
                    municode64.Name = xmlNode.Attributes["name"].Value;
                    municode64.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    municode64.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return municode64;

                case "unic256":
                case "unicode256":
                case "256unic":
                case "256unicode":
                    mUnicode256 municode256 = new mUnicode256();
                    municode256.Name = xmlNode.Attributes["name"].Value;
                    municode256.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    municode256.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return municode256;

                // "undefined" and "unknown" both produce mUndefined with the usual name, offset
                // and visible attributes.
                case "undefined":
                case "unknown":
                    mUndefined mundefined = new mUndefined();
                    mundefined.Name = xmlNode.Attributes["name"].Value;
                    mundefined.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    mundefined.Visible = bool.Parse(xmlNode.Attributes["visible"].Value);
                    return mundefined;

                case "unused":
                case "blank":
                    // Unused entries read only offset and size; a name or visible attribute on the
                    // element is ignored.
                    mUnused munused = new mUnused();
                    munused.Offset = int.Parse(xmlNode.Attributes["offset"].Value);
                    munused.Size = int.Parse(xmlNode.Attributes["size"].Value);
                    return munused;

                // Any other element name, including "#comment", "#text" and "option" outside a
                // bitmask or enum, gives a bare mValue.
                default:
                    mValue invalidnode = new mValue();
                    // Setting None here is what lets both callers tell this placeholder apart from
                    // real entries and skip it.
                    invalidnode.Attributes = mValue.ObjectAttributes.None;
                    return invalidnode;
            }
        }

        /// <summary>
        /// Maps items from BrokenPluginParser to the same mValue types the XML path produces,
        /// adding them to valueList in the order of itemlist. It recurses for reflexives, so the
        /// output tree mirrors the input tree.
        /// </summary>
        private void RecursivelyParseIFP(List<BrokenPluginParser.BaseClass> itemlist, List<mValue> valueList)
        {
            // itemlist is read once from start to end; an empty list adds nothing, and valueList
            // is only added to, never cleared.
            foreach (BrokenPluginParser.BaseClass baseclass in itemlist)
            {
                // An Attributes kind with no case below is passed over silently, since the switch
                // has no default branch.
                switch (baseclass.Attributes)
                {

                    case BrokenPluginParser.BaseClass.ObjectAttributes.Bitmask8:
                        // The cast trusts Attributes: an item whose kind does not match its
                        // runtime class throws InvalidCastException here.
                        BrokenPluginParser.Bitmask8 mask8 = (BrokenPluginParser.Bitmask8)baseclass;

                        mBitmask8 mbitmask8 = new mBitmask8();
                        mbitmask8.Name = mask8.Name;
                        mbitmask8.Offset = mask8.Offset;
                        mbitmask8.Visible = mask8.Visible;
                        mbitmask8.Options = new List<mBitOption>();
                        // Each child becomes one option in the same order; the child's Value goes
                        // into BitIndex, as with the XML value attribute.
                        for (int i = 0; i < mask8.Children.Count; i++)
                        {
                            mBitOption opt = new mBitOption();
                            opt.Name = mask8.Children[i].Name;
                            opt.BitIndex = mask8.Children[i].Value;
                            mbitmask8.Options.Add(opt);
                        }
                        valueList.Add(mbitmask8);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.Bitmask16:
                        BrokenPluginParser.Bitmask16 mask16 = (BrokenPluginParser.Bitmask16)baseclass;

                        mBitmask16 mbitmask16 = new mBitmask16();
                        mbitmask16.Name = mask16.Name;
                        mbitmask16.Offset = mask16.Offset;
                        mbitmask16.Visible = mask16.Visible;
                        mbitmask16.Options = new List<mBitOption>();
                        for (int i = 0; i < mask16.Children.Count; i++)
                        {
                            mBitOption opt = new mBitOption();
                            opt.Name = mask16.Children[i].Name;
                            opt.BitIndex = mask16.Children[i].Value;
                            mbitmask16.Options.Add(opt);
                        }
                        valueList.Add(mbitmask16);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.Bitmask32:
                        BrokenPluginParser.Bitmask32 mask32 = (BrokenPluginParser.Bitmask32)baseclass;

                        mBitmask32 mbitmask32 = new mBitmask32();
                        mbitmask32.Name = mask32.Name;
                        mbitmask32.Offset = mask32.Offset;
                        mbitmask32.Visible = mask32.Visible;
                        mbitmask32.Options = new List<mBitOption>();
                        for (int i = 0; i < mask32.Children.Count; i++)
                        {
                            mBitOption opt = new mBitOption();
                            opt.Name = mask32.Children[i].Name;
                            opt.BitIndex = mask32.Children[i].Value;
                            mbitmask32.Options.Add(opt);
                        }
                        valueList.Add(mbitmask32);
                        break;

                    // Enum children keep their Value as the option value, unlike bitmasks where it
                    // becomes BitIndex.
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Enum8:
                        BrokenPluginParser.Enum8 enum8 = (BrokenPluginParser.Enum8)baseclass;

                        mEnum8 menum8 = new mEnum8();
                        menum8.Name = enum8.Name;
                        menum8.Offset = enum8.Offset;
                        menum8.Visible = enum8.Visible;
                        menum8.Options = new List<mEnumOption>();
                        for (int i = 0; i < enum8.Children.Count; i++)
                        {
                            mEnumOption opt = new mEnumOption();
                            opt.Name = enum8.Children[i].Name;
                            opt.Value = enum8.Children[i].Value;
                            menum8.Options.Add(opt);
                        }
                        valueList.Add(menum8);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.Enum16:
                        BrokenPluginParser.Enum16 enum16 = (BrokenPluginParser.Enum16)baseclass;

                        mEnum16 menum16 = new mEnum16();
                        menum16.Name = enum16.Name;
                        menum16.Offset = enum16.Offset;
                        menum16.Visible = enum16.Visible;
                        menum16.Options = new List<mEnumOption>();
                        for (int i = 0; i < enum16.Children.Count; i++)
                        {
                            mEnumOption opt = new mEnumOption();
                            opt.Name = enum16.Children[i].Name;
                            opt.Value = enum16.Children[i].Value;
                            menum16.Options.Add(opt);
                        }
                        valueList.Add(menum16);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.Enum32:
                        BrokenPluginParser.Enum32 enum32 = (BrokenPluginParser.Enum32)baseclass;

                        mEnum32 menum32 = new mEnum32();
                        menum32.Name = enum32.Name;
                        menum32.Offset = enum32.Offset;
                        menum32.Visible = enum32.Visible;
                        menum32.Options = new List<mEnumOption>();
                        for (int i = 0; i < enum32.Children.Count; i++)
                        {
                            mEnumOption opt = new mEnumOption();
                            opt.Name = enum32.Children[i].Name;
                            opt.Value = enum32.Children[i].Value;
                            menum32.Options.Add(opt);
                        }
                        valueList.Add(menum32);
                        break;

                    // The primitive kinds copy only Name, Offset and Visible, matching what the
                    // XML branches read.
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Byte:
                        BrokenPluginParser.Byte b = (BrokenPluginParser.Byte)baseclass;

                        mByte mbyte = new mByte();
                        mbyte.Name = b.Name;
                        mbyte.Offset = b.Offset;
                        mbyte.Visible = b.Visible;
                        valueList.Add(mbyte);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.Float:
                        BrokenPluginParser.Float f = (BrokenPluginParser.Float)baseclass;

                        mFloat mfloat = new mFloat();
                        mfloat.Name = f.Name;
                        mfloat.Offset = f.Offset;
                        mfloat.Visible = f.Visible;
                        valueList.Add(mfloat);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.Short:
                        BrokenPluginParser.Short s = (BrokenPluginParser.Short)baseclass;

                        mInt16 mint16 = new mInt16();
                        mint16.Name = s.Name;
                        mint16.Offset = s.Offset;
                        mint16.Visible = s.Visible;
                        valueList.Add(mint16);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.UShort:
                        BrokenPluginParser.UShort us = (BrokenPluginParser.UShort)baseclass;

                        mUInt16 muint16 = new mUInt16();
                        muint16.Name = us.Name;
                        muint16.Offset = us.Offset;
                        muint16.Visible = us.Visible;
                        valueList.Add(muint16);
                        break;

                    // Int maps to mInt32 and UInt to mUInt32, the same classes the XML int32 and
                    // uint32 aliases produce.
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Int:
                        BrokenPluginParser.Int integer = (BrokenPluginParser.Int)baseclass;

                        mInt32 mint32 = new mInt32();
                        mint32.Name = integer.Name;
                        mint32.Offset = integer.Offset;
                        mint32.Visible = integer.Visible;
                        valueList.Add(mint32);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.UInt:
                        BrokenPluginParser.UInt ui = (BrokenPluginParser.UInt)baseclass;

                        mUInt32 muint32 = new mUInt32();
                        muint32.Name = ui.Name;
                        muint32.Offset = ui.Offset;
                        muint32.Visible = ui.Visible;
                        valueList.Add(muint32);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.Tag:
                        BrokenPluginParser.Tag t = (BrokenPluginParser.Tag)baseclass;

                        mTagRef mtagref = new mTagRef();
                        mtagref.Name = t.Name;
                        mtagref.Offset = t.Offset;
                        mtagref.Visible = t.Visible;
                        valueList.Add(mtagref);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.Id:
                        BrokenPluginParser.Id tagid = (BrokenPluginParser.Id)baseclass;

                        mIdent mtagid = new mIdent();
                        mtagid.Name = tagid.Name;
                        mtagid.Offset = tagid.Offset;
                        mtagid.Visible = tagid.Visible;
                        valueList.Add(mtagid);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.Undefined:
                        BrokenPluginParser.Undefined undefined = (BrokenPluginParser.Undefined)baseclass;

                        mUndefined mundefined = new mUndefined();
                        mundefined.Name = undefined.Name;
                        mundefined.Offset = undefined.Offset;
                        mundefined.Visible = undefined.Visible;
                        valueList.Add(mundefined);
                        break;

                    // As in the XML path, unused regions keep only offset and size.
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Unused:
                        BrokenPluginParser.Unused unused = (BrokenPluginParser.Unused)baseclass;

                        mUnused munused = new mUnused();
                        munused.Offset = unused.Offset;
                        munused.Size = unused.Size;
                        valueList.Add(munused);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.StringId:
                        BrokenPluginParser.StringID sid = (BrokenPluginParser.StringID)baseclass;

                        mStringID msid = new mStringID();
                        msid.Name = sid.Name;
                        msid.Offset = sid.Offset;
                        msid.Visible = sid.Visible;
                        valueList.Add(msid);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.String32:
                        BrokenPluginParser.String32 string32 = (BrokenPluginParser.String32)baseclass;

                        mString32 mstring32 = new mString32();
                        mstring32.Name = string32.Name;
                        mstring32.Offset = string32.Offset;
                        mstring32.Visible = string32.Visible;
                        valueList.Add(mstring32);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.String256:
                        BrokenPluginParser.String256 string256 = (BrokenPluginParser.String256)baseclass;

                        mString256 mstring256 = new mString256();
                        mstring256.Name = string256.Name;
                        mstring256.Offset = string256.Offset;
                        mstring256.Visible = string256.Visible;
                        valueList.Add(mstring256);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.Unicode64:
                        BrokenPluginParser.Unicode64 unic64 = (BrokenPluginParser.Unicode64)baseclass;

                        mUnicode64 municode64 = new mUnicode64();
                        municode64.Name = unic64.Name;
                        municode64.Offset = unic64.Offset;
                        municode64.Visible = unic64.Visible;
                        valueList.Add(municode64);
                        break;

                    case BrokenPluginParser.BaseClass.ObjectAttributes.Unicode256:
                        BrokenPluginParser.Unicode256 unic256 = (BrokenPluginParser.Unicode256)baseclass;

                        mUnicode256 municode256 = new mUnicode256();
                        municode256.Name = unic256.Name;
                        municode256.Offset = unic256.Offset;
                        municode256.Visible = unic256.Visible;
                        valueList.Add(municode256);
                        break;

                    // Reflexives are the only kind with children in the value tree; Size is copied
                    // so the nested block's size is kept.
                    case BrokenPluginParser.BaseClass.ObjectAttributes.Reflexive:
                        BrokenPluginParser.Reflexives reflexive = (BrokenPluginParser.Reflexives)baseclass;

                        mReflexive mreflexive = new mReflexive();
                        mreflexive.Name = reflexive.Name;
                        mreflexive.Offset = reflexive.Offset;
                        mreflexive.Visible = reflexive.Visible;
                        mreflexive.Size = reflexive.Size;
                        mreflexive.Values = new List<mValue>();
                        // The children are converted first, straight into the new Values list, by
                        // a recursive call with the nested itemlist.
                        RecursivelyParseIFP(reflexive.itemlist, mreflexive.Values);
                        // The parent is added after its children are filled, so when a file is
                        // read top to bottom, nested entries stay under their reflexive and never
                        // appear in the outer list.
                        valueList.Add(mreflexive);
                        break;
                }

            }
        }
        #endregion
    }
}
