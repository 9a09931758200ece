// Stands in for DevExpress WinForms: namespace DevExpress.XtraBars (bar items, bar manager, popup menu).
// A bar item shows as a tool strip item wherever it is linked (ribbon group, sub menu, status bar, popup menu)
// and raises ItemClick (and CheckedChanged / EditValueChanged) when used.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// Each BarItem keeps every tool strip item made by CreateView, so one command can appear in
    /// several places. It copies caption, enabled state, visibility, hint, image and any set fore
    /// color into each one when it is created and again whenever Caption, Enabled, Visibility or
    /// Hint changes. BarSubItem rebuilds its drop-down from LinksPersistInfo each time it opens.
    /// BarEditItem keeps all its editors and EditValue in step, and a syncing flag stops the
    /// editors' own change events from feeding back.
    /// </summary>
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, object link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public object Link { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItemAppearance
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
    }

    /// <summary>A command; each place it is linked gets its own tool strip item, kept in step with it.</summary>
    public abstract class BarItem : Component
    {
        private string caption;
        private bool enabled = true;
        private BarItemVisibility visibility;
        private string hint;
        private readonly List<ToolStripItem> views = new List<ToolStripItem>();

        public string Name { get; set; }
        public int Id { get; set; }
        public BarManager Manager { get; set; }
        public ImageCollectionOptions ImageOptions { get; } = new ImageCollectionOptions();
        public BarItemAppearance ItemAppearance { get; } = new BarItemAppearance();
        /// <summary>
        /// AllowHtmlText is not applied here and captions are set as plain text, so tags show
        /// literally, whereas DevExpress renders HTML-style tags when it is True.
        /// </summary>
        public DefaultBoolean AllowHtmlText { get; set; }

        public string Caption { get => caption; set { caption = value; Update(); } }
        public bool Enabled { get => enabled; set { enabled = value; Update(); } }
        public BarItemVisibility Visibility { get => visibility; set { visibility = value; Update(); } }
        public string Hint { get => hint; set { hint = value; Update(); } }

        public event ItemClickEventHandler ItemClick;

        protected virtual void OnClick(ToolStripItem view) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, view));

        /// <summary>A new tool strip item showing this item.</summary>
        internal ToolStripItem CreateView()
        {
            var view = CreateViewCore();
            views.Add(view);
            UpdateView(view);
            return view;
        }

        protected virtual ToolStripItem CreateViewCore()
        {
            var b = new ToolStripButton();
            b.Click += (s, e) => OnClick(b);
            return b;
        }

        protected void Update() { foreach (var v in views) UpdateView(v); }

        protected virtual void UpdateView(ToolStripItem view)
        {
            view.Text = caption;
            view.Enabled = enabled;
            view.Visible = visibility != BarItemVisibility.Never && visibility != BarItemVisibility.OnlyInCustomizing;
            view.ToolTipText = hint;
            view.Image = ImageOptions.Image;
            if (!ItemAppearance.Normal.ForeColor.IsEmpty) view.ForeColor = ItemAppearance.Normal.ForeColor;
        }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) { Manager = manager; Caption = caption; manager?.Items.Add(this); }
    }

    public class BarCheckItem : BarItem
    {
        private bool isChecked;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                Update();
                CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, null));
            }
        }

        public event ItemClickEventHandler CheckedChanged;

        protected override void OnClick(ToolStripItem view)
        {
            Checked = !Checked;
            base.OnClick(view);
        }

        protected override void UpdateView(ToolStripItem view)
        {
            base.UpdateView(view);
            if (view is ToolStripButton b) b.Checked = isChecked;
        }
    }

    public class BarToggleSwitchItem : BarCheckItem
    {
        protected override void UpdateView(ToolStripItem view)
        {
            base.UpdateView(view);
            // Shown here as a checked button with an On or Off suffix, not the sliding switch
            // DevExpress draws.
            view.Text = Caption + (Checked ? " [On]" : " [Off]");
        }
    }

    public class BarStaticItem : BarItem
    {
        protected override ToolStripItem CreateViewCore() => new ToolStripLabel();
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) { Item = item; }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }

    /// <summary>Drop-down holding links to other items.</summary>
    public class BarSubItem : BarItem
    {
        public List<LinkPersistInfo> LinksPersistInfo { get; } = new List<LinkPersistInfo>();

        public void AddItem(BarItem item) => LinksPersistInfo.Add(new LinkPersistInfo(item));

        protected override ToolStripItem CreateViewCore()
        {
            var d = new ToolStripDropDownButton();
            d.DropDownOpening += (s, e) =>
            {
                d.DropDownItems.Clear();
                foreach (var l in LinksPersistInfo)
                {
                    if (l.BeginGroup) d.DropDownItems.Add(new ToolStripSeparator());
                    d.DropDownItems.Add(l.Item.CreateView());
                }
            };
            d.DropDownItems.Add(new ToolStripSeparator());
            return d;
        }
    }

    /// <summary>An editor placed in a bar; Edit decides which editor is shown, EditValue is its value.</summary>
    public class BarEditItem : BarItem
    {
        private object editValue;
        private bool syncing;
        private Control changingEditor;
        private readonly List<Control> editors = new List<Control>();

        public RepositoryItem Edit { get; set; }
        public int EditWidth { get; set; } = 100;

        public object EditValue
        {
            get => editValue;
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                syncing = true;
                try { foreach (var c in editors) SetEditorValue(c, value); }
                finally { syncing = false; }
                EditValueChanged?.Invoke(this, EventArgs.Empty);
                Edit?.RaiseEditValueChanged(changingEditor ?? (object)this);
            }
        }

        public event EventHandler EditValueChanged;

        protected override ToolStripItem CreateViewCore()
        {
            var editor = CreateEditor();
            editor.Width = EditWidth;
            SetEditorValue(editor, editValue);
            editors.Add(editor);
            var panel = new Panel { Width = EditWidth + 64, Height = Math.Max(22, editor.Height) };
            var label = new Label { Text = Caption, AutoSize = false, Bounds = new Rectangle(0, 0, 60, panel.Height), TextAlign = ContentAlignment.MiddleRight };
            editor.Bounds = new Rectangle(64, 0, EditWidth, editor.Height);
            panel.Controls.Add(editor);
            panel.Controls.Add(label);
            return new ToolStripControlHost(panel) { AutoSize = false, Size = panel.Size };
        }

        protected override void UpdateView(ToolStripItem view)
        {
            base.UpdateView(view);
            view.Text = null;
            if (view is ToolStripControlHost h && h.Control.Controls.Count > 1) h.Control.Controls[1].Text = Caption;
        }

        private Control CreateEditor()
        {
            Control c;
            switch (Edit)
            {
                case RepositoryItemSpinEdit _:
                    // a text box: Mono does not draw a NumericUpDown inside a tool strip
                    var se = new TextEdit();
                    se.EditValueChanged += (s, e) => { if (decimal.TryParse(se.Text, out var d)) FromEditor(se, d); };
                    c = se; break;
                case RepositoryItemComboBox combo:
                    var cb = new ComboBoxEdit();
                    cb.Properties.Items.AddRange(combo.Items);
                    cb.EditValueChanged += (s, e) => FromEditor(cb, cb.EditValue);
                    c = cb; break;
                case RepositoryItemToggleSwitch toggle:
                    var ts = new ToggleSwitch();
                    ts.Properties.OnText = toggle.OnText; ts.Properties.OffText = toggle.OffText;
                    ts.EditValueChanged += (s, e) => FromEditor(ts, ts.IsOn);
                    c = ts; break;
                case RepositoryItemZoomTrackBar zoom:
                    var tb = new ZoomTrackBarControl { AutoSize = false, Height = 22 };
                    tb.Properties.Minimum = zoom.Minimum; tb.Properties.Maximum = zoom.Maximum;
                    tb.LargeChange = zoom.LargeChange;
                    tb.EditValueChanged += (s, e) => FromEditor(tb, tb.Value);
                    c = tb; break;
                case RepositoryItemTimeEdit _:
                // RepositoryItemDateEdit also gets a plain text box here instead of the DevExpress
                // calendar drop-down, and SetEditorValue writes any DateTime as HH:mm:ss, which
                // drops its date part.
                case RepositoryItemDateEdit _:
                    var te = new TextEdit();
                    te.EditValueChanged += (s, e) => { if (DateTime.TryParse(te.Text, out var t)) FromEditor(te, t); };
                    c = te; break;
                case RepositoryItemRadioGroup radio:
                    var rg = new RadioGroup { Height = 22 };
                    rg.Properties.Items.AddRange(radio.Items.ToArray());
                    rg.EditValueChanged += (s, e) => FromEditor(rg, rg.EditValue);
                    c = rg; break;
                case RepositoryItemCheckedComboBoxEdit check:
                    var cc = new CheckedComboBoxEdit();
                    cc.Properties.Items.AddRange(check.Items.ToArray());
                    cc.EditValueChanged += (s, e) => FromEditor(cc, cc.EditValue);
                    c = cc; break;
                default:
                    var tx = new TextEdit();
                    tx.EditValueChanged += (s, e) => FromEditor(tx, tx.Text);
                    c = tx; break;
            }
            c.Enabled = Enabled;
            return c;
        }

        /// <summary>A value typed into one of the item's editors (the repository item's handlers get that editor as sender).</summary>
        private void FromEditor(Control editor, object value)
        {
            if (syncing) return;
            changingEditor = editor;
            try { EditValue = value; }
            finally { changingEditor = null; }
        }

        private static void SetEditorValue(Control c, object value)
        {
            switch (c)
            {
                case ComboBoxEdit cb: cb.EditValue = value; break;
                case ToggleSwitch ts: ts.IsOn = value != null && Convert.ToBoolean(value); break;
                case ZoomTrackBarControl tb: if (value != null) tb.EditValue = value; break;
                case RadioGroup rg: rg.EditValue = value; break;
                case TextEdit tx: tx.Text = value is DateTime t ? t.ToString("HH:mm:ss") : value?.ToString() ?? string.Empty; break;
            }
        }
    }

    public class GalleryOptions
    {
        public bool AllowHoverImages { get; set; }
        public int ColumnCount { get; set; }
        public bool FixedHoverImageSize { get; set; }
        public Size ImageSize { get; set; }
        public DevExpress.XtraBars.Ribbon.Gallery.ItemCheckMode ItemCheckMode { get; set; }
        public DevExpress.Utils.Drawing.ImageLayoutMode ItemImageLayout { get; set; }
        public DevExpress.Utils.Locations ItemImageLocation { get; set; }
        public DevExpress.Skins.SkinPaddingEdges ItemImagePadding { get; set; }
        public DefaultBoolean ScaleImages { get; set; }
    }

    /// <summary>Skin chooser; shown as a plain button (skins are not drawn).</summary>
    public class SkinRibbonGalleryBarItem : BarItem
    {
        public GalleryOptions Gallery { get; } = new GalleryOptions();
    }

    public class BarManager : Component, ISupportInitialize
    {
        public BarManager() { }
        public BarManager(IContainer container) { container?.Add(this); }
        /// <summary>
        /// Form is only stored and no bars are created or shown, whereas the DevExpress BarManager
        /// displays its bars on that form.
        /// </summary>
        public Control Form { get; set; }
        public List<BarItem> Items { get; } = new List<BarItem>();
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Context menu of bar items.</summary>
    public class PopupMenu : Component
    {
        private readonly List<BarItem> items = new List<BarItem>();

        public PopupMenu() { }
        public PopupMenu(IContainer container) { container?.Add(this); }

        public BarManager Manager { get; set; }

        public void AddItem(BarItem item) => items.Add(item);

        public void ShowPopup(Point screenPoint)
        {
            var menu = new ContextMenuStrip();
            foreach (var i in items) menu.Items.Add(i.CreateView());
            menu.Show(screenPoint);
        }
    }
}

