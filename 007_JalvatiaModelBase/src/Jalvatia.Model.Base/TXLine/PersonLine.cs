using Newtonsoft.Json;
using Simulation.Engine;
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>Walkway of the persons (PCS).</summary>
    public class PersonLine : GuidedLine
    {
        public PersonLine() { }

        public PersonLine(uint id, string name) : base(id, name) { }

        public void AddPerson(Person person)
        {
            if (!EnteredEntities.Contains(person))
                EnterObject4Line(SimEngine.Instance.TimeNow, person, person.Distance, 0); // with TransportLine's index, as ShuttleRailLine.AddShuttle: the line finds the person when it leaves for the next
        }
    }

    public class PersonPoint : TransportPoint
    {
        public PersonPoint() { }

        public PersonPoint(uint id, string name) : base(id, name) { }
    }

    public class PersonStation : LineStation
    {
        public PersonStation() { }

        public new PersonLine Line { get { return base.Line as PersonLine; } set { base.Line = value; } }

        /// <summary>A person loads and unloads at the station itself (PCS, MCS_GARDETRA read its link nodes, as AgvRailLineStation's), not at its line.</summary>
        public override void ConnectNode(SimNode toNode)
        {
            ConnectStationItself(toNode);
        }

        /// <summary>A part arrives at the station: PCS asks MCS for its command (as AgvRailLineStation asks ACS).</summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            if (port.PortType == (int)SimPort.PORT_TYPE.ARRIVE)
                (CS as PCS).AlarmArriveEntity(simTime, this, port.Object as Part, port.FromNode as TXNode);
        }
    }
}
