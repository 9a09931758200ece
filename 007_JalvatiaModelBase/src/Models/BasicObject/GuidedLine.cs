/*
 * Models a guided transport line for vehicles, where the vehicles on the line are the entries of
 * the base class's EnteredObjects. When a vehicle enters, it is told straight away to check for a
 * transport change. Initialization schedules that check at time 0 for the first vehicle already on
 * the line. AddVehicle and RemoveVehicle change the line's contents directly, without going
 * through Enter and Leave. Three methods work out where a vehicle's ZCU reservation on this line
 * ends. Each one takes the line length and subtracts a braking distance from the Physics helpers,
 * after limiting the target speed by the following one or two lines. Serialization swaps the
 * station list, and the ZCU's own data, for IDs and back.
 */
using System;
using System.Collections.Generic;
using Simulation.Engine;
using Jalvatia.Model.Common;
using Jalvatia.Geometry;
using System.ComponentModel;
using Jalvatia.Database;
using Newtonsoft.Json;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public partial class GuidedLine : TransportLine
    {
        #region Constructors
        /// <summary>
        /// Each call builds a new list by casting every entered object to Vehicle. Changing the
        /// returned list does not change EnteredObjects.
        /// </summary>
        public List<Vehicle> Vehicles
        {
            get
            {
                return EnteredObjects.ConvertAll(x => (Vehicle)x);
            }
        }

        /// <summary>
        /// This is null when the parent node is not a VCS.
        /// </summary>
        public VCS VCS
        {
            get { return this.ParentNode as VCS; }
        }

        /// <summary>
        /// Every constructor creates this list empty. It is null between PreprocessForSerialization
        /// and PreprocessForDeserialization.
        /// </summary>
        [JsonIgnore]
        private List<GuidedLineStation> _lstWaitingRailPort;
        public List<GuidedLineStation> DicWaitingRailPort { get { return _lstWaitingRailPort; } }

        /// <summary>
        /// Returns an empty string when no ZCU is assigned.
        /// </summary>
        [Browsable(false)]
        public String ZcuName
        {
            get
            {
                if (Zcu != null)
                    return Zcu.Name;
                else
                    return string.Empty;
            }
        }

        [Browsable(false)]
        public ZCU Zcu { get; set; }

        public GuidedLine()
        {
            _lstWaitingRailPort = new List<GuidedLineStation>();
        }

        public GuidedLine(UInt32 id, String name)
            : base(id, name)
        {
            _lstWaitingRailPort = new List<GuidedLineStation>();
        }

        public GuidedLine(string name, TransportPoint start, TransportPoint end)
            : base(name, start, end)
        {
            _lstWaitingRailPort = new List<GuidedLineStation>();
        }

        public GuidedLine(string name, TransportPoint start, TransportPoint end, int width, int height)
            : base(name, start, end)
        {   
            _lstWaitingRailPort = new List<GuidedLineStation>();
		}
        #endregion

        #region Override Methods
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);

            //Line에 객체가 존재하면 최소 이동 간격마다 Vehicle 이동 할 수 있도록 한다.
            if (Vehicles.Count > 0)
            {
                // Only the first vehicle gets an event scheduled here, with delay 0.
                SimPort simPort = new SimPort((int)Jalvatia.Model.Common.NodeProcessPort.CheckTransportChangeFirst, this.Vehicles[0]);
                base.EvtCalendar.AddEvent(0f, this.Vehicles[0], simPort);
            }
        }

        /// <summary>
        /// 확장된 툴에서 reroute 하는 경우때문에 public으로 선언
        /// 차량이 Line에 진입한 경우 라인에 차량 추가
        /// </summary>
        /// <param name="vehicle"></param>
        public void AddVehicle(Vehicle vehicle, Double distance)
        {
            // The vehicle is added to the line directly, so the CheckTransportChange request that
            // Enter sends is not made here.
            EnteredObjects.Add(vehicle);

            EnterObject4Line(0, vehicle, distance, 0);

            //Teaching을 위해서 추가
            vehicle.Route = new List<TransportLine>();
            // Any earlier route on the vehicle is discarded and replaced by a route that holds
            // only this line.
            vehicle.Route.Add(this);
        }

        protected override void Enter(Time simTime, SimPort port)
        {
            base.Enter(simTime, port);

            //Line에 들어 왔다는 것은 Vehicle이 현재 Line을 이동중이라는 것을 의미,
            //최저이동 간격을 위한 이벤트 추가
            Vehicle vehicle = (Vehicle)port.Object;
            // After the base entry handling, the vehicle is told at the same simulation time to
            // check for a transport change.
            port = new SimPort((int)NodeProcessPort.CheckTransportChange, vehicle, this);
            vehicle.ExternalFunction(simTime, port);
        }

        /// <summary>
        /// 확장된 툴에서 reroute 하는 경우때문에 public으로 선언
        /// 차량이 Line에서 이동을 완료한 경우
        /// </summary>
        /// <param name="vehicle"></param>
        public void RemoveVehicle(Vehicle vehicle)
        {
            // The vehicle is removed both from EnteredObjects and through RemoveObject, mirroring
            // the two additions in AddVehicle.
            EnteredObjects.Remove(vehicle);

            RemoveObject(vehicle);
        }

        public override void ScanUpdate(MESData data)
        {
            Sensor sensor = FactoryManager.Instance.GetSensorByName(data.SensorName);
            Double distance = CalcLengthToNextSensor(sensor, data.IsRightDirection);
        }

        public override void ExternalFunction(Time simTime, SimPort port)
        {
            base.ExternalFunction(simTime, port);

            // Besides the base handling, an InitializeLoading request also lets waiting objects
            // try to enter.
            if (port.PortType == (int)NodeProcessPort.InitializeLoading)
            {
                Request2EnterArrivedObjects(simTime);
            }
        }

        /// <summary>
        /// ZCU Limit을 고려한 Vehicle이 Line 끝에서 정지하는 위치 Return(Acceleration이 사라지는 것을 고려)
        /// </summary>
        /// <param name="deceleration"></param>
        /// <returns></returns>
        public double GetEndPointZCUReservationPos(double deceleration)
        {
            // The result is the full Length when deceleration is zero or negative. Otherwise the
            // braking distance between speed 0 and MaxSpeed is subtracted.
            Double V0 = 0;//최종적으로 0이 아니면 Vehicle 길이 반 만큼 제외 해야 됨

            Double V1 = this.MaxSpeed;

            //Line가 Node사이의 전체 길이 - Vehicle 예약 길이(Vehicle의 정지거리) 
            //실제 Vehicle은 가속이 있지만 가속 사라지는 것을 고려
            Double length = Length;

            if (deceleration > 0)
                length -= Physics.GetLength_v_v0_a(V0, V1, deceleration);

            return length;
        }

        public double GetToEndPointZCUReservationPos(GuidedLine toLine, double deceleration)
        {
            // The speed is limited by what Physics.GetVelocity0_v_a_s returns for end speed 0 over
            // toLine's length. It is then capped by toLine.MaxSpeed and by this line's MaxSpeed.
            // Example: a limit of 2, toLine.MaxSpeed 3 and MaxSpeed 1.5 give 1.5. Unlike the
            // method above, deceleration is not checked for being positive.
            Double toZCULimit = Physics.GetVelocity0_v_a_s(0, deceleration, toLine.Length);
            Double tempMin = toLine.MaxSpeed > toZCULimit ? toZCULimit : toLine.MaxSpeed;
            Double toLimit = tempMin > this.MaxSpeed ? this.MaxSpeed : tempMin;

            return Length - Physics.GetLength_v_v0_a(toLimit, this.MaxSpeed, deceleration);
        }

        public double GetToToEndPointZCUReservationPos(GuidedLine toLine, GuidedLine totoLine, double deceleration)
        {
            // The same clamping is done two lines ahead: totoLine's limit is carried back across
            // toLine before the final cap by this line's MaxSpeed.
            Double totoZCULimit = Physics.GetVelocity0_v_a_s(0, deceleration, totoLine.Length);

            Double toZCULimit = Physics.GetVelocity0_v_a_s(totoLine.MaxSpeed > totoZCULimit ? totoZCULimit : totoLine.MaxSpeed, deceleration, toLine.Length);

            Double minTo = toLine.MaxSpeed > toZCULimit ? toZCULimit : toLine.MaxSpeed;
            Double minFrom = minTo > this.MaxSpeed ? this.MaxSpeed : minTo;

            return Length - Physics.GetLength_v_v0_a(minFrom, this.MaxSpeed, deceleration);
        }
        #endregion

        #region Serialization 관련
        private List<UInt32> _lstWaitingRailPort4Serial;
        public override void PreprocessForSerialization()
        {
            base.PreprocessForSerialization();

            // The ZCU's own serialization step runs together with the line's.
            if (Zcu != null)
                Zcu.PreprocessForSerialization();

            if (_lstWaitingRailPort != null)
            {
                _lstWaitingRailPort4Serial = new List<uint>();

                foreach (var lstWaitingRailPort in _lstWaitingRailPort)
                {
                    _lstWaitingRailPort4Serial.Add(lstWaitingRailPort.ID);
                }

                _lstWaitingRailPort = null;
            }
        }

        public override void PreprocessForDeserialization()
        {
            base.PreprocessForDeserialization();

            if (Zcu != null)
                Zcu.PreprocessForDeserialization();

            if (_lstWaitingRailPort4Serial != null)
            {
                _lstWaitingRailPort = new List<GuidedLineStation>();

                foreach (var lstWaitingRailPort in _lstWaitingRailPort4Serial)
                {
                    // Each ID is looked up in SimNodes and cast to GuidedLineStation. Unlike
                    // Buffer's part lookup, there is no existence check before indexing.
                    _lstWaitingRailPort.Add((GuidedLineStation)ModelManager.Instance.SimNodes[lstWaitingRailPort]);
                }

                // The ID list is cleared once the stations are rebuilt.
                _lstWaitingRailPort4Serial = null;
            }
        }
        #endregion


    }
}
