/*
 * Dialog that picks a target floor index and shows how many nodes are currently selected. The
 * floor list holds indices 0 to Count-1 of the shared FormFloorSelect.LstFloorPlan. Add opens the
 * floor-selection dialog modally and rebuilds the list afterwards so the current floors appear.
 * Apply stores the chosen index in ChangeFloorIndex and closes with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
namespace Jalvatia.Designer.UI
{
    public class FloorChangeForm : DevExpress.XtraEditors.XtraForm
    {
        ModelDesigner Model;
        /// <summary>
        /// Stays -1 unless Apply is pressed.
        /// </summary>
        public int ChangeFloorIndex = -1;
        FormFloorSelect formFloorSelect;
        public FloorChangeForm(ModelDesigner model,FormFloorSelect formFloor)
        {
            InitializeComponent();
            formFloorSelect = formFloor;
            this.Model = model;
            label3.Text = this.Model.SelectedNodeReferences.Count().ToString();
            for (int i = 0; i < FormFloorSelect.LstFloorPlan.Count; i++)
            {
                FloorListBox.Items.Add(i);
            }
        }

        private void simpleButton2_Click(object sender, EventArgs e)
        {
            formFloorSelect.ShowDialog();
            // The list is cleared and refilled rather than appended to, since the floor count may
            // have changed while the dialog was open.
            FloorListBox.Items.Clear();
            for (int i = 0; i < FormFloorSelect.LstFloorPlan.Count; i++)
            {
                FloorListBox.Items.Add(i);
            }
        }

        private void simpleButton1_Click(object sender, EventArgs e)
        {
            // Items are the floor indices themselves. With no selection, SelectedItem is null and
            // Convert.ToInt32 returns 0, so floor 0 is chosen.
            ChangeFloorIndex = Convert.ToInt32(FloorListBox.SelectedItem);
            DialogResult = DialogResult.OK; 
            this.Close();
        }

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FloorChangeForm));
            simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            label1 = new Label();
            FloorListBox = new DevExpress.XtraEditors.ListBoxControl();
            simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            label2 = new Label();
            label3 = new Label();
            ((ISupportInitialize)FloorListBox).BeginInit();
            SuspendLayout();
            // 
            // simpleButton1
            // 
            simpleButton1.Location = new Point(226, 4);
            simpleButton1.Name = "simpleButton1";
            simpleButton1.Size = new Size(62, 23);
            simpleButton1.TabIndex = 0;
            simpleButton1.Text = "Apply";
            simpleButton1.Click += simpleButton1_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(13, 8);
            label1.Name = "label1";
            label1.Size = new Size(51, 14);
            label1.TabIndex = 2;
            label1.Text = "FloorList";
            // 
            // FloorListBox
            // 
            FloorListBox.Location = new Point(100, 4);
            FloorListBox.Name = "FloorListBox";
            FloorListBox.Size = new Size(120, 23);
            FloorListBox.TabIndex = 3;
            // 
            // simpleButton2
            // 
            simpleButton2.Location = new Point(226, 33);
            simpleButton2.Name = "simpleButton2";
            simpleButton2.Size = new Size(62, 23);
            simpleButton2.TabIndex = 4;
            simpleButton2.Text = "Add";
            simpleButton2.Click += simpleButton2_Click;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(13, 33);
            label2.Name = "label2";
            label2.Size = new Size(77, 14);
            label2.TabIndex = 5;
            label2.Text = "NodeCount :";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(97, 34);
            label3.Name = "label3";
            label3.Size = new Size(14, 14);
            label3.TabIndex = 6;
            label3.Text = "0";
            // 
            // FloorChangeForm
            // 
            AutoScaleDimensions = new SizeF(7F, 14F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(300, 65);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(simpleButton2);
            Controls.Add(FloorListBox);
            Controls.Add(label1);
            Controls.Add(simpleButton1);
            IconOptions.LargeImage = (Image)resources.GetObject("FloorChangeForm.IconOptions.LargeImage");
            Name = "FloorChangeForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "FloorChangeForm";
            ((ISupportInitialize)FloorListBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private Label label1;
        private DevExpress.XtraEditors.ListBoxControl FloorListBox;
        private DevExpress.XtraEditors.SimpleButton simpleButton2;
        private Label label2;
        private Label label3;
    }
}
