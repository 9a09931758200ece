/*
 * Simulates one rail shuttle in a discrete-event model. It travels along a Route of
 * ShuttleRailLines, stops at stations, loads a part at a command's start node and unloads it at
 * the end node. Movement is planned as PosData segments (straight moves and in-place rotations)
 * and driven by events the shuttle schedules for itself; InternalFunction handles those events,
 * while line hand-offs and start grants arrive through ExternalFunction, and both lead into
 * MoveProcess. _lstRouteStation holds the stations still to visit, and time spent retrieving,
 * delivering, resting and parking is logged as intervals for the ratio and utilization queries.
 */
using Simulation.Engine;
using static Jalvatia.Model.Base.SimResultDBManager;
using System.Runtime.CompilerServices;
using Logger;
using Jalvatia.Geometry;
using CSScriptLib;
using Microsoft.CSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Jalvatia.Database;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Shuttle Model
    /// </summary>
    public partial class Shuttle : Vehicle
    {
        #region 변수 
        /// <summary>
        /// Compared with _curStation in CheckDuple to tell whether an idle shuttle already sits at
        /// its assigned station.
        /// </summary>
        private Station _bornStation = null;                   // 할당된 작업장   
        /// <summary>
        /// Updated by MoveProcess from GetCurStation, so it can be null while the shuttle's
        /// distance lies between stopping points.
        /// </summary>
        private Station _curStation = null;                    // 이 Shuttle이 정차하는 현재 Station
        /// <summary>
        /// Stations still to visit; after MoveProcess re-inserts the current station, index 0 is
        /// where the shuttle is and index 1 is the next target.
        /// </summary>
        private List<Station> _lstRouteStation = null;         // 주행 경로
        public static int LoadLevel = 6;
        /// <summary>
        /// Set by CalAngle to the heading used for drawing, interpolated while a rotation segment
        /// is in progress.
        /// </summary>
        private double _aniAngle = 0;                           // 그림을 Rendering하는 triangle의 angle    
        /// <summary>
        /// A value of -1 means no event has been processed yet, which NeedUpdate treats as a first
        /// start.
        /// </summary>
        private Time _lastProcessTime = -1;                    // 마지막 시간
        /// <summary>
        /// Holds the time of the most recent event scheduled through AddShuttleEvt; NeedUpdate
        /// ignores calls made before this time.
        /// </summary>
        private Time _scheduledTime = -1;                      // 마지막 예정노드이벤트 스케줄된 시간
        /// <summary>
        /// Filled only through AddWaitShuttle, which skips shuttles already in the list.
        /// </summary>
        private List<Shuttle> _lstWaitShuttle;                 // shuttle이 대기장소에 도착했을 때까지 대기하고 있는 Shuttle lst
        private bool _isReadyToNextLine = false;               // next 이동 node가준비됨.(ready is sended, wait in current position)
        private bool _isRotating = false;                      // 회전 중인지 아닌지
        /// <summary>
        /// Set true by MoveProcess when the next target lies on another line, and cleared when the
        /// line grants the start through ExternalFunction.
        /// </summary>
        private bool _isTransfering = false;                   // 이동을 위해서 "_isReadyToNextLine" ready상태였는데 매니저한테 승인받았는지 확인
        private bool _isReserveStealCommand = false;           // StealShuttleCommand를 진행 중인지 아닌지
        private bool _isRest = false;                          // 쉬고 있는지 안쉬고 있는지
        /// <summary>
        /// Lets MoveProcess run arrival handling even when the station has not changed, provided
        /// only the destination is left on the route.
        /// </summary>
        private bool _bChangeRoute = false;                    // 다른 Route 선택하기
        private bool _isRequestAvoid = false;                  // 회피 요청

        DateTime _movingStartDateTime = new DateTime(9999, 12, 31, 0, 0, 0);
        private Station _reservedStation = null;                // Reserved Station
        private ReelSplitter _reelSplitter = null;              // ReelSplitter
        /// <summary>
        /// Each tuple is (start, end, type); RecordStart adds an open interval with start equal to
        /// end, and RecordEnd later sets the end.
        /// </summary>
        private List<Tuple<Time, Time, UTIL_LOG_TYPE>> _lstUtil = null;            // (start, end time)
        /// <summary>
        /// Type passed to the latest RecordStart; RecordEnd compares it with the type of the last
        /// interval.
        /// </summary>
        private UTIL_LOG_TYPE _curShuttleLog = 0;
        /// <summary>
        /// 부모 노드
        /// </summary>
        public ReelSplitter Parent { set { _reelSplitter = value; } get { return _reelSplitter; } }
        /// <summary>
        /// Completed-interval counts per log type, incremented in RecordEnd and reset in
        /// InitializeNode.
        /// </summary>
        public int RetrieveNum = 0;
        public int DeliveryNum = 0;
        public int RestNum = 0;
        public int GoToParkNum = 0;

        /// <summary>
        /// Accumulated seconds of closed intervals per log type; the ratio methods add the
        /// still-open interval on top.
        /// </summary>
        public double RetrieveAccumTime = 0;
        public double DeliveryAccumTime = 0;
        public double RestAccumTime = 0;
        public double GoToParkAccumTime = 0;

        /// <summary>
        /// Degrees per time unit; AddPosData_Angle divides the turning angle by this value to get
        /// the rotation time.
        /// </summary>
        protected double _rotationSpeed = 10d; // 로테이션 속도
        #endregion

        #region 속성
        /// <summary>
        /// 할당된 BornStation
        /// </summary>
        public Station BornStation { get { return _bornStation; } }
        /// <summary>
        /// Settable from outside, and also overwritten by MoveProcess whenever the shuttle reaches
        /// another station.
        /// </summary>
        public Station CurStation { get { return _curStation; } set { _curStation = value; } }
        /// <summary>
        /// Shuttle Reserved Station
        /// </summary>
        public Station ReservedStation { get { return _reservedStation; } set { _reservedStation = value; } }
        /// <summary>
        /// Shuttle 움직이는 순서에 따른 station lst
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        [CategoryAttribute("Simulation Node Info +")]
        public List<Station> LstRouteStation { get { return _lstRouteStation; } set { _lstRouteStation = value; } }
        /// <summary>
        /// Shuttle 현재 angle - 정면 방향이 y축으로 했을 때 회전된 각도
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        [CategoryAttribute("Simulation Node Info +")]
        public double Angle { get { return _angle; } }
        /// <summary>
        /// 그림을 Rendering하는 triangle의 angle
        /// </summary>
        public double AniAngle { get { return _aniAngle; } }
        /// <summary>
        /// next 이동 node가준비됨.(ready is sended, wait in current position)
        /// </summary>
        public bool IsReadyToNextLine { get { return _isReadyToNextLine; } }
        /// <summary>
        /// Flag exposed for other components to set and read.
        /// </summary>
        public bool IsRequestAvoid { get { return _isRequestAvoid; } set { _isRequestAvoid = value; } }
        /// <summary>
        /// 회전 중인지 안 중인지
        /// </summary>
        public bool IsRotating { get { return _isRotating; } }
        /// <summary>
        /// 이동을 위해서 "_isReadyToNextLine" ready상태였는데 매니저한테 승인받았는지 확인 
        /// </summary>
        public bool IsTransfering { get { return _isTransfering; } }
        /// <summary>
        /// shuttle이 일이 없으면 true, 일을 받거나 작업을 하고 있으면 false
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        [CategoryAttribute("Simulation Node Info +")]
        public bool IsRest { get { return _isRest; } }
        /// <summary>
        /// Read-only view of _bChangeRoute; SetChangeRoute is the setter.
        /// </summary>
        public bool BChangeRoute { get { return _bChangeRoute; } }

        /// <summary>
        /// Lets callers see the time of the last self-scheduled event.
        /// </summary>
        public Time ScheduledTime { get { return _scheduledTime; } }
        /// <summary>
        /// StealShuttleCommand를 진행 중인지 아닌지
        /// </summary>
        public bool IsReserveStealCmd { get { return _isReserveStealCommand; } set { _isReserveStealCommand = value; } }
        /// <summary>
        /// Colour value stored for other components; this class never reads it.
        /// </summary>
        public System.Drawing.Color BatColor { set; get; }
        /// <summary>
        /// Raised after each new segment is scheduled and on arrival at the destination, with this
        /// shuttle as the sender and null event data.
        /// </summary>
        public EventHandler EvtUpateRoute { set; get; }
        #endregion

        #region 생성자

        /// <summary>
        /// Reference heading (+Y); _angle is measured from this vector by GetAngle.
        /// </summary>
        private PVector3 _defaultDir = new PVector3(0, 1, 0);
        /// <summary>
        /// Tolerance for GetCurStation: with a line length of 5000, a distance of 4999.95 counts as
        /// the end point.
        /// </summary>
        private double _epsilon = 0.1;// double 거리 비교를 위한 오차값 설정

        /// <summary>
        /// Shuttle의 Constructor
        /// </summary>
        /// <param name="id">Unique한 ID</param>
        /// <param name="cs">속해 있는 하드웨어 consrol system</param>
        /// <param name="name">Shuttle Name</param>
        /// <param name="speed">설비의 속도</param>
        /// <param name="loadTime">설비가 물건을 싣는데 걸리는 시간</param>
        /// <param name="unloadTime">설비가 물건을 내리는 데 걸리는 시간</param>
        /// <param name="distance">출발점에서부터 GetCurStation까지 이동한 거리</param>
        /// <param name="curLine">Shuttle이 주행중인 lane</param>
        /// <param name="width"></param>
        /// <param name="depth"></param>
        /// <param name="height"></param>
        public Shuttle(uint id, SHCS cs, string name, double speed, double acceleration, double deceleration, double rotationSpeed,
            Time loadTime, Time unloadTime, double distance, ShuttleRailLine curLine, double width = 1600, double depth = 1850, double height = 1850) :
            base(id, name, speed, acceleration, deceleration, distance, curLine, width, depth, height)
        {
            // The control system must be set before the SHCS calls made in InitializeNode and in
            // the event handlers.
            CS = cs;
            // The position-segment list must exist before the shuttle is registered on its line
            // and begins to schedule moves.
            _lstPosData = new List<PosData>();
            (Line as ShuttleRailLine).AddShuttle(this);

            LoadTime = loadTime;
            UnloadTime = unloadTime;
            _rotationSpeed = rotationSpeed;
            State = SIM_STATE.IDLE;
            // Distance is assigned again after the base constructor; it is the offset along
            // curLine that GetCurStation maps to a station.
            Distance = distance;

            _lastProcessTime = -1;
            _scheduledTime = -1;

            _isReadyToNextLine = false;
            _isRest = false;
            _isRotating = false;
            _isTransfering = false;
            _isReserveStealCommand = false;
            _isRequestAvoid = false;

            // Registers the shuttle so that UpdateAnimationPos is driven for drawing.
            ModelManager.Instance.AddAniObj(this);

            _lstWaitShuttle = new List<Shuttle>();
            _lstUtil = new List<Tuple<Time, Time, UTIL_LOG_TYPE>>();
            _lstRouteStation = new List<Station>();
            // Capacity of one: the load and unload logic checks whether EnteredEntities is empty
            // or not.
            Capa = 1;
        }
        #endregion
        #region 초기화 
        /// <summary>
        /// Node 초기화
        /// 시뮬레이션 재시작시 초기화 할 변수들을 기입.
        /// </summary>
        /// <param name="evtCal">event calendar</param>
        public override void InitializeNode(EventCalendar evtCal)
        {
            // Base initialization runs first, so the values set below are not overwritten.
            base.InitializeNode(evtCal);

            if (_useMTBF)
                SetMTBF();

            // The starting heading comes from the line direction measured against +Y; for example,
            // a line along +X gives -90 degrees.
            _angle = GetAngle(_defaultDir, Line.Direction);
            Direction = Line.Direction; // Shutle의 초기 Direction 설정 

            // The starting station is put at the head of the route list, which the movement logic
            // expects.
            _curStation = GetCurStation();
            _lstRouteStation.Add(_curStation);

            // ParentID is read through a cast to ShuttleRailPoint, so the starting distance must
            // fall on a rail point of the line.
            if (ModelManager.Instance.SimNodes.ContainsKey((_curStation as ShuttleRailPoint).ParentID))
            {
                // The owning ReelSplitter is found by ID and gets this shuttle registered with it.
                Parent = ModelManager.Instance.SimNodes[(_curStation as ShuttleRailPoint).ParentID] as ReelSplitter;
                Parent.addShuttle(this);
            }

            (CS as SHCS).AlarmIdle(this, SimEngine.Instance.TimeNow);
            // Opens a REST interval; StartRest closes any interval that was still open.
            StartRest(SimEngine.Instance.SimDateTime);

            // Counters are cleared after StartRest, so the interval closed by StartRest is not
            // counted in the new run.
            RetrieveNum = 0;
            DeliveryNum = 0;
            RestNum = 0;
            GoToParkNum = 0;

            RetrieveAccumTime = 0;
            DeliveryAccumTime = 0;
            RestAccumTime = 0;
            GoToParkAccumTime = 0;

            // One-way lines always start forward, while two-way lines start backward until routing
            // sets a direction.
            Line.IsForward = !Line.IsTwoWay; // 양방향인 경우 : Line과 정방향 : false, 양 방향이 아닌 경우 : true
        }
        #endregion
        #region enterProc
        /// <summary>
        /// entity 진입 시 처리 callback method 
        /// </summary>
        /// <param name="simTime">현재 시간</param>
        /// <param name="port">entity in으로 들어오는 port</param>
        protected override void Enter(Time simTime, SimPort port)
        {
            // Lets the base node register the entering part before it is attached to this shuttle.
            base.Enter(simTime, port);

            //CurNode 셋팅 부분
            (port.Object as Part).SetCurNode(this);
            (port.Object as Part).RecordPartIn(this);
            // Places the carried part on top of the shuttle, at the shuttle height above its
            // position.
            port.Object.PosVec3 = new PVector3(PosVec3.X, PosVec3.Y, PosVec3.Z + Size.Z);
            (port.Object as Part).RecordPartIn(this);
        }
        /// <summary>
        /// Handles a request to hand over the carried part: another vehicle takes it at once, while
        /// any other receiver gets a timed unload.
        /// </summary>
        public override void RequestEntity(Time simTime, SimPort port)
        {
            // Shuttle은 linear motion에서의 capacity 동작으로 처리 
            if (port.FromNode is Vehicle)
            {
                // Unloads immediately, because a receiving vehicle has its own timing.
                ProcessUnload(simTime, port.Object as Part, port.FromNode);
            }
            else
            {
                // The shuttle waits in D_WAITTING, and the command is registered as unloading with
                // the control system.
                State = SIM_STATE.D_WAITTING;
                (CS as SHCS).AddUnloadingCommand(simTime, Command);

                // 언로드 완료는 직접 처리하지 않고 EventCalendar에 추가하여 동시 처리 문제를 예방한다
                AddShuttleEvt(simTime + _unloadTime, (int)INT_EVT_TYPE.EVT_UNLOAD, port.Object);
            }
        }
        #endregion 
        #region 외부 함수 
        /// <summary>
        /// 할당된 bornstation를 셋팅한다.
        /// </summary>
        /// <param name="station"></param>
        public void SetBornStation(Station station)
        {
            // Sets the station used by CheckDuple; it is not checked against the current route.
            _bornStation = station;
        }
        /// <summary>
        /// Marks the shuttle idle and not busy without changing its route or its utilization log.
        /// </summary>
        public void SetIdle()
        {
            State = SIM_STATE.IDLE;
            IsBusy = false;
        }
        #endregion 
        #region 
        /// <summary>
        /// 활용율
        /// </summary>
        /// <returns></returns>
        public override double GetUtilization()
        {
            // Counts retrieve, delivery and park time but not rest; for example, 200 s + 300 s +
            // 100 s at TimeNow 1000 gives 0.6.
            return GetRetriveRatio() + GetDeliveryRatio() + GetGoToParkRatio();
        }

        /// <summary>
        /// Adds an open interval with its start and end both set to the current time; RecordEnd
        /// closes it later.
        /// </summary>
        private void RecordStart(UTIL_LOG_TYPE type)
        {
            // Stored so that RecordEnd can detect a log type mismatch.
            _curShuttleLog = type;
            _lstUtil.Add(new Tuple<Time, Time, UTIL_LOG_TYPE>(SimEngine.Instance.TimeNow, SimEngine.Instance.TimeNow, type));
        }
        /// <summary>
        /// Closes the last interval at the current time and adds its duration to the matching
        /// counter and total.
        /// </summary>
        private void RecordEnd()
        {
            // With an empty log there is nothing to close, which happens on the first StartRest.
            if (_lstUtil.Count == 0)
                return;
            // A mismatch is only printed; the interval is still closed with its own stored type.
            if (_curShuttleLog != _lstUtil.Last().Item3)
                System.Console.WriteLine("기록오류 in RecordEnd Func.");
            // Tuples cannot be changed, so the last entry is replaced by a copy with the new end
            // time.
            _lstUtil[_lstUtil.Count - 1] = new Tuple<Time, Time, UTIL_LOG_TYPE>(_lstUtil.Last().Item1, SimEngine.Instance.TimeNow, _lstUtil.Last().Item3);

            if (_lstUtil.Last().Item3 == UTIL_LOG_TYPE.RETRIEVE)
            {
                RetrieveNum++;
                // For example, an interval opened at 100 s and closed at 160 s adds 60 to
                // RetrieveAccumTime.
                RetrieveAccumTime += (_lstUtil[_lstUtil.Count - 1].Item2 - _lstUtil[_lstUtil.Count - 1].Item1).TotalSeconds;
            }
            else if (_lstUtil.Last().Item3 == UTIL_LOG_TYPE.DELIVERY)
            {
                DeliveryNum++;
                DeliveryAccumTime += (_lstUtil[_lstUtil.Count - 1].Item2 - _lstUtil[_lstUtil.Count - 1].Item1).TotalSeconds;
            }
            else if (_lstUtil.Last().Item3 == UTIL_LOG_TYPE.REST)
            {
                RestNum++;
                RestAccumTime += (_lstUtil[_lstUtil.Count - 1].Item2 - _lstUtil[_lstUtil.Count - 1].Item1).TotalSeconds;
            }
            else if (_lstUtil.Last().Item3 == UTIL_LOG_TYPE.GOTOPARK)
            {
                GoToParkNum++;
                GoToParkAccumTime += (_lstUtil[_lstUtil.Count - 1].Item2 - _lstUtil[_lstUtil.Count - 1].Item1).TotalSeconds;
            }
        }

        /// <summary>
        /// Joins the names of the carried entities, each followed by two spaces; with nothing
        /// loaded it returns an empty string.
        /// </summary>
        public string GetPartListStr()
        {
            string strRst = "";
            foreach (var simobj in EnteredEntities)
            {
                strRst += simobj.Name + "  ";
            }
            return strRst;
        }

        /// <summary>
        /// Lists the parts of waiting JOB commands assigned to this shuttle; if anything throws,
        /// the error is printed and the text built so far is returned.
        /// </summary>
        public string GetWaitPartListStr()
        {
            string strRst = "";
            try
            {
                if (this.CS != null)
                {
                    // Scans the control system's waiting commands and keeps those whose vehicle ID
                    // matches this shuttle.
                    foreach (KeyValuePair<uint, VCommand> c in (CS as SHCS).DicWaitingCommand)
                    {
                        if (c.Value.Vhcl.ID == ID && c.Value.CmdType.Equals(COMMAND_TYPE.JOB))
                        {
                            strRst += c.Value.Part.Name + "   ";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return strRst;
        }

        /// <summary>
        /// Share of the elapsed simulation time spent retrieving, including a retrieve interval
        /// still in progress.
        /// </summary>
        public double GetRetriveRatio()
        {
            if (_lstUtil.Count == 0)
                return 0;

            double realTotal = RetrieveAccumTime;
            // An interval whose start equals its end is treated as still open, so its time up to
            // now is added; for example, 50 s stored plus an open retrieve from 80 s at now 100
            // gives (50 + 20) / 100 = 0.7.
            if (_lstUtil.Last().Item3 == UTIL_LOG_TYPE.RETRIEVE && _lstUtil.Last().Item1 == _lstUtil.Last().Item2)
            {
                realTotal += (SimEngine.Instance.TimeNow - _lstUtil.Last().Item1).TotalSeconds;
            }
            return realTotal / SimEngine.Instance.TimeNow;
        }
        /// <summary>
        /// Same method as GetRetriveRatio, applied to DELIVERY intervals.
        /// </summary>
        public double GetDeliveryRatio()
        {
            if (_lstUtil.Count == 0)
                return 0;

            double realTotal = DeliveryAccumTime;
            if (_lstUtil.Last().Item3 == UTIL_LOG_TYPE.DELIVERY && _lstUtil.Last().Item1 == _lstUtil.Last().Item2)
            {
                realTotal += (SimEngine.Instance.TimeNow - _lstUtil.Last().Item1).TotalSeconds;
            }
            return realTotal / SimEngine.Instance.TimeNow;
        }
        /// <summary>
        /// Same method as GetRetriveRatio, applied to REST intervals.
        /// </summary>
        public double GetRestRatio()
        {
            if (_lstUtil.Count == 0)
                return 0;

            double realTotal = RestAccumTime;
            if (_lstUtil.Last().Item3 == UTIL_LOG_TYPE.REST && _lstUtil.Last().Item1 == _lstUtil.Last().Item2)
            {
                realTotal += (SimEngine.Instance.TimeNow - _lstUtil.Last().Item1).TotalSeconds;
            }
            return realTotal / SimEngine.Instance.TimeNow;
        }
        /// <summary>
        /// Same method as GetRetriveRatio, applied to GOTOPARK intervals.
        /// </summary>
        public double GetGoToParkRatio()
        {
            if (_lstUtil.Count == 0)
                return 0;

            double realTotal = GoToParkAccumTime;
            if (_lstUtil.Last().Item3 == UTIL_LOG_TYPE.GOTOPARK && _lstUtil.Last().Item1 == _lstUtil.Last().Item2)
            {
                realTotal += (SimEngine.Instance.TimeNow - _lstUtil.Last().Item1).TotalSeconds;
            }
            return realTotal / SimEngine.Instance.TimeNow;
        }
        #endregion
        #region Repair()
        /// <summary>
        /// After a repair the shuttle resumes its route; MoveProcess returns at once while
        /// IsFailure is set, so movement pauses during a failure.
        /// </summary>
        protected override void CompleteRepair(Time simTime)
        { 
            base.CompleteRepair(simTime);
            MoveProcess(simTime); 
        }
        #endregion
        /// <summary>
        /// Sets the logical heading from a direction vector, measured against +Y.
        /// </summary>
        public void SetAngle(PVector3 direction)
        {
            _angle = GetAngle(_defaultDir, direction);
        }

        /// <summary>
        /// Overrides the drawing heading until the next CalAngle call.
        /// </summary>
        public void SetAniAngle(double angle)
        {
            _aniAngle = angle;
        }

        /// <summary>
        /// updateCommonAttribute
        /// </summary>
        public override void UpdateAnimationPos()
        {
            // Computes the drawing position from the interpolated distance without committing it
            // to Distance.
            base.UpdateAnimationPos();
            // With no route or no station list there is nothing to place, so the base position is
            // kept.
            if (Route.Count == 0 || Line.LineStations == null)
                return;
            Time simTime = SimEngine.Instance.TimeNow;
            // Position at the current instant, taken from the planned segments.
            double curDistance = ModifyPos4Ani(simTime);
            if (Route.Count > 0)
            {
                // A line without intermediate stations is straight, so the position is the start
                // point plus the direction times the distance.
                if (Line.LineStations.Count == 0)
                {
                    PosVec3 = Line.StartPoint.PosVec3 + Line.Direction * curDistance;
                    CalAngle(simTime);
                    return;
                }
                double curLength = 0;
                double prevLength = 0;
                PVector3 prevPv = Line.StartPoint.PosVec3;
                bool bStationOn = false;
                // Stations are read as ordered by increasing Length; the first one at or past the
                // distance ends the polyline piece that contains the shuttle. For example, with
                // stations at 1000 and 3000 and a distance of 2000, the shuttle is placed 1000
                // units from the first station toward the second.
                for (int i = 0; i < Line.LineStations.Count; i++)
                {
                    Station curS = Line.LineStations[i];
                    curLength = curS.Length;
                    if (curLength >= curDistance)
                    {
                        PVector3 nDir = PVector3.Direction(prevPv, curS.PosVec3);
                        PosVec3 = prevPv + nDir * (curDistance - prevLength);
                        CalAngle(simTime);
                        bStationOn = true;
                        break;
                    }
                    else
                    {
                        prevPv = curS.PosVec3;
                        prevLength = curS.Length;
                    }
                }
                // station에 못찾았으면
                if (curLength < curDistance && bStationOn == false)
                {
                    PVector3 nDir = PVector3.Direction(prevPv, Line.EndPoint.PosVec3);
                    PosVec3 = prevPv + nDir * (curDistance - prevLength);
                    CalAngle(simTime);
                }
            }
        }

        /// <summary>
        /// Interpolates the drawing heading while a rotation segment at a line end is in progress;
        /// otherwise it uses _angle.
        /// </summary>
        public void CalAngle(Time now)
        {
            _aniAngle = _angle;
            if (LstPosData.Count > 0)
            {
                // Only segments ending at the line start or end are treated as rotations, because
                // turns happen at rail points.
                if ((IsEqual(LstPosData.Last()._endPos, Line.Length) || IsEqual(LstPosData.Last()._endPos, 0))) // 라인의 시작이나 끝점으로 이동했으면, 회전각도를 start에서 end로 순차적 전환
                {
                    double startAngle = LstPosData.Last()._startAngle;
                    double endAngle = LstPosData.Last()._endAngle;
                    Time startTime = LstPosData.Last()._startTime;
                    Time endTime = LstPosData.Last()._endTime;
                    // For example, a turn from 0 to 90 degrees between t=10 and t=19, sampled at
                    // t=13, gives a ratio of 3/9 and 30 degrees.
                    if (startAngle != endAngle && startTime <= now && now <= endTime)
                    {
                        double deltaAniAngle = endAngle - startAngle; // deta각도를 계산해서, 퍼센테지 계산 
                        double preRatio = (double)((now - startTime) / (endTime - startTime));  // 사전비
                        _aniAngle = startAngle + deltaAniAngle * preRatio;    // 시작 각도에서 회전각도를 더해서, end의 각도가 시작이 되도록 변경 
                    }
                }
            }
        }

        /// <summary>
        /// Signed angle in degrees in the XY plane, with Z ignored; positive is counter-clockwise
        /// from vStart to vEnd. For example, from (0,1) to (1,0) y is -1 and x is 0, so the result
        /// is -90.
        /// </summary>
        public double GetAngle(PVector3 vStart, PVector3 vEnd)
        {
            // cross product를 이용한 signed angle 구하기
            double y = vStart.X * vEnd.Y - vEnd.X * vStart.Y;
            double x = vStart.X * vEnd.X + vStart.Y * vEnd.Y;
            return Math.Atan2(y, x) * 180 / Math.PI;
        }
        #region ObjProc
        /// <summary>
        /// 옵젝트 상태 처리 
        /// </summary>
        /// <param name="simTime">현재 시뮬레이션 시간</param>
        /// <param name="port">memo</param>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            // Handles events the shuttle scheduled for itself; any exception is logged and the
            // event is dropped.
            try
            {
                base.InternalFunction(simTime, port);
                switch (port.PortType)
                {
                    // A planned move segment has finished, so the next step is worked out.
                    case (int)MOVE_SPEC.MOVE:
                        MoveProcess(simTime);
                        break;
                    // Rotation is complete, so the heading is set to the travel direction on the
                    // line before moving on; the control system then gets a chance to dispatch
                    // commands.
                    case (int)INT_EVT_TYPE.EVT_STRIGHTENED:
                        SetRotating(false);
                        PVector3 ndir = Line.IsForward ? Line.Direction : -Line.Direction;
                        Direction = ndir; // API로 얻어오는 Angle에 영향을 끼치는 Direction
                        MoveProcess(simTime);
                        (CS as SHCS).DispatchCommands(simTime);
                        break;
                    // Loading is complete: the command becomes a transfer, the load node is told
                    // the part was picked up, and the log switches from RETRIEVE to DELIVERY.
                    case (int)INT_EVT_TYPE.EVT_COMPLETE_LOAD:
                        _lastProcessTime = simTime;
                        SHCS cs = CS as SHCS;

                        cs.AddTransferringCommand(simTime, Command);
                        SimPort myport = new SimPort((int)INT_EVT_TYPE.EVT_PICKED_UP, Command.Part, this);   
                        (Command as ShuttleCommand).LoadNode.ExternalFunction(simTime, myport);

                        cs.AlarmCompleteLoad(simTime, this);
                        State = SIM_STATE.D_PROCESSING;

                        RecordEnd();
                        RecordStart(UTIL_LOG_TYPE.DELIVERY);
                        break;
                    case (int)INT_EVT_TYPE.EVT_UNLOAD:
                        // Unload timer scheduled by RequestEntity has expired.
                        ProcessUnload(simTime, port.Object as Part);
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }
        #endregion 
        #region Ext
        /// <summary>
        /// 외부 입력에 대한 처리 
        /// </summary>
        /// <param name="simTime">현재 시뮬레이션 시간</param>
        /// <param name="port">memo</param>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            // Handles events from rail lines: arrival on a line, hand-over to the next line, and
            // permission to start.
            try
            {
                base.ExternalFunction(simTime, port);
                switch (port.PortType)
                {
                    case (int)RT_EVT_TYPE.EVT_ARRIVE:
                        // The shuttle is already on the first line of its route, so it can move;
                        // otherwise it is passed on to that line.
                        if (Line.ID == Route[0].ID)
                        {
                            // On a two-way first line the entry direction depends on which end
                            // joins the following route line.
                            if (Route[0].IsTwoWay)
                            {
                                ShuttleRailLine myNextLine = Route[0] as ShuttleRailLine;
                                if (Route.Count >= 2)
                                {
                                    ShuttleRailLine myNext2Line = Route[1] as ShuttleRailLine;

                                    // For example, Route [A, B] with B attached at A.StartPoint
                                    // means A must be travelled backward.
                                    if ((myNextLine.StartPoint.InLines.Count > 0 && myNextLine.StartPoint.InLines.Contains(myNext2Line)) ||
                                        (myNextLine.StartPoint.OutLines.Count > 0 && myNextLine.StartPoint.OutLines.Contains(myNext2Line)))
                                        myNextLine.IsForward = false; //  Two-way의 경우 ShuttleRailLine의 StartPoint에 다음 Route Line이 연결되어 있음 -> 역방향 진입
                                    else
                                        myNextLine.IsForward = true;
                                }
                            }
                            MoveProcess(simTime);
                        }
                        else
                        {
                            // The shuttle leaves its current line before the next route line
                            // receives EVT_LEAVED and takes it in.
                            Line.EnteredEntities.Remove(this); // 다음 노드로 넘길 때 from 노드 : Line 엔터티값 remove (남아있는 시간 처리)
                            SimPort myport = new SimPort((int)RT_EVT_TYPE.EVT_LEAVED, this, Line);
                            Route[0].ExternalFunction(simTime, myport); // 다음 Route Line으로 ExternalFunction 호출하여 entiy in 처리 수행
                        }
                        break;
                    case (int)Jalvatia.Model.Common.NodeProcessPort.CheckTransportChange: // 다음 라인에 들어옴 (GuidedLine.Enter) : 앞 라인의 이동 (LstPosData) 을 지우고 그 라인에서 출발
                        // Segments planned on the previous line are dropped, so distances are
                        // measured on the new line.
                        LstPosData.Clear();
                        goto case (int)RT_EVT_TYPE.EVT_READYTO_START;
                    // The line granted the start, so the transfer and ready flags are cleared
                    // before moving.
                    case (int)RT_EVT_TYPE.EVT_READYTO_START:
                        SetTransfering(false);
                        _isReadyToNextLine = false;
                        _lastProcessTime = simTime;
                        MoveProcess(simTime);
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }
        #endregion
        #region ProcLogic
        /// <summary>
        /// 언로드 처리 실행 
        /// </summary>
        /// <param name="simTime">현재 시간</param>
        /// <param name="part">total part</param>
        private void ProcessUnload(Time simTime, Part part, SimNode unloadNode = null)
        {
            // Finishes an unload: passes the carried entity to the command's unload node,
            // completes the command and, if idle with a reserved shuttle on the splitter, asks for
            // the born station.
            _lastProcessTime = simTime;
            if (Destination.OutLinkNodes.Count > 0)
            {
                // Uses the first entered entity, so the shuttle must still be carrying the part at
                // this point.
                SimPort port = new SimPort((int)RT_EVT_TYPE.EVT_LEAVED, EnteredEntities.First(), this);
                (Command as ShuttleCommand).UnloadNode.ExternalFunction(simTime, port);
            }
            (CS as SHCS).AlarmCompleteCommand(simTime, Command);
            // The control system assigns the born station only when the shuttle is free and its
            // ReelSplitter has a reserved shuttle.
            if (!IsBusy && _reelSplitter != null && _reelSplitter.ReservedShuttle != null)
            {
                (CS as SHCS).AssignBornStation(simTime, this);
            }
        }

        /// <summary>
        /// Lists upcoming phase boundaries as (offset from simTime, moving): idle gaps give false,
        /// segments not yet ended give true. For example, segments 10–20 and 25–30 at simTime 5
        /// give (5,false), (15,true), (20,false), (25,true).
        /// </summary>
        private List<Tuple<Time, bool>> GetLstMoveTime(Time simTime)
        {
            List<Tuple<Time, bool>> lstMoveTime = new List<Tuple<Time, bool>>();
            if (LstPosData.Count > 0)
            {
                if (LstPosData.First()._startTime > simTime)
                {
                    lstMoveTime.Add(new Tuple<Time, bool>(LstPosData.First()._startTime - simTime, false));
                }
                for (int i = 0; i < LstPosData.Count; i++)
                {
                    if (i > 0 && LstPosData[i]._startTime - LstPosData[i - 1]._endTime > 0 && LstPosData[i]._startTime > simTime)
                    {
                        lstMoveTime.Add(new Tuple<Time, bool>(LstPosData[i]._startTime - simTime, false));
                    }
                    if (simTime < LstPosData[i]._endTime)
                    {
                        lstMoveTime.Add(new Tuple<Time, bool>(LstPosData[i]._endTime - simTime, true));
                    }
                }
            }
            return lstMoveTime;
        }
        /// <summary>
        /// Returns two queued commands: minCmd has the lowest cost from this command's start node,
        /// and maxCmd the lowest cost from its end node; both stay null without a command or a
        /// control system.
        /// </summary>
        public void GetCommandMinMaxDistance(ref Command minCmd, ref Command maxCmd)
        {
            minCmd = null;
            maxCmd = null;
            if (Command == null)
                return;
            double bestDistance = Double.MaxValue;
            double worstDistance = Double.MaxValue;
            if (CS == null)
                return;

            // Iterates a copy of the queue, so changes to the control system's dictionary do not
            // affect this loop.
            Dictionary<uint, VCommand> copyDicQueue = new Dictionary<uint, VCommand>((CS as SHCS).DicQueuedCommand);
            foreach (KeyValuePair<uint, VCommand> c in copyDicQueue)
            {
                VCommand owf = c.Value;
                double diff = (CS as SHCS).GetCost(Command.StartNode, owf.StartNode);
                // With >=, later entries win ties.
                if (bestDistance >= diff)
                {
                    bestDistance = diff;
                    minCmd = owf;
                }
                double diffDest = (CS as SHCS).GetCost(Command.EndNode, owf.StartNode);
                if (worstDistance >= diffDest)
                {
                    worstDistance = diffDest;
                    maxCmd = owf;
                }
            }
        }
        /// <summary>
        /// Switches the utilization log when a command starts: JOB commands open RETRIEVE and get
        /// recipe and part details; any other type opens GOTOPARK.
        /// </summary>
        public void AlarmStartCmd(VCommand cmd)
        {
            RecordEnd();
            if (cmd.CmdType.Equals(COMMAND_TYPE.JOB))
            {
                // Reads this shuttle's own Command rather than cmd, so Command must already hold
                // the job being started.
                int nIdx = Command.Part.RecipeIdx;
                // Recipe label has the form "name[index]".
                cmd.RecipeName = FactoryManager.Instance.MES.GetRecipeNameByPartNIdx(Command.Part) + "[" + nIdx + "]";
                cmd.PartType = Command.Part.PType.ToString();
                RecordStart(UTIL_LOG_TYPE.RETRIEVE);
                ModelManager.Instance.VehicleCommand(cmd);
            }
            else
            {
                RecordStart(UTIL_LOG_TYPE.GOTOPARK);
            }
        }
        void SetRotating(bool isRot)
        {
            _isRotating = isRot;
        }
        public void SetTransfering(bool isTrans)
        {
            _isTransfering = isTrans;
        }
        /// <summary>
        /// Called on reaching the destination: starts loading, triggers unloading, or ends a
        /// non-job command and rests.
        /// </summary>
        private void ArriveDestinationProcess(Time simTime)
        {
            var cs = CS as SHCS;
            _lastProcessTime = simTime;
            if ((Command as ShuttleCommand).CmdType.Equals(COMMAND_TYPE.JOB))
            {
                // At the start node with nothing on board, loading begins and COMPLETE_LOAD fires
                // after the load time.
                if (Destination == Command.StartNode && EnteredEntities.Count == 0)
                {
                    (CS as SHCS).AlarmStartLoad(simTime, this, Command as ShuttleCommand);
                    AddShuttleEvt(simTime + _loadTime, (int)INT_EVT_TYPE.EVT_COMPLETE_LOAD);
                    return;
                }
                else if (Destination == Command.EndNode && EnteredEntities.Count > 0)
                {
                    (CS as SHCS).AlarmArrive4Unload(simTime, this, Command as ShuttleCommand);
                    SimPort port = new SimPort((int)EXT_EVT_TYPE.EVT_ARRIVE, Command.Part, this);
                    // When the unload node is a vehicle, arrival is reported to the first out-link
                    // node of the end node instead.
                    if ((Command as ShuttleCommand).UnloadNode != null && (Command as ShuttleCommand).UnloadNode is Vehicle)
                    {
                        (Command as ShuttleCommand).EndNode.OutLinkNodes.First().ExternalFunction(simTime, port);
                    }
                    else
                        (Command as ShuttleCommand).UnloadNode.ExternalFunction(simTime, port);
                    return;
                }
                // Neither case matched, so the arrival is only logged to the console.
                Console.WriteLine("Error~ in Shuttle.cs");
            }
            else
            {
                // A non-JOB command ends on arrival, and the shuttle starts resting.
                cs.AlarmCompleteCommand(simTime, Command);
                StartRest(SimEngine.Instance.SimDateTime);
            }
        }
        public void SetRest(bool bSet)
        {
            _isRest = bSet;
        }

        /// <summary>
        /// Returns true only for an idle shuttle already at its born station; an idle shuttle
        /// elsewhere is sent to get a born station assignment and false is returned.
        /// </summary>
        public bool CheckDuple(Time simTime)
        {
            if (IsBusy)
                return false;
            if (_curStation.ID == _bornStation.ID)
            {
                return true;
            }
            else
            {
                (CS as SHCS).AssignBornStation(simTime, this);
                return false;
            }
        }
        /// <summary>
        /// Main movement step, run on every move, rotation or permission event. It brings the
        /// position up to date, handles arrival, turns if needed, then either asks the next line
        /// for entry or plans the next segment on this line.
        /// </summary>
        private void MoveProcess(Time simTime)
        {
            if (IsFailure)
                return;
            // Events older than the last scheduled one, or calls without a command, stop here.
            if (!NeedUpdate(simTime))
                return; // 시간이 지난듯 이 TXShuttle는 동작하기 더 이상 유효하지 않으니 리턴
            // Distance must be current before GetCurStation can find the station.
            ModifyPos(simTime); // 현재 시점의 위치로 보정
            _lastProcessTime = simTime;
            Station nextStation = GetCurStation();
            // The second clause lets a route change that leaves only the destination trigger
            // arrival while the shuttle is still at that station.
            if (_curStation != nextStation || (_curStation == nextStation && _bChangeRoute && _lstRouteStation.Count() == 1 && _curStation.ID == Destination.ID))
            {
                // Drops the head of the route list when the shuttle moved from it to the second
                // entry; this needs at least two entries.
                if (_curStation != nextStation && _lstRouteStation.First().ID == _curStation.ID && _lstRouteStation[1].ID == nextStation.ID)
                {
                    _lstRouteStation.RemoveAt(0);
                }
                _curStation = nextStation;
                // Arrival counts only when the destination is the last remaining route station.
                if (_curStation == Destination && _lstRouteStation.Count == 1)
                {
                    ArriveDestinationProcess(simTime);
                    if (this.EvtUpateRoute != null)
                        this.EvtUpateRoute(this, null);
                    return;
                }
            }
            // A needed turn is scheduled first; EVT_STRIGHTENED later calls back into this method
            // to continue.
            if (AddRotationProcess(simTime)) 
                return; // 앞 방향을 돌리면서 이동
            // Puts the current station back at the head, so NextStationMoveProcess removes it and
            // heads for index 1.
            if (_lstRouteStation.Count > 0 && _curStation.ID != _lstRouteStation[0].ID)
                _lstRouteStation.Insert(0, _curStation);

            // The next target lies at this line's end point, on a connecting line or at its far
            // end.
            if (MoveToNextLine())
            {
                SetTransfering(true);
                Station nextNextStation = LstRouteStation[1];
                if (nextNextStation is ShuttleRailPoint)
                {
                    // If the target is this line's own start point while heading forward, the
                    // shuttle turns back on the same line.
                    if (Line.IsForward && Line.StartPoint.ID == nextNextStation.ID)
                    {
                        if (!Line.IsTwoWay)
                            System.Console.WriteLine("양방향 아닌데 오류다!!");
                        Line.IsForward = false;
                        NextStationMoveProcess(simTime);
                    }
                    else if (!Line.IsForward && Line.EndPoint.ID == nextNextStation.ID)
                    {
                        Line.IsForward = true;
                        NextStationMoveProcess(simTime);
                    }
                    else
                    {
                        // Otherwise the first route line other than the current one gets
                        // EVT_ARRIVE and takes over the shuttle.
                        SimPort port = new SimPort((int)EXT_EVT_TYPE.EVT_ARRIVE, this, Line);
                        foreach (var r in Route)
                        {
                            if (Line != r)
                            {
                                r.ExternalFunction(simTime, port);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // If the target station lies on this same line, the direction flips and the
                    // shuttle keeps travelling on it.
                    if (Line.IsForward && Line.LineStations.Contains(nextNextStation))
                    {
                        if (!Line.IsTwoWay)
                            System.Console.WriteLine("양방향 아닌데 오류다!!");
                        Line.IsForward = false;
                        NextStationMoveProcess(simTime);
                    }
                    else if (!Line.IsForward && Line.LineStations.Contains(nextNextStation))
                    {
                        Line.IsForward = true;
                        NextStationMoveProcess(simTime);
                    }
                    else
                    {
                        SimPort port = new SimPort((int)EXT_EVT_TYPE.EVT_ARRIVE, this, Line);
                        foreach (var r in Route)
                        {
                            if (Line != r)
                            {
                                r.ExternalFunction(simTime, port);
                                break;
                            }
                        }
                    }
                }
            }
            else // 같은 line이었다면 LstPosData의 남아 있는 시간 예약하기
            {
                NextStationMoveProcess(simTime);
            }
        }

        // 다음 Station이 Route에 있는지 확인하는 과정
        // 현재 Shuttle 로직에 따르면 Comming Point에서의 assigned Simulation.Engine.Node가 Shuttle Line이 지나가는 Station에 포함될 수 있음.
        private bool MoveToNextLine()
        {
            bool b = false;
            if (Route.Count > 1)
            {
                Station nextNextStation = LstRouteStation[1];
                // At the end point, lines leaving the point are checked first, then lines entering
                // it apart from the current one.
                if (_curStation.ID == Line.EndPoint.ID)
                {
                    foreach (var o in Line.EndPoint.OutLines)
                    {
                        foreach (var s in o.LineStations)
                        {
                            if (s.ID.Equals(nextNextStation.ID))
                            {
                                b = true;
                                break;
                            }
                        }
                        if (b)
                            break;
                        if (o.EndPoint.ID == nextNextStation.ID)
                        {
                            b = true; break;
                        }
                    }
                    if (!b)
                    {
                        foreach (var o in Line.EndPoint.InLines)
                        {
                            if (Line.ID == o.ID)
                                continue;
                            foreach (var s in o.LineStations)
                            {
                                if (s.ID.Equals(nextNextStation.ID))
                                {
                                    b = true;
                                    break;
                                }
                            }
                            if (b)
                                break;
                            if (o.StartPoint.ID == nextNextStation.ID)
                            {
                                b = true; break;
                            }
                        }
                    }
                }
                else if (_curStation.ID == Line.StartPoint.ID)
                {
                    foreach (var o in Line.StartPoint.OutLines)
                    {
                        if (o.ID == Line.ID)
                            continue;
                        foreach (var s in o.LineStations)
                        {
                            if (s.ID.Equals(nextNextStation.ID))
                            {
                                b = true;
                                break;
                            }
                        }
                        if (b)
                            break;
                        if (o.EndPoint.ID == nextNextStation.ID)
                        {
                            b = true; break;
                        }
                    }
                    if (!b)
                    {
                        foreach (var o in Line.StartPoint.InLines)
                        {
                            foreach (var s in o.LineStations)
                            {
                                if (s.ID.Equals(nextNextStation.ID))
                                {
                                    b = true;
                                    break;
                                }
                            }
                            if (b)
                                break;
                            if (o.StartPoint.ID == nextNextStation.ID)
                            {
                                b = true; break;
                            }
                        }
                    }
                }
            }

            return b;
        }

        /// <summary>
        /// Plans travel to the next route station: drops the current head, works out the target
        /// distance, adds the move segments and schedules MOVE for the arrival time.
        /// </summary>
        private void NextStationMoveProcess(Time simTime)
        {
            SetRest(false); // 새로 이동을 함
            _lstRouteStation.RemoveAt(0);
            Station nextStation = _lstRouteStation.First();
            // For an ordinary station the target is its Length along the line.
            double target = nextStation.Length;
            if (nextStation is ShuttleRailPoint)
            {
                // A rail point maps to 0 when it is the line's start point and to Line.Length
                // otherwise, which also sets the travel direction.
                if (nextStation.ID == Line.StartPoint.ID)
                    target = 0;
                else
                    target = Line.Length;
            }
            Time evttime = AddPosData(simTime, target);
            AddShuttleEvt(evttime, (int)MOVE_SPEC.MOVE);
            if (this.EvtUpateRoute != null)
                this.EvtUpateRoute(this, null);
        }
        /// <summary>
        /// Maps a distance, or the current Distance by default, to the start point, end point or a
        /// line station within _epsilon; returns null between stations.
        /// </summary>
        public Station GetCurStation(double? distance = null)
        {
            // 현재 위치에 해당 되는 Station 반환 : double로 인한 오차값 비교
            if (distance == null)
                distance = Distance;
            // The start point is checked first, so on a zero-length line it wins over the end
            // point.
            if (AreDoubleEqual((double)distance, 0, _epsilon))
            {
                return Line.StartPoint;
            }
            else if (AreDoubleEqual((double)distance, Line.Length, _epsilon))
            {
                return Line.EndPoint;
            }
            else
            {
                // ShuttleRailLine의 LineStations(정차지점) 검색해서 리턴
                for (int i = 0; i < Line.LineStations.Count; ++i)
                {
                    if (AreDoubleEqual((double)distance, Line.LineStations[i].Length, _epsilon))
                        return Line.LineStations[i];
                }
                return null;
            }
        }
        private bool AreDoubleEqual(double d1, double d2, double epsilon)
        {
            // Strict comparison: a difference exactly equal to epsilon is not equal.
            return Math.Abs(d1 - d2) < epsilon;
        }
        /// <summary>
        /// True only when one route line remains and the distance matches the destination: the
        /// correct end for a rail point, or the station's Length otherwise.
        /// </summary>
        public bool IsArriveDestination()
        {
            if (Route.Count == 1)
            {
                // 노드가 다음 라인이 갈 필요가 없는 구조물일 때
                if (Destination is ShuttleRailPoint) // ShuttleRailPoint와 ShuttleRailLine의 End노드 구분 필요
                {
                    if (IsEqual(Distance, Line.Length) && Line.EndPoint.ID == Destination.ID)
                    {
                        return true;
                    }
                    else if (IsEqual(Distance, 0) && Line.StartPoint.ID == Destination.ID)
                    {
                        return true;
                    }
                }
                else if (IsEqual(Destination.Length, Distance))
                {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Schedules an event on this node, carrying obj when given, and stores its time in
        /// _scheduledTime for NeedUpdate.
        /// </summary>
        private void AddShuttleEvt(Time simTime, int portType, SimObj obj = null)
        {
            SimPort port;
            if (obj == null)
                port = new SimPort(portType);
            else
                port = new SimPort(portType, obj, this);
            EvtCalendar.AddEvent(simTime, this, port);

            _scheduledTime = simTime;
        }

        /// <summary>
        /// Schedules a turn when the heading differs by more than 1 degree from the travel
        /// direction on the line; returns true only when a rotation event was added.
        /// </summary>
        private bool AddRotationProcess(Time simTime)
        {
            PVector3 nextLineDir = Line.IsForward ? Line.Direction : -Line.Direction;
            double diff = GetAngle(base.Direction, nextLineDir);
            if (Math.Abs(diff) <= 1)
                return false;
            Time rotationTime = AddPosData_Angle(simTime, diff);
            // A zero rotation time means no turn segment was added, so movement goes on without
            // waiting.
            if (rotationTime > 0)
            {
                AddShuttleEvt(simTime + rotationTime, (int)INT_EVT_TYPE.EVT_STRIGHTENED);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Allows processing only with a command, not in M_PROCESSING, and when neither the last
        /// processed nor the last scheduled time is after curTime. For example, a MOVE scheduled
        /// for 50 makes an event arriving at 30 return false.
        /// </summary>
        private bool NeedUpdate(Time curTime)
        {
            if (Command != null)
            {
                // 첫 스타트이거나, 시간이 지난것을 다시 스케줄링
                if ((_lastProcessTime < 0 && _scheduledTime < 0) || (_lastProcessTime <= curTime && _scheduledTime <= curTime))
                {
                    if (State == SIM_STATE.M_PROCESSING)
                        return false;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Plans a move from rest to rest from the current Distance to railDest, adds its segments
        /// to _lstPosData and returns the arrival time.
        /// </summary>
        private Time AddPosData(Time simTime, double railDest)
        {
            double startSpeed = 0;
            Time evttime = simTime;
            double dur = startSpeed;
            evttime = GetTimeToArrive(evttime, Distance,
                railDest, Speed, Acceleration, Deceleration, startSpeed, 0, out dur, ref _lstPosData);
            return evttime;
        }
        /// <summary>
        /// Builds a stationary rotation segment whose angle runs from _angle - diffAngle to _angle;
        /// the time is |diffAngle| / _rotationSpeed, so 90 degrees at 10 takes 9.
        /// </summary>
        private Time AddPosData_Angle(Time simTime, double diffAngle)
        {
            Time rotationTime = (Time)Math.Abs(diffAngle / _rotationSpeed);
            if (rotationTime > 0)
            {
                if (CurStation is ShuttleRailPoint)
                {
                    // At a rail point with no in lines or no out lines, an exact 180-degree
                    // reversal takes only 0.1.
                    if ((CurStation as ShuttleRailPoint).OutLines.Count == 0 || (CurStation as ShuttleRailPoint).InLines.Count == 0)
                    {
                        if (diffAngle == 180)
                        {
                            rotationTime = 0.1;
                        }
                    }
                }
                if (LstPosData.Count == 0)
                {
                    // With no segments, the turn happens at the current Distance.
                    LstPosData.Add(new PosData(0, Distance, simTime, Distance,
                       simTime + rotationTime, _angle - diffAngle, _angle));
                }
                else
                {
                    // If the last segment is already an in-place turn, no second one is added and
                    // 0 is returned.
                    if (LstPosData.Last()._startPos == LstPosData.Last()._endPos) // 제자리 회전
                    {
                        return 0;
                    }
                    // Otherwise the turn is placed at the end position of the last segment.
                    LstPosData.Add(new PosData(0, LstPosData.Last()._endPos, simTime, LstPosData.Last()._endPos,
                       simTime + rotationTime, _angle - diffAngle, _angle));
                }

                // Cleared again by the EVT_STRIGHTENED handler.
                SetRotating(true);
            }
            return rotationTime;
        }

        /// <summary>
        /// Commits the segment-based position at simTime into Distance.
        /// </summary>
        public void ModifyPos(Time simTime)
        {
            Distance = ModifyPos4Ani(simTime);
        }

        /// <summary>
        /// Evaluates the position at simTime from the planned segments: finished segments give
        /// their end position, and the active one uses s0 + v0·dt + ½·a·dt², mirrored when moving
        /// toward lower distance. For example, start 100, speed 0, acceleration 200 and dt 2 give
        /// 500; with no segments Distance is returned.
        /// </summary>
        public double ModifyPos4Ani(Time simTime)
        {
            double res = Distance;
            var listposdata = LstPosData;
            int size = listposdata.Count;
            for (int i = 0; i < size; i++)
            {
                PosData pd = listposdata[i];
                if (simTime >= pd._endTime)
                {
                    res = pd._endPos;
                }
                else if (simTime < pd._startTime) // 기동했으나 시간이 정확이 다다르지 않은경우엔 0보다 작은 속도 보정값이 나오므로 
                {
                    // Stops at the first segment that has not started, leaving the last reached
                    // end position.
                    break;
                }
                if (simTime >= pd._startTime && simTime < pd._endTime)
                {
                    double dt = (double)(simTime - pd._startTime);
                    if (pd._startPos <= pd._endPos)
                    {
                        res = pd._startPos + pd._startSpeed * dt + 0.5 * pd._celerate * dt * dt;
                    }
                    else // 반대
                    {
                        res = pd._startPos - pd._startSpeed * dt - 0.5 * pd._celerate * dt * dt;
                    }
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Adds a shuttle only if it is not already in the list.
        /// </summary>
        public void AddWaitShuttle(Shuttle agv)
        {
            if (!_lstWaitShuttle.Contains(agv))
                _lstWaitShuttle.Add(agv);
        }

        public void SetChangeRoute(bool bchange)
        {
            _bChangeRoute = bchange;
        }
        /// <summary>
        /// The startTime argument is not read; the interval uses the engine's TimeNow through
        /// RecordStart.
        /// </summary>
        public void StartRest(System.DateTime startTime)
        {
            RecordEnd();
            RecordStart(UTIL_LOG_TYPE.REST);
        }

        /// <summary>
        /// Lists possible next stops: from a rail point, the first stop of each out line and the
        /// last stop of each two-way in line; from a plain station, the route entry at index 1;
        /// otherwise an empty list.
        /// </summary>
        private List<Station> GetNextStation(Station station, List<Station> lstRouteStation = null)
        {
            List<Station> lstNextStation = new List<Station>();
            if (station is ShuttleRailPoint)
            {
                ShuttleRailPoint sp = station as ShuttleRailPoint;
                foreach (ShuttleRailLine l in sp.OutLines)
                {
                    lstNextStation.Add(l.LineStations.Count > 0 ? l.LineStations.First() : l.EndPoint);
                }
                foreach (ShuttleRailLine l in sp.InLines)
                {
                    // One-way lines entering the point are skipped, because they cannot be
                    // travelled backward.
                    if (l.IsTwoWay == false) // 기본은 one-way는 나가는 곳 아니면 들어가는 곳이라 되돌아 갈 수 없으므로 추가하지 않음
                        continue;
                    lstNextStation.Add(l.LineStations.Count > 0 ? l.LineStations.Last() : l.StartPoint);
                }
            }
            else if(lstRouteStation != null)
            {
                lstNextStation.Add(lstRouteStation[1]);
            }// 다음 station이 Station일 때 무조건 하나, ShuttleRailPoint이 다음 stataion일 경우 그 노드와 연결된 모든 라인들의 첫 station or ShuttleRailPoint가 다음에 호출될 수 있으니 N개 가능.

            return lstNextStation;
        }

        /// <summary>
        /// From a rail point, returns the end point of the first out line that neither ends at
        /// NowMidS nor is Route[1]; otherwise returns s unchanged.
        /// </summary>
        private Station ChangeRouteStation(Station s, Station NowMidS)
        {
            if (s is ShuttleRailPoint)
            {
                foreach (ShuttleRailLine l in (s as ShuttleRailPoint).OutLines)
                {
                    if (l.EndPoint != NowMidS)
                    {
                        if (l.ID != Route[1].ID)
                            return l.EndPoint;
                        else
                            continue;
                    }
                    ChangeRouteStation(l.EndPoint, NowMidS);
                }
            }
            return s;
        }
        #endregion 

        public override void SaveTrafficData()
        {
        }
    }
}
