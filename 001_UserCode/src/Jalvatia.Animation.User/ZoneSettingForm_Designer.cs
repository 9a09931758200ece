/*
 * Lays out the zone form. A horizontal split puts an input group above a grid group. The input
 * group holds side, coordinate and part combos with labels, plus the Apply and Delete buttons
 * wired to their click handlers. The combos get no items here; InitializeComboBoxes fills them
 * after this runs.
 */
using DevExpress.XtraEditors;using Jalvatia.Model.Base;using System.ComponentModel;using System.Reflection;using System;using DevExpress.XtraGrid;
namespace Jalvatia.Animation.User
{
    partial class ZoneSettingForm
    {
        /// <summary>
        /// 필수 디자이너변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.GroupBox groupBoxInput;
        private ComboBoxEdit comboBoxStartX;
        private ComboBoxEdit comboBoxEndX;
        private SpinEdit numericUpDownSet;
        private SimpleButton buttonApply;
        private SimpleButton buttonOk;
        private LabelControl labelStart;
        private LabelControl labelEnd;
        private LabelControl labelSet;
        private System.Windows.Forms.GroupBox groupBox1;
        private GridControl gridControl1;
        /// <summary>
        /// Delete reads this view's focused row, and UpdateDataGridView rebuilds its columns on
        /// each refresh.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private ComboBoxEdit comboBoxStartY;
        private ComboBoxEdit comboBoxEndY;
        private ComboBoxEdit comboBoxEdit3;
        private LabelControl labelControl1;
        private ComboBoxEdit comboBoxGetSide;
        private ComboBoxEdit comboBoxPartList;
        private LabelControl labelPartList;
        private SimpleButton buttonDelete;
        private LabelControl labelEndComma;
        private LabelControl labelStartComma;
        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit dispose, not during
            // finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form 디자이너에서 생성한 코드
        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 이 메서드의 내용을
        /// 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.groupBoxInput = new System.Windows.Forms.GroupBox();
            this.comboBoxPartList = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelPartList = new DevExpress.XtraEditors.LabelControl();
            this.comboBoxGetSide = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.comboBoxStartY = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboBoxEndY = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelStart = new DevExpress.XtraEditors.LabelControl();
            this.comboBoxStartX = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelEnd = new DevExpress.XtraEditors.LabelControl();
            this.comboBoxEndX = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelSet = new DevExpress.XtraEditors.LabelControl();
            this.buttonApply = new DevExpress.XtraEditors.SimpleButton();
            this.buttonDelete = new DevExpress.XtraEditors.SimpleButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.labelStartComma = new DevExpress.XtraEditors.LabelControl();
            this.labelEndComma = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.groupBoxInput.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxPartList.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxGetSide.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxStartY.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEndY.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxStartX.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEndX.Properties)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.groupBoxInput);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.groupBox1);
            this.splitContainer.Size = new System.Drawing.Size(1077, 450);
            this.splitContainer.SplitterDistance = 68;
            this.splitContainer.TabIndex = 0;
            // 
            // groupBoxInput
            // 
            this.groupBoxInput.Controls.Add(this.labelEndComma);
            this.groupBoxInput.Controls.Add(this.labelStartComma);
            this.groupBoxInput.Controls.Add(this.comboBoxPartList);
            this.groupBoxInput.Controls.Add(this.labelPartList);
            this.groupBoxInput.Controls.Add(this.comboBoxGetSide);
            this.groupBoxInput.Controls.Add(this.labelControl1);
            this.groupBoxInput.Controls.Add(this.comboBoxStartY);
            this.groupBoxInput.Controls.Add(this.comboBoxEndY);
            this.groupBoxInput.Controls.Add(this.labelStart);
            this.groupBoxInput.Controls.Add(this.comboBoxStartX);
            this.groupBoxInput.Controls.Add(this.labelEnd);
            this.groupBoxInput.Controls.Add(this.comboBoxEndX);
            this.groupBoxInput.Controls.Add(this.labelSet);
            this.groupBoxInput.Controls.Add(this.buttonApply);
            this.groupBoxInput.Controls.Add(this.buttonDelete);
            this.groupBoxInput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxInput.ForeColor = System.Drawing.Color.White;
            this.groupBoxInput.Location = new System.Drawing.Point(0, 0);
            this.groupBoxInput.Name = "groupBoxInput";
            this.groupBoxInput.Size = new System.Drawing.Size(1077, 68);
            this.groupBoxInput.TabIndex = 0;
            this.groupBoxInput.TabStop = false;
            this.groupBoxInput.Text = "Input Values";
            // 
            // comboBoxPartList
            // 
            this.comboBoxPartList.Location = new System.Drawing.Point(571, 28);
            this.comboBoxPartList.Name = "comboBoxPartList";
            this.comboBoxPartList.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxPartList.Size = new System.Drawing.Size(165, 20);
            this.comboBoxPartList.TabIndex = 13;
            // 
            // labelPartList
            // 
            this.labelPartList.Location = new System.Drawing.Point(521, 30);
            this.labelPartList.Name = "labelPartList";
            this.labelPartList.Size = new System.Drawing.Size(44, 14);
            this.labelPartList.TabIndex = 12;
            this.labelPartList.Text = "Part List";
            // 
            // comboBoxGetSide
            // 
            this.comboBoxGetSide.Location = new System.Drawing.Point(79, 28);
            this.comboBoxGetSide.Name = "comboBoxGetSide";
            this.comboBoxGetSide.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxGetSide.Size = new System.Drawing.Size(74, 20);
            this.comboBoxGetSide.TabIndex = 11;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(30, 30);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(43, 14);
            this.labelControl1.TabIndex = 10;
            this.labelControl1.Text = "GetSide";
            // 
            // comboBoxStartY
            // 
            this.comboBoxStartY.Location = new System.Drawing.Point(279, 28);
            this.comboBoxStartY.Name = "comboBoxStartY";
            this.comboBoxStartY.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxStartY.Size = new System.Drawing.Size(55, 20);
            this.comboBoxStartY.TabIndex = 9;
            // 
            // comboBoxEndY
            // 
            this.comboBoxEndY.Location = new System.Drawing.Point(450, 28);
            this.comboBoxEndY.Name = "comboBoxEndY";
            this.comboBoxEndY.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxEndY.Size = new System.Drawing.Size(55, 20);
            this.comboBoxEndY.TabIndex = 8;
            // 
            // labelStart
            // 
            this.labelStart.Location = new System.Drawing.Point(173, 30);
            this.labelStart.Name = "labelStart";
            this.labelStart.Size = new System.Drawing.Size(27, 14);
            this.labelStart.TabIndex = 5;
            this.labelStart.Text = "Start";
            // 
            // comboBoxStartX
            // 
            this.comboBoxStartX.Location = new System.Drawing.Point(208, 28);
            this.comboBoxStartX.Name = "comboBoxStartX";
            this.comboBoxStartX.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxStartX.Size = new System.Drawing.Size(55, 20);
            this.comboBoxStartX.TabIndex = 0;
            // 
            // labelEnd
            // 
            this.labelEnd.Location = new System.Drawing.Point(352, 30);
            this.labelEnd.Name = "labelEnd";
            this.labelEnd.Size = new System.Drawing.Size(21, 14);
            this.labelEnd.TabIndex = 6;
            this.labelEnd.Text = "End";
            // 
            // comboBoxEndX
            // 
            this.comboBoxEndX.Location = new System.Drawing.Point(379, 28);
            this.comboBoxEndX.Name = "comboBoxEndX";
            this.comboBoxEndX.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxEndX.Size = new System.Drawing.Size(55, 20);
            this.comboBoxEndX.TabIndex = 1;
            // 
            // labelSet
            // 
            this.labelSet.Location = new System.Drawing.Point(753, 30);
            this.labelSet.Name = "labelSet";
            this.labelSet.Size = new System.Drawing.Size(50, 14);
            this.labelSet.TabIndex = 7;
            this.labelSet.Text = "Set Color";
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new System.Drawing.Point(1010, 25);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(55, 23);
            this.buttonApply.TabIndex = 3;
            this.buttonApply.Text = "Apply";
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(953, 25);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(51, 23);
            this.buttonDelete.TabIndex = 4;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.gridControl1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.ForeColor = System.Drawing.Color.White;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(1077, 378);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Zone List";
            // 
            // gridControl1
            // 
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.Location = new System.Drawing.Point(3, 18);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new System.Drawing.Size(1071, 357);
            this.gridControl1.TabIndex = 1;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            // 
            // labelStartComma
            // 
            this.labelStartComma.Location = new System.Drawing.Point(269, 31);
            this.labelStartComma.Name = "labelStartComma";
            this.labelStartComma.Size = new System.Drawing.Size(4, 14);
            this.labelStartComma.TabIndex = 14;
            this.labelStartComma.Text = ",";
            // 
            // labelEndComma
            // 
            this.labelEndComma.Location = new System.Drawing.Point(440, 31);
            this.labelEndComma.Name = "labelEndComma";
            this.labelEndComma.Size = new System.Drawing.Size(4, 14);
            this.labelEndComma.TabIndex = 15;
            this.labelEndComma.Text = ",";
            // 
            // ZoneSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1077, 450);
            this.Controls.Add(this.splitContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ZoneSettingForm";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.groupBoxInput.ResumeLayout(false);
            this.groupBoxInput.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxPartList.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxGetSide.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxStartY.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEndY.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxStartX.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEndX.Properties)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.ResumeLayout(false);
            this.Text = "Zone Setting Form";
        }
        #endregion
    }
}
