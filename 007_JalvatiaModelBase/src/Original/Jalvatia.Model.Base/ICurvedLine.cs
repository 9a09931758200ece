/*
 * Contract for an arc-shaped line: its radius, start and arc angles and origin, plus methods
 * mapping a distance to an angle, an arc length or a 3D position.
 */
using System;
using Jalvatia.Geometry;

namespace Jalvatia.Model.Base
{
    public interface ICurvedLine
    {
        Double Radius { get; set; }
        Double StartDegree { get; set; }
        Double ArcDegree { get; set; }
        PVector2 Origin { get; set; }

        Double GetObjectRadianAtDistance(Double distance);
        Double GetLengthByRadiusNArcDegree(Double radius, Double arcDegree);
        PVector3 GetPositionByDistance(PVector3 startPoint, Double distance);
    }
}
