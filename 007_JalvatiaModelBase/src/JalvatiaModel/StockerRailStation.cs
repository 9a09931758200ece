using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>Stop of the stocker crane on its rail, in front of a rack.</summary>
    public class StockerRailStation : LineStation
    {
        public StockerRailStation(uint id, string name, StockerRail line, PVector3 pos) : base(id, name, line)
        {
            PosVec3 = pos;
        }

        public new StockerRail Line { get { return base.Line as StockerRail; } }

        /// <summary>The rack the station serves.</summary>
        public string[] RackIDText { get; set; }

        /// <summary>The part types the rack takes.</summary>
        public List<string> PartTypeList { get; set; } = new List<string>();
    }
}
