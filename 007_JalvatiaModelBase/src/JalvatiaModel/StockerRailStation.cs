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
            Length = PVector3.Distance(line.StartPoint.PosVec3, pos);
        }

        /// <summary>For a DB load (ModelManager.LoadSimNodes): the line is joined in InitializeAfterLoad.</summary>
        public StockerRailStation(uint id, string name) : base(id, name, null)
        {
        }

        public new StockerRail Line { get { return base.Line as StockerRail; } }

        /// <summary>The rack the station serves.</summary>
        public string[] RackIDText { get; set; }

        /// <summary>For a DB load: RackIDText as one text, the rack IDs joined by ','.</summary>
        public string RackIDs { get => RackIDText == null ? null : string.Join(",", RackIDText); set => RackIDText = string.IsNullOrEmpty(value) ? null : value.Split(','); }

        /// <summary>The part types the rack takes.</summary>
        public List<string> PartTypeList { get; set; } = new List<string>();

        /// <summary>A part put on the in-port in front of the station: the SCS has the crane fetch it.</summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            if (port.PortType == (int)SimPort.PORT_TYPE.ARRIVE)
                (CS as SCS).AlarmArriveEntity(simTime, this, port.Object as Part, port.FromNode as TXNode);
            else
                base.ExternalFunction(simTime, port);
        }

        /// <summary>A link from the station goes to the node itself (the crane unloads onto it), as ModelManager.ConLink joins the designer's links.</summary>
        public override void ConnectNode(SimNode toNode)
        {
            ConnectStationItself(toNode);
        }
    }
}
