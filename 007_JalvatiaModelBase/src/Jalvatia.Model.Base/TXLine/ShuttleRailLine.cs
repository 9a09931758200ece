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

        /// <summary>A shuttle loads and unloads at the point itself (SHCS's stations are its points), not at its lines.</summary>
        public override void ConnectNode(SimNode toNode)
        {
            ConnectStationItself(toNode);
        }

        /// <summary>A part arrives at the point: SHCS asks MCS for its command.</summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            if (port.PortType == (int)SimPort.PORT_TYPE.ARRIVE)
                (CS as SHCS).AlarmArriveEntity(simTime, this, port.Object as Part, port.FromNode as TXNode);
        }
    }
}
