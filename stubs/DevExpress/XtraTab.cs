// Stands in for DevExpress WinForms: namespace DevExpress.XtraTab (tab control and tab pages).
// A page with PageVisible false is taken off the tab strip and put back in its place when shown again.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage
    {
        private bool pageVisible = true;

        public bool PageVisible
        {
            get => pageVisible;
            set
            {
                if (pageVisible == value) return;
                pageVisible = value;
                (Owner ?? Parent as XtraTabControl)?.ShowPage(this, value);
            }
        }

        internal XtraTabControl Owner { get; set; }
    }

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        private readonly List<XtraTabPage> pages = new List<XtraTabPage>();

        public XtraTabControl()
        {
            ControlAdded += (s, e) => { if (e.Control is XtraTabPage p && !pages.Contains(p)) { pages.Add(p); p.Owner = this; } };
        }

        public XtraTabPage SelectedTabPage { get => SelectedTab as XtraTabPage; set => SelectedTab = value; }
        public int SelectedTabPageIndex { get => SelectedIndex; set => SelectedIndex = value; }

        internal void ShowPage(XtraTabPage page, bool visible)
        {
            if (!visible) { TabPages.Remove(page); return; }
            var shown = pages.Where(p => p.PageVisible).ToList();
            TabPages.Insert(shown.IndexOf(page), page);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
