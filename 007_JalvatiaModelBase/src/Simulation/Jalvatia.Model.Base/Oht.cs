/*
 * Models one Oht vehicle moving on OhtRailLine rails inside a discrete-event simulation. Planning
 * turns travel along Route into time-stamped motion segments (PosData) and schedules events at
 * their ends. InternalFunction handles these self-scheduled events: junctions, ZCU entry and
 * reset, arrival, loading, unloading and MOVE. ExternalFunction handles LINE_START and _MOVE
 * messages from outside. MoveProcess_ syncs the position, drops passed route stations, and takes
 * the next ZCU STOP or RESET station, or the final station, as its target; it then either drives
 * there or trails the vehicle ahead at Size.Y + _minDistance spacing. Blocked vehicles wait on the
 * leader's wait list and get _MOVE once the leader has a running plan, while command phases are
 * logged as intervals that SaveTrafficData writes to XmlDB.
 */
using FactoryManager = Jalvatia.Model.Base.FactoryManager;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Simulation.Engine;
using Jalvatia.Geometry;
using Jalvatia.Database;
using System.Runtime.ExceptionServices;
using Logger;
using MathNet.Numerics;

namespace Jalvatia.Model.Base
{
    using static SimResultDBManager;

    public partial class Oht : Vehicle
    {
        #region [Const and Variable Region]
        public static int LoadLevel = 6;

        /// <summary>
        /// Bay key of this vehicle. MoveBlockIdleOht looks it up in FactoryManager.Instance.Bays,
        /// and SaveTrafficData writes it with the result rows.
        /// </summary>
        private string _bay;
        /// <summary>
        /// Station the vehicle was last found standing on. InitializeNode and LINE_START set it,
        /// and GetCommandMinMaxDistance measures command costs from it.
        /// </summary>
        private Station _curStation;
        /// <summary>
        /// Ordered stations still ahead on the current trip. CleanupPassedRoutes drops passed
        /// entries from the front, and FindNextCriticalPoint walks the rest to find the next
        /// stopping target. Its last entry is the station named in CMD_ARRIVE events.
        /// </summary>
        private List<Station> _lstRouteStation;
        private double _calCost = 0.0; //BoundaryFOht, BoundaryInitOHT 합산 거리
        /// <summary>
        /// RecordEnd divides LoadCost by the retrieve duration minus LoadTime to get an
        /// average-speed record and then zeroes it. UnLoadCost and GoToParkCost are used the same
        /// way for delivery and park intervals.
        /// </summary>
        private double _loadCost = 0.0; //qTime To Load 합산 시간
        private double _unloadCost = 0.0; //qTime To UnLoad 합산 시간
        private double _goToParkCost = 0.0; //qTime Else 합산 시간

        /// <summary>
        /// Heading used for drawing. CalAngle starts it from _angle and interpolates it while a
        /// turning segment is in progress.
        /// </summary>
        private double _aniAngle = 0.0;
        /// <summary>
        /// Reference direction for GetAngle, so headings are measured in the XY plane from +Y. A
        /// line pointing along +X gives -90 degrees.
        /// </summary>
        private PVector3 _defaultDir = new PVector3(0, 1, 0);
        /// <summary>
        /// Position on the line when a park move started. RecordEnd adds Distance - InitDistance to
        /// GoToParkCost while the vehicle is short of the line end, then zeroes it.
        /// </summary>
        private double _initDistance = 0;
        /// <summary>
        /// Vehicle ahead that this one is waiting behind. It is set whenever this vehicle registers
        /// on a leader's wait list, and cleared on _MOVE once a running plan exists.
        /// </summary>
        private Oht _blockingOHT = null;
        /// <summary>
        /// Vehicles queued behind this one. Each is removed from the list and sent _MOVE once this
        /// vehicle holds a plan that runs past the current time.
        /// </summary>
        private List<Oht> _lstWaitOht;
        /// <summary>
        /// ZCU that refused entry in CheckEnterZCU, cleared when entry is granted. MoveProcess_추종제어
        /// uses it to plan only up to that ZCU's STOP station.
        /// </summary>
        private ZCU _blockingZCU;
        /// <summary>
        /// Time and waiting vehicle of the last RESERVE_WAIT scheduled by AddWaitOht. It is stored
        /// so the same pair is not scheduled twice.
        /// </summary>
        private (Time, Oht) _isReserveWait;  // 구간비었을때 Oht깨귀는거처리위함
        /// <summary>
        /// Leader whose plan this vehicle currently trails. The link is two-way with the leader's
        /// _lstFollowOht, and InitFollow removes both sides before a new plan or a ZCU or arrival
        /// event is handled.
        /// </summary>
        private Oht _followingOht = null;

        /// <summary>
        /// Holds MoveProcess_추종제어's first plan to the last route station. The final plan's last
        /// segment is compared with this plan's last segment to choose between CMD_ARRIVE and MOVE.
        /// </summary>
        private List<PosData> _idealPlan = new List<PosData>();//페일즈를 안가정했을때

        /// <summary>
        /// Events scheduled through AddEvt, keyed by their port. InternalFunction removes an entry
        /// when its event fires, and ClearEvt withdraws the remaining ones from the calendar.
        /// </summary>
        private Dictionary<SimPort, Event> _lineCurEvt = new Dictionary<SimPort, Event>();

        protected double _curveSpeed;
        protected double _rotationSpeed;

        private bool _isRest;
        /// <summary>
        /// Safety gap added to the vehicle length Size.Y to form the required spacing to a leader.
        /// FindObstacle, CalFollowingPlan, CalRouteByFOht and the leader-stopped case in
        /// MoveProcess_추종제어 all use it.
        /// </summary>
        private double _minDistance;
        private double _accCurveSpeed;
        private double _decCurveSpeed;
        /// <summary>
        /// Rows of (start, end, average speed) appended by RecordEnd and written as the OHT_SPD
        /// table by SaveTrafficData.
        /// </summary>
        private List<(Time, Time, double)> _lstAvgSpeed = new List<(Time, Time, double)>();

        private List<(TXNode, double)> _stationsBuffer = new List<(TXNode, double)>(64);

        /// <summary>
        /// Speed caps per Route index produced by SetRouteMaxSpeeds. CreateMovementPlan reads entry
        /// i + railIndexOffset and falls back to Speed when the list is shorter.
        /// </summary>
        private List<double> _adjustedMaxSpeeds = new List<double>();

        private List<PosData> _tmpLstPosData = new List<PosData>();

        /// <summary>
        /// Ascending speed thresholds that split speeds into zones. Zone i covers speeds below
        /// SpeedBoundaries[i], and the last zone covers speeds above the last boundary. The
        /// searches stop at the first boundary above the current speed, so an unsorted array would
        /// skip zones.
        /// </summary>
        public double[] SpeedBoundaries { get; set; } = {5000 };
        /// <summary>
        /// One acceleration per zone, so it needs SpeedBoundaries.Length + 1 entries. The defaults
        /// give 2000 below 5000 and 2000 above.
        /// </summary>
        public double[] AccelerationByZone { get; set; } = { 2000, 2000 };   // 예: A0, A1
        /// <summary>
        /// Uses the same zone layout as AccelerationByZone. GetDecelerationForSpeedReverse reads
        /// index i + 1 at a boundary, which relies on that extra entry.
        /// </summary>
        public double[] DecelerationByZone { get; set; } = { 2000, 2000 }; // 예: D0, D1, D2

        /// <summary>
        /// Set false when a RESERVE_WAIT is scheduled for this vehicle. On _MOVE it is recomputed
        /// from whether the new plan runs past this vehicle's IsReserveWait time.
        /// </summary>
        private bool _canMove = true;
        public List<Oht> LstFollowOht => _lstFollowOht;
        /// <summary>
        /// Vehicles currently trailing this one's plan. RequireRefreshLstPosData makes each of them
        /// drop its events and plan again when this vehicle cuts its plan short.
        /// </summary>
        private List<Oht> _lstFollowOht = new List<Oht>();
        private bool _isLoadedDepart;
        #endregion

        #region [Property Region]
        public (Time, Oht) IsReserveWait { get => _isReserveWait; set => _isReserveWait = value; }
        public Dictionary<SimPort, Event> LineCurEvt => _lineCurEvt;
        /// <summary>
        /// KPI holder created for this vehicle's id in the constructor.
        /// </summary>
        protected OhtKPI _dataHub;

        /// <summary>
        /// 경로탐색후 소비한 시간의 총합 단위 : m
        /// </summary>
        public double CalCost
        {
            get => _calCost;
            set => _calCost = value;
        }
        /// <summary>
        /// O To 창고 운반 소비총합 단위 : m
        /// </summary>
        public double LoadCost
        {
            get => _loadCost;
            set => _loadCost = value;
        }
        /// <summary>
        ///  O To Bay 운반 소비총합 단위 : m
        /// </summary>
        public double UnLoadCost
        {
            get => _unloadCost;
            set => _unloadCost = value;
        }
        /// <summary>
        /// 정차시간 소비총합 단위 : m
        /// </summary>
        public double GoToParkCost
        {
            get => _goToParkCost;
            set => _goToParkCost = value;
        }
        public double InitDistance
        {
            get => _initDistance;
            set => _initDistance = value;
        }
        public Station CurStation
        {
            get => _curStation;
            set => _curStation = value;
        }
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]
        public string Bay { get => _bay; }

        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public List<Station> LstRouteStation { get => _lstRouteStation; set => _lstRouteStation = value; }
        public bool CanMove { get => _canMove; set=> _canMove= value; }
        public double Angle { get => _angle; }
        [Category("Simulation Node Info +"), DisplayName("05.CurveSpeed"), TypeConverter(typeof(SpeedStringConverter))]
        public double CurveSpeed { get => _curveSpeed; }
        [ ReadOnly(true), Category("Simulation Node Info +"), DisplayName("06.AccCurveSpeed"), TypeConverter(typeof(SpeedStringConverter))]
        public double AccCurveSpeed { get => _accCurveSpeed; set => _accCurveSpeed = value; }
        [ReadOnly(true), Category("Simulation Node Info +"), DisplayName("07.DecCurveSpeed"), TypeConverter(typeof(SpeedStringConverter))]
        public double DecCurveSpeed { get => _decCurveSpeed; set => _decCurveSpeed = value; }
        [Category("Simulation Node Info +"), DisplayName("04.RotationSpeed"), TypeConverter(typeof(SpeedStringConverter))]
        public double RotationSpeed { get => _rotationSpeed; }
        public double AniAngle { get => _aniAngle; }
        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public bool IsRest { get => _isRest; }
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +"), DisplayName("08.MinDistance"), TypeConverter(typeof(LengthStringConverter))]
        public double MinDistance { get => _minDistance; set=> _minDistance=value; }

        public EventHandler EvtUpateRoute { get; set; }
        public List<(Time, Time, double)> LstAvgSpeed { get => _lstAvgSpeed; set => _lstAvgSpeed = value; }

        //운영 통계 속정 정보
        public int RetrieveNum = 0;
        /// <summary>
        /// Activity counters and summed seconds per activity kind. RecordEnd updates them,
        /// InitializeNode zeroes them, and the Get...Ratio methods divide them by the simulation
        /// time.
        /// </summary>
        public int DeliveryNum = 0;
        public int RestNum = 0;
        public int GoToParkNum = 0;
        public double RetrieveAccumTime = 0;
        public double DeliveryAccumTime = 0;
        public double RestAccumTime = 0;
        public double GoToParkAccumTime = 0;

        //OHT logging Var
        private OHT_LOG_TYPE _curOhtLog;
        /// <summary>
        /// Log entries of (start, end, kind, part name, recipe label). RecordStart appends an open
        /// entry whose end equals its start, and RecordEnd closes the last one.
        /// </summary>
        private List<(Time, Time, OHT_LOG_TYPE, string, string)> _lstUtil = new List<(Time, Time, OHT_LOG_TYPE, string, string)>();


        #endregion

        #region [MTBF Variable Region]
        /// <summary>
        /// Registers the vehicle with its starting rail line and with ModelManager's animation
        /// objects. It stores load and unload timing and the MTBF distributions, and starts IDLE at
        /// the given distance. Distance and InitDistance both start at that distance.
        /// </summary>
        public Oht(uint id, OCS cs, string name, double speed, double curveSpeed, double acceleration, double accCurveSpeed,
                    Time loadTime, Time unloadTime,
                    double rotationSpeed, double distance, OhtRailLine curLine, string bay, bool isTwin, bool isAblemtbf,
                    DistStruct dist_Mttf, DistStruct dist_Mttr, int capa, double minDistance, double deceleration,
                    int width = 1600, int depth = 1850, int height = 1850)
            : base(id, name, speed, acceleration, deceleration, distance, curLine, width, depth, height)
        {
            CS = cs;
            _lstPosData = new List<PosData>();
            (Line as OhtRailLine).AddOht(this);
            LoadTime = loadTime;
            UnloadTime = unloadTime;
            _curveSpeed = curveSpeed;
            _rotationSpeed = rotationSpeed;
            State = Status.IDLE;
            Distance = distance;
            InitDistance = distance;
            _bay = bay;

            _isRest = false;
            _lineCurEvt = new Dictionary<SimPort, Event>();
            ModelManager.Instance.AddAniObj(this);

            _lstWaitOht = new List<Oht>();
            _lstRouteStation = new List<Station>();

            #region MTBF****
            // The MTBF settings are only stored here. SetMTBF runs in InitializeNode when _useMTBF
            // is set.
            _useMTBF = isAblemtbf;
            distMttf = dist_Mttf; distMttr = dist_Mttr;
            Capa = capa;
            _minDistance = minDistance;

            _dataHub = new OhtKPI(id);
            #endregion
        }
        #endregion

        #region [Method]
        /// <summary>
        /// Prepares the vehicle for a run. It computes its heading, finds the station it stands on
        /// and seeds the route station list with it, reports idle, and opens a REST log entry. It
        /// then zeroes the statistics and clears planning caches and follow links.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            if (_useMTBF)
            {
                SetMTBF();
            }

            // Heading of the start line against _defaultDir (0,1,0). For example, a line pointing
            // along +X yields -90 degrees.
            _angle = GetAngle(_defaultDir, Line.Direction);
            Direction = Line.Direction;
            // GetCurStation returns null when Distance matches no station, and that null is added
            // to _lstRouteStation as it is.
            _curStation = GetCurStation();
            _lstRouteStation.Add(_curStation);
            (CS as OCS).AlarmIdle(this, SimEngine.Instance.TimeNow);
            // StartRest closes any open log entry and opens a REST entry at the current time.
            StartRest(SimEngine.Instance.SimDateTime);

            //운영 통계 변수 초기화
            RetrieveNum = 0;
            // These are zeroed after StartRest. Any count that the RecordEnd inside StartRest
            // added while closing an earlier entry therefore does not carry into the run.
            DeliveryNum = 0;
            RestNum = 0;
            GoToParkNum = 0;
            RetrieveAccumTime = 0;
            DeliveryAccumTime = 0;
            RestAccumTime = 0;
            GoToParkAccumTime = 0;
            _isLoadedDepart = false;
            (Line as OhtRailLine).Init4Oht();

