/*
 * Checks AGV rail points and lines built in memory, saved to XmlDB and loaded back, and the point
 * integrity check. A line is given two point IDs and the shared node dictionary. From these it
 * takes its length from the point positions, after which the start point's ToLine and the end
 * point's FromLine hold it. The save test writes every node with SaveXmlDB, saves and reloads the
 * XML, and rebuilds the nodes with AnimationModelManager.LoadXml into a fresh dictionary,
 * expecting the same names, positions, ends, links and length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Database;
using THREE;
using Xunit;

namespace Jalvatia.Tests.Animation
{
    public class RefNodeTests
    {
        private static Dictionary<uint, NodeReference> TwoPointsAndLine(out RefAgvRailLine line)
        {
            var nodes = new Dictionary<uint, NodeReference>();
            var from = new RefAgvRailPoint(101, "AgvRailPoint1", true) { Position = new Vector3(1000, 2000, 0) };
            var to = new RefAgvRailPoint(102, "AgvRailPoint2", true) { Position = new Vector3(4000, 6000, 0) };
            nodes.Add(from.ID, from);
            nodes.Add(to.ID, to);
            line = new RefAgvRailLine(103, "AgvRailLine1", to.ID, from.ID, false, nodes);
            nodes.Add(line.ID, line);
            return nodes;
        }

        [Fact]
        public void RailLine_FromTwoPoints_HasTheirDistanceAndLinksThem()
        {
            var nodes = TwoPointsAndLine(out RefAgvRailLine line);

            // The points differ by 3000 in X and 4000 in Y, so the length is sqrt(3000² + 4000²) =
            // 5000, checked to three decimal places.
            Assert.Equal(5000, line.Distance, 3);
            Assert.Same(line, ((RefAgvRailPoint)nodes[101]).ToLine[0]);
            Assert.Same(line, ((RefAgvRailPoint)nodes[102]).FromLine[0]);
        }

        [Fact]
        public void RailNodes_SavedWithSaveXmlDB_LoadBackThroughTheirLoadXml()
        {
            var nodes = TwoPointsAndLine(out RefAgvRailLine line);
            // A fresh GUID, formatted without hyphens, keeps each run's temporary file apart; the
            // finally block deletes it even when an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), "jv_refnodes_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                foreach (NodeReference node in nodes.Values)
                    Assert.True(node.SaveXmlDB());
                XmlDB.SaveInstance.Save(path);
                XmlDB.LoadInstance(path);

                var loaded = new Dictionary<uint, NodeReference>();
                // Rebuilds the nodes from the loaded document into an empty dictionary, so every
                // object checked below is a new one and the links asserted are made by loading,
                // not kept from the originals.
                AnimationModelManager.LoadXml(0, loaded);

                var from = Assert.IsType<RefAgvRailPoint>(loaded[101]);
                var to = Assert.IsType<RefAgvRailPoint>(loaded[102]);
                var loadedLine = Assert.IsType<RefAgvRailLine>(loaded[103]);
                Assert.Equal("AgvRailPoint2", to.Name);
                Assert.Equal("AgvRailLine1", loadedLine.Name);
                Assert.Equal(4000, to.Position.X);
                Assert.Equal(6000, to.Position.Y);
                Assert.Equal(101u, loadedLine.FromPointID);
                Assert.Equal(102u, loadedLine.ToPointID);
                Assert.Same(loadedLine, from.ToLine[0]);
                Assert.Same(loadedLine, to.FromLine[0]);
                Assert.Equal(5000, loadedLine.Distance, 3);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CheckInteGrity_ReportsPointOnlyEnteredByOneWayLines()
        {
            var nodes = new Dictionary<uint, NodeReference>();
            var sink = new RefAgvRailPoint(201, "AgvRailPoint1", true);
            var a = new RefAgvRailPoint(202, "AgvRailPoint2", true) { Position = new Vector3(0, 1000, 0) };
            var b = new RefAgvRailPoint(203, "AgvRailPoint3", true) { Position = new Vector3(1000, 0, 0) };
            foreach (var point in new[] { sink, a, b })
                nodes.Add(point.ID, point);
            // Both lines end at sink: its ID is passed as the end point, with a and b as starts,
            // and both are one-way. No line leaves sink, so the check reports it once as an
            // unconnected point and records its position in errorPos.
            var lineA = new RefAgvRailLine(204, "AgvRailLine1", sink.ID, a.ID, false, nodes);
            var lineB = new RefAgvRailLine(205, "AgvRailLine2", sink.ID, b.ID, false, nodes);

            var errors = new List<LogData>();
            var errorPos = new Dictionary<uint, (string, Vector3)>();
            sink.CheckInteGrity(nodes, ref errors, ref errorPos);

            var error = Assert.Single(errors);
            Assert.Equal(ERRORTYPE.UNCONNECTED_POINT_ERROR, error.ErrorType);
            Assert.Equal(sink.ID, error.ID);
            Assert.True(errorPos.ContainsKey(sink.ID));

            // Making one line two-way gives sink a way out, and the check then adds no error; only
            // errors is cleared, so errorPos still holds sink's entry from the first run.
            lineB.IsTwoWay = true;
            errors.Clear();
            sink.CheckInteGrity(nodes, ref errors, ref errorPos);
            Assert.Empty(errors);
        }
    }
}
