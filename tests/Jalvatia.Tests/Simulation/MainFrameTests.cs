using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using Jalvatia.Simulation.UI;
using Simulation.Engine;
using Xunit;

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
        /// <summary>A model file as the designer saves it for the simulator: ModelManager.SaveSimNodes into a new SQLite file.</summary>
        private static string SaveModel()
        {
            string path = Path.Combine(Path.GetTempPath(), "jv_sim_model_" + Guid.NewGuid().ToString("N") + ".db");
            ModelManager.Instance.ClearAllData();
            ModelManager.Instance.AddNode(new ConveyorPoint(11, "CP_11") { PosVec3 = new PVector3(0, 0, 0) });
            ModelManager.Instance.AddNode(new ConveyorPoint(12, "CP_12") { PosVec3 = new PVector3(5000, 0, 0) });
            SQLiteDB.Instance.CreateSQLiteDBFile(path);
            SQLiteDB.Instance.ConnectDB();
            ModelManager.Instance.SaveSimNodes();
            SQLiteDB.Instance.DisconnectDB();
            ModelManager.Instance.ClearAllData();
            return path;
        }

        [Fact]
        public void OpenFile_LoadsTheSavedModel_AndTheControlPanelRunsItToItsEndTime()
        {
            string path = SaveModel();
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(path));

                Assert.Equal(new[] { "CP_11", "CP_12" }, ModelManager.Instance.SimNodes.Values.OfType<ConveyorPoint>().Select(x => x.Name).OrderBy(x => x));
                Assert.Equal(5000, ModelManager.Instance.SimNodesByName["CP_12"].PosVec3.X);
                var tree = (TreeList)frame.Controls.Find("treeListModel", true).Single();
                var typeNode = tree.Nodes.Single(x => (string)x.GetValue(0) == "ConveyorPoint");
                Assert.Equal(2, typeNode.Nodes.Count);

                // Play on the control panel: StartSimulation over the panel's time window, at speed 1000
                frame.SimEndTime = frame.SimStartTime.AddMinutes(10);
                frame.ChangeAnimationSpeed("1000");
                frame.StartSimulation(false, 0);
                var until = DateTime.Now.AddSeconds(20);
                while (SimEngine.Instance.EngineState == ENGINE_STATE.RUNNING && DateTime.Now < until)
                    System.Threading.Thread.Sleep(50);

                Assert.Equal(ENGINE_STATE.ENGINE_END, SimEngine.Instance.EngineState);
                Assert.Equal(frame.SimEndTime, SimEngine.Instance.SimDateTime);
            }
        }
    }
}
