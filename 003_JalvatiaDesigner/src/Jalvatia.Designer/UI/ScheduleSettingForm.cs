/*
 * Edits per-part display details (3D file path, fill and empty colors, width/depth/height) kept in
 * the designer's shared _dicPartDetail, keyed by the selected part's text. LoadPartDetailToUI
 * copies a stored entry, or defaults, into the controls, and the Save methods copy the controls
 * back, creating the dictionary and entry on demand. The SE_ size handlers write single dimensions
 * straight into an entry that already exists. The form also stores per-source-pin time tables
 * returned from AddPartTimeForm, deletes equipment steps from both the grid and _dicEqpStep, and
 * reorders rows in the part step grid.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Jalvatia.Model.Base;

namespace Jalvatia.Designer.UI;

public partial class ScheduleSettingForm : XtraForm
{
    private void LoadPartDetailToUI()
    {
        // With no part selected, every detail editor is disabled and reset to neutral values, so
        // the previous part's data is not left on screen.
        if (lbPartList.SelectedItems.Count == 0)
        {
            txt3DFilePath.Enabled = false;
            btnBrowse3DFile.Enabled = false;
            colorEditColor.Enabled = false;
            colorEditEmptyColor.Enabled = false;
            // Chained assignment sets all three spin edits in one statement.
            SE_Depth.Enabled = (SE_Height.Enabled = (SE_Width.Enabled = false));
            txt3DFilePath.Text = string.Empty;
            colorEditColor.EditValue = Color.White;
            colorEditEmptyColor.EditValue = Color.LightGray;
            SE_Depth.Value = (SE_Height.Value = (SE_Width.Value = decimal.One));
        }
        else
        {
            // Only the first selected item counts, and its ToString text is the dictionary key.
            string text = lbPartList.SelectedItems[0].ToString();
            txt3DFilePath.Enabled = true;
            btnBrowse3DFile.Enabled = true;
            colorEditColor.Enabled = true;
            colorEditEmptyColor.Enabled = true;
            SE_Depth.Enabled = (SE_Height.Enabled = (SE_Width.Enabled = true));
            PartDetailInfo value;
            // A null dictionary or a missing key falls through to the defaults below. Those
            // defaults are only shown, not stored, until a Save method runs.
            if (_designer._dicPartDetail != null && _designer._dicPartDetail.TryGetValue(text, out value))
            {
                txt3DFilePath.Text = value.FilePath3D;
                colorEditColor.EditValue = value.Color;
                colorEditEmptyColor.EditValue = value.EmptyColor;
                SE_Width.EditValue = value.Size.Width;
                SE_Depth.EditValue = value.Size.Depth;
                SE_Height.EditValue = value.Size.Height;
            }
            else
            {
                txt3DFilePath.Text = string.Empty;
                colorEditColor.EditValue = Color.White;
                colorEditEmptyColor.EditValue = Color.LightGray;
                // Defaults are 1440 wide, 1440 deep and 230 high. The SE_ handlers below find no
                // entry for such a part, so size edits reach the dictionary only through a Save
                // call.
                SE_Width.EditValue = 1440;
                SE_Depth.EditValue = 1440;
                SE_Height.EditValue = 230;
            }
        }
    }

    /// <summary>
    /// Writes the controls into the selected part's entry, creating the dictionary and the entry if
    /// needed. It does nothing when no part is selected.
    /// </summary>
    private void SavePartDetailFromUI()
    {
        if (lbPartList.SelectedItems.Count == 0)
        {
            return;
        }
        string partName = lbPartList.SelectedItems[0].ToString();
        if (_designer._dicPartDetail == null)
        {
            _designer._dicPartDetail = new Dictionary<string, PartDetailInfo>();
        }
        if (!_designer._dicPartDetail.ContainsKey(partName))
        {
            _designer._dicPartDetail[partName] = new PartDetailInfo();
        }
        PartDetailInfo partDetailInfo = _designer._dicPartDetail[partName];
        partDetailInfo.FilePath3D = txt3DFilePath.Text;
        // A null EditValue falls back to white or light gray. A non-Color value would throw
        // InvalidCastException on the unboxing cast.
        partDetailInfo.Color = (Color)(colorEditColor.EditValue ?? ((object)Color.White));
        partDetailInfo.EmptyColor = (Color)(colorEditEmptyColor.EditValue ?? ((object)Color.LightGray));
        partDetailInfo.Size = new NodeSize(Convert.ToDouble(SE_Width.EditValue), Convert.ToDouble(SE_Depth.EditValue), Convert.ToDouble(SE_Height.EditValue));
    }

    /// <summary>
    /// Same as SavePartDetailFromUI, but the key comes from the caller rather than the current list
    /// selection. A null or empty name is ignored.
    /// </summary>
    private void SavePartDetailForPart(string partName)
    {
        if (string.IsNullOrEmpty(partName))
        {
            return;
        }
        if (_designer._dicPartDetail == null)
        {
            _designer._dicPartDetail = new Dictionary<string, PartDetailInfo>();
        }
        if (!_designer._dicPartDetail.ContainsKey(partName))
        {
            _designer._dicPartDetail[partName] = new PartDetailInfo();
        }
        PartDetailInfo partDetailInfo = _designer._dicPartDetail[partName];
        partDetailInfo.FilePath3D = txt3DFilePath.Text;
        partDetailInfo.Color = (Color)(colorEditColor.EditValue ?? ((object)Color.White));
        partDetailInfo.EmptyColor = (Color)(colorEditEmptyColor.EditValue ?? ((object)Color.LightGray));
        partDetailInfo.Size = new NodeSize(Convert.ToDouble(SE_Width.EditValue), Convert.ToDouble(SE_Depth.EditValue), Convert.ToDouble(SE_Height.EditValue));
    }

    private void txt3DFilePath_EditValueChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Cancelling keeps the current path. A chosen path only reaches the dictionary when a Save
    /// method runs.
    /// </summary>
    private void btnBrowse3DFile_Click(object sender, EventArgs e)
    {
        using OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.Filter = "3D Files (*.obj;*.fbx;*.3ds;*.stl)|*.obj;*.fbx;*.3ds;*.stl|All Files (*.*)|*.*";
        openFileDialog.Title = "Select 3D File";
        if (openFileDialog.ShowDialog() == DialogResult.OK)
        {
            txt3DFilePath.Text = openFileDialog.FileName;
        }
    }

    private void colorEditColor_EditValueChanged(object sender, EventArgs e)
    {
    }

    private void colorEditEmptyColor_EditValueChanged(object sender, EventArgs e)
    {
    }

    private void spinEditSize_EditValueChanged(object sender, EventArgs e)
    {
    }

    private void labelControl4_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Updates only the width of an existing entry. With no selection, no dictionary or no entry,
    /// the change is not recorded.
    /// </summary>
    private void SE_Width_EditValueChanged(object sender, EventArgs e)
    {
        if (lbPartList.SelectedItems.Count == 0)
        {
            return;
        }
        string key = lbPartList.SelectedItems[0].ToString();
        PartDetailInfo value;
        if (_designer._dicPartDetail != null && _designer._dicPartDetail.TryGetValue(key, out value))
        {
            // Spin edit Value is decimal, so it is converted to the double that NodeSize holds.
            value.Size.Width = Convert.ToDouble(SE_Width.Value);
        }
    }

    /// <summary>
    /// Same pattern as the width handler, for depth only.
    /// </summary>
    private void SE_Depth_EditValueChanged(object sender, EventArgs e)
    {
        if (lbPartList.SelectedItems.Count == 0)
        {
            return;
        }
        string key = lbPartList.SelectedItems[0].ToString();
        PartDetailInfo value;
        if (_designer._dicPartDetail != null && _designer._dicPartDetail.TryGetValue(key, out value))
        {
            value.Size.Depth = Convert.ToDouble(SE_Depth.Value);
        }
    }

    /// <summary>
    /// Same pattern as the width handler, for height only.
    /// </summary>
    private void SE_Height_EditValueChanged(object sender, EventArgs e)
    {
        if (lbPartList.SelectedItems.Count == 0)
        {
            return;
        }
        string key = lbPartList.SelectedItems[0].ToString();
        PartDetailInfo value;
        if (_designer._dicPartDetail != null && _designer._dicPartDetail.TryGetValue(key, out value))
        {
            value.Size.Height = Convert.ToDouble(SE_Height.Value);
        }
    }

    /// <summary>
    /// Needs both a scenario part and a source pin. If the pin is missing, it returns without any
    /// message. The modal AddPartTimeForm receives this form so it can call back into
    /// SavePartTimeSet.
    /// </summary>
    private void TimeSetBtn_Click(object sender, EventArgs e)
    {
        if (cmbScenarioPart.SelectedItem == null)
        {
            XtraMessageBox.Show(this, "No Part selected to configure", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }
        string lstSource = string.Empty;
        SourcePinListItem sourcePinItem = lbSourcePins.SelectedItem as SourcePinListItem;
        // Prefers SourcePinName when the item is a SourcePinListItem, otherwise uses the item's
        // text. A null selection yields null, which the check below rejects.
        lstSource = ((sourcePinItem == null) ? lbSourcePins.SelectedItem?.ToString() : sourcePinItem.SourcePinName);
        if (string.IsNullOrEmpty(lstSource))
        {
            return;
        }
        using AddPartTimeForm addPartTimeForm = new AddPartTimeForm(this, lstSource);
        addPartTimeForm.TopMost = true;
        addPartTimeForm.MinimizeBox = false;
        addPartTimeForm.StartPosition = FormStartPosition.CenterParent;
        addPartTimeForm.ShowDialog(this);
    }

    /// <summary>
    /// Keys the table by the source pin selected at call time, so the selection must be unchanged
    /// since the dialog opened. An existing table is replaced outright, not merged, and the passed
    /// dictionary reference is what gets stored.
    /// </summary>
    public void SavePartTimeSet(Dictionary<DateTime, int> partTimeData)
    {
        string lstSource = string.Empty;
        SourcePinListItem sourcePinItem = lbSourcePins.SelectedItem as SourcePinListItem;
        lstSource = ((sourcePinItem == null) ? lbSourcePins.SelectedItem?.ToString() : sourcePinItem.SourcePinName);
        if (string.IsNullOrEmpty(lstSource))
        {
            return;
        }
        if (_partTimeToSourcePinName.ContainsKey(lstSource))
        {
            _partTimeToSourcePinName[lstSource] = partTimeData;
        }
        else
        {
            _partTimeToSourcePinName.Add(lstSource, partTimeData);
        }
    }

    /// <summary>
    /// On Delete, removes the first selected step both from the equipment's step collection in
    /// _dicEqpStep and from the grid. Any other key is ignored.
    /// </summary>
    private void gridEqpStep_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
        if (e.KeyCode != System.Windows.Forms.Keys.Delete)
        {
            return;
        }
        DevExpress.XtraGrid.Views.Grid.GridView gridView = ((DevExpress.XtraGrid.GridControl)sender).MainView as DevExpress.XtraGrid.Views.Grid.GridView;
        if (gridView == null || gridView.SelectedRowsCount == 0 || lbEqpList.SelectedItem == null)
        {
            return;
        }
        object obj = lbEqpList.SelectedItem;
        // Only the first selected row is used. Negative handles, such as group rows, are skipped.
        int num = gridView.GetSelectedRows()[0];
        if (num < 0)
        {
            return;
        }
        string text = gridView.GetRowCellValue(num, "StepName")?.ToString()?.Trim();
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        string key = obj.ToString();
        // An equipment name missing from _eqpNameToId returns before DeleteRow, so the grid row is
        // kept as well.
        if (!_eqpNameToId.TryGetValue(key, out var key2))
        {
            return;
        }
        if (_designer._dicEqpStep.TryGetValue(key2, out var value) && value != null)
        {
            value.Remove(text);
            // An emptied collection is removed so _dicEqpStep holds no empty entries.
            if (value.Count == 0)
            {
                _designer._dicEqpStep.Remove(key2);
            }
        }
        // The grid row is deleted even if the equipment had no step collection in _dicEqpStep.
        gridView.DeleteRow(num);
        gridView.RefreshData();
    }

    /// <summary>
    /// Swaps the focused row with the one above. For example, handle 3 is removed and reinserted at
    /// 2, and focus moves to 2. Row 0 is left alone.
    /// </summary>
    private void RowUp()
    {
        int focusedRowHandle = gridViewPartStep.FocusedRowHandle;
        if (focusedRowHandle > 0)
        {
            gridViewPartStep.MovePrev();
            // Casts DataSource directly, so it must be a BindingList<PartProcRow>. Any other type
            // throws InvalidCastException.
            BindingList<PartProcRow> bindingList = (BindingList<PartProcRow>)gridPartStep.DataSource;
            // Notifications are paused during the remove and insert, so the grid does not redraw
            // in between. ResetBindings then refreshes it once.
            bindingList.RaiseListChangedEvents = false;
            PartProcRow value = bindingList[focusedRowHandle];
            bindingList.RemoveAt(focusedRowHandle);
            bindingList.Insert(focusedRowHandle - 1, value);
            bindingList.RaiseListChangedEvents = true;
            bindingList.ResetBindings();
            gridViewPartStep.FocusedRowHandle = focusedRowHandle - 1;
        }
    }

    private void RowDown()
    {
        int focusedRowHandle = gridViewPartStep.FocusedRowHandle;
        BindingList<PartProcRow> bindingList = (BindingList<PartProcRow>)gridPartStep.DataSource;
        // Guards against a null list, negative handles and the last row. With 5 rows, handle 4
        // does nothing.
        if (bindingList != null && focusedRowHandle >= 0 && focusedRowHandle < bindingList.Count - 1)
        {
            gridViewPartStep.MoveNext();
            bindingList.RaiseListChangedEvents = false;
            PartProcRow value = bindingList[focusedRowHandle];
            bindingList.RemoveAt(focusedRowHandle);
            bindingList.Insert(focusedRowHandle + 1, value);
            bindingList.RaiseListChangedEvents = true;
            bindingList.ResetBindings();
            gridViewPartStep.FocusedRowHandle = focusedRowHandle + 1;
        }
    }

    private void btnRowUp_Click(object sender, EventArgs e)
    {
        RowUp();
    }

    private void btnRowDown_Click(object sender, EventArgs e)
    {
        RowDown();
    }

    private void BT_ModifyScenario_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Releases the designer's component container before the base form disposes itself.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
