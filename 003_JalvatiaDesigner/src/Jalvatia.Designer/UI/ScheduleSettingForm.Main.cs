/*
 * Holds the schedule settings window's fields and its load path from the designer. The constructor
 * builds a two-column equipment/step table and binds it to gridEqpStep. LoadFromDesigner then
 * fills the step lists, the equipment name/id maps, that table and the per-part step and plan
 * maps. For loaded parts, the part maps keep the designer's own BindingList objects, so edits made
 * here, such as adding a step on double click, change the designer's data directly. Each place
 * here that adds a name to lbPartList also gives it both a step list and a plan list, so lookups
 * by a listed part name find an entry.
 */
using System.ComponentModel;
using System.Data;
using DevExpress.XtraEditors;
using Jalvatia.Model.Base;

namespace Jalvatia.Designer.UI
{
    /// <summary>
    /// 제품·공정·계획 설정 창: 생성자, 컨트롤 필드, 편집기(ModelDesigner)와 주고받는 자료
    /// </summary>
    public partial class ScheduleSettingForm
    {
        private IContainer components = null;
        private ModelDesigner _designer;
        /// <summary>
        /// After LoadFromDesigner this is the same list object as the designer's _dicStep, so a
        /// change made through either name is seen by both.
        /// </summary>
        private List<string> LstStepName = new List<string>();
        /// <summary>
        /// Maps equipment name to node id, for equipment shown in lbEqpList. If two nodes share a
        /// name, the name maps to whichever id came last, while both ids map back to that name.
        /// </summary>
        private Dictionary<string, uint> _eqpNameToId = new Dictionary<string, uint>();
        private Dictionary<uint, string> _eqpIdToName = new Dictionary<uint, string>();
        /// <summary>
        /// Maps a part name to its ordered step rows. For parts loaded from the designer, the value
        /// is the designer's own list instance.
        /// </summary>
        private Dictionary<string, BindingList<PartProcRow>> partStepMap = new Dictionary<string, BindingList<PartProcRow>>();
        private Dictionary<string, BindingList<PartPlanRow>> partPlanMap = new Dictionary<string, BindingList<PartPlanRow>>();
        /// <summary>
        /// Each value is a time-to-count table of the same shape that AddPartTimeForm passes to
        /// SavePartTimeSet.
        /// </summary>
        private Dictionary<string, Dictionary<DateTime, int>> _partTimeToSourcePinName = new Dictionary<string, Dictionary<DateTime, int>>();
        /// <summary>
        /// Rows of (EqpId, StepName) shown in gridEqpStep. As LoadFromDesigner fills it, EqpId
        /// holds the equipment name, not its numeric id.
        /// </summary>
        private DataTable eqpStepTable = new DataTable();
        private StepSettingForm stepSettingForm;
        private ChildPartConfig _currentChildConfig;
        private bool _isUpdatingScenarioUI;

