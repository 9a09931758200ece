// Stands in for DevExpress WinForms: namespaces DevExpress.Utils (appearance, formats, Svg, Layout.TablePanel,
// UI.CollectionEditor), DevExpress.Skins, DevExpress.LookAndFeel, DevExpress.Data and DevExpress.Export.
// Appearance and skins are plain properties; TablePanel lays out on a TableLayoutPanel; the collection editor
// is a working list editor (items list, property grid, Add/Remove).
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum GroupStyle { Default, Light, Title, Card, Inherited }
    public enum Locations { Default, Left, Top, Right, Bottom }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
    }

    public class AppearanceObject
    {
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Font Font { get; set; }
        public FontStyle FontStyleDelta { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
    }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; }

        public string Format(object value)
        {
            if (value == null) return string.Empty;
            if (FormatType == FormatType.None || string.IsNullOrEmpty(FormatString) || !(value is IFormattable f)) return value.ToString();
            return FormatString.Contains("{") ? string.Format(FormatString, value) : f.ToString(FormatString, null);
        }
    }

    public class ImageCollectionOptions
    {
        public Image Image { get; set; }
        public Image LargeImage { get; set; }
        public Svg.SvgImage SvgImage { get; set; }
        public Icon Icon { get; set; }
        public DefaultBoolean AllowGlyphSkinning { get; set; }
        public DevExpress.XtraEditors.ImageLocation Location { get; set; }
        public ImageCollectionOptions ItemNormal => this;
        public Padding ImagePadding { get; set; }
    }
}

namespace DevExpress.Utils.Svg
{
    /// <summary>An SVG image; forms' resources make it from its file (nothing draws it).</summary>
    public class SvgImage
    {
        /// <summary>
        /// The stream is ignored in this stub, unlike DevExpress, where the SVG image is read from
        /// it.
        /// </summary>
        public SvgImage(System.IO.Stream stream) { }
    }
}

namespace DevExpress.Utils.Drawing
{
    public enum ImageLayoutMode { Default, Squeeze, Stretch, ZoomInside }
}

namespace DevExpress.Utils.Layout
{
    public enum TablePanelEntityStyle { Absolute, Relative, AutoSize }

    public class TablePanelColumn
    {
        public TablePanelColumn(TablePanelEntityStyle style, float width) { Style = style; Width = width; }
        public TablePanelEntityStyle Style { get; set; }
        public float Width { get; set; }
    }

    public class TablePanelRow
    {
        public TablePanelRow(TablePanelEntityStyle style, float height) { Style = style; Height = height; }
        public TablePanelEntityStyle Style { get; set; }
        public float Height { get; set; }
    }

    /// <summary>Panel laying its controls out in columns and rows (a TableLayoutPanel).</summary>
    public class TablePanel : TableLayoutPanel, ISupportInitialize
    {
        public EntityCollection<TablePanelColumn> Columns { get; }
        public EntityCollection<TablePanelRow> Rows { get; }

        public TablePanel()
        {
            Columns = new EntityCollection<TablePanelColumn>(c =>
            {
                // In this stub, AutoSize maps to a percent style like Relative, unlike DevExpress,
                // which sizes AutoSize columns and rows to their content.
                ColumnCount = ColumnStyles.Add(new ColumnStyle(c.Style == TablePanelEntityStyle.Absolute ? SizeType.Absolute : SizeType.Percent, c.Width)) + 1;
            });
            Rows = new EntityCollection<TablePanelRow>(r =>
            {
                RowCount = RowStyles.Add(new RowStyle(r.Style == TablePanelEntityStyle.Absolute ? SizeType.Absolute : SizeType.Percent, r.Height)) + 1;
            });
        }

        public new void SetColumn(Control control, int column) => base.SetColumn(control, column);
        public new void SetRow(Control control, int row) => base.SetRow(control, row);
        public new void SetColumnSpan(Control control, int span) => base.SetColumnSpan(control, span);

