using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Eclipse_Developer.Helpers;
using Eclipse_Developer.Map;
using Xunit;

namespace Eclipse_Developer.Tests
{
    public class MapTests
    {
        [Fact]
        public void OpeningAMapReadsHeaderIndexTagsStringsAndSpecialItems()
        {
            HaloMap map = new HaloMap(SampleMap.Copy());

            Assert.Equal("sample", map.Map_Header.Internal_Map_Name);
            Assert.Equal(@"scenarios\test\test", map.Map_Header.Map_Scenario);
            Assert.Equal("build 1", map.Map_Header.Build_Date);
            Assert.Equal(HaloMap.MapHeader.MapSizeType.Multiplayer, map.Map_Header.Map_Size_Type);
            Assert.Equal(SampleMap.Primary, map.Primary_Magic);
            Assert.Equal(SampleMap.Secondary, map.Secondary_Magic);
            Assert.Equal(SampleMap.Ident(3), map.Index_Header.Scnr_Ident);
            Assert.Equal(SampleMap.Classes, map.Index_Classes.Select(c => c.Base_Class));
            Assert.Equal("unit", map.Index_Classes[2].Parent_Class);
            Assert.Equal("obje", map.Index_Classes[2].Grand_Parent_Class);
            Assert.Equal(SampleMap.TagNames, map.Index_Items.Select(t => t.Name));
            Assert.Equal("vehi", map.Index_Items[2].Class);
            Assert.Equal(SampleMap.Ident(2), map.Index_Items[2].Ident);
            Assert.Equal(SampleMap.MetaOffset(2), map.Index_Items[2].Offset);
            Assert.Equal(SampleMap.MetaSizes[2], map.Index_Items[2].Size);
            Assert.Equal(SampleMap.Strings, map.String_Entries.Select(s => s.Name));

            // The structure entry of the scenario rewrites the sbsp and ltmp index entries.
            int sbsp = SampleMap.SbspOffset;
            Assert.Equal(4, map.Special_Index_Items.SBSPs[0].Tag_Number);
            Assert.Equal(new[] { sbsp, 0x40, SampleMap.SbspMagic }, new[] { map.Index_Items[4].Offset, map.Index_Items[4].Size, map.Index_Items[4].Magic });
            Assert.Equal(new[] { sbsp + 0x20, 0x20, SampleMap.SbspMagic }, new[] { map.Index_Items[5].Offset, map.Index_Items[5].Size, map.Index_Items[5].Magic });
            Assert.Equal(0, map.Special_Index_Items.GetSpecialTagIndexByIdent(SampleMap.Ident(5)));
        }

        [Fact]
        public void BrowsingTagsByClassIdentNameAndHierarchy()
        {
            HaloMap map = new HaloMap(SampleMap.Copy());

            // The class without tags gets no node; the filter keeps only the classes named.
            TreeNode[] classes = map.BuildTagsIntoTreeNodes();
            Assert.Equal(new[] { "matg", "bitm", "vehi", "scnr", "sbsp", "ltmp" }, classes.Select(n => n.Text));
            Assert.Equal(SampleMap.TagNames[2], classes[2].Nodes[0].Text);
            Assert.Equal(SampleMap.Ident(2), classes[2].Nodes[0].Tag);
            TreeNode[] filtered = map.BuildTagsIntoTreeNodes(new List<string> { "vehi", "hlmt" });
            Assert.Equal(new[] { "vehi" }, filtered.Select(n => n.Text));

            Assert.Equal(new[] { SampleMap.TagNames[4] }, map.GetItemsForTagClass("sbsp"));
            Assert.Empty(map.GetItemsForTagClass("hlmt"));
            Assert.Equal(5, map.GetTagIndexByIdent(SampleMap.Ident(5)));
            Assert.Equal(-1, map.GetTagIndexByIdent(0x12345678));
            Assert.Equal(3, map.GetTagIndexByName("scnr", SampleMap.TagNames[3]));
            Assert.Equal(-1, map.GetTagIndexByName("vehi", SampleMap.TagNames[3]));

            Assert.Equal("rifle", TagNameTransformer.ObtainShortName(map.Index_Items[1]));
            Assert.Equal("test_bsp.sbsp", TagNameTransformer.ObtainShortNameAndClass(map.Index_Items[4]));

            // Folders nest and are shared; leaves keep index order and carry their idents.
            Assert.Equal(new[] { "globals", "objects", "scenarios" }, map.Tag_Hierarchy.Select(n => n.Text));
            TreeNode objects = map.Tag_Hierarchy[1];
            Assert.Equal(new[] { "weapons", "vehicles" }, objects.Nodes.Cast<TreeNode>().Select(n => n.Text));
            TreeNode rifle = objects.Nodes[0].Nodes[0].Nodes[0].Nodes[0];
            Assert.Equal("rifle.bitm", rifle.Text);
            Assert.Equal(SampleMap.Ident(1), rifle.Tag);
            Assert.Equal(new[] { "test.scnr", "test_bsp.sbsp", "test_bsp_lightmap.ltmp" }, map.Tag_Hierarchy[2].Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
        }

        public static IEnumerable<object[]> BrokenMaps()
        {
            yield return new object[] { (Action<BinaryWriter>)(w => SampleMap.Put(w, 0, 0x64616568)), "The header signature was invalid and therefore the map was not loaded." };
            yield return new object[] { (Action<BinaryWriter>)(w => SampleMap.Put(w, 4, 9)), "The header showed a different map version, therefore the map is not a valid Halo 2 Map." };
            yield return new object[] { (Action<BinaryWriter>)(w => SampleMap.Put(w, SampleMap.IndexOffset + 24, 0x100000)), "The map contains a table that lies outside of the file and therefore the map was not loaded." };
            yield return new object[] { (Action<BinaryWriter>)(w => SampleMap.Put(w, 0x1C, 0)), "The secondary map magic cannot be calculated correctly, either method1, method2 failed to work, or both. This error was put here so users don't break their map not knowing, or for development reasons so errors may be traced easier." };
        }

        [Theory]
        [MemberData(nameof(BrokenMaps))]
        public void ABrokenMapThrowsItsMessage(Action<BinaryWriter> breakMap, string message)
        {
            Exception error = Assert.Throws<Exception>(() => new HaloMap(SampleMap.Copy(breakMap)));
            Assert.Equal(message, error.Message);
        }
    }
}