        private System.Windows.Forms.Panel panelBottom;
        private DevExpress.XtraEditors.SimpleButton StepSetBtn;
        private DevExpress.XtraEditors.SimpleButton btnApply;
        private DevExpress.XtraTab.XtraTabControl tabControl;
        private DevExpress.XtraTab.XtraTabPage tabPageEQP;
        private DevExpress.XtraEditors.SplitContainerControl eqpTabSplitContainer;
        private DevExpress.XtraEditors.GroupControl groupControl2;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraEditors.SearchControl Eqp_searchControl;
        private DevExpress.XtraEditors.ListBoxControl lbEqpList;
        private DevExpress.XtraEditors.SearchControl searchControl2;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl2;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl3;
        private DevExpress.XtraEditors.GroupControl groupControl4;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl4;
        private DevExpress.XtraEditors.SearchControl Step_searchControl;
        private DevExpress.XtraEditors.ListBoxControl lbStepList;
        private DevExpress.XtraEditors.SearchControl searchControl4;
        private DevExpress.XtraEditors.GroupControl groupControl5;
        private DevExpress.XtraEditors.ListBoxControl IbEqpByStepList;
        private DevExpress.XtraEditors.GroupControl groupControl3;
        private DevExpress.XtraGrid.GridControl gridEqpStep;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewEqpStep;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn colEqpId;
        private DevExpress.XtraTab.XtraTabPage tabPagePart;
        private System.Windows.Forms.TableLayoutPanel container;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private DevExpress.XtraGrid.GridControl gridPartStep;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewPartStep;
        private DevExpress.XtraGrid.Columns.GridColumn colPP_Step;
        private DevExpress.XtraGrid.Columns.GridColumn colPP_Time;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private DevExpress.XtraEditors.SimpleButton btnRowUp;
        private DevExpress.XtraEditors.SimpleButton btnRowDown;
        private DevExpress.XtraEditors.SplitContainerControl splitHierarchy;
        private System.Windows.Forms.Panel panelGeneration;
        private DevExpress.XtraEditors.SplitContainerControl splitGeneration;
        private DevExpress.XtraEditors.ListBoxControl lbSourcePins;
        private DevExpress.XtraEditors.LabelControl lblSourcePins;
        private System.Windows.Forms.Panel panelScenarioConfig;
        private DevExpress.XtraEditors.SimpleButton BT_ModifyScenario;
        private DevExpress.XtraEditors.SimpleButton btnDeleteScenario;
        private DevExpress.XtraEditors.SimpleButton btnAddScenario;
        private System.Windows.Forms.Panel panelTimeManual;
        private DevExpress.XtraEditors.SimpleButton TimeSetBtn;
        private System.Windows.Forms.Panel panelTimeInterval;
        private DevExpress.XtraEditors.LabelControl lblStartTime;
        private DevExpress.XtraEditors.SpinEdit spinStartTime;
        private DevExpress.XtraEditors.LabelControl lblInterval;
        private DevExpress.XtraEditors.SpinEdit spinInterval;
        private DevExpress.XtraEditors.LabelControl lblCount;
        private DevExpress.XtraEditors.SpinEdit spinCount;
        private DevExpress.XtraEditors.RadioGroup radioGroupTimeMode;
        private DevExpress.XtraEditors.LabelControl lblTimeMode;
        private DevExpress.XtraEditors.LabelControl lblChildConfigDisplay;
        private DevExpress.XtraEditors.SpinEdit spinBundleCount;
        private DevExpress.XtraEditors.LabelControl lblBundleCount;
        private DevExpress.XtraEditors.SimpleButton btnConfigureChildren;
        private DevExpress.XtraEditors.LabelControl lblChildConfig;
        private DevExpress.XtraEditors.ComboBoxEdit cmbScenarioPart;
        private DevExpress.XtraEditors.LabelControl lblScenarioPart;
        private DevExpress.XtraGrid.GridControl gridControl_Plan;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn5;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn6;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn7;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn8;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn9;
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit riDateTime;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl6;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraGrid.GridControl gridScenarios;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewScenarios;
        private DevExpress.XtraGrid.Columns.GridColumn colScenarioPart;
        private DevExpress.XtraGrid.Columns.GridColumn colScenarioBundleCount;
        private DevExpress.XtraGrid.Columns.GridColumn colScenarioTimeMode;
        private DevExpress.XtraGrid.Columns.GridColumn colScenarioConfig;
        private System.Windows.Forms.Panel panelHierarchy;
        private DevExpress.XtraEditors.LabelControl lblChildParts;
        private DevExpress.XtraEditors.CheckedListBoxControl chkChildParts;
        private DevExpress.XtraEditors.SimpleButton btnSelectAllChildren;
        private DevExpress.XtraEditors.SimpleButton btnDeselectAllChildren;
        private DevExpress.XtraEditors.SimpleButton btnDefineHierarchy;
        private DevExpress.XtraEditors.LabelControl lblCurrentHierarchies;
        private DevExpress.XtraGrid.GridControl gridHierarchy;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewHierarchy;
        private DevExpress.XtraGrid.Columns.GridColumn colParentPart;
        private DevExpress.XtraGrid.Columns.GridColumn colChildParts;
        private DevExpress.XtraEditors.SimpleButton btnDeleteHierarchy;
        private System.Windows.Forms.TableLayoutPanel leftPanel;
        private System.Windows.Forms.FlowLayoutPanel inputPanel;
        private DevExpress.XtraEditors.TextEdit txtNewPartName;
        private DevExpress.XtraEditors.SimpleButton btnAddPart;
        private DevExpress.XtraEditors.ListBoxControl lbPartList;
        private System.Windows.Forms.Panel panelPartDetail;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SpinEdit SE_Width;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.SpinEdit SE_Depth;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.SpinEdit SE_Height;
        private DevExpress.XtraEditors.LabelControl lblPartDetailTitle;
        private DevExpress.XtraEditors.LabelControl lbl3DFilePath;
        private DevExpress.XtraEditors.TextEdit txt3DFilePath;
        private DevExpress.XtraEditors.SimpleButton btnBrowse3DFile;
        private DevExpress.XtraEditors.LabelControl lblColor;
        private DevExpress.XtraEditors.ColorEdit colorEditColor;
        private DevExpress.XtraEditors.LabelControl lblEmptyColor;
        private DevExpress.XtraEditors.ColorEdit colorEditEmptyColor;
        private DevExpress.XtraEditors.ListBoxControl lbStepListPart;

        /// <summary>
        /// InitializeComponent must run first because it creates gridEqpStep. The two columns are
        /// added before the table is bound, so the grid sees them at bind time. The part list and
        /// maps are filled before the hierarchy and generation panels are initialized.
        /// </summary>
        public ScheduleSettingForm(ModelDesigner designer)
        {
            _designer = designer;
            InitializeComponent();
            eqpStepTable.Columns.Add("EqpId", typeof(string));
            eqpStepTable.Columns.Add("StepName", typeof(string));
            gridEqpStep.DataSource = eqpStepTable;
            LoadFromDesigner();
            InitializeHierarchyPanel();
            InitializeGenerationPanel();
        }

