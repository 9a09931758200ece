/*
 * Holds one movement segment for a part, with start and end times, start and end positions, a
 * direction vector, and start and end angles, as plain settable data with no behavior.
 */
using Jalvatia.Geometry;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public class NodePosData
    {
        public Simulation.Engine.Time StartTime { get; set; }
        public Simulation.Engine.Time EndTime { get; set; }

        public PVector3 Direction { get; set; }

        public PVector3 StartV { get; set; }

        public PVector3 EndV { get; set; }
        
        public uint PartID { get; set; }

        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
    }
}
