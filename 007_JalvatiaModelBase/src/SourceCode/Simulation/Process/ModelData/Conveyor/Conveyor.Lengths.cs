using System.Collections.Generic;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public partial class Conveyor
    {
        /// <summary>For a DB load (ModelManager.LoadSimNodes): the saved values are set after, the points joined in InitializeAfterLoad.</summary>
        public Conveyor(uint id, string name) : base(id, name)
        {
            _requiredPType = PART_TYPE.NONE;
            _curEvt = new Dictionary<SimPort, Event>();
            _reservedEvt = new List<Event>();
            _restTime = new Dictionary<uint, Time>();
            _dicTraffic = new Dictionary<Time, int>();
            Color = THREE.Color.Hex(0xB8C8E2);
        }

        /// <summary>The motion plan of each object on the conveyor, by object ID.</summary>
        public Dictionary<uint, List<PosData>> DicLengthData { get; } = new Dictionary<uint, List<PosData>>();

        /// <summary>Where each object started on the conveyor, by object ID.</summary>
        public Dictionary<uint, double> DicInitialLength { get; } = new Dictionary<uint, double>();
    }
}
