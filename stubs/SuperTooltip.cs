// Stand-in for DevComponents.DotNetBar's SuperTooltip, SuperTooltipInfo and eTooltipColor, which
// no package registry here serves. Only what iStringID calls: a table of each control's tooltip
// and a plain Windows Forms tooltip showing its current header and body when the mouse rests.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eTooltipColor
    {
        White
    }

    public class SuperTooltipInfo
    {
        public string HeaderText;
        public string BodyText;
        public bool FooterVisible;

        public SuperTooltipInfo(string headerText, string footerText, string bodyText, Image bodyImage, Image footerImage, eTooltipColor color, bool footerVisible, bool bodyImageVisible, Size customSize)
        {
            HeaderText = headerText;
            BodyText = bodyText;
            FooterVisible = footerVisible;
        }
    }

    public class SuperTooltip : Component
    {
        private readonly ToolTip tip = new ToolTip();

        /// <summary>
        /// Each control's tooltip; looking up a control that has none throws.
        /// </summary>
        public Dictionary<Control, SuperTooltipInfo> SuperTooltipInfoTable { get; } = new Dictionary<Control, SuperTooltipInfo>();

        public void SetSuperTooltip(Control control, SuperTooltipInfo info)
        {
            if (!SuperTooltipInfoTable.ContainsKey(control))
            {
                control.MouseHover += (sender, e) =>
                {
                    tip.ToolTipTitle = SuperTooltipInfoTable[control].HeaderText;
                    tip.Show(SuperTooltipInfoTable[control].BodyText, control, 0, control.Height);
                };
                control.MouseLeave += (sender, e) => tip.Hide(control);
            }
            SuperTooltipInfoTable[control] = info;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                tip.Dispose();
            base.Dispose(disposing);
        }
    }
}
