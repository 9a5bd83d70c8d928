/*
 * Shows a 16-bit string-table index stored at a fixed offset inside a map structure, with its
 * resolved name beside it. The data constructor builds one tooltip from the plugin field's
 * description and copies it to each child control. The map overload of LoadValue reads the index
 * from the map stream at the parent offset plus the field offset, then names it from the map's
 * string entries. SaveValue writes the index back at the same position. The map overload must run
 * first, because the browse button and any index lookup read the stored map.
 */
using System;
using System.Windows.Forms;
using Eclipse_Developer.IO;

namespace Eclipse_Developer.Map.Meta.Editors.Controls
{
    public partial class iStringID : UserControl
    {
        public iStringID()
        {
            InitializeComponent();
        }

        public iStringID(Plugins.mStringID valdata)
        {
            InitializeComponent();
            // Must be set before the tooltip text and label below read from it.
            this.StringID_Data = valdata;
            ((DevComponents.DotNetBar.SuperTooltipInfo)this.superTooltip1.SuperTooltipInfoTable[this]).BodyText = 
                "Type: " + this.StringID_Data.Attributes.ToString() + Environment.NewLine +
                "Name: " + this.StringID_Data.Name + Environment.NewLine +	
                "Offset: " + this.StringID_Data.Offset.ToString() + Environment.NewLine +
                "Visible: " + this.StringID_Data.Visible.ToString() + Environment.NewLine +
                Environment.NewLine + "A String ID value is an index followed by a blank(00) byte and another byte indicating the length of the string. The string is obtained from the String Table.";
            // Copies the control's own header and body onto each child's tooltip. A child with no
            // registered entry (radButton1 has none in the designer) makes the update throw, so
            // the catch registers a new entry with the same text instead.
            for (int i = 0; i < this.Controls.Count; ++i)
            {
                try
                {
                    ((DevComponents.DotNetBar.SuperTooltipInfo)this.superTooltip1.SuperTooltipInfoTable[this.Controls[i]]).HeaderText = ((DevComponents.DotNetBar.SuperTooltipInfo)this.superTooltip1.SuperTooltipInfoTable[this]).HeaderText;
                    ((DevComponents.DotNetBar.SuperTooltipInfo)this.superTooltip1.SuperTooltipInfoTable[this.Controls[i]]).BodyText = ((DevComponents.DotNetBar.SuperTooltipInfo)this.superTooltip1.SuperTooltipInfoTable[this]).BodyText;
                    ((DevComponents.DotNetBar.SuperTooltipInfo)this.superTooltip1.SuperTooltipInfoTable[this.Controls[i]]).FooterVisible = false;
                }
                catch
                {
                    this.superTooltip1.SetSuperTooltip(this.Controls[i], new DevComponents.DotNetBar.SuperTooltipInfo(((DevComponents.DotNetBar.SuperTooltipInfo)this.superTooltip1.SuperTooltipInfoTable[this]).HeaderText, "", ((DevComponents.DotNetBar.SuperTooltipInfo)this.superTooltip1.SuperTooltipInfoTable[this]).BodyText, null, null, DevComponents.DotNetBar.eTooltipColor.White, true, false, new System.Drawing.Size(0, 0)));
                }
            }
            this.lblName.Text = this.StringID_Data.Name;
        }

        public Plugins.mStringID StringID_Data { get; set; }
        public bool Editted { get; set; }
        public short String_Index { get; set; }
        HaloMap map;

        public void LoadValue(HaloMap Map, int parentOffset)
        {
            this.map = Map;
            this.map.IO.In.BaseStream.Position = parentOffset + StringID_Data.Offset;
            // Reads exactly two bytes. The zero and length bytes that SaveValue writes are not
            // read back.
            LoadValue(this.map.IO.In.ReadInt16());
            // The short overload sets Editted to true, so this resets it: a fresh load from the
            // map counts as unedited, while a direct call with a new index stays edited.
            this.Editted = false;
        }

        public void LoadValue(short stringindex)
        {
            this.String_Index = stringindex;
            // Both -1 and 0 mean no string and skip the lookup, so they never touch the map.
            if (this.String_Index == -1 | this.String_Index == 0)
            {
                this.txtValue.Text = "<<null>>";
            }
            else
            {
                try
                {
                    // An index outside String_Entries, or a call with no map loaded, ends in the
                    // catch and shows <<error>>.
                    this.txtValue.Text = this.map.String_Entries[this.String_Index].Name;
                }
                catch
                {
                    this.txtValue.Text = "<<error>>";
                }
            }
            this.Editted = true;
        }

        public void SaveValue(EndianIO IO, int parentOffset)
        {
            // Same position LoadValue read from, so a save overwrites the loaded index in place.
            IO.Out.BaseStream.Position = parentOffset + StringID_Data.Offset;
            IO.Out.Write(this.String_Index);
            IO.Out.Write((byte)0);
            // Fixed layout: a 16-bit index, a zero byte, then the string's length as one byte.
            // Lengths over 255 keep only the low 8 bits. A placeholder (-1 and 0 show <<null>>, a
            // failed lookup <<error>>) stands for no string, so its length is 0.
            IO.Out.Write((byte)(this.String_Index == -1 | this.String_Index == 0 | this.txtValue.Text == "<<error>>" ? 0 : this.txtValue.Text.Length));
        }

        private void btnChange_Click(object sender, EventArgs e)
        {
            // Names are listed in String_Entries order, so a position in the list equals its
            // string index.
            string[] list = new string[this.map.String_Entries.Count];
            for(int i = 0; i < this.map.String_Entries.Count; i++)
                list[i] = this.map.String_Entries[i].Name;

            StringBrowser sb = new StringBrowser(this, this.String_Index, list);
            sb.Show();
        }
    }
}
