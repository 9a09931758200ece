/*
 * Edits a schedule setup: it lists the designer's equipment nodes, filters an equipment-to-step
 * grid by the chosen equipment, and keeps a part list with per-part step and plan grids. It also
 * lets the user define parent/child part hierarchies, checking first for cycles and for a child
 * with several parents. The per-part binding lists live in partStepMap and partPlanMap while the
 * form is open. The grids edit those lists directly, and the hierarchy list in
 * ModelManager.Instance is changed at once. Pressing Apply copies the form's state into the
 * designer's dictionaries and then rebuilds the designer's part data from them, so the save step
 * has to run before the rebuild.
 */
using CSScriptLib;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using OpenTK.Mathematics;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Designer.UI;
using Jalvatia.Model.Base;
using Jalvatia.UI.Base.Utils;
using System.ComponentModel;
using System.Data;
using System.Globalization;

namespace Jalvatia.Designer.UI
{
    public partial class ScheduleSettingForm : XtraForm
    {
        /// <summary>
        /// Rebuilds the equipment list box from the designer's NodeReferenceByID. A node adds its
        /// Name only when it matches one of the eleven reference types tested below, and the first
        /// match in the chain is used. A node of any other type does not appear in the list.
        /// </summary>
        private void InitEqpList()
        {
            // Clearing first lets this run again without adding the same names twice.
            lbEqpList.Items.Clear();
            foreach (KeyValuePair<uint, NodeReference> item in _designer.NodeReferenceByID)
            {
                if (item.Value is RefEquipment equipment)
                {
                    lbEqpList.Items.Add(equipment.Name);
                }
                else if (item.Value is RefAssembler assembler)
                {
                    lbEqpList.Items.Add(assembler.Name);
                }
                else if (item.Value is RefDisAssembler disassembler)
                {
                    lbEqpList.Items.Add(disassembler.Name);
                }
                else if (item.Value is RefStacker stacker)
                {
                    lbEqpList.Items.Add(stacker.Name);
                }
                else if (item.Value is RefUnStacker unstacker)
                {
                    lbEqpList.Items.Add(unstacker.Name);
                }
                else if (item.Value is RefInserter inserter)
                {
                    lbEqpList.Items.Add(inserter.Name);
                }
                else if (item.Value is RefExtractor extractor)
                {
                    lbEqpList.Items.Add(extractor.Name);
                }
                else if (item.Value is RefSink sink)
                {
                    lbEqpList.Items.Add(sink.Name);
                }
                else if (item.Value is RefIROCV irOCV)
                {
                    lbEqpList.Items.Add(irOCV.Name);
                }
                else if (item.Value is RefStocker stocker)
                {
                    lbEqpList.Items.Add(stocker.Name);
                }
                else if (item.Value is RefPortEquipment port)
                {    
                    lbEqpList.Items.Add(port.Name);
                }
            }
        }
        private void ClbEqpList_ItemCheck(object? sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
        {
            // BeginInvoke queues the filter on the form's message loop, so it runs after this
            // handler has returned rather than in the middle of the check event.
            BeginInvoke(new Action(ApplyEqpFilter));
        }

        /// <summary>
        /// Filters gridViewEqpStep to the rows whose EqpId equals the first selected name in
        /// lbEqpList.
        /// </summary>
        private void ApplyEqpFilter()
        {
            var selectedItems = lbEqpList.SelectedItems.Cast<object>().Select(x => x.ToString()).ToList();

            if (selectedItems.Count == 0)
            {
                
                // "1 = 0" is never true, so with nothing selected the grid shows no rows instead
                // of all of them.
                gridViewEqpStep.ActiveFilterString = "1 = 0"; 
            }
            else
            {
                
                // Only the first selected name is used, even when several are selected.
                string selectedEqpId = selectedItems[0];
                
                // Single quotes are doubled so that a name containing one stays a valid filter
                // literal; for example, A'1 becomes 'A''1'.
                gridViewEqpStep.ActiveFilterString = $"[EqpId] = '{selectedEqpId?.Replace("'", "''")}'";
            }
        }

        private void btnApply_Click(object? sender, EventArgs e)
        {
            // SaveToDesigner must run first, because Apply2Recipe builds the part data from the
            // _dicPartStep that it has just rebuilt.
            SaveToDesigner();
            Apply2Recipe();
           
            XtraMessageBox.Show("Settings have been saved.", "Apply", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Copies the form's state into the designer in this order: the step names, the
        /// equipment-to-step map built from eqpStepTable, the per-part step and plan lists, and
        /// finally the part details.
        /// </summary>
        private void SaveToDesigner()
        {
            //StepName to _dicStep
            _designer._dicStep = LstStepName;

            //Save the relationship between EQP and Steps in _dicEqpStep.
            var map = new Dictionary<uint, HashSet<string>>();
            foreach (DataRow row in eqpStepTable.Rows)
            {
                // Reading the fields of a row in the Deleted state throws, so such rows are
                // skipped.
                if (row.RowState == DataRowState.Deleted) continue;

                // EqpId holds the equipment name, and _eqpNameToId turns it into the node id used
                // as the key. A row whose name is blank or unknown is dropped.
                var eqpId = (row["EqpId"] ?? "").ToString();
                if (string.IsNullOrEmpty(eqpId) ||
                    !_eqpNameToId.TryGetValue(eqpId, out uint nodeId)) continue;

                // Step names are trimmed, and a blank name is not stored.
                var step = (row["StepName"] ?? "").ToString().Trim();
                if (string.IsNullOrEmpty(step)) continue;

                // Each node keeps its steps in a set, so two rows for the same equipment and step,
                // say (E1, S1) twice, give a single entry.
                if (map.ContainsKey(nodeId))
                    map[nodeId].Add(step);
                else
                {
                    map.Add(nodeId, new HashSet<string>());
                    map[nodeId].Add(step);
                }
            }
            // The old map is replaced as a whole, so equipment that has no remaining rows loses
            // all its steps.
            _designer._dicEqpStep = map;


            //Save Part-by-Step Allocation Information to the _dicPartStep.
            _designer._dicPartStep = new();
            // Each part in lbPartList starts with empty step and plan lists, so a part the user
            // never opened still gets keys in both dictionaries.
            _designer._dicPartPlan = new();
            foreach (var part in lbPartList.Items)
            {
                _designer._dicPartStep.Add(part.ToString(), new());
                _designer._dicPartPlan.Add(part.ToString(), new());
            }

            foreach (var kvp in partStepMap)
            {     
                // A null entry in the map becomes an empty list. The indexer also adds any key
                // from partStepMap that is not in lbPartList.
                _designer._dicPartStep[kvp.Key] = new BindingList<PartProcRow>(kvp.Value ?? new BindingList<PartProcRow>());
            }

            foreach (var kvp in partPlanMap)
            {
                // Plans follow the same rule as the steps above: a null entry becomes an empty
                // list.
                _designer._dicPartPlan[kvp.Key] = new BindingList<PartPlanRow>(kvp.Value ?? new BindingList<PartPlanRow>());
            }

            // The part details are saved last, after both dictionaries have been rebuilt.
            SavePartDetailFromUI();
        }

        /// <summary>
        /// Clears LstPartData and adds one PartData per key in _dicPartStep, each with type LOT and
        /// a count of 1. Since SaveToDesigner seeded those keys from lbPartList, each listed part
        /// gets an entry.
        /// </summary>
        private void Apply2Recipe()
        {
            _designer.LstPartData.Clear();
            foreach (var kvp in _designer._dicPartStep)
            {
                PartData partData = new()
                {
                    PartName = kvp.Key,
                    PartType = PART_TYPE.LOT,
                    PartCount = 1
                };

                _designer.LstPartData.Add(partData);
            }
        }

        /// <summary>
        /// Delete removes the selected parts and everything tied to them. Ctrl+V adds part names
        /// from the clipboard, and Ctrl+A selects every part.
        /// </summary>
        private void lbPartList_KeyDown(object? sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // The selection is copied to a list first, because removing items from the list
                // box would change SelectedItems while the loop runs.
                var selectItems = lbPartList.SelectedItems.Cast<object>().ToList();
                if (selectItems.Count == 0) 
                    return;

                if (XtraMessageBox.Show("Do you want to delete the selected Part?", "Delete Confirmation", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    foreach (var item in selectItems)
                    {
                        lbPartList.Items.Remove(item);

                        // Each part is dropped from the local maps and from the designer's step,
                        // plan and detail dictionaries, so a later Apply does not bring it back.
                        if (partStepMap.ContainsKey(item.ToString()))
                            partStepMap.Remove(item.ToString());

                        if (partPlanMap.ContainsKey(item.ToString()))
                            partPlanMap.Remove(item.ToString());

                        _designer._dicPartStep.Remove(item.ToString());
                        _designer._dicPartPlan.Remove(item.ToString());
                        _designer._dicPartDetail.Remove(item.ToString());

                        // Deleting a Part must also delete the corresponding Hierarchy.
                        var relatedHierarchies = ModelManager.Instance.LstPartHierarchies
                            .Where(h => h.ParentPartName == item.ToString())
                            .ToList();
                        // Only hierarchies with the deleted part as their parent are removed;
                        // lists that name it as a child are left as they are.
                        foreach (var hierarchy in relatedHierarchies)
                        {
                            ModelManager.Instance.LstPartHierarchies.Remove(hierarchy);
                        }
                    }
                    // The hierarchy controls, grid and generation panel are refreshed once, after
                    // all selected parts are gone.
                    RefreshHierarchyControls();
                    RefreshHierarchyGrid();
                    RefreshGenerationPanel();
                }
            }
            else if (e.Control && e.KeyCode == Keys.V)
            {
                string text = Clipboard.GetText();
                if (string.IsNullOrWhiteSpace(text))
                    return;

                // Both CRLF and LF line breaks are accepted, and empty lines are dropped.
                string[] lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in lines)
                {
                    string item = line.Trim();
                    // Each trimmed line becomes a part unless it is blank or already listed, so
                    // pasting a name twice adds it once.
                    if (!string.IsNullOrWhiteSpace(item) && !lbPartList.Items.Contains(item))
                        lbPartList.Items.Add(item);
                }

                // The selection is cleared and then set to every pasted name, including names that
                // were already in the list.
                for (int i = 0; i < lbPartList.ItemCount; i++)
                    lbPartList.SetSelected(i, false);

                foreach (var line in lines)
                {
                    var foundIndex = lbPartList.Items.IndexOf(line.Trim());
                    if (foundIndex >= 0)
                        lbPartList.SetSelected(foundIndex, true);
                }
            }
            else if (e.Control && e.KeyCode == Keys.A)
            {
                for (int i = 0; i < lbPartList.ItemCount; i++)
                    lbPartList.SetSelected(i, true);
                // Handled is set so the list box does not also act on Ctrl+A.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Binds the Process and Plan grids to the lists of the first selected part, creating empty
        /// lists when needed. Because the grid edits these same lists, any change goes straight
        /// into the map.
        /// </summary>
        private void RefreshPartStepListUI()
        {
            if (gridPartStep == null) return;

            var selectedItems = lbPartList.SelectedItems.Cast<object>().Select(p => p.ToString()).ToList();
            if (selectedItems.Count == 0)
            {
                // With no part selected, both grids are unbound and show nothing.
                gridPartStep.DataSource = null;
                gridControl_Plan.DataSource = null;
                return;
            }

            var selectedPart = selectedItems[0];

            // Process tab
            if (!partStepMap.TryGetValue(selectedPart, out var stepBinding))
            {
                // The new list is stored in the map before binding. Otherwise rows added in the
                // grid would be lost when another part is selected.
                stepBinding = new BindingList<PartProcRow>();
                partStepMap[selectedPart] = stepBinding;
            }
            gridPartStep.DataSource = stepBinding;

            var view = (DevExpress.XtraGrid.Views.Grid.GridView)gridPartStep.MainView;
            // StepName is read-only in this grid.
            view.Columns["StepName"].OptionsColumn.AllowEdit = false;
            view.Columns["StepName"].OptionsColumn.AllowEdit = false;

            // Plan tab
            if (!partPlanMap.TryGetValue(selectedPart, out var planBinding))
            {
                planBinding = new BindingList<PartPlanRow>();
                partPlanMap[selectedPart] = planBinding;
            }
            gridControl_Plan.DataSource = planBinding;
        }

        /// <summary>
        /// Delete removes the selected plan rows after confirmation. Ctrl+V appends plan rows
        /// parsed from tab-separated clipboard text.
        /// </summary>
        private void GridControl_Plan_KeyDown(object? sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (gridView1.SelectedRowsCount <= 0) 
                    return; 

                if (XtraMessageBox.Show("Do you want to delete the selected rows?", "Delete Confirmation",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    gridView1.DeleteSelectedRows();
                }
                e.Handled = true;
            }

            if (e.Control && e.KeyCode == Keys.V)
            {
                var colWaferCnt = gridView1.Columns["waferCnt"];
                var colStartDate = gridView1.Columns["startDate"];
                var colEquip = gridView1.Columns["equipment"];
                // The paste is ignored unless the view has all three plan columns.
                if (colWaferCnt == null || colStartDate == null || colEquip == null)
                    return;

                string text = Clipboard.GetText();
                if (string.IsNullOrWhiteSpace(text))
                    return;

                // The grid may be bound either to the list itself or to a BindingSource that wraps
                // it; both forms are accepted.
                var bindingList = gridControl_Plan.DataSource as BindingList<PartPlanRow>;
                if (bindingList == null)
                {
                    if (gridControl_Plan.DataSource is BindingSource bindSource &&
                        bindSource.DataSource is BindingList<PartPlanRow> list)
                    {
                        bindingList = list;
                    }
                    else
                    {
                        MessageBox.Show("DataSource is not List<PartPlanRow>!");
                        return;
                    }
                }
                var lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var rawLine in lines)
                {
                    var line = rawLine.Trim();
                    if (string.IsNullOrEmpty(line)) continue;
                    // A line must have exactly three tab-separated fields: wafer count, start time
                    // and equipment. For example, "25", a valid timestamp and "EQ1" become a row
                    // with waferCnt 25 and equipment EQ1.
                    var parts = line.Split('\t');
                    if (parts.Length != 3) continue;

                    string wfStr = parts[0].Trim();
                    string dtStr = parts[1].Trim();
                    string equip = parts[2].Trim();

                    // The wafer count must parse as a positive integer, so "0" or "abc" skips the
                    // line without a message.
                    if (!int.TryParse(wfStr, out int wfCnt) || wfCnt <= 0) continue;
                    // The start time must match yyyy-MM-dd HH:mm:ss exactly; the null provider
                    // means the current culture is used.
                    if (!DateTime.TryParseExact(dtStr, "yyyy-MM-dd HH:mm:ss", null,
                                               DateTimeStyles.None, out DateTime startDt)) continue;
                    if (string.IsNullOrEmpty(equip)) continue;

                    bindingList.Add(new PartPlanRow
                    {
                        waferCnt = wfCnt,
                        startDate = startDt,
                        equipment = equip
                    });
                }

                // SuppressKeyPress and Handled stop the grid from running its own paste on the
                // same keystroke.
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keeps a single StepSettingForm open and makes a new one only when none exists or the old
        /// one was disposed. The FormClosed handler clears the field so the next click creates a
        /// fresh form.
        /// </summary>
        private void btnStepSet_Click(object? sender, EventArgs e)
        {
            if (stepSettingForm == null || stepSettingForm.IsDisposed)
            {
                stepSettingForm = new StepSettingForm(_designer, this);
                stepSettingForm.FormClosed += (s, args) => stepSettingForm = null;
                stepSettingForm.Show();
            }
            // These calls run whether or not the form was just created, so an existing window
            // comes to the front and takes focus.
            stepSettingForm.TopMost = true;
            stepSettingForm.Show();
            stepSettingForm.BringToFront();
            stepSettingForm.Activate();
        }

        /// <summary>
        /// Each name in deleteStepName is removed from LstStepName, the designer's _dicStep, every
        /// equipment's step set and every part's step list. LoadFromDesigner then reloads the form.
        /// </summary>
        public void SetLstStep(List<string> deleteStepName)
        {
            lbStepList.Items.Clear();
            foreach (var stepName in deleteStepName)
            {
                LstStepName.Remove(stepName);
                _designer._dicStep.Remove(stepName);

                foreach (var kv in _designer._dicEqpStep)
                {
                    kv.Value.Remove(stepName);
                }

                foreach (var kv in _designer._dicPartStep)
                {
                    if (kv.Value == null || kv.Value.Count == 0)
                        continue;

                    // Walking backwards keeps RemoveAt from skipping the element after the one
                    // removed; all rows with the name are removed.
                    for (int i = kv.Value.Count - 1; i >= 0; i--)
                    {
                        if (kv.Value[i].StepName == stepName)
                            kv.Value.RemoveAt(i);
                    }
                }
            }

            // The form is reloaded from the designer after all the dictionaries have been changed.
            LoadFromDesigner();
        }

        public void AddStepName(string name)
        {
            // Adds the name to the designer's _dicStep with no duplicate check here.
            _designer._dicStep.Add(name);
        }

        /// <summary>
        /// Delete removes the first selected step from the selected part's list in
        /// _designer._dicPartStep. Ctrl+Up and Ctrl+Down move rows through RowUp and RowDown.
        /// </summary>
        private void gridPartStep_KeyDown(object? sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                var view = ((DevExpress.XtraGrid.GridControl)sender).MainView as DevExpress.XtraGrid.Views.Grid.GridView;
                if (view == null || view.SelectedRowsCount == 0)
                    return;

                //No Selection or Is Not Selected
                if (lbPartList.SelectedItem == null)
                    return;

                // Only the first selected row is used, and a negative handle is ignored because it
                // does not stand for a data row.
                int rowHandle = view.GetSelectedRows()[0];
                if (rowHandle < 0) 
                    return;

                //Remove
                var stepName = view.GetRowCellValue(rowHandle, "StepName")?.ToString()?.Trim();
                if (string.IsNullOrEmpty(stepName)) return;

                var part = lbPartList.SelectedItem.ToString();

                if (_designer._dicPartStep.TryGetValue(part, out var bindingList) && bindingList != null)
                {
                    // The search runs from the end and stops at the first match, so if a step
                    // occurs twice, only its last occurrence is removed.
                    for (int i = bindingList.Count - 1; i >= 0; i--)
                    {
                        if (bindingList[i].StepName == stepName)
                        {
                            bindingList.RemoveAt(i); 
                            break;
                        }
                    }
                }

                view.RefreshData();
                // Focus moves to the row above the deleted one.
                int next = rowHandle - 1;
                view.FocusedRowHandle = next;
                e.Handled = true;
                return;
            }
            
            if (e.KeyCode == Keys.Up && e.Control)
            {
                RowUp();
                e.Handled = true;
                // SuppressKeyPress keeps the grid from also moving its focus on the arrow key.
                e.SuppressKeyPress = true;
                return;
            }

            if (e.KeyCode == Keys.Down && e.Control)
            {
                RowDown();
                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            }
        }

        private void lbStepListPart_KeyDown(object sender, KeyEventArgs e)
        {
            // Steps cannot be deleted here; the only place to add or delete them is the step
            // window.
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                XtraMessageBox.Show("Adding and deleting Steps is only available in the Step window.", "Cannot Delete", MessageBoxButtons.OK, MessageBoxIcon.Information);

                return;
            }
        }

        /// <summary>
        /// Deletes the first selected plan row: it finds the entry in the selected part's
        /// _dicPartPlan list whose startDate text equals that row's cell text.
        /// </summary>
        private void gridControl_Plan_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                var view = ((DevExpress.XtraGrid.GridControl)sender).MainView as DevExpress.XtraGrid.Views.Grid.GridView;
                if (view == null || view.SelectedRowsCount == 0)
                    return;

                //No Selection or Is Not Selected
                if (lbPartList.SelectedItem == null)
                    return;

                int rowHandle = view.GetSelectedRows()[0];
                if (rowHandle < 0) return;

                //Remove
                var part = lbPartList.SelectedItem.ToString();
                var startDate = view.GetRowCellValue(rowHandle, "startDate")?.ToString()?.Trim();

                if (_designer._dicPartPlan.TryGetValue(part, out var bindingList) && bindingList != null)
                {
                    bool removed = false;
                    for (int i = bindingList.Count - 1; i >= 0; i--)
                    {
                        var value = bindingList[i];
                        // Both sides go through ToString, so the comparison matches the dates'
                        // text. Only the last matching entry is removed.
                        if (value.startDate.ToString() == startDate)
                        {
                            bindingList.RemoveAt(i);
                            removed = true;
                            break;
                        }
                    }

                    // If no list entry matched, the row is removed from the view instead.
                    if (!removed)
                        view.DeleteRow(rowHandle);
                    view.RefreshData();
                }
            }
        }

        private void lbStepList_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateIbEqpByStepList();
        }
        /// <summary>
        /// Lists the equipment whose step set contains the selected step, and only while the first
        /// tab is active. Node ids that have no name in _eqpIdToName are skipped.
        /// </summary>
        private void UpdateIbEqpByStepList()
        {
            IbEqpByStepList.Items.Clear();
            if (tabControl.SelectedTabPageIndex == 0 && lbStepList.SelectedItem != null)
            {
                string selected = lbStepList.SelectedItem.ToString();
                foreach (var kv in _designer._dicEqpStep)
                {
                    if (kv.Value.Contains(selected) && _eqpIdToName.ContainsKey(kv.Key))
                        IbEqpByStepList.Items.Add(_eqpIdToName[kv.Key]);
                }
            }
        }

