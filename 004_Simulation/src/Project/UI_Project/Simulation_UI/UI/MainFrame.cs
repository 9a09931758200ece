/*
 * Handles the main simulation window's ribbon commands and log-grid behaviour: opening the script
 * editor, user manual, version box, console, deadlock and throughput windows, colouring log rows
 * by level, and exporting the log list to an Excel workbook. The script editor and throughput
 * window are tracked in fields, and a second one is refused while the field still holds a
 * reference. The script editor is also refused while the engine is running. The export copies the
 * log list on the UI thread, then builds and saves the workbook on a worker thread, and the click
 * handler keeps the button disabled until that finishes.
 */
using System.Diagnostics;
using System.Media;
using System.Reflection;
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit.API.Native;
using Simulation.Engine;
using ClosedXML.Excel;
using System.Threading.Tasks;

namespace Jalvatia.Simulation.UI
{
    public partial class MainFrame : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        private void barButtonItem9_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // A non-null field means a script editor was opened and not cleared; the prompt is
            // parented to that editor so it appears over it.
            if (_scriptForm != null)
            {
                MessageBox.Show(_scriptForm, "Please close the script.");
                return;
            }

            // Editing is blocked only in the RUNNING state; a null engine instance or any other
            // state lets the editor open.
            if (SimEngine.Instance != null && SimEngine.Instance.EngineState == ENGINE_STATE.RUNNING)
            {
                MessageBox.Show("Cannot modify during simulation.");
                return;
            }

            _scriptForm = new Modeling.EditScriptCodeForm(this);
            _scriptForm.Show();
        }

        private void barButtonItem10_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string pdfPath = System.IO.Path.Combine(Application.StartupPath, "[Taltevel]Jalvatia User Manual.pdf");

            try
            {
                // UseShellExecute hands the PDF path to the shell, which opens it with the
                // associated viewer; any failure, such as a missing file, ends in the single
                // generic message below.
                Process proc = new Process();
                proc.StartInfo.FileName = pdfPath;
                proc.StartInfo.UseShellExecute = true;
                proc.Start();
            }
            catch (Exception)
            {
                XtraMessageBox.Show("Cannot open PDF file. Please check the path.\n", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void barButtonItem11_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The version shown comes from the executing assembly's metadata.
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            XtraMessageBox.Show($"Version Infomation: {version} \n\n Support : support@vendor.example");
        }

        private void bbi_Console_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Jalvatia.Model.Base.ConsoleManager.ShowConsole();
            // Owner is set after ShowConsole so the console stays above this window; this relies
            // on ShowConsole having created consoleForm.
            Jalvatia.Model.Base.ConsoleManager.consoleForm.Owner = this;
        }

        private void glControl_Enter(object sender, EventArgs e)
        {

        }

        private void DeadLock_BT_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var f = new CS_DeadLockForm(this);
            f.Owner = this;
            // ShowDialog blocks input to this window until the deadlock form closes.
            f.ShowDialog();
        }

        public void DeadlockBTEnable(bool enable)
        {
            DeadLock_BT.Enabled = enable;
        }

        private void btn_throughput_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Only one throughput window is allowed while the field holds a reference, and nothing
            // here clears that reference.
            if (_throughputForm == null)
            {
                _throughputForm = new ThroughputForm(this);
                _throughputForm.Show();
            }
            else
            {
                MessageBox.Show("Throughput Form is already open.");
            }
        }

        private void bbl_Log_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {

        }

        private void LogView_RowStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowStyleEventArgs e)
        {
            // Negative handles belong to non-data rows, such as group rows, which have no Level
            // cell.
            if (e.RowHandle < 0)
                return;

            // The null-conditional yields null for an empty cell, which matches neither level and
            // leaves the default style.
            string level = LogView.GetRowCellValue(e.RowHandle, "Level")?.ToString();

            if (level == "ERROR")
            {
                // An alpha of 60 out of 255 gives a faint red tint instead of solid red.
                e.Appearance.BackColor = System.Drawing.Color.FromArgb(60, System.Drawing.Color.Red);
                e.Appearance.ForeColor = System.Drawing.Color.White; // 가독성 위해 글자색 흰색으로
            }
            else if (level == "WARN")
            {
                e.Appearance.BackColor = System.Drawing.Color.FromArgb(40, System.Drawing.Color.Orange);

            }
        }
        private async void BT_SaveExcel_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "Excel Files (*.xlsx)|*.xlsx";
                dlg.FileName = $"Log_{DateTime.Now:yyyyMMdd_HHmmss}.xlsx";

                // Cancelling returns before the button is touched.
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;

                // Disabling the button stops a second export from starting while the awaited save
                // runs.
                BT_SaveExcel.Enabled = false;
                BT_SaveExcel.Text = "Saving...";

                try
                {
                    // Because the handler is async void, exceptions have to be caught here, and
                    // the finally block restores the button after both success and failure.
                    await ExportLogToExcelAsync(dlg.FileName);
                    MessageBox.Show("Excel Save");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    BT_SaveExcel.Enabled = true;
                    BT_SaveExcel.Text = "Export Excel";
                }
            }
        }
        private async Task ExportLogToExcelAsync(string filePath)
        {

            // The copy is taken on the UI thread, so the worker loops over a fixed list even if
            // new logs are added during the export.
            var snapshot = _logs.ToList();
            await Task.Run(() =>
            {
                using (var wb = new XLWorkbook())
                {
                    var ws = wb.Worksheets.Add("Logs");

                    // 헤더 작성
                    ws.Cell(1, 1).Value = "Time";
                    ws.Cell(1, 2).Value = "Level";
                    ws.Cell(1, 3).Value = "Message";
                    ws.Range(1, 1, 1, 3).Style.Font.Bold = true;

                    // Row 1 holds the headers, so data starts at row 2; for example, three logs
                    // fill rows 2 to 4.
                    int row = 2;
                    foreach (var log in snapshot)
                    {
                        ws.Cell(row, 1).Value = log.SimTime;
                        ws.Cell(row, 1).Style.DateFormat.Format = "yyyy-MM-dd HH:mm:ss";
                        ws.Cell(row, 2).Value = log.Level;
                        ws.Cell(row, 3).Value = log.Message;

                        // ERROR일 경우 행 배경색 강조
                        if (log.Level == "ERROR")
                        {
                            ws.Row(row).Style.Fill.BackgroundColor = XLColor.LightPink;
                        }
                        row++;
                    }

                    ws.Columns(1, 1).Width = 15;
                    ws.Columns(2, 2).Width = 10;
                    // Column 3 is sized to its longest message, while the time and level columns
                    // keep fixed widths.
                    ws.Columns(3, 3).AdjustToContents();

                    // Saving inside the using block writes the file before the workbook is
                    // disposed.
                    wb.SaveAs(filePath);
                }
            });
        }
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose call, not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
