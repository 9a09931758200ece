using Newtonsoft.Json;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Base of the points and stations that sit on transport lines (TransportPoint, LineStation, AgvRailLineStation).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Station : TXNode
    {
        protected List<SimNode> _inNodes = new List<SimNode>();
        protected List<SimNode> _outNodes = new List<SimNode>();
        private List<Vehicle> _destinationObjects = new List<Vehicle>();
        protected Enum _type = STATION_TYPE.NONE;

        public Station() { }

        public Station(string name) : base(name) { }

        public Station(uint id, string name) : base(id, name) { }

        public List<SimNode> InNodes { get { return _inNodes; } set { _inNodes = value; } }

        public List<SimNode> OutNodes { get { return _outNodes; } set { _outNodes = value; } }

        /// <summary>Distance of the station from the start of its line.</summary>
        [Storable(true)]
        public virtual double Length { get; set; }

        /// <summary>STATION_TYPE (STANDBY, READY, CHARGER, NONE).</summary>
        public Enum StationType { get { return _type; } set { _type = value; } }

        public List<NetworkLine> NWLines { get; set; }

        /// <summary>Routes may use the reverse way through this station.</summary>
        public bool BReverseReq { get; set; }

        /// <summary>Vehicles heading to this station.</summary>
        public List<Vehicle> DestinationObjects { get { return _destinationObjects; } }

        /// <summary>
        /// A link from the station joins the station itself to the node (as TXNode.ConnectNode does), for the stations a vehicle loads
        /// and unloads at (their controllers and MCS_GARDETRA read the station's link nodes), where their base links the line.
        /// </summary>
        protected void ConnectStationItself(SimNode toNode)
        {
            if (toNode is TXNode node)
            {
                AddOutLinkNode(node);
                node.AddInLinkNode(this);
            }
        }

        public bool IsEqualBay(List<string> bays)
        {
            return _lstBay.Exists(x => bays.Contains(x));
        }

        public bool IsEqualBay(string bay)
        {
            return _lstBay.Contains(bay);
        }

        /// <summary>
        /// The line the station lies on, and (in length) its distance from the line's start.
        /// </summary>
        public virtual TransportLine GetLineNStationLength(ref double length)
        {
            TransportLine line = this is LineStation ? ((LineStation)this).Line : this is AgvRailLineStation ? ((AgvRailLineStation)this).Line : null;
            if (line == null && this is TransportPoint)
            {
                TransportPoint point = (TransportPoint)this;
                if (point.OutLines.Count > 0)
                {
                    length = 0;
                    return point.OutLines[0];
                }
                if (point.InLines.Count > 0)
                {
                    length = point.InLines[0].Length;
                    return point.InLines[0];
                }
            }
            length = Length;
            return line;
        }
    }
}