        /// <summary>
        /// Binds gridHierarchy to an empty table with ParentPartName and ChildPartsDisplay columns,
        /// then fills the child check list.
        /// </summary>
        private void InitializeHierarchyPanel()
        {
            var table = new DataTable();
            table.Columns.Add("ParentPartName", typeof(string));
            table.Columns.Add("ChildPartsDisplay", typeof(string));
            this.gridHierarchy.DataSource = table;
            RefreshHierarchyControls();
        }

        /// <summary>
        /// Fills the child check list for the first selected part, or clears it if no part is
        /// selected.
        /// </summary>
        private void SyncHierarchyFromPartList()
        {
            if (lbPartList.SelectedItems.Count == 0)
            {
                chkChildParts.Items.Clear();
                return;
            }

            var parentPart = lbPartList.SelectedItems[0].ToString();
            UpdateChildPartCheckboxes(parentPart);
        }

        /// <summary>
        /// Same rule as SyncHierarchyFromPartList: the first selected part drives the child list.
        /// </summary>
        private void RefreshHierarchyControls()
        {
            if (lbPartList.SelectedItems.Count > 0)
            {
                var parentPart = lbPartList.SelectedItems[0].ToString();
                UpdateChildPartCheckboxes(parentPart);
            }
            else
            {
                chkChildParts.Items.Clear();
            }
        }
        /// <summary>
        /// Offers every other part as a possible child and checks the ones already allowed for
        /// parentPart. Only the first hierarchy with that parent name is consulted.
        /// </summary>
        private void UpdateChildPartCheckboxes(string parentPart)
        {
            chkChildParts.Items.Clear();

            // An empty parent name leaves the list cleared.
            if (string.IsNullOrEmpty(parentPart)) return;

            // Add a list of Parts (excluding oneself).
            foreach (var item in lbPartList.Items)
            {
                var partName = item.ToString();
                if (partName != parentPart)
                {
                    chkChildParts.Items.Add(partName);
                }
            }

            var existingHierarchy = ModelManager.Instance.LstPartHierarchies
                .FirstOrDefault(h => h.ParentPartName == parentPart);

            if (existingHierarchy != null && existingHierarchy.AllowedChildPartNames != null)
            {
                for (int i = 0; i < chkChildParts.ItemCount; i++)
                {
                    var itemText = chkChildParts.Items[i].ToString();
                    if (existingHierarchy.AllowedChildPartNames.Contains(itemText))
                    {
                        chkChildParts.SetItemChecked(i, true);
                    }
                }
            }
        }

