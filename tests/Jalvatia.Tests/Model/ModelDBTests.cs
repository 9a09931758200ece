/*
 * Round-trips a small model through a SQLite file. Two transport points, a conveyor between them,
 * a source, and a sink joined by two links are saved, the model is cleared, and the same file is
 * loaded back the way opening a .db model does. The check compares the sorted type, ID and name of
 * every node, then link endpoints, the conveyor's speed and points, and the out-link lists rebuilt
 * from the links.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using Simulation.Engine;
using Xunit;

namespace Jalvatia.Tests.Model
{
    using Link = Jalvatia.Model.Base.Link;

    /// <summary>ModelManager and SQLiteDB are singletons: these tests run alone, with the window's.</summary>
    [Collection("SimulationWindow")]
    public class ModelDBTests
    {
        [Fact]
        public void SavedDB_LoadsBack_TheSameNodesAndLinks()
        {
            // A GUID in the temp file name keeps runs apart; the file is deleted at the end of the
            // test.
            string path = Path.Combine(Path.GetTempPath(), "jv_model_" + Guid.NewGuid().ToString("N") + ".db");
            var model = ModelManager.Instance;
            // Clears the singleton first, since it may still hold nodes from another test.
            model.ClearAllData();
            var start = new TransportPoint(model.GetNodeAbleID, "Start") { PosVec3 = new PVector3(0, 0, 0) };
            var end = new TransportPoint(model.GetNodeAbleID, "End") { PosVec3 = new PVector3(10000, 0, 0) };
            model.AddNode(start);
            model.AddNode(end);
            var conveyor = new Conveyor(model.GetNodeAbleID, "Conveyor", 10, start, end, CONVEYOR_TYPE.GENERAL, CONVEYOR_MOVE_TYPE.BELT,
                0, 0, 0, 0, 500, PART_ATTACHMENT.RIGID) { Speed = 1000 };
            var source = new SourcePinSample(model.GetNodeAbleID, "Source", null, "Line1");
            var sink = new Complete(model.GetNodeAbleID, "Sink");
            model.AddNode(conveyor);
            model.AddNode(source);
            model.AddNode(sink);
            model.AddNode(new Link(model.GetNodeAbleID, "Link1") { FromID = source.ID, ToID = conveyor.ID });
            model.AddNode(new Link(model.GetNodeAbleID, "Link2") { FromID = conveyor.ID, ToID = sink.ID });
            // The snapshot is taken before saving, so the comparison after loading covers every
            // node, the links included.
            var saved = model.SimNodes.Values.Select(x => x.GetType().Name + " " + x.ID + " " + x.Name).OrderBy(x => x).ToList();
            SQLiteDB.Instance.CreateSQLiteDBFile(path);
            SQLiteDB.Instance.ConnectDB();
            model.SaveSimNodes();
            SQLiteDB.Instance.DisconnectDB();
            model.ClearAllData();

            // MainFrame.OpenModel's .db path
            SQLiteDB.Instance.SetDBPath(path);
            SQLiteDB.Instance.ConnectDB();
            // Loading runs LoadSimNodes, then LoadSpecSQLiteDB, then ConnectLinks. After that, the
            // conveyor's and source's OutLinkNodes must hold the sink and the conveyor named by
            // the saved FromID and ToID.
            Assert.True(model.LoadSimNodes(out List<SimNode> simNodes));
            model.LoadSpecSQLiteDB();
            Assert.True(model.ConnectLinks());
            SQLiteDB.Instance.DisconnectDB();

            Assert.Equal(saved, model.SimNodes.Values.Select(x => x.GetType().Name + " " + x.ID + " " + x.Name).OrderBy(x => x));
            var links = model.SimNodes.Values.OfType<Link>().OrderBy(x => x.ID).Select(x => Tuple.Create(x.FromID, x.ToID));
            Assert.Equal(new[] { Tuple.Create(source.ID, conveyor.ID), Tuple.Create(conveyor.ID, sink.ID) }, links);
            var loaded = (Conveyor)model.SimNodes[conveyor.ID];
            Assert.Equal(1000, loaded.Speed);
            Assert.Equal("Start", loaded.StartPoint.Name);
            Assert.Equal("End", loaded.EndPoint.Name);
            Assert.Equal(new[] { "Sink" }, loaded.OutLinkNodes.Select(x => x.Name));
            Assert.Equal(new[] { "Conveyor" }, ((TXNode)model.SimNodes[source.ID]).OutLinkNodes.Select(x => x.Name));
            // Clears the singleton again so the next test in the collection starts empty.
            model.ClearAllData();
            File.Delete(path);
        }
    }
}
