using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>Junction of the routing graph (Dijkstra): a TransportPoint (or network node) where lines meet.</summary>
    public class NetworkPoint
    {
        public NetworkPoint(uint id, TXNode coreNode) : this(id, id, coreNode)
        {
        }

        public NetworkPoint(uint externalID, uint id, TXNode coreNode)
        {
            ExternalID = externalID;
            ID = id;
            CoreID = coreNode.ID;
        }

        /// <summary>ID within its graph.</summary>
        public uint ID { get; set; }

        /// <summary>ID in ModelManager.NetworkPoints.</summary>
        public uint ExternalID { get; set; }

        /// <summary>ID of the node the point stands for.</summary>
        public uint CoreID { get; set; }

        public List<NetworkLine> OutLines { get; } = new List<NetworkLine>();
    }

    /// <summary>Edge of the routing graph: the chain of transport lines (RailLines) between two network points.</summary>
    public class NetworkLine
    {
        public NetworkLine(uint id, double length, NetworkPoint startPoint, NetworkPoint endPoint, List<TransportLine> lines)
            : this(id, id, length, startPoint, endPoint, lines)
        {
        }

        public NetworkLine(uint externalID, uint id, double length, NetworkPoint startPoint, NetworkPoint endPoint, List<TransportLine> lines)
        {
            ExternalID = externalID;
            ID = id;
            Length = length;
            TotalCost = length;
            StartPoint = startPoint;
            EndPoint = endPoint;
            RailLines = lines != null ? lines.ToArray() : new TransportLine[0];
            startPoint.OutLines.Add(this);
        }

        public uint ID { get; set; }
        public uint ExternalID { get; set; }
        public double Length { get; set; }
        public NetworkPoint StartPoint { get; set; }
        public NetworkPoint EndPoint { get; set; }
        public uint StartPointID { get { return StartPoint.ID; } }
        public uint EndPointID { get { return EndPoint.ID; } }
        public TransportLine[] RailLines { get; set; }

        /// <summary>The rail lines from the end back to the start.</summary>
        public TransportLine[] RailLinesReverse { get { return Enumerable.Reverse(RailLines).ToArray(); } }

        /// <summary>Cost of the whole chain (sum of the lines' GetCost, or the length when it has no lines).</summary>
        public double TotalCost { get; set; }

        /// <summary>False while the chain cannot be passed (a closed line).</summary>
        public bool IsAvailable { get; set; } = true;

        public double GetTotalCost()
        {
            TotalCost = RailLines.Length > 0 ? RailLines.Sum(x => x.GetCost()) : Length;
            return TotalCost;
        }
    }
}
