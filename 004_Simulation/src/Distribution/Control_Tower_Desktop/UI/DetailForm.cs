/*
 * Shows a tree of live simulation statistics in a child form owned by the main frame, in one of
 * four views (OCU, PART, AGV, PART_RECIPE) fixed when the form is built. The constructor builds
 * the view's columns and cell buttons, loads root rows from the parent's observable collections
 * and starts a refresh loop. Cell buttons either expand a row into statistic child rows or ask the
 * parent to track the row's object. The field focusedRecipe holds the one expanded row, and the
 * refresh loop rewrites its statistic rows by their names every 300 ms. The PART and AGV views
 * instead add rows for new items in the parent's collections, and the PART view also removes rows
 * whose item has gone. The form closes itself when the parent raises RequestCloseSubForm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraBars;
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using DevExpress.XtraTreeList.Nodes;
using Jalvatia.Model.Base;
using Simulation.Engine;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraRichEdit.Export.Rtf;
using DevExpress.XtraLayout.Helpers;
using System.Runtime.CompilerServices;
using DevExpress.Skins;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Jalvatia.Simulation.UI
{
    public class DetailForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// The main frame. It supplies ocuDataSource, PartDataSource and AGVDataSource, and the
        /// Tracking_SimNode and Tracking_SimEntity calls. It is also set as this form's Owner.
        /// </summary>
        private MainFrame _parent;
        /// <summary>
        /// Set once in the constructor. Every method branches on it to choose columns, rows and
        /// refresh logic.
        /// </summary>
        private VIEWTYPE _viewType;
        private System.Windows.Forms.Timer _updateTimer;
        /// <summary>
        /// The single row currently expanded with statistic child rows, in both the OCU and
        /// PART_RECIPE views, or null when none is. Opening another row clears this one's children
        /// first, so at most one set of statistic rows exists. UpdateTreeList finds those rows by
        /// their first-column text.
        /// </summary>
        private TreeListNode focusedRecipe;
        /// <summary>
        /// Raised by the collection and property change handlers. The refresh loop clears it after
        /// each pass.
        /// </summary>
        private bool _needsUpdate = false;
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraTreeList.TreeList NodeTreeList;
        /// <summary>
        /// InitializeComponent must run before lnitializeTreeList and before the event hookups,
        /// because it creates NodeTreeList.
        /// </summary>
        public DetailForm(VIEWTYPE TYPE, MainFrame parent)
        {
            _viewType = TYPE;
            _parent = parent;
            this.Owner = parent;
            InitializeComponent();

            // Both Recipe_Detail_Click and UpdateTreeList read FactoryManager.Instance.MES in the
            // recipe view. Without a factory, the form closes as soon as it loads; setup still
            // runs first.
            if (TYPE == VIEWTYPE.PART_RECIPE && FactoryManager.Instance == null)
            {
                this.Load += (s, e) => this.Close();

            }

            lnitializeTreeList();

            // Unsubscribed in OnFormClosed, so the parent does not keep calling Close on a closed
            // form.
            parent.RequestCloseSubForm += MainForm_RequestCloseSubForm;
            NodeTreeList.CustomNodeCellEdit += NodeTreeList_CustomNodeCellEdit;
            // StartUpdatingAsync is async void, so its first UpdateTreeList pass runs right here
            // inside the constructor. The method returns to the constructor only at its first
            // await.
            StartUpdatingAsync();

        }

        //기존 DetailForm의 Treelist Edit 형태를(컬럼의 모든 Text Edit) 원하는 컬럼에만 Edit 가능
        private void NodeTreeList_CustomNodeCellEdit(object sender, GetCustomNodeCellEditEventArgs e)
        {
            if (e.Column.FieldName == "Value")
            {
                // OCU view: statistic rows under an OCU get a text editor. Only root OCU rows keep
                // the minus button in Value, which calls TrackingEntity.
                if (_viewType == VIEWTYPE.OCU && e.Node.ParentNode != null)
                {
                    e.RepositoryItem = new RepositoryItemTextEdit();
                }
                else if (_viewType == VIEWTYPE.PART_RECIPE && ((e.Node.ParentNode != null && e.Node.ParentNode.ParentNode != null) ||
                           (e.Node.ParentNode == null)))
                {
                    // Reached for part rows, which have no parent, and for statistic rows two
                    // levels down. Recipe rows at depth one keep the plus button, so only they can
                    // open recipe statistics.
                    e.RepositoryItem = new RepositoryItemTextEdit() { };
                }
            }
            else if (e.Column.FieldName == "Index")
            {



            }
            else if( e.Column.FieldName == "Name")
            {
                // OCU view: only root rows keep the plus button in Name, which opens OCU
                // statistics through OCU_Detail_ButtonClick.
                if(_viewType == VIEWTYPE.OCU)
                if (e.Node.ParentNode != null)
                {
                    e.RepositoryItem = new RepositoryItemTextEdit();
                }
            }

        }

        private void MainForm_RequestCloseSubForm(object sender, EventArgs e)
        {
            // Invoke runs Close on this form's UI thread, whatever thread raised the event, and
            // blocks until it finishes.
            Invoke(new Action(() =>
            {
                this.Close();
            }));
        }

        /// <summary>
        /// Removing the handler here stops the parent from holding a reference to this form after
        /// it closes.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // 컨트롤이 닫힐 때 이벤트 핸들러 제거
            _parent.RequestCloseSubForm -= MainForm_RequestCloseSubForm;
            base.OnFormClosed(e);
        }

        //리스트 초기화
        public void lnitializeTreeList()
        {
            // OCU view: Name carries a plus button that opens statistics, and Value carries a
            // minus button that starts tracking. The per-row swap in
            // NodeTreeList_CustomNodeCellEdit limits both buttons to root rows.
            if (_viewType == VIEWTYPE.OCU)
            {
                //Treelist에 이벤트를 담는 컬럼 2개 생성
                TreeListColumn col1 = GetTreeListColumn("Name", "Name",
                                                                     DevExpress.Data.UnboundColumnType.String, 200, DevExpress.Utils.HorzAlignment.Near, false,
                                                                     DevExpress.Utils.FormatType.None, null, 0);
                col1.OptionsColumn.ReadOnly = true;
                col1.ShowButtonMode = ShowButtonModeEnum.ShowAlways;


                TreeListColumn col2 = GetTreeListColumn("Value", "Value",
                                                               DevExpress.Data.UnboundColumnType.String, 200, DevExpress.Utils.HorzAlignment.Near, false,
                                                               DevExpress.Utils.FormatType.Numeric, "#,##0", 1);
                col2.ShowButtonMode = ShowButtonModeEnum.ShowAlways;



                // HideTextEditor shows only the button in the cell, with no text box.
                RepositoryItemButtonEdit button = new RepositoryItemButtonEdit();
                NodeTreeList.RepositoryItems.Add(button);
                button.TextEditStyle = TextEditStyles.HideTextEditor;
                button.Buttons.First().Kind = ButtonPredefines.Plus;

                RepositoryItemButtonEdit button1 = new RepositoryItemButtonEdit();

                NodeTreeList.RepositoryItems.Add(button1);
                button1.TextEditStyle = TextEditStyles.HideTextEditor;
                button1.Buttons.First().Kind = ButtonPredefines.Minus;






                col2.ColumnEdit = button1;



                button.ButtonClick += OCU_Detail_ButtonClick;
                button1.ButtonClick += TrackingEntity;


                col1.ColumnEdit = button;

                NodeTreeList.Columns.Add(col1);
                NodeTreeList.Columns.Add(col2);

                // Removing the handler before adding it keeps exactly one subscription.
                _parent.ocuDataSource.CollectionChanged -= DataList_CollectionChanged;
                _parent.ocuDataSource.CollectionChanged += DataList_CollectionChanged;

                // Root rows are appended only after the columns exist, because AppendNode maps
                // each array entry to a column by position.
                LoadTreeData();

            }
            else if (_viewType == VIEWTYPE.PART)
            {
                // PART view: read-only Name and Ptype, plus a Tracking column whose minus button
                // calls TrackingEntity.
                TreeListColumn col1 = GetTreeListColumn("Name", "Name",
                                                       DevExpress.Data.UnboundColumnType.String, 200, DevExpress.Utils.HorzAlignment.Near, false,
                                                       DevExpress.Utils.FormatType.None, null, 0);
                col1.OptionsColumn.ReadOnly = true;

                TreeListColumn col2 = GetTreeListColumn("Ptype", "Ptype",
                                                               DevExpress.Data.UnboundColumnType.String, 200, DevExpress.Utils.HorzAlignment.Near, false,
                                                               DevExpress.Utils.FormatType.None, null, 1);
                col2.OptionsColumn.ReadOnly = true;




                TreeListColumn col3 = GetTreeListColumn("Tracking", "Tracking",
                                                               DevExpress.Data.UnboundColumnType.String, 200, DevExpress.Utils.HorzAlignment.Near, false,
                                                               DevExpress.Utils.FormatType.None, null, 2);

                //Tracking
                RepositoryItemButtonEdit button = new RepositoryItemButtonEdit();
                NodeTreeList.RepositoryItems.Add(button);
                // DisableTextEditor keeps the button clickable while the cell's text cannot be
                // typed into.
                button.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                button.Buttons.First().Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Minus;


                NodeTreeList.Columns.Add(col1);
                NodeTreeList.Columns.Add(col2);
                NodeTreeList.Columns.Add(col3);


                col3.ColumnEdit = button;
                button.ButtonClick += TrackingEntity;


                _parent.PartDataSource.CollectionChanged -= DataList_CollectionChanged;
                _parent.PartDataSource.CollectionChanged += DataList_CollectionChanged;

                LoadTreeData();

               

            }
            else if (_viewType == VIEWTYPE.AGV)
            {
                // AGV view: read-only Name, Vtype and Bay, plus a Tracking column whose minus
                // button calls TrackingEntity.
                TreeListColumn col1 = GetTreeListColumn("Name", "Name",
                                                       DevExpress.Data.UnboundColumnType.String, 200, DevExpress.Utils.HorzAlignment.Near, false,
                                                       DevExpress.Utils.FormatType.None, null, 0);
                col1.OptionsColumn.ReadOnly = true;

                TreeListColumn col2 = GetTreeListColumn("Vtype", "Vtype",
                                                               DevExpress.Data.UnboundColumnType.String, 200, DevExpress.Utils.HorzAlignment.Near, false,
                                                               DevExpress.Utils.FormatType.None, null, 1);
                col2.OptionsColumn.ReadOnly = true;

                TreeListColumn col3 = GetTreeListColumn("Bay", "Bay",
                                                                DevExpress.Data.UnboundColumnType.String, 200, DevExpress.Utils.HorzAlignment.Near, false,
                                                                DevExpress.Utils.FormatType.None, null, 2);
                col3.OptionsColumn.ReadOnly = true;

                TreeListColumn col4 = GetTreeListColumn("Tracking", "Tracking",
                                                               DevExpress.Data.UnboundColumnType.String, 200, DevExpress.Utils.HorzAlignment.Near, false,
                                                               DevExpress.Utils.FormatType.None, null, 3);
                //Tracking
                RepositoryItemButtonEdit button = new RepositoryItemButtonEdit();
                NodeTreeList.RepositoryItems.Add(button);
                button.TextEditStyle = TextEditStyles.DisableTextEditor;
                button.Buttons.First().Kind = ButtonPredefines.Minus;




                col4.ColumnEdit = button;
                button.ButtonClick += TrackingEntity;



                NodeTreeList.Columns.Add(col1);
                NodeTreeList.Columns.Add(col2);
                NodeTreeList.Columns.Add(col3);
                NodeTreeList.Columns.Add(col4);


                _parent.AGVDataSource.CollectionChanged -= DataList_CollectionChanged;
                _parent.AGVDataSource.CollectionChanged += DataList_CollectionChanged;

                LoadTreeData();
            }
            else if (_viewType == VIEWTYPE.PART_RECIPE)
            {
                #region 컬럼 생성
                // PART_RECIPE view: read-only Name and Value. The plus button in Value opens
                // recipe statistics through Recipe_Detail_Click.
                TreeListColumn col1 = GetTreeListColumn("Name", "Name",
                                                       DevExpress.Data.UnboundColumnType.String, 200, DevExpress.Utils.HorzAlignment.Near, false,
                                                       DevExpress.Utils.FormatType.None, null, 0);
                col1.OptionsColumn.ReadOnly = true;
                TreeListColumn col2 = GetTreeListColumn("Value", "Value",
                                                               DevExpress.Data.UnboundColumnType.String, 200, DevExpress.Utils.HorzAlignment.Near, false,
                                                               DevExpress.Utils.FormatType.None, null, 1);
                col2.OptionsColumn.ReadOnly = true;
                col2.ShowButtonMode = ShowButtonModeEnum.ShowAlways;


                NodeTreeList.Columns.Add(col1);
                NodeTreeList.Columns.Add(col2);
                #endregion


                // Value Button Column   
                RepositoryItemButtonEdit button = new RepositoryItemButtonEdit();
                NodeTreeList.RepositoryItems.Add(button);
                button.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
                button.Buttons.First().Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Plus;


                col2.ColumnEdit = button;
                // This view uses the repository's Click event rather than ButtonClick, unlike the
                // other views.
                button.Click += Recipe_Detail_Click;

                LoadTreeData();
            }



        }

        private void NodeTreeList_RowCellClick(object sender, DevExpress.XtraTreeList.RowCellClickEventArgs e)
        {
            if (e.CellValue == null)
            {

                System.Collections.ArrayList agv = NodeTreeList.GetFocusedRow() as System.Collections.ArrayList;

                if (NodeTreeList.FindNode(x => x.GetValue(0).ToString() == agv[0].ToString()).ParentNode != null) return;

                if (agv[0].ToString().Contains("AGV") || agv[0].ToString().Contains("OCU"))
                {
                    _parent.Invoke(new Action(() =>
                    {
                        _parent.Tracking_SimNode(agv[0].ToString());
                    }));
                }
                else
                {
                    _parent.Invoke(new Action(() =>
                    {
                        _parent.Tracking_SimEntity(agv[0].ToString().Split("_").Last());
                    }));

                }

            }



        }

        /// <summary>
        /// Toggles statistic rows under a root OCU row. The first click appends LstAGV and
        /// ReserveAGV groups plus metric rows and makes the row focusedRecipe. A second click on
        /// the same expanded row removes them. Clicking a different root row clears the previous
        /// one first.
        /// </summary>
        private void OCU_Detail_ButtonClick(object sender, ButtonPressedEventArgs e)
        {

            var node = NodeTreeList.FocusedNode;

            // Clicks on rows inside the open statistics are ignored, so the set is not rebuilt
            // from its own children.
            if ((object)focusedRecipe != null && focusedRecipe.Nodes.Contains(node)) return;

            // Same row again: if it is expanded, close it and stop. If the user collapsed it by
            // hand, its old rows are cleared and rebuilt below.
            if ((object)focusedRecipe != null && (object)focusedRecipe == node)
            {
                if (focusedRecipe.Expanded == true)
                {
                    focusedRecipe.Nodes.Clear();
                    focusedRecipe = null;

                    return;
                }
                focusedRecipe.Nodes.Clear();
            }
            else
            {
                if (focusedRecipe != null)
                {
                    focusedRecipe.Nodes.Clear();
                    focusedRecipe = null;
                }
            }

            // First throws if no entry in ocuDataSource has this row's name.
            var ocu = _parent.ocuDataSource.First(x => x.Name == node.GetValue(0).ToString());

            // A status left in another write mode has its visual AGV list and child rows dropped.
            // This keeps those rows from mixing with the statistic rows built below.
            if (ocu.writeType != WRITETYPE.DEFAULT)
            {
                ocu.writeType = WRITETYPE.DEFAULT;
                ocu.VisualAGV.Clear();
                node.Nodes.Clear();
            }

            focusedRecipe = node;



            // The as cast yields null when the named node is not an OCU. In that case no statistic
            // rows are added, and the row is only expanded.
            var tx = ModelManager.Instance.SimNodesByName[node.GetValue(0).ToString()] as OCU;

            if (tx != null)
            {
                int ocoEnterCnt = tx.LstAgv.FindAll(x => VEHICLE_STATE.GetStateName(x.State).ToString().Contains("MOVE")).Count;
                // Total stay time divided by elapsed seconds gives the time-averaged number of
                // AGVs present. For example, a stay sum of 600 over 300 seconds gives 2 for
                // AvgAgvCnt.
                double avgparttime = Math.Round(tx.DicSumStayTime[PART_TYPE.ALL] / SimEngine.Instance.TimeNow.ToSecond(), 2);

                string avgagvcnt = avgparttime.ToString();
                // The utilization fraction becomes a percent rounded to two places, for example
                // 0.45678 becomes "45.68%".
                string u = Math.Round(tx.GetUtilization() * 100, 2) + "%";

                // UpdateTreeList looks these two group rows up by the names "LstAGV" and
                // "ReserveAGV", so the names must stay the same in both places.
                var agv = NodeTreeList.AppendNode(new object[] { "LstAGV", string.Empty }, node);
                var reserveagv = NodeTreeList.AppendNode(new object[] { "ReserveAGV", string.Empty }, node);



                // One row per AGV, showing its name and state name, under the matching group.
                foreach (Agv n in tx.LstAgv)
                {
                    NodeTreeList.AppendNode(new object[2] { n.Name, VEHICLE_STATE.GetStateName(n.State) }, agv);
                }



                foreach (Agv n in tx.LstReservedAgv)
                {
                    NodeTreeList.AppendNode(new object[2] { n.Name, VEHICLE_STATE.GetStateName(n.State) }, reserveagv);
                }

                agv.Expand();
                reserveagv.Expand();


                // Each first-column text below is also the key UpdateTreeList uses to find and
                // rewrite the row. Renaming a row here requires the same change there, or First
                // throws.
                NodeTreeList.AppendNode(new object[2] { "AvgAgvCnt", avgagvcnt }, node);

                NodeTreeList.AppendNode(new object[2] { "Capa", tx.Capa }, node);

                // Mean stay per AGV that has left. For example, a sum of 90 over 4 exits gives
                // 22.5; zero exits shows 0 instead of dividing.
                NodeTreeList.AppendNode(new object[2] { "AvgAGVStayTime", tx.DicOutCnt[PART_TYPE.ALL] == 0 ? 0 : Math.Round(tx.DicSumStayTime[PART_TYPE.ALL] / tx.DicOutCnt[PART_TYPE.ALL], 2) }, node);

                NodeTreeList.AppendNode(new object[2] { "-AGVStaySumTime", Math.Round(tx.DicSumStayTime[PART_TYPE.ALL], 2) }, node);

                NodeTreeList.AppendNode(new object[2] { "-AGVStayCnt", tx.DicOutCnt[PART_TYPE.ALL] }, node);

                NodeTreeList.AppendNode(new object[2] { "MaxAgvCnt", tx.MaxInCnt }, node);

                NodeTreeList.AppendNode(new object[2] { "MinAgvCnt", tx.MinInCnt }, node);

                // Mean wait per waiting AGV, guarded the same way: 30 over 3 waiters gives 10.
                NodeTreeList.AppendNode(new object[2] { "AvgWaitAGVtime", tx.DicWaitObjAllCnt[PART_TYPE.ALL] == 0 ? 0 : Math.Round(tx.DicSumWaitPartTime[PART_TYPE.ALL] / tx.DicWaitObjAllCnt[PART_TYPE.ALL], 2) }, node);

                NodeTreeList.AppendNode(new object[2] { "-WaitAGVSumtime", Math.Round(tx.DicSumWaitPartTime[PART_TYPE.ALL], 2) }, node);

                NodeTreeList.AppendNode(new object[2] { "-WaitAGVCnt", tx.DicWaitObjAllCnt[PART_TYPE.ALL] }, node);

                NodeTreeList.AppendNode(new object[2] { "Utilization", u }, node);

                // Free places: Capa 5 with 3 AGVs inside gives 2.
                NodeTreeList.AppendNode(new object[2] { "AvailEntryCnt", tx.Capa - tx.LstAgv.Count }, node);

            }

            node.Expand();
        }

        /// <summary>
        /// A root part row only expands, showing its recipe rows. A recipe row toggles its
        /// statistic rows with the same open, close and switch rules as OCU_Detail_ButtonClick.
        /// </summary>
        private void Recipe_Detail_Click(object sender, EventArgs e)
        {
            var node = NodeTreeList.FocusedNode;

            if (node.ParentNode == null)
            {
                node.Expand();
                return;
            }

            if ((object)focusedRecipe != null && focusedRecipe.Nodes.Contains(node)) return;

            if ((object)focusedRecipe != null && (object)focusedRecipe == node)
            {
                if (focusedRecipe.Expanded == true)
                {
                    focusedRecipe.Nodes.Clear();
                    focusedRecipe = null;
                    return;
                }
                focusedRecipe.Nodes.Clear();
            }
            else
            {
                if (focusedRecipe != null)
                {
                    focusedRecipe.Nodes.Clear();
                    focusedRecipe = null;
                }
            }

            MES mes = FactoryManager.Instance.MES;

            focusedRecipe = node;

            // GetNodeIndex gives the row's position among its siblings. The recipe list under the
            // parent part name is indexed by that position, so the child rows must be in the same
            // order as RecipebyPartData.
            int ind = NodeTreeList.GetNodeIndex(node);

            RecipeData r = mes.RecipebyPartData[node.ParentNode.GetValue(0).ToString()][ind].Value;

            // Passes divided by TimeNow/3600, guarded against a zero time. For example, 120 passes
            // at TimeNow 7200 gives 60.
            double cntpersec = SimEngine.Instance.TimeNow == 0 ? 0 : r.PassByRecipeCnt / (SimEngine.Instance.TimeNow / 3600);
            double avg = 1.0 / r.RouteList.Count;
            // Stay sum over elapsed seconds times passes, as a percent. For example, 500 over 100
            // seconds times 10 passes gives 50. A zero product shows 0.
            double utilizationpercent = SimEngine.Instance.TimeNow.ToSecond() * r.PassByRecipeCnt == 0 ? 0 : Math.Round(r.SumStayTime / (SimEngine.Instance.TimeNow.ToSecond() * r.PassByRecipeCnt) * 100, 2);

            NodeTreeList.AppendNode(new object[2] { "PassByRecipeCnt", r.PassByRecipeCnt }, node);
            NodeTreeList.AppendNode(new object[2] { "PartCnt", r.PartCnt }, node);

            NodeTreeList.AppendNode(new object[2] { "AvgPassPartCnt", Math.Round(cntpersec, 2) }, node);



            // Mean stay per pass, for example 250 over 10 passes gives 25; zero passes shows 0.
            NodeTreeList.AppendNode(new object[2] { "AvgPassPartTime", r.PassByRecipeCnt == 0 ? 0 : Math.Round(r.SumStayTime / r.PassByRecipeCnt, 2) }, node);



            NodeTreeList.AppendNode(new object[2] { "MaxPartCnt", r.MaxPartCnt }, node);

            NodeTreeList.AppendNode(new object[2] { "MinPartCnt", r.MinPartCnt }, node);

            // Mean wait per waiting part, with 0 shown when none waited.
            NodeTreeList.AppendNode(new object[2] { "AvgWaitPartTime", r.WaitPartCnt == 0 ? 0 : Math.Round(r.SumWaitPartTime / r.WaitPartCnt, 2) }, node);

            NodeTreeList.AppendNode(new object[2] { "Utilization", utilizationpercent.ToString() + "%" }, node);

            node.Expand();

        }

        /// <summary>
        /// Tracks the object on the focused root row; rows with a parent are ignored. Names
        /// containing "AGV" or "OCU" go to Tracking_SimNode whole. Any other name goes to
        /// Tracking_SimEntity as the text after its last underscore, so "PART_12" passes "12".
        /// </summary>
        private void TrackingEntity(object sender, ButtonPressedEventArgs e)
        {
            // GetFocusedRow returns the focused row's cell values in column order, so index 0 is
            // the Name column.
            ArrayList ocu = NodeTreeList.GetFocusedRow() as ArrayList;

            if (NodeTreeList.FindNode(x => x.GetValue(0).ToString() == ocu[0].ToString()).ParentNode != null) return;

            if (ocu[0].ToString().Contains("AGV") || ocu[0].ToString().Contains("OCU"))
            {
                // Invoke runs the tracking call on the parent's UI thread and waits for it.
                _parent.Invoke(new Action(() => { _parent.Tracking_SimNode(ocu[0].ToString()); }));
            }
            else
            {
                _parent.Invoke(new Action(() =>
                {
                    _parent.Tracking_SimEntity(ocu[0].ToString().Split("_").Last());
                }));
            }

        }


        /// <summary>
        /// Appends the root rows for the view and hooks change events that only raise _needsUpdate.
        /// The refresh loop does the actual redraw.
        /// </summary>
        private void LoadTreeData()
        {

            if (_viewType == VIEWTYPE.OCU)
            {
                #region 1. OCU == TREE LIST
                // OCU view: one single-column row per OCU status. Its property changes and
                // VisualAGV changes both mark the tree dirty.
                foreach (var data in _parent.ocuDataSource)
                {
                    TreeListNode parentNode = NodeTreeList.AppendNode(new object[] { data.Name }, null);

                    //Item 바인딩 합류
                    data.PropertyChanged += Item_PropertyChanged;
                    //자식 AGV 합류
                    data.VisualAGV.CollectionChanged += (s, e) => ChildCollectionChanged(parentNode, e);
                }
                #endregion
            }
            else if (_viewType == VIEWTYPE.PART)
            {


                #region 2.Part == Tree List

                // The loop enumerates a copy because it removes stale items from PartDataSource.
                // Removing from the collection being enumerated would throw.
                foreach (PARTStatus item in new ObservableCollection<PARTStatus>(_parent.PartDataSource))
                {

                    // A status is kept only if some simulation entity has the same name. Otherwise
                    // it is dropped from the parent's collection and gets no row.
                    var f = ModelManager.Instance.SimEntities.Values.ToList().Find(x => x.Name == item.Name);

                    if ((object)f == null)
                    {
                        _parent.PartDataSource.Remove(item);
                        continue;
                    }


                    NodeTreeList.AppendNode(new object[] { item.Name, item.Ptype, "" }, null);

                    item.PropertyChanged += Item_PropertyChanged;
                }
                #endregion
            }
            else if (_viewType == VIEWTYPE.AGV)
            {
                #region 3.AGV == TREE LIST
                // AGV view: one row per AGV status with an empty Tracking cell, and a property
                // hook that marks the tree dirty.
                foreach (var data in _parent.AGVDataSource)
                {
                    NodeTreeList.AppendNode(new object[] { data.Name, data.VType, data.Bay, "" }, null);
                    data.PropertyChanged += Item_PropertyChanged;

                }
                #endregion
            }
            else
            {


            }
        }

        /// <summary>
        /// Collection changes only raise the flag; no rows are touched here.
        /// </summary>
        private void DataList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // 변경 감지 시 플래그 설정
            _needsUpdate = true;
        }

        private void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // 변경 감지 시 플래그 설정
            _needsUpdate = true;
        }

        private void Child_PropertyChanged(TreeListNode childNode, PropertyChangedEventArgs e)
        {
            var child = childNode.Tag as OCUStatus;
            if (child is OCUStatus)
            {
                childNode.SetValue("Name", (child as OCUStatus).Name);
            }
            // 자식 속성 변경 시 트리리스트 업데이트

        }


        /// <summary>
        ///           Treelist 밑에 List 를 붙임
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="children"></param>
        private void AddChildNodes(TreeListNode parentNode, ObservableCollection<OCUStatus> children)
        {
            foreach (var child in children)
            {
                NodeTreeList.AppendNode(new object[] { child.Name }, parentNode);
            }
        }


        private void ChildCollectionChanged(TreeListNode parentNode, NotifyCollectionChangedEventArgs e)
        {
            // 자식 컬렉션 변경 시 트리리스트 업데이트
            _needsUpdate = true;
        }

        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            // 변경 감지 시 UI 스레드에서 트리리스트 업데이트
            if (_needsUpdate)
            {
                this.Invoke(new Action(() =>
                {
                    UpdateTreeList();
                }));
                _needsUpdate = false;
            }
        }

        /// <summary>
        /// Runs every 300 ms until the form is disposed. Each pass refreshes the tree whether or
        /// not _needsUpdate is set, then clears the flag.
        /// </summary>
        private async void StartUpdatingAsync()
        {
            while (!this.IsDisposed)
            {
                UpdateTreeList();
                _needsUpdate = false;
                // Started from the constructor on the UI thread, so each resume after this await
                // normally returns to that thread. UpdateTreeList still checks InvokeRequired in
                // case it does not.
                await Task.Delay(300);
            }
        }

        /// <summary>
        /// Refreshes only what the view needs. In the recipe and OCU views it rewrites the open
        /// statistic rows in place. In the PART view it syncs rows to PartDataSource, and in the
        /// AGV view it adds missing rows.
        /// </summary>
        private void UpdateTreeList()
        {
            //Invoke 메서드를 통해 UI 스레드에서 작업을 수행
            if (this.InvokeRequired)
            {
                // Re-enters on the form's thread through Invoke. The return stops the calling
                // thread from also running the body.
                this.Invoke(new Action(UpdateTreeList));
                return;
            }
            if (_viewType == VIEWTYPE.PART_RECIPE)
            {
                // With no recipe row open there is nothing to refresh.
                if ((object)focusedRecipe == null) return;

                MES mes = FactoryManager.Instance.MES;

                // The same position lookup as Recipe_Detail_Click, so it depends on the same row
                // order.
                int ind = NodeTreeList.GetNodeIndex(focusedRecipe);

                RecipeData r = mes.RecipebyPartData[focusedRecipe.ParentNode.GetValue(0).ToString()][ind].Value;

                double avg = 1.0 / r.RouteList.Count;
                double utilizationpercent = SimEngine.Instance.TimeNow.ToSecond() * r.PassByRecipeCnt == 0 ? 0 : Math.Round(r.SumStayTime / (SimEngine.Instance.TimeNow.ToSecond() * r.PassByRecipeCnt) * 100, 2);

                // Each First finds a statistic row by the name Recipe_Detail_Click gave it. A
                // missing row throws.
                focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "PassByRecipeCnt").SetValue(1, r.PassByRecipeCnt);
                focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "PartCnt").SetValue(1, r.PartCnt);

                // The same per-TimeNow/3600 rate as at open time, stored here as a string.
                focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "AvgPassPartCnt").SetValue(1, SimEngine.Instance.TimeNow == 0 ? 0 : (Math.Round((float)r.PassByRecipeCnt / (SimEngine.Instance.TimeNow / 3600), 2)).ToString());

                focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "AvgPassPartTime").SetValue(1, (r.PassByRecipeCnt == 0 ? 0 : Math.Round(r.SumStayTime / r.PassByRecipeCnt, 2)).ToString());

                focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "MaxPartCnt").SetValue(1, r.MaxPartCnt);

                focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "MinPartCnt").SetValue(1, r.MinPartCnt);

                focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "AvgWaitPartTime").SetValue(1, (r.WaitPartCnt == 0 ? 0 : Math.Round((r.SumWaitPartTime / r.WaitPartCnt), 2)).ToString());

                focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "Utilization").SetValue(1, utilizationpercent.ToString() + "%");

            }
            else if (_viewType == VIEWTYPE.OCU && focusedRecipe != null)
            {

                var tx = ModelManager.Instance.SimNodesByName[focusedRecipe.GetValue(0).ToString()] as OCU;

                if (tx != null)
                {
                    //평균 Agv 카운트

                    var avgparttime = tx.DicSumStayTime[PART_TYPE.ALL] / SimEngine.Instance.TimeNow.ToSecond();

                    string avgagvcnt = Math.Round(avgparttime, 2).ToString();

                    int ocoEnterCnt = tx.EnteredEntities.FindAll(x => VEHICLE_STATE.GetStateName((x as Agv).State).ToString().Contains("MOVE")).Count;

                    // Both groups must exist under the open row. First throws if they were renamed
                    // or removed.
                    var focusedrecipeagv = focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "LstAGV");

                    var focusedrecipereserveagv = focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "ReserveAGV");

                    // Group children are rebuilt on every pass, so AGVs that joined or left the
                    // lists appear at once. The metric rows below are only rewritten.
                    focusedrecipeagv.Nodes.Clear();
                    focusedrecipereserveagv.Nodes.Clear();


                    foreach (Agv n in tx.LstAgv)
                    {
                        NodeTreeList.AppendNode(new object[2] { n.Name, VEHICLE_STATE.GetStateName(n.State) }, focusedrecipeagv);
                    }



                    foreach (Agv n in tx.LstReservedAgv)
                    {
                        NodeTreeList.AppendNode(new object[2] { n.Name, VEHICLE_STATE.GetStateName(n.State) }, focusedrecipereserveagv);
                    }

                    focusedrecipeagv.Expand();
                    focusedrecipereserveagv.Expand();



                    string u = Math.Round(tx.GetUtilization() * 100, 2) + "%";

                    // The metric rows are found by the names OCU_Detail_ButtonClick gave them, and
                    // their values are replaced with strings or numbers.
                    focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "AvgAgvCnt").SetValue(1, avgagvcnt);

                    focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "AvgAGVStayTime").SetValue(1, tx.DicOutCnt[PART_TYPE.ALL] == 0 ? 0 : Math.Round(tx.DicSumStayTime[PART_TYPE.ALL] / tx.DicOutCnt[PART_TYPE.ALL], 2).ToString());

                    focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "-AGVStaySumTime").SetValue(1, Math.Round(tx.DicSumStayTime[PART_TYPE.ALL], 2).ToString());

                    focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "-AGVStayCnt").SetValue(1, tx.DicOutCnt[PART_TYPE.ALL].ToString());

                    focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "MaxAgvCnt").SetValue(1, tx.MaxInCnt);

                    focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "MinAgvCnt").SetValue(1, tx.MinInCnt);

                    focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "AvgWaitAGVtime").SetValue(1, tx.DicWaitObjAllCnt[PART_TYPE.ALL] == 0 ? 0 : Math.Round(tx.DicSumWaitPartTime[PART_TYPE.ALL] / tx.DicWaitObjAllCnt[PART_TYPE.ALL], 2).ToString());

                    focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "-WaitAGVSumtime").SetValue(1, Math.Round(tx.DicSumWaitPartTime[PART_TYPE.ALL], 2).ToString());

                    focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "-WaitAGVCnt").SetValue(1, tx.DicWaitObjAllCnt[PART_TYPE.ALL].ToString());

                    focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "Utilization").SetValue(1, u.ToString());

                    focusedRecipe.Nodes.First(x => (x.GetValue(0)).ToString() == "AvailEntryCnt").SetValue(1, (tx.Capa - tx.LstAgv.Count).ToString());
                }


            }
            else if (_viewType == VIEWTYPE.PART)
            {
                #region. Part Tree List 갱신

                // PART view: appends rows for new statuses and deletes root rows whose name is
                // gone. For example, a tree holding A, B, C against a source holding B, C, D gets
                // D appended and A deleted.
                List<string> lstP = new List<string>();
                List<string> parts = new List<string>();

                // Enumerating a copy keeps this loop from failing if PartDataSource changes during
                // the pass.
                foreach (PARTStatus item in new ObservableCollection<PARTStatus>(_parent.PartDataSource))
                {

                    // FindNodeByFieldValue matches the Name column and returns null when no row
                    // has that value.
                    var focus = NodeTreeList.FindNodeByFieldValue("Name", item.Name);


                    if (focus == null)
                    {
                        NodeTreeList.AppendNode(new object[] { item.Name, item.Ptype, "" }, null);
                        // The handler is hooked only for newly added rows, so existing statuses
                        // are not subscribed again each pass.
                        item.PropertyChanged += Item_PropertyChanged;
                    }

                    parts.Add(item.Name);

                }


                // Only root rows are collected. Names are gathered first and deleted afterwards,
                // so the node collection is not changed while it is being iterated.
                foreach (TreeListNode n in NodeTreeList.Nodes)
                {
                    lstP.Add(n.GetValue(0).ToString());
                }

                // Except gives the root names absent from the source, each listed once.
                foreach (var ss in lstP.Except(parts).ToList())
                {
                    var focus = NodeTreeList.FindNodeByFieldValue("Name", ss.ToString());
                    NodeTreeList.DeleteNode(focus);
                }
                #endregion
            }
            else if (_viewType == VIEWTYPE.AGV)
            {
                #region. Agv Tree List 갱신
                // AGV view: only appends rows for statuses not yet in the tree; existing rows are
                // left as they are.
                foreach (AGVStatus item in _parent.AGVDataSource)
                {

                    var focus = NodeTreeList.FindNodeByFieldValue("Name", item.Name);

                    if (focus == null)
                    {
                        NodeTreeList.AppendNode(new object[] { item.Name, item.VType, item.Bay }, null);
                        item.PropertyChanged += Item_PropertyChanged;
                    }
                }
                #endregion
            }

        }


        private void LstAGV_Detail(object sender, ButtonPressedEventArgs e)
        {
            ArrayList ocu = NodeTreeList.GetFocusedRow() as ArrayList;
            if (ocu[1] == null) return;

            //1. OCU 하위 노드일 경우 return
            if (NodeTreeList.FocusedNode.ParentNode != null) return;

            var uiocu = _parent.ocuDataSource.First(x => x.Name == ocu[0].ToString());
            var findnode = NodeTreeList.FindNode(x => x.GetValue(0).ToString() == uiocu.Name);

            uiocu.writeType = WRITETYPE.OCCAGV;

            if ((object)focusedRecipe == findnode) focusedRecipe = null;

            uiocu.VisualAGV.Clear();
            findnode.Nodes.Clear();

            if ((findnode != null) && uiocu != null)
            {
                for (int i = 0; i < uiocu.LstAGV.Count; i++)
                {
                    uiocu.VisualAGV.Add(uiocu.LstAGV[i]);
                }

                AddChildNodes(findnode, uiocu.VisualAGV);
            }
            findnode.Expand();
        }

        private void LstReserveAGV_Detail(object sender, ButtonPressedEventArgs e)
        {
            ArrayList ocu = NodeTreeList.GetFocusedRow() as ArrayList;

            //2. OCU가 아닐 경우 리턴
            if (ocu[2] == null) return;
            //1. OCU 하위 노드일 경우 return
            if (NodeTreeList.FocusedNode.ParentNode != null) return;

            //3. 유저 API Data OCU Info를 가져오기

            var uiocu = _parent.ocuDataSource.First(x => x.Name == ocu[0].ToString());
            var findnode = NodeTreeList.FindNode(x => x.GetValue(0).ToString() == uiocu.Name);


            if ((object)focusedRecipe == findnode) focusedRecipe = null;
            uiocu.writeType = WRITETYPE.RESAGV;
            focusedRecipe = null;
            uiocu.VisualAGV.Clear();
            findnode.Nodes.Clear();

            if ((findnode != null) && uiocu != null)
            {
                for (int i = 0; i < uiocu.ReserveLstAGV.Count; i++)
                {
                    uiocu.VisualAGV.Add(uiocu.ReserveLstAGV[i]);
                }

                AddChildNodes(findnode, uiocu.VisualAGV);
            }
            findnode.Expand();
        }



        /// <summary>
        /// Builds a visible column with a centered header, the given cell alignment, display format
        /// and position. VisibleIndex sets the left-to-right order among the columns added.
        /// </summary>
        private TreeListColumn GetTreeListColumn(string caption, string fieldName, DevExpress.Data.UnboundColumnType unboundColumnType,
                                              int width, DevExpress.Utils.HorzAlignment horzAlignment, bool allowEdit,
                                              DevExpress.Utils.FormatType formatType, string formatString, int visibleIndex)
        {
            TreeListColumn col = new TreeListColumn()
            {
                Name = string.Empty,
                Caption = caption,
                FieldName = fieldName,
                Width = width,
                AppearanceHeader = { Options = { UseTextOptions = true }, TextOptions = { HAlignment = HorzAlignment.Center } }
            };

            col.AppearanceCell.Options.UseTextOptions = true;
            col.AppearanceCell.TextOptions.HAlignment = horzAlignment;

            col.Format.FormatType = formatType;
            col.Format.FormatString = formatString;
            col.VisibleIndex = visibleIndex;
            col.Visible = true;
            return col;
        }



        /// <summary>
        /// Releases the designer container when present. The base Form dispose then disposes child
        /// controls, including NodeTreeList.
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
        /// Creates the tree, docked to fill the 532 by 314 client area. BeginInit and EndInit
        /// bracket its setup, and SuspendLayout and ResumeLayout hold back layout until the tree is
        /// added.
        /// </summary>
        private void InitializeComponent()
        {
            this.NodeTreeList = new DevExpress.XtraTreeList.TreeList();
            ((System.ComponentModel.ISupportInitialize)(this.NodeTreeList)).BeginInit();
            this.SuspendLayout();
            // 
            // NodeTreeList
            // 
            this.NodeTreeList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NodeTreeList.Location = new System.Drawing.Point(0, 0);
            this.NodeTreeList.Name = "NodeTreeList";
            this.NodeTreeList.Size = new System.Drawing.Size(532, 314);
            this.NodeTreeList.TabIndex = 0;
            // 
            // DetailForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(532, 314);
            this.Controls.Add(this.NodeTreeList);
            this.Name = "DetailForm";
            this.Text = "DetailForm";
            this.TopMost = false;
            ((System.ComponentModel.ISupportInitialize)(this.NodeTreeList)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