        /// <summary>
        /// 편집기에 저장된 공정, 설비-공정, 제품별 공정/계획을 화면에 올린다.
        /// </summary>
        private void LoadFromDesigner()
        {
            // Assigns the reference, not a copy.
            LstStepName = _designer._dicStep;
            lbStepList.Items.Clear();
            lbStepListPart.Items.Clear();
            foreach (var step in LstStepName)
            {
                lbStepList.Items.Add(step);
                lbStepListPart.Items.Add(step);
            }

            // Must come before the map loop, which keeps only nodes whose name lbEqpList already
            // holds.
            InitEqpList();
            _eqpNameToId.Clear();
            _eqpIdToName.Clear();
            foreach (var item in _designer.NodeReferenceByID)
            {
                if (lbEqpList.Items.Contains(item.Value.Name))
                {
                    _eqpNameToId[item.Value.Name] = item.Key;
                    _eqpIdToName[item.Key] = item.Value.Name;
                }
            }
            eqpStepTable.Rows.Clear();
            // Only equipment present in _eqpIdToName becomes rows; entries for other ids stay in
            // _dicEqpStep but are not shown. For example, id 12 named EQP1 with steps {A, B} adds
            // two rows: (EQP1, A) and (EQP1, B).
            foreach (var kv in _designer._dicEqpStep)
                if (_eqpIdToName.ContainsKey(kv.Key))
                    foreach (var step in kv.Value)
                        eqpStepTable.Rows.Add(_eqpIdToName[kv.Key], step);

            partStepMap.Clear();
            partPlanMap.Clear();
            lbPartList.Items.Clear();
            // Lists each part from either dictionary once. With step keys {A, B} and plan keys {B,
            // C}, the list is A, B, C. A gets a fresh empty plan list and C a fresh empty step
            // list, and the designer does not hold either of these new lists.
            foreach (var part in _designer._dicPartStep.Keys.Union(_designer._dicPartPlan.Keys))
            {
                lbPartList.Items.Add(part);
                // A missing or null entry becomes a new empty list.
                partStepMap[part] = _designer._dicPartStep.TryGetValue(part, out var steps) && steps != null ? steps : new BindingList<PartProcRow>();
                partPlanMap[part] = _designer._dicPartPlan.TryGetValue(part, out var plans) && plans != null ? plans : new BindingList<PartPlanRow>();
            }
            RefreshPartStepListUI();
            ApplyEqpFilter();
        }

        private void LbEqpList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ApplyEqpFilter();
        }

        private void BtnAddPart_Click(object sender, EventArgs e)
        {
            // Names are trimmed, so " P1 " is stored as "P1". Empty names and names already in the
            // list are ignored.
            string name = txtNewPartName.Text?.Trim();
            if (string.IsNullOrEmpty(name) || lbPartList.Items.Contains(name))
                return;
            lbPartList.Items.Add(name);
            partStepMap[name] = new BindingList<PartProcRow>();
            partPlanMap[name] = new BindingList<PartPlanRow>();
            txtNewPartName.Text = string.Empty;
            // Runs after both maps hold the new part, so these refreshes already see its lists.
            RefreshHierarchyControls();
            RefreshGenerationPanel();
        }

        private void LbPartList_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshPartStepListUI();
            LoadPartDetailToUI();
            SyncHierarchyFromPartList();
        }

        /// <summary>
        /// 고른 공정을 고른 제품의 공정 순서 끝에 더한다.
        /// </summary>
        private void lbStepListPart_DoubleClick(object sender, EventArgs e)
        {
            // Needs both a part and a step selected. Every lbPartList item has a partStepMap
            // entry, so the lookup below finds it. The same step may be added more than once.
            if (lbPartList.SelectedItem == null || lbStepListPart.SelectedItem == null)
                return;
            // For a loaded part this list is the designer's, so the new row is in the designer's
            // data at once.
            partStepMap[lbPartList.SelectedItem.ToString()].Add(new PartProcRow { StepName = lbStepListPart.SelectedItem.ToString() });
        }
    }

    /// <summary>
    /// 소스 핀 목록의 한 줄
    /// </summary>
    public class SourcePinListItem
    {
        public string DisplayText { get; set; }
        public string SourcePinId { get; set; }
        public string SourcePinName { get; set; }

        /// <summary>
        /// List controls show this text for the item.
        /// </summary>
        public override string ToString()
        {
            return DisplayText;
        }
    }

    /// <summary>
    /// 제품 계층 검사 결과 (순환 참조)
    /// </summary>
    public class CircularCheckResult
    {
        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// 제품 계층 검사 결과 (부모가 둘)
    /// </summary>
    public class ParentCheckResult
    {
        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; }
    }
}
