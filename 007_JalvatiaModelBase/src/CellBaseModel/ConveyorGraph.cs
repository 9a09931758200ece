using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>Chain of conveyors between two CPoints: an edge of the conveyor graph the CCS routes on.</summary>
    public class CLine
    {
        private CPoint _endPoint;

        public CLine(List<Conveyor> conveyors)
        {
            LstConveyor = conveyors;
        }

        public List<Conveyor> LstConveyor { get; }

        public Conveyor FirstConv { get { return LstConveyor.FirstOrDefault(); } }

        public Conveyor LastConv { get { return LstConveyor.LastOrDefault(); } }

        public double Length { get { return LstConveyor.Sum(x => x.Length); } }

        public double Cost { get; set; }

        public CPoint StartPoint { get; set; }

        /// <summary>Setting the end links the start point to it in the graph.</summary>
        public CPoint EndPoint
        {
            get { return _endPoint; }
            set
            {
                _endPoint = value;
                if (StartPoint != null && value != null)
                    StartPoint.AddOutLinkNode(value);
            }
        }
    }

    /// <summary>Node of the conveyor graph: a diverter, or the end of a conveyor chain.</summary>
    public class CPoint : TXNode
    {
        public CPoint(TXNode node) : base(node.ID, node.Name)
        {
            Divt = node as Diverter;
        }

        public Diverter Divt { get; }

        public List<CLine> InLines { get; } = new List<CLine>();

        public List<CLine> OutLines { get; } = new List<CLine>();
    }
}
