namespace Jalvatia.Designer.UI
{
	partial class VehicleTypeForm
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
			this.LB_AGVType = new DevExpress.XtraEditors.ListBoxControl();
			this.propertyGridControl1 = new DevExpress.XtraVerticalGrid.PropertyGridControl();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
			this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
			this.simpleButton3 = new DevExpress.XtraEditors.SimpleButton();
			this.splitContainer3 = new System.Windows.Forms.SplitContainer();
			this.splitContainer4 = new System.Windows.Forms.SplitContainer();
			this.propertyDescriptionControl1 = new DevExpress.XtraVerticalGrid.PropertyDescriptionControl();
			((System.ComponentModel.ISupportInitialize)(this.LB_AGVType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyGridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
			this.splitContainer3.Panel1.SuspendLayout();
			this.splitContainer3.Panel2.SuspendLayout();
			this.splitContainer3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).BeginInit();
			this.splitContainer4.Panel1.SuspendLayout();
			this.splitContainer4.Panel2.SuspendLayout();
			this.splitContainer4.SuspendLayout();
			this.SuspendLayout();
			// 
			// LB_AGVType
			// 
			this.LB_AGVType.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LB_AGVType.Location = new System.Drawing.Point(0, 0);
			this.LB_AGVType.Name = "LB_AGVType";
			this.LB_AGVType.Size = new System.Drawing.Size(243, 580);
			this.LB_AGVType.TabIndex = 0;
			this.LB_AGVType.SelectedValueChanged += new System.EventHandler(this.LB_AGVType_SelectedValueChanged);
			// 
			// propertyGridControl1
			// 
			this.propertyGridControl1.Cursor = System.Windows.Forms.Cursors.Default;
			this.propertyGridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGridControl1.Location = new System.Drawing.Point(0, 0);
			this.propertyGridControl1.Name = "propertyGridControl1";
			this.propertyGridControl1.OptionsView.AllowReadOnlyRowAppearance = DevExpress.Utils.DefaultBoolean.True;
			this.propertyGridControl1.Size = new System.Drawing.Size(485, 485);
			this.propertyGridControl1.TabIndex = 1;
			this.propertyGridControl1.RowChanged += new DevExpress.XtraVerticalGrid.Events.RowChangedEventHandler(this.propertyGridControl1_RowChanged);
			this.propertyGridControl1.FocusedRowChanged += new DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventHandler(this.propertyGridControl1_FocusedRowChanged);
			this.propertyGridControl1.CellValueChanged += new DevExpress.XtraVerticalGrid.Events.CellValueChangedEventHandler(this.propertyGridControl1_CellValueChanged);
			this.propertyGridControl1.DoubleClick += new System.EventHandler(this.propertyGridControl1_DoubleClick);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitContainer1.Location = new System.Drawing.Point(0, 580);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.simpleButton3);
			this.splitContainer1.Size = new System.Drawing.Size(732, 29);
			this.splitContainer1.SplitterDistance = 507;
			this.splitContainer1.TabIndex = 3;
			// 
			// splitContainer2
			// 
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.Location = new System.Drawing.Point(0, 0);
			this.splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.simpleButton1);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.simpleButton2);
			this.splitContainer2.Size = new System.Drawing.Size(507, 29);
			this.splitContainer2.SplitterDistance = 242;
			this.splitContainer2.TabIndex = 0;
			// 
			// simpleButton1
			// 
			this.simpleButton1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.simpleButton1.Location = new System.Drawing.Point(0, 0);
			this.simpleButton1.Name = "simpleButton1";
			this.simpleButton1.Size = new System.Drawing.Size(242, 29);
			this.simpleButton1.TabIndex = 3;
			this.simpleButton1.Text = "Add Type";
			this.simpleButton1.Click += new System.EventHandler(this.simpleButton1_Click);
			// 
			// simpleButton2
			// 
			this.simpleButton2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.simpleButton2.Location = new System.Drawing.Point(0, 0);
			this.simpleButton2.Name = "simpleButton2";
			this.simpleButton2.Size = new System.Drawing.Size(261, 29);
			this.simpleButton2.TabIndex = 1;
			this.simpleButton2.Text = "Remove Type";
			this.simpleButton2.Click += new System.EventHandler(this.simpleButton2_Click);
			// 
			// simpleButton3
			// 
			this.simpleButton3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.simpleButton3.Location = new System.Drawing.Point(0, 0);
			this.simpleButton3.Name = "simpleButton3";
			this.simpleButton3.Size = new System.Drawing.Size(221, 29);
			this.simpleButton3.TabIndex = 2;
			this.simpleButton3.Text = "OK";
			this.simpleButton3.Click += new System.EventHandler(this.simpleButton3_Click);
			// 
			// splitContainer3
			// 
			this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer3.Location = new System.Drawing.Point(0, 0);
			this.splitContainer3.Name = "splitContainer3";
			// 
			// splitContainer3.Panel1
			// 
			this.splitContainer3.Panel1.Controls.Add(this.LB_AGVType);
			// 
			// splitContainer3.Panel2
			// 
			this.splitContainer3.Panel2.Controls.Add(this.splitContainer4);
			this.splitContainer3.Size = new System.Drawing.Size(732, 580);
			this.splitContainer3.SplitterDistance = 243;
			this.splitContainer3.TabIndex = 4;
			// 
			// splitContainer4
			// 
			this.splitContainer4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer4.Location = new System.Drawing.Point(0, 0);
			this.splitContainer4.Name = "splitContainer4";
			this.splitContainer4.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer4.Panel1
			// 
			this.splitContainer4.Panel1.Controls.Add(this.propertyGridControl1);
			// 
			// splitContainer4.Panel2
			// 
			this.splitContainer4.Panel2.Controls.Add(this.propertyDescriptionControl1);
			this.splitContainer4.Size = new System.Drawing.Size(485, 580);
			this.splitContainer4.SplitterDistance = 485;
			this.splitContainer4.TabIndex = 2;
			// 
			// propertyDescriptionControl1
			// 
			this.propertyDescriptionControl1.Appearance.Caption.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			this.propertyDescriptionControl1.Appearance.Caption.ForeColor = System.Drawing.Color.White;
			this.propertyDescriptionControl1.Appearance.Caption.Options.UseFont = true;
			this.propertyDescriptionControl1.Appearance.Caption.Options.UseForeColor = true;
			this.propertyDescriptionControl1.Appearance.Description.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.propertyDescriptionControl1.Appearance.Description.ForeColor = System.Drawing.Color.White;
			this.propertyDescriptionControl1.Appearance.Description.Options.UseFont = true;
			this.propertyDescriptionControl1.Appearance.Description.Options.UseForeColor = true;
			this.propertyDescriptionControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyDescriptionControl1.Location = new System.Drawing.Point(0, 0);
			this.propertyDescriptionControl1.Name = "propertyDescriptionControl1";
			this.propertyDescriptionControl1.PropertyGrid = this.propertyGridControl1;
			this.propertyDescriptionControl1.Size = new System.Drawing.Size(485, 91);
			this.propertyDescriptionControl1.TabIndex = 0;
			this.propertyDescriptionControl1.TabStop = false;
			// 
			// VehicleTypeForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(732, 609);
			this.Controls.Add(this.splitContainer3);
			this.Controls.Add(this.splitContainer1);
			this.Name = "VehicleTypeForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Configure Vehicle Type";
			this.TopMost = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.VehicleTypeForm_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.LB_AGVType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyGridControl1)).EndInit();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			this.splitContainer3.Panel1.ResumeLayout(false);
			this.splitContainer3.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
			this.splitContainer3.ResumeLayout(false);
			this.splitContainer4.Panel1.ResumeLayout(false);
			this.splitContainer4.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).EndInit();
			this.splitContainer4.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private DevExpress.XtraEditors.ListBoxControl LB_AGVType;
		private DevExpress.XtraVerticalGrid.PropertyGridControl propertyGridControl1;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private DevExpress.XtraEditors.SimpleButton simpleButton1;
		private DevExpress.XtraEditors.SimpleButton simpleButton2;
		private DevExpress.XtraEditors.SimpleButton simpleButton3;
		private System.Windows.Forms.SplitContainer splitContainer3;
		private System.Windows.Forms.SplitContainer splitContainer4;
		private DevExpress.XtraVerticalGrid.PropertyDescriptionControl propertyDescriptionControl1;
	}
}
