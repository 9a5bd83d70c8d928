using System.Collections.Generic;

namespace Eclipse_Developer.Map.Meta.Editors.Plugins
{
    /// <summary>
    /// One field of a plugin. Each kind sets its own Attributes in its constructor; a bare mValue
    /// stays None, which marks a node the parser did not know.
    /// </summary>
    public class mValue
    {
        public string Name = "";
        public int Offset = 0;
        public bool Visible = false;
        public ObjectAttributes Attributes = ObjectAttributes.None;

        public enum ObjectAttributes
        {
            None, Reflexive, TagRef, Ident, StringID, Bitmask8, Bitmask16, Bitmask32
            , Enum8, Enum16, Enum32, Byte, Int16, UInt16, Int32, UInt32, Float
            , String32, String256, Unicode64, Unicode256, Undefined, Unused
        };
    }

    public class mReflexive : mValue
    {
        public int Size = 0;
        public List<mValue> Values;

        public mReflexive() { Attributes = ObjectAttributes.Reflexive; }
    }

    public class mTagRef : mValue
    {
        public mTagRef() { Attributes = ObjectAttributes.TagRef; }
    }

    public class mIdent : mValue
    {
        public mIdent() { Attributes = ObjectAttributes.Ident; }
    }

    public class mStringID : mValue
    {
        public mStringID() { Attributes = ObjectAttributes.StringID; }
    }

    public class mBitOption
    {
        public string Name = "";
        public int BitIndex = 0;
    }

    public class mBitmask8 : mValue
    {
        public List<mBitOption> Options;

        public mBitmask8() { Attributes = ObjectAttributes.Bitmask8; }
    }

    public class mBitmask16 : mValue
    {
        public List<mBitOption> Options;

        public mBitmask16() { Attributes = ObjectAttributes.Bitmask16; }
    }

    public class mBitmask32 : mValue
    {
        public List<mBitOption> Options;

        public mBitmask32() { Attributes = ObjectAttributes.Bitmask32; }
    }

    public class mEnumOption
    {
        public string Name = "";
        public int Value = 0;
    }

    public class mEnum8 : mValue
    {
        public List<mEnumOption> Options;

        public mEnum8() { Attributes = ObjectAttributes.Enum8; }
    }

    public class mEnum16 : mValue
    {
        public List<mEnumOption> Options;

        public mEnum16() { Attributes = ObjectAttributes.Enum16; }
    }

    public class mEnum32 : mValue
    {
        public List<mEnumOption> Options;

        public mEnum32() { Attributes = ObjectAttributes.Enum32; }
    }

    public class mByte : mValue
    {
        public mByte() { Attributes = ObjectAttributes.Byte; }
    }

    public class mInt16 : mValue
    {
        public mInt16() { Attributes = ObjectAttributes.Int16; }
    }

    public class mUInt16 : mValue
    {
        public mUInt16() { Attributes = ObjectAttributes.UInt16; }
    }

    public class mInt32 : mValue
    {
        public mInt32() { Attributes = ObjectAttributes.Int32; }
    }

    public class mUInt32 : mValue
    {
        public mUInt32() { Attributes = ObjectAttributes.UInt32; }
    }

    public class mFloat : mValue
    {
        public mFloat() { Attributes = ObjectAttributes.Float; }
    }

    public class mString32 : mValue
    {
        public mString32() { Attributes = ObjectAttributes.String32; }
    }

    public class mString256 : mValue
    {
        public mString256() { Attributes = ObjectAttributes.String256; }
    }

    public class mUnicode64 : mValue
    {
        public mUnicode64() { Attributes = ObjectAttributes.Unicode64; }
    }

    public class mUnicode256 : mValue
    {
        public mUnicode256() { Attributes = ObjectAttributes.Unicode256; }
    }

    public class mUndefined : mValue
    {
        public mUndefined() { Attributes = ObjectAttributes.Undefined; }
    }

    /// <summary>
    /// Padding: only an offset and a size.
    /// </summary>
    public class mUnused : mValue
    {
        public int Size = 0;

        public mUnused() { Attributes = ObjectAttributes.Unused; }
    }

    public class mRevision
    {
        public string Author = "";
        public float Version = 0;
        public string Description = "";
    }
}
