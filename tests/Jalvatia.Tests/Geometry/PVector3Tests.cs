/*
 * Pins down the geometric and kinematic helpers the model relies on: vector length, direction and
 * midpoint, headings measured from +Y counter-clockwise about Z, rotation, curved-line arc
 * geometry, and stopping-distance formulas. Each case uses numbers that can be checked by hand.
 */
using System;
using Jalvatia.Geometry;
using Xunit;

namespace Jalvatia.Tests.Geometry
{
    public class PVector3Tests
    {
        /// <summary>
        /// Compares each component to six decimal places, since direction and rotation results
        /// carry floating-point error.
        /// </summary>
        private static void AssertVector(PVector3 expected, PVector3 actual)
        {
            Assert.Equal(expected.X, actual.X, 6);
            Assert.Equal(expected.Y, actual.Y, 6);
            Assert.Equal(expected.Z, actual.Z, 6);
        }

        [Fact]
        public void ConveyorLengthAndDirection_FollowItsPoints()
        {
            PVector3 start = new PVector3(1000, 2000, 0);
            PVector3 end = new PVector3(4000, 6000, 0);

            // The 3000 by 4000 offset is a 3-4-5 triangle, so the length is 5000 and the unit
            // direction is (0.6, 0.8, 0); the center is the midpoint of the two points.
            Assert.Equal(5000, PVector3.Distance(end, start), 6);
            AssertVector(new PVector3(0.6, 0.8, 0), PVector3.Direction(start, end));
            AssertVector(new PVector3(2500, 4000, 0), PVector3.Center(start, end));
            Assert.True(start + PVector3.Direction(start, end) * 5000 == end);
        }

        [Fact]
        public void Heading_IsMeasuredFromPlusYCounterClockwise()
        {
            PVector3 up = new PVector3(0, 1, 0);

            // Turning +Y toward -X gives +pi/2 and toward +X gives -pi/2, so positive angles turn
            // counter-clockwise when seen from +Z.
            Assert.Equal(Math.PI / 2, PVector3.AngleRadian(up, new PVector3(-1, 0, 0), PVector3.Coordinate.Z), 9);
            Assert.Equal(-Math.PI / 2, PVector3.AngleRadian(up, new PVector3(1, 0, 0), PVector3.Coordinate.Z), 9);
            Assert.Equal(135, PVector3.AngleDegree(up, PVector3.DegreeToDirection(135), PVector3.Coordinate.Z), 9);

            // LeftSTB: +90 beside the line, RightSTB: -90
            PVector3 line = new PVector3(0, 1, 0);
            AssertVector(new PVector3(-1, 0, 0), PVector3.RotateByDegree(line, 90, PVector3.Coordinate.Z));
            AssertVector(new PVector3(1, 0, 0), PVector3.RotateByDegree(line, -90, PVector3.Coordinate.Z));
            AssertVector(new PVector3(0, 1, 0), line);
        }

        [Theory]
        [InlineData(30, 90)]
        [InlineData(200, -45)]
        public void CurvedLine_StartsAtItsStartPointWithItsStartDegree(double startDegree, double arcDegree)
        {
            // TransportLine.GetPositionByDistance at distance 0
            double radius = 1500;
            // GetOrigin gives the arc center relative to the start. Adding the radius along
            // startDegree-90 for a positive arc, or startDegree+90 for a negative one, must land
            // back on the start. So the center lies left of the heading for a positive arc and
            // right of it for a negative arc.
            PVector2 origin = PVector2.GetOrigin(radius, startDegree, arcDegree);
            double degree = arcDegree > 0 ? -90 : 90;
            PVector3 start = new PVector3(100, 200, 0);

            PVector3 position = start + new PVector3(origin.X, origin.Y, 0) + PVector3.DegreeToDirection(startDegree + degree) * radius;

            AssertVector(start, position);
        }

        [Theory]
        [InlineData(-1500, 1500, 90, false)]
        [InlineData(1500, 1500, -90, true)]
        public void CurvedLine_FromHeadingAndEndPoint_GivesRadiusAndArc(double endX, double endY, double arc, bool clockWise)
        {
            // RefTransportLine.UpdateCurvedLine: heading +Y from (0,0)
            double radius;
            // Heading +Y from (0,0), the end (-1500, 1500) lies on a quarter circle of radius 1500
            // centered at (-1500, 0), a +90 left turn; (1500, 1500) mirrors it as a -90 turn
            // reported as clockwise.
            PVector2 origin = PVector2.GetOrigin(0, new PVector2(endX, endY), out radius);
            bool isClockWise;
            double arcDegree = PVector2.GetArcDegreeV(origin, new PVector2(0, 0), new PVector2(endX, endY), 0, out isClockWise);

            Assert.Equal(1500, radius, 6);
            Assert.Equal(arc, arcDegree, 6);
            Assert.Equal(clockWise, isClockWise);
        }

        [Fact]
        public void Physics_StoppingDistanceAndEntrySpeedAgree()
        {
            // Braking from 3000 to 0 at 1500 covers 3000^2/(2*1500) = 3000. The next two asserts
            // invert this for the entry speed, and recover the same distance after 2 s at -1500:
            // 3000*2 - 1500*2^2/2 = 3000.
            double stop = Physics.GetLength_v_v0_a(0, 3000, 1500);
            Assert.Equal(3000, stop, 9);
            Assert.Equal(3000, Physics.GetVelocity0_v_a_s(0, 1500, stop), 9);
            Assert.Equal(stop, Physics.GetLength_v0_a_t(3000, -1500, 2), 9);
        }
    }
}
