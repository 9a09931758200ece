/*
 * Lets the user enter time and count rows in a plain grid for one source pin. On OK, it hands the
 * parsed table to ScheduleSettingForm.SavePartTimeSet; the button's DialogResult then closes the
 * form when it is shown as a dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Jalvatia.Designer.UI
{
    /// <summary>
    /// 소스 핀의 시각별 투입 수량
    /// </summary>
    public class AddPartTimeForm : XtraForm
    {
        private DataGridView _grid = new DataGridView { Dock = DockStyle.Fill };

        public AddPartTimeForm(ScheduleSettingForm parentForm, string sourcePinName)
        {
            Text = "Part Time : " + sourcePinName;
            _grid.Columns.Add("Time", "Time (yyyy-MM-dd HH:mm:ss)");
            _grid.Columns.Add("Count", "Count");
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            ok.Click += (s, e) =>
            {
                var partTimeData = new Dictionary<DateTime, int>();
                foreach (DataGridViewRow row in _grid.Rows)
                {
                    // Rows without a parsable time are skipped, and an unparsable count becomes 0.
                    // Two rows with the same time keep the later count: 10:00→3 followed by
                    // 10:00→5 saves 5.
                    if (row.IsNewRow || !DateTime.TryParse(row.Cells[0].Value?.ToString(), out var time))
                        continue;
                    int.TryParse(row.Cells[1].Value?.ToString(), out int count);
                    partTimeData[time] = count;
                }
                parentForm.SavePartTimeSet(partTimeData);
            };
            Controls.Add(_grid);
            Controls.Add(ok);
        }
    }
}
