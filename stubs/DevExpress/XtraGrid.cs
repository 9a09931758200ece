// Stands in for DevExpress WinForms: namespaces DevExpress.XtraGrid, .Columns, .Views.Base, .Views.Grid and
// .Views.Card. The grid control hosts a DataGridView bound to its DataSource (DataTable, List, BindingList);
// its main view decides the columns and gives row access by row handle (the index of the shown row).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    /// <summary>Grid showing and editing its DataSource through its MainView.</summary>
    public class GridControl : UserControl, ISupportInitialize
    {
        private object dataSource;
        private BaseView mainView;

        public GridControl()
        {
            Grid.Dock = DockStyle.Fill;
            Grid.AllowUserToAddRows = false;
            Grid.DataError += (s, e) => e.ThrowException = false;
            Grid.KeyDown += (s, e) => OnKeyDown(e);
            Grid.DragEnter += (s, e) => OnDragEnter(e);
            Grid.DragOver += (s, e) => OnDragOver(e);
            Grid.DragDrop += (s, e) => OnDragDrop(e);
            Grid.DoubleClick += (s, e) => OnDoubleClick(e);
            Grid.MouseDown += (s, e) => OnMouseDown(e);
            Grid.MouseUp += (s, e) => OnMouseUp(e);
            Controls.Add(Grid);
        }

        internal DataGridView Grid { get; } = new RowsGrid { RowHeadersWidth = 24, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false };

        /// <summary>
        /// A row the program adds to the bound list moves the current cell; Mono's grid then takes its new-item row for a row the
        /// user began and adds another item, and throws. Only a user, editing in the grid (focused), begins a row.
        /// </summary>
        private class RowsGrid : DataGridView
        {
            protected override void OnUserAddedRow(DataGridViewRowEventArgs e)
            {
                if (ContainsFocus)
                    base.OnUserAddedRow(e);
            }
        }

        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                mainView?.Rebind();
                DataSourceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public new event EventHandler DataSourceChanged;

        public BaseView MainView
        {
            get => mainView;
            set
            {
                mainView = value;
                if (value != null) { value.GridControl = this; value.Rebind(); }
            }
        }

        public BaseView FocusedView => mainView;
        public ViewCollection ViewCollection { get; } = new ViewCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public object MenuManager { get; set; }

        public override bool AllowDrop { get => base.AllowDrop; set { base.AllowDrop = value; Grid.AllowDrop = value; } }

        public void RefreshDataSource() => mainView?.Rebind();

        public void BeginInit() { }
        public void EndInit() => mainView?.Rebind();
    }

    public class ViewCollection : List<BaseView>
    {
        public void AddRange(BaseView[] views) => base.AddRange(views);
    }

    /// <summary>Filter popup of a grid column (only its name is used).</summary>
    public class ColumnFilterPopup
    {
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
    }

    /// <summary>A column of a grid view; changing what it shows re-makes the view's columns.</summary>
    public class GridColumn : Component
    {
        private string caption, fieldName;
        private bool visible = true;
        private int visibleIndex = -1, width = 75;
        private RepositoryItem columnEdit;

        public string Name { get; set; }
        public string Caption { get => caption; set { caption = value; View?.Rebind(); } }
        public string FieldName { get => fieldName; set { fieldName = value; View?.Rebind(); } }
        /// <summary>
        /// Visible and VisibleIndex stay independent here, so a column shows only when Visible is
        /// true and VisibleIndex is 0 or more; in DevExpress, setting Visible to true gives the
        /// column a visible index, and hiding it sets the index to -1.
        /// </summary>
        public bool Visible { get => visible; set { visible = value; View?.Rebind(); } }
        public int VisibleIndex { get => visibleIndex; set { visibleIndex = value; View?.Rebind(); } }
        public int Width { get => width; set { width = value; View?.Rebind(); } }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public RepositoryItem ColumnEdit { get => columnEdit; set { columnEdit = value; View?.Rebind(); } }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public BaseView View { get; internal set; }
    }

    public class GridColumnCollection : List<GridColumn>
    {
        private readonly BaseView view;
        internal GridColumnCollection(BaseView view) { this.view = view; }

        /// <summary>
        /// A lookup that matches no FieldName falls back to the column Name, whereas the DevExpress
        /// indexer matches field names only.
        /// </summary>
        public GridColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName) ?? this.FirstOrDefault(c => c.Name == fieldName);

        public new void Add(GridColumn column) { column.View = view; base.Add(column); view.Rebind(); }
        public void AddRange(GridColumn[] columns) { foreach (var c in columns) { c.View = view; base.Add(c); } view.Rebind(); }
        public new void Clear() { base.Clear(); view.Rebind(); }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class OptionsBehavior
    {
        internal event EventHandler Changed;
        private bool editable = true;
        public bool Editable { get => editable; set { editable = value; Changed?.Invoke(this, EventArgs.Empty); } }
        /// <summary>
        /// ReadOnly here is only the inverse of Editable, whereas DevExpress keeps the two as
        /// separate options; for example, Editable true with ReadOnly true opens editors there but
        /// blocks changes.
        /// </summary>
        public bool ReadOnly { get => !Editable; set => Editable = !value; }
    }

    public class OptionsSelection
    {
        internal event EventHandler Changed;
        private bool multiSelect;
        public bool MultiSelect { get => multiSelect; set { multiSelect = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    public class OptionsView
    {
        internal event EventHandler Changed;
        private DevExpress.XtraGrid.Views.Grid.NewItemRowPosition newItemRowPosition;
        /// <summary>
        /// No group panel is shown whatever this holds; the DevExpress grid shows one above the
        /// columns by default.
        /// </summary>
        public bool ShowGroupPanel { get; set; } = true;
        public DevExpress.XtraGrid.Views.Grid.NewItemRowPosition NewItemRowPosition { get => newItemRowPosition; set { newItemRowPosition = value; Changed?.Invoke(this, EventArgs.Empty); } }
    }

    public class OptionsMenu
    {
        /// <summary>
        /// None of these menu options has any effect, since this grid opens no column, footer or
        /// group-panel menu.
        /// </summary>
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool EnableGroupPanelMenu { get; set; } = true;
        public bool ShowGroupSortSummaryItems { get; set; } = true;
    }

    public class OptionsClipboard
    {
        public DevExpress.Export.ClipboardMode ClipboardMode { get; set; }
    }

    public class OptionsCustomization
    {
        public bool AllowQuickHideColumns { get; set; } = true;
    }

    /// <summary>
    /// A view of a grid control: its columns, options and row access. Row handle = index of the shown row
    /// (of the bound list while the grid has not made its rows yet).
    /// </summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        private GridControl gridControl;
        private int focusedHandle = InvalidRowHandle;
        private bool binding;

        protected BaseView()
        {
            Columns = new GridColumnCollection(this);
            OptionsBehavior.Changed += (s, e) => ApplyOptions();
            OptionsSelection.Changed += (s, e) => ApplyOptions();
            OptionsView.Changed += (s, e) => ApplyOptions();
        }

        protected BaseView(GridControl grid) : this() { GridControl = grid; }

        public string Name { get; set; }

        public GridControl GridControl
        {
            get => gridControl;
            set
            {
                if (gridControl == value) return;
                gridControl = value;
                if (value == null) return;
                var g = value.Grid;
                g.CellValueChanged += (s, e) => { if (Active && e.RowIndex >= 0 && e.ColumnIndex >= 0) RaiseCellValueChanged(e.RowIndex, g.Columns[e.ColumnIndex].Tag as GridColumn); };
                g.CurrentCellChanged += (s, e) => { if (Active && !binding) SetFocused(g.CurrentCell?.RowIndex ?? InvalidRowHandle); };
                g.RowPrePaint += (s, e) => { if (Active) PaintRow(e.RowIndex); };
                g.KeyDown += (s, e) => { if (Active) KeyDown?.Invoke(this, e); };
                g.DoubleClick += (s, e) => { if (Active) DoubleClick?.Invoke(this, e); };
                g.CellContentClick += (s, e) =>
                {
                    // Only the first button of the button edit is reported, whichever button was
                    // clicked; DevExpress passes the button that was actually pressed.
                    if (Active && e.RowIndex >= 0 && e.ColumnIndex >= 0 && g.Columns[e.ColumnIndex].Tag is GridColumn c && c.ColumnEdit is RepositoryItemButtonEdit b)
                    {
                        b.RaiseButtonClick(this, b.Buttons.FirstOrDefault());
                        b.RaiseClick(this);
                    }
                };
            }
        }

        private bool Active => gridControl != null && gridControl.MainView == this;

        public GridColumnCollection Columns { get; }
        public OptionsBehavior OptionsBehavior { get; } = new OptionsBehavior();
        public OptionsSelection OptionsSelection { get; } = new OptionsSelection();
        public OptionsView OptionsView { get; } = new OptionsView();
        public OptionsMenu OptionsMenu { get; } = new OptionsMenu();
        public OptionsClipboard OptionsClipboard { get; } = new OptionsClipboard();
        public OptionsCustomization OptionsCustomization { get; } = new OptionsCustomization();
        public Rectangle CustomizationFormBounds { get; set; }
        public int DetailHeight { get; set; }

        /// <summary>Filter in DataView syntax ("[Field] = 'x'"); applied when the source is a DataTable.</summary>
        public string ActiveFilterString
        {
            // Only a DataTable source is filtered, and the filter goes to its DefaultView, so
            // everything bound to that view sees it; with any other source, the setter does
            // nothing and the getter gives an empty string. DevExpress filters this view alone,
            // for any source, and reads its own criteria syntax.
            get => (gridControl?.DataSource as DataTable)?.DefaultView.RowFilter ?? string.Empty;
            set { if (gridControl?.DataSource is DataTable t) { t.DefaultView.RowFilter = value ?? string.Empty; } }
        }

        public event CellValueChangedEventHandler CellValueChanged;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event KeyEventHandler KeyDown;
        public event EventHandler DoubleClick;

        private IList DataList => gridControl?.DataSource == null ? null : ListBindingHelper.GetList(gridControl.DataSource) as IList;

        private bool GridHasRows
        {
            get
            {
                var list = DataList;
                return gridControl != null && list != null && gridControl.Grid.DataSource != null && GridRowCount == list.Count;
            }
        }

        private int GridRowCount => gridControl.Grid.Rows.Count - (gridControl.Grid.AllowUserToAddRows ? 1 : 0);

        public int RowCount => GridHasRows ? GridRowCount : DataList?.Count ?? 0;

        public bool IsDataRow(int rowHandle) => rowHandle >= 0 && rowHandle < RowCount;

        public object GetRow(int rowHandle)
        {
            if (!IsDataRow(rowHandle)) return null;
            return GridHasRows ? gridControl.Grid.Rows[rowHandle].DataBoundItem : DataList[rowHandle];
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            var row = GetRow(rowHandle);
            if (row == null || fieldName == null) return null;
            return TypeDescriptor.GetProperties(row)[fieldName]?.GetValue(row);
        }

        public object GetRowCellValue(int rowHandle, GridColumn column) => GetRowCellValue(rowHandle, column?.FieldName);

        public object GetFocusedRow() => GetRow(FocusedRowHandle);
        public object FocusedRowObject => GetFocusedRow();
        public object GetFocusedRowCellValue(string fieldName) => GetRowCellValue(FocusedRowHandle, fieldName);
        public object GetFocusedRowCellValue(GridColumn column) => GetRowCellValue(FocusedRowHandle, column);

        public int FocusedRowHandle
        {
            get => focusedHandle;
            set
            {
                if (GridHasRows && value >= 0 && value < GridRowCount)
                {
                    var g = gridControl.Grid;
                    var col = g.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Visible);
                    if (col != null) g.CurrentCell = g.Rows[value].Cells[col.Index];
                    g.ClearSelection();
                    g.Rows[value].Selected = true;
                }
                SetFocused(value);
            }
        }

        private void SetFocused(int handle)
        {
            if (handle == focusedHandle) return;
            var prev = focusedHandle;
            focusedHandle = handle;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, handle));
        }

        public int SelectedRowsCount => GetSelectedRows().Length;

        public int[] GetSelectedRows()
        {
            if (GridHasRows)
            {
                var sel = gridControl.Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).Where(IsDataRow).OrderBy(i => i).ToArray();
                if (sel.Length > 0) return sel;
                var cells = gridControl.Grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Where(IsDataRow).Distinct().OrderBy(i => i).ToArray();
                if (cells.Length > 0) return cells;
            }
            return IsDataRow(FocusedRowHandle) ? new[] { FocusedRowHandle } : new int[0];
        }

        /// <summary>The first row from startRowHandle on whose cell in column holds value (or its text).</summary>
        public int LocateByValue(int startRowHandle, GridColumn column, object value)
        {
            for (int i = Math.Max(0, startRowHandle); i < RowCount; i++)
                if (Equals(GetRowCellValue(i, column), value) || Equals(GetRowCellValue(i, column)?.ToString(), value?.ToString())) return i;
            return InvalidRowHandle;
        }

        public void DeleteRow(int rowHandle)
        {
            var row = GetRow(rowHandle);
            if (row == null) return;
            if (row is DataRowView drv) drv.Delete();
            else DataList?.Remove(row);
            RefreshData();
        }

        public void DeleteSelectedRows()
        {
            var rows = GetSelectedRows().Select(GetRow).ToList();
            foreach (var row in rows)
            {
                if (row is DataRowView drv) drv.Delete();
                else DataList?.Remove(row);
            }
            RefreshData();
        }

        public void MoveNext() { if (FocusedRowHandle + 1 < RowCount) FocusedRowHandle = FocusedRowHandle < 0 ? 0 : FocusedRowHandle + 1; }
        public void MovePrev() { if (FocusedRowHandle > 0) FocusedRowHandle--; }

        /// <summary>Shows the data source again (a List does not tell the grid of its changes).</summary>
        public void RefreshData()
        {
            if (gridControl == null) return;
            var g = gridControl.Grid;
            if (!(gridControl.DataSource is IBindingList) && !(gridControl.DataSource is IListSource))
            {
                binding = true;
                g.DataSource = null;
                g.DataSource = gridControl.DataSource;
                binding = false;
            }
            g.Refresh();
            if (!IsDataRow(focusedHandle)) SetFocused(RowCount > 0 ? Math.Min(Math.Max(focusedHandle, 0), RowCount - 1) : InvalidRowHandle);
        }

        public void RefreshRow(int rowHandle) { if (GridHasRows && IsDataRow(rowHandle)) gridControl.Grid.InvalidateRow(rowHandle); }

        /// <summary>One column per field of the data source.</summary>
        public void PopulateColumns()
        {
            Columns.RemoveAll(c => true);
            if (gridControl?.DataSource != null)
                foreach (PropertyDescriptor p in ListBindingHelper.GetListItemProperties(gridControl.DataSource))
                {
                    if (!p.IsBrowsable) continue;
                    Columns.Insert(Columns.Count, new GridColumn { FieldName = p.Name, Caption = p.DisplayName, Name = "col" + p.Name, VisibleIndex = Columns.Count, View = this });
                }
            Rebind();
        }

        public void BestFitColumns()
        {
            if (gridControl != null) gridControl.Grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
        }

        internal void RaiseCellValueChanged(int rowHandle, GridColumn column)
            => CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, GetRowCellValue(rowHandle, column)));

        protected virtual void PaintRow(int rowHandle) { }

        private void ApplyOptions()
        {
            if (gridControl == null) return;
            var g = gridControl.Grid;
            g.ReadOnly = !OptionsBehavior.Editable;
            g.MultiSelect = OptionsSelection.MultiSelect;
            g.AllowUserToAddRows = OptionsView.NewItemRowPosition != DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.None && gridControl.DataSource is IBindingList bl && bl.AllowNew
                || OptionsView.NewItemRowPosition != DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.None && gridControl.DataSource is DataTable;
        }

        /// <summary>Makes the grid's columns from Columns (populated from the data source when empty) and binds it.</summary>
        internal void Rebind()
        {
            if (!Active) return;
            var g = gridControl.Grid;
            binding = true;
            try
            {
                if (Columns.Count == 0 && gridControl.DataSource != null)
                    foreach (PropertyDescriptor p in ListBindingHelper.GetListItemProperties(gridControl.DataSource))
                        if (p.IsBrowsable) Columns.Insert(Columns.Count, new GridColumn { FieldName = p.Name, Caption = p.DisplayName, Name = "col" + p.Name, VisibleIndex = Columns.Count, View = this });
                g.DataSource = null;
                g.AutoGenerateColumns = false;
                g.Columns.Clear();
                foreach (var c in Columns.Where(c => c.Visible && c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex))
                {
                    DataGridViewColumn dc;
                    if (c.ColumnEdit is RepositoryItemComboBox combo)
                    {
                        var cc = new DataGridViewComboBoxColumn { FlatStyle = FlatStyle.Flat };
                        foreach (var i in combo.Items) cc.Items.Add(i);
                        dc = cc;
                    }
                    else if (c.ColumnEdit is RepositoryItemButtonEdit button && button.TextEditStyle == DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor)
                        dc = new DataGridViewButtonColumn { Text = button.Buttons.FirstOrDefault()?.Caption ?? "...", UseColumnTextForButtonValue = button.Buttons.FirstOrDefault()?.Caption != null };
                    else
                        dc = new DataGridViewTextBoxColumn();
                    dc.Name = c.Name ?? c.FieldName;
                    dc.DataPropertyName = c.FieldName;
                    dc.HeaderText = c.Caption ?? c.FieldName;
                    dc.Width = Math.Max(20, c.Width);
                    dc.ReadOnly = !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly;
                    dc.DefaultCellStyle.Format = c.DisplayFormat.FormatString;
                    dc.Tag = c;
                    g.Columns.Add(dc);
                }
                g.DataSource = gridControl.DataSource;
            }
            finally { binding = false; }
            ApplyOptions();
            SetFocused(RowCount > 0 ? Math.Max(0, Math.Min(focusedHandle, RowCount - 1)) : InvalidRowHandle);
        }

        public void BeginInit() { }
        public void EndInit() => Rebind();
    }

    public abstract class ColumnView : BaseView
    {
        protected ColumnView() { }
        protected ColumnView(GridControl grid) : base(grid) { }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum NewItemRowPosition { None, Top, Bottom }

    public class RowStyleEventArgs : EventArgs
    {
        public RowStyleEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool HighPriority { get; set; }
    }

    public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

    public class GridView : ColumnView
    {
        public GridView() { }
        public GridView(GridControl grid) : base(grid) { }

        /// <summary>Asked for each shown row; its Appearance colours the row.</summary>
        public event RowStyleEventHandler RowStyle;

        protected override void PaintRow(int rowHandle)
        {
            if (RowStyle == null || !IsDataRow(rowHandle)) return;
            var e = new RowStyleEventArgs(rowHandle);
            RowStyle(this, e);
            var style = GridControl.Grid.Rows[rowHandle].DefaultCellStyle;
            // Once a colour is set, it stays in the row's cell style, so a later RowStyle call
            // that leaves Appearance empty does not bring the default back; in DevExpress, the
            // appearance holds only for that paint.
            if (!e.Appearance.BackColor.IsEmpty && style.BackColor != e.Appearance.BackColor) style.BackColor = e.Appearance.BackColor;
            if (!e.Appearance.ForeColor.IsEmpty && style.ForeColor != e.Appearance.ForeColor) style.ForeColor = e.Appearance.ForeColor;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Card
{
    /// <summary>
    /// A CardView is shown as ordinary grid rows, not as the cards DevExpress lays out.
    /// </summary>
    public class CardView : DevExpress.XtraGrid.Views.Base.ColumnView
    {
        public CardView() { }
        public CardView(GridControl grid) : base(grid) { }
    }
}

namespace DevExpress.XtraGrid.Blending { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraGrid.Editors { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraGrid.Repository { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraGrid.Views.Layout.ViewInfo { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraGrid.Views.WinExplorer { internal static class NamespaceAnchor { } }
