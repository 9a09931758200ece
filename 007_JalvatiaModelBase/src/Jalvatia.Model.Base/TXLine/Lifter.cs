using Simulation.Engine;
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>Lifter between floors (LCS): a vertical line whose cars are Elevators.</summary>
    public class Lifter : TransportLine
    {
        public Lifter() { }

        public Lifter(uint id, string name) : base(id, name) { }

        /// <summary>The group of lifters that serve the same floors.</summary>
        public string GroupName { get; set; }

        public ANODE IsAnode { get; set; }

        /// <summary>The part types each linked node (by link ID) takes from the lifter.</summary>
        public Dictionary<uint, List<string>> LinkMachingNodeName { get; } = new Dictionary<uint, List<string>>();

        public List<Elevator> LstElevator { get; } = new List<Elevator>();
    }

    public class LifterPoint : TransportPoint
    {
        public LifterPoint() { }

        public LifterPoint(uint id, string name) : base(id, name) { }
    }

    public class LifterStation : LineStation
    {
        public LifterStation() { }
    }
}
