using System.Linq;
using Eclipse_Developer.Map;
using Eclipse_Developer.Map.Meta.Editors.Plugins;
using Eclipse_Developer.Map.Meta.Parser;
using Xunit;

namespace Eclipse_Developer.Tests
{
    public class MetaTests
    {
        public const string VehiclePlugin =
            "<plugin class=\"vehi\" author=\"t\" version=\"1\" headersize=\"32\">\n" +
            "  <ident name=\"Model\" offset=\"0\" visible=\"true\"/>\n" +
            "  <ident name=\"Unknown\" offset=\"4\" visible=\"true\"/>\n" +
            "  <struct name=\"Seats\" offset=\"8\" visible=\"true\" size=\"8\">\n" +
            "    <stringid name=\"Seat Label\" offset=\"0\" visible=\"true\"/>\n" +
            "    <ident name=\"Weapon\" offset=\"4\" visible=\"true\"/>\n  </struct>\n" +
            "  <struct name=\"Bad\" offset=\"16\" visible=\"true\" size=\"4\"/>\n" +
            "  <stringid name=\"Name\" offset=\"24\" visible=\"true\"/>\n" +
            "  <int name=\"Guard\" offset=\"28\" visible=\"true\"/>\n</plugin>\n";

        private static MetaParser LoadVehicle(HaloMap map)
        {
            MetaParser parser = new MetaParser(map.Index_Items[2]);
            parser.LoadMetaStructure(PluginTests.Parse(VehiclePlugin, PluginParser.PluginType.ENT));
            return parser;
        }

        [Fact]
        public void LoadMetaStructureGivesReflexivesIdentsAndStringIds()
        {
            MetaParser parser = LoadVehicle(new HaloMap(SampleMap.Copy()));

            // Bad points past the end of the file and is left out.
            Assert.Equal(new[] { "Seats 2" }, parser.Reflexives.Select(r => r.Name + " " + r.Chunk_Count));
            Assert.Equal(SampleMap.MetaOffset(2) + 40, parser.Reflexives[0].Chunks[1].Offset);
            Assert.Equal(new[] {
                "Model bitm " + SampleMap.TagNames[1], "Unknown null null",
                "Weapon [0] vehi " + SampleMap.TagNames[2], "Weapon [1] null null" },
                parser.Idents.Select(i => i.Name + " " + i.Tag_Class + " " + i.Tag_Name));
            Assert.Equal(new[] { "Name driver", "Seat Label [0] gunner", "Seat Label [1] passenger" },
                parser.StringIDs.Select(s => s.Name + " " + s.String_Name));

            // Seats points into no tag; its one chunk holds Doors, which points back at the old
            // Seats chunk 0. Each reflexive and string ID is listed once.
            int vehi = SampleMap.MetaOffset(2);
            HaloMap nested = new HaloMap(SampleMap.Copy(w => { SampleMap.Put(w, vehi + 8, 1, 0xC00 + SampleMap.Secondary); SampleMap.Put(w, 0xC00, 1, vehi + 32 + SampleMap.Secondary); }));
            parser = new MetaParser(nested.Index_Items[2]);
            parser.LoadMetaStructure(PluginTests.Parse(
                "<plugin class=\"vehi\" author=\"t\" version=\"1\" headersize=\"32\">\n" +
                "  <struct name=\"Seats\" offset=\"8\" visible=\"true\" size=\"8\">\n" +
                "    <struct name=\"Doors\" offset=\"0\" visible=\"true\" size=\"8\">\n" +
                "      <stringid name=\"Door Label\" offset=\"0\" visible=\"true\"/>\n    </struct>\n  </struct>\n</plugin>\n", PluginParser.PluginType.ENT));
            Assert.Equal(new[] { "Seats 1", "Doors [0] 1" }, parser.Reflexives.Select(r => r.Name + " " + r.Chunk_Count));
            Assert.Equal(new[] { "Door Label gunner" }, parser.StringIDs.Select(s => s.Name + " " + s.String_Name));
        }

        [Fact]
        public void RelinkingAndRewritingMeta()
        {
            HaloMap map = new HaloMap(SampleMap.Copy());
            MetaParser parser = LoadVehicle(map);
            MetaParser.Ident model = parser.Idents[0];
            MetaParser.StringID name = parser.StringIDs[0];

            model.Tag_Name = "missing";
            model.RelinkIdentifier(map);
            Assert.Equal(-1, model.Identifier);
            model.Tag_Class = "vehi";
            model.Tag_Name = SampleMap.TagNames[2];
            model.RelinkIdentifier(map);
            Assert.Equal(SampleMap.Ident(2), model.Identifier);

            name.String_Name = "missing";
            name.RelinkStringIndex(map);
            Assert.Equal(0, name.String_Index);
            name.String_Name = "passenger";
            name.RelinkStringIndex(map);
            Assert.Equal(4, name.String_Index);

            parser.Meta_Header.LoadContainerData(map);
            parser.Meta_Header.RewriteContainerData();

            byte[] data = parser.Meta_Header.Container_Data;
            Assert.Equal(SampleMap.Ident(2), System.BitConverter.ToInt32(data, 0));
            Assert.Equal(new[] { 2, SampleMap.MetaOffset(2) + 32 + SampleMap.Secondary }, new[] { System.BitConverter.ToInt32(data, 8), System.BitConverter.ToInt32(data, 12) });
            // Index, a zero byte and the length byte; the guard after it stays.
            Assert.Equal(new byte[] { 4, 0, 0, 9 }, data.Skip(24).Take(4));
            Assert.Equal(SampleMap.Guard, System.BitConverter.ToInt32(data, 28));

            // A reflexive chunk loads after the header: Seats [0] holds "gunner" (3) and the warthog.
            MetaParser.ReflexiveChunk seat = parser.Reflexives[0].Chunks[0];
            seat.LoadContainerData(map);
            MetaParser.StringID label = (MetaParser.StringID)seat.Meta_Attributes.First(a => a is MetaParser.StringID);
            label.String_Name = "driver";
            label.RelinkStringIndex(map);
            seat.RewriteContainerData();
            Assert.Equal(new byte[] { 2, 0, 0, 6 }, seat.Container_Data.Take(4));
            Assert.Equal(SampleMap.Ident(2), System.BitConverter.ToInt32(seat.Container_Data, 4));
        }
    }
}
