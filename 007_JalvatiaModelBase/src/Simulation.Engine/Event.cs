/*
 * Holds one scheduled calendar entry: an ID, an absolute time, the node to call and the port to
 * pass. All four are fixed when the entry is built and are read-only after that.
 */
namespace Simulation.Engine
{
    /// <summary>
    /// EventCalendar에 등록된 이벤트: Time에 NodeCore.InternalFunction(Time, Port) 호출
    /// </summary>
    public class Event
    {
        private uint _id;
        private Time _time;
        private SimNode _nodeCore;
        private SimPort _port;

        public uint ID => _id;

        public Time Time => _time;

        public SimNode NodeCore => _nodeCore;

        public SimPort Port => _port;

        internal Event(uint id, Time time, SimNode nodeCore, SimPort port)
        {
            _id = id;
            _time = time;
            _nodeCore = nodeCore;
            _port = port;
        }
    }
}
