namespace Jalvatia.Animation.User
{
    partial class TpSettingForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.PartList_LB = new DevExpress.XtraEditors.ListBoxControl();
            this.TPList_LB = new DevExpress.XtraEditors.ListBoxControl();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.ValueText = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.PartListSetting = new DevExpress.XtraEditors.SimpleButton();
            this.Apply_PB = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.PartList_LB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TPList_LB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.SuspendLayout();
            // 
            // PartList_LB
            // 
            this.PartList_LB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PartList_LB.Location = new System.Drawing.Point(0, 0);
            this.PartList_LB.Name = "PartList_LB";
            this.PartList_LB.Size = new System.Drawing.Size(159, 339);
            this.PartList_LB.TabIndex = 0;
            this.PartList_LB.SelectedValueChanged += new System.EventHandler(this.PartList_LB_SelectedValueChanged);
            // 
            // TPList_LB
            // 
            this.TPList_LB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TPList_LB.Location = new System.Drawing.Point(0, 0);
            this.TPList_LB.Name = "TPList_LB";
            this.TPList_LB.Size = new System.Drawing.Size(158, 339);
            this.TPList_LB.TabIndex = 1;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Cursor = System.Windows.Forms.Cursors.VSplit;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.PartList_LB);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer1.Size = new System.Drawing.Size(445, 339);
            this.splitContainer1.SplitterDistance = 159;
            this.splitContainer1.TabIndex = 5;
            // 
            // splitContainer3
            // 
            this.splitContainer3.Cursor = System.Windows.Forms.Cursors.VSplit;
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.TPList_LB);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.ValueText);
            this.splitContainer3.Panel2.Controls.Add(this.labelControl1);
            this.splitContainer3.Panel2.Controls.Add(this.PartListSetting);
            this.splitContainer3.Panel2.Controls.Add(this.Apply_PB);
            this.splitContainer3.Size = new System.Drawing.Size(282, 339);
            this.splitContainer3.SplitterDistance = 158;
            this.splitContainer3.TabIndex = 0;
            // 
            // ValueText
            // 
            this.ValueText.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.ValueText.Location = new System.Drawing.Point(15, 114);
            this.ValueText.Name = "ValueText";
            this.ValueText.Size = new System.Drawing.Size(0, 14);
            this.ValueText.TabIndex = 2;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(43, 97);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(30, 14);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = "Setting Value";
            // 
            // PartListSetting
            // 
            this.PartListSetting.Location = new System.Drawing.Point(15, 43);
            this.PartListSetting.Name = "PartListSetting";
            this.PartListSetting.Size = new System.Drawing.Size(87, 25);
            this.PartListSetting.TabIndex = 0;
            this.PartListSetting.Text = "PartListSetting";
            this.PartListSetting.Click += new System.EventHandler(this.PartListSetting_Click);
            // 
            // Apply_PB
            // 
            this.Apply_PB.Location = new System.Drawing.Point(15, 12);
            this.Apply_PB.Name = "Apply_PB";
            this.Apply_PB.Size = new System.Drawing.Size(87, 25);
            this.Apply_PB.TabIndex = 0;
            this.Apply_PB.Text = "Apply";
            this.Apply_PB.Click += new System.EventHandler(this.Apply_PB_Click);
            // 
            // TpSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(445, 339);
            this.Controls.Add(this.splitContainer1);
            this.Name = "TpSettingForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TpSettingForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TpSettingForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.PartList_LB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TPList_LB)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.ListBoxControl PartList_LB;
        private DevExpress.XtraEditors.ListBoxControl TPList_LB;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private DevExpress.XtraEditors.SimpleButton PartListSetting;
        private DevExpress.XtraEditors.SimpleButton Apply_PB;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private DevExpress.XtraEditors.LabelControl ValueText;
        private DevExpress.XtraEditors.LabelControl labelControl1;
    }
}
