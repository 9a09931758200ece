/*
 * Checks two control rules. CSharpDijkstra picks the cheapest route over line costs and reads the
 * costs again on each new search. A ZCU zone holds one vehicle at a time. The helpers add points
 * and named lines to a fresh ModelManager, so routes can be compared by point name.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using Simulation.Engine;
using Xunit;

namespace Jalvatia.Tests.Model
{
    /// <summary>The rules the vehicles and their controllers rest on.</summary>
    public class ControlRuleTests
    {
        /// <summary>
        /// The line's name is "L" plus both point names, which is how the test later fetches "LCD"
        /// back through GetNode.
        /// </summary>
        private static TransportLine Line(ModelManager model, TransportPoint from, TransportPoint to, double cost)
        {
            var line = new TransportLine(model.GetNodeAbleID, "L" + from.Name + to.Name, from, to) { Cost = cost };
            model.AddNode(line);
            return line;
        }

        private static TransportPoint Point(ModelManager model, string name, double x, double y)
        {
            var point = new TransportPoint(model.GetNodeAbleID, name) { PosVec3 = new PVector3(x, y, 0) };
            model.AddNode(point);
            return point;
        }

        [Fact]
        public void CSharpDijkstra_TakesTheCheaperRoute_AndFollowsACostChange()
        {
            var model = new ModelManager();
            var a = Point(model, "A", 0, 0);
            var b = Point(model, "B", 10, 10);
            var c = Point(model, "C", 10, -10);
            var d = Point(model, "D", 20, 0);
            Line(model, a, b, 10);
            Line(model, b, d, 10);
            var ac = Line(model, a, c, 5);
            Line(model, c, d, 30);

            double cost = 0;
            // Going A-B-D costs 10+10 = 20, against 5+30 = 35 through C, so B's route wins. The
            // returned route lists only the points.
            var route = new CSharpDijkstra(new List<TXNode> { a, b, c, d }).GetRouteList(a, d, ref cost);
            Assert.Equal(new[] { "A", "B", "D" }, route.Select(x => x.Name));
            Assert.Equal(20, cost);

            // Lowering A-C to 1 and C-D to 2 makes A-C-D cost 3 against 20, and a new
            // CSharpDijkstra over the same nodes follows the change.
            ac.Cost = 1;
            var cd = (TransportLine)model.GetNode("LCD");
            cd.Cost = 2;
            route = new CSharpDijkstra(new List<TXNode> { a, b, c, d }).GetRouteList(a, d, ref cost);
            Assert.Equal(new[] { "A", "C", "D" }, route.Select(x => x.Name));
            Assert.Equal(3, cost);
        }

        [Fact]
        public void ZCU_AdmitsOneVehicle_AndTheNextOnlyAfterTheFirstLeaves()
        {
            var model = new ModelManager();
            var zcu = new ZCU("Zone1", null);
            var first = new Vehicle();
            var second = new Vehicle();

            zcu.EnterProcess(0, first);

            // While first is inside, the zone still reports it as able to enter but refuses
            // second; ExitProcess then frees the zone for second.
            Assert.True(zcu.IsAvailableToEnter(first));
            Assert.False(zcu.IsAvailableToEnter(second));

            zcu.ExitProcess(1, first);

            Assert.True(zcu.IsAvailableToEnter(second));
        }
    }
}
