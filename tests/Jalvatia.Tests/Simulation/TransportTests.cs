/*
 * Builds small factory models in SQLite files, opens each in the main window, runs it, and checks
 * the result tables, once for each transport kind: AGV, OHT, conveyor, person, shuttle and
 * stocker. SaveModel writes the common part, which is two buffers and an equipment with one step
 * and a three-part schedule. It then calls a delegate that adds the transport between IN_BUF and
 * EQ_BUF, using IDs from 20 on. RunAndAssertDelivered opens the file, plays it, saves, and
 * compares FACTORY_INOUT_LOG, MR_LOG and COMMAND_LOG with what that transport must produce. Two
 * more cases check that opening a second model keeps none of the first's vehicle types or bays,
 * and that the AI data file gets one AMHS_AI row per delivered transfer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using Jalvatia.Model.Base.Structure;
using Jalvatia.Simulation.UI;
using Simulation.Engine;
using Xunit;
using Buffer = Jalvatia.Model.Base.Buffer;
using Equipment = Jalvatia.Model.Base.Equipment;
using Link = Jalvatia.Model.Base.Link;

namespace Jalvatia.Tests.Simulation
{
    /// <summary>Factory models whose parts go from IN_BUF to EQ_BUF on one kind of transport, then to EQP and out of the factory.</summary>
    [Collection("SimulationWindow")]
    public class TransportTests
    {
        /// <summary>IN_BUF and EQ_BUF -> EQP, step S1 (seconds long, 60 s) on EQP, 3 parts into IN_BUF interval apart (0, 120 and 240 s); addTransport joins IN_BUF to EQ_BUF (IDs from 20 on).</summary>
        internal static string SaveModel(Action<ModelManager> addTransport, double interval = 120, double seconds = 60)
        {
            // A GUID in the file name keeps repeated runs from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), "jv_transport_" + Guid.NewGuid().ToString("N") + ".db");
            var mm = ModelManager.Instance;
            // Clears nodes left by earlier tests from the singleton and gives this model new MES
            // and MCS instances.
            mm.ClearAllData();
            mm.InitializeMESnMCS(new MES(), new MCS_GARDETRA());
            mm.AddNode(new Buffer(10, "IN_BUF"));
            mm.AddNode(new Buffer(11, "EQ_BUF"));
            mm.AddNode(new Equipment(12, "EQP"));
            // Link 13 joins EQ_BUF to EQP, so parts from IN_BUF reach the equipment only through
            // whatever addTransport joins to EQ_BUF.
            Link(mm, 13, mm.SimNodes[11], mm.SimNodes[12]);
            addTransport(mm);
            // A constant distribution with offset 0 makes every part spend exactly seconds on EQP,
            // 60 by default.
            var step = new StepData(1, "S1", "Process") { ProcessingTimeData = new ProcessingTime(DistributionType.Constant, PROCESSING_TIMEUNIT.SECOND, seconds, 0) };
            step.IdsOfEqp.Add(12);
            FactoryManager.Instance.StepDatas[1] = step;
            var product = new ProductData { ProductID = 1, ProductName = "P1" };
            product.IdsOfStep.Add(1);
            // With the defaults this passes 2*120+60 = 300 and a spacing of 120. The shuttle case
            // passes 90, giving 240 and 90.
            product.ProductionSchedules.Add(new ProductionSchedule(1, 10, 1, 1, 2 * interval + 60, 0, interval));
            FactoryManager.Instance.ProductDatas[1] = product;
            SQLiteDB.Instance.CreateSQLiteDBFile(path);
            SQLiteDB.Instance.ConnectDB();
            mm.SaveSimNodes();
            // Factory data and the vehicle records go to the same open connection before it is
            // closed, so the file is complete before any window opens it.
            FactoryManager.Instance.SaveFactoryDatas();
            foreach (var table in mm.VehicleRecords(mm.BayToInformation)) // the vehicle types and bays the transport set
                ModelManager.SaveRecords(table.Key, table.Value);
            SQLiteDB.Instance.DisconnectDB();
            return path;
        }

        private static void Link(ModelManager mm, uint id, SimNode from, SimNode to)
        {
            // Link names are "L" plus the ID, so they stay unique as long as the IDs do.
            mm.AddNode(new Link(id, "L" + id) { FromID = from.ID, ToID = to.ID });
        }

        /// <summary>Open File, Play for 20 minutes and the control panel's save at the end; then each part went in at IN_BUF and out at EQP, the Log tab has no error of a rail's index of its vehicles, and MR_LOG and COMMAND_LOG hold the transport (commands carrying each part; a conveyor makes none).</summary>
        private static void RunAndAssertDelivered(string path, string csName, int commands = 1, double? unloadingTime = null)
        {
            // Disposing the frame at the end of the block closes the window even when an assert
            // fails.
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(path));
                // Plays 20 simulated minutes, as the summary says, ending well after the last
                // part's release and its 60 s step.
                MainFrameTests.RunToEnd(frame, 20);
                frame.SaveData();
                // DoEvents lets pending window messages run, so the Log grid reflects the run
                // before it is read.
                System.Windows.Forms.Application.DoEvents();
                var log = (System.ComponentModel.BindingList<LogItem>)((DevExpress.XtraGrid.GridControl)frame.Controls.Find("Grid_Log", true).Single()).DataSource;
                Assert.DoesNotContain(log, x => x.Message.Contains("TransportLine."));

                List<System.Data.DataRow> Rows(string table) => SQLiteDB.Instance.SelectDataTable(table).Rows.Cast<System.Data.DataRow>().ToList();
                // Each in/out row is reduced to node, state and part ID; the Input rows give the
                // part IDs, and there must be exactly three.
                var inout = Rows("FACTORY_INOUT_LOG").Select(x => ((string)x["NODE_NAME"], (string)x["STATE"], Convert.ToInt32(x["PART_ID"]))).ToList();
                var parts = inout.Where(x => x.Item2 == "Input").Select(x => x.Item3).ToList();
                Assert.Equal(3, parts.Count);
                // Every part that came in must leave at EQP, in the same order as it entered.
                Assert.Equal(parts.Select(p => ("EQP", "Output", p)), inout.Where(x => x.Item2 == "Output"));
                // MR_LOG holds one request per part, from IN_BUF to EQP, in input order; the
                // transport's stations and EQ_BUF never appear as its endpoints.
                Assert.Equal(parts.Select(p => ("IN_BUF", "EQP", p)), Rows("MR_LOG").Select(x => ((string)x["FROM_NODE_NAME"], (string)x["TO_NODE_NAME"], Convert.ToInt32(x["PART_ID"]))));
                var carried = Rows("COMMAND_LOG").Where(x => (string)x["PART_NAME"] != "MHSPart"); // not the commands with no part (to a rest station)
                // CS_NAME must start with the control-system name passed in, such as "ACS" for the
                // AGV case or "SHCS" for the shuttle.
                Assert.All(carried, x => Assert.StartsWith(csName, (string)x["CS_NAME"]));
                // Each part must appear commands times among the carrying commands. That is once
                // for AGV, OHT, person and shuttle, twice for the stocker, and never for the
                // conveyor, whose carried list must then be empty. The command side is sorted by
                // part ID before comparing.
                Assert.Equal(parts.SelectMany(p => Enumerable.Repeat(p, commands)), carried.Select(x => Convert.ToInt32(x["PART_ID"])).OrderBy(x => x));

                // each carrying command's times lie in the run, in order; its durations are theirs; its MR is its part's, which counts it
                var mrs = Rows("MR_LOG").ToDictionary(x => Convert.ToInt32(x["ID"]));
                Assert.All(carried, x =>
                {
                    // The six timestamps must already be ascending, from activation through to
                    // completion.
                    var times = new[] { "ACTIVATED_TIME", "ASSIGNED_TIME", "LOADING_START_TIME", "LOADED_TIME", "UNLOADING_START_TIME", "COMPLETED_TIME" }.Select(c => Convert.ToDateTime(x[c])).ToList();
                    Assert.Equal(times.OrderBy(t => t), times);
                    Assert.InRange(times[0], frame.SimStartTime, frame.SimEndTime);
                    Assert.InRange(times[5], frame.SimStartTime, frame.SimEndTime);
                    // The stored loading and unloading durations may differ from their timestamps'
                    // differences by at most one second either way.
                    Assert.InRange((double)x["LOADING_TIME"] - (times[3] - times[2]).TotalSeconds, -1, 1);
                    Assert.InRange((double)x["UNLOADING_TIME"] - (times[5] - times[4]).TotalSeconds, -1, 1);
                    if (unloadingTime != null) // the vehicle spends its type's unloading time before it hands the part over
                        Assert.Equal(unloadingTime.Value, (double)x["UNLOADING_TIME"], 1);
                    // Each command's MR_ID must point to the MR row of the same part it carried.
                    Assert.Equal(Convert.ToInt32(x["PART_ID"]), Convert.ToInt32(mrs[Convert.ToInt32(x["MR_ID"])]["PART_ID"]));
                });
                // Each MR row's COMMAND_COUNT equals the number of carrying commands that name it,
                // so for the stocker every MR counts 2.
                Assert.All(mrs.Values, m => Assert.Equal(carried.Count(x => Convert.ToInt32(x["MR_ID"]) == Convert.ToInt32(m["ID"])), Convert.ToInt32(m["COMMAND_COUNT"])));
            }
        }

        /// <summary>An AGV rail line in bay B1 whose stations S1 and S2 join IN_BUF to EQ_BUF.</summary>
        private static void AddAgv(ModelManager mm)
        {
            // P1 is a READY point at the line's start and P2 a plain point at x = 10000; the
            // stations S1 and S2 sit at 2000 and 8000 on the line between them.
            var p1 = new AgvRailPoint(20, "P1", STATION_TYPE.READY) { PosVec3 = new PVector3(0, 0, 0), LayerName = "0" };
            var p2 = new AgvRailPoint(21, "P2", STATION_TYPE.NONE) { PosVec3 = new PVector3(10000, 0, 0), LayerName = "0" };
            var line = new AgvRailLine(22, "R1", p1, p2, true);
            var s1 = new AgvRailLineStation(23, "S1", STATION_TYPE.NONE, line, new PVector3(2000, 0, 0));
            var s2 = new AgvRailLineStation(24, "S2", STATION_TYPE.NONE, line, new PVector3(8000, 0, 0));
            // Every transport node gets bay B1, which BayToInformation below ties to vehicle type
            // T1 of kind AGV.
            foreach (var node in new TXNode[] { p1, p2, line, s1, s2 })
            {
                node.LstBay.Add("B1");
                mm.AddNode(node);
            }
            // IN_BUF (10) feeds S1, and S2 feeds EQ_BUF (11), so the rail carries parts between
            // the two buffers.
            Link(mm, 25, mm.SimNodes[10], s1);
            Link(mm, 26, s2, mm.SimNodes[11]);
            mm.AGV_TypeList["T1"] = new VehicleTypeSpec(VEHICLETYPE.AGV);
            mm.BayToInformation = new List<BayInformation> { new BayInformation("B1", 1, "T1", 1, VEHICLETYPE.AGV, 0) };
        }

        [Fact]
        public void Agv_CarriesThePartsFromTheInputBufferToTheEquipment()
        {
            // The expected unloading time comes from a fresh AGV VehicleTypeSpec, the same default
            // spec that AddAgv registers as T1.
            RunAndAssertDelivered(SaveModel(AddAgv), "ACS", unloadingTime: new VehicleTypeSpec(VEHICLETYPE.AGV).UnLoadingTime);
        }

        /// <summary>Open File of the AGV model with a source and Play for an hour (the source records the WIP), then of a model with another source and no VEHICLE_TYPE table: it has nothing of the first.</summary>
        [Fact]
        public void AModelOpenedAfterAnAgvModel_HasNoneOfItsVehicleTypesAndBays_AndItsSourceRecordsTheWip()
        {
            // The AGV model with source SRC_30 is opened and played first, then the other file.
            // Both run in one frame, so anything left over from the first run would still be in
            // the singletons.
            string second = MultiReportFormTests.SaveModel();
            string first = SaveModel(mm => { AddAgv(mm); mm.AddNode(new SourcePinSample(30, "SRC_30") { PosVec3 = new PVector3(0, 0, 0) }); });
            using (var frame = new MainFrame())
            {
                foreach (string path in new[] { first, second })
                {
                    Assert.True(frame.OpenModel(path));
                    MainFrameTests.RunToEnd(frame, 60);
                    frame.SaveData();
                }

                // After the second model is opened and played, the AGV types and bay list set by
                // the first model must be empty.
                Assert.Empty(ModelManager.Instance.AGV_TypeList);
                Assert.Empty(ModelManager.Instance.BayToInformation);
                // Exactly one result file must exist for the second model, and its WIP entries
                // must name only SRC_21, not the first model's SRC_30.
                string result = Directory.GetFiles("Simulation Results", "SimResult_[" + Path.GetFileNameWithoutExtension(second) + "]_*.xml").Single();
                Assert.Equal(new[] { "SRC_21" }, System.Xml.Linq.XDocument.Load(result).Descendants("WIP").Select(x => x.Attribute("NAME").Value));
            }
        }

        /// <summary>Generate AI Data on, the control panel's Play: each transfer the AGV delivered (3 parts, IN_BUF to EQ_BUF) is an AMHS_AI row of the AI data file.</summary>
        [Fact]
        public void GenerateAIData_EachDeliveredTransferIsAnAMHS_AIRowOfTheAIDataFile()
        {
            string path = SaveModel(AddAgv);
            using (var frame = new MainFrame())
            {
                // The frame is shown so the control panel can drive it the way a user would.
                frame.Show();
                Assert.True(frame.OpenModel(path));
                // 20 simulated minutes, the same length as RunAndAssertDelivered uses.
                frame.SimEndTime = frame.SimStartTime.AddMinutes(20);
                frame.GenAIData = true; // as the ribbon's Generate AI Data sets it
                var panel = new SimControlForm(frame);
                panel.Show();
                ((System.Windows.Forms.NumericUpDown)panel.Controls.Find("numericUpDown1", true).Single()).Value = 1000;
                var play = (System.Windows.Forms.Button)panel.Controls.Find("simpleButton1", true).Single();
                // CloseMessageBoxes dismisses dialogs raised while Play runs, and WaitWhile polls
                // until the Play button is enabled again.
                MainFrameTests.CloseMessageBoxes(() =>
                {
                    play.PerformClick();
                    MainFrameTests.WaitWhile(() => !play.Enabled); // the run ended and the panel saved it
                });
                panel.Close();
            }

            // The AI data sits in the file SimDBManager points at, so the model's connection is
            // closed and the shared SQLiteDB is pointed there instead.
            SQLiteDB.Instance.DisconnectDB();
            SQLiteDB.Instance.SetDBPath(SimDBManager.Instance.DBPath);
            Assert.True(SQLiteDB.Instance.ConnectDB());
            var rows = SQLiteDB.Instance.SelectDataTable("AMHS_AI").Rows.Cast<System.Data.DataRow>().ToList();
            Assert.Equal(3, rows.Count);
            // Every row must be a transfer from node 10 (IN_BUF) to node 11 (EQ_BUF), read back as
            // 64-bit integers.
            Assert.All(rows, x => Assert.Equal((10L, 11L), (Convert.ToInt64(x["From_Node"]), Convert.ToInt64(x["To_Node"]))));
            // Pre-drive time may be zero but main-drive time may not, and the total must be their
            // exact sum.
            Assert.All(rows, x => Assert.True((double)x["PreDrive_Time"] >= 0 && (double)x["MainDrive_Time"] > 0 && (double)x["Total_Time"] == (double)x["PreDrive_Time"] + (double)x["MainDrive_Time"]));
        }

        /// <summary>An OHT rail loop in bay B1 (P1 to P2 and back) whose stations S1 and S2 join IN_BUF to EQ_BUF, with 2 OHTs and a ready station for each on the way back.</summary>
        internal static void AddOht(ModelManager mm)
        {
            // R1 runs from P1 to P2 and R2 runs back, closing the loop. S1 and S2 sit on R1 at
            // 2000 and 8000, and the two READY stations sit on R2.
            var p1 = new OhtRailPoint(20, "P1") { PosVec3 = new PVector3(0, 0, 0), LayerName = "0" };
            var p2 = new OhtRailPoint(21, "P2") { PosVec3 = new PVector3(10000, 0, 0), LayerName = "0" };
            var r1 = new OhtRailLine(22, "R1", p1, p2, false);
            var r2 = new OhtRailLine(23, "R2", p2, p1, false); // back to P1: a loop
            var s1 = new OhtRailLineStation(24, "S1", r1, new PVector3(2000, 0, 0));
            var s2 = new OhtRailLineStation(25, "S2", r1, new PVector3(8000, 0, 0));
            var ready1 = new OhtRailLineStation(28, "RDY1", r2, new PVector3(6000, 0, 0)) { StationType = STATION_TYPE.READY };
            var ready2 = new OhtRailLineStation(29, "RDY2", r2, new PVector3(3000, 0, 0)) { StationType = STATION_TYPE.READY };
            foreach (var node in new TXNode[] { p1, p2, r1, r2, s1, s2, ready1, ready2 })
            {
                node.LstBay.Add("B1");
                mm.AddNode(node);
            }
            Link(mm, 26, mm.SimNodes[10], s1);
            Link(mm, 27, s2, mm.SimNodes[11]);
            mm.OHT_TypeList["T1"] = new VehicleTypeSpec(VEHICLETYPE.OHT);
            mm.BayToInformation = new List<BayInformation> { new BayInformation("B1", 2, "T1", 2, VEHICLETYPE.OHT, 0) };
        }

        [Fact]
        public void Oht_CarriesThePartsFromTheInputBufferToTheEquipment()
        {
            // Each part must be carried by one command whose control system is named from "OCS",
            // the default count.
            RunAndAssertDelivered(SaveModel(AddOht), "OCS");
        }

        [Fact]
        public void Conveyor_CarriesThePartsFromTheInputBufferToTheEquipment()
        {
            string path = SaveModel(mm =>
            {
                // The conveyor needs no bay or vehicle type: IN_BUF is linked straight to C1, and
                // C1 to EQ_BUF.
                var p1 = new ConveyorPoint(20, "CP1") { PosVec3 = new PVector3(0, 0, 0), LayerName = "0" };
                var p2 = new ConveyorPoint(21, "CP2") { PosVec3 = new PVector3(10000, 0, 0), LayerName = "0" };
                var conveyor = new Conveyor(22, "C1", 10, p1, p2, CONVEYOR_TYPE.GENERAL, CONVEYOR_MOVE_TYPE.BELT, 0, 0, 0, 0, 500, PART_ATTACHMENT.RIGID) { Speed = 1000, LayerName = "0" };
                foreach (var node in new TXNode[] { p1, p2, conveyor })
                    mm.AddNode(node);
                Link(mm, 23, mm.SimNodes[10], conveyor);
                Link(mm, 24, conveyor, mm.SimNodes[11]);
            });

            // With commands set to 0, the carried list must be empty, so only the in/out and MR
            // logs are checked against the parts.
            RunAndAssertDelivered(path, "CCS", commands: 0);
        }

        [Fact]
        public void Person_CarriesThePartsFromTheInputBufferToTheEquipment()
        {
            string path = SaveModel(mm =>
            {
                var p1 = new PersonPoint(20, "P1") { PosVec3 = new PVector3(0, 0, 0), LayerName = "0" };
                // P2 is the STANDBY point of the two-way walking line; S1 and S2 sit at lengths
                // 2000 and 8000 along it.
                var p2 = new PersonPoint(21, "P2") { StationType = STATION_TYPE.STANDBY, PosVec3 = new PVector3(10000, 0, 0), LayerName = "0" };
                var line = new PersonLine(22, "W1") { IsTwoWay = true };
                line.Initialize4StartEndPoint(p1, p2);
                var s1 = new PersonStation { ID = 23, Name = "S1", Line = line, Length = 2000, LayerName = "0" };
                var s2 = new PersonStation { ID = 24, Name = "S2", Line = line, Length = 8000, LayerName = "0" };
                foreach (var node in new TXNode[] { p1, p2, line, s1, s2 })
                {
                    node.LstBay.Add("B1");
                    mm.AddNode(node);
                }
                // The stations are also registered on the line itself, after being added to the
                // model.
                line.AddStation(s1);
                line.AddStation(s2);
                Link(mm, 25, mm.SimNodes[10], s1);
                Link(mm, 26, s2, mm.SimNodes[11]);
                mm.Person_TypeList["T1"] = new VehicleTypeSpec(VEHICLETYPE.PERSON);
                mm.BayToInformation = new List<BayInformation> { new BayInformation("B1", 1, "T1", 1, VEHICLETYPE.PERSON, 0) };
            });

            RunAndAssertDelivered(path, "PCS");
        }

        [Fact]
        public void Shuttle_CarriesThePartsFromTheInputBufferToTheEquipment()
        {
            string path = SaveModel(mm =>
            {
                // P1 is the start port that generates shuttles of type T1; unlike the AGV, OHT and
                // person cases, no BayToInformation is set.
                var p1 = new ShuttleRailPoint(20, "P1") { StartPort = true, GenShuttleType = "T1", PosVec3 = new PVector3(0, 0, 0), LayerName = "0" };
                var p2 = new ShuttleRailPoint(21, "P2") { PosVec3 = new PVector3(10000, 0, 0), LayerName = "0" };
                var line = new ShuttleRailLine(22, "R1") { IsTwoWay = true };
                line.Initialize4StartEndPoint(p1, p2);
                foreach (var node in new TXNode[] { p1, p2, line })
                    mm.AddNode(node);
                // The shuttle rail's end points are linked directly: IN_BUF to P1 and P2 to
                // EQ_BUF.
                Link(mm, 25, mm.SimNodes[10], p1);
                Link(mm, 26, p2, mm.SimNodes[11]);
                mm.Shuttle_TypeList["T1"] = new VehicleTypeSpec(VEHICLETYPE.SHUTTLE);
            }, 90, 45); // the part made at 90 s waits for the shuttle while EQP ends the first: MES sends it again, to EQP

            RunAndAssertDelivered(path, "SHCS");
        }

        [Fact]
        public void Stocker_CarriesThePartsFromTheInputBufferToTheEquipment()
        {
            string path = SaveModel(mm =>
            {
                // A stocker with one rail, a crane at speed 1000, and a rack tied to station SS2
                // through RackIDText; ports 29 and 30 are the stocker's in and out ports.
                var stocker = new Stocker(20, "STK");
                var p1 = new StockerRailPoint(21, "SP1") { PosVec3 = new PVector3(0, 0, 0) };
                var p2 = new StockerRailPoint(22, "SP2") { PosVec3 = new PVector3(10000, 0, 0) };
                var crane = new StockerCrane { ID = 23, Name = "CR", Speed = 1000, StopTime = 5 };
                var rack = new StockerRack(24, "RK", 1, 2) { ConnectedStocker = stocker, PosVec3 = new PVector3(4000, 2000, 0) };
                var rail = new StockerRail(25, "SR", p1, p2) { ConnectedStocker = stocker };
                rail.AddCrane(crane);
                var inS = new StockerRailStation(26, "SS1", rail, new PVector3(1000, 0, 0));
                var rackS = new StockerRailStation(27, "SS2", rail, new PVector3(5000, 0, 0)) { RackIDText = new[] { "24" }, PartTypeList = { "ALL" } };
                var outS = new StockerRailStation(28, "SS3", rail, new PVector3(9000, 0, 0));
                foreach (var node in new TXNode[] { stocker, p1, p2, crane, rack, rail, inS, rackS, outS, new StockerInOutPort(29, "IN"), new StockerInOutPort(30, "OUT") })
                    mm.AddNode(node);
                // Parts go from IN_BUF to port IN and on to station SS1, then from SS3 to port OUT
                // and on to EQ_BUF, with the rack station SS2 between them on the rail.
                Link(mm, 31, mm.SimNodes[10], mm.SimNodes[29]);
                Link(mm, 32, mm.SimNodes[29], inS);
                Link(mm, 33, outS, mm.SimNodes[30]);
                Link(mm, 34, mm.SimNodes[30], mm.SimNodes[11]);
            });

            RunAndAssertDelivered(path, "SCS", commands: 2); // in-port to rack, rack to out-port
        }
    }
}
