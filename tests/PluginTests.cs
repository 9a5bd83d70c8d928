using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eclipse_Developer.Map.Meta.Editors.Plugins;
using Xunit;

namespace Eclipse_Developer.Tests
{
    public class PluginTests
    {
        public static string WritePlugin(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        public static PluginParser Parse(string text, PluginParser.PluginType type)
        {
            PluginParser parser = new PluginParser();
            parser.ParsePlugin(WritePlugin(text), type);
            return parser;
        }

        // One line a field, children indented, with the options of enums and bitmasks.
        public static List<string> Describe(IEnumerable<mValue> values, string indent = "")
        {
            List<string> lines = new List<string>();
            foreach (mValue value in values)
            {
                string line = indent + value.Attributes + " " + value.Name + " " + value.Offset + " " + value.Visible;
                if (value is mReflexive)
                    line += " size " + ((mReflexive)value).Size;
                if (value is mEnum16)
                    line += " " + string.Join(",", ((mEnum16)value).Options.Select(o => o.Name + "=" + o.Value));
                if (value is mBitmask8)
                    line += " " + string.Join(",", ((mBitmask8)value).Options.Select(o => o.Name + "@" + o.BitIndex));
                lines.Add(line);
                if (value is mReflexive)
                    lines.AddRange(Describe(((mReflexive)value).Values, indent + "  "));
            }
            return lines;
        }

        [Fact]
        public void EntAndIfpPluginsGiveTheSameValueTree()
        {
            PluginParser ent = Parse(
                "<plugin class=\"vehi\" author=\"me\" version=\"2\" headersize=\"20\">\n" +
                "  <revision author=\"me\" version=\"1\">First</revision>\n" +
                "  <int name=\"Count\" offset=\"0\" visible=\"true\"/>\n" +
                "  <enum16 name=\"Kind\" offset=\"4\" visible=\"true\">\n" +
                "    <option name=\"Car\" value=\"0\"/>\n    <option name=\"Tank\" value=\"1\"/>\n  </enum16>\n" +
                "  <bitmask8 name=\"Flags\" offset=\"6\" visible=\"false\">\n" +
                "    <option name=\"Armed\" value=\"0\"/>\n    <option name=\"Fast\" value=\"3\"/>\n  </bitmask8>\n" +
                "  <mystery name=\"Dropped\" offset=\"7\" visible=\"true\"/>\n" +
                "  <struct name=\"Seats\" offset=\"8\" visible=\"true\" size=\"12\">\n" +
                "    <stringid name=\"Label\" offset=\"0\" visible=\"true\"/>\n" +
                "    <struct name=\"Doors\" offset=\"4\" visible=\"true\" size=\"4\">\n" +
                "      <float name=\"Angle\" offset=\"0\" visible=\"true\"/>\n    </struct>\n  </struct>\n" +
                "  <revision author=\"you\" version=\"2\">Second</revision>\n" +
                "  <id name=\"Model\" offset=\"16\" visible=\"true\"/>\n</plugin>\n", PluginParser.PluginType.ENT);
            PluginParser ifp = Parse(
                "<plugin class=\"vehi\" author=\"me\" version=\"2\" headersize=\"20\">\n" +
                "<int name=\"Count\" offset=\"0\" visible=\"true\"/>\n" +
                "<enum16 name=\"Kind\" offset=\"4\" visible=\"true\">\n" +
                "<option name=\"Car\" value=\"0\"/>\n<option name=\"Tank\" value=\"1\"/>\n</enum16>\n" +
                "<bitmask8 name=\"Flags\" offset=\"6\" visible=\"false\">\n" +
                "<option name=\"Armed\" value=\"0\"/>\n<option name=\"Fast\" value=\"3\"/>\n</bitmask8>\n" +
                "<struct name=\"Seats\" offset=\"8\" visible=\"true\" size=\"12\">\n" +
                "<stringid name=\"Label\" offset=\"0\" visible=\"true\"/>\n" +
                "<struct name=\"Doors\" offset=\"4\" visible=\"true\" size=\"4\">\n" +
                "<float name=\"Angle\" offset=\"0\" visible=\"true\"/>\n</struct>\n</struct>\n" +
                "<id name=\"Model\" offset=\"16\" visible=\"true\"/>\n</plugin>\n", PluginParser.PluginType.IFP);

            Assert.Equal(new[] {
                "Int32 Count 0 True", "Enum16 Kind 4 True Car=0,Tank=1", "Bitmask8 Flags 6 False Armed@0,Fast@3",
                "Reflexive Seats 8 True size 12", "  StringID Label 0 True", "  Reflexive Doors 4 True size 4", "    Float Angle 0 True",
                "Ident Model 16 True" }, Describe(ent.ValueList));
            Assert.Equal(Describe(ent.ValueList), Describe(ifp.ValueList));
            Assert.Equal(new object[] { "vehi", "me", 2f, 20 }, new object[] { ent.TagClass, ent.Author, ent.Version, ent.HeaderSize });
            Assert.Equal(new[] { "me 1 First", "you 2 Second" }, ent.Revisions.Select(r => r.Author + " " + r.Version + " " + r.Description));
        }

        [Fact]
        public void FixPluginWritesDerivedOffsetsAndSizesAsXml()
        {
            string path = WritePlugin(
                "<plugin class=\"vehi\" author=\"me\" version=\"1\">\n" +
                "  <stringid name=\"Name\" visible=\"true\"/>\n" +
                "  <id name=\"Model\" visible=\"true\"/>\n" +
                "  <unicode64 name=\"Label\" visible=\"true\"/>\n" +
                "  <ushort name=\"Flags\" visible=\"true\"/>\n" +
                "  <int name=\"Count\" visible=\"true\"/>\n" +
                "  <struct name=\"Seats\" visible=\"true\">\n" +
                "    <stringid name=\"Seat Label\" visible=\"true\"/>\n" +
                "    <id name=\"Weapon\" visible=\"true\"/>\n" +
                "    <short name=\"Seat Flags\" visible=\"true\"/>\n" +
                "  </struct>\n" +
                "  <float name=\"Speed\" visible=\"true\"/>\n" +
                "</plugin>\n");

            BrokenPluginFixer.FixPlugin(path);
            PluginParser fixedPlugin = new PluginParser();
            fixedPlugin.ParsePlugin(path, PluginParser.PluginType.ENT);

            Assert.Equal(new[] {
                "StringID Name 0 True", "Ident Model 4 True", "Unicode64 Label 8 True", "UInt16 Flags 72 True", "Int32 Count 74 True",
                "Reflexive Seats 78 True size 10", "  StringID Seat Label 0 True", "  Ident Weapon 4 True", "  Int16 Seat Flags 8 True",
                "Float Speed 86 True" }, Describe(fixedPlugin.ValueList));
            Assert.Equal(90, fixedPlugin.HeaderSize);

            // A plugin line with no numeric version is still fixed, as version 0.
            path = WritePlugin("<plugin class=\"vehi\" author=\"me\">\n  <int name=\"Count\" visible=\"true\"/>\n</plugin>\n");
            BrokenPluginFixer.FixPlugin(path);
            fixedPlugin.ParsePlugin(path, PluginParser.PluginType.ENT);
            Assert.Equal(new object[] { 0f, 4 }, new object[] { fixedPlugin.Version, fixedPlugin.HeaderSize });
        }
    }
}
