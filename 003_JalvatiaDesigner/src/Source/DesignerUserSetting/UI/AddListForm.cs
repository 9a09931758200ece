/*
 * Lets the user edit a set of named transformation rules, each mapping required parts and their
 * counts to one released part with a count and a process time, and stores them on a list of
 * RefAssyEQP objects as delimited strings. The constructor builds the two grid tables, wires
 * dragging from the part list, then parses the first equipment's AssemblyName, LstInputPartText
 * and LstOutputPartText into _viewData, whose keys fill Assembly_LB. Clicking a rule name loads
 * that rule into the grids, and Add, Modify and Remove change _viewData and the list box together.
 * On FormClosing each equipment's three strings are rebuilt from _viewData, so all of them end up
 * holding the same rules.
 */
using DevExpress.XtraEditors.Controls;
using System.Data;
using THREE;

namespace Jalvatia.Designer.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Grid;
    using Jalvatia.Animation.User;
    using Jalvatia.Model.Base;

    /// <summary>
    /// _viewData holds the rules; the two grids only hold the rule being built or edited, and are
    /// copied into _viewData by Add or Modify.
    /// </summary>
    public class AddListForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Shared with the caller: rules are read from the first element only, but written to every
        /// element when the form closes.
        /// </summary>
        private List<RefAssyEQP> _assyEQP;
        /// <summary>
        /// Selects which string BT_Close_Click overwrites: LstInputPartText when true,
        /// LstOutputPartText otherwise.
        /// </summary>
        private bool _isinForm;
        /// <summary>
        /// Rule name to rule. Assembly_LB items are the same names, so adding or removing a key
        /// here must be matched in the list box.
        /// </summary>
        private Dictionary<string, TransformationRule> _viewData = new Dictionary<string, TransformationRule>();
        /// <summary>
        /// Point where the left button went down in LB_PartList, used to tell a click from the
        /// start of a drag.
        /// </summary>
        private Point dragStartPoint;
        private System.ComponentModel.IContainer components;

        public AddListForm(List<RefAssyEQP> eqps, bool inform)
        {
            this.InitializeComponent();
            this._assyEQP = eqps;
            this._isinForm = inform;
            // Creates the DataTables that the drop handlers, TableClear and the buttons take back
            // from DataSource; they assume these tables exist.
            this.InitializeGrid();
            this.InitializePartList();
            this.InitializeAssemblyList();
        }

        public void InitializeAssemblyList()
        {
            // First() throws when the list is empty, so the caller must pass at least one
            // equipment.
            var resultEQP = _assyEQP.First();

            // Segments line up by position, e.g. AssemblyName "A.B", inputs "p^2,q^1.r^3", outputs
            // "X^1^1/5.Y^2" give A = {p:2, q:1} to 1 X over 1.5 days and B = {r:3} to 2 Y.
            string[] assemblyNames = resultEQP.AssemblyName.Split('.');
            string[] ls_InputPartName = resultEQP.LstInputPartText.Split('.');
            for (int i = 0; i < assemblyNames.Length; i++)
            {
                // An empty name is skipped, but i still advances, so the later names stay aligned
                // with their input and output segments.
                if (!string.IsNullOrEmpty(assemblyNames[i]))
                {
                    // Add throws if the same rule name appears twice in AssemblyName.
                    _viewData.Add(assemblyNames[i], new TransformationRule { Inputs = new Dictionary<string, uint>() });

                    string[] process_inputparts = ls_InputPartName[i].Split(',');
                    foreach (string input in process_inputparts)
                    {
                        string[] input_spe = input.Split('^');
                        string inputname = input_spe[0];
                        // Every input must be written as name^count; a missing count or
                        // non-numeric text throws here.
                        uint inputcount = Convert.ToUInt32(input_spe[1]);

                        // Add throws if one segment lists the same part twice.
                        _viewData[assemblyNames[i]].Inputs.Add(inputname, inputcount);
                    }

                    string[] ls_OutPutPartName = resultEQP.LstOutputPartText.Split('.');
                    string[] process_outputpart = ls_OutPutPartName[i].Split('^');

                    _viewData[assemblyNames[i]].Output = process_outputpart[0];
                    _viewData[assemblyNames[i]].OutputCount = Convert.ToUInt32(process_outputpart[1]);
                    // The time field is optional; a two-field segment leaves ProcessDay unset.
                    if(process_outputpart.Length > 2)
                    {
                        // '/' stands in for the decimal point because '.' separates rules, so
                        // "1/5" is read as 1.5.
                        _viewData[assemblyNames[i]].ProcessDay = Convert.ToDouble(process_outputpart[2].Replace('/', '.'));
                    }
                    
                }
            }

            this.Assembly_LB.Items.Clear();
            this.Assembly_LB.Items.AddRange(this._viewData.Keys.ToArray());
        }

        public void InitializePartList()
        {
            this.LB_PartList.Items.Clear();

            // Each call subscribes another pair of handlers; the constructor calls this once.
            this.LB_PartList.MouseDown += (s, e) =>
            {
                dragStartPoint = e.Location;
            };

            this.LB_PartList.MouseMove += (s, e) =>
            {
                // A drag starts only after the left button moves farther than the system drag
                // size, so an ordinary click still just selects.
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left &&
                    (Math.Abs(e.X - dragStartPoint.X) > SystemInformation.DragSize.Width
                    || Math.Abs(e.Y - dragStartPoint.Y) > SystemInformation.DragSize.Height))
                {
                    int index = LB_PartList.IndexFromPoint(e.Location);
                    if (index >= 0 && index < LB_PartList.Items.Count)
                    {
                        LB_PartList.SelectedIndex = index;
                        var item = LB_PartList.Items[index];
                        // The drop targets accept only string data, so only string items can be
                        // dropped into the grids.
                        LB_PartList.DoDragDrop(item, DragDropEffects.Copy);
                    }
                }
            };
        }

        public void InitializeGrid()
        {
            GridView gridView = GC_InputList.MainView as GridView;
            // Column, footer and group menus are turned off on both grids.
            gridView.OptionsMenu.EnableColumnMenu = false;
            gridView.OptionsMenu.EnableFooterMenu = false;
            gridView.OptionsMenu.EnableGroupPanelMenu = false;
            gridView.OptionsMenu.ShowGroupSortSummaryItems = false;
            gridView.OptionsView.ShowGroupPanel = false;

            var secondGridView = gridControl1.MainView as GridView;
            secondGridView.OptionsMenu.EnableColumnMenu = false;
            secondGridView.OptionsMenu.EnableFooterMenu = false;
            secondGridView.OptionsMenu.EnableGroupPanelMenu = false;
            secondGridView.OptionsMenu.ShowGroupSortSummaryItems = false;
            secondGridView.OptionsView.ShowGroupPanel = false;

            this.gridControl1.AllowDrop = true;
            this.gridControl1.DragEnter += (s, e) =>
            {
                if (e.Data.GetDataPresent(typeof(string)))
                {
                    e.Effect = DragDropEffects.Copy;
                }
            };
            this.gridControl1.DragDrop += (s, e) =>
            {
                var item = e.Data.GetData(typeof(string)) as string;
                if (!string.IsNullOrEmpty(item))
                {
                    DataTable dt = gridControl1.DataSource as DataTable;
                    // The released-part grid holds a single row; further drops are ignored until
                    // that row is deleted or cleared.
                    if (dt.Rows.Count > 0)
                        return;

                    // New rows start with Count 0 for the user to edit in the grid.
                    dt.Rows.Add(item, 0);
                }
            };

            this.GC_InputList.AllowDrop = true;
            this.GC_InputList.DragEnter += (s, e) =>
            {
                if (e.Data.GetDataPresent(typeof(string)))
                {
                    e.Effect = DragDropEffects.Copy;
                }
            };
            this.GC_InputList.DragDrop += (s, e) =>
            {
                var item = e.Data.GetData(typeof(string)) as string;
                if (!string.IsNullOrEmpty(item))
                {
                    DataTable dt = GC_InputList.DataSource as DataTable;
                    // Drops of parts already used as inputs by a stored rule are refused with a
                    // message.
                    if (CheckInputSoruce(item))
                    {
                        dt.Rows.Add(item, 0);
                    }
                }
            };

            DataTable dt = new DataTable();
            DataColumn col1 = dt.Columns.Add("Part Name");
            DataColumn col2 = dt.Columns.Add("Count", typeof(uint));
            // ReadOnly stops editing the name in the grid; Rows.Add can still set it when a row is
            // created.
            col1.ReadOnly = true;
            GC_InputList.DataSource = dt;

            // The released-part table starts with the same Part Name and Count columns, and only
            // it gets the Time column.
            DataTable dt2 = dt.DeepCopy();
            gridControl1.DataSource = dt2;

            (gridControl1.DataSource as DataTable).Columns.Add("Time", typeof(double));

            // Rebuilds the view's columns from the table so that the Time column, added after
            // binding, is shown.
            secondGridView.PopulateColumns();
        }

        private bool CheckInputSoruce(string partName)
        {
            // Checks against the inputs of every rule in _viewData, not the rows in the grid; if
            // rule A uses p, dropping p is refused.
            if (_viewData.Values.SelectMany(x => x.Inputs.Keys).ToList().Contains(partName))
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("Parts used as incoming products cannot be added.");
                return false;
            }
            return true;
        }

        private void BT_Close_Click(object sender, EventArgs e)
        {
            DataTable dt = this.GC_InputList.DataSource as DataTable;
            string add_string = string.Empty;

            // Joins rows as name,count separated by '.', e.g. rows p/2 and q/1 give "p,2.q,1".
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow v = dt.Rows[i];
                string partname = v["Part Name"].ToString();
                string count = v["Count"].ToString();

                if (i == dt.Rows.Count - 1)
                {
                    add_string += partname + "," + count;
                }
                else
                {
                    add_string += partname + "," + count + ".";
                }
            }

            foreach(RefAssyEQP ass in this._assyEQP)
            {
                if (this._isinForm)
                    ass.LstInputPartText = add_string;
                else
                    ass.LstOutputPartText = add_string;
            }

            // Close raises FormClosing, which rebuilds all three equipment strings from _viewData.
            this.Close();
        }

        private void splitContainer6_SplitterMoved(object sender, SplitterEventArgs e)
        {
        }

        private void simpleButton1_Click(object sender, EventArgs e)
        {
            DataTable release = this.gridControl1.DataSource as DataTable;
            DataTable InputList = this.GC_InputList.DataSource as DataTable;

            // Nothing happens unless both grids have at least one row.
            if (!(release.Rows.Count == 0 || InputList.Rows.Count == 0))
            {
                if (string.IsNullOrEmpty(this.AssemblyName_TE.Text))
                {
                    // With no name typed, the rule takes its released part's name, e.g. X.
                    this.AssemblyName_TE.Text = release.Rows[0]["Part Name"].ToString();
                }

                var data = _viewData.Keys.ToList().Find(x => x == this.AssemblyName_TE.Text);
                // A name already in use clears the text box and returns without a message.
                if (data != null)
                {
                    this.AssemblyName_TE.Text = "";
                    return;
                }

                this._viewData.Add(this.AssemblyName_TE.Text, new TransformationRule { Inputs = new Dictionary<string, uint>() });
                foreach (DataRow ls_inputs in InputList.Rows)
                {
                    string partname = ls_inputs["Part Name"].ToString();
                    uint count = Convert.ToUInt32(ls_inputs["Count"].ToString());

                    // The indexer is used, so a part listed twice in the grid keeps the count of
                    // its last row.
                    _viewData[this.AssemblyName_TE.Text].Inputs[partname] = count;
                }

                DataRow ls_release = release.Rows[0];
                _viewData[this.AssemblyName_TE.Text].Output = ls_release["Part Name"].ToString();
                _viewData[this.AssemblyName_TE.Text].OutputCount = Convert.ToUInt32(ls_release["Count"].ToString());
                // An empty Time cell is stored as a process time of 0.
                _viewData[this.AssemblyName_TE.Text].ProcessDay = ls_release.IsNull("Time") ? 0 : Convert.ToDouble(ls_release["Time"].ToString()); ;

                // The grids are left filled, so the same rows can be added again under another
                // name.
                this.Assembly_LB.Items.Add(this.AssemblyName_TE.Text);

                DevExpress.XtraEditors.XtraMessageBox.Show("Complete");
                this.AssemblyName_TE.Text = "";
            }
        }

        private void BT_Remove_Click_1(object sender, EventArgs e)
        {
            // Nothing is removed when no rule is selected.
            if (this.Assembly_LB.SelectedValue == null)
                return;

            // Removes the rule from the dictionary and the list box together, then empties both
            // grids.
            this._viewData.Remove(this.Assembly_LB.SelectedItem.ToString());
            this.Assembly_LB.Items.Remove(this.Assembly_LB.SelectedValue);
            TableClear();
        }

        private void Assembly_LB_SelectedValueChanged(object sender, EventArgs e)
        {
        }

        private void simpleButton4_Click(object sender, EventArgs e)
        {
            TableClear();
        }

        public void TableClear()
        {
            DataTable dt1 = this.gridControl1.DataSource as DataTable;

            (GC_InputList.DataSource as DataTable).Rows.Clear();
            dt1.Rows.Clear();
        }

        private void BT_Modify_Click(object sender, EventArgs e)
        {
            if (this.Assembly_LB.SelectedValue == null)
                return;

            DataTable release = this.gridControl1.DataSource as DataTable;
            DataTable dataTable = this.GC_InputList.DataSource as DataTable;
            // Modify needs a released-part row; the input grid may be empty, which leaves the rule
            // with no inputs.
            if (release.Rows.Count == 0)
                return;

            // The selected name stays the key; the text box is not read here, and the drop-time
            // input check does not apply to these rows.
            this._viewData[this.Assembly_LB.SelectedValue.ToString()].Inputs.Clear();
            foreach (DataRow v in dataTable.Rows)
            {
                string partname = v["Part Name"].ToString();
                uint count = Convert.ToUInt32(v["Count"].ToString());

                this._viewData[this.Assembly_LB.SelectedValue.ToString()].Inputs[partname] = count;
            }

            this._viewData[this.Assembly_LB.SelectedValue.ToString()].Output = release.Rows[0]["Part Name"].ToString();
            this._viewData[this.Assembly_LB.SelectedValue.ToString()].OutputCount = Convert.ToUInt32(release.Rows[0]["Count"].ToString());
            this._viewData[this.Assembly_LB.SelectedValue.ToString()].ProcessDay = release.Rows[0].IsNull("Time") ? 0 : Convert.ToDouble(release.Rows[0]["Time"].ToString());

            DevExpress.XtraEditors.XtraMessageBox.Show("Complete");
            TableClear();
        }

        private void gridView1_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete removes the selected rows of the required-parts grid.
            if (e.KeyCode == Keys.Delete)
                DeleteRow(sender as GridView);
        }

        public void DeleteRow(GridView view)
        {
            if (view.SelectedRowsCount > 0)
            {
                foreach (int rowHandle in view.GetSelectedRows())
                {
                    // Handles that are not data rows, such as group rows, are skipped.
                    if (view.IsDataRow(rowHandle))
                        view.DeleteRow(rowHandle);
                }
            }
        }

        private void gridControl1_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void gridView2_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete on the released-part grid removes its row, which allows a new part to be
            // dropped there.
            if (e.KeyCode == Keys.Delete)
                DeleteRow(sender as GridView);
        }

        private void AddListForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close of the form, so _viewData is written back however the form is
            // closed.
            foreach (RefAssyEQP refAssyEQP in _assyEQP)
            {
                // Strings are emptied first because the loop below only appends.
                refAssyEQP.AssemblyName = string.Empty;
                refAssyEQP.LstInputPartText = string.Empty;
                refAssyEQP.LstOutputPartText = string.Empty;

                foreach (var d in _viewData)
                {
                    refAssyEQP.AssemblyName += d.Key;
                    // A '.' follows every rule except the last key in the dictionary's enumeration
                    // order.
                    if (this._viewData.Last().Key != d.Key)
                        refAssyEQP.AssemblyName += ".";

                    foreach (var v in this._viewData[d.Key].Inputs)
                    {
                        refAssyEQP.LstInputPartText += $"{v.Key}^{v.Value}";
                        // Within one rule, inputs are separated by ','.
                        if (this._viewData[d.Key].Inputs.Last().Key != v.Key)
                            refAssyEQP.LstInputPartText += ",";
                    }
                    if (this._viewData.Last().Key != d.Key)
                        refAssyEQP.LstInputPartText += ".";

                    // Rules A = {p:2, q:1} to 1 X over 1.5 days and B = {r:3} to 2 Y with no time
                    // give "A.B", "p^2,q^1.r^3" and "X^1^1/5.Y^2^0", which InitializeAssemblyList
                    // reads back.
                    refAssyEQP.LstOutputPartText = refAssyEQP.LstOutputPartText + this._viewData[d.Key].Output + "^" + this._viewData[d.Key].OutputCount + "^" + this._viewData[d.Key].ProcessDay.ToString().Replace('.', '/');
                    if (this._viewData.Last().Key != d.Key)
                        refAssyEQP.LstOutputPartText += ".";
                }
            }
        }

        private void Assembly_LB_MouseDown(object sender, MouseEventArgs e)
        {
            int index = this.Assembly_LB.IndexFromPoint(e.Location);
            // A click below the last item selects nothing and leaves the grids as they are.
            if (index >= 0)
            {
                var item = this.Assembly_LB.Items[index];
                this.Assembly_LB.SelectedValue = item;
                if (this.Assembly_LB.SelectedValue == null)
                    return;

                // Both grids are emptied before the selected rule's rows are loaded, so earlier
                // rows do not mix in.
                TableClear();

                DataTable dt = this.GC_InputList.DataSource as DataTable;
                DataTable dt1 = this.gridControl1.DataSource as DataTable;

                TransformationRule rule = this._viewData[this.Assembly_LB.SelectedValue.ToString()];
                foreach (var v in rule.Inputs)
                {
                    string key = v.Key;
                    uint num = Convert.ToUInt32(v.Value);
                    dt.Rows.Add(key, num);
                }
                // The rule's single output fills the one released-part row, time included.
                dt1.Rows.Add(rule.Output, rule.OutputCount, rule.ProcessDay);
            }
        }

        /// <summary>
        /// 사용하는 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            LB_PartList = new DevExpress.XtraEditors.ListBoxControl();
            GC_InputList = new DevExpress.XtraGrid.GridControl();
            gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            cardView1 = new DevExpress.XtraGrid.Views.Card.CardView();
            label1 = new Label();
            gridControl1 = new DevExpress.XtraGrid.GridControl();
            gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            cardView2 = new DevExpress.XtraGrid.Views.Card.CardView();
            simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            Assembly_LB = new DevExpress.XtraEditors.ListBoxControl();
            splitContainer1 = new SplitContainer();
            splitContainer2 = new SplitContainer();
            splitContainer3 = new SplitContainer();
            label2 = new Label();
            splitContainer4 = new SplitContainer();
            splitContainer5 = new SplitContainer();
            label4 = new Label();
            splitContainer6 = new SplitContainer();
            splitContainer7 = new SplitContainer();
            AssemblyName_TE = new DevExpress.XtraEditors.TextEdit();
            simpleButton4 = new DevExpress.XtraEditors.SimpleButton();
            BT_Modify = new DevExpress.XtraEditors.SimpleButton();
            BT_Remove = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)LB_PartList).BeginInit();
            ((System.ComponentModel.ISupportInitialize)GC_InputList).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridView1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cardView1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridControl1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridView2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cardView2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)Assembly_LB).BeginInit();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer2).BeginInit();
            splitContainer2.Panel1.SuspendLayout();
            splitContainer2.Panel2.SuspendLayout();
            splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer3).BeginInit();
            splitContainer3.Panel1.SuspendLayout();
            splitContainer3.Panel2.SuspendLayout();
            splitContainer3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer4).BeginInit();
            splitContainer4.Panel1.SuspendLayout();
            splitContainer4.Panel2.SuspendLayout();
            splitContainer4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer5).BeginInit();
            splitContainer5.Panel1.SuspendLayout();
            splitContainer5.Panel2.SuspendLayout();
            splitContainer5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer6).BeginInit();
            splitContainer6.Panel1.SuspendLayout();
            splitContainer6.Panel2.SuspendLayout();
            splitContainer6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer7).BeginInit();
            splitContainer7.Panel1.SuspendLayout();
            splitContainer7.Panel2.SuspendLayout();
            splitContainer7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)AssemblyName_TE.Properties).BeginInit();
            SuspendLayout();
            // 
            // LB_PartList
            // 
            LB_PartList.Dock = DockStyle.Fill;
            LB_PartList.Location = new Point(0, 0);
            LB_PartList.Name = "LB_PartList";
            LB_PartList.Size = new Size(175, 567);
            LB_PartList.TabIndex = 4;
            // 
            // GC_InputList
            // 
            GC_InputList.Dock = DockStyle.Fill;
            GC_InputList.Location = new Point(0, 0);
            GC_InputList.MainView = gridView1;
            GC_InputList.Name = "GC_InputList";
            GC_InputList.Size = new Size(245, 536);
            GC_InputList.TabIndex = 5;
            GC_InputList.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridView1, cardView1 });
            // 
            // gridView1
            // 
            gridView1.GridControl = GC_InputList;
            gridView1.Name = "gridView1";
            gridView1.KeyDown += gridView1_KeyDown;
            // 
            // cardView1
            // 
            cardView1.GridControl = GC_InputList;
            cardView1.Name = "cardView1";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(169, 261);
            label1.Name = "label1";
            label1.Size = new Size(37, 14);
            label1.TabIndex = 6;
            label1.Text = "Input";
            // 
            // gridControl1
            // 
            gridControl1.Dock = DockStyle.Fill;
            gridControl1.Location = new Point(0, 0);
            gridControl1.MainView = gridView2;
            gridControl1.Name = "gridControl1";
            gridControl1.Size = new Size(275, 536);
            gridControl1.TabIndex = 7;
            gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridView2, cardView2 });
            gridControl1.KeyDown += gridControl1_KeyDown;
            // 
            // gridView2
            // 
            gridView2.GridControl = gridControl1;
            gridView2.Name = "gridView2";
            gridView2.KeyDown += gridView2_KeyDown;
            // 
            // cardView2
            // 
            cardView2.GridControl = gridControl1;
            cardView2.Name = "cardView2";
            // 
            // simpleButton1
            // 
            simpleButton1.Dock = DockStyle.Top;
            simpleButton1.Location = new Point(0, 0);
            simpleButton1.Name = "simpleButton1";
            simpleButton1.Size = new Size(248, 30);
            simpleButton1.TabIndex = 10;
            simpleButton1.Text = "Add";
            simpleButton1.Click += simpleButton1_Click;
            // 
            // Assembly_LB
            // 
            Assembly_LB.Dock = DockStyle.Fill;
            Assembly_LB.Location = new Point(0, 0);
            Assembly_LB.Name = "Assembly_LB";
            Assembly_LB.Size = new Size(248, 408);
            Assembly_LB.TabIndex = 10;
            Assembly_LB.SelectedValueChanged += Assembly_LB_SelectedValueChanged;
            Assembly_LB.MouseDown += Assembly_LB_MouseDown;
            // 
            // splitContainer1
            // 
            splitContainer1.BorderStyle = BorderStyle.FixedSingle;
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(LB_PartList);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(splitContainer2);
            splitContainer1.Size = new Size(965, 569);
            splitContainer1.SplitterDistance = 177;
            splitContainer1.TabIndex = 11;
            // 
            // splitContainer2
            // 
            splitContainer2.Dock = DockStyle.Fill;
            splitContainer2.Location = new Point(0, 0);
            splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            splitContainer2.Panel1.Controls.Add(splitContainer3);
            // 
            // splitContainer2.Panel2
            // 
            splitContainer2.Panel2.Controls.Add(splitContainer4);
            splitContainer2.Size = new Size(782, 567);
            splitContainer2.SplitterDistance = 247;
            splitContainer2.TabIndex = 11;
            // 
            // splitContainer3
            // 
            splitContainer3.BorderStyle = BorderStyle.FixedSingle;
            splitContainer3.Dock = DockStyle.Fill;
            splitContainer3.Location = new Point(0, 0);
            splitContainer3.Name = "splitContainer3";
            splitContainer3.Orientation = Orientation.Horizontal;
            // 
            // splitContainer3.Panel1
            // 
            splitContainer3.Panel1.Controls.Add(label2);
            // 
            // splitContainer3.Panel2
            // 
            splitContainer3.Panel2.Controls.Add(GC_InputList);
            splitContainer3.Size = new Size(247, 567);
            splitContainer3.SplitterDistance = 25;
            splitContainer3.TabIndex = 0;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Tahoma", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label2.Location = new Point(3, 3);
            label2.Name = "label2";
            label2.Size = new Size(118, 19);
            label2.TabIndex = 0;
            label2.Text = "RequiredPart";
            // 
            // splitContainer4
            // 
            splitContainer4.BorderStyle = BorderStyle.FixedSingle;
            splitContainer4.Dock = DockStyle.Fill;
            splitContainer4.Location = new Point(0, 0);
            splitContainer4.Name = "splitContainer4";
            // 
            // splitContainer4.Panel1
            // 
            splitContainer4.Panel1.Controls.Add(splitContainer5);
            // 
            // splitContainer4.Panel2
            // 
            splitContainer4.Panel2.Controls.Add(splitContainer6);
            splitContainer4.Size = new Size(531, 567);
            splitContainer4.SplitterDistance = 277;
            splitContainer4.TabIndex = 0;
            // 
            // splitContainer5
            // 
            splitContainer5.BorderStyle = BorderStyle.FixedSingle;
            splitContainer5.Dock = DockStyle.Fill;
            splitContainer5.Location = new Point(0, 0);
            splitContainer5.Name = "splitContainer5";
            splitContainer5.Orientation = Orientation.Horizontal;
            // 
            // splitContainer5.Panel1
            // 
            splitContainer5.Panel1.Controls.Add(label4);
            // 
            // splitContainer5.Panel2
            // 
            splitContainer5.Panel2.Controls.Add(gridControl1);
            splitContainer5.Size = new Size(277, 567);
            splitContainer5.SplitterDistance = 25;
            splitContainer5.TabIndex = 0;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Font = new Font("Tahoma", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label4.Location = new Point(3, 3);
            label4.Name = "label4";
            label4.Size = new Size(119, 19);
            label4.TabIndex = 1;
            label4.Text = "ReleasedPart";
            // 
            // splitContainer6
            // 
            splitContainer6.Dock = DockStyle.Fill;
            splitContainer6.Location = new Point(0, 0);
            splitContainer6.Name = "splitContainer6";
            splitContainer6.Orientation = Orientation.Horizontal;
            // 
            // splitContainer6.Panel1
            // 
            splitContainer6.Panel1.Controls.Add(splitContainer7);
            // 
            // splitContainer6.Panel2
            // 
            splitContainer6.Panel2.Controls.Add(simpleButton4);
            splitContainer6.Panel2.Controls.Add(BT_Modify);
            splitContainer6.Panel2.Controls.Add(BT_Remove);
            splitContainer6.Panel2.Controls.Add(simpleButton1);
            splitContainer6.Size = new Size(248, 565);
            splitContainer6.SplitterDistance = 440;
            splitContainer6.TabIndex = 0;
            splitContainer6.SplitterMoved += splitContainer6_SplitterMoved;
            // 
            // splitContainer7
            // 
            splitContainer7.Dock = DockStyle.Fill;
            splitContainer7.Location = new Point(0, 0);
            splitContainer7.Name = "splitContainer7";
            splitContainer7.Orientation = Orientation.Horizontal;
            // 
            // splitContainer7.Panel1
            // 
            splitContainer7.Panel1.Controls.Add(Assembly_LB);
            // 
            // splitContainer7.Panel2
            // 
            splitContainer7.Panel2.Controls.Add(AssemblyName_TE);
            splitContainer7.Size = new Size(248, 440);
            splitContainer7.SplitterDistance = 408;
            splitContainer7.TabIndex = 0;
            // 
            // AssemblyName_TE
            // 
            AssemblyName_TE.Dock = DockStyle.Top;
            AssemblyName_TE.Location = new Point(0, 0);
            AssemblyName_TE.Name = "AssemblyName_TE";
            AssemblyName_TE.Properties.Appearance.Font = new Font("Tahoma", 12.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            AssemblyName_TE.Properties.Appearance.Options.UseFont = true;
            AssemblyName_TE.Size = new Size(248, 28);
            AssemblyName_TE.TabIndex = 0;
            // 
            // simpleButton4
            // 
            simpleButton4.Dock = DockStyle.Top;
            simpleButton4.Location = new Point(0, 90);
            simpleButton4.Name = "simpleButton4";
            simpleButton4.Size = new Size(248, 30);
            simpleButton4.TabIndex = 13;
            simpleButton4.Text = "Clear";
            simpleButton4.Click += simpleButton4_Click;
            // 
            // BT_Modify
            // 
            BT_Modify.Dock = DockStyle.Top;
            BT_Modify.Location = new Point(0, 60);
            BT_Modify.Name = "BT_Modify";
            BT_Modify.Size = new Size(248, 30);
            BT_Modify.TabIndex = 12;
            BT_Modify.Text = "Modify";
            BT_Modify.Click += BT_Modify_Click;
            // 
            // BT_Remove
            // 
            BT_Remove.Dock = DockStyle.Top;
            BT_Remove.Location = new Point(0, 30);
            BT_Remove.Name = "BT_Remove";
            BT_Remove.Size = new Size(248, 30);
            BT_Remove.TabIndex = 11;
            BT_Remove.Text = "Remove";
            BT_Remove.Click += BT_Remove_Click_1;
            // 
            // AddListForm
            // 
            AutoScaleDimensions = new SizeF(7F, 14F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(965, 569);
            Controls.Add(splitContainer1);
            Controls.Add(label1);
            Name = "AddListForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "AddListForm";
            FormClosing += AddListForm_FormClosing;
            ((System.ComponentModel.ISupportInitialize)LB_PartList).EndInit();
            ((System.ComponentModel.ISupportInitialize)GC_InputList).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridView1).EndInit();
            ((System.ComponentModel.ISupportInitialize)cardView1).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridControl1).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridView2).EndInit();
            ((System.ComponentModel.ISupportInitialize)cardView2).EndInit();
            ((System.ComponentModel.ISupportInitialize)Assembly_LB).EndInit();
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            splitContainer2.Panel1.ResumeLayout(false);
            splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer2).EndInit();
            splitContainer2.ResumeLayout(false);
            splitContainer3.Panel1.ResumeLayout(false);
            splitContainer3.Panel1.PerformLayout();
            splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer3).EndInit();
            splitContainer3.ResumeLayout(false);
            splitContainer4.Panel1.ResumeLayout(false);
            splitContainer4.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer4).EndInit();
            splitContainer4.ResumeLayout(false);
            splitContainer5.Panel1.ResumeLayout(false);
            splitContainer5.Panel1.PerformLayout();
            splitContainer5.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer5).EndInit();
            splitContainer5.ResumeLayout(false);
            splitContainer6.Panel1.ResumeLayout(false);
            splitContainer6.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer6).EndInit();
            splitContainer6.ResumeLayout(false);
            splitContainer7.Panel1.ResumeLayout(false);
            splitContainer7.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer7).EndInit();
            splitContainer7.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)AssemblyName_TE.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        private DevExpress.XtraEditors.ListBoxControl LB_PartList;
        /// <summary>
        /// Required-parts grid, shown under the RequiredPart label; Part Name and Count columns.
        /// </summary>
        private DevExpress.XtraGrid.GridControl GC_InputList;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraGrid.Views.Card.CardView cardView1;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Released-part grid, shown under the ReleasedPart label; one row with Part Name, Count
        /// and Time.
        /// </summary>
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
        private DevExpress.XtraGrid.Views.Card.CardView cardView2;
        /// <summary>
        /// The Add button.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private DevExpress.XtraEditors.ListBoxControl Assembly_LB;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private System.Windows.Forms.SplitContainer splitContainer4;
        private System.Windows.Forms.SplitContainer splitContainer5;
        private System.Windows.Forms.SplitContainer splitContainer6;
        private DevExpress.XtraEditors.SimpleButton BT_Modify;
        private DevExpress.XtraEditors.SimpleButton BT_Remove;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// The Clear button, which only empties the grids and leaves _viewData unchanged.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton simpleButton4;
        private System.Windows.Forms.SplitContainer splitContainer7;
        private DevExpress.XtraEditors.TextEdit AssemblyName_TE;
    }
}
