/*
 * Edits two kinds of data kept in the shared ModelManager singleton: the parent-to-children part
 * hierarchy list, and the part generation scenarios, which are stored in lists keyed by source pin
 * name. The hierarchy helpers look up the single entry for a parent part and walk its child lists
 * depth first, either to reject a child that already has another parent or to find and print a
 * descendant path. The selected item in lbSourcePins chooses which scenario list the grid shows.
 * The add and delete handlers change that list and then rebuild the grid from it. Selecting a grid
 * row or a root part loads the scenario into the editors, and _isUpdatingScenarioUI stops those
 * two change handlers from firing each other. Child-part settings are edited in a separate dialog
 * and held in _currentChildConfig until a scenario is added or another one is loaded.
 */
using DevExpress.XtraEditors;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using static Jalvatia.Designer.ModelDesigner;

namespace Jalvatia.Designer.UI
{
    public partial class ScheduleSettingForm : DevExpress.XtraEditors.XtraForm
    {
        #region 계층 검증 메서드
        /// <summary>
        /// Checks each proposed child in order and returns invalid at the first one that another
        /// parent already lists; only that first conflict is reported. Children already under
        /// currentParent are skipped, so re-saving an existing pair passes. Example: entries A→[X]
        /// and B→[Y], currentParent A, childParts [X, Y]: X is skipped, Y is found under B, and the
        /// message names B. An empty childParts list returns valid.
        /// </summary>
        private ParentCheckResult CheckMultipleParents(string currentParent, List<string> childParts)
        {
            // 현재 부모의 기존 자식 목록 가져오기
            var currentHierarchy = ModelManager.Instance.LstPartHierarchies
                .FirstOrDefault(h => h.ParentPartName == currentParent);

            // A parent with no hierarchy entry yet gets an empty list, so every one of its
            // proposed children is checked against the other parents.
            List<string> existingChildren = currentHierarchy?.AllowedChildPartNames
                ?? new List<string>();

            // 새로 추가하려는 자식이 다른 부모에 이미 등록되어 있는지 확인
            foreach (string childPart in childParts)
            {
                // 이미 현재 부모의 자식이면 건너뜀 (중복 설정)
                if (existingChildren.Contains(childPart))
                    continue;

                // 다른 부모를 찾기
                var existingParent = ModelManager.Instance.LstPartHierarchies
                    .FirstOrDefault(h =>
                        h.ParentPartName != currentParent &&
                        h.AllowedChildPartNames != null &&
                        h.AllowedChildPartNames.Contains(childPart));

                // The search excludes entries whose parent is currentParent, so only a different
                // parent counts as a conflict.
                if (existingParent != null)
                {
                    // The message names both the existing and the attempted pairing so the user
                    // can see which hierarchy to edit first.
                    string errorMsg = $"'{childPart}' is already defined as a child of '{existingParent.ParentPartName}'.\n\n" +
                                     $"Each part can only have one parent.\n\n" +
                                     $"Current: {existingParent.ParentPartName} → {childPart}\n" +
                                     $"Attempted: {currentParent} → {childPart}\n\n" +
                                     $"To set '{childPart}' as a child of '{currentParent}',\n" +
                                     $"first remove '{childPart}' from '{existingParent.ParentPartName}'s hierarchy.";

                    return new ParentCheckResult
                    {
                        IsValid = false,
                        ErrorMessage = errorMsg
                    };
                }
            }

            // Reached when no proposed child is claimed by another parent.
            return new ParentCheckResult { IsValid = true };
        }

