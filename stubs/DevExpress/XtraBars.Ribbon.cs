// Stands in for DevExpress WinForms: namespace DevExpress.XtraBars.Ribbon (ribbon form, ribbon, pages, groups,
// status bar, backstage view, recent items). The ribbon shows each page as a tab holding a tool strip; a group is
// a caption followed by its items, so every linked item can be clicked. The backstage view opens from a "File"
// button when the ribbon shows its application button.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars.Ribbon
{
    /// <summary>
    /// The ribbon, status bar and backstage view are rebuilt from NotifyingList collections. Each
    /// change raises Changed, which groups and pages pass up to the RibbonControl. There MarkDirty
    /// queues a single Rebuild on the UI thread once the handle exists, holding it back between
    /// BeginInit and EndInit. A status bar makes new views of all its links on every change.
    /// </summary>
    public enum RibbonControlColorScheme { Default, Yellow, Blue, Green, Orange, Red, Purple, Gray, DarkBlue }

    public class RibbonForm : Form
    {
        public RibbonControl Ribbon { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
        public ImageCollectionOptions IconOptions { get; } = new ImageCollectionOptions();
    }

    /// <summary>A list that tells its owner when it changes.</summary>
    public class NotifyingList<T> : List<T>
    {
        internal event EventHandler Changed;
        internal void Notify() => Changed?.Invoke(this, EventArgs.Empty);
        public new void Add(T item) { base.Add(item); Notify(); }
        public void AddRange(T[] items) { base.AddRange(items); Notify(); }
        public new void Insert(int index, T item) { base.Insert(index, item); Notify(); }
        public new bool Remove(T item) { var r = base.Remove(item); Notify(); return r; }
        public new void Clear() { base.Clear(); Notify(); }
    }

    public class RibbonPageGroup : Component
    {
        private string text;
        private bool visible = true;

        public RibbonPageGroup() { ItemLinks.Changed += (s, e) => Changed?.Invoke(this, e); }
        public RibbonPageGroup(string text) : this() { this.text = text; }

        internal event EventHandler Changed;

        public string Name { get; set; }
        public string Text { get => text; set { text = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool Visible { get => visible; set { visible = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool AllowTextClipping { get; set; }
        public DefaultBoolean CaptionButtonVisible { get; set; }
        public NotifyingList<BarItem> ItemLinks { get; } = new NotifyingList<BarItem>();
    }

    public class RibbonPage : Component
    {
        private string text;
        private bool visible = true;

        public RibbonPage() { Groups.Changed += (s, e) => Hook(); }
        public RibbonPage(string text) : this() { this.text = text; }

        internal event EventHandler Changed;

        public string Name { get; set; }
        public string Text { get => text; set { text = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool Visible { get => visible; set { visible = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public NotifyingList<RibbonPageGroup> Groups { get; } = new NotifyingList<RibbonPageGroup>();

        private void Hook()
        {
            foreach (var g in Groups) { g.Changed -= OnGroupChanged; g.Changed += OnGroupChanged; }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void OnGroupChanged(object sender, EventArgs e) => Changed?.Invoke(this, e);
    }

    public class RibbonEmptyAreaImageOptions
    {
        public Padding ImagePadding { get; set; }
    }

    /// <summary>Ribbon: one tab per visible page, each holding a tool strip of its groups and their items.</summary>
    public class RibbonControl : Control, ISupportInitialize
    {
        private const int RibbonHeight = 56;
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly ToolStrip caption = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        private bool dirty = true, initializing;
        private Control backstage;

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Controls.Add(tabs);
            Controls.Add(caption);
            Pages.Changed += (s, e) => { foreach (var p in Pages) { p.Changed -= OnPageChanged; p.Changed += OnPageChanged; } MarkDirty(); };
            CaptionBarItemLinks.Changed += (s, e) => MarkDirty();
            Items.Add(ExpandCollapseItem);
            Items.Add(SearchEditItem);
            Height = RibbonHeight;
        }

        public NotifyingList<RibbonPage> Pages { get; } = new NotifyingList<RibbonPage>();
        public NotifyingList<BarItem> Items { get; } = new NotifyingList<BarItem>();
        public NotifyingList<BarItem> CaptionBarItemLinks { get; } = new NotifyingList<BarItem>();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public BarButtonItem ExpandCollapseItem { get; } = new BarButtonItem { Visibility = BarItemVisibility.Never };
        public BarEditItem SearchEditItem { get; } = new BarEditItem { Visibility = BarItemVisibility.Never };
        public Control ApplicationButtonDropDownControl { get => backstage; set { backstage = value; MarkDirty(); } }
        public RibbonStatusBar StatusBar { get; set; }
        /// <summary>
        /// ColorScheme is only stored here and changes no colors, whereas DevExpress uses it to
        /// color the ribbon.
        /// </summary>
        public RibbonControlColorScheme ColorScheme { get; set; }
        public RibbonEmptyAreaImageOptions EmptyAreaImageOptions { get; } = new RibbonEmptyAreaImageOptions();
        public int MaxItemId { get; set; }
        public int OptionsMenuMinWidth { get; set; }
        public DefaultBoolean ShowApplicationButton { get; set; }

        private void OnPageChanged(object sender, EventArgs e) => MarkDirty();

        private void MarkDirty()
        {
            if (dirty) return;
            dirty = true;
            if (IsHandleCreated && !initializing) BeginInvoke((Action)Rebuild);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (dirty) Rebuild();
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
            => base.SetBoundsCore(x, y, width, CaptionVisible ? RibbonHeight + 25 : RibbonHeight, specified);

        private bool CaptionVisible => CaptionBarItemLinks.Count > 0 || (backstage != null && ShowApplicationButton != DefaultBoolean.False);

        private void Rebuild()
        {
            dirty = false;
            var selected = tabs.SelectedIndex;
            tabs.TabPages.Clear();
            foreach (var page in Pages.Where(p => p.Visible))
            {
                var tab = new TabPage(page.Text) { Tag = page };
                var strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, AutoSize = false };
                foreach (var group in page.Groups.Where(g => g.Visible))
                {
                    if (strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
                    strip.Items.Add(new ToolStripLabel(group.Text) { ForeColor = SystemColors.HotTrack, Font = new Font(strip.Font, FontStyle.Italic) });
                    foreach (var item in group.ItemLinks) strip.Items.Add(item.CreateView());
                }
                tab.Controls.Add(strip);
                tabs.TabPages.Add(tab);
            }
            if (selected >= 0 && selected < tabs.TabPages.Count) tabs.SelectedIndex = selected;

            caption.Items.Clear();
            if (backstage != null && ShowApplicationButton != DefaultBoolean.False)
            {
                var file = new ToolStripButton("File");
                file.Click += (s, e) => { backstage.Dock = DockStyle.Fill; backstage.Visible = !backstage.Visible; if (backstage.Visible) backstage.BringToFront(); };
                caption.Items.Add(file);
            }
            foreach (var item in CaptionBarItemLinks) caption.Items.Add(item.CreateView());
            caption.Visible = CaptionVisible;
            Height = 0;
        }

        public void BeginInit() => initializing = true;

        public void EndInit()
        {
            initializing = false;
            if (dirty && IsHandleCreated) Rebuild();
        }
    }

    /// <summary>Status bar of a ribbon form; shows its item links.</summary>
    public class RibbonStatusBar : StatusStrip
    {
        public RibbonStatusBar()
        {
            ItemLinks.Changed += (s, e) => { Items.Clear(); foreach (var i in ItemLinks) Items.Add(i.CreateView()); };
        }

        public RibbonControl Ribbon { get; set; }
        public NotifyingList<BarItem> ItemLinks { get; } = new NotifyingList<BarItem>();
    }

    public class BackstageViewItemImageOptions
    {
        public ImageCollectionOptions ItemNormal { get; } = new ImageCollectionOptions();
        public Image Image { get => ItemNormal.Image; set => ItemNormal.Image = value; }
    }

    public abstract class BackstageViewItemBase : Component
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public BackstageViewItemImageOptions ImageOptions { get; } = new BackstageViewItemImageOptions();
    }

    public class BackstageViewItemSeparator : BackstageViewItemBase
    {
    }

    public class BackstageViewTabItem : BackstageViewItemBase
    {
        public BackstageViewClientControl ContentControl { get; set; }
        /// <summary>
        /// Selected is only stored here; BackstageViewControl shows a tab only through SelectedTab
        /// or SelectedTabIndex, whereas in DevExpress setting Selected selects the tab.
        /// </summary>
        public bool Selected { get; set; }
    }

    public class BackstageViewClientControl : Panel
    {
    }

    /// <summary>Full-window "File" view: its tab items listed on the left, the selected tab's content on the right.</summary>
    public class BackstageViewControl : Panel, ISupportInitialize
    {
        private readonly FlowLayoutPanel menu = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 160, FlowDirection = FlowDirection.TopDown, BackColor = SystemColors.ControlDark };
        private BackstageViewTabItem selectedTab;

        public BackstageViewControl()
        {
            Visible = false;
            Controls.Add(menu);
            Items.Changed += (s, e) => FillMenu();
        }

        public NotifyingList<BackstageViewItemBase> Items { get; } = new NotifyingList<BackstageViewItemBase>();
        public Control OwnerControl { get; set; }
        public int SelectedTabIndex { get => Items.IndexOf(selectedTab); set { if (value >= 0 && value < Items.Count) SelectedTab = Items[value] as BackstageViewTabItem; } }

        public BackstageViewTabItem SelectedTab
        {
            get => selectedTab;
            set
            {
                selectedTab = value;
                foreach (var c in Controls.OfType<BackstageViewClientControl>()) c.Visible = value != null && c == value.ContentControl;
                if (value?.ContentControl != null) { value.ContentControl.Dock = DockStyle.Fill; value.ContentControl.BringToFront(); }
            }
        }

        private void FillMenu()
        {
            menu.Controls.Clear();
            foreach (var item in Items)
            {
                if (item is BackstageViewItemSeparator) { menu.Controls.Add(new Label { Height = 2, Width = 150, BorderStyle = BorderStyle.Fixed3D }); continue; }
                var b = new Button { Text = item.Caption, Width = 150, FlatStyle = FlatStyle.Flat };
                var it = item;
                b.Click += (s, e) => { if (it is BackstageViewTabItem t) SelectedTab = t; };
                menu.Controls.Add(b);
            }
        }

        public void BeginInit() { }
        public void EndInit() => SelectedTab = selectedTab;
    }

    public abstract class RecentItemBase : Component
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public BackstageViewItemImageOptions ImageOptions { get; } = new BackstageViewItemImageOptions();
    }

    public class RecentHyperlinkItem : RecentItemBase
    {
        public string Link { get; set; }
    }

    public class RecentStackPanel : RecentItemBase
    {
        public NotifyingList<RecentItemBase> Items { get; } = new NotifyingList<RecentItemBase>();
        public RecentItemBase SelectedItem { get; set; }
    }

    public class RecentTabItem : RecentItemBase
    {
        public RecentStackPanel TabPanel { get; set; }
    }

    public class RecentControlItemControlContainer : Panel
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class RecentControlContainerItem : RecentItemBase
    {
        public int ClientHeight { get; set; }
        public RecentControlItemControlContainer ControlContainer { get; set; }
    }

    /// <summary>Recent-items view: its title above the controls of its main panel's container items.</summary>
    public class RecentItemControl : Panel, ISupportInitialize
    {
        public RecentStackPanel MainPanel { get; set; }
        public RecentStackPanel DefaultContentPanel { get; set; }
        public RecentTabItem SelectedTab { get; set; }
        public int SplitterPosition { get; set; }
        public string Title { get; set; }
        public new DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }

        public void BeginInit() { }

        /// <summary>
        /// Only container items of MainPanel are laid out here, and only Title is added as a
        /// control. Hyperlink and tab items get no view, and SplitterPosition is only stored,
        /// whereas DevExpress lists those items and splits the control at SplitterPosition.
        /// </summary>
        public void EndInit()
        {
            if (MainPanel == null) return;
            foreach (var c in MainPanel.Items.OfType<RecentControlContainerItem>().Where(i => i.ControlContainer != null))
            {
                c.ControlContainer.Dock = DockStyle.Top;
                c.ControlContainer.Height = Math.Max(c.ClientHeight, c.ControlContainer.Height);
            }
            if (!string.IsNullOrEmpty(Title)) Controls.Add(new Label { Text = Title, Dock = DockStyle.Top, Font = new Font(Font.FontFamily, 14f) });
        }
    }
}

namespace DevExpress.XtraBars.Ribbon.Gallery
{
    public enum ItemCheckMode { None, SingleCheck, SingleRadio, Multiple }
}
