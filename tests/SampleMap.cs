using System;
using System.IO;
using System.Text;
using Xunit;

// The tests share one output folder (settings, shared map) and Windows Forms, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Eclipse_Developer.Tests
{
    /// <summary>
    /// Writes a small synthetic map: seven classes (one without tags), six tags with folder names,
    /// the fourth a scenario whose structure block points at an sbsp and an ltmp tag, five string
    /// IDs, a bitmap tag with two bitmaps (a swizzled A8R8G8B8 one with two LODs, the second in
    /// shared.map, and a DXT1 one) and a vehicle tag with idents, string IDs and reflexives. It
    /// also leaves sample.map, shared.map and the plugin bitm.ent in the output folder.
    /// </summary>
    public static class SampleMap
    {
        public const int Primary = int.MinValue;
        public const int Secondary = Primary + 0x10000;
        public const int SbspMagic = 0x20000000;
        public const int IndexOffset = 0x1000;
        public const int MetaStart = 0x1200;
        public const int RawOffset = 0x800;
        public const int SharedRawOffset = 0x20;
        public const int Guard = 0x11223344;
        public static readonly string[] Classes = { "matg", "bitm", "vehi", "scnr", "sbsp", "ltmp", "hlmt" };
        public static readonly string[] TagNames = { @"globals\globals", @"objects\weapons\rifle\bitmaps\rifle", @"objects\vehicles\warthog\warthog", @"scenarios\test\test", @"scenarios\test\test_bsp", @"scenarios\test\test_bsp_lightmap" };
        public static readonly int[] MetaSizes = { 0x10, 0x140, 0x30, 0x260 };
        public static readonly string[] Strings = { "", "default", "driver", "gunner", "passenger" };
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public static int Ident(int tag) { return unchecked((int)0xE1740000) + tag * 0x10001; }
        public static int MetaOffset(int tag)
        {
            int offset = MetaStart;
            for (int i = 0; i < tag; i++)
                offset += MetaSizes[i];
            return offset;
        }
        public static int SbspOffset { get { return MetaOffset(4); } }

        /// <summary>The colour of pixel (x, y) of mip level `level` of the swizzled bitmap.</summary>
        public static int Pixel(int x, int y, int level) { return unchecked((int)0xFF000000) | (x * 0x40 << 16) | (y * 0x40 << 8) | (0x10 + level); }

        static SampleMap()
        {
            File.WriteAllBytes(Path.Combine(Folder, "sample.map"), Build());
            byte[] shared = new byte[0x40];
            for (int i = 0; i < 16; i++)
                shared[SharedRawOffset + i] = (byte)(0xA0 + i);
            File.WriteAllBytes(Path.Combine(Folder, "shared.map"), shared);
            File.WriteAllText(Path.Combine(Folder, "bitm.ent"),
                "<plugin class=\"bitm\" author=\"sample\" version=\"1\" headersize=\"76\">\n" +
                "  <stringid name=\"Usage\" offset=\"0\" visible=\"true\"/>\n" +
                "  <ident name=\"Source\" offset=\"4\" visible=\"true\"/>\n" +
                "  <struct name=\"Bitmaps\" offset=\"68\" visible=\"true\" size=\"116\">\n" +
                "    <short name=\"Width\" offset=\"4\" visible=\"true\"/>\n" +
                "  </struct>\n</plugin>\n");
        }

        /// <summary>A fresh copy of the map in a temporary file, to change or break.</summary>
        public static string Copy(Action<BinaryWriter> change = null)
        {
            byte[] data = Build();
            if (change != null)
                change(new BinaryWriter(new MemoryStream(data)));
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, data);
            return path;
        }

        public static void Put(BinaryWriter w, int offset, params int[] values)
        {
            w.BaseStream.Position = offset;
            foreach (int value in values)
                w.Write(value);
        }

        private static void Text(BinaryWriter w, int offset, string text)
        {
            w.BaseStream.Position = offset;
            w.Write(Encoding.ASCII.GetBytes(text));
        }

        private static int Table(BinaryWriter w, int indexOffset, int tableOffset, string[] entries)
        {
            int position = 0;
            for (int i = 0; i < entries.Length; i++)
            {
                Put(w, indexOffset + (i * 4), position);
                Text(w, tableOffset + position, entries[i] + "\0");
                position += entries[i].Length + 1;
            }
            return position;
        }

        private static string Reverse(string text)
        {
            char[] chars = text.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        public static byte[] Build()
        {
            int sbsp = SbspOffset;
            byte[] file = new byte[sbsp + 0x40];
            BinaryWriter w = new BinaryWriter(new MemoryStream(file));
            int metaSize = file.Length - MetaStart;
            Text(w, 0, "daeh");
            Put(w, 4, 8, file.Length, 0, IndexOffset, MetaStart - IndexOffset, metaSize, metaSize + (MetaStart - IndexOffset) + (Secondary - Primary));
            Text(w, 0x120, "build 1");
            Put(w, 0x140, 1);
            Put(w, 0x158, 0, 0, 0, Strings.Length, Table(w, 0x900, 0x920, Strings), 0x900, 0x920);
            Text(w, 0x198, "sample");
            Text(w, 0x1BC, @"scenarios\test\test");
            Put(w, 0x2C0, TagNames.Length, 0xA18, Table(w, 0xA00, 0xA18, TagNames), 0xA00, 0x5A5A5A5A);

            int tagTable = IndexOffset + 0x20 + (Classes.Length * 12);
            Put(w, IndexOffset, Primary + IndexOffset + 0x20, Classes.Length, Primary + tagTable, Ident(3), Ident(0), 0, TagNames.Length);
            Text(w, IndexOffset + 28, "sgat");
            for (int i = 0; i < Classes.Length; i++)
                Text(w, IndexOffset + 0x20 + (i * 12), Reverse(Classes[i]) + (Classes[i] == "vehi" ? "tinuejbo" : ""));
            for (int i = 0; i < TagNames.Length; i++)
            {
                Text(w, tagTable + (i * 16), Reverse(Classes[i]));
                if (i < 4)
                    Put(w, tagTable + (i * 16) + 4, Ident(i), MetaOffset(i) + Secondary, MetaSizes[i]);
                else
                    Put(w, tagTable + (i * 16) + 4, Ident(i), 0, 0);
            }

            // Bitmap tag: string ID "default" at 0, an ident at 4, two bitmap data blocks at 0x50.
            int bitm = MetaOffset(1), blocks = bitm + 0x50;
            Put(w, bitm, 1 | (7 << 24), Ident(0));
            Put(w, bitm + 68, 2, blocks + Secondary);
            Block(w, blocks, 0x0B, 0x8, 1, new[] { RawOffset, (2 << 30) | SharedRawOffset }, new[] { 80, 16 });
            Block(w, blocks + 116, 0x0E, 0, 0, new[] { RawOffset + 80, -1 }, new[] { 8, 0 });
            for (int level = 0, position = RawOffset; level < 2; level++)
                for (int y = 0; y < 4 >> level; y++)
                    for (int x = 0; x < 4 >> level; x++)
                    {
                        // Morton order: x bit 0, y bit 0, x bit 1, y bit 1.
                        int morton = (x & 1) | ((y & 1) << 1) | ((x & 2) << 1) | ((y & 2) << 2);
                        Put(w, position + (level * 64) + (morton * 4), Pixel(x, y, level));
                    }
            // DXT1: red and blue, each row using the indices 0, 1, 2, 3 from left to right.
            Put(w, RawOffset + 80, 0xF800 | (0x001F << 16), unchecked((int)0xE4E4E4E4));

            // Vehicle tag: two idents, the reflexives Seats (two 8-byte chunks at 32) and Bad (its
            // pointer lies past the file), the string ID "driver" at 24 and a guard int at 28.
            int vehi = MetaOffset(2);
            Put(w, vehi, Ident(1), 0x12345678, 2, vehi + 32 + Secondary, 1, Secondary + 0x1000000, 2 | (6 << 24), Guard,
                3 | (6 << 24), Ident(2), 4 | (9 << 24), -1);

            // Scenario: one structure entry pointing at the sbsp data, whose lightmap starts 0x20 in.
            int scnr = MetaOffset(3);
            Put(w, scnr + 528, 1, scnr + 536 + Secondary);
            Put(w, scnr + 536, sbsp, 0x40, sbsp + SbspMagic, 0, 0, Ident(4), 0, Ident(5));
            Put(w, sbsp + 8, sbsp + 0x20 + SbspMagic);
            return file;
        }

        private static void Block(BinaryWriter w, int offset, short format, short flags, short mips, int[] pointers, int[] sizes)
        {
            Text(w, offset, "bitm");
            foreach (short value in new short[] { 4, 4, 1, 0, format, flags, 0, 0, mips, 0 })
                w.Write(value);
            Put(w, offset + 28, -1, -1, -1, -1, -1, -1);
            Put(w, offset + 28, pointers);
            Put(w, offset + 52, sizes);
        }
    }
}
