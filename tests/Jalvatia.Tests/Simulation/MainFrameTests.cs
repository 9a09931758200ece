using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Jalvatia.Animation.User;
using Jalvatia.Database;
using Jalvatia.Designer;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using Jalvatia.Model.Base.Structure;
using Jalvatia.Simulation.UI;
using Jalvatia.Tests.Designer;
using Simulation.Engine;
using Xunit;
using Buffer = Jalvatia.Model.Base.Buffer;
using Equipment = Jalvatia.Model.Base.Equipment;
using Link = Jalvatia.Model.Base.Link;

namespace Jalvatia.Tests.Simulation
{
    /// <summary>The window uses the singletons (ModelManager, SQLiteDB, SimEngine): its tests run alone.</summary>
    [CollectionDefinition("SimulationWindow", DisableParallelization = true)]
    public class SimulationWindowCollection
    {
    }

    [Collection("SimulationWindow")]
    public class MainFrameTests
    {
        /// <summary>A layout drawn in the designer (a conveyor, then an AGV rail line) and saved by its Save.</summary>
        private static string SaveModel(out RefConveyor conveyor, out RefAgvRailLine line)
        {
            // A GUID in the name keeps files from separate runs from clashing in the shared temp
            // folder.
            string path = Path.Combine(Path.GetTempPath(), "jv_sim_model_" + Guid.NewGuid().ToString("N") + ".xml");
            var designer = new ModelDesigner();
            conveyor = DesignerCommandTests.DrawLine<RefConveyor>(designer, new THREE.Vector3(0, 20, 0), new THREE.Vector3(10, 20, 0), "ConveyorLines");
            line = DesignerCommandTests.DrawLine<RefAgvRailLine>(designer, new THREE.Vector3(0, 0, 0), new THREE.Vector3(10, 0, 0));
            Assert.True(designer.SaveModel(path));
            designer.Dispose();
            return path;
        }

        [Fact]
        public void OpenFile_LoadsTheSavedModel_AndTheControlPanelRunsItToItsEndTime()
        {
            string path = SaveModel(out var conveyor, out var line);
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(path));

                var belt = Assert.IsType<Conveyor>(ModelManager.Instance.SimNodes[conveyor.ID]);
                Assert.Equal((conveyor.FromPoint_ID, conveyor.ToPoint_ID), (belt.StartPoint.ID, belt.EndPoint.ID));
                // Both ends lie at Y 20, so the distance is just the X gap: 10 − 0 = 10.
                Assert.Equal(conveyor.Distance, belt.EndPoint.PosVec3.X - belt.StartPoint.PosVec3.X);
                var rail = Assert.IsType<AgvRailLine>(ModelManager.Instance.SimNodes[line.ID]);
                Assert.Equal((line.FromPointID, line.ToPointID), (rail.StartPoint.ID, rail.EndPoint.ID));
                var tree = (TreeList)frame.Controls.Find("treeListModel", true).Single();
                var typeNode = tree.Nodes.Single(x => (string)x.GetValue(0) == "ConveyorPoint");
                // The ConveyorPoint node holds only the conveyor's two ends.
                Assert.Equal(2, typeNode.Nodes.Count);

