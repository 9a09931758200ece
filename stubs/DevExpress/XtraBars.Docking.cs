// Stands in for DevExpress WinForms: namespaces DevExpress.XtraBars.Docking and DevExpress.XtraBars.Docking2010.
// A dock panel is a captioned panel docked to a side of its form; its container fills it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking
{
    /// <summary>
    /// DevExpress docking is imitated with plain WinForms panels. DockManager.AddPanel creates a
    /// 250 by 200 panel, lists it in RootPanels and adds it to Form when one is set. A dock panel
    /// that holds other dock panels splits its client height evenly among its visible ones and
    /// paints no caption of its own.
    /// </summary>
    public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }
    public enum DockVisibility { Visible, Hidden, AutoHide }

    public class DockPanelOptions
    {
        public bool AllowFloating { get; set; } = true;
        public bool ShowCloseButton { get; set; } = true;
        public Helpers.ResizeDirection ResizeDirection { get; set; }
    }

    /// <summary>Panel filling its dock panel.</summary>
    public class ControlContainer : Panel
    {
        public ControlContainer() { Dock = DockStyle.Fill; }
    }

    /// <summary>Captioned panel docked to one side; Visibility Hidden hides it.</summary>
    public class DockPanel : Panel
    {
        private DockingStyle dock = DockingStyle.Left;
        private DockVisibility visibility;

        public DockPanel()
        {
            Padding = new Padding(0, 20, 0, 0);
            base.Dock = DockStyle.Left;
        }

        public new DockingStyle Dock
        {
            get => dock;
            set
            {
                dock = value;
                // Float only undocks the panel inside its parent here; DevExpress moves a floating
                // panel into its own window.
                base.Dock = value == DockingStyle.Top ? DockStyle.Top : value == DockingStyle.Bottom ? DockStyle.Bottom
                    : value == DockingStyle.Right ? DockStyle.Right : value == DockingStyle.Fill ? DockStyle.Fill
                    : value == DockingStyle.Float ? DockStyle.None : DockStyle.Left;
            }
        }

        /// <summary>
        /// AutoHide leaves the panel fully shown here, whereas DevExpress collapses an auto-hidden
        /// panel to a tab on the form edge.
        /// </summary>
        public DockVisibility Visibility { get => visibility; set { visibility = value; Visible = value != DockVisibility.Hidden; } }
        public Guid ID { get; set; } = Guid.NewGuid();
        public Size OriginalSize { get; set; }
        public DockingStyle SavedDock { get; set; }
        public int SavedIndex { get; set; }
        public double SavedSizeFactor { get; set; }
        public bool FloatVertical { get; set; }
        public DockPanelOptions Options { get; } = new DockPanelOptions();

        /// <summary>A panel holding other dock panels (a panel container) shows them one above the other, with no caption of its own.</summary>
        private bool IsContainer => Controls.OfType<DockPanel>().Any();

        protected override void OnLayout(LayoutEventArgs e)
        {
            var kids = Controls.OfType<DockPanel>().Where(k => k.Visible).ToList();
            if (kids.Count > 0)
            {
                Padding = Padding.Empty;
                int h = ClientSize.Height / kids.Count;
                for (int i = 0; i < kids.Count; i++)
                {
                    kids[i].SetDockNone();
                    kids[i].Bounds = new Rectangle(0, i * h, ClientSize.Width, i == kids.Count - 1 ? ClientSize.Height - i * h : h);
                }
            }
            base.OnLayout(e);
        }

        private void SetDockNone() { if (base.Dock != DockStyle.None) base.Dock = DockStyle.None; }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (IsContainer) return;
            e.Graphics.FillRectangle(SystemBrushes.ActiveCaption, 0, 0, Width, 20);
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(4, 0, Width - 4, 20), SystemColors.ActiveCaptionText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }

    public class DockPanelCollection : List<DockPanel>
    {
        public void AddRange(DockPanel[] panels) => base.AddRange(panels);
    }

    public class DockManager : Component, ISupportInitialize
    {
        public DockManager() { }
        public DockManager(IContainer container) { container?.Add(this); }
        public DockManager(ContainerControl form) { Form = form; }

        public ContainerControl Form { get; set; }
        public DockPanelCollection RootPanels { get; } = new DockPanelCollection();
        public DockPanelCollection HiddenPanels { get; } = new DockPanelCollection();
        public List<string> TopZIndexControls { get; } = new List<string>();

        /// <summary>A new panel docked on the form.</summary>
        public DockPanel AddPanel(DockingStyle dock)
        {
            var panel = new DockPanel { Dock = dock, Width = 250, Height = 200 };
            RootPanels.Add(panel);
            Form?.Controls.Add(panel);
            return panel;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraBars.Docking.Helpers
{
    public enum ResizeDirection { None, Left, Top, Right, Bottom, All }
}

namespace DevExpress.XtraBars.Docking2010 { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraBars.Docking2010.Views { internal static class NamespaceAnchor { } }

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    public class DocumentGroup : Component, ISupportInitialize
    {
        public DocumentGroup() { }
        public DocumentGroup(IContainer container) { container?.Add(this); }
        public string Name { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}
