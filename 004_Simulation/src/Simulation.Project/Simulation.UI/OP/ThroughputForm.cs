/*
 * Shows AGV rail throughput. A tab-separated table of From, To and Amount rows is loaded into a
 * grid. Each row's endpoints are resolved to rail points or line stations, a cheapest route is
 * found between them, and the row's amount is added to every rail line on that route in the
 * ThroughputVP viewer. The viewer draws into an OpenTK GLControl that a 10 ms timer, started in
 * OnLoad, redraws. A side panel holds value ranges with colors; Apply validates them, colors grid
 * rows by lookup result and hands the ranges to the viewer, while file loads and grid edits
 * recount and refresh the maximum in the status bar.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Extensions;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;
using OpenTK.Graphics.OpenGL;
using OpenTK.Mathematics;
using OpenTK.WinForms;
using Application = System.Windows.Forms.Application;
using Button = System.Windows.Forms.Button;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using GLControl = OpenTK.WinForms.GLControl;
using Keys = System.Windows.Forms.Keys;
using MessageBox = System.Windows.Forms.MessageBox;
using OpenTK.Windowing.Common;

using System.Drawing;
using System.Collections.Generic;



using Jalvatia.Model.Base;
using Simulation.Engine;

namespace Jalvatia.Simulation.UI
{
    
    public class ThroughputForm : Form
    {
        /// <summary>
        /// Owner window, notified through ThroughputDestructor when this form closes.
        /// </summary>
        private MainFrame _mainFrame;
        /// <summary>
        /// Created in Gen3DView; each tick redraws the GL view.
        /// </summary>
        private Timer _timer;
        
        public ThroughputVP VIEWER { get; set; }
        public List<AgvRailLine> LstAgvLines { get; set; }
        public List<AgvRailPoint> LstAgvPoints { get; set; }
        public List<AgvRailLineStation> LstAgvStations { get; set; }
        /// <summary>
        /// Built over rail points only; line stations reach the graph through the offsets computed
        /// in FindPath.
        /// </summary>
        private CSharpDijkstra Dijkstra;
        
        
        private DockManager dockManager;
        private RibbonControl ribbon;
        private DataGridView dataGridView;
        private Panel rangeContainer;
        private Button btnAdd;
        private Button btnApply;
        private ColorDialog colorDialog;
        
        /// <summary>
        /// One entry per range row in the color panel, in the order added. The range's color lives
        /// in the button's BackColor, which stays LightGray until a color is picked.
        /// </summary>
        private List<(TextBox txtMin, TextBox txtMax, Button btnColor)> rangeControls = new List<(TextBox, TextBox, Button)>();
        
        
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabelMaxAmount;
        private System.ComponentModel.IContainer components;
        public GLControl glControl;
       
        
        
        /// <summary>
        /// Order matters: InitializeComponent creates glControl, and InitializeDockManager creates
        /// dataGridView, which InitializeDataGridView then fills with columns.
        /// </summary>
        public ThroughputForm(MainFrame mainFrame)
        {
            
            

            InitializeComponent();
            
            InitializeRibbon();
            InitializeDockManager();
            InitializeDataGridView();
            InitializeStatusBar();
            
            
            _mainFrame = mainFrame;
            this.Owner = mainFrame;

            // The three lists split the model's nodes by runtime type; ApplyThroughput resolves
            // names against the points first and the line stations second.
            LstAgvLines = ModelManager.Instance.SimNodes.Values.ToList()
                .FindAll(x => x is AgvRailLine)
                .ConvertAll(x => (AgvRailLine)x);

            LstAgvPoints = ModelManager.Instance.SimNodes.Values.ToList()
                .FindAll(x => x is AgvRailPoint)
                .ConvertAll(x => (AgvRailPoint)x);

            LstAgvStations = ModelManager.Instance.SimNodes.Values.ToList()
                .FindAll(x => x is AgvRailLineStation)
                .ConvertAll(x => (AgvRailLineStation)x);

            this.FormClosed += Form_Closed;

            var nodes = LstAgvPoints.ConvertAll(x => (TXNode)x);
            Dijkstra = new CSharpDijkstra(nodes);
        }

        private void BtnOpen_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog { Filter = "DAT Files (*.dat)|*.dat|All Files (*.*)|*.*"
            
            })
            {
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    LoadDatFile(ofd.FileName);
                }
            }
        }

        /// <summary>
        /// By the time OnLoad runs the form's handle exists, so the GL context can be made current.
        /// Any exception from building the view is logged and the form stays open.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                Gen3DView();
            }
            catch (Exception exception)
            {
                Logger.ErrorLogger.SaveLog(exception);
            }
        }
        
        /// <summary>
        /// Stops the redraw timer before the owner releases its reference to this form.
        /// </summary>
        public void Form_Closed(object sender, FormClosedEventArgs e)
        {
            _timer.Stop();
            
            _mainFrame.ThroughputDestructor();
        }

        private void Gen3DView()
        {
            // Overrides the Core profile set in InitializeComponent before the context is first
            // made current.
            glControl.Profile = ContextProfile.Compatability;
            glControl.MakeCurrent();
            VIEWER = new ThroughputVP(LstAgvLines, LstAgvPoints, LstAgvStations, this.glControl);
            
            _timer = new Timer();
            // Ticks about every 10 ms; the viewport is reset after each frame so a resized control
            // takes effect on the next one.
            _timer.Interval = (10);
            _timer.Tick += (s, e) =>
            {
                Render();
                GL.Viewport(0, 0, glControl.ClientSize.Width, glControl.ClientSize.Height);
            };
            _timer.Start();
            
            
            GL.Viewport(0, 0, glControl.ClientSize.Width, glControl.ClientSize.Height);
        }

        /// <summary>
        /// Makes this control's context current on every frame so the viewer's GL calls target it;
        /// SwapBuffers presents even when VIEWER is null.
        /// </summary>
        private void Render()
        {
            glControl.MakeCurrent();

            if (VIEWER != null)
            {
                VIEWER.Render();    
            }
            
            glControl.SwapBuffers();
        }
        
        /// <summary>
        /// The first line supplies the column headers and replaces the default columns.
        /// ApplyThroughput reads cells by the names From, To and Amount, so a file without those
        /// headers cannot be counted. An empty file returns with the grid unchanged, and any
        /// failure is shown in a message box.
        /// </summary>
        private void LoadDatFile(string filePath)
        {
            try
            {
                string[] lines = File.ReadAllLines(filePath);
                if (lines.Length == 0) return;

                string[] headers = lines[0].Split('\t');
                
                
                // Invoke runs the grid update on the thread that owns the grid.
                dataGridView.Invoke(new Action(() =>
                {
                    dataGridView.Columns.Clear();

                    foreach (string header in headers)
                    {
                        dataGridView.Columns.Add(header, header);
                    }

                    dataGridView.Rows.Clear();

                    for (int i = 1; i < lines.Length; i++)
                    {
                        string[] data = lines[i].Split('\t');
                        dataGridView.Rows.Add(data);
                    }
                    
                    // Recounts from the new rows and refreshes the status-bar maximum.
                    UpdateMaxAmount();
                }));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading file: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Builds one range row: Min and Max boxes, a color button and a remove button. The
        /// controls are added in a fixed order, so the color button sits at index 4, which
        /// RemoveRange depends on.
        /// </summary>
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            Panel rangePanel = new Panel { Height = 40, Dock = DockStyle.Top, Padding = new Padding(5) };
            Label lblMin = new Label { Text = "Min:", AutoSize = true, Location = new System.Drawing.Point(5, 10) };
            TextBox txtMin = new TextBox { Location = new System.Drawing.Point(50, 5), Width = 60 };
            Label lblMax = new Label { Text = "Max:", AutoSize = true, Location = new System.Drawing.Point(120, 10) };
            TextBox txtMax = new TextBox { Location = new System.Drawing.Point(160, 5), Width = 60 };
            Button btnColor = new Button
            {
                Text = "Set Color", Location = new System.Drawing.Point(230, 5), Width = 80, BackColor = Color.LightGray,
            
            };

            btnColor.Click += (s, ev) => BtnSetColor_Click(btnColor);
            Button btnRemove = new Button { Text = "X", Location = new System.Drawing.Point(320, 5), Width = 30 };
            btnRemove.Click += (s, ev) => RemoveRange(rangePanel);

            rangePanel.Controls.Add(lblMin);
            rangePanel.Controls.Add(txtMin);
            rangePanel.Controls.Add(lblMax);
            rangePanel.Controls.Add(txtMax);
            rangePanel.Controls.Add(btnColor);
            rangePanel.Controls.Add(btnRemove);

            rangeContainer.Controls.Add(rangePanel);
            // Index 0 is the front of the z-order. With top docking that places the new row below
            // the rows already present, so rows appear in the order they were added.
            rangeContainer.Controls.SetChildIndex(rangePanel, 0);
            rangeControls.Add((txtMin, txtMax, btnColor));
        }

        private void BtnSetColor_Click(Button btnColor)
        {
            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                btnColor.BackColor = colorDialog.Color;
            }
        }
        
        private void RemoveRange(Panel rangePanel)
        {
            rangeContainer.Controls.Remove(rangePanel);
            // Controls[4] is the color button added in BtnAdd_Click. The range entry is found by
            // that button because the tuple does not hold the panel.
            var rangeControl = rangeControls.FirstOrDefault(rc => rc.Item3 == rangePanel.Controls[4]);
            rangeControls.Remove(rangeControl);
        }

        /// <summary>
        /// Validates every range before anything is applied; the first bad entry shows a message
        /// and stops. Bounds are inclusive, so [0,10] and [10,20] count as overlapping (10 &lt;= 10
        /// and 20 &gt;= 0), while [0,10] and [11,20] pass.
        /// </summary>
        private void BtnApply_Click(object sender, EventArgs e)
        {
            List<(int Min, int Max, Color Color)> ranges = new List<(int, int, Color)>();

            foreach (var (txtMin, txtMax, btnColor) in rangeControls)
            {
                
                if (!int.TryParse(txtMin.Text, out int min) || !int.TryParse(txtMax.Text, out int max))
                {
                    MessageBox.Show("Please enter valid numbers.");
                    return;
                }

                if (min < 0 || max < 0)
                {
                    MessageBox.Show("Values cannot be negative.");
                    return;
                }

                if (min >= max)
                {
                    MessageBox.Show("Min should be less than Max.");
                    return;
                }

                if (ranges.Any(r => min <= r.Max && max >= r.Min))
                {
                    MessageBox.Show("Ranges cannot overlap.");
                    return;
                }
                
                ranges.Add((min, max, btnColor.BackColor));
            }
            
            MessageBox.Show("Color settings applied!");

            
            // Only after every range has parsed does ApplyThroughput re-read the same text boxes
            // with Convert.ToInt32.
            ApplyThroughput(true);
        }
        
        /// <summary>
        /// Recomputes per-line counts from every grid row. When bChangeColor is set it also marks
        /// each row and passes the color ranges to the viewer. UpdateMaxAmount calls it without the
        /// flag, so grid edits leave row colors and range colors unchanged.
        /// </summary>
        private void ApplyThroughput(bool bChangeColor = false)
        {
            VIEWER.InitCount();
            
            for (int i = 0; i < dataGridView.Rows.Count; i++)
            {
                // The new-row placeholder, empty cells and non-integer amounts are skipped without
                // coloring.
                if (dataGridView.Rows[i].IsNewRow || 
                    dataGridView.Rows[i].Cells["From"].Value == null || 
                    dataGridView.Rows[i].Cells["To"].Value == null || 
                    dataGridView.Rows[i].Cells["Amount"].Value == null)
                {
                    continue;
                }
                string fromValue = dataGridView.Rows[i].Cells["From"].Value.ToString();
                string toValue = dataGridView.Rows[i].Cells["To"].Value.ToString();
                if (!int.TryParse(dataGridView.Rows[i].Cells["Amount"].Value.ToString(), out int amount))
                {
                    continue;
                }

                // The cast gives both sides of ?? the Station type; a name found among the points
                // hides a line station with the same name.
                Station fromNode =
                    (Station)LstAgvPoints.Find(x => x.Name == fromValue) ?? 
                    LstAgvStations.Find(x => x.Name == fromValue);

                Station toNode =
                    (Station)LstAgvPoints.Find(x => x.Name == toValue) ?? 
                    LstAgvStations.Find(x => x.Name == toValue);
                
                // Orange marks an unknown From, light yellow an unknown To, light green a row
                // whose ends both resolve.
                if (fromNode == null)
                {
                    if(bChangeColor) ChangeRowColor(i, Color.Orange); 
                    continue;
                }
                        
                if (toNode == null)
                {
                    if(bChangeColor) ChangeRowColor(i, Color.LightYellow); 
                    continue;
                }
                if (bChangeColor) ChangeRowColor(i, Color.LightGreen);
                
                var LstPath = new List<TransportLine>();
                double cost = 0;

                FindPath(fromNode, toNode, ref LstPath, ref cost);

                // The whole amount goes to every line on the route. For example, amount 5 on a
                // route over lines L1 and L2 adds 5 to each of them.
                for (int e = 0; e < LstPath.Count; e++)
                {
                    VIEWER.AddLineCount(LstPath[e].ID, amount);
                }
            }

            if (bChangeColor)
            {
                // Rebuilt from the text boxes rather than from the list validated in
                // BtnApply_Click.
                var lstRanges = new List<Tuple<int, int, Color>>();
                for (int i = 0; i < rangeControls.Count; i++)
                {
                    var min = Convert.ToInt32(rangeControls[i].Item1.Text);
                    var max = Convert.ToInt32(rangeControls[i].Item2.Text);
                    var color = rangeControls[i].Item3.BackColor;
                    lstRanges.Add(new Tuple<int, int, Color>(min, max, color));
                }
                
                VIEWER.ApplyColor(lstRanges);
            }
        }
        
        /// <summary>
        /// Recounts without touching row colors, then shows the largest per-line count the viewer
        /// reports.
        /// </summary>
        private void UpdateMaxAmount()
        {
            ApplyThroughput();
            
            var maxAmount = VIEWER.GetMaxCount();
            statusLabelMaxAmount.Text = $"Max Amount: {maxAmount}";
        }
        
        /// <summary>
        /// Out-of-range indexes are ignored.
        /// </summary>
        private void ChangeRowColor(int rowIndex, Color color)
        {
            if (rowIndex >= 0 && rowIndex < dataGridView.Rows.Count)
            {
                dataGridView.Rows[rowIndex].DefaultCellStyle.BackColor = color;
            }
        }

        /// <summary>
        /// Returns the ordered stations on the chosen route, appends the traversed rail lines to
        /// lstLine and sets refCost. fromTups lists the rail points the origin can reach, each with
        /// its distance along the line and the stations it passes on the way; toTups does the same
        /// for reaching the destination. The Dijkstra cost table then picks the cheapest point
        /// pair.
        /// </summary>
        private List<Station> FindPath(Station fromS, Station toS, ref List<TransportLine> lstLine, ref double refCost)
        {
            List<Station> path = new List<Station>();
            var fromTups = new List<Tuple<AgvRailPoint, double, List<AgvRailLineStation>>>();
            var toTups = new List<Tuple<AgvRailPoint, double, List<AgvRailLineStation>>>();
            
            // Same start and end: the path is the station itself at cost 0. One line is still
            // recorded so the amount is counted somewhere: the first out line of a point,
            // otherwise its first in line, or the station's own line.
            if (fromS == toS)
            {
                path.Add(fromS);
                if (fromS is AgvRailPoint)
                {
                    if ((fromS as AgvRailPoint).OutLines.Count > 0)
                        lstLine.Add((fromS as AgvRailPoint).OutLines.First());
                    else
                        lstLine.Add((fromS as AgvRailPoint).InLines.First());
                }
                else
                    lstLine.Add((fromS as AgvRailLineStation).Line);
                refCost = 0;

                return path;
            }

            if (fromS is AgvRailPoint)
            {
                fromTups.Add(Tuple.Create(fromS as AgvRailPoint, 0.0, new List<AgvRailLineStation>()));
            }
            else
            {
                var fromS1 = fromS as AgvRailLineStation;
                var fromS1Line = fromS1.Line;
                
                // Going back toward StartPoint is only allowed on two-way lines. It costs the
                // station's offset, and the stations at or before it are collected from the
                // highest offset down. For a line of length 100 and a station at 30, StartPoint
                // costs 30.
                if (fromS1Line.IsTwoWay)
                {
                    fromTups.Add(Tuple.Create(fromS1Line.StartPoint as AgvRailPoint, fromS.Length, new List<AgvRailLineStation>()));
                    for (int i = fromS1Line.LineStations.Count - 1; i >= 0; i--)
                    {
                        if (fromS.Length >= fromS1Line.LineStations[i].Length)
                            fromTups.Last().Item3.Add(fromS1Line.LineStations[i] as AgvRailLineStation);
                    }
                }

                // Going forward to EndPoint is always possible and costs Length minus the offset:
                // 70 in the same example. The stations at or after the station are collected in
                // stored order.
                fromTups.Add(Tuple.Create(fromS1Line.EndPoint as AgvRailPoint, fromS1Line.Length - fromS.Length, new List<AgvRailLineStation>()));
                for (int i = 0; i < fromS1Line.LineStations.Count; i++)
                {
                    if (fromS.Length <= fromS1Line.LineStations[i].Length)
                        fromTups.Last().Item3.Add(fromS1Line.LineStations[i] as AgvRailLineStation);
                }
            }

            if (toS is AgvRailPoint)
            {
                toTups.Add(Tuple.Create(toS as AgvRailPoint, 0.0, new List<AgvRailLineStation>()));
            }
            else
            {
                var toS1 = toS as AgvRailLineStation;
                var toS1Line = toS1.Line;
                
                // Mirrors the origin side: the destination is reached from EndPoint only on
                // two-way lines, at cost Length minus offset, and from StartPoint at cost equal to
                // the offset.
                if (toS1Line.IsTwoWay)
                {
                    toTups.Add(Tuple.Create(toS1Line.EndPoint as AgvRailPoint, toS1Line.Length - toS.Length, new List<AgvRailLineStation>()));
                    for (int i = toS1Line.LineStations.Count - 1; i >= 0; i--)
                    {
                        if (toS.Length <= toS1Line.LineStations[i].Length)
                            toTups.Last().Item3.Add(toS1Line.LineStations[i] as AgvRailLineStation);
                    }
                }
                toTups.Add(Tuple.Create(toS1Line.StartPoint as AgvRailPoint, toS.Length, new List<AgvRailLineStation>()));
                for (int i = 0; i < toS1Line.LineStations.Count; i++)
                {
                    if (toS.Length >= toS1Line.LineStations[i].Length)
                        toTups.Last().Item3.Add(toS1Line.LineStations[i] as AgvRailLineStation);
                }
            }
            
            // When both stations are on the same line, the route stays on that line and the graph
            // search is skipped. Two-way lines allow either direction, and refCost is the offset
            // difference. On a one-way line this only happens when From lies before To; otherwise
            // control falls through to the graph search.
            if(fromS is AgvRailLineStation && toS is AgvRailLineStation && (fromS as AgvRailLineStation).Line.ID == (toS as AgvRailLineStation).Line.ID)
            {
                var line = (fromS as AgvRailLineStation).Line;
                if (line.IsTwoWay)
                {
                    if (fromS.Length < toS.Length)
                    {
                        foreach (var st in line.LineStations)
                        {
                            if (st.Length >= fromS.Length && st.Length <= toS.Length)
                                path.Add(st);
                        }
                    }
                    else
                    {
                        for (int i = line.LineStations.Count - 1; i >= 0; i--)
                        {
                            var st = line.LineStations[i];
                            if (st.Length <= fromS.Length && st.Length >= toS.Length)
                                path.Add(st);
                        }
                    }
                    refCost = Math.Abs(fromS.Length - toS.Length);
                    lstLine.Add(line);
                    return path;
                }
                else
                {
                    if (fromS.Length < toS.Length)
                    {
                        foreach (var st in line.LineStations)
                        {
                            if (st.Length >= fromS.Length && st.Length <= toS.Length)
                                path.Add(st);
                        }

                        refCost = toS.Length - fromS.Length;
                        lstLine.Add(line);
                        return path;
                    }
                }
            }

            // endIndex indexes fromTups and startIndex indexes toTups. Example: from costs Start
            // 30 and End 70; to cost C 20; DicCost Start to C is 50 and End to C is 5, giving 100
            // against 95, so End is chosen.
            double minCost = double.MaxValue;
            int endIndex = -1;
            int startIndex = -1;

            for (int i = 0; i < fromTups.Count; i++)
            {
                for (int j = 0; j < toTups.Count; j++)
                {
                    var fromTup = fromTups[i];
                    var toTup = toTups[j];

                    var cost = Dijkstra.DicCost[fromTup.Item1.ID][toTup.Item1.ID] + fromTup.Item2 + toTup.Item2;

                    if (cost < minCost)
                    {
                        minCost = cost;
                        endIndex = i;
                        startIndex = j;
                    }
                }
            }

            refCost = minCost;
                
            // If no pair cost is below double.MaxValue, an empty path is returned and refCost
            // stays double.MaxValue.
            if (endIndex == -1)
            {
                return new List<Station>();
            }

            var cost1 = 0.0;
            var points = Dijkstra.GetRouteList(fromTups[endIndex].Item1, toTups[startIndex].Item1, ref cost1);
            // For each pair of consecutive route points, the code first looks for an out line of p
            // ending at cp and walks it forward with its stations in stored order. Failing that,
            // it looks for an in line starting at cp and walks it backward with its stations
            // reversed.
            for (int i = 0; i < points.Count() - 1; i++)
            {
                var p = points[i] as AgvRailPoint;
                var cp = points[i + 1] as AgvRailPoint;
                
                path.Add(p);

                var bIsEndP = false;
                foreach (var pLine in p.OutLines)
                {
                    if (pLine.EndPoint.ID == cp.ID)
                    {
                        lstLine.Add(pLine);

                        foreach (var line in pLine.LineStations)
                            path.Add(line);
                        
                        bIsEndP = true;
                        break;
                    }
                }

                if (!bIsEndP)
                {
                    foreach (var pLine in p.InLines)
                    {
                        if (pLine.StartPoint.ID == cp.ID)
                        {
                            lstLine.Add(pLine);

                            for(var ii = pLine.LineStations.Count - 1; ii >= 0; ii--)
                                path.Add(pLine.LineStations[ii]);
                            break;
                        }
                    }
                }
            }
            path.Add(points.Last() as Station);

            // Prepends the stations between the origin and its entry point. The origin's line is
            // inserted first unless the route already begins with it.
            if (fromTups[endIndex].Item3.Count > 0)
            {
                if (lstLine.Count == 0 || (lstLine.Count > 0 && lstLine.First().ID != fromTups[endIndex].Item3.First().Line.ID))
                    lstLine.Insert(0, fromTups[endIndex].Item3.First().Line);

                for (var i = fromTups[endIndex].Item3.Count - 1; i >= 0; i--)
                    path.Insert(0, fromTups[endIndex].Item3[i]);
            }
            
            // Appends the destination's line and the stations from the exit point up to the
            // destination.
            if (toTups[startIndex].Item3.Count > 0)
            {
                lstLine.Add(toTups[startIndex].Item3.First().Line);
                path.AddRange(toTups[startIndex].Item3);
            }

            return path;
        }
    
        /// <summary>
        /// Disposes the designer container when it exists, then runs the base form's cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Creates the GL surface, which fills the form, and sets the form's size and scaling.
        /// </summary>
        private void InitializeComponent()
        {
            this.glControl = new OpenTK.WinForms.GLControl();
            this.SuspendLayout();
            // 
            // glControl
            // 
            this.glControl.API = OpenTK.Windowing.Common.ContextAPI.OpenGL;
            this.glControl.APIVersion = new System.Version(3, 3, 0, 0);
            this.glControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.glControl.Flags = OpenTK.Windowing.Common.ContextFlags.Default;
            this.glControl.IsEventDriven = true;
            this.glControl.Location = new System.Drawing.Point(0, 0);
            this.glControl.Name = "glControl";
            this.glControl.Profile = OpenTK.Windowing.Common.ContextProfile.Core;
            this.glControl.Size = new System.Drawing.Size(800, 450);
            this.glControl.TabIndex = 2;
            this.glControl.Text = "glControl";
            // 
            // ThroughputForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.glControl);
            this.Name = "ThroughputForm";
            this.Text = "ThroughputForm";
            this.ResumeLayout(false);

        }
        
        /// <summary>
        /// Adds a Home page whose File group has one button, which opens a .dat file through
        /// BtnOpen_ItemClick.
        /// </summary>
        private void InitializeRibbon()
        {
            this.ribbon = new RibbonControl();
            this.Controls.Add(ribbon);
            this.IsMdiContainer = true;

            RibbonPage page = new RibbonPage("Home");
            this.ribbon.Pages.Add(page);
            
            RibbonPageGroup fileGroup = new RibbonPageGroup("File");
            page.Groups.Add(fileGroup);
            
            var btnOpen = new DevExpress.XtraBars.BarButtonItem { Caption = "Open .dat" };
            btnOpen.ItemClick += BtnOpen_ItemClick;
            fileGroup.ItemLinks.Add(btnOpen);
        }

        /// <summary>
        /// Left dock panel: the data grid, where any cell edit triggers a recount. Right dock
        /// panel: the range rows, the Add Range button above them and Apply at the bottom.
        /// </summary>
        private void InitializeDockManager()
        {
            this.dockManager = new DockManager(this);
            this.dockManager.Form = this;
            
            var panelData = this.dockManager.AddPanel(DockingStyle.Left);
            panelData.Text = "Data View";
            dataGridView = new DataGridView { Dock = DockStyle.Fill };
            dataGridView.CellValueChanged += (s, e) => UpdateMaxAmount();
            panelData.Controls.Add(dataGridView);

            var panelColors = this.dockManager.AddPanel(DockingStyle.Right);
            panelColors.Text = "Traffic Color Settings";
            var innerPanel = new Panel
            {
                Dock = DockStyle.Fill, AutoScroll = true
            };
            
            panelColors.Controls.Add(innerPanel);
            
            
            rangeContainer = new Panel { Dock = DockStyle.Top, AutoSize = true };
            innerPanel.Controls.Add(rangeContainer);
            
            btnAdd = new Button { Text = "Add Range", Dock = DockStyle.Top, Height = 40 };
            btnAdd.Click += BtnAdd_Click;
            innerPanel.Controls.Add(btnAdd);

            btnApply = new Button { Text = "Apply", Dock = DockStyle.Bottom, Height = 40 };
            btnApply.Click += BtnApply_Click;
            innerPanel.Controls.Add(btnApply);

            colorDialog = new ColorDialog();
        }
        
        /// <summary>
        /// Default columns carry the names ApplyThroughput reads, so hand-entered rows count before
        /// any file is loaded.
        /// </summary>
        private void InitializeDataGridView()
        {
            dataGridView.Columns.Add("From", "From");
            dataGridView.Columns.Add("To", "To");
            dataGridView.Columns.Add("Amount", "Amount");
        }
        
        /// <summary>
        /// The label shows the maximum written by UpdateMaxAmount; it starts at 0.
        /// </summary>
        private void InitializeStatusBar()
        {
            statusStrip = new StatusStrip();
            statusLabelMaxAmount = new ToolStripStatusLabel
            {
                Text = "Max Amount: 0",
                Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.DarkBlue
            };
            statusStrip.Items.Add(statusLabelMaxAmount);
            this.Controls.Add(statusStrip);
        }
    }
}
