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
