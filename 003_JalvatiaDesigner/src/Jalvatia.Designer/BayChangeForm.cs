/*
 * Shows a small dialog with "before", "after" and "highlight" bay combo boxes and a "Change bay"
 * button, tied to the BaySettingForm given to its constructor. The constructor only stores that
 * parent and builds the controls, so all three combo lists start empty.
 */
using DevExpress.XtraEditors;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jalvatia.Designer.UI
{
    public class BayChangeForm : XtraForm
    {
        BaySettingForm _parent;
        List<string> _selBeforeBay;
        List<string> _selAfterBay;

        private System.ComponentModel.IContainer components;
        private ComboBoxEdit BC_BayList_before;
        private Label label1;
        private ComboBoxEdit BC_BayList_after;
        private Label label2;
        private SimpleButton BC_BT_Change;
        private Label label3;
        private ComboBoxEdit BC_BayList_highlight;

        public BayChangeForm(BaySettingForm parent)
        {
            _parent = parent;
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the "before" combo disables text entry; the "after" and "highlight" combos accept
        /// typed text.
        /// </summary>
        private void InitializeComponent()
        {
            this.BC_BayList_before = new DevExpress.XtraEditors.ComboBoxEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.BC_BayList_after = new DevExpress.XtraEditors.ComboBoxEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.BC_BT_Change = new DevExpress.XtraEditors.SimpleButton();
            this.label3 = new System.Windows.Forms.Label();
            this.BC_BayList_highlight = new DevExpress.XtraEditors.ComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)(this.BC_BayList_before.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BC_BayList_after.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BC_BayList_highlight.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // BC_BayList_before
            // 
            this.BC_BayList_before.Location = new System.Drawing.Point(128, 10);
            this.BC_BayList_before.Name = "BC_BayList_before";
            this.BC_BayList_before.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.BC_BayList_before.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.BC_BayList_before.Size = new System.Drawing.Size(155, 20);
            this.BC_BayList_before.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(10, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 14);
            this.label1.TabIndex = 3;
            this.label1.Text = "BayList before :";
            // 
            // BC_BayList_after
            // 
            this.BC_BayList_after.Location = new System.Drawing.Point(128, 35);
            this.BC_BayList_after.Name = "BC_BayList_after";
            this.BC_BayList_after.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.BC_BayList_after.Size = new System.Drawing.Size(155, 20);
            this.BC_BayList_after.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(10, 37);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(93, 14);
            this.label2.TabIndex = 6;
            this.label2.Text = "BayList after :";
            // 
            // BC_BT_Change
            // 
            this.BC_BT_Change.Location = new System.Drawing.Point(292, 8);
            this.BC_BT_Change.Name = "BC_BT_Change";
            this.BC_BT_Change.Size = new System.Drawing.Size(87, 46);
            this.BC_BT_Change.TabIndex = 22;
            this.BC_BT_Change.Text = "Change bay";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(10, 79);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(101, 14);
            this.label3.TabIndex = 23;
            this.label3.Text = "HighLight Bay :";
            // 
            // BC_BayList_highlight
            // 
            this.BC_BayList_highlight.Location = new System.Drawing.Point(128, 76);
            this.BC_BayList_highlight.Name = "BC_BayList_highlight";
            this.BC_BayList_highlight.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.BC_BayList_highlight.Size = new System.Drawing.Size(155, 20);
            this.BC_BayList_highlight.TabIndex = 24;
            // 
            // BayChangeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(389, 108);
            this.Controls.Add(this.BC_BayList_highlight);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.BC_BT_Change);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.BC_BayList_after);
            this.Controls.Add(this.BC_BayList_before);
            this.Controls.Add(this.label1);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "BayChangeForm";
            this.Text = "BayChangeForm";
            this.TopMost = false;
            ((System.ComponentModel.ISupportInitialize)(this.BC_BayList_before.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BC_BayList_after.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BC_BayList_highlight.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
