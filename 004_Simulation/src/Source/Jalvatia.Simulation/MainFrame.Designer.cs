using DevExpress.XtraBars.Ribbon;

namespace Jalvatia.Simulation.UI
{
    public partial class MainFrame : RibbonForm
    {

        #region Initialize...

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrame));
            DevExpress.Skins.SkinPaddingEdges skinPaddingEdges1 = new DevExpress.Skins.SkinPaddingEdges();
            this.repositoryItemTextEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemButtonEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.backstageViewControl1 = new DevExpress.XtraBars.Ribbon.BackstageViewControl();
            this.backstageViewClientControl8 = new DevExpress.XtraBars.Ribbon.BackstageViewClientControl();
            this.backstageViewClientControl3 = new DevExpress.XtraBars.Ribbon.BackstageViewClientControl();
            this.backstageViewClientControl2 = new DevExpress.XtraBars.Ribbon.BackstageViewClientControl();
            this.recentItemControl2 = new DevExpress.XtraBars.Ribbon.RecentItemControl();
            this.recentStackPanel4 = new DevExpress.XtraBars.Ribbon.RecentStackPanel();
            this.recentStackPanel3 = new DevExpress.XtraBars.Ribbon.RecentStackPanel();
            this.backstageViewClientControl1 = new DevExpress.XtraBars.Ribbon.BackstageViewClientControl();
            this.recentItemControl1 = new DevExpress.XtraBars.Ribbon.RecentItemControl();
            this.recentControlItemControlContainer1 = new DevExpress.XtraBars.Ribbon.RecentControlItemControlContainer();
            this.mapControl1 = new DevExpress.XtraMap.MapControl();
            this.imageLayer2 = new DevExpress.XtraMap.ImageLayer();
            this.bingMapDataProvider1 = new DevExpress.XtraMap.BingMapDataProvider();
            this.recentControlItemControlContainer2 = new DevExpress.XtraBars.Ribbon.RecentControlItemControlContainer();
            this.recentStackPanel2 = new DevExpress.XtraBars.Ribbon.RecentStackPanel();
            this.recentStackPanel1 = new DevExpress.XtraBars.Ribbon.RecentStackPanel();
            this.recentTabItem1 = new DevExpress.XtraBars.Ribbon.RecentTabItem();
            this.recentStackPanel5 = new DevExpress.XtraBars.Ribbon.RecentStackPanel();
            this.recentHyperlinkItem1 = new DevExpress.XtraBars.Ribbon.RecentHyperlinkItem();
            this.recentControlContainerItem2 = new DevExpress.XtraBars.Ribbon.RecentControlContainerItem();
            this.recentTabItem2 = new DevExpress.XtraBars.Ribbon.RecentTabItem();
            this.recentStackPanel6 = new DevExpress.XtraBars.Ribbon.RecentStackPanel();
            this.recentControlContainerItem1 = new DevExpress.XtraBars.Ribbon.RecentControlContainerItem();
            this.backstageViewClientControl4 = new DevExpress.XtraBars.Ribbon.BackstageViewClientControl();
            this.backstageViewClientControl5 = new DevExpress.XtraBars.Ribbon.BackstageViewClientControl();
            this.backstageViewClientControl6 = new DevExpress.XtraBars.Ribbon.BackstageViewClientControl();
            this.backstageViewClientControl7 = new DevExpress.XtraBars.Ribbon.BackstageViewClientControl();
            this.backstageViewTabItem3 = new DevExpress.XtraBars.Ribbon.BackstageViewTabItem();
            this.backstageViewTabItem2 = new DevExpress.XtraBars.Ribbon.BackstageViewTabItem();
            this.backstageViewItemSeparator2 = new DevExpress.XtraBars.Ribbon.BackstageViewItemSeparator();
            this.backstageViewTabItem1 = new DevExpress.XtraBars.Ribbon.BackstageViewTabItem();
            this.backstageViewTabItem4 = new DevExpress.XtraBars.Ribbon.BackstageViewTabItem();
            this.backstageViewTabItem5 = new DevExpress.XtraBars.Ribbon.BackstageViewTabItem();
            this.backstageViewTabItem6 = new DevExpress.XtraBars.Ribbon.BackstageViewTabItem();
            this.backstageViewTabItem7 = new DevExpress.XtraBars.Ribbon.BackstageViewTabItem();
            this.backstageViewTabItem8 = new DevExpress.XtraBars.Ribbon.BackstageViewTabItem();
            this.ribbonControl1 = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.barSubItemVersion = new DevExpress.XtraBars.BarSubItem();
            this.barStaticItem2 = new DevExpress.XtraBars.BarStaticItem();
            this.bbiOpen = new DevExpress.XtraBars.BarButtonItem();
            this.SkinGallery = new DevExpress.XtraBars.SkinRibbonGalleryBarItem();
            this.bbiSimResume = new DevExpress.XtraBars.BarButtonItem();
            this.bbiSimReserveRun = new DevExpress.XtraBars.BarButtonItem();
            this.saveButton = new DevExpress.XtraBars.BarButtonItem();
            this.kpiButton = new DevExpress.XtraBars.BarButtonItem();
            this.bbiCSharp = new DevExpress.XtraBars.BarButtonItem();
            this.bbiStationDistanceCalibration = new DevExpress.XtraBars.BarButtonItem();
            this.barEditItem1 = new DevExpress.XtraBars.BarEditItem();
            this.bbiLoadReport = new DevExpress.XtraBars.BarButtonItem();
            this.beiReroutingIndicator = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemSpinEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.barButtonItemLogicType = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemInsertRegressionWeight = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemSaveSetting = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem4 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemSavedParameterLst = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemRegression = new DevExpress.XtraBars.BarButtonItem();
            this.bbiRailSpeedComp = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDL = new DevExpress.XtraBars.BarButtonItem();
            this.barStaticItemRoutingType = new DevExpress.XtraBars.BarStaticItem();
            this.barButtonItemAI20 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem5 = new DevExpress.XtraBars.BarButtonItem();
            this.SaveTime = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemSpinEdit5 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.SaveUse = new DevExpress.XtraBars.BarToggleSwitchItem();
            this.bbiKPIView = new DevExpress.XtraBars.BarButtonItem();
            this.bbiDebugView = new DevExpress.XtraBars.BarButtonItem();
            this.bbiResultView = new DevExpress.XtraBars.BarButtonItem();
            this.bts_STK_Logic = new DevExpress.XtraBars.BarToggleSwitchItem();
            this.bbiSimControl = new DevExpress.XtraBars.BarButtonItem();
            this.bbiConnectMES = new DevExpress.XtraBars.BarButtonItem();
            this.bbiProductionReport = new DevExpress.XtraBars.BarButtonItem();
            this.bbiCustomReport = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem6 = new DevExpress.XtraBars.BarButtonItem();
            this.bbiSaveData = new DevExpress.XtraBars.BarButtonItem();
            this.bbiMultiSimControl = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem7 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemSim = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemEditor = new DevExpress.XtraBars.BarButtonItem();
            this.bbl_NodeView_BT = new DevExpress.XtraBars.BarButtonItem();
            this.bbl_ShortCutKey_BT = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem8 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem9 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem10 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem11 = new DevExpress.XtraBars.BarButtonItem();
            this.bbi_Console = new DevExpress.XtraBars.BarButtonItem();
            this.DeadLock_BT = new DevExpress.XtraBars.BarButtonItem();
            this.btn_throughput = new DevExpress.XtraBars.BarButtonItem();
            this.SaveKPITS = new DevExpress.XtraBars.BarToggleSwitchItem();
            this.bbtnSource = new DevExpress.XtraBars.BarButtonItem();
            this.bciRetrieve = new DevExpress.XtraBars.BarCheckItem();
            this.bciDNN = new DevExpress.XtraBars.BarCheckItem();
            this.bbtnFeature = new DevExpress.XtraBars.BarButtonItem();
            this.bbtnBTMatrix = new DevExpress.XtraBars.BarButtonItem();
            this.bbtnStartAI = new DevExpress.XtraBars.BarButtonItem();
            this.bciActivateAI = new DevExpress.XtraBars.BarCheckItem();
            this.bciGenAIData = new DevExpress.XtraBars.BarCheckItem();
            this.bbl_Log = new DevExpress.XtraBars.BarButtonItem();
            this.rpModeling = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroup7 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup2 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup13 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup11 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.RibbonAnalysis = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup4 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup5 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup6 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.Throughput = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpAIAMHS = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.rpgSetting = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgModel = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgData = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.rpgFeature = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.repositoryItemZoomTrackBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar();
            this.SimEndCondiText = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.SimStateBarEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemTextEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemTimeEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit();
            this.repositoryItemTimeEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit();
            this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.repositoryItemTimeEdit4 = new DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit();
            this.repositoryItemSpinEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.repositoryItemTextEditQueuedCommandCount = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemSpinEdit4 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.repositoryItemCheckedComboBoxEditSelectDisplay = new DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit();
            this.repositoryItemRadioGroup1 = new DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup();
            this.repositoryItemToggleSwitch1 = new DevExpress.XtraEditors.Repository.RepositoryItemToggleSwitch();
            this.repositoryItemToggleSwitch2 = new DevExpress.XtraEditors.Repository.RepositoryItemToggleSwitch();
            this.ribbonStatusBar1 = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            this.ribbonPage2 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.DockingPaneMng = new DevExpress.XtraBars.Docking.DockManager(this.components);
            this.ToolBoxPanel = new DevExpress.XtraBars.Docking.DockPanel();
            this.controlContainer1 = new DevExpress.XtraBars.Docking.ControlContainer();
            this.accordionControl1 = new DevExpress.XtraBars.Navigation.AccordionControl();
            this.accElementRailLine = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accElementPoint = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accElementPort = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.panelContainer1 = new DevExpress.XtraBars.Docking.DockPanel();
            this.FabListPanel = new DevExpress.XtraBars.Docking.DockPanel();
            this.controlContainer3 = new DevExpress.XtraBars.Docking.ControlContainer();
            this.Eqp_TreeList = new DevExpress.XtraTreeList.TreeList();
            this.TreePanel = new DevExpress.XtraBars.Docking.DockPanel();
            this.controlContainer2 = new DevExpress.XtraBars.Docking.ControlContainer();
            this.treeListNodeStatus = new DevExpress.XtraTreeList.TreeList();
            this.ListPanel = new DevExpress.XtraBars.Docking.DockPanel();
            this.dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
            this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.treeListModel = new DevExpress.XtraTreeList.TreeList();
            this.xtraTabPage2 = new DevExpress.XtraTab.XtraTabPage();
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.Grid_Log = new DevExpress.XtraGrid.GridControl();
            this.LogView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.BT_SaveExcel = new DevExpress.XtraEditors.SimpleButton();
            this.lbCount = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbTree_Interval = new System.Windows.Forms.ComboBox();
            this.wmsDataProvider1 = new DevExpress.XtraMap.WmsDataProvider();
            this.imageLayer1 = new DevExpress.XtraMap.ImageLayer();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.textCurrentSimTimeView = new DevExpress.XtraBars.BarEditItem();
            this.textSimTimeSetting = new DevExpress.XtraBars.BarEditItem();
            this.barToggleSwitchItem1 = new DevExpress.XtraBars.BarToggleSwitchItem();
            this.xtraOpenFileDialog1 = new DevExpress.XtraEditors.XtraOpenFileDialog(this.components);
            this.xtraFolderBrowserDialog1 = new DevExpress.XtraEditors.XtraFolderBrowserDialog(this.components);
            this.bbiParsingStoker = new DevExpress.XtraBars.BarButtonItem();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.propertyGridControl1 = new DevExpress.XtraVerticalGrid.PropertyGridControl();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.backstageViewControl1)).BeginInit();
            this.backstageViewControl1.SuspendLayout();
            this.backstageViewClientControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.recentItemControl2)).BeginInit();
            this.backstageViewClientControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.recentItemControl1)).BeginInit();
            this.recentItemControl1.SuspendLayout();
            this.recentControlItemControlContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mapControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemZoomTrackBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SimEndCondiText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SimStateBarEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTimeEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTimeEdit3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTimeEdit4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEditQueuedCommandCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckedComboBoxEditSelectDisplay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemRadioGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemToggleSwitch1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemToggleSwitch2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DockingPaneMng)).BeginInit();
            this.ToolBoxPanel.SuspendLayout();
            this.controlContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.accordionControl1)).BeginInit();
            this.panelContainer1.SuspendLayout();
            this.FabListPanel.SuspendLayout();
            this.controlContainer3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Eqp_TreeList)).BeginInit();
            this.TreePanel.SuspendLayout();
            this.controlContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListNodeStatus)).BeginInit();
            this.ListPanel.SuspendLayout();
            this.dockPanel1_Container.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListModel)).BeginInit();
            this.xtraTabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
            this.panelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Grid_Log)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LogView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).BeginInit();
            this.splitContainerControl1.Panel2.SuspendLayout();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propertyGridControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // repositoryItemTextEdit3
            // 
            this.repositoryItemTextEdit3.AutoHeight = false;
            this.repositoryItemTextEdit3.Name = "repositoryItemTextEdit3";
            // 
            // repositoryItemButtonEdit1
            // 
            this.repositoryItemButtonEdit1.AutoHeight = false;
            this.repositoryItemButtonEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemButtonEdit1.Name = "repositoryItemButtonEdit1";
            // 
            // backstageViewControl1
            // 
            this.backstageViewControl1.Controls.Add(this.backstageViewClientControl8);
            this.backstageViewControl1.Controls.Add(this.backstageViewClientControl3);
            this.backstageViewControl1.Controls.Add(this.backstageViewClientControl2);
            this.backstageViewControl1.Controls.Add(this.backstageViewClientControl1);
            this.backstageViewControl1.Controls.Add(this.backstageViewClientControl4);
            this.backstageViewControl1.Controls.Add(this.backstageViewClientControl5);
            this.backstageViewControl1.Controls.Add(this.backstageViewClientControl6);
            this.backstageViewControl1.Controls.Add(this.backstageViewClientControl7);
            this.backstageViewControl1.Items.Add(this.backstageViewTabItem3);
            this.backstageViewControl1.Items.Add(this.backstageViewTabItem2);
            this.backstageViewControl1.Items.Add(this.backstageViewItemSeparator2);
            this.backstageViewControl1.Items.Add(this.backstageViewTabItem1);
            this.backstageViewControl1.Items.Add(this.backstageViewTabItem4);
            this.backstageViewControl1.Items.Add(this.backstageViewTabItem5);
            this.backstageViewControl1.Items.Add(this.backstageViewTabItem6);
            this.backstageViewControl1.Items.Add(this.backstageViewTabItem7);
            this.backstageViewControl1.Items.Add(this.backstageViewTabItem8);
            this.backstageViewControl1.Location = new System.Drawing.Point(854, 553);
            this.backstageViewControl1.Margin = new System.Windows.Forms.Padding(2);
            this.backstageViewControl1.Name = "backstageViewControl1";
            this.backstageViewControl1.OwnerControl = this.ribbonControl1;
            this.backstageViewControl1.SelectedTab = this.backstageViewTabItem8;
            this.backstageViewControl1.SelectedTabIndex = 8;
            this.backstageViewControl1.Size = new System.Drawing.Size(912, 443);
            this.backstageViewControl1.TabIndex = 5;
            // 
            // backstageViewClientControl8
            // 
            this.backstageViewClientControl8.Location = new System.Drawing.Point(198, 62);
            this.backstageViewClientControl8.Margin = new System.Windows.Forms.Padding(2);
            this.backstageViewClientControl8.Name = "backstageViewClientControl8";
            this.backstageViewClientControl8.Size = new System.Drawing.Size(714, 381);
            this.backstageViewClientControl8.TabIndex = 8;
            // 
            // backstageViewClientControl3
            // 
            this.backstageViewClientControl3.Location = new System.Drawing.Point(175, 62);
            this.backstageViewClientControl3.Margin = new System.Windows.Forms.Padding(2);
            this.backstageViewClientControl3.Name = "backstageViewClientControl3";
            this.backstageViewClientControl3.Size = new System.Drawing.Size(737, 381);
            this.backstageViewClientControl3.TabIndex = 3;
            // 
            // backstageViewClientControl2
            // 
            this.backstageViewClientControl2.Controls.Add(this.recentItemControl2);
            this.backstageViewClientControl2.Location = new System.Drawing.Point(175, 62);
            this.backstageViewClientControl2.Margin = new System.Windows.Forms.Padding(2);
            this.backstageViewClientControl2.Name = "backstageViewClientControl2";
            this.backstageViewClientControl2.Size = new System.Drawing.Size(737, 381);
            this.backstageViewClientControl2.TabIndex = 2;
            // 
            // recentItemControl2
            // 
            this.recentItemControl2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.recentItemControl2.DefaultContentPanel = this.recentStackPanel4;
            this.recentItemControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.recentItemControl2.Location = new System.Drawing.Point(0, 0);
            this.recentItemControl2.MainPanel = this.recentStackPanel3;
            this.recentItemControl2.Margin = new System.Windows.Forms.Padding(2);
            this.recentItemControl2.MinimumSize = new System.Drawing.Size(291, 64);
            this.recentItemControl2.Name = "recentItemControl2";
            this.recentItemControl2.SelectedTab = null;
            this.recentItemControl2.Size = new System.Drawing.Size(737, 381);
            this.recentItemControl2.SplitterPosition = 224;
            this.recentItemControl2.TabIndex = 0;
            this.recentItemControl2.Title = "Open";
            // 
            // recentStackPanel4
            // 
            this.recentStackPanel4.Name = "recentStackPanel4";
            // 
            // recentStackPanel3
            // 
            this.recentStackPanel3.Name = "recentStackPanel3";
            // 
            // backstageViewClientControl1
            // 
            this.backstageViewClientControl1.Controls.Add(this.recentItemControl1);
            this.backstageViewClientControl1.Location = new System.Drawing.Point(175, 62);
            this.backstageViewClientControl1.Margin = new System.Windows.Forms.Padding(2);
            this.backstageViewClientControl1.Name = "backstageViewClientControl1";
            this.backstageViewClientControl1.Size = new System.Drawing.Size(737, 381);
            this.backstageViewClientControl1.TabIndex = 1;
            // 
            // recentItemControl1
            // 
            this.recentItemControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.recentItemControl1.Controls.Add(this.recentControlItemControlContainer1);
            this.recentItemControl1.Controls.Add(this.recentControlItemControlContainer2);
            this.recentItemControl1.DefaultContentPanel = this.recentStackPanel2;
            this.recentItemControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.recentItemControl1.Location = new System.Drawing.Point(0, 0);
            this.recentItemControl1.MainPanel = this.recentStackPanel1;
            this.recentItemControl1.Margin = new System.Windows.Forms.Padding(2);
            this.recentItemControl1.MinimumSize = new System.Drawing.Size(291, 64);
            this.recentItemControl1.Name = "recentItemControl1";
            this.recentItemControl1.SelectedTab = this.recentTabItem1;
            this.recentItemControl1.Size = new System.Drawing.Size(737, 381);
            this.recentItemControl1.SplitterPosition = 224;
            this.recentItemControl1.TabIndex = 0;
            this.recentItemControl1.Title = "Information";
            // 
            // recentControlItemControlContainer1
            // 
            this.recentControlItemControlContainer1.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.recentControlItemControlContainer1.Appearance.Options.UseBackColor = true;
            this.recentControlItemControlContainer1.Controls.Add(this.mapControl1);
            this.recentControlItemControlContainer1.Margin = new System.Windows.Forms.Padding(2);
            this.recentControlItemControlContainer1.Name = "recentControlItemControlContainer1";
            this.recentControlItemControlContainer1.Size = new System.Drawing.Size(532, 382);
            this.recentControlItemControlContainer1.TabIndex = 1;
            // 
            // mapControl1
            // 
            this.mapControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mapControl1.Layers.Add(this.imageLayer2);
            this.mapControl1.Location = new System.Drawing.Point(0, 0);
            this.mapControl1.Margin = new System.Windows.Forms.Padding(2);
            this.mapControl1.Name = "mapControl1";
            this.mapControl1.Size = new System.Drawing.Size(532, 382);
            this.mapControl1.TabIndex = 1;
            // 
            // imageLayer2
            // 
            this.imageLayer2.DataProvider = this.bingMapDataProvider1;
            // 
            // bingMapDataProvider1
            // 
            this.bingMapDataProvider1.BingKey = "YOUR_BING_MAPS_KEY";
            this.bingMapDataProvider1.ConnectionProtocol = DevExpress.XtraMap.ConnectionProtocol.Https;
            this.bingMapDataProvider1.Kind = DevExpress.XtraMap.BingMapKind.Area;
            // 
            // recentControlItemControlContainer2
            // 
            this.recentControlItemControlContainer2.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.recentControlItemControlContainer2.Appearance.Options.UseBackColor = true;
            this.recentControlItemControlContainer2.Margin = new System.Windows.Forms.Padding(2);
            this.recentControlItemControlContainer2.Name = "recentControlItemControlContainer2";
            this.recentControlItemControlContainer2.Size = new System.Drawing.Size(530, 54);
            this.recentControlItemControlContainer2.TabIndex = 2;
            // 
            // recentStackPanel2
            // 
            this.recentStackPanel2.Name = "recentStackPanel2";
            // 
            // recentStackPanel1
            // 
            this.recentStackPanel1.Items.AddRange(new DevExpress.XtraBars.Ribbon.RecentItemBase[] {
            this.recentTabItem1,
            this.recentTabItem2});
            this.recentStackPanel1.Name = "recentStackPanel1";
            this.recentStackPanel1.SelectedItem = this.recentTabItem1;
            // 
            // recentTabItem1
            // 
            this.recentTabItem1.Caption = "Online Help";
            this.recentTabItem1.ImageOptions.ItemNormal.Image = ((System.Drawing.Image)(resources.GetObject("recentTabItem1.ImageOptions.ItemNormal.Image")));
            this.recentTabItem1.Name = "recentTabItem1";
            this.recentTabItem1.TabPanel = this.recentStackPanel5;
            // 
            // recentStackPanel5
            // 
            this.recentStackPanel5.Caption = "Online Help";
            this.recentStackPanel5.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("recentStackPanel5.ImageOptions.Image")));
            this.recentStackPanel5.Items.AddRange(new DevExpress.XtraBars.Ribbon.RecentItemBase[] {
            this.recentHyperlinkItem1,
            this.recentControlContainerItem2});
            this.recentStackPanel5.Name = "recentStackPanel5";
            // 
            // recentHyperlinkItem1
            // 
            this.recentHyperlinkItem1.Caption = "www.vendor.example";
            this.recentHyperlinkItem1.Link = "www.vendor.example";
            this.recentHyperlinkItem1.Name = "recentHyperlinkItem1";
            // 
            // recentControlContainerItem2
            // 
            this.recentControlContainerItem2.ClientHeight = 54;
            this.recentControlContainerItem2.ControlContainer = this.recentControlItemControlContainer2;
            this.recentControlContainerItem2.Name = "recentControlContainerItem2";
            // 
            // recentTabItem2
            // 
            this.recentTabItem2.Caption = "Contact Us";
            this.recentTabItem2.ImageOptions.ItemNormal.Image = ((System.Drawing.Image)(resources.GetObject("recentTabItem2.ImageOptions.ItemNormal.Image")));
            this.recentTabItem2.Name = "recentTabItem2";
            this.recentTabItem2.TabPanel = this.recentStackPanel6;
            // 
            // recentStackPanel6
            // 
            this.recentStackPanel6.Caption = "Contact Us";
            this.recentStackPanel6.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("recentStackPanel6.ImageOptions.Image")));
            this.recentStackPanel6.Items.AddRange(new DevExpress.XtraBars.Ribbon.RecentItemBase[] {
            this.recentControlContainerItem1});
            this.recentStackPanel6.Name = "recentStackPanel6";
            // 
            // recentControlContainerItem1
            // 
            this.recentControlContainerItem1.ClientHeight = 382;
            this.recentControlContainerItem1.ControlContainer = this.recentControlItemControlContainer1;
            this.recentControlContainerItem1.Name = "recentControlContainerItem1";
            // 
            // backstageViewClientControl4
            // 
            this.backstageViewClientControl4.Location = new System.Drawing.Point(175, 62);
            this.backstageViewClientControl4.Margin = new System.Windows.Forms.Padding(2);
            this.backstageViewClientControl4.Name = "backstageViewClientControl4";
            this.backstageViewClientControl4.Size = new System.Drawing.Size(737, 381);
            this.backstageViewClientControl4.TabIndex = 4;
            // 
            // backstageViewClientControl5
            // 
            this.backstageViewClientControl5.Location = new System.Drawing.Point(175, 62);
            this.backstageViewClientControl5.Margin = new System.Windows.Forms.Padding(2);
            this.backstageViewClientControl5.Name = "backstageViewClientControl5";
            this.backstageViewClientControl5.Size = new System.Drawing.Size(737, 381);
            this.backstageViewClientControl5.TabIndex = 5;
            // 
            // backstageViewClientControl6
            // 
            this.backstageViewClientControl6.Location = new System.Drawing.Point(175, 62);
            this.backstageViewClientControl6.Margin = new System.Windows.Forms.Padding(2);
            this.backstageViewClientControl6.Name = "backstageViewClientControl6";
            this.backstageViewClientControl6.Size = new System.Drawing.Size(737, 381);
            this.backstageViewClientControl6.TabIndex = 6;
            // 
            // backstageViewClientControl7
            // 
            this.backstageViewClientControl7.Location = new System.Drawing.Point(175, 62);
            this.backstageViewClientControl7.Margin = new System.Windows.Forms.Padding(2);
            this.backstageViewClientControl7.Name = "backstageViewClientControl7";
            this.backstageViewClientControl7.Size = new System.Drawing.Size(737, 381);
            this.backstageViewClientControl7.TabIndex = 7;
            // 
            // backstageViewTabItem3
            // 
            this.backstageViewTabItem3.Caption = "Home";
            this.backstageViewTabItem3.ContentControl = this.backstageViewClientControl3;
            this.backstageViewTabItem3.ImageOptions.ItemNormal.Image = ((System.Drawing.Image)(resources.GetObject("backstageViewTabItem3.ImageOptions.ItemNormal.Image")));
            this.backstageViewTabItem3.Name = "backstageViewTabItem3";
            // 
            // backstageViewTabItem2
            // 
            this.backstageViewTabItem2.Caption = "Open";
            this.backstageViewTabItem2.ContentControl = this.backstageViewClientControl2;
            this.backstageViewTabItem2.ImageOptions.ItemNormal.Image = ((System.Drawing.Image)(resources.GetObject("backstageViewTabItem2.ImageOptions.ItemNormal.Image")));
            this.backstageViewTabItem2.Name = "backstageViewTabItem2";
            // 
            // backstageViewItemSeparator2
            // 
            this.backstageViewItemSeparator2.Name = "backstageViewItemSeparator2";
            // 
            // backstageViewTabItem1
            // 
            this.backstageViewTabItem1.Caption = "Product Info";
            this.backstageViewTabItem1.ContentControl = this.backstageViewClientControl1;
            this.backstageViewTabItem1.ImageOptions.ItemNormal.Image = ((System.Drawing.Image)(resources.GetObject("backstageViewTabItem1.ImageOptions.ItemNormal.Image")));
            this.backstageViewTabItem1.Name = "backstageViewTabItem1";
            // 
            // backstageViewTabItem4
            // 
            this.backstageViewTabItem4.Caption = "Save";
            this.backstageViewTabItem4.ContentControl = this.backstageViewClientControl4;
            this.backstageViewTabItem4.Name = "backstageViewTabItem4";
            // 
            // backstageViewTabItem5
            // 
            this.backstageViewTabItem5.Caption = "Save As";
            this.backstageViewTabItem5.ContentControl = this.backstageViewClientControl5;
            this.backstageViewTabItem5.Name = "backstageViewTabItem5";
            // 
            // backstageViewTabItem6
            // 
            this.backstageViewTabItem6.Caption = "Print";
            this.backstageViewTabItem6.ContentControl = this.backstageViewClientControl6;
            this.backstageViewTabItem6.Name = "backstageViewTabItem6";
            // 
            // backstageViewTabItem7
            // 
            this.backstageViewTabItem7.Caption = "Export";
            this.backstageViewTabItem7.ContentControl = this.backstageViewClientControl7;
            this.backstageViewTabItem7.Name = "backstageViewTabItem7";
            // 
            // backstageViewTabItem8
            // 
            this.backstageViewTabItem8.Caption = "Close";
            this.backstageViewTabItem8.ContentControl = this.backstageViewClientControl8;
            this.backstageViewTabItem8.Name = "backstageViewTabItem8";
            this.backstageViewTabItem8.Selected = true;
            // 
            // ribbonControl1
            // 
            this.ribbonControl1.ApplicationButtonDropDownControl = this.backstageViewControl1;
            this.ribbonControl1.CaptionBarItemLinks.Add(this.barSubItemVersion);
            this.ribbonControl1.ColorScheme = DevExpress.XtraBars.Ribbon.RibbonControlColorScheme.Gray;
            this.ribbonControl1.EmptyAreaImageOptions.ImagePadding = new System.Windows.Forms.Padding(18, 15, 18, 15);
            this.ribbonControl1.ExpandCollapseItem.Id = 0;
            this.ribbonControl1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barSubItemVersion,
            this.ribbonControl1.ExpandCollapseItem,
            this.ribbonControl1.SearchEditItem,
            this.bbiOpen,
            this.SkinGallery,
            this.bbiSimResume,
            this.bbiSimReserveRun,
            this.saveButton,
            this.kpiButton,
            this.bbiCSharp,
            this.bbiStationDistanceCalibration,
            this.barEditItem1,
            this.bbiLoadReport,
            this.beiReroutingIndicator,
            this.barButtonItemLogicType,
            this.barButtonItemInsertRegressionWeight,
            this.barButtonItemSaveSetting,
            this.barButtonItem4,
            this.barStaticItem2,
            this.barButtonItemSavedParameterLst,
            this.barButtonItemRegression,
            this.bbiRailSpeedComp,
            this.barButtonItemDL,
            this.barStaticItemRoutingType,
            this.barButtonItemAI20,
            this.barButtonItem1,
            this.barButtonItem5,
            this.SaveTime,
            this.SaveUse,
            this.bbiKPIView,
            this.bbiDebugView,
            this.bbiResultView,
            this.bts_STK_Logic,
            this.bbiSimControl,
            this.bbiConnectMES,
            this.bbiProductionReport,
            this.bbiCustomReport,
            this.barButtonItem6,
            this.bbiSaveData,
            this.bbiMultiSimControl,
            this.barButtonItem7,
            this.barButtonItemSim,
            this.barButtonItemEditor,
            this.bbl_NodeView_BT,
            this.bbl_ShortCutKey_BT,
            this.barButtonItem8,
            this.barButtonItem9,
            this.barButtonItem10,
            this.barButtonItem11,
            this.bbi_Console,
            this.DeadLock_BT,
            this.btn_throughput,
            this.SaveKPITS,
            this.bbtnSource,
            this.bciRetrieve,
            this.bciDNN,
            this.bbtnFeature,
            this.bbtnBTMatrix,
            this.bbtnStartAI,
            this.bciActivateAI,
            this.bciGenAIData,
            this.bbl_Log});
            this.ribbonControl1.Location = new System.Drawing.Point(0, 0);
            this.ribbonControl1.Margin = new System.Windows.Forms.Padding(2);
            this.ribbonControl1.MaxItemId = 238;
            this.ribbonControl1.Name = "ribbonControl1";
            this.ribbonControl1.OptionsMenuMinWidth = 202;
            this.ribbonControl1.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.rpModeling,
            this.rpAIAMHS});
            this.ribbonControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemZoomTrackBar1,
            this.SimEndCondiText,
            this.SimStateBarEdit,
            this.repositoryItemTextEdit1,
            this.repositoryItemTextEdit2,
            this.repositoryItemTimeEdit1,
            this.repositoryItemTimeEdit3,
            this.repositoryItemSpinEdit1,
            this.repositoryItemTimeEdit4,
            this.repositoryItemSpinEdit2,
            this.repositoryItemSpinEdit3,
            this.repositoryItemTextEditQueuedCommandCount,
            this.repositoryItemSpinEdit4,
            this.repositoryItemCheckedComboBoxEditSelectDisplay,
            this.repositoryItemRadioGroup1,
            this.repositoryItemSpinEdit5,
            this.repositoryItemToggleSwitch1,
            this.repositoryItemToggleSwitch2});
            this.ribbonControl1.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            this.ribbonControl1.Size = new System.Drawing.Size(1357, 160);
            this.ribbonControl1.StatusBar = this.ribbonStatusBar1;
            // 
            // barSubItemVersion
            // 
            this.barSubItemVersion.Id = 145;
            this.barSubItemVersion.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItem2)});
            this.barSubItemVersion.Name = "barSubItemVersion";
            // 
            // barStaticItem2
            // 
            this.barStaticItem2.Id = 146;
            this.barStaticItem2.Name = "barStaticItem2";
            // 
            // bbiOpen
            // 
            this.bbiOpen.Caption = "Open File";
            this.bbiOpen.Id = 32;
            this.bbiOpen.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiOpen.ImageOptions.SvgImage")));
            this.bbiOpen.Name = "bbiOpen";
            this.bbiOpen.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiOpenSimulationModel_ItemClick);
            // 
            // SkinGallery
            // 
            this.SkinGallery.Gallery.AllowHoverImages = true;
            this.SkinGallery.Gallery.ColumnCount = 4;
            this.SkinGallery.Gallery.FixedHoverImageSize = false;
            this.SkinGallery.Gallery.ImageSize = new System.Drawing.Size(16, 16);
            this.SkinGallery.Gallery.ItemCheckMode = DevExpress.XtraBars.Ribbon.Gallery.ItemCheckMode.SingleCheck;
            this.SkinGallery.Gallery.ItemImageLayout = DevExpress.Utils.Drawing.ImageLayoutMode.Squeeze;
            this.SkinGallery.Gallery.ItemImageLocation = DevExpress.Utils.Locations.Top;
            skinPaddingEdges1.Left = 8;
            skinPaddingEdges1.Right = 8;
            this.SkinGallery.Gallery.ItemImagePadding = skinPaddingEdges1;
            this.SkinGallery.Gallery.ScaleImages = DevExpress.Utils.DefaultBoolean.False;
            this.SkinGallery.Id = 38;
            this.SkinGallery.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("SkinGallery.ImageOptions.SvgImage")));
            this.SkinGallery.Name = "SkinGallery";
            // 
            // bbiSimResume
            // 
            this.bbiSimResume.Caption = "Resume";
            this.bbiSimResume.Id = 51;
            this.bbiSimResume.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiSimResume.ImageOptions.Image")));
            this.bbiSimResume.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiSimResume.ImageOptions.LargeImage")));
            this.bbiSimResume.Name = "bbiSimResume";
            this.bbiSimResume.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // bbiSimReserveRun
            // 
            this.bbiSimReserveRun.Caption = "Run";
            this.bbiSimReserveRun.Id = 54;
            this.bbiSimReserveRun.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiSimReserveRun.ImageOptions.Image")));
            this.bbiSimReserveRun.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiSimReserveRun.ImageOptions.LargeImage")));
            this.bbiSimReserveRun.Name = "bbiSimReserveRun";
            this.bbiSimReserveRun.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // saveButton
            // 
            this.saveButton.Id = 79;
            this.saveButton.Name = "saveButton";
            // 
            // kpiButton
            // 
            this.kpiButton.Id = 80;
            this.kpiButton.Name = "kpiButton";
            // 
            // bbiCSharp
            // 
            this.bbiCSharp.Caption = "Script";
            this.bbiCSharp.Enabled = false;
            this.bbiCSharp.Id = 24;
            this.bbiCSharp.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiCSharp.ImageOptions.Image")));
            this.bbiCSharp.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiCSharp.ImageOptions.LargeImage")));
            this.bbiCSharp.Name = "bbiCSharp";
            this.bbiCSharp.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiCSharp_ItemClick);
            // 
            // bbiStationDistanceCalibration
            // 
            this.bbiStationDistanceCalibration.Id = 124;
            this.bbiStationDistanceCalibration.Name = "bbiStationDistanceCalibration";
            // 
            // barEditItem1
            // 
            this.barEditItem1.Caption = "barEditItem1";
            this.barEditItem1.Edit = this.repositoryItemTextEdit3;
            this.barEditItem1.Id = 101;
            this.barEditItem1.Name = "barEditItem1";
            // 
            // bbiLoadReport
            // 
            this.bbiLoadReport.Caption = "KPI Report";
            this.bbiLoadReport.Id = 123;
            this.bbiLoadReport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiLoadReport.ImageOptions.SvgImage")));
            this.bbiLoadReport.Name = "bbiLoadReport";
            this.bbiLoadReport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiLoadReport_ItemClick);
            // 
            // beiReroutingIndicator
            // 
            this.beiReroutingIndicator.Caption = "Rerouting Indicator(sec)";
            this.beiReroutingIndicator.Edit = this.repositoryItemSpinEdit3;
            this.beiReroutingIndicator.Id = 128;
            this.beiReroutingIndicator.Name = "beiReroutingIndicator";
            // 
            // repositoryItemSpinEdit3
            // 
            this.repositoryItemSpinEdit3.AutoHeight = false;
            this.repositoryItemSpinEdit3.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEdit3.MaxValue = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.repositoryItemSpinEdit3.Name = "repositoryItemSpinEdit3";
            this.repositoryItemSpinEdit3.NullText = "10";
            // 
            // barButtonItemLogicType
            // 
            this.barButtonItemLogicType.Caption = "Select Routing Logic";
            this.barButtonItemLogicType.Enabled = false;
            this.barButtonItemLogicType.Id = 136;
            this.barButtonItemLogicType.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItemLogicType.ImageOptions.Image")));
            this.barButtonItemLogicType.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItemLogicType.ImageOptions.LargeImage")));
            this.barButtonItemLogicType.Name = "barButtonItemLogicType";
            // 
            // barButtonItemInsertRegressionWeight
            // 
            this.barButtonItemInsertRegressionWeight.Caption = "Setting regression weight";
            this.barButtonItemInsertRegressionWeight.Enabled = false;
            this.barButtonItemInsertRegressionWeight.Id = 139;
            this.barButtonItemInsertRegressionWeight.Name = "barButtonItemInsertRegressionWeight";
            // 
            // barButtonItemSaveSetting
            // 
            this.barButtonItemSaveSetting.Caption = "Save Setting";
            this.barButtonItemSaveSetting.Enabled = false;
            this.barButtonItemSaveSetting.Id = 140;
            this.barButtonItemSaveSetting.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItemSaveSetting.ImageOptions.Image")));
            this.barButtonItemSaveSetting.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItemSaveSetting.ImageOptions.LargeImage")));
            this.barButtonItemSaveSetting.Name = "barButtonItemSaveSetting";
            this.barButtonItemSaveSetting.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemSaveSetting_ItemClick_1);
            // 
            // barButtonItem4
            // 
            this.barButtonItem4.Caption = "ZCU";
            this.barButtonItem4.Id = 143;
            this.barButtonItem4.Name = "barButtonItem4";
            // 
            // barButtonItemSavedParameterLst
            // 
            this.barButtonItemSavedParameterLst.Caption = "Saved Parameter List";
            this.barButtonItemSavedParameterLst.Enabled = false;
            this.barButtonItemSavedParameterLst.Id = 147;
            this.barButtonItemSavedParameterLst.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItemSavedParameterLst.ImageOptions.Image")));
            this.barButtonItemSavedParameterLst.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItemSavedParameterLst.ImageOptions.LargeImage")));
            this.barButtonItemSavedParameterLst.Name = "barButtonItemSavedParameterLst";
            // 
            // barButtonItemRegression
            // 
            this.barButtonItemRegression.Caption = "Regression";
            this.barButtonItemRegression.Enabled = false;
            this.barButtonItemRegression.Id = 148;
            this.barButtonItemRegression.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItemRegression.ImageOptions.Image")));
            this.barButtonItemRegression.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItemRegression.ImageOptions.LargeImage")));
            this.barButtonItemRegression.Name = "barButtonItemRegression";
            // 
            // bbiRailSpeedComp
            // 
            this.bbiRailSpeedComp.Caption = "Rail Speed Comparison";
            this.bbiRailSpeedComp.Enabled = false;
            this.bbiRailSpeedComp.Id = 161;
            this.bbiRailSpeedComp.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiRailSpeedComp.ImageOptions.SvgImage")));
            this.bbiRailSpeedComp.Name = "bbiRailSpeedComp";
            // 
            // barButtonItemDL
            // 
            this.barButtonItemDL.Caption = "Deep Learning";
            this.barButtonItemDL.Enabled = false;
            this.barButtonItemDL.Id = 165;
            this.barButtonItemDL.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItemDL.ImageOptions.Image")));
            this.barButtonItemDL.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItemDL.ImageOptions.LargeImage")));
            this.barButtonItemDL.Name = "barButtonItemDL";
            // 
            // barStaticItemRoutingType
            // 
            this.barStaticItemRoutingType.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            this.barStaticItemRoutingType.Caption = "Script";
            this.barStaticItemRoutingType.Id = 166;
            this.barStaticItemRoutingType.ItemAppearance.Normal.ForeColor = System.Drawing.Color.Black;
            this.barStaticItemRoutingType.ItemAppearance.Normal.Options.UseForeColor = true;
            this.barStaticItemRoutingType.Name = "barStaticItemRoutingType";
            // 
            // barButtonItemAI20
            // 
            this.barButtonItemAI20.Caption = "AI 2.0 Off";
            this.barButtonItemAI20.Enabled = false;
            this.barButtonItemAI20.Id = 177;
            this.barButtonItemAI20.Name = "barButtonItemAI20";
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "barButtonItem1";
            this.barButtonItem1.Id = 179;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // barButtonItem5
            // 
            this.barButtonItem5.Caption = "barButtonItem5";
            this.barButtonItem5.Id = 179;
            this.barButtonItem5.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItem5.ImageOptions.Image")));
            this.barButtonItem5.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItem5.ImageOptions.LargeImage")));
            this.barButtonItem5.Name = "barButtonItem5";
            // 
            // SaveTime
            // 
            this.SaveTime.Caption = "Save Period(s)";
            this.SaveTime.Edit = this.repositoryItemSpinEdit5;
            this.SaveTime.EditValue = 60D;
            this.SaveTime.Id = 185;
            this.SaveTime.Name = "SaveTime";
            // 
            // repositoryItemSpinEdit5
            // 
            this.repositoryItemSpinEdit5.AutoHeight = false;
            this.repositoryItemSpinEdit5.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEdit5.Name = "repositoryItemSpinEdit5";
            // 
            // SaveUse
            // 
            this.SaveUse.Caption = "Save Mode";
            this.SaveUse.Enabled = false;
            this.SaveUse.Id = 188;
            this.SaveUse.Name = "SaveUse";
            this.SaveUse.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.SaveUse_CheckedChanged);
            // 
            // bbiKPIView
            // 
            this.bbiKPIView.Caption = "KPI";
            this.bbiKPIView.Id = 191;
            this.bbiKPIView.Name = "bbiKPIView";
            this.bbiKPIView.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiKPIView_ItemClick);
            // 
            // bbiDebugView
            // 
            this.bbiDebugView.Id = 210;
            this.bbiDebugView.Name = "bbiDebugView";
            // 
            // bbiResultView
            // 
            this.bbiResultView.Caption = "Result";
            this.bbiResultView.Id = 193;
            this.bbiResultView.Name = "bbiResultView";
            // 
            // bts_STK_Logic
            // 
            this.bts_STK_Logic.Caption = "STK Logic ";
            this.bts_STK_Logic.Id = 194;
            this.bts_STK_Logic.Name = "bts_STK_Logic";
            // 
            // bbiSimControl
            // 
            this.bbiSimControl.Caption = "Simulation ControlPanel";
            this.bbiSimControl.Enabled = false;
            this.bbiSimControl.Id = 195;
            this.bbiSimControl.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiSimControl.ImageOptions.Image")));
            this.bbiSimControl.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiSimControl.ImageOptions.LargeImage")));
            this.bbiSimControl.Name = "bbiSimControl";
            this.bbiSimControl.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiSimControl_ItemClick);
            // 
            // bbiConnectMES
            // 
            this.bbiConnectMES.Caption = "MES";
            this.bbiConnectMES.Enabled = false;
            this.bbiConnectMES.Id = 196;
            this.bbiConnectMES.Name = "bbiConnectMES";
            this.bbiConnectMES.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiConnectMES_ItemClick);
            // 
            // bbiProductionReport
            // 
            this.bbiProductionReport.Id = 219;
            this.bbiProductionReport.Name = "bbiProductionReport";
            // 
            // bbiCustomReport
            // 
            this.bbiCustomReport.Id = 208;
            this.bbiCustomReport.Name = "bbiCustomReport";
            // 
            // barButtonItem6
            // 
            this.barButtonItem6.Caption = "Recipe";
            this.barButtonItem6.Enabled = false;
            this.barButtonItem6.Id = 206;
            this.barButtonItem6.Name = "barButtonItem6";
            // 
            // bbiSaveData
            // 
            this.bbiSaveData.Caption = "Save Data";
            this.bbiSaveData.Enabled = false;
            this.bbiSaveData.Id = 206;
            this.bbiSaveData.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiSaveData.ImageOptions.SvgImage")));
            this.bbiSaveData.Name = "bbiSaveData";
            this.bbiSaveData.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiSaveData_ItemClick);
            // 
            // bbiMultiSimControl
            // 
            this.bbiMultiSimControl.Caption = "Multi Sim ControlPanel";
            this.bbiMultiSimControl.Enabled = false;
            this.bbiMultiSimControl.Hint = "Simulate with continuous conditions";
            this.bbiMultiSimControl.Id = 207;
            this.bbiMultiSimControl.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiMultiSimControl.ImageOptions.Image")));
            this.bbiMultiSimControl.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiMultiSimControl.ImageOptions.LargeImage")));
            this.bbiMultiSimControl.Name = "bbiMultiSimControl";
            this.bbiMultiSimControl.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.bbiMultiSimControl.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiMultiSimControl_ItemClick);
            // 
            // barButtonItem7
            // 
            this.barButtonItem7.Caption = "Save";
            this.barButtonItem7.Id = 209;
            this.barButtonItem7.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItem7.ImageOptions.Image")));
            this.barButtonItem7.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItem7.ImageOptions.LargeImage")));
            this.barButtonItem7.Name = "barButtonItem7";
            this.barButtonItem7.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem7_ItemClick);
            // 
            // barButtonItemSim
            // 
            this.barButtonItemSim.Caption = "Simulation";
            this.barButtonItemSim.Id = 211;
            this.barButtonItemSim.Name = "barButtonItemSim";
            this.barButtonItemSim.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemSim_ItemClick);
            // 
            // barButtonItemEditor
            // 
            this.barButtonItemEditor.Caption = "Editor";
            this.barButtonItemEditor.Id = 212;
            this.barButtonItemEditor.Name = "barButtonItemEditor";
            this.barButtonItemEditor.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemEditor_ItemClick);
            // 
            // bbl_NodeView_BT
            // 
            this.bbl_NodeView_BT.Caption = "NodeView";
            this.bbl_NodeView_BT.Id = 213;
            this.bbl_NodeView_BT.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbl_NodeView_BT.ImageOptions.Image")));
            this.bbl_NodeView_BT.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbl_NodeView_BT.ImageOptions.LargeImage")));
            this.bbl_NodeView_BT.Name = "bbl_NodeView_BT";
            this.bbl_NodeView_BT.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.bbl_NodeView_BT.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbl_NodeView_BT_ItemClick);
            // 
            // bbl_ShortCutKey_BT
            // 
            this.bbl_ShortCutKey_BT.Caption = "Key\r\nInformation";
            this.bbl_ShortCutKey_BT.Id = 214;
            this.bbl_ShortCutKey_BT.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbl_ShortCutKey_BT.ImageOptions.SvgImage")));
            this.bbl_ShortCutKey_BT.Name = "bbl_ShortCutKey_BT";
            this.bbl_ShortCutKey_BT.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbl_ShortCutKey_BT_ItemClick);
            // 
            // barButtonItem8
            // 
            this.barButtonItem8.Caption = "RawData View";
            this.barButtonItem8.Id = 215;
            this.barButtonItem8.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("barButtonItem8.ImageOptions.SvgImage")));
            this.barButtonItem8.Name = "barButtonItem8";
            this.barButtonItem8.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.barButtonItem8.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem8_ItemClick);
            // 
            // barButtonItem9
            // 
            this.barButtonItem9.Caption = "Edit Script";
            this.barButtonItem9.Enabled = false;
            this.barButtonItem9.Id = 216;
            this.barButtonItem9.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItem9.ImageOptions.Image")));
            this.barButtonItem9.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItem9.ImageOptions.LargeImage")));
            this.barButtonItem9.Name = "barButtonItem9";
            this.barButtonItem9.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.barButtonItem9.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem9_ItemClick);
            // 
            // barButtonItem10
            // 
            this.barButtonItem10.Caption = "Manual";
            this.barButtonItem10.Id = 217;
            this.barButtonItem10.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItem10.ImageOptions.Image")));
            this.barButtonItem10.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItem10.ImageOptions.LargeImage")));
            this.barButtonItem10.Name = "barButtonItem10";
            this.barButtonItem10.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.barButtonItem10.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem10_ItemClick);
            // 
            // barButtonItem11
            // 
            this.barButtonItem11.Caption = "Version";
            this.barButtonItem11.Id = 218;
            this.barButtonItem11.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItem11.ImageOptions.Image")));
            this.barButtonItem11.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItem11.ImageOptions.LargeImage")));
            this.barButtonItem11.Name = "barButtonItem11";
            this.barButtonItem11.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem11_ItemClick);
            // 
            // bbi_Console
            // 
            this.bbi_Console.Caption = "Console ( Develop )";
            this.bbi_Console.Id = 220;
            this.bbi_Console.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbi_Console.ImageOptions.SvgImage")));
            this.bbi_Console.Name = "bbi_Console";
            this.bbi_Console.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.bbi_Console.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbi_Console_ItemClick);
            // 
            // DeadLock_BT
            // 
            this.DeadLock_BT.Caption = "DeadlockTime";
            this.DeadLock_BT.Id = 222;
            this.DeadLock_BT.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("DeadLock_BT.ImageOptions.SvgImage")));
            this.DeadLock_BT.Name = "DeadLock_BT";
            this.DeadLock_BT.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DeadLock_BT_ItemClick);
            // 
            // btn_throughput
            // 
            this.btn_throughput.Caption = "throughput";
            this.btn_throughput.Enabled = false;
            this.btn_throughput.Id = 223;
            this.btn_throughput.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("btn_throughput.ImageOptions.SvgImage")));
            this.btn_throughput.Name = "btn_throughput";
            this.btn_throughput.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btn_throughput_ItemClick);
            // 
            // SaveKPITS
            // 
            this.SaveKPITS.Caption = "Save KPI";
            this.SaveKPITS.Enabled = false;
            this.SaveKPITS.Id = 224;
            this.SaveKPITS.Name = "SaveKPITS";
            // 
            // bbtnSource
            // 
            this.bbtnSource.Caption = "Select DataSource";
            this.bbtnSource.Enabled = false;
            this.bbtnSource.Id = 225;
            this.bbtnSource.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbtnSource.ImageOptions.SvgImage")));
            this.bbtnSource.Name = "bbtnSource";
            this.bbtnSource.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbtnSource_ItemClick);
            // 
            // bciRetrieve
            // 
            this.bciRetrieve.Caption = "Retrieval Mode";
            this.bciRetrieve.Enabled = false;
            this.bciRetrieve.Id = 226;
            this.bciRetrieve.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bciRetrieve.ImageOptions.SvgImage")));
            this.bciRetrieve.Name = "bciRetrieve";
            this.bciRetrieve.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.InferenceModel_ItemClick);
            // 
            // bciDNN
            // 
            this.bciDNN.Caption = "Neural Network Mode";
            this.bciDNN.Enabled = false;
            this.bciDNN.Id = 227;
            this.bciDNN.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bciDNN.ImageOptions.SvgImage")));
            this.bciDNN.Name = "bciDNN";
            this.bciDNN.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.InferenceModel_ItemClick);
            // 
            // bbtnFeature
            // 
            this.bbtnFeature.Caption = "Select Feature";
            this.bbtnFeature.Enabled = false;
            this.bbtnFeature.Id = 228;
            this.bbtnFeature.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbtnFeature.ImageOptions.SvgImage")));
            this.bbtnFeature.Name = "bbtnFeature";
            // 
            // bbtnBTMatrix
            // 
            this.bbtnBTMatrix.Caption = "BT-Matrix";
            this.bbtnBTMatrix.Enabled = false;
            this.bbtnBTMatrix.Id = 229;
            this.bbtnBTMatrix.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbtnBTMatrix.ImageOptions.SvgImage")));
            this.bbtnBTMatrix.Name = "bbtnBTMatrix";
            // 
            // bbtnStartAI
            // 
            this.bbtnStartAI.Caption = "Start AMHS AI";
            this.bbtnStartAI.Id = 234;
            this.bbtnStartAI.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbtnStartAI.ImageOptions.Image")));
            this.bbtnStartAI.Name = "bbtnStartAI";
            this.bbtnStartAI.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbtnStartAI_ItemClick);
            // 
            // bciActivateAI
            // 
            this.bciActivateAI.Caption = "Activate AI";
            this.bciActivateAI.Enabled = false;
            this.bciActivateAI.Id = 235;
            this.bciActivateAI.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bciActivateAI.ImageOptions.Image")));
            this.bciActivateAI.Name = "bciActivateAI";
            this.bciActivateAI.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.bciActivateAI_CheckedChanged);
            // 
            // bciGenAIData
            // 
            this.bciGenAIData.Caption = "Generate AI Data";
            this.bciGenAIData.Id = 236;
            this.bciGenAIData.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bciGenAIData.ImageOptions.SvgImage")));
            this.bciGenAIData.Name = "bciGenAIData";
            this.bciGenAIData.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.bciGenAIData_CheckedChanged);
            // 
            // bbl_Log
            // 
            this.bbl_Log.Caption = "Log";
            this.bbl_Log.Id = 237;
            this.bbl_Log.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbl_Log.ImageOptions.SvgImage")));
            this.bbl_Log.Name = "bbl_Log";
            this.bbl_Log.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbl_Log_ItemClick);
            // 
            // rpModeling
            // 
            this.rpModeling.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroup7,
            this.ribbonPageGroup2,
            this.ribbonPageGroup13,
            this.ribbonPageGroup11,
            this.RibbonAnalysis,
            this.ribbonPageGroup4,
            this.ribbonPageGroup5,
            this.ribbonPageGroup6,
            this.Throughput});
            this.rpModeling.Name = "rpModeling";
            this.rpModeling.Text = "Main";
            // 
            // ribbonPageGroup7
            // 
            this.ribbonPageGroup7.CaptionButtonVisible = DevExpress.Utils.DefaultBoolean.False;
            this.ribbonPageGroup7.ItemLinks.Add(this.bbiOpen);
            this.ribbonPageGroup7.Name = "ribbonPageGroup7";
            this.ribbonPageGroup7.Text = "Files";
            // 
            // ribbonPageGroup2
            // 
            this.ribbonPageGroup2.ItemLinks.Add(this.bbiConnectMES);
            this.ribbonPageGroup2.ItemLinks.Add(this.bbiCSharp);
            this.ribbonPageGroup2.ItemLinks.Add(this.barButtonItem6);
            this.ribbonPageGroup2.Name = "ribbonPageGroup2";
            this.ribbonPageGroup2.Text = "Settings";
            this.ribbonPageGroup2.Visible = false;
            // 
            // ribbonPageGroup13
            // 
            this.ribbonPageGroup13.CaptionButtonVisible = DevExpress.Utils.DefaultBoolean.False;
            this.ribbonPageGroup13.ItemLinks.Add(this.bbiSimControl);
            this.ribbonPageGroup13.ItemLinks.Add(this.bbiMultiSimControl);
            this.ribbonPageGroup13.Name = "ribbonPageGroup13";
            this.ribbonPageGroup13.Text = "Simulation";
            // 
            // ribbonPageGroup11
            // 
            this.ribbonPageGroup11.ItemLinks.Add(this.barButtonItem7);
            this.ribbonPageGroup11.ItemLinks.Add(this.SaveUse);
            this.ribbonPageGroup11.ItemLinks.Add(this.SaveKPITS);
            this.ribbonPageGroup11.Name = "ribbonPageGroup11";
            this.ribbonPageGroup11.Text = "Result";
            this.ribbonPageGroup11.Visible = false;
            // 
            // RibbonAnalysis
            // 
            this.RibbonAnalysis.ItemLinks.Add(this.bbiSaveData);
            this.RibbonAnalysis.ItemLinks.Add(this.bbiLoadReport);
            this.RibbonAnalysis.ItemLinks.Add(this.barButtonItem8);
            this.RibbonAnalysis.ItemLinks.Add(this.barButtonItem9);
            this.RibbonAnalysis.ItemLinks.Add(this.bbi_Console);
            this.RibbonAnalysis.Name = "RibbonAnalysis";
            this.RibbonAnalysis.Text = "Analysis";
            // 
            // ribbonPageGroup4
            // 
            this.ribbonPageGroup4.ItemLinks.Add(this.bbl_NodeView_BT);
            this.ribbonPageGroup4.ItemLinks.Add(this.bbl_ShortCutKey_BT);
            this.ribbonPageGroup4.Name = "ribbonPageGroup4";
            this.ribbonPageGroup4.Text = "View";
            // 
            // ribbonPageGroup5
            // 
            this.ribbonPageGroup5.ItemLinks.Add(this.barButtonItem10);
            this.ribbonPageGroup5.ItemLinks.Add(this.barButtonItem11);
            this.ribbonPageGroup5.Name = "ribbonPageGroup5";
            this.ribbonPageGroup5.Text = "Info";
            // 
            // ribbonPageGroup6
            // 
            this.ribbonPageGroup6.AllowTextClipping = false;
            this.ribbonPageGroup6.ItemLinks.Add(this.DeadLock_BT);
            this.ribbonPageGroup6.Name = "ribbonPageGroup6";
            this.ribbonPageGroup6.Text = "Settings";
            this.ribbonPageGroup6.Visible = false;
            // 
            // Throughput
            // 
            this.Throughput.AllowTextClipping = false;
            this.Throughput.ItemLinks.Add(this.btn_throughput);
            this.Throughput.Name = "Throughput";
            this.Throughput.Text = "Throughput";
            this.Throughput.Visible = false;
            // 
            // rpAIAMHS
            // 
            this.rpAIAMHS.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.rpgSetting,
            this.rpgModel,
            this.rpgData,
            this.rpgFeature});
            this.rpAIAMHS.Name = "rpAIAMHS";
            this.rpAIAMHS.Text = "AI AMHS";
            this.rpAIAMHS.Visible = false;
            // 
            // rpgSetting
            // 
            this.rpgSetting.ItemLinks.Add(this.bbtnStartAI);
            this.rpgSetting.ItemLinks.Add(this.bciActivateAI);
            this.rpgSetting.Name = "rpgSetting";
            this.rpgSetting.Text = "Setting";
            // 
            // rpgModel
            // 
            this.rpgModel.AllowTextClipping = false;
            this.rpgModel.ItemLinks.Add(this.bciRetrieve);
            this.rpgModel.ItemLinks.Add(this.bciDNN);
            this.rpgModel.Name = "rpgModel";
            this.rpgModel.Text = "Inference Modeling";
            // 
            // rpgData
            // 
            this.rpgData.AllowTextClipping = false;
            this.rpgData.ItemLinks.Add(this.bbtnSource);
            this.rpgData.Name = "rpgData";
            this.rpgData.Text = "Retrieval Data";
            // 
            // rpgFeature
            // 
            this.rpgFeature.AllowTextClipping = false;
            this.rpgFeature.ItemLinks.Add(this.bbtnBTMatrix);
            this.rpgFeature.ItemLinks.Add(this.bbtnFeature);
            this.rpgFeature.ItemLinks.Add(this.bciGenAIData);
            this.rpgFeature.Name = "rpgFeature";
            this.rpgFeature.Text = "Data Analysis";
            // 
            // repositoryItemZoomTrackBar1
            // 
            this.repositoryItemZoomTrackBar1.LargeChange = 10;
            this.repositoryItemZoomTrackBar1.Maximum = 1000;
            this.repositoryItemZoomTrackBar1.Minimum = 1;
            this.repositoryItemZoomTrackBar1.EditValueChangedDelay = 50;
            this.repositoryItemZoomTrackBar1.Name = "repositoryItemZoomTrackBar1";
            // 
            // SimEndCondiText
            // 
            this.SimEndCondiText.Appearance.Options.UseTextOptions = true;
            this.SimEndCondiText.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.SimEndCondiText.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.SimEndCondiText.AutoHeight = false;
            this.SimEndCondiText.Name = "SimEndCondiText";
            // 
            // SimStateBarEdit
            // 
            this.SimStateBarEdit.Appearance.Options.UseTextOptions = true;
            this.SimStateBarEdit.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.SimStateBarEdit.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.SimStateBarEdit.AutoHeight = false;
            this.SimStateBarEdit.Name = "SimStateBarEdit";
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.AutoHeight = false;
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // repositoryItemTextEdit2
            // 
            this.repositoryItemTextEdit2.AutoHeight = false;
            this.repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
            // 
            // repositoryItemTimeEdit1
            // 
            this.repositoryItemTimeEdit1.AutoHeight = false;
            this.repositoryItemTimeEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemTimeEdit1.Mask.EditMask = "HH:mm:ss";
            this.repositoryItemTimeEdit1.Name = "repositoryItemTimeEdit1";
            // 
            // repositoryItemTimeEdit3
            // 
            this.repositoryItemTimeEdit3.AutoHeight = false;
            this.repositoryItemTimeEdit3.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemTimeEdit3.Mask.EditMask = "yyyy/MM/dd HH:mm:ss";
            this.repositoryItemTimeEdit3.Name = "repositoryItemTimeEdit3";
            // 
            // repositoryItemSpinEdit1
            // 
            this.repositoryItemSpinEdit1.AutoHeight = false;
            this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEdit1.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
            this.repositoryItemSpinEdit1.ReadOnly = true;
            // 
            // repositoryItemTimeEdit4
            // 
            this.repositoryItemTimeEdit4.AutoHeight = false;
            this.repositoryItemTimeEdit4.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemTimeEdit4.Mask.EditMask = "yyyy/MM/dd HH:mm:ss";
            this.repositoryItemTimeEdit4.Name = "repositoryItemTimeEdit4";
            // 
            // repositoryItemSpinEdit2
            // 
            this.repositoryItemSpinEdit2.AutoHeight = false;
            this.repositoryItemSpinEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEdit2.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.repositoryItemSpinEdit2.Name = "repositoryItemSpinEdit2";
            // 
            // repositoryItemTextEditQueuedCommandCount
            // 
            this.repositoryItemTextEditQueuedCommandCount.AutoHeight = false;
            this.repositoryItemTextEditQueuedCommandCount.Name = "repositoryItemTextEditQueuedCommandCount";
            // 
            // repositoryItemSpinEdit4
            // 
            this.repositoryItemSpinEdit4.AutoHeight = false;
            this.repositoryItemSpinEdit4.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEdit4.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.repositoryItemSpinEdit4.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.repositoryItemSpinEdit4.Name = "repositoryItemSpinEdit4";
            this.repositoryItemSpinEdit4.ReadOnly = true;
            // 
            // repositoryItemCheckedComboBoxEditSelectDisplay
            // 
            this.repositoryItemCheckedComboBoxEditSelectDisplay.AllowMultiSelect = true;
            this.repositoryItemCheckedComboBoxEditSelectDisplay.AutoHeight = false;
            this.repositoryItemCheckedComboBoxEditSelectDisplay.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemCheckedComboBoxEditSelectDisplay.Items.AddRange(new DevExpress.XtraEditors.Controls.CheckedListBoxItem[] {
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Grid", "Visible Grid"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Direction", "Line Direction")});
            this.repositoryItemCheckedComboBoxEditSelectDisplay.Name = "repositoryItemCheckedComboBoxEditSelectDisplay";
            this.repositoryItemCheckedComboBoxEditSelectDisplay.EditValueChanged += new System.EventHandler(this.repositoryItemCheckedComboBoxEditSelectDisplay_EditValueChanged);
            // 
            // repositoryItemRadioGroup1
            // 
            this.repositoryItemRadioGroup1.Name = "repositoryItemRadioGroup1";
            // 
            // repositoryItemToggleSwitch1
            // 
            this.repositoryItemToggleSwitch1.AutoHeight = false;
            this.repositoryItemToggleSwitch1.Name = "repositoryItemToggleSwitch1";
            this.repositoryItemToggleSwitch1.OffText = "Off";
            this.repositoryItemToggleSwitch1.OnText = "On";
            // 
            // repositoryItemToggleSwitch2
            // 
            this.repositoryItemToggleSwitch2.AutoHeight = false;
            this.repositoryItemToggleSwitch2.Name = "repositoryItemToggleSwitch2";
            this.repositoryItemToggleSwitch2.OffText = "Off";
            this.repositoryItemToggleSwitch2.OnText = "On";
            // 
            // ribbonStatusBar1
            // 
            this.ribbonStatusBar1.Location = new System.Drawing.Point(0, 520);
            this.ribbonStatusBar1.Margin = new System.Windows.Forms.Padding(2);
            this.ribbonStatusBar1.Name = "ribbonStatusBar1";
            this.ribbonStatusBar1.Ribbon = this.ribbonControl1;
            this.ribbonStatusBar1.Size = new System.Drawing.Size(1357, 24);
            // 
            // ribbonPage2
            // 
            this.ribbonPage2.Name = "ribbonPage2";
            this.ribbonPage2.Text = "ribbonPage2";
            // 
            // DockingPaneMng
            // 
            this.DockingPaneMng.Form = this;
            this.DockingPaneMng.HiddenPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] {
            this.ToolBoxPanel});
            this.DockingPaneMng.RootPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] {
            this.panelContainer1,
            this.ListPanel});
            this.DockingPaneMng.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "DevExpress.XtraBars.StandaloneBarDockControl",
            "System.Windows.Forms.StatusBar",
            "System.Windows.Forms.MenuStrip",
            "System.Windows.Forms.StatusStrip",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonControl",
            "DevExpress.XtraBars.Navigation.OfficeNavigationBar",
            "DevExpress.XtraBars.Navigation.TileNavPane",
            "DevExpress.XtraBars.TabFormControl",
            "DevExpress.XtraBars.FluentDesignSystem.FluentDesignFormControl"});
            // 
            // ToolBoxPanel
            // 
            this.ToolBoxPanel.Controls.Add(this.controlContainer1);
            this.ToolBoxPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
            this.ToolBoxPanel.ID = new System.Guid("25bbdc91-6716-4dc4-bf51-8934f819b6c2");
            this.ToolBoxPanel.Location = new System.Drawing.Point(90, 73);
            this.ToolBoxPanel.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.ToolBoxPanel.Name = "ToolBoxPanel";
            this.ToolBoxPanel.OriginalSize = new System.Drawing.Size(214, 178);
            this.ToolBoxPanel.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Left;
            this.ToolBoxPanel.SavedIndex = 2;
            this.ToolBoxPanel.Size = new System.Drawing.Size(131, 267);
            this.ToolBoxPanel.Text = "Too Box";
            this.ToolBoxPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
            // 
            // controlContainer1
            // 
            this.controlContainer1.Controls.Add(this.accordionControl1);
            this.controlContainer1.Location = new System.Drawing.Point(3, 11);
            this.controlContainer1.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.controlContainer1.Name = "controlContainer1";
            this.controlContainer1.Size = new System.Drawing.Size(125, 254);
            this.controlContainer1.TabIndex = 0;
            // 
            // accordionControl1
            // 
            this.accordionControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.accordionControl1.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
            this.accElementRailLine});
            this.accordionControl1.Location = new System.Drawing.Point(0, 0);
            this.accordionControl1.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.accordionControl1.Name = "accordionControl1";
            this.accordionControl1.OptionsMinimizing.AllowMinimizeMode = DevExpress.Utils.DefaultBoolean.True;
            this.accordionControl1.Size = new System.Drawing.Size(125, 254);
            this.accordionControl1.TabIndex = 0;
            this.accordionControl1.ViewType = DevExpress.XtraBars.Navigation.AccordionControlViewType.HamburgerMenu;
            // 
            // accElementRailLine
            // 
            this.accElementRailLine.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
            this.accElementPoint,
            this.accElementPort});
            this.accElementRailLine.Expanded = true;
            this.accElementRailLine.Name = "accElementRailLine";
            this.accElementRailLine.Text = "RailLine";
            // 
            // accElementPoint
            // 
            this.accElementPoint.Name = "accElementPoint";
            this.accElementPoint.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
            this.accElementPoint.Text = "Point";
            // 
            // accElementPort
            // 
            this.accElementPort.Name = "accElementPort";
            this.accElementPort.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
            this.accElementPort.Text = "Port";
            // 
            // panelContainer1
            // 
            this.panelContainer1.Controls.Add(this.FabListPanel);
            this.panelContainer1.Controls.Add(this.TreePanel);
            this.panelContainer1.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
            this.panelContainer1.ID = new System.Guid("0f9f22e1-8452-4596-bd8d-036225eeee47");
            this.panelContainer1.Location = new System.Drawing.Point(0, 160);
            this.panelContainer1.Margin = new System.Windows.Forms.Padding(2);
            this.panelContainer1.Name = "panelContainer1";
            this.panelContainer1.OriginalSize = new System.Drawing.Size(146, 228);
            this.panelContainer1.Size = new System.Drawing.Size(146, 360);
            this.panelContainer1.Text = "panelContainer1";
            // 
            // FabListPanel
            // 
            this.FabListPanel.Controls.Add(this.controlContainer3);
            this.FabListPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
            this.FabListPanel.ID = new System.Guid("cd59c4f0-853e-4141-be77-e7a68c9141d1");
            this.FabListPanel.Location = new System.Drawing.Point(0, 0);
            this.FabListPanel.Margin = new System.Windows.Forms.Padding(2);
            this.FabListPanel.Name = "FabListPanel";
            this.FabListPanel.Options.AllowFloating = false;
            this.FabListPanel.Options.ShowCloseButton = false;
            this.FabListPanel.OriginalSize = new System.Drawing.Size(146, 151);
            this.FabListPanel.Size = new System.Drawing.Size(146, 151);
            this.FabListPanel.Text = "Node Info.";
            // 
            // controlContainer3
            // 
            this.controlContainer3.Controls.Add(this.Eqp_TreeList);
            this.controlContainer3.Location = new System.Drawing.Point(3, 26);
            this.controlContainer3.Margin = new System.Windows.Forms.Padding(2);
            this.controlContainer3.Name = "controlContainer3";
            this.controlContainer3.Size = new System.Drawing.Size(139, 121);
            this.controlContainer3.TabIndex = 0;
            // 
            // Eqp_TreeList
            // 
            this.Eqp_TreeList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Eqp_TreeList.FixedLineWidth = 1;
            this.Eqp_TreeList.HorzScrollStep = 2;
            this.Eqp_TreeList.Location = new System.Drawing.Point(0, 0);
            this.Eqp_TreeList.Margin = new System.Windows.Forms.Padding(2);
            this.Eqp_TreeList.MenuManager = this.ribbonControl1;
            this.Eqp_TreeList.MinWidth = 16;
            this.Eqp_TreeList.Name = "Eqp_TreeList";
            this.Eqp_TreeList.Size = new System.Drawing.Size(139, 121);
            this.Eqp_TreeList.TabIndex = 1;
            this.Eqp_TreeList.TreeLevelWidth = 13;
            // 
            // TreePanel
            // 
            this.TreePanel.Controls.Add(this.controlContainer2);
            this.TreePanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
            this.TreePanel.FloatVertical = true;
            this.TreePanel.ID = new System.Guid("0ae4fbb4-582e-40c8-a828-f2de23d6b276");
            this.TreePanel.Location = new System.Drawing.Point(0, 151);
            this.TreePanel.Margin = new System.Windows.Forms.Padding(2);
            this.TreePanel.Name = "TreePanel";
            this.TreePanel.Options.AllowFloating = false;
            this.TreePanel.Options.ShowCloseButton = false;
            this.TreePanel.OriginalSize = new System.Drawing.Size(146, 209);
            this.TreePanel.Size = new System.Drawing.Size(146, 209);
            this.TreePanel.Text = "Node";
            // 
            // controlContainer2
            // 
            this.controlContainer2.Controls.Add(this.treeListNodeStatus);
            this.controlContainer2.Location = new System.Drawing.Point(3, 26);
            this.controlContainer2.Margin = new System.Windows.Forms.Padding(2);
            this.controlContainer2.Name = "controlContainer2";
            this.controlContainer2.Size = new System.Drawing.Size(139, 180);
            this.controlContainer2.TabIndex = 0;
            // 
            // treeListNodeStatus
            // 
            this.treeListNodeStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeListNodeStatus.FixedLineWidth = 1;
            this.treeListNodeStatus.HorzScrollStep = 2;
            this.treeListNodeStatus.Location = new System.Drawing.Point(0, 0);
            this.treeListNodeStatus.Margin = new System.Windows.Forms.Padding(2);
            this.treeListNodeStatus.MenuManager = this.ribbonControl1;
            this.treeListNodeStatus.MinWidth = 16;
            this.treeListNodeStatus.Name = "treeListNodeStatus";
            this.treeListNodeStatus.Size = new System.Drawing.Size(139, 180);
            this.treeListNodeStatus.TabIndex = 0;
            this.treeListNodeStatus.TreeLevelWidth = 13;
            this.treeListNodeStatus.Visible = false;
            // 
            // ListPanel
            // 
            this.ListPanel.Controls.Add(this.dockPanel1_Container);
            this.ListPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;
            this.ListPanel.FloatVertical = true;
            this.ListPanel.ID = new System.Guid("3cbb586e-c67a-4c99-b910-5ba53ec4aaea");
            this.ListPanel.Location = new System.Drawing.Point(146, 271);
            this.ListPanel.Margin = new System.Windows.Forms.Padding(2);
            this.ListPanel.Name = "ListPanel";
            this.ListPanel.Options.AllowFloating = false;
            this.ListPanel.Options.ShowCloseButton = false;
            this.ListPanel.OriginalSize = new System.Drawing.Size(200, 249);
            this.ListPanel.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;
            this.ListPanel.SavedIndex = 0;
            this.ListPanel.SavedSizeFactor = 1.19197D;
            this.ListPanel.Size = new System.Drawing.Size(1211, 249);
            this.ListPanel.Text = "Details";
            // 
            // dockPanel1_Container
            // 
            this.dockPanel1_Container.Controls.Add(this.xtraTabControl1);
            this.dockPanel1_Container.Controls.Add(this.lbCount);
            this.dockPanel1_Container.Controls.Add(this.label2);
            this.dockPanel1_Container.Controls.Add(this.cbTree_Interval);
            this.dockPanel1_Container.Location = new System.Drawing.Point(3, 27);
            this.dockPanel1_Container.Margin = new System.Windows.Forms.Padding(2);
            this.dockPanel1_Container.Name = "dockPanel1_Container";
            this.dockPanel1_Container.Size = new System.Drawing.Size(1205, 219);
            this.dockPanel1_Container.TabIndex = 0;
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl1.Location = new System.Drawing.Point(0, 0);
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;
            this.xtraTabControl1.Size = new System.Drawing.Size(1023, 219);
            this.xtraTabControl1.TabIndex = 6;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2});
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Controls.Add(this.treeListModel);
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new System.Drawing.Size(1021, 193);
            this.xtraTabPage1.Text = "Part";
            // 
            // treeListModel
            // 
            this.treeListModel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeListModel.FixedLineWidth = 1;
            this.treeListModel.HorzScrollStep = 2;
            this.treeListModel.Location = new System.Drawing.Point(0, 0);
            this.treeListModel.Margin = new System.Windows.Forms.Padding(2);
            this.treeListModel.MenuManager = this.ribbonControl1;
            this.treeListModel.MinWidth = 16;
            this.treeListModel.Name = "treeListModel";
            this.treeListModel.Size = new System.Drawing.Size(1021, 193);
            this.treeListModel.TabIndex = 5;
            this.treeListModel.TreeLevelWidth = 13;
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Controls.Add(this.panelControl2);
            this.xtraTabPage2.Controls.Add(this.panelControl1);
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.PageVisible = false;
            this.xtraTabPage2.Size = new System.Drawing.Size(1025, 193);
            this.xtraTabPage2.Text = "Log";
            // 
            // panelControl2
            // 
            this.panelControl2.Controls.Add(this.Grid_Log);
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl2.Location = new System.Drawing.Point(0, 23);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(1025, 170);
            this.panelControl2.TabIndex = 3;
            // 
            // Grid_Log
            // 
            this.Grid_Log.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Grid_Log.Location = new System.Drawing.Point(2, 2);
            this.Grid_Log.MainView = this.LogView;
            this.Grid_Log.MenuManager = this.ribbonControl1;
            this.Grid_Log.Name = "Grid_Log";
            this.Grid_Log.Size = new System.Drawing.Size(1021, 166);
            this.Grid_Log.TabIndex = 0;
            this.Grid_Log.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.LogView});
            // 
            // LogView
            // 
            this.LogView.GridControl = this.Grid_Log;
            this.LogView.Name = "LogView";
            this.LogView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.LogView_RowStyle);
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.BT_SaveExcel);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(1025, 23);
            this.panelControl1.TabIndex = 2;
            // 
            // BT_SaveExcel
            // 
            this.BT_SaveExcel.Dock = System.Windows.Forms.DockStyle.Right;
            this.BT_SaveExcel.Location = new System.Drawing.Point(943, 2);
            this.BT_SaveExcel.Name = "BT_SaveExcel";
            this.BT_SaveExcel.Size = new System.Drawing.Size(80, 19);
            this.BT_SaveExcel.TabIndex = 1;
            this.BT_SaveExcel.Text = "Export Excel";
            this.BT_SaveExcel.Click += new System.EventHandler(this.BT_SaveExcel_Click);
            // 
            // lbCount
            // 
            this.lbCount.AutoSize = true;
            this.lbCount.Dock = System.Windows.Forms.DockStyle.Right;
            this.lbCount.Location = new System.Drawing.Point(1023, 0);
            this.lbCount.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbCount.Name = "lbCount";
            this.lbCount.Size = new System.Drawing.Size(56, 14);
            this.lbCount.TabIndex = 4;
            this.lbCount.Text = "0 Counts";
            this.lbCount.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Right;
            this.label2.Location = new System.Drawing.Point(1079, 0);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(87, 14);
            this.label2.TabIndex = 3;
            this.label2.Text = "Auto Refresh :";
            this.label2.Visible = false;
            // 
            // cbTree_Interval
            // 
            this.cbTree_Interval.Dock = System.Windows.Forms.DockStyle.Right;
            this.cbTree_Interval.FormattingEnabled = true;
            this.cbTree_Interval.Items.AddRange(new object[] {
            "OFF",
            "10",
            "20",
            "30",
            "40",
            "50",
            "60"});
            this.cbTree_Interval.Location = new System.Drawing.Point(1166, 0);
            this.cbTree_Interval.Margin = new System.Windows.Forms.Padding(2);
            this.cbTree_Interval.Name = "cbTree_Interval";
            this.cbTree_Interval.Size = new System.Drawing.Size(39, 22);
            this.cbTree_Interval.TabIndex = 2;
            this.cbTree_Interval.Visible = false;
            // 
            // barButtonItem2
            // 
            this.barButtonItem2.Caption = "add";
            this.barButtonItem2.Id = 56;
            this.barButtonItem2.Name = "barButtonItem2";
            // 
            // barButtonItem3
            // 
            this.barButtonItem3.Caption = "add";
            this.barButtonItem3.Id = 56;
            this.barButtonItem3.Name = "barButtonItem3";
            // 
            // ribbonPageGroup1
            // 
            this.ribbonPageGroup1.Name = "ribbonPageGroup1";
            this.ribbonPageGroup1.Text = "Facilities Layout";
            // 
            // textCurrentSimTimeView
            // 
            this.textCurrentSimTimeView.Caption = "Current Sim Time : ";
            this.textCurrentSimTimeView.Edit = this.repositoryItemTextEdit2;
            this.textCurrentSimTimeView.Id = 100;
            this.textCurrentSimTimeView.Name = "textCurrentSimTimeView";
            // 
            // textSimTimeSetting
            // 
            this.textSimTimeSetting.Caption = "Sim Time Setting : ";
            this.textSimTimeSetting.Edit = this.repositoryItemTextEdit1;
            this.textSimTimeSetting.Enabled = false;
            this.textSimTimeSetting.Id = 99;
            this.textSimTimeSetting.Name = "textSimTimeSetting";
            // 
            // barToggleSwitchItem1
            // 
            this.barToggleSwitchItem1.Caption = "Use Rerouting OFF | ON";
            this.barToggleSwitchItem1.Id = 116;
            this.barToggleSwitchItem1.Name = "barToggleSwitchItem1";
            // 
            // xtraOpenFileDialog1
            // 
            this.xtraOpenFileDialog1.FileName = "xtraOpenFileDialog1";
            this.xtraOpenFileDialog1.RestoreDirectory = true;
            // 
            // xtraFolderBrowserDialog1
            // 
            this.xtraFolderBrowserDialog1.SelectedPath = "xtraFolderBrowserDialog1";
            // 
            // bbiParsingStoker
            // 
            this.bbiParsingStoker.Caption = "Parsing Stocker";
            this.bbiParsingStoker.Enabled = false;
            this.bbiParsingStoker.Id = 159;
            this.bbiParsingStoker.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("bbiParsingStoker.ImageOptions.SvgImage")));
            this.bbiParsingStoker.Name = "bbiParsingStoker";
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.None;
            this.splitContainerControl1.Location = new System.Drawing.Point(146, 160);
            this.splitContainerControl1.Margin = new System.Windows.Forms.Padding(2);
            this.splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            this.splitContainerControl1.Panel1.Text = "Panel1";
            // 
            // splitContainerControl1.Panel2
            // 
            this.splitContainerControl1.Panel2.Controls.Add(this.propertyGridControl1);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(1211, 111);
            this.splitContainerControl1.SplitterPosition = 834;
            this.splitContainerControl1.TabIndex = 14;
            // 
            // propertyGridControl1
            // 
            this.propertyGridControl1.BandsInterval = 1;
            this.propertyGridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGridControl1.Location = new System.Drawing.Point(0, 0);
            this.propertyGridControl1.Margin = new System.Windows.Forms.Padding(2);
            this.propertyGridControl1.MenuManager = this.ribbonControl1;
            this.propertyGridControl1.Name = "propertyGridControl1";
            this.propertyGridControl1.OptionsView.AllowReadOnlyRowAppearance = DevExpress.Utils.DefaultBoolean.True;
            this.propertyGridControl1.OptionsView.FixedLineWidth = 1;
            this.propertyGridControl1.Size = new System.Drawing.Size(367, 111);
            this.propertyGridControl1.TabIndex = 0;
            this.propertyGridControl1.RowChanged += new DevExpress.XtraVerticalGrid.Events.RowChangedEventHandler(this.propertyGridControl1_RowChanged);
            this.propertyGridControl1.CustomRecordCellEdit += new DevExpress.XtraVerticalGrid.Events.GetCustomRowCellEditEventHandler(this.PropertyGrid_CustomRecordCellEdit);
            this.propertyGridControl1.DataSourceChanged += new System.EventHandler(this.propertyGridControl1_DataSourceChanged);
            // 
            // MainFrame
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1357, 544);
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.backstageViewControl1);
            this.Controls.Add(this.ListPanel);
            this.Controls.Add(this.panelContainer1);
            this.Controls.Add(this.ribbonStatusBar1);
            this.Controls.Add(this.ribbonControl1);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("MainFrame.IconOptions.Icon")));
            this.IconOptions.Image = ((System.Drawing.Image)(resources.GetObject("MainFrame.IconOptions.Image")));
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "MainFrame";
            this.Ribbon = this.ribbonControl1;
            this.StatusBar = this.ribbonStatusBar1;
            this.Text = "JALVATIA Simulator";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFrame_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainFrame_FormClosed);
            this.Load += new System.EventHandler(this.MainFrame_Load);
            this.Shown += new System.EventHandler(this.MainFrame_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.backstageViewControl1)).EndInit();
            this.backstageViewControl1.ResumeLayout(false);
            this.backstageViewClientControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.recentItemControl2)).EndInit();
            this.backstageViewClientControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.recentItemControl1)).EndInit();
            this.recentItemControl1.ResumeLayout(false);
            this.recentControlItemControlContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mapControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemZoomTrackBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SimEndCondiText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SimStateBarEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTimeEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTimeEdit3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTimeEdit4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEditQueuedCommandCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckedComboBoxEditSelectDisplay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemRadioGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemToggleSwitch1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemToggleSwitch2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DockingPaneMng)).EndInit();
            this.ToolBoxPanel.ResumeLayout(false);
            this.controlContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.accordionControl1)).EndInit();
            this.panelContainer1.ResumeLayout(false);
            this.FabListPanel.ResumeLayout(false);
            this.controlContainer3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Eqp_TreeList)).EndInit();
            this.TreePanel.ResumeLayout(false);
            this.controlContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListNodeStatus)).EndInit();
            this.ListPanel.ResumeLayout(false);
            this.dockPanel1_Container.ResumeLayout(false);
            this.dockPanel1_Container.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListModel)).EndInit();
            this.xtraTabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
            this.panelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Grid_Log)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LogView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).EndInit();
            this.splitContainerControl1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propertyGridControl1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }

}