        /// <summary>
        /// 부분 트리 검증 - targetPart가 startPart의 하위 트리(descendant)인지 확인
        /// 
        /// 예시:
        ///   현재 시도: Group → Part03
        ///   기존 설정: Group → Part01 → Part03
        ///   → startPart="Part01", targetPart="Part03" 으로 체크
        ///   → Part01의 트리를 따라가면 Part03을 찾을 수 있음
        /// </summary>
        private bool IsDescendant(string startPart, string targetPart)
        {
            // Only the first entry with this parent name is used; any later entries with the same
            // name are ignored here, as they are in the other lookups.
            var hierarchy = ModelManager.Instance.LstPartHierarchies
                .FirstOrDefault(h => h.ParentPartName == startPart);

            // An unknown part or one with no child list is a leaf, which ends this branch of the
            // recursion with false.
            if (hierarchy == null || hierarchy.AllowedChildPartNames == null)
                return false;

            // 직속 자식 중에 targetPart가 있는지 확인
            if (hierarchy.AllowedChildPartNames.Contains(targetPart))
                return true;

            // 자식들을 재귀적으로 확인
            foreach (string child in hierarchy.AllowedChildPartNames)
            {
                // Depth-first search: each child's own subtree is searched in full before the next
                // sibling, and the first hit ends the whole search with true.
                if (IsDescendant(child, targetPart))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the chain of part names from startPart to targetPart joined with arrows, built
        /// by FindPath. Example: Part01→[Part02] and Part02→[Part03] give "Part01 → Part02 →
        /// Part03". If no chain exists, it returns a fixed text with an ellipsis between the two
        /// names.
        /// </summary>
        private string GetDescendantPath(string startPart, string targetPart)
        {
            List<string> path = new List<string> { startPart };
            if (FindPath(startPart, targetPart, path))
            {
                return string.Join($" → ", path);
            }

            return $"{startPart} → ... → {targetPart}";
        }

        /// <summary>
        /// Backtracking search that shares one path list with its caller. Each child is appended
        /// before it is tested and removed again if its subtree fails. On true the list holds the
        /// full chain ending at targetPart; on false it is back to the state it had on entry.
        /// </summary>
        private bool FindPath(string currentPart, string targetPart, List<string> path)
        {
            var hierarchy = ModelManager.Instance.LstPartHierarchies
                .FirstOrDefault(h => h.ParentPartName == currentPart);

            if (hierarchy == null || hierarchy.AllowedChildPartNames == null)
                return false;

            foreach (string child in hierarchy.AllowedChildPartNames)
            {
                path.Add(child);

                if (child == targetPart)
                    return true;

                if (FindPath(child, targetPart, path))
                    return true;

                // Removes the child that failed, so the next sibling is appended at the same
                // depth.
                path.RemoveAt(path.Count - 1);
            }

            return false;
        }
        #endregion

        #region 계층 삭제
        /// <summary>
        /// Deletes the hierarchy entries for the selected grid rows after a confirmation. Parent
        /// names are collected first and entries are removed afterwards, so row handles stay valid
        /// while the grid is still bound to the old table.
        /// </summary>
        private void btnDeleteHierarchy_Click(object sender, EventArgs e)
        {
            if (gridViewHierarchy.SelectedRowsCount == 0)
            {
                XtraMessageBox.Show(
                    "Please select a hierarchy to delete.",
                    "Notification",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            var result = XtraMessageBox.Show(
                "Do you want to delete the selected hierarchy?",
                "Delete Confirmation",
                System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question);

            if (result != System.Windows.Forms.DialogResult.Yes)
                return;

            List<string> deleteList = new List<string>();

            foreach (int handle in gridViewHierarchy.GetSelectedRows())
            {
                // Rows with an empty or missing parent name are skipped and are not counted.
                string parent = gridViewHierarchy.GetRowCellValue(handle, "ParentPartName")?.ToString();
                if (!string.IsNullOrEmpty(parent))
                    deleteList.Add(parent);
            }

            // Only the first entry with each parent name is removed; a name with no matching entry
            // is skipped without error.
            foreach (string parent in deleteList)
            {
                var hierarchy = ModelManager.Instance.LstPartHierarchies
                    .FirstOrDefault(h => h.ParentPartName == parent);

                if (hierarchy != null)
                    ModelManager.Instance.LstPartHierarchies.Remove(hierarchy);
            }

            // The grid is rebuilt from LstPartHierarchies, and RefreshGenerationPanel refills the
            // root part combo and removes scenarios whose root part is no longer listed.
            RefreshHierarchyGrid();
            RefreshGenerationPanel();

            // The count is the number of names collected from the selection, which can be larger
            // than the number of entries actually removed.
            XtraMessageBox.Show(
                $"{deleteList.Count} hierarchy(s) deleted.",
                "Complete",
                System.Windows.Forms.MessageBoxButtons.OK,
                System.Windows.Forms.MessageBoxIcon.Information);
        }

        /// <summary>
        /// 계층 그리드 새로고침
        /// </summary>
        private void RefreshHierarchyGrid()
        {
            // Refills the table already bound to the grid, so the columns defined elsewhere are
            // kept; if the data source is not a DataTable, nothing is refreshed.
            DataTable dt = gridHierarchy.DataSource as DataTable;
            if (dt == null) return;

            dt.Clear();

            foreach (var hierarchy in ModelManager.Instance.LstPartHierarchies)
            {
                DataRow row = dt.NewRow();
                row["ParentPartName"] = hierarchy.ParentPartName;
                // The child names are shown as one comma-separated cell; a null list shows as an
                // empty cell.
                row["ChildPartsDisplay"] = hierarchy.AllowedChildPartNames != null
                    ? string.Join(", ", hierarchy.AllowedChildPartNames)
                    : "";
                dt.Rows.Add(row);
            }
        }
        #endregion

        #region 시나리오 관리

        /// <summary>
        /// 생성 패널 초기화
        /// </summary>
        private void InitializeGenerationPanel()
        {
            // Index 0 is Interval mode, the same mapping btnAddScenario_Click uses. The grid is
            // refreshed before the source pin list is filled, so with no pin selected it starts
            // unbound.
            radioGroupTimeMode.SelectedIndex = 0;

            RefreshScenariosGrid();
            RefreshSourcePinList();
            RefreshScenarioPartComboBox();
        }

        /// <summary>
        /// Called after the part set changes: the combo gets the current parts, then scenarios
        /// pointing at removed parts are dropped.
        /// </summary>
        private void RefreshGenerationPanel()
        {
            RefreshScenarioPartComboBox();
            ValidateExistingScenarios();
        }

        /// <summary>
        /// 소스핀 리스트 새로고침 (RefSource, RefAssembler)
        /// </summary>
        private void RefreshSourcePinList()
        {
            lbSourcePins.Items.Clear();

            // Without a designer or node map, the list is left empty and no scenarios can be shown
            // or added.
            if (_designer == null || _designer.NodeReferenceByID == null) return;

            // Only RefSource and RefAssembler nodes are listed, sorted by ID. Scenarios are keyed
            // by SourcePinName, not by the ID, so two nodes with the same name share one scenario
            // list.
            foreach (var node in _designer.NodeReferenceByID.Values
                .Where(node => node is RefSource || node is RefAssembler)
                .OrderBy(sp => sp.ID)
                .ToList())
            {
                var item = new SourcePinListItem
                {
                    DisplayText = $"{node.Name} (ID: {node.ID})",
                    SourcePinId = node.ID.ToString(),
                    SourcePinName = node.Name,
                };
                lbSourcePins.Items.Add(item);
            }
        }

        /// <summary>
        /// 현재 선택된 SourcePin ID 반환
        /// </summary>
        private string GetCurrentSourcePinId()
        {
            // Returns "0" when nothing is selected or the selected item is not a
            // SourcePinListItem.
            var selectedList = lbSourcePins.SelectedItem as SourcePinListItem;
            if (selectedList != null)
                return selectedList.SourcePinId;

            else
                return "0";
        }

        /// <summary>
        /// Root Part 콤보박스 새로고침 (PartList 기반)
        /// </summary>
        private void RefreshScenarioPartComboBox()
        {
            // The combo is cleared and refilled from the ToString text of each lbPartList item, so
            // root part names match what ValidateExistingScenarios compares against.
            cmbScenarioPart.Properties.Items.Clear();

            // PartList에서 파트 가져오기
            foreach (var partItem in lbPartList.Items)
            {
                cmbScenarioPart.Properties.Items.Add(partItem.ToString());
            }
        }

        /// <summary>
        /// 시나리오 그리드 새로고침
        /// </summary>
        private void RefreshScenariosGrid()
        {
            // With no source pin selected, the grid is unbound instead of showing another pin's
            // scenarios.
            if (lbSourcePins.SelectedItem == null)
            {
                gridScenarios.DataSource = null;
                return;
            }

            string sourcePinName = string.Empty;

            // Items that are not SourcePinListItem fall back to their display text as the key; the
            // add, delete and load code resolves the key the same way.
            var selectedList = lbSourcePins.SelectedItem as SourcePinListItem;
            if (selectedList != null)
                sourcePinName = selectedList.SourcePinName;

            else
                sourcePinName = lbSourcePins.SelectedItem.ToString();

            // 소스핀별 시나리오 리스트 가져오기
            if (!ModelManager.Instance.PartGenerationScenarios.TryGetValue(sourcePinName, out var scenarios))
            {
                // Viewing a pin with no scenarios adds an empty list for it to the shared
                // dictionary.
                scenarios = new List<PartGenerationScenario>();
                ModelManager.Instance.PartGenerationScenarios[sourcePinName] = scenarios;
            }

            // DataTable 생성
            DataTable dt = new DataTable();
            // A new table is built and bound on every call. The hidden ScenarioId column is what
            // delete, row focus and SelectScenarioInGrid use to find the scenario object.
            dt.Columns.Add("RootPartName", typeof(string));
            dt.Columns.Add("BundleCount", typeof(int));
            dt.Columns.Add("TimeMode", typeof(string));
            dt.Columns.Add("ConfigDisplay", typeof(string));
            dt.Columns.Add("ScenarioId", typeof(string));

            foreach (var scenario in scenarios)
            {
                DataRow row = dt.NewRow();
                row["RootPartName"] = scenario.RootPartName;
                row["BundleCount"] = scenario.BundleCount;
                row["TimeMode"] = scenario.TimeMode.ToString();
                // Interval mode shows its three values; Manual mode shows only how many times are
                // stored.
                row["ConfigDisplay"] = GetConfigDisplayText(scenario);
                row["ScenarioId"] = scenario.ScenarioId;
                dt.Rows.Add(row);
            }

            gridScenarios.DataSource = dt;
        }

        /// <summary>
        /// 설정 표시 텍스트 생성
        /// </summary>
        private string GetConfigDisplayText(PartGenerationScenario scenario)
        {
            // Example: StartTime 0, Interval 3600, Count 1 gives "Start: 0, Interval: 3600, Count:
            // 1". In Manual mode a null ManualTimes counts as 0 entries.
            if (scenario.TimeMode == TimeConfigMode.Interval)
                return $"Start: {scenario.TimeConfig.StartTime}, Interval: {scenario.TimeConfig.Interval}, Count: {scenario.TimeConfig.Count}";
            else
            {
                int count = scenario.TimeConfig.ManualTimes?.Count ?? 0;
                return $"Manual Times: {count} entries";
            }
        }

        /// <summary>
        /// 기존 시나리오의 유효성 검증
        /// </summary>
        private void ValidateExistingScenarios()
        {
            // Removes, across every source pin and not only the selected one, each scenario whose
            // RootPartName is not among the current lbPartList texts, then refreshes the grid.
            var currentParts = lbPartList.Items.Cast<object>().Select(x => x.ToString()).ToHashSet();

            foreach (var sourcePin in ModelManager.Instance.PartGenerationScenarios.Values)
            {
                // ToList takes a snapshot of the invalid scenarios, so removing them from the same
                // list does not disturb an open enumeration.
                var invalidScenarios = sourcePin
                    .Where(s => !currentParts.Contains(s.RootPartName))
                    .ToList();

                foreach (var scenario in invalidScenarios)
                {
                    sourcePin.Remove(scenario);
                }
            }

            RefreshScenariosGrid();
        }

        /// <summary>
        /// 소스핀 선택 변경 시 시나리오 그리드 갱신
        /// </summary>
        private void lbSourcePins_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshScenariosGrid();
        }

        /// <summary>
        /// TimeMode 변경 시 패널 표시/숨김
        /// </summary>
        private void radioGroupTimeMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 shows the interval editors and any other index shows the manual panel.
            // Setting SelectedIndex in code also raises this handler, which is how loading and
            // clearing switch the panels.
            bool isInterval = radioGroupTimeMode.SelectedIndex == 0;
            panelTimeInterval.Visible = isInterval;
            panelTimeManual.Visible = !isInterval;

        }

        /// <summary>
        /// 시나리오 추가 버튼 클릭
        /// </summary>
        private void btnAddScenario_Click(object sender, EventArgs e)
        {
            // Builds a new scenario from the current editors and appends it to the selected pin's
            // list. It does not check for an existing scenario with the same root part;
            // LoadScenarioByRootPart then finds only the first of them.
            if (lbSourcePins.SelectedItem == null)
            {
                XtraMessageBox.Show("Please select a SourcePin.", "Notification", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            if (cmbScenarioPart.SelectedItem == null)
            {
                XtraMessageBox.Show("Please select a Root Part.", "Notification", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            string sourcePinName = string.Empty;
            var selectedList = lbSourcePins.SelectedItem as SourcePinListItem;
            if (selectedList != null)
                sourcePinName = selectedList.SourcePinName;

            else
                sourcePinName = lbSourcePins.SelectedItem.ToString();

            string rootPartName = cmbScenarioPart.SelectedItem.ToString();

            var scenario = new PartGenerationScenario(sourcePinName, rootPartName);
            // The radio index is mapped to the enum the same way LoadScenarioDetailsToUI maps it
            // back: 0 is Interval, anything else is Manual.
            scenario.TimeMode = radioGroupTimeMode.SelectedIndex == 0 ? TimeConfigMode.Interval : TimeConfigMode.Manual;

            // In Manual mode the scenario takes the time dictionary stored for this pin name, or a
            // new empty one. The pin's entry is then replaced with a new empty dictionary, so the
            // next manual scenario for the pin starts with no times and does not share the
            // dictionary just assigned.
            if (scenario.TimeMode == TimeConfigMode.Interval)
            {
                // The spin editors hold decimals, so they are cast to the double and int fields of
                // the time config.
                scenario.TimeConfig.StartTime = (double)spinStartTime.Value;
                scenario.TimeConfig.Interval = (double)spinInterval.Value;
                scenario.TimeConfig.Count = (int)spinCount.Value;
            }
            else
            {
                // 소스핀별로 저장된 수동 시간 설정 읽기
                if (_partTimeToSourcePinName.ContainsKey(sourcePinName))
                    scenario.TimeConfig.ManualTimes = _partTimeToSourcePinName[sourcePinName];

                else
                    scenario.TimeConfig.ManualTimes = new Dictionary<DateTime, int>();

                // 매핑 데이터 초기화
                _partTimeToSourcePinName[sourcePinName] = new Dictionary<DateTime, int>();
            }

            // The configured child tree becomes the scenario's only initial child, and its summary
            // text is stored in ChildConfigPath, which LoadScenarioDetailsToUI shows first.
            // Without a configuration, the scenario keeps its own defaults for these fields.
            if (_currentChildConfig != null)
            {
                scenario.InitialChildren = new List<ChildPartConfig> { _currentChildConfig };
                scenario.ChildConfigPath = GetChildConfigSummary(_currentChildConfig);
            }
            scenario.BundleCount = (int)spinBundleCount.Value;

            // Gets the pin's list or creates and registers it, the same get-or-create step
            // RefreshScenariosGrid uses.
            if (!ModelManager.Instance.PartGenerationScenarios.TryGetValue(sourcePinName, out var scenarios))
            {
                scenarios = new List<PartGenerationScenario>();
                ModelManager.Instance.PartGenerationScenarios[sourcePinName] = scenarios;
            }

            scenarios.Add(scenario);
            RefreshScenariosGrid();

            XtraMessageBox.Show("Scenario has been added.", "Complete", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }


        /// <summary>
        /// 시나리오 삭제 버튼 클릭
        /// </summary>
        private void btnDeleteScenario_Click(object sender, EventArgs e)
        {
            // Deletes the selected grid rows from the current source pin's list after a
            // confirmation, matching them by the hidden ScenarioId column.
            if (gridViewScenarios.SelectedRowsCount == 0)
            {
                XtraMessageBox.Show("Please select a scenario to delete.", "Notification", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            var result = XtraMessageBox.Show("Do you want to delete the selected scenario?", "Delete Confirmation", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
            if (result != System.Windows.Forms.DialogResult.Yes)
                return;

            string sourcePinName = string.Empty;
            var selectedList = lbSourcePins.SelectedItem as SourcePinListItem;
            if (selectedList != null)
                sourcePinName = selectedList.SourcePinName;

            else
                sourcePinName = lbSourcePins.SelectedItem.ToString();

            // Ends without a message if the dictionary has no list for this pin.
            if (!ModelManager.Instance.PartGenerationScenarios.TryGetValue(sourcePinName, out var scenarios))
                return;

            // 선택된 시나리오 ID 목록 가져오기
            List<string> idsToDelete = new List<string>();
            // IDs are collected before anything is removed, so the grid's row handles still refer
            // to the table that was shown.
            foreach (int handle in gridViewScenarios.GetSelectedRows())
            {
                string id = gridViewScenarios.GetRowCellValue(handle, "ScenarioId")?.ToString();
                if (!string.IsNullOrEmpty(id))
                    idsToDelete.Add(id);
            }

            // 삭제
            foreach (string id in idsToDelete)
            {
                // Only the first scenario with each ID is removed; IDs not found are skipped.
                var toRemove = scenarios.FirstOrDefault(s => s.ScenarioId == id);
                if (toRemove != null)
                    scenarios.Remove(toRemove);
            }

            RefreshScenariosGrid();

            // The count is the number of IDs collected, not the number actually removed.
            XtraMessageBox.Show($"{idsToDelete.Count} scenario(s) deleted.", "Complete", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }
        #endregion
        #region 그리드 선택 → UI 로드
        /// <summary>
        /// Scenario Grid 선택 시 UI에 로드
        /// </summary>
        private void gridViewScenarios_FocusedRowChanged(object sender,
            DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // Focus changes made by SelectScenarioInGrid while the flag is set are ignored, so a
            // load does not start a second load.
            if (_isUpdatingScenarioUI) return;
            LoadScenarioToUI();
        }

        /// <summary>
        /// 그리드에서 선택한 시나리오를 UI에 로드
        /// </summary>
        private void LoadScenarioToUI()
        {
            // Negative handles mean no data row is focused, for example an empty grid, so there is
            // nothing to load.
            if (gridViewScenarios.FocusedRowHandle < 0) return;

            string scenarioId = gridViewScenarios.GetRowCellValue(
                gridViewScenarios.FocusedRowHandle, "ScenarioId")?.ToString();
            if (string.IsNullOrEmpty(scenarioId)) return;

            string sourcePinName = string.Empty;

            var selectedList = lbSourcePins.SelectedItem as SourcePinListItem;
            if (selectedList != null)
                sourcePinName = selectedList.SourcePinName;

            else sourcePinName = lbSourcePins.SelectedItem?.ToString();

            // No selected pin means no key for the scenario dictionary, so loading stops here.
            if (string.IsNullOrEmpty(sourcePinName)) return;

            List<PartGenerationScenario> scenarios;
            if (!ModelManager.Instance.PartGenerationScenarios.TryGetValue(sourcePinName, out scenarios))
                return;

            PartGenerationScenario scenario = scenarios.FirstOrDefault(s => s.ScenarioId == scenarioId);
            if (scenario == null) return;

            // Setting cmbScenarioPart.SelectedItem below raises
            // cmbScenarioPart_SelectedIndexChanged; the flag makes that handler return before it
            // loads by root part. The finally block clears the flag even if loading throws.
            _isUpdatingScenarioUI = true;
            try
            {
                cmbScenarioPart.SelectedItem = scenario.RootPartName;
                LoadScenarioDetailsToUI(scenario);
            }
            finally
            {
                _isUpdatingScenarioUI = false;
            }
        }

        /// <summary>
        /// Root Part 변경 시 해당 시나리오 로드 (그리드 연동)
        /// </summary>
        private void cmbScenarioPart_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The button state is updated before the guard, so it also follows changes made in
            // code while a scenario is loading.
            btnConfigureChildren.Enabled = cmbScenarioPart.SelectedItem != null;
            if (_isUpdatingScenarioUI) return;
            LoadScenarioByRootPart();
        }

        /// <summary>
        /// Root Part 기준으로 시나리오 로드
        /// </summary>
        private void LoadScenarioByRootPart()
        {
            // Loads the first scenario of the selected pin whose root part matches the combo, then
            // focuses its grid row. If the pin has no list at all, it returns without clearing the
            // editors.
            if (cmbScenarioPart.SelectedItem == null) return;
            if (lbSourcePins.SelectedItem == null) return;

            string selectedRootPart = cmbScenarioPart.SelectedItem.ToString();
            string sourcePinName = string.Empty;

            var selectedList = lbSourcePins.SelectedItem as SourcePinListItem;
            if (selectedList != null)
                sourcePinName = selectedList.SourcePinName;

            else sourcePinName = lbSourcePins.SelectedItem?.ToString();

            if (string.IsNullOrEmpty(sourcePinName)) return;

            List<PartGenerationScenario> scenarios;
            if (!ModelManager.Instance.PartGenerationScenarios.TryGetValue(sourcePinName, out scenarios))
                return;

            PartGenerationScenario scenario = scenarios.FirstOrDefault(s => s.RootPartName == selectedRootPart);
            if (scenario == null)
            {
                // No scenario for this root part resets the editors to defaults and clears the
                // pending child configuration.
                ClearScenarioUI();
                return;
            }

            _isUpdatingScenarioUI = true;
            try
            {
                LoadScenarioDetailsToUI(scenario);
                // Moving grid focus raises FocusedRowChanged; the flag set above keeps that
                // handler from loading the scenario a second time.
                SelectScenarioInGrid(scenario.ScenarioId);
            }
            finally
            {
                _isUpdatingScenarioUI = false;
            }
        }

        /// <summary>
        /// UI 초기화
        /// </summary>
        private void ClearScenarioUI()
        {
            // Defaults: no child configuration, bundle count 1, Interval mode, start 0, interval
            // 3600, count 1. Setting the radio index also switches the visible time panel.
            lblChildConfigDisplay.Text = "(No configuration)";
            lblChildConfigDisplay.Appearance.ForeColor = System.Drawing.Color.Gray;
            _currentChildConfig = null;

            spinBundleCount.Value = 1;
            radioGroupTimeMode.SelectedIndex = 0;
            spinStartTime.Value = 0;
            spinInterval.Value = 3600;
            spinCount.Value = 1;
        }

        /// <summary>
        /// 시나리오 상세 정보를 UI에 로드
        /// </summary>
        private void LoadScenarioDetailsToUI(PartGenerationScenario scenario)
        {
            if (scenario == null) return;

            // Order of precedence for the child display: the stored summary text, then a summary
            // built from the first initial child, then "(No configuration)". In each case
            // _currentChildConfig follows, so a later add reuses the loaded child tree.
            if (!string.IsNullOrEmpty(scenario.ChildConfigPath))
            {
                lblChildConfigDisplay.Text = scenario.ChildConfigPath;
                lblChildConfigDisplay.Appearance.ForeColor = System.Drawing.Color.Black;
                _currentChildConfig = scenario.InitialChildren?.FirstOrDefault();
            }
            else if (scenario.InitialChildren != null && scenario.InitialChildren.Count > 0)
            {
                var child = scenario.InitialChildren[0];
                lblChildConfigDisplay.Text = GetChildConfigSummary(child);
                lblChildConfigDisplay.Appearance.ForeColor = System.Drawing.Color.Black;
                _currentChildConfig = child;
            }
            else
            {
                lblChildConfigDisplay.Text = "(No configuration)";
                lblChildConfigDisplay.Appearance.ForeColor = System.Drawing.Color.Gray;
                _currentChildConfig = null;
            }

            spinBundleCount.Value = scenario.BundleCount;
            // Setting the index raises radioGroupTimeMode_SelectedIndexChanged, which shows the
            // panel for this mode.
            radioGroupTimeMode.SelectedIndex = (scenario.TimeMode == TimeConfigMode.Interval) ? 0 : 1;

            // Manual scenarios leave the interval editors as they were, and their stored times are
            // not written to any editor here.
            if (scenario.TimeMode == TimeConfigMode.Interval)
            {
                spinStartTime.Value = (decimal)scenario.TimeConfig.StartTime;
                spinInterval.Value = (decimal)scenario.TimeConfig.Interval;
                spinCount.Value = scenario.TimeConfig.Count;
            }
        }

        /// <summary>
        /// 그리드에서 특정 시나리오 선택
        /// </summary>
        private void SelectScenarioInGrid(string scenarioId)
        {
            if (string.IsNullOrEmpty(scenarioId)) return;

            // Scans the row numbers 0 to RowCount-1 and focuses the first row whose ScenarioId
            // matches; with no match, focus does not change.
            for (int i = 0; i < gridViewScenarios.RowCount; i++)
            {
                string id = gridViewScenarios.GetRowCellValue(i, "ScenarioId")?.ToString();
                if (id == scenarioId)
                {
                    gridViewScenarios.FocusedRowHandle = i;
                    return;
                }
            }
        }
        #endregion

        #region 차일드 파트 설정
        /// <summary>
        /// Set up Child Parts 버튼 클릭
        /// </summary>
        private void btnConfigureChildren_Click(object sender, EventArgs e)
        {
            // Opens the child configuration dialog for the selected root part, using only the
            // children allowed by that part's hierarchy entry.
            if (cmbScenarioPart.SelectedItem == null)
            {
                XtraMessageBox.Show("Please select a Root Part first.", "Notification",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            string rootPartName = cmbScenarioPart.SelectedItem.ToString();

            // Hierarchy 기반으로만 동작
            var hierarchy = ModelManager.Instance.LstPartHierarchies
                .FirstOrDefault(h => h.ParentPartName == rootPartName);

            // A root part with no hierarchy entry, or an entry with no children, cannot be
            // configured, and the user is sent to the Hierarchy panel.
            if (hierarchy == null || hierarchy.AllowedChildPartNames == null || hierarchy.AllowedChildPartNames.Count == 0)
            {
                XtraMessageBox.Show(
                    $"No child parts defined for {rootPartName}.\n\n" +
                    "Please define child parts in the Hierarchy panel first.",
                    "Notification",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }

            ChildPartConfigForm configForm;
            // If a configuration is pending or was loaded from a scenario, it is passed in so the
            // dialog opens with it for editing; otherwise the dialog starts empty.
            if (_currentChildConfig != null)
                configForm = new ChildPartConfigForm(rootPartName, hierarchy.AllowedChildPartNames, _currentChildConfig);

            else
                configForm = new ChildPartConfigForm(rootPartName, hierarchy.AllowedChildPartNames);

            // The using block disposes the dialog when it closes, whatever the result.
            using (configForm)
            {
                // Only OK changes anything; cancelling keeps the previous _currentChildConfig and
                // label.
                if (configForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var config = configForm.Result;
                    // A null result clears the pending configuration, so the next scenario added
                    // has no initial children.
                    _currentChildConfig = config;

                    if (config != null)
                    {
                        lblChildConfigDisplay.Text = GetChildConfigSummary(config);
                        lblChildConfigDisplay.Appearance.ForeColor = System.Drawing.Color.Black;
                    }
                    else
                    {
                        lblChildConfigDisplay.Text = "(No configuration)";
                        lblChildConfigDisplay.Appearance.ForeColor = System.Drawing.Color.Gray;
                    }
                }
            }
        }

        /// <summary>
        /// 차일드 설정 요약 문자열 생성
        /// </summary>
        private string GetChildConfigSummary(ChildPartConfig config)
        {
            // Builds the arrow-joined summary shown in lblChildConfigDisplay and stored as a
            // scenario's ChildConfigPath.
            if (config == null)
                return "(No configuration)";

            var parts = new List<string>();
            CollectConfigPath(config, parts);
            return string.Join(" → ", parts);
        }

        private void CollectConfigPath(ChildPartConfig config, List<string> parts)
        {
            if (config == null) return;

            // Example: A with quantity 2 and children [B(3), C(1)], where B has child D(1), gives
            // "A(2) → B(3) → D(1)". Only the first child at each level is followed, so C does not
            // appear.
            parts.Add($"{config.PartName}({config.Quantity})");

            if (config.Children != null && config.Children.Count > 0)
                CollectConfigPath(config.Children[0], parts);
        }

        #endregion
    }
}
