/*
 * Edits which points of one RefZCU are stop points and which are reset points. It keeps three list
 * boxes, the ZCU's StopListIDs and ResetListIDs, and colored labels in the designer's 3D scene in
 * step. InitializeLineType rebuilds the lists from the ZCU, drops stop or reset IDs that have no
 * known position, and redraws a guide mesh around the points; UpdateZCU, Add and Remove call it
 * again after changing the ZCU. The arrow buttons move the selected ID through MoveSelectedItems,
 * then write the whole target list back with StopListSet or ResetListSet. Selecting in one list
 * highlights the point and clears the other lists' selection. Closing runs ClearZCU, which removes
 * the guide and labels and hands the focused node to the designer's property grid.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using Jalvatia.Animation.User;
using System.Windows.Forms;
using System.Linq;
using THREE;
using Jalvatia.Animation;
using System.Windows.Input;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;

namespace Jalvatia.Designer.UI
{
    public class StopResetSettingForm : XtraForm
    {
        /// <summary>
        /// ZCU being edited. It is replaced by UpdateZCU and set to null once its last point is
        /// removed.
        /// </summary>
        RefZCU _zcu;
        public string ApplyLineTypeLst;
        ModelDesigner _designer;
        /// <summary>
        /// Box mesh added to the designer scene around the ZCU's points. It is replaced on each
        /// InitializeLineType and removed by ClearZCU.
        /// </summary>
        Mesh zcuGuide;
        /// <summary>
        /// ID last picked in any of the three lists. btn_Remove acts on it, and it stays 0 until
        /// NodeSelect sees a selection.
        /// </summary>
        uint _currentSelectedID = 0;
        Dictionary<uint, Mesh> _highlightedNodes = new Dictionary<uint, Mesh>();
        /// <summary>
        /// Point positions divided by 100, used to place the Stop and Reset labels; for example, a
        /// point at (1200, 0, 300) is stored as (12, 0, 3). Keys are only ever added here.
        /// </summary>
        Dictionary<uint, Vector3> _pointPosByID = new Dictionary<uint, Vector3>();

        private System.ComponentModel.IContainer components = null;
        private GroupControl groupControl1;
        private LabelControl labelControl3;
        private ListBoxControl AllPointList;
        private SimpleButton BTN_toLeft;
        private SimpleButton BTN_toRight;
        private System.Windows.Forms.SplitContainer splitContainer8;
        private System.Windows.Forms.SplitContainer splitContainer9;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private ListBoxControl StopPointList;
        private LabelControl labelControl1;
        private ListBoxControl ResetPointList;
        private LabelControl labelControl2;
        private SimpleButton simpleButton2;
        private SimpleButton simpleButton3;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private SplitContainerControl splitContainerControl1;
        private SimpleButton btn_Add;
        private SimpleButton btn_Remove;
        private System.Windows.Forms.Label ZCUNameLabel;

        public StopResetSettingForm(RefZCU zcu, ModelDesigner model)
        {
            // Must run first, because every control used below is created there.
            InitializeComponent();
            _zcu = zcu;
            _designer = model;
            InitializeLineType();
            ZCUNameLabel.Text = zcu.Name;
            // Centers the name label horizontally with integer division; for example, a width of
            // 484 and a label width of 107 give x = 242 - 53 = 189.
            ZCUNameLabel.Location = new System.Drawing.Point(this.Width / 2 - ZCUNameLabel.Width / 2, 15);
            var gridView = _designer.ZCUGridView;
            // Focuses the designer grid row whose first column holds this ZCU's name, so the grid
            // follows the form.
            int rowHandle = gridView.LocateByValue(0, gridView.Columns[0], zcu.Name);
            gridView.FocusedRowHandle = rowHandle;
            AllPointList.SelectionMode = SelectionMode.One;
            StopPointList.SelectionMode = SelectionMode.One;
            ResetPointList.SelectionMode = SelectionMode.One;
            // Preselects the first entry of the first non-empty list, checked in the order
            // unassigned, stop, reset.
            if (AllPointList.Items.Count > 0)
            {
                AllPointList.SelectedIndex = 0;
                NodeSelect(AllPointList);
            }
            else if (StopPointList.Items.Count > 0)
            {
                StopPointList.SelectedIndex = 0;
                NodeSelect(StopPointList);
            }
            else if (ResetPointList.Items.Count > 0)
            {
                ResetPointList.SelectedIndex = 0;
                NodeSelect(ResetPointList);
            }
            // Handlers are attached only after the preselection above, so NodeSelect is called
            // directly there instead of through the event.
            AllPointList.SelectedIndexChanged += NodeList_SelectedIndexChanged;
            StopPointList.SelectedIndexChanged += NodeList_SelectedIndexChanged;
            ResetPointList.SelectedIndexChanged += NodeList_SelectedIndexChanged;
        }

        private void InitializeLineType()
        {
            // All three lists are rebuilt from scratch, so this can be called repeatedly after any
            // change to the ZCU.
            AllPointList.Items.Clear();
            StopPointList.Items.Clear();
            ResetPointList.Items.Clear();
            var allpoint = _zcu.POList;
            // ToList takes snapshots, so removing stale IDs from the ZCU's own lists below does
            // not alter the collections being looped over.
            var stoppoint = _zcu.StopListIDs.ToList();
            var resetpoint = _zcu.ResetListIDs.ToList();
            _designer.DESIGNER.selectionHelper.ClearSelection();
            var zcupostions = new List<Vector3>();

            foreach (var po in _zcu.POList)
            {
                zcupostions.Add(po.Position);
                if (!_pointPosByID.ContainsKey(po.ID))
                {
                    // On a duplicate ID, the first position seen is kept.
                    _pointPosByID.Add(po.ID, po.Position / 100);
                }
            }
            // Removes the previous guide so repeated rebuilds do not stack meshes in the scene.
            if (zcuGuide != null)
            {
                _designer.DESIGNER._scene.Remove(zcuGuide);
                zcuGuide = null;
            }
            // The guide is built from the raw positions, not the scaled ones used for labels.
            zcuGuide = _designer.DESIGNER.PO_SettingBoxMesh(zcupostions);
            _designer.DESIGNER._scene.Add(zcuGuide);
            foreach (var point in stoppoint)
            {
                // A stop ID with no known position is dropped from the ZCU itself, not just left
                // out of the list box.
                if (!_pointPosByID.ContainsKey(point))
                {
                    _zcu.StopListIDs.Remove(point);
                    continue;
                }
                StopPointList.Items.Add(point);
                // Stop points get a red label.
                _designer.DESIGNER.ColorLabelAdd(point, "Stop", _pointPosByID[point], new Color(255, 0, 0));
            }
            foreach (var point in resetpoint)
            {
                if (!_pointPosByID.ContainsKey(point))
                {
                    _zcu.ResetListIDs.Remove(point);
                    continue;
                }
                ResetPointList.Items.Add(point);
                // Reset points get a yellow label.
                _designer.DESIGNER.ColorLabelAdd(point, "Reset", _pointPosByID[point], new Color(255, 255, 0));
            }
            foreach (var point in allpoint)
            {
                // The unassigned list holds every point whose ID is in neither snapshot, so a
                // point shows in only one list unless it is both a stop and a reset ID.
                if (!stoppoint.Contains(point.ID) && !resetpoint.Contains(point.ID))
                {
                    AllPointList.Items.Add(point.ID);
                }
            }
        }

        /// <summary>
        /// Switches the open form to another ZCU. The label dictionary is cleared before the
        /// rebuild so labels of the previous ZCU are not kept.
        /// </summary>
        public void UpdateZCU(RefZCU newZCU)
        {
            _zcu = newZCU;
            _designer.DESIGNER.DicColorLabel.Clear();
            InitializeLineType();
            ZCUNameLabel.Text = newZCU.Name;
            ZCUNameLabel.Location = new System.Drawing.Point(this.Width / 2 - ZCUNameLabel.Width / 2, 15);
            var gridView = _designer.ZCUGridView;
            int rowHandle = gridView.LocateByValue(0, gridView.Columns[0], newZCU.Name);
            gridView.FocusedRowHandle = rowHandle;
            // Same preselection order as the constructor.
            if (AllPointList.Items.Count > 0)
            {
                AllPointList.SelectedIndex = 0;
                NodeSelect(AllPointList);
            }
            else if (StopPointList.Items.Count > 0)
            {
                StopPointList.SelectedIndex = 0;
                NodeSelect(StopPointList);
            }
            else if (ResetPointList.Items.Count > 0)
            {
                ResetPointList.SelectedIndex = 0;
                NodeSelect(ResetPointList);
            }
        }
        private void StopBTN_toRight_Click(object sender, EventArgs e)
        {
            // Moves the selection, then rewrites the ZCU's stop list from the list box's full
            // contents in display order. Items are boxed uint values, so the cast succeeds.
            MoveSelectedItems(AllPointList, StopPointList);
            List<uint> pointList = new List<uint>();
            foreach (object item in StopPointList.Items)
            {
                pointList.Add((uint)item);
            }
            _zcu.StopListSet(pointList);
        }
        private void StopBTN_toLeft_Click(object sender, EventArgs e)
        {
            // After moving back, the remaining stop list entries replace the ZCU's stop list.
            MoveSelectedItems(StopPointList, AllPointList);
            List<uint> pointList = new List<uint>();
            foreach (object item in StopPointList.Items)
            {
                pointList.Add((uint)item);
            }
            _zcu.StopListSet(pointList);
        }

        private void ResetBTN_toRight_Click(object sender, EventArgs e)
        {
            // Same as the stop case but for the reset list. The reset arrows are simpleButton2 and
            // simpleButton3.
            MoveSelectedItems(AllPointList, ResetPointList);
            List<uint> pointList = new List<uint>();
            foreach (object item in ResetPointList.Items)
            {
                pointList.Add((uint)item);
            }
            _zcu.ResetListSet(pointList);
        }
        private void ResetBTN_toLeft_Click(object sender, EventArgs e)
        {
            MoveSelectedItems(ResetPointList, AllPointList);
            List<uint> pointList = new List<uint>();
            foreach (object item in ResetPointList.Items)
            {
                pointList.Add((uint)item);
            }
            _zcu.ResetListSet(pointList);
        }
        /// <summary>
        /// Label work is chosen by the destination's Name string set in InitializeComponent, so
        /// renaming a list box silently stops label updates.
        /// </summary>
        private void MoveSelectedItems(ListBoxControl source, ListBoxControl destination)
        {
            // Copies the selection first, because removing items from the source while enumerating
            // SelectedItems would change that collection.
            List<object> itemsToMove = new List<object>();
            foreach (object item in source.SelectedItems)
            {
                itemsToMove.Add(item);
            }
            foreach (object item in itemsToMove)
            {
                // Items are uint IDs, so their text always parses back. Anything else is skipped
                // and left in place.
                if (uint.TryParse(item.ToString(), out uint ID))
                {
                    if (destination.Name.Equals("AllPointList"))
                    {
                        // Returning an ID to the unassigned list removes its colored label.
                        _designer.DESIGNER.ColorLabelRemove(ID);
                    }
                    else if (destination.Name.Equals("StopPointList"))
                    {
                        _designer.DESIGNER.ColorLabelAdd(ID, "Stop", _pointPosByID[ID], new Color(255, 0, 0));
                    }
                    else if (destination.Name.Equals("ResetPointList"))
                    {
                        _designer.DESIGNER.ColorLabelAdd(ID, "Reset", _pointPosByID[ID], new Color(255, 255, 0));
                    }

                    // Added before removing, so the item is never in neither list.
                    destination.Items.Add(item);
                    source.Items.Remove(item);
                }

            }
        }
        /// <summary>
        /// Detaches all three handlers while NodeSelect sets the other lists' SelectedIndex to -1;
        /// otherwise those changes would re-enter this handler and clear the list just picked.
        /// </summary>
        private void NodeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            var listBox = sender as ListBoxControl;
            if (listBox != null)
            {
                AllPointList.SelectedIndexChanged -= NodeList_SelectedIndexChanged;
                StopPointList.SelectedIndexChanged -= NodeList_SelectedIndexChanged;
                ResetPointList.SelectedIndexChanged -= NodeList_SelectedIndexChanged;
                NodeSelect(listBox);
            }
            AllPointList.SelectedIndexChanged += NodeList_SelectedIndexChanged;
            StopPointList.SelectedIndexChanged += NodeList_SelectedIndexChanged;
            ResetPointList.SelectedIndexChanged += NodeList_SelectedIndexChanged;
        }
        /// <summary>
        /// Highlights the picked point in white and records its ID. Then it clears the other two
        /// lists so only one list ever shows a selection.
        /// </summary>
        private void NodeSelect(ListBoxControl currentListBox)
        {
            // SelectedItem is null when the index is -1, so no highlight is added then.
            if (currentListBox.SelectedItem != null)
            {
                _designer.AddHighlight((uint)currentListBox.SelectedItem, Color.Hex(0xFFFFFF));
                _currentSelectedID = (uint)currentListBox.SelectedItem;
            }
            if (currentListBox == AllPointList)
            {
                ResetPointList.SelectedIndex = -1;
                StopPointList.SelectedIndex = -1;
            }
            if (currentListBox == StopPointList)
            {
                AllPointList.SelectedIndex = -1;
                ResetPointList.SelectedIndex = -1;
            }
            if (currentListBox == ResetPointList)
            {
                AllPointList.SelectedIndex = -1;
                StopPointList.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// Maps a point clicked in the scene to its list entry. IDs without a known position are
        /// ignored, and the lists are searched in the order unassigned, stop, reset.
        /// </summary>
        public void ZCUPointClick(uint simID)
        {
            if (_pointPosByID.ContainsKey(simID))
            {
                if (AllPointList.Items.Contains(simID))
                {
                    AllPointList.SelectedItem = simID;
                    // Scrolls the entry to the top of the visible area.
                    AllPointList.TopIndex = AllPointList.Items.IndexOf(simID);
                }
                else if (StopPointList.Items.Contains(simID))
                {
                    StopPointList.SelectedItem = simID;
                    StopPointList.TopIndex = StopPointList.Items.IndexOf(simID);
                }
                else if (ResetPointList.Items.Contains(simID))
                {
                    ResetPointList.SelectedItem = simID;
                    ResetPointList.TopIndex = ResetPointList.Items.IndexOf(simID);
                }
            }
        }

        /// <summary>
        /// Runs when the form closes. The focused ID comes from the first list with a selection and
        /// stays 0 if none has one. FirstOrDefault then yields null, so the property grid is
        /// emptied.
        /// </summary>
        private void ClearZCU()
        {
            _designer.DESIGNER._scene.Remove(zcuGuide);
            _designer.DESIGNER.ColorLabelClear();
            uint focusedId = 0;
            if (AllPointList.SelectedItem != null)
            {
                focusedId = (uint)AllPointList.SelectedItem;
            }
            else if (StopPointList.SelectedItem != null)
            {
                focusedId = (uint)StopPointList.SelectedItem;
            }
            else if (ResetPointList.SelectedItem != null)
            {
                focusedId = (uint)ResetPointList.SelectedItem;
            }
            var refMapNode = _designer.NodeReferenceByID.Values.FirstOrDefault(i => i.ID == focusedId);
            _designer.propertyGridControlNodeReference.SelectedObject = refMapNode;
            // Clears the designer's reference to this form.
            _designer.ZCUStopResetSetting = null;
        }

        /// <summary>
        /// Adds the node currently shown in the designer's property grid to this ZCU. Only rail
        /// stations and rail points are handled; any other type changes nothing.
        /// </summary>
        private void btn_Add_Click(object sender, EventArgs e)
        {
            var selectedObj = _designer.propertyGridControlNodeReference.SelectedObject;
            if (selectedObj == null)
            {
                XtraMessageBox.Show("No node selected.");
                return;
            }
            // Contains<object> compares the selected object against the POList entries.
            if (_zcu.POList.Contains<object>(selectedObj))
            {
                XtraMessageBox.Show("Node already exists.");
                return;
            }
            if (selectedObj is RefOhtRailLineStation)
            {
                var station = selectedObj as RefOhtRailLineStation;
                if (station.ZCUList.Count == 0)
                {
                    // ZCUList_ID is a comma-separated ID string. With an empty list, ZCU 7 gives
                    // "7"; adding ZCU 9 afterwards gives "7,9".
                    station.ZCUList_ID += _zcu.ID.ToString();
                }
                else
                {
                    station.ZCUList_ID += "," + _zcu.ID.ToString();
                }
                station.ZCUList.Add(_zcu);
                _zcu.AddPOList(station);
                // Rebuilds the lists so the new point appears in the unassigned list with its
                // position recorded.
                InitializeLineType();
                if (_designer.DESIGNER.IsVisualZCU)
                {
                    _designer.DESIGNER.ZCULabelSetting();
                }
                _designer.UpdatepropertyGridControl(_designer.NodeReferenceByID[station.ID]);
            }
            else if (selectedObj is RefOhtRailPoint)
            {
                var point = selectedObj as RefOhtRailPoint;
                if (point.ZCUList.Count == 0)
                {
                    point.ZCUList_ID += _zcu.ID.ToString();
                }
                else
                {
                    point.ZCUList_ID += "," + _zcu.ID.ToString();
                }
                point.ZCUList.Add(_zcu);
                _zcu.AddPOList(point);
                InitializeLineType();
                if (_designer.DESIGNER.IsVisualZCU)
                {
                    _designer.DESIGNER.ZCULabelSetting();
                }
                _designer.UpdatepropertyGridControl(_designer.NodeReferenceByID[point.ID]);
            }
            // Selects the last unassigned entry. With an empty list this is -1, which clears the
            // selection.
            AllPointList.SelectedIndex = AllPointList.Items.Count - 1;
        }
        /// <summary>
        /// Undoes the link from one node to this ZCU. Both the object list and the ID string are
        /// updated; for example, "7,9,12" without ZCU 9 becomes "7,12". Only exact tokens match, so
        /// "19" is kept.
        /// </summary>
        void RemoveZCU(NodeReference node)
        {
            if (node is RefOhtRailPoint point)
            {
                point.ZCUList.RemoveAll(i => i.ID == _zcu.ID);
                var toReplace = _zcu.ID.ToString();
                var replaced = string.Join(",", point.ZCUList_ID.Split(',').Where(id => id != toReplace));
                point.ZCUList_ID = replaced;
            }
            else if (node is RefOhtRailLineStation station)
            {
                station.ZCUList.RemoveAll(i => i.ID == _zcu.ID);
                var toReplace = _zcu.ID.ToString();
                var replaced = string.Join(",", station.ZCUList_ID.Split(',').Where(id => id != toReplace));
                station.ZCUList_ID = replaced;
            }
        }
        /// <summary>
        /// Removes the last selected point from the ZCU; IDs not found in the designer's node map
        /// do nothing.
        /// </summary>
        private void btn_Remove_Click(object sender, EventArgs e)
        {
            if (_designer.NodeReferenceByID.TryGetValue(_currentSelectedID, out var refMapNode))
            {
                if (_zcu.POList.Count == 1)
                {
                    // Removing the last point deletes the whole ZCU, so confirmation is asked
                    // first, and No leaves everything unchanged.
                    if (XtraMessageBox.Show("This is the last point. Delete?", "Stop/Reset Setting", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        return;
                    }
                }
                _zcu.POList.Remove(refMapNode);
                if (_zcu.POList.Count == 0)
                {
                    // The flag is raised for the whole teardown and lowered at the end.
                    _designer.IsZCURowDeleting = true;
                    RemoveZCU(refMapNode);
                    // The ZCU itself is keyed by its own ID in the same node map, so this removes
                    // the ZCU, not the point.
                    _designer.NodeReferenceByID.Remove(_zcu.ID);
                    AllPointList.Items.Clear();
                    StopPointList.Items.Clear();
                    ResetPointList.Items.Clear();
                    _zcu = null;
                    _designer.DESIGNER.ColorLabelClear();
                    _designer.InitializeListBox();
                    _designer.UpdatepropertyGridControl(_designer.NodeReferenceByID[refMapNode.ID]);
                    // Closing runs ClearZCU, which sets the property grid's object. The lines
                    // after it then empty the grid and the scene selection.
                    this.Close();
                    _designer.propertyGridControlNodeReference.SelectedObject = null;
                    _designer.DESIGNER.selectionHelper.ClearSelection();
                    _designer.IsZCURowDeleting = false;
                }
                else
                {
                    // Unlinks the node and drops it from whichever list holds it. For stop and
                    // reset, the ZCU's list is rewritten from what remains.
                    if (AllPointList.Items.Contains(refMapNode.ID))
                    {
                        RemoveZCU(refMapNode);
                        AllPointList.Items.Remove(refMapNode.ID);
                    }
                    else if (StopPointList.Items.Contains(refMapNode.ID))
                    {
                        RemoveZCU(refMapNode);
                        StopPointList.Items.Remove(refMapNode.ID);
                        var checkedlist = StopPointList.Items.Cast<object>().
                            Select(item => uint.Parse(item.ToString())).
                            ToList();
                        _zcu.StopListSet(checkedlist);
                    }
                    else if (ResetPointList.Items.Contains(refMapNode.ID))
                    {
                        RemoveZCU(refMapNode);
                        ResetPointList.Items.Remove(refMapNode.ID);
                        var checkedlist = ResetPointList.Items.Cast<object>().
                            Select(item => uint.Parse(item.ToString())).
                            ToList();
                        _zcu.ResetListSet(checkedlist);
                    }
                    // Labels are cleared and fully redrawn by the rebuild rather than removed one
                    // by one.
                    _designer.DESIGNER.ColorLabelClear();
                    InitializeLineType();
                    if (_designer.DESIGNER.IsVisualZCU)
                    {
                        _designer.DESIGNER.ZCULabelSetting();
                    }
                }
            }
        }
        private void StopResetSettingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cleanup runs for every close, including the Close call in btn_Remove.
            ClearZCU();
        }
        private void StopResetSettingForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so Escape reaches the form even while a list box has focus.
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                ClearZCU();
                Close();
            }
        }

        /// <summary>
        /// Standard disposal of the designer component container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. It also wires the Add and Remove buttons, the stop arrows
        /// (BTN_toRight, BTN_toLeft), the reset arrows (simpleButton2, simpleButton3), and the
        /// closing and key handlers. It sets the list box Names that MoveSelectedItems relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.splitContainer8 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.AllPointList = new DevExpress.XtraEditors.ListBoxControl();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.btn_Add = new DevExpress.XtraEditors.SimpleButton();
            this.btn_Remove = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.splitContainer9 = new System.Windows.Forms.SplitContainer();
            this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton3 = new DevExpress.XtraEditors.SimpleButton();
            this.BTN_toRight = new DevExpress.XtraEditors.SimpleButton();
            this.BTN_toLeft = new DevExpress.XtraEditors.SimpleButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.StopPointList = new DevExpress.XtraEditors.ListBoxControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.ResetPointList = new DevExpress.XtraEditors.ListBoxControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.ZCUNameLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer8)).BeginInit();
            this.splitContainer8.Panel1.SuspendLayout();
            this.splitContainer8.Panel2.SuspendLayout();
            this.splitContainer8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AllPointList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).BeginInit();
            this.splitContainerControl1.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).BeginInit();
            this.splitContainerControl1.Panel2.SuspendLayout();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer9)).BeginInit();
            this.splitContainer9.Panel1.SuspendLayout();
            this.splitContainer9.Panel2.SuspendLayout();
            this.splitContainer9.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.StopPointList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ResetPointList)).BeginInit();
            this.SuspendLayout();
            // 
            // groupControl1
            // 
            this.groupControl1.Controls.Add(this.splitContainer8);
            this.groupControl1.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            this.groupControl1.Location = new System.Drawing.Point(0, 10);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(468, 502);
            this.groupControl1.TabIndex = 47;
            // 
            // splitContainer8
            // 
            this.splitContainer8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer8.Location = new System.Drawing.Point(2, 23);
            this.splitContainer8.Name = "splitContainer8";
            this.splitContainer8.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer8.Panel1.Controls.Add(this.labelControl3);
            this.splitContainer8.Panel2.Controls.Add(this.splitContainer9);
            this.splitContainer8.Size = new System.Drawing.Size(464, 477);
            this.splitContainer8.SplitterDistance = 205;
            this.splitContainer8.TabIndex = 54;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.IsSplitterFixed = true;
            this.splitContainer2.Location = new System.Drawing.Point(0, 24);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer2.Panel1.Controls.Add(this.AllPointList);
            this.splitContainer2.Panel2.Controls.Add(this.splitContainerControl1);
            this.splitContainer2.Size = new System.Drawing.Size(205, 453);
            this.splitContainer2.SplitterDistance = 409;
            this.splitContainer2.SplitterWidth = 1;
            this.splitContainer2.TabIndex = 53;
            // 
            // AllPointList
            // 
            this.AllPointList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AllPointList.Location = new System.Drawing.Point(0, 0);
            this.AllPointList.Name = "AllPointList";
            this.AllPointList.Size = new System.Drawing.Size(205, 409);
            this.AllPointList.TabIndex = 48;
            this.AllPointList.TabStop = false;
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 0);
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.btn_Add);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            this.splitContainerControl1.Panel2.Controls.Add(this.btn_Remove);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(205, 43);
            this.splitContainerControl1.SplitterPosition = 99;
            this.splitContainerControl1.TabIndex = 0;
            // 
            // btn_Add
            // 
            this.btn_Add.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btn_Add.Location = new System.Drawing.Point(0, 0);
            this.btn_Add.Name = "btn_Add";
            this.btn_Add.Size = new System.Drawing.Size(99, 43);
            this.btn_Add.TabIndex = 0;
            this.btn_Add.Text = "Add";
            this.btn_Add.Click += new System.EventHandler(this.btn_Add_Click);
            // 
            // btn_Remove
            // 
            this.btn_Remove.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btn_Remove.Location = new System.Drawing.Point(0, 0);
            this.btn_Remove.Name = "btn_Remove";
            this.btn_Remove.Size = new System.Drawing.Size(96, 43);
            this.btn_Remove.TabIndex = 1;
            this.btn_Remove.Text = "Remove";
            this.btn_Remove.Click += new System.EventHandler(this.btn_Remove_Click);
            // 
            // labelControl3
            // 
            this.labelControl3.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControl3.Location = new System.Drawing.Point(0, 0);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.labelControl3.Size = new System.Drawing.Size(108, 24);
            this.labelControl3.TabIndex = 52;
            this.labelControl3.Text = "Total ZCU Point List";
            // 
            // splitContainer9
            // 
            this.splitContainer9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer9.Location = new System.Drawing.Point(0, 0);
            this.splitContainer9.Name = "splitContainer9";
            this.splitContainer9.Panel1.Controls.Add(this.simpleButton2);
            this.splitContainer9.Panel1.Controls.Add(this.simpleButton3);
            this.splitContainer9.Panel1.Controls.Add(this.BTN_toRight);
            this.splitContainer9.Panel1.Controls.Add(this.BTN_toLeft);
            this.splitContainer9.Panel2.Controls.Add(this.splitContainer1);
            this.splitContainer9.Size = new System.Drawing.Size(255, 477);
            this.splitContainer9.SplitterDistance = 25;
            this.splitContainer9.TabIndex = 0;
            // 
            // simpleButton2
            // 
            this.simpleButton2.Location = new System.Drawing.Point(2, 258);
            this.simpleButton2.Name = "simpleButton2";
            this.simpleButton2.Size = new System.Drawing.Size(22, 24);
            this.simpleButton2.TabIndex = 49;
            this.simpleButton2.TabStop = false;
            this.simpleButton2.Text = ">";
            this.simpleButton2.Click += new System.EventHandler(this.ResetBTN_toRight_Click);
            // 
            // simpleButton3
            // 
            this.simpleButton3.Location = new System.Drawing.Point(2, 288);
            this.simpleButton3.Name = "simpleButton3";
            this.simpleButton3.Size = new System.Drawing.Size(22, 24);
            this.simpleButton3.TabIndex = 48;
            this.simpleButton3.TabStop = false;
            this.simpleButton3.Text = "<";
            this.simpleButton3.Click += new System.EventHandler(this.ResetBTN_toLeft_Click);
            // 
            // BTN_toRight
            // 
            this.BTN_toRight.Location = new System.Drawing.Point(3, 67);
            this.BTN_toRight.Name = "BTN_toRight";
            this.BTN_toRight.Size = new System.Drawing.Size(22, 24);
            this.BTN_toRight.TabIndex = 47;
            this.BTN_toRight.TabStop = false;
            this.BTN_toRight.Text = ">";
            this.BTN_toRight.Click += new System.EventHandler(this.StopBTN_toRight_Click);
            // 
            // BTN_toLeft
            // 
            this.BTN_toLeft.Location = new System.Drawing.Point(3, 97);
            this.BTN_toLeft.Name = "BTN_toLeft";
            this.BTN_toLeft.Size = new System.Drawing.Size(22, 24);
            this.BTN_toLeft.TabIndex = 46;
            this.BTN_toLeft.TabStop = false;
            this.BTN_toLeft.Text = "<";
            this.BTN_toLeft.Click += new System.EventHandler(this.StopBTN_toLeft_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.StopPointList);
            this.splitContainer1.Panel1.Controls.Add(this.labelControl1);
            this.splitContainer1.Panel2.Controls.Add(this.ResetPointList);
            this.splitContainer1.Panel2.Controls.Add(this.labelControl2);
            this.splitContainer1.Size = new System.Drawing.Size(226, 477);
            this.splitContainer1.SplitterDistance = 162;
            this.splitContainer1.TabIndex = 0;
            // 
            // StopPointList
            // 
            this.StopPointList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.StopPointList.Location = new System.Drawing.Point(0, 24);
            this.StopPointList.Name = "StopPointList";
            this.StopPointList.Size = new System.Drawing.Size(226, 138);
            this.StopPointList.TabIndex = 53;
            this.StopPointList.TabStop = false;
            // 
            // labelControl1
            // 
            this.labelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControl1.Location = new System.Drawing.Point(0, 0);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.labelControl1.Size = new System.Drawing.Size(94, 24);
            this.labelControl1.TabIndex = 54;
            this.labelControl1.Text = "Stop Point List🟠";
            // 
            // ResetPointList
            // 
            this.ResetPointList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ResetPointList.Location = new System.Drawing.Point(0, 24);
            this.ResetPointList.Name = "ResetPointList";
            this.ResetPointList.Size = new System.Drawing.Size(226, 287);
            this.ResetPointList.TabIndex = 53;
            this.ResetPointList.TabStop = false;
            // 
            // labelControl2
            // 
            this.labelControl2.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControl2.Location = new System.Drawing.Point(0, 0);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.labelControl2.Size = new System.Drawing.Size(99, 24);
            this.labelControl2.TabIndex = 54;
            this.labelControl2.Text = "Reset Point List🟠";
            // 
            // ZCUNameLabel
            // 
            this.ZCUNameLabel.AutoSize = true;
            this.ZCUNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.ZCUNameLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ZCUNameLabel.ForeColor = System.Drawing.Color.Yellow;
            this.ZCUNameLabel.Location = new System.Drawing.Point(2, 2);
            this.ZCUNameLabel.Name = "ZCUNameLabel";
            this.ZCUNameLabel.Padding = new System.Windows.Forms.Padding(20, 0, 20, 0);
            this.ZCUNameLabel.Size = new System.Drawing.Size(107, 14);
            this.ZCUNameLabel.TabIndex = 48;
            this.ZCUNameLabel.Text = "ZCU Name";
            // 
            // StopResetSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(468, 513);
            this.Controls.Add(this.ZCUNameLabel);
            this.Controls.Add(this.groupControl1);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "StopResetSettingForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ZCU Setting Form";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.StopResetSettingForm_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.StopResetSettingForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.splitContainer8.Panel1.ResumeLayout(false);
            this.splitContainer8.Panel1.PerformLayout();
            this.splitContainer8.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer8)).EndInit();
            this.splitContainer8.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.AllPointList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).EndInit();
            this.splitContainerControl1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).EndInit();
            this.splitContainerControl1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            this.splitContainer9.Panel1.ResumeLayout(false);
            this.splitContainer9.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer9)).EndInit();
            this.splitContainer9.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.StopPointList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ResetPointList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
