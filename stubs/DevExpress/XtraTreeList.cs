// Stands in for DevExpress WinForms: namespaces DevExpress.XtraTreeList, .Columns, .Nodes and .Native.
// The tree list holds its own nodes (cell values per column) and shows them in a TreeView, each node's text
// being its cells; bound to a list with KeyFieldName/ParentFieldName it makes one node per record.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool ReadOnly { get; set; }
        public bool AllowEdit { get; set; } = true;
    }

    /// <summary>
    /// Nothing in this stub reads Visible, VisibleIndex, Width, ColumnEdit, ShowButtonMode,
    /// OptionsColumn or the two appearances, so every column's value is joined into the node text.
    /// In DevExpress, columns that are not visible are hidden, and these members set layout, cell
    /// editors and painting.
    /// </summary>
    public class TreeListColumn
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public int Width { get; set; } = 75;
        public int VisibleIndex { get; set; } = -1;
        public bool Visible { get; set; } = true;
        public FormatInfo Format { get; } = new FormatInfo();
        public RepositoryItem ColumnEdit { get; set; }
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
    }

    public class TreeListColumnCollection : List<TreeListColumn>
    {
        public TreeListColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>Child nodes of a tree list or of one node.</summary>
    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> list = new List<TreeListNode>();
        private readonly TreeList owner;
        private readonly TreeListNode parent;

        internal TreeListNodes(TreeList owner, TreeListNode parent) { this.owner = owner; this.parent = parent; }

        public int Count => list.Count;
        public TreeListNode this[int index] => list[index];
        public bool Contains(TreeListNode node) => node != null && list.Contains(node);
        public int IndexOf(TreeListNode node) => list.IndexOf(node);

        internal void Add(TreeListNode node)
        {
            node.ParentNode = parent;
            list.Add(node);
            var views = parent == null ? owner.View.Nodes : parent.ViewNode.Nodes;
            views.Add(node.ViewNode);
        }

        public void Remove(TreeListNode node)
        {
            if (!list.Remove(node)) return;
            node.ViewNode.Remove();
            node.ParentNode = null;
        }

        public void RemoveAt(int index) => Remove(list[index]);

        public void Clear()
        {
            foreach (var n in list.ToList()) Remove(n);
        }

        public IEnumerator<TreeListNode> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    /// <summary>A node: its cell values (one per column), child nodes, check state and tag.</summary>
    public class TreeListNode
    {
        private object[] values;
        private CheckState checkState;

        public TreeListNode(TreeList treeList, object[] values)
        {
            TreeList = treeList;
            this.values = values ?? new object[0];
            ViewNode = new TreeNode { Tag = this };
            Nodes = new TreeListNodes(treeList, this);
            UpdateText();
        }

        internal TreeNode ViewNode { get; }
        internal object Record { get; set; }

        public TreeList TreeList { get; }
        public TreeListNode ParentNode { get; internal set; }
        public TreeListNodes Nodes { get; }
        public object Tag { get; set; }
        public bool Expanded { get => ViewNode.IsExpanded; set { if (value) ViewNode.Expand(); else ViewNode.Collapse(); } }

        public CheckState CheckState
        {
            get => checkState;
            set
            {
                checkState = value;
                TreeList.SetViewChecked(this, value == CheckState.Checked);
                TreeList.WriteCheckToRecord(this);
            }
        }

        internal void SetCheckFromView(bool isChecked)
        {
            checkState = isChecked ? CheckState.Checked : CheckState.Unchecked;
            TreeList.WriteCheckToRecord(this);
        }

        public void Expand() => ViewNode.Expand();

        public object GetValue(int columnIndex) => columnIndex >= 0 && columnIndex < values.Length ? values[columnIndex] : null;
        public object GetValue(string fieldName) => GetValue(TreeList.FieldIndex(fieldName));
        public object GetValue(TreeListColumn column) => GetValue(TreeList.Columns.IndexOf(column));

        public void SetValue(int columnIndex, object value)
        {
            if (columnIndex < 0) return;
            if (columnIndex >= values.Length) Array.Resize(ref values, columnIndex + 1);
            values[columnIndex] = value;
            UpdateText();
        }

        public void SetValue(string fieldName, object value) => SetValue(TreeList.FieldIndex(fieldName), value);

        internal object[] Values => values;

        internal void UpdateText()
        {
            var cols = TreeList.Columns;
            ViewNode.Text = string.Join("   ", values.Select((v, i) => i < cols.Count ? cols[i].Format.Format(v) : v?.ToString() ?? string.Empty));
        }
    }
}

