using Newtonsoft.Json;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalvatia.Database;
using Logger;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// 차량 Entity
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public partial class Vehicle : TXNode, IVehicle
    {
        /// <summary>
        ///  Vehicle이 Line 위를 이동한 거리(m)
        /// </summary>
        [Storable(false)] 
        protected double _distance;

        /// <summary>
        ///  Vehicle의 이동 속도(m/sec)
        /// </summary>
        [Storable(false)] 
        protected double _speed;

        /// <summary>
        /// 포트로 대기 상태에서 진입 시 Vehicle이 결정되도록 하는 거리(단위 m)
        /// </summary>
        [Storable(false)] 
        protected double _dispatchingDistance;

        /// <summary>
        ///  Loading 완료까지 걸리는 시간(sec)
        /// </summary>
        [Storable(false)] 
        protected double _loadTime;

        /// <summary>
        ///  Unloading 완료까지 걸리는 시간(sec)
        /// </summary>
        [Storable(false)] 
        protected double _unloadTime;

        /// <summary>
        ///  진행중인 Command
        /// </summary>
        [JsonIgnore]
        protected Command _command;

        /// <summary>
        ///  주어진 Destination으로 가기 위해서 이동해야 하는 Line들의 List
        /// </summary>
        [JsonIgnore]
        protected List<TransportLine> _route;

        /// <summary>
        ///  Route가 재설정 되었을 때 원래 경로
        /// </summary>
        [JsonIgnore]
        protected List<TransportLine> _oldRoute;

        /// <summary>
        ///  목적지까지 이동하기 위해서 거치는 ZCU 리스트
        /// </summary>
        [JsonIgnore]
        protected List<GuidedLine> _zcuRoute;

        /// <summary>
        ///  RouteChange 이벤트 발생 시 변경될 경로
        /// </summary>
        [JsonIgnore]
        protected List<TransportLine> _candidateRoute;

        /// <summary>
        ///  차량의 목적지
        /// </summary>
        [JsonIgnore]
        protected Station _destination;

        /// <summary>
        ///  차량의 현재 상태
        /// </summary>
        [Storable(false)]
        private VEHICLE_STATE _state;

        /// <summary>
        ///  차량의 이동거리 계산 정보
        /// </summary>
        private List<PosData> _posDatas;

        /// <summary>
        ///  차량 Layout
        /// </summary>
        private string _bay;

        /// <summary>
        /// 차량의 ZCU 안에 진입 여부
        /// </summary>
        [Storable(false)]
        private bool _isInZCU;

        /// <summary>
        /// 현재 Stop지점에서 예약한 Stop 스케줄들(Mutable Time 생성 위해 필요), STOPPER 타입의 ZCU에서만 사용
        /// </summary>
        private Dictionary<uint, Time> _reservationStopPoints;

        /// <summary>
        ///  차량이 현재 예약 요청한 ZCU 리스트
        /// </summary>
        private List<ZCU> _reservationZCUs;

        /// <summary>
        ///  Serialization 위한 Route 리스트
        /// </summary>
        protected List<uint> _route4Serial;

        /// <summary>
        ///  Serialization 위한 ZCURoute 리스트
        /// </summary>
        protected List<uint> _zcuRoute4Serial;

        /// <summary>
        ///  Serialization 위한 Candidate Route 리스트
        /// </summary>
        protected List<uint> _candidateRoute4Serial;

        /// <summary>
        ///  Serialization 위한 Destination
        /// </summary>
        protected uint _destination4Serial;

        /// <summary>
        ///  Serialization 위한 Command
        /// </summary>
        protected uint _command4Serial;

        /// <summary>
        /// MHS 동작 모드 여부
        /// </summary>
        [Storable(false)]
        public bool IsMHSMode = false;

        /// <summary>
        /// Vehicle 크기
        /// </summary>
        private double _size;

        /// <summary>
        /// Vehicle Interval Length
        /// </summary>
        private double _intervalLength;

        /// <summary>
        /// 최소 간격 Distance
        /// </summary>
        private double _minimumDistance;

        /// <summary>
        /// 심플 Mode 여부
        /// </summary>
        private bool _isSimpleMoveMode;

        /// <summary>
        ///  상세 정보보기용 Vehicle 정보
        /// </summary>
        public Vehicle.VehicleInfo _vehicleInfo = null;

        [Browsable(false)]
        public VCS VCS
        {
            get
            {
                return ParentNode as VCS;
            }
        }

        [Storable(true)]
        public double Deceleration
        {
            get;set;
        }

        public double StartPos
        {
            get; set;
        }

        public Time StartTime
        {
            get; set;
        }

        public double StartSpeed
        {
            get; set;
        }
        public List<PosData> PosDatas
        {
            get
            {
                return this._posDatas;
            }
            set
            {
                this._posDatas = value;
            }
        }

        public string Bay
        {
            get
            {
                return this._bay;
            }
            set
            {
                this._bay = value;
            }
        }

        protected override void SetParentNode(CoupledModel coupledModel)
        {
            base.SetParentNode(coupledModel);
            // Adds 2 to _loadLevel on every parent assignment, so assigning twice adds 4.
            this._loadLevel = this._loadLevel + 2;
        }

        /// <summary>
        ///  Item의 경로 List(차량이 현재 이동하는 Line)
        /// </summary>
        public List<TransportLine> Route
        {
            get
            {
                return _route;
            }
            set
            {
                _route = value;
            }
        }

        /// <summary>
        ///  Item의 구 경로 List
        /// </summary>
        public List<TransportLine> OldRoute
        {
            get
            {
                return _oldRoute;
            }
            set
            {
                _oldRoute = value;
            }
        }

        /// <summary>
        /// ZCU 경로 리스트
        /// </summary>
        public List<GuidedLine> ZcuRoute
        {
            get
            {
                return _zcuRoute;
            }
            set
            {
                _zcuRoute = value;
            }
        }

        /// <summary>
        ///  Item의 경로 List
        /// </summary>
        public List<TransportLine> CandidateRoute
        {
            get
            {
                return _candidateRoute;
            }
            set
            {
                _candidateRoute = value;
            }
        }

        /// <summary>
        ///  진행중인 Command
        /// </summary>
        [Browsable(false)]
        public VCommand Command
        {
            get
            {
                return (VCommand)_command;
            }
            set
            {
                _command = value;
            }
        }

        [Browsable(true)]
        [Storable(false)]
        [Category("Vehicle 정보")]
        [DisplayName("1. Command Name")]
        public string CommandName
        {
            get
            {
                if (_command != null)
                {
                    return _command.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        [Browsable(true)]
        [Storable(false)]
        [Category("Vehicle 정보")]
        [DisplayName("2. Command Part Name")]
        public string CommandPartName
        {
            get
            {
                if (_command != null)
                {
                    // In MHS mode the command carries no part, so its own name is shown.
                    if(IsMHSMode == false)
                    {
                        return _command.Part.Name;
                    }
                    else
                    {
                        return _command.Name;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        [Browsable(true)]
        [Storable(false)]
        [Category("Vehicle 정보")]
        [DisplayName("3. Command State")]
        public string CommandState
        {
            get
            {
                if (_command != null)
                {
                    return _command.State.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        ///  차량이 진입한 Line ID 값
        /// </summary>
        [Browsable(false)]
        [Storable(true)]
        public uint LineID { get; set; }

        /// <summary>
        ///  차량이 진입한 Line
        /// </summary>
        [Browsable(false)]
        public GuidedLine Line
        {
            get
            {
                if (_route != null && _route.Count > 0)
                {
                    // A LineID of 0 is treated as unset and is filled from the first route line on
                    // read.
                    if(LineID == 0)
                    {
                        LineID = (_route[0] as TransportLine).ID;
                    }
                    return _route[0] as GuidedLine;
                }
                return null;
            }
            set
            {
                // A line is only put at the head of the route if it is not already there, so the
                // head is never doubled.
                if (value != null && (_route.Count == 0 || _route[0] != value))
                    _route.Insert(0, value);
            }
        }

        /// <summary>
        ///  차량이 진입한 라인의 이름
        /// </summary>
        [Browsable(true)]
        [Storable(false)]
        public string LineName
        {
            get
            {
                if (_route != null && _route.Count > 0)
                {
                    return (_route[0] as TransportLine).Name;
                }
                return string.Empty;
            }
        }

        /// <summary>
        ///  차량의 목적지
        /// </summary>
        public Station Destination
        {
            get
            {
                return _destination;
            }
            // Keeps the station's DestinationObjects in step: the vehicle leaves the old station
            // before joining the new one. Setting the same station again removes and then re-adds
            // it, so it is never listed twice.
            set
            {
                if (_destination != null)
                {
                    _destination.DestinationObjects.Remove(this);
                }

                _destination = value;

                if (_destination != null)
                {
                    _destination.DestinationObjects.Add(this);
                }
            }
        }

        [Browsable(true)]
        [Storable(false)]
        [Category("Vehicle 정보")]
        [DisplayName("4. Destination Name")]
        public string DestinationName
        {
            get
            {
                if (_destination != null)
                {
                    return _destination.Name;
                }
                return string.Empty;
            }
        }

        /// <summary>
        ///  Vehicle이 Line 위를 이동한 거리(m)
        /// </summary>
        [Storable(true)]
        public double Distance
        {
            get
            {
                // The read is worked out from the plan at the current simulation time. The write
                // only sets StartPos, so it shows up on read only while there are no pieces.
                return GetDistanceAtTime(SimEngine.Instance.TimeNow);
            }
            set { StartPos = value; }
        }

        /// <summary>
        ///  Vehicle의 이동 속도(m/sec)
        /// </summary>
        [Storable(true)]
        public double Speed
        {
            get
            {
                return _speed;
            }
            set
            {
                _speed = value;
            }
        }

        /// <summary>
        /// 포트로 대기 상태에서 진입 시 Vehicle이 결정되도록 하는 거리(단위 m)
        /// </summary>
        [Storable(true)]
        public double DispatchingDistance
        {
            get
            {
                return _dispatchingDistance;
            }
            set
            {
                _dispatchingDistance = value;
            }
        }

        /// <summary>
        ///  Loading 완료까지 걸리는 시간(sec)
        /// </summary>
        [Storable(true)]
        public double LoadTime
        {
            get
            {
                return _loadTime;
            }
            set
            {
                _loadTime = value;
            }
        }

        /// <summary>
        ///  Unloading 완료까지 걸리는 시간(sec)
        /// </summary>
        [Storable(true)]
        public double UnloadTime
        {
            get
            {
                return _unloadTime;
            }
            set
            {
                _unloadTime = value;
            }
        }

        /// <summary>
        ///  차량의 현재 상태
        /// </summary>
        [Storable(false)]
        [Browsable(true)]
        [Category("Vehicle 정보")]
        [DisplayName("5. State")]
        public VehicleStateValue State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        [Browsable(false)]
        [Storable(true)]
        public int StateInt
        {
            get
            {
                // Integer form of State used for storage, because State itself is not Storable.
                return Convert.ToInt32(_state);
            }
            set
            {
                _state = (VEHICLE_STATE)value;
            }
        }


        public bool IsStoped { get; set; }

        /// <summary>
        ///  차량이 Load한 Part
        /// </summary>
        public Part Part
        {
            get
            {
                // The first entered object, or null when it is not a Part.
                if (EnteredObjects.Count > 0)
                {
                    return EnteredObjects.First() as Part;
                }
                return null;
            }
        }

        /// <summary>
        /// 차량이 현재 걸려있는 ZCU
        /// ZCU 경계에 Vehicle이 있는데, ZCU에 예약하고 간 경우
        /// </summary>
        public ZCU CurZcu { get; set; }

        /// <summary>
        /// Reservation ZCU의 해당 Stop 지점 이름
        /// </summary>
        [Browsable(true)]
        public string ReservationZcuResetPointName { get; set; }

        /// <summary>
        /// 현재 ZCU의 Stop 지점 이름
        /// </summary>
        [Browsable(true)]
        public string CurZcuResetPointName { get; set; }

        /// <summary>
        ///  차량이 요청한 ZCU Reservation 시간
        /// </summary>
        [Browsable(true)]
        public Time ReservationTime { get; set; }

        /// <summary>
        ///  차량이 요청한 ZCU 리스트
        /// </summary>
        [Browsable(false)]
        public List<ZCU> ReservationZCUs { get { return _reservationZCUs; } }

        /// <summary>
        /// 차량이 현재 Stop 지점에서 예약한 Stop 스케줄들(Mutable Time 생성 위해 필요), STOPPER 타입의 ZCU에서만 사용
        /// </summary>
        [Browsable(false)]
        public Dictionary<uint, Time> ReservationStopPoints
        {
            get
            {
                return _reservationStopPoints;
            }
            set
            {
                _reservationStopPoints = value;
            }
        }

        /// <summary>
        /// 차량이 첫번째로 예약한 ZCU
        /// </summary>
        public ZCU FirstReservationZCU
        {
            get
            {
                if (_reservationZCUs.Count > 0)
                {
                    return _reservationZCUs[0];
                }
                return null;
            }
        }

        /// <summary>
        /// 생성자 1
        /// </summary>
        public Vehicle()
        {
            // Runs before Initialize while _route is still null. The Line getter returns null for
            // that, and Line is shown as empty.
            InitVehicleInfo();
            Initialize();
        }

        /// <summary>
        /// 생성자 2
        /// </summary>
        /// <param name="name"></param>
        /// <param name="distance"></param>
        /// <param name="curLine"></param>
        /// <param name="width"></param>
        /// <param name="depth"></param>
        /// <param name="height"></param>
        public Vehicle(string name, double distance, GuidedLine curLine, int width = 1300, int depth = 1300, int height = 50) : base(name)
        {
            InitVehicleInfo();
            // Initialize does not touch _distance, so this value survives it.
            _distance = distance;
            Size = new PVector3(width, depth, height);

            Initialize();
        }

        protected virtual void Initialize()
        {
            _route = new List<TransportLine>();
            _destination = null;
            _posDatas = new List<PosData>();
            _bay = string.Empty;
            _reservationStopPoints = new Dictionary<uint, Time>();
            _reservationZCUs = new List<ZCU>();

            _command = null;
            EnteredObjects.Clear();
            _candidateRoute = null;
            State = VEHICLE_STATE.IDLE;
            Reset();
        }

        public void Reset()
        {          
            // Goes through the setter so the vehicle is also taken out of the old station's
            // DestinationObjects. The route itself is kept; only the ZCU route is cleared.
            Destination = null;
            CandidateRoute = null;
            ArrivedPorts.Clear();
            this.Command = null;
            State = VEHICLE_STATE.IDLE;
            EnteredObjects.Clear();
            IsStoped = false;
            if(_zcuRoute != null)
            {
                _zcuRoute.Clear();
            }
        }

        /// <summary>
        /// 현재 시간 에니메이션 Position 갱신
        /// </summary>
        public override void UpdateAnimationPos()
        {
            Time simTime = SimEngine.Instance.TimeNow;

            // Needs a current Line, that is, a non-empty route.
            PosVec3 = GetPosition(simTime);
            _angleInRadians = Line.GetObjectRadian(this, simTime);
            SetRotate(_angleInRadians, PVector3.UnitZ);

            foreach (SimObj obj in EnteredObjects)
            {
                if (obj is Part)
                {
                    (obj as Part).PosVec3 = PosVec3;
                    (obj as Part).AngleInRadians = _angleInRadians;
                }
                else
                {
                    obj.PosVec3 = PosVec3;
                    obj.SetRotate(_angleInRadians, PVector3.UnitZ);
                }
            }
        }

        public PVector3 GetPosition(Time simTime)
        {
            // 현재 OHT Height 값으로 Position 설정
            return Line.GetObjectPosition(this, simTime) + new PVector3(0, 0, Height);
        }

        public override PVector3 GetObjectPosition(SimObj entity, Time simTime)
        {
            return GetPosition(simTime);
        }

        public override double GetObjectDegree(SimObj entity, Time simTime)
        {
            return Line.GetObjectDegree(this, simTime);
        }

        /// <summary>
        /// Vehicle의 이동 계획 정보 Clear
        /// </summary>
        public virtual void ClearMoveSchedule()
        {
            PosDatas.Clear();
        }

        /// <summary>
        /// 현재 Vehicle의 위치 등록
        /// </summary>
        /// <param name="line">출발점</param>
        /// <param name="distance">Line의 시작으로부터 떨어진 거리</param>
        /// <param name="initTime">Vehicle의 위치가 등록 되는 시간</param>
        /// <param name="lastSpeed">등록할 시점의 속도</param>
        public virtual void SetStartPosition(TransportLine line, double distance, Time initTime, double lastSpeed)
        {
            StartPos = distance;
            StartTime = initTime;
            StartSpeed = lastSpeed;
        }

        /// <summary>
        /// 로딩 시작
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="port"></param>
        protected virtual void StartLoading(Time simTime, SimPort port)
        {
            SimPort newPort;
            if (IsMHSMode == true)
            {
                // In MHS mode no part is picked up, so the LOADED event carries no object or
                // source node.
                State = VEHICLE_STATE.LOADING;

                if (ParentNode is VCS)
                {
                    (ParentNode as VCS).SetLoadingCommand(simTime, this.Command);
                }

                newPort = new SimPort((int)PORT_TYPE.LOADED);
                EvtCalendar.AddEvent(simTime + LoadTime, this, newPort);

                AddStopSchedule(simTime + LoadTime);
                return;
            }
            else
            {
                State = VEHICLE_STATE.LOADING;
                // Outside MHS mode, LOADED carries the part and its source so the source can be
                // told when loading is done.
                RequestedObjects.Add(port.Object);

                if (ParentNode is VCS)
                {
                    (ParentNode as VCS).SetLoadingCommand(simTime, this.Command);
                }

                newPort = new SimPort((int)PORT_TYPE.LOADED, port.Object, port.FromNode);
                EvtCalendar.AddEvent(simTime + LoadTime, this, newPort);

                AddStopSchedule(simTime + LoadTime);
            }
        }

        /// <summary>
        /// 언로딩 시작
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="port"></param>
        protected virtual void StartUnloading(Time simTime, SimPort port)
        {
            State = VEHICLE_STATE.UNLOADING;

            if (ParentNode is VCS)
            {
                (ParentNode as VCS).SetUnloadingCommand(simTime, this.Command);
            }

            port = new SimPort((int)PORT_TYPE.UNLOADED, port.Object, port.FromNode);
            EvtCalendar.AddEvent(simTime + UnloadTime, this, port);

            AddStopSchedule(simTime + UnloadTime);
        }

        /// <summary>
        ///  현재 위치에 OHT만 멈추는 시뮬레이션을 위한 스케쥴 등록
        /// </summary>
        public virtual void AddStopSchedule(Time stopTime)
        {
            double curPos;
            Time curTime;

            // The hold starts where the plan ends, or at StartPos and now if there is none. It is
            // added only if stopTime is later, so no zero-length hold is created. Example: plan
            // ends at 100 s at 40 m and LoadTime is 15 gives a hold at 40 m from 100 to 115 s.
            if (_posDatas.Count > 0)
            {
                curPos = _posDatas.Last()._endPos;
                curTime = _posDatas.Last()._endTime;
            }
            else
            {
                curPos = StartPos;
                curTime = SimEngine.Instance.TimeNow;
            }

            if (curTime < stopTime)
            {
                _posDatas.Add(new PosData(0, 0, curTime, curPos, 0, stopTime, curPos));
            }
        }

        /// <summary>
        /// 로딩이 완료된 Vehicle의 다음 처리  
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="port"></param>
        protected virtual void EndLoading(Time simTime, SimPort port)
        {
            State = VEHICLE_STATE.MOVE_TO_UNLOAD;

            if (ParentNode is VCS)
            {
                (ParentNode as VCS).SetTransferringCommand(simTime, this.Command);
            }

            SimPort newPort = new SimPort((int)PORT_TYPE.MOVE, this);

            InternalFunction(simTime, newPort);
        }

        /// <summary>
        /// 언로딩 완료 후 처리
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="port"></param>
        protected virtual void EndUnloading(Time simTime, SimPort port)
        {
            if (ParentNode is VCS)
            {
                (ParentNode as VCS).SetCompletedCommand(simTime, this.Command);
                // Only outside MHS mode is port.Object treated as a Part.
                if(this.IsMHSMode == false)
                {
                    (port.Object as Part).Command = null;
                }
                this.Command = null;
                (ParentNode as VCS).SetIdleDestinationAndRoute(simTime, this);
            }

            SimPort newPort = new SimPort((int)PORT_TYPE.MOVE, this);

            InternalFunction(simTime, newPort);
        }

        /// <summary>
        ///  부품 전송을 위한 언로딩을 시작
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="port"></param>
        public override void RequestEntity(Time simTime, SimPort port)
        {      
            StartUnloading(simTime, port);
        }

        public override void ExternalFunction(Time simTime, SimPort port)
        {
            base.ExternalFunction(simTime, port);
            switch (port.PortType)
            {
                case (int)PORT_TYPE.CALL_BACK:
                    Move(simTime, port.Object, ref port);
                    break;
                case (int)PORT_TYPE.REQUEST_LOAD:
                    StartLoading(simTime, port);
                    break;
                default:
                    break;
            }
        }

        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);
            switch (port.PortType)
            {
                case (int)PORT_TYPE.MOVE:
                    Move(simTime, this, ref port);
                    break;
                case (int)FB_SIGNAL.FB_MTBF:
                case (int)FB_SIGNAL.FB_FAILURE:
                    Failure(simTime, port);
                    break;
                case (int)PORT_TYPE.ARRIVED_TO_STATION:
                    ArriveToStation(simTime, port);
                    break;
                case (int)PORT_TYPE.ARRIVED_TO_LOAD:
                    ArriveToLoad(simTime, port);
                    break;
                case (int)PORT_TYPE.START_LOAD:
                    StartLoading(simTime, port);
                    break;
                case (int)PORT_TYPE.ARRIVED_TO_UNLOAD:
                    ArriveToUnload(simTime, port);
                    break;
                case (int)PORT_TYPE.START_UNLOAD:
                    if(IsMHSMode == true)
                    {
                        StartUnloading(simTime, port);
                    }
                    else
                    {
                        // Outside MHS mode the vehicle does not start unloading here. The target
                        // node is told, and the timed unload starts when RequestEntity is called.
                        SimPort newPort = new SimPort((int)PORT_TYPE.COMPLETE_UNLOAD, port.Object, this);
                        (port.ToNode).ExternalFunction(simTime, newPort);
                    }
                    break;
                case (int)PORT_TYPE.ARRIVED_TO_IDLE:
                    ArriveToIdle(simTime, port);
                    break;
                case (int)PORT_TYPE.LOADED:
                    if (IsMHSMode == true)
                    {
                        EndLoading(simTime, port);
                    }
                    else
                    {
                        // The source gets COMPLETE_LOAD before EndLoading sends the vehicle on its
                        // way.
                        SimPort newPort = new SimPort((int)PORT_TYPE.COMPLETE_LOAD, port.Object, this);
                        port.FromNode.ExternalFunction(simTime, newPort);

                        EndLoading(simTime, port);
                    }
                    break;
                case (int)PORT_TYPE.UNLOADED:
                    {
                        // State is set to IDLE before EndUnloading clears the command. STOCKER_IN
                        // goes to the source node of the UNLOADED port.
                        State = VEHICLE_STATE.IDLE;
                        EndUnloading(simTime, port);
                        if (IsMHSMode == false)
                        {
                            SimPort newPort = new SimPort((int)PORT_TYPE.STOCKER_IN, port.Object, this);
                            port.FromNode.ExternalFunction(simTime, newPort); // 물류는 이 포트의 FROM Node를 Stocker로 생성해야 Hierarchy를 통해 제거됨
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public void SetLstRailLine(List<TransportLine> lst)
        {
            try
            {
                Route = lst;
            }
            catch(Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Line이 이동하기 직전에 해당 Line정보로 Position 데이터 갱신
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="obj"></param>
        /// <param name="port"></param>
        protected virtual void Move(Time simTime, SimObj obj, ref SimPort port)
        {
            try
            {
                // Only a vehicle indexed on its current line is updated. Its Bay follows the
                // line's bay name.
                if (Line.LstObjectIndex.ContainsKey(obj.ID))
                {
                    int lineObjIndex = Line.LstObjectIndex[obj.ID];
                     
                     UpdateVehiclePosition(simTime, lineObjIndex);

                    if (this.Bay != Line.BayName)
                    {
                        this.Bay = Line.BayName;
                    }
                }
            }
            catch(Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Vehicle Position 갱신
        /// </summary>
        /// <param name="curTime">정보 갱신 시점</param>
        /// <param name="vhlIdx">Start Vehicle Index</param>
        public void UpdateVehiclePosition(Time curTime, int vhlIdx)
        {
            try
            {
                /// -1 값이 들어왔을 경우 전체 Vehicle 계산
                /// 0 이상의 값이 들어왔을 경우 특정 Vehicle 부터 계산
                /// Vehicle 리스트에 Vehicle이 없으면 반환  
                if ((vhlIdx) == -1 && Line.Vehicles.Count == 0) return;
                if ((vhlIdx) == -1 && Line.Vehicles.Count > 0)
                {
                    vhlIdx = 0;
                }

                for (int i = (vhlIdx); i < Line.Vehicles.Count; i++)
                {
                    // A stopped IDLE vehicle ends the pass, because vehicles behind it cannot
                    // advance. A stopped vehicle with work is released and replanned.
                    if (Line.Vehicles[i].IsStoped)
                    {
                        if (Line.Vehicles[i].State == VEHICLE_STATE.IDLE)
                            break;

                        Line.Vehicles[i].IsStoped = false;
                    }

                    // UpdatePosData must run before UpdateLateVehiclePosition for the same
                    // vehicle, because the follow-up reads the piece it has just added.
                    if (!UpdatePosData(curTime, Line.Vehicles[i])) break;

                    UpdateLateVehiclePosition(curTime, Line.Vehicles[i]);
                }
                // After -1 has been turned into 0, the collision check starts from the first
                // vehicle updated.
                CheckWaitingVehicle(vhlIdx, VCS.BumpDistance, curTime);
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Vehicle의 최대 종착점 값을 리턴
        /// </summary>
        public double CalculateDestPos(Time simTime, Vehicle vhl, Station station)
        {
            /// 현재 차량의 위치를 계산
            int vhlIdx = Line.LstObjectIndex[vhl.ID];
            double curDist = Line.LstStartPos[vhlIdx];
            if (Line.LstPosData[vhlIdx].Count > 0)
            {
                curDist = Line.LstPosData[vhlIdx][Line.LstPosData[vhlIdx].Count - 1]._endPos;
            }

            // Item이 가는 타겟 Station이 없을 경우 0 반환
            if (station == null) return 0;

            // Station의 Position 계산
            double maxDestPos = Line.GetStationLength(station);

            // 라인으로 못들어갈 경우 라인의 끝까지까지만 이동
            if (vhl.Route.Count == 1)
            {
                // 목표지점과 차량위치가 같으면 정차 후 다음 Item이 목표로 하는 Station 갱신
                if (Math.Round(maxDestPos, 0) == Math.Round(curDist, 0))
                {
                    return maxDestPos;
                }
                else
                {
                    if (vhl.State == VEHICLE_STATE.IDLE)
                    {
                        // An idle vehicle only heads for a station that lies ahead of it. A
                        // station behind falls through to Line.Length.
                        if (Math.Round(maxDestPos, 0) > Math.Round(curDist, 0))
                        {
                            return maxDestPos;
                        }
                    }
                    else
                    {
                        /// 멈출수 있는 거리를 말해줌: stopAvailableDistance
                        GuidedLine stopLine = null;
                        double stopAvailableDistance = 0;
                        List<GuidedLine> listStoppingLines = new List<GuidedLine>();
                        // A moving vehicle stops at the station only if the station is at or past
                        // the point where it could brake to a halt on this same line. Example:
                        // braking point 80, station 90 gives 90; station 70 gives the line length.
                        vhl.GetStopAvailableDistance(simTime, ref listStoppingLines, ref stopLine, ref stopAvailableDistance);
                        if (stopLine == null)
                        {
                            // No braking line was found, so the vehicle runs to the end of the
                            // line.
                            return Line.Length;
                        }
                        else
                        {
                            if (Line.Name == stopLine.Name && Math.Round(maxDestPos, 0) >= Math.Round(stopAvailableDistance, 0))
                            {
                                return maxDestPos;
                            }
                        }
                    }
                }
            }

            return Line.Length;
        }

        /// <summary>
        /// Vehicle Position 갱신 Calc(Target Vehicle의 다음 Vehicle들의 Position 값도 보정)
        /// </summary>
        ///<param name="curTime">정보 갱신 시점</param> 
        ///<param name="oht">Target Vehicle</param> 
        public void UpdateLateVehiclePosition(Time curTime, Vehicle oht)
        {
            try
            {
                if (!Line.LstObjectIndex.ContainsKey(oht.ID))
                    return;

                int lineObjIndex = Line.LstObjectIndex[oht.ID];

                /// 이전 차량의 종료시간 및 종료 속도 가져옴
                ///Following Vehicle 계산 
                Time frontOHTEndTime = Line.LstPosData[lineObjIndex].Last()._endTime;
                /// 만약 차량이 리저베이션 STOP 포인트들을 지나치면 STOP 스케줄 생성
                /// 지나친 차량들 보정

                foreach (ZCU zcu in oht.ReservationZCUs.ToArray())
                {
                    MakeStopScheduleForZCUStopVehicles(curTime, zcu, oht, frontOHTEndTime);
                }

                /// 현재 걸려진 ZCU에서도 STOP 스케줄 생성
                if (oht.CurZcu != null)
                {
                    MakeStopScheduleForZCUStopVehicles(curTime, oht.CurZcu, oht, frontOHTEndTime);
                }

                // Vehicles waiting on lines that feed into this one are woken once this vehicle's
                // plan has changed.
                CallBackVehicle(curTime);
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

        }

        /// <summary>
        /// Walks back from this line's start through incoming lines and takes the first vehicle on
        /// each branch. Those whose plans have run out get a CALL_BACK so they replan.
        /// </summary>
        private void CallBackVehicle(Time curTime)
        {
            List<GuidedLine> visitedLines = new List<GuidedLine>();
            List<Vehicle> meetingVehicles = new List<Vehicle>();
            List<GuidedLine> meetingLines = new List<GuidedLine>();

            foreach(GuidedLine gl in Line.StartPoint.InLines)
            {
                int sequence = 0;
                visitedLines.Add(Line);
                string zcuName = (Line.StartPoint as GuidedPoint).ZcuName;
                SearchFirstMeetingVehicle(gl, visitedLines, sequence, zcuName, ref meetingLines, ref meetingVehicles);
            }

            for (int lineOhtIdx = 0; lineOhtIdx < meetingLines.Count; lineOhtIdx++)
            {
                TransportLine gl1 = meetingLines[lineOhtIdx];
                Vehicle oht1 = meetingVehicles[lineOhtIdx];
                int objIndex = gl1.LstObjectIndex[oht1.ID];
                // The vehicle has not started yet and has no pieces, so there is nothing to
                // replan.
                if (gl1.LstPosData[objIndex].Count == 0 && gl1.LstStartTime[objIndex] >= curTime)
                    continue;

                // The vehicle is still moving on its plan, so it is left alone.
                if (gl1.LstPosData[objIndex].Count > 0 && gl1.LstPosData[objIndex].Last()._endTime > curTime)
                    continue;

                SimPort newPort = new SimPort((int)PORT_TYPE.CALL_BACK, oht1, gl1);
                newPort.Time = curTime;
                oht1.ExternalFunction(curTime, newPort);
            }
        }

        private void SearchFirstMeetingVehicle(GuidedLine line, List<GuidedLine> visitedLines, int sequence, string zcuName, ref List<GuidedLine> meetingLines, ref List<Vehicle> meetingVehicles)
        {
            try
            {
                // sequence is passed by value, so depth is counted per branch. The search goes at
                // most 3 lines back from the start.
                sequence = sequence + 1;
                if (sequence > 3) return;
                visitedLines.Add(line);

                if (line.EnteredObjects.Count > 0)
                {
                    TXNode curTXNode = null;
                    // Only the first entered object is checked. Any object there ends the search
                    // on that branch, but only a Vehicle can be collected.
                    if (line.EnteredObjects[0] is Part)
                    {
                        curTXNode = (line.EnteredObjects[0] as Part).CurTXNode;
                    }
                    else if (line.EnteredObjects[0] is Vehicle)
                    {
                        curTXNode = (line.EnteredObjects[0] as Vehicle).Line;
                    }

                    // A vehicle is collected only when its current Line is this line, so one
                    // sitting on a line boundary is not taken twice.
                    if (line.EnteredObjects[0] is Vehicle && line.Name == curTXNode.Name)
                    {
                        meetingVehicles.Add(line.EnteredObjects[0] as Vehicle);
                        meetingLines.Add(line);
                    }
                    return;
                }
                else
                {
                    foreach(GuidedLine gl in line.StartPoint.InLines)
                    {
                        if (visitedLines.Contains(gl) == false)
                            SearchFirstMeetingVehicle(gl, visitedLines, sequence, zcuName, ref meetingLines, ref meetingVehicles);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

        }
        /// <summary>
        /// 충돌 방지를 위한 Vehicle의 정보 체크 및 변경(ex : line stop, speed up 등)
        /// </summary>
        public void CheckWaitingVehicle(int ohtIdx, double bumpDist, Time simTime)
        {
            try
            {
                // Line.Vehicles is ordered front first: index i-1 is ahead of i. The lead vehicle
                // (index 0) checks the lines ahead on its route; any other vehicle checks its
                // neighbours on this line.
                Vehicle oht = Line.Vehicles[ohtIdx];
                double curOhtDist = oht.Line.GetDistanceAtTime(oht, simTime);

                if (ohtIdx > 0)
                {
                    CheckFrontVehicle(oht, ohtIdx, curOhtDist, bumpDist, simTime);
                    CheckRearVehicle(oht, ohtIdx, curOhtDist, bumpDist, simTime);
                }
                else
                {
                    CheckOHTOnRoute(oht, curOhtDist, bumpDist, simTime);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Line : " + Line.Name + "] OHT : " + this.Name + "] Time : " + simTime);
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Vehicle 앞차량 확인 및 충돌후 조치(Line 변경 ex: line comeback 또는 speed down 등)
        /// </summary>
        private void CheckFrontVehicle(Vehicle oht, int ohtIdx, double ohtDistance, double bumpDist, Time simTime)
        {
            if (ohtIdx != 0)
            {
                Vehicle frontVehicle = Line.Vehicles[ohtIdx - 1];
                double frontOhtDist = frontVehicle.Line.GetDistanceAtTime(frontVehicle, simTime);
                // Example: front at 50, this vehicle at 48, bumpDist 3. The gap 2 is within range,
                // so a stopped front vehicle is sent ARRIVED_TO_IDLE now. If this vehicle is
                // stopped too, it takes the front vehicle's destination and is rerouted.
                if (frontOhtDist - ohtDistance <= bumpDist && frontVehicle.IsStoped)
                {
                    SimPort newPort = new SimPort((int)PORT_TYPE.ARRIVED_TO_IDLE, frontVehicle);
                    EvtCalendar.AddEvent(simTime, frontVehicle, newPort);
                    frontVehicle.IsStoped = false;

                    if (oht.IsStoped)
                    {
                        oht.Destination = frontVehicle.Destination;
                        UpdateVehiclePath(oht, ohtDistance);
                    }
                }
            }
        }

        /// <summary>
        /// Vehicle 뒷차량 확인 및 충돌후 조치(Line 변경 ex: line comeback 또는 speed down 등)
        /// </summary>
        private void CheckRearVehicle(Vehicle vhl, int ohtIdx, double ohtDistance, double bumpDist, Time simTime)
        {
            // ElementAtOrDefault returns null past the end, so the last vehicle on the line has no
            // rear check.
            Vehicle rearVehicle = Line.Vehicles.ElementAtOrDefault(ohtIdx + 1);
            
            if(rearVehicle != null)
            {
                double rearOhtDist = rearVehicle.Line.GetDistanceAtTime(rearVehicle, simTime);
                // Mirror of the front check: this vehicle is the one woken, and a stopped rear
                // vehicle is rerouted to this vehicle's destination.
                if (ohtDistance - rearOhtDist <= bumpDist && vhl.IsStoped)
                {
                    SimPort newPort = new SimPort((int)PORT_TYPE.ARRIVED_TO_IDLE, vhl);
                    EvtCalendar.AddEvent(simTime, vhl, newPort);
                    vhl.IsStoped = false;

                    if (rearVehicle.IsStoped)
                    {
                        rearVehicle.Destination = vhl.Destination;
                        UpdateVehiclePath(rearVehicle, rearOhtDist);
                    }
                }
            }
        }

        /// <summary>
        /// Vehicle가 Line 끝에 도착했을 때 최종 이동 여부 확인 및 충돌후 조치(Line 변경 ex: line comeback 또는 speed down 등)
        /// </summary>
        private void CheckOHTOnRoute(Vehicle vhl, double ohtDistance, double bumpDist, Time simTime)
        {
            double checkLineLen = Line.Length - ohtDistance;
            /// Vehilce의 이동 중인 노드(Line)에 대기하여 있을때는
            if (vhl.Route.Count > 1)
            {
                /// 목적지까지의 Route로 넘어가서 실행
                foreach (GuidedLine gl in vhl.Route)
                {
                    // The route starts with the current line, which is skipped by name.
                    if (Line.Name == gl.Name) continue;

                    if (gl.Vehicles.Count > 0)
                    {
                        Vehicle frontVehicle = gl.Vehicles[gl.Vehicles.Count - 1];
                        double frontOhtDist = frontVehicle.Line.GetDistanceAtTime(frontVehicle, simTime);
                        checkLineLen += frontOhtDist;
                        if (checkLineLen <= bumpDist && frontVehicle.IsStoped)
                        {
                            SimPort newPort = new SimPort((int)PORT_TYPE.ARRIVED_TO_IDLE, frontVehicle);

                            EvtCalendar.AddEvent(simTime, frontVehicle, newPort);
                            frontVehicle.IsStoped = false;

                            if (vhl.IsStoped)
                            {
                                vhl.Destination = frontVehicle.Destination;
                                UpdateVehiclePath(vhl, ohtDistance);
                            }
                        }
                        // Only the first occupied route line counts. Once it has been checked, the
                        // rear check below is skipped.
                        return;
                    }
                    else
                    {
                        checkLineLen += gl.Length;
                        if (checkLineLen > bumpDist)
                        {
                            break;
                        }
                    }
                }
            }
            // Vehicle이 Route가 1개 일때 회전하는 순간에
            else
            {
                // The route ends on this line, so every outgoing line is checked on its own.
                // totalLen restarts from checkLineLen for each one.
                foreach(GuidedLine gl in vhl.Route[0].EndPoint.OutLines)
                {
                    if (gl.Vehicles.Count > 0)
                    {
                        Vehicle frontVehicle = gl.Vehicles[gl.Vehicles.Count - 1];
                        double frontOhtDist = frontVehicle.Line.GetDistanceAtTime(frontVehicle, simTime);
                        double totalLen = checkLineLen;
                        totalLen += frontOhtDist;
                        if (totalLen <= bumpDist && frontVehicle.IsStoped)
                        {
                            SimPort newPort = new SimPort((int)PORT_TYPE.ARRIVED_TO_IDLE, frontVehicle);
                            EvtCalendar.AddEvent(simTime, frontVehicle, newPort);
                            frontVehicle.IsStoped = false;

                            if (vhl.IsStoped)
                            {
                                vhl.Destination = frontVehicle.Destination;
                                UpdateVehiclePath(vhl, ohtDistance);
                                return;
                            }
                        }
                        else
                        {
                            totalLen = totalLen + gl.Length; 
                            if (totalLen > bumpDist)
                            {
                                break;
                            }
                        }
                    }                    
                }
            }

            CheckRearVehicleOnRoute(vhl, ohtDistance, bumpDist, simTime);
        }

        /// <summary>
        /// Vehicle가 Line 끝에 도착했을 때 이전 Line에 대기 여부 확인 및 충돌후 조치(Line 변경 ex: line comeback 또는 speed down 등
        /// </summary>
        private void CheckRearVehicleOnRoute(Vehicle vhl, double ohtDistance, double bumpDist, Time simTime)
        {
            // Only the first vehicle on an incoming line is checked, and only if its route passes
            // through this vehicle's current line.
            foreach (GuidedLine gl in vhl.Route[0].StartPoint.InLines)
            {
                if (gl.Vehicles.Count > 0 && gl.Vehicles[0].Route.Contains(vhl.Route[0]))
                {
                    Vehicle rearVehicle = gl.Vehicles[0];
                    if (rearVehicle != null)
                    {
                        double rearOhtDist = rearVehicle.Line.GetDistanceAtTime(rearVehicle, simTime);
                        if (gl.Length - rearOhtDist + ohtDistance <= bumpDist && vhl.IsStoped)
                        {
                            SimPort newPort = new SimPort((int)PORT_TYPE.ARRIVED_TO_IDLE, vhl);
                            EvtCalendar.AddEvent(simTime, vhl, newPort);
                            vhl.IsStoped = false;
                            
                            if (rearVehicle.IsStoped)
                            {
                                rearVehicle.Destination = vhl.Destination;
                                UpdateVehiclePath(rearVehicle, rearOhtDist);
                            }
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Route 및 PosData 갱신
        /// </summary>
        /// <param name="vhl"></param>
        /// <param name="ohtDistance"></param>
        private void UpdateVehiclePath(Vehicle vhl, double ohtDistance)
        {
            double destLen = 0;
            // Needs a Destination. The new route starts from the vehicle's current line and
            // distance.
            TransportLine toLine = vhl.Destination.GetLineNStationLength(ref destLen);
            vhl.SetLstRailLine(VCS.FindPath(vhl.Line, ohtDistance, toLine, destLen));
        }

        /// <summary>
        /// Vehicle의 다음 등록 정보 계산(다음 차량의 정보 처리에 영향을 미치므로 UpdateLateVehiclePosition 호출 전에 무조건 호출해야 함)
        /// </summary>
        /// <param name="curTime"></param>
        /// <param name="vhl"></param>
        public bool UpdatePosData(Time curTime, Vehicle vhl)
        {
            try
            {
                /// 이동 중이 차량은 현재 처리하지 않음 라인 시작부분이 출발지 일때는 처리
                /// 미리 계산해놓는 방식이기 때문에 0이라는것은 차량의 끝나는 (output)부분이 0에 도착한다는 뜻   
                if (vhl.Route[0].Name != Line.Name || vhl.State == VEHICLE_STATE.LOADING || vhl.State == VEHICLE_STATE.UNLOADING) return false;
                
                bool isArrived = false;
                int lineObjIndex = Line.LstObjectIndex[vhl.ID];
                List<PosData> posDataList = vhl.PosDatas;
                int posDataCnt = posDataList.Count;

                // 차량의 약속 종착점을 계산
                double maxDestPos = CalculateDestPos(curTime, vhl, vhl.Destination);

                double lastScheduledPos = 0;
                Time lastScheduledTime = Time.MinValue;
                double lastScheduledSpeed = 0;

                /// 라인의 마지막 스케쥴을 받아옴
                Line.GetLastSchedule(lineObjIndex, curTime, ref lastScheduledPos, ref lastScheduledTime, ref lastScheduledSpeed);

                /// 마지막 스케줄 시간이 현재 시간보다 크면 계산 필요 없으므로 return false
                if (lastScheduledTime > curTime)
                    return false;

                /// 차량의 이동 스케줄 설정, 이동의 최소 보장 Distance 보다 크면 행해짐
                /// 최소 종착점을 넘었는데 스케줄이 조금 남은 경우
                /// math.round할 경우 소수점 자리까지 갈수 있으니 그 부분 주의
                if (!(Math.Round(lastScheduledPos, 0) >= Math.Round(maxDestPos, 0) && posDataCnt > 0))
                {
                    // The reservation is taken from the last planned point, before the new piece
                    // is generated, so the ZCU sees the vehicle as it stands now.
                    MakeReservation(vhl, lastScheduledPos, lastScheduledTime);

                    EvtData tuple = vhl.GeneratePosData(curTime, maxDestPos);
                    // Only a positive time means a piece was planned. 0 and -1 come back when
                    // nothing can move.
                    if (tuple._time > 0)
                    {
                        isArrived = true;
                        if (tuple._isArrive)
                        {
                            SimPort evtArrived = new SimPort((int)PORT_TYPE.ARRIVED_TO_STATION, vhl);
                            EvtCalendar.AddEvent(tuple._time, vhl, evtArrived);
                        }
                        else
                        {
                            SimPort evtMove = new SimPort((int)PORT_TYPE.MOVE, vhl);
                            // The step was cut short of the target, so a MOVE is queued at the end
                            // of its last piece to plan the next step.
                            EvtCalendar.AddEvent(posDataList.Last()._endTime, vhl, evtMove);
                        }
                    }
                }
                else if (Math.Round(lastScheduledPos, 0) == Math.Round(maxDestPos, 0) && vhl.Route.Count == 1)
                {
                    if (lastScheduledTime < curTime)
                    {
                        SimPort newPort = null;
                        posDataList.Add(new PosData(0, 0, lastScheduledTime, curTime, lastScheduledPos, lastScheduledPos));

                        if (vhl.State == VEHICLE_STATE.IDLE)
                        {
                            newPort = new SimPort((int)PORT_TYPE.MOVE, vhl);
                            EvtCalendar.AddEvent(curTime, vhl, newPort);
                        }
                    }
                }
                else if (Math.Round(lastScheduledPos, 0) == Math.Round(maxDestPos, 0) && vhl.Route.Count > 1)
                {
                    // Reached the end of this line with more route left, so the next line is told
                    // directly that the vehicle has arrived.
                    SimPort newPort = new SimPort((int)PORT_TYPE.ARRIVED, vhl, this);
                    // 다음 차량의 경로에서 자신을 체크하기 위해서 Module의 Function을 직접 호출해줌, 이후에 CheckOHTOnRoute(vhl, ohtDistance, bumpDist, simTime)에서 체크됨
                    vhl.Route[1].ExternalFunction(curTime, newPort); // Move
                }
                else if (Math.Round(lastScheduledPos, 0) > Math.Round(maxDestPos, 0) && vhl.Route.Count > 1)
                {
                    Console.WriteLine("OHT Schedule 이상상황. Line Length 보다 DestPos가 멀리 찍힘. OHT : " + vhl.Name + ", LastScheduledTime: " + lastScheduledTime.ToString() + ", Line Name : " + Line.Name + ", Line Length : " + Line.Length + ", lastScheduledPos : " + lastScheduledPos.ToString());
                    SimPort newPort = new SimPort((int)PORT_TYPE.ARRIVED, vhl, this);
                    vhl.Route[1].ExternalFunction(curTime, newPort); // Move
                }

                /// 멈추는 계획이 없다면 끝까지 이동하는 계획을 생성    
                /// 마지막이 멈추는게 아니면 새로 스케줄을 넣어주는 경우 즉 최대속도로 쭉가는 경우 계산
                if (!isArrived && posDataList.Count > 0 && Math.Round(posDataList.Last()._endSpeed, 1) < 20)
                {
                    /// posDataCnt = ItemData pos info count
                    /// pos data list info 가 있느데 curTime이 pass 했읗 때  
                    /// 라인 내에 Vehicle가 있지만 해당 Vehicle이 go straight로 곧장 직진하는 경우
                    ///pass하지 않아도 go straight로 가던 차량에서 event가 발생함
                    /// 그래서 위에 if문으로 체크해주는 것
                    if (posDataList.Count > 0 && curTime >= posDataList.Last()._endTime /*pass 했을 때*/||
                        posDataList.Count == 0 && curTime == vhl.StartTime)
                    {
                        // Only when the last piece has already ended, or when there are no pieces
                        // and this is exactly the start time.
                        isArrived = AddStoppedPosData();
                    }
                }               
               
                return isArrived;
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
                return false;
            }
        }

        /// <summary>
        ///  Vehicle의 최대 종착점 라인에 ZCU가 있으면 ZCU에 미리 예약 처리
        /// </summary>
        /// <param name="vehicle"></param>
        /// <param name="lastSchedulePos"></param>
        /// <param name="lastScheduleTime"></param>
        protected void MakeReservation(Vehicle vehicle, double lastSchedulePos, Time lastScheduleTime)
        {
            try
            {
                ///  라인 끝 지점에 ZCU가 있고, 다음 차량의 길이를 더한 디셀레이션 값보다도 예상 종착점이 크면 예약 테이블에 추가. 말이 어려운데, 디셀레이션 값 위치에 있으면 
                ///  지난 종착점이든, 미래 종착점이든, 디스인스가 있든 없든 예약 가능
                /// ZCU 사이즈만큼 예약영역을 늘림. ex) 라인의 끝(1000)과 디셀리이션 존(900) 사이의 차이(1000 - 900 = 100)가 OHT길이 + ZCU 사이즈(200)보다 작아야만 다음 라인에 진입 금지
                /// 디셀레이션 존 < EndPofText - (OHT길이 + ZCU 사이즈)
                /// Line.Length - (200 + 100) < 1000 - (OHT길이 + ZCU 사이즈)
                ///
                if ((Line.EndPoint as GuidedPoint).ZcuType == ZCU_TYPE.ZONE
                    && !(Line.EndPoint as GuidedPoint).Zcu.ContainsReservation(vehicle)
                    && lastSchedulePos >= Line.GetEndPointZCUReservationPos(vehicle.Deceleration))
                {
                    (Line.EndPoint as GuidedPoint).Zcu.AddReservation(lastScheduleTime, vehicle, Line.EndPoint as GuidedPoint);
                }
                else if (vehicle.Route.Count > 1 && (vehicle.Route[1].EndPoint as GuidedPoint).ZcuType == ZCU_TYPE.ZONE && (vehicle.Route[1] as GuidedLine).GetEndPointZCUReservationPos(vehicle.Deceleration) < 0
                    && !(vehicle.Route[1].EndPoint as GuidedPoint).Zcu.ContainsReservation(vehicle)
                    && lastSchedulePos >= Line.GetToEndPointZCUReservationPos((vehicle.Route[1] as GuidedLine), vehicle.Deceleration))
                {
                    (vehicle.Route[1].EndPoint as GuidedPoint).Zcu.AddReservation(lastScheduleTime, vehicle, vehicle.Route[1].EndPoint as GuidedPoint);
                }
                else if (vehicle.Route.Count > 2 && (vehicle.Route[2].EndPoint as GuidedPoint).ZcuType == ZCU_TYPE.ZONE
                    && (vehicle.Route[2] as GuidedLine).GetEndPointZCUReservationPos(vehicle.Deceleration) < 0
                    && (vehicle.Route[1] as GuidedLine).GetToEndPointZCUReservationPos((vehicle.Route[2] as GuidedLine), vehicle.Deceleration) < 0
                    && !(vehicle.Route[2].EndPoint as GuidedPoint).Zcu.ContainsReservation(vehicle)
                    && lastSchedulePos >= Line.GetToToEndPointZCUReservationPos((vehicle.Route[1] as GuidedLine), (vehicle.Route[2] as GuidedLine), vehicle.Deceleration))
                {
                    (vehicle.Route[2].EndPoint as GuidedPoint).Zcu.AddReservation(lastScheduleTime, vehicle, vehicle.Route[2].EndPoint as GuidedPoint);
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Entity가 차지하는 Line 영역의 위치 및 시간 정보 등록(Vehicle은 이 메소드를 재정의 해서 사용)
        /// </summary>
        /// <param name="curTime"></param>
        /// <param name="destPos"></param>
        /// <returns></returns>
        protected virtual EvtData GeneratePosData(Time curTime, double destPos)
        {
            return GenerateSimpledPosData(curTime, destPos);
        }

        /// <summary>
        /// Entity가 차지하는 Line 영역의 위치 및 시간 정보 등록
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="destPos"></param>
        /// <returns></returns>
        public EvtData GenerateSimpledPosData(Time simTime, double destPos)
        {
            // Plans one straight move at the line's MaxSpeed. Its length is the free room ahead,
            // cut to destPos and then to _dispatchingDistance. Example: curPos 10, the object
            // ahead ends at 30, _minimumDistance 2, MaxSpeed 3 m/s. That gives 18 m and an end
            // time of simTime + 6 s.
            Time endTime = simTime; // endTime은 다른 Reference Type으로 Schedule의 끝 시점을 이동시킴
            double curPos;
            int lineObjIndex = Line.LstObjectIndex[this.ID];

            double nextItemPos;
            // 차량의 현재위치 계산(차량의 PosDatas가 없으면 StartPos를 가져오고 있으면 진행중인 이동계획중의 현재 시간 위치를 가져옴)
            if (PosDatas.Count == 0)
            {
                curPos = (Line.LstStartPos[lineObjIndex]);
            }
            else
            {
                // EndTime보다 simTime이 크면 endTime의 최대 위치를 반환
                // (m/s) * sec = m
                if (simTime < PosDatas[0]._endTime)
                    curPos = PosDatas[0]._startPos + (simTime - PosDatas[0]._startTime).TotalSeconds * Line.MaxSpeed;
                else
                    curPos = PosDatas.Last()._endPos;
            }

            // 앞차량과의 거리 계산(Object의 대해서는 하나의 객체만 있다고 가정)
            nextItemPos = 0;

            if (lineObjIndex > 0)
            {
                if (Line.LstPosData[lineObjIndex - 1].Any() == false)
                {
                    // A time of 0 means nothing was planned, because the object ahead has no piece
                    // to measure against. UpdatePosData only queues an event when _time > 0.
                    return new EvtData(false, (Time)0);
                }
                /// 앞 Object가 멈췄다가 다시 엮히면 NextItemPos가 계속 갱신되는 것을 방지하기 위해
                /// 앞 Object의 PosData 종료 시간이 현재 시간 이전이면 종료 위치 기준으로 계산

                if (Line.LstPosData[lineObjIndex - 1].Last()._endTime <= simTime)
                {
                    // Both branches give the same gap: the front object's last end position, minus
                    // this position, minus _minimumDistance.
                    nextItemPos = ((Line.LstPosData[lineObjIndex - 1].Last()._endPos) - curPos) - _minimumDistance;
                }
                else
                {
                    nextItemPos = ((Line.LstPosData[lineObjIndex - 1].LastOrDefault()._endPos) - _minimumDistance) - curPos;
                }
            }
            else
            {
                // This is the lead object on the line, so the room is the rest of this line. It is
                // stretched into an outgoing line only if that line's last object is on this route
                // or still within MinimumDistance of its start.
                nextItemPos = (Line.Length - curPos);

                // 다음 라인에 차량이 있으면 그 차량까지의 거리로 다음 위치를 다시 구함
                foreach(TransportLine tl in Line.EndPoint.OutLines)
                {
                    // nextPos 를 다시 구하는 과정임 한라인에 차량이 들어가있으면 한라인에 진입하지 않게 하는 로직
                    // vehicle도 마찬가지로 적용됨

                    if (tl.EnteredObjects.Count > 0)
                    {
                        int lastItemIdx = tl.EnteredObjects.Count - 1;
                        bool isSchd = tl.LstPosData[lastItemIdx].Count > 0;
                        double lastScheduledPos2 = isSchd ? tl.LstPosData[lastItemIdx].Last()._endPos : tl.LstStartPos[lastItemIdx];
                        
                        if (Route.Contains(tl) || lastScheduledPos2 <= MinimumDistance)
                        {
                            nextItemPos = tl.LstPosData[lastItemIdx].LastOrDefault()._endPos - _minimumDistance;

                            // 다음 라인의 앞차량과의 거리를 체크한 값이 현재 라인의 길이를 넘어설 때는 0을 return 하여 기다리게 함
                            if (nextItemPos <= 0)
                            {
                                // The object ahead on the next line is still within
                                // _minimumDistance of that line's start. The room then comes from
                                // where that object is at simTime.
                                nextItemPos = GetMoveLengthAtTime(tl, curPos, simTime);
                            }
                            else
                            {
                                nextItemPos = nextItemPos + (Line.Length - curPos);
                            }
                            break;
                        }
                    }
                }
            }

            /// 버퍼번호 (1)로 계산이 넘어감  
            if (nextItemPos > 0)
            {
                // Never plan past the target. Example: curPos 90, destPos 95, room 15 gives 5 m.
                if (curPos + nextItemPos > destPos)
                {
                    nextItemPos = destPos - curPos;
                }

                // A single piece never exceeds _dispatchingDistance. Longer gaps are covered by
                // later MOVE events, each of which plans the next step.
                if(nextItemPos > _dispatchingDistance)
                {
                    nextItemPos = _dispatchingDistance;
                }

                // Vehicle 도착 시간(엔드 시간) = 시뮬레이션 타임 + (구간(m) / 속도(m/s))
                endTime = simTime + (nextItemPos / Line.MaxSpeed);

                PosData pd = new PosData(0, Line.MaxSpeed, simTime, endTime, curPos, curPos + nextItemPos);
                PosDatas.Add(pd);

                // The piece is appended to the line's list only if it differs from that list's
                // last entry in start/end time or position, so the same piece is not listed twice
                // in a row.
                if (Line.LstPosData[lineObjIndex].Last()._endTime != pd._endTime
                    || Line.LstPosData[lineObjIndex].Last()._endPos != pd._endPos
                    || Line.LstPosData[lineObjIndex].Last()._startTime != pd._startTime
                    || Line.LstPosData[lineObjIndex].Last()._startPos != pd._startPos)
                {
                    Line.LstPosData[Line.LstObjectIndex[this.ID]].Add(pd);
                }
            }
            else
            {
                // No room ahead, so hold in place for 0.1 s. The -1 result fails the caller's
                // _time > 0 test, so no arrival or MOVE event is queued from here.
                PosData newPD = new PosData(0, 0, simTime, curPos, 0, simTime + 0.1, curPos);
                PosDatas.Add(newPD);

                if (Line.LstPosData[lineObjIndex].Last()._endTime != newPD._endTime
                    || Line.LstPosData[lineObjIndex].Last()._endPos != newPD._endPos
                    || Line.LstPosData[lineObjIndex].Last()._startTime != newPD._startTime
                    || Line.LstPosData[lineObjIndex].Last()._startPos != newPD._startPos)
                {
                    Line.LstPosData[Line.LstObjectIndex[this.ID]].Add(newPD);
                }

                /// 대기상태로 넘어감
                return new EvtData(false, (Time)(-1)); /// 정지하는 경우 아무 연산도 하지않기 때문에 ArrivedTime을 -1로 return
            }

            bool isArrived = false;
            // Arrival is decided on whole metres. Example: an end of 94.6 against destPos 95
            // counts as arrived.
            if (Math.Round(PosDatas.Last()._endPos, 0) >= Math.Round(destPos, 0))
            {
                isArrived = true;
            }

            return new EvtData(isArrived, PosDatas.Last()._endTime);
        }

        /// <summary>
        /// 속도를 고려한 diffPos 값 구하기
        /// </summary>
        /// <param name="toLine"></param>
        /// <param name="startPos"></param>
        /// <returns></returns>
        private double GetMoveLengthAtTime(TransportLine toLine, double startPos, Time simTime)
        {
            // Uses the last object that entered the next line. An end time of 0 is taken as no
            // plan, and the whole rest of this line is then free.
            PosData pd = toLine.LstPosData[toLine.EnteredObjects.Count - 1].LastOrDefault();
            double lastScheduledPos = 0.0;
            if (pd._endTime == 0)
            {
                return Line.Length - startPos;
            }

            // simTime과 pd.startTime = pd.endTime => lastScheduledPos = pd.startPos;
            if (Math.Round((double)pd._startTime, 2) == Math.Round((double)simTime, 2))
            {
                lastScheduledPos = pd._startPos;
            }
            // Const velocity 
            // f(simTime) = pd.lastScheduledPos + (SimTime - pd.time) * v : 등속 운동의 공식
            // simTime 이 pd.time 보다 1초 뒤라고 가정하면 lastScheduledPos은 1초 뒤의 lastScheduledPos을 구하므로 pd.lastScheduledPos + (SimTime(1) - pd(0).time) = pd.lastScheduledPos + 1
            else if (Math.Round((double)pd._endTime, 2) > Math.Round((double)simTime, 2))
            {
                lastScheduledPos = pd._startPos + Physics.GetLength_v0_a_t(pd._startSpeed, pd._celerate, (double)(simTime - pd._startTime));
            }
            // simTime보다 pd.endTime 큰 경우 lastScheduledPos은 pd.endTime까지만 가능
            else
            {
                lastScheduledPos = pd._endPos;
            }
           

            if (lastScheduledPos > pd._endPos) lastScheduledPos = pd._endPos;

            // Room = the next line's object position plus what is left of this line. Example: 4 +
            // (100 - 98) = 6, and with _minimumDistance 3 the result is 3.
            double diffPos = lastScheduledPos + (Line.Length - startPos);

            // Math.Round with no digits rounds to a whole number, halves to even, so 2.5 becomes
            // 2.
            if (Math.Round(diffPos) <= _minimumDistance)
                return 0;

            diffPos = diffPos - _minimumDistance;

            return diffPos;
        }

        private Time GetPosDataFromStartPointToEndPoint(uint objID, Time simTime, double startPos, PVector3 fromPoint, PVector3 endPoint)
        {
            Time endTime = simTime;
            try
            {
                int lineObjIndex = Line.LstObjectIndex[objID];
                // Example: points 10 apart and startPos 4 give a 6 m piece. At MaxSpeed 2 it ends
                // 3 s after simTime.
                double nextItemPos = PVector3.Distance(endPoint, fromPoint) - startPos;

                // Vehicle 도착 시간(엔드 시간) = 시뮬레이션 타임 + (구간(m) / 속도(m/s))
                endTime = simTime + (nextItemPos / Line.MaxSpeed);
                PosData pd = new PosData(0, Line.MaxSpeed, simTime, endTime, startPos, startPos + nextItemPos);

                Line.LstPosData[lineObjIndex].Add(pd);
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
            return endTime;
        }

        public bool AddStoppedPosData()
        {
            /// 의미: EndPoint에서의 충돌 방지
            /// 지금 차량이 EndPoint에 Schd time이 없지만 도달을 한경우
            ///  Immediate: EndPoint에 ZCU가 있고, ZCU에 차량이 있는 경우
            ///  Immediate가 false가 나오면 차량 시작지점의 Line pos data에 schduled( 정해진 시간에 도착하도록 하는 정보)
        
            double lastScheduledPos = 0;
            Time lastScheduledTime = Time.MinValue;

            if (PosDatas.Count == 0)
            {
                lastScheduledPos = StartPos;
                lastScheduledTime = StartTime;
            }
            else
            {
                lastScheduledPos = PosDatas.Last()._endPos;
                lastScheduledTime = PosDatas.Last()._endTime;
            }

            /// 다음노드가 ZCU이고 ZCU에 진입할 수 없는 경우
            if ((Line.EndPoint as GuidedPoint).Zcu != null && (Line.EndPoint as GuidedPoint).ZcuType == ZCU_TYPE.ZONE && !(Line.EndPoint as GuidedPoint).Zcu.IsAvailableToEnter(this))            
            {
                Time time = (Line.EndPoint as GuidedPoint).Zcu.GetScheduleTimeOfFrontVehicle(this);
                ///  ZCU 존재 && ZCU에 차량이 있는 경우
                if (time != -1 && time > lastScheduledTime)
                {
                    PosDatas.Add(new PosData(0, 0, lastScheduledTime, time, lastScheduledPos, lastScheduledPos));
                    SimPort newPort = new SimPort((int)PORT_TYPE.MOVE, this, Line);
                    EvtCalendar.AddEvent(time, Line, newPort);
                    return true;
                }

                // Vehicle의 이전(ZCU) Line이 계속 PosData를 등록해가며 진행되는 것을 방지하기 위함
                // lastScheduledTime : 나의 라인의 끝 시간  
                PosDatas.Add(new PosData(0, 0, lastScheduledTime, lastScheduledTime + 0.1, lastScheduledPos, lastScheduledPos));
                SimPort portP = new SimPort((int)PORT_TYPE.MOVE, this, Line);

                /// Line에 MOVE를 걸어서 다음 시점에 Line의 처리가 다시 호출되도록 함
                EvtCalendar.AddEvent(lastScheduledTime + 0.1, Line, portP);
                ///  Immediate로 넘어가고 리턴 false
                return false;
            }
             
             
            ///  나가는 쪽 라인의 하나이고 나가는 쪽 라인의 차량이 있고 현재 종착위치(lastScheduledPos) + 라인의 길이(Line.Length) - 나가는 쪽 라인의 시작 위치(diffStartPos) = 버퍼번호
            foreach(GuidedLine gl in Line.EndPoint.OutLines)
            {
                if (gl.Vehicles.Count != 0)
                {
                    Time schdTime;
                    double schdEndPos;
                    double schdStartSpeed;
                    
                    if(gl.LstPosData.Last().Count == 0)
                    {
                        schdTime = gl.LstStartTime.Last();
                        schdEndPos = gl.LstStartPos.Last();
                        schdStartSpeed = gl.LstStartSpeed.Last();
                    }
                    else
                    {
                        schdTime = gl.LstPosData.Last().Last()._endTime;
                        schdEndPos = gl.LstPosData.Last().Last()._endPos;
                        schdStartSpeed = gl.LstPosData.Last().Last()._endSpeed;
                    }

                    if (Math.Round(schdEndPos + Line.Length - lastScheduledPos, 0) == IntervalLength
                        && schdStartSpeed == 0 && schdTime > lastScheduledTime)
                    {
                        PosDatas.Add(new PosData(0, 0, lastScheduledTime, schdTime, lastScheduledPos, lastScheduledPos));
                        SimPort port = new SimPort((int)PORT_TYPE.MOVE, this, Line);
                        EvtCalendar.AddEvent(schdTime, Line, port);
                        return true;
                    }
                }
            }

            ///  접근하려는 라인에 차량이 없거나 버퍼 넘치는 경우 immediate false 리턴으로 종료
            return false;
        }
 
        /// <summary>
        /// Vehicle가 목적지에 도착했을 때 처리
        /// </summary>
        protected virtual void ArriveToStation(Time simTime, SimPort port)
        {
            // Only on the last route line does arrival depend on state; any other state does
            // nothing. With more route left, the next line is handed the vehicle.
            if (Route.Count == 1)
            {
                if (State == VEHICLE_STATE.MOVE_TO_UNLOAD)
                {
                    port.PortType = ((int)PORT_TYPE.ARRIVED_TO_UNLOAD);
                    InternalFunction(simTime, port);
                    return;
                }
                if (State == VEHICLE_STATE.MOVE_TO_LOAD)
                {
                    port.PortType = ((int)PORT_TYPE.ARRIVED_TO_LOAD);
                    InternalFunction(simTime, port);
                    return;
                }

                if (State == VEHICLE_STATE.IDLE)
                {
                    port.PortType = ((int)PORT_TYPE.ARRIVED_TO_IDLE);
                    InternalFunction(simTime, port);
                    return;
                }
            }
            else
            {
                SimPort newPort = new SimPort((int)PORT_TYPE.COMPLETE_UNLOAD, this, Line);
                Route[1].ExternalFunction(simTime, newPort);
            }
        }

        /// <summary>
        /// Vehicle가 부품으로 옮겨갔을 때 처리
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="port"></param>
        protected virtual void ArriveToLoad(Time simTime, SimPort port)
        {
            SimPort portObjFrom = null;

            if (this.Command != null)
            {
                // The waiting port for the command's part is taken. Without a command the first
                // waiting port is taken, and First throws if there is none.
                portObjFrom = Line.ArrivedPorts.Find(x => x.Object.ID == this.Command.Part.ID);
            }
            else
            {
                portObjFrom = Line.ArrivedPorts.First();
            }

            if (portObjFrom != null)
            {
                // 부품 이동 위한 신규 포트 처리
                Line.ArrivedPorts.Remove(portObjFrom);
                SimPort newPort = new SimPort((int)PORT_TYPE.START_LOAD, portObjFrom.Object, portObjFrom.FromNode);
                InternalFunction(simTime, newPort);
            }

            if (IsMHSMode == true)
            {
                SimPort newPort = new SimPort((int)PORT_TYPE.START_LOAD);
                InternalFunction(simTime, newPort);
            }
        }

        /// <summary>
        /// Vehicle가 Unload 위치로 옮겨갔을 때 처리
        /// </summary>
        protected virtual void ArriveToUnload(Time simTime, SimPort port)
        {
            SimPort newPort;
            if (IsMHSMode == true)
            {
                SimPort newPort2   = new SimPort((int)PORT_TYPE.START_UNLOAD, this.Line);
                newPort2.ToNode = Command.EndStation;
                InternalFunction(simTime, newPort2);
                return;
            }
            if (this.Command != null)
            {                
                newPort = new SimPort((int)PORT_TYPE.START_UNLOAD, Command.Part, Line);
                newPort.ToNode = Command.EndNode;
            }
            else
            {
                newPort = new SimPort((int)PORT_TYPE.START_UNLOAD, EnteredObjects.First(), Line);
                // Without a command, the target is the out-link key whose value is port.ToNode.
                newPort.ToNode = Line.OutLinkNodeConnections.Where(x => x.Value == port.ToNode).First().Key;
            }

            InternalFunction(simTime, newPort);
        }

        /// <summary>
        /// Vehicle가 Idle 위치로 옮겨갔을 때 처리
        /// </summary>
        protected virtual void ArriveToIdle(Time simTime, SimPort port)
        {
            VCS.SetIdleDestinationAndRoute(simTime, this);

            SimPort newPort = new SimPort((int)PORT_TYPE.MOVE, this);
            InternalFunction(simTime, newPort);
        }

        /// <summary>
        ///  심플 무브 모드 여부
        /// </summary>
        [Browsable(false)]
        [Storable(true)]
        public bool IsSimpleMoveMode
        {
            get
            {
                return _isSimpleMoveMode;
            }
            set
            {
                _isSimpleMoveMode = value;
            }
        }

        /// <summary>
        ///  직선 속도
        /// </summary>
        [Browsable(true)]
        [Storable(true)]
        public double StraightSpeed
        {
            get;
            set;
        }

        /// <summary>
        ///  곡선 속도
        /// </summary>
        [Browsable(true)]
        [Storable(true)]
        public double CurveSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// Vehicle Interval Length
        /// </summary>
        [Browsable(true)]
        [Storable(false)]
        public double IntervalLength
        {
            get
            {
                return _intervalLength;
            }
        }

        /// <summary>
        ///  Vehicle 크기
        /// </summary>
        [Browsable(true)]
        [Storable(true)]
        public double VehicleSize
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
                // IntervalLength is always _size + _minimumDistance. Example: size 3, minimum 2
                // gives 5. Both setters keep it current.
                _intervalLength = _size + _minimumDistance;
            }
        }

        /// <summary>
        ///  Vehicle 최소 간격 Distance
        /// </summary>
        [Browsable(true)]
        [Storable(true)]
        public double MinimumDistance
        {
            get
            {
                return _minimumDistance;
            }
            set
            {
                _minimumDistance = value;
                _intervalLength = _size + _minimumDistance;
            }
        }

        /// <summary>
        ///  ZCU STOP 스케줄 리스트에 있는 Vehicle STOP 스케줄하고 OHT 스케줄 거리가 가까울 경우 메이킹해줌.
        /// </summary>
        /// <param name="curTime"></param>
        /// <param name="zcu"></param>
        /// <param name="vhl"></param>
        /// <param name="frontOHTEndTime"></param>
        public void MakeStopScheduleForZCUStopVehicles(Time curTime, ZCU zcu, Vehicle vhl, Time frontOHTEndTime)
        {
            try
            {
                /// Reservation STOP 포인트에 차량이 있는 경우
                foreach (Vehicle vhlStopped in zcu.StopVehicles.ToArray())
                {
                    // Only vehicles waiting at the same reset point as this vehicle's reservation
                    // or current ZCU are affected, and the vehicle never calls itself back.
                    if (vhl.ReservationZcuResetPointName != vhlStopped.ReservationZcuResetPointName && vhl.CurZcuResetPointName != vhlStopped.ReservationZcuResetPointName)
                        continue;

                    if (vhl.Name == vhlStopped.Name)
                        continue;

                    GuidedLine zcuStopVhlLine = vhlStopped.Line;
                    // Entry 0 is the front object on the stopped vehicle's line.
                    List<PosData> zcuStopVhlPosDatas = zcuStopVhlLine.LstPosData[0];
                    // The stopped vehicle's plan ends before the vehicle ahead finishes, so it is
                    // called back to replan. An empty line is asked to call back its objects
                    // instead.
                    if (zcuStopVhlPosDatas.Last()._endTime < frontOHTEndTime) /// 만약 차량이 리저베이션 STOP 포인트들을 지나치면 STOP 스케줄 생성
                    {
                        if (zcuStopVhlLine.Vehicles.Count > 0)
                        {
                            SimPort posP = new SimPort((int)PORT_TYPE.CALL_BACK, (SimObj)vhlStopped);
                            posP.Time = zcuStopVhlPosDatas.Last()._endTime;
                            vhlStopped.ExternalFunction(curTime, posP);
                        }
                        else
                        {
                            zcuStopVhlLine.CallBackObject(curTime);
                        }
                    }
                }

                /// Reservation STOP 포인트에 차량이 없는 경우
                foreach (List<ZCUReservation> zcuReservationList in zcu.Reservations.Values)
                {
                    foreach (ZCUReservation zcuReservation in zcuReservationList.ToArray())
                    {
                        Vehicle zcuReservationVhl = zcuReservation.Vehicle; /// 만약 차량이 리저베이션 STOP 포인트들을 지나치면 STOP 스케줄 생성

                        if (vhl.ReservationZcuResetPointName != zcuReservationVhl.ReservationZcuResetPointName)
                            continue;

                        if (vhl.Name == zcuReservationVhl.Name)
                            continue;

                        /// FrontOHT의 endTime보다 앞선 시간을 가진 다음 라인 차량들의 
                        SimPort posP = new SimPort((int)PORT_TYPE.CALL_BACK, (SimObj)zcuReservationVhl);
                        List<PosData> posDatas = zcuReservationVhl.Line.LstPosData[0];
                        // The callback time is the front vehicle's end time when the reserving
                        // vehicle has no pieces yet, or its own end time when that is earlier.
                        // Otherwise Time is left as the port sets it.
                        if (posDatas.Count() == 0)
                        {
                            posP.Time = frontOHTEndTime;
                        }
                        else if (posDatas.Last()._endTime < frontOHTEndTime)
                        {
                            posP.Time = posDatas.Last()._endTime;
                        }

                        zcuReservationVhl.ExternalFunction(curTime, posP);
                
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("zcuName : " + zcu.Name + ", vehicleName :" + vhl.Name + ", curTime : " + curTime.ToString());
                ErrorLogger.SaveLog(e);
            }
        }
       

        /// <summary>
        /// Next Line의 처음까지 도달하는 거리
        /// </summary>
        public double GetRemainDistance()
        {
            // The index in Vehicles is used to read the line's LstPosData and LstStartPos, so both
            // lists must be in the same order.
            int objIndex = Line.Vehicles.IndexOf(this);
            double curPosInLine = 0;

            if (Line.LstPosData[objIndex].Count > 0)
            {
                curPosInLine = Line.LstPosData[objIndex].Last()._endPos;
            }
            else
            {
                curPosInLine = Line.LstStartPos[objIndex];
            }

            double remainDist = 0;
            for (int i = 0; i < Route.Count - 1; i++)
            {
                TransportLine tl = Route[i];
                remainDist += tl.Length;
            }

            remainDist = remainDist - curPosInLine + Route.Last().GetStationLength(Destination);
            return remainDist;
        }

        /// <summary>
        ///  삭제
        /// </summary>
        public override void Clear()
        {
            if(Line != null)
            {
                Line.RemoveVehicle(this);
            }

            if (ParentNode != null)
            {
                ParentNode.RemoveChildNode(this);
            }

            base.Clear();
        }

        public void SearchStopDistance(Time simTime, ref List<GuidedLine> listStoppingLines, ref GuidedLine stopLine, ref double stopAvailableDistance)
        {
            // Line length가 stopAvailableDistance 보다 작으면 다음 라인으로 넘겨줌 
            while (stopLine != null && stopAvailableDistance > stopLine.Length)
            {
                stopAvailableDistance = stopAvailableDistance - stopLine.Length;
                listStoppingLines.Add(stopLine);

                int sequence = Route.IndexOf(stopLine);
                if (sequence != -1 && sequence < Route.Count - 1)
                {
                    stopLine = Route[sequence + 1] as GuidedLine;
                }
                else
                {
                    /// 해당 라인에 연결된 바로 다음 라인 중에서 현재 라인과 같은 방향으로 연결된 라인을 찾아서 다음라인으로 연결             
                    GuidedLine tGl = null;
                    double minAng = double.MaxValue;
                    foreach(GuidedLine gl in stopLine.EndPoint.OutNodes)
                    {
                        double ang = PVector3.Distance(stopLine.Direction, gl.Direction);
                        if (ang < minAng)
                        {
                            tGl = gl;
                            minAng = ang;
                        }
                    }
                    stopLine = tGl;
                }
            }
        }

        public void GetStopAvailableDistance(Time simTime, ref List<GuidedLine> listStoppingLines, ref GuidedLine stopLine, ref double stopAvailableDistance)
        {
            try
            {
                if (!Line.LstObjectIndex.ContainsKey(this.ID))
                    return;

                int lineObjIdx = Line.LstObjectIndex[this.ID];
                List<PosData> posDatas = Line.LstPosData[lineObjIdx];
                double curOhtPos = 0;

                if (posDatas.Count == 0)
                {
                    stopLine = Line;
                    // With no pieces, the vehicle is taken to run at its start speed with no
                    // acceleration since its start time.
                    double stoppedOhtVel = Physics.GetVelocity_v0_a_t(Line.LstStartSpeed[lineObjIdx], 0, (simTime - Line.LstStartTime[lineObjIdx]).TotalSeconds);
                    curOhtPos = Line.LstStartPos[lineObjIdx] + Physics.GetLength_v0_a_t(Line.LstStartSpeed[lineObjIdx], 0, (simTime - Line.LstStartTime[lineObjIdx]).TotalSeconds);
                    stopAvailableDistance = curOhtPos;
                    // The braking distance from the current speed down to 0 is added only when
                    // Deceleration is positive. Otherwise the braking point is the current
                    // position.
                    if (Deceleration > 0)
                    {
                        stopAvailableDistance += Physics.GetLength_v_v0_a(0, stoppedOhtVel, Deceleration);
                    }
                }
                else
                {

                    double curOhtVel = 0;

                    if (posDatas.Last()._endTime < simTime)
                    {
                        stopAvailableDistance = posDatas.Last()._endPos;
                        stopLine = Line;
                        stopLine = Line;
                        curOhtVel = posDatas.Last()._endSpeed;
                        curOhtPos = posDatas.Last()._endPos;
                    }
                    else
                    {
                        foreach (PosData pd in posDatas)
                        {
                            if (pd._startTime <= simTime && pd._endTime >= simTime)
                            {
                                stopLine = Line;
                                PosData curPd = pd;
                                curOhtVel = Physics.GetVelocity_v0_a_t(curPd._startSpeed, curPd._celerate, (simTime - curPd._startTime).TotalSeconds);
                                curOhtPos = curPd._startPos + Physics.GetLength_v0_a_t(curPd._startSpeed, curPd._celerate, (simTime - curPd._startTime).TotalSeconds);
                            }
                        }
                    }

                    stopAvailableDistance = curOhtPos;

                    if (Deceleration > 0)
                    {
                        stopAvailableDistance = stopAvailableDistance + Physics.GetLength_v_v0_a(0, curOhtVel, Deceleration);
                    }
                }

                /// for문을 통해 curLine에 OHT 1대에 대한 추정 위치로 비교함.
                SearchStopDistance(simTime, ref listStoppingLines, ref stopLine, ref stopAvailableDistance);
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        public void GetDispatchDistance(Time simTime, double dispatchDistance, ref List<GuidedLine> listStoppingLines, ref GuidedLine stopLine, ref double stopAvailableDistance)
        {
            try
            {
                if (!Line.LstObjectIndex.ContainsKey(this.ID))
                    return;

                int lineObjIdx = Line.LstObjectIndex[this.ID];
                List<PosData> posDatas = Line.LstPosData[lineObjIdx];
                double curOhtPos = 0;

                /// OHT의 Posdata가 없는 것은 차량이 출발 상태
                if (posDatas.Count == 0)
                {
                    stopLine = Line;

                    curOhtPos = Line.LstStartPos[lineObjIdx] + Physics.GetLength_v0_a_t(Line.LstStartSpeed[lineObjIdx], 0, (simTime - Line.LstStartTime[lineObjIdx]).TotalSeconds);
                }
                else if (posDatas.Last()._endTime < simTime)
                {
                    /// PosData가 있으면 상태
                    stopLine = Line;
                    curOhtPos = posDatas.Last()._endPos;
                }
                else
                {
                    foreach (PosData pd in posDatas)
                    {
                        if (pd._startTime <= simTime && pd._endTime >= simTime)
                        {
                            stopLine = Line;
                            PosData curPd = pd;
                            // A piece whose end is before its start runs backwards, so the
                            // distance travelled is subtracted.
                            if(curPd._startPos <= curPd._endPos)
                            {
                                curOhtPos = curPd._startPos + Physics.GetLength_v0_a_t(curPd._startSpeed, curPd._celerate, (simTime - curPd._startTime).TotalSeconds);
                            }
                            else
                            {
                                curOhtPos = curPd._startPos - Physics.GetLength_v0_a_t(curPd._startSpeed, curPd._celerate, (simTime - curPd._startTime).TotalSeconds);
                            }
                        }
                    }
                }

                stopAvailableDistance = curOhtPos + dispatchDistance;

                // With no dispatch distance and no current line found, the last line already
                // collected is used and the search is skipped.
                if (listStoppingLines.Count > 0 && dispatchDistance == 0 && stopLine == null)
                {
                    /// 차량이 없고 다음 라인이 있을 때는 최근 라인을 기무로 라인을 넣어줘서 체크해줌
                    stopLine = listStoppingLines.Last();
                    return;
                }

                /// for문을 통해 curLine에 OHT 1대에 대한 추정 위치로 비교함.
                SearchStopDistance(simTime, ref listStoppingLines, ref stopLine, ref stopAvailableDistance);
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        ///  시뮬레이션 시간에 따른 라인 내 Vehicle의 위치 값 획득
        /// </summary>
        /// <param name="simTime"></param>
        /// <returns></returns>
        public double GetDistanceAtTime(Time simTime)
        {
            // 계획된 이동이 없을 경우
            double curDist = 0;
            if (PosDatas.Count == 0)
            {
                curDist = StartPos;
                return curDist;
            }
            else
            {
                for (int i = 0; i < PosDatas.Count; i++)
                {
                    PosData pd = PosDatas[i];

                    // 이동 계획된 첫번째 타임 시간안에서 찾은경우 dist 보정
                    if (pd._startTime <= simTime && pd._endTime > simTime)
                    {
                        PosData curPd = pd;
                        if (curPd._endPos >= curPd._startPos)
                        {
                            curDist = curPd._startPos + Physics.GetLength_v0_a_t(curPd._startSpeed, curPd._celerate, (simTime - curPd._startTime).TotalSeconds);
                        }

                        if (curPd._endPos < curPd._startPos)
                        {
                            curDist = curPd._startPos - Physics.GetLength_v0_a_t(curPd._startSpeed, curPd._celerate, (simTime - curPd._startTime).TotalSeconds);
                        }
                        break;
                    }
                    /// 시간범위 체크를 안하고 startTime >= SimTime end값을 리턴해주면 PosDatas0이 마지막 PosData가 됨
                    /// 위에 Find와 함근 같이 쓰이는 로직
                    if (simTime >= pd._startTime)
                    {
                        curDist = pd._endPos;
                    }
                }
            }

            return curDist;
        }

        public Time GetTimeAtDistance(double distance)
        {
            // 계획된 이동이 없을 경우
            Time val = (Time)0;
            if (PosDatas.Count == 0)
            {
                val = StartTime;
            }
            else
            {
                for (int i = 0; i < PosDatas.Count; i++)
                {
                    PosData pd = PosDatas[i];
                    if (pd._startPos <= distance  && pd._endPos > distance)
                    {
                        PosData curPd = pd;
                        // 시간 = 거리 / 스피드
                        val = curPd._startTime + Physics.GetTime_v_s(curPd._startSpeed, distance - curPd._startPos);
                        break;
                    }
                    /// 시간범위 체크를 안하고 startTime >= SimTime end값을 리턴해주면 PosDatas0이 마지막 PosData가 됨
                    /// 위에 Find와 함근 같이 쓰이는 로직
                    if (distance >= pd._startPos)
                    {
                        val = pd._endTime;
                    }
                }
            }

            return val;

        }

        /// <summary>
        /// 시뮬레이션 시간에 따른 차량 위치의 속도 반환
        /// </summary>
        /// <param name="simTime"></param>
        /// <returns></returns>
        public double GetVelocityAtTime(Time simTime)
        {
            // 이동 계획 없을 경우, startSpeed 변수에 저장한 속도를 반환
            double curSpeed = 0;
            if (PosDatas.Count == 0)
            {
                curSpeed = StartSpeed;
                return curSpeed;
            }
            else if (PosDatas.Last()._endTime < simTime)
            {
                curSpeed = PosDatas.Last()._endSpeed;
            }
            else
            {
                foreach (PosData pd in PosDatas)
                {
                    if (pd._startTime <= simTime && pd._endTime >= simTime)
                    {
                        PosData curPd = pd;
                        curSpeed = Physics.GetVelocity_v0_a_t(curPd._startSpeed, curPd._celerate, (simTime - curPd._startTime).TotalSeconds);
                    }
                }
            }

            return curSpeed;
        }

        /// <summary>
        /// Vehicle의 상세 정보보기용 객체 초기화
        /// </summary>
        public void InitVehicleInfo()
        {
            _vehicleInfo = new Vehicle.VehicleInfo();
            UpdateVehicleInfo();
        }

        /// <summary>
        /// Vehicle의 상세 정보보기용 객체 갱신
        /// </summary>
        public void UpdateVehicleInfo()
        {
            _vehicleInfo.ID = ID;
            _vehicleInfo.Name = Name;
            _vehicleInfo.Position = _position;
            _vehicleInfo.Direction = Direction;
            _vehicleInfo.Size = Size;
            _vehicleInfo.AngleInRadians = AngleInRadians;
            _vehicleInfo.RotateAxis = RotateAxis;
            _vehicleInfo.CommandName = CommandName;
            _vehicleInfo.CommandPartName = CommandPartName;
            _vehicleInfo.CommandState = CommandState;
            _vehicleInfo.Line = Line == null ? string.Empty : Line.Name;
            _vehicleInfo.Destination = Destination == null ? string.Empty : Destination.Name;
            _vehicleInfo.Speed = Speed;
            _vehicleInfo.DispatchingDistance = DispatchingDistance;
            _vehicleInfo.LoadTime = LoadTime;
            _vehicleInfo.UnloadTime = UnloadTime;
            _vehicleInfo.State = State;
            _vehicleInfo.InLinkCount = InLinkCount;
            _vehicleInfo.OutLinkCount = OutLinkCount;
            _vehicleInfo.Capa = Capa;
            _vehicleInfo.Floor = Floor == null ? string.Empty : Floor.Name;
            _vehicleInfo.Deceleration = Deceleration;
            _vehicleInfo.StartPos = StartPos;
            _vehicleInfo.StartSpeed = StartSpeed;
            _vehicleInfo.Bay = Bay == null ? string.Empty : Bay;
            _vehicleInfo.Height = Height;
        }

        public override void PreprocessForSerialization()
        {
            base.PreprocessForSerialization();

            /// _route 리스트 와 Item 들의 ID를 등록
            if (_route != null)
            {
                // References are reduced to IDs and the fields are cleared. Until deserialization
                // the vehicle has no route, destination or command.
                _route4Serial = new List<uint>(_route.Count);
                foreach (TransportLine line in _route)
                {
                    _route4Serial.Add(line.ID);
                }

                _route = null;
            }

            if (_zcuRoute != null)
            {
                _zcuRoute4Serial = new List<uint>(_zcuRoute.Count);
                foreach (GuidedLine line in _zcuRoute)
                {
                    _zcuRoute4Serial.Add(line.ID);
                }
                _zcuRoute = null;
            }

            if (_candidateRoute != null)
            {
                _candidateRoute4Serial = new List<uint>(_candidateRoute.Count);
                foreach (TransportLine line in _candidateRoute)
                {
                    _candidateRoute4Serial.Add(line.ID);
                }

                _candidateRoute = null;
            }

            if (_destination != null)
            {
                _destination4Serial = _destination.ID;
                _destination = null;
            }

            if(_command != null)
            {
                _command4Serial = _command.Id;
                _command = null;
            }
        }

        public override void PreprocessForDeserialization()
        {
            base.PreprocessForDeserialization();

            if (_route4Serial != null)
            {
                _route = new List<TransportLine>();
                foreach (uint id in _route4Serial)
                {
                    _route.Add((TransportLine)ModelManager.Instance.SimNodes[id]);
                }
                _route4Serial = null;
            }


            if (_zcuRoute4Serial != null)
            {
                _zcuRoute = new List<GuidedLine>();
                foreach (uint id in _zcuRoute4Serial)
                {
                    _zcuRoute.Add((GuidedLine)ModelManager.Instance.SimNodes[id]);
                }
                _zcuRoute4Serial = null;
            }

            if (_candidateRoute4Serial != null)
            {
                _candidateRoute = new List<TransportLine>(_candidateRoute4Serial.Count);

                foreach (uint id in _candidateRoute4Serial)
                {
                    _candidateRoute.Add((TransportLine)ModelManager.Instance.SimNodes[id]);
                }

                _candidateRoute4Serial = null;
            }

            // The destination is restored only if its ID is still a known node.
            if (ModelManager.Instance.SimNodes.ContainsKey(_destination4Serial))
            {
                _destination = (Station)ModelManager.Instance.SimNodes[_destination4Serial];
            }

            // Find returns null when no command has the stored ID.
            _command = FactoryManager.Instance.MCS.Commands.Find(x => x.Id == _command4Serial);
        }

        /// <summary>
        ///  Vehicle상세 정보 Class
        /// </summary>
        [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
        public class VehicleInfo
        {
            /// <summary>
            /// ID
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("ID")]
            public uint ID { get; set; }

            /// <summary>
            /// Name
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("이름")]
            public string Name { get; set; }

            /// <summary>
            /// TXNode Position
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Position")]
            public PVector3 Position { get; set; }

            /// <summary>
            /// Direction
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Direction")]
            public PVector3 Direction { get; set; }

            /// <summary>
            /// Size
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Size")]
            public PVector3 Size { get; set; }

            /// <summary>
            /// Angle In Radians
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Angle In Radians")]
            public double AngleInRadians { get; set; }

            /// <summary>
            /// Rotate Axis
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("RotateAxis")]
            public PVector3 RotateAxis { get; set; }

            /// <summary>
            ///  진행중인 Command 이름
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Command Name")]
            public string CommandName { get; set; }
            /// <summary>
            ///  진행중인 Command 부품 이름
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Command Part Name")]
            public string CommandPartName { get; set; }
            /// <summary>
            ///  진행중인 Command 상태
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Command State")]
            public string CommandState { get; set; }
            /// <summary>
            ///  차량이 진입한 라인의 이름
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Line")]
            public string Line { get; set; }
            /// <summary>
            ///  차량의 목적지 이름
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Destination")]
            public string Destination { get; set; }

            /// <summary>
            ///  Vehicle 속도
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Speed")]
            public double Speed { get; set; }

            /// <summary>
            /// 포트로 대기 상태에서 진입 시 Vehicle이 결정되도록 하는 거리
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Dispatching Distance")]
            public double DispatchingDistance { get; set; }

            /// <summary>
            ///  Loading 완료까지 걸리는 시간(sec)
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Load Time")]
            public double LoadTime { get; set; }

            /// <summary>
            ///  Unloading 완료까지 걸리는 시간(sec)
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Unload Time")]
            public double UnloadTime { get; set; }

            /// <summary>
            ///  차량의 현재 상태
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("State")]
            public VEHICLE_STATE State { get; set; }

            /// <summary>
            ///  CoupledModel의 InLink 갯수
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("In Link Count")]
            public int InLinkCount { get; set; }
            /// <summary>
            ///  CoupledModel의 OutLink 갯수
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Out Link Count")]
            public int OutLinkCount { get; set; }

            /// <summary>
            ///  최대 수용수
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Capa")]
            public int Capa { get; set; }

            /// <summary>
            ///  층수
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Floor")]
            public string Floor { get; set; }

            /// <summary>
            /// Deceleration
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Deceleration")]
            public double Deceleration { get; set; }

            /// <summary>
            ///  Vehicle 시작 위치
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Start Pos")]
            public double StartPos { get; set; }

            /// <summary>
            ///  Vehicle 시작 속도
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Start Speed")]
            public double StartSpeed { get; set; }

            /// <summary>
            ///  차량 LayOut 이름
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Bay")]
            public string Bay { get; set; }

            /// <summary>
            /// 차량 Height
            /// </summary>
            [Browsable(true)]
            [Storable(false)]
            [Category("Vehicle 정보")]
            [DisplayName("Height")]
            public double Height { get; set; }
        }
    }
}
