/*
 * Modal dialog for registering a model type name. It rejects any exact match in the caller's list
 * by showing a message and staying open. Otherwise it publishes the text in ModelTypeName and
 * closes with DialogResult OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jalvatia.Designer.UI
{
    public class AddDeviceTypeForm : DevExpress.XtraEditors.XtraForm
    {
		/// <summary>
		/// Remains null unless Register succeeds.
		/// </summary>
		public string ModelTypeName;
		private List<string> _listModel;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton RG_Btn;
        private DevExpress.XtraEditors.TextEdit ModelTypeName_TE;
        private DevExpress.XtraEditors.LabelControl labelControl1;

        /// <summary>
        /// If the prefilled name is still in listModel, clicking Register without editing it is
        /// rejected as a duplicate.
        /// </summary>
        public AddDeviceTypeForm(List<string> listModel, string modelTypeName = null)
        {
            InitializeComponent();
			_listModel = listModel;
            StartPosition = FormStartPosition.CenterParent;
            TopMost = true;
			if (modelTypeName != null)
			{
				ModelTypeName_TE.Text = modelTypeName;
			}
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
			this.RG_Btn = new DevExpress.XtraEditors.SimpleButton();
			this.ModelTypeName_TE = new DevExpress.XtraEditors.TextEdit();
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)(this.ModelTypeName_TE.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// RG_Btn
			// 
			this.RG_Btn.Location = new System.Drawing.Point(223, 10);
			this.RG_Btn.Name = "RG_Btn";
			this.RG_Btn.Size = new System.Drawing.Size(62, 23);
			this.RG_Btn.TabIndex = 11;
			this.RG_Btn.Text = "Register";
			this.RG_Btn.Click += new System.EventHandler(this.RG_Btn_Click);
			// 
			// ModelTypeName_TE
			// 
			this.ModelTypeName_TE.Location = new System.Drawing.Point(117, 11);
			this.ModelTypeName_TE.Name = "ModelTypeName_TE";
			this.ModelTypeName_TE.Size = new System.Drawing.Size(100, 20);
			this.ModelTypeName_TE.TabIndex = 10;
			// 
			// labelControl1
			// 
			this.labelControl1.Location = new System.Drawing.Point(15, 14);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(99, 14);
			this.labelControl1.TabIndex = 9;
			this.labelControl1.Text = "ModelTypeName :";
			// 
			// AddDeviceTypeForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(303, 49);
			this.Controls.Add(this.RG_Btn);
			this.Controls.Add(this.ModelTypeName_TE);
			this.Controls.Add(this.labelControl1);
			this.Name = "AddDeviceTypeForm";
			this.Text = "AddModelTypeForm";
			((System.ComponentModel.ISupportInitialize)(this.ModelTypeName_TE.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion

        private void RG_Btn_Click(object sender, EventArgs e)
        {
			// The comparison is ordinal and case-sensitive: "Pump" and "pump" both pass if only
			// one is listed.
			if (_listModel.Find(x => x == ModelTypeName_TE.Text) != null)
			{
				DevExpress.XtraEditors.XtraMessageBox.Show("Name is duplicate.");
				return;
			}

			ModelTypeName = ModelTypeName_TE.Text;
			// The caller should read ModelTypeName only after ShowDialog returns OK.
			DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}
    }
}
