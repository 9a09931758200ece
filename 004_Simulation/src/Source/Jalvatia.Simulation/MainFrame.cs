/*
 * Runs the simulator's main window. It loads a model file into ModelManager and FactoryManager,
 * adds the engine helper nodes, draws the model through the Viewport and lists it in the model
 * tree. It then starts, pauses and stops runs through SimEngine and Simulator. Console output goes
 * to the Log grid while the window is open and is returned to standard output on close. A 100 ms
 * timer copies the engine's simulated clock into the ribbon whenever the engine is not stopped.
 * Selecting a node in the tree shows its properties and calls the StartUpdatingAsync_ method for
 * its type; child forms live in fields that they clear through the *Destructor methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using Jalvatia.Animation;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using Jalvatia.Simulation.UI.AnalysisUI;
using Simulation.Engine;

namespace Jalvatia.Simulation.UI
{
    /// <summary>
    /// 시뮬레이터 주 화면 (main piece) : 모델 열기, 실행 제어, 3D 뷰, 노드 정보와 로그
    /// </summary>
    public partial class MainFrame : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        /// <summary>
        /// Created in the constructor with its GL control placed in the first split panel.
        /// OpenModel calls GenModel on it after each successful load.
        /// </summary>
        public Viewport DESIGNER;
        /// <summary>
        /// Read by OpenModel as the starting on/off state of the animation node.
        /// ChangeAnimationOnOff updates it, so a reloaded model keeps the last choice.
        /// </summary>
        public bool Animation_Tog_Switch = true;
        public bool GenAIData;
        /// <summary>
        /// The default run window is today 00:00 to tomorrow 00:00. OpenModel overwrites both only
        /// when the engine's end time is later than its start time.
        /// </summary>
        public DateTime SimStartTime { get; set; } = DateTime.Today;
        public DateTime SimEndTime { get; set; } = DateTime.Today.AddDays(1);
        /// <summary>
        /// Text form of the simulated clock, set by the UI timer as 'yyyy-MM-dd HH:mm:ss'. It stays
        /// "0" until the first tick with the engine not stopped.
        /// </summary>
        public string SimTime = "0";
        /// <summary>
        /// Copied from ModelManager.Instance.AccelerationRate on each timer tick.
        /// </summary>
        public double AccelRate;

        /// <summary>
        /// 보조 창(DetailForm) 닫기 요청
        /// </summary>
        public event EventHandler RequestCloseSubForm;

        /// <summary>
        /// Bound lists for the NodeView. RefreshDataSource keeps them in step with the model by
        /// adding and removing items in place, never replacing the collections.
        /// </summary>
        public ObservableCollection<OCUStatus> ocuDataSource = new ObservableCollection<OCUStatus>();
        public ObservableCollection<PARTStatus> PartDataSource = new ObservableCollection<PARTStatus>();
        public ObservableCollection<AGVStatus> AGVDataSource = new ObservableCollection<AGVStatus>();

        /// <summary>
        /// Rows shown in Grid_Log. _logWriter appends to this list and serves as Console output
        /// while the form is open.
        /// </summary>
        private BindingList<LogItem> _logs;
        private ConsoleLogWriter _logWriter;
        /// <summary>
        /// Child form references: null means none is open. ControlDestructor, ThroughputDestructor
        /// and ScriptFormDestructor reset them.
        /// </summary>
        private Form _scriptForm;
        private ThroughputForm _throughputForm;
        private SimControlForm _simControlForm;
        /// <summary>
        /// The last node selected. SelectSimNode turns its NeedUpdate off before switching to
        /// another node.
        /// </summary>
        private SimNode _selectedNode;
        /// <summary>
        /// A WinForms timer, so Tick runs on the UI thread and may set controls directly.
        /// </summary>
        private System.Windows.Forms.Timer _uiTimer;

        public MainFrame()
        {
            InitializeComponent();
            Controls.OfType<MdiClient>().Single().Visible = false; // MDI 자식 창은 없음 : Mono 에서 빈 MDI 영역이 3D 뷰와 속성 창을 가림

            _logs = new BindingList<LogItem>();
            Grid_Log.DataSource = _logs;
            xtraTabPage2.PageVisible = true;
            _logWriter = new ConsoleLogWriter(_logs, this);
            // From here on, every Console write in the process goes to the log grid. FormClosed
            // redirects it back to standard output.
            Console.SetOut(_logWriter);

            DESIGNER = new Viewport(this);
            splitContainerControl1.Panel1.Controls.Add(DESIGNER._glControl);

            // Column FieldNames match the object arrays given to AppendNode: item 0 is Name, item
            // 1 is Value (or Type in treeListModel). RTUpdate relies on this when it reads
            // GetValue(0) and sets value 1.
            Eqp_TreeList.Columns.Add(new DevExpress.XtraTreeList.Columns.TreeListColumn() { Caption = "Name", FieldName = "Name", VisibleIndex = 0 });
            Eqp_TreeList.Columns.Add(new DevExpress.XtraTreeList.Columns.TreeListColumn() { Caption = "Value", FieldName = "Value", VisibleIndex = 1 });
            treeListModel.Columns.Add(new DevExpress.XtraTreeList.Columns.TreeListColumn() { Caption = "Name", FieldName = "Name", VisibleIndex = 0 });
            treeListModel.Columns.Add(new DevExpress.XtraTreeList.Columns.TreeListColumn() { Caption = "Type", FieldName = "Type", VisibleIndex = 1 });
            // Type group rows carry no Tag, so focusing one changes nothing. Only leaf rows tagged
            // with a SimNode select it.
            treeListModel.FocusedNodeChanged += (s, e) =>
            {
                if (e.Node?.Tag is SimNode node)
                    SelectSimNode(node);
            };

            // Created here but started only in MainFrame_Shown, so no tick runs before the window
            // is visible.
            _uiTimer = new System.Windows.Forms.Timer();
            _uiTimer.Interval = 100;
            _uiTimer.Tick += uiTimer_Tick;
        }

        #region Form

        private void MainFrame_Load(object sender, EventArgs e)
        {
            // Model-dependent menus start disabled. OpenModel enables them only after a successful
            // load.
            SetModelUI(false);
            ribbonPageGroup7.ItemLinks.Add(barButtonItemEditor); // 편집기(Editor) 는 어느 그룹에도 없어 Files 에 둔다
            barButtonItem8.Visibility = DevExpress.XtraBars.BarItemVisibility.Always; // RawData View (XmlViewForm) 는 이 버튼 말고 여는 곳이 없다
        }

        private void MainFrame_Shown(object sender, EventArgs e)
        {
            // Starts the clock refresh loop; MainFrame_FormClosed stops it.
            _uiTimer.Start();
        }

        private void MainFrame_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A running engine is stopped before the window closes. If it is paused, the pause is
            // released first so the engine is not left waiting on it.
            if (SimEngine.Instance.EngineState == ENGINE_STATE.RUNNING)
            {
                if (ModelManager.Instance.EnginePauseNode != null)
                    ModelManager.Instance.EnginePauseNode.IsPause = false;
                SimEngine.Instance.EngineState = ENGINE_STATE.ENGINE_STOP;
            }
            // Asks every subscribed sub form to close. This is raised on every close, whatever the
            // engine state.
            RequestCloseSubForm?.Invoke(this, EventArgs.Empty);
        }

        private void MainFrame_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Stops ticks before the controls they write to go away.
            _uiTimer.Stop();
            // Replaces this form's log writer as Console output with an auto-flushing writer on
            // standard output, so later Console writes no longer target the closed form.
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        }

        /// <summary>
        /// 실행 중 시간과 가속 배율
        /// </summary>
        private void uiTimer_Tick(object sender, EventArgs e)
        {
            // Skips only when the state is ENGINE_STOP, so the clock keeps refreshing while
            // paused.
            if (SimEngine.Instance.EngineState == ENGINE_STATE.ENGINE_STOP)
                return;

            // Example: a simulated time of 3:05:09 PM on 2 March of a given year shows as
            // 'yyyy-03-02 15:05:09', with hours on a 24-hour clock.
            SimTime = SimEngine.Instance.SimDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            AccelRate = ModelManager.Instance.AccelerationRate;
            textCurrentSimTimeView.EditValue = SimTime;
        }

        /// <summary>
        /// 모델이 열려 있어야 쓰는 메뉴
        /// </summary>
        private void SetModelUI(bool opened)
        {
            // Every control listed here needs a loaded model; the same flag turns them all on or
            // off together.
            bbiSimControl.Enabled = opened;
            bbiSaveData.Enabled = opened;
            btn_throughput.Enabled = opened;
            barButtonItem9.Enabled = opened;
            bbiConnectMES.Enabled = opened;
            bbiCSharp.Enabled = opened;
            SaveUse.Enabled = opened;
        }

        #endregion Form

        #region Model

        private void bbiOpenSimulationModel_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Cleared so the shared dialog does not preselect the last file. The report buttons
            // use the same dialog with their own filters.
            xtraOpenFileDialog1.FileName = string.Empty;
            xtraOpenFileDialog1.Filter = "Model File (*.db;*.xml)|*.db;*.xml";
            if (xtraOpenFileDialog1.ShowDialog() != DialogResult.OK)
                return;

            // Cancel leaves the current model untouched; only OK reaches OpenModel.
            OpenModel(xtraOpenFileDialog1.FileName);
        }

        /// <summary>
        /// 모델 파일(SQLite .db, XML)을 읽어 ModelManager / FactoryManager 에 올리고 3D 뷰와 트리에 표시
        /// </summary>
        public bool OpenModel(string path)
        {
            // Loading begins by clearing ModelManager, so it is refused while the engine is
            // RUNNING. A paused or stopped engine does not block it.
            if (SimEngine.Instance.EngineState == ENGINE_STATE.RUNNING)
            {
                MessageBox.Show("Cannot open a model during simulation.");
                return false;
            }

            try
            {
                // All previous model data is dropped first, then a fresh MES and MCS_GARDETRA are
                // set before any node is read. Any failure after this point is answered by
                // ReopenModel.
                ModelManager.Instance.ClearAllData();
                ModelManager.Instance.InitializeMESnMCS(new MES(), new MCS_GARDETRA());

                List<SimNode> simNodes;
                bool loaded;
                // The extension picks the loader: '.xml' in any case goes to XmlDB. Every other
                // extension, '.db' included, is opened as SQLite.
                if (Path.GetExtension(path).ToLower() == ".xml")
                {
                    XmlDB.LoadInstance(path);
                    loaded = ModelManager.Instance.LoadXmlSimNodes(out simNodes, path);
                    if (simNodes.Count == 0) // 편집기가 저장한 배치 (Ref 노드 행)
                        ModelManager.Instance.LoadNodesByLevel();
                    // Links are connected only after all nodes of the file exist, so each link can
                    // find both of its ends.
                    ModelManager.Instance.ConnectLinks();
                    FactoryManager.Instance.LoadXmlFactoryDatas();
                }
                else
                {
                    SQLiteDB.Instance.SetDBPath(path);
                    SQLiteDB.Instance.ConnectDB();
                    loaded = ModelManager.Instance.LoadSimNodes(out simNodes);
                    // Enumerable.All is true for an empty list, so a database with no nodes at all
                    // also takes this Ref-table path.
                    if (simNodes.All(x => x is Floor)) // 편집기가 저장한 배치 (층과 Ref 노드 표) : 노드 타입의 LoadNode_xml 이 읽는 XmlDB 에 옮겨 읽음
                    {
                        // Every XmlDB class is emptied first, so rows copied from the Ref tables
                        // do not mix with nodes left from an earlier load.
                        XmlDB.Instance.SimClassNames.Values.ToList().ForEach(x => x.RemoveNodes());
                        // Each table whose name starts with "Ref" becomes an XmlDB class named by
                        // the rest of the name; for example, "RefConveyor" gives "Conveyor". Every
                        // column of each row is copied as a name/value pair of strings.
                        foreach (string table in SQLiteDB.Instance.GetTableNames().Where(x => x.StartsWith("Ref")))
                            foreach (System.Data.DataRow row in SQLiteDB.Instance.SelectDataTable(table).Rows)
                                XmlDB.Instance.InsertData(XML_ELEMENT.UTC, table.Substring(3), row.Table.Columns.Cast<System.Data.DataColumn>().Select(x => Tuple.Create(x.ColumnName, row[x].ToString())).ToList());
                        ModelManager.Instance.LoadNodesByLevel();
                    }
                    // In both branches, specs and links are read only after all nodes have been
                    // created.
                    ModelManager.Instance.LoadSpecSQLiteDB();
                    ModelManager.Instance.ConnectLinks();
                    FactoryManager.Instance.LoadFactoryDatas();
                }
                // 모델 파일의 MES, MCS 는 읽힐 때 FactoryManager 의 것이 됨 (MCS 생성자) : 엔진이 돌리는 노드도 그것으로
                foreach (SimNode node in new SimNode[] { FactoryManager.Instance.MES, FactoryManager.Instance.MCS })
                {
                    // The indexer replaces any node already stored under the same ID or Name
                    // instead of throwing on a duplicate key.
                    ModelManager.Instance.SimNodes[node.ID] = node;
                    ModelManager.Instance.SimNodesByName[node.Name] = node;
                }
                if (!loaded || !ModelManager.Instance.SimNodes.Values.Any(x => !(x is MES || x is MCS))) // MES, MCS 뿐이면 모델이 아님 (빈 파일, 모델이 아닌 XML, 없는 파일)
                {
                    MessageBox.Show("Cannot load the model : " + path);
                    // Falls back to the previously open model. ReopenModel does nothing when there
                    // was none, or when it was this same file.
                    ReopenModel(path);
                    return false;
                }
                ModelManager.Instance.LoadLayoutRecords(Path.GetExtension(path).ToLower() == ".xml"); // 편집기의 차량 타입, 베이, 생산 (Schedule)
                (FactoryManager.Instance.MCS as MCS_GARDETRA)?.CreateCS(); // 수송 제어기 (ACS, OCS, SCS, CCS, PCS, SHCS, LCS)

                // Set only after the load has passed the checks above, so a file that fails does
                // not replace it and ReopenModel returns to the last model that loaded.
                ModelManager.Instance.ModelDBPath = path;
                // ModelName is the file name without its folder and extension; for example,
                // "Fab1.db" gives "Fab1".
                ModelManager.Instance.SimResultDBManager = new SimResultDBManager() { ModelName = Path.GetFileNameWithoutExtension(path) };
                // The pause node is created and subscribed anew on each load. StartSimulation,
                // PauseSimulation and FormClosing all reach it through
                // ModelManager.EnginePauseNode.
                ModelManager.Instance.EnginePauseNode = ModelManager.Instance.AddEnginePauseNode(true);
                ModelManager.Instance.EnginePauseNode.PauseEvt += EnginePauseNode_PauseEvt;
                ModelManager.Instance.EngineStopNode = ModelManager.Instance.AddEngineStopNode(true);
                ModelManager.Instance.EngineWarmUpNode = ModelManager.Instance.AddEngineWarmUpNode(false);
                ModelManager.Instance.AddSetAccelerationTimeNode(0.1, true);
                ModelManager.Instance.AddAccelerationTimeNode(1, true);
                // Created in the state held by Animation_Tog_Switch, so an animation switched off
                // earlier stays off after a reload.
                ModelManager.Instance.AddAnimationNode(0.1, Animation_Tog_Switch);

                // If the engine's end time is not later than its start time, the form keeps its
                // current run window.
                if (SimEngine.Instance.EndDateTime > SimEngine.Instance.StartDateTime)
                {
                    SimStartTime = SimEngine.Instance.StartDateTime;
                    SimEndTime = SimEngine.Instance.EndDateTime;
                }

                // The view, tree, bound lists and menus are refreshed only after all model data
                // and helper nodes are in place.
                DESIGNER.GenModel();
                FillModelTree();
                RefreshDataSource();
                SetModelUI(true);
                Text = "JALVATIA Simulator - " + Path.GetFileName(path);
                // The count is ModelManager.Instance.SimNodes.Count as it stands after the MES and
                // MCS entries above were set.
                _logWriter.WriteLine("INFO", "Model loaded : " + path + " (" + ModelManager.Instance.SimNodes.Count + " nodes)");
                foreach (var log in ModelManager.Instance.CheckIntegrities()) // 모델 점검 : 찾은 것마다 Log 탭에 경고
                    _logWriter.WriteLine("WARN", log.ErrorType + " : " + log.NodeType + " " + log.Name + " - " + log.LogDetail);
                // Factory data is checked separately; its findings name a DataType instead of a
                // NodeType.
                foreach (var log in FactoryManager.Instance.CheckIntegrities())
                    _logWriter.WriteLine("WARN", log.ErrorType + " : " + log.DataType + " " + log.Name + " - " + log.LogDetail);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception during loading is logged, shown and answered by reloading the
                // previous model. With no other model to return to, the managers stay as the
                // failed load left them.
                Logger.ErrorLogger.SaveLog(ex);
                MessageBox.Show("Cannot load the model : " + ex.Message);
                ReopenModel(path);
                return false;
            }
        }

        /// <summary>
        /// 열지 못한 파일 대신 열려 있던 모델을 다시 읽음 (읽기 전에 ModelManager 를 비우므로)
        /// </summary>
        private void ReopenModel(string failedPath)
        {
            // The same-path check keeps a file that fails to load from reopening itself over and
            // over, because OpenModel calls ReopenModel on each failure.
            string openPath = ModelManager.Instance.ModelDBPath;
            if (openPath != null && openPath != failedPath)
                OpenModel(openPath);
        }

        /// <summary>
        /// Details > Part 탭 : 모델의 노드를 종류별로 (엔진 보조 노드 제외)
        /// </summary>
        private void FillModelTree()
        {
            treeListModel.Nodes.Clear();
            // Links, update nodes and setting nodes are left out. The rest are grouped by runtime
            // type name in sorted order; for example, two Conveyor nodes and one Stocker node give
            // rows "Conveyor 2" and "Stocker 1", each with its nodes below.
            foreach (var group in ModelManager.Instance.SimNodes.Values.Where(x => !(x is Link || x is UpdateNode || x is SettingNode)).GroupBy(x => x.GetType().Name).OrderBy(x => x.Key))
            {
                TreeListNode typeNode = treeListModel.AppendNode(new object[] { group.Key, group.Count().ToString() }, null);
                foreach (var node in group)
                {
                    // The Tag is what FocusedNodeChanged reads to select the node.
                    treeListModel.AppendNode(new object[] { node.Name, group.Key }, typeNode).Tag = node;
                }
            }
        }

        /// <summary>
        /// 선택한 노드 : 속성 표시, Node Info 에 실시간 KPI
        /// </summary>
        public void SelectSimNode(SimNode node)
        {
            // Only one node has NeedUpdate set at a time: the previous node is cleared before the
            // new one is set.
            if (_selectedNode is TXNode prev)
                prev.NeedUpdate = false;

            _selectedNode = node;
            propertyGridControl1.SelectedObject = node;
            // Emptying the info tree makes the first RTUpdate call for the new node rebuild it.
            Eqp_TreeList.Nodes.Clear();

            if (node is TXNode tx)
                tx.NeedUpdate = true;

            // The first matching case wins. Nodes of any other type show properties only, with an
            // empty info tree.
            switch (node)
            {
                case Conveyor conv: StartUpdatingAsync_Conveyor(conv); break;
                case Stocker stk: StartUpdatingAsync_STK(stk); break;
                case IROCV eqp: StartUpdatingAsync_IROCV(eqp); break;
                case Oht oht: StartUpdatingAsync_OHT(oht); break;
                case Shuttle shuttle: StartUpdatingAsync_OHTBAY(shuttle); break;
                case StockerCrane crane: StartUpdatingAsync_STKCRANE(crane); break;
            }
        }

        /// <summary>
        /// Node Info 트리 갱신 : 처음(i == 0)에는 노드와 항목을 만들고, 이후에는 값만 바꿈
        /// </summary>
        private void RTUpdate(string name, List<KeyValuePair<string, string>> list, ref int i)
        {
            // i is the caller's counter. When it is 0 the tree is rebuilt and i is set to 1, so
            // later calls only update values. An empty tree, such as after SelectSimNode cleared
            // it, also forces a rebuild.
            if (i == 0 || Eqp_TreeList.Nodes.Count == 0)
            {
                Eqp_TreeList.Nodes.Clear();
                TreeListNode root = Eqp_TreeList.AppendNode(new object[] { name, "" }, null);
                foreach (var item in list)
                {
                    Eqp_TreeList.AppendNode(new object[] { item.Key, item.Value }, root);
                }
                root.Expand();
                i = 1;
                return;
            }

            TreeListNode rootNode = Eqp_TreeList.Nodes[0];
            foreach (var item in list)
            {
                // Rows are matched by the key text in column 0. A key seen for the first time is
                // appended, and an empty value keeps the value already shown.
                TreeListNode node = rootNode.Nodes.FirstOrDefault(x => x.GetValue(0).ToString() == item.Key);
                if (node == null)
                    Eqp_TreeList.AppendNode(new object[] { item.Key, item.Value }, rootNode);
                else if (item.Value != "")
                    node.SetValue(1, item.Value);
            }
        }

        private void AddChildNodes(TreeListNode parentNode, string name)
        {
            Eqp_TreeList.AppendNode(new object[] { name, "" }, parentNode);
        }

        public void Tracking_SimNode(string name)
        {
            TrackingNodeNamePlease(name);
        }

        public void Tracking_SimEntity(string id)
        {
            TrackingPartIdPlease(id);
        }

        #endregion Model

        #region Simulation

        private void bbiSimControl_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Only one SimControlForm exists at a time: a second click brings the open one
            // forward. ControlDestructor clears the field so the next click builds a new one.
            if (_simControlForm != null)
            {
                _simControlForm.Activate();
                return;
            }
            _simControlForm = new SimControlForm(this);
            _simControlForm.Show();
        }

        public void ControlDestructor()
        {
            _simControlForm = null;
        }

        public void ThroughputDestructor()
        {
            _throughputForm = null;
        }

        public void ScriptFormDestructor()
        {
            _scriptForm = null;
        }

        /// <summary>
        /// 실행 (일시정지 중이면 다시 진행)
        /// </summary>
        public void StartSimulation(bool seedOn, int seed)
        {
            // While paused, Start only releases the pause; the seed, run window and result file
            // are not touched again.
            if (ModelManager.Instance.EnginePauseNode.IsPause)
            {
                ModelManager.Instance.EnginePauseNode.IsPause = false;
                return;
            }

            // Without seedOn, the random state is left as it is.
            if (seedOn)
                FactoryManager.SetRandomSeed(seed);

            SimEngine.Instance.StartDateTime = SimStartTime; // 결과 DB 의 RESULT_TIME 은 이번 실행의 시작·끝 (결과 DB 는 엔진이 시작하기 전에 만듦)
            SimEngine.Instance.EndDateTime = SimEndTime;
            ModelManager.Instance.SimResultDBManager.InitResultFile(); // MES 로그가 쌓일 결과 DB (Result 그룹의 Save 는 숨겨져 있음)
            // Restart sets the wall-clock stopwatch back to zero and starts it for this run.
            ModelManager.Instance.EnginePauseNode.StopWatchSimTime.Restart();
            // The returned task is discarded, so this returns at once while the run continues.
            _ = Simulator.Instance.Run(ModelManager.Instance.SimNodes.Values.ToList(), SimStartTime, SimEndTime);
        }

        /// <summary>
        /// 일시정지 : 정지 노드에 이벤트를 보냄 (그 이벤트에서 PauseEvt 가 나고 엔진이 멈춤)
        /// </summary>
        public void PauseSimulation()
        {
            // The pause is scheduled as an event at the current simulated time, so it takes effect
            // when the engine reaches that event in its calendar.
            SimEngine.Instance.EventCalender.AddEvent(SimEngine.Instance.TimeNow, ModelManager.Instance.EnginePauseNode, new SimPort(0));
        }

        /// <summary>
        /// 정지 노드가 멈출 때 : 실행(StartSimulation)이나 정지 버튼이 풀 때까지 엔진이 기다림
        /// </summary>
        private void EnginePauseNode_PauseEvt(object sender, EventArgs e)
        {
            ((EnginePauseNode)sender).IsPause = true;
        }

        /// <summary>
        /// 다음 실행 준비 : 모델을 다시 읽음
        /// </summary>
        public void InitSim()
        {
            // The engine is stopped and the sub forms closed first, because OpenModel refuses to
            // load while RUNNING.
            SimEngine.Instance.EngineState = ENGINE_STATE.ENGINE_STOP;
            RequestCloseSubForm?.Invoke(this, EventArgs.Empty);
            // If no model was ever loaded, only the stop and the close happen.
            if (ModelManager.Instance.ModelDBPath != null)
                OpenModel(ModelManager.Instance.ModelDBPath);
        }

        /// <summary>
        /// 결과 파일(Save 로 만든 SimResult_*.db)에 쌓인 로그를 올리고, 결과 XML(SimResult_*.xml)을 씀
        /// </summary>
        public void SaveData()
        {
            var resultDB = ModelManager.Instance.SimResultDBManager;
            // Uploading needs a result DB path. The result XML is written whenever a result
            // manager exists, even without one.
            if (resultDB != null && !string.IsNullOrEmpty(resultDB.DBPath))
                resultDB.UploadLogWithTransaction();
            resultDB?.SaveResultXml();
        }

        public void ChangeAnimationOnOff(bool isOn)
        {
            Animation_Tog_Switch = isOn;
            // With no model loaded the choice is still stored, so the next OpenModel creates the
            // animation node in that state.
            if (ModelManager.Instance.AnimationNode == null)
                return;
            if (isOn)
                ModelManager.Instance.AnimationNode.OnEvent();
            else
                ModelManager.Instance.AnimationNode.OffEvent();
        }

        public void ChangeAnimationSpeed(string speed)
        {
            // double.Parse uses the current culture and throws FormatException when the text is
            // not a number.
            ModelManager.Instance.AnimationSpeedRate = double.Parse(speed);
        }

        public void UpdateAnimation()
        {
            ModelManager.Instance.UpdateAnimationPose();
        }

        /// <summary>
        /// 로그 그리드, NodeView 목록(OCU / Part / AGV)을 모델에 맞춤
        /// </summary>
        public void RefreshDataSource()
        {
            // Repaints the log grid from _logs before the status lists are synced.
            Grid_Log.RefreshDataSource();

            var nodes = ModelManager.Instance.SimNodes.Values.ToList();
            // Each AGV's Bay is looked up by name in SimNodesByName; a null Bay leaves the Bay
            // text null. Parts come from SimEntities, not SimNodes, and First takes the first
            // entity with the name, so duplicate names share one PType.
            SyncStatus(AGVDataSource, nodes.OfType<Agv>().Select(x => x.Name), name => new AGVStatus() { Name = name, VType = VEHICLETYPE.AGV.ToString(), Bay = ((Agv)ModelManager.Instance.SimNodesByName[name]).Bay?.ToString() });
            SyncStatus(ocuDataSource, nodes.OfType<OCU>().Select(x => x.Name), name => new OCUStatus() { Name = name });
            SyncStatus(PartDataSource, ModelManager.Instance.SimEntities.Values.Select(x => x.Name), name => new PARTStatus() { Name = name, Ptype = ((Part)ModelManager.Instance.SimEntities.Values.First(x => x.Name == name)).PType.ToString() });
        }

        /// <summary>
        /// Brings source in line with names without rebuilding it: items whose Name is missing from
        /// names are removed, then one item is created for each new name. Example: source {A, B}
        /// and names {B, C, C} remove A and add C once, giving {B, C}.
        /// </summary>
        private void SyncStatus<T>(ObservableCollection<T> source, IEnumerable<string> names, Func<string, T> create) where T : NodeStatus
        {
            var lstName = names.Distinct().ToList();
            // ToList takes a snapshot first, because removing from the collection while
            // enumerating it would throw InvalidOperationException.
            foreach (var item in source.Where(x => !lstName.Contains(x.Name)).ToList())
                source.Remove(item);
            foreach (var name in lstName.Where(x => !source.Any(s => s.Name == x)))
                source.Add(create(name));
        }

        public void SetGenAIDataUI(bool enable)
        {
            // Turns the Gen AI data check item on or off.
            bciGenAIData.Enabled = enable;
        }

        private void bbiSaveData_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SaveData();
        }

        private void barButtonItem7_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Starts a fresh result file on demand. It does nothing while no result manager
            // exists.
            ModelManager.Instance.SimResultDBManager?.InitResultFile();
        }

        private void SaveUse_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The save node is created on the first toggle, using SaveTime or 3600 when SaveTime
            // has no value. Later toggles only switch IsUse, so a changed SaveTime is not applied
            // to an existing node.
            if (ModelManager.Instance.ResultSaveNode == null)
                ModelManager.Instance.AddResultSaveNode(Convert.ToDouble(SaveTime.EditValue ?? 3600), SaveUse.Checked);
            else
                ModelManager.Instance.ResultSaveNode.IsUse = SaveUse.Checked;
        }

        private void bbiMultiSimControl_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
        }

        #endregion Simulation

        #region Ribbon

        private void bbiCSharp_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Flips the mode on each click and logs the new state. Per the script editor, it is
            // read when a run starts.
            ModelManager.Instance.IsScriptMode = !ModelManager.Instance.IsScriptMode;
            _logWriter.WriteLine("INFO", "Script mode : " + ModelManager.Instance.IsScriptMode);
        }

        private void bbiConnectMES_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Flips the MES connection flag on each click and logs the new value.
            ModelManager.Instance.OnConnectMES = !ModelManager.Instance.OnConnectMES;
            _logWriter.WriteLine("INFO", "MES : " + ModelManager.Instance.OnConnectMES);
        }

        private void bbiLoadReport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            xtraOpenFileDialog1.Filter = "Result File (*.xml)|*.xml";
            xtraOpenFileDialog1.Multiselect = true;
            // Each selected result file goes to one MultiReportForm.
            if (xtraOpenFileDialog1.ShowDialog() == DialogResult.OK)
                new MultiReportForm(xtraOpenFileDialog1.FileNames).Show();
            // Multiselect is reset afterwards, so the shared dialog is single-file again for model
            // open and the RawData view.
            xtraOpenFileDialog1.Multiselect = false;
        }

        private void barButtonItem8_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            xtraOpenFileDialog1.Filter = "Result File (*.xml)|*.xml";
            // The filter set by the last user of the shared dialog is replaced here; the file name
            // is not cleared.
            if (xtraOpenFileDialog1.ShowDialog() == DialogResult.OK)
                new XmlViewForm(xtraOpenFileDialog1.FileName, this).Show();
        }

        private void bbiKPIView_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Shows the docked KPI panel; it does not refresh any data.
            FabListPanel.Show();
        }

        private void barButtonItemSaveSetting_ItemClick_1(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
        }

        private void barButtonItemSim_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Activate();
        }

        private void barButtonItemEditor_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Each click opens a new, separate ModelDesigner window.
            new Jalvatia.Designer.ModelDesigner().Show();
        }

        private void bbl_NodeView_BT_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RefreshDataSource();
            // The lists are synced first, so the new DetailForm shows the current model's AGVs,
            // OCUs and parts.
            new DetailForm(VIEWTYPE.AGV, this).Show();
        }

        /// <summary>
        /// Key Information : 편집기 메뉴의 단축키 (ModelDesigner), OHT 레일 도구 (OhtRailLines, Lines) 와 컨베이어 도구 (ConveyorLines) 의 키
        /// </summary>
        private void bbl_ShortCutKey_BT_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Fixed help text joined with newlines and shown in a message box titled "Key
            // Information".
            MessageBox.Show(string.Join(Environment.NewLine, new[]
            {
                "Editor",
                "  Ctrl+S : Save",
                "  Ctrl+Z : Undo",
                "  Ctrl+C : Copy",
                "  Ctrl+V : Paste",
                "  Delete : Delete",
                "  Ctrl+A : Select all",
                "  Esc : cancel the drawing tool and the selection",
                "",
                "Draw > OhtRailLines",
                "  Space : after the first point, switch between a straight and a curved rail",
                "  Ctrl : while drawing a curve, bend it to the other side",
                "  Shift : keep the rail at a multiple of 45 degrees (every rail line tool)",
                "",
                "Draw > ConveyorLines",
                "  Ctrl + mouse move : the conveyor's length follows the mouse (without Ctrl it keeps its length and only turns)",
            }), "Key Information");
        }

        private void bbtnSource_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
        }

        private void InferenceModel_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The two items act as a radio pair: the clicked one is checked and the other cleared.
            // Any item other than bciRetrieve selects DNN.
            bciRetrieve.Checked = e.Item == bciRetrieve;
            bciDNN.Checked = e.Item == bciDNN;
            InferenceManager.Instance.SetInferenceType(e.Item == bciRetrieve ? InferenceType.Retrieve : InferenceType.DNN);
        }

        private void bbtnStartAI_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Starting AI only enables the AI menu items; nothing is switched on until they are
            // used.
            bciActivateAI.Enabled = true;
            bciRetrieve.Enabled = true;
            bciDNN.Enabled = true;
            bbtnSource.Enabled = true;
        }

        private void bciActivateAI_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Copies the check state into ModelManager on each change.
            ModelManager.Instance.IsAILogistics = bciActivateAI.Checked;
        }

        private void bciGenAIData_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Stored on the form only; SetGenAIDataUI controls whether the item can be clicked.
            GenAIData = bciGenAIData.Checked;
        }

        private void repositoryItemCheckedComboBoxEditSelectDisplay_EditValueChanged(object sender, EventArgs e)
        {
        }

        #endregion Ribbon

        #region Property Grid

        private void propertyGridControl1_RowChanged(object sender, DevExpress.XtraVerticalGrid.Events.RowChangedEventArgs e)
        {
            // Applied to one row each time a row changes.
            UIFunction.PropertyGridRowUnitSetting(propertyGridControl1, e.Row);
        }

        private void PropertyGrid_CustomRecordCellEdit(object sender, DevExpress.XtraVerticalGrid.Events.GetCustomRowCellEditEventArgs e)
        {
            // Applies only to expanded DistStruct rows that have child rows.
            if (e.Row.Expanded && e.Row.ChildRows.Count > 0 && e.Row.Properties.Value is DistStruct)
                UIFunction.PropertyGridDistStructSetting(e.Row);
        }

        private void propertyGridControl1_DataSourceChanged(object sender, EventArgs e)
        {
            // Applied to the whole grid each time the selected object changes, for example in
            // SelectSimNode.
            UIFunction.PropertyGridRowUnitSetting(propertyGridControl1);
        }

        #endregion Property Grid

        #region Controls
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit3;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonEdit1;
        private DevExpress.XtraBars.Ribbon.BackstageViewControl backstageViewControl1;
        private DevExpress.XtraBars.Ribbon.BackstageViewClientControl backstageViewClientControl8;
        private DevExpress.XtraBars.Ribbon.BackstageViewClientControl backstageViewClientControl3;
        private DevExpress.XtraBars.Ribbon.BackstageViewClientControl backstageViewClientControl2;
        private DevExpress.XtraBars.Ribbon.RecentItemControl recentItemControl2;
        private DevExpress.XtraBars.Ribbon.RecentStackPanel recentStackPanel4;
        private DevExpress.XtraBars.Ribbon.RecentStackPanel recentStackPanel3;
        private DevExpress.XtraBars.Ribbon.BackstageViewClientControl backstageViewClientControl1;
        private DevExpress.XtraBars.Ribbon.RecentItemControl recentItemControl1;
        private DevExpress.XtraBars.Ribbon.RecentControlItemControlContainer recentControlItemControlContainer1;
        private DevExpress.XtraMap.MapControl mapControl1;
        private DevExpress.XtraMap.ImageLayer imageLayer2;
        private DevExpress.XtraMap.BingMapDataProvider bingMapDataProvider1;
        private DevExpress.XtraBars.Ribbon.RecentControlItemControlContainer recentControlItemControlContainer2;
        private DevExpress.XtraBars.Ribbon.RecentStackPanel recentStackPanel2;
        private DevExpress.XtraBars.Ribbon.RecentStackPanel recentStackPanel1;
        private DevExpress.XtraBars.Ribbon.RecentTabItem recentTabItem1;
        private DevExpress.XtraBars.Ribbon.RecentStackPanel recentStackPanel5;
        private DevExpress.XtraBars.Ribbon.RecentHyperlinkItem recentHyperlinkItem1;
        private DevExpress.XtraBars.Ribbon.RecentControlContainerItem recentControlContainerItem2;
        private DevExpress.XtraBars.Ribbon.RecentTabItem recentTabItem2;
        private DevExpress.XtraBars.Ribbon.RecentStackPanel recentStackPanel6;
        private DevExpress.XtraBars.Ribbon.RecentControlContainerItem recentControlContainerItem1;
        private DevExpress.XtraBars.Ribbon.BackstageViewClientControl backstageViewClientControl4;
        private DevExpress.XtraBars.Ribbon.BackstageViewClientControl backstageViewClientControl5;
        private DevExpress.XtraBars.Ribbon.BackstageViewClientControl backstageViewClientControl6;
        private DevExpress.XtraBars.Ribbon.BackstageViewClientControl backstageViewClientControl7;
        private DevExpress.XtraBars.Ribbon.BackstageViewTabItem backstageViewTabItem3;
        private DevExpress.XtraBars.Ribbon.BackstageViewTabItem backstageViewTabItem2;
        private DevExpress.XtraBars.Ribbon.BackstageViewItemSeparator backstageViewItemSeparator2;
        private DevExpress.XtraBars.Ribbon.BackstageViewTabItem backstageViewTabItem1;
        private DevExpress.XtraBars.Ribbon.BackstageViewTabItem backstageViewTabItem4;
        private DevExpress.XtraBars.Ribbon.BackstageViewTabItem backstageViewTabItem5;
        private DevExpress.XtraBars.Ribbon.BackstageViewTabItem backstageViewTabItem6;
        private DevExpress.XtraBars.Ribbon.BackstageViewTabItem backstageViewTabItem7;
        private DevExpress.XtraBars.Ribbon.BackstageViewTabItem backstageViewTabItem8;
        private DevExpress.XtraBars.Ribbon.RibbonControl ribbonControl1;
        private DevExpress.XtraBars.BarSubItem barSubItemVersion;
        private DevExpress.XtraBars.BarStaticItem barStaticItem2;
        private DevExpress.XtraBars.BarButtonItem bbiOpen;
        private DevExpress.XtraBars.SkinRibbonGalleryBarItem SkinGallery;
        private DevExpress.XtraBars.BarButtonItem bbiSimResume;
        private DevExpress.XtraBars.BarButtonItem bbiSimReserveRun;
        private DevExpress.XtraBars.BarButtonItem saveButton;
        private DevExpress.XtraBars.BarButtonItem kpiButton;
        private DevExpress.XtraBars.BarButtonItem bbiCSharp;
        private DevExpress.XtraBars.BarButtonItem bbiStationDistanceCalibration;
        private DevExpress.XtraBars.BarEditItem barEditItem1;
        private DevExpress.XtraBars.BarButtonItem bbiLoadReport;
        private DevExpress.XtraBars.BarEditItem beiReroutingIndicator;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit3;
        private DevExpress.XtraBars.BarButtonItem barButtonItemLogicType;
        private DevExpress.XtraBars.BarButtonItem barButtonItemInsertRegressionWeight;
        private DevExpress.XtraBars.BarButtonItem barButtonItemSaveSetting;
        private DevExpress.XtraBars.BarButtonItem barButtonItem4;
        private DevExpress.XtraBars.BarButtonItem barButtonItemSavedParameterLst;
        private DevExpress.XtraBars.BarButtonItem barButtonItemRegression;
        private DevExpress.XtraBars.BarButtonItem bbiRailSpeedComp;
        private DevExpress.XtraBars.BarButtonItem barButtonItemDL;
        private DevExpress.XtraBars.BarStaticItem barStaticItemRoutingType;
        private DevExpress.XtraBars.BarButtonItem barButtonItemAI20;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem5;
        /// <summary>
        /// The save interval read by SaveUse_CheckedChanged only when the result save node is first
        /// created.
        /// </summary>
        private DevExpress.XtraBars.BarEditItem SaveTime;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit5;
        private DevExpress.XtraBars.BarToggleSwitchItem SaveUse;
        private DevExpress.XtraBars.BarButtonItem bbiKPIView;
        private DevExpress.XtraBars.BarButtonItem bbiDebugView;
        private DevExpress.XtraBars.BarButtonItem bbiResultView;
        private DevExpress.XtraBars.BarToggleSwitchItem bts_STK_Logic;
        private DevExpress.XtraBars.BarButtonItem bbiSimControl;
        private DevExpress.XtraBars.BarButtonItem bbiConnectMES;
        private DevExpress.XtraBars.BarButtonItem bbiProductionReport;
        private DevExpress.XtraBars.BarButtonItem bbiCustomReport;
        private DevExpress.XtraBars.BarButtonItem barButtonItem6;
        private DevExpress.XtraBars.BarButtonItem bbiSaveData;
        private DevExpress.XtraBars.BarButtonItem bbiMultiSimControl;
        private DevExpress.XtraBars.BarButtonItem barButtonItem7;
        private DevExpress.XtraBars.BarButtonItem barButtonItemSim;
        private DevExpress.XtraBars.BarButtonItem barButtonItemEditor;
        private DevExpress.XtraBars.BarButtonItem bbl_NodeView_BT;
        private DevExpress.XtraBars.BarButtonItem bbl_ShortCutKey_BT;
        private DevExpress.XtraBars.BarButtonItem barButtonItem8;
        private DevExpress.XtraBars.BarButtonItem barButtonItem9;
        private DevExpress.XtraBars.BarButtonItem barButtonItem10;
        private DevExpress.XtraBars.BarButtonItem barButtonItem11;
        private DevExpress.XtraBars.BarButtonItem bbi_Console;
        private DevExpress.XtraBars.BarButtonItem DeadLock_BT;
        private DevExpress.XtraBars.BarButtonItem btn_throughput;
        private DevExpress.XtraBars.BarToggleSwitchItem SaveKPITS;
        private DevExpress.XtraBars.BarButtonItem bbtnSource;
        private DevExpress.XtraBars.BarCheckItem bciRetrieve;
        private DevExpress.XtraBars.BarCheckItem bciDNN;
        private DevExpress.XtraBars.BarButtonItem bbtnFeature;
        private DevExpress.XtraBars.BarButtonItem bbtnBTMatrix;
        private DevExpress.XtraBars.BarButtonItem bbtnStartAI;
        private DevExpress.XtraBars.BarCheckItem bciActivateAI;
        private DevExpress.XtraBars.BarCheckItem bciGenAIData;
        private DevExpress.XtraBars.BarButtonItem bbl_Log;
        private DevExpress.XtraBars.Ribbon.RibbonPage rpModeling;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup7;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup2;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup13;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup11;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup RibbonAnalysis;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup4;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup5;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup6;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup Throughput;
        private DevExpress.XtraBars.Ribbon.RibbonPage rpAIAMHS;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgSetting;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgModel;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgData;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup rpgFeature;
        private DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar repositoryItemZoomTrackBar1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit SimEndCondiText;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit SimStateBarEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit2;
        private DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit repositoryItemTimeEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit repositoryItemTimeEdit3;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit repositoryItemTimeEdit4;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit2;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEditQueuedCommandCount;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit4;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit repositoryItemCheckedComboBoxEditSelectDisplay;
        private DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup repositoryItemRadioGroup1;
        private DevExpress.XtraEditors.Repository.RepositoryItemToggleSwitch repositoryItemToggleSwitch1;
        private DevExpress.XtraEditors.Repository.RepositoryItemToggleSwitch repositoryItemToggleSwitch2;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar1;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage2;
        private DevExpress.XtraBars.Docking.DockManager DockingPaneMng;
        private DevExpress.XtraBars.Docking.DockPanel ToolBoxPanel;
        private DevExpress.XtraBars.Docking.ControlContainer controlContainer1;
        private DevExpress.XtraBars.Navigation.AccordionControl accordionControl1;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accElementRailLine;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accElementPoint;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accElementPort;
        private DevExpress.XtraBars.Docking.DockPanel panelContainer1;
        private DevExpress.XtraBars.Docking.DockPanel FabListPanel;
        private DevExpress.XtraBars.Docking.ControlContainer controlContainer3;
        /// <summary>
        /// The Node Info tree, filled by RTUpdate with one root row and Name/Value child rows.
        /// </summary>
        private DevExpress.XtraTreeList.TreeList Eqp_TreeList;
        private DevExpress.XtraBars.Docking.DockPanel TreePanel;
        private DevExpress.XtraBars.Docking.ControlContainer controlContainer2;
        private DevExpress.XtraTreeList.TreeList treeListNodeStatus;
        private DevExpress.XtraBars.Docking.DockPanel ListPanel;
        private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
        private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        /// <summary>
        /// The model tree, with type group rows and node rows tagged with their SimNode, rebuilt by
        /// FillModelTree on each load.
        /// </summary>
        private DevExpress.XtraTreeList.TreeList treeListModel;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage2;
        private DevExpress.XtraEditors.PanelControl panelControl2;
        private DevExpress.XtraGrid.GridControl Grid_Log;
        private DevExpress.XtraGrid.Views.Grid.GridView LogView;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.SimpleButton BT_SaveExcel;
        private System.Windows.Forms.Label lbCount;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbTree_Interval;
        private DevExpress.XtraMap.WmsDataProvider wmsDataProvider1;
        private DevExpress.XtraMap.ImageLayer imageLayer1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.XtraBars.BarButtonItem barButtonItem3;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        /// <summary>
        /// Shows SimTime; the UI timer sets it while the engine is not stopped.
        /// </summary>
        private DevExpress.XtraBars.BarEditItem textCurrentSimTimeView;
        private DevExpress.XtraBars.BarEditItem textSimTimeSetting;
        private DevExpress.XtraBars.BarToggleSwitchItem barToggleSwitchItem1;
        /// <summary>
        /// Shared by model open, result load and the RawData view. Each handler sets its own Filter
        /// before showing it.
        /// </summary>
        private DevExpress.XtraEditors.XtraOpenFileDialog xtraOpenFileDialog1;
        private DevExpress.XtraEditors.XtraFolderBrowserDialog xtraFolderBrowserDialog1;
        private DevExpress.XtraBars.BarButtonItem bbiParsingStoker;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraVerticalGrid.PropertyGridControl propertyGridControl1;
        #endregion Controls
    }
}
