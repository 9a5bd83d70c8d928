using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace Eclipse_Developer.Map.Meta.Editors.Controls
{
    partial class iStringID
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.txtValue = new System.Windows.Forms.TextBox();
            this.radButton1 = new Telerik.WinControls.UI.RadButton();
            this.superTooltip1 = new DevComponents.DotNetBar.SuperTooltip();
            ((System.ComponentModel.ISupportInitialize)(this.radButton1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(3, 3);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(200, 23);
            this.superTooltip1.SetSuperTooltip(this.lblName, new DevComponents.DotNetBar.SuperTooltipInfo("Label", "", "The label/name of the value.", null, null, DevComponents.DotNetBar.eTooltipColor.White, true, false, new System.Drawing.Size(0, 0)));
            this.lblName.TabIndex = 4;
            this.lblName.Text = "label1";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtValue
            // 
            this.txtValue.BackColor = System.Drawing.Color.White;
            this.txtValue.Location = new System.Drawing.Point(209, 5);
            this.txtValue.Name = "txtValue";
            this.txtValue.ReadOnly = true;
            this.txtValue.Size = new System.Drawing.Size(150, 20);
            this.superTooltip1.SetSuperTooltip(this.txtValue, new DevComponents.DotNetBar.SuperTooltipInfo("String ID", "", "", null, null, DevComponents.DotNetBar.eTooltipColor.White, true, false, new System.Drawing.Size(0, 0)));
            this.txtValue.TabIndex = 5;
            // 
            // radButton1
            // 
            this.radButton1.Location = new System.Drawing.Point(365, 5);
            this.radButton1.Name = "radButton1";
            this.radButton1.Size = new System.Drawing.Size(30, 20);
            this.radButton1.TabIndex = 6;
            this.radButton1.Text = "...";
            this.radButton1.Click += new System.EventHandler(this.btnChange_Click);
            // 
            // iStringID
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.radButton1);
            this.Controls.Add(this.txtValue);
            this.Controls.Add(this.lblName);
            this.Name = "iStringID";
            this.Size = new System.Drawing.Size(403, 28);
            this.superTooltip1.SetSuperTooltip(this, new DevComponents.DotNetBar.SuperTooltipInfo("String ID", "", "", null, null, DevComponents.DotNetBar.eTooltipColor.White, true, false, new System.Drawing.Size(0, 0)));
            ((System.ComponentModel.ISupportInitialize)(this.radButton1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private Label lblName;
        private TextBox txtValue;
        private RadButton radButton1;
        private DevComponents.DotNetBar.SuperTooltip superTooltip1;
    }
}