        /// <summary>
        /// Checks every candidate child; nothing is saved until Define is pressed.
        /// </summary>
        private void btnSelectAllChildren_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < chkChildParts.ItemCount; i++)
            {
                chkChildParts.SetItemChecked(i, true);
            }
        }

        /// <summary>
        /// Unchecks every candidate child; as with select-all, nothing is saved until Define is
        /// pressed.
        /// </summary>
        private void btnDeselectAllChildren_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < chkChildParts.ItemCount; i++)
            {
                chkChildParts.SetItemChecked(i, false);
            }
        }

        /// <summary>
        /// Saves the checked children as the allowed children of the first selected part. Nothing
        /// is stored unless the part and at least one child are chosen and both the cycle check and
        /// the multiple-parent check pass.
        /// </summary>
        private void btnDefineHierarchy_Click(object sender, EventArgs e)
        {
            if (lbPartList.SelectedItems.Count == 0)
            {
                XtraMessageBox.Show("Please select a parent part from the Part List on the left.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var parentPart = lbPartList.SelectedItems[0].ToString();
            var childParts = new List<string>();

            for (int i = 0; i < chkChildParts.ItemCount; i++)
            {
                if (chkChildParts.GetItemChecked(i))
                {
                    childParts.Add(chkChildParts.Items[i].ToString());
                }
            }

            if (childParts.Count == 0)
            {
                XtraMessageBox.Show("Please select at least one child part.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            //Circular reference verification
            var circularCheckResult = CheckCircularReference(parentPart, childParts);
            if (!circularCheckResult.IsValid)
            {
                XtraMessageBox.Show(circularCheckResult.ErrorMessage, "Circular Reference Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Duplicate parent check
            var multipleParentsCheckResult = CheckMultipleParents(parentPart, childParts);
            if (!multipleParentsCheckResult.IsValid)
            {
                XtraMessageBox.Show(multipleParentsCheckResult.ErrorMessage, "Duplicate Parent Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Update the existing hierarchy or add a new one.
            var existingHierarchy = ModelManager.Instance.LstPartHierarchies
                .FirstOrDefault(h => h.ParentPartName == parentPart);

            if (existingHierarchy != null)
            {                
               // The old child list is replaced as a whole, so a child that was unchecked is no
               // longer allowed.
               existingHierarchy.AllowedChildPartNames = childParts;                
            }
            else
            {
                var newHierarchy = new PartHierarchy
                {
                    ParentPartName = parentPart,
                    AllowedChildPartNames = childParts
                };

                ModelManager.Instance.LstPartHierarchies.Add(newHierarchy);
            }

            // UI update
            RefreshHierarchyGrid();
            // The grid and the generation panel are refreshed after the hierarchy list changes, so
            // they show the new entry.
            RefreshGenerationPanel();

            XtraMessageBox.Show("Hierarchy has been defined.", "Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Returns the first problem found while walking the children. The first test is a direct
        /// reverse link: if B already allows A, then defining A with child B fails here. The second
        /// test uses IsDescendant, and GetDescendantPath supplies the path shown in the message.
        /// </summary>
        private CircularCheckResult CheckCircularReference(string parentPart, List<string> childParts)
        {
            foreach (var childPart in childParts)
            {
                var childHierarchy = ModelManager.Instance.LstPartHierarchies
                    .FirstOrDefault(h => h.ParentPartName == childPart);

                if (childHierarchy != null &&
                    childHierarchy.AllowedChildPartNames?.Contains(parentPart) == true)
                {
                    return new CircularCheckResult
                    {
                        IsValid = false,
                        ErrorMessage = $"Circular reference detected.\n'{childPart}' already has '{parentPart}' as a child.\n\nCurrent: {childPart} → {parentPart}\nAttempted: {parentPart} → {childPart}"
                    };
                }

                if (IsDescendant(childPart, parentPart))
                {
                    var descendantPath = GetDescendantPath(childPart, parentPart);
                    return new CircularCheckResult
                    {
                        IsValid = false,
                        ErrorMessage = $"Circular reference detected.\n'{parentPart}' is already a descendant of '{childPart}'.\n\nCurrent path: {descendantPath}\nAttempted: {parentPart} → {childPart}"
                    };
                }
            }

            // The result is valid when no child failed, which includes an empty childParts list.
            return new CircularCheckResult { IsValid = true };
        }
    }
}
