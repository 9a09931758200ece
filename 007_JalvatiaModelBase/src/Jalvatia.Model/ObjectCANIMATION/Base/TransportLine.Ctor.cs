using System.Linq;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public partial class TransportLine
    {
        public TransportLine(uint id, string name, TransportPoint startPoint, TransportPoint endPoint)
            : base(id, name)
        {
            Initialize();
            Initialize4StartEndPoint(startPoint, endPoint);
        }

        /// <summary>After a DB load (ModelManager.LoadSimNodes): joins the line to its saved start and end points.</summary>
        public override void InitializeAfterLoad()
        {
            base.InitializeAfterLoad();
            if (_startPoint != null || !ModelManager.Instance.SimNodes.ContainsKey(StartStationID) || !ModelManager.Instance.SimNodes.ContainsKey(EndStationID))
                return;
            Initialize4StartEndPoint(ModelManager.Instance.SimNodes[StartStationID] as TransportPoint, ModelManager.Instance.SimNodes[EndStationID] as TransportPoint);

            // as the lines' constructors do: joined to the lines that end at its start and start at its end
            foreach (TransportLine line in StartPoint.InLines.Where(x => x != this))
            {
                line.AddOutLinkNode(this);
                AddInLinkNode(line);
            }
            foreach (TransportLine line in EndPoint.OutLines.Where(x => x != this))
            {
                line.AddInLinkNode(this);
                AddOutLinkNode(line);
            }
        }

        /// <summary>Moves an object along the line; the lines that carry objects (Conveyor) override it.</summary>
        protected virtual void Move(Time simTime, Part entity, SimPort port = null)
        {
        }

        /// <summary>Adds a station that already knows its line and distance, in the order of the distance.</summary>
        public virtual void AddStation(Station station)
        {
            if (LineStations.Contains(station))
                return;

            int index = LineStations.FindIndex(x => x.Length >= station.Length);
            if (index < 0)
                LineStations.Add(station);
            else
                LineStations.Insert(index, station);
        }
    }
}
