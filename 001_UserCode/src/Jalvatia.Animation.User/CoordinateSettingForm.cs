/*
 * Lets the user build rectangular zones (side, inclusive X and Y cell ranges, color and part) and
 * apply them to every stocker in a shared list, or delete them from it. Apply rejects a zone that
 * overlaps any same-side zone on any stocker. Otherwise it adds one ZoneClass instance to each
 * stocker, refreshes that stocker's ZoneString, raises ApplyClicked and redraws the grid. The grid
 * shows only zones that every stocker has. Delete reads the focused grid row, removes the matching
 * zone from each stocker and raises DeleteClicked. An edit-value handler keeps each End value at
 * or above its Start value and within the configured maximums.
 */
using DevExpress.XtraEditors;using Jalvatia.Model.Base;using System.Collections.Generic;using System;using System.ComponentModel;using System.Drawing;using System.Linq;using System.Windows.Forms;
namespace Jalvatia.Animation.User
{
    /// <summary>
    /// Zone 설정을 위한 Form 클래스입니다.
    /// </summary>
    public partial class ZoneSettingForm : XtraForm
    {
        /// <summary>
        /// Holds the zone being edited; Apply replaces it with a new instance after adding it, so
        /// later edits do not touch the zone already stored in the stockers.
        /// </summary>
        private ZoneClass zone;
        /// <summary>
        /// ColorEdit 컨트롤
        /// </summary>
        private ColorEdit colorEdit;
        /// <summary>
        /// Upper bounds for the X and Y combos, used by ComboBox_EditValueChanged to clamp values.
        /// </summary>
        private int maxXItemValue;
        private int maxYItemValue;
        /// <summary>
        /// The caller's list, kept by reference, so Apply and Delete change the callers' stockers
        /// directly.
        /// </summary>
        private List<RefStocker> stockers;

        // Zone 정보를 저장하는 프로퍼티
        public ZoneClass Zone
        {
            get { return zone; }
            set { zone = value; }
        }

        // ApplyButton 클릭 이벤트 핸들러 선언
        public event EventHandler<ZoneApplyEventArgs> ApplyClicked;
        public event EventHandler<ZoneDeleteEventArgs> DeleteClicked;

        /// <summary>
        /// ZoneSettingForm의 생성자입니다.
        /// </summary>
        public ZoneSettingForm(List<RefStocker> stks, List<string> part, int maxWidth, int maxHeight)
        {
            // Must be set before UpdateDataGridView runs below, because that method iterates the
            // stockers.
            this.stockers = stks;
            InitializeComponent();

            // Zone 객체 초기화
            Zone = new ZoneClass();

            // ComboBox 컨트롤에 아이템 추가 및 초기화
            InitializeComboBoxes(maxWidth, maxHeight,part);

            // ColorEdit 컨트롤 초기화
            InitializeColorEdit();

            // DataGridView 업데이트
            UpdateDataGridView();
        }

        /// <summary>
        /// Fills the X combos with 1..width and the Y combos with 1..height; for example, width 3
        /// gives items 1, 2 and 3.
        /// </summary>
        private void InitializeComboBoxes(int width, int height, List<string> part)
        {
            // 1에서 최대값까지의 값을 생성
            int[] itemValues = Enumerable.Range(1, width).ToArray();
            int[] itemValues2 = Enumerable.Range(1, height).ToArray();
            string[] sideValues = { "Left", "Right" };

            // 아이템을 ComboBox에 추가
            comboBoxGetSide.Properties.Items.AddRange(sideValues);
            comboBoxStartX.Properties.Items.AddRange(itemValues);
            comboBoxEndX.Properties.Items.AddRange(itemValues);
            comboBoxStartY.Properties.Items.AddRange(itemValues2);
            comboBoxEndY.Properties.Items.AddRange(itemValues2);
            comboBoxPartList.Properties.Items.AddRange(part);

            // ComboBox에서 선택된 값을 초기화
            comboBoxGetSide.SelectedIndex = 0;
            comboBoxStartX.SelectedIndex = 0;
            comboBoxEndX.SelectedIndex = 0;
            comboBoxStartY.SelectedIndex = 0;
            comboBoxEndY.SelectedIndex = 0;
            comboBoxPartList.SelectedIndex = 0;

            // 최대 값을 저장
            this.maxXItemValue = width;
            this.maxYItemValue = height;

            // 이벤트 핸들러 등록
            comboBoxStartX.EditValueChanged += ComboBox_EditValueChanged;
            comboBoxEndX.EditValueChanged += ComboBox_EditValueChanged;
            comboBoxStartY.EditValueChanged += ComboBox_EditValueChanged;
            comboBoxEndY.EditValueChanged += ComboBox_EditValueChanged;
        }


