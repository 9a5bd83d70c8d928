/*
 * Drives an iStringID control against a fresh copy of the sample map, whose vehicle tag holds
 * index 2 ("driver") with length 6 at offset 24. It checks the label and tooltip, then loads from
 * the map and from raw indices. It picks a new string through a StringBrowser, then saves. Each
 * save is checked by reading the four raw bytes back from the file.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Eclipse_Developer.Map;
using Eclipse_Developer.Map.Meta.Editors.Controls;
using Eclipse_Developer.Map.Meta.Editors.Plugins;
using Telerik.WinControls.UI;
using Xunit;

namespace Eclipse_Developer.Tests
{
    public class StringIdControlTests
    {
        [Fact]
        public void TheControlShowsLoadsPicksAndSavesAStringId()
        {
            string path = SampleMap.Copy();
            HaloMap map = new HaloMap(path);
            int vehicle = map.Index_Items[2].Offset;
            mStringID field = new mStringID();
            field.Name = "Name";
            field.Offset = 24;
            iStringID control = new iStringID(field);
            TextBox value = control.Controls.OfType<TextBox>().Single();

            Assert.Equal("Name", control.Controls.OfType<Label>().Single().Text);
            // The tooltip component sits in a non-public field, so reflection fetches it; the
            // browse button must show the same body text as the control.
            SuperTooltip tooltip = (SuperTooltip)typeof(iStringID).GetField("superTooltip1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
            Assert.Contains("Offset: 24", tooltip.SuperTooltipInfoTable[control].BodyText);
            RadButton browse = control.Controls.OfType<RadButton>().Single();
            Assert.Equal(tooltip.SuperTooltipInfoTable[control].BodyText, tooltip.SuperTooltipInfoTable[browse].BodyText);

            map.OpenIO();
            control.LoadValue(map, vehicle);
            map.CloseIO();
            Assert.Equal("driver", value.Text);
            Assert.False(control.Editted);
            // These overloads take an index directly: 0 and -1 count as no string, and 5 is past
            // the five entries (0 to 4), so it shows the error placeholder.
            control.LoadValue((short)0);
            Assert.Equal("<<null>>", value.Text);
            control.LoadValue((short)-1);
            Assert.Equal("<<null>>", value.Text);
            control.LoadValue((short)5);
            Assert.Equal("<<error>>", value.Text);

            // The "..." button opens the string browser on the current index; a pick loads it back.
            Form window = new Form();
            window.Controls.Add(control);
            window.Show();
            browse.PerformClick();
            StringBrowser browser = Application.OpenForms.OfType<StringBrowser>().Single();
            // Index 4 is "passenger"; the form's only Button loads that pick into the control and
            // closes the browser, which the Empty check confirms.
            browser.Controls.OfType<ListBox>().Single().SelectedIndex = 4;
            browser.Controls.OfType<Button>().Single().PerformClick();
            Assert.Equal("passenger", value.Text);
            Assert.True(control.Editted);
            Assert.Empty(Application.OpenForms.OfType<StringBrowser>());
            window.Close();

            map.OpenIO();
            control.SaveValue(map.IO, vehicle);
            map.CloseIO();
            // Little-endian: index 4 sits in the low bytes and the length 9 of "passenger" in the
            // top byte, the same 4 | (9 << 24) layout the map uses.
            Assert.Equal(new byte[] { 4, 0, 0, 9 }, File.ReadAllBytes(path).Skip(vehicle + 24).Take(4));

            // A placeholder (<<null>> for 0, <<error>> for 5) stands for no string: length 0.
            foreach (short index in new short[] { 0, 5 })
            {
                control.LoadValue(index);
                map.OpenIO();
                control.SaveValue(map.IO, vehicle);
                map.CloseIO();
                // The index itself is still written, so 0 gives 0, 0, 0, 0 and 5 gives 5, 0, 0, 0.
                Assert.Equal(new byte[] { (byte)index, 0, 0, 0 }, File.ReadAllBytes(path).Skip(vehicle + 24).Take(4));
            }
        }
    }
}