namespace DevExpress.XtraBars.Navigation
{
    public enum AccordionControlViewType { Standard, HamburgerMenu }
    public enum ElementStyle { Group, Item }

    public class OptionsMinimizing
    {
        public DefaultBoolean AllowMinimizeMode { get; set; }
    }

    public class AccordionControlElementCollection : List<AccordionControlElement>
    {
        internal event EventHandler Changed;
        public new void Add(AccordionControlElement e) { base.Add(e); Changed?.Invoke(this, EventArgs.Empty); }
        public void AddRange(AccordionControlElement[] items) { base.AddRange(items); Changed?.Invoke(this, EventArgs.Empty); }
    }

    public class AccordionControlElement : Component
    {
        public AccordionControlElement() { }
        public AccordionControlElement(ElementStyle style) { Style = style; }
        public string Name { get; set; }
        public string Text { get; set; }
        public bool Expanded { get; set; }
        public ElementStyle Style { get; set; }
        public AccordionControlElementCollection Elements { get; } = new AccordionControlElementCollection();
        public event EventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Navigation list; its elements show as a tree, clicking an element raises its Click.</summary>
    public class AccordionControl : TreeView, ISupportInitialize
    {
        public AccordionControl()
        {
            Elements.Changed += (s, e) => Rebuild();
        }

        public AccordionControlElementCollection Elements { get; } = new AccordionControlElementCollection();
        /// <summary>
        /// ViewType and OptionsMinimizing are only stored, so a HamburgerMenu view looks the same
        /// as the Standard tree here, unlike DevExpress, which draws a collapsible side menu.
        /// </summary>
        public AccordionControlViewType ViewType { get; set; }
        public OptionsMinimizing OptionsMinimizing { get; } = new OptionsMinimizing();

        private void Rebuild()
        {
            Nodes.Clear();
            foreach (var e in Elements) Nodes.Add(ToNode(e));
        }

        private static TreeNode ToNode(AccordionControlElement e)
        {
            var n = new TreeNode(e.Text) { Tag = e };
            foreach (var c in e.Elements) n.Nodes.Add(ToNode(c));
            if (e.Expanded) n.Expand();
            return n;
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            (e.Node.Tag as AccordionControlElement)?.RaiseClick();
        }

        public void BeginInit() { }
        public void EndInit() => Rebuild();
    }
}
