/*
 * Builds a resizable DevExpress dialog that edits the parts linked to a RefDisAssembler in a grid,
 * with up and down buttons in a narrow side panel. The constructor lays out the controls, keeps
 * the disassembler, and then calls UpdateDataGridView, InitializeCB and InitData in that order.
 * InitializeCB reads the disassembler's linked node names into a drop-down editor. It also gives
 * the grid's numeric columns integer or two-decimal spin editors, but only for columns that
 * already exist by field name.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Jalvatia.Animation;
using Jalvatia.Model.Base;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Jalvatia.Animation.User
{
    public class PackingSettingForm : XtraForm
    {
        #region Field

        /// <summary>
        /// Set once in the constructor before InitializeCB runs, which reads its ToLinked list, so
        /// a null argument fails there.
        /// </summary>
        private RefDisAssembler unpacker;

        private IContainer components;
        private SplitContainer splitContainer;
        private GroupBox groupBoxInput;
        private SpinEdit numericUpDownSet;
        private SimpleButton buttonOk;
        private GroupBox groupBox1;
        private GridControl gridControl1;
        private GridView gridView1;
        private ComboBoxEdit comboBoxEdit3;
        private SimpleButton getPartBtn;
        private LabelControl labelControl3;
        private SimpleButton BT_Down;
        private SimpleButton BT_Up;

        #endregion

        #region 생성자

        public PackingSettingForm(RefDisAssembler partUnpacker)
        {
            InitializeComponent();

            unpacker = partUnpacker;

            UpdateDataGridView();
            InitializeCB();
            InitData();
            
            // InitializeComponent set FixedDialog, so these three assignments must come after it
            // to leave the form resizable with maximize and minimize boxes.
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            MinimizeBox = true;
        }

        public void InitData()
        {
        }

        private void ComboBox_EditValueChanged(object sender, EventArgs e)
        {
        }

        private void CalculateWidthAndHeight()
        {
        }

        private void ComboBox_RackSizeEditValueChanged(object sender, EventArgs e)
        {
        }

        private void InitializeCB()
        {
            // Yields one name per linked entry, keeping order and duplicates; an empty ToLinked
            // gives a drop-down with no items.
            var parts = unpacker.ToLinked.Select(x => x.ToNodeName).ToList();
            var itemComboBox = new RepositoryItemComboBox();
            itemComboBox.Items.AddRange(parts);
            // With the text editor disabled, the user can only pick a listed part name, not type
            // one.
            itemComboBox.TextEditStyle = TextEditStyles.DisableTextEditor;

            var itemSpinEdit = new RepositoryItemSpinEdit();
            var itemSpinEditFloat = new RepositoryItemSpinEdit();

            itemSpinEditFloat.IsFloatValue = true;
            itemSpinEditFloat.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            // The mask allows two decimal places, and UseMaskAsDisplayFormat shows the same format
            // when the cell is not being edited, so 3.5 reads as 3.50.
            itemSpinEditFloat.Mask.EditMask = "n2";
            itemSpinEditFloat.Mask.UseMaskAsDisplayFormat = true;
            itemSpinEditFloat.MinValue = 0;
            itemSpinEditFloat.MaxValue = 9999999;

            itemSpinEdit.IsFloatValue = false;
            itemSpinEdit.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            itemSpinEdit.MinValue = 0;
            // Allows whole numbers from 0 up to 4294967295; with the spin buttons cleared below,
            // values are entered by typing.
            itemSpinEdit.MaxValue = uint.MaxValue;
            itemSpinEdit.Buttons.Clear();

            // Editors are added to the grid's repository so that the grid owns them and columns
            // can refer to them.
            gridControl1.RepositoryItems.Add(itemComboBox);
            gridControl1.RepositoryItems.Add(itemSpinEdit);
            gridControl1.RepositoryItems.Add(itemSpinEditFloat);

            // Capa takes whole numbers, while the three time columns share one two-decimal editor.
            SetColumnEdit("Capa", itemSpinEdit);
            SetColumnEdit("ExitTime", itemSpinEditFloat);
            SetColumnEdit("UnpackTime", itemSpinEditFloat);
            SetColumnEdit("ReadyTime", itemSpinEditFloat);

         }

        private void SetColumnEdit(string fieldName, RepositoryItem item)
        {
            // Looks the column up by field name; when no such column exists, the editor is not
            // assigned and no error is raised.
            GridColumn column = gridView1.Columns[fieldName];
            if (column != null)
            {
                column.ColumnEdit = item;
            }
        }

        private void UpdateDataGridView()
        {
        }
 
        private void GridView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
        }
    
        private void rackSizeChange(RackSizeClass rackSize)
        {
        }

        private bool rackSizeValueChangeCheck(RackSizeClass changeRackSize)
        {
            return false;
        }

        private void gridView1_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
        }

        private void groupBoxInput_Enter(object sender, EventArgs e)
        {
        }

        private void widthHeightValueChange()
        {
        }
 
        private void buttonGetValue_Click(object sender, EventArgs e)
        {
        }

        private void getValueCancel(object sender, EventArgs e)
        {
        }


        private void setStockerRackCount()
        {
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
        }

        private void comboBoxGetSide_EditValueChanged(object sender, EventArgs e)
        {
            setStockerRackCount();
        }

        private void BT_Add_Click(object sender, EventArgs e)
        {
        }

        private void BT_Up_Click(object sender, EventArgs e)
        {
            var selectedRow = gridView1.FocusedRowHandle;
        }

        private void BT_Down_Click(object sender, EventArgs e)
        {

        }

        private void BT_Delete_Click(object sender, EventArgs e)
        {
        }

        private void PackingSettingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void PackingSettingForm_Load(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose and only when it is not null;
            // base.Dispose runs in every case.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each BeginInit and SuspendLayout here is matched by an EndInit or ResumeLayout at the
        /// end. Panel2 is fixed, so resizing the form widens only the grid side. With a 954-pixel
        /// width and a splitter at 855, the button panel gets 95 pixels, which matches groupBox1's
        /// size.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainer = new SplitContainer();
            groupBoxInput = new GroupBox();
            gridControl1 = new GridControl();
            gridView1 = new GridView();
            labelControl3 = new LabelControl();
            groupBox1 = new GroupBox();
            BT_Up = new SimpleButton();
            BT_Down = new SimpleButton();
            ((ISupportInitialize)splitContainer).BeginInit();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            groupBoxInput.SuspendLayout();
            ((ISupportInitialize)gridControl1).BeginInit();
            ((ISupportInitialize)gridView1).BeginInit();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer
            // 
            splitContainer.Cursor = Cursors.HSplit;
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.FixedPanel = FixedPanel.Panel2;
            splitContainer.Location = new System.Drawing.Point(0, 0);
            splitContainer.Name = "splitContainer";
            splitContainer.Panel1.Controls.Add(groupBoxInput);
            splitContainer.Panel2.Controls.Add(groupBox1);
            splitContainer.Size = new System.Drawing.Size(954, 438);
            splitContainer.SplitterDistance = 855;
            splitContainer.TabIndex = 0;
            // 
            // groupBoxInput
            // 
            groupBoxInput.Controls.Add(gridControl1);
            groupBoxInput.Controls.Add(labelControl3);
            groupBoxInput.Dock = DockStyle.Fill;
            groupBoxInput.ForeColor = System.Drawing.Color.White;
            groupBoxInput.Location = new System.Drawing.Point(0, 0);
            groupBoxInput.Name = "groupBoxInput";
            groupBoxInput.Size = new System.Drawing.Size(855, 438);
            groupBoxInput.TabIndex = 0;
            groupBoxInput.TabStop = false;
            groupBoxInput.Text = "PartList";
            groupBoxInput.Enter += new EventHandler(groupBoxInput_Enter);
            // 
            // gridControl1
            // 
            gridControl1.Dock = DockStyle.Fill;
            gridControl1.Location = new System.Drawing.Point(3, 18);
            gridControl1.MainView = gridView1;
            gridControl1.Name = "gridControl1";
            gridControl1.Size = new System.Drawing.Size(849, 417);
            gridControl1.TabIndex = 1;
            gridControl1.ViewCollection.AddRange(new BaseView[] { gridView1 });
            // 
            // gridView1
            // 
            gridView1.GridControl = gridControl1;
            gridView1.Name = "gridView1";
            // 
            // labelControl3
            // 
            labelControl3.Location = new System.Drawing.Point(27, 28);
            labelControl3.Name = "labelControl3";
            labelControl3.Size = new System.Drawing.Size(22, 14);
            labelControl3.TabIndex = 37;
            labelControl3.Text = "Part";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(BT_Up);
            groupBox1.Controls.Add(BT_Down);
            groupBox1.Dock = DockStyle.Fill;
            groupBox1.ForeColor = System.Drawing.Color.White;
            groupBox1.Location = new System.Drawing.Point(0, 0);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(95, 438);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "UI";
            // 
            // BT_Up
            // 
            BT_Up.Appearance.Font = new System.Drawing.Font("Tahoma", 12F);
            BT_Up.Appearance.Options.UseFont = true;
            BT_Up.Location = new System.Drawing.Point(18, 28);
            BT_Up.Name = "BT_Up";
            BT_Up.Size = new System.Drawing.Size(54, 23);
            BT_Up.TabIndex = 0;
            BT_Up.Text = "△";
            BT_Up.Click += new EventHandler(BT_Up_Click);
            // 
            // BT_Down
            // 
            BT_Down.Appearance.Font = new System.Drawing.Font("Tahoma", 12F);
            BT_Down.Appearance.Options.UseFont = true;
            BT_Down.Location = new System.Drawing.Point(18, 57);
            BT_Down.Name = "BT_Down";
            BT_Down.Size = new System.Drawing.Size(54, 23);
            BT_Down.TabIndex = 1;
            BT_Down.Text = "▽";
            BT_Down.Click += new EventHandler(BT_Down_Click);
            // 
            // PackingSettingForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(954, 438);
            Controls.Add(splitContainer);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "PackingSettingForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "UnpackerSetting Form";
            FormClosing += new FormClosingEventHandler(PackingSettingForm_FormClosing);
            Load += new EventHandler(PackingSettingForm_Load);
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            groupBoxInput.ResumeLayout(false);
            groupBoxInput.PerformLayout();
            ((ISupportInitialize)gridControl1).EndInit();
            ((ISupportInitialize)gridView1).EndInit();
            groupBox1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
