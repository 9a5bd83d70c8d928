// Stand-in for Telerik's RadButton, which no package registry here serves: a Windows Forms button
// that the designer code can BeginInit and EndInit, which hold and resume its layout.
using System.ComponentModel;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class RadButton : Button, ISupportInitialize
    {
        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout();
        }
    }
}
