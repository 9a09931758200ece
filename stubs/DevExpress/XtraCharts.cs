// Stands in for DevExpress WinForms: namespace DevExpress.XtraCharts. The chart holds its series and points
// and draws them as plain (stacked or side-by-side) bars with axis titles and a legend.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    /// <summary>
    /// ChartControl keeps its series in a SeriesCollection that repaints the control on every Add,
    /// Remove or Clear. OnPaint takes the visible series, groups their points by argument text in
    /// first-seen order, and scales bars to the largest point value, or to the largest positive
    /// stacked total when every visible series is StackedBar. Series colors come from an
    /// eight-color palette, with the legend drawn in the same colors. Legend alignment, axis
    /// aggregation and other view-type settings are only stored.
    /// </summary>
    public enum ViewType { Bar, StackedBar, Line, Pie, Point, Area, Gantt }
    public enum AggregateFunction { None, Average, Sum, Minimum, Maximum, Count }
    public enum LegendAlignmentHorizontal { Left, LeftOutside, Center, Right, RightOutside }
    public enum LegendAlignmentVertical { Top, TopOutside, Center, Bottom, BottomOutside }
    public enum LegendDirection { TopToBottom, BottomToTop, LeftToRight, RightToLeft }
    public enum SortingMode { None, Ascending, Descending }

    public class SeriesPoint
    {
        public SeriesPoint(string argument, double value) { Argument = argument; Value = value; }
        /// <summary>
        /// The DateTime becomes text in the "g" format, so these points are plotted as categories,
        /// unlike DevExpress, which keeps DateTime arguments on a date-time scale.
        /// </summary>
        public SeriesPoint(DateTime argument, double value) { Argument = argument.ToString("g"); Value = value; }
        public string Argument { get; }
        public double Value { get; }
    }

    public class Series
    {
        public Series() { }
        public Series(string name, ViewType view) { Name = name; View = view; }
        public string Name { get; set; }
        public ViewType View { get; set; }
        public bool Visible { get; set; } = true;
        public DefaultBoolean LabelsVisibility { get; set; }
        public List<SeriesPoint> Points { get; } = new List<SeriesPoint>();
    }

    public class SeriesCollection : IEnumerable<Series>
    {
        private readonly List<Series> list = new List<Series>();
        private readonly Control owner;
        internal SeriesCollection(Control owner) { this.owner = owner; }
        public int Count => list.Count;
        public Series this[int index] => list[index];
        public int Add(Series s) { list.Add(s); owner.Invalidate(); return list.Count - 1; }
        public void Remove(Series s) { list.Remove(s); owner.Invalidate(); }
        public void Clear() { list.Clear(); owner.Invalidate(); }
        public IEnumerator<Series> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public class AxisTitle { public string Text { get; set; } }
    public class DateTimeScaleOptions { public AggregateFunction AggregateFunction { get; set; } }

    public class Axis
    {
        public AxisTitle Title { get; } = new AxisTitle();
        public DateTimeScaleOptions DateTimeScaleOptions { get; } = new DateTimeScaleOptions();
        public DefaultBoolean Visibility { get; set; }
    }

    public class Diagram { }

    public class XYDiagram : Diagram
    {
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
        public List<Axis> SecondaryAxesY { get; } = new List<Axis> { new Axis() };
        public bool Rotated { get; set; }
    }

    public class Legend
    {
        public DefaultBoolean Visibility { get; set; }
        public LegendAlignmentHorizontal AlignmentHorizontal { get; set; }
        public LegendAlignmentVertical AlignmentVertical { get; set; }
        public LegendDirection Direction { get; set; }
        public double MaxHorizontalPercentage { get; set; }
        public double MaxVerticalPercentage { get; set; }
        public bool UseCheckBoxes { get; set; }
    }

    public class CustomDrawCrosshairEventArgs : EventArgs { }

    public delegate void CustomDrawCrosshairEventHandler(object sender, CustomDrawCrosshairEventArgs e);

    /// <summary>Bar chart of its series: one group per argument, bars per series (stacked for StackedBar).</summary>
    public class ChartControl : Control, System.ComponentModel.ISupportInitialize
    {
        private static readonly Color[] Palette = { Color.SteelBlue, Color.IndianRed, Color.SeaGreen, Color.Goldenrod, Color.MediumPurple, Color.DarkCyan, Color.Chocolate, Color.SlateGray };

        public ChartControl()
        {
            Series = new SeriesCollection(this);
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        public SeriesCollection Series { get; }
        public Diagram Diagram { get; } = new XYDiagram();
        public Legend Legend { get; } = new Legend();
        /// <summary>
        /// OnPaint never reads this, so series are drawn in collection order, unlike DevExpress,
        /// which sorts series by name when this is set.
        /// </summary>
        public SortingMode SeriesSorting { get; set; }

        /// <summary>
        /// This stub never raises the event, unlike DevExpress, which raises it when the crosshair
        /// is drawn.
        /// </summary>
        public event CustomDrawCrosshairEventHandler CustomDrawCrosshair;

        public void ClearCache() => Invalidate();

        protected override void OnResize(EventArgs e) { base.OnResize(e); Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            var shown = Series.Where(s => s.Visible).ToList();
            var args = shown.SelectMany(s => s.Points.Select(p => p.Argument)).Distinct().ToList();
            var d = (XYDiagram)Diagram;
            bool legend = Legend.Visibility != DefaultBoolean.False && shown.Count > 0;
            var plot = new Rectangle(50, 10, Width - (legend ? 200 : 70), Height - 60);
            if (plot.Width <= 10 || plot.Height <= 10) return;
            g.DrawRectangle(Pens.Gray, plot);
            TextRenderer.DrawText(g, d.AxisX.Title.Text, Font, new Rectangle(plot.Left, plot.Bottom + 20, plot.Width, 20), ForeColor, TextFormatFlags.HorizontalCenter);
            TextRenderer.DrawText(g, d.AxisY.Title.Text, Font, new Point(2, 0), ForeColor);
            if (args.Count == 0) return;
            bool stacked = shown.All(s => s.View == ViewType.StackedBar);
            double max = stacked
                ? args.Max(a => shown.Sum(s => s.Points.Where(p => p.Argument == a).Sum(p => Math.Max(0, p.Value))))
                : shown.SelectMany(s => s.Points).Max(p => p.Value);
            if (max <= 0) max = 1;
            TextRenderer.DrawText(g, max.ToString("0.##"), Font, new Point(2, plot.Top), ForeColor);
            float slot = plot.Width / (float)args.Count;
            for (int a = 0; a < args.Count; a++)
            {
                float x = plot.Left + a * slot, baseY = plot.Bottom;
                for (int si = 0; si < shown.Count; si++)
                {
                    double v = shown[si].Points.Where(p => p.Argument == args[a]).Sum(p => p.Value);
                    float h = (float)(v / max * plot.Height);
                    using (var b = new SolidBrush(Palette[si % Palette.Length]))
                    {
                        if (stacked) { g.FillRectangle(b, x + slot * 0.15f, baseY - h, slot * 0.7f, h); baseY -= h; }
                        else { float w = slot * 0.8f / shown.Count; g.FillRectangle(b, x + slot * 0.1f + si * w, plot.Bottom - h, w, h); }
                    }
                }
                TextRenderer.DrawText(g, args[a], Font, new Rectangle((int)x, plot.Bottom + 2, (int)slot, 16), ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);
            }
            if (!legend) return;
            for (int si = 0; si < shown.Count; si++)
            {
                using (var b = new SolidBrush(Palette[si % Palette.Length])) g.FillRectangle(b, plot.Right + 10, plot.Top + si * 18, 12, 12);
                TextRenderer.DrawText(g, shown[si].Name, Font, new Point(plot.Right + 26, plot.Top + si * 18), ForeColor);
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraCharts.GLGraphics { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraCharts.Native { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraCharts.UI { internal static class NamespaceAnchor { } }
