// Stands in for DevExpress WinForms: namespaces DevExpress.XtraVerticalGrid, .Rows and .Events.
// The property grid is a Windows Forms PropertyGrid editing its selected object, plus a row model: one category
// row per category ("category" + name), one row per property ("row" + field path with '_' for '.'), child rows for
// expandable values. A row made invisible is left out of the grid; value edits raise CellValueChanging/Changed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid.Rows
{
    public class RowProperties
    {
        private readonly BaseRow row;
        internal RowProperties(BaseRow row) { this.row = row; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public RepositoryItem RowEdit { get; set; }
        public bool ReadOnly { get; set; }
        public object Value => row.Grid?.GetCellValue(row, 0);
    }

    public class VGridRows : IEnumerable<BaseRow>
    {
        private readonly List<BaseRow> list = new List<BaseRow>();
        public int Count => list.Count;
        public BaseRow this[int index] => list[index];
        /// <summary>
        /// Add is internal here, so only the grid can add rows. In DevExpress, code outside the
        /// grid can add rows to a VGridRows collection.
        /// </summary>
        internal void Add(BaseRow row) => list.Add(row);
        public IEnumerator<BaseRow> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public class BaseRow
    {
        internal BaseRow(PropertyGridControl grid, BaseRow parent)
        {
            Grid = grid;
            ParentRow = parent;
            Properties = new RowProperties(this);
        }

        public PropertyGridControl Grid { get; }
        public string Name { get; set; }
        public BaseRow ParentRow { get; }
        public VGridRows ChildRows { get; } = new VGridRows();
        public RowProperties Properties { get; }

        internal string Key => this is CategoryRow ? Name : Properties.FieldName;

        public bool Visible { get => Grid.IsShown(Key); set => Grid.SetShown(Key, value); }
        public bool Expanded { get => Grid.IsExpanded(Key); set => Grid.SetExpanded(Key, value); }
    }

    public class CategoryRow : BaseRow
    {
        /// <summary>
        /// The constructor is internal here, so only the grid's own row building makes category
        /// rows. In DevExpress, CategoryRow and EditorRow have public constructors.
        /// </summary>
        internal CategoryRow(PropertyGridControl grid) : base(grid, null) { }
    }

    public class EditorRow : BaseRow
    {
        internal EditorRow(PropertyGridControl grid, BaseRow parent) : base(grid, parent) { }
    }
}

namespace DevExpress.XtraVerticalGrid.Events
{
    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(BaseRow row, int recordIndex, object value) { Row = row; RecordIndex = recordIndex; Value = value; }
        public BaseRow Row { get; }
        public int RecordIndex { get; }
        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class RowChangedEventArgs : EventArgs
    {
        public RowChangedEventArgs(BaseRow row) { Row = row; }
        public BaseRow Row { get; }
    }

    public delegate void RowChangedEventHandler(object sender, RowChangedEventArgs e);

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(BaseRow row) { Row = row; }
        public BaseRow Row { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class CustomDrawRowHeaderCellEventArgs : EventArgs
    {
        public CustomDrawRowHeaderCellEventArgs(BaseRow row) { Row = row; }
        public BaseRow Row { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public delegate void CustomDrawRowHeaderCellEventHandler(object sender, CustomDrawRowHeaderCellEventArgs e);

    public class GetCustomRowCellEditEventArgs : EventArgs
    {
        public GetCustomRowCellEditEventArgs(BaseRow row, int recordIndex, RepositoryItem item) { Row = row; RecordIndex = recordIndex; RepositoryItem = item; }
        public BaseRow Row { get; }
        public int RecordIndex { get; }
        public RepositoryItem RepositoryItem { get; set; }
    }

    public delegate void GetCustomRowCellEditEventHandler(object sender, GetCustomRowCellEditEventArgs e);

    public class RefreshedEventArgs : EventArgs
    {
    }
}

namespace DevExpress.XtraVerticalGrid
{
    /// <summary>
    /// Nothing in this stub reads AllowReadOnlyRowAppearance or FixedLineWidth, so setting them
    /// changes nothing on screen. In DevExpress these options affect how rows are drawn.
    /// </summary>
    public class PGOptionsView
    {
        public DefaultBoolean AllowReadOnlyRowAppearance { get; set; }
        public int FixedLineWidth { get; set; }
    }

    /// <summary>Property grid editing SelectedObject(s), with DevExpress rows laid over its properties.</summary>
    public class PropertyGridControl : PropertyGrid, ISupportInitialize
    {
        private object[] objects = new object[0];
        private readonly HashSet<string> hidden = new HashSet<string>();
        private readonly HashSet<string> expanded = new HashSet<string>();
        private BaseRow focusedRow;
        private bool refreshQueued, settingObject;

        /// <summary>
        /// This stub derives from the Windows Forms PropertyGrid and leaves its painting and
        /// editing to that control. The DevExpress PropertyGridControl does not derive from
        /// PropertyGrid and draws its rows itself.
        /// </summary>
        public PropertyGridControl()
        {
            SelectedGridItemChanged += (s, e) => OnGridItemChanged(e.NewSelection);
            PropertySort = PropertySort.Categorized;
        }

        public VGridRows Rows { get; private set; } = new VGridRows();
        /// <summary>
        /// Setting FocusedRow in this stub only stores the row. It neither selects the matching
        /// grid item nor raises FocusedRowChanged, unlike DevExpress, where assigning FocusedRow
        /// moves the focus and raises that event.
        /// </summary>
        public BaseRow FocusedRow { get => focusedRow; set => focusedRow = value; }
        public PGOptionsView OptionsView { get; } = new PGOptionsView();
        public int BandsInterval { get; set; }
        /// <summary>
        /// MenuManager is stored but never read in this stub.
        /// </summary>
        public object MenuManager { get; set; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event RowChangedEventHandler RowChanged;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        /// <summary>
        /// This stub never raises CustomDrawRowHeaderCell, so handlers never run and changes to
        /// Appearance are never drawn. DevExpress raises it when it paints each row header.
        /// </summary>
        public event CustomDrawRowHeaderCellEventHandler CustomDrawRowHeaderCell;
        public event GetCustomRowCellEditEventHandler CustomRecordCellEdit;
        public event EventHandler DataSourceChanged;
        public event EventHandler<RefreshedEventArgs> Refreshed;

        public new object SelectedObject
        {
            get => objects.Length > 0 ? objects[0] : null;
            set => SelectedObjects = value == null ? new object[0] : new[] { value };
        }

        public new object[] SelectedObjects
        {
            get => objects;
            set
            {
                objects = (value ?? new object[0]).Where(o => o != null).ToArray();
                hidden.Clear();
                expanded.Clear();
                BuildRows();
                ShowObjects();
                DataSourceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public BaseRow GetRowByFieldName(string fieldName) => AllRows().FirstOrDefault(r => !(r is CategoryRow) && r.Properties.FieldName == fieldName);
        public BaseRow GetRowByName(string name) => AllRows().FirstOrDefault(r => r.Name == name);

        public object GetCellValue(BaseRow row, int recordIndex)
        {
            if (row == null || row is CategoryRow || recordIndex < 0 || recordIndex >= objects.Length) return null;
            object o = objects[recordIndex];
            foreach (var part in row.Properties.FieldName.Split('.'))
            {
                if (o == null) return null;
                o = TypeDescriptor.GetProperties(o)[part]?.GetValue(o);
            }
            return o;
        }

        /// <summary>Sets a row's value on the record (the selected object at recordIndex) and shows it.</summary>
        public void SetCellValue(BaseRow row, int recordIndex, object value)
        {
            if (row == null || row is CategoryRow || recordIndex < 0 || recordIndex >= objects.Length) return;
            var parts = row.Properties.FieldName.Split('.');
            object o = objects[recordIndex];
            for (int i = 0; i < parts.Length - 1 && o != null; i++) o = TypeDescriptor.GetProperties(o)[parts[i]]?.GetValue(o);
            var p = o == null ? null : TypeDescriptor.GetProperties(o)[parts.Last()];
            if (p == null || p.IsReadOnly) return;
            p.SetValue(o, ConvertTo(p, value));
            QueueRefresh();
        }

        public override void Refresh()
        {
            if (settingObject) { base.Refresh(); return; }
            BuildRows();
            ShowObjects();
            Invalidate(true);
            Refreshed?.Invoke(this, new RefreshedEventArgs());
        }

        /// <summary>Gives the PropertyGrid the selected objects again (its rows follow visibility), keeping expanded rows open.</summary>
        private void ShowObjects()
        {
            var focusedKey = focusedRow?.Key;
            settingObject = true;
            try
            {
                var shown = objects.Select(o => (object)new RowFilter(this, o)).ToArray();
                if (shown.Length == 1) base.SelectedObject = shown[0];
                else base.SelectedObjects = shown;
                foreach (var key in expanded.ToList())
                {
                    var item = FindGridItem(key);
                    if (item != null && item.Expandable) item.Expanded = true;
                }
                var focusedItem = FindGridItem(focusedKey);
                if (focusedItem != null) SelectedGridItem = focusedItem;
            }
            finally { settingObject = false; }
        }

        internal bool IsShown(string key) => key != null && !hidden.Contains(key);

        internal void SetShown(string key, bool shown)
        {
            if (key == null || (shown ? !hidden.Remove(key) : !hidden.Add(key))) return;
            QueueRefresh();
        }

        internal bool IsExpanded(string key) => key != null && expanded.Contains(key);

        internal void SetExpanded(string key, bool value)
        {
            if (key == null || (value ? !expanded.Add(key) : !expanded.Remove(key))) return;
            var item = FindGridItem(key);
            if (item != null && item.Expandable) item.Expanded = value;
            var row = AllRows().FirstOrDefault(r => r.Key == key);
            if (row != null) RowChanged?.Invoke(this, new RowChangedEventArgs(row));
        }

        /// <summary>Refreshes once the current event is over (a handler may hide several rows in a row).</summary>
        private void QueueRefresh()
        {
            if (!IsHandleCreated) { BuildRows(); return; }
            if (refreshQueued) return;
            refreshQueued = true;
            BeginInvoke((Action)(() => { refreshQueued = false; Refresh(); }));
        }

        private IEnumerable<BaseRow> AllRows() => Walk(Rows);

        private static IEnumerable<BaseRow> Walk(IEnumerable<BaseRow> rows)
        {
            foreach (var r in rows)
            {
                yield return r;
                foreach (var c in Walk(r.ChildRows)) yield return c;
            }
        }

        internal static string CategoryName(string category) => "category" + Regex.Replace(category ?? "Misc", "[^A-Za-z0-9]+", "_");

        /// <summary>Makes the row model of the first selected object: categories, properties, expandable children.</summary>
        private void BuildRows()
        {
            var rows = new VGridRows();
            var target = SelectedObject;
            if (target != null)
            {
                var cats = new Dictionary<string, CategoryRow>();
                foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(target, new Attribute[] { BrowsableAttribute.Yes }))
                {
                    var cat = string.IsNullOrEmpty(p.Category) ? "Misc" : p.Category;
                    if (!cats.TryGetValue(cat, out var crow))
                    {
                        crow = new CategoryRow(this) { Name = CategoryName(cat) };
                        crow.Properties.Caption = cat;
                        cats[cat] = crow;
                        rows.Add(crow);
                    }
                    object value = null;
                    try { value = p.GetValue(target); } catch { } // a getter that throws still gets its row (the grid shows the error)
                    crow.ChildRows.Add(MakeRow(p, crow, p.Name, value, 0));
                }
            }
            Rows = rows;
            foreach (var r in AllRows().Where(r => !(r is CategoryRow)).ToList())
            {
                // The stub raises CustomRecordCellEdit once per row with record 0 each time the
                // row model is rebuilt. It keeps the chosen item in RowEdit but never uses it to
                // edit. DevExpress raises the event when a cell's editor is needed and uses the
                // item it returns.
                var e = new GetCustomRowCellEditEventArgs(r, 0, null);
                CustomRecordCellEdit?.Invoke(this, e);
                r.Properties.RowEdit = e.RepositoryItem;
            }
        }

        private EditorRow MakeRow(PropertyDescriptor p, BaseRow parent, string path, object value, int depth)
        {
            var row = new EditorRow(this, parent) { Name = "row" + path.Replace('.', '_') };
            row.Properties.FieldName = path;
            row.Properties.Caption = p.DisplayName;
            row.Properties.ReadOnly = p.IsReadOnly;
            if (value != null && depth < 4 && !(value is string) && p.Converter != null && p.Converter.GetPropertiesSupported())
            {
                var children = p.Converter.GetProperties(value);
                if (children != null)
                    foreach (PropertyDescriptor c in children)
                    {
                        object v = null;
                        try { v = c.GetValue(value); } catch { }
                        row.ChildRows.Add(MakeRow(c, row, path + "." + c.Name, v, depth + 1));
                    }
            }
            return row;
        }

        private GridItem FindGridItem(string key)
        {
            var root = key == null ? null : SelectedGridItem;
            while (root?.Parent != null) root = root.Parent;
            return root == null ? null : WalkItems(root).FirstOrDefault(i => KeyOf(i) == key);
        }

        private static IEnumerable<GridItem> WalkItems(GridItem item)
        {
            yield return item;
            foreach (GridItem c in item.GridItems)
                foreach (var d in WalkItems(c)) yield return d;
        }

        private static string KeyOf(GridItem item)
        {
            if (item == null) return null;
            if (item.GridItemType == GridItemType.Category) return CategoryName(item.Label);
            return (item.PropertyDescriptor as RowDescriptor)?.Path;
        }

        private void OnGridItemChanged(GridItem item)
        {
            if (settingObject) return;
            var key = KeyOf(item);
            var row = key == null ? null : AllRows().FirstOrDefault(r => r.Key == key);
            if (row == focusedRow) return;
            focusedRow = row;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(row));
            if (row != null) RowChanged?.Invoke(this, new RowChangedEventArgs(row));
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.DoubleClick += (s, a) => OnDoubleClick(a);
            e.Control.MouseDoubleClick += (s, a) => OnDoubleClick(a);
            e.Control.Paint += (s, a) => CheckExpansion();
        }

        /// <summary>Notices rows the user expanded or collapsed (the PropertyGrid tells no one): raises RowChanged and refreshes.</summary>
        private void CheckExpansion()
        {
            if (settingObject || refreshQueued) return;
            var root = SelectedGridItem;
            while (root?.Parent != null) root = root.Parent;
            if (root == null) return;
            var changed = new List<string>();
            foreach (var item in WalkItems(root).Where(i => i.Expandable && i.GridItemType == GridItemType.Property))
            {
                var key = KeyOf(item);
                if (key != null && item.Expanded != expanded.Contains(key))
                {
                    if (item.Expanded) expanded.Add(key); else expanded.Remove(key);
                    changed.Add(key);
                }
            }
            if (changed.Count == 0) return;
            foreach (var row in AllRows().Where(r => changed.Contains(r.Key)).ToList())
                RowChanged?.Invoke(this, new RowChangedEventArgs(row));
            QueueRefresh();
        }

        private static object ConvertTo(PropertyDescriptor p, object value)
        {
            if (value == null || p.PropertyType.IsInstanceOfType(value)) return value;
            if (p.PropertyType.IsEnum) return value is string s ? Enum.Parse(p.PropertyType, s) : Enum.ToObject(p.PropertyType, value);
            if (p.Converter != null && p.Converter.CanConvertFrom(value.GetType())) return p.Converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
            return Convert.ChangeType(value, p.PropertyType, CultureInfo.CurrentCulture);
        }

        internal void OnValueChanging(string path, int record, object value)
            => CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(GetRowByFieldName(path), record, value));

        internal void OnValueChanged(string path, int record, object value)
        {
            BuildRows();
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(GetRowByFieldName(path), record, value));
            QueueRefresh();
        }

        internal int RecordOf(object component) => Array.IndexOf(objects, component);

        /// <summary>
        /// BeginInit and EndInit do nothing in this stub. In DevExpress they hold back layout and
        /// updates until initialization ends.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>What the PropertyGrid is given: the selected object with its hidden rows left out.</summary>
        private sealed class RowFilter : ICustomTypeDescriptor
        {
            private readonly PropertyGridControl grid;
            internal readonly object Target;

            public RowFilter(PropertyGridControl grid, object target) { this.grid = grid; Target = target; }

            public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
                => grid.Filter(TypeDescriptor.GetProperties(Target, attributes), null);
            public PropertyDescriptorCollection GetProperties() => GetProperties(null);
            public object GetPropertyOwner(PropertyDescriptor pd) => Target;
            public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(Target);
            public string GetClassName() => TypeDescriptor.GetClassName(Target);
            public string GetComponentName() => TypeDescriptor.GetComponentName(Target);
            public TypeConverter GetConverter() => TypeDescriptor.GetConverter(Target);
            public EventDescriptor GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(Target);
            public PropertyDescriptor GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(Target);
            public object GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(Target, editorBaseType);
            public EventDescriptorCollection GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(Target, attributes);
            public EventDescriptorCollection GetEvents() => TypeDescriptor.GetEvents(Target);
            public override string ToString() => Target.ToString();
        }

        internal PropertyDescriptorCollection Filter(PropertyDescriptorCollection props, string parentPath)
        {
            var shown = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor p in props)
            {
                var path = parentPath == null ? p.Name : parentPath + "." + p.Name;
                if (hidden.Contains(path) || (parentPath == null && hidden.Contains(CategoryName(string.IsNullOrEmpty(p.Category) ? "Misc" : p.Category)))) continue;
                shown.Add(new RowDescriptor(this, p, path));
            }
            return new PropertyDescriptorCollection(shown.ToArray());
        }

        /// <summary>A property as one row: knows its field path, filters its children, reports value edits.</summary>
        private sealed class RowDescriptor : PropertyDescriptor
        {
            private readonly PropertyGridControl grid;
            private readonly PropertyDescriptor inner;
            internal readonly string Path;

            public RowDescriptor(PropertyGridControl grid, PropertyDescriptor inner, string path) : base(inner)
            {
                this.grid = grid;
                this.inner = inner;
                Path = path;
            }

            public override Type ComponentType => inner.ComponentType;
            public override bool IsReadOnly => inner.IsReadOnly;
            public override Type PropertyType => inner.PropertyType;
            public override bool CanResetValue(object component) => inner.CanResetValue(Unwrap(component));
            public override object GetValue(object component)
            {
                try { return inner.GetValue(Unwrap(component)); }
                catch { return null; } // a getter that throws (or an element of a 2-D array, which Mono's ArrayConverter can't read) shows empty
            }
            public override void ResetValue(object component) => inner.ResetValue(Unwrap(component));
            public override bool ShouldSerializeValue(object component) => inner.ShouldSerializeValue(Unwrap(component));
            public override object GetEditor(Type editorBaseType) => inner.GetEditor(editorBaseType);

            public override TypeConverter Converter
            {
                get
                {
                    var c = inner.Converter;
                    return c != null && c.GetPropertiesSupported() ? new ChildFilter(grid, c, Path) : c;
                }
            }

            public override void SetValue(object component, object value)
            {
                var target = Unwrap(component);
                int record = Math.Max(0, grid.RecordOf(target));
                grid.OnValueChanging(Path, record, value);
                inner.SetValue(target, value);
                grid.OnValueChanged(Path, record, value);
            }

            private static object Unwrap(object component) => component is RowFilter f ? f.Target : component;
        }

        /// <summary>Converter of an expandable value, giving only its shown child rows.</summary>
        private sealed class ChildFilter : TypeConverter
        {
            private readonly PropertyGridControl grid;
            private readonly TypeConverter inner;
            private readonly string path;

            public ChildFilter(PropertyGridControl grid, TypeConverter inner, string path) { this.grid = grid; this.inner = inner; this.path = path; }

            public override bool GetPropertiesSupported(ITypeDescriptorContext context) => true;
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
                => grid.Filter(inner.GetProperties(context, value, attributes) ?? PropertyDescriptorCollection.Empty, path);
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => inner.CanConvertFrom(context, sourceType);
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => inner.CanConvertTo(context, destinationType);
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => inner.ConvertFrom(context, culture, value);
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) => inner.ConvertTo(context, culture, value, destinationType);
            public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) => inner.GetCreateInstanceSupported(context);
            public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) => inner.CreateInstance(context, propertyValues);
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => inner.GetStandardValuesSupported(context);
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => inner.GetStandardValuesExclusive(context);
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) => inner.GetStandardValues(context);
            public override bool IsValid(ITypeDescriptorContext context, object value) => inner.IsValid(context, value);
        }
    }

    /// <summary>Shows the caption and description of its property grid's focused row.</summary>
    public class PropertyDescriptionControl : Panel
    {
        private readonly Label caption = new Label { Dock = DockStyle.Top, Height = 18 };
        private readonly Label description = new Label { Dock = DockStyle.Fill };
        private PropertyGridControl grid;

        public PropertyDescriptionControl()
        {
            Controls.Add(description);
            Controls.Add(caption);
        }

        public DescriptionAppearance Appearance { get; } = new DescriptionAppearance();

        public PropertyGridControl PropertyGrid
        {
            get => grid;
            set
            {
                grid = value;
                // Each time this setter is given a grid, a new handler is added, and no earlier
                // one is removed.
                if (value != null) value.SelectedGridItemChanged += (s, e) => Show(e.NewSelection);
            }
        }

        private void Show(GridItem item)
        {
            caption.Text = item?.Label ?? string.Empty;
            description.Text = item?.PropertyDescriptor?.Description ?? string.Empty;
            caption.Font = Appearance.Caption.Font ?? new Font(Font, FontStyle.Bold);
            if (!Appearance.Caption.ForeColor.IsEmpty) caption.ForeColor = Appearance.Caption.ForeColor;
            if (Appearance.Description.Font != null) description.Font = Appearance.Description.Font;
            if (!Appearance.Description.ForeColor.IsEmpty) description.ForeColor = Appearance.Description.ForeColor;
        }

        public class DescriptionAppearance
        {
            public AppearanceObject Caption { get; } = new AppearanceObject();
            public AppearanceObject Description { get; } = new AppearanceObject();
        }
    }
}