        public void BeginInit() { }
        public void EndInit() { }

        public class EntityCollection<T> : System.Collections.ObjectModel.Collection<T>
        {
            private readonly Action<T> added;
            internal EntityCollection(Action<T> added) { this.added = added; }
            public void AddRange(T[] items) { foreach (var i in items) Add(i); }
            protected override void InsertItem(int index, T item) { base.InsertItem(index, item); added(item); }
        }
    }
}

namespace DevExpress.Utils.UI
{
    /// <summary>Panel of the collection editor form holding its inner layout (items tree, buttons, property grid).</summary>
    public class CollectionEditorContentControl : UserControl
    {
    }

    /// <summary>
    /// Modal collection editor. Items is the edited list itself; Add asks CreateInstance and GetObjectsFromInstance
    /// for the objects to add, Remove asks CanRemoveInstance and DisposeInstance, OK hands the items to SetItems.
    /// </summary>
    public class CollectionEditor : UITypeEditor
    {
        public CollectionEditor(Type type) { CollectionType = type; }

        public Type CollectionType { get; }
        protected ITypeDescriptorContext Context { get; private set; }
        protected IList Items { get; private set; }
        internal object EditingValue;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Context = context;
            EditingValue = value;
            Items = value as IList ?? new ArrayList();
            using (var form = CreateCollectionForm(provider))
            {
                if (form.ShowDialog() == DialogResult.OK)
                    return SetItems(value, Items.Cast<object>().ToArray());
            }
            return value;
        }

        protected virtual CollectionEditorFormBase CreateCollectionForm(IServiceProvider serviceProvider)
            => new CollectionEditorFormBase(serviceProvider, this);

        protected virtual Type CreateCollectionItemType()
        {
            var t = CollectionType;
            if (t.IsArray) return t.GetElementType();
            var item = t.GetProperty("Item", new[] { typeof(int) });
            return item?.PropertyType ?? typeof(object);
        }

        protected virtual object CreateInstance(Type itemType)
            => itemType.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(itemType) : null;

        protected virtual IList GetObjectsFromInstance(object instance) => new ArrayList { instance };

        protected virtual object SetItems(object editValue, object[] value)
        {
            if (editValue is IList list && !list.IsFixedSize && !ReferenceEquals(list, value))
            {
                var copy = value.ToArray();
                list.Clear();
                foreach (var v in copy) list.Add(v);
            }
            return editValue;
        }

        protected virtual string GetItemName(object item, int index) => item?.ToString() ?? string.Empty;

        protected virtual bool CanRemoveInstance(object value, int count) => true;

        protected virtual void DisposeInstance(object instance) { }

        internal void AddItem()
        {
            var created = CreateInstance(CreateCollectionItemType());
            var objects = GetObjectsFromInstance(created);
            if (objects == null) return;
            foreach (var o in objects)
                if (o != null) Items.Add(o);
        }

        internal void RemoveItem(object item)
        {
            if (item == null || !CanRemoveInstance(item, Items.Count)) return;
            Items.Remove(item);
            DisposeInstance(item);
        }

