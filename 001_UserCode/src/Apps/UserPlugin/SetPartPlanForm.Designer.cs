using System.Drawing;
using System.Windows.Forms;

namespace Jalvatia.Animation.User
{
    partial class SetPartPlanForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            dataGridView1 = new DataGridView();
            columnPart = new DataGridViewTextBoxColumn();
            columnGenTime = new DataGridViewTextBoxColumn();
            btn_apply = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
            SuspendLayout();
            // 
            // dataGridView1
            // 
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Columns.AddRange(new DataGridViewColumn[] { columnPart, columnGenTime });
            dataGridView1.Dock = DockStyle.Fill;
            dataGridView1.Location = new Point(0, 0);
            dataGridView1.Name = "dataGridView1";
            dataGridViewCellStyle1.Font = new Font("Tahoma", 9F);
            dataGridViewCellStyle1.ForeColor = Color.Black;
            dataGridView1.RowsDefaultCellStyle = dataGridViewCellStyle1;
            dataGridView1.Size = new Size(400, 427);
            dataGridView1.TabIndex = 0;
            // 
            // columnPart
            // 
            columnPart.HeaderText = "Part";
            columnPart.Name = "columnPart";
            // 
            // columnGenTime
            // 
            columnGenTime.HeaderText = "GenTime";
            columnGenTime.Name = "columnGenTime";
            // 
            // btn_apply
            // 
            btn_apply.Dock = DockStyle.Bottom;
            btn_apply.Location = new Point(0, 427);
            btn_apply.Name = "btn_apply";
            btn_apply.Size = new Size(400, 23);
            btn_apply.TabIndex = 1;
            btn_apply.Text = "Apply";
            // 
            // SetPartPlanForm
            // 
            AutoScaleDimensions = new SizeF(7F, 14F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(400, 450);
            Controls.Add(dataGridView1);
            Controls.Add(btn_apply);
            Name = "SetPartPlanForm";
            Text = "SetPartPlanForm";
            ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private DataGridView dataGridView1;
        private DevExpress.XtraEditors.SimpleButton btn_apply;
        private DataGridViewTextBoxColumn columnPart;
        private DataGridViewTextBoxColumn columnGenTime;
    }
}
