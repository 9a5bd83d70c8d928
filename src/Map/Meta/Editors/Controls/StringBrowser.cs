using System;
using System.Windows.Forms;

namespace Eclipse_Developer.Map.Meta.Editors.Controls
{
    /// <summary>
    /// Lists the string table (position i is entry i) with the field's current string selected;
    /// picking a string loads its index into the owning field and closes the form.
    /// </summary>
    public partial class StringBrowser : Form
    {
        private iStringID owner;

        public StringBrowser(iStringID owner, short stringIndex, string[] strings)
        {
            InitializeComponent();
            this.owner = owner;
            this.lstStrings.Items.AddRange(strings);
            if (stringIndex >= 0 && stringIndex < strings.Length)
                this.lstStrings.SelectedIndex = stringIndex;
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            if (this.lstStrings.SelectedIndex == -1)
                return;
            this.owner.LoadValue((short)this.lstStrings.SelectedIndex);
            this.Close();
        }
    }
}
