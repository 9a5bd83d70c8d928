using System;
using System.IO;
using System.Text;

namespace Eclipse_Developer.IO
{
    /// <summary>
    /// The byte order that numbers are read and written in
    /// </summary>
    public enum EndianType
    {
        BigEndian,
        LittleEndian
    }

    /// <summary>
    /// Reads and writes a file or stream in one byte order through In and Out
    /// </summary>
    public class EndianIO
    {
        private string _filename;
        private Stream _stream;
        private EndianType _endiantype;
        private EndianReader _in;
        private EndianWriter _out;

        public EndianReader In
        {
            get { return _in; }
        }
        public EndianWriter Out
        {
            get { return _out; }
        }

        public EndianIO(string filename, EndianType endianType)
        {
            _filename = filename;
            _endiantype = endianType;
        }
        public EndianIO(Stream stream, EndianType endianType)
        {
            _stream = stream;
            _endiantype = endianType;
        }

        /// <summary>
        /// A file is opened for reading and writing, so edits can go back through Out.
        /// </summary>
        public void Open()
        {
            if (_stream == null)
                _stream = new FileStream(_filename, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            _in = new EndianReader(_stream, _endiantype);
            _out = new EndianWriter(_stream, _endiantype);
        }
        /// <summary>
        /// Closing a closed stream does nothing, so Close may be called twice.
        /// </summary>
        public void Close()
        {
            _stream.Close();
        }
    }

    public class EndianReader : BinaryReader
    {
        private EndianType _endiantype;

        public EndianReader(Stream stream, EndianType endianType) : base(stream)
        {
            _endiantype = endianType;
        }

        // Reads count bytes and puts them in little-endian order for BitConverter.
        private byte[] ReadOrdered(int count, EndianType endianType)
        {
            byte[] data = ReadBytes(count);
            if (data.Length != count)
                throw new EndOfStreamException();
            if (endianType == EndianType.BigEndian)
                Array.Reverse(data);
            return data;
        }
        public override short ReadInt16()
        {
            return BitConverter.ToInt16(ReadOrdered(2, _endiantype), 0);
        }
        public override ushort ReadUInt16()
        {
            return BitConverter.ToUInt16(ReadOrdered(2, _endiantype), 0);
        }
        public override int ReadInt32()
        {
            return ReadInt32(_endiantype);
        }
        public int ReadInt32(EndianType endianType)
        {
            return BitConverter.ToInt32(ReadOrdered(4, endianType), 0);
        }
        public override uint ReadUInt32()
        {
            return BitConverter.ToUInt32(ReadOrdered(4, _endiantype), 0);
        }
        /// <summary>
        /// Reads exactly length bytes and returns the text before the first zero byte.
        /// </summary>
        public string ReadAsciiString(int length)
        {
            string text = Encoding.ASCII.GetString(ReadBytes(length));
            int end = text.IndexOf('\0');
            return end == -1 ? text : text.Substring(0, end);
        }
    }

    public class EndianWriter : BinaryWriter
    {
        private EndianType _endiantype;

        public EndianWriter(Stream stream, EndianType endianType) : base(stream)
        {
            _endiantype = endianType;
        }

        private void WriteOrdered(byte[] data)
        {
            if (_endiantype == EndianType.BigEndian)
                Array.Reverse(data);
            base.Write(data);
        }
        public override void Write(short value)
        {
            WriteOrdered(BitConverter.GetBytes(value));
        }
        public override void Write(int value)
        {
            WriteOrdered(BitConverter.GetBytes(value));
        }
        public override void Write(uint value)
        {
            WriteOrdered(BitConverter.GetBytes(value));
        }
    }
}
