using Simulation.Engine;
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public class ConveyorPoint : TransportPoint
    {
        public ConveyorPoint() { }

        public ConveyorPoint(uint id, string name) : base(id, name) { }
    }

    public class ConveyorStation : LineStation
    {
        public ConveyorStation() { }

        public new Conveyor Line { get { return base.Line as Conveyor; } set { base.Line = value; } }
    }

    public class GuidedLineStation : LineStation
    {
        public GuidedLineStation() { }
    }

    public class TeleportStation : LineStation
    {
        public TeleportStation() { }
    }
}