        /// <summary>
        /// Reads all inputs into Zone, checks overlap, then stores and announces the zone and
        /// resets the inputs.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            // ComboBox 및 ColorEdit 값을 읽어오기
            Zone.Side = comboBoxGetSide.EditValue.ToString();
            Zone.StartX = int.Parse(comboBoxStartX.EditValue.ToString());
            Zone.EndX = int.Parse(comboBoxEndX.EditValue.ToString());
            Zone.StartY = int.Parse(comboBoxStartY.EditValue.ToString());
            Zone.EndY = int.Parse(comboBoxEndY.EditValue.ToString());
            Zone.SetColor = (Color)colorEdit.EditValue;
            Zone.Part = (string)comboBoxPartList.EditValue;
            // The overlap check finishes before anything is added, so a rejected zone leaves every
            // stocker unchanged.
            foreach (RefStocker stk in stockers)
            {
                foreach (ZoneClass z in stk.Zone)
                {
                    if (z.Side == Zone.Side)
                    {
                        // Inclusive rectangle intersection on both axes. New X 3..5 against
                        // existing X 5..8 gives 3<=8 and 5>=5, so zones sharing only an edge cell
                        // still count as overlapping.
                        if (Zone.StartX <= z.EndX && Zone.EndX >= z.StartX && Zone.StartY <= z.EndY && Zone.EndY >= z.StartY)
                        {
                            XtraMessageBox.Show("Zone area overlapped.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                    }
                }
            }
            foreach (RefStocker stk in stockers)
            {
                // The same ZoneClass instance goes into every stocker's list, and ZoneString is
                // rebuilt from the updated list.
                stk.Zone.Add(Zone);
                stk.ZoneString = ZoneClass.GetValuesAsString(stk.Zone);
            }

            // ApplyClicked 메서드 호출
            ApplyClicked?.Invoke(this, new ZoneApplyEventArgs(Zone));

            // DataGridView 업데이트
            UpdateDataGridView();

            // Set Color 및 Part 초기화

            Zone = new ZoneClass();

            // ComboBox 컨트롤에 아이템 추가
            comboBoxStartX.SelectedIndex = 0;
            // Zone is already a fresh instance here. With StartX back at 1, the EndX handler
            // accepts 1.
            comboBoxEndX.SelectedIndex = 0;
            comboBoxStartY.SelectedIndex = 0;
            comboBoxEndY.SelectedIndex = 0;

            // ColorEdit 컨트롤 초기화
            colorEdit.EditValue = Color.Transparent;
            comboBoxPartList.SelectedIndex = 0;
        }
        /// <summary>
        /// Matches on side and the four coordinates only, not color or part. The first match is
        /// removed from each stocker, and the grid refresh and DeleteClicked run once for every
        /// stocker that had a match.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // ComboBox 및 ColorEdit 값을 읽어오기
            var obj = gridView1.GetFocusedRow();
            if (obj != null)
            {
                // Grid rows are anonymous-type objects built in UpdateDataGridView, so the
                // properties are read dynamically by name; those names must stay in step with that
                // projection.
                dynamic obj1 = obj;
                int startX = obj1.StartX;
                int startY = obj1.StartY;
                int endX = obj1.EndX;
                int endY = obj1.EndY;
                string side = obj1.Side;

                foreach (RefStocker stk in stockers)
                {
                    var removeZone = stk.Zone.FirstOrDefault(zone => zone.StartX == startX && zone.StartY == startY && zone.EndX == endX && zone.EndY == endY && zone.Side == side);
                    if (removeZone != null)
                    {
                        stk.Zone.Remove(removeZone);
                        stk.ZoneString = ZoneClass.GetValuesAsString(stk.Zone);
                        UpdateDataGridView();
                        DeleteClicked?.Invoke(this, new ZoneDeleteEventArgs(removeZone));
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the rule by a substring of the sender's Name. StartX and StartY push their End
        /// combo up to match. EndX and EndY are pulled back to their Start value or to the maximum.
        /// </summary>
        private void ComboBox_EditValueChanged(object sender, EventArgs e)
        {
            // 현재 이벤트가 발생한 ComboBox 확인
            ComboBoxEdit comboBox = sender as ComboBoxEdit;
            if (comboBox != null)
            {
                // ComboBox의 선택된 값 확인
                int newValue;
                // Values that do not parse as integers are ignored.
                if (int.TryParse(comboBox.EditValue.ToString(), out newValue))
                {
                    // 유효하지 않은 값인 경우 1로 변경
                    if (newValue < 1)
                    {
                        comboBox.EditValue = 1;
                        return;
                    }

                    // StartX또는 EndX또는 StartY또는 EndY가 유효한 값인 경우
                    if (comboBox.Name.Contains("StartX"))
                    {
                        // maxItemValue보다 큰 경우 maxItemValue로 값 변경
                        if (newValue > maxXItemValue)
                        {
                            comboBox.EditValue = maxXItemValue;
                        }

                        // comboBoxEndX의 선택된 값이 StartX보다 크거나 같도록 조정
                        if (int.Parse(comboBoxEndX.EditValue.ToString()) <= newValue)
                        {
                            comboBoxEndX.EditValue = Math.Min(newValue, maxXItemValue);
                        }
                    }
                    else if (comboBox.Name.Contains("StartY"))
                    {
                        // maxItemValue보다 큰 경우 maxItemValue로 값 변경
                        if (newValue > maxYItemValue)
                        {
                            comboBox.EditValue = maxYItemValue;
                        }

                        // comboBoxEndY의 선택된 값이 StartY보다 크거나 같도록 조정
                        if (int.Parse(comboBoxEndY.EditValue.ToString()) <= newValue)
                        {
                            comboBoxEndY.EditValue = Math.Min(newValue, maxYItemValue);
                        }
                    }
                    else if (comboBox.Name.Contains("EndX"))
                    {
                        int comparison = int.Parse(comboBoxStartX.EditValue.ToString());

                        // An End equal to its Start is allowed, which gives a one-cell-wide zone.
                        // With StartX 5, choosing EndX 3 sets EndX to 5.
                        if (newValue <= comparison)
                        {
                            comboBox.EditValue = Math.Min(comparison, maxXItemValue);
                        }

                        else if (newValue > maxXItemValue)
                        {
                            comboBox.EditValue = maxXItemValue;
                        }
                    }
                    else if (comboBox.Name.Contains("EndY"))
                    {
                        int comparison = int.Parse(comboBoxStartY.EditValue.ToString());

                        if (newValue <= comparison)
                        {
                            comboBox.EditValue = Math.Min(comparison, maxYItemValue);
                        }

                        else if (newValue > maxYItemValue)
                        {
                            comboBox.EditValue = maxYItemValue;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The color editor is created in code and placed in the input group next to the Set Color
        /// label. It starts as Transparent, and Apply casts its EditValue to Color.
        /// </summary>
        private void InitializeColorEdit()
        {
            // ColorEdit 컨트롤 초기화
            colorEdit = new ColorEdit
            {
                Location = new System.Drawing.Point(812, 27),
                Size = new System.Drawing.Size(120, 20),
                Properties =
                {
                    ShowCustomColors = false,
                    ShowSystemColors = false
                },
            };
            colorEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            colorEdit.EditValue = Color.Transparent;
            groupBoxInput.Controls.Add(colorEdit);
        }

        /// <summary>
        /// Shows the intersection of all stockers' zone lists, matching on all seven fields. If
        /// stocker A has z1 and z2 and stocker B has z1, only z1 is shown. With a single stocker,
        /// all of its zones are shown.
        /// </summary>
        private void UpdateDataGridView()
        {
            // Columns are cleared so the grid regenerates them from the new data source.
            gridView1.Columns.Clear();

            List<ZoneClass> commonZones = null;

            foreach (RefStocker stk in stockers)
            {
                List<ZoneClass> zones = stk.Zone.ToList();
                if (commonZones == null)
                {
                    commonZones = zones;
                }
                else
                {
                    commonZones = commonZones
                        .Where(cz => zones.Any(z =>
                            z.Side == cz.Side &&
                            z.StartX == cz.StartX &&
                            z.StartY == cz.StartY &&
                            z.EndX == cz.EndX &&
                            z.EndY == cz.EndY &&
                            z.SetColor == cz.SetColor &&
                            z.Part == cz.Part))
                        .ToList();
                }

                // If there are no common zones, exit the loop
                if (commonZones.Count == 0)
                {
                    // Once the intersection is empty, later stockers cannot add to it, so the loop
                    // stops early.
                    break;
                }
            }

            if (commonZones != null && commonZones.Count > 0)
            {
                // The property names of this projection are read by buttonDelete_Click and by the
                // SetColor column lookup below.
                var data = commonZones
                    .Select(z => new
                    {
                        z.Side,
                        z.StartX,
                        z.StartY,
                        z.EndX,
                        z.EndY,
                        z.SetColor,
                        z.Part
                    })
                    .ToList();

                gridControl1.DataSource = data;
                // Gives the SetColor column a color editor, so each cell displays its color.
                DevExpress.XtraEditors.Repository.RepositoryItemColorEdit CE = new DevExpress.XtraEditors.Repository.RepositoryItemColorEdit();
                gridControl1.RepositoryItems.Add(CE);
                gridView1.Columns["SetColor"].ColumnEdit = CE;
            }
            gridView1.BestFitColumns();
        }

    }
}
