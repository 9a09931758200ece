/*
 * Defines the OCU node, which covers a set of rail points or stations held in POList, has a
 * capacity of at least 1 and is loaded from the XML database's OCU table. A nested DevExpress
 * collection editor attaches OCUs to a point or station by swapping the property grid for a
 * read-only grid of same-layer OCUs from the static Nodes pool. Adding the focused OCU registers
 * the edited node in its POList, disposing an item removes that link, and closing the form writes
 * the chosen IDs back as a comma-separated OCUList_ID. CheckInteGrity drops an OCU whose covered
 * nodes are all gone.
 */
using Jalvatia.Database;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using THREE;
using DevExpress.Utils;
using DevExpress.Utils.Extensions;
using DevExpress.XtraReports.Design;
using DevExpress.Utils.Design;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraGrid.Blending;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Repository;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Editors;
using DevExpress.XtraLayout;
using DevExpress.XtraVerticalGrid;
using Logger;
using System.Drawing.Design;
using ExcelDataReader;
using System.Linq.Expressions;
using Jalvatia.Model.Base;

namespace Jalvatia.Animation.User
{
    public class RefOCU : NodeReference
    {
        /// <summary>
        /// Collection editor for a node's OCU list; Instance is the node being edited, captured
        /// when the form is created, and GridControl replaces the property grid as the picker.
        /// </summary>
        public class CustomEditor : DevExpress.Utils.UI.CollectionEditor
        {
            private NodeReference Instance;
            private GridControl GridControl;
            private IServiceProvider service;
            public CustomEditor(Type type)
                : base(type)
            {
            }
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                return base.EditValue(context, provider, value);
            }

            /// <summary>
            /// Builds the standard form, then walks its layout: the first control must be a
            /// LayoutControl whose CollectionEditorContentControl holds another LayoutControl
            /// containing the property grid and buttons.
            /// </summary>
            protected override DevExpress.Utils.UI.CollectionEditorFormBase CreateCollectionForm(IServiceProvider serviceProvider)
            {
                var baseform = new DevExpress.Utils.UI.CollectionEditorFormBase(serviceProvider, this);
                baseform.FormClosing += FormBase_FormClosing;
                service = serviceProvider;

                DevExpress.XtraLayout.LayoutControl lc = (baseform.Controls[0]) as DevExpress.XtraLayout.LayoutControl;

                // Captured before the control walk because ChangeDataGridView filters OCUs by
                // Instance.Node_Layer.
                Instance = Context.Instance as NodeReference;

                for (int i = 0; i < lc.Controls.Count; i++)
                {
                    if (lc.Controls[i] is DevExpress.Utils.UI.CollectionEditorContentControl)
                    {
                        DevExpress.XtraLayout.LayoutControl lcChild = (lc.Controls[i] as DevExpress.Utils.UI.CollectionEditorContentControl)?.Controls[0] as DevExpress.XtraLayout.LayoutControl;

                        for (int j = 0; j < lcChild.Controls.Count; j++)
                        {
                            // The property grid is hidden and a name grid built in its place,
                            // which GetObjectsFromInstance later reads.
                            if (lcChild.Controls[j] is PropertyGridUserControl)
                            {
                                var gridControl = lcChild.Controls[j] as PropertyGridUserControl;
                                ChangeDataGridView(gridControl);
                                gridControl.Visible = false;
                                gridControl.PropertyGridControl.Visible = false;

                            }
                            else if (lcChild.Controls[j] is SimpleButton)
                            {
                                var btn = lcChild.Controls[j] as SimpleButton;
                                // Buttons are recognised by their caption text.
                                if (btn.Text.Contains("Add"))
                                {
                                    btn.Click += AddBtn_Click;
                                }
                                else if (btn.Text.Contains("Remove"))
                                {
                                    btn.Click += RemoveBtn_Click;
                                }
                            }
                            else if (lcChild.Controls[j] is DevExpress.XtraTreeList.Native.XtraTreeView)
                            {
                                var treeView = lcChild.Controls[j];
                            }
                        }
                    }
                }
                return baseform;
            }

