namespace Jalvatia.Simulation.UI;

partial class SimControlForm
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimControlForm));
        beiSimStartTimeSetting = new DevExpress.XtraBars.BarEditItem();
        barEditItem1 = new DevExpress.XtraBars.BarEditItem();
        barEditItem2 = new DevExpress.XtraBars.BarEditItem();
        barEditItem3 = new DevExpress.XtraBars.BarEditItem();
        splitContainer1 = new System.Windows.Forms.SplitContainer();
        randomEdit = new DevExpress.XtraEditors.TextEdit();
        randomToggleSwitch = new DevExpress.XtraEditors.ToggleSwitch();
        numericUpDown1 = new System.Windows.Forms.NumericUpDown();
        timeEdit2 = new DevExpress.XtraEditors.TimeEdit();
        groupBox1 = new System.Windows.Forms.GroupBox();
        simpleButton3 = new DevExpress.XtraEditors.SimpleButton();
        simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
        simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
        rangeTrackBarControl1 = new DevExpress.XtraEditors.ZoomTrackBarControl();
        toggleSwitchAnimationOnOff = new DevExpress.XtraEditors.ToggleSwitch();
        timeEdit1 = new DevExpress.XtraEditors.TimeEdit();
        label4 = new System.Windows.Forms.Label();
        label3 = new System.Windows.Forms.Label();
        splitContainer2 = new System.Windows.Forms.SplitContainer();
        label1 = new System.Windows.Forms.Label();
        simCon_curTime_textBox = new System.Windows.Forms.TextBox();
        label2 = new System.Windows.Forms.Label();
        simCon_accel_textBox = new System.Windows.Forms.TextBox();
        ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
        splitContainer1.Panel1.SuspendLayout();
        splitContainer1.Panel2.SuspendLayout();
        splitContainer1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)randomEdit.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)randomToggleSwitch.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDown1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)timeEdit2.Properties).BeginInit();
        groupBox1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)rangeTrackBarControl1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)rangeTrackBarControl1.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)toggleSwitchAnimationOnOff.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)timeEdit1.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)splitContainer2).BeginInit();
        splitContainer2.Panel1.SuspendLayout();
        splitContainer2.Panel2.SuspendLayout();
        splitContainer2.SuspendLayout();
        SuspendLayout();
        // 
        // beiSimStartTimeSetting
        // 
        beiSimStartTimeSetting.Caption = "Sim Time(start) : ";
        beiSimStartTimeSetting.Edit = null;
        beiSimStartTimeSetting.EditWidth = 100;
        beiSimStartTimeSetting.Id = 106;
        beiSimStartTimeSetting.Name = "beiSimStartTimeSetting";
        // 
        // barEditItem1
        // 
        barEditItem1.Caption = "Sim Time(start) : ";
        barEditItem1.Edit = null;
        barEditItem1.EditWidth = 100;
        barEditItem1.Id = 106;
        barEditItem1.Name = "barEditItem1";
        // 
        // barEditItem2
        // 
        barEditItem2.Caption = "Sim Time(start) : ";
        barEditItem2.Edit = null;
        barEditItem2.EditWidth = 100;
        barEditItem2.Id = 106;
        barEditItem2.Name = "barEditItem2";
        // 
        // barEditItem3
        // 
        barEditItem3.Caption = "Sim Time(start) : ";
        barEditItem3.Edit = null;
        barEditItem3.EditWidth = 100;
        barEditItem3.Id = 106;
        barEditItem3.Name = "barEditItem3";
        // 
        // splitContainer1
        // 
        splitContainer1.Cursor = System.Windows.Forms.Cursors.HSplit;
        splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
        splitContainer1.Location = new System.Drawing.Point(0, 0);
        splitContainer1.Name = "splitContainer1";
        splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
        // 
        // splitContainer1.Panel1
        // 
        splitContainer1.Panel1.Controls.Add(randomEdit);
        splitContainer1.Panel1.Controls.Add(randomToggleSwitch);
        splitContainer1.Panel1.Controls.Add(numericUpDown1);
        splitContainer1.Panel1.Controls.Add(timeEdit2);
        splitContainer1.Panel1.Controls.Add(groupBox1);
        splitContainer1.Panel1.Controls.Add(rangeTrackBarControl1);
        splitContainer1.Panel1.Controls.Add(toggleSwitchAnimationOnOff);
        splitContainer1.Panel1.Controls.Add(timeEdit1);
        splitContainer1.Panel1.Controls.Add(label4);
        splitContainer1.Panel1.Controls.Add(label3);
        splitContainer1.Panel1.Cursor = System.Windows.Forms.Cursors.Arrow;
        // 
        // splitContainer1.Panel2
        // 
        splitContainer1.Panel2.Controls.Add(splitContainer2);
        splitContainer1.Size = new System.Drawing.Size(376, 310);
        splitContainer1.SplitterDistance = 245;
        splitContainer1.TabIndex = 0;
        splitContainer1.TabStop = false;
        // 
        // randomEdit
        // 
        randomEdit.Location = new System.Drawing.Point(337, 11);
        randomEdit.Name = "randomEdit";
        randomEdit.Properties.MaskSettings.Set("MaskManagerType", typeof(DevExpress.Data.Mask.NumericMaskManager));
        randomEdit.Properties.MaskSettings.Set("MaskManagerSignature", "allowNull=False");
        randomEdit.Properties.MaskSettings.Set("valueType", typeof(long));
        randomEdit.Properties.NullText = "0";
        randomEdit.Properties.UseMaskAsDisplayFormat = true;
        randomEdit.Size = new System.Drawing.Size(35, 20);
        randomEdit.TabIndex = 18;
        // 
        // randomToggleSwitch
        // 
        randomToggleSwitch.EditValue = true;
        randomToggleSwitch.Location = new System.Drawing.Point(194, 12);
        randomToggleSwitch.Name = "randomToggleSwitch";
        randomToggleSwitch.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Far;
        randomToggleSwitch.Properties.OffText = "Seed Off";
        randomToggleSwitch.Properties.OnText = "Seed On";
        randomToggleSwitch.Size = new System.Drawing.Size(137, 19);
        randomToggleSwitch.TabIndex = 17;
        randomToggleSwitch.Toggled += new System.EventHandler(toggleSwitch1_Toggled);
        // 
        // numericUpDown1
        // 
        numericUpDown1.Location = new System.Drawing.Point(318, 217);
        numericUpDown1.Name = "numericUpDown1";
        numericUpDown1.Size = new System.Drawing.Size(54, 22);
        numericUpDown1.TabIndex = 2;
        numericUpDown1.Value = new decimal(new int[] { 1, 0, 0, 0 });
        numericUpDown1.ValueChanged += new System.EventHandler(numericUpDown1_ValueChanged);
        // 
        // timeEdit2
        // 
        timeEdit2.EditValue = new System.DateTime(2023, 8, 9, 0, 0, 0, 0);
        timeEdit2.Location = new System.Drawing.Point(192, 66);
        timeEdit2.Name = "timeEdit2";
        timeEdit2.Properties.Appearance.Options.UseTextOptions = true;
        timeEdit2.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        timeEdit2.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        timeEdit2.Properties.TimeEditStyle = DevExpress.XtraEditors.Repository.TimeEditStyle.TouchUI;
        timeEdit2.Size = new System.Drawing.Size(170, 20);
        timeEdit2.TabIndex = 16;
        timeEdit2.EditValueChanged += new System.EventHandler(timeEdit2_EditValueChanged);
        // 
        // groupBox1
        // 
        groupBox1.Controls.Add(simpleButton3);
        groupBox1.Controls.Add(simpleButton2);
        groupBox1.Controls.Add(simpleButton1);
        groupBox1.Location = new System.Drawing.Point(1, 120);
        groupBox1.Name = "groupBox1";
        groupBox1.Size = new System.Drawing.Size(370, 83);
        groupBox1.TabIndex = 1;
        groupBox1.TabStop = false;
        groupBox1.Text = "Play";
        // 
        // simpleButton3
        // 
        simpleButton3.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
        simpleButton3.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("simpleButton3.ImageOptions.Image");
        simpleButton3.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
        simpleButton3.Location = new System.Drawing.Point(226, 21);
        simpleButton3.Name = "simpleButton3";
        simpleButton3.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
        simpleButton3.Size = new System.Drawing.Size(74, 73);
        simpleButton3.TabIndex = 1;
        simpleButton3.Click += new System.EventHandler(simpleButton3_Click);
        // 
        // simpleButton2
        // 
        simpleButton2.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
        simpleButton2.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("simpleButton2.ImageOptions.Image");
        simpleButton2.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
        simpleButton2.Location = new System.Drawing.Point(146, 21);
        simpleButton2.Name = "simpleButton2";
        simpleButton2.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
        simpleButton2.Size = new System.Drawing.Size(74, 73);
        simpleButton2.TabIndex = 1;
        simpleButton2.Click += new System.EventHandler(simpleButton2_Click);
        // 
        // simpleButton1
        // 
        simpleButton1.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
        simpleButton1.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
        simpleButton1.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("simpleButton1.ImageOptions.SvgImage");
        simpleButton1.Location = new System.Drawing.Point(66, 21);
        simpleButton1.Name = "simpleButton1";
        simpleButton1.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
        simpleButton1.Size = new System.Drawing.Size(74, 73);
        simpleButton1.TabIndex = 0;
        simpleButton1.Click += new System.EventHandler(simpleButton1_Click);
        // 
        // rangeTrackBarControl1
        // 
        rangeTrackBarControl1.EditValue = 1;
        rangeTrackBarControl1.Location = new System.Drawing.Point(1, 217);
        rangeTrackBarControl1.Name = "rangeTrackBarControl1";
        rangeTrackBarControl1.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 14F);
        rangeTrackBarControl1.Properties.Appearance.Options.UseFont = true;
        rangeTrackBarControl1.Properties.Maximum = 1000;
        rangeTrackBarControl1.Properties.Minimum = 1;
        rangeTrackBarControl1.Size = new System.Drawing.Size(310, 16);
        rangeTrackBarControl1.TabIndex = 12;
        rangeTrackBarControl1.Value = 1;
        rangeTrackBarControl1.EditValueChanged += new System.EventHandler(rangeTrackBarControl1_EditValueChanged);
        // 
        // toggleSwitchAnimationOnOff
        // 
        toggleSwitchAnimationOnOff.EditValue = true;
        toggleSwitchAnimationOnOff.Location = new System.Drawing.Point(12, 12);
        toggleSwitchAnimationOnOff.Name = "toggleSwitchAnimationOnOff";
        toggleSwitchAnimationOnOff.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Far;
        toggleSwitchAnimationOnOff.Properties.OffText = "Animation Off";
        toggleSwitchAnimationOnOff.Properties.OnText = "Animation On";
        toggleSwitchAnimationOnOff.Size = new System.Drawing.Size(170, 19);
        toggleSwitchAnimationOnOff.TabIndex = 15;
        toggleSwitchAnimationOnOff.EditValueChanged += new System.EventHandler(toggleSwitch2_EditValueChanged);
        // 
        // timeEdit1
        // 
        timeEdit1.EditValue = new System.DateTime(2023, 8, 9, 0, 0, 0, 0);
        timeEdit1.Location = new System.Drawing.Point(10, 66);
        timeEdit1.Name = "timeEdit1";
        timeEdit1.Properties.Appearance.Options.UseTextOptions = true;
        timeEdit1.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        timeEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        timeEdit1.Properties.TimeEditStyle = DevExpress.XtraEditors.Repository.TimeEditStyle.TouchUI;
        timeEdit1.Size = new System.Drawing.Size(170, 20);
        timeEdit1.TabIndex = 10;
        timeEdit1.EditValueChanged += new System.EventHandler(timeEdit1_EditValueChanged);
        // 
        // label4
        // 
        label4.AutoSize = true;
        label4.Location = new System.Drawing.Point(236, 94);
        label4.Name = "label4";
        label4.Size = new System.Drawing.Size(82, 14);
        label4.TabIndex = 8;
        label4.Text = "Sim End Time";
        // 
        // label3
        // 
        label3.AutoSize = true;
        label3.Location = new System.Drawing.Point(41, 94);
        label3.Name = "label3";
        label3.Size = new System.Drawing.Size(88, 14);
        label3.TabIndex = 8;
        label3.Text = "Sim Start Time";
        // 
        // splitContainer2
        // 
        splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
        splitContainer2.Location = new System.Drawing.Point(0, 0);
        splitContainer2.Name = "splitContainer2";
        // 
        // splitContainer2.Panel1
        // 
        splitContainer2.Panel1.Controls.Add(label1);
        splitContainer2.Panel1.Controls.Add(simCon_curTime_textBox);
        // 
        // splitContainer2.Panel2
        // 
        splitContainer2.Panel2.Controls.Add(label2);
        splitContainer2.Panel2.Controls.Add(simCon_accel_textBox);
        splitContainer2.Size = new System.Drawing.Size(376, 61);
        splitContainer2.SplitterDistance = 184;
        splitContainer2.TabIndex = 1;
        splitContainer2.TabStop = false;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new System.Drawing.Point(43, 36);
        label1.Name = "label1";
        label1.Size = new System.Drawing.Size(79, 14);
        label1.TabIndex = 8;
        label1.Text = "Current Time";
        // 
        // simCon_curTime_textBox
        // 
        simCon_curTime_textBox.Font = new System.Drawing.Font("Tahoma", 13F);
        simCon_curTime_textBox.Location = new System.Drawing.Point(3, 3);
        simCon_curTime_textBox.Name = "simCon_curTime_textBox";
        simCon_curTime_textBox.ReadOnly = true;
        simCon_curTime_textBox.Size = new System.Drawing.Size(179, 28);
        simCon_curTime_textBox.TabIndex = 6;
        simCon_curTime_textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Location = new System.Drawing.Point(49, 36);
        label2.Name = "label2";
        label2.Size = new System.Drawing.Size(103, 14);
        label2.TabIndex = 8;
        label2.Text = "Acceleration Rate";
        // 
        // simCon_accel_textBox
        // 
        simCon_accel_textBox.Font = new System.Drawing.Font("Tahoma", 13F);
        simCon_accel_textBox.Location = new System.Drawing.Point(3, 3);
        simCon_accel_textBox.Name = "simCon_accel_textBox";
        simCon_accel_textBox.ReadOnly = true;
        simCon_accel_textBox.Size = new System.Drawing.Size(181, 28);
        simCon_accel_textBox.TabIndex = 7;
        simCon_accel_textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
        // 
        // SimControlForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(376, 310);
        Controls.Add(splitContainer1);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        IconOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("SimControlForm.IconOptions.SvgImage");
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "SimControlForm";
        Text = "Simulation Controller";
        splitContainer1.Panel1.ResumeLayout(false);
        splitContainer1.Panel1.PerformLayout();
        splitContainer1.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
        splitContainer1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)randomEdit.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)randomToggleSwitch.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDown1).EndInit();
        ((System.ComponentModel.ISupportInitialize)timeEdit2.Properties).EndInit();
        groupBox1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)rangeTrackBarControl1.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)rangeTrackBarControl1).EndInit();
        ((System.ComponentModel.ISupportInitialize)toggleSwitchAnimationOnOff.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)timeEdit1.Properties).EndInit();
        splitContainer2.Panel1.ResumeLayout(false);
        splitContainer2.Panel1.PerformLayout();
        splitContainer2.Panel2.ResumeLayout(false);
        splitContainer2.Panel2.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)splitContainer2).EndInit();
        splitContainer2.ResumeLayout(false);
        ResumeLayout(false);
    }

    private DevExpress.XtraBars.BarEditItem beiSimStartTimeSetting;
    private DevExpress.XtraBars.BarEditItem barEditItem1;
    private DevExpress.XtraBars.BarEditItem barEditItem2;
    private DevExpress.XtraBars.BarEditItem barEditItem3;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label3;
    private DevExpress.XtraEditors.TimeEdit timeEdit1;
    private DevExpress.XtraEditors.ToggleSwitch toggleSwitchAnimationOnOff;
    private System.Windows.Forms.GroupBox groupBox1;
    private DevExpress.XtraEditors.ZoomTrackBarControl rangeTrackBarControl1;
    private DevExpress.XtraEditors.SimpleButton simpleButton3;
    private DevExpress.XtraEditors.SimpleButton simpleButton2;
    private DevExpress.XtraEditors.SimpleButton simpleButton1;
    private System.Windows.Forms.SplitContainer splitContainer2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox simCon_curTime_textBox;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox simCon_accel_textBox;
    private DevExpress.XtraEditors.TimeEdit timeEdit2;
    private System.Windows.Forms.NumericUpDown numericUpDown1;
    private DevExpress.XtraEditors.TextEdit randomEdit;
    private DevExpress.XtraEditors.ToggleSwitch randomToggleSwitch;
}
