using Newtonsoft.Json;
using Simulation.Engine;
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>Rail of the shuttles (SHCS).</summary>
    public class ShuttleRailLine : GuidedLine
    {
        public ShuttleRailLine() { }

        public ShuttleRailLine(uint id, string name) : base(id, name) { }

        public void AddShuttle(Shuttle shuttle)
        {
            if (!EnteredEntities.Contains(shuttle))
                EnteredEntities.Add(shuttle);
        }
    }

    public class ShuttleRailPoint : TransportPoint
    {
        public ShuttleRailPoint() { }

        public ShuttleRailPoint(uint id, string name) : base(id, name) { }

        /// <summary>A shuttle of this type is made here at the start (StartPort).</summary>
        public bool StartPort { get; set; }

        public string GenShuttleType { get; set; }

        /// <summary>The node (a ReelSplitter) the point belongs to.</summary>
        public uint ParentID { get; set; }
    }
}