            /// <summary>
            /// Rebuilds the edited node's OCUList_ID from the final Items: OCUs with IDs 3 and 7
            /// give "3,7", and an empty list gives an empty string. Only RefAgvRailPoint and
            /// RefAgvRailLineStation owners are written.
            /// </summary>
            private void FormBase_FormClosing(object sender, FormClosingEventArgs e)
            {
                if (Instance is RefAgvRailPoint)
                {
                    var point = Instance as RefAgvRailPoint;
                    point.OCUList_ID = string.Empty;
                    foreach (var item in Items)
                    {
                        RefOCU ocu = item as RefOCU;
                        if (string.IsNullOrEmpty(point.OCUList_ID))
                        {
                            point.OCUList_ID += ocu.ID;
                        }
                        else
                        {
                            point.OCUList_ID += "," + ocu.ID;
                        }
                    }
                }
                if (Instance is RefAgvRailLineStation)
                {
                    var station = Instance as RefAgvRailLineStation;
                    station.OCUList_ID = string.Empty;
                    foreach (var item in Items)
                    {
                        RefOCU ocu = item as RefOCU;
                        if (string.IsNullOrEmpty(station.OCUList_ID))
                        {
                            station.OCUList_ID += ocu.ID;
                        }
                        else
                        {
                            station.OCUList_ID += "," + ocu.ID;
                        }
                    }
                }
            }

            private void ChangeDataGridView(PropertyGridUserControl control)
            {
                // Builds one read-only Name column with a row per OCU in Nodes on the same
                // Node_Layer as Instance; names are the only link back to the OCU objects.
                GridControl = new GridControl();
                DataTable dt = new DataTable();
                dt.Columns.Add("Name");
                GridControl.Parent = control.PropertyGridControl.Parent;
                GridControl.Dock = DockStyle.Fill;
                foreach (NodeReference item in RefOCU.Nodes.FindAll(x => x.Node_Layer == Instance.Node_Layer))
                {
                    dt.Rows.Add(item.Name);
                }
                dt.Columns["Name"].ReadOnly = true;
                // 데이터 바인딩
                GridControl.BindingContext = new BindingContext();
                GridControl.DataSource = dt;

                // 그리드 보기 생성
                GridView gridView = new GridView(GridControl);
                GridControl.MainView = gridView;
                gridView.GridControl = GridControl;

                // With editing and the column, footer and group menus turned off, the grid acts as
                // a pick list only.
                gridView.OptionsBehavior.Editable = false;

                gridView.OptionsMenu.EnableColumnMenu = false;
                gridView.OptionsMenu.EnableFooterMenu = false;
                gridView.OptionsMenu.EnableGroupPanelMenu = false;
                gridView.OptionsMenu.ShowGroupSortSummaryItems = false;

                gridView.OptionsView.ShowGroupPanel = false;
                GridControl.RefreshDataSource();
                //열 이름 속성 판독
                gridView.PopulateColumns();
            }

            private void RemoveBtn_Click(object? sender, EventArgs e)
            {

            }

            /// <summary>
            /// Ignores instance and adds the OCU named in the focused grid row instead. Returns
            /// null, adding nothing, when no row is focused, no OCU in Nodes has that name, or the
            /// OCU is already in Items; on duplicate names the first match wins.
            /// </summary>
            protected override IList GetObjectsFromInstance(object instance)
            {
                GridView gridView = GridControl.FocusedView as GridView;
                object curRow = gridView.GetFocusedRowCellValue(gridView.Columns["Name"]);
                if (curRow == null)
                {
                    return null;
                }

                RefOCU ocu = RefOCU.Nodes.Find(x => x.Name == curRow.ToString()) as RefOCU;
                if (ocu == null || (Items as List<RefOCU>).Contains(ocu))
                {
                    return null;
                }
                // Links the edited node into the OCU's POList before the OCU is handed to the
                // base; DisposeInstance undoes this.
                ocu.AddPOList(Instance);

                return base.GetObjectsFromInstance(ocu);
            }

