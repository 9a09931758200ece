/*
 * Draws whole factories in the designer, saves them, plays them in the main window and checks the
 * run's result tables. Click converts a view point to a pixel through the camera, camera position
 * included, and raises the GL control's mouse handlers. Place registers a node the way a draw tool
 * finishes one, and Link wires a link into both ends and places it halfway. SaveWithScenario and
 * SaveWithStep set part generation and process steps, then save. RunToTheSink opens, plays, saves
 * the results and checks each part's entry and exit. ModelManager, FactoryManager and the result
 * database are shared instances, so most tests clear the model first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Database;
using Jalvatia.Designer;
using Jalvatia.Designer.UI;
using Jalvatia.Model.Base;
using Jalvatia.Simulation.UI;
using THREE;
using Xunit;
using Shape = Jalvatia.Designer.Shape;

namespace Jalvatia.Tests.Simulation
{
    /// <summary>A factory drawn in the designer (Editor), saved, opened with Open File and run.</summary>
    [Collection("SimulationWindow")]
    public class DesignedFactoryTests
    {
        /// <summary>A click at the point (m) of the designer's view: mouse move, down and up on its GL control, as a user makes it.</summary>
        private static void Click(ModelDesigner d, Vector3 pos, MouseButtons button = MouseButtons.Left)
        {
            var camera = (OrthographicCamera)d.DESIGNER._camera;
            var gl = d.DESIGNER.glControl;
            // Takes the point's offset from the camera position, measured from Left, as a fraction
            // of the view width. With Left -50, Right 50, the camera at x 0 and a 1000-pixel view,
            // x = 10 gives (10 + 50) / 100 × 1000 = 600.
            int x = (int)Math.Round((pos.X - camera.Position.X - camera.Left) / (camera.Right - camera.Left) * gl.Width);
            // The same for y, but measured down from Top, because screen y grows downwards.
            int y = (int)Math.Round((camera.Top - pos.Y + camera.Position.Y) / (camera.Top - camera.Bottom) * gl.Height);
            // A move with no button, then down and up at the same pixel: a click without a drag.
            foreach (var (name, b) in new[] { ("OnMouseMove", MouseButtons.None), ("OnMouseDown", button), ("OnMouseUp", button) })
                typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gl, new object[] { new MouseEventArgs(b, 1, x, y, 0) });
        }

        /// <summary>A node placed as its Draw tool places it (Shape.CreatesComplete).</summary>
        private static T Place<T>(ModelDesigner d, T node, Vector3 pos) where T : NodeReference
        {
            // The mesh's position becomes the node's place in the designer, the way a draw tool
            // completes a node.
            new Shape(d.DESIGNER.sm) { ParentID = -1 }.CreatesComplete(d, new Dictionary<Object3D, NodeReference> { { new Mesh { Position = pos }, node } });
            return node;
        }

        private static void Link(ModelDesigner d, NodeReference from, NodeReference to)
        {
            var link = new RefLink { FromNode = from, ToNode = to };
            from.ToLinked.Add(link);
            // Both ends list the link before it is placed, as the ends of a drawn link would.
            to.FromLinked.Add(link);
            // Node positions are 100 times the view units Place takes, so the sum divided by 200
            // is the midpoint in view units. For example, ends at x 5000 and 15000 put the link at
            // x 100.
            Place(d, link, (from.Position + to.Position) / 200f);
        }

        /// <summary>
        /// Searches all nested controls. Single fails if the name is missing or found twice, and
        /// PerformClick runs the button's Click handlers.
        /// </summary>
        private static void Press(Control form, string button) => ((Button)form.Controls.Find(button, true).Single()).PerformClick();

        /// <summary>Draw > PortEquipment (a right click), Node Setting: an input port on its left and an output port on its right.</summary>
        private static RefPortEquipment PortEquipment(ModelDesigner d, Vector3 pos)
        {
            d.CreateShape("PortEquipment");
            Click(d, pos, MouseButtons.Right);
            // The equipment just placed, taken as the last of its type in the dictionary's order.
            var eqp = d.NodeReferenceByID.Values.OfType<RefPortEquipment>().Last();
            var ports = new PortSettingForm(eqp, d);
            ports.Show();
            // Ports are added in order: index 0 on the left, index 1 on the right.
            Press(ports, "LeftAddBtn");
            Press(ports, "RightAddBtn");
            ports.Close();
            // The right port becomes the output; the links to the sink and stations use index 1
            // that way.
            eqp.PortList[1].PortType = PortType.OUTPUT;
            return eqp;
        }

        /// <summary>The source pin's scenario (count parts P1, interval s apart), then File > Save: the .xml's path.</summary>
        private static string SaveWithScenario(ModelDesigner d, NodeReference source, int interval, int count)
        {
            var scenario = new PartGenerationScenario(source.Name, "P1");
            scenario.TimeConfig.Interval = interval;
            scenario.TimeConfig.Count = count;
            // Replaces all scenarios, so this source is the only one that generates parts in the
            // saved model.
            ModelManager.Instance.PartGenerationScenarios = new Dictionary<string, List<PartGenerationScenario>> { { source.Name, new List<PartGenerationScenario> { scenario } } };
            string path = Path.Combine(Path.GetTempPath(), "jv_designed_" + Guid.NewGuid().ToString("N") + ".xml");
            Assert.True(d.SaveModel(path));
            return path;
        }

        /// <summary>Step S1 (30 s) on the equipment, part P1 of that step, 4 parts P1 90 s apart from the source, then File > Save: the .xml's path.</summary>
        private static string SaveWithStep(ModelDesigner d, NodeReference eqp, NodeReference source)
        {
            d._dicStep = new List<string> { "S1" };
            d._dicEqpStep[eqp.ID] = new HashSet<string> { "S1" };
            // P1's route is the single step S1, taking 30 s, at the equipment given in
            // _dicEqpStep.
            d._dicPartStep["P1"] = new System.ComponentModel.BindingList<global::Jalvatia.Designer.PartProcRow> { new global::Jalvatia.Designer.PartProcRow { StepName = "S1", Time = 30 } };
            // Starting at time 0 and 90 s apart, the four parts start at 0, 90, 180 and 270 s,
            // well inside the 20-minute run.
            string path = SaveWithScenario(d, source, 90, 4);
            return path;
        }

        /// <summary>Rows of a table of the run's result database.</summary>
        private static List<DataRow> Rows(string table) => SQLiteDB.Instance.SelectDataTable(table).Rows.Cast<DataRow>().ToList();

        /// <summary>Open File, Play for 20 minutes and save: count parts went in and each left at Sink1; their IDs.</summary>
        private static List<int> RunToTheSink(MainFrame frame, string file, int count)
        {
            // MainFrameTests.CloseMessageBoxes closes any message box raised while opening, so it
            // does not stop the test.
            MainFrameTests.CloseMessageBoxes(() => Assert.True(frame.OpenModel(file)));
            MainFrameTests.RunToEnd(frame, 20);
            // Writes the run's logs to the database; the Rows reads below depend on it.
            frame.SaveData();
            var inout = Rows("FACTORY_INOUT_LOG").Select(x => ((string)x["NODE_NAME"], (string)x["STATE"], Convert.ToInt32(x["PART_ID"]))).ToList();
            // Each part that entered the factory, in log order.
            var parts = inout.Where(x => x.Item2 == "Input").Select(x => x.Item3).ToList();
            Assert.Equal(count, parts.Count);
            // Outputs must match inputs one for one, in the same order and all at Sink1, so a part
            // leaving elsewhere, twice or out of order fails. Inputs 4 then 5 expect (Sink1,
            // Output, 4) then (Sink1, Output, 5).
            Assert.Equal(parts.Select(p => ("Sink1", "Output", p)), inout.Where(x => x.Item2 == "Output"));
            return parts;
        }

        /// <summary>
        /// The equipment's output port linked to a Sink pin, SaveWithStep, then Open File and Play:
        /// each part reaches the sink, carried by commandsPerPart commands of the csName controller.
        /// </summary>
        private static void RunFourPartsToTheSink(ModelDesigner d, RefPortEquipment eqp, NodeReference source, Vector3 sinkAt, string csName, int commandsPerPart)
        {
            Link(d, eqp.PortList[1], Place(d, new RefSink(), sinkAt));
            string path = SaveWithStep(d, eqp, source);
            using (var frame = new MainFrame())
            {
                var parts = RunToTheSink(frame, path, 4);
                var commands = Rows("COMMAND_LOG");
                // Every command came from a controller whose name starts with csName.
                Assert.All(commands, x => Assert.StartsWith(csName, (string)x["CS_NAME"]));
                // Each part's ID is repeated commandsPerPart times and compared with the log's IDs
                // sorted ascending. With parts 7 and 8 and 2 commands each, the log must hold 7,
                // 7, 8, 8. The expected side keeps the parts' entry order, so it matches only when
                // they entered in ascending ID order.
                Assert.Equal(parts.SelectMany(p => Enumerable.Repeat(p, commandsPerPart)), commands.Select(x => Convert.ToInt32(x["PART_ID"])).OrderBy(x => x));
            }
        }

        /// <summary>A new designer whose view is 1000 pixels square, zoomed as the layouts here are drawn.</summary>
        private static ModelDesigner NewDesigner()
        {
            var d = new ModelDesigner();
            // A fixed view size and zoom keep Click's pixel arithmetic the same from test to test.
            d.DESIGNER.glControl.Size = new System.Drawing.Size(1000, 1000);
            d.DESIGNER.Zoom(8);
            return d;
        }

        /// <summary>
        /// Draw: an AGV rail loop (40 x 20 m) with a station at the source (5 m), at each PortEquipment (15 and 35 m) and at the sink;
        /// each PortEquipment with an input and an output port (Node Setting) linked to its station; the source and sink pins.
        /// </summary>
        private static (ModelDesigner, RefPortEquipment[], RefSource) DrawFactory()
        {
            var d = NewDesigner();
            d.CreateShape("AgvRailLines");
            // Five clicks on one tool: the last returns to the first corner and closes the loop.
            foreach (var p in new[] { (0, 0), (400, 0), (400, 200), (0, 200), (0, 0) })
                Click(d, new Vector3(p.Item1, p.Item2, 0));
            var stations = new List<NodeReference>();
            // Places stations at the source (50, 0), under each equipment (150 and 350), and on
            // the far side at (200, 200) next to the sink.
            foreach (var p in new[] { (50, 0), (150, 0), (350, 0), (200, 200) })
            {
                d.CreateShape("Station");
                Click(d, new Vector3(p.Item1, p.Item2, 0), MouseButtons.Right);
                stations.Add(d.NodeReferenceByID.Values.OfType<RefAgvRailLineStation>().Last());
            }
            var eqps = new List<RefPortEquipment>();
            foreach (int x in new[] { 150, 350 })
            {
                eqps.Add(PortEquipment(d, new Vector3(x, -100, 0)));
                // After the Add, eqps.Count is 1 for the first equipment and 2 for the second,
                // which picks the stations at 150 and 350. The station feeds the input port, and
                // the output port links back to it.
                Link(d, stations[eqps.Count], eqps.Last().PortList[0]);
                Link(d, eqps.Last().PortList[1], stations[eqps.Count]);
            }
            var source = Place(d, new RefSource(), new Vector3(50, -100, 0));
            // Parts enter at the first station and leave from the one at (200, 200).
            Link(d, source, stations[0]);
            Link(d, stations[3], Place(d, new RefSink(), new Vector3(200, 300, 0)));
            // Position.X == 0 selects the rail points on the left side of the loop.
            foreach (var point in d.NodeReferenceByID.Values.OfType<RefAgvRailPoint>().Where(x => x.Position.X == 0))
                point.Type = STATION_TYPE.READY; // property grid: where the AGVs rest
            return (d, eqps.ToArray(), source);
        }

        [Fact]
        public void BaysVehiclesAndProduction_SetInTheDialogs_SurviveSaveAndOpenFile()
        {
            var (d, eqps, source) = DrawFactory();
            // Typing T1 and pressing the dialog's only button adds vehicle type T1.
            var typeForm = new VehicleTypeAddForm(d);
            typeForm.Show();
            typeForm.Controls.OfType<TextBox>().Single().Text = "T1";
            typeForm.Controls.OfType<Button>().Single().PerformClick();
            var bayForm = new BayAddForm(d);
            bayForm.Show();
            bayForm.TB_BayName.Text = "B1";
            bayForm.CB_AGVType.SelectedItem = "Agv,T1";
            bayForm.TB_AgvCnt.Text = "2";
            var group = d.NodeReferenceByID.Values.OfType<RefAgvRailLines>().Single();
            d.UpdateSelect(new List<uint> { group.ID });
            // The bay dialog works on the current selection, so the rail group is selected first.
            var baySetting = new BaySettingForm(d.SelectedNodeReferences, d);
            baySetting.Show();
            // Apply on the bay form creates bay B1 first. InitializeListBox then reloads the list,
            // so B1 can be chosen, moved to the selection and applied; message boxes raised
            // meanwhile are closed.
            MainFrameTests.CloseMessageBoxes(() =>
            {
                Press(bayForm, "BT_Apply");
                baySetting.InitializeListBox();
                var bays = (ListBox)baySetting.Controls.Find("LB_BayList", true).Single();
                bays.SelectedItem = "B1,Agv";
                Press(baySetting, "BTN_toRight");
                Press(baySetting, "BT_Apply");
            });
            Assert.All(group.CoupledModels.OfType<RefAgvRailPoint>(), x => Assert.Equal(new[] { "B1" }, x.BayList)); // Apply gave the rail its bay

            var schedule = new ScheduleSettingForm(d);
            schedule.Show();
            var stepForm = new StepSettingForm(d, schedule);
            stepForm.Show();
            stepForm.Controls.OfType<TextBox>().Single().Text = "S1";
            // Adds step S1 to the schedule through the step dialog.
            stepForm.Controls.OfType<Button>().First(x => x.Text == "Add").PerformClick();
            Control Find(string name) => schedule.Controls.Find(name, true).Single();
            ((DataTable)((DevExpress.XtraGrid.GridControl)Find("gridEqpStep")).DataSource).Rows.Add(eqps[0].Name, "S1");
            ((TabControl)Find("tabControl")).SelectedIndex = 1; // Part
            // Names the new part P1 on the Part tab selected above.
            Find("txtNewPartName").Text = "P1";
            Press(schedule, "btnAddPart");
            ((ListBox)Find("lbPartList")).SelectedItem = "P1";
            ((ListBox)Find("lbStepListPart")).SelectedItem = "S1";
            // Double-clicking the step list adds the selected step to the selected part. The later
            // check that P1's route is S1 after reopening rests on this.
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Find("lbStepListPart"), new object[] { EventArgs.Empty });
            ((ListBox)Find("lbSourcePins")).SelectedIndex = 0;
            ((ComboBox)Find("cmbScenarioPart")).SelectedItem = "P1";
            ((NumericUpDown)Find("spinInterval")).Value = 120;
            MainFrameTests.CloseMessageBoxes(() =>
            {
                Press(schedule, "btnAddScenario");
                // Adds the pin's scenario, then applies the whole schedule.
                Press(schedule, "btnApply");
            });

            string path = Path.Combine(Path.GetTempPath(), "jv_designed_" + Guid.NewGuid().ToString("N") + ".xml");
            Assert.True(d.SaveModel(path));
            // Clearing the shared type list and scenarios means the checks after reopening pass
            // only if the saved file brings them back.
            ModelManager.Instance.AGV_TypeList.Clear();
            ModelManager.Instance.PartGenerationScenarios.Clear();

            var opened = new ModelDesigner();
            opened.OpenModel(path);
            // The bay, its vehicle type and its count come back as entered.
            Assert.Equal(("T1", 2u, VEHICLETYPE.Agv), (opened.BayToMaxAgvCount["B1"].TypeName, opened.BayToMaxAgvCount["B1"].Default_Cnt, opened.BayToMaxAgvCount["B1"].VehicleType));
            Assert.Equal((eqps[0].Name, PortType.OUTPUT), (opened.NodeReferenceByID[eqps[0].ID].Name, ((RefPort)opened.NodeReferenceByID[eqps[0].PortList[1].ID]).PortType));
            Assert.All(d.NodeReferenceByID.Values.OfType<RefAgvRailLineStation>(), x => Assert.Equal(x.Position.ToString(), opened.NodeReferenceByID[x.ID].Position.ToString()));
            Assert.Equal(new[] { "S1" }, opened._dicEqpStep[eqps[0].ID]);
            Assert.Equal(new[] { "S1" }, opened._dicPartStep["P1"].Select(x => x.StepName));
            Assert.Equal(120, ModelManager.Instance.PartGenerationScenarios[source.Name].Single().TimeConfig.Interval);

            using (var frame = new MainFrame())
            {
                // Opening in the main window turns the designer's data into the run's data:
                // vehicle types, bays, MES routes and the equipment of each step.
                Assert.True(frame.OpenModel(path));
                Assert.Equal(new[] { "T1" }, ModelManager.Instance.AGV_TypeList.Keys);
                Assert.Equal(("B1", "T1", 2u, VEHICLETYPE.AGV), ModelManager.Instance.BayToInformation.Select(x => (x.BayName, x.TypeName, x.Default_Cnt, x.VehicleType)).Single());
                Assert.Equal(new[] { "S1" }, FactoryManager.Instance.MES.DicPartProc["P1"].Select(x => x.StepName));
                Assert.Equal(new[] { eqps[0].ID }, FactoryManager.Instance.MES._dicEqpByStep["S1"]);
                Assert.Equal("P1", ModelManager.Instance.PartGenerationScenarios[source.Name].Single().RootPartName);
            }
        }

        [Fact]
        public void DesignedFactory_OpenFileAndPlay_ThePinsPartsGoByAgvThroughBothEquipmentsAndLeaveAtTheSink()
        {
            ModelManager.Instance.ClearAllData(); // no model open in the window: the .db holds the layout only
            var (d, eqps, source) = DrawFactory();
            d.AGV_TypeList["T1"] = new VehicleTypeSpec(VEHICLETYPE.AGV);
            d.BayToMaxAgvCount["B1"] = new BayInformation("B1", 0, "T1", 2, VEHICLETYPE.Agv, 2);
            // Every rail point and rail station joins bay B1.
            foreach (var node in d.NodeReferenceByID.Values)
            {
                (node as RefAgvRailPoint)?.AddBay("B1");
                (node as RefAgvRailLineStation)?.AddBay("B1");
            }
            d._dicStep = new List<string> { "S1", "S2" };
            d._dicEqpStep[eqps[0].ID] = new HashSet<string> { "S1" };
            d._dicEqpStep[eqps[1].ID] = new HashSet<string> { "S2" };
            // P1 goes through S1 and then S2, 60 s each. S1 is done only at the first equipment
            // and S2 only at the second.
            d._dicPartStep["P1"] = new System.ComponentModel.BindingList<global::Jalvatia.Designer.PartProcRow> { new global::Jalvatia.Designer.PartProcRow { StepName = "S1", Time = 60 }, new global::Jalvatia.Designer.PartProcRow { StepName = "S2", Time = 60 } };
            string path = SaveWithScenario(d, source, 120, 3); // parts at 0, 120 and 240 s

            // Path.ChangeExtension names the .db beside the saved .xml, so SaveModel must have
            // written both files.
            foreach (string file in new[] { path, Path.ChangeExtension(path, ".db") }) // Open File on the .xml, then on the .db in a fresh window
            using (var frame = new MainFrame())
            {
                var parts = RunToTheSink(frame, file, 3);
                var moves = Rows("MR_LOG").Select(x => (Convert.ToInt32(x["PART_ID"]), (string)x["TO_NODE_NAME"])).ToList();
                // Each part's moves, in log order, reach the first equipment, then the second,
                // then the sink, and nothing else.
                Assert.All(parts, p => Assert.Equal(new[] { "PortEquipment1", "PortEquipment2", "Sink1" }, moves.Where(x => x.Item1 == p).Select(x => x.Item2)));
                // Every part appears in some P1 command; Distinct drops the repeats from parts
                // with several commands.
                Assert.Equal(parts, Rows("COMMAND_LOG").Where(x => (string)x["PART_NAME"] == "P1").Select(x => Convert.ToInt32(x["PART_ID"])).Distinct().OrderBy(x => x));
            }
        }

        /// <summary>
        /// Draw: Source → conveyor C1; a stocker (two clicks, Esc); Draw > Link from C1 to the stocker's rail and from the rail to conveyor C2
        /// (each conveyor gets a station linked to a rack station of the rail); C2 → PortEquipment → Sink; 4 parts 90 s apart, a 30 s step.
        /// </summary>
        [Fact]
        public void DesignedStocker_OpenFileAndPlay_TheCraneTakesEachPartOffTheConveyorIntoARackAndOutOntoTheNextConveyor()
        {
            ModelManager.Instance.ClearAllData();
            var d = NewDesigner();
            RefConveyor Conveyor(float x1, float x2, float y)
            {
                d.CreateShape("ConveyorLines");
                Click(d, new Vector3(x1, y, 0));
                Click(d, new Vector3(x2, y, 0));
                // Escape ends the tool's chain, so the next conveyor starts from its own first
                // click.
                d.DESIGNER.sm.Object.KeyDown(d, new PreviewKeyDownEventArgs(Keys.Escape), d.DESIGNER.sm);
                return d.NodeReferenceByID.Values.OfType<RefConveyor>().Last();
            }
            var source = Place(d, new RefSource(), new Vector3(-300, 0, 0));
            var c1 = Conveyor(-200, 0, 0);
            Link(d, source, c1);
            d.CreateShape("Stocker");
            Click(d, new Vector3(50, -50, 0));
            // Two clicks draw the stocker's rail upright, from y -50 to y 250.
            Click(d, new Vector3(50, 250, 0));
            d.DESIGNER.sm.Object.KeyDown(d, new PreviewKeyDownEventArgs(Keys.Escape), d.DESIGNER.sm);
            var rail = d.NodeReferenceByID.Values.OfType<RefStockerRail>().Single();
            var c2 = Conveyor(250, 450, 200);
            var linkTool = (global::Jalvatia.Designer.Link)d.CreateShape("Link");
            // MakeLink takes its points in view units. These are the conveyor's position over 100,
            // and a point on the rail at its own x and the conveyor's height: y 0 for C1, y 200
            // for C2.
            Assert.True(linkTool.MakeLink(d, c1.ID, rail.ID, (Vector3)c1.Position / 100, new Vector3(rail.Position.X / 100, 0, 0)));
            Assert.True(linkTool.MakeLink(d, rail.ID, c2.ID, new Vector3(rail.Position.X / 100, 200, 0), (Vector3)c2.Position / 100));
            var railStations = d.NodeReferenceByID.Values.OfType<RefStockerRailStation>().Select(x => x.ID).OrderBy(x => x).ToList();
            Assert.False(linkTool.MakeLink(d, c1.ID, rail.ID, (Vector3)c1.Position / 100, new Vector3(rail.Position.X / 100, 0, 0))); // C1 is linked already: no second rail station for it
            Assert.Equal(railStations, d.NodeReferenceByID.Values.OfType<RefStockerRailStation>().Select(x => x.ID).OrderBy(x => x));
            // The rail's own station list holds exactly the rail stations the designer has, no
            // more and no fewer.
            Assert.Equal(railStations, rail.StationList.Select(x => x.ID).OrderBy(x => x));
            var eqp = PortEquipment(d, new Vector3(600, 200, 0));
            Link(d, c2, eqp.PortList[0]);
            RunFourPartsToTheSink(d, eqp, source, new Vector3(750, 200, 0), "SCS", 2); // into a rack, and out of it
        }

        /// <summary>
        /// Draw: conveyor C1 (20 m); Draw > IROCV, a right click on it (its ConveyorStation, linked both ways), ProcessingTime 30 s;
        /// Source → C1 → Sink; a step on the IROCV, 4 parts 90 s apart.
        /// </summary>
        [Fact]
        public void DesignedIROCV_OpenFileAndPlay_EachPartIsTakenOffTheConveyorForItsProcessingTimeAndGoesOnToTheSink()
        {
            ModelManager.Instance.ClearAllData();
            var d = NewDesigner();
            d.CreateShape("ConveyorLines");
            Click(d, new Vector3(0, 0, 0));
            Click(d, new Vector3(200, 0, 0));
            d.DESIGNER.sm.Object.KeyDown(d, new PreviewKeyDownEventArgs(Keys.Escape), d.DESIGNER.sm);
            var conveyor = d.NodeReferenceByID.Values.OfType<RefConveyor>().Single();
            d.CreateShape("IROCV");
            // Back in view units: a right click on the conveyor's own position.
            Click(d, (Vector3)conveyor.Position / 100, MouseButtons.Right);
            var irocv = d.NodeReferenceByID.Values.OfType<RefIROCV>().Single();
            irocv.ProcessingTime = 30; // property grid
            var source = Place(d, new RefSource(), new Vector3(-100, 0, 0));
            Link(d, source, conveyor);
            Link(d, conveyor, Place(d, new RefSink(), new Vector3(300, 0, 0)));
            string path = SaveWithStep(d, irocv, source);

            using (var frame = new MainFrame())
            {
                var parts = RunToTheSink(frame, path, 4);
                var moves = Rows("MR_LOG").Select(x => (Convert.ToInt32(x["PART_ID"]), (string)x["TO_NODE_NAME"])).ToList();
                // Off the conveyor to the IROCV, then on to the sink.
                Assert.All(parts, p => Assert.Equal(new[] { irocv.Name, "Sink1" }, moves.Where(x => x.Item1 == p).Select(x => x.Item2)));
                var inout = Rows("FACTORY_INOUT_LOG");
                DateTime At(string state, int part) => Convert.ToDateTime(inout.Single(x => (string)x["STATE"] == state && Convert.ToInt32(x["PART_ID"]) == part)["INOUT_TIME"]);
                // Between entry and exit the part spends at least the 30 s ProcessingTime and at
                // most 10 s more for the rest of the trip.
                Assert.All(parts, p => Assert.InRange((At("Output", p) - At("Input", p)).TotalSeconds, 30, 40));
            }
        }

        [Fact]
        public void DesignedShuttle_OpenFileAndPlay_TheShuttleCarriesEveryPartToTheEquipment()
        {
            ModelManager.Instance.ClearAllData();
            var d = NewDesigner();
            d.CreateShape("ShuttleRailLines"); // 3 lines: the shuttle changes line on the way out and back
            // Four clicks on one tool give four points with three lines between them.
            foreach (int x in new[] { -30, -10, 10, 30 })
                Click(d, new Vector3(x, 0, 0));
            // Sorted by x, points[0] is at -30, where parts enter, and points[3] is at 30.
            var points = d.NodeReferenceByID.Values.OfType<RefShuttleRailPoint>().OrderBy(x => x.Position.X).ToList();
            points[0].StartPort = true; // property grid: a shuttle of type T1 is made here
            points[0].GenShuttleType = "T1";
            var typeForm = new VehicleTypeAddForm(d);
            typeForm.Show();
            // The kind is chosen before the name is typed; then the button adds the type.
            typeForm.Controls.OfType<ComboBox>().Single().SelectedItem = VEHICLETYPE.SHUTTLE;
            typeForm.Controls.OfType<TextBox>().Single().Text = "T1";
            typeForm.Controls.OfType<Button>().Single().PerformClick();
            var eqp = PortEquipment(d, new Vector3(45, 20, 0));
            var source = Place(d, new RefSource(), new Vector3(-40, 0, 0));
            Link(d, source, points[0]);
            Link(d, points[3], eqp.PortList[0]);
            // One SHCS command per part: the shuttle carries each part once.
            RunFourPartsToTheSink(d, eqp, source, new Vector3(65, 20, 0), "SHCS", 1);
        }

        [Fact]
        public void DesignedBufferAndEquipment_OpenFileAndPlay_ThePinsPartsGoThroughThemToTheSink()
        {
            ModelManager.Instance.ClearAllData();
            var d = NewDesigner();
            d.CreateShape("BufferGroup"); // a group of one buffer: its two clicks 1 m apart
            Click(d, new Vector3(-10, 0, 0));
            Click(d, new Vector3(-9, 0, 0));
            d.CreateShape("Equipment");
            // Places the equipment with a middle-button drag over a 10 by 10 m square, using the
            // designer tests' Gesture.
            Designer.DesignerCommandTests.Gesture(d, MouseButtons.Middle, 10, -5, 20, 5);
            var buffer = d.NodeReferenceByID.Values.OfType<RefBuffer>().Single();
            var eqp = d.NodeReferenceByID.Values.OfType<RefEquipment>().Single();
            var source = Place(d, new RefSource(), new Vector3(-30, 0, 0));
            Link(d, source, buffer);
            Link(d, buffer, eqp);
            Link(d, eqp, Place(d, new RefSink(), new Vector3(40, 0, 0)));
            string path = SaveWithStep(d, eqp, source);

            using (var frame = new MainFrame())
            {
                var parts = RunToTheSink(frame, path, 4);
                // After opening, the buffer's ParentID leads to its group node, whose BufferList
                // holds just this buffer.
                Assert.Equal(buffer.ID, ((Jalvatia.Model.Base.BufferGroup)ModelManager.Instance.SimNodes[(uint)buffer.ParentID]).BufferList.Single().ID);
                var inout = Rows("FACTORY_INOUT_LOG");
                DateTime At(string state, int part) => Convert.ToDateTime(inout.Single(x => (string)x["STATE"] == state && Convert.ToInt32(x["PART_ID"]) == part)["INOUT_TIME"]);
                // An exact equality: no time beyond the step's is allowed between entry and exit.
                Assert.All(parts, p => Assert.Equal(30, (At("Output", p) - At("Input", p)).TotalSeconds)); // the step's time at the equipment
            }
        }
    }
}
