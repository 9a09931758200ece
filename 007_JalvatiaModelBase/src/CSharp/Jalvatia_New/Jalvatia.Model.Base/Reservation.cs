/*
 * Records a timed reservation that links a vehicle to a stop point and a reset point. Like Bay, it
 * swaps these links for IDs before serialization and resolves them again from
 * ModelManager.Instance.SimNodes afterwards.
 */
using Newtonsoft.Json;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ZCUReservation
    {
        private Time _reservationTime;

        [JsonIgnore]
        private Vehicle _vehicle;
        [JsonIgnore]
        private GuidedPoint _stopPoint;
        [JsonIgnore]
        private GuidedPoint _resetPoint;

        /// <summary>
        /// Filled only by PreprocessForSerialization; a link that was null there leaves its ID at
        /// the uint default of 0.
        /// </summary>
        private uint _vehicle4Serial;
        private uint _stopPoint4Serial;
        private uint _resetPoint4Serial;

        public Time ReservationTime { get { return _reservationTime; } set { _reservationTime = value; } }

        public Vehicle Vehicle { get { return _vehicle; } }
        public GuidedPoint StopPoint { get { return _stopPoint; } set { _stopPoint = value; } }
        public GuidedPoint ResetPoint { get { return _resetPoint; } set { _resetPoint = value; } }

        public ZCUReservation(Time reservationTime, Vehicle vhl, GuidedPoint stopPoint, GuidedPoint resetPoint)
        {
            _reservationTime = reservationTime;
            _vehicle = vhl;
            _stopPoint = stopPoint;
            _resetPoint = resetPoint;
        }

        public void PreprocessForSerialization()
        {
            if(_vehicle != null)
            {
                // The vehicle's ID is read through SimObj.
                _vehicle4Serial = (_vehicle as SimObj).ID;
                _vehicle = null;
            }
            if (_stopPoint != null)
            {
                _stopPoint4Serial = _stopPoint.ID;
                _stopPoint = null;
            }
            if (_resetPoint != null)
            {
                _resetPoint4Serial = _resetPoint.ID;
                _resetPoint = null;
            }
        }

        /// <summary>
        /// Only fields whose stored ID is a key in SimNodes are set; any other field keeps its
        /// current value. The ID fields are not cleared afterwards. The vehicle uses "as", so a
        /// node that is not a Vehicle gives null, while the points use a direct cast that throws on
        /// a type mismatch.
        /// </summary>
        public void PreprocessForDeserialization()
        {
            if (ModelManager.Instance.SimNodes.ContainsKey(_vehicle4Serial))
            {
                _vehicle = ModelManager.Instance.SimNodes[_vehicle4Serial] as Vehicle;
            }
            if (ModelManager.Instance.SimNodes.ContainsKey(_stopPoint4Serial))
            {
                _stopPoint = (GuidedPoint)(object)ModelManager.Instance.SimNodes[_stopPoint4Serial];
            }
            if (ModelManager.Instance.SimNodes.ContainsKey(_resetPoint4Serial))
            {
                _resetPoint = (GuidedPoint)(object)ModelManager.Instance.SimNodes[_resetPoint4Serial];
            }
        }
    }
}