            private void AddBtn_Click(object sender, EventArgs e)
            {

            }

            /// <summary>
            /// Returns null, so no new OCU is constructed here.
            /// </summary>
            protected override object CreateInstance(Type itemType)
            {
                return null;
            }

            protected override object SetItems(object editValue, object[] value)
            {
                return base.SetItems(editValue, value);
            }

            /// <summary>
            /// Lists OCUs by Name in the editor and other items by ToString.
            /// </summary>
            protected override string GetItemName(object item, int index)
            {
                if (item is RefOCU)
                {
                    return (item as RefOCU).Name.ToString();
                }
                else
                {
                    return item.ToString();
                }
            }

            protected override bool CanRemoveInstance(object item, int count)
            {
                return base.CanRemoveInstance(item, count);
            }

            /// <summary>
            /// Removing an OCU from the list also removes the edited node from that OCU's POList,
            /// keeping both sides in step; the base disposal is not called.
            /// </summary>
            protected override void DisposeInstance(object instance)
            {
                if (instance is RefOCU)
                {
                    (instance as RefOCU).POList.Remove(Instance);
                }
            }
        }

        public static int LoadLevel = 1;
        public static int NodeDistance = 2000;
        /// <summary>
        /// Shared pool of OCU nodes that the editor searches by name and layer.
        /// </summary>
        public static List<NodeReference> Nodes = new List<NodeReference>();


        /// <summary>
        /// Nodes this OCU covers; RefLine.Delete removes orphaned rail points from it, and
        /// CheckInteGrity removes the OCU once none of them remain registered.
        /// </summary>
        [StorableAttrubute(false)]
        public List<NodeReference> POList
        {
            get
            {
                return _poList;
            }
        }
        private List<NodeReference> _poList = new List<NodeReference>();

        private uint _capa = 1;
        [Category("1. Node Info")]
        [Description("Capa")]
        public uint Capa { get => this._capa; set
            {
                if (value == 0)
                {
                    this._capa = 1;
                    return;
                }
                this._capa = value;
            }
        }

        public RefOCU(string blockName)
            : base(blockName)
        {
            ParentID = -1;
        }

        /// <summary>
        /// Builds OCUs from the OCU table into NodeReferenceByID, offsetting IDs by IndexFactor
        /// when it is non-zero (ID 5 with factor 1000 becomes 1005). A row whose values fail to
        /// convert, or whose ID is already registered, is printed and skipped.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable table = XmlDB.Instance.GetDataTablebyNodeName("OCU");
            foreach (DataRow row in table.Rows)
            {
                try
                {
                    string name = row["_name"].ToString();
                    uint id = Convert.ToUInt32(row["_id"]);
                    // The _capa column is optional and defaults to 1; when it exists, an empty
                    // cell fails Convert.ToUInt32 and skips the row, and a 0 becomes 1 through the
                    // Capa setter.
                    uint capa = table.Columns.Contains("_capa") ? Convert.ToUInt32(row["_capa"]) : 1;
                    uint Node_Layer = TryGetUInt(row, "Node_Layer", 1);
                    if (IndexFactor != 0)
                    {
                        id += IndexFactor;
                    }

                    NodeReference node = new RefOCU("OCU");
                    RefOCU model = node as RefOCU;

                    node.SetID(id);
                    node.SetName(name);
                    node.Node_Layer = Node_Layer;
                    model.Capa = capa;
                    NodeReferenceByID.Add(node.ID, node);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        public void AddPOList(NodeReference node)
        {
            _poList.Add(node);
        }

        /// <summary>
        /// Counts the POList entries still present in nodeReferenceByID; if none remain, including
        /// when POList is empty, the OCU removes its own ID from the registry.
        /// </summary>
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            uint valid = 0;
            foreach (var node in POList)
            {
                if (nodeReferenceByID.ContainsKey(node.ID))
                {
                    valid++;
                }
            }
            if (valid == 0)
            {
                nodeReferenceByID.Remove(ID);
            }
        }
    }
}
