using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Jalvatia.Animation.User;

namespace Jalvatia.Designer.UI
{
    /// <summary>
    /// OLP(로봇 동작) 상태들을 타임라인에 끌어다 놓고 재생한다.
    /// </summary>
    public class OlpSettingForm : XtraForm
    {
        public class OlpStates
        {
            public uint ParentID { get; set; }
            public string ParentName { get; set; }
            public string Name { get; set; }
            public int FrameLength { get; set; }

            public override string ToString()
            {
                return ParentName + "_" + Name;
            }
        }

        public class OlpObject
        {
            public uint ParentID { get; set; }
            public Olp Olp { get; set; }
        }

        private TimelinePanel _timeline;
        private Button _playBtn = new Button { Text = "Play", Dock = DockStyle.Bottom };

        public OlpSettingForm(ModelDesigner designer)
        {
            Text = "OLP";
            Width = 900;
            var states = new ListBox { Dock = DockStyle.Left, Width = 200 };
            foreach (var item in designer.OlpList)
                foreach (var state in item.Value.States)
                    states.Items.Add(new OlpStates
                    {
                        ParentID = item.Key,
                        ParentName = designer.NodeReferenceByID.TryGetValue(item.Key, out var node) ? node.Name : item.Key.ToString(),
                        Name = state.Name,
                        FrameLength = Math.Max(1, (int)Math.Ceiling(state.Motions.Select(m => m.EndTime).DefaultIfEmpty(1f).Max()))
                    });
            states.MouseDown += (s, e) => { if (states.SelectedItem != null) states.DoDragDrop(states.SelectedItem, DragDropEffects.Copy); };

            var header = new TimelineHeaderPanel(600) { Dock = DockStyle.Top, Height = 30 };
            _timeline = new TimelinePanel(600, 0.1f) { _model = designer, parentForm = this, Header = header };
            _timeline.olps = designer.OlpList.Select(x => new OlpObject { ParentID = x.Key, Olp = x.Value }).ToList();
            header.LinkedTimeline = _timeline;
            var panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            panel.Controls.Add(_timeline);
            var stop = new Button { Text = "Stop", Dock = DockStyle.Bottom };
            _playBtn.Click += (s, e) =>
            {
                if (_playBtn.Text == "Play") { _timeline.Play(); _playBtn.Text = "Pause"; }
                else PauseBtn_Click(s, e);
            };
            stop.Click += (s, e) => _timeline.Stop();
            Controls.Add(panel);
            Controls.Add(header);
            Controls.Add(states);
            Controls.Add(_playBtn);
            Controls.Add(stop);
        }

        /// <summary>
        /// 재생을 멈춘다 (현재 프레임은 그대로)
        /// </summary>
        public void PauseBtn_Click(object sender, EventArgs e)
        {
            _timeline.Stop();
        }

        public void StopTimeLine()
        {
            _playBtn.Text = "Play";
        }
    }
}