            // Cleared so that the first MoveProcess_ starts without stale speed caps, plans or
            // follow links.
            _adjustedMaxSpeeds.Clear();
            _idealPlan.Clear();
            _lstFollowOht.Clear();
            _followingOht = null;
        }
        #endregion

        #region [Event 정의] 여기에서 각각의 이벤트 Type별 로직 확인
        /// <summary>
        /// After the base entry handling, the loaded part records this vehicle as its node and is
        /// placed Size.Z above the vehicle's position. Its history then logs the entry.
        /// </summary>
        protected override void Enter(Time simTime, SimPort port)
        {
            base.Enter(simTime, port);

            (port.Object as Part).SetCurNode(this);
            port.Object.PosVec3 = new PVector3(PosVec3.X, PosVec3.Y, PosVec3.Z + Size.Z);

            //20240301 OHT 적재시 Part의 이력을 기록하도록 수정
            (port.Object as Part).RecordPartIn(this);
        }
        /// <summary>
        /// Clears IsMovedOnce on a leaving Part and on each sub-part in its LstPart. Objects that
        /// are not Parts are left untouched.
        /// </summary>
        protected override void Leave(Time simTime, SimPort port)
        {
            if (port.Object is Part)
            {
                if (port.Object is Part)
                {
                    (port.Object as Part).IsMovedOnce = false;
                    foreach (Part subPart in (port.Object as Part).LstPart)
                        subPart.IsMovedOnce = false;
                }
                else
                {
                    (port.Object as Part).IsMovedOnce = false;
                }
            }
        }

        /// <summary>
        /// Starts the unloading phase. The vehicle switches to DEPOSIT and the unloading command is
        /// registered. UNLOADED is scheduled after the buffer's UnLoadingTime when the unload node
        /// is a Buffer, and after this vehicle's own unload time otherwise.
        /// </summary>
        public override void RequestEntity(Time simTime, SimPort port)
        {
            State = Status.DEPOSIT;
            (CS as OCS).AddUnloadingCommand(simTime, Command);
            if (Command.UnloadNode is Buffer node)
            {
                AddOhtEvt(simTime + node.UnLoadingTime, OHT_EVT.UNLOADED);
            }
            else
            {
                AddOhtEvt(simTime + _unloadTime, OHT_EVT.UNLOADED);
            }
        }

        #endregion
        /// <summary>
        /// Records a ZCU as held by this vehicle; the HashSet ignores duplicates. MoveProcess_추종제어
        /// skips held ZCUs when searching for a stop, and ExitZCU releases them.
        /// </summary>
        public void AddOccupiedZCU(ZCU zcu)
        {
            if (!_lstOccupiedZcu.Contains(zcu))
            {
                _lstOccupiedZcu.Add(zcu);
            }
        }
        private HashSet<ZCU> _lstOccupiedZcu = new HashSet<ZCU>();

        public void SetIdle()
        {
            State = Status.IDLE;
            IsBusy = false;
        }

        #region [Operation Evt with Logging]
        /// <summary>
        /// Opens a log entry at the current time. RETRIEVE and DELIVERY entries carry the command
        /// part's name and a label made of the recipe name followed by its index in brackets. Other
        /// kinds store "NONE" and an empty label.
        /// </summary>
        private void RecordStart(OHT_LOG_TYPE type)
        {
            // Remembered so that RecordEnd can check that the entry it closes is the one opened
            // last.
            _curOhtLog = type;

            if (type.Equals(OHT_LOG_TYPE.RETRIEVE) || type.Equals(OHT_LOG_TYPE.DELIVERY))
            {
                var recipeIdx = Command.Part.RecipeIdx;
                var recipeName = FactoryManager.Instance.MES.GetRecipeNameByPartNIdx(Command.Part) + "[" + recipeIdx + "]";

                _lstUtil.Add((SimEngine.Instance.TimeNow, SimEngine.Instance.TimeNow, type, Command.Part.Name, recipeName));
            }
            else
            {
                _lstUtil.Add((SimEngine.Instance.TimeNow, SimEngine.Instance.TimeNow, type, "NONE", ""));
            }
        }

        /// <summary>
        /// Closes the last log entry at the current time and adds its duration in seconds to the
        /// matching counter. For RETRIEVE, DELIVERY and GOTOPARK it also appends an average-speed
        /// record. With ResultSave true, as in SaveTrafficData's final flush, counters are updated
        /// but no speed record is made and the cost totals are kept. An empty log leaves everything
        /// unchanged.
        /// </summary>
        private void RecordEnd(bool ResultSave = false)
        {
            if (_lstUtil.Count == 0)
                return;

            // A mismatch is only printed; the last entry is closed anyway.
            if (_curOhtLog != _lstUtil.Last().Item3)
            {
                Console.WriteLine("기록오류 in RecordEnd Func.");
            }

            // Tuples are values, so the last entry is replaced by a copy whose end time is now.
            _lstUtil[_lstUtil.Count - 1] = (_lstUtil.Last().Item1, SimEngine.Instance.TimeNow, _lstUtil.Last().Item3, _lstUtil.Last().Item4, _lstUtil.Last().Item5);

            var procTime = (SimEngine.Instance.TimeNow - _lstUtil[_lstUtil.Count - 1].Item1).TotalSeconds;

            if (_lstUtil.Last().Item3 == OHT_LOG_TYPE.RETRIEVE)
            {
                RetrieveNum++;
                RetrieveAccumTime += procTime;

                if (!ResultSave)
                {
                    // Travel time excludes the fixed LoadTime. For example, an entry from 100 s to
                    // 160 s with LoadTime 10 s and LoadCost 25000 gives 25000 / 50 = 500 per
                    // second.
                    double loadTime = ((Time)procTime - LoadTime).TotalSeconds;
                    double avgSpeed = LoadCost / loadTime;
                    _lstAvgSpeed.Add((_lstUtil.Last().Item1, _lstUtil.Last().Item2, avgSpeed));

                    LoadCost = 0;
                }

            }
            else if (_lstUtil.Last().Item3 == OHT_LOG_TYPE.DELIVERY)
            {
                DeliveryNum++;
                DeliveryAccumTime += procTime;
                if (!ResultSave)
                {
                    // Same calculation as for retrieve, using UnloadTime and UnLoadCost.
                    double unloadTime = ((Time)procTime - UnloadTime).TotalSeconds;
                    double avgSpeed = UnLoadCost / unloadTime;
                    _lstAvgSpeed.Add((_lstUtil.Last().Item1, _lstUtil.Last().Item2, avgSpeed));
                    UnLoadCost = 0;
                }
            }
            else
            {
                // NONE entries are counted as rest time.
                if (_lstUtil.Last().Item3 == OHT_LOG_TYPE.REST || _lstUtil.Last().Item3 == OHT_LOG_TYPE.NONE)
                {
                    RestNum++;
                    RestAccumTime += procTime;
                }
                else if (_lstUtil.Last().Item3 == OHT_LOG_TYPE.GOTOPARK)
                {
                    GoToParkNum++;
                    GoToParkAccumTime += procTime;

                    if (!ResultSave)
                    {
                        // A zero-length park interval is counted but adds no speed record, which
                        // avoids dividing by zero. GoToParkCost and InitDistance then keep their
                        // values.
                        if (procTime == 0)
                        {
                            return;
                        }
                        //아직 도착하지 않았다면
                        if (Distance != Line.Length)
                            GoToParkCost += (Distance - InitDistance);
                        // The distance covered on the current line since the park move began was
                        // added above only if the vehicle has not reached the line end. The start
                        // point is cleared here for the next park move.
                        InitDistance = 0;
                        // Average speed is the total park distance over the whole interval. For
                        // example, 12000 over 30 s gives 400.
                        double movingSpeed = GoToParkCost / procTime;
                        _lstAvgSpeed.Add((_lstUtil.Last().Item1, _lstUtil.Last().Item2, movingSpeed));
                        GoToParkCost = 0;
                    }
                }
            }
        }
        #endregion
        #region [Logging Func]
        /// <summary>
        /// Names of the entities currently carried, each followed by two spaces.
        /// </summary>
        public string GetPartListStr()
        {
            var str = "";

            foreach (var p in EnteredEntities)
            {
                str += p.Name + "  ";
            }
            return str;
        }

        /// <summary>
        /// Lists the parts of waiting JOB commands whose vehicle id is this one, read from the OCS
        /// waiting-command dictionary. Any exception during the scan is printed, and the string
        /// built so far is returned.
        /// </summary>
        public string GetWaitPartListStr()
        {
            var str = "";
            try
            {
                if (CS != null)
                {
                    foreach (var cmdEntity in (CS as OCS).DicWaitingCommand)
                    {
                        if ((cmdEntity.Value.Vhcl).ID == this.ID && cmdEntity.Value.CmdType.Equals(COMMAND_TYPE.JOB))
                        {
                            str += cmdEntity.Value.Part.Name + "   ";
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e);
            }

            return str;
        }

        /// <summary>
        /// Fraction of elapsed simulation time spent retrieving. RetrieveAccumTime only grows when
        /// an entry is closed, so a retrieve still in progress is not counted.
        /// </summary>
        public double GetRetriveRatio()
        {
            return (double)(RetrieveAccumTime / SimEngine.Instance.TimeNow);
        }

        public double GetDeliveryRatio()
        {
            return (double)(DeliveryAccumTime / SimEngine.Instance.TimeNow);
        }

        public double GetRestRatio()
        {
            return (double)(RestAccumTime / SimEngine.Instance.TimeNow);
        }

        public double GetGoToParkRatio()
        {
            return (double)(GoToParkAccumTime / SimEngine.Instance.TimeNow);
        }
        #endregion

        #region [이동로직 Set Buffer로직 Region]
        public void SetRouteMaxSpeeds()
        {
            _adjustedMaxSpeeds.Clear();

            for (int i = 0; i < Route.Count; i++)
            {
                var currentRoute = Route[i];
                // A line's own MaxSpeed never raises the vehicle's Speed.
                double routeAllowedSpeed = Math.Min(Speed, currentRoute.MaxSpeed);

                // The first line, and any line whose limit is not above the previous cap, takes
                // its limit directly.
                if (i == 0 || _adjustedMaxSpeeds[i - 1] >= routeAllowedSpeed)
                {
                    _adjustedMaxSpeeds.Add(routeAllowedSpeed);
                }
                else
                {
                    double acceleratedEndSpeed = CalculateEndSpeedAfterAcceleration(_adjustedMaxSpeeds[i - 1], currentRoute.Length, double.MaxValue);
                    _adjustedMaxSpeeds.Add(Math.Min(acceleratedEndSpeed, routeAllowedSpeed));
                }
            }

            // With a single line, no stopping limit is applied here.
            if (Route.Count > 1)
            {
                for (int i = Route.Count - 1; i >= 0; i--)
                {
                    if (i == Route.Count - 1)
                    {
                        // Highest speed at which braking over this last line still ends at 0.
                        double requiredStartForDeceleration = CalculateStartSpeedForDeceleration(0, Route[i].Length);
                        _adjustedMaxSpeeds[i] = Math.Min(_adjustedMaxSpeeds[i], requiredStartForDeceleration);
                    }
                    else if (_adjustedMaxSpeeds[i] > _adjustedMaxSpeeds[i + 1])
                    {
                        // Highest speed from which this line's length is enough to slow down to
                        // the next line's cap.
                        double requiredStartSpeed = CalculateStartSpeedForDeceleration(_adjustedMaxSpeeds[i + 1], Route[i].Length);
                        _adjustedMaxSpeeds[i] = Math.Min(_adjustedMaxSpeeds[i], requiredStartSpeed);
                    }
                }
            }
        }


        // 가속해서 도달하는 속도
        private double CalculateEndSpeedAfterAcceleration(double startSpeed, double distance, double maxSpeed = double.MaxValue)
        {
            // Speed after accelerating from startSpeed over distance, stepping through speed
            // zones. Within a zone it applies v² = v0² + 2·a·d until the next boundary is reached
            // or the distance runs out. Example with defaults, from 0 over 1000: reaching 5000
            // would need 6250, so the result is √(2·2000·1000) = 2000. A distance up to 0.001
            // returns the start speed unchanged.
            double speed = Math.Abs(startSpeed);
            double dist = distance;

            if (dist <= 0.001)
            {
                return speed;
            }

            while (dist > 0.001)
            {
                //  현재 구간 가속도
                double currentAcceleration = GetAccelerationForSpeed(speed);

                //  다음 구간 경계 속도 찾기 (현재 속도보다 크고, 최고 속도보다 작은 가장 가까운 경계 속도)
                double nextBoundaryLimit = maxSpeed; // 기본적으로 구간 제한이 없음
                foreach (double boundary in SpeedBoundaries)
                {
                    if (boundary > speed && boundary < nextBoundaryLimit)
                    {
                        nextBoundaryLimit = boundary;
                        break;
                    }
                }

                // 현재 속도 -> nextBoundaryLimit 까지 속도 올릴 떄 필요한 거리
                // v_target^2 = v_current^2 + 2 * a * d
                // d = (v_target^2 - v_current^2) / (2 * a)
                double distForSegment = ((nextBoundaryLimit * nextBoundaryLimit) - (speed * speed)) / (2.0 * currentAcceleration);

                // 남은 거리로 가능 여부
                if (distForSegment >= dist)
                {
                    // 완전 가속하기엔 거리가 부족 => 남은 거리만큼 가속
                    // v_end^2 = v_start^2 + 2 * a * remaining_dist
                    double speedSquared = (speed * speed) + (2.0 * currentAcceleration * dist);
                    speed = Math.Sqrt(Math.Max(0, speedSquared));
                    dist = 0; // 남은 거리 처리 완료
                }
                else
                {
                    // 거리 남음 => 해당 경계 속도까지 이동
                    speed = nextBoundaryLimit;
                    dist -= distForSegment;
                }
            }

            // 최종 속도가 maxSpeed를 넘지 않도록 조정
            return Math.Min(speed, maxSpeed);
        }

        // 스피드 maxSpeed->endSpeed 이걸 위한 시작 속도를 구함
        private double CalculateStartSpeedForDeceleration(double endSpeed, double distance)
        {
            // Highest speed from which braking over distance still ends at endSpeed. It works
            // backwards from endSpeed, zone by zone, with v_start² = v_end² + 2·d·dist. Example
            // with defaults: endSpeed 0 over 1000 gives 2000, since 2000² = 2·2000·1000.
            double speed = Math.Abs(endSpeed);
            double remainingDistance = distance;

            while (remainingDistance > 0.001)
            {
                // 현재 속도 구간에 해당하는 감속도 가져오기
                double currentDeceleration = GetDecelerationForSpeedReverse(speed);

                // 다음 상위 구간 경계 찾기 (현재 속도보다 큰 즉, 역순으로 첫번째 경계)
                double nextBoundaryLimit = double.MaxValue; // 첫 경계 찾기
                foreach (double boundary in SpeedBoundaries)
                {
                    if (boundary > speed && boundary < nextBoundaryLimit)
                    {
                        nextBoundaryLimit = boundary;
                        break;
                    }
                }

                // 현재 속도 -> nextBoundaryLimit 까지 감속할 때 필요한 거리
                // v_target^2 = v_current^2 + 2 * a * d
                // d = (v_target^2 - v_current^2) / (2 * a)
                double distForSegment = ((nextBoundaryLimit * nextBoundaryLimit) - (speed * speed)) / (2.0 * currentDeceleration);

                // 남은 거리로 이 구간을 완전히 감속 가능한지?
                if (distForSegment >= remainingDistance)
                {
                    // 완전히 감속하기엔 거리가 부족 => 남은 거리만큼 감속했을 때의 시작 속도 계산
                    // v_start^2 = v_end^2 + 2 * a * remaining_dist
                    double speedSquared = (speed * speed) + (2.0 * currentDeceleration * remainingDistance);
                    speed = Math.Sqrt(Math.Max(0, speedSquared));
                    remainingDistance = 0;
                }
                else
                {
                    speed = nextBoundaryLimit;
                    remainingDistance -= distForSegment;
                }
            }
            return speed;
        }

        // 특정 속도에 대한 가속도 계산
        private double GetAccelerationForSpeed(double speed)
        {
            // Acceleration of the zone containing speed. A speed exactly on a boundary belongs to
            // the upper zone, so 5000 uses AccelerationByZone[1]; speeds above every boundary use
            // the last entry.
            double absSpeed = Math.Abs(speed);
            for (int i = 0; i < SpeedBoundaries.Length; ++i)
            {
                if (absSpeed < SpeedBoundaries[i]) // 해당 속도가 속한 구간 -> A[zone]와 매칭
                {
                    return AccelerationByZone[i];
                }
            }
            return AccelerationByZone[AccelerationByZone.Length - 1]; // 마지막 구간
        }

        // 특정 속도에 대한 감속도 계산
        private double GetDecelerationForSpeed(double speed)
        {
            // Deceleration for braking from speed. Here a speed exactly on a boundary belongs to
            // the lower zone, so 5000 uses DecelerationByZone[0], the zone the vehicle is slowing
            // into.
            double absSpeed = Math.Abs(speed);
            for (int i = 0; i < SpeedBoundaries.Length; ++i)
            {
                if (absSpeed <= SpeedBoundaries[i])
                {
                    return DecelerationByZone[i];
                }
            }
            return DecelerationByZone[DecelerationByZone.Length - 1]; // 마지막 구간
        }

        // 특정 속도에 대한 감속도 계산 - 역순
        private double GetDecelerationForSpeedReverse(double speed)
        {
            // Deceleration used when speeds are rebuilt upward from an end speed. At a boundary,
            // within 0.01, the zone above is used, because the next step goes up from there.
            // Otherwise the zone containing the speed is used.
            double absSpeed = Math.Abs(speed);

            for (int i = 0; i < SpeedBoundaries.Length; i++)
            {
                if (Math.Abs(absSpeed - SpeedBoundaries[i]) < 0.01)
                {
                    return DecelerationByZone[i + 1];
                }
            }

            for (int i = 0; i < SpeedBoundaries.Length; i++)
            {
                if (absSpeed < SpeedBoundaries[i])
                {
                    return DecelerationByZone[i];
                }
            }
            return DecelerationByZone[DecelerationByZone.Length - 1];
        }

        /// <summary>
        /// Builds a timed plan across consecutive rails, from startDistance on the first rail to
        /// endDistance on the last. For each rail it takes the travel length and the cap at the
        /// rail's index plus railIndexOffset, and uses the next rail's cap as the exit speed
        /// (endSpeed for the last rail). CreateOptimalMovementPlan shapes each profile, and the
        /// segment times are shifted so they run back to back from startTime. A null or empty rail
        /// list, or one rail with equal start and end, gives an empty plan.
        /// </summary>
        public List<PosData> CreateMovementPlan(List<TransportLine> rails, double startDistance, double endDistance, double startSpeed, double endSpeed,
            double startTime = 0, int railIndexOffset = 0)
        {
            if (rails == null || rails.Count == 0)
            {
                return new List<PosData>();
            }

            if (rails.Count == 1 && startDistance == endDistance)
            {
                return new List<PosData>();
            }

            int numSegments = rails.Count;
            double[] segmentDistances = new double[numSegments];
            double[] segmentMaxSpeeds = new double[numSegments];

            // The first rail runs from startDistance to its end, middle rails count whole, and the
            // last rail runs from 0 to endDistance. A single rail uses endDistance -
            // startDistance. Example: rails of 1000 and 800 with start 300 and end 500 give
            // lengths 700 and 500.
            for (int i = 0; i < numSegments; i++)
            {
                if (i == numSegments - 1)
                {
                    if (i == 0)
                    {
                        segmentDistances[i] = endDistance - startDistance;
                    }
                    else
                    {
                        segmentDistances[i] = endDistance;
                    }
                }
                else
                {
                    if (i == 0)
                    {
                        segmentDistances[i] = rails[i].Length - startDistance;
                    }
                    else
                    {
                        segmentDistances[i] = rails[i].Length;
                    }
                }

                int adjustedIndex = i + railIndexOffset;
                // Index i + railIndexOffset must match the rail's position in Route, because the
                // caps were built from Route.
                segmentMaxSpeeds[i] = (adjustedIndex < _adjustedMaxSpeeds.Count) ? Math.Min(_adjustedMaxSpeeds[adjustedIndex], Speed) : Speed;
            }

            List<PosData> lstPosData = new List<PosData>();
            double currentTime = startTime;
            double currentEntrySpeed = startSpeed;

            for (int i = 0; i < numSegments; i++)
            {
                double segmentExitSpeed;
                if (i == numSegments - 1)
                {
                    segmentExitSpeed = endSpeed;
                }
                else
                {
                    int nextAdjustedIndex = i + 1 + railIndexOffset;
                    // Leaving a rail at the next rail's cap keeps the plan from entering a rail
                    // faster than that rail allows.
                    segmentExitSpeed = (nextAdjustedIndex < _adjustedMaxSpeeds.Count) ? Math.Min(_adjustedMaxSpeeds[nextAdjustedIndex], Speed) : Speed;
                }

                double segmentMaxSpeed = segmentMaxSpeeds[i];
                double distance = segmentDistances[i];
                double currentStartDistance = (i == 0) ? startDistance : 0;
                // Only the first rail starts part-way along; later rails start at position 0.
                var movementPlan = CreateOptimalMovementPlan(currentEntrySpeed, segmentExitSpeed, segmentMaxSpeed, currentStartDistance, distance, rails[i]);

                if (movementPlan.Count == 0)
                {
                    // A rail with nothing to plan is skipped, and the entry speed carries forward
                    // unchanged.
                    continue;
                }

                // The next rail starts at the speed this rail actually reached. This can be lower
                // than the planned exit speed when the rail was too short.
                currentEntrySpeed = movementPlan.Last()._endSpeed;

                for (int j = 0; j < movementPlan.Count; j++)
                {
                    var plan = movementPlan[j];
                    // CreateOptimalMovementPlan times start at 0, so they are offset by the time
                    // reached so far.
                    plan._startTime += (Time)currentTime;
                    plan._endTime += (Time)currentTime;
                    lstPosData.Add(plan);
                }

                if (movementPlan.Count > 0)
                {
                    var lastPlan = lstPosData.Last();
                    currentTime = lastPlan._endTime;
                }
            }
            return lstPosData;
        }

        /// <summary>
        /// Plans one rail section as an acceleration, a cruise and a deceleration. If the ramps to
        /// and from maxSpeed do not fit in distance, the peak is lowered by bisection. Example with
        /// zone rates 2000, entry and exit 0, maxSpeed 3000 and distance 1000: each ramp would need
        /// 2250, so the peak drops to about 1414. That gives 500 of acceleration, no cruise and 500
        /// of braking. Times start at 0 and positions at startDistance.
        /// </summary>
        public List<PosData> CreateOptimalMovementPlan(double entrySpeed, double exitSpeed, double maxSpeed, double startDistance,
            double distance, TransportLine rail)
        {
            List<PosData> segmentPlan = new List<PosData>();

            // 1. 가속/감속에 필요한 거리 계산
            double accelDist = CalculateAccelDistance(entrySpeed, maxSpeed);
            double decelDist = CalculateDecelDistance(maxSpeed, exitSpeed);

            // 2. 최대 속도에 도달 가능한지 확인 및 유효 최대 속도 조정
            double effectiveMaxSpeed = maxSpeed;
            // 가속 + 감속 거리 > 총 거리 인 경우 (최대 속도 도달 불가)
            if (accelDist + decelDist > distance)
            {
                effectiveMaxSpeed = CalculateMaxReachableSpeed(entrySpeed, exitSpeed, distance);
                // 감속 거리, 가속 거리 재계산
                accelDist = CalculateAccelDistance(entrySpeed, effectiveMaxSpeed);
                decelDist = CalculateDecelDistance(effectiveMaxSpeed, exitSpeed);
            }

            // 3. 등속 구간 거리
            double cruiseDist = distance - accelDist - decelDist;

            double currentTime = 0;
            double currentPos = startDistance; // 세그먼트 내 현재 위치

            // 4. 가속 구간 계획 수립
            if (entrySpeed < effectiveMaxSpeed - 0.01)
            {
                // Acceleration is planned only when the entry speed is more than 0.01 below the
                // peak. Later phases continue from where that ramp ended.
                var accelPlans = CreateAccelerationPlans(entrySpeed, effectiveMaxSpeed, currentTime, currentPos, rail);
                segmentPlan.AddRange(accelPlans);

                if (accelPlans.Count > 0)
                {
                    var lastAccelPlan = accelPlans.Last();
                    currentTime = lastAccelPlan._endTime;
                    currentPos = lastAccelPlan._endPos;
                }
            }
            // 5. 등속 구간 계획 수립
            if (cruiseDist > 0.01)
            {
                // Cruise time is distance over the peak speed; for example, 600 at 3000 takes 0.2.
                double cruiseTime = cruiseDist / effectiveMaxSpeed;
                double cruiseEndPos = currentPos + cruiseDist; // 실제 레일상 끝 위치

                // Snaps an end within 0.001 of the rail end onto it, so that later comparisons of
                // end positions with the rail length match exactly.
                if (Math.Abs(cruiseEndPos - rail.Length) <= 0.001)
                {
                    cruiseEndPos = rail.Length;
                }
                PosData constSpeedPlan = new PosData(0, effectiveMaxSpeed, currentPos, currentTime,
                                                  effectiveMaxSpeed, cruiseEndPos, currentTime + cruiseTime,
                                                  rail.ID);
                segmentPlan.Add(constSpeedPlan);

                currentTime += cruiseTime;
                currentPos = cruiseEndPos;
            }

            // 6. 감속 구간 계획 수립
            if (effectiveMaxSpeed > exitSpeed + 0.01)
            {
                // Braking starts from the peak speed, which is where the acceleration ramp or the
                // cruise ended.
                var decelPlans = CreateDecelerationPlans(effectiveMaxSpeed, exitSpeed, currentTime, currentPos, rail);
                segmentPlan.AddRange(decelPlans);
            }
            return segmentPlan;
        }

        /// <summary>
        /// Splits an acceleration from startSpeed to endSpeed into one constant-acceleration
        /// PosData per speed zone, stopping early at the rail end. Example with defaults, from 0 to
        /// 3000 at position 0 on a long rail: one segment with acceleration 2000, length 9e6 / 4000
        /// = 2250 and duration 1.5.
        /// </summary>
        private List<PosData> CreateAccelerationPlans(
            double startSpeed, double endSpeed, double startTime, double startDist, TransportLine rail)
        {
            List<PosData> plans = new List<PosData>();
            double currentSpeed = startSpeed;
            double currentTime = startTime;
            double currentDist = startDist; // 현재 위치
            double distToEnd = rail.Length - startDist;

            while (currentSpeed < endSpeed - 0.01 && distToEnd > 0.001)
            {
                // 현재 속도에서의 가속도 찾기
                double currentAcceleration = GetAccelerationForSpeed(currentSpeed);

                // 다음 구간 경계 속도 찾기
                double nextBoundaryLimit = endSpeed; // 기본적으로 구간 제한이 없음
                foreach (double boundary in SpeedBoundaries)
                {
                    if (boundary > currentSpeed && boundary < nextBoundaryLimit)
                    {
                        nextBoundaryLimit = boundary;
                        break;
                    }
                }

                // 현재 구간에서 이동할 수 있는 범위내에 필요한 거리
                double segmentDist = ((nextBoundaryLimit * nextBoundaryLimit) -
                                          (currentSpeed * currentSpeed)) / (2.0 * currentAcceleration);

                // 현재 구간에서 이동할 수 있는 거리가 남은 거리보다 크다면 해당 최대 속도로 도착할 수 없음
                if (segmentDist >= distToEnd)
                {
                    // Not enough rail is left, so the segment is shortened to the rail end and its
                    // end speed becomes what that distance allows.
                    segmentDist = distToEnd;
                    // v_end^2 = v_start^2 + 2 * accel * distToEnd_segment
                    double speedSquared = (currentSpeed * currentSpeed) + (2.0 * currentAcceleration * distToEnd);
                    nextBoundaryLimit = Math.Sqrt(Math.Max(0, speedSquared)); // 실제 도달 가능 속도
                }

                // Duration is Δv / a, which holds because acceleration is constant within a zone.
                double segmentTime = (nextBoundaryLimit - currentSpeed) / currentAcceleration;
                double segmentEndPos = currentDist + segmentDist; // 레일상 끝 위치

                if (Math.Abs(segmentEndPos - rail.Length) <= 0.001)
                {
                    segmentEndPos = rail.Length;
                }
                plans.Add(new PosData(
                    currentAcceleration, currentSpeed,
                    currentDist, currentTime,
                    nextBoundaryLimit,
                    segmentEndPos,
                    currentTime + segmentTime,
                    rail.ID));

                currentSpeed = nextBoundaryLimit;
                currentTime += segmentTime;
                currentDist = segmentEndPos;
                distToEnd = rail.Length - currentDist;

                if (Math.Abs(currentSpeed - endSpeed) < 0.01 || distToEnd < 0.001)
                {
                    break;
                }
            }
            return plans;
        }

        /// <summary>
        /// Mirror of CreateAccelerationPlans for braking. Zones are searched from the top boundary
        /// down, and each segment stores a negative acceleration. Braking that would run past the
        /// rail end is cut there, with the speed the remaining length allows.
        /// </summary>
        private List<PosData> CreateDecelerationPlans(
            double startSpeed, double endSpeed, double startTime, double startDist, TransportLine rail)
        {
            List<PosData> plans = new List<PosData>();
            double currentSpeed = startSpeed;
            double currentTime = startTime;
            double currentDist = startDist; // 현재 위치
            double distToEnd = rail.Length - startDist;

            while (currentSpeed > endSpeed + 0.01 && distToEnd > 0.001)
            {
                double currentDeceleration = GetDecelerationForSpeed(currentSpeed);

                double nextBoundaryLimit = endSpeed;
                for (int i = SpeedBoundaries.Length - 1; i >= 0; i--)
                {
                    if (SpeedBoundaries[i] < currentSpeed && SpeedBoundaries[i] > nextBoundaryLimit)
                    {
                        nextBoundaryLimit = SpeedBoundaries[i];
                        break;
                    }
                }

                // 현재 구간에서 이동할 수 있는 범위내에 필요한 거리
                double segmentDist = ((currentSpeed * currentSpeed) - (nextBoundaryLimit * nextBoundaryLimit)) / (2.0 * currentDeceleration);

                // 현재 구간에서 이동할 수 있는 거리가 남은 거리보다 크다면 해당 최대 속도로 도착할 수 없음
                if (segmentDist >= distToEnd)
                {
                    // Cut at the rail end. The speed left is √(v² - 2·d·dist), floored at 0.
                    segmentDist = distToEnd;
                    // v_end_phys^2 = v_start^2 - 2 * decel * distToEnd_segment
                    double speedSquared = (currentSpeed * currentSpeed) - (2.0 * currentDeceleration * distToEnd);
                    nextBoundaryLimit = Math.Sqrt(Math.Max(0, speedSquared));
                }

                // Duration is Δv / d for a constant deceleration within the zone.
                double segmentTime = (currentSpeed - nextBoundaryLimit) / currentDeceleration;

                double segmentEndPos = currentDist + segmentDist; // 레일상 끝 위치

                if (Math.Abs(segmentEndPos - rail.Length) <= 0.001)
                {
                    segmentEndPos = rail.Length;
                }

                plans.Add(new PosData(
                    -currentDeceleration, currentSpeed,
                    currentDist, currentTime,
                    nextBoundaryLimit,
                    segmentEndPos,
                    currentTime + segmentTime,
                    rail.ID));

                currentSpeed = nextBoundaryLimit;
                currentTime += segmentTime;
                currentDist = segmentEndPos;
                distToEnd = rail.Length - currentDist;
            }
            return plans;
        }

        // 가속 거리 계산
        private double CalculateAccelDistance(double startSpeed, double endSpeed)
        {
            // Total distance to accelerate from startSpeed to endSpeed, summed zone by zone, or 0
            // when no speed-up is needed. Example with defaults, from 0 to 3000: 9e6 / 4000 =
            // 2250.
            if (startSpeed >= endSpeed) return 0;
            double totalDist = 0;
            for (double speed = startSpeed; speed < endSpeed - 0.01;)
            {
                var accel = GetAccelerationForSpeed(speed);
                double nextBoundaryLimit = endSpeed;
                foreach (double boundary in SpeedBoundaries)
                {
                    if (boundary > speed && boundary < nextBoundaryLimit)
                    {
                        nextBoundaryLimit = boundary;
                        break;
                    }
                }

                totalDist += (nextBoundaryLimit * nextBoundaryLimit - speed * speed) / (2 * accel);
                speed = nextBoundaryLimit;
            }
            return totalDist;
        }

        // 감속 거리 계산
        private double CalculateDecelDistance(double startSpeed, double endSpeed)
        {
            // Total braking distance from startSpeed down to endSpeed, summed zone by zone from
            // the top, or 0 when startSpeed is not above endSpeed.
            if (startSpeed <= endSpeed) return 0;
            double totalDist = 0;
            for (double speed = startSpeed; speed > endSpeed + 0.01;)
            {
                var decel = GetDecelerationForSpeed(speed);
                double nextBoundaryLimit = endSpeed;
                for (int i = SpeedBoundaries.Length - 1; i >= 0; i--)
                {
                    if (SpeedBoundaries[i] < speed && SpeedBoundaries[i] > nextBoundaryLimit)
                    {
                        nextBoundaryLimit = SpeedBoundaries[i];
                        break;
                    }
                }

                totalDist += (speed * speed - nextBoundaryLimit * nextBoundaryLimit) / (2 * decel);
                speed = nextBoundaryLimit;
            }
            return totalDist;
        }

        // 물리 파라미터 한도 내에서 목표 거리 이동 가능한 최대 속도 계산
        private double CalculateMaxReachableSpeed(double entrySpeed, double exitSpeed, double distance)
        {
            // Bisection, over 30 halvings, for the highest peak whose acceleration and braking
            // distances fit in distance. It searches between max(entry, exit) and Speed and
            // returns the lower bracket. Example with zone rates 2000, entry and exit 0, over
            // 1000: the result converges to about 1414, where 2·v² / 4000 = 1000.
            double minSpeed = Math.Max(entrySpeed, exitSpeed);
            double maxSpeed = Math.Max(minSpeed, Speed);

            for (int i = 0; i < 30; i++)
            {
                double midSpeed = (minSpeed + maxSpeed) / 2.0;
                double reqAccelDist = CalculateAccelDistance(entrySpeed, midSpeed);
                double reqDecelDist = CalculateDecelDistance(midSpeed, exitSpeed);

                if (reqAccelDist + reqDecelDist > distance) // 도달 할수 없음
                {
                    maxSpeed = midSpeed; // 더 낮은 속도
                }
                else 
                {
                    minSpeed = midSpeed; // 더 높은 속도
                }
            }
            return minSpeed;
        }
        #endregion

        #region [Func] Region
        /// <summary>
        /// OHT 회피 및 장애물로 지정 되었을 때 실행
        /// </summary>
        public void AddWaitOht(Time simTime, Oht oht, bool bReserve = false)
        {
            // Adds the calling vehicle to the wait list once. With bReserve, it also schedules
            // RESERVE_WAIT at the end of this vehicle's first plan segment that ends at or after
            // simTime, and sets the waiting vehicle's CanMove to false. A (time, vehicle) pair
            // already stored in IsReserveWait is not scheduled again. Nothing is scheduled when no
            // segment qualifies.
            if (!_lstWaitOht.Contains(oht))
            {
                _lstWaitOht.Add(oht);
            }
            if (bReserve)
            {
                foreach (PosData data in _lstPosData)
                {
                    if (data._endTime >= simTime)
                    {
                        if (IsReserveWait.Item1 == data._endTime && IsReserveWait.Item2 == oht)
                        {
                            return;
                        }
                        
                        var simPort = new SimPort(OHT_EVT.RESERVE_WAIT, oht);
                        IsReserveWait = (data._endTime, oht);
                        oht.CanMove = false;
                        // Scheduled with AddEvent, so it is not tracked in LineCurEvt and ClearEvt
                        // does not withdraw it.
                        EvtCalendar.AddEvent(data._endTime, this, simPort);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the heading of direction against _defaultDir, in degrees.
        /// </summary>
        public void SetAngle(PVector3 direction)
        {
            _angle = GetAngle(_defaultDir, direction);
        }

        public void SetAniAngle(double angle)
        {
            _aniAngle = angle;
        }
        public void ExitZCU(ZCU zcu)
        {
            _lstOccupiedZcu.Remove(zcu);
        }

        #endregion

        #region [Basic Animation Method]
        /// <summary>
        /// Places the vehicle on whatever line its plan puts it at the current time, as that line's
        /// start point plus its direction times the distance. It then updates the drawn heading.
        /// Without a plan, only the base update runs.
        /// </summary>
        public override void UpdateAnimationPos()
        {
            base.UpdateAnimationPos();

            if (this.Line.LineStations.Count >= 0)
            {
                var time = SimEngine.Instance.TimeNow;
                var curPos = ModifyPos4Ani(time);

                if (LstPosData.Count > 0)
                {
                    PosVec3 = curPos.Item1.StartPoint.PosVec3 + curPos.Item1.Direction * curPos.Item2;
                    CalAngle(time);
                }
            }
        }

        /// <summary>
        /// The drawn heading is normally _angle. While the last plan segment ends at either end of
        /// the line, has different start and end angles and covers now, the angle is interpolated
        /// linearly in time. Example: 0 to 90 degrees, a quarter of the way through, gives 22.5,
        /// and AngleInterval becomes 22.5.
        /// </summary>
        public void CalAngle(Time now)
        {
            _aniAngle = _angle;
            if (LstPosData.Count > 0)
            {
                if (IsEqual(LstPosData.Last()._endPos, Line.Length) || IsEqual(LstPosData.Last()._endPos, 0))
                {
                    var startAngle = LstPosData.Last()._startAngle;
                    var endAngle = LstPosData.Last()._endAngle;
                    var startTime = LstPosData.Last()._startTime;
                    var endTime = LstPosData.Last()._endTime;
                    if (startAngle != endAngle && startTime <= now && now <= endTime)
                    {
                        var diffAngle = endAngle - startAngle;
                        var t = (now - startTime) / (endTime - startTime);
                        _aniAngle = startAngle + diffAngle * t;
                        AngleInterval = _aniAngle - startAngle;
                    }
                }
            }
        }
        #endregion

        #region [MATHLAB CODE]
        /// <summary>
        /// Signed angle in degrees between two vectors projected on the YZ plane, folded into [-90,
        /// 90]. For example, 120 becomes 60 and -150 becomes -30, so opposite directions count as
        /// parallel.
        /// </summary>
        public double GetAngleYZ(PVector3 vStart, PVector3 vEnd)
        {
            double cross = vStart.Y * vEnd.Z - vEnd.Y * vStart.Z;
            double dot = vStart.Y * vEnd.Y + vStart.Z * vEnd.Z;
            double angle = Math.Atan2(cross, dot) * 180.0f / Math.PI;
            if (angle > 90)
            {
                angle = 180 - angle;
            }
            else if (angle < -90)
            {
                angle = -180 - angle;
            }
            return angle;
        }

        /// <summary>
        /// Same as GetAngleYZ, but on the XZ plane.
        /// </summary>
        public double GetAngleXZ(PVector3 vStart, PVector3 vEnd)
        {
            double cross = vStart.X * vEnd.Z - vEnd.X * vStart.Z;
            double dot = vStart.X * vEnd.X + vStart.Z * vEnd.Z;
            double angle = Math.Atan2(cross, dot) * 180.0f / Math.PI;
            if (angle > 90)
            {
                angle = 180 - angle;
            }
            else if (angle < -90)
            {
                angle = -180 - angle;
            }
            return angle;
        }

        /// <summary>
        /// Signed XY-plane angle from vStart to vEnd in degrees, in (-180, 180], positive
        /// counter-clockwise. From (0,1) to (1,0) it gives -90.
        /// </summary>
        public double GetAngle(PVector3 vStart, PVector3 vEnd)
        {
            double cross = vStart.X * vEnd.Y - vEnd.X * vStart.Y;
            double dot = vStart.X * vEnd.X + vStart.Y * vEnd.Y;
            return Math.Atan2(cross, dot) * 180.0f / Math.PI;
        }
        #endregion

        #region [Internal and External Evt Method]
        /// <summary>
        /// Handles events this vehicle scheduled for itself. The fired port is removed from
        /// LineCurEvt first, so a later ClearEvt does not look for it in the calendar. Any
        /// exception is logged through ErrorLogger rather than passed on.
        /// </summary>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.InternalFunction(simTime, port);
                LineCurEvt.Remove(port);
                switch (port.PortType)
                {
                    // At a line junction, the next line receives this vehicle through a RECEIVE
                    // port that names the line it came from.
                    case OHT_EVT.JUNCTION_ARRIVE:
                        SimPort curSimPort = new SimPort(SimPort.PORT_INDEX_RECEIVE, (SimObj)this, port.FromNode);
                        port.ToNode.ExternalFunction(simTime, curSimPort);
                        break;

                    case OHT_EVT.ZCU_ENTER:
                        // Exceptions while trying the ZCU are swallowed here, so a failure only
                        // skips this attempt.
                        try
                        {
                            // Follow links end at ZCU, reset and arrival events, before any new
                            // planning happens.
                            if (_followingOht != null)
                            {
                                InitFollow();
                            }
                            CheckEnterZCU(simTime, port.Object as ZCU);
                        }
                        catch { }
                        break;

                    // The vehicle has reached the ZCU's RESET station, so the ZCU's exit handling
                    // runs for it.
                    case OHT_EVT.ZCU_ENTER_RESET:
                        if (_followingOht != null)
                        {
                            InitFollow();
                        }
                        (port.Object as ZCU).ExitProcess(simTime, this);
                        break;

                    case OHT_EVT.CMD_ARRIVE:
                        if(_followingOht != null)
                        {
                            InitFollow();
                        }
                        // An arrival with no command is ignored.
                        if (Command == null)
                        {
                            return;
                        }
                        // The position is synced to the plan before arrival handling.
                        ModifyPos(simTime);
                        ArriveDestinationProcess(simTime);
                        break;

                    // Loading has finished. The command becomes a transferring one, the load node
                    // gets a LOAD port carrying the part, and the vehicle goes UPWARD. The open
                    // log entry is then closed and a DELIVERY entry opened.
                    case OHT_EVT.LOADED:
                        OCS cs = CS as OCS;
                        cs.AddTransferringCommand(simTime, Command);

                        SimPort startSimPort = new SimPort(SimPort.PORT_INDEX_LOAD, Command.Part, this);
                        (Command as OhtCommand).LoadNode.ExternalFunction(simTime, startSimPort);
                        _isLoadedDepart = false;
                        cs.AlarmCompleteLoad(simTime, this);
                        State = Status.UPWARD;

                        RecordEnd();
                        RecordStart(OHT_LOG_TYPE.DELIVERY);
                        break;

                    // Unloading has finished. The first carried entity goes to the unload node
                    // only when the destination has outgoing links; completion is reported either
                    // way.
                    case OHT_EVT.UNLOADED:
                        if (Destination.OutLinkNodes.Count > 0)
                        {
                            SimPort endSimport = new SimPort(SimPort.PORT_INDEX_RECEIVE,
                                EnteredEntities.First(), this);


                            (Command as OhtCommand).UnloadNode.ExternalFunction(simTime, endSimport);
                        }
                        _isLoadedDepart = false;

                        (CS as OCS).AlarmCompleteCommand(simTime, Command);
                        break;
                    // A reserved wait ends. The waiting vehicle, stored as FromNode, leaves the
                    // wait list and gets _MOVE so it can plan again.
                    case OHT_EVT.RESERVE_WAIT:
                        Oht tmpFromOHT = port.FromNode as Oht;
                        _lstWaitOht.Remove(tmpFromOHT);
                        var internalPort = new SimPort(OHT_EVT._MOVE);
                        tmpFromOHT.ExternalFunction(simTime, internalPort);
                        break;
                    // End of a planned stretch: the position is synced and the next stretch is
                    // planned.
                    case OHT_EVT.MOVE:
                        ModifyPos(simTime);
                        MoveProcess_(simTime, Route);
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Handles messages from other nodes. LINE_START restarts planning from the current
        /// position, and _MOVE is sent to wake this vehicle after it has been waiting. Exceptions
        /// are logged rather than passed on.
        /// </summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.ExternalFunction(simTime, port);
                switch (port.PortType)
                {
                    case OHT_EVT.LINE_START:
                        if (LstPosData.Count > 0)
                        {
                            // The position is synced only when a plan exists; without one,
                            // Distance is already current.
                            ModifyPos(simTime);
                        }

                        // Between stations, the line's start point is used as the current station.
                        var curStation = GetCurStation();
                        if(curStation == null) 
                            curStation = this.Line.StartPoint;

                        // Pending tracked events of the old plan are withdrawn before replanning.
                        ClearEvt();
                        CurStation = curStation;

                        // When followers exist and the old plan is still running, the plan is cut
                        // at the destination. Followers then replan against the shortened plan.
                        if (LstFollowOht.Count > 0 &&
                            LstPosData.Count > 0 && LstPosData.Last()._endTime > simTime)
                        {
                            if (_destination is OhtRailLineStation)
                            {
                                OhtRailLineStation destLineStation = _destination as OhtRailLineStation;
                                for (int i = 0; i < LstPosData.Count; i++)
                                {
                                    if (LstPosData[i]._lineid == ModelManager.Instance.SimNodes[destLineStation.Line.ID].ID &&
                                        LstPosData[i]._startPos <= destLineStation.Length &&
                                        LstPosData[i]._endPos >= destLineStation.Length)
                                    {
                                        if (i < LstPosData.Count - 1)
                                        {
                                            LstPosData.RemoveRange(i + 1, LstPosData.Count - i - 1);
                                        }
                                        // A segment that overshoots the destination is replaced by
                                        // a constant-Speed segment that ends exactly at the
                                        // station, lasting (station - start) / Speed.
                                        if (LstPosData[i]._endPos > destLineStation.Length)
                                        {
                                            double timeDiff = ((destLineStation.Length - LstPosData[i]._startPos) /
                                                                Speed);
                                            LstPosData[i] = new PosData(0, Speed, LstPosData[i]._startPos,
                                                                LstPosData[i]._startTime, Speed, destLineStation.Length,
                                                                LstPosData[i]._startTime + (Time)timeDiff, LstPosData[i]._lineid);
                                        }
                                        RequireRefreshLstPosData(simTime);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                OhtRailPoint destPoint = _destination as OhtRailPoint;
                                for (int i = 0; i < LstPosData.Count; i++)
                                {
                                    OhtRailLine line = ModelManager.Instance.SimNodes[LstPosData[i]._lineid] as OhtRailLine;
                                    // For a point destination, the plan is cut before a segment
                                    // that starts at the point or after one that ends at it.
                                    if (line.StartPoint.ID == destPoint.ID && IsEqual(LstPosData[i]._startPos, 0))
                                    {
                                        LstPosData.RemoveRange(i, LstPosData.Count - i);
                                        RequireRefreshLstPosData(simTime);
                                        break;
                                    }
                                    else if (line.EndPoint.ID == destPoint.ID && IsEqual(LstPosData[i]._endPos, line.Length))
                                    {
                                        LstPosData.RemoveRange(i + 1, LstPosData.Count - i - 1);
                                        RequireRefreshLstPosData(simTime);
                                        break;
                                    }
                                }
                            }
                        }
                        // The plan is then dropped entirely; the followers have already replanned
                        // against the truncated version.
                        LstPosData.Clear();

                        // If the current station is a ZCU's STOP station and entry is granted,
                        // CheckEnterZCU has already planned the next move, so nothing more is
                        // done.
                        ZCU zcu = curStation == null ? null : GetZcuFromStation(curStation);
                        if (zcu != null && zcu.CheckStationType(curStation, ZCU_TYPE.STOP) &&
                            CheckEnterZCU(simTime, zcu))
                        {
                            return;
                        }

                        // When the vehicle stands at the end of its line and the route starts on
                        // the line beginning at that end point, that first route line receives the
                        // vehicle before planning.
                        if (Route.First().ID != Line.ID && Route.First().StartPoint.ID == Line.EndPoint.ID && IsEqual(Line.Length, Distance))
                        {
                            SimPort enterSimPort = new SimPort(SimPort.PORT_INDEX_RECEIVE, (SimObj)this, (SimNode)Line);
                            Route[0].ExternalFunction(simTime, enterSimPort);
                        }

                        MoveProcess_(simTime, Route);
                        break;

                    case OHT_EVT._MOVE:
                        // Replans first. CanMove is then true only if the new plan runs past this
                        // vehicle's stored IsReserveWait time, and only then is the blocking
                        // leader forgotten.
                        MoveProcess_(simTime, Route);
                        CanMove = isUpdateLstPosData(IsReserveWait.Item1);
                        if (CanMove)
                        {
                            _blockingOHT = null;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Makes each follower withdraw its tracked events, drop its plan and run MoveProcess_
        /// again from simTime, so that it plans against this vehicle's current plan.
        /// </summary>
        private void RequireRefreshLstPosData(Time simTime)
        {
            for (int i = 0; i < _lstFollowOht.Count; i++)
            {
                Oht oht = _lstFollowOht[i];
                oht.ClearEvt();
                oht.LstPosData.Clear();
                oht.MoveProcess_(simTime, oht.Route);
            }
            return;
        }

        /// <summary>
        /// For each line entering pt, finds the farthest ZCU STOP line station on this vehicle's
        /// Line. If there is none it uses 0 when the line's start point is a STOP station, and -1
        /// otherwise. Every vehicle on the entering line at or past that position then drops its
        /// events and plan and replans.
        /// </summary>
        private void RecursiveRefreshLstPosData(Time simTime, OhtRailPoint pt)
        {
            for (int i = 0; i < pt.InLines.Count; i++)
            {
                OhtRailLine line = pt.InLines[i] as OhtRailLine;
                double longestStation = -1;
                for (int j = Line.LineStations.Count - 1; j >= 0; j--)
                {
                    OhtRailLineStation st = Line.LineStations[j] as OhtRailLineStation;
                    if (st.Zcu != null && st.Zcu.CheckStationType(st, ZCU_TYPE.STOP))
                    {
                        longestStation = Line.LineStations[j].Length;
                        break;
                    }
                }

                if (longestStation == -1)
                {
                    OhtRailPoint endPoint = Line.StartPoint as OhtRailPoint;
                    if (endPoint.Zcu != null && endPoint.Zcu.CheckStationType(endPoint, ZCU_TYPE.STOP))
                    {
                        longestStation = 0;
                    }
                }

                for (int j = 0; j < line.LstOht.Count; j++)
                {
                    var posInfo = line.LstOht[j].GetCurrentPos(simTime);
                    if (longestStation <= posInfo.Item2)
                    {
                        line.LstOht[j].ClearEvt();
                        line.LstOht[j].LstPosData.Clear();
                        line.LstOht[j].MoveProcess_(simTime, line.LstOht[j].Route);
                    }
                }
            }
        }

        /// <summary>
        /// True when the plan has a segment that ends after simTime, meaning the vehicle is still
        /// following its plan at that time.
        /// </summary>
        public bool isUpdateLstPosData(Time simTime)
        {
            if (LstPosData.Count > 0 && LstPosData.Last()._endTime > simTime)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries to enter a ZCU. On success it runs the ZCU's entry, records the ZCU as held,
        /// clears the blocking ZCU, plans the next move and returns true. Otherwise it marks the
        /// ZCU as blocking and reserves a place in it. If the first vehicle in the ZCU's list is
        /// not busy, that vehicle is asked to move away through MoveBlockIdleOht.
        /// </summary>
        public bool CheckEnterZCU(Time simTime, ZCU zcu)
        {
            if (zcu.IsEnter(this))
            {
                zcu.EnterProcess(simTime, this);
                if (!_lstOccupiedZcu.Contains(zcu))
                {
                    _lstOccupiedZcu.Add(zcu);
                }
                _blockingZCU = null;
                MoveProcess_(simTime, Route);
                return true;
            }
            else
            {
                
                _blockingZCU = zcu;
                zcu.AddReservation(this);
                if (!zcu.LstOht.First().IsBusy)
                {
                    zcu.LstOht.First().MoveBlockIdleOht(simTime);
                }
            }
            return false;
        }

        /// <summary>
        /// A planner based on acceleration profiles. It trims passed route stations, Route lines
        /// and finished segments, plans to the last route station, and cuts that plan at the first
        /// STOP station of a ZCU not already held. It then adapts the plan to the vehicle ahead
        /// through CalFollowingPlan, one leader segment at a time. Finally it schedules ZCU_ENTER,
        /// JUNCTION_ARRIVE, ZCU_ENTER_RESET, and CMD_ARRIVE or MOVE, and wakes waiting vehicles.
        /// </summary>
        private void MoveProcess_추종제어(Time simTime, List<TransportLine> lstLines, double curSpeed)
        {
            double lineLength;
            if (ID == 3)
            {
                String tmp = " ~~~ ";
                Time t = simTime;
                Console.WriteLine(tmp + t.ToString());
            }
            // Nothing is done while the current plan is still running.
            if (LstPosData.Count > 0 && (LstPosData.Last()._endTime) > simTime)
            {
                return;
            }
            ModifyPos(simTime);

            // Removes route stations behind the vehicle. A line station on the current line behind
            // Distance is removed with everything before it; one exactly at Distance stays as the
            // new first entry. Points are handled the same way, using the line ends.
            for (int i = LstRouteStation.Count - 1; i >= 0; i--)
            {
                OhtRailLineStation routeStation = LstRouteStation[i] as OhtRailLineStation;
                if (routeStation != null)
                {
                    if (routeStation.Line.ID != Line.ID)
                    {
                        continue;
                    }
                    else
                    {
                        if (routeStation.Length < Distance)
                        {
                            for (int j = i; j >= 0; j--)
                            {
                                LstRouteStation.RemoveAt(j);
                            }
                            break;
                        }
                        else if (routeStation.Length == Distance)
                        {
                            for (int j = i - 1; j >= 0; j--)
                            {
                                LstRouteStation.RemoveAt(j);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    OhtRailPoint routePoint = LstRouteStation[i] as OhtRailPoint;
                    if (routePoint != null)
                    {
                        if (Line.EndPoint.ID == routePoint.ID && Line.Length == Distance)
                        {
                            for (int j = i - 1; j >= 0; j--)
                            {
                                LstRouteStation.RemoveAt(j);
                            }
                            break;
                        }
                        else if (Line.StartPoint.ID == routePoint.ID && 0 == Distance)
                        {
                            for (int j = i - 1; j >= 0; j--)
                            {
                                LstRouteStation.RemoveAt(j);
                            }
                            break;
                        }
                        else if (Line.StartPoint.ID == routePoint.ID && 0 < Distance)
                        {
                            for (int j = i; j >= 0; j--)
                            {
                                LstRouteStation.RemoveAt(j);
                            }
                            break;
                        }
                    }
                }
            }

            // Route lines before the current line are dropped, so the current line is Route[0].
            for (int i = Route.Count - 1; i >= 0; i--)
            {
                if (Route[i].ID == Line.ID)
                {
                    for (int j = i - 1; j >= 0; j--)
                    {
                        Route.RemoveAt(j);
                    }
                    break;
                }
            }

            // Segments that finished by simTime are removed.
            for (int i = LstPosData.Count - 1; i >= 0; i--)
            {
                if (LstPosData[i]._endTime <= simTime)
                {
                    LstPosData.RemoveAt(i);
                }
            }


            if (LstPosData.Count > 0 && LstPosData.Last()._endTime > simTime)
            {
                return;
            }

            // At the end of a line with more stations ahead, the route line starting at this
            // line's end point receives the vehicle first.
            if (LstRouteStation.Count > 1)
            {
                var curDistance = Distance;
                if (curDistance.Equals(Line.Length))
                {

                    TransportLine newLine = null;
                    foreach (var line in Route)
                    {
                        if (line.StartPoint.ID == this.Line.EndPoint.ID)
                        {
                            newLine = line;
                            break;
                        }
                    }

                    SimPort simPort = new SimPort(SimPort.PORT_INDEX_RECEIVE, (SimObj)this, (SimNode)this.Line);
                    newLine.ExternalFunction(simTime, simPort);
                }
            }

            _idealPlan.Clear();
            var lineStation = LstRouteStation.Last() as OhtRailLineStation;
            // Plans to the last route station's position, or to the end of the last line when that
            // station is a point, with the trip ending at speed 0.
            lineLength = lineStation != null ? lineStation.Length : lstLines.Last().Length;
            _idealPlan = CreateMovementPlan(
                lstLines,
                Distance,
                lineLength,
                curSpeed, 0, (double)simTime, 0);

            LstPosData = new List<PosData>(_idealPlan);

            // Holds (station, whether its ZCU was already blocking, ZCU) for the first STOP
            // station of a ZCU not yet held.
            var blockedZcu = ((Station)null, false, (ZCU)null);
            for (int i = 0; i < LstRouteStation.Count; i++)
            {
                var lastSt = LstRouteStation[i];
                ZCU zcu = GetZcuFromStation(lastSt);


                if (zcu == null || _lstOccupiedZcu.Contains(zcu))
                {
                    continue;
                }

                // While a ZCU is blocking, only that ZCU's STOP station is accepted; any other ZCU
                // prints an error and ends planning.
                if (_blockingZCU != null)
                {
                    if (zcu.ID == _blockingZCU.ID)
                    {
                        if (!zcu.CheckStationType(lastSt, ZCU_TYPE.STOP))
                        {
                            continue;
                        }
                        blockedZcu = (lastSt, true, zcu);
                        break;
                    }
                    else
                    {
                        Console.WriteLine("Error in MoveProcess_");
                        return;
                    }
                }
                else if (zcu.CheckStationType(lastSt, ZCU_TYPE.STOP))
                {
                    blockedZcu = (lastSt, false, zcu);
                    break;
                }
            }

            // Last 단계 MoveProcess Block 되어 있는 Zcu까지 재 계산 
            if (blockedZcu.Item1 != null)
            {
                Station station = blockedZcu.Item1;
                List<TransportLine> rebuildedLstLines = new List<TransportLine>();
                foreach (var line in lstLines)
                {
                    rebuildedLstLines.Add(line);
                    if (station is OhtRailLineStation && (station as OhtRailLineStation).Line.ID == line.ID)
                    {
                        break;
                    }
                    else if (station is OhtRailPoint && (station as OhtRailPoint).ID == line.EndPoint.ID)
                    {
                        break;
                    }
                    else if (station is OhtRailPoint && (station as OhtRailPoint).ID == line.StartPoint.ID)
                    {
                        break;
                    }
                }

                var lastLineStation = station as OhtRailLineStation;
                double rebuildedLineLen = lastLineStation != null ? lastLineStation.Length :
                    rebuildedLstLines.Last().EndPoint.ID == station.ID ? rebuildedLstLines.Last().Length : 0;

                LstPosData = CreateMovementPlan(rebuildedLstLines, Distance, rebuildedLineLen, curSpeed, 0, (double)simTime, 0);

                // When the ZCU was not already blocking, trailing braking segments are removed, so
                // the plan ends before braking starts. ZCU_ENTER is scheduled at that point.
                if (!blockedZcu.Item2)
                {
                    for (int i = LstPosData.Count - 1; i >= 0; i--)
                    {
                        if (LstPosData[i]._celerate >= 0)
                        {
                            break;
                        }
                        LstPosData.RemoveAt(i);
                    }
                }
            }

            // Vehicle ahead along the route, if any. Its plan segments are turned into a following
            // plan one at a time, starting from the state this vehicle has reached.
            var followPosPosData = GetFOhtBeforeStation(simTime);
            bool bIsFollowProc = false;
            if (followPosPosData != null)
            {
                var newLstPosData = new List<PosData>();
                var FOHTinitData = (Line, Distance, GetCurSpeed(simTime), (double)simTime);

                for (int i = 0; i < followPosPosData.LstPosData.Count; i++)
                {
                    PosData pd = followPosPosData.LstPosData[i];
                    if (FOHTinitData.Item4 < (double)pd._endTime)
                    {
                        newLstPosData.AddRange(CalFollowingPlan((Time)FOHTinitData.Item4, pd, FOHTinitData));
                        if (newLstPosData.Count > 0)
                        {
                            FOHTinitData = (ModelManager.Instance.SimNodes[newLstPosData.Last()._lineid] as GuidedLine, 
                                                newLstPosData.Last()._endPos, newLstPosData.Last()._endSpeed, newLstPosData.Last()._endTime);
                        }
                        else if (newLstPosData.Count == 0)
                        {
                            // There is no following plan for this leader segment. While this
                            // vehicle is stopped and segments remain, it waits until that segment
                            // ends; otherwise it drops its plan and waits on the leader.
                            if (i < followPosPosData.LstPosData.Count - 1 && FOHTinitData.Item3 == 0)
                            {
                                FOHTinitData.Item4 = (double)pd._endTime;
                            }
                            else
                            {
                                LstPosData.Clear();
                                _blockingOHT = followPosPosData;
                                followPosPosData.AddWaitOht((Time)FOHTinitData.Item4,  this);
                                return;
                            }
                        }
                    }
                }

                if (newLstPosData.Count == 0)
                {
                    // The leader is stopped, so the plan goes over the route lines from the
                    // current one to the leader's line. It ends at the leader's position minus its
                    // braking distance, the vehicle length and the safety gap.
                    if (followPosPosData.GetCurSpeed(simTime) == 0)
                    {
                        List<TransportLine> tmpLstLines = new List<TransportLine>();
                        bool bLink = false;
                        for (int i = 0; i < lstLines.Count; i++)
                        {
                            var route = lstLines[i];
                            if (route.ID == Line.ID)
                            {
                                tmpLstLines.Add(route);
                                if(route.ID == followPosPosData.Line.ID)
                                    break;
                                bLink = true;
                            }
                            if (bLink)
                            {
                                tmpLstLines.Add(route);
                                if (route.ID == followPosPosData.Line.ID)
                                    break;
                            }

                        }
                        var decel = GetDecelerationForSpeed(followPosPosData.GetCurSpeed(simTime));
                        var decelLen = ((followPosPosData.GetCurSpeed(simTime) * followPosPosData.GetCurSpeed(simTime)) / (2 * decel)) + (Size.Y + _minDistance);

                        LstPosData = CreateMovementPlan(tmpLstLines, Distance, followPosPosData.Distance - decelLen, FOHTinitData.Item3, 0, (double)simTime, 0);
                        if (LstPosData.Count == 0)
                        {
                            _blockingOHT = followPosPosData;
                            followPosPosData.AddWaitOht(simTime, this);
                            return;
                        }

                        bIsFollowProc = true;
                    }
                }
                else if (newLstPosData.Count > 0)
                {
                    uint prevLineID = newLstPosData.Last()._lineid;
                    double prevEndPos = newLstPosData.Last()._endPos;
                    double prevEndSpeed = newLstPosData.Last()._endSpeed;

                    for (int i = LstPosData.Count - 1; i >= 0; i--)
                    {
                        if (LstPosData[i]._lineid == prevLineID)
                        {
                            if (LstPosData[i]._endPos < prevEndPos)
                            {
                                break;
                            }
                            double prevStartSpeed = LstPosData[i]._startSpeed;
                            double acc = LstPosData[i]._celerate;

                            // The follow plan is taken when its end speed squared is below start
                            // speed² + 2·acc·prevEndPos, computed from this vehicle's own segment
                            // on that line. Otherwise the route is replanned to that position,
                            // with the square root of that value as the exit speed.
                            if (prevEndSpeed * prevEndSpeed < (prevStartSpeed * prevStartSpeed) + 2 * acc * prevEndPos)
                            {
                                LstPosData = newLstPosData;
                                bIsFollowProc = true;
                                break;
                            }
                            else
                            {
                                List<TransportLine> tmpLstLines = new List<TransportLine>();
                                foreach (var route in lstLines)
                                {
                                    tmpLstLines.Add(route);
                                    if (prevLineID == route.ID)
                                        break;
                                }
                                LstPosData = CreateMovementPlan(tmpLstLines, newLstPosData[0]._startPos, prevEndPos,
                                    newLstPosData[0]._startSpeed, Math.Sqrt((prevStartSpeed * prevStartSpeed) + 2 * acc * prevEndPos), (double)simTime, 0);

                                bIsFollowProc = true;
                                break;
                            }
                        }
                    }
                }
            }

            bool isPass = false;
            // ZCU_ENTER is scheduled at the end of the plan only when the stop came from a ZCU
            // that was not yet blocking and no following plan replaced it.
            if (!bIsFollowProc && blockedZcu.Item1 != null && !blockedZcu.Item2)
            {
                SimPort simPort = new SimPort(OHT_EVT.ZCU_ENTER, null, null, blockedZcu.Item3);
                EvtCalendar.AddEvent(LstPosData.Last()._endTime, this, simPort);
                isPass = true;
            }

            // A JUNCTION_ARRIVE is scheduled at the start of each segment whose line differs from
            // the segment before.
            for (int i = 0; i < LstPosData.Count; i++)
            {
                if (i > 0 && LstPosData[i - 1]._lineid != LstPosData[i]._lineid)
                {
                    OhtRailLine prevLine = ModelManager.Instance.SimNodes[LstPosData[i - 1]._lineid] as OhtRailLine;
                    OhtRailLine curLine = ModelManager.Instance.SimNodes[LstPosData[i]._lineid] as OhtRailLine;
                    SimPort simPort = new SimPort(OHT_EVT.JUNCTION_ARRIVE, prevLine, curLine, this);
                    EvtCalendar.AddEvent(LstPosData[i]._startTime, this, simPort);
                }
            }


            for (int i = 0; i < LstRouteStation.Count; i++)
            {
                var routeStation = LstRouteStation[i];
                // The first station, when it is at or behind the vehicle, and the current line's
                // start point are not checked for RESET events.
                if ((i == 0 &&
                    routeStation is OhtRailLineStation && (routeStation as OhtRailLineStation).Length <= Distance)
                    || (routeStation is OhtRailPoint && (routeStation as OhtRailPoint).ID == this.Line.StartPoint.ID)) { continue; }

                ZCU zcu = GetZcuFromStation(routeStation);
                if (zcu != null && zcu.CheckStationType(routeStation, ZCU_TYPE.RESET))
                {
                    if (routeStation is OhtRailLineStation)
                    {
                        var station = routeStation as OhtRailLineStation;
                        var line = (routeStation as OhtRailLineStation).Line as OhtRailLine;
                        for (int j = 0; j < LstPosData.Count; j++)
                        {
                            var pos = LstPosData[j];
                            if (pos._lineid == line.ID &&
                                    station.Length >= pos._startPos && station.Length <= pos._endPos)
                            {
                                // The event time is when the segment's motion reaches the
                                // station's position.
                                var time = GetPassTime(pos, station.Length);
                                SimPort simPort = new SimPort(OHT_EVT.ZCU_ENTER_RESET, null, null, zcu);
                                EvtCalendar.AddEvent(time, this, simPort);
                            }
                        }
                    }
                    else if (routeStation is OhtRailPoint)
                    {
                        var point = routeStation as OhtRailPoint;
                        for (int j = 0; j < LstPosData.Count; j++)
                        {
                            var pos = LstPosData[j];
                            if ((ModelManager.Instance.SimNodes[pos._lineid] as TransportLine).EndPoint.ID == point.ID)
                            {
                                var time = pos._endTime;
                                SimPort simPort = new SimPort(OHT_EVT.ZCU_ENTER_RESET, null, null, zcu);
                                EvtCalendar.AddEvent(time, this, simPort);
                            }
                        }
                    }
                }
            }

            if (LstPosData.Count > 0)
            {
                // Arrival is scheduled only if the plan reaches the end of _idealPlan and that end
                // is the destination line station or the end of the last line. An unfinished plan
                // gets a MOVE instead, unless ZCU_ENTER was already scheduled.
                if (LstPosData.Last()._lineid == _idealPlan.Last()._lineid &&
                    IsEqual(LstPosData.Last()._endPos, _idealPlan.Last()._endPos))
                {
                    //만약 도착 지점이 라인형 스테이션이라면
                    if ((Destination as OhtRailLineStation) != null)
                    {
                        var destLineStation = _destination as OhtRailLineStation;
                        if (lstLines.Last().ID == LstPosData.Last()._lineid &&
                            IsEqual(LstPosData.Last()._endPos, destLineStation.Length))
                        {
                            SimPort simPort = new SimPort(OHT_EVT.CMD_ARRIVE, this, LstRouteStation.Last());
                            EvtCalendar.AddEvent(LstPosData.Last()._endTime, this, simPort);
                        }
                    }
                    else if (lstLines.Last().ID == LstPosData.Last()._lineid &&
                             IsEqual(LstPosData.Last()._endPos, lstLines.Last().Length))
                    {
                        SimPort simPort = new SimPort(OHT_EVT.CMD_ARRIVE, this, LstRouteStation.Last());
                        EvtCalendar.AddEvent(LstPosData.Last()._endTime, this, simPort);
                    }
                }
                else
                {
                    if (!isPass)
                    {
                        SimPort simPort = new SimPort(OHT_EVT.MOVE);
                        EvtCalendar.AddEvent(LstPosData.Last()._endTime, this, simPort);
                    }
                }

                // 대기자 처리 완료후 삭제
                foreach (Oht oht in _lstWaitOht)
                {
                    var internalPort = new SimPort(OHT_EVT._MOVE);
                    oht.ExternalFunction(simTime, internalPort);
                }
                _lstWaitOht.Clear();
            }
        }

        /// <summary>
        /// Moves this vehicle out of the way. Unless it already holds a READY command, its bay's
        /// bumping flag is set when the vehicle is listed there as false, and the OCS assigns it a
        /// ready command.
        /// </summary>
        private void MoveBlockIdleOht(Time simTime)
        {
            OCS cs = CS as OCS;
            Bay targetBay = FactoryManager.Instance.Bays[Bay];

            if (Command != null)
            {
                if(Command.CmdType.ToString() == COMMAND_TYPE.READY.ToString())
                {
                    return;
                }
            }

            // The bumping flag is only turned on for a vehicle that already has an entry in the
            // bay.
            if (targetBay.BumpingVehicles.ContainsKey(this._name) &&
                (targetBay.BumpingVehicles[this._name] == false))
            {
                targetBay.BumpingVehicles[this._name] = true;
            }
            cs.AssignReadyCommand(this, simTime);
        }

        
        /// <summary>
        /// Busy share of simulation time: retrieve, delivery and park intervals, with rest
        /// excluded.
        /// </summary>
        public override double GetUtilization()
        {
            return GetRetriveRatio() + GetDeliveryRatio() + GetGoToParkRatio();
        }
        #endregion

        #region [Follow Oht Region Method]

        /// <summary>
        /// Finds the nearest vehicle ahead along Route and the point dSafeLen behind it. On
        /// Route[0], the line's list is scanned from the last index until this vehicle is found,
        /// and the entry just before it is taken; on later lines, the last entry that is not this
        /// vehicle is taken. The point comes from the leader's plan on that line and is walked back
        /// through earlier lines when negative. Example: leader at 300 on Route[2], dSafeLen 1000
        /// and Route[1] of 2000 give (leader, 1, 1300). The result is (null, -1, 0) when no vehicle
        /// is found.
        /// </summary>
        private (Oht, int, double) GetFOhtData(Time simTime, double dSafeLen)
        {
            var returnData = (fOht: (Oht)null, routeLine: -1, fPos: 0.0);
            var possibleFOht = (fOht: (Oht)null, routeLine: -1);

            for (int i = 0; i < Route.Count; i++)
            {
                var line = Route[i] as OhtRailLine;
                bool isFind = false;
                for (int j = line.LstOht.Count - 1; j >= 0; j--)
                {
                    if (i == 0)
                    {
                        if (line.LstOht[j].ID == ID)
                        {
                            isFind = true;
                            continue;
                        }
                        else
                        {
                            if (!isFind) continue;
                            possibleFOht = (line.LstOht[j], i);
                            break;
                        }
                    }
                    else
                    {
                        if (line.LstOht[j].ID != ID)
                        {
                            possibleFOht = (line.LstOht[j], i);
                            break;
                        }
                    }
                }
                if (possibleFOht.fOht != null)
                {
                    break;
                }
            }
            if (possibleFOht.fOht != null)
            {
                double fPos = possibleFOht.fOht.GetCurrentPos(simTime).Item2 - dSafeLen;
                bool bStart = false;
                for (int j = 0; j < possibleFOht.fOht.LstPosData.Count; j++)
                {
                    PosData pd = possibleFOht.fOht.LstPosData[j];
                    if (pd._lineid == Route[possibleFOht.routeLine].ID)
                    { bStart = true; }
                    if (bStart)
                    {
                        if (simTime < pd._startTime)
                        {
                            fPos = pd._startPos - dSafeLen;
                            break;
                        }
                        else if (simTime >= pd._startTime && simTime <= pd._endTime)
                        {
                            // A leader segment in progress is extrapolated at the leader's Speed,
                            // not from the segment's own speeds.
                            fPos = pd._startPos + possibleFOht.fOht.Speed * (double)(simTime - pd._startTime) - dSafeLen;
                            break;
                        }
                    }
                }
                if (fPos > 0)
                {
                    returnData = (possibleFOht.fOht, possibleFOht.routeLine, fPos);
                }
                else
                {
                    if (possibleFOht.routeLine == 0)
                    {
                        returnData = (possibleFOht.fOht, 0, 0);
                    }
                    else
                    {
                        for (int i = possibleFOht.routeLine - 1; i >= 0; i--)
                        {
                            fPos += Route[i].Length;
                            if (fPos > 0 && fPos < Route[i].Length)
                            {
                                returnData = (possibleFOht.fOht, i, fPos);
                                break;
                            }
                        }
                    }
                }
            }
            return returnData;
        }

        /// <summary>
        /// Main planning step, run when the previous plan has ended. It syncs Distance, removes
        /// passed route stations, finds the next ZCU STOP or RESET station or the final station,
        /// and looks for a vehicle ahead within that distance. With a leader it follows the leader;
        /// otherwise it drives straight to the target. Waiting vehicles are woken afterwards if a
        /// running plan came out.
        /// </summary>
        private void MoveProcess_(Time simTime, List<TransportLine> lstLines)
        {
            // Plans are appended to LstPosData, so returning while a plan still runs keeps
            // repeated MOVE and _MOVE messages from stacking plans.
            if (LstPosData.Count > 0 && LstPosData.Last()._endTime > simTime)
            {
                return;
            }

            // The follow link from the last plan is dropped; PlanRouteFollowingLeader creates a
            // new one when needed.
            if (_followingOht != null)
            {
                InitFollow();
            }

            ModifyPos(simTime);
            CleanupPassedRoutes(simTime);

            var criticalPoint = FindNextCriticalPoint();
            var obstacleInfo = FindObstacle(simTime, criticalPoint.Item2);

            if (obstacleInfo.Item1 != null)
            {
                PlanRouteFollowingLeader(simTime, obstacleInfo, criticalPoint.Item2, criticalPoint);
            }
            else
            {
                PlanRouteAtTarget(simTime, criticalPoint);
            }

            ProcessWaitOht(simTime);
        }

        /// <summary>
        /// Removes leading route stations up to the one before the first station still ahead. A
        /// line station counts as ahead when it is on the current line at or past Distance; a point
        /// counts when it is the current line's end point. Example: [P1, a station on another line,
        /// end point of the current line] keeps only the end point.
        /// </summary>
        private void CleanupPassedRoutes(Time simTime)
        {
            int removeCount = -1;

            for (int i = 0; i < LstRouteStation.Count; i++)
            {
                var routeStation = LstRouteStation[i];

                if (routeStation is OhtRailLineStation lineStation)
                {
                    if (lineStation.Line.ID == Line.ID && lineStation.Length >= Distance)
                    {
                        break;
                    }
                    removeCount = i;
                }
                else if (routeStation is OhtRailPoint point)
                {
                    if (Line.EndPoint.ID == point.ID && Line.Length >= Distance)
                    {
                        break;
                    }
                    removeCount = i;
                }
            }

            if (removeCount >= 0)
            {
                LstRouteStation.RemoveRange(0, removeCount + 1);
            }

            removeCount = -1;
        }

        /// <summary>
        /// Walks the route stations, adding up the distance from the vehicle to each one. It
        /// returns the first station that is a ZCU STOP or RESET station (STOP wins if a station is
        /// both), otherwise the last station with state NULL. Example: at 200 on a 1000 line, with
        /// stations [this line's end point, STOP station at 300 on the next line], the result is
        /// that station at 800 + 300 = 1100. The result is (null, 0, null, NULL) when nothing
        /// qualifies.
        /// </summary>
        private (Station station, double distToStation, ZCU zcu, ZCU_TYPE state) FindNextCriticalPoint()
        {
            int nextRouteIdx = 0;
            double prevLength = 0;
            double accumulatedDist = 0;

            for (int i = 0; i < LstRouteStation.Count; i++)
            {
                var station = LstRouteStation[i];

                if (i == 0)
                {
                    if (station is OhtRailLineStation lineStation)
                    {
                        accumulatedDist += lineStation.Length - Distance;
                        prevLength = lineStation.Length;
                    }
                    else if (station.ID == Line.EndPoint.ID)
                    {
                        accumulatedDist += Line.Length - Distance;
                        prevLength = 0;
                        nextRouteIdx++;
                    }
                    else if (station.ID == Line.StartPoint.ID)
                    {
                        accumulatedDist += 0;
                        prevLength = 0;
                    }
                    // A first station at the vehicle's own position is skipped, so the vehicle
                    // does not target the place it already stands on.
                    if (IsEqual(accumulatedDist, 0)) continue;
                }
                else
                {
                    if (station is OhtRailPoint)
                    {
                        // Reaching a point adds the rest of the route line being followed.
                        // nextRouteIdx assumes Route[0] is the current line.
                        accumulatedDist += Route[nextRouteIdx].Length - prevLength;
                        prevLength = 0;
                        nextRouteIdx++;
                    }
                    else
                    {
                        accumulatedDist += station.Length - prevLength;
                        prevLength = station.Length;
                    }
                }

                ZCU zcu = null;
                if (station is OhtRailLineStation railStation)
                {
                    zcu = railStation.Zcu;
                }
                else if (station is OhtRailPoint point)
                {
                    zcu = point.Zcu;
                }

                bool isZCUStop = zcu != null && zcu.CheckStationType(station, ZCU_TYPE.STOP);
                bool isZCUReset = zcu != null && zcu.CheckStationType(station, ZCU_TYPE.RESET);
                bool isLastStation = (i == LstRouteStation.Count - 1);

                if (isZCUStop)
                {
                    return (station, accumulatedDist, zcu, ZCU_TYPE.STOP);
                }
                if (isZCUReset)
                {
                    return (station, accumulatedDist, zcu, ZCU_TYPE.RESET);
                }
                if (isLastStation)
                {
                    return (station, accumulatedDist, zcu, ZCU_TYPE.NULL);
                }
            }
            return (null, 0, null, ZCU_TYPE.NULL);
        }

        /// <summary>
        /// Finds the vehicle ahead that limits travel within limitDistance. If another vehicle
        /// comes before this one in the current line's list, that vehicle is checked; otherwise
        /// later Route lines are scanned until one holds a vehicle, and the last in its list is
        /// taken. A leader already on another line is counted at the end of the line it was found
        /// on. If the gap minus Size.Y + _minDistance is at least limitDistance the result is
        /// (null, 0); otherwise it is the leader and that reduced gap, which may be negative.
        /// Example: spacing 1500, limit 3000 and a leader 4000 ahead give (leader, 2500).
        /// </summary>
        private (Oht foht, double followDist) FindObstacle(Time simTime, double limitDistance)
        {
            double requiredDist = Size.Y + _minDistance;
            Oht leader = null;
            double distToLeader = 0;

            var curLine = Line as OhtRailLine;
            var myIdx = curLine.LstOht.IndexOf(this);

            if (myIdx > 0)
            {
                leader = curLine.LstOht[myIdx - 1];
                var leaderPosInfo = leader.GetCurrentPos(simTime);
                double leaderPos = leaderPosInfo.Item2;
                if (leaderPosInfo.Item1.ID != curLine.ID)
                {
                    leaderPos = curLine.Length;
                }

                distToLeader = leaderPos - Distance;
                if (distToLeader - requiredDist >= limitDistance)
                {
                    return (null, 0);
                }
            }
            else
            {
                distToLeader += (curLine.Length - Distance);
                int startRouteIdx = Route.FindIndex(r => r.ID == curLine.ID) + 1;
                for (int i = startRouteIdx; i < Route.Count; i++)
                {
                    if (distToLeader - requiredDist >= limitDistance)
                    {
                        return (null, 0);
                    }

                    var line = Route[i] as OhtRailLine;
                    if (line.LstOht.Count > 0)
                    {
                        leader = line.LstOht.Last();
                        var leaderPosInfo = leader.GetCurrentPos(simTime);
                        double leaderPos = leaderPosInfo.Item2;
                        if (leaderPosInfo.Item1.ID != line.ID)
                        {
                            leaderPos = line.Length;
                        }

                        distToLeader += leaderPos;
                        if (distToLeader - requiredDist >= limitDistance)
                        {
                            return (null, 0);
                        }
                        break;
                    }
                    else
                    {
                        distToLeader += line.Length;
                    }
                }
            }

            // A gap equal to the required spacing within tolerance is snapped to exactly 0, which
            // PlanRouteFollowingLeader treats as a reason to wait when the leader is idle.
            double followDist = IsEqual(distToLeader, requiredDist) ? 0 : (distToLeader - requiredDist);
            return (leader, followDist);
        }

        /// <summary>
        /// With nothing in the way, appends constant-Speed segments covering distToStation along
        /// Route, with a JUNCTION_ARRIVE at each line crossed. At the target it schedules ZCU_ENTER
        /// for a STOP station, or ZCU_ENTER_RESET plus MOVE for a RESET station. CMD_ARRIVE is
        /// added only when the target is the last route station. Example at Speed 1000 with 700
        /// left on Route[0] and a target 1100 away: 700 in 0.7 s, a junction event, then 400 on
        /// Route[1] in 0.4 s.
        /// </summary>
        private void PlanRouteAtTarget(Time simTime, (Station station, double distToStation, ZCU zcu, ZCU_TYPE state) targetInfo)
        {
            double initDist = targetInfo.distToStation;
            Time currentSimTime = simTime;

            for (int i = 0; i < Route.Count; i++)
            {
                if (initDist <= 0)
                {
                    break;
                }
 
                double startPos = (i == 0) ? Distance : 0;
                double remainingRouteLength = Route[i].Length - startPos;
                double travelDist = (initDist < remainingRouteLength) ? initDist : remainingRouteLength;
                double travelTime = travelDist / Speed;

                if (!IsEqual(travelDist, 0))
                {
                    PosData posData = new PosData(0, Speed, startPos, (double)currentSimTime, Speed, startPos + travelDist, (double)currentSimTime + travelTime, Route[i].ID);
                    LstPosData.Add(posData);
                    currentSimTime = LstPosData.Last()._endTime;
                }

                bool bEqualStation = IsEqual(initDist, remainingRouteLength);
                // The target lies beyond this line, so the vehicle crosses into the next route
                // line.
                if (i < Route.Count - 1 && initDist > remainingRouteLength && !bEqualStation)
                {
                    var myLine = Route[i] as OhtRailLine;
                    var neanexLine = Route[i + 1] as OhtRailLine;
                    SimPort simPort = new SimPort(OHT_EVT.JUNCTION_ARRIVE, myLine, neanexLine, this);
                    AddEvt(currentSimTime, simPort);
                }
                else if (initDist < remainingRouteLength || bEqualStation)
                {
                    if (targetInfo.state == ZCU_TYPE.STOP)
                    {
                        SimPort simPort = new SimPort(OHT_EVT.ZCU_ENTER, null, null, targetInfo.zcu);
                        AddEvt(LstPosData.Last()._endTime, simPort);
                    }
                    else if (targetInfo.state == ZCU_TYPE.RESET)
                    {
                        SimPort simPort = new SimPort(OHT_EVT.ZCU_ENTER_RESET, null, null, targetInfo.zcu);
                        AddEvt(LstPosData.Last()._endTime, simPort);

                        SimPort simPort2 = new SimPort(OHT_EVT.MOVE);
                        AddEvt(LstPosData.Last()._endTime, simPort2);
                    }

                    // For a STOP or RESET target that is not the last route station, no arrival is
                    // scheduled.
                    if (targetInfo.station.ID != LstRouteStation.Last().ID)
                    {
                        break;
                    }

                    SimPort simPortArrive = new SimPort(OHT_EVT.CMD_ARRIVE, this, LstRouteStation.Last());
                    AddEvt(LstPosData.Last()._endTime, simPortArrive);

                    return;
                }
                initDist -= remainingRouteLength;
            }
        }

        /// <summary>
        /// Plans travel behind leaderOht. A negative gap makes this vehicle wait, with a reserved
        /// wake-up at the end of the leader's first running segment if there is one. A leader with
        /// no plan is approached at Speed up to the gap, ending in a MOVE. Otherwise the leader's
        /// segments become a timeline of (distance, start, end) chunks. Idle time before a leader
        /// segment lets the gap close, each leader segment lets this vehicle move Speed × its
        /// duration, and all travel is capped at limitLen.
        /// </summary>
        private void PlanRouteFollowingLeader(Time simTime,
            (Oht foht, double followDist) obstacleInfo, double limitLen,
            (Station station, double distToStation, ZCU zcu, ZCU_TYPE state) targetInfo)
        {
            double followDistLeaderCalc = obstacleInfo.followDist; //leader oht앞까지 (차량길이,안전거리 포함) 총거리
            Oht leaderOht = obstacleInfo.foht;
            if (followDistLeaderCalc < 0)
            {
                _blockingOHT = leaderOht;
                leaderOht.AddWaitOht(simTime, this,true);
                return;
            }
            // With a zero gap, the vehicle waits only if the leader is not moving; a moving leader
            // is followed.
            if (IsEqual(followDistLeaderCalc, 0) && (leaderOht.LstPosData.Count == 0 || leaderOht.LstPosData.Last()._endTime <= simTime))
            {
                _blockingOHT = leaderOht;
                leaderOht.AddWaitOht(simTime, this);
                return;
            }
            bool requirePath = false;

            if (leaderOht.LstPosData.Count == 0) //Leader oht.PlanRoute가 아직되지 않는 상태이면
            {
                Time procSimTime = simTime;

                for (int i = 0; i < Route.Count; i++)
                {
                    if (followDistLeaderCalc <= 0)
                        break;
                    //최초 line의 시작위치 == this oht의 현재 line 위치,다음은 전 line의을 지나간 상황에서 y+y
                    double startPos = i == 0 ? Distance : 0;
                    double repossibleLineLength = Route[i].Length - startPos;         //현재 라인에서 이동 불가능한 남은 라인 거리
                    double movedDist = followDistLeaderCalc < repossibleLineLength ? followDistLeaderCalc : repossibleLineLength;
                    double movedTime = movedDist / Speed;
                    if (!IsEqual(movedDist, 0))
                    {
                        PosData lPosData = new PosData(0, Speed, startPos, (double)procSimTime, Speed, startPos + movedDist, (double)procSimTime + movedTime, Route[i].ID);
                        LstPosData.Add(lPosData);
                        procSimTime = LstPosData.Last()._endTime;
                    }
                    if (i < Route.Count - 1 && followDistLeaderCalc > repossibleLineLength)
                    {
                        var myLine = Route[i] as OhtRailLine;
                        var neanexLine = Route[i + 1] as OhtRailLine;
                        SimPort simPort = new SimPort(OHT_EVT.JUNCTION_ARRIVE, myLine, neanexLine, this);
                        AddEvt(procSimTime, simPort);
                    }
                    else if (followDistLeaderCalc <= repossibleLineLength)
                    {
                        var simPort = new SimPort(OHT_EVT.MOVE);
                        AddEvt(LstPosData.Last()._endTime, simPort);
                        return;
                    }
                    followDistLeaderCalc -= repossibleLineLength;
                }
                return;
            }

            // Chunks of (distance, start time, end time). A zero-distance chunk is a pause while
            // the leader stands still.
            List<(double moveDist, Time sTime, Time eTime)> lTmToEOfD = new List<(double, Time, Time)>();

            Time tTime = simTime;
            double smallGap = 0.0;


            for (int i1 = 0; i1 < leaderOht.LstPosData.Count; i1++)
            {
                PosData pData = leaderOht.LstPosData[i1];
                if (simTime > pData._endTime) continue;
                if (tTime < pData._startTime)
                {
                    double timeDist = (double)(pData._startTime - tTime);
                    double moveDist = Speed * timeDist;
                    // The leader is idle until pData starts. The gap can close at Speed, but no
                    // further than the gap itself. Example: Speed 1000, 2 s idle and a gap of
                    // 1500: 2000 would be possible, so 1500 is used and a pause fills the rest.
                    if (moveDist > followDistLeaderCalc)
                    {
                        double gap = followDistLeaderCalc;
                        if (smallGap + gap >= limitLen)
                        {
                            gap = limitLen - smallGap;
                            lTmToEOfD.Add((gap, tTime, tTime + (gap / Speed)));
                            requirePath = true;
                            break;
                        }
                        else
                        {
                            lTmToEOfD.Add((gap, tTime, tTime + (gap / Speed)));
                            lTmToEOfD.Add((0, tTime, pData._startTime));
                            smallGap += gap;
                            followDistLeaderCalc = 0;
                        }
                    }
                    else
                    {
                        double gap = moveDist;
                        if (smallGap + gap >= limitLen)
                        {
                            gap = limitLen - smallGap;
                            lTmToEOfD.Add((gap, tTime, tTime + (gap / Speed)));
                            requirePath = true;
                            break;
                        }
                        else
                        {
                            lTmToEOfD.Add((gap, tTime, tTime + (gap / Speed)));

                            smallGap += gap;
                            followDistLeaderCalc -= moveDist;
                        }
                    }
                    tTime = pData._startTime;
                }
                if (tTime < pData._endTime)
                {
                    // While the leader runs a segment, this vehicle is assumed to cover Speed ×
                    // that segment's duration.
                    double gap = (double)(pData._endTime - tTime) * Speed;
                    if (smallGap + gap >= limitLen)
                    {
                        gap = limitLen - smallGap;
                        lTmToEOfD.Add((gap, tTime, tTime + (gap / Speed)));
                        requirePath = true;
                        break;
                    }
                    else
                    {
                        lTmToEOfD.Add((gap, tTime, pData._endTime));

                        smallGap += gap;
                        tTime = pData._endTime;
                    }
                }
            }
            // Any gap left after the leader's plan ends becomes a final chunk, again capped by
            // limitLen.
            if (!requirePath)
            {
                if (followDistLeaderCalc > 0)
                {
                    if (smallGap + followDistLeaderCalc >= limitLen)
                    {
                        double gap = limitLen - smallGap;
                        lTmToEOfD.Add((gap, tTime, tTime + (gap / Speed)));
                        requirePath = true;

                    }
                    else
                    {
                        lTmToEOfD.Add((followDistLeaderCalc, tTime, tTime + (followDistLeaderCalc / Speed)));
                    }
                }
            }
            double calDestPos = Distance;
            int lOhtRouteCnt = 0;
            // Merges neighbouring moving chunks into one chunk that spans both, and drops pauses.
            // Each remaining chunk keeps its own start time, so the waits stay in the schedule.
            for (int i = lTmToEOfD.Count - 1; i >= 0; i--)
            {
                if (lTmToEOfD[i].Item1 > 0 && i > 0 && lTmToEOfD[i - 1].Item1 > 0)
                {
                    lTmToEOfD[i - 1] = (lTmToEOfD[i].Item1 + lTmToEOfD[i - 1].Item1, lTmToEOfD[i - 1].Item2, lTmToEOfD[i].Item3);
                    lTmToEOfD.RemoveAt(i);
                }
                //가속중에 리더OHT의 이동거리가 0이 반복돼서 PosData 7개이상 발생하는 문제.
                else if (lTmToEOfD[i].Item1 == 0)
                {
                    lTmToEOfD.RemoveAt(i);
                }
            }
            double w = 0;

            for (int i = 0; i < lTmToEOfD.Count; i++)
            {
                Time tTime1 = lTmToEOfD[i].Item2;
                double movedDist = lTmToEOfD[i].Item1;

                // Each chunk is laid over Route lines from the position reached so far and split
                // at line ends. For example, a 900 chunk with 300 left on the current line becomes
                // 300 there and 600 on the next line, with a JUNCTION_ARRIVE in between.
                for (int j = lOhtRouteCnt; j < Route.Count; j++)
                {
                    double dd = 0;
                    int lOhtRouteCnt1 = lOhtRouteCnt;
                    double startPos = calDestPos;
                    if (movedDist >= Route[j].Length - startPos)
                    {
                        dd = Route[j].Length - startPos;
                        lOhtRouteCnt++;
                        calDestPos = 0;
                    }
                    else
                    {
                        dd = movedDist;
                        calDestPos += dd;
                    }
                    movedDist -= dd;
                    w += dd;
                    // Once the planned distance passes the initial gap, this vehicle is moving in
                    // the leader's wake. It registers as the leader's follower, so it is made to
                    // replan if the leader's plan is cut.
                    if (w > obstacleInfo.followDist)
                    {
                        obstacleInfo.foht.AddFollowOht(this);
                        _followingOht = obstacleInfo.foht;
                    }
                    PosData tmpPosData = new PosData(0, Speed, startPos,
                        (double)tTime1, Speed, startPos + dd, (double)tTime1 + (dd / Speed), Route[lOhtRouteCnt1].ID);
                    LstPosData.Add(tmpPosData);
                    tTime1 = LstPosData.Last()._endTime;

                    if (movedDist > 0 && lOhtRouteCnt1 != lOhtRouteCnt && j < Route.Count - 1)
                    {
                        var myLine = Route[lOhtRouteCnt1] as OhtRailLine;
                        var neanexLine = Route[lOhtRouteCnt] as OhtRailLine;
                        SimPort simPort = new SimPort(OHT_EVT.JUNCTION_ARRIVE, myLine, neanexLine, this);
                        AddEvt(LstPosData.Last()._endTime, simPort);
                    }
                    else if (movedDist == 0)
                        break;
                }
                // The last chunk of a capped plan ends at the target and gets the target's event.
                // Every other chunk end gets a MOVE, which finds the plan still running and
                // returns unless the plan has ended.
                if (i == lTmToEOfD.Count - 1 && (requirePath))
                {
                    if (targetInfo.state == ZCU_TYPE.NULL)
                    {
                        SimPort simPort = new SimPort(OHT_EVT.CMD_ARRIVE, this, targetInfo.station);
                        AddEvt(LstPosData.Last()._endTime, simPort);
                    }
                    else if (targetInfo.state == ZCU_TYPE.STOP)
                    {
                        SimPort simPort = new SimPort(OHT_EVT.ZCU_ENTER, null, null, targetInfo.zcu);
                        AddEvt(LstPosData.Last()._endTime, simPort);
                    }
                    else if (targetInfo.state == ZCU_TYPE.RESET)
                    {
                        SimPort simPort = new SimPort(OHT_EVT.ZCU_ENTER_RESET, null, null, targetInfo.zcu);
                        AddEvt(LstPosData.Last()._endTime, simPort);

                        SimPort simPort2 = new SimPort(OHT_EVT.MOVE);
                        AddEvt(LstPosData.Last()._endTime, simPort2);
                    }
                }
                else
                {
                    SimPort simPort = new SimPort(OHT_EVT.MOVE);
                    AddEvt(LstPosData.Last()._endTime, simPort);
                }
            }
        }

        /// <summary>
        /// Once this vehicle has a plan running past simTime, every waiting vehicle is removed from
        /// the wait list and sent _MOVE. The list is copied first, because removals, and the woken
        /// vehicles' replanning through AddWaitOht, would otherwise change the list while it is
        /// being enumerated.
        /// </summary>
        private void ProcessWaitOht(Time simTime)
        {
            if (LstPosData.Count > 0 && LstPosData.Last()._endTime > simTime)
            {
                List<Oht> removeWaitOht = new List<Oht>();
                foreach (Oht oht in _lstWaitOht)
                {
                    removeWaitOht.Add(oht);
                }

                foreach (Oht oht in removeWaitOht)
                {
                    _lstWaitOht.Remove(oht);
                    var internalPort = new SimPort(OHT_EVT._MOVE);
                    oht.ExternalFunction(simTime, internalPort);
                }
            }
        }

        /// <summary>
        /// Oht가 추종해야할 oht지정
        /// </summary>
        public void AddFollowOht(Oht oht)
        {
            // Adds the follower only once.
            if (!_lstFollowOht.Contains(oht))
            {
                _lstFollowOht.Add(oht);
            }
        }

        /// <summary>
        /// OhtRailPoint를 도착했을때 OhtRailLine간의 자신의 리더를 따지 않게 처리
        /// </summary>
        private void InitFollow()
        {
            // Breaks the follow link on both sides. Callers check first that _followingOht is set.
            _followingOht.LstFollowOht.Remove(this);
            _followingOht = null;
        }

        /// <summary>
        /// 추종 로직 부분
        /// </summary>
        private void CalRouteByFOht(Time simTime, int StationIdx, Station st, Oht fOht)
        {
            // Constant-speed follow planner toward route station StationIdx, behind fOht. It adds
            // up the distance to that station and the distance to fOht minus Size.Y +
            // _minDistance. An exact zero gap waits on fOht, and a gap beyond the station limits
            // travel to the station. A leader with no plan is approached by the gap. Otherwise the
            // leader's segments become (distance, start, end) chunks, and CMD_ARRIVE for st is
            // scheduled when the chunks reach the station.
            double requireDist = Size.Y + _minDistance; //차량길이 + 추종 설정 안전거리
            double distToLongestItem = 0; //실제 거리
            double requireDistToLongestItem = 0; //이동 가능 거리
            int possibleLineIdx = 0;
            //루트 스테이션에서 최장 거리에 있는 요소(스테이션이던 P)을찾음
            for (int i = 0; i <= StationIdx; i++)
            {
                Station lStation = LstRouteStation[i];
                if (lStation is OhtRailLineStation)
                {
                    if (i == 0)
                    {
                        distToLongestItem = (lStation as OhtRailLineStation).Length - Distance;
                        requireDistToLongestItem = (lStation as OhtRailLineStation).Length;
                    }
                    else
                    {
                        distToLongestItem += (lStation as OhtRailLineStation).Length - requireDistToLongestItem;
                        requireDistToLongestItem = (lStation as OhtRailLineStation).Length;
                    }
                }
                else
                {
                    if (i == 0)
                    {
                        distToLongestItem = Distance == 0 ? 0 : (Route[0].Length - Distance);
                        requireDistToLongestItem = 0;
                    }
                    else
                    {
                        distToLongestItem += (Route[possibleLineIdx].Length - requireDistToLongestItem);
                        requireDistToLongestItem = 0;
                    }
                    possibleLineIdx++;
                }
            }
            double followDistLeaderCalc = 0; //자신의 oht[0]에서 Leader oht 차량 시작위치의 거리
            for (int i = 0; i < Route.Count; i++)
            {
                var startPos = i == 0 ? Distance : 0;
                if (Route[i].ID != fOht.Line.ID)
                {
                    followDistLeaderCalc += (Route[i].Length - startPos);
                }
                else
                {
                    followDistLeaderCalc += (fOht.Distance - startPos);
                    break;
                }
            }
            followDistLeaderCalc -= requireDist;
            if (followDistLeaderCalc == 0)
            {
                _blockingOHT = fOht;
                fOht.AddWaitOht(simTime, this);
                return;
            }
            // Set when the chunks reach the target station; only then is CMD_ARRIVE scheduled.
            bool hasRealRouteStation = false;
            if (followDistLeaderCalc > distToLongestItem)
            {
                followDistLeaderCalc = distToLongestItem;
                for (int i = 0; i < Route.Count; i++)
                {
                    double startPos = i == 0 ? Distance : 0;
                    double possibleLineLength = Route[i].Length - startPos;
                    if (followDistLeaderCalc < possibleLineLength)
                    {
                        possibleLineLength = followDistLeaderCalc;
                        followDistLeaderCalc = 0;
                    }
                    else
                    {
                        followDistLeaderCalc -= possibleLineLength;
                    }
                    double movedTime = possibleLineLength / Speed;
                    PosData tmpPosData = new PosData(0, Speed, startPos,
                        (double)simTime, Speed, startPos + possibleLineLength, (double)simTime + movedTime, Route[i].ID);
                    LstPosData.Add(tmpPosData);
                    SimPort simPort = new SimPort(OHT_EVT.MOVE);
                    AddEvt(LstPosData.Last()._endTime, simPort);
                    if (followDistLeaderCalc == 0) { return; }
                }
                return;
            }
            if (fOht.LstPosData.Count == 0) //선행 OHT의 LstPosData가 없을 때
            {
                for (int i = 0; i < Route.Count; i++)
                {
                    if (followDistLeaderCalc <= 0)
                        break;
                    double startPos = i == 0 ? Distance : 0;
                    double repossibleLineLength = Route[i].Length - startPos;
                    double movedDist = followDistLeaderCalc < repossibleLineLength ? followDistLeaderCalc : repossibleLineLength;
                    if (followDistLeaderCalc < repossibleLineLength)
                    {
                        movedDist = followDistLeaderCalc;
                        followDistLeaderCalc = 0;
                    }
                    else
                        followDistLeaderCalc -= repossibleLineLength;
                    double movedTime = movedDist / Speed;
                    PosData tmpPosData = new PosData(0, Speed, startPos,
                        (double)simTime, Speed, startPos + movedDist, (double)simTime + movedTime, Route[i].ID);
                    LstPosData.Add(tmpPosData);
                    SimPort simPort = new SimPort(OHT_EVT.MOVE);
                    AddEvt(LstPosData.Last()._endTime, simPort);
                    if (followDistLeaderCalc == 0) { return; }
                }
                return;
            }
            List<(double, Time, Time)> lTmToEOfD = new List<(double, Time, Time)>();
            Time tTime = simTime;
            double smallGap = 0.0;

            for (int i = 0; i < fOht.LstPosData.Count; i++)
            {
                PosData pData = fOht.LstPosData[i];
                if (simTime > pData._endTime) continue;
                if (tTime < pData._startTime)
                {
                    var timeDist = (double)(pData._startTime - tTime);
                    var moveDist = Speed * timeDist;
                    if (moveDist > followDistLeaderCalc)
                    {
                        var gap = followDistLeaderCalc;
                        if (smallGap + gap >= distToLongestItem)
                        {
                            gap = distToLongestItem - smallGap;
                            lTmToEOfD.Add((gap, tTime, tTime + (gap / Speed)));
                            hasRealRouteStation = true;
                            break;
                        }
                        else
                        {
                            lTmToEOfD.Add((gap, tTime, tTime + (gap / Speed)));
                            lTmToEOfD.Add((0, tTime, pData._startTime));
                            smallGap += gap;
                            followDistLeaderCalc = 0;
                        }
                    }
                    else
                    {
                        var gap = moveDist;
                        if (smallGap + gap >= distToLongestItem)
                        {
                            gap = distToLongestItem - smallGap;
                            lTmToEOfD.Add((gap, tTime, tTime + (gap / Speed)));
                            hasRealRouteStation = true;
                            break;
                        }
                        else
                        {
                            lTmToEOfD.Add((gap, tTime, tTime + (gap / Speed)));
                            smallGap += gap;
                            followDistLeaderCalc -= moveDist;
                        }
                    }
                    tTime = pData._startTime;
                }
                // Here each leader segment's own length is used, not Speed × its duration as in
                // PlanRouteFollowingLeader.
                var segmentGap = (pData._endPos - pData._startPos);
                if (smallGap + segmentGap >= distToLongestItem)
                {
                    segmentGap = distToLongestItem - smallGap;
                    lTmToEOfD.Add((segmentGap, tTime, tTime + (segmentGap / Speed)));
                    hasRealRouteStation = true;
                    break;
                }
                else
                {
                    lTmToEOfD.Add((segmentGap, tTime, pData._endTime));
                    smallGap += segmentGap;
                    tTime = pData._endTime;
                }
            }
            double calDestPos = Distance;
            int lOhtRouteCnt = 0;
            for (int i = 0; i < lTmToEOfD.Count; i++)
            {
                if (lTmToEOfD[i].Item1 <= 0) continue;

                if (lTmToEOfD[i].Item1 < (Route[lOhtRouteCnt].Length - calDestPos))
                {
                    double movedDist = lTmToEOfD[i].Item1;
                    PosData tmpPosData = new PosData(0, Speed, calDestPos,
                        (double)lTmToEOfD[i].Item2, Speed, calDestPos + movedDist, (double)lTmToEOfD[i].Item3, Route[lOhtRouteCnt].ID);
                    LstPosData.Add(tmpPosData);
                    calDestPos += movedDist;

                    if (i == lTmToEOfD.Count - 1 && hasRealRouteStation)
                    {
                        SimPort simPort = new SimPort(OHT_EVT.CMD_ARRIVE, this, st);
                        AddEvt(LstPosData.Last()._endTime, simPort);
                    }
                }
                else
                {
                    double movedDist = Route[lOhtRouteCnt].Length - calDestPos;
                    PosData tmpPosData = new PosData(0, Speed, calDestPos,
                        (double)lTmToEOfD[i].Item2, Speed, calDestPos + movedDist, (double)((double)lTmToEOfD[i].Item2 + movedDist / Speed), Route[lOhtRouteCnt].ID);
                    LstPosData.Add(tmpPosData);

                    //추종 OHT 존재하는 마지막 위치를 알려 줘서 대기시켜야 할지
                    if (i == lTmToEOfD.Count - 1 && hasRealRouteStation)
                    {
                        SimPort simPort = new SimPort(OHT_EVT.CMD_ARRIVE, this, st);
                        AddEvt(LstPosData.Last()._endTime, simPort);
                    }
                    if (Route.Count - 1 <= lOhtRouteCnt) break;
                    calDestPos = 0.0;
                    lOhtRouteCnt++;
                }
            }
        }

        /// <summary>
        /// 이벤트 추가 메소드
        /// </summary>
        public void AddEvt(Time evtTime, SimPort port)
        {
            // Schedules through AddEvent2 and keeps the returned event under its port, so that
            // ClearEvt can withdraw it. The same port object cannot be added twice, because
            // Dictionary.Add rejects duplicate keys.
            _lineCurEvt.Add(port, EvtCalendar.AddEvent2(evtTime, this, port));
        }

        /// <summary>
        /// Event Calendar에 등록된 이벤트만 삭제하여 다른이벤트에 영향을 미치지 않도록 함
        /// </summary>
        public void RemoveCurEvt(Event evt)
        {
            // Finds the event in the calendar bucket keyed by the integer part of its time divided
            // by 10, so a time of 123.4 looks in bucket 12. Scanning from the end, it removes the
            // first entry with the same node id, time and port type and leaves other entries
            // alone.
            var fIdx = (int)((float)(evt.Time / 10f));
            for (int i = EvtCalendar.DicEvt[fIdx].Count - 1; i >= 0; i--)
            {
                if (EvtCalendar.DicEvt[fIdx][i].NodeCore.ID == evt.NodeCore.ID &&
                    EvtCalendar.DicEvt[fIdx][i].Time == evt.Time &&
                    EvtCalendar.DicEvt[fIdx][i].Port.PortType == evt.Port.PortType)
                {
                    EvtCalendar.DicEvt[fIdx].RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// 현재 가지고 있는 이벤트 삭제
        /// </summary>
        public void ClearEvt()
        {
            // Withdraws every tracked event except a ZCU_ENTER_RESET due at the current time,
            // which still fires so the ZCU's exit handling runs. The map is emptied either way.
            if (LineCurEvt.Count > 0)
            {
                foreach (KeyValuePair<SimPort, Event> pair in LineCurEvt)
                {
                    if (!IsEqual((double)SimEngine.Instance.TimeNow, (double)pair.Value.Time) || pair.Key.PortType != OHT_EVT.ZCU_ENTER_RESET)
                    {
                        RemoveCurEvt(pair.Value);
                    }
                }
                LineCurEvt.Clear();
            }
        }

        /// <summary>
        /// Constant-Speed plan along Route from the vehicle's plan position to destPos. A negative
        /// destPos.posLength is moved back onto an earlier route line by adding line lengths; for
        /// example, -200 with a 1000 line before becomes 800 on that line. Segments start at the
        /// line the vehicle is on now: the curPos line starts at curPos, and the destPos line ends
        /// at destPos. The checks on Route.First() == Route.Last() and idx choose which occurrence
        /// is meant when the route starts and ends on the same line.
        /// </summary>
        private List<PosData> CalLstPosData4ConstVel(Time curTime, (OhtRailLine line, double posLength) curPos, (OhtRailLine line, double posLength) destPos, int idx = -1)
        {
            bool bEnter = false;
            if (destPos.posLength < 0)
            {
                double posLength = destPos.posLength;
                for (int i = Route.Count - 1; i >= 0; i--)
                {
                    if (Route[i].ID == destPos.line.ID)
                    {
                        if (Route.Count <= 1 || Route.First() != Route.Last() || i != Route.Count - 1)
                        {
                            bEnter = true;
                            continue;
                        }
                    }
                    if (bEnter)
                    {
                        posLength = Route[i].Length + posLength;
                        if (posLength >= 0)
                        {
                            destPos.line = Route[i] as OhtRailLine;
                            destPos.posLength = posLength;
                            break;
                        }
                    }
                }
            }
            List<PosData> returnLstPosData = new List<PosData>();
            var curOhtPos = GetCurrentPos(curTime);
            bEnter = false;

            for (int i = 0; i < Route.Count; i++)
            {
                var route = Route[i];
                if (route.ID == curOhtPos.Item1.ID)
                {
                    bEnter = true;
                }
                if (bEnter)
                {
                    double startPos = 0;
                    double endPos = route.Length;
                    if (route.ID == curPos.line.ID)
                    {
                        if (idx == -1 || Route.Count <= 1 || Route.First() != Route.Last() || i != Route.Count - 1)
                        {
                            startPos = curPos.posLength;
                        }
                    }
                    if (route.ID == destPos.line.ID)
                    {
                        if (idx == -1 || Route.Count <= 1 || Route.First() != Route.Last() || i != 0)
                        {
                            endPos = destPos.posLength;
                        }
                    }
                    double travelTime = (endPos - startPos) / Speed;
                    returnLstPosData.Add(new PosData(0, Speed, startPos, (double)curTime, Speed, endPos, curTime + travelTime, route.ID));
                    curTime += (Time)travelTime;
                    if (route.ID == destPos.line.ID &&
                        (idx == -1 || Route.Count == 1 || Route.First() != Route.Last() || i == idx))
                    {
                        break;
                    }
                }
            }
            return returnLstPosData;
        }

        /// <summary>
        /// Vehicle ahead along Route, starting from the current line; earlier lines are ignored. On
        /// the current line it is the entry before this vehicle in the list, and on later lines it
        /// is the last entry. On the final route line, only the first line leaving its end point is
        /// also checked, and a vehicle found there replaces the candidate. The result is null when
        /// none is found.
        /// </summary>
        private Oht GetFOhtBeforeStation(Time simTime)
        {
            Oht retOht = null;
            bool isThis = false;
            foreach (OhtRailLine line in Route)
            {
                if (line.ID == Line.ID)
                {
                    isThis = true;
                }

                if (isThis)
                {
                    if (line.LstOht.Contains(this))
                    {
                        for (int j = line.LstOht.Count - 1; j >= 0; j--)
                        {
                            if (line.LstOht[j].ID == ID)
                            {
                                if (j > 0)
                                {
                                    retOht = line.LstOht[j - 1];
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (line.LstOht.Count > 0)
                        {
                            retOht = line.LstOht.Last();
                        }
                        if (line.ID == Route.Last().ID)
                        {
                            foreach (var l in line.EndPoint.OutLines)
                            {
                                if ((l as OhtRailLine).LstOht.Count > 0)
                                {
                                    retOht = (l as OhtRailLine).LstOht.Last();
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                if (retOht != null) break;
            }
            return retOht;            
        }

        /// <summary>
        /// Line stations give their own ZCU; any other station is treated as an OhtRailPoint.
        /// </summary>
        private ZCU GetZcuFromStation(Station station)
        {
            if (station is OhtRailLineStation)
            {
                return (station as OhtRailLineStation).Zcu;
            }
            else
            {
                return (station as OhtRailPoint).Zcu;
            }
        }

        /// <summary>
        /// Time at which a segment reaches targetPos, found by solving startPos + v0·t + a·t²/2 =
        /// targetPos and taking the smallest non-negative root. Example: v0 1000, a 2000 and 1500
        /// ahead give t ≈ 0.823. With a and v0 both 0 the start time is returned, and if the
        /// position is never reached the end time is returned.
        /// </summary>
        public Time GetPassTime(PosData data, double targetPos)
        {
            double pTarget = targetPos - data._startPos;
            double v0 = data._startSpeed;
            double a = data._celerate;
            
            if (Math.Abs(a) < 1e-9)
            {
                if (Math.Abs(v0) < 1e-9)
                {
                    return data._startTime;
                }
                double t = pTarget / v0;
                return data._startTime + (Time)t;
            }
            double A = 0.5 * a;  // t² 계수
            double B = v0;       // t 계수  
            double C = -pTarget; // 상수항
            double discriminant = B * B - 4 * A * C;
            
            if (discriminant < 0)
            {
                return data._endTime;
            }
            double sqrt_d = Math.Sqrt(discriminant);
            double t1 = (-B + sqrt_d) / (2 * A);
            double t2 = (-B - sqrt_d) / (2 * A);
            double selectedT;
            
            // Braking example: v0 2000, a -2000 and 500 ahead give roots 0.293 and 1.707, and the
            // earlier one is taken.
            if (t1 >= 0 && (t1 < t2 || t2 < 0))
                selectedT = t1;
            else 
                selectedT = t2;

            return data._startTime + (Time)selectedT;
        }

        /// <returns>
        /// minCmd is minDistance
        /// maxCmd is maxDistance
        /// </returns>

        public void GetCommandMinMaxDistance(ref Command minCmd, ref Command maxCmd)
        {
            // Scans a copy of the OCS queued commands. minCmd gets the command whose start node is
            // cheapest to reach from CurStation, and maxCmd the one whose end node costs the most.
            // Because of >= and <=, ties go to the later command. Both stay null when CS is null
            // or no commands are queued.
            minCmd = null;
            maxCmd = null;
            //min max 중 더 작은, 큰 값으로 할당해서 최소 최대값 갱신
            double minCmdCost = double.MaxValue;
            double maxCmdCost = double.MinValue;

            if (CS == null)
                return;

            foreach (var cmdPair in new Dictionary<uint, VCommand>((CS as OCS).DicQueuedCommand))
            {
                var cmd = cmdPair.Value;
                double lCost = (CS as OCS).getCost(CurStation, cmd.StartNode);
                if (minCmdCost >= lCost) //기준보다 작거나 같으면 갱신
                {
                    minCmdCost = lCost;
                    minCmd = cmd;
                }
                double hCost = (CS as OCS).getCost(CurStation, cmd.EndNode);
                if (maxCmdCost <= hCost)
                {
                    maxCmdCost = hCost;
                    maxCmd = cmd;
                }
            }
        }

        /// <summary>
        /// Closes the open log entry when a command starts. A JOB opens a RETRIEVE entry and is
        /// passed to ModelManager. Any other kind counts as a park move, and its starting position
        /// is kept for the park distance.
        /// </summary>
        public void AlarmStartCmd(VCommand cmd)
        {
            //휴식 끝
            RecordEnd();

            if (cmd.CmdType.Equals(COMMAND_TYPE.JOB))
            {
                RecordStart(OHT_LOG_TYPE.RETRIEVE);
                ModelManager.Instance.VehicleCommand(cmd);
            }
            else
            {
                RecordStart(OHT_LOG_TYPE.GOTOPARK);
                InitDistance = Distance;
            }
        }

        /// <summary>
        /// Acts on arrival for JOB and STAGE commands. At the start node with nothing on board,
        /// tracked events are withdrawn, loading starts, and LOADED follows after the buffer's
        /// LoadingTime or the vehicle's own load time. At the end node with a load, tracked events
        /// are withdrawn and the unload node gets a PRESENT port carrying the first entity. Any
        /// other arrival prints an error, and other command kinds complete immediately.
        /// </summary>
        private void ArriveDestinationProcess(Time simTime)
        {
            OCS cs = CS as OCS;
            OhtCommand command = Command as OhtCommand;
            if (command.CmdType.Equals(COMMAND_TYPE.JOB) || command.CmdType.Equals(COMMAND_TYPE.STAGE))
            {
                if (Destination == Command.StartNode && EnteredEntities.Count == 0)
                {
                    ClearEvt();
                    cs.AlarmStartLoad(simTime, this, command);
                    if (command.LoadNode is Buffer node)
                    {
                        AddOhtEvt(simTime + node.LoadingTime, OHT_EVT.LOADED);
                    }
                    else
                    {
                        AddOhtEvt(simTime + _loadTime, OHT_EVT.LOADED);
                    }
                }
                else if (Destination == Command.EndNode && EnteredEntities.Count > 0)
                {
                    ClearEvt();
                    cs.AlarmArrive4Unload(simTime, this, command);
                    SimPort endSimport = new SimPort(SimPort.PORT_INDEX_PRESENT,
                                EnteredEntities.First(), this);
                    command.UnloadNode.ExternalFunction(simTime, endSimport);
                }
                else
                {
                    Console.WriteLine("Error~ in Oht.cs");
                }
            }
            else
            {
                cs.AlarmCompleteCommand(simTime, Command);
            }
        }

        /// <summary>
        /// Station exactly at Distance: the start point at 0, the end point at the line length,
        /// otherwise a line station at that position. Between stations the result is null.
        /// </summary>
        public Station GetCurStation()
        {
            if (IsEqual(Distance, 0))
            {
                return Line.StartPoint;
            }
            else if (IsEqual(Distance, Line.Length))
            {
                return Line.EndPoint;
            }
            else
            {
                for (int i = 0; i < Line.LineStations.Count; i++)
                {
                    if (IsEqual(Distance, Line.LineStations[i].Length))
                    {
                        return Line.LineStations[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// This event is untracked (AddEvent, not AddEvt), so ClearEvt leaves LOADED and UNLOADED
        /// in place.
        /// </summary>
        private void AddOhtEvt(Time simTime, int portType)
        {
            SimPort simPort = new SimPort(portType);
            EvtCalendar.AddEvent(simTime, this, simPort);
        }

        /// <summary>
        /// Position at simTime taken from the plan. It walks the segments in order, taking each
        /// finished segment's line and end position. For the segment covering simTime it computes
        /// start + v0·dt + a·dt²/2, clamped to the segment's range; segments with zero stored
        /// acceleration use (endSpeed - startSpeed) / duration. Example: start 100, v0 1000, a 2000
        /// and dt 0.5 give 100 + 500 + 250 = 850. With no plan, or before the first segment, Line
        /// and Distance are returned.
        /// </summary>
        private (TransportLine line, double distance) GetCurrentPos(Time simTime)
        {
            TransportLine curLine  = Line;
            double curPos = Distance;
            foreach (PosData pos in LstPosData)
            {
                // simTime이 현재 pos의 시작 시간보다 이르면, 현재 pos는 아직 시작 전이므로 break
                if (simTime < pos._startTime)
                {
                    break;
                }
                // 현재 simTime에 해당하는 pos 정보로 curLine을 갱신
                // 참고: break 없이 계속 갱신되므로, 마지막으로 매칭되는 pos 정보가 적용됨
                curLine  = ModelManager.Instance.SimNodes[pos._lineid] as TransportLine;

                if (simTime >= pos._endTime)
                {
                    // simTime이 현재 pos의 종료 시간을 지났거나 같다면, 위치는 이 pos의 최종 위치(endPos)
                    curPos = pos._endPos;
                }
                else
                {
                    // simTime이 현재 pos의 시작 후, 종료 전에 해당된다면, 중간 위치 계산
                    double dt = (double)(simTime - pos._startTime);
                    double dur = (double)(pos._endTime - pos._startTime);
                    double calAcc = Math.Abs(pos._celerate) < 1e-9 ? (pos._endSpeed - pos._startSpeed) / dur : pos._celerate;
                    double calPos = pos._startPos + pos._startSpeed * dt + 0.5 * calAcc * dt * dt;

                    if (Math.Abs(calPos - pos._endPos) <= 0.001)
                    {
                        calPos = pos._endPos;
                    }
                    curPos = Math.Min(Math.Max(calPos, Math.Min(pos._startPos, pos._endPos)), Math.Max(pos._startPos, pos._endPos));
                    break;
                }
            }
            // PosData가 없거나 simTime이 첫 pos의 startTime보다 이르면
            // curLine과 curPos는 각각 this.Line와 this.Distance로 유지됩니다.
            return (curLine, curPos);
        }
        /// <summary>
        /// Stores the plan position as Distance only when the plan still places the vehicle on its
        /// current Line; otherwise Distance is unchanged.
        /// </summary>
        public void ModifyPos(Time simTime)
        {
            var curPos = GetCurrentPos(simTime);
            TransportLine curLine = curPos.line;
            double cLen = curPos.distance;
            if (Line != curLine)
            {
                return;
            }
            Distance = cLen;
        }
        /// <summary>
        /// Line and position for drawing, which may be a line other than Line.
        /// </summary>
        public (TransportLine line, double distance) ModifyPos4Ani(Time simTime)
        {
            return GetCurrentPos(simTime);
        }

        /// <summary>
        /// Plans this vehicle's next stretch against one leader segment leadPd, starting from
        /// initData (line, position, speed, time). It keeps a buffer of the leader's braking
        /// distance from leadPd's end speed plus Size.Y + _minDistance. For example, end speed
        /// 2000, deceleration 2000 and spacing 1500 give 1000 + 1500 = 2500. localRoute lists the
        /// route lines from initData's line to the leader segment's line, with cumulative distances
        /// and the range covered on each. An empty result means no following plan was found.
        /// </summary>
        private List<PosData> CalFollowingPlan(Time simTime, PosData leadPd, (TransportLine Line, double Distance, double Speed, double Time) initData)
        {
            List<PosData> NewLstPosData = new List<PosData>();
            var decel = GetDecelerationForSpeed(leadPd._endSpeed);
            double myDistTravelFromStop = ((leadPd._endSpeed * leadPd._endSpeed) / (2 * decel)) + (Size.Y + _minDistance);
            double fOhtMoveDist = 0;

            List<(TransportLine line, double dist, (double, double))> localRoute = new List<(TransportLine, double, (double, double))>();
            for (int i = 0; i < Route.Count; i++)
            {
                if (Route[i].ID == initData.Line.ID)
                {
                    for (int j = i; j < Route.Count; j++)
                    {
                        if (i == j)
                        {
                            fOhtMoveDist = Route[j].Length - initData.Distance; //최초 라인 길이
                            localRoute.Add((Route[j], fOhtMoveDist, (initData.Distance, Route[j].Length)));

                        }
                        else
                        {
                            fOhtMoveDist += Route[j].Length;
                            localRoute.Add((Route[j], fOhtMoveDist, (0, Route[j].Length)));
                        }
                        if (leadPd._lineid == Route[j].ID)
                        {
                            fOhtMoveDist -= (Route[j].Length - (double)leadPd._endPos);
                            localRoute[localRoute.Count - 1] = (localRoute.Last().line, fOhtMoveDist, (localRoute.Last().Item3.Item1, (double)leadPd._endPos));
                            break;
                        }
                    }
                    break;
                }
            }

            // The leader is cruising. The plan runs through the local lines up to the first one
            // whose cumulative distance reaches d, ending at the leader's end speed.
            if (leadPd._celerate == 0)
            {
                double d = fOhtMoveDist - myDistTravelFromStop;
                List<TransportLine> lsTmp = new List<TransportLine>();
                for (int j = 0; j < localRoute.Count; j++)
                {
                    lsTmp.Add(localRoute[j].line);
                    if (localRoute[j].dist >= d)
                    {
                        double destPos = 0;
                        if (j == 0)
                        {
                            destPos = initData.Distance + localRoute[j].dist - d;
                        }
                        else
                        {
                            destPos = localRoute[j].dist - localRoute[j - 1].dist - d;
                        }
                        return CreateMovementPlan(lsTmp, initData.Distance, destPos,
                                               initData.Speed, leadPd._endSpeed, (double)simTime, 0);
                    }
                }
            }
            else if (leadPd._celerate < 0)
            {
                // 충돌 차를 따라가는 경우
                List<PosData> tmpLstPosData2 = BoundaryHitForDecelLeader.PlanToBoundary(
                    (double)simTime,
                    0,
                    initData.Speed,
                    fOhtMoveDist - (leadPd._endPos - leadPd._startPos) - myDistTravelFromStop,
                    leadPd._startSpeed,
                    leadPd._celerate,
                    GetAccelerationForSpeed(initData.Speed),
                    GetDecelerationForSpeed(initData.Speed),
                    Speed,
                    (double)leadPd._endTime,
                    localRoute
                );

                // The returned positions are measured along localRoute and are converted back to
                // positions on each line using localRoute's start offsets and distances.
                if (tmpLstPosData2.Count > 0)
                {
                    foreach (var data in tmpLstPosData2)
                    {
                        double tmpDistBetweenOht = 0;
                        double startPos = 0;
                        double endPos = 0;
                        for (int j = 0; j < localRoute.Count; j++)
                        {
                            if (localRoute[j].line.ID == data._lineid)
                            {
                                startPos = localRoute[j].Item3.Item1 + (data._startPos - tmpDistBetweenOht);
                                endPos = localRoute[j].Item3.Item1 + (data._endPos - tmpDistBetweenOht);
                                break;
                            }
                            tmpDistBetweenOht += localRoute[j].dist;
                        }
                        NewLstPosData.Add(new PosData(data._celerate, data._startSpeed, startPos, data._startTime, data._endSpeed, endPos, data._endTime, data._lineid));
                    }
                    var tmpLineId = tmpLstPosData2.Last()._lineid;
                    var tmpEndPos = tmpLstPosData2.Last()._endPos;
                    if (initData.Line.ID == tmpLineId) { tmpEndPos += (double)initData.Distance; }
                    initData = ((ModelManager.Instance.SimNodes[tmpLineId] as TransportLine), tmpEndPos,
                                        tmpLstPosData2.Last()._endSpeed, tmpLstPosData2.Last()._endTime);

                    // The leader segment is advanced to the new start time with x += v·t + a·t²/2
                    // and v += a·t. The lines below then rebuild localRoute from the new state.
                    double movedTimeFromNowSimTime = (double)((Time)initData.Time - leadPd._startTime);
                    leadPd._startPos += (leadPd._startSpeed * movedTimeFromNowSimTime) + (0.5 * leadPd._celerate * movedTimeFromNowSimTime * movedTimeFromNowSimTime);
                    leadPd._startSpeed = leadPd._startSpeed + leadPd._celerate * movedTimeFromNowSimTime;
                    leadPd._startTime += (Time)movedTimeFromNowSimTime;
                }

                localRoute.Clear();
                fOhtMoveDist = 0;
                for (int i = 0; i < Route.Count; i++)
                {
                    if (Route[i].ID == initData.Line.ID)
                    {
                        for (int j = i; j < Route.Count; j++)
                        {
                            if (i == j)
                            {
                                fOhtMoveDist = Route[j].Length - initData.Distance; //최초 라인 길이
                                localRoute.Add((Route[j], fOhtMoveDist, (initData.Distance, Route[j].Length)));
                            }
                            else
                            {
                                fOhtMoveDist += Route[j].Length;
                                localRoute.Add((Route[j], fOhtMoveDist, (0, Route[j].Length)));
                            }
                            if (leadPd._lineid == Route[j].ID)
                            {
                                fOhtMoveDist -= (Route[j].Length - (double)leadPd._endPos);
                                localRoute[localRoute.Count - 1] = (localRoute.Last().line, fOhtMoveDist, (localRoute.Last().Item3.Item1, (double)leadPd._endPos));
                                break;
                            }
                        }
                        break;
                    }
                }

                double dOhtStartSpeed = initData.Speed; //initData를 리로드 했으므로 갱신
                double prevDist = 0;
                for (int i = 0; i < localRoute.Count; i++)
                {
                    if (localRoute[i].line.ID == leadPd._lineid)
                    {
                        prevDist += localRoute[i].dist - (leadPd._endPos - leadPd._startPos);
                        break;
                    }
                    prevDist += localRoute[i].dist;
                }
                var a0 = leadPd._startSpeed;
                var a1 = leadPd._celerate;
                var a2 = localRoute.Last().Item2;

                var decel0 = GetDecelerationForSpeed(a0);
                if (BoundaryLanding.TrySolveLandingA_WithLeader(0, dOhtStartSpeed, prevDist, a0, a1, a2 - myDistTravelFromStop,
                                                                decel0, -decel0, Speed, out var a_secured))
                {
                }
            }
            else if (leadPd._celerate > 0)
            {
                // startSpeed here holds the deceleration for the leader's start speed. It bounds
                // the solver's acceleration in both directions and caps a_adj.
                double startSpeed = GetDecelerationForSpeed(leadPd._startSpeed);
                double a_adj = 0.0;
                if (BoundaryLanding.TrySolveLandingA_WithLeader(
                        0.0,                                    
                        initData.Speed,                      
                        fOhtMoveDist - (leadPd._endPos - leadPd._startPos) - myDistTravelFromStop,                 
                        leadPd._startSpeed,                     
                        leadPd._celerate,                       
                        fOhtMoveDist - myDistTravelFromStop,                 
                        startSpeed,                      
                        -startSpeed,                     
                        Speed,                 
                        out a_adj,                              
                        1e-9)  
                    )
                {
                    if (a_adj > startSpeed)
                    {
                        a_adj = startSpeed;
                    }
                    // Over the leader segment's remaining time, speed and distance follow v = v0 +
                    // a·t and d = v0·t + a·t²/2. For example, v0 1000, a 500 and t 2 give 2000 and
                    // 3000.
                    double travelTime = (double)(leadPd._endTime - simTime);
                    double v_secured = initData.Speed + a_adj * travelTime;
                    double d_s = initData.Speed * travelTime + 0.5 * a_adj * travelTime * travelTime;
                    List<TransportLine> lstTransportLine = new List<TransportLine>();
                    var distsum = 0.0;
                    // Lines whose cumulative distance fits within d_s are included, and the end
                    // position on the next line is derived from d_s.
                    foreach (var localrouteline in localRoute)
                    {
                        if (localrouteline.dist <= d_s)
                        {
                            lstTransportLine.Add(localrouteline.line);
                        }
                        else
                        {
                            distsum = d_s - localrouteline.dist + localrouteline.Item3.Item1;
                            break;
                        }
                    }

                    return CreateMovementPlan(lstTransportLine, initData.Distance,
                                              distsum, initData.Speed, v_secured,
                                              (double)simTime, 0);
                }
            }
            return NewLstPosData;
        }
        #endregion

        #region [EQ Region]
        /// <summary>
        /// Speed at simTime taken from the plan. Inside a segment it is v0 + a·dt; otherwise it is
        /// the end speed of the last segment already finished. With no plan, or before the first
        /// segment, it is 0. A time in a gap between segments gives the earlier segment's end
        /// speed.
        /// </summary>
        private double GetCurSpeed(Time simTime)
        {
            double lSpeed = 0;
            for (int i = 0; i < LstPosData.Count; i++)
            {
                PosData pd = LstPosData[i];

                if (simTime < pd._startTime)
                {
                    continue;
                }
                else if (pd._startTime <= simTime && simTime <= pd._endTime)
                {
                    lSpeed = pd._startSpeed + pd._celerate * (double)(simTime - pd._startTime);
                    break;
                }
                else
                {
                    lSpeed = pd._endSpeed;
                }
            }
            return lSpeed;
        }

        /// <summary>
        /// Closes the open log entry and opens a REST entry at the current simulation time.
        /// </summary>
        public void StartRest(DateTime startTime)
        {
            RecordEnd();
            RecordStart(OHT_LOG_TYPE.REST);
        }

        /// <summary>
        /// Starting from a point, returns the end of the first leaving line that neither ends at
        /// NowMidS nor is Route[1]; a line ending at NowMidS triggers a recursive call on that end
        /// point. Other stations, and points with no such line, return s.
        /// </summary>
        private Station ChangeRouteStation(Station s, Station NowMidS)
        {
            if (s is OhtRailPoint)
            {
                foreach (OhtRailLine line in (s as OhtRailPoint).OutLines)
                {
                    if (line.EndPoint != NowMidS)
                    {
                        if (line.ID != Route[1].ID)
                        {
                            return line.EndPoint;
                        }
                    }
                    else
                    {
                        ChangeRouteStation(line.EndPoint, NowMidS);
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Writes this vehicle's log and average-speed records to XmlDB under its name and bay, as
        /// OHT_UTIL and OHT_SPD child rows. Both lists are sorted by start time first, and a final
        /// entry still open (start equal to end) is closed through RecordEnd(true). Each row is the
        /// kind or speed, start and end joined by '^', with times in seconds truncated to two
        /// decimals, so 12.3456 becomes 12.34. A table is written only when it has rows.
        /// </summary>
        public override void SaveTrafficData()
        {
            List<(string, string)> xmlNodeVariables = new List<(string, string)>();
            List<string> xmlNodeChildVariables = new List<string>();
            xmlNodeVariables.Add((OHT_WORK_LOG_COL.NAME.ToString(), Name));
            xmlNodeVariables.Add((OHT_WORK_LOG_COL.BAY.ToString(), Bay.ToString()));

            //Oht Util, 평균 속도 기록을 시작 시간 순으로 정렬.
            _lstUtil = _lstUtil.OrderBy(x => x.Item1).ToList();
            _lstAvgSpeed = _lstAvgSpeed.OrderBy(x => x.Item1).ToList();

            for (int i = 0; i < _lstUtil.Count; i++)
            {
                var utilInfo = _lstUtil[i];
                // RecordEnd(true) rewrites the last entry, so the entry is read again before
                // formatting.
                if (i == _lstUtil.Count - 1 && utilInfo.Item1 == utilInfo.Item2)    //마지막 일떄 최신화 못한 Record 수행.
                {
                    RecordEnd(true);
                    utilInfo = _lstUtil[i];
                }
                else if (i > 0 && _lstUtil[i].Item1 != _lstUtil[i - 1].Item2)
                {
                    //이전거랑 맞지 않음
                    Console.WriteLine("기록오류 in SaveTrafficData Func.");
                }

                // Elapsed time in seconds
                string str = utilInfo.Item3.ToString() + "^" + (Math.Floor(utilInfo.Item1.TotalSeconds * 100) / 100).ToString() + "^" +
                    (Math.Floor(utilInfo.Item2.TotalSeconds * 100) / 100).ToString();

                xmlNodeChildVariables.Add(str);
            }

            if (xmlNodeChildVariables.Count > 0)
                XmlDB.Instance.InsertNodeWithChildren(xmlNodeVariables, RESULT_TABLE_TYPE.OHT_UTIL.ToString(), xmlNodeChildVariables);

            xmlNodeChildVariables.Clear();

            for (int i = 0; i < _lstAvgSpeed.Count; i++)
            {
                (Time, Time, double) avgSpeedInfo = _lstAvgSpeed[i];
                // Breaks between consecutive speed records are only printed, and the last record
                // is not checked.
                if (i != _lstAvgSpeed.Count - 1 && i > 0 && _lstAvgSpeed[i].Item1 != _lstAvgSpeed[i - 1].Item2)
                {
                    //이전거랑 맞지 않음
                    Console.WriteLine("기록오류 in SaveTrafficData Func.");
                }

                // Elapsed time in seconds
                string str = Math.Round(avgSpeedInfo.Item3, 2).ToString() + "^" + (Math.Floor(avgSpeedInfo.Item1.TotalSeconds * 100) / 100).ToString() + "^" +
                             (Math.Floor(avgSpeedInfo.Item2.TotalSeconds * 100) / 100).ToString();

                xmlNodeChildVariables.Add(str);
            }
            if (xmlNodeChildVariables.Count > 0)
                XmlDB.Instance.InsertNodeWithChildren(xmlNodeVariables, RESULT_TABLE_TYPE.OHT_SPD.ToString(), xmlNodeChildVariables);
        }

        #endregion
    }
}
