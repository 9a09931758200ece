/*
 * Checks that SimObj.SetRotate keeps its stored angle and its Direction in step: for 0.5 and -2.0
 * rad, the heading measured from +Y about Z comes back as the angle that was set.
 */
using System;
using Jalvatia.Geometry;
using Simulation.Engine;
using Xunit;

namespace Jalvatia.Tests.Engine
{
    public class SimObjTests
    {
        [Fact]
        public void SetRotate_DirectionGivesBackTheAngleAboutZ()
        {
            var obj = new SimObj();
            foreach (double angle in new[] { 0.5, -2.0 })
            {
                obj.SetRotate(angle, new PVector3(0, 0, 2));
                Assert.Equal(angle, PVector3.AngleRadian(new PVector3(0, 1, 0), obj.Direction, PVector3.Coordinate.Z), 9);
                Assert.Equal(angle, obj.AngleInRadians);
            }
        }
    }
}
