/*
 * A model editor window that keeps every edited node in NodeReferenceByID, mirrors the nodes as a
 * flat list of tree items rebuilt into a TreeView, and shows the current selection in a property
 * grid. Menu items and shortcut keys go through RunFunction, which turns most edits into commands
 * run by CommandHistory. Drawing tools, reloading saved nodes and property edits all use NewShape,
 * which builds a Shape subclass found by its class name through reflection. OpenModel replaces the
 * current nodes with those from an XML file and replays each shape type's Load; SaveModel writes
 * the same nodes to that XML file and to a SQLite file beside it. The constructor creates and
 * selects Floor1, so at least one floor exists before any node is added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraVerticalGrid;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Database;
using Jalvatia.Designer.DataClass;
using Jalvatia.Designer.DataClass.Command;
using Jalvatia.Designer.UI;
using Jalvatia.Model.Base;
using THREE;

namespace Jalvatia.Designer
{
    /// <summary>
    /// 모델 편집기 창: 3D 뷰(DESIGNER), 노드 트리, 속성창, 편집 명령(functionList)과 설정 창들
    /// </summary>
    public partial class ModelDesigner : XtraForm
    {
        /// <summary>
        /// The 3D viewport. Its GL control, active shape (sm.Object), selection group
        /// (_selectGroup) and parent-to-children map (_GroupByChildID) are read and changed
        /// throughout this class.
        /// </summary>
        public ViewPort DESIGNER;
        /// <summary>
        /// The main node store, keyed by node ID. Nearly every method looks nodes up here, and
        /// AddNodeReference ignores an ID that is already present.
        /// </summary>
        public Dictionary<uint, NodeReference> NodeReferenceByID = new Dictionary<uint, NodeReference>();
        /// <summary>
        /// Two indexes over the same InsertTreeItem objects: by node (sim) ID and by tree item ID.
        /// RefrashDataInsertedTreeView clears and rebuilds both from insertedNodeDataSource, so
        /// that list is what they must agree with.
        /// </summary>
        public Dictionary<uint, InsertTreeItem> treeSourceBysimId = new Dictionary<uint, InsertTreeItem>();
        public Dictionary<int, InsertTreeItem> treeSourceByTreeId = new Dictionary<int, InsertTreeItem>();
        public ObservableCollection<InsertTreeItem> insertedNodeDataSource = new ObservableCollection<InsertTreeItem>();
        /// <summary>
        /// Keyed by the floor's tree item ID, not by floor number, so lookups by floor number scan
        /// the values.
        /// </summary>
        public Dictionary<int, FloorPlan> dicFloorTreeItem = new Dictionary<int, FloorPlan>();
        /// <summary>
        /// SelectedFloor holds a floor number, starting at 1. SelectFloorID holds that floor's tree
        /// item ID, and ChangeFloorKey sets both together.
        /// </summary>
        public uint SelectedFloor = 1;
        public int SelectFloorID;
        public List<NodeReference> SelectedNodeReferences = new List<NodeReference>();

        public Dictionary<string, PartDetailInfo> _dicPartDetail = new Dictionary<string, PartDetailInfo>();
        public Dictionary<string, BindingList<PartProcRow>> _dicPartStep = new Dictionary<string, BindingList<PartProcRow>>();
        public Dictionary<string, BindingList<PartPlanRow>> _dicPartPlan = new Dictionary<string, BindingList<PartPlanRow>>();
        public Dictionary<uint, HashSet<string>> _dicEqpStep = new Dictionary<uint, HashSet<string>>();
        public List<string> _dicStep = new List<string>();
        public List<PartData> LstPartData => ModelManager.Instance.LstPartData;

        public Dictionary<string, BayInformation> BayToMaxAgvCount = new Dictionary<string, BayInformation>();
        public Dictionary<string, BayInformation> BayToMaxOhtCount = new Dictionary<string, BayInformation>();
        public Dictionary<string, BayInformation> BayToMaxDualArmAgvCount = new Dictionary<string, BayInformation>();
        public Dictionary<string, BayInformation> BayToMaxPersonCount = new Dictionary<string, BayInformation>();
        public Dictionary<string, VehicleTypeSpec> AGV_TypeList => ModelManager.Instance.AGV_TypeList;
        public Dictionary<string, VehicleTypeSpec> DualArmAgv_TypeList => ModelManager.Instance.DualArmAgv_TypeList;
        public Dictionary<string, VehicleTypeSpec> Oht_TypeList => ModelManager.Instance.Oht_TypeList;
        public Dictionary<string, VehicleTypeSpec> Person_TypeList => ModelManager.Instance.Person_TypeList;
        public Dictionary<string, VehicleTypeSpec> Shuttle_TypeList => ModelManager.Instance.Shuttle_TypeList;
        public Dictionary<string, VehicleTypeSpec> Crane_TypeList => ModelManager.Instance.Crane_TypeList;
        public Dictionary<uint, Olp> OlpList = new Dictionary<uint, Olp>();

        public PropertyGridControl propertyGridControlNodeReference = new PropertyGridControl { Dock = DockStyle.Right };
        public GridView ZCUGridView;
        public bool IsZCURowDeleting;

        private GridControl _zcuGrid = new GridControl { Dock = DockStyle.Bottom, Height = 120 };
        private TreeView _treeView = new TreeView { Dock = DockStyle.Left };
        /// <summary>
        /// The IDs captured by the last Copy. Paste reuses them unchanged, so each Paste copies the
        /// same source nodes again.
        /// </summary>
        private List<uint> _copyIDs = new List<uint>();
        public string ModelPath;

        public ModelDesigner()
        {
            Text = "Jalvatia Designer";
            Width = 1280;
            Height = 800;
            KeyPreview = true;
            DESIGNER = new ViewPort(this);
            ZCUGridView = new GridView(_zcuGrid);
            _zcuGrid.MainView = ZCUGridView;

            // The fill panel is added before the tree, the property grid and the menu. WinForms
            // docks the last-added controls first, so those take their edges and the 3D view and
            // ZCU grid fill what is left.
            var center = new Panel { Dock = DockStyle.Fill };
            center.Controls.Add(DESIGNER.glControl);
            center.Controls.Add(_zcuGrid);
            _treeView.Width = 220;
            propertyGridControlNodeReference.Width = 300;
            Controls.Add(center);
            Controls.Add(_treeView);
            Controls.Add(propertyGridControlNodeReference);
            Controls.Add(CreateMenu());

            // Only tree nodes whose Tag is a uint node ID change the selection. Floor items carry
            // no tag, so selecting one does nothing.
            _treeView.AfterSelect += (s, e) => { if (e.Node?.Tag is uint id) UpdateSelect(new List<uint> { id }); };
            propertyGridControlNodeReference.PropertyValueChanged += (s, e) => ParameterChanged(e.ChangedItem.PropertyDescriptor?.Name, e.OldValue);
            // Mouse input goes only to the active shape, through the shape manager. While no shape
            // is active these events are ignored.
            DESIGNER.glControl.MouseDown += (s, e) => DESIGNER.sm.Object?.MouseDown(this, e, DESIGNER._vector, DESIGNER.sm);
            DESIGNER.glControl.MouseMove += (s, e) => DESIGNER.sm.Object?.MouseMove(this, e, DESIGNER._vector, DESIGNER.sm);
            DESIGNER.glControl.MouseUp += (s, e) => DESIGNER.sm.Object?.MouseUp(this, e, DESIGNER._vector, DESIGNER.sm);
            DESIGNER.glControl.PreviewKeyDown += (s, e) =>
            {
                // The active shape sees the key first, including Escape. Only then does Escape
                // drop the shape, cancel the selection helper and return to Select mode.
                if (DESIGNER.sm.Object != null)
                    DESIGNER.sm.Object.KeyDown(this, e, DESIGNER.sm);
                if (e.KeyCode == Keys.Escape)
                {
                    DESIGNER.sm.Object = null;
                    DESIGNER.selectionHelper.Cancel();
                    DESIGNER.editorType = EditorType.Select;
                }
            };
            // The floor list is reached through the type, so it is shared. It is cleared before
            // Floor1 is added so that it holds only this window's floors. Clearing the history
            // after that makes Undo start from nothing.
            FormFloorSelect.LstFloorPlan.Clear();
            AddFloor(1, "Floor1");
            CommandHistory.Commands.Clear();
        }

        /// <summary>
        /// 편집 명령(functionList)과 그리기, 설정 창 메뉴
        /// </summary>
        private MenuStrip CreateMenu()
        {
            var menu = new MenuStrip { Dock = DockStyle.Top };
            var file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Open", null, (s, e) => { using var d = new OpenFileDialog { Filter = "Jalvatia layout|*.xml" }; if (d.ShowDialog() == DialogResult.OK) OpenModel(d.FileName); });
            file.DropDownItems.Add(new ToolStripMenuItem("Save", null, (s, e) => RunFunction(functionList.Save)) { ShortcutKeys = Keys.Control | Keys.S });
            menu.Items.Add(file);

            var edit = new ToolStripMenuItem("Edit");
            // Each of these functions gets an Edit menu item. Only Undo, Copy, Paste, Delete and
            // SelectAll get shortcut keys; all others get Keys.None.
            foreach (functionList f in new[] { functionList.Undo, functionList.Copy, functionList.Paste, functionList.Delete, functionList.SelectAll,
                functionList.MoveLeft, functionList.MoveRight, functionList.MoveUp, functionList.MoveDown, functionList.Inversion, functionList.Merge, functionList.ClearSelection })
            {
                var item = new ToolStripMenuItem(f.ToString(), null, (s, e) => RunFunction(f));
                item.ShortcutKeys = f == functionList.Undo ? Keys.Control | Keys.Z : f == functionList.Copy ? Keys.Control | Keys.C : f == functionList.Paste ? Keys.Control | Keys.V
                    : f == functionList.Delete ? Keys.Delete : f == functionList.SelectAll ? Keys.Control | Keys.A : Keys.None;
                edit.DropDownItems.Add(item);
            }
            menu.Items.Add(edit);

            var draw = new ToolStripMenuItem("Draw");
            // Draw tools are the leaf subclasses of Shape in that assembly, meaning no other Shape
            // derives from them. SourcePinSample is left out, and the rest are sorted by class
            // name.
            var shapes = typeof(Shape).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Shape))).ToList();
            foreach (var t in shapes.Where(t => !shapes.Any(x => x.BaseType == t) && t != typeof(SourcePinSample)).OrderBy(t => t.Name)) // 도구들 (Lines 같은 바탕 클래스는 빼고)
                draw.DropDownItems.Add(t.Name, null, (s, e) => CreateShape(t.Name));
            string[] pins = { "Source", "Sink", "Marker", "TeleportStation" }; // SourcePinSample.Type 1 ~ 4
            for (int i = 0; i < pins.Length; i++)
            {
                // The loop index is copied into a local so that each menu item keeps its own pin
                // type. If every closure used i, all four items would pass 4 + 1 = 5.
                int type = i + 1;
                draw.DropDownItems.Add(pins[i], null, (s, e) => CreateShape(nameof(SourcePinSample), type));
            }
            menu.Items.Add(draw);

            AddSettingMenu(menu);
            return menu;
        }

        /// <summary>
        /// 설정 창 메뉴 (설정 창들이 있는 조각에서)
        /// </summary>
        partial void AddSettingMenu(MenuStrip menu);

        public void RunFunction(functionList function)
        {
            // A copy of the selection taken up front, so later changes to the viewport's list do
            // not alter what a command or Copy receives.
            var selected = DESIGNER._selectGroup.ToList();
            switch (function)
            {
                case functionList.Undo:
                    CommandHistory.Undo();
                    break;
                case functionList.Copy:
                    _copyIDs = selected;
                    DESIGNER.selectionHelper.Copy();
                    break;
                case functionList.Paste:
                    // Pasted copies are offset by one unit in X and in Y. An empty copy list
                    // creates no command.
                    AddPasteCommand(_copyIDs, new Vector3(1, 1, 0));
                    break;
                case functionList.Delete:
                    if (selected.Count > 0)
                        CommandHistory.Execute(new RemoveObjectCommand(selected, this));
                    break;
                case functionList.SelectAll:
                    // Selects only the nodes whose Node_Layer is the selected floor number.
                    DESIGNER.AddViewportSelect(NodeReferenceByID.Values.Where(x => x.Node_Layer == SelectedFloor).Select(x => x.ID).ToList(), true);
                    break;
                case functionList.ClearSelection:
                    DESIGNER.selectionHelper.ClearSelection();
                    UpdateSelect(new List<uint>());
                    break;
                case functionList.MoveLeft:
                case functionList.MoveRight:
                case functionList.MoveUp:
                case functionList.MoveDown:
                    // Each arrow moves the selection 10 units along one axis. For example,
                    // MoveLeft gives (-10, 0, 0) and MoveUp gives (0, 10, 0).
                    float dx = function == functionList.MoveLeft ? -10 : function == functionList.MoveRight ? 10 : 0;
                    float dy = function == functionList.MoveDown ? -10 : function == functionList.MoveUp ? 10 : 0;
                    AddPositionsCommand(new Vector3(dx, dy, 0));
                    break;
                case functionList.Inversion:
                    CommandHistory.Execute(new ReverseObjectCommand(selected, this));
                    break;
                case functionList.Merge:
                    // Merging runs only when exactly two of the selected IDs are lines. The
                    // meeting point from Crossing is divided by 100, the same scale that AddFloor
                    // and AddHighlight apply to positions.
                    var lines = selected.Where(NodeReferenceByID.ContainsKey).Select(x => NodeReferenceByID[x]).OfType<RefLine>().ToList();
                    if (lines.Count == 2)
                        CommandHistory.Execute(new MargeObjectCommand(new List<(RefLine, RefLine, Vector3)> { (lines[0], lines[1], Crossing(lines[0], lines[1]) / 100f) }, this));
                    break;
                case functionList.Save:
                    // The first save with no path asks for one, and cancelling returns without
                    // saving. After that, every save reuses ModelPath.
                    if (ModelPath == null)
                    {
                        using var d = new SaveFileDialog { Filter = "Jalvatia layout|*.xml" };
                        if (d.ShowDialog() != DialogResult.OK) return;
                        ModelPath = d.FileName;
                    }
                    if (!SaveModel(ModelPath))
                        XtraMessageBox.Show("The model could not be saved.", "Save");
                    break;
            }
        }

        /// <summary>
        /// 두 선이 만나는 점(cm). 평행하면 두 선 중점의 가운데
        /// </summary>
        private Vector3 Crossing(RefLine l1, RefLine l2)
        {
            // Uses only X and Y. den is the 2D cross product of the two directions; when it is
            // near zero the lines are treated as parallel.
            var a = NodeReferenceByID[l1.FromPointID].Position; var b = NodeReferenceByID[l1.ToPointID].Position;
            var c = NodeReferenceByID[l2.FromPointID].Position; var d = NodeReferenceByID[l2.ToPointID].Position;
            float den = (b.X - a.X) * (d.Y - c.Y) - (b.Y - a.Y) * (d.X - c.X);
            if (Math.Abs(den) < 1e-6f)
                return (a + b + c + d) / 4f;
            // t places the crossing on l1's infinite line, so it can be below 0 or above 1.
            // Example: l1 from (0,0) to (10,0) and l2 from (5,-5) to (5,5) give den = 100 and t =
            // 50 / 100 = 0.5, which is the point (5,0).
            float t = ((c.X - a.X) * (d.Y - c.Y) - (c.Y - a.Y) * (d.X - c.X)) / den;
            return a + (b - a) * t;
        }

        /// <summary>
        /// className 도형으로 그리기 시작
        /// </summary>
        public Shape CreateShape(string className, int pinType = 0)
        {
            // Returns null when no Shape subclass has that name. pinType is applied only to
            // SourcePinSample. The shape is made active before Create runs, so it receives the
            // later mouse and key events.
            var shape = NewShape(className);
            if (shape == null)
                return null;
            if (shape is SourcePinSample pin)
                pin.Type = pinType;
            DESIGNER.sm.Object = shape;
            DESIGNER.editorType = EditorType.Select;
            shape.Create(this);
            return shape;
        }

        private Shape NewShape(string className)
        {
            // Matches on the simple class name. A (ModelDesigner, ShapeManager) constructor is
            // preferred, then a (ShapeManager) one; if neither exists, the result is null.
            var type = typeof(Shape).Assembly.GetTypes().FirstOrDefault(t => t.Name == className && t.IsSubclassOf(typeof(Shape)));
            if (type == null)
                return null;
            var ctor = type.GetConstructor(new[] { typeof(ModelDesigner), typeof(ShapeManager) });
            if (ctor != null)
                return (Shape)ctor.Invoke(new object[] { this, DESIGNER.sm });
            return (Shape)type.GetConstructor(new[] { typeof(ShapeManager) })?.Invoke(new object[] { DESIGNER.sm });
        }

        #region Command
        public void AdddObjectCommand(List<NodeReference> nodes)
        {
            CommandHistory.Execute(new AdddObjectsCommand(nodes, this));
        }

        public void AddPasteCommand(List<uint> ids, Vector3 diffPos)
        {
            if (ids.Count > 0)
                CommandHistory.Execute(new PasteObjectCommand(ids.ToList(), diffPos, this));
        }

        public void AddPositionsCommand(Vector3 diffPos)
        {
            // 선(RefLine.Move)은 스스로 움직이지 않으므로 선 대신 그 두 점을 옮긴다
            var ids = DESIGNER._selectGroup.SelectMany(id => NodeReferenceByID.TryGetValue(id, out var node) && node is RefLine line ? new[] { line.FromPointID, line.ToPointID } : new[] { id }).Distinct().ToList();
            if (ids.Count > 0)
                CommandHistory.Execute(new SetPositionsCommand(ids, diffPos, this));
        }

        /// <summary>
        /// 선(lineID)을 점(pointID)에서 둘로 나눈다: 기존 선은 점까지, 새 선은 점에서 끝점까지
        /// </summary>
        public void AddSplitCommand(uint pointID, uint lineID)
        {
            // Does nothing unless lineID is a RefLine and pointID is a RefPoint. Splitting line
            // A→B at P makes the old line A→P and a new line P→B.
            if (!NodeReferenceByID.TryGetValue(lineID, out var node) || node is not RefLine line || !(NodeReferenceByID.TryGetValue(pointID, out var p) && p is RefPoint point))
                return;
            // The new line takes its parent, layer and two-way flag from the old line. The nodes
            // are changed directly here, without a command in CommandHistory.
            var endPoint = NodeReferenceByID[line.ToPointID] as RefPoint;
            var newLine = line.GetLine();
            newLine.ParentID = line.ParentID;
            newLine.Node_Layer = line.Node_Layer;
            newLine.IsTwoWay = line.IsTwoWay;
            newLine.FromPointID = point.ID;
            newLine.ToPointID = endPoint.ID;
            // In this rewiring, FromLine lists the lines that end at a point and ToLine lists the
            // lines that start there. So B swaps the old line for the new one, and P gains the old
            // line as ending and the new line as starting.
            endPoint.FromLine.Remove(line);
            endPoint.FromLine.Add(newLine);
            line.ToPointID = point.ID;
            point.FromLine.Add(line);
            point.ToLine.Add(newLine);
            // Both lengths are recomputed from the point positions.
            line.Distance = NodeReferenceByID[line.FromPointID].Position.DistanceTo(point.Position);
            newLine.Distance = point.Position.DistanceTo(endPoint.Position);
            DESIGNER.sm.AddMargeLineMesh(this, point, line, newLine);
            // The new line joins the old line's group only if that group node exists and does not
            // already hold it.
            if (line.ParentID != -1 && NodeReferenceByID.TryGetValue((uint)line.ParentID, out var parent) && !parent.CoupledModels.Contains(newLine))
                parent.CoupledModels.Add(newLine);
        }
        #endregion

        /// <summary>
        /// 노드를 편집기에 넣는다 (노드 목록, 그룹, 트리)
        /// </summary>
        public void AddNodeReference(NodeReference node)
        {
            // A repeated ID is ignored, so it gets no second tree item. A child's ID is listed
            // under its parent, and the list is created with the first child.
            if (NodeReferenceByID.ContainsKey(node.ID))
                return;
            NodeReferenceByID.Add(node.ID, node);
            if (node.ParentID != -1)
            {
                if (!DESIGNER._GroupByChildID.ContainsKey((uint)node.ParentID))
                    DESIGNER._GroupByChildID.Add((uint)node.ParentID, new List<uint>());
                DESIGNER._GroupByChildID[(uint)node.ParentID].Add(node.ID);
            }
            AddTreeItem(node);
        }

        private void AddTreeItem(NodeReference node)
        {
            // The tree item goes under its floor, matched by Node_Layer; if no floor matches, the
            // first floor is used.
            var floor = dicFloorTreeItem.FirstOrDefault(x => x.Value.FloorNum == node.Node_Layer);
            if (floor.Value == null)
                floor = dicFloorTreeItem.First();
            // A node goes under its parent's tree item only if that parent already has one;
            // otherwise it goes under the floor. For this reason, callers add parents before
            // children.
            int parentTreeID = node.ParentID != -1 && treeSourceBysimId.TryGetValue((uint)node.ParentID, out var p) ? p.ID : floor.Key;
            var item = new InsertTreeItem(node.Name, parentTreeID, node.GetType().Name.Replace("Ref", ""), floor.Value.FloorHeight, 1, node.ID, this);
            treeSourceBysimId[node.ID] = item;
            treeSourceByTreeId[item.ID] = item;
            insertedNodeDataSource.Add(item);
        }

        /// <summary>
        /// Drops the node from the map, the view labels and the selection. Tree items and group
        /// lists are left to the caller, as LinesGroupCombine does.
        /// </summary>
        public void RemoveObjReference(NodeReference node)
        {
            NodeReferenceByID.Remove(node.ID);
            DESIGNER.TempVisibleID(node.ID, false);
            DESIGNER.DicNameLabel.Remove(node.ID);
            DESIGNER.DicPointNameLabel.Remove(node.ID);
            SelectedNodeReferences.Remove(node);
            DESIGNER._selectGroup.Remove(node.ID);
        }

        /// <summary>
        /// 그룹 두 개를 하나(parentID1)로 합친다.
        /// </summary>
        public void LinesGroupCombine(int parentID1, int parentID2)
        {
            // Does nothing if the two IDs are equal or either group is missing. All of group2's
            // children move to group1 in the model, the group map and the tree.
            if (parentID1 == parentID2 || !NodeReferenceByID.TryGetValue((uint)parentID1, out var group1) || !NodeReferenceByID.TryGetValue((uint)parentID2, out var group2))
                return;
            foreach (var child in group2.CoupledModels.ToList())
            {
                child.ParentID = parentID1;
                group1.CoupledModels.Add(child);
                DESIGNER._GroupByChildID[(uint)parentID1].Add(child.ID);
                if (treeSourceBysimId.TryGetValue(child.ID, out var item) && treeSourceBysimId.TryGetValue(group1.ID, out var pItem))
                    item.SetParentID(pItem.ID, this);
            }
            // Once emptied, group2 loses its group entry, its tree item and its node. Then the
            // tree is rebuilt, because SetParentID changed the parents of the moved items.
            group2.CoupledModels.Clear();
            DESIGNER._GroupByChildID.Remove((uint)parentID2);
            if (treeSourceBysimId.TryGetValue(group2.ID, out var groupItem))
                insertedNodeDataSource.Remove(groupItem);
            RemoveObjReference(group2);
            RefrashDataInsertedTreeView();
        }

        /// <summary>
        /// 분기기에서 나가는 링크가 둘이면 첫째를 정상, 둘째를 오류 경로로 둔다.
        /// </summary>
        public void LinksRoute(RefLink link, NodeReference from)
        {
            // Acts only on a diverter with exactly two outgoing links, in ToLinked order: the
            // first becomes the good route and the second the error route.
            var diverter = from as RefDiverter;
            if (diverter == null || diverter.ToLinked.Count != 2)
                return;
            diverter.GoodListSet(new List<uint> { diverter.ToLinked[0].ID });
            diverter.ErrorListSet(new List<uint> { diverter.ToLinked[1].ID });
        }

        public void DiverterRemoveProcess(List<uint> ids)
        {
            // Each removed ID is passed as its decimal string to every diverter's RemoveMatchName.
            foreach (var diverter in NodeReferenceByID.Values.OfType<RefDiverter>())
                ids.ForEach(id => diverter.RemoveMatchName(id.ToString()));
        }

        #region Tree, property grid
        /// <summary>
        /// 트리 목록(insertedNodeDataSource)으로 ID 맵과 트리 화면을 다시 만든다.
        /// </summary>
        public void RefrashDataInsertedTreeView()
        {
            treeSourceByTreeId.Clear();
            treeSourceBysimId.Clear();
            foreach (var item in insertedNodeDataSource)
            {
                treeSourceByTreeId[item.ID] = item;
                // Items with SimID 0, such as floors, go only into the tree-ID map.
                if (item.SimID != 0)
                    treeSourceBysimId[item.SimID] = item;
            }
            _treeView.BeginUpdate();
            _treeView.Nodes.Clear();
            var nodes = new Dictionary<int, TreeNode>();
            // There are two passes so that list order does not matter. First every item gets a
            // TreeNode; then each is attached under its parent's node, or at the root when the
            // parent ID is not in the list, like a floor's -1.
            foreach (var item in insertedNodeDataSource)
                nodes[item.ID] = new TreeNode(item.Name) { Tag = item.SimID != 0 ? (object)item.SimID : null };
            foreach (var item in insertedNodeDataSource)
            {
                if (nodes.TryGetValue(item.ParentID, out var parent))
                    parent.Nodes.Add(nodes[item.ID]);
                else
                    _treeView.Nodes.Add(nodes[item.ID]);
            }
            // BeginUpdate and EndUpdate keep the control from redrawing on every node added.
            // Visibility in the 3D view is then synced to the rebuilt tree.
            _treeView.EndUpdate();
            DESIGNER.SyncVisible();
        }

        public void UpdateSelect(List<uint> ids)
        {
            // IDs not in NodeReferenceByID are dropped first. The viewport selection,
            // SelectedNodeReferences and the property grid all come from the same filtered list,
            // so they stay in step.
            DESIGNER._selectGroup = ids.Where(NodeReferenceByID.ContainsKey).ToList();
            SelectedNodeReferences = DESIGNER._selectGroup.Select(x => NodeReferenceByID[x]).ToList();
            propertyGridControlNodeReference.SelectedObjects = SelectedNodeReferences.ToArray();
        }

        public void UpdatepropertyGridControl(NodeReference node)
        {
            UpdateSelect(new List<uint> { node.ID });
        }

        /// <summary>
        /// 속성창에서 바꾼 값을 도형에 알린다.
        /// </summary>
        private void ParameterChanged(string parameter, object oldValue)
        {
            // The new value is read from the first selected node. The shape class is that node's
            // class name without "Ref" (RefLine gives Line), or its parent's if no such shape
            // exists.
            if (parameter == null || SelectedNodeReferences.Count == 0)
                return;
            var ids = SelectedNodeReferences.Select(x => x.ID).ToList();
            var value = SelectedNodeReferences[0].GetType().GetProperty(parameter)?.GetValue(SelectedNodeReferences[0]);
            var shape = NewShape(SelectedNodeReferences[0].GetType().Name.Replace("Ref", ""))
                ?? (SelectedNodeReferences[0].ParentID != -1 && NodeReferenceByID.TryGetValue((uint)SelectedNodeReferences[0].ParentID, out var p) ? NewShape(p.GetType().Name.Replace("Ref", "")) : null);
            // The shape applies the change to every selected ID. The command then records the
            // nodes and the old value with isStack false.
            shape?.ChangeParameter(this, parameter, value, ids);
            CommandHistory.Execute(new ParameterChangeCommand { fieldName = parameter, obj = SelectedNodeReferences.ToList(), priorValue = oldValue, isStack = false });
        }

        public void OCUZCUListGridUpdate()
        {
            // The ZCU grid is rebuilt each time as a one-column table of every RefZCU name.
            var table = new DataTable();
            table.Columns.Add("Name");
            foreach (var zcu in NodeReferenceByID.Values.OfType<RefZCU>())
                table.Rows.Add(zcu.Name);
            _zcuGrid.DataSource = table;
        }

        public void InitializeListBox()
        {
            OCUZCUListGridUpdate();
        }

        /// <summary>
        /// 베이 정보를 선(RefLine.Bay)에서 다시 모은다.
        /// </summary>
        public void InitializeBayInformation()
        {
            DESIGNER.BayLabelSetting();
        }

        public void BaySettingEditorSend(List<string> bays)
        {
            // The bay list is sent as a single "BaySetting" entry under key 0.
            var returnData = new Dictionary<uint, List<(string, object)>> { { 0, new List<(string, object)> { ("BaySetting", bays) } } };
            DESIGNER.SendReturnData(returnData);
        }

        public void AddHighlight(uint id, Color color)
        {
            // The label uses the node's name and its position divided by 100. An unknown ID falls
            // back to its number as text and the origin.
            DESIGNER.ColorLabelAdd(id, NodeReferenceByID.TryGetValue(id, out var node) ? node.Name : id.ToString(), NodeReferenceByID.TryGetValue(id, out node) ? node.Position / 100f : new Vector3());
        }

        public void ChangeFloorKey(uint floorNum)
        {
            // Unknown floor numbers leave the selection as it was.
            var floor = dicFloorTreeItem.FirstOrDefault(x => x.Value.FloorNum == floorNum);
            if (floor.Value == null)
                return;
            SelectedFloor = floorNum;
            SelectFloorID = floor.Key;
        }

        /// <summary>
        /// typeName 노드의 다음 번호
        /// </summary>
        public uint GetOwnID(string typeName)
        {
            // Finds the highest number that directly follows typeName in a node name. For example,
            // with typeName "Line" and the names Line3, Line12 and LineX, the highest is 12, so 13
            // is returned. LineX is skipped because "X" does not parse, and with no matches the
            // result is 1.
            uint max = 0;
            foreach (var node in NodeReferenceByID.Values)
                if (node.Name != null && node.Name.StartsWith(typeName) && uint.TryParse(node.Name.Substring(typeName.Length), out uint n))
                    max = Math.Max(max, n);
            return max + 1;
        }
        #endregion

        #region Floor
        public FloorPlan AddFloor(int floorNum, string name)
        {
            // A Floor node of that name already in the model is used as it is. Otherwise a 100000
            // × 100000 floor is made with its bottom at (floorNum - 1) × FloorHeight; floor 3 with
            // a FloorHeight of 500 gives 1000.
            var floor = ModelManager.Instance.SimNodesByName.TryGetValue(name, out var node) && node is Floor modelFloor
                ? new FloorPlan(modelFloor, 1, string.Empty)
                : new FloorPlan(floorNum, name, 100000, 100000, (floorNum - 1) * ModelManager.Instance.FloorHeight);
            // The tree item's parent is -1, so RefrashDataInsertedTreeView puts the floor at the
            // root.
            var item = new InsertTreeItem(name, -1, "Floor", floor.FloorBottom, 0, 0, this);
            FloorPlanExtension.TreeIDs[floor] = item.ID;
            dicFloorTreeItem.Add(item.ID, floor);
            insertedNodeDataSource.Add(item);
            // The viewport's floor list is padded so that index floorNum exists, and each new slot
            // starts with a height of 0. The stored height is FloorHeight / 100.
            while (DESIGNER.floors.Count <= floorNum)
                DESIGNER.floors.Add(new Dictionary<string, object> { { "floorHeight", 0f } });
            DESIGNER.floors[floorNum]["floorHeight"] = (float)floor.FloorHeight / 100f;
            FormFloorSelect.LstFloorPlan.Add(floor);
            // Only the first floor added becomes the selected floor.
            if (dicFloorTreeItem.Count == 1)
                ChangeFloorKey((uint)floorNum);
            RefrashDataInsertedTreeView();
            return floor;
        }
        #endregion

        #region Load
        /// <summary>
        /// 노드 목록을 종류별 도형 Load 자료와 링크 자료로 나눈다.
        /// </summary>
        public List<NodeReference> SetCustomParam2Nodes(List<NodeReference> nodes, out Dictionary<Type, List<Dictionary<string, string>>> list, out List<Dictionary<string, string>> linklist)
        {
            list = new Dictionary<Type, List<Dictionary<string, string>>>();
            linklist = new List<Dictionary<string, string>>();
            // Links go to linklist. Other nodes are grouped by type only when they are top-level
            // or their parent is not in the map; children of known parents get no entry. The input
            // list is returned unchanged.
            foreach (var node in nodes)
            {
                var data = new Dictionary<string, string> { { "_id", node.ID.ToString() }, { "_name", node.Name } };
                if (node is RefLink)
                    linklist.Add(data);
                else if (node.ParentID == -1 || !NodeReferenceByID.ContainsKey((uint)node.ParentID))
                {
                    if (!list.ContainsKey(node.GetType()))
                        list.Add(node.GetType(), new List<Dictionary<string, string>>());
                    list[node.GetType()].Add(data);
                }
            }
            return nodes;
        }

        /// <summary>
        /// 불러온 노드들을 그 종류의 도형으로 그린다.
        /// </summary>
        public void SendLoadXmlDataByInterval_Editor(string typeName, List<Dictionary<string, string>> data)
        {
            // A "Ref" type name is matched to its shape, for example RefLink to Link. The shape is
            // active only while its Load runs.
            var shape = NewShape(typeName.Replace("Ref", ""));
            if (shape == null || data.Count == 0)
                return;
            DESIGNER.sm.Object = shape;
            shape.Load(this, data);
            DESIGNER.sm.Object = null;
        }

        /// <summary>
        /// 자식 노드들을 부모(그룹)의 CoupledModels 에 넣는다.
        /// </summary>
        public void InitiallzeEditorParentNode()
        {
            // Each child is added once to its parent's CoupledModels, and only if that parent is
            // in the map.
            foreach (var node in NodeReferenceByID.Values)
                if (node.ParentID != -1 && NodeReferenceByID.TryGetValue((uint)node.ParentID, out var parent) && !parent.CoupledModels.Contains(node))
                    parent.CoupledModels.Add(node);
        }

        /// <summary>
        /// 저장된 편집 모델(XML)을 연다.
        /// </summary>
        public void OpenModel(string path)
        {
            // The new file is loaded into a separate map before anything is cleared. Existing
            // nodes are then removed by running a RemoveObjectCommand directly, without adding it
            // to the history.
            XmlDB.LoadInstance(path);
            var loaded = new Dictionary<uint, NodeReference>();
            AnimationModelManager.LoadXml(0, loaded);
            if (NodeReferenceByID.Count > 0)
            {
                var removeOld = new RemoveObjectCommand(NodeReferenceByID.Keys.ToList(), this);
                removeOld.Execute();
                removeOld.RemoveCommand();
            }
            ModelPath = path;
            // Top-level nodes come first (sort key 0), so AddTreeItem finds a parent's tree item
            // before its children are added.
            foreach (var node in loaded.Values.OrderBy(x => x.ParentID == -1 ? 0 : 1))
                AddNodeReference(node);
            InitiallzeEditorParentNode();
            DESIGNER._GroupByChildID.Clear(); // 도형들의 Load 가 그룹을 다시 만든다
            SetCustomParam2Nodes(loaded.Values.ToList(), out var list, out var linklist);
            foreach (var item in list)
                SendLoadXmlDataByInterval_Editor(item.Key.Name, item.Value);
            // Links are loaded after all other node types.
            SendLoadXmlDataByInterval_Editor("RefLink", linklist);
            LoadLayoutRecords();
            RefrashDataInsertedTreeView();
            OCUZCUListGridUpdate();
            // The history is cleared so that Undo cannot step back into the loading itself.
            CommandHistory.Commands.Clear();
        }
        #endregion

        #region Save
        /// <summary>
        /// 편집 모델을 XML(편집기용)과 SQLite(시뮬레이션이 여는 모델, 같은 이름 .db)로 저장한다.
        /// </summary>
        public bool SaveModel(string path)
        {
            try
            {
                // 저장 문서(XmlDB.SaveInstance)는 하나를 계속 쓰므로 비운 뒤 채우고, 쓴 뒤 다시 비운다
                var xml = XmlDB.SaveInstance;
                // Each node writes its own XML part. The records are gathered once and written to
                // both the XML file and the SQLite file.
                xml.SimClassNames.Values.ToList().ForEach(x => x.RemoveNodes());
                foreach (var node in NodeReferenceByID.Values)
                    node.SaveXmlDB();
                FactoryManager.Instance?.SaveXmlFactoryDatas();
                var records = LayoutRecords(); // 차량 타입, 베이, Schedule
                foreach (var table in records)
                    table.Value.ForEach(row => xml.InsertData(XML_ELEMENT.RECORD, table.Key, row));
                xml.Save(path);
                xml.SimClassNames.Values.ToList().ForEach(x => x.RemoveNodes());

                // The database file sits next to the XML file, for example plant.xml and plant.db.
                // Any old file is deleted, so each save creates a new database.
                string dbPath = Path.ChangeExtension(path, ".db");
                if (File.Exists(dbPath))
                    File.Delete(dbPath);
                SQLiteDB.Instance.CreateSQLiteDBFile(dbPath);
                SQLiteDB.Instance.ConnectDB();
                // The node tables are written while the connection is open, followed by the
                // model's sim nodes, the factory data and the same records.
                foreach (var node in NodeReferenceByID.Values)
                    node.SaveDB();
                ModelManager.Instance.SaveSimNodes();
                FactoryManager.Instance?.SaveFactoryDatas(); // 공장(MES/MCS)이 있는 모델만
                foreach (var table in records)
                    ModelManager.SaveRecords(table.Key, table.Value);
                SQLiteDB.Instance.DisconnectDB();
                return true;
            }
            catch (Exception e)
            {
                // Any error in either file is logged and reported as false, with no exception
                // reaching the caller.
                Logger.ErrorLogger.SaveLog(e);
                return false;
            }
        }
        #endregion
    }
}