        internal string ItemName(object item, int index) => GetItemName(item, index);
        internal IList CurrentItems => Items;
    }

    /// <summary>The collection editor window: outer layout → content control → inner layout with the controls.</summary>
    public class CollectionEditorFormBase : Form
    {
        private readonly CollectionEditor editor;
        private readonly DevExpress.XtraTreeList.Native.XtraTreeView tree = new DevExpress.XtraTreeList.Native.XtraTreeView();
        private readonly DevExpress.XtraReports.Design.PropertyGridUserControl props = new DevExpress.XtraReports.Design.PropertyGridUserControl();

        public CollectionEditorFormBase(IServiceProvider serviceProvider, CollectionEditor editor)
        {
            this.editor = editor;
            Text = "Collection Editor";
            Size = new Size(640, 460);
            StartPosition = FormStartPosition.CenterParent;

            var addButton = new DevExpress.XtraEditors.SimpleButton { Text = "Add", Dock = DockStyle.Bottom };
            var removeButton = new DevExpress.XtraEditors.SimpleButton { Text = "Remove", Dock = DockStyle.Bottom };
            var okButton = new DevExpress.XtraEditors.SimpleButton { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            tree.Dock = DockStyle.Left;
            tree.Width = 220;
            props.Dock = DockStyle.Fill;

            var inner = new DevExpress.XtraLayout.LayoutControl { Dock = DockStyle.Fill };
            inner.Controls.Add(props);
            inner.Controls.Add(tree);
            inner.Controls.Add(addButton);
            inner.Controls.Add(removeButton);
            inner.Controls.Add(okButton);
            var content = new CollectionEditorContentControl { Dock = DockStyle.Fill };
            content.Controls.Add(inner);
            var outer = new DevExpress.XtraLayout.LayoutControl { Dock = DockStyle.Fill };
            outer.Controls.Add(content);
            Controls.Add(outer);
            AcceptButton = okButton;

            addButton.Click += (s, e) => { editor.AddItem(); FillTree(); };
            removeButton.Click += (s, e) => { editor.RemoveItem(tree.FocusedNode?.Tag); props.PropertyGridControl.SelectedObject = null; FillTree(); };
            tree.FocusedNodeChanged += (s, e) => props.PropertyGridControl.SelectedObject = tree.FocusedNode?.Tag;
            Load += (s, e) => FillTree();
        }

        private void FillTree()
        {
            tree.Nodes.Clear();
            var items = editor.CurrentItems;
            if (items == null) return;
            for (int i = 0; i < items.Count; i++)
                tree.AppendNode(new object[] { editor.ItemName(items[i], i) }, null).Tag = items[i];
        }
    }
}

namespace DevExpress.Utils.Extensions { internal static class NamespaceAnchor { } }
namespace DevExpress.Utils.CommonDialogs { internal static class NamespaceAnchor { } }
namespace DevExpress.Utils.Design { internal static class NamespaceAnchor { } }
namespace DevExpress.Utils.Filtering { internal static class NamespaceAnchor { } }
namespace DevExpress.Utils.Serializing { internal static class NamespaceAnchor { } }
namespace DevExpress.Utils.Serializing.Helpers { internal static class NamespaceAnchor { } }

namespace DevExpress.Skins
{
    public class SkinPaddingEdges
    {
        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
    }
}

namespace DevExpress.LookAndFeel
{
    /// <summary>Skin settings of a form; kept as plain values.</summary>
    public class UserLookAndFeel
    {
        public string SkinName { get; private set; } = "Default";
        public bool UseDefaultLookAndFeel { get; set; } = true;
        /// <summary>
        /// This stub only stores the name, unlike DevExpress, where setting the skin style also
        /// repaints the controls with that skin.
        /// </summary>
        public void SetSkinStyle(string skinName) { SkinName = skinName; }
    }
}

namespace DevExpress.Data
{
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
}

namespace DevExpress.Data.Mask
{
    public class NumericMaskManager
    {
    }
}

namespace DevExpress.Data.Filtering { internal static class NamespaceAnchor { } }

namespace DevExpress.Export
{
    public enum ClipboardMode { Default, PlainText, Formatted }
}

namespace DevExpress.Charts.Native { internal static class NamespaceAnchor { } }
namespace DevExpress.CodeParser { internal static class NamespaceAnchor { } }
namespace DevExpress.Map.Native { internal static class NamespaceAnchor { } }
namespace DevExpress.Pdf.Native.BouncyCastle.Utilities { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraPrinting.Native { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraRichEdit.API.Native { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraRichEdit.Export.Rtf { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraRichEdit.Handlers { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraRichEdit.Model { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraReports.Parameters { internal static class NamespaceAnchor { } }