                RunToEnd(frame, 10);
                Assert.Equal(frame.SimEndTime, SimEngine.Instance.SimDateTime);
            }
        }

        [Fact]
        public void SelectingANodeInTheModelTree_ShowsItsLiveKPIsInNodeInfo()
        {
            string path = SaveModel(out var conveyor, out _);
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(path));
                var tree = (TreeList)frame.Controls.Find("treeListModel", true).Single();

                tree.FocusedNode = tree.Nodes.Single(x => (string)x.GetValue(0) == "Conveyor").Nodes.Single();

                var info = ((TreeList)frame.Controls.Find("Eqp_TreeList", true).Single()).Nodes.Single();
                Assert.Equal(ModelManager.Instance.SimNodes[conveyor.ID].Name, info.GetValue(0));
                Assert.Contains(info.Nodes, x => (string)x.GetValue(0) == "Utilization");
            }
        }

        [Fact]
        public void ControlPanel_PauseHoldsTheRunAtItsTime_StopEndsIt_AndAReopenedPanelPlaysTheModelAgain()
        {
            string path = SaveModel(out _, out _);
            using (var frame = new MainFrame())
            {
                frame.Show();
                Assert.True(frame.OpenModel(path));
                frame.SimEndTime = frame.SimStartTime.AddMinutes(10);
                // The second pass opens a new panel on the same frame after Stop, to show that it
                // can play the model again.
                for (int i = 0; i < 2; i++)
                {
                    var panel = new SimControlForm(frame);
                    panel.Show();
                    Control Find(string name) => panel.Controls.Find(name, true).Single();
                    Button play = (Button)Find("simpleButton1"), pause = (Button)Find("simpleButton2"), stop = (Button)Find("simpleButton3");

                    play.PerformClick();
                    // Play starts the run without waiting for it, so the test waits for RUNNING.
                    WaitWhile(() => SimEngine.Instance.EngineState != ENGINE_STATE.RUNNING);
                    Assert.True(Find("toggleSwitchAnimationOnOff").Enabled); // the run told this panel that it started
                    pause.PerformClick();
                    WaitWhile(() => !stop.Enabled); // the pause took effect
                    var pausedAt = SimEngine.Instance.SimDateTime;
                    // While paused, 300 ms of handled messages must leave the simulated time
                    // unchanged.
                    Pump(300);
                    Assert.Equal(pausedAt, SimEngine.Instance.SimDateTime);

                    stop.PerformClick();
                    // Stop takes effect at once: the state is checked right after the click, with
                    // no wait.
                    Assert.Equal(ENGINE_STATE.ENGINE_STOP, SimEngine.Instance.EngineState);
                    Assert.True(play.Enabled);
                    panel.Close();
                }
            }
        }

        /// <summary>Waits, handling the window's messages, until the condition no longer holds (at most 30 s).</summary>
        internal static void WaitWhile(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(30);
            while (condition() && DateTime.Now < until)
                Pump(20);
            Assert.False(condition());
        }

        private static void Pump(int milliseconds)
        {
            var until = DateTime.Now.AddMilliseconds(milliseconds);
            // Do-while handles the messages at least once, even for a zero wait.
            do
            {
                Application.DoEvents();
                // The sleep keeps the loop from spinning the CPU between DoEvents calls.
                System.Threading.Thread.Sleep(10);
            } while (DateTime.Now < until);
        }

        /// <summary>A factory model file: IN_BUF to EQ_BUF to EQP (and EQP2 with twoEqps, and the nodes more), step S1 (processingSeconds long) on them, and a schedule putting parts into IN_BUF.</summary>
        private static string SaveFactoryModel(double processingSeconds, bool twoEqps = false, params SimNode[] more)
        {
            string path = Path.Combine(Path.GetTempPath(), "jv_sim_fab_" + Guid.NewGuid().ToString("N") + ".db");
            var mm = ModelManager.Instance;
            // ModelManager is a singleton: ClearAllData drops the nodes of an earlier test before
            // this model is built.
            mm.ClearAllData();
            mm.InitializeMESnMCS(new MES(), new MCS_GARDETRA());
            mm.AddNode(new Buffer(10, "IN_BUF"));
            mm.AddNode(new Buffer(11, "EQ_BUF"));
            mm.AddNode(new Equipment(12, "EQP"));
            mm.AddNode(new Link(13, "L13") { FromID = 10, ToID = 11 });
            mm.AddNode(new Link(14, "L14") { FromID = 11, ToID = 12 });
            foreach (var node in more)
                mm.AddNode(node);
            var step = new StepData(1, "S1", "Process") { ProcessingTimeData = new ProcessingTime(DistributionType.Constant, PROCESSING_TIMEUNIT.SECOND, processingSeconds, 0) };
            step.IdsOfEqp.Add(12);
            if (twoEqps)
            {
                mm.AddNode(new Equipment(15, "EQP2"));
                mm.AddNode(new Link(16, "L16") { FromID = 11, ToID = 15 });
                step.IdsOfEqp.Add(15);
            }
            FactoryManager.Instance.StepDatas[1] = step;
            var product = new ProductData { ProductID = 1, ProductName = "P1" };
            product.IdsOfStep.Add(1);
            product.ProductionSchedules.Add(new ProductionSchedule(1, 10, 1, 1, 300, 0, 120)); // parts at 0, 120 and 240 s
            FactoryManager.Instance.ProductDatas[1] = product;
            // The file is created and connected before the nodes and factory data are saved into
            // it. It is disconnected afterwards, so OpenModel reads it from a fresh connection.
            SQLiteDB.Instance.CreateSQLiteDBFile(path);
            SQLiteDB.Instance.ConnectDB();
            mm.SaveSimNodes();
            FactoryManager.Instance.SaveFactoryDatas();
            SQLiteDB.Instance.DisconnectDB();
            return path;
        }

        [Fact]
        public void ProductionSchedule_PartsGoFromTheInputBufferOnTheirRouteThroughTheEquipment_AndLeaveTheFactory()
        {
            string path = SaveFactoryModel(90);
            var mm = ModelManager.Instance;
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(path));
                RunToEnd(frame, 10); // MES books the schedules 10 minutes ahead

                // each part made at IN_BUF went on its route (EQ_BUF, then EQP), was processed there and left
                Assert.True(mm.Parts.Count == 0, string.Join(";", mm.Parts.Values.Select(p => p.ID + "@" + p.CurTXNode?.Name + " steps " + p.LstStep.Count + " mr " + (p.MR != null) + " eqp arrived " + FactoryManager.Instance.Eqps[12].ArrivedPorts.Count + " entered " + FactoryManager.Instance.Eqps[12].EnteredObjects.Count + " dispatched " + FactoryManager.Instance.Eqps[12].DispatchedParts.Count + " completed " + FactoryManager.Instance.Eqps[12].CompletedParts.Count)));
                var log = SQLiteDB.Instance.SelectDataTable("FACTORY_INOUT_LOG").Rows.Cast<System.Data.DataRow>()
                    .Select(x => (node: (string)x["NODE_NAME"], state: (string)x["STATE"], part: (string)x["PART_ID"])).ToList();
                var input = log.Where(x => x.state == "Input").ToList();
                Assert.NotEmpty(input);
                Assert.All(input, x => Assert.Equal("IN_BUF", x.node));
                // Every part that came in at IN_BUF leaves at EQP, in the same order as it came
                // in.
                Assert.Equal(input.Select(x => (node: "EQP", state: "Output", x.part)), log.Where(x => x.state == "Output"));
                Assert.Empty(FactoryManager.Instance.MES.EqpSteps); // the equipment told MES each step's end
            }
        }

        [Fact]
        public void ProductionSchedule_AtTheEndOfMESsBookingWindow_MakesItsPartOnce()
        {
            string path = SaveFactoryModel(90);
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(path));
                // The schedule is swapped after OpenModel and before the run. A 25-minute run
                // covers the 0–600, 600–1200 and 1200–1500 s windows, so a part booked by both
                // windows would show as two Input rows.
                FactoryManager.Instance.ProductDatas[1].ProductionSchedules[0] = new ProductionSchedule(1, 10, 1, 1, 660, 600, 120); // one part at 600 s, where MES's first 10-minute window ends and the next begins
                RunToEnd(frame, 25);

                Assert.Single(SQLiteDB.Instance.SelectDataTable("FACTORY_INOUT_LOG").Rows.Cast<System.Data.DataRow>(), x => (string)x["STATE"] == "Input");
            }
        }

        [Fact]
        public void Play_WritesTheRunsStartAndEndIntoTheResultDatabase()
        {
            string path = SaveFactoryModel(90);
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(path));
                RunToEnd(frame, 10);

                var times = SQLiteDB.Instance.SelectDataTable("RESULT_TIME").Rows.Cast<System.Data.DataRow>().Select(x => Convert.ToDateTime(x["SIM_TIME"]));
                // RESULT_TIME holds exactly two rows, the start first and the end second.
                Assert.Equal(new[] { frame.SimStartTime, frame.SimEndTime }, times);
            }
        }

        [Fact]
        public void DesignerSave_WithAFactoryModelOpen_WritesADbThatOpenFileRunsWithItsProduction()
        {
            string fab = SaveFactoryModel(90);
            string path = Path.ChangeExtension(fab, ".designer.xml");
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(fab));
                var designer = new ModelDesigner(); // Editor
                Assert.True(designer.SaveModel(path));
                designer.Dispose();

                Assert.True(frame.OpenModel(Path.ChangeExtension(path, ".db")));
                RunToEnd(frame, 10);

                var log = SQLiteDB.Instance.SelectDataTable("FACTORY_INOUT_LOG").Rows.Cast<System.Data.DataRow>().ToList();
                Assert.Contains(log, x => (string)x["NODE_NAME"] == "EQP" && (string)x["STATE"] == "Output");
            }
        }

        [Fact]
        public void LivePartList_ListsThePartsThatMESMade()
        {
            // With 400 s steps on the single EQP, the first part is done at 400 s. The next can't
            // be done before 800 s, which is past the 600 s end.
            string path = SaveFactoryModel(400);
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(path));
                RunToEnd(frame, 10); // the parts made at 120 and 240 s are still in the factory

                frame.RefreshDataSource();

                Assert.NotEmpty(ModelManager.Instance.Parts);
                // Names are made distinct because the data source lists each part name once; the
                // order must match too.
                Assert.Equal(ModelManager.Instance.Parts.Values.Select(x => x.Name).Distinct(), frame.PartDataSource.Select(x => x.Name));
            }
        }

        [Theory]
        [InlineData(".empty.db")] // loads, with no model in it
        [InlineData(".gone.xml")] // cannot be read
        public void OpenFile_RefusesAFileWithNoModel_AndKeepsTheModelThatWasOpen(string badFile)
        {
            string fab = SaveFactoryModel(90);
            string bad = Path.ChangeExtension(fab, badFile);
            // The .empty.db case is a zero-byte file. The .gone.xml case is never written, so the
            // file doesn't exist.
            if (badFile.EndsWith(".db"))
                File.WriteAllBytes(bad, new byte[0]);
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(fab));
                string title = frame.Text;

                // Exactly one message box reports the refused file.
                Assert.Equal(1, CloseMessageBoxes(() => Assert.False(frame.OpenModel(bad))));

                Assert.Equal((title, fab), (frame.Text, ModelManager.Instance.ModelDBPath));
                // The same instance means the old model's nodes are still loaded, not reloaded or
                // cleared.
                Assert.Same(FactoryManager.Instance.Eqps[12], ModelManager.Instance.SimNodesByName["EQP"]);
            }
        }

        [Fact]
        public void OpenFile_WritesTheModelChecksFindings_AsWarningsInTheLogTab()
        {
            // ID 15 is free only because twoEqps is false; with twoEqps, IDs 15 and 16 are taken.
            // The point gets no link, which the model check reports.
            string path = SaveFactoryModel(90, false, new ConveyorPoint(15, "LONE_POINT"));
            using (var frame = new MainFrame())
            {
                // The check's findings go to the log grid and show no message box.
                Assert.Equal(0, CloseMessageBoxes(() => Assert.True(frame.OpenModel(path))));

                var logs = (System.Collections.Generic.IEnumerable<LogItem>)((DevExpress.XtraGrid.GridControl)frame.Controls.Find("Grid_Log", true).Single()).DataSource;
                Assert.Contains(logs, x => x.Level == "WARN" && x.Message.Contains("LONE_POINT") && x.Message.Contains(IntegrityErrors.Details["LINK"]));
            }
        }

        /// <summary>Runs action, closing each message box it shows (a timer ticks in the box's modal loop); returns how many it showed.</summary>
        internal static int CloseMessageBoxes(Action action)
        {
            int shown = 0;
            // A Windows Forms timer ticks on this thread, so it still fires inside the message
            // box's modal loop while action is blocked there.
            using (var timer = new Timer { Interval = 50 })
            {
                // ToList copies the modal forms first, because closing a form while enumerating
                // Application.OpenForms changes that collection.
                timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToList().ForEach(x => { shown++; x.Close(); });
                timer.Start();
                action();
            }
            return shown;
        }

        /// <summary>Part IDs by the node where the FACTORY_INOUT_LOG says they left the factory.</summary>
        private static ILookup<string, string> OutputsByNode() => SQLiteDB.Instance.SelectDataTable("FACTORY_INOUT_LOG").Rows.Cast<System.Data.DataRow>()
            .Where(x => (string)x["STATE"] == "Output").ToLookup(x => (string)x["NODE_NAME"], x => (string)x["PART_ID"]);

        /// <summary>Plays the model with Script mode on, as the Script button sets it.</summary>
        private static void RunInScriptMode(MainFrame frame)
        {
            ModelManager.Instance.IsScriptMode = true;
            try
            {
                RunToEnd(frame, 10);
            }
            finally
            {
                // ModelManager is a singleton shared with the other tests, so Script mode is
                // switched off even when the run fails.
                ModelManager.Instance.IsScriptMode = false;
            }
        }

        [Fact]
        public void ScriptMode_TheEquipmentCostScriptSavedInEditScript_RunsInTheRun_AndMESPicksByIt()
        {
            // With 200 s steps and two machines, the part made at 0 s holds EQP until 200 s. The
            // part made at 120 s then finds EQP busy, and the part made at 240 s finds it free, so
            // the result is EQP 2 and EQP2 1.
            string path = SaveFactoryModel(200, true);
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(path));
                RunToEnd(frame, 10); // without a script MES sends the part made at 120 s to EQP2, as EQP is busy; it leaves EQ_BUF for EQP2
                Assert.Equal(new[] { ("EQP", 2), ("EQP2", 1) }, OutputsByNode().Select(x => (x.Key, x.Count())).OrderBy(x => x.Key));

                var form = new global::Jalvatia.Simulation.UI.Modeling.EditScriptCodeForm(frame); // Edit Script
                form.Show();
                // The controls are found by index: 0 is the code text, 1 the script list, 2 the
                // Save button. Reordering the form's controls breaks this test.
                var scripts = (ComboBox)form.Controls[1];
                Assert.Contains("MCS : ScriptCodeSelectBuffer", scripts.Items.Cast<string>());
                scripts.SelectedItem = "MES : ScriptCodeCalculateEqpCost";
                // The script gives EQP cost 0 and every other machine cost 1, so MES should send
                // every part to EQP.
                form.Controls[0].Text = "using System.Collections.Generic;\nusing Jalvatia.Model.Base;\npublic Dictionary<Equipment, double> Cost(Part part, List<Equipment> eqps)\n"
                    + "{ var costs = new Dictionary<Equipment, double>(); foreach (var eqp in eqps) costs[eqp] = eqp.Name == \"EQP\" ? 0 : 1; return costs; }";
                ((Button)form.Controls[2]).PerformClick(); // Save
                form.Close();

                RunInScriptMode(frame);

                var outputs = OutputsByNode();
                Assert.Equal(new[] { "EQP" }, outputs.Select(x => x.Key));
                Assert.Equal(3, outputs["EQP"].Count());
            }
        }

        [Fact]
        public void ScriptMode_AScriptThatDoesNotCompile_IsReportedInTheLog_AndTheRunGoesOnWithoutIt()
        {
            string path = SaveFactoryModel(90);
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(path));
                // The missing semicolon after null makes this fail to compile.
                FactoryManager.Instance.MES.ScriptCodeCalculateEqpCost = "public Dictionary<Equipment, double> Cost(Part part, List<Equipment> eqps) { return null }";

                RunInScriptMode(frame);

                var logs = (System.ComponentModel.BindingList<LogItem>)((DevExpress.XtraGrid.GridControl)frame.Controls.Find("Grid_Log", true).Single()).DataSource;
                Assert.Single(logs, x => x.Level == "ERROR" && x.Message.Contains("Script compile error")); // mcs: CS1525 Unexpected symbol `}', expecting `;'
                Assert.Equal(3, OutputsByNode()["EQP"].Count()); // MES dispatched by its own cost
                // The compile error stops only this one script, so the scripts compiled after it
                // are still set.
                Assert.NotNull(FactoryManager.Instance.MES.ScriptFunctionSelectPart); // the script after the broken one still compiles
            }
        }

        /// <summary>Play on the control panel: StartSimulation over the panel's time window, at speed 1000, until the run ends.</summary>
        internal static void RunToEnd(MainFrame frame, int minutes)
        {
            frame.SimEndTime = frame.SimStartTime.AddMinutes(minutes);
            frame.ChangeAnimationSpeed("1000");
            frame.StartSimulation(false, 0);
            WaitWhile(() => SimEngine.Instance.EngineState == ENGINE_STATE.RUNNING);
            // The run must reach its end time: ENGINE_END, not ENGINE_STOP.
            Assert.Equal(ENGINE_STATE.ENGINE_END, SimEngine.Instance.EngineState);
        }
    }
}
