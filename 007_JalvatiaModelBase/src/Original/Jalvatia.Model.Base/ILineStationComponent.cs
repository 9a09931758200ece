/*
 * Contract for a component placed at a LineStation, with its distance to the line.
 */
using System;
using Jalvatia.Geometry;

namespace Jalvatia.Model.Base
{
    public interface ILineStationComponent
    {
        Double DistanceToLine { get; set; }
        LineStation LineStation { get; set; }
    }
}
