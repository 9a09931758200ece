/*
 * Shows a small fixed dialog with two numeric fields, in minutes, for the deadlock check interval
 * and the standard time. Both fields are loaded from ModelManager.Instance.ACS_Interval and
 * ACS_Standard when the form is built. They are written back to those values only when OK is
 * clicked, so closing the dialog any other way leaves the stored values as they were.
 */
using System;
using System.Windows.Forms;
using Jalvatia.Model.Base;

namespace Jalvatia.Simulation.UI
{
    /// <summary>
    /// AGV 교착(Deadlock) 검사 : 검사 주기와 기준 시간 (분, ACS 가 실행 시작에 읽음)
    /// </summary>
    public class CS_DeadLockForm : DevExpress.XtraEditors.XtraForm
    {
        private MainFrame _mainFrame;
        private NumericUpDown numInterval = new NumericUpDown() { Left = 150, Top = 12, Maximum = 100000, DecimalPlaces = 1, Minimum = 0.1m }; // 0 이면 검사가 같은 시각에 되풀이되어 시간이 멈춤
        /// <summary>
        /// Uses the same limits as the interval: 0.1 to 100000 minutes, shown with one decimal
        /// place.
        /// </summary>
        private NumericUpDown numStandard = new NumericUpDown() { Left = 150, Top = 42, Maximum = 100000, DecimalPlaces = 1, Minimum = 0.1m };
        /// <summary>
        /// DialogResult.OK closes a modally shown dialog once the click handler has run.
        /// AcceptButton below lets Enter do the same.
        /// </summary>
        private Button btnOK = new Button() { Text = "OK", Left = 150, Top = 76, DialogResult = DialogResult.OK };

        public CS_DeadLockForm(MainFrame mainFrame)
        {
            _mainFrame = mainFrame;
            Text = "DeadlockTime";
            ClientSize = new System.Drawing.Size(290, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label() { Text = "Check Interval (min)", Left = 10, Top = 14, Width = 135 });
            Controls.Add(new Label() { Text = "Standard Time (min)", Left = 10, Top = 44, Width = 135 });
            Controls.AddRange(new Control[] { numInterval, numStandard, btnOK });
            AcceptButton = btnOK;

            // The NumericUpDown Value setter throws ArgumentOutOfRangeException outside
            // Minimum..Maximum. A stored value below 0.1 or above 100000 therefore makes
            // construction fail.
            numInterval.Value = (decimal)ModelManager.Instance.ACS_Interval;
            numStandard.Value = (decimal)ModelManager.Instance.ACS_Standard;
            btnOK.Click += btnOK_Click;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Takes effect only where ACS_Interval and ACS_Standard are read later. Per the
            // summary, that is when a run starts.
            ModelManager.Instance.ACS_Interval = (double)numInterval.Value;
            ModelManager.Instance.ACS_Standard = (double)numStandard.Value;
        }
    }
}
