namespace Jalvatia.Animation.User
{
    partial class RackSizeSettingForm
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
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.groupBoxInput = new System.Windows.Forms.GroupBox();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.checkedComboBoxPart = new DevExpress.XtraEditors.CheckedComboBoxEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.spinHeight = new DevExpress.XtraEditors.SpinEdit();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.spinWidth = new DevExpress.XtraEditors.SpinEdit();
            this.comboBoxStartY = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboBoxEndY = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelStart = new DevExpress.XtraEditors.LabelControl();
            this.comboBoxStartX = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelEnd = new DevExpress.XtraEditors.LabelControl();
            this.comboBoxEndX = new DevExpress.XtraEditors.ComboBoxEdit();
            this.buttonGetValue = new DevExpress.XtraEditors.SimpleButton();
            this.labelDepth = new DevExpress.XtraEditors.LabelControl();
            this.spinRackDepth = new DevExpress.XtraEditors.SpinEdit();
            this.labelHeight = new DevExpress.XtraEditors.LabelControl();
            this.spinRackHeight = new DevExpress.XtraEditors.SpinEdit();
            this.labelWidth = new DevExpress.XtraEditors.LabelControl();
            this.spinRackWidth = new DevExpress.XtraEditors.SpinEdit();
            this.comboBoxGetSide = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelSet = new DevExpress.XtraEditors.LabelControl();
            this.buttonApply = new DevExpress.XtraEditors.SimpleButton();
            this.buttonDelete = new DevExpress.XtraEditors.SimpleButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.groupBoxInput.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkedComboBoxPart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinHeight.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinWidth.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxStartY.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEndY.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxStartX.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEndX.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinRackDepth.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinRackHeight.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinRackWidth.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxGetSide.Properties)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer.Panel1.Controls.Add(this.groupBoxInput);
            this.splitContainer.Panel2.Controls.Add(this.groupBox1);
            this.splitContainer.Size = new System.Drawing.Size(1011, 383);
            this.splitContainer.SplitterDistance = 108;
            this.splitContainer.TabIndex = 0;
            // 
            // groupBoxInput
            // 
            this.groupBoxInput.Controls.Add(this.labelControl5);
            this.groupBoxInput.Controls.Add(this.labelControl4);
            this.groupBoxInput.Controls.Add(this.checkedComboBoxPart);
            this.groupBoxInput.Controls.Add(this.labelControl3);
            this.groupBoxInput.Controls.Add(this.spinHeight);
            this.groupBoxInput.Controls.Add(this.labelControl6);
            this.groupBoxInput.Controls.Add(this.labelControl2);
            this.groupBoxInput.Controls.Add(this.spinWidth);
            this.groupBoxInput.Controls.Add(this.comboBoxStartY);
            this.groupBoxInput.Controls.Add(this.comboBoxEndY);
            this.groupBoxInput.Controls.Add(this.labelStart);
            this.groupBoxInput.Controls.Add(this.comboBoxStartX);
            this.groupBoxInput.Controls.Add(this.labelEnd);
            this.groupBoxInput.Controls.Add(this.comboBoxEndX);
            this.groupBoxInput.Controls.Add(this.buttonGetValue);
            this.groupBoxInput.Controls.Add(this.labelDepth);
            this.groupBoxInput.Controls.Add(this.spinRackDepth);
            this.groupBoxInput.Controls.Add(this.labelHeight);
            this.groupBoxInput.Controls.Add(this.spinRackHeight);
            this.groupBoxInput.Controls.Add(this.labelWidth);
            this.groupBoxInput.Controls.Add(this.spinRackWidth);
            this.groupBoxInput.Controls.Add(this.comboBoxGetSide);
            this.groupBoxInput.Controls.Add(this.labelControl1);
            this.groupBoxInput.Controls.Add(this.labelSet);
            this.groupBoxInput.Controls.Add(this.buttonApply);
            this.groupBoxInput.Controls.Add(this.buttonDelete);
            this.groupBoxInput.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.groupBoxInput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxInput.ForeColor = System.Drawing.Color.White;
            this.groupBoxInput.Location = new System.Drawing.Point(0, 0);
            this.groupBoxInput.Name = "groupBoxInput";
            this.groupBoxInput.Size = new System.Drawing.Size(1011, 108);
            this.groupBoxInput.TabIndex = 0;
            this.groupBoxInput.TabStop = false;
            this.groupBoxInput.Text = "Input Values";
            this.groupBoxInput.Enter += new System.EventHandler(this.groupBoxInput_Enter);
            // 
            // labelControl5
            // 
            this.labelControl5.Location = new System.Drawing.Point(229, 68);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(29, 14);
            this.labelControl5.TabIndex = 40;
            this.labelControl5.Text = "EndY";
            // 
            // labelControl4
            // 
            this.labelControl4.Location = new System.Drawing.Point(116, 68);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(35, 14);
            this.labelControl4.TabIndex = 39;
            this.labelControl4.Text = "StartY";
            // 
            // checkedComboBoxPart
            // 
            this.checkedComboBoxPart.Location = new System.Drawing.Point(540, 26);
            this.checkedComboBoxPart.Name = "checkedComboBoxPart";
            this.checkedComboBoxPart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.checkedComboBoxPart.Size = new System.Drawing.Size(130, 20);
            this.checkedComboBoxPart.TabIndex = 38;
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(502, 29);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(22, 14);
            this.labelControl3.TabIndex = 37;
            this.labelControl3.Text = "Part";
            // 
            // spinHeight
            // 
            this.spinHeight.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinHeight.Location = new System.Drawing.Point(410, 62);
            this.spinHeight.Name = "spinHeight";
            this.spinHeight.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinHeight.Properties.IsFloatValue = false;
            this.spinHeight.Properties.MaskSettings.Set("mask", "N00");
            this.spinHeight.Size = new System.Drawing.Size(50, 20);
            this.spinHeight.TabIndex = 36;
            // 
            // labelControl6
            // 
            this.labelControl6.Location = new System.Drawing.Point(335, 68);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(70, 14);
            this.labelControl6.TabIndex = 35;
            this.labelControl6.Text = "New YCount";
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(335, 29);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(69, 14);
            this.labelControl2.TabIndex = 35;
            this.labelControl2.Text = "New XCount";
            // 
            // spinWidth
            // 
            this.spinWidth.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinWidth.Location = new System.Drawing.Point(410, 26);
            this.spinWidth.Name = "spinWidth";
            this.spinWidth.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinWidth.Properties.IsFloatValue = false;
            this.spinWidth.Properties.MaskSettings.Set("mask", "N00");
            this.spinWidth.Size = new System.Drawing.Size(50, 20);
            this.spinWidth.TabIndex = 34;
            // 
            // comboBoxStartY
            // 
            this.comboBoxStartY.Location = new System.Drawing.Point(156, 62);
            this.comboBoxStartY.Name = "comboBoxStartY";
            this.comboBoxStartY.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxStartY.Size = new System.Drawing.Size(55, 20);
            this.comboBoxStartY.TabIndex = 33;
            // 
            // comboBoxEndY
            // 
            this.comboBoxEndY.Location = new System.Drawing.Point(263, 62);
            this.comboBoxEndY.Name = "comboBoxEndY";
            this.comboBoxEndY.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxEndY.Size = new System.Drawing.Size(55, 20);
            this.comboBoxEndY.TabIndex = 32;
            // 
            // labelStart
            // 
            this.labelStart.Location = new System.Drawing.Point(116, 29);
            this.labelStart.Name = "labelStart";
            this.labelStart.Size = new System.Drawing.Size(34, 14);
            this.labelStart.TabIndex = 30;
            this.labelStart.Text = "StartX";
            // 
            // comboBoxStartX
            // 
            this.comboBoxStartX.Location = new System.Drawing.Point(156, 26);
            this.comboBoxStartX.Name = "comboBoxStartX";
            this.comboBoxStartX.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxStartX.Size = new System.Drawing.Size(55, 20);
            this.comboBoxStartX.TabIndex = 28;
            // 
            // labelEnd
            // 
            this.labelEnd.Location = new System.Drawing.Point(229, 29);
            this.labelEnd.Name = "labelEnd";
            this.labelEnd.Size = new System.Drawing.Size(28, 14);
            this.labelEnd.TabIndex = 31;
            this.labelEnd.Text = "EndX";
            // 
            // comboBoxEndX
            // 
            this.comboBoxEndX.Location = new System.Drawing.Point(263, 26);
            this.comboBoxEndX.Name = "comboBoxEndX";
            this.comboBoxEndX.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxEndX.Size = new System.Drawing.Size(55, 20);
            this.comboBoxEndX.TabIndex = 29;
            // 
            // buttonGetValue
            // 
            this.buttonGetValue.Location = new System.Drawing.Point(694, 45);
            this.buttonGetValue.Name = "buttonGetValue";
            this.buttonGetValue.Size = new System.Drawing.Size(74, 23);
            this.buttonGetValue.TabIndex = 24;
            this.buttonGetValue.Text = "GetValue▶";
            this.buttonGetValue.Click += new System.EventHandler(this.buttonGetValue_Click);
            // 
            // labelDepth
            // 
            this.labelDepth.Location = new System.Drawing.Point(785, 75);
            this.labelDepth.Name = "labelDepth";
            this.labelDepth.Size = new System.Drawing.Size(59, 14);
            this.labelDepth.TabIndex = 17;
            this.labelDepth.Text = "RackDepth";
            // 
            // spinRackDepth
            // 
            this.spinRackDepth.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinRackDepth.Location = new System.Drawing.Point(858, 72);
            this.spinRackDepth.Name = "spinRackDepth";
            this.spinRackDepth.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinRackDepth.Properties.IsFloatValue = false;
            this.spinRackDepth.Properties.MaskSettings.Set("mask", "N0");
            this.spinRackDepth.Size = new System.Drawing.Size(68, 20);
            this.spinRackDepth.TabIndex = 16;
            // 
            // labelHeight
            // 
            this.labelHeight.Location = new System.Drawing.Point(785, 49);
            this.labelHeight.Name = "labelHeight";
            this.labelHeight.Size = new System.Drawing.Size(61, 14);
            this.labelHeight.TabIndex = 15;
            this.labelHeight.Text = "RackHeight";
            // 
            // spinRackHeight
            // 
            this.spinRackHeight.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinRackHeight.Location = new System.Drawing.Point(858, 46);
            this.spinRackHeight.Name = "spinRackHeight";
            this.spinRackHeight.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinRackHeight.Properties.IsFloatValue = false;
            this.spinRackHeight.Properties.MaskSettings.Set("mask", "N0");
            this.spinRackHeight.Size = new System.Drawing.Size(68, 20);
            this.spinRackHeight.TabIndex = 14;
            // 
            // labelWidth
            // 
            this.labelWidth.Location = new System.Drawing.Point(786, 24);
            this.labelWidth.Name = "labelWidth";
            this.labelWidth.Size = new System.Drawing.Size(58, 14);
            this.labelWidth.TabIndex = 13;
            this.labelWidth.Text = "RackWidth";
            // 
            // spinRackWidth
            // 
            this.spinRackWidth.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinRackWidth.Location = new System.Drawing.Point(858, 21);
            this.spinRackWidth.Name = "spinRackWidth";
            this.spinRackWidth.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinRackWidth.Properties.IsFloatValue = false;
            this.spinRackWidth.Properties.MaskSettings.Set("mask", "N0");
            this.spinRackWidth.Size = new System.Drawing.Size(68, 20);
            this.spinRackWidth.TabIndex = 12;
            // 
            // comboBoxGetSide
            // 
            this.comboBoxGetSide.Location = new System.Drawing.Point(46, 43);
            this.comboBoxGetSide.Name = "comboBoxGetSide";
            this.comboBoxGetSide.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxGetSide.Size = new System.Drawing.Size(55, 20);
            this.comboBoxGetSide.TabIndex = 11;
            this.comboBoxGetSide.EditValueChanged += new System.EventHandler(this.comboBoxGetSide_EditValueChanged);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(17, 45);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(23, 14);
            this.labelControl1.TabIndex = 10;
            this.labelControl1.Text = "Side";
            // 
            // labelSet
            // 
            this.labelSet.Location = new System.Drawing.Point(500, 65);
            this.labelSet.Name = "labelSet";
            this.labelSet.Size = new System.Drawing.Size(27, 14);
            this.labelSet.TabIndex = 7;
            this.labelSet.Text = "Color";
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new System.Drawing.Point(942, 57);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(51, 23);
            this.buttonApply.TabIndex = 3;
            this.buttonApply.Text = "Apply";
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(942, 31);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(51, 23);
            this.buttonDelete.TabIndex = 4;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.gridControl1);
            this.groupBox1.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.ForeColor = System.Drawing.Color.White;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(1011, 271);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Rack Size List";
            // 
            // gridControl1
            // 
            this.gridControl1.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.Location = new System.Drawing.Point(3, 18);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new System.Drawing.Size(1005, 250);
            this.gridControl1.TabIndex = 1;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            // 
            // RackSizeSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1011, 383);
            this.Controls.Add(this.splitContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "RackSizeSettingForm";
            this.Text = "Rack Size Setting Form";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.groupBoxInput.ResumeLayout(false);
            this.groupBoxInput.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkedComboBoxPart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinHeight.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinWidth.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxStartY.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEndY.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxStartX.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEndX.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinRackDepth.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinRackHeight.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinRackWidth.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxGetSide.Properties)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.GroupBox groupBoxInput;
        private DevExpress.XtraEditors.SpinEdit numericUpDownSet;
        private DevExpress.XtraEditors.SimpleButton buttonApply;
        private DevExpress.XtraEditors.SimpleButton buttonOk;
        private DevExpress.XtraEditors.LabelControl labelSet;
        private System.Windows.Forms.GroupBox groupBox1;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit3;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxGetSide;
        private DevExpress.XtraEditors.SimpleButton buttonDelete;
        private DevExpress.XtraEditors.LabelControl labelDepth;
        private DevExpress.XtraEditors.SpinEdit spinRackDepth;
        private DevExpress.XtraEditors.LabelControl labelHeight;
        private DevExpress.XtraEditors.SpinEdit spinRackHeight;
        private DevExpress.XtraEditors.LabelControl labelWidth;
        private DevExpress.XtraEditors.SpinEdit spinRackWidth;
        private DevExpress.XtraEditors.SimpleButton buttonGetValue;
        private DevExpress.XtraEditors.SimpleButton getPartBtn;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxStartY;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxEndY;
        private DevExpress.XtraEditors.LabelControl labelStart;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxStartX;
        private DevExpress.XtraEditors.LabelControl labelEnd;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxEndX;
        private DevExpress.XtraEditors.SpinEdit spinHeight;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.SpinEdit spinWidth;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.CheckedComboBoxEdit checkedComboBoxPart;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
    }
}
