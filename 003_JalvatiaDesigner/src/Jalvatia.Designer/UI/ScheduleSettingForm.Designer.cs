#pragma warning disable RCS1036

namespace Jalvatia.Designer.UI;

public partial class ScheduleSettingForm : DevExpress.XtraEditors.XtraForm
{
    private void InitializeComponent()
    {
        this.panelBottom = new System.Windows.Forms.Panel();
        this.StepSetBtn = new DevExpress.XtraEditors.SimpleButton();
        this.btnApply = new DevExpress.XtraEditors.SimpleButton();
        this.tabControl = new DevExpress.XtraTab.XtraTabControl();
        this.tabPageEQP = new DevExpress.XtraTab.XtraTabPage();
        this.eqpTabSplitContainer = new DevExpress.XtraEditors.SplitContainerControl();
        this.groupControl2 = new DevExpress.XtraEditors.GroupControl();
        this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
        this.Eqp_searchControl = new DevExpress.XtraEditors.SearchControl();
        this.lbEqpList = new DevExpress.XtraEditors.ListBoxControl();
        this.searchControl2 = new DevExpress.XtraEditors.SearchControl();
        this.splitContainerControl2 = new DevExpress.XtraEditors.SplitContainerControl();
        this.splitContainerControl3 = new DevExpress.XtraEditors.SplitContainerControl();
        this.groupControl4 = new DevExpress.XtraEditors.GroupControl();
        this.splitContainerControl4 = new DevExpress.XtraEditors.SplitContainerControl();
        this.Step_searchControl = new DevExpress.XtraEditors.SearchControl();
        this.lbStepList = new DevExpress.XtraEditors.ListBoxControl();
        this.searchControl4 = new DevExpress.XtraEditors.SearchControl();
        this.groupControl5 = new DevExpress.XtraEditors.GroupControl();
        this.IbEqpByStepList = new DevExpress.XtraEditors.ListBoxControl();
        this.groupControl3 = new DevExpress.XtraEditors.GroupControl();
        this.gridEqpStep = new DevExpress.XtraGrid.GridControl();
        this.gridViewEqpStep = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colEqpId = new DevExpress.XtraGrid.Columns.GridColumn();
        this.tabPagePart = new DevExpress.XtraTab.XtraTabPage();
        this.container = new System.Windows.Forms.TableLayoutPanel();
        this.splitContainer1 = new System.Windows.Forms.SplitContainer();
        this.gridPartStep = new DevExpress.XtraGrid.GridControl();
        this.gridViewPartStep = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colPP_Step = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colPP_Time = new DevExpress.XtraGrid.Columns.GridColumn();
        this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.splitContainer2 = new System.Windows.Forms.SplitContainer();
        this.btnRowUp = new DevExpress.XtraEditors.SimpleButton();
        this.btnRowDown = new DevExpress.XtraEditors.SimpleButton();
        this.splitHierarchy = new DevExpress.XtraEditors.SplitContainerControl();
        this.panelGeneration = new System.Windows.Forms.Panel();
        this.splitGeneration = new DevExpress.XtraEditors.SplitContainerControl();
        this.lbSourcePins = new DevExpress.XtraEditors.ListBoxControl();
        this.lblSourcePins = new DevExpress.XtraEditors.LabelControl();
        this.panelScenarioConfig = new System.Windows.Forms.Panel();
        this.BT_ModifyScenario = new DevExpress.XtraEditors.SimpleButton();
        this.btnDeleteScenario = new DevExpress.XtraEditors.SimpleButton();
        this.btnAddScenario = new DevExpress.XtraEditors.SimpleButton();
        this.panelTimeManual = new System.Windows.Forms.Panel();
        this.TimeSetBtn = new DevExpress.XtraEditors.SimpleButton();
        this.panelTimeInterval = new System.Windows.Forms.Panel();
        this.lblStartTime = new DevExpress.XtraEditors.LabelControl();
        this.spinStartTime = new DevExpress.XtraEditors.SpinEdit();
        this.lblInterval = new DevExpress.XtraEditors.LabelControl();
        this.spinInterval = new DevExpress.XtraEditors.SpinEdit();
        this.lblCount = new DevExpress.XtraEditors.LabelControl();
        this.spinCount = new DevExpress.XtraEditors.SpinEdit();
        this.radioGroupTimeMode = new DevExpress.XtraEditors.RadioGroup();
        this.lblTimeMode = new DevExpress.XtraEditors.LabelControl();
        this.lblChildConfigDisplay = new DevExpress.XtraEditors.LabelControl();
        this.spinBundleCount = new DevExpress.XtraEditors.SpinEdit();
        this.lblBundleCount = new DevExpress.XtraEditors.LabelControl();
        this.btnConfigureChildren = new DevExpress.XtraEditors.SimpleButton();
        this.lblChildConfig = new DevExpress.XtraEditors.LabelControl();
        this.cmbScenarioPart = new DevExpress.XtraEditors.ComboBoxEdit();
        this.lblScenarioPart = new DevExpress.XtraEditors.LabelControl();
        this.gridControl_Plan = new DevExpress.XtraGrid.GridControl();
        this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.gridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.gridColumn8 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.gridColumn9 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.riDateTime = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
        this.splitContainerControl6 = new DevExpress.XtraEditors.SplitContainerControl();
        this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
        this.gridScenarios = new DevExpress.XtraGrid.GridControl();
        this.gridViewScenarios = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colScenarioPart = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colScenarioBundleCount = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colScenarioTimeMode = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colScenarioConfig = new DevExpress.XtraGrid.Columns.GridColumn();
        this.panelHierarchy = new System.Windows.Forms.Panel();
        this.lblChildParts = new DevExpress.XtraEditors.LabelControl();
        this.chkChildParts = new DevExpress.XtraEditors.CheckedListBoxControl();
        this.btnSelectAllChildren = new DevExpress.XtraEditors.SimpleButton();
        this.btnDeselectAllChildren = new DevExpress.XtraEditors.SimpleButton();
        this.btnDefineHierarchy = new DevExpress.XtraEditors.SimpleButton();
        this.lblCurrentHierarchies = new DevExpress.XtraEditors.LabelControl();
        this.gridHierarchy = new DevExpress.XtraGrid.GridControl();
        this.gridViewHierarchy = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colParentPart = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colChildParts = new DevExpress.XtraGrid.Columns.GridColumn();
        this.btnDeleteHierarchy = new DevExpress.XtraEditors.SimpleButton();
        this.leftPanel = new System.Windows.Forms.TableLayoutPanel();
        this.inputPanel = new System.Windows.Forms.FlowLayoutPanel();
        this.txtNewPartName = new DevExpress.XtraEditors.TextEdit();
        this.btnAddPart = new DevExpress.XtraEditors.SimpleButton();
        this.lbPartList = new DevExpress.XtraEditors.ListBoxControl();
        this.panelPartDetail = new System.Windows.Forms.Panel();
        this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
        this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
        this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
        this.SE_Width = new DevExpress.XtraEditors.SpinEdit();
        this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
        this.SE_Depth = new DevExpress.XtraEditors.SpinEdit();
        this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
        this.SE_Height = new DevExpress.XtraEditors.SpinEdit();
        this.lblPartDetailTitle = new DevExpress.XtraEditors.LabelControl();
        this.lbl3DFilePath = new DevExpress.XtraEditors.LabelControl();
        this.txt3DFilePath = new DevExpress.XtraEditors.TextEdit();
        this.btnBrowse3DFile = new DevExpress.XtraEditors.SimpleButton();
        this.lblColor = new DevExpress.XtraEditors.LabelControl();
        this.colorEditColor = new DevExpress.XtraEditors.ColorEdit();
        this.lblEmptyColor = new DevExpress.XtraEditors.LabelControl();
        this.colorEditEmptyColor = new DevExpress.XtraEditors.ColorEdit();
        this.lbStepListPart = new DevExpress.XtraEditors.ListBoxControl();
        this.panelBottom.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
        this.tabControl.SuspendLayout();
        this.tabPageEQP.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.eqpTabSplitContainer)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.eqpTabSplitContainer.Panel1)).BeginInit();
        this.eqpTabSplitContainer.Panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.eqpTabSplitContainer.Panel2)).BeginInit();
        this.eqpTabSplitContainer.Panel2.SuspendLayout();
        this.eqpTabSplitContainer.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).BeginInit();
        this.groupControl2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).BeginInit();
        this.splitContainerControl1.Panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).BeginInit();
        this.splitContainerControl1.Panel2.SuspendLayout();
        this.splitContainerControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.Eqp_searchControl.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.lbEqpList)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.searchControl2.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl2)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl2.Panel1)).BeginInit();
        this.splitContainerControl2.Panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl2.Panel2)).BeginInit();
        this.splitContainerControl2.Panel2.SuspendLayout();
        this.splitContainerControl2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl3)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl3.Panel1)).BeginInit();
        this.splitContainerControl3.Panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl3.Panel2)).BeginInit();
        this.splitContainerControl3.Panel2.SuspendLayout();
        this.splitContainerControl3.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.groupControl4)).BeginInit();
        this.groupControl4.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl4)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl4.Panel1)).BeginInit();
        this.splitContainerControl4.Panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl4.Panel2)).BeginInit();
        this.splitContainerControl4.Panel2.SuspendLayout();
        this.splitContainerControl4.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.Step_searchControl.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.lbStepList)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.searchControl4.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.groupControl5)).BeginInit();
        this.groupControl5.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.IbEqpByStepList)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.groupControl3)).BeginInit();
        this.groupControl3.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.gridEqpStep)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewEqpStep)).BeginInit();
        this.tabPagePart.SuspendLayout();
        this.container.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
        this.splitContainer1.Panel1.SuspendLayout();
        this.splitContainer1.Panel2.SuspendLayout();
        this.splitContainer1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.gridPartStep)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewPartStep)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
        this.splitContainer2.Panel1.SuspendLayout();
        this.splitContainer2.Panel2.SuspendLayout();
        this.splitContainer2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitHierarchy)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitHierarchy.Panel1)).BeginInit();
        this.splitHierarchy.Panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitHierarchy.Panel2)).BeginInit();
        this.splitHierarchy.Panel2.SuspendLayout();
        this.splitHierarchy.SuspendLayout();
        this.panelGeneration.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitGeneration)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitGeneration.Panel1)).BeginInit();
        this.splitGeneration.Panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitGeneration.Panel2)).BeginInit();
        this.splitGeneration.Panel2.SuspendLayout();
        this.splitGeneration.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.lbSourcePins)).BeginInit();
        this.panelScenarioConfig.SuspendLayout();
        this.panelTimeManual.SuspendLayout();
        this.panelTimeInterval.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.spinStartTime.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.spinInterval.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.spinCount.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.radioGroupTimeMode.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.spinBundleCount.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.cmbScenarioPart.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridControl_Plan)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.riDateTime.CalendarTimeProperties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.riDateTime)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl6)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl6.Panel1)).BeginInit();
        this.splitContainerControl6.Panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl6.Panel2)).BeginInit();
        this.splitContainerControl6.Panel2.SuspendLayout();
        this.splitContainerControl6.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
        this.groupControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.gridScenarios)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewScenarios)).BeginInit();
        this.panelHierarchy.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.chkChildParts)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridHierarchy)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewHierarchy)).BeginInit();
        this.leftPanel.SuspendLayout();
        this.inputPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.txtNewPartName.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.lbPartList)).BeginInit();
        this.panelPartDetail.SuspendLayout();
        this.flowLayoutPanel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.SE_Width.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.SE_Depth.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.SE_Height.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.txt3DFilePath.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.colorEditColor.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.colorEditEmptyColor.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.lbStepListPart)).BeginInit();
        base.SuspendLayout();
        // 
        // panelBottom
        // 
        this.panelBottom.BackColor = System.Drawing.Color.Transparent;
        this.panelBottom.Controls.Add(this.StepSetBtn);
        this.panelBottom.Controls.Add(this.btnApply);
        this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panelBottom.Location = new System.Drawing.Point(0, 831);
        this.panelBottom.Name = "panelBottom";
        this.panelBottom.Padding = new System.Windows.Forms.Padding(10, 9, 10, 9);
        this.panelBottom.Size = new System.Drawing.Size(1349, 52);
        this.panelBottom.TabIndex = 1;
        // 
        // StepSetBtn
        // 
        this.StepSetBtn.Location = new System.Drawing.Point(1118, 9);
        this.StepSetBtn.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.StepSetBtn.Name = "StepSetBtn";
        this.StepSetBtn.Size = new System.Drawing.Size(114, 34);
        this.StepSetBtn.TabIndex = 1;
        this.StepSetBtn.Text = "Step Set";
        this.StepSetBtn.Click += new System.EventHandler(this.btnStepSet_Click);
        // 
        // btnApply
        // 
        this.btnApply.Dock = System.Windows.Forms.DockStyle.Right;
        this.btnApply.Location = new System.Drawing.Point(1239, 9);
        this.btnApply.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.btnApply.Name = "btnApply";
        this.btnApply.Size = new System.Drawing.Size(100, 34);
        this.btnApply.TabIndex = 0;
        this.btnApply.Text = "Apply";
        this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
        // 
        // tabControl
        // 
        this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tabControl.Location = new System.Drawing.Point(0, 0);
        this.tabControl.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.tabControl.Name = "tabControl";
        this.tabControl.SelectedTabPage = this.tabPageEQP;
        this.tabControl.Size = new System.Drawing.Size(1349, 831);
        this.tabControl.TabIndex = 0;
        this.tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { this.tabPageEQP, this.tabPagePart });
        // 
        // tabPageEQP
        // 
        this.tabPageEQP.Controls.Add(this.eqpTabSplitContainer);
        this.tabPageEQP.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.tabPageEQP.Name = "tabPageEQP";
        this.tabPageEQP.Size = new System.Drawing.Size(1347, 805);
        this.tabPageEQP.Text = "EQP";
        // 
        // eqpTabSplitContainer
        // 
        this.eqpTabSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
        this.eqpTabSplitContainer.Location = new System.Drawing.Point(0, 0);
        this.eqpTabSplitContainer.Name = "eqpTabSplitContainer";
        // 
        // eqpTabSplitContainer.Panel1
        // 
        this.eqpTabSplitContainer.Panel1.Controls.Add(this.groupControl2);
        // 
        // eqpTabSplitContainer.Panel2
        // 
        this.eqpTabSplitContainer.Panel2.Controls.Add(this.splitContainerControl2);
        this.eqpTabSplitContainer.Size = new System.Drawing.Size(1347, 805);
        this.eqpTabSplitContainer.SplitterPosition = 366;
        this.eqpTabSplitContainer.TabIndex = 0;
        // 
        // groupControl2
        // 
        this.groupControl2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
        this.groupControl2.Controls.Add(this.splitContainerControl1);
        this.groupControl2.Dock = System.Windows.Forms.DockStyle.Fill;
        this.groupControl2.Location = new System.Drawing.Point(0, 0);
        this.groupControl2.Name = "groupControl2";
        this.groupControl2.Size = new System.Drawing.Size(366, 805);
        this.groupControl2.TabIndex = 2;
        this.groupControl2.Text = "Object List";
        // 
        // splitContainerControl1
        // 
        this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainerControl1.Horizontal = false;
        this.splitContainerControl1.Location = new System.Drawing.Point(2, 23);
        this.splitContainerControl1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.splitContainerControl1.Name = "splitContainerControl1";
        // 
        // splitContainerControl1.Panel1
        // 
        this.splitContainerControl1.Panel1.Controls.Add(this.Eqp_searchControl);
        // 
        // splitContainerControl1.Panel2
        // 
        this.splitContainerControl1.Panel2.Controls.Add(this.lbEqpList);
        this.splitContainerControl1.Panel2.Controls.Add(this.searchControl2);
        this.splitContainerControl1.Size = new System.Drawing.Size(362, 780);
        this.splitContainerControl1.SplitterPosition = 40;
        this.splitContainerControl1.TabIndex = 1;
        // 
        // Eqp_searchControl
        // 
        this.Eqp_searchControl.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.Eqp_searchControl.Location = new System.Drawing.Point(0, 13);
        this.Eqp_searchControl.Name = "Eqp_searchControl";
        this.Eqp_searchControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Repository.ClearButton(), new DevExpress.XtraEditors.Repository.SearchButton() });
        this.Eqp_searchControl.Size = new System.Drawing.Size(362, 20);
        this.Eqp_searchControl.TabIndex = 0;
        // 
        // lbEqpList
        // 
        this.lbEqpList.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lbEqpList.Location = new System.Drawing.Point(0, 0);
        this.lbEqpList.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.lbEqpList.Name = "lbEqpList";
        this.lbEqpList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
        this.lbEqpList.Size = new System.Drawing.Size(362, 728);
        this.lbEqpList.TabIndex = 0;
        this.lbEqpList.SelectedIndexChanged += new System.EventHandler(this.LbEqpList_SelectedIndexChanged);
        // 
        // searchControl2
        // 
        this.searchControl2.Location = new System.Drawing.Point(795, 14);
        this.searchControl2.Name = "searchControl2";
        this.searchControl2.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Repository.ClearButton(), new DevExpress.XtraEditors.Repository.SearchButton() });
        this.searchControl2.Size = new System.Drawing.Size(242, 20);
        this.searchControl2.TabIndex = 0;
        // 
        // splitContainerControl2
        // 
        this.splitContainerControl2.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainerControl2.Horizontal = false;
        this.splitContainerControl2.Location = new System.Drawing.Point(0, 0);
        this.splitContainerControl2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.splitContainerControl2.Name = "splitContainerControl2";
        // 
        // splitContainerControl2.Panel1
        // 
        this.splitContainerControl2.Panel1.Controls.Add(this.splitContainerControl3);
        // 
        // splitContainerControl2.Panel2
        // 
        this.splitContainerControl2.Panel2.Controls.Add(this.groupControl3);
        this.splitContainerControl2.Size = new System.Drawing.Size(975, 805);
        this.splitContainerControl2.SplitterPosition = 383;
        this.splitContainerControl2.TabIndex = 2;
        // 
        // splitContainerControl3
        // 
        this.splitContainerControl3.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainerControl3.Location = new System.Drawing.Point(0, 0);
        this.splitContainerControl3.Name = "splitContainerControl3";
        // 
        // splitContainerControl3.Panel1
        // 
        this.splitContainerControl3.Panel1.Controls.Add(this.groupControl4);
        // 
        // splitContainerControl3.Panel2
        // 
        this.splitContainerControl3.Panel2.Controls.Add(this.groupControl5);
        this.splitContainerControl3.Size = new System.Drawing.Size(975, 383);
        this.splitContainerControl3.SplitterPosition = 655;
        this.splitContainerControl3.TabIndex = 3;
        // 
        // groupControl4
        // 
        this.groupControl4.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
        this.groupControl4.Controls.Add(this.splitContainerControl4);
        this.groupControl4.Dock = System.Windows.Forms.DockStyle.Fill;
        this.groupControl4.Location = new System.Drawing.Point(0, 0);
        this.groupControl4.Name = "groupControl4";
        this.groupControl4.Size = new System.Drawing.Size(655, 383);
        this.groupControl4.TabIndex = 1;
        this.groupControl4.Text = "Step List";
        // 
        // splitContainerControl4
        // 
        this.splitContainerControl4.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainerControl4.Horizontal = false;
        this.splitContainerControl4.Location = new System.Drawing.Point(2, 23);
        this.splitContainerControl4.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.splitContainerControl4.Name = "splitContainerControl4";
        // 
        // splitContainerControl4.Panel1
        // 
        this.splitContainerControl4.Panel1.Controls.Add(this.Step_searchControl);
        // 
        // splitContainerControl4.Panel2
        // 
        this.splitContainerControl4.Panel2.Controls.Add(this.lbStepList);
        this.splitContainerControl4.Panel2.Controls.Add(this.searchControl4);
        this.splitContainerControl4.Size = new System.Drawing.Size(651, 358);
        this.splitContainerControl4.SplitterPosition = 37;
        this.splitContainerControl4.TabIndex = 2;
        // 
        // Step_searchControl
        // 
        this.Step_searchControl.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.Step_searchControl.Location = new System.Drawing.Point(0, 11);
        this.Step_searchControl.Name = "Step_searchControl";
        this.Step_searchControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Repository.ClearButton(), new DevExpress.XtraEditors.Repository.SearchButton() });
        this.Step_searchControl.Size = new System.Drawing.Size(651, 20);
        this.Step_searchControl.TabIndex = 0;
        // 
        // lbStepList
        // 
        this.lbStepList.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lbStepList.Location = new System.Drawing.Point(0, 0);
        this.lbStepList.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.lbStepList.Name = "lbStepList";
        this.lbStepList.Size = new System.Drawing.Size(651, 309);
        this.lbStepList.TabIndex = 0;
        this.lbStepList.SelectedIndexChanged += new System.EventHandler(this.lbStepList_SelectedIndexChanged);
        // 
        // searchControl4
        // 
        this.searchControl4.Location = new System.Drawing.Point(795, 14);
        this.searchControl4.Name = "searchControl4";
        this.searchControl4.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Repository.ClearButton(), new DevExpress.XtraEditors.Repository.SearchButton() });
        this.searchControl4.Size = new System.Drawing.Size(242, 20);
        this.searchControl4.TabIndex = 0;
        // 
        // groupControl5
        // 
        this.groupControl5.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
        this.groupControl5.Controls.Add(this.IbEqpByStepList);
        this.groupControl5.Dock = System.Windows.Forms.DockStyle.Fill;
        this.groupControl5.Location = new System.Drawing.Point(0, 0);
        this.groupControl5.Name = "groupControl5";
        this.groupControl5.Size = new System.Drawing.Size(315, 383);
        this.groupControl5.TabIndex = 3;
        this.groupControl5.Text = "Objects for Selected Step";
        // 
        // IbEqpByStepList
        // 
        this.IbEqpByStepList.Dock = System.Windows.Forms.DockStyle.Fill;
        this.IbEqpByStepList.Location = new System.Drawing.Point(2, 23);
        this.IbEqpByStepList.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.IbEqpByStepList.Name = "IbEqpByStepList";
        this.IbEqpByStepList.Size = new System.Drawing.Size(311, 358);
        this.IbEqpByStepList.TabIndex = 1;
        // 
        // groupControl3
        // 
        this.groupControl3.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
        this.groupControl3.Controls.Add(this.gridEqpStep);
        this.groupControl3.Dock = System.Windows.Forms.DockStyle.Fill;
        this.groupControl3.Location = new System.Drawing.Point(0, 0);
        this.groupControl3.Name = "groupControl3";
        this.groupControl3.Size = new System.Drawing.Size(975, 418);
        this.groupControl3.TabIndex = 1;
        this.groupControl3.Text = "Object Steps ( Selected Object )";
        // 
        // gridEqpStep
        // 
        this.gridEqpStep.Dock = System.Windows.Forms.DockStyle.Fill;
        this.gridEqpStep.Location = new System.Drawing.Point(2, 23);
        this.gridEqpStep.MainView = this.gridViewEqpStep;
        this.gridEqpStep.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.gridEqpStep.Name = "gridEqpStep";
        this.gridEqpStep.Size = new System.Drawing.Size(971, 393);
        this.gridEqpStep.TabIndex = 0;
        this.gridEqpStep.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridViewEqpStep });
        this.gridEqpStep.KeyDown += gridEqpStep_KeyDown;
        // 
        // gridViewEqpStep
        // 
        this.gridViewEqpStep.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { this.gridColumn1, this.colEqpId });
        this.gridViewEqpStep.CustomizationFormBounds = new System.Drawing.Rectangle(1044, 256, 264, 282);
        this.gridViewEqpStep.DetailHeight = 327;
        this.gridViewEqpStep.GridControl = this.gridEqpStep;
        this.gridViewEqpStep.Name = "gridViewEqpStep";
        this.gridColumn1.Caption = "Step";
        this.gridColumn1.FieldName = "StepName";
        this.gridColumn1.Name = "gridColumn1";
        this.gridColumn1.Visible = true;
        this.gridColumn1.VisibleIndex = 0;
        this.colEqpId.FieldName = "EqpId";
        this.colEqpId.Name = "colEqpId";
        // 
        // tabPagePart
        // 
        this.tabPagePart.Controls.Add(this.container);
        this.tabPagePart.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.tabPagePart.Name = "tabPagePart";
        this.tabPagePart.Size = new System.Drawing.Size(1347, 805);
        this.tabPagePart.Text = "Part";
        // 
        // container (Main 4-column layout)
        // 
        this.container.ColumnCount = 4;
        this.container.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 39.484978F));
        this.container.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 34.76395F));
        this.container.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25.757576F));
        this.container.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 556F));
        this.container.Controls.Add(this.splitContainer1, 1, 0);    // gridPartStep
        this.container.Controls.Add(this.splitHierarchy, 3, 0);
        this.container.Controls.Add(this.leftPanel, 0, 0);          // leftPanel
        this.container.Controls.Add(this.lbStepListPart, 2, 0);     // lbStepListPart
        this.container.Dock = System.Windows.Forms.DockStyle.Fill;
        this.container.Location = new System.Drawing.Point(0, 0);
        this.container.Name = "container";
        this.container.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.container.Size = new System.Drawing.Size(1347, 805);
        this.container.TabIndex = 0;
        // 
        // splitContainer1  (Grid + Up/Down buttons)
        // 
        this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainer1.IsSplitterFixed = true;
        this.splitContainer1.Location = new System.Drawing.Point(279, 3);
        this.splitContainer1.Name = "splitContainer1";
        this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
        // Panel1: gridPartStep
        this.splitContainer1.Panel1.Controls.Add(this.gridPartStep);
        // Panel2: Buttons
        this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
        this.splitContainer1.Size = new System.Drawing.Size(237, 799);
        this.splitContainer1.SplitterDistance = 739;
        this.splitContainer1.TabIndex = 2;
        // 
        // gridPartStep
        // 
        this.gridPartStep.Dock = System.Windows.Forms.DockStyle.Fill;
        this.gridPartStep.Location = new System.Drawing.Point(0, 0);
        this.gridPartStep.MainView = this.gridViewPartStep;
        this.gridPartStep.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.gridPartStep.Name = "gridPartStep";
        this.gridPartStep.Size = new System.Drawing.Size(237, 739);
        this.gridPartStep.TabIndex = 1;
        this.gridPartStep.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridViewPartStep });
        this.gridPartStep.KeyDown += gridPartStep_KeyDown;
        // 
        // gridViewPartStep
        // 
        this.gridViewPartStep.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { this.colPP_Step, this.colPP_Time, this.gridColumn3, this.gridColumn4 });
        this.gridViewPartStep.DetailHeight = 327;
        this.gridViewPartStep.GridControl = this.gridPartStep;
        this.gridViewPartStep.Name = "gridViewPartStep";
        this.gridViewPartStep.OptionsClipboard.ClipboardMode = DevExpress.Export.ClipboardMode.Formatted;
        this.gridViewPartStep.OptionsCustomization.AllowQuickHideColumns = false;
        this.gridViewPartStep.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.gridViewPartStep.OptionsSelection.MultiSelect = true;
        this.gridViewPartStep.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
        this.colPP_Step.FieldName = "StepName";
        this.colPP_Step.Name = "colPP_Step";
        this.colPP_Time.FieldName = "Time";
        this.colPP_Time.Name = "colPP_Time";
        this.gridColumn3.Caption = "Step Name";
        this.gridColumn3.FieldName = "StepName";
        this.gridColumn3.Name = "gridColumn3";
        this.gridColumn3.Visible = true;
        this.gridColumn3.VisibleIndex = 0;
        this.gridColumn4.Caption = "Duration (sec)";
        this.gridColumn4.FieldName = "Time";
        this.gridColumn4.Name = "gridColumn4";
        this.gridColumn4.Visible = true;
        this.gridColumn4.VisibleIndex = 1;
        // 
        // splitContainer2 (up/down buttons)
        // 
        this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainer2.Location = new System.Drawing.Point(0, 0);
        this.splitContainer2.Name = "splitContainer2";
        this.splitContainer2.Panel1.Controls.Add(this.btnRowUp);
        this.splitContainer2.Panel2.Controls.Add(this.btnRowDown);
        this.splitContainer2.Size = new System.Drawing.Size(237, 56);
        this.splitContainer2.SplitterDistance = 118;
        this.splitContainer2.TabIndex = 0;
        // 
        // btnRowUp
        // 
        this.btnRowUp.Dock = System.Windows.Forms.DockStyle.Fill;
        this.btnRowUp.Location = new System.Drawing.Point(0, 0);
        this.btnRowUp.Name = "btnRowUp";
        this.btnRowUp.Size = new System.Drawing.Size(118, 56);
        this.btnRowUp.TabIndex = 0;
        this.btnRowUp.Text = "▲";
        this.btnRowUp.Click += btnRowUp_Click;
        // 
        // btnRowDown
        // 
        this.btnRowDown.Dock = System.Windows.Forms.DockStyle.Fill;
        this.btnRowDown.Location = new System.Drawing.Point(0, 0);
        this.btnRowDown.Name = "btnRowDown";
        this.btnRowDown.Size = new System.Drawing.Size(114, 56);
        this.btnRowDown.TabIndex = 0;
        this.btnRowDown.Text = "▼";
        this.btnRowDown.Click += btnRowDown_Click;
        // 
        // splitHierarchy (Generation + Hierarchy)
        // 
        this.splitHierarchy.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitHierarchy.Horizontal = false;
        this.splitHierarchy.Location = new System.Drawing.Point(702, 3);
        this.splitHierarchy.Name = "splitHierarchy";
        this.splitHierarchy.Panel1.Controls.Add(this.panelGeneration);
        this.splitHierarchy.Panel1.Controls.Add(this.gridControl_Plan);
        this.splitHierarchy.Panel2.Controls.Add(this.splitContainerControl6);
        this.splitHierarchy.Size = new System.Drawing.Size(554, 799);
        this.splitHierarchy.SplitterPosition = 353;
        this.splitHierarchy.TabIndex = 3;
        // 
        // panelGeneration
        // 
        this.panelGeneration.Controls.Add(this.splitGeneration);
        this.panelGeneration.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelGeneration.Location = new System.Drawing.Point(0, 0);
        this.panelGeneration.Name = "panelGeneration";
        this.panelGeneration.Size = new System.Drawing.Size(554, 353);
        this.panelGeneration.TabIndex = 0;
        // 
        // splitGeneration (SourcePins + Scenario Config)
        // 
        this.splitGeneration.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitGeneration.Location = new System.Drawing.Point(0, 0);
        this.splitGeneration.Name = "splitGeneration";
        this.splitGeneration.Panel1.Controls.Add(this.lbSourcePins);
        this.splitGeneration.Panel1.Controls.Add(this.lblSourcePins);
        this.splitGeneration.Panel2.Controls.Add(this.panelScenarioConfig);
        this.splitGeneration.Size = new System.Drawing.Size(554, 353);
        this.splitGeneration.SplitterPosition = 180;
        this.splitGeneration.TabIndex = 0;
        // 
        // lbSourcePins
        // 
        this.lbSourcePins.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lbSourcePins.Location = new System.Drawing.Point(0, 26);
        this.lbSourcePins.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.lbSourcePins.Name = "lbSourcePins";
        this.lbSourcePins.Size = new System.Drawing.Size(180, 327);
        this.lbSourcePins.TabIndex = 1;
        this.lbSourcePins.SelectedIndexChanged += lbSourcePins_SelectedIndexChanged;
        // 
        // lblSourcePins
        // 
        this.lblSourcePins.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
        this.lblSourcePins.Appearance.Options.UseFont = true;
        this.lblSourcePins.Dock = System.Windows.Forms.DockStyle.Top;
        this.lblSourcePins.Location = new System.Drawing.Point(0, 0);
        this.lblSourcePins.Name = "lblSourcePins";
        this.lblSourcePins.Padding = new System.Windows.Forms.Padding(5);
        this.lblSourcePins.Size = new System.Drawing.Size(89, 26);
        this.lblSourcePins.TabIndex = 0;
        this.lblSourcePins.Text = "SourcePins";
        // 
        // panelScenarioConfig
        // 
        this.panelScenarioConfig.Controls.Add(this.BT_ModifyScenario);
        this.panelScenarioConfig.Controls.Add(this.btnDeleteScenario);
        this.panelScenarioConfig.Controls.Add(this.btnAddScenario);
        this.panelScenarioConfig.Controls.Add(this.panelTimeManual);
        this.panelScenarioConfig.Controls.Add(this.panelTimeInterval);
        this.panelScenarioConfig.Controls.Add(this.radioGroupTimeMode);
        this.panelScenarioConfig.Controls.Add(this.lblTimeMode);
        this.panelScenarioConfig.Controls.Add(this.lblChildConfigDisplay);
        this.panelScenarioConfig.Controls.Add(this.spinBundleCount);
        this.panelScenarioConfig.Controls.Add(this.lblBundleCount);
        this.panelScenarioConfig.Controls.Add(this.btnConfigureChildren);
        this.panelScenarioConfig.Controls.Add(this.lblChildConfig);
        this.panelScenarioConfig.Controls.Add(this.cmbScenarioPart);
        this.panelScenarioConfig.Controls.Add(this.lblScenarioPart);
        this.panelScenarioConfig.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelScenarioConfig.Location = new System.Drawing.Point(0, 0);
        this.panelScenarioConfig.Name = "panelScenarioConfig";
        this.panelScenarioConfig.Padding = new System.Windows.Forms.Padding(10);
        this.panelScenarioConfig.Size = new System.Drawing.Size(369, 353);
        this.panelScenarioConfig.TabIndex = 0;
        // 
        // BT_ModifyScenario
        // 
        this.BT_ModifyScenario.Location = new System.Drawing.Point(265, 316);
        this.BT_ModifyScenario.Name = "BT_ModifyScenario";
        this.BT_ModifyScenario.Size = new System.Drawing.Size(104, 27);
        this.BT_ModifyScenario.TabIndex = 11;
        this.BT_ModifyScenario.Text = "Modify Scenario";
        this.BT_ModifyScenario.Click += BT_ModifyScenario_Click;
        this.BT_ModifyScenario.Visible = false;
        // 
        // btnDeleteScenario
        // 
        this.btnDeleteScenario.Location = new System.Drawing.Point(137, 316);
        this.btnDeleteScenario.Name = "btnDeleteScenario";
        this.btnDeleteScenario.Size = new System.Drawing.Size(120, 27);
        this.btnDeleteScenario.TabIndex = 7;
        this.btnDeleteScenario.Text = "Delete Selected";
        this.btnDeleteScenario.Click += btnDeleteScenario_Click;
        // 
        // btnAddScenario
        // 
        this.btnAddScenario.Location = new System.Drawing.Point(10, 316);
        this.btnAddScenario.Name = "btnAddScenario";
        this.btnAddScenario.Size = new System.Drawing.Size(120, 27);
        this.btnAddScenario.TabIndex = 6;
        this.btnAddScenario.Text = "Add Scenario";
        this.btnAddScenario.Click += btnAddScenario_Click;
        // 
        // panelTimeManual
        // 
        this.panelTimeManual.Controls.Add(this.TimeSetBtn);
        this.panelTimeManual.Location = new System.Drawing.Point(14, 207);
        this.panelTimeManual.Name = "panelTimeManual";
        this.panelTimeManual.Size = new System.Drawing.Size(350, 90);
        this.panelTimeManual.TabIndex = 5;
        this.panelTimeManual.Visible = false;
        // 
        // TimeSetBtn
        // 
        this.TimeSetBtn.Location = new System.Drawing.Point(109, 26);
        this.TimeSetBtn.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.TimeSetBtn.Name = "TimeSetBtn";
        this.TimeSetBtn.Size = new System.Drawing.Size(133, 37);
        this.TimeSetBtn.TabIndex = 2;
        this.TimeSetBtn.Text = "Time Setting";
        this.TimeSetBtn.Click += new System.EventHandler(this.TimeSetBtn_Click);
        // 
        // panelTimeInterval  (Start/Interval/Count)
        // 
        this.panelTimeInterval.Controls.Add(this.lblStartTime);
        this.panelTimeInterval.Controls.Add(this.spinStartTime);
        this.panelTimeInterval.Controls.Add(this.lblInterval);
        this.panelTimeInterval.Controls.Add(this.spinInterval);
        this.panelTimeInterval.Controls.Add(this.lblCount);
        this.panelTimeInterval.Controls.Add(this.spinCount);
        this.panelTimeInterval.Location = new System.Drawing.Point(10, 207);
        this.panelTimeInterval.Name = "panelTimeInterval";
        this.panelTimeInterval.Size = new System.Drawing.Size(350, 90);
        this.panelTimeInterval.TabIndex = 4;
        // 
        // lblStartTime
        // 
        this.lblStartTime.Location = new System.Drawing.Point(0, 3);
        this.lblStartTime.Name = "lblStartTime";
        this.lblStartTime.Size = new System.Drawing.Size(61, 13);
        this.lblStartTime.TabIndex = 0;
        this.lblStartTime.Text = "Start Time:";
        // 
        // spinStartTime
        // 
        this.spinStartTime.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
        this.spinStartTime.Location = new System.Drawing.Point(70, 0);
        this.spinStartTime.Name = "spinStartTime";
        this.spinStartTime.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.spinStartTime.Properties.MaxValue = new decimal(new int[] { 1000000, 0, 0, 0 });
        this.spinStartTime.Size = new System.Drawing.Size(100, 20);
        this.spinStartTime.TabIndex = 1;
        // 
        // lblInterval
        // 
        this.lblInterval.Location = new System.Drawing.Point(0, 33);
        this.lblInterval.Name = "lblInterval";
        this.lblInterval.Size = new System.Drawing.Size(43, 13);
        this.lblInterval.TabIndex = 2;
        this.lblInterval.Text = "Interval:";
        // 
        // spinInterval
        // 
        this.spinInterval.EditValue = new decimal(new int[] { 3600, 0, 0, 0 });
        this.spinInterval.Location = new System.Drawing.Point(70, 30);
        this.spinInterval.Name = "spinInterval";
        this.spinInterval.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.spinInterval.Properties.MaxValue = new decimal(new int[] { 1000000, 0, 0, 0 });
        this.spinInterval.Size = new System.Drawing.Size(100, 20);
        this.spinInterval.TabIndex = 3;
        // 
        // lblCount
        // 
        this.lblCount.Location = new System.Drawing.Point(0, 63);
        this.lblCount.Name = "lblCount";
        this.lblCount.Size = new System.Drawing.Size(36, 13);
        this.lblCount.TabIndex = 4;
        this.lblCount.Text = "Count:";
        // 
        // spinCount
        // 
        this.spinCount.EditValue = new decimal(new int[] { 1, 0, 0, 0 });
        this.spinCount.Location = new System.Drawing.Point(70, 60);
        this.spinCount.Name = "spinCount";
        this.spinCount.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.spinCount.Properties.IsFloatValue = false;
        this.spinCount.Properties.MaxValue = new decimal(new int[] { 10000, 0, 0, 0 });
        this.spinCount.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
        this.spinCount.Size = new System.Drawing.Size(100, 20);
        this.spinCount.TabIndex = 5;
        // 
        // radioGroupTimeMode
        // 
        this.radioGroupTimeMode.Location = new System.Drawing.Point(82, 168);
        this.radioGroupTimeMode.Name = "radioGroupTimeMode";
        this.radioGroupTimeMode.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[]
        {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(0, "Interval"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(1, "Manual")
        });
        this.radioGroupTimeMode.Size = new System.Drawing.Size(280, 30);
        this.radioGroupTimeMode.TabIndex = 3;
        this.radioGroupTimeMode.SelectedIndexChanged += this.radioGroupTimeMode_SelectedIndexChanged;
        // 
        // lblTimeMode
        // 
        this.lblTimeMode.Location = new System.Drawing.Point(10, 173);
        this.lblTimeMode.Name = "lblTimeMode";
        this.lblTimeMode.Size = new System.Drawing.Size(63, 13);
        this.lblTimeMode.TabIndex = 2;
        this.lblTimeMode.Text = "Time Mode:";
        // 
        // lblChildConfigDisplay
        // 
        this.lblChildConfigDisplay.Appearance.ForeColor = System.Drawing.Color.Gray;
        this.lblChildConfigDisplay.Appearance.Options.UseForeColor = true;
        this.lblChildConfigDisplay.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
        this.lblChildConfigDisplay.Location = new System.Drawing.Point(10, 97);
        this.lblChildConfigDisplay.MaximumSize = new System.Drawing.Size(350, 0);
        this.lblChildConfigDisplay.Name = "lblChildConfigDisplay";
        this.lblChildConfigDisplay.Size = new System.Drawing.Size(350, 13);
        this.lblChildConfigDisplay.TabIndex = 4;
        this.lblChildConfigDisplay.Text = "(No configuration)";
        // 
        // spinBundleCount
        // 
        this.spinBundleCount.EditValue = new decimal(new int[] { 1, 0, 0, 0 });
        this.spinBundleCount.Location = new System.Drawing.Point(102, 137);
        this.spinBundleCount.Name = "spinBundleCount";
        this.spinBundleCount.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.spinBundleCount.Properties.IsFloatValue = false;
        this.spinBundleCount.Properties.MaxValue = new decimal(new int[] { 999, 0, 0, 0 });
        this.spinBundleCount.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
        this.spinBundleCount.Size = new System.Drawing.Size(100, 20);
        this.spinBundleCount.TabIndex = 10;
        // 
        // lblBundleCount
        // 
        this.lblBundleCount.Location = new System.Drawing.Point(10, 140);
        this.lblBundleCount.Name = "lblBundleCount";
        this.lblBundleCount.Size = new System.Drawing.Size(74, 13);
        this.lblBundleCount.TabIndex = 9;
        this.lblBundleCount.Text = "Bundle Count:";
        // 
        // btnConfigureChildren
        // 
        this.btnConfigureChildren.Enabled = false;
        this.btnConfigureChildren.Location = new System.Drawing.Point(10, 70);
        this.btnConfigureChildren.Name = "btnConfigureChildren";
        this.btnConfigureChildren.Size = new System.Drawing.Size(150, 25);
        this.btnConfigureChildren.TabIndex = 3;
        this.btnConfigureChildren.Text = "Configure Children...";
        this.btnConfigureChildren.Click += new System.EventHandler(this.btnConfigureChildren_Click);
        // 
        // lblChildConfig
        // 
        this.lblChildConfig.Location = new System.Drawing.Point(10, 50);
        this.lblChildConfig.Name = "lblChildConfig";
        this.lblChildConfig.Size = new System.Drawing.Size(106, 13);
        this.lblChildConfig.TabIndex = 2;
        this.lblChildConfig.Text = "Child Configuration:";
        // 
        // cmbScenarioPart
        // 
        this.cmbScenarioPart.Location = new System.Drawing.Point(82, 10);
        this.cmbScenarioPart.Name = "cmbScenarioPart";
        this.cmbScenarioPart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.cmbScenarioPart.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
        this.cmbScenarioPart.Size = new System.Drawing.Size(150, 20);
        this.cmbScenarioPart.TabIndex = 1;
        this.cmbScenarioPart.SelectedIndexChanged += this.cmbScenarioPart_SelectedIndexChanged;
        // 
        // lblScenarioPart
        // 
        this.lblScenarioPart.Location = new System.Drawing.Point(10, 13);
        this.lblScenarioPart.Name = "lblScenarioPart";
        this.lblScenarioPart.Size = new System.Drawing.Size(57, 13);
        this.lblScenarioPart.TabIndex = 0;
        this.lblScenarioPart.Text = "Root Part:";
        // 
        // gridControl_Plan
        // 
        this.gridControl_Plan.Dock = System.Windows.Forms.DockStyle.Fill;
        this.gridControl_Plan.Location = new System.Drawing.Point(0, 0);
        this.gridControl_Plan.MainView = this.gridView1;
        this.gridControl_Plan.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.gridControl_Plan.Name = "gridControl_Plan";
        this.gridControl_Plan.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { this.riDateTime });
        this.gridControl_Plan.Size = new System.Drawing.Size(554, 353);
        this.gridControl_Plan.TabIndex = 3;
        this.gridControl_Plan.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridView1 });
        this.gridControl_Plan.Visible = false;
        // 
        // gridView1
        // 
        this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn5, this.gridColumn6, this.gridColumn7, this.gridColumn8, this.gridColumn9
        });
        this.gridView1.DetailHeight = 327;
        this.gridView1.GridControl = this.gridControl_Plan;
        this.gridView1.Name = "gridView1";
        this.gridView1.OptionsClipboard.ClipboardMode = DevExpress.Export.ClipboardMode.Formatted;
        this.gridView1.OptionsSelection.MultiSelect = true;
        this.gridView1.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
        this.gridColumn5.FieldName = "StepName";
        this.gridColumn5.Name = "gridColumn5";
        this.gridColumn6.FieldName = "Time";
        this.gridColumn6.Name = "gridColumn6";
        this.gridColumn7.Caption = "Wafers per Lot";
        this.gridColumn7.FieldName = "waferCnt";
        this.gridColumn7.Name = "gridColumn7";
        this.gridColumn7.Visible = true;
        this.gridColumn7.VisibleIndex = 0;
        this.gridColumn8.Caption = "Start Date";
        this.gridColumn8.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
        this.gridColumn8.FieldName = "startDate";
        this.gridColumn8.Name = "gridColumn8";
        this.gridColumn8.Visible = true;
        this.gridColumn8.VisibleIndex = 1;
        this.gridColumn9.Caption = "Equipment";
        this.gridColumn9.FieldName = "equipment";
        this.gridColumn9.Name = "gridColumn9";
        this.gridColumn9.Visible = true;
        this.gridColumn9.VisibleIndex = 2;
        // 
        // riDateTime
        // 
        this.riDateTime.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
        this.riDateTime.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.riDateTime.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.riDateTime.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
        this.riDateTime.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
        this.riDateTime.EditFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
        this.riDateTime.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
        this.riDateTime.Mask.EditMask = "yyyy-MM-dd HH:mm:ss";
        this.riDateTime.Mask.UseMaskAsDisplayFormat = true;
        this.riDateTime.Name = "riDateTime";
        // 
        // splitContainerControl6 (Scenario Grid + Hierarchy)
        // 
        this.splitContainerControl6.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainerControl6.Horizontal = false;
        this.splitContainerControl6.Location = new System.Drawing.Point(0, 0);
        this.splitContainerControl6.Name = "splitContainerControl6";
        // Panel1 : Scenario Grid
        this.splitContainerControl6.Panel1.Controls.Add(this.groupControl1);
        this.splitContainerControl6.Panel1.Text = "Panel1";
        // Panel2 : Hierarchy UI
        this.splitContainerControl6.Panel2.Controls.Add(this.panelHierarchy);
        this.splitContainerControl6.Panel2.Text = "Panel2";
        this.splitContainerControl6.Size = new System.Drawing.Size(554, 440);
        this.splitContainerControl6.SplitterPosition = 178;
        this.splitContainerControl6.TabIndex = 1;
        // 
        // groupControl1 (Scenario List)
        // 
        this.groupControl1.Appearance.BackColor = System.Drawing.SystemColors.ButtonFace;
        this.groupControl1.Appearance.Options.UseBackColor = true;
        this.groupControl1.Controls.Add(this.gridScenarios);
        this.groupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.groupControl1.Location = new System.Drawing.Point(0, 0);
        this.groupControl1.Name = "groupControl1";
        this.groupControl1.Size = new System.Drawing.Size(554, 178);
        this.groupControl1.TabIndex = 9;
        this.groupControl1.Text = "Scenario List ( Selected SourcePin )";
        // 
        // gridScenarios
        // 
        this.gridScenarios.Dock = System.Windows.Forms.DockStyle.Fill;
        this.gridScenarios.Location = new System.Drawing.Point(2, 23);
        this.gridScenarios.MainView = this.gridViewScenarios;
        this.gridScenarios.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.gridScenarios.Name = "gridScenarios";
        this.gridScenarios.Size = new System.Drawing.Size(550, 153);
        this.gridScenarios.TabIndex = 8;
        this.gridScenarios.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridViewScenarios });

        // 
        // gridViewScenarios
        // 
        this.gridViewScenarios.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { this.colScenarioPart, this.colScenarioBundleCount, this.colScenarioTimeMode, this.colScenarioConfig });
        this.gridViewScenarios.GridControl = this.gridScenarios;
        this.gridViewScenarios.Name = "gridViewScenarios";
        this.gridViewScenarios.OptionsBehavior.Editable = false;
        this.gridViewScenarios.OptionsView.ShowGroupPanel = false;
        this.gridViewScenarios.FocusedRowChanged += gridViewScenarios_FocusedRowChanged;
        // 
        // colScenarioPart
        // 
        this.colScenarioPart.Caption = "Part";
        this.colScenarioPart.FieldName = "RootPartName";
        this.colScenarioPart.Name = "colScenarioPart";
        this.colScenarioPart.Visible = true;
        this.colScenarioPart.VisibleIndex = 0;
        this.colScenarioPart.Width = 80;
        // 
        // colScenarioBundleCount
        // 
        this.colScenarioBundleCount.Caption = "Bundle";
        this.colScenarioBundleCount.FieldName = "BundleCount";
        this.colScenarioBundleCount.Name = "colScenarioBundleCount";
        this.colScenarioBundleCount.Visible = true;
        this.colScenarioBundleCount.VisibleIndex = 1;
        this.colScenarioBundleCount.Width = 50;
        // 
        // colScenarioTimeMode
        // 
        this.colScenarioTimeMode.Caption = "Time Mode";
        this.colScenarioTimeMode.FieldName = "TimeMode";
        this.colScenarioTimeMode.Name = "colScenarioTimeMode";
        this.colScenarioTimeMode.Visible = true;
        this.colScenarioTimeMode.VisibleIndex = 2;
        this.colScenarioTimeMode.Width = 70;
        // 
        // colScenarioConfig
        // 
        this.colScenarioConfig.Caption = "Configuration";
        this.colScenarioConfig.FieldName = "ConfigDisplay";
        this.colScenarioConfig.Name = "colScenarioConfig";
        this.colScenarioConfig.Visible = true;
        this.colScenarioConfig.VisibleIndex = 3;
        this.colScenarioConfig.Width = 180;
        // 
        // panelHierarchy (Hierarchy Settings)
        // 
        this.panelHierarchy.Controls.Add(this.lblChildParts);
        this.panelHierarchy.Controls.Add(this.chkChildParts);
        this.panelHierarchy.Controls.Add(this.btnSelectAllChildren);
        this.panelHierarchy.Controls.Add(this.btnDeselectAllChildren);
        this.panelHierarchy.Controls.Add(this.btnDefineHierarchy);
        this.panelHierarchy.Controls.Add(this.lblCurrentHierarchies);
        this.panelHierarchy.Controls.Add(this.gridHierarchy);
        this.panelHierarchy.Controls.Add(this.btnDeleteHierarchy);
        this.panelHierarchy.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelHierarchy.Location = new System.Drawing.Point(0, 0);
        this.panelHierarchy.Name = "panelHierarchy";
        this.panelHierarchy.Padding = new System.Windows.Forms.Padding(10);
        this.panelHierarchy.Size = new System.Drawing.Size(554, 260);
        this.panelHierarchy.TabIndex = 0;
        // 
        // lblChildParts
        // 
        this.lblChildParts.Location = new System.Drawing.Point(10, 10);
        this.lblChildParts.Name = "lblChildParts";
        this.lblChildParts.Size = new System.Drawing.Size(109, 13);
        this.lblChildParts.TabIndex = 0;
        this.lblChildParts.Text = "Allowed Child Parts:";
        // 
        // chkChildParts
        // 
        this.chkChildParts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top |
                              System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.chkChildParts.CheckOnClick = true;
        this.chkChildParts.Location = new System.Drawing.Point(10, 30);
        this.chkChildParts.Name = "chkChildParts";
        this.chkChildParts.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
        this.chkChildParts.Size = new System.Drawing.Size(240, 190);
        this.chkChildParts.TabIndex = 1;
        // 
        // btnSelectAllChildren
        // 
        this.btnSelectAllChildren.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        this.btnSelectAllChildren.Location = new System.Drawing.Point(10, 225);
        this.btnSelectAllChildren.Name = "btnSelectAllChildren";
        this.btnSelectAllChildren.Size = new System.Drawing.Size(75, 25);
        this.btnSelectAllChildren.TabIndex = 2;
        this.btnSelectAllChildren.Text = "Select All";
        this.btnSelectAllChildren.Click += new System.EventHandler(this.btnSelectAllChildren_Click);
        // 
        // btnDeselectAllChildren
        // 
        this.btnDeselectAllChildren.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        this.btnDeselectAllChildren.Location = new System.Drawing.Point(90, 225);
        this.btnDeselectAllChildren.Name = "btnDeselectAllChildren";
        this.btnDeselectAllChildren.Size = new System.Drawing.Size(75, 25);
        this.btnDeselectAllChildren.TabIndex = 3;
        this.btnDeselectAllChildren.Text = "Deselect All";
        this.btnDeselectAllChildren.Click += new System.EventHandler(this.btnDeselectAllChildren_Click);
        // 
        // btnDefineHierarchy
        // 
        this.btnDefineHierarchy.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        this.btnDefineHierarchy.Location = new System.Drawing.Point(175, 225);
        this.btnDefineHierarchy.Name = "btnDefineHierarchy";
        this.btnDefineHierarchy.Size = new System.Drawing.Size(75, 25);
        this.btnDefineHierarchy.TabIndex = 4;
        this.btnDefineHierarchy.Text = "Define";
        this.btnDefineHierarchy.Click += new System.EventHandler(this.btnDefineHierarchy_Click);
        // 
        // lblCurrentHierarchies
        // 
        this.lblCurrentHierarchies.Location = new System.Drawing.Point(260, 10);
        this.lblCurrentHierarchies.Name = "lblCurrentHierarchies";
        this.lblCurrentHierarchies.Size = new System.Drawing.Size(111, 13);
        this.lblCurrentHierarchies.TabIndex = 5;
        this.lblCurrentHierarchies.Text = "Current Hierarchies:";
        // 
        // gridHierarchy
        // 
        this.gridHierarchy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right |
                              System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.gridHierarchy.Location = new System.Drawing.Point(260, 30);
        this.gridHierarchy.MainView = this.gridViewHierarchy;
        this.gridHierarchy.Name = "gridHierarchy";
        this.gridHierarchy.Size = new System.Drawing.Size(281, 190);
        this.gridHierarchy.TabIndex = 6;
        this.gridHierarchy.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridViewHierarchy });
        // 
        // gridViewHierarchy
        // 
        this.gridViewHierarchy.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { this.colParentPart, this.colChildParts });
        this.gridViewHierarchy.GridControl = this.gridHierarchy;
        this.gridViewHierarchy.Name = "gridViewHierarchy";
        this.gridViewHierarchy.OptionsView.ShowGroupPanel = false;
        // 
        // colParentPart
        // 
        this.colParentPart.Caption = "Parent Part";
        this.colParentPart.FieldName = "ParentPartName";
        this.colParentPart.Name = "colParentPart";
        this.colParentPart.Visible = true;
        this.colParentPart.VisibleIndex = 0;
        this.colParentPart.Width = 80;
        // 
        // colChildParts
        // 
        this.colChildParts.Caption = "Allowed Child Parts";
        this.colChildParts.FieldName = "ChildPartsDisplay";
        this.colChildParts.Name = "colChildParts";
        this.colChildParts.Visible = true;
        this.colChildParts.VisibleIndex = 1;
        this.colChildParts.Width = 180;
        // 
        // btnDeleteHierarchy
        // 
        this.btnDeleteHierarchy.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        this.btnDeleteHierarchy.Location = new System.Drawing.Point(260, 225);
        this.btnDeleteHierarchy.Name = "btnDeleteHierarchy";
        this.btnDeleteHierarchy.Size = new System.Drawing.Size(100, 25);
        this.btnDeleteHierarchy.TabIndex = 7;
        this.btnDeleteHierarchy.Text = "Delete Selected";
        this.btnDeleteHierarchy.Click += new System.EventHandler(this.btnDeleteHierarchy_Click);
        // 
        // leftPanel (Part left column)
        // 
        this.leftPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.leftPanel.Controls.Add(this.inputPanel, 0, 0);
        this.leftPanel.Controls.Add(this.lbPartList, 0, 1);
        this.leftPanel.Controls.Add(this.panelPartDetail, 0, 2);
        this.leftPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.leftPanel.Location = new System.Drawing.Point(3, 3);
        this.leftPanel.Name = "leftPanel";
        this.leftPanel.RowCount = 3;
        this.leftPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
        this.leftPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.leftPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 179F));
        this.leftPanel.Size = new System.Drawing.Size(270, 799);
        this.leftPanel.TabIndex = 0;
        // 
        // inputPanel
        // 
        this.inputPanel.AutoSize = true;
        this.inputPanel.Controls.Add(this.txtNewPartName);
        this.inputPanel.Controls.Add(this.btnAddPart);
        this.inputPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.inputPanel.Location = new System.Drawing.Point(3, 3);
        this.inputPanel.Name = "inputPanel";
        this.inputPanel.Size = new System.Drawing.Size(264, 30);
        this.inputPanel.TabIndex = 0;
        // 
        // txtNewPartName
        // 
        this.txtNewPartName.Location = new System.Drawing.Point(3, 3);
        this.txtNewPartName.Name = "txtNewPartName";
        this.txtNewPartName.Size = new System.Drawing.Size(157, 20);
        this.txtNewPartName.TabIndex = 0;
        // 
        // btnAddPart
        // 
        this.btnAddPart.Dock = System.Windows.Forms.DockStyle.Right;
        this.btnAddPart.Location = new System.Drawing.Point(166, 3);
        this.btnAddPart.Name = "btnAddPart";
        this.btnAddPart.Size = new System.Drawing.Size(88, 23);
        this.btnAddPart.TabIndex = 1;
        this.btnAddPart.Text = "Add";
        this.btnAddPart.Click += BtnAddPart_Click;
        // 
        // lbPartList
        // 
        this.lbPartList.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lbPartList.Location = new System.Drawing.Point(3, 39);
        this.lbPartList.Name = "lbPartList";
        this.lbPartList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
        this.lbPartList.Size = new System.Drawing.Size(264, 540);
        this.lbPartList.TabIndex = 1;
        this.lbPartList.SelectedIndexChanged += LbPartList_SelectedIndexChanged;
        this.lbPartList.KeyDown += lbPartList_KeyDown;
        // 
        // panelPartDetail
        // 
        this.panelPartDetail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.panelPartDetail.Controls.Add(this.labelControl4);
        this.panelPartDetail.Controls.Add(this.flowLayoutPanel1);
        this.panelPartDetail.Controls.Add(this.lblPartDetailTitle);
        this.panelPartDetail.Controls.Add(this.lbl3DFilePath);
        this.panelPartDetail.Controls.Add(this.txt3DFilePath);
        this.panelPartDetail.Controls.Add(this.btnBrowse3DFile);
        this.panelPartDetail.Controls.Add(this.lblColor);
        this.panelPartDetail.Controls.Add(this.colorEditColor);
        this.panelPartDetail.Controls.Add(this.lblEmptyColor);
        this.panelPartDetail.Controls.Add(this.colorEditEmptyColor);
        this.panelPartDetail.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelPartDetail.Location = new System.Drawing.Point(3, 583);
        this.panelPartDetail.Name = "panelPartDetail";
        this.panelPartDetail.Size = new System.Drawing.Size(264, 213);
        this.panelPartDetail.TabIndex = 2;
        // 
        // labelControl4
        // 
        this.labelControl4.Location = new System.Drawing.Point(5, 81);
        this.labelControl4.Name = "labelControl4";
        this.labelControl4.Size = new System.Drawing.Size(92, 13);
        this.labelControl4.TabIndex = 9;
        this.labelControl4.Text = "Part Size (mm) :";
        // 
        // flowLayoutPanel1
        // 
        this.flowLayoutPanel1.Controls.Add(this.labelControl1);
        this.flowLayoutPanel1.Controls.Add(this.SE_Width);
        this.flowLayoutPanel1.Controls.Add(this.labelControl2);
        this.flowLayoutPanel1.Controls.Add(this.SE_Depth);
        this.flowLayoutPanel1.Controls.Add(this.labelControl3);
        this.flowLayoutPanel1.Controls.Add(this.SE_Height);
        this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 100);
        this.flowLayoutPanel1.Name = "flowLayoutPanel1";
        this.flowLayoutPanel1.Size = new System.Drawing.Size(256, 29);
        this.flowLayoutPanel1.TabIndex = 8;
        // 
        // labelControl1
        // 
        this.labelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.labelControl1.Location = new System.Drawing.Point(3, 3);
        this.labelControl1.Name = "labelControl1";
        this.labelControl1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
        this.labelControl1.Size = new System.Drawing.Size(20, 15);
        this.labelControl1.TabIndex = 0;
        this.labelControl1.Text = "W :";
        // 
        // SE_Width
        // 
        this.SE_Width.Dock = System.Windows.Forms.DockStyle.Fill;
        this.SE_Width.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
        this.SE_Width.Location = new System.Drawing.Point(29, 3);
        this.SE_Width.Name = "SE_Width";
        this.SE_Width.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.SE_Width.Properties.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.Value;
        this.SE_Width.Properties.IsFloatValue = false;
        this.SE_Width.Properties.Mask.EditMask = "N00";
        this.SE_Width.Properties.MaxValue = new decimal(new int[] { 100000, 0, 0, 0 });
        this.SE_Width.Size = new System.Drawing.Size(55, 20);
        this.SE_Width.TabIndex = 1;
        this.SE_Width.EditValueChanged += new System.EventHandler(this.SE_Width_EditValueChanged);
        // 
        // labelControl2
        // 
        this.labelControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.labelControl2.Location = new System.Drawing.Point(90, 3);
        this.labelControl2.Name = "labelControl2";
        this.labelControl2.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
        this.labelControl2.Size = new System.Drawing.Size(17, 15);
        this.labelControl2.TabIndex = 2;
        this.labelControl2.Text = "D :";
        // 
        // SE_Depth
        // 
        this.SE_Depth.Dock = System.Windows.Forms.DockStyle.Fill;
        this.SE_Depth.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
        this.SE_Depth.Location = new System.Drawing.Point(113, 3);
        this.SE_Depth.Name = "SE_Depth";
        this.SE_Depth.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.SE_Depth.Properties.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.Value;
        this.SE_Depth.Properties.IsFloatValue = false;
        this.SE_Depth.Properties.Mask.EditMask = "N00";
        this.SE_Depth.Properties.MaxValue = new decimal(new int[] { 100000, 0, 0, 0 });
        this.SE_Depth.Size = new System.Drawing.Size(55, 20);
        this.SE_Depth.TabIndex = 3;
        this.SE_Depth.EditValueChanged += new System.EventHandler(this.SE_Depth_EditValueChanged);
        // 
        // labelControl3
        // 
        this.labelControl3.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.labelControl3.Location = new System.Drawing.Point(174, 3);
        this.labelControl3.Name = "labelControl3";
        this.labelControl3.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
        this.labelControl3.Size = new System.Drawing.Size(16, 15);
        this.labelControl3.TabIndex = 4;
        this.labelControl3.Text = "H :";
        // 
        // SE_Height
        // 
        this.SE_Height.Dock = System.Windows.Forms.DockStyle.Fill;
        this.SE_Height.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
        this.SE_Height.Location = new System.Drawing.Point(196, 3);
        this.SE_Height.Name = "SE_Height";
        this.SE_Height.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.SE_Height.Properties.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.Value;
        this.SE_Height.Properties.IsFloatValue = false;
        this.SE_Height.Properties.Mask.EditMask = "N00";
        this.SE_Height.Properties.MaxValue = new decimal(new int[] { 100000, 0, 0, 0 });
        this.SE_Height.Size = new System.Drawing.Size(55, 20);
        this.SE_Height.TabIndex = 5;
        this.SE_Height.EditValueChanged += new System.EventHandler(this.SE_Height_EditValueChanged);
        // 
        // lblPartDetailTitle
        // 
        this.lblPartDetailTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
        this.lblPartDetailTitle.Appearance.Options.UseFont = true;
        this.lblPartDetailTitle.Location = new System.Drawing.Point(5, 5);
        this.lblPartDetailTitle.Name = "lblPartDetailTitle";
        this.lblPartDetailTitle.Size = new System.Drawing.Size(81, 13);
        this.lblPartDetailTitle.TabIndex = 0;
        this.lblPartDetailTitle.Text = "Part Settings";
        // 
        // lbl3DFilePath
        // 
        this.lbl3DFilePath.Location = new System.Drawing.Point(5, 33);
        this.lbl3DFilePath.Name = "lbl3DFilePath";
        this.lbl3DFilePath.Size = new System.Drawing.Size(67, 13);
        this.lbl3DFilePath.TabIndex = 1;
        this.lbl3DFilePath.Text = "3D File Path:";
        // 
        // txt3DFilePath
        // 
        this.txt3DFilePath.Location = new System.Drawing.Point(4, 52);
        this.txt3DFilePath.Name = "txt3DFilePath";
        this.txt3DFilePath.Size = new System.Drawing.Size(189, 20);
        this.txt3DFilePath.TabIndex = 2;
        this.txt3DFilePath.EditValueChanged += new System.EventHandler(this.txt3DFilePath_EditValueChanged);
        // 
        // btnBrowse3DFile
        // 
        this.btnBrowse3DFile.Location = new System.Drawing.Point(199, 52);
        this.btnBrowse3DFile.Name = "btnBrowse3DFile";
        this.btnBrowse3DFile.Size = new System.Drawing.Size(54, 20);
        this.btnBrowse3DFile.TabIndex = 3;
        this.btnBrowse3DFile.Text = "Browse";
        this.btnBrowse3DFile.Click += new System.EventHandler(this.btnBrowse3DFile_Click);
        // 
        // lblColor
        // 
        this.lblColor.Location = new System.Drawing.Point(70, 130);
        this.lblColor.Name = "lblColor";
        this.lblColor.Size = new System.Drawing.Size(31, 13);
        this.lblColor.TabIndex = 4;
        this.lblColor.Text = "Color:";
        // 
        // colorEditColor
        // 
        this.colorEditColor.EditValue = System.Drawing.Color.White;
        this.colorEditColor.Location = new System.Drawing.Point(122, 130);
        this.colorEditColor.Name = "colorEditColor";
        this.colorEditColor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.colorEditColor.Size = new System.Drawing.Size(132, 20);
        this.colorEditColor.TabIndex = 5;
        this.colorEditColor.EditValueChanged += new System.EventHandler(this.colorEditColor_EditValueChanged);
        // 
        // lblEmptyColor
        // 
        this.lblEmptyColor.Location = new System.Drawing.Point(38, 156);
        this.lblEmptyColor.Name = "lblEmptyColor";
        this.lblEmptyColor.Size = new System.Drawing.Size(66, 13);
        this.lblEmptyColor.TabIndex = 6;
        this.lblEmptyColor.Text = "Empty Color:";
        // 
        // colorEditEmptyColor
        // 
        this.colorEditEmptyColor.EditValue = System.Drawing.Color.LightGray;
        this.colorEditEmptyColor.Location = new System.Drawing.Point(122, 155);
        this.colorEditEmptyColor.Name = "colorEditEmptyColor";
        this.colorEditEmptyColor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.colorEditEmptyColor.Size = new System.Drawing.Size(132, 20);
        this.colorEditEmptyColor.TabIndex = 7;
        this.colorEditEmptyColor.EditValueChanged += new System.EventHandler(this.colorEditEmptyColor_EditValueChanged);
        // 
        // lbStepListPart
        // 
        this.lbStepListPart.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lbStepListPart.Location = new System.Drawing.Point(522, 3);
        this.lbStepListPart.Name = "lbStepListPart";
        this.lbStepListPart.Size = new System.Drawing.Size(174, 799);
        this.lbStepListPart.TabIndex = 2;
        this.lbStepListPart.DoubleClick += new System.EventHandler(lbStepListPart_DoubleClick);
        // 
        // ScheduleSettingForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.ClientSize = new System.Drawing.Size(1349, 883);
        this.Controls.Add(this.tabControl);
        this.Controls.Add(this.panelBottom);
        this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        this.Name = "ScheduleSettingForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Schedule Setting";
        this.panelBottom.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
        this.tabControl.ResumeLayout(false);
        this.tabPageEQP.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.eqpTabSplitContainer.Panel1)).EndInit();
        this.eqpTabSplitContainer.Panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.eqpTabSplitContainer.Panel2)).EndInit();
        this.eqpTabSplitContainer.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.eqpTabSplitContainer)).EndInit();
        this.eqpTabSplitContainer.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).EndInit();
        this.groupControl2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).EndInit();
        this.splitContainerControl1.Panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).EndInit();
        this.splitContainerControl1.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
        this.splitContainerControl1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.Eqp_searchControl.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.lbEqpList)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.searchControl2.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl2.Panel1)).EndInit();
        this.splitContainerControl2.Panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl2.Panel2)).EndInit();
        this.splitContainerControl2.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl2)).EndInit();
        this.splitContainerControl2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl3.Panel1)).EndInit();
        this.splitContainerControl3.Panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl3.Panel2)).EndInit();
        this.splitContainerControl3.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl3)).EndInit();
        this.splitContainerControl3.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.groupControl4)).EndInit();
        this.groupControl4.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl4.Panel1)).EndInit();
        this.splitContainerControl4.Panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl4.Panel2)).EndInit();
        this.splitContainerControl4.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl4)).EndInit();
        this.splitContainerControl4.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.Step_searchControl.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.lbStepList)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.searchControl4.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.groupControl5)).EndInit();
        this.groupControl5.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.IbEqpByStepList)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.groupControl3)).EndInit();
        this.groupControl3.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.gridEqpStep)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewEqpStep)).EndInit();
        this.tabPagePart.ResumeLayout(false);
        this.container.ResumeLayout(false);
        this.splitContainer1.Panel1.ResumeLayout(false);
        this.splitContainer1.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
        this.splitContainer1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.gridPartStep)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewPartStep)).EndInit();
        this.splitContainer2.Panel1.ResumeLayout(false);
        this.splitContainer2.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
        this.splitContainer2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitHierarchy.Panel1)).EndInit();
        this.splitHierarchy.Panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitHierarchy.Panel2)).EndInit();
        this.splitHierarchy.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitHierarchy)).EndInit();
        this.splitHierarchy.ResumeLayout(false);
        this.panelGeneration.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitGeneration.Panel1)).EndInit();
        this.splitGeneration.Panel1.ResumeLayout(false);
        this.splitGeneration.Panel1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitGeneration.Panel2)).EndInit();
        this.splitGeneration.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitGeneration)).EndInit();
        this.splitGeneration.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.lbSourcePins)).EndInit();
        this.panelScenarioConfig.ResumeLayout(false);
        this.panelScenarioConfig.PerformLayout();
        this.panelTimeManual.ResumeLayout(false);
        this.panelTimeInterval.ResumeLayout(false);
        this.panelTimeInterval.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.spinStartTime.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.spinInterval.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.spinCount.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.radioGroupTimeMode.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.spinBundleCount.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.cmbScenarioPart.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridControl_Plan)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.riDateTime.CalendarTimeProperties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.riDateTime)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl6.Panel1)).EndInit();
        this.splitContainerControl6.Panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl6.Panel2)).EndInit();
        this.splitContainerControl6.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl6)).EndInit();
        this.splitContainerControl6.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
        this.groupControl1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.gridScenarios)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewScenarios)).EndInit();
        this.panelHierarchy.ResumeLayout(false);
        this.panelHierarchy.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.chkChildParts)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridHierarchy)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewHierarchy)).EndInit();
        this.leftPanel.ResumeLayout(false);
        this.leftPanel.PerformLayout();
        this.inputPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.txtNewPartName.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.lbPartList)).EndInit();
        this.panelPartDetail.ResumeLayout(false);
        this.panelPartDetail.PerformLayout();
        this.flowLayoutPanel1.ResumeLayout(false);
        this.flowLayoutPanel1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.SE_Width.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.SE_Depth.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.SE_Height.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.txt3DFilePath.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.colorEditColor.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.colorEditEmptyColor.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.lbStepListPart)).EndInit();
        this.ResumeLayout(false);
    }
}