namespace DevExpress.XtraTreeList
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedCell, ShowForFocusedRow, ShowOnlyInEditor }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }

    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
        public TreeListNode OldNode { get; }
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class RowCellClickEventArgs : MouseEventArgs
    {
        public RowCellClickEventArgs(MouseEventArgs e, TreeListNode node, TreeListColumn column)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { Node = node; Column = column; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public object CellValue => Node?.GetValue(Column);
    }

    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);

    public class GetCustomNodeCellEditEventArgs : EventArgs
    {
        public GetCustomNodeCellEditEventArgs(TreeListColumn column, TreeListNode node, RepositoryItem item) { Column = column; Node = node; RepositoryItem = item; }
        public TreeListColumn Column { get; }
        public TreeListNode Node { get; }
        public RepositoryItem RepositoryItem { get; set; }
    }

    public delegate void GetCustomNodeCellEditEventHandler(object sender, GetCustomNodeCellEditEventArgs e);

    public class TreeListHitInfo
    {
        public TreeListNode Node { get; internal set; }
        public TreeListColumn Column { get; internal set; }
    }

    public class TreeListOptionsView
    {
        internal event EventHandler Changed;
        private bool showCheckBoxes;
        public bool ShowCheckBoxes { get => showCheckBoxes; set { showCheckBoxes = value; Changed?.Invoke(this, EventArgs.Empty); } }
    }

    public class TreeListOptionsBehavior
    {
        /// <summary>
        /// In this stub no cell can be edited, whatever this flag says. In DevExpress this flag
        /// turns in-place cell editors on or off.
        /// </summary>
        public bool Editable { get; set; } = true;
    }

    /// <summary>Tree of nodes with cell values, shown in a TreeView.</summary>
    public class TreeList : UserControl, ISupportInitialize
    {
        private object dataSource;
        private bool syncing;
        private TreeListNode focused;

        public TreeList()
        {
            View.Dock = DockStyle.Fill;
            View.HideSelection = false;
            Controls.Add(View);
            Nodes = new TreeListNodes(this, null);
            OptionsView.Changed += (s, e) => View.CheckBoxes = OptionsView.ShowCheckBoxes;
            View.AfterCheck += (s, e) =>
            {
                if (syncing || !(e.Node.Tag is TreeListNode n)) return;
                n.SetCheckFromView(e.Node.Checked);
                AfterCheckNode?.Invoke(this, new NodeEventArgs(n));
            };
            View.AfterSelect += (s, e) => SetFocused(e.Node?.Tag as TreeListNode);
            View.NodeMouseClick += (s, e) =>
            {
                var n = e.Node.Tag as TreeListNode;
                View.SelectedNode = e.Node;
                RowCellClick?.Invoke(this, new RowCellClickEventArgs(e, n, ColumnAt(n, e.X)));
            };
            View.MouseUp += (s, e) => OnMouseUp(e);
            View.MouseDown += (s, e) => OnMouseDown(e);
            View.KeyDown += (s, e) => OnKeyDown(e);
            View.DoubleClick += (s, e) => OnDoubleClick(e);
        }

        internal TreeView View { get; } = new TreeView();

        public TreeListNodes Nodes { get; }
        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public string KeyFieldName { get; set; } = "ID";
        public string ParentFieldName { get; set; } = "ParentID";
        public string CheckBoxFieldName { get; set; }
        public object MenuManager { get; set; }
        public int FixedLineWidth { get; set; }
        public int HorzScrollStep { get; set; }
        public int MinWidth { get; set; }
        public int TreeLevelWidth { get; set; }

        public event NodeEventHandler AfterCheckNode;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event RowCellClickEventHandler RowCellClick;
        /// <summary>
        /// This stub never raises this event. DevExpress raises it so handlers can pick the editor
        /// for a cell.
        /// </summary>
        public event GetCustomNodeCellEditEventHandler CustomNodeCellEdit;

        public TreeListNode FocusedNode
        {
            get => focused;
            set { View.SelectedNode = value?.ViewNode; SetFocused(value); }
        }

        private void SetFocused(TreeListNode node)
        {
            if (node == focused) return;
            var old = focused;
            focused = node;
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
        }

        /// <summary>Records of a list; bound nodes are made from them (KeyFieldName/ParentFieldName give the tree).</summary>
        public object DataSource
        {
            get => dataSource;
            set { dataSource = value; Populate(); }
        }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            var node = new TreeListNode(this, nodeData as object[] ?? (nodeData is IEnumerable e && !(nodeData is string) ? e.Cast<object>().ToArray() : new[] { nodeData }));
            (parentNode?.Nodes ?? Nodes).Add(node);
            return node;
        }

        public void DeleteNode(TreeListNode node)
        {
            if (node == null) return;
            (node.ParentNode?.Nodes ?? Nodes).Remove(node);
            if (focused == node) SetFocused(null);
        }

        public int GetNodeIndex(TreeListNode node) => node == null ? -1 : (node.ParentNode?.Nodes ?? Nodes).IndexOf(node);

        public TreeListNode FindNode(Predicate<TreeListNode> match) => AllNodes().FirstOrDefault(n => match(n));

        public TreeListNode FindNodeByFieldValue(string fieldName, object value)
            => AllNodes().FirstOrDefault(n => Equals(FieldValue(n, fieldName), value) || Equals(FieldValue(n, fieldName)?.ToString(), value?.ToString()));

        public List<TreeListNode> GetAllCheckedNodes() => AllNodes().Where(n => n.CheckState == CheckState.Checked).ToList();

        /// <summary>The record a bound node was made from; for an unbound node, its cell values.</summary>
        public object GetDataRecordByNode(TreeListNode node) => node == null ? null : node.Record ?? new ArrayList(node.Values);

        public object GetFocusedRow() => GetDataRecordByNode(focused);

        public void RefreshDataSource() => Populate();

        /// <summary>
        /// The column is a guess made by measuring the node's joined text, cell by cell. DevExpress
        /// uses real column bounds instead.
        /// </summary>
        public TreeListHitInfo CalcHitInfo(Point point)
        {
            var n = View.GetNodeAt(View.PointToClient(PointToScreen(point)))?.Tag as TreeListNode;
            return new TreeListHitInfo { Node = n, Column = ColumnAt(n, point.X) };
        }

        internal IEnumerable<TreeListNode> AllNodes() => Walk(Nodes);

        private static IEnumerable<TreeListNode> Walk(TreeListNodes nodes)
        {
            foreach (var n in nodes)
            {
                yield return n;
                foreach (var c in Walk(n.Nodes)) yield return c;
            }
        }

        internal int FieldIndex(string fieldName)
        {
            var c = Columns[fieldName];
            return c == null ? -1 : Columns.IndexOf(c);
        }

        private object FieldValue(TreeListNode n, string fieldName)
        {
            if (n.Record != null)
            {
                var p = TypeDescriptor.GetProperties(n.Record)[fieldName];
                if (p != null) return p.GetValue(n.Record);
            }
            return n.GetValue(fieldName);
        }

        private TreeListColumn ColumnAt(TreeListNode n, int x)
        {
            if (n == null || Columns.Count == 0) return null;
            var text = n.ViewNode.Bounds;
            int i = 0, left = text.Left;
            for (; i < Columns.Count - 1; i++)
            {
                left += TextRenderer.MeasureText(n.GetValue(i) + "   ", View.Font).Width;
                if (x < left) break;
            }
            return Columns[i];
        }

        internal void SetViewChecked(TreeListNode node, bool isChecked)
        {
            syncing = true;
            try { node.ViewNode.Checked = isChecked; }
            finally { syncing = false; }
        }

        internal void WriteCheckToRecord(TreeListNode node)
        {
            if (node.Record == null || string.IsNullOrEmpty(CheckBoxFieldName)) return;
            var p = TypeDescriptor.GetProperties(node.Record)[CheckBoxFieldName];
            if (p != null && !p.IsReadOnly && p.PropertyType == typeof(bool)) p.SetValue(node.Record, node.CheckState == CheckState.Checked);
        }

        /// <summary>One node per record of DataSource, placed under the record whose key is its parent value.</summary>
        private void Populate()
        {
            View.BeginUpdate();
            Nodes.Clear();
            focused = null;
            var records = dataSource == null ? null : ListBindingHelper.GetList(dataSource) as IEnumerable;
            if (records != null)
            {
                var props = ListBindingHelper.GetListItemProperties(dataSource).Cast<PropertyDescriptor>()
                    .Where(p => p.Name != KeyFieldName && p.Name != ParentFieldName && p.Name != CheckBoxFieldName).ToList();
                if (Columns.Count == 0)
                    foreach (var p in props) Columns.Add(new TreeListColumn { FieldName = p.Name, Caption = p.DisplayName, Name = "col" + p.Name, VisibleIndex = Columns.Count });
                var byKey = new Dictionary<object, TreeListNode>();
                var made = new List<(TreeListNode node, object parent)>();
                foreach (var r in records)
                {
                    var all = TypeDescriptor.GetProperties(r);
                    var node = new TreeListNode(this, Columns.Select(c => all[c.FieldName]?.GetValue(r)).ToArray()) { Record = r };
                    var key = all[KeyFieldName]?.GetValue(r);
                    if (key != null && !byKey.ContainsKey(key)) byKey[key] = node;
                    made.Add((node, all[ParentFieldName]?.GetValue(r)));
                    var check = string.IsNullOrEmpty(CheckBoxFieldName) ? null : all[CheckBoxFieldName]?.GetValue(r);
                    if (check is bool b && b) node.SetCheckFromView(true);
                }
                foreach (var (node, parent) in made)
                {
                    var p = parent != null && byKey.TryGetValue(parent, out var pn) && pn != node ? pn : null;
                    (p?.Nodes ?? Nodes).Add(node);
                    SetViewChecked(node, node.CheckState == CheckState.Checked);
                }
            }
            View.EndUpdate();
        }

        /// <summary>
        /// Both are empty here. In DevExpress, changes made between BeginInit and EndInit are held
        /// back until EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraTreeList.Native
{
    public class XtraListNode : TreeListNode
    {
        public XtraListNode(TreeList treeList, object[] values) : base(treeList, values) { }
    }

    /// <summary>Item list of the collection editor.</summary>
    public class XtraTreeView : TreeList
    {
    }
}
