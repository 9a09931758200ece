using Simulation.Engine;
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>What the simulation window reads to draw an equipment: its size, rotation and state history.</summary>
    public partial class Equipment
    {
        public double Width { get; set; }
        public double Depth { get; set; }
        public float RotateX { get; set; }
        public float RotateY { get; set; }
        public float RotateZ { get; set; }

        /// <summary>The states of the equipment (state, from, to), the last one current.</summary>
        public List<Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>> LstUtil { get; } = new List<Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>>();
    }
}
