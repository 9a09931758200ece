/*
 * Simulates a conveyor segment that admits parts, moves them along its length in timed steps and
 * hands them to the neighbouring node. IsEnter decides admission. Enter fixes each part's starting
 * distance and schedules a RequestNext event, and InternalFunction routes that event through Move
 * to the roll, belt or fixed-interval routine. Each step is stored as a constant-speed PosData
 * segment in DicLengthData, so GetPos, GetCurDistance and UpdateAnimationPos can work out a part's
 * distance at any time. Leave clears the part's per-part state, releases occupancy and wakes the
 * next part. When UseMTBF is set, FAILURE and REPAIR events alternate, and a failure suspends
 * every event tracked in _curEvt until the repair.
 */
using Logger;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Simulation.Engine;
using Simulation.Process;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using THREE;
using static Jalvatia.Model.Base.SimResultDBManager;
using Point = Simulation.Engine.Point;

namespace Jalvatia.Model.Base
{
    public partial class Conveyor : TransportLine
    {
        /// <summary>
        /// Chooses the routine Move dispatches to (ROLL, BELT or FIXED_INTERVAL); Enter and Leave
        /// also branch on it for start position and wake-up behaviour.
        /// </summary>
        [Storable(true)]
        private CONVEYOR_MOVE_TYPE _moveType;

        #region 물류파트 컨베이어 관련

        /// <summary>
        /// Occupancy flag that IsEnter reads when GetTwoway is false; RequestEntity sets it when an
        /// IROCV asks for a part, and Leave clears it under move-type-specific conditions.
        /// </summary>
        private bool _isOccupied;
        /// <summary>
        /// While the conveyor is occupied, IsEnter admits a part only if this equals the part's
        /// PType and is not NONE.
        /// </summary>
        private PART_TYPE _requiredPType;
        /// <summary>
        /// Part this conveyor is holding a place for; while occupied, a part with this ID passes
        /// IsEnter without the type check, and Enter clears it once that part actually enters.
        /// </summary>
        private Part _requiredPart;

        /// <summary>
        /// Gap kept between consecutive parts; it is added to the induction threshold and
        /// subtracted from a follower's limit behind the part ahead.
        /// </summary>
        [Storable(true)]
        private double _minPartIntervalLen;
        /// <summary>
        /// For BELT and FIXED_INTERVAL parts, the distance of the part ahead at the moment this
        /// part entered, or double.MaxValue when nothing was ahead; followers subtract it from the
        /// leader's planned end to get their own limit.
        /// </summary>
        private Dictionary<uint, double> _dicFrontLen;

        //FIXED_INTERVAL만 쓰는 변수
        [Storable(true)]
        private double _intervalSize;

        /// <summary>
        /// Events suspended by StartFailure, rescheduled by CompleteRepair.
        /// </summary>
        private List<Event> _reservedEvt;
        /// <summary>
        /// Remaining time of each suspended event keyed by event ID, so that CompleteRepair can
        /// re-add it at repair time plus this value.
        /// </summary>
        private Dictionary<uint, Time> _restTime;
        /// <summary>
        /// Every pending event scheduled through AddEvt, keyed by its SimPort; InternalFunction
        /// removes the entry when the event fires, so StartFailure sees only events still in the
        /// future.
        /// </summary>
        private Dictionary<SimPort, Event> _curEvt;

        /// <summary>
        /// The only motion parameter AddPosData uses: each step runs at this constant speed.
        /// </summary>
        private double _speed;
        private double _accel;
        private double _decel;

        /// <summary>
        /// Distance kept clear before the end; the stop point for a part is Length minus this minus
        /// half the part length.
        /// </summary>
        [Storable(true)]
        private double _stopingSpace;
        /// <summary>
        /// CheckInductionSpace admits another part only after the last part's rear edge, less the
        /// minimum gap, has passed this distance.
        /// </summary>
        [Storable(true)]
        private double _inductionSpace;
        [Storable(true)]
        private double _width;

        private Color _color;

        /// <summary>
        /// RIGID makes Enter rotate the part and its sub-parts to follow the conveyor direction;
        /// Leave resets the rotation.
        /// </summary>
        private PART_ATTACHMENT _partAttachment;

        #region 고장 관련

        /// <summary>
        /// When true, InitializeNode calls SetMTBF to schedule the first failure.
        /// </summary>
        private bool _useMTBF;
        /// <summary>
        /// Sampled through BaseUtill.SetDist for the time until the next failure; distMttr likewise
        /// gives each repair duration.
        /// </summary>
        private DistStruct distMttf = new DistStruct();
        private DistStruct distMttr = new DistStruct();
        /// <summary>
        /// While set, IsEnter refuses every part and UpdateAnimationPos stops moving parts, so they
        /// stay at their last drawn position.
        /// </summary>
        private bool isFailure;

        /// <summary>
        /// Set by StartFailure and CompleteRepair after the colour changes, and cleared by
        /// InitializeColor.
        /// </summary>
        public bool NeedColorUpdate { get; set; } = false;

        #endregion

        #endregion

        #region 적재 연계 관련

        /// <summary>
        /// 컨베이어에서 Rack 로봇으로 Part move
        /// </summary>
        private Part _ready2LeavePart;

        /// <summary>
        /// Invoked at the end of Leave with this conveyor as sender and null arguments, except when
        /// Leave returns early on the two-way path.
        /// </summary>
        private EventHandler _outEvt;

        private Dictionary<uint, Time> _dicWaitPartList;
        /// <summary>
        /// IDs of parts that found no destination ahead in a forward-move routine; a moving
        /// predecessor or Leave wakes them with a new RequestNext event.
        /// </summary>
        private List<uint> _lstWaitId = new List<uint>();

        //총 처리시간
        private double _processingTime = 18.25;
        private CONVEYOR_TYPE _type;

        /// <summary>
        /// Per part, the time of the last move decision or scheduled step; Enter seeds it with -1
        /// as a "none yet" marker for NeedUpdate.
        /// </summary>
        private Dictionary<uint, Time> _dicLastMoveTime = new Dictionary<uint, Time>();

        /// <summary>
        /// Per part, the time of the next RequestNext or hand-off; together with _dicLastMoveTime
        /// it stops a second step being planned before the pending one fires.
        /// </summary>
        private Dictionary<uint, Time> _dicScheduledMoveTime = new Dictionary<uint, Time>();

        /// <summary>
        /// Busy intervals as (start, end); an interval whose start equals its end is still open and
        /// GetUtilization counts it up to now.
        /// </summary>
        private List<Tuple<Time, Time>> _lstUtil = new List<Tuple<Time, Time>>();
        /// <summary>
        /// Set when a HOMEPOSTION conveyor has asked its stocker rail station for pickup, and
        /// cleared by KeepGoing when the hand-off goes to a conveyor.
        /// </summary>
        private bool _isWaitSTKCrane;
        /// <summary>
        /// Set when a neighbour requests a part from this conveyor and cleared on Leave;
        /// CanLoadWithSecondConv returns false while it is set.
        /// </summary>
        private bool _isLoading;

        private double _height = 1300;

        private DistStruct TimeDistStruct;
        /// <summary>
        /// Keys are written out by SaveTrafficData as seconds.
        /// </summary>
        private Dictionary<Time, int> _dicTraffic;
        #endregion

        #region 속성

        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Shape Info +")]
        public double Width
        {
            get { return _width; }
        }

        public bool IsWaitSTKCrane
        {
            get { return _isWaitSTKCrane; }
        }

        /// <summary>
        /// Filled from the _accSpeed column in LoadNode_xml.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(true)]
        [TypeConverter(typeof(SpeedStringConverter))]
        [Category("Simulation Node Info ")]
        public double AccSpeed
        {
            get { return _accel; }
        }

        /// <summary>
        /// Hidden from the property grid; StartFailure sets it and SetMTBF and CompleteRepair clear
        /// it.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        public bool IsFailure
        {
            get { return isFailure; }
            set { isFailure = value; }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [TypeConverter(typeof(SpeedStringConverter))]
        [Category("Simulation Node Info ")]
        public double DecSpeed
        {
            get { return _decel; }
        }

        public bool IsOccupied
        {
            get { return _isOccupied; }
            set { _isOccupied = value; }
        }

        public Part Ready2LeavePart
        {
            get { return _ready2LeavePart; }
            set { _ready2LeavePart = value; }
        }

        /// <summary>
        /// Callback raised by Leave after a part has left.
        /// </summary>
        public EventHandler OutEvt
        {
            get { return _outEvt; }
            set { _outEvt = value; }
        }

        /// <summary>
        /// Live map of pending events this node scheduled; it is the same dictionary StartFailure
        /// suspends and CompleteRepair refills through AddEvt.
        /// </summary>
        public Dictionary<SimPort, Event> CurEvt
        {
            get { return _curEvt; }
        }

        public THREE.Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        public CONVEYOR_MOVE_TYPE MoveType
        {
            get { return _moveType; }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        public PART_ATTACHMENT Attachment
        {
            get { return _partAttachment; }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        [TypeConverter(typeof(LengthStringConverter))]
        public double IntervalSize
        {
            get { return _intervalSize; }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        [TypeConverter(typeof(LengthStringConverter))]
        public double MinPartIntervalLength
        {
            get { return _minPartIntervalLen; }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [TypeConverter(typeof(TimeStringConverter))]
        [Category("Simulation Node Info +")]
        public double ProcessingTime
        {
            get { return _processingTime; }
        }

        /// <summary>
        /// Selects the station behaviour: HOMEPOSTION and EQPPORT parts wait at the first station
        /// in ArriveToStation, PICKING changes GetTwoway, and DISPENSER and MAGAZINE are excluded
        /// from in/out counts.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        public CONVEYOR_TYPE TYPE
        {
            get { return _type; }
            set { _type = value; }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [TypeConverter(typeof(SpeedStringConverter))]
        [Category("Simulation Node Info ")]
        public double Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        [TypeConverter(typeof(LengthStringConverter))]
        public double StopingSpace
        {
            get { return _stopingSpace; }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        [TypeConverter(typeof(LengthStringConverter))]
        public double InductionSpace
        {
            get { return _inductionSpace; }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Shape Info +")]
        [TypeConverter(typeof(LengthStringConverter))]
        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Read once per run in InitializeNode; changing it mid-run does not schedule or cancel
        /// failures.
        /// </summary>
        [Category("Simulation Node Info +")]
        public bool UseMTBF
        {
            get { return _useMTBF; }
            set { _useMTBF = value; }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        [DisplayName(" MTTF 분포")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public DistStruct DistMttf
        {
            get { return distMttf; }
            set { distMttf = value; }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        [DisplayName(" MTTR 분포")]
        public DistStruct DistMttr
        {
            get { return distMttr; }
            set { distMttr = value; }
        }

        #endregion

        /// <summary>
        /// Builds the segment between two transport points and links it both ways with conveyors
        /// already attached to those points; integer spacing arguments are stored as doubles.
        /// </summary>
        public Conveyor(uint id, string name, int capa, TransportPoint Start, TransportPoint End, CONVEYOR_TYPE type, CONVEYOR_MOVE_TYPE moveType, int inductionSpace, int stopingSpace, int intervalSize, int minPartIntervalLen, int width, PART_ATTACHMENT partAttachment) : base(id, name, Start, End)
        {
            this.Capa = capa;
            TYPE = type;
            _moveType = moveType;
            _inductionSpace = inductionSpace;
            _stopingSpace = stopingSpace;
            _intervalSize = intervalSize;
            _minPartIntervalLen = minPartIntervalLen;
            _width = width;
            _partAttachment = partAttachment;
            // Length is the straight-line distance between the points; for example, a start at
            // (0,0,0) and an end at (3000,4000,0) give 5000.
            Length = PVector3.Distance(End.PosVec3, Start.PosVec3);
            _isOccupied = false;
            _requiredPType = PART_TYPE.NONE;
            _isWaitSTKCrane = false;
            _isLoading = false;
            distMttf = new DistStruct();
            distMttr = new DistStruct();

            _curEvt = new Dictionary<SimPort, Event>();
            _reservedEvt = new List<Event>();
            _restTime = new Dictionary<uint, Time>();

            // Sets the default colour, the same one SetMTBF, CompleteRepair and InitializeColor
            // restore.
            Color = THREE.Color.Hex(0xB8C8E2);

            // Every line ending at Start is treated as a Conveyor and made an in-neighbour, and
            // this conveyor becomes its out-neighbour, so the link is visible from both sides
            // whichever was built first.
            foreach (Conveyor prevConv in Start.InLines)
            {
                prevConv.AddOutLinkNode(this);
                AddInLinkNode(prevConv);
            }

            // Same wiring in the other direction for lines leaving End.
            foreach (Conveyor nextConv in End.OutLines)
            {
                nextConv.AddInLinkNode(this);
                AddOutLinkNode(nextConv);
            }
            _dicTraffic = new Dictionary<Time, int>();

        }

        /// <summary>
        /// Resets the per-run utilization and per-part bookkeeping before a simulation run; SetMTBF
        /// then overwrites the colour if failures are enabled.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            _lstUtil = new List<Tuple<Time, Time>>();
            Color = new THREE.Color(0, 0, 0);
            _dicWaitPartList = new Dictionary<uint, Time>();
            _lstWaitId = new List<uint>();
            _dicLastMoveTime = new Dictionary<uint, Time>();
            _dicScheduledMoveTime = new Dictionary<uint, Time>();
            _dicFrontLen = new Dictionary<uint, double>();

            if (UseMTBF)
            {
                SetMTBF();
            }
        }

        /// <summary>
        /// Clears any failure, restores the default colour and schedules the first FAILURE event at
        /// now plus a sample from the MTTF distribution; AddEvt records it in _curEvt.
        /// </summary>
        private void SetMTBF()
        {
            IsFailure = false;
            Color = THREE.Color.Hex(0xB8C8E2);
            SimPort portMTBF = new SimPort((byte)ConveyorPortTypes.FAILURE, this);
            AddEvt(SimEngine.Instance.TimeNow + BaseUtill.SetDist(distMttf), portMTBF);
        }

        /// <summary>
        /// Returns true only when IsTwoWay is set and the conveyor is not a PICKING conveyor whose
        /// first outgoing line is a two-way Conveyor; that PICKING case is treated as one-way.
        /// </summary>
        public bool GetTwoway()
        {
            bool rtn = false;
            // 이전이 EQP포트이고 다음이 컨베이어면서 2웨이다? > 외부2웨이라서 2웨이처럼
            if (TYPE.Equals(CONVEYOR_TYPE.PICKING) && this.EndPoint.OutLines.Count > 0 && this.EndPoint.OutLines.First() is Conveyor && (this.EndPoint.OutLines.First() as Conveyor).IsTwoWay) rtn = true;
            // rtn only turns a true IsTwoWay into false; a one-way conveyor stays one-way in every
            // case.
            if (IsTwoWay == false || rtn) return false;
            return true;
        }

        public void SetLoading()
        {
            _isLoading = true;
        }

        /// <summary>
        /// Admission checks run in a fixed order: capacity, failure, occupancy and then induction
        /// space. With Capa 3 and three parts entered, the first check rejects. A free conveyor
        /// still rejects while the last part is too close to the start.
        /// </summary>
        public override bool IsEnter(SimPort port)
        {
            var part = port.Object as Part;

            // 꽉차서 못들어옴
            if (Capa <= EnteredEntities.Count)
                return false;

            // 고장상태이면 못들어옴
            if (IsFailure)
                return false;

            // 점유 상태인지 아닌지 확인
            var isOccupied = GetTwoway() ? ((CCS)CS).Get2WayOccupied(this) : _isOccupied;
            // 컨베이어가 가지고 있는 PType
            var entityPType = _requiredPType;

            // 점유상태면 들어갈 수 있는 케이스인지 확인
            if (isOccupied)
            {
                // 나한테 들어왔어야 했던 파트가 진입한 상태면 들어갈 수 있음
                if (_requiredPart != null && _requiredPart.ID == part.ID)
                    return true;

                // port에 들어온 파트와 내 타입이 같거나, RVCV 2웨이 체크를 통해 RVCV가 들어올 수 있으면 통과
                // Rvcv > conv : 강제 점유 X > entityType None이라서 들어올 수 있음.
                // Conv > conv : 들어오는 파트가 어차피 Conv.Port.isLoading으로 대체되는 형식이라 강제 점유
                // Conv > rvcv : 파트 타입 비교
                if (!(port.FromNode is Conveyor convConv && convConv.GetTwoway() && GetTwoway()))
                {
                    // Reached when occupied, the part is not the reserved one, and the link is not
                    // two-way conveyor to two-way conveyor; the part passes only if its type
                    // matches a non-NONE _requiredPType.
                    if (entityPType == PART_TYPE.NONE || entityPType != part.PType)
                        return false;
                }
            }

            // 점유 상태가 아니더라도 최소 길이 떨어지면 못들어옴
            if (CheckInductionSpace() == false)
                return false;

            return true;
        }

        /// <summary>
        /// Allows entry when nothing is tracked yet; otherwise it takes the last part's current
        /// distance, subtracts half its length and the minimum gap, and compares the result with
        /// the induction space.
        /// </summary>
        private bool CheckInductionSpace()
        {
            if (DicLengthData.Count == 0 || EnteredEntities.Count == 0)
                return true;

            double lastPartLen = EnteredEntities.Last().Size.Y;
            // Example: a last part 400 long at distance 900 with a gap of 10 gives 900 - 200 - 10
            // = 690, which passes an induction space of 500 but fails one of 700.
            var lastPartTip = GetPos(SimEngine.Instance.TimeNow, EnteredEntities.Last().ID) - lastPartLen / 2 - _minPartIntervalLen;
            if (lastPartTip >= _inductionSpace)
                return true;
            return false;
        }

        /// <summary>
        /// Signed angle in degrees from vStart to vEnd using only their Y and Z components, from
        /// atan2 of the 2D cross and dot products; results past ±90 are folded back, so 120 becomes
        /// 60 and -150 becomes -30, and opposite directions give the same tilt.
        /// </summary>
        public double GetAngleYZ(PVector3 vStart, PVector3 vEnd)
        {
            double N = vStart.Y * vEnd.Z - vEnd.Y * vStart.Z;
            double Z = vStart.Y * vEnd.Y + vStart.Z * vEnd.Z;
            double angle = Math.Atan2(N, Z) * 180.0 / Math.PI;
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
        /// Same computation using the X and Z components, folded into [-90, 90].
        /// </summary>
        public double GetAngleXZ(PVector3 vStart, PVector3 vEnd)
        {
            double N = vStart.X * vEnd.Z - vEnd.X * vStart.Z;
            double Z = vStart.X * vEnd.X + vStart.Z * vEnd.Z;
            double angle = Math.Atan2(N, Z) * 180.0 / Math.PI;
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
        /// Signed angle in the XY plane, not folded, so it covers the full turn; from (0,1,0) to
        /// (1,0,0) the cross term is -1 and the dot is 0, giving -90.
        /// </summary>
        public double GetAngle(PVector3 vStart, PVector3 vEnd)
        {
            double N = vStart.X * vEnd.Y - vEnd.X * vStart.Y;
            double Z = vStart.X * vEnd.X + vStart.Y * vEnd.Y;
            double angle = Math.Atan2(N, Z) * 180.0 / Math.PI;
            return angle;
        }

        /// <summary>
        /// Tilt used for rigid attachment: the XZ angle against the X axis and the YZ angle against
        /// the Y axis are compared, and the one with the smaller magnitude is negated and returned.
        /// </summary>
        private double GetAttatchAngle(PVector3 vec)
        {
            double xAngle = GetAngleXZ(vec, new PVector3(1, 0, 0));
            double yAngle = GetAngleYZ(vec, new PVector3(0, 1, 0));


            // Example: for direction (0.8, 0, 0.6) the XZ angle is about -36.87 and the YZ angle
            // is -90, so the result is about 36.87.
            if (Math.Abs(xAngle) < Math.Abs(yAngle)) return -xAngle;
            return -yAngle;
        }

        /// <summary>
        /// Registers an arriving part: optional rigid orientation, station length correction,
        /// reservation and alarm handling, move-time seeds, utilization, in-count, then a start
        /// distance chosen by origin and move type, and finally the first RequestNext at simTime.
        /// </summary>
        protected override void Enter(Time simTime, SimPort port)
        {
            #region 자재 부착 방식

            // 자재 부착 방식이 '강체 부착'인 경우 자재가 컨베이어 방향을 바라 보도록 설정
            if (_partAttachment == PART_ATTACHMENT.RIGID)
            {
                // Heading is the XY angle from +Y to the conveyor direction, applied as a rotation
                // about Z; the tilt from GetAttatchAngle is a rotation about X.
                double pureAngle =  GetAngle(new PVector3(0, 1, 0), this.Direction);
                double attachAngle =  GetAttatchAngle(this.Direction);

                THREE.Quaternion trueQuat = new THREE.Quaternion();
                THREE.Quaternion falseQuat = new THREE.Quaternion();

                trueQuat.SetFromAxisAngle(new THREE.Vector3(0, 0, 1), (float)(Math.PI / 180 * pureAngle));
                falseQuat.SetFromAxisAngle(new THREE.Vector3(1, 0, 0), (float)(Math.PI / 180 * attachAngle));

                // Multiplying the heading by the tilt combines them into one rotation, which is
                // converted to the geometry quaternion type and copied to the part and each part
                // in LstPart.
                trueQuat.Multiply(falseQuat);

                Jalvatia.Geometry.Quaternion outputQuat = new Jalvatia.Geometry.Quaternion(trueQuat.X, trueQuat.Y, trueQuat.Z, trueQuat.W);
                (port.Object as Part).AttatchQuaternion = outputQuat;

                if (port.Object as Part != null)
                {
                    foreach (var item in (port.Object as Part).LstPart)
                    {
                        item.AttatchQuaternion = outputQuat;
                    }
                }
            }

            #endregion

            // The stop point for this part is computed here only so the first station can be
            // checked against it.
            double partY = port.Object.Size.Y / 2;

            double LastPointLen = Length - _stopingSpace - partY; //도착하고 멈추는 지점의 Length
            // Stays double.MaxValue when the conveyor has no stations, which skips the station
            // adjustment.
            double resultDest = double.MaxValue;

            if (LineStations.Count > 0)
            {
                resultDest = LineStations.First().Length;
            }

            // 컨베이어 디버거 > 자기 진입 응답시점에서 도착 후 거리 조정할 필요 있는지 확인
            if (resultDest != double.MaxValue && resultDest > LastPointLen)
            {
                // Called for its side effect: a first station past this part's stop point is moved
                // to one unit before it, and that change persists for later parts.
                resultDest = AdjustStationLength(port.Object as Part);
            }

            // 파트가 해당 컨베이어의 다음에 들어갈 목적으로 요청했는지 확인
            if (_requiredPart != null && _requiredPart.ID == (port.Object as Part).ID)
            {
                // The reservation is used up once the reserved part is inside, so IsEnter no
                // longer lets it bypass the occupancy check.
                _requiredPart = null;
            }

            // 외부 이동로봇 or 자재운반 이동수단에서 들어온건지 확인
            if ((port.FromNode is Diverter || port.FromNode is Conveyor || port.FromNode is IROCV || port.FromNode is StockerCrane) == false 
                && (port.Object as Part).MR != null)
            {
                ((CCS)CS).AlarmArriveEntity(simTime, StartPoint, port.Object as Part, port.FromNode as TXNode);
            }

            // simTime에서 통과한 Entity 리스트에 추가
            if (!_dicLastMoveTime.ContainsKey(port.Object.ID))
                _dicLastMoveTime.Add(port.Object.ID, -1);
            // The -1 seeds let NeedUpdate approve the part's first step; existing entries are
            // kept.
            if (!_dicScheduledMoveTime.ContainsKey(port.Object.ID))
                _dicScheduledMoveTime.Add(port.Object.ID, -1);


            // 처음 생긴 파트인 경우 Compeleted Util을 건너 뜀
            if (EnteredEntities.Count == 1)
            {
                // A lone entered part opens a new busy interval; Leave closes it when the last
                // part leaves.
                StartRecoredUtil(SimEngine.Instance.TimeNow);
            }
            (port.Object as Part).WaitStartTime = 0;
            (port.Object as Part).SetCurNode(this);

            // 컨베이어에서 다른 컨베이어로 이동했을때는 Part_IN_AGV 를 그리지 않음
            if (!(port.FromNode is Conveyor || port.FromNode is Diverter)) (port.Object as Part).RecordPartIn(this);
            // Counts the part in and updates the peak of entered plus waiting parts, except on
            // DISPENSER and MAGAZINE conveyors.
            RecordInObj(port.Object.ID, simTime);

            // 첫 컨베이어인 경우 첫번째 station 위치에 생성, 소팅조에서 넘어오는 파트는 X 위치는 상관없어서 그냥 둠
            if (!(port.FromNode is Conveyor || port.FromNode is Diverter) && LineStations.Count > 0)
            {
                // Parts from other node types on a conveyor with stations start at the first
                // station: station X and Y, conveyor Z, and the station's length as the initial
                // distance.
                port.Object.PosVec3 = new PVector3(LineStations.First().PosVec3.X, LineStations.First().PosVec3.Y, PosVec3.Z);
                // The first station is cast to ConveyorStation for its Length; Add throws if the
                // part already has an entry.
                DicInitialLength.Add(port.Object.ID, (LineStations.First() as ConveyorStation).Length);
                DicLengthData.Add(port.Object.ID, new List<PosData>());
                if (_moveType.Equals(CONVEYOR_MOVE_TYPE.BELT) || _moveType.Equals(CONVEYOR_MOVE_TYPE.FIXED_INTERVAL))
                {
                    _dicFrontLen.Add(port.Object.ID, double.MaxValue);
                    // Scans from the back for this part; the entry before it is the part ahead,
                    // and that part's current distance becomes the front length used to limit this
                    // follower.
                    for (int i = EnteredEntities.Count - 1; i >= 0; i--)
                    {
                        if (EnteredEntities[i].ID == port.Object.ID && i > 0)
                        {
                            _dicFrontLen[port.Object.ID] = GetPos(simTime, EnteredEntities[i - 1].ID);
                            break;
                        }
                    }
                }
            }
            else if (_moveType.Equals(CONVEYOR_MOVE_TYPE.ROLL))
            {
                // 2웨이에서 FromNode가 Out 라인의 컨베이어이면 역방향
                // 2웨이에서 FromNode가 In 라인의 Diverter이고 In 라인에 컨베이어가 있으면 역방향
                // 나머지는 정방향

                if (IsTwoWay &&
                    ((OutLinkNodes.Contains(port.FromNode) && port.FromNode is Conveyor)
                || (InLinkNodes.Contains(port.FromNode) && port.FromNode is Diverter && InLinkNodes.Find(x => x is Conveyor) != null)))
                {
                    (port.Object as Part).IsForward = false;
                    // Reverse entry on a two-way conveyor: the part starts at the end point with
                    // distance Length and travels toward 0.
                    port.Object.PosVec3 = EndPoint.PosVec3;
                    DicInitialLength.Add(port.Object.ID, Length);
                }
                else
                {
                    (port.Object as Part).IsForward = true;
                    // Forward entry starts at the start point with distance 0.
                    port.Object.PosVec3 = StartPoint.PosVec3;
                    DicInitialLength.Add(port.Object.ID, 0);
                }

                DicLengthData.Add(port.Object.ID, new List<PosData>());
            }
            else if (_moveType.Equals(CONVEYOR_MOVE_TYPE.BELT) || _moveType.Equals(CONVEYOR_MOVE_TYPE.FIXED_INTERVAL))
            {
                (port.Object as Part).IsForward = true;
                // BELT and FIXED_INTERVAL always enter forward at distance 0 here and record the
                // front length as in the station case.
                port.Object.PosVec3 = StartPoint.PosVec3;
                DicInitialLength.Add(port.Object.ID, 0);
                DicLengthData.Add(port.Object.ID, new List<PosData>());
                _dicFrontLen.Add(port.Object.ID, double.MaxValue);

                for (int i = EnteredEntities.Count - 1; i >= 0; i--)
                {
                    if (EnteredEntities[i].ID == port.Object.ID && i > 0)
                    {
                        _dicFrontLen[port.Object.ID] = GetPos(simTime, EnteredEntities[i - 1].ID); //앞에는 지금 시간에 대한 거리를 사용한다.
                        break;
                    }
                }
            }
            // Schedules RequestNext at the current time so Move plans the part's first step.
            AddMoveEvt(port.Object as Part, simTime);
        }

        /// <summary>
        /// Walks the part's segments in order: finished segments advance the distance to their end,
        /// a segment containing simTime is interpolated at its start speed, and a segment not yet
        /// begun stops the walk. Example: initial 0 and a segment from 0 at t=10 to 1000 at t=20 at
        /// speed 100 gives 500 at t=15, 1000 at t=25 and 0 at t=5; a segment whose start exceeds
        /// its end is interpolated downward.
        /// </summary>
        private double GetPos(Time simTime, uint idx)
        {
            var tmpEntPos = DicInitialLength[idx];
            foreach (var v in DicLengthData[idx])
            {
                if (simTime >= v._endTime)
                {
                    tmpEntPos = v._endPos;
                }
                else if (simTime < v._startTime)
                {
                    break;
                }
                if (simTime >= v._startTime && simTime < v._endTime)
                {
                    tmpEntPos = v._startPos > v._endPos ? v._startPos - (simTime - v._startTime) * v._startSpeed : v._startPos + (simTime - v._startTime) * v._startSpeed;
                    break;
                }
            }
            return tmpEntPos;
        }

        /// <summary>
        /// Clears the leaving part's per-part state, closes utilization when the conveyor empties,
        /// then either releases the two-way group and returns, or frees occupancy and wakes the
        /// next part according to the move type.
        /// </summary>
        protected override void Leave(Time simTime, SimPort port)
        {
            // 컨베이어에서 떠나려는 파트와 DicLengthData에서 꺼내려는 파트가 동일한지 확인
            // 목적 : 타 필드변수나 리스트 초기화
            var part = port.Object as Part;

            #region 자재 부착 방식

            // Resets the orientation Enter may have applied, for the part and for each part in
            // LstPart.
            part.AttatchQuaternion = new Jalvatia.Geometry.Quaternion();

            if (part != null)
            {
                foreach (var item in (part as Part).LstPart)
                {
                    item.AttatchQuaternion = new Jalvatia.Geometry.Quaternion();
                }
            }
            #endregion

            // Dropping both move-time entries keeps NeedUpdate's dictionaries limited to parts
            // still on the conveyor.
            _dicLastMoveTime.Remove(part.ID);
            _dicScheduledMoveTime.Remove(part.ID);
            // Removes every occurrence of the ID from the wait list, scanning backwards so
            // RemoveAt does not skip entries.
            for (int i = _lstWaitId.Count - 1; i >= 0; i--)
            {
                if (_lstWaitId[i] == part.ID)
                {
                    _lstWaitId.RemoveAt(i);
                }
            }
            // Out-counting skips DISPENSER and MAGAZINE and always records PART_TYPE.NONE.
            RecordOutObj(port.Object.ID, simTime, PART_TYPE.NONE);
            // No parts left, so the open busy interval is closed at the current time.
            if (EnteredEntities.Count == 0)
            {
                EndRecoredUtil();
            }

            // Without its position data, UpdateAnimationPos no longer moves the part from this
            // conveyor.
            DicInitialLength.Remove((port.Object as Part).ID);

            //Length, x y z 제거
            DicLengthData.Remove((port.Object as Part).ID);

            // A part carried on top has its own distance entries, which are dropped together with
            // the carrier's.
            if ((port.Object as Part).AbovePart != null)
            {
                DicInitialLength.Remove((port.Object as Part).AbovePart.ID);

                //Length, x y z 제거
                DicLengthData.Remove((port.Object as Part).AbovePart.ID);
            }

            if (_isLoading)
                _isLoading = false;
            part.UsingHomposition = false;


            // 2웨이 컨베이어의 한쪽이 점유 상태라면 미리 잡았던 다른 쪽도 해제 
            if ((port.FromNode is Conveyor convConv && convConv.GetTwoway()) == false && GetTwoway())
            {
                // On this path the method returns after the CCS group release, so it skips the
                // next-part wake-up, Request2EnterArrivedEntities and the OutEvt callback;
                // Dictionary.Remove on keys already removed simply returns false.
                DicInitialLength.Remove((port.Object as Part).ID);

                //Length, x y z 제거
                DicLengthData.Remove((port.Object as Part).ID);
                if ((port.Object as Part).AbovePart != null)
                {
                    DicInitialLength.Remove((port.Object as Part).AbovePart.ID);
                    DicLengthData.Remove((port.Object as Part).AbovePart.ID);
                }

                ((CCS)CS).Set2WayGroupOccupied(simTime, this, false);
                return;
            }

            // ROLL: only a first part that is on the wait list is rescheduled, because a part with
            // a step in progress will call Move itself when that step ends.
            if (_moveType.Equals(CONVEYOR_MOVE_TYPE.ROLL))
            {
                // 다음 파트 이동 시키키
                if (EnteredEntities.Count > 0 && _lstWaitId.Contains(EnteredEntities.First().ID))
                {
                    AddMoveEvt(EnteredEntities.First() as Part, simTime);
                }
                // 팔렛트 부착 컨베이어인 경우 혹은 CCS에 의해 점유 상태 변경이 필요한 경우에만 점유 상태 false로
                if (!(TYPE.Equals(CONVEYOR_TYPE.EQPPORT) && LineStations.Count > 0 && LineStations.First().OutLinkNodes.Count > 0 && LineStations.First().OutLinkNodes.First() is IROCV && port.FromNode is IROCV))
                {
                    // Occupancy is kept only for an EQPPORT conveyor whose first station leads to
                    // an IROCV, when the leaving part also came from an IROCV; in every other case
                    // it is freed before waiting arrivals are pulled in.
                    _isOccupied = false;
                }
                Request2EnterArrivedEntities(simTime);
            }
            else if (_moveType.Equals(CONVEYOR_MOVE_TYPE.BELT) || _moveType.Equals(CONVEYOR_MOVE_TYPE.FIXED_INTERVAL))
            {
                // BELT and FIXED_INTERVAL parts also carry a front length entry that must go.
                _dicFrontLen.Remove(part.ID);
                // IROCV 에 들어간 파트가 돌아와 떠나면 (RequestEntity 의 IROCV 점유) 점유 해제
                if (TYPE.Equals(CONVEYOR_TYPE.EQPPORT) && !(port.FromNode is IROCV))
                {
                    // On these move types only an EQPPORT conveyor releases occupancy, and only
                    // when the part did not come from an IROCV.
                    _isOccupied = false;
                }
                if (EnteredEntities.Count > 0)
                {
                    // The new leader always gets a RequestNext now, whether or not it was waiting.
                    AddMoveEvt(EnteredEntities.First() as Part, simTime);
                }
                Request2EnterArrivedEntities(simTime);
            }

            if (_outEvt != null)
            {
                _outEvt(this, null);
            }
        }

        /// <summary>
        /// Opens a busy interval as (st, st); the equal pair marks it as still open.
        /// </summary>
        public void StartRecoredUtil(Time st)
        {
            _lstUtil.Add(new Tuple<Time, Time>(st, st));
        }

        /// <summary>
        /// Replaces the last interval with one ending now; it needs at least one interval in the
        /// list, and calling it twice moves the end forward again.
        /// </summary>
        public void EndRecoredUtil()
        {
            _lstUtil[_lstUtil.Count - 1] = new Tuple<Time, Time>(_lstUtil.Last().Item1, SimEngine.Instance.TimeNow);
        }

        /// <summary>
        /// Sums closed intervals, plus the last one up to now if it is still open, and divides by
        /// the current time. Example: intervals (10,30) and (50,50) at time 100 give 20 + 50 = 70
        /// busy seconds, so the result is 0.7. Open intervals that are not last add nothing.
        /// </summary>
        public double GetUtilization()
        {
            double busyTime = 0;

            for (int i = 0; i < _lstUtil.Count; i++)
            {
                if (_lstUtil[i].Item1 != _lstUtil[i].Item2)
                {
                    busyTime += (_lstUtil[i].Item2 - _lstUtil[i].Item1).TotalSeconds;
                }
                else if (_lstUtil[i].Item1 == _lstUtil[i].Item2 && i == _lstUtil.Count - 1)
                {
                    busyTime += (SimEngine.Instance.TimeNow - _lstUtil[i].Item1).TotalSeconds;
                }
            }

            if (busyTime != 0)
            {
                return busyTime / SimEngine.Instance.TimeNow;
            }
            return 0;
        }
        #region 데이터 로드, 파싱, 시각화
        /// <summary>
        /// 메인 툴 시작 시 DB에 저장되어 있는 필드 혹은AGV 속성을 불러와 로딩합니다.
        /// </summary>
        public static new void LoadNode_xml()
        {
            // Builds one Conveyor per row of the "Conveyor" table and registers it with
            // ModelManager; the first exception ends the loop and is logged, and nodes added
            // before it stay registered.
            try
            {
                DataTable dt = XmlDB.Instance.GetDataTablebyNodeName("Conveyor");
                if (dt == null) return;

                foreach (DataRow row in dt.Rows)
                {
                    //Base
                    int id = int.Parse(row["_id"].ToString());
                    string name = row["_name"].ToString();

                    //Segment
                    CONVEYOR_MOVE_TYPE convMoveType = (CONVEYOR_MOVE_TYPE)(row.Table.Columns.Contains("_convMoveType") ? int.Parse(row["_convMoveType"].ToString()) : 0);
                    int inductionSpace = row.Table.Columns.Contains("_inductionSpace") ? Convert.ToInt32(row["_inductionSpace"]) : 0;
                    int stopingSpace = row.Table.Columns.Contains("_stopingSpace") ? Convert.ToInt32(row["_stopingSpace"]) : 0;
                    int intervalSize = row.Table.Columns.Contains("_intervalSize") ? Convert.ToInt32(row["_intervalSize"]) : 0;
                    int minPartIntervalLen = row.Table.Columns.Contains("_minPartIntervalLen") ? Convert.ToInt32(row["_minPartIntervalLen"]) : 10;
                    int width = row.Table.Columns.Contains("_width") ? Convert.ToInt32(row["_width"]) : 1000;

                    PART_ATTACHMENT partAttachment = (PART_ATTACHMENT)(row.Table.Columns.Contains("_partAttachment") ? int.Parse(row["_partAttachment"].ToString()) : 1);
                    CONVEYOR_TYPE conveyorType = (CONVEYOR_TYPE)int.Parse(row["_conveyorType"].ToString());
                    string color = dt.Columns.Contains("Color") ? row["Color"].ToString() : string.Empty;
                    double speed = Convert.ToDouble(row["_speed"]);
                    double decSpeed = dt.Columns.Contains("_decSpeed") ? Convert.ToDouble(row["_decSpeed"]) : 200.0;
                    double accSpeed = Convert.ToDouble(row["_accSpeed"]);

                    // Position is comma-separated and each part is truncated to an int, so
                    // "1500.7,200,0" gives (1500, 200, 0).
                    var position = row["Position"].ToString().Split(',');
                    int x = (int)Convert.ToDouble(position[0]);
                    int y = (int)Convert.ToDouble(position[1]);
                    int z = (int)Convert.ToDouble(position[2]);

                    int capa = Convert.ToInt32(row["_capa"]);
                    string layerName = row["Node_Layer"].ToString();
                    uint fromID = Convert.ToUInt32(row["_fromPoint_ID"].ToString());
                    uint toID = Convert.ToUInt32(row["_toPoint_ID"].ToString());


                    bool isTwoWay = Convert.ToBoolean(row["_isTwoWay"].ToString());

                    // Both endpoints must already be registered, because the constructor reads
                    // their in- and out-lines to link neighbours.
                    var sPoint = ModelManager.Instance.SimNodes[fromID] as ConveyorPoint;
                    var ePoint = ModelManager.Instance.SimNodes[toID] as ConveyorPoint;
                    Conveyor newNode = new Conveyor((uint)id, name, capa, sPoint, ePoint, conveyorType, convMoveType, inductionSpace, stopingSpace, intervalSize, minPartIntervalLen, width, partAttachment);
                    newNode.IsTwoWay = isTwoWay;
                    newNode.PosVec3 = new PVector3(x, y, z);
                    newNode.Speed = speed;
                    newNode._accel = accSpeed;
                    newNode._decel = decSpeed;
                    newNode.MeshColor = BaseUtill.ConvertStringToColor(color);

                    newNode._processingTime = dt.Columns.Contains("_processingTime") ? Convert.ToDouble(row["_processingTime"]) : 18.25;
                    // The normalized start-to-end vector is the Direction used for rigid
                    // attachment angles and for placing parts in UpdateAnimationPos.
                    PVector3 dir = (newNode.EndPoint.PosVec3 - newNode.StartPoint.PosVec3);
                    dir.Normalize();

                    // 고장
                    newNode.UseMTBF = dt.Columns.Contains("_bAvailableMtbf") ? Convert.ToBoolean(row["_bAvailableMtbf"]) : false;
                    newNode.Direction = dir;

                    newNode.LayerName = row["Node_Layer"].ToString();
                    // Layer is the same column as LayerName, parsed as an integer.
                    newNode.Layer = Convert.ToInt32(row["Node_Layer"].ToString());
                    ModelManager.Instance.AddNode(newNode);
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        #endregion

        public static int LoadLevel = 4;
        public override void OutputFunction(Time simTime, SimPort port)
        {
            base.OutputFunction(simTime, port);
        }

        /// <summary>
        /// Handles this node's own scheduled events; the fired port is removed from _curEvt first,
        /// so a failure starting now does not try to suspend it. Exceptions are logged and
        /// swallowed.
        /// </summary>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            try
            {
                _curEvt.Remove(port);

                base.InternalFunction(simTime, port);
                switch (port.PortType)
                {
                    // A scheduled step or hand-off point was reached, so the next step is planned.
                    case (byte)ConveyorPortTypes.RequestNext:
                        Move(simTime, port.Object as Part);
                        break;
                    // This port type is routed to the station hold check; its true or false result
                    // is ignored here.
                    case (byte)EventPortTypes.Move:
                        {
                            ArriveToStation(simTime, port.Object as Part);

                            break;
                        }
                    // FAILURE and REPAIR alternate: each handler schedules the other.
                    case (byte)ConveyorPortTypes.FAILURE:
                        {
                            StartFailure(simTime);
                            break;
                        }
                    case (byte)ConveyorPortTypes.REPAIR:
                        {
                            CompleteRepair(simTime);
                            break;
                        }
                }
            }
            catch (Exception log)
            {
                ErrorLogger.SaveLog(log);
            }
        }


        #region 고장 구현
        /// <summary>
        /// Marks the conveyor failed and samples a repair duration. Every pending event is then
        /// moved to the reserved list with its remaining time and removed from the calendar, and
        /// in-flight segments are shifted by the repair time. Finally REPAIR is scheduled and the
        /// duration returned.
        /// </summary>
        public double StartFailure(Time simTime)
        {
            IsFailure = true;
            Color = THREE.Color.Hex(0xFF6666);
            //진행중인 이벤트를 지워야한다
            double failTime = BaseUtill.SetDist(distMttr);
            Time repairTime = failTime;
            NeedColorUpdate = true;
            if (_curEvt.Count != 0)
            {
                // Iterates over a copy because entries are removed from _curEvt inside the loop.
                foreach (var item in new Dictionary<SimPort, Event>(_curEvt))
                {
                    Time restTime = item.Value.Time - simTime;

                    // Example: an event due at 200 with a failure at 150 stores 50; with a repair
                    // of 30 it is re-added at 180 + 50 = 230.
                    _restTime.Add(item.Value.ID, restTime);
                    _reservedEvt.Add(item.Value);
                    uint objID = item.Key.Object.ID;
                    if (DicLengthData.ContainsKey(objID))
                    {
                        var entData = DicLengthData[objID];
                        for (int j = 0; j < entData.Count; j++)
                        {
                            // Only a segment running at the failure time is shifted, so the
                            // segment from 100 to 200 in that example becomes 130 to 230, ending
                            // when the resumed event fires.
                            if (entData[j]._endTime > simTime && entData[j]._startTime < simTime)
                            {
                                var newPosData = new PosData(entData[j]._celerate,
                                    entData[j]._startSpeed, entData[j]._startPos, entData[j]._startTime + repairTime,
                                    entData[j]._endSpeed, entData[j]._endPos, entData[j]._endTime + repairTime
                                    , 0);
                                entData[j] = newPosData;
                            }
                        }
                    }
                    RemoveCurEvt(item.Value);
                    _curEvt.Remove(item.Key);
                }
            }

            // The FAILURE event that triggered this call is no longer in _curEvt, so only the new
            // REPAIR entry remains.
            SimPort portMTBF = new SimPort((byte)ConveyorPortTypes.REPAIR, this);
            AddEvt(simTime + failTime, portMTBF);

            return failTime;
        }

        /// <summary>
        /// The calendar is bucketed by time divided by 10 and truncated, so an event at 237.5 is
        /// looked up in slot 23; scanning from the end, the first entry matching node ID, time and
        /// port type is removed.
        /// </summary>
        private void RemoveCurEvt(Event evt)
        {
            var slot = (int)((float)evt.Time / 10);
            for (int i = EvtCalendar.DicEvt[slot].Count - 1; i >= 0; i--)
            {
                if (EvtCalendar.DicEvt[slot][i].NodeCore.ID == evt.NodeCore.ID && EvtCalendar.DicEvt[slot][i].Time == evt.Time
                    && EvtCalendar.DicEvt[slot][i].Port.PortType == evt.Port.PortType)
                {
                    EvtCalendar.DicEvt[slot].RemoveAt(i);
                    break;
                }
            }
        }
        /// <summary>
        /// Restores the default colour and clears the redraw flag.
        /// </summary>
        public override void InitializeColor()
        {
            Color = THREE.Color.Hex(0xB8C8E2);
            NeedColorUpdate = false;
        }
        /// <summary>
        /// Clears the failure, re-adds each suspended event at now plus its stored remaining time
        /// and schedules the next failure. Arrived entities are pulled in only when no event was
        /// resumed, because resumed steps continue the flow themselves.
        /// </summary>
        public void CompleteRepair(Time simTime)
        {
            IsFailure = false;
            Color = THREE.Color.Hex(0xB8C8E2);
            bool isEvtRun = false;
            NeedColorUpdate = true;
            if (_reservedEvt.Count != 0)
            {
                foreach (var item in new List<Event>(_reservedEvt))
                {
                    AddEvt(simTime + _restTime[item.ID], item.Port);
                    _restTime.Remove(item.ID);
                    _reservedEvt.Remove(item);

                }
                isEvtRun = true;
            }

            SimPort portMTBF = new SimPort((byte)ConveyorPortTypes.FAILURE, this);
            AddEvt(simTime + BaseUtill.SetDist(distMttf), portMTBF);

            if (isEvtRun == false && ArrivedPorts.Count > 0)
            {
                Request2EnterArrivedEntities(simTime);
            }
        }
        /// <summary>
        /// Every event this class schedules goes through here so it can be suspended on failure;
        /// keys are SimPort instances, and each caller creates a new port, because Add throws on a
        /// duplicate key.
        /// </summary>
        public void AddEvt(Time evtTime, SimPort port)
        {
            _curEvt.Add(port, EvtCalendar.AddEvent2(evtTime, this, port));
        }
        #endregion
        /// <summary>
        /// RequestNext sent by another node is handled like the internal one; other port types go
        /// only to the base class. Exceptions are logged.
        /// </summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.ExternalFunction(simTime, port);

                switch (port.PortType)
                {
                    case (byte)ConveyorPortTypes.RequestNext:
                        {
                            Move(simTime, port.Object as Part);
                            break;
                        }
                }
            }
            catch (Exception log)
            {
                ErrorLogger.SaveLog(log);
            }
        }

        /// <summary>
        /// On a two-way conveyor receiving from anything but a two-way conveyor, admission is
        /// decided before the base arrival: an admissible part marks the whole two-way group
        /// occupied afterwards, and otherwise a group reservation is requested.
        /// </summary>
        protected override void Arrive(Time simTime, SimPort port)
        {
            bool is2GroupOccupied = false;

            // 이전 파트가 Conv 2웨이이거나 Conv가 1웨이인 경우는 CCS에 요청하지 않고 독자적인 스텝 진행 필요
            if (GetTwoway())
            {
                if (!(port.FromNode is Conveyor convConv && convConv.GetTwoway()))
                {
                    if (IsEnter(port))
                        is2GroupOccupied = true;
                    else
                        ((CCS)CS).ReservationGroupConv(this);
                }
            }

            base.Arrive(simTime, port);

            if (is2GroupOccupied)
            {
                ((CCS)CS).Set2WayGroupOccupied(simTime, this, true);
            }
        }

        #region processing
        /// <summary>
        /// Decides whether a part at the first station should hold there. True means it holds and
        /// Move stops; false means it keeps moving. Conveyor types other than HOMEPOSTION and
        /// EQPPORT always return true.
        /// </summary>
        private bool ArriveToStation(Time simTime, Part entity)
        {
            double partY = EnteredEntities.First().Size.Y / 2;

            if (TYPE.Equals(CONVEYOR_TYPE.HOMEPOSTION))
            {
                // With no link out of the station, pickup goes through the next conveyor's
                // station, and the outcome depends only on that conveyor's CanLoadWithSecondConv.
                if (LineStations.First().OutLinkNodes.Count == 0)
                {
                    var nextConv = OutLinkNodes.First() as Conveyor;
                    if ((entity != null && entity.UsingHomposition && nextConv.CanLoadWithSecondConv()) || nextConv.CanLoadWithSecondConv())
                    {
                        ReadyToLeave(simTime, entity, true);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // With a station link, only parts flagged UsingHomposition wait for the
                    // stocker.
                    if (entity.UsingHomposition)
                    {
                        ReadyToLeave(simTime, entity);
                    }
                    else { return false; }
                }
            }

            if (TYPE.Equals(CONVEYOR_TYPE.EQPPORT))
            {
                // An EQPPORT part holds only if it is not empty, the station has a link and the
                // part's MR ends at that linked node.
                if (!entity.IsEmpty && LineStations.First().OutLinkNodes.Count > 0
                    && entity.MR != null && entity.MR.EndNode.ID == LineStations.First().OutLinkNodes.First().ID)
                {
                    // A part whose previous node is that same linked node has just come back from
                    // it, so it is not sent there again and keeps moving.
                    if (entity.PrevNode != null && entity.PrevNode.ID == LineStations.First().OutLinkNodes.First().ID)
                        return false;
                    ReadyToLeave(simTime, entity);
                }
                else { return false; }
            }

            return true;
        }

        /// <summary>
        /// Same two-way admission logic as Arrive, applied to the first queued arrival;
        /// ArrivedPorts must not be empty.
        /// </summary>
        public void ProcessArrivedEntities(Time simTime)
        {
            // 이전 파트가 Conv 2웨이이거나 Conv가 1웨이인 경우는 CCS에 요청하지 않고 독자적인 스텝 진행 필요
            bool is2GroupOccupied = false;

            SimPort port = ArrivedPorts.First();
            if (GetTwoway())
            {
                if (!(port.FromNode is Conveyor convConv && convConv.GetTwoway()))
                {
                    if (IsEnter(port))
                        is2GroupOccupied = true;
                    else
                        ((CCS)CS).ReservationGroupConv(this);
                }
            }

            base.Arrive(simTime, port);

            if (is2GroupOccupied)
            {
                ((CCS)CS).Set2WayGroupOccupied(simTime, this, true);
            }
        }

        /// <summary>
        /// Before dispatching by move type, a home-position or EQPPORT part at the first station
        /// may hold there. The equality test works because positions are stored segment end points
        /// computed from the same station length.
        /// </summary>
        protected override void Move(Time simTime, Part entity, SimPort port = null)
        {
            if ((entity.UsingHomposition || TYPE.Equals(CONVEYOR_TYPE.EQPPORT)) && LineStations.Count > 0 && GetPos(simTime, entity.ID) == LineStations.First().Length && ArriveToStation(simTime, entity)) // 스테이션에 선 부품 : 홈 포지션은 스토커 크레인을, EQP 포트는 IROCV 를 기다린다
                return;
            if (_moveType.Equals(CONVEYOR_MOVE_TYPE.ROLL))
            {
                RollMove(simTime, entity);
            }
            else if (_moveType.Equals(CONVEYOR_MOVE_TYPE.BELT))
            {
                BeltMove(simTime, entity);
            }
            else if (_moveType.Equals(CONVEYOR_MOVE_TYPE.FIXED_INTERVAL))
            {
                FixedMove(simTime, entity);
            }
        }

        /// <summary>
        /// ROLL step for one part. Short conveyors are handled first; then reaching the induction
        /// threshold admits arrivals, the station may hold the part, and the stop point or full
        /// length hands it to a neighbour. Otherwise the next forward or backward step is planned,
        /// unless NeedUpdate says one is already pending.
        /// </summary>
        private void RollMove(Time simTime, Part entity)
        {
            try
            {
                double partY = entity.Size.Y / 2;

                double curLen = DicLengthData[entity.ID].Count == 0 ? DicInitialLength[entity.ID] : GetPos(simTime, entity.ID);

                // Example: Length 1000, stopping space 200 and a part 400 long give a stop point
                // of 600; with induction space 300 and gap 10 the threshold is 300 + 200 + 10 =
                // 510.
                double LastPointLen = Length - _stopingSpace - partY; //도착하고 멈추는 지점의 Length

                double availableInductionLen = _inductionSpace + partY + _minPartIntervalLen;

                double resultDest = double.MaxValue;

                if (LineStations.Count > 0)
                {
                    resultDest = LineStations.First().Length;
                }

                if (resultDest != double.MaxValue && resultDest > LastPointLen)
                {
                    resultDest = AdjustStationLength(entity);
                }

                // Short-conveyor case: when the whole length is within the induction threshold, or
                // no stop point fits, a part without stations is sent on at once from 0, and one
                // with a station travels straight to it.
                if (curLen < Length && (Length <= availableInductionLen || LastPointLen <= 0))
                {
                    if (LineStations.Count == 0 && curLen == 0)
                    {
                        SimPort targetPort = new SimPort((byte)EventPortTypes.InPalletSend, entity, this);
                        OutLinkNodes.First().ExternalFunction(simTime, targetPort);
                        _dicScheduledMoveTime[entity.ID] = simTime;
                        return;
                    }
                    else if (LineStations.Count > 0 && (curLen < resultDest))
                    {
                        var newEvtTime = AddPosData(simTime, entity.ID, resultDest);
                        AddMoveEvt(entity, newEvtTime);

                        return;
                    }
                }
                // At the threshold, waiting arrivals may enter; the Length guard keeps the short
                // case from requesting here.
                if (curLen == availableInductionLen && availableInductionLen != Length)
                {
                    Request2EnterArrivedEntities(simTime);
                }
                else if (curLen == resultDest && DicInitialLength[entity.ID] != resultDest)
                {
                    // Arrival at the station counts only when the part did not start there; if the
                    // part is not held, the code falls through to planning the next step.
                    if (ArriveToStation(simTime, entity))
                    {
                        return;
                    }
                }
                else if (curLen == LastPointLen)
                {
                    // At the stop point, the send request goes to the neighbour in the direction
                    // of travel: the first out-link forward, the first in-link backward.
                    SimPort targetPort = new SimPort((byte)EventPortTypes.InPalletSend, entity, this);

                    if (entity.IsForward)
                    {
                        OutLinkNodes.First().ExternalFunction(simTime, targetPort);
                    }
                    else
                    {
                        InLinkNodes.First().ExternalFunction(simTime, targetPort);
                    }

                    _dicScheduledMoveTime[entity.ID] = simTime;

                    return;
                }
                else if (curLen == Length && entity.IsForward)
                {
                    // A forward part at the very end asks the next node to take it.
                    SimPort targetPort = new SimPort((byte)EventPortTypes.InPalletRequest, entity, this);
                    OutLinkNodes.First().ExternalFunction(simTime, targetPort);

                    _dicScheduledMoveTime[entity.ID] = simTime;

                    return;
                }

                // A pending step at a later time means this call is stale; the check is skipped
                // for parts without an MR.
                if (NeedUpdate(entity.ID, simTime) == false && entity.MR != null)//이미 갱신된것으로 판단된다.
                    return;

                // Stamping the time before planning makes an immediate repeat call see a move in
                // progress.
                _dicLastMoveTime[entity.ID] = simTime;
                if (entity.IsForward)
                {
                    MoveForward(simTime, entity);
                }
                else
                {
                    MoveBackward(simTime, entity);
                }
            }
            catch (Exception log)
            {
                ErrorLogger.SaveLog(log);
            }
        }

        /// <summary>
        /// BELT step. Only the leader (first entered part) plans its own route and hand-offs. Each
        /// follower advances toward the induction threshold, the stop point or the gap limit behind
        /// the leader, whichever is the first it may reach.
        /// </summary>
        private void BeltMove(Time simTime, Part entity)
        {
            // 조건 1 : 하나의 파트에서 동시에 실행 x
            // 스텝 실행중인 파트인 경우 return. 끝나는 시점에 다시 불림
            if (DicLengthData[entity.ID].Count > 0 && DicLengthData[entity.ID].Last()._endTime > simTime)
                return;

            try
            {
                double partY = entity.Size.Y / 2;

                double curLen = DicLengthData[entity.ID].Count == 0 ? DicInitialLength[entity.ID] : GetPos(simTime, entity.ID);

                double LastPointLen = Length - _stopingSpace - partY; //도착하고 멈추는 지점의 Length

                double availableInductionLen = _inductionSpace + partY + _minPartIntervalLen;

                // Any part standing exactly at the induction threshold lets waiting arrivals try
                // to enter.
                if (curLen == availableInductionLen)
                {
                    Request2EnterArrivedEntities(simTime);
                }
                // EnteredEntities가 처음에 Arrive Request 할때 추가되고 Leave할때 지우기 때문에 Leader만 가능 but 특수동작 보조 필요
                if (EnteredEntities.First().ID == entity.ID)
                {
                    if (curLen == availableInductionLen)
                    {
                        Request2EnterArrivedEntities(simTime);
                    }
                    else if (curLen == LastPointLen)
                    {
                        SimPort targetPort = new SimPort((byte)EventPortTypes.InPalletSend, entity, this);
                        OutLinkNodes.First().ExternalFunction(simTime, targetPort);
                        _dicScheduledMoveTime[entity.ID] = simTime;

                        return;
                    }
                    else if (curLen == Length)
                    {
                        SimPort targetPort = new SimPort((byte)EventPortTypes.InPalletRequest, entity, this);
                        OutLinkNodes.First().ExternalFunction(simTime, targetPort);
                        _dicScheduledMoveTime[entity.ID] = simTime;

                        return;
                    }

                    if (NeedUpdate(entity.ID, simTime) == false)
                        return;

                    _dicLastMoveTime[entity.ID] = simTime;
                    if (entity.IsForward)
                    {
                        BeltMoveForward(simTime, entity);
                    }
                    else
                    {
                        MoveBackward(simTime, entity);
                    }
                }
                else
                {
                    // 갭 계산
                    double endPos = 0;

                    for (int i = EnteredEntities.Count - 1; i >= 0; i--)
                    {
                        if (EnteredEntities[i].ID == entity.ID)
                        {
                            // end Pos - 앞괴락 사이 갭을 자기가 갈 수 있는 최대 위치로
                            endPos = DicLengthData[EnteredEntities[i - 1].ID].Last()._endPos - _dicFrontLen[EnteredEntities[i].ID];

                            break;
                        }
                    }

                    // The targets are tried in the order threshold, stop point, gap limit, and a
                    // target counts only if it lies beyond the current distance and within the
                    // limit; if none fits, the follower stays until woken.
                    if (curLen < availableInductionLen && availableInductionLen <= endPos)
                    {
                        AddMoveEvt(entity, AddPosData(simTime, entity.ID, availableInductionLen));
                        return;
                    }
                    else if (curLen < LastPointLen && LastPointLen <= endPos)
                    {
                        AddMoveEvt(entity, AddPosData(simTime, entity.ID, LastPointLen));
                        return;
                    }
                    else if (curLen < endPos)
                    {
                        AddMoveEvt(entity, AddPosData(simTime, entity.ID, endPos));
                        return;
                    }
                }
            }
            catch (Exception log)
            {
                ErrorLogger.SaveLog(log);
            }
        }

        /// <summary>
        /// FIXED_INTERVAL step, shaped like BeltMove, except that for the last entered part the
        /// induction threshold is placed on multiples of the interval size.
        /// </summary>
        private void FixedMove(Time simTime, Part entity)
        {
            // 조건 1 : 하나의 파트에서 동시에 실행 x
            // 스텝 실행중인 파트인 경우 return. 끝나는 시점에 다시 불림
            if (DicLengthData[entity.ID].Count > 0 && DicLengthData[entity.ID].Last()._endTime > simTime)
                return;

            try
            {
                double partY = entity.Size.Y / 2;

                double curLen = DicLengthData[entity.ID].Count == 0 ? DicInitialLength[entity.ID] : GetPos(simTime, entity.ID);

                double LastPointLen = Length - _stopingSpace - partY; //도착하고 멈추는 지점의 Length

                double availableInductionLen = _inductionSpace + partY + _minPartIntervalLen;
                if (_moveType.Equals(CONVEYOR_MOVE_TYPE.FIXED_INTERVAL) && EnteredEntities.Last().ID == entity.ID)
                {
                    // The grid point at or below the current distance decides whether to admit
                    // arrivals: with interval 500, a distance of 1000 matches and admits them, but
                    // 1200 gives 1000 and does not.
                    availableInductionLen = (int)(curLen / _intervalSize) * _intervalSize;
                }

                if (curLen == availableInductionLen)
                {
                    Request2EnterArrivedEntities(simTime);
                }

                if (_moveType.Equals(CONVEYOR_MOVE_TYPE.FIXED_INTERVAL) && EnteredEntities.Last().ID == entity.ID)
                {
                    // The next grid point becomes the target, so 1200 or 1000 both lead to 1500.
                    availableInductionLen = ((int)(curLen / _intervalSize) + 1) * _intervalSize;
                }

                // EnteredEntities가 처음에 Arrive Request 할때 추가되고 Leave할때 지우기 때문에 Leader만 가능 but 특수동작 보조 필요
                if (EnteredEntities.First().ID == entity.ID)
                {
                    if (curLen == availableInductionLen)
                    {
                        Request2EnterArrivedEntities(simTime);
                    }
                    else if (curLen == LastPointLen)
                    {
                        SimPort targetPort = new SimPort((byte)EventPortTypes.InPalletSend, entity, this);
                        OutLinkNodes.First().ExternalFunction(simTime, targetPort);
                        _dicScheduledMoveTime[entity.ID] = simTime;

                        return;
                    }
                    else if (curLen == Length)
                    {
                        SimPort targetPort = new SimPort((byte)EventPortTypes.InPalletRequest, entity, this);
                        OutLinkNodes.First().ExternalFunction(simTime, targetPort);
                        _dicScheduledMoveTime[entity.ID] = simTime;

                        return;
                    }

                    if (NeedUpdate(entity.ID, simTime) == false)
                        return;

                    _dicLastMoveTime[entity.ID] = simTime;
                    if (entity.IsForward)
                    {
                        FixedMoveForward(simTime, entity);
                    }
                    else
                    {
                        MoveBackward(simTime, entity);
                    }
                }
                else
                {
                    // 갭 계산
                    double endPos = 0;

                    for (int i = EnteredEntities.Count - 1; i >= 0; i--)
                    {
                        if (EnteredEntities[i].ID == entity.ID)
                        {
                            // end Pos - 앞괴락 사이 갭을 자기가 갈 수 있는 최대 위치로
                            endPos = DicLengthData[EnteredEntities[i - 1].ID].Last()._endPos - _dicFrontLen[EnteredEntities[i].ID];

                            break;
                        }
                    }

                    if (curLen < availableInductionLen && availableInductionLen <= endPos)
                    {
                        AddMoveEvt(entity, AddPosData(simTime, entity.ID, availableInductionLen));
                        return;
                    }
                    else if (curLen < LastPointLen && LastPointLen <= endPos)
                    {
                        AddMoveEvt(entity, AddPosData(simTime, entity.ID, LastPointLen));
                        return;
                    }
                    else if (curLen < endPos)
                    {
                        AddMoveEvt(entity, AddPosData(simTime, entity.ID, endPos));
                        return;
                    }
                }
            }
            catch (Exception log)
            {
                ErrorLogger.SaveLog(log);
            }
        }

        /// <summary>
        /// True when no step has been recorded yet (both -1) or both recorded times are not after
        /// curTime. Example: last 120, scheduled 150 and current 130 gives false, because a step
        /// fires at 150.
        /// </summary>
        private  bool NeedUpdate(uint id, Time curTime)
        {
            if ((_dicLastMoveTime[id] < 0 && _dicScheduledMoveTime[id] < 0) ||
                (_dicLastMoveTime[id] <= curTime && _dicScheduledMoveTime[id] <= curTime))
                return true;
            else return false;
        }

        /// <summary>
        /// Puts the first entered part back on this conveyor's tracking at the first station and
        /// sends it backward; it needs a part, a station and no existing entries for that part,
        /// which Leave removes.
        /// </summary>
        public void PalletOut()
        {
            // 스펙상 In Conv에 파트가 있을때만 작동할거라서 
            var part = EnteredEntities.First() as Part;
            DicInitialLength.Add(part.ID, (LineStations.First() as ConveyorStation).Length);

            DicLengthData.Add(part.ID, new List<PosData>());
            _dicLastMoveTime.Add(part.ID, SimEngine.Instance.TimeNow);
            MoveBackward(SimEngine.Instance.TimeNow, part);
        }

        /// <summary>
        /// Plans one forward step for a ROLL part. Candidates are the stop point, the station (when
        /// present), the induction threshold and a limit behind the part ahead; those behind the
        /// limit are kept, sorted, and the first one beyond the current distance is chosen. If none
        /// is ahead, the part joins the wait list.
        /// </summary>
        private void MoveForward(Time simTime, Part entity)
        {
            _lstWaitId.Remove(entity.ID);
            double partY = entity.Size.Y;
            double centerY = entity.Size.Y / 2;

            // Uses the last planned end, not an interpolated position, so the step continues from
            // where the previous one ends.
            double curLen = DicLengthData[entity.ID].Count == 0 ? DicInitialLength[entity.ID] : DicLengthData[entity.ID].Last()._endPos;

            if (LineStations.Count > 0)
            {
                //도착하고 멈추는 지점의 Length
                double LastPointLen = Length - _stopingSpace - centerY;

                //스테이션 중앙에 위치하는 포인트의 Length
                double StationLen = LineStations.First().Length;

                // 인덕션 기준으로 토큰을 요청하는 Length
                double availableInductionLen = _inductionSpace + centerY + _minPartIntervalLen;

                //목적지
                double resultDest = double.MaxValue;

                for (int i = EnteredEntities.Count - 1; i >= 0; i--)
                {
                    if (EnteredEntities[i].ID == entity.ID)
                    {
                        if (i > 0)
                        {
                            // Limit behind the part ahead uses the full part length plus the gap:
                            // a leader planned to 1500 with a part 400 long and a gap of 10 gives
                            // 1090.
                            resultDest = DicLengthData[EnteredEntities[i - 1].ID].Last()._endPos - partY - _minPartIntervalLen;
                        }
                        break;
                    }
                }

                var destList = new List<double>();
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && LastPointLen < resultDest))
                {
                    destList.Add(LastPointLen);
                }
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && StationLen < resultDest))
                {
                    destList.Add(StationLen);
                }
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && availableInductionLen < resultDest))
                {
                    destList.Add(availableInductionLen);
                }
                if (resultDest != double.MaxValue)
                {
                    destList.Add(resultDest);
                }

                // Example: from 0 with stop 600, station 400, threshold 510 and limit 1090, the
                // sorted list 400, 510, 600, 1090 sends the part to 400 first.
                destList.Sort();

                for (var i = 0; i < destList.Count; i++)
                {
                    if (curLen < destList[i] && destList[i] < double.MaxValue)
                    {
                        var newEvtTime = AddPosData(simTime, entity.ID, destList[i]);
                        AddMoveEvt(entity, newEvtTime);

                        // After this part is given a step, the part directly behind it is woken if
                        // it was waiting, since its limit may now have moved.
                        for (var j = 0; j < EnteredEntities.Count; j++)
                        {
                            if (EnteredEntities[j].ID == entity.ID && j < EnteredEntities.Count - 1 && _lstWaitId.Contains(EnteredEntities[j + 1].ID))
                            {
                                AddMoveEvt(EnteredEntities[j + 1] as Part, simTime);
                                return;
                            }
                        }
                        return;
                    }
                }

                _lstWaitId.Add(entity.ID);
            }
            else
            {
                //도착하고 멈추는 지점의 Length
                double LastPointLen = Length - _stopingSpace - centerY;

                // 인덕션 기준으로 토큰을 요청하는 Length
                double availableInductionLen = _inductionSpace + centerY + _minPartIntervalLen;

                //목적지
                double resultDest = double.MaxValue;

                for (int i = EnteredEntities.Count - 1; i >= 0; i--)
                {
                    if (EnteredEntities[i].ID == entity.ID)
                    {
                        if (i > 0)
                        {
                            resultDest = DicLengthData[EnteredEntities[i - 1].ID].Last()._endPos - partY - _minPartIntervalLen;
                        }
                        break;
                    }
                }

                var destList = new List<double>();
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && LastPointLen < resultDest))
                {
                    destList.Add(LastPointLen);
                }
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && availableInductionLen < resultDest))
                {
                    destList.Add(availableInductionLen);
                }
                if (resultDest != double.MaxValue)
                {
                    destList.Add(resultDest);
                }
                destList.Sort();

                for (var i = 0; i < destList.Count; i++)
                {
                    if (curLen < destList[i] && destList[i] < double.MaxValue)
                    {
                        var newEvtTime = AddPosData(simTime, entity.ID, destList[i]);
                        AddMoveEvt(entity, newEvtTime);

                        for (var j = 0; j < EnteredEntities.Count; j++)
                        {
                            if (EnteredEntities[j].ID == entity.ID && j < EnteredEntities.Count - 1 && _lstWaitId.Contains(EnteredEntities[j + 1].ID))
                            {
                                AddMoveEvt(EnteredEntities[j + 1] as Part, simTime);
                                return;
                            }
                        }
                        return;
                    }
                }

                _lstWaitId.Add(entity.ID);
            }
        }

        /// <summary>
        /// Backward travel runs in stages: first to the first station, with a LastIn event on
        /// arrival; then to half the part length; then the first in-link is asked to take it; and
        /// at 0 the in-link is requested to pull it. Example with half-length 200 and station 400:
        /// from 900 to 400, then to 200, then a send request.
        /// </summary>
        private void MoveBackward(Time simTime, Part entity)
        {
            double centerY = entity.Size.Y / 2;

            if (LineStations.Count > 0)
            {
                if ((DicLengthData[entity.ID].Count == 0 && DicInitialLength[entity.ID] > LineStations.First().Length) ||
                    (DicLengthData[entity.ID].Count > 0 && DicLengthData[entity.ID].Last()._endPos > LineStations.First().Length))
                {
                    var newEvtTime = AddPosData(simTime, entity.ID, LineStations.First().Length);
                    
                    SimPort targetPort = new SimPort((byte)EventPortTypes.LastIn, entity, this);
                    AddEvt(newEvtTime, targetPort);
                }
                else if ((DicLengthData[entity.ID].Count == 0 && DicInitialLength[entity.ID] - centerY > 0) ||
                    (DicLengthData[entity.ID].Count > 0 && DicLengthData[entity.ID].Last()._endPos - centerY > 0))
                {
                    var newEvtTime = AddPosData(simTime, entity.ID, centerY);
                    AddMoveEvt(entity, newEvtTime);
                }
                else if ((DicLengthData[entity.ID].Count == 0 && DicInitialLength[entity.ID] > 0) || (DicLengthData[entity.ID].Count > 0 && DicLengthData[entity.ID].Last()._endPos > 0))
                {
                    SimPort targetPort = new SimPort((byte)EventPortTypes.InPalletSend, entity, this);
                    InLinkNodes.First().ExternalFunction(simTime, targetPort);
                    return;
                }
                else
                {
                    SimPort targetPort = new SimPort((byte)EventPortTypes.InPalletRequest, entity, this);
                    InLinkNodes.First().ExternalFunction(simTime, targetPort);
                    return;
                }
            }
            else
            {
                if ((DicLengthData[entity.ID].Count == 0 && DicInitialLength[entity.ID] - centerY > 0) ||
                    (DicLengthData[entity.ID].Count > 0 && DicLengthData[entity.ID].Last()._endPos - centerY > 0))
                {
                    var newEvtTime = AddPosData(simTime, entity.ID, centerY);
                    AddMoveEvt(entity, newEvtTime);

                }
                else if ((DicLengthData[entity.ID].Count == 0 && DicInitialLength[entity.ID] > 0) || (DicLengthData[entity.ID].Count > 0 && DicLengthData[entity.ID].Last()._endPos > 0))
                {
                    SimPort targetPort = new SimPort((byte)EventPortTypes.InPalletSend, entity, this);
                    InLinkNodes.First().ExternalFunction(simTime, targetPort);
                    return;
                }
                else
                {
                    SimPort targetPort = new SimPort((byte)EventPortTypes.InPalletRequest, entity, this);
                    InLinkNodes.First().ExternalFunction(simTime, targetPort);
                    return;
                }
            }
        }

        /// <summary>
        /// Same destination selection as MoveForward, used for BELT leaders.
        /// </summary>
        private void BeltMoveForward(Time simTime, Part entity)
        {
            _lstWaitId.Remove(entity.ID);
            double partY = entity.Size.Y;
            double centerY = entity.Size.Y / 2;

            double curLen = DicLengthData[entity.ID].Count == 0 ? DicInitialLength[entity.ID] : DicLengthData[entity.ID].Last()._endPos;

            if (LineStations.Count > 0)
            {
                //도착하고 멈추는 지점의 Length
                double LastPointLen = Length - _stopingSpace - centerY;

                //스테이션 중앙에 위치하는 포인트의 Length
                double StationLen = LineStations.First().Length;

                // 인덕션 기준으로 토큰을 요청하는 Length
                double availableInductionLen = _inductionSpace + centerY + _minPartIntervalLen;

                //목적지
                double resultDest = double.MaxValue;

                for (int i = EnteredEntities.Count - 1; i >= 0; i--)
                {
                    if (EnteredEntities[i].ID == entity.ID)
                    {
                        if (i > 0)
                        {
                            resultDest = DicLengthData[EnteredEntities[i - 1].ID].Last()._endPos - partY - _minPartIntervalLen;
                        }
                        break;
                    }
                }

                var destList = new List<double>();
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && LastPointLen < resultDest))
                {
                    destList.Add(LastPointLen);
                }
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && StationLen < resultDest))
                {
                    destList.Add(StationLen);
                }
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && availableInductionLen < resultDest))
                {
                    destList.Add(availableInductionLen);
                }
                if (resultDest != double.MaxValue)
                {
                    destList.Add(resultDest);
                }

                destList.Sort();

                for (var i = 0; i < destList.Count; i++)
                {
                    if (curLen < destList[i] && destList[i] < double.MaxValue)
                    {
                        var newEvtTime = AddPosData(simTime, entity.ID, destList[i]);
                        AddMoveEvt(entity, newEvtTime);

                        for (var j = 0; j < EnteredEntities.Count; j++)
                        {
                            if (EnteredEntities[j].ID == entity.ID && j < EnteredEntities.Count - 1 && _lstWaitId.Contains(EnteredEntities[j + 1].ID))
                            {
                                AddMoveEvt(EnteredEntities[j + 1] as Part, simTime);
                                return;
                            }
                        }
                        return;
                    }
                }

                _lstWaitId.Add(entity.ID);
            }
            else
            {
                //도착하고 멈추는 지점의 Length
                double LastPointLen = Length - _stopingSpace - centerY;

                // 인덕션 기준으로 토큰을 요청하는 Length
                double availableInductionLen = _inductionSpace + centerY + _minPartIntervalLen;

                //목적지
                double resultDest = double.MaxValue;

                for (int i = EnteredEntities.Count - 1; i >= 0; i--)
                {
                    if (EnteredEntities[i].ID == entity.ID)
                    {
                        if (i > 0)
                        {
                            resultDest = DicLengthData[EnteredEntities[i - 1].ID].Last()._endPos - partY - _minPartIntervalLen;
                        }
                        break;
                    }
                }

                var destList = new List<double>();
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && LastPointLen < resultDest))
                {
                    destList.Add(LastPointLen);
                }
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && availableInductionLen < resultDest))
                {
                    destList.Add(availableInductionLen);
                }
                if (resultDest != double.MaxValue)
                {
                    destList.Add(resultDest);
                }
                destList.Sort();

                for (var i = 0; i < destList.Count; i++)
                {
                    if (curLen < destList[i] && destList[i] < double.MaxValue)
                    {
                        var newEvtTime = AddPosData(simTime, entity.ID, destList[i]);
                        AddMoveEvt(entity, newEvtTime);

                        for (var j = 0; j < EnteredEntities.Count; j++)
                        {
                            if (EnteredEntities[j].ID == entity.ID && j < EnteredEntities.Count - 1 && _lstWaitId.Contains(EnteredEntities[j + 1].ID))
                            {
                                AddMoveEvt(EnteredEntities[j + 1] as Part, simTime);
                                return;
                            }
                        }
                        return;
                    }
                }

                _lstWaitId.Add(entity.ID);
            }
        }

        /// <summary>
        /// Same destination selection as MoveForward, used for FIXED_INTERVAL leaders; without
        /// stations, the last part's threshold is raised to the next interval multiple.
        /// </summary>
        private void FixedMoveForward(Time simTime, Part entity)
        {
            _lstWaitId.Remove(entity.ID);
            double partY = entity.Size.Y;
            double centerY = entity.Size.Y / 2;

            double curLen = DicLengthData[entity.ID].Count == 0 ? DicInitialLength[entity.ID] : DicLengthData[entity.ID].Last()._endPos;

            if (LineStations.Count > 0)
            {
                //도착하고 멈추는 지점의 Length
                double LastPointLen = Length - _stopingSpace - centerY;

                //스테이션 중앙에 위치하는 포인트의 Length
                double StationLen = LineStations.First().Length;

                // 인덕션 기준으로 토큰을 요청하는 Length
                double availableInductionLen = _inductionSpace + centerY + _minPartIntervalLen;

                //목적지
                double resultDest = double.MaxValue;

                for (int i = EnteredEntities.Count - 1; i >= 0; i--)
                {
                    if (EnteredEntities[i].ID == entity.ID)
                    {
                        if (i > 0)
                        {
                            resultDest = DicLengthData[EnteredEntities[i - 1].ID].Last()._endPos - partY - _minPartIntervalLen;
                        }
                        break;
                    }
                }

                var destList = new List<double>();
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && LastPointLen < resultDest))
                {
                    destList.Add(LastPointLen);
                }
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && StationLen < resultDest))
                {
                    destList.Add(StationLen);
                }
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && availableInductionLen < resultDest))
                {
                    destList.Add(availableInductionLen);
                }
                if (resultDest != double.MaxValue)
                {
                    destList.Add(resultDest);
                }

                destList.Sort();

                for (var i = 0; i < destList.Count; i++)
                {
                    if (curLen < destList[i] && destList[i] < double.MaxValue)
                    {
                        var newEvtTime = AddPosData(simTime, entity.ID, destList[i]);
                        AddMoveEvt(entity, newEvtTime);

                        for (var j = 0; j < EnteredEntities.Count; j++)
                        {
                            if (EnteredEntities[j].ID == entity.ID && j < EnteredEntities.Count - 1 && _lstWaitId.Contains(EnteredEntities[j + 1].ID))
                            {
                                AddMoveEvt(EnteredEntities[j + 1] as Part, simTime);
                                return;
                            }
                        }
                        return;
                    }
                }

                _lstWaitId.Add(entity.ID);
            }
            else
            {
                //도착하고 멈추는 지점의 Length
                double LastPointLen = Length - _stopingSpace - centerY;

                // 인덕션 기준으로 토큰을 요청하는 Length
                double availableInductionLen = _inductionSpace + centerY + _minPartIntervalLen;
                if (_moveType.Equals(CONVEYOR_MOVE_TYPE.FIXED_INTERVAL) && EnteredEntities.Last().ID == entity.ID)
                {
                    // Example: distance 1200 with interval 500 gives a threshold of 1500.
                    availableInductionLen = ((int)(curLen / _intervalSize) + 1) * _intervalSize;
                }

                //목적지
                double resultDest = double.MaxValue;

                for (int i = EnteredEntities.Count - 1; i >= 0; i--)
                {
                    if (EnteredEntities[i].ID == entity.ID)
                    {
                        if (i > 0)
                        {
                            resultDest = DicLengthData[EnteredEntities[i - 1].ID].Last()._endPos - partY - _minPartIntervalLen;
                        }
                        break;
                    }
                }

                var destList = new List<double>();
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && LastPointLen < resultDest))
                {
                    destList.Add(LastPointLen);
                }
                if (resultDest == double.MaxValue || (resultDest != double.MaxValue && availableInductionLen < resultDest))
                {
                    destList.Add(availableInductionLen);
                }
                if (resultDest != double.MaxValue)
                {
                    destList.Add(resultDest);
                }
                destList.Sort();

                for (var i = 0; i < destList.Count; i++)
                {
                    if (curLen < destList[i] && destList[i] < double.MaxValue)
                    {
                        var newEvtTime = AddPosData(simTime, entity.ID, destList[i]);
                        AddMoveEvt(entity, newEvtTime);

                        for (var j = 0; j < EnteredEntities.Count; j++)
                        {
                            if (EnteredEntities[j].ID == entity.ID && j < EnteredEntities.Count - 1 && _lstWaitId.Contains(EnteredEntities[j + 1].ID))
                            {
                                AddMoveEvt(EnteredEntities[j + 1] as Part, simTime);
                                return;
                            }
                        }
                        return;
                    }
                }

                _lstWaitId.Add(entity.ID);
            }
        }

        /// <summary>
        /// Called when a neighbour is ready to take a part. Toward a conveyor or diverter, the part
        /// is given a final step to the end (forward) or to 0 (backward), with RequestNext at
        /// arrival carrying the neighbour as source. Toward an IROCV or other nodes, the conveyor
        /// is marked loading before the base class handles it. On an empty conveyor, the conveyor
        /// and diverter branches do nothing.
        /// </summary>
        public override void RequestEntity(Time simTime, SimPort port)
        {
            if (port.FromNode is Conveyor) // 1. 보냈던 곳이 Conv - 보통은 AddMoveEvt / 이 경우는 BWMove하다가 재개하는 거
            {
                if (EnteredEntities.Count > 0)
                {
                    Time evtTime = 0;

                    // This branch moves the requested part by its own ID, while the event goes to
                    // the first entered part.
                    if ((port.Object as Part).IsForward) evtTime = AddPosData(simTime, port.Object.ID, Length);
                    else evtTime = AddPosData(simTime, port.Object.ID, 0);
                    AddMoveEvt(EnteredEntities.First() as Part, evtTime, port.FromNode);
                    return;
                }
            }
            else if (port.FromNode is Diverter) // 2. 보냈던 곳이 Diverter
            {
                if (EnteredEntities.Count > 0)
                {
                    Time evtTime = 0;

                    if ((port.Object as Part).IsForward) evtTime = AddPosData(simTime, EnteredEntities.First().ID, Length);
                    else evtTime = AddPosData(simTime, EnteredEntities.First().ID, 0);

                    AddMoveEvt(EnteredEntities.First() as Part, evtTime, port.FromNode);
                    return;
                }
            }
            else if (port.FromNode is IROCV) // 3. 보냈던 곳이 IROCV
            {
                if (EnteredEntities.Count > 0)
                {
                    _isLoading = true;
                    _isOccupied = true;
                    // Reserving the part lets IsEnter admit it back through the occupancy check
                    // when it returns.
                    _requiredPart = port.Object as Part; // 빈 파트면 Required가 Null이니까 꼭 대입 
                }
                base.RequestEntity(simTime, port);
            }
            else // 4. 보냈던 곳이 나머지(타 자재운반장비 - 주로 MHE)
            {
                if (EnteredEntities.Count > 0) _isLoading = true;
                base.RequestEntity(simTime, port);
            }
            
        }

        #endregion

        /// <summary>
        /// Asks the node that will collect the part. HOMEPOSTION sets the crane-wait flag and sends
        /// a Request to the stocker rail station reached through the first station, or through the
        /// next conveyor's first station when isSecondConv is set. EQPPORT sends an IROCV Request
        /// to the first station's first out-link.
        /// </summary>
        private void ReadyToLeave(Time simTime, Part part, bool isSecondConv = false)
        {
            if (TYPE.Equals(CONVEYOR_TYPE.HOMEPOSTION))
            {
                _isWaitSTKCrane = true;
                StockerRailStation stocker;
                if (isSecondConv)
                {
                    stocker = ((OutLinkNodes.First() as Conveyor).LineStations.First().OutLinkNodes.First() as StockerRailStation);
                }
                else
                {
                    stocker = (LineStations.First().OutLinkNodes.First() as StockerRailStation);
                }
                SimPort targetPort = new SimPort((byte)StockerRailPortTypes.Request, part, this);
                stocker.ExternalFunction(simTime, targetPort);
            }
            else if (TYPE.Equals(CONVEYOR_TYPE.EQPPORT))
            {
                SimPort targetPort = new SimPort((byte)IROCV_PortType.Request, part, this);
                (LineStations.First().OutLinkNodes.First()).ExternalFunction(simTime, targetPort);
            }
        }

        public void PalletArrive()
        {
        }

        #region 갠트 로봇으로 받아 갈 수 있는지 여부

        /// <summary>
        /// True only for a HOMEPOSTION conveyor whose first part uses the home position while it
        /// waits for the crane and is not already loading.
        /// </summary>
        public bool CanLoadWithSecondConv()
        {
            if (TYPE.Equals(CONVEYOR_TYPE.HOMEPOSTION) && EnteredEntities.Count > 0
                && (EnteredEntities.First() as Part).UsingHomposition && _isWaitSTKCrane && !_isLoading)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resumes after a hold. From a conveyor, the crane wait ends and the first part gets
        /// RequestNext now with that conveyor as source; otherwise the ready-to-leave part is
        /// cleared and the first part is sent to the first out-link.
        /// </summary>
        public void KeepGoing(Time simTime, TXNode fromNode)
        {

            if (fromNode is Conveyor)
            {
                _isWaitSTKCrane = false;
                AddMoveEvt(EnteredEntities.First() as Part, simTime, fromNode);
            }
            else
            {
                _ready2LeavePart = null;
                SimPort targetPort = new SimPort((byte)EventPortTypes.InPalletSend, EnteredEntities.First(), this);
                OutLinkNodes.First().ExternalFunction(simTime, targetPort);
            }
        }

        #endregion

        /// <summary>
        /// Moves the first station to one unit before this part's stop point when it lies beyond
        /// it. Example: Length 1000, stopping space 200 and half-length 200 give 600, so a station
        /// at 700 becomes 599. The change is kept on the shared station, and callers only invoke
        /// this when a station exists.
        /// </summary>
        public double AdjustStationLength(Part entity)
        {
            if (LineStations.Count > 0)
            {
                double partY = entity.Size.Y / 2;
                double LastPointLen = Length - _stopingSpace - partY;
                if (LineStations.First().Length > LastPointLen)
                {
                    LineStations.First().Length = LastPointLen - 1;
                }
            }
            return LineStations.First().Length;
        }

        #region 물류파트 컨베이어 데이터 기록
        /// <summary>
        /// Appends one constant-speed segment from the last planned distance to dest, starting at
        /// simTime, and returns its end time. Example: from 400 to 1000 at speed 200 takes 3, so
        /// the result is simTime + 3; backward moves use the absolute distance.
        /// </summary>
        private Time AddPosData(Time simTime, uint entityID, double dest)
        {
            var curLen = DicLengthData[entityID].Count == 0 ? DicInitialLength[entityID] : DicLengthData[entityID].Last()._endPos;
            Time time = Math.Abs((dest - curLen) / Speed);
            DicLengthData[entityID].Add(new PosData(Speed, curLen, simTime, dest, simTime + time, 0, 0));
            return simTime + time;
        }

        /// <summary>
        /// Same interpolation as GetPos, used by animation; exceptions are printed and rethrown.
        /// </summary>
        private double GetCurDistance(Time simTime, uint entityID)
        {
            try
            {
                var tmpEntPos = DicInitialLength[entityID];
                foreach (var v in DicLengthData[entityID])
                {
                    if (simTime >= v._endTime)
                    {
                        tmpEntPos = v._endPos;
                    }
                    else if (simTime < v._startTime)
                    {
                        break;
                    }
                    if (simTime >= v._startTime && simTime < v._endTime)
                    {
                        tmpEntPos = v._startPos > v._endPos ? v._startPos - (simTime - v._startTime) * v._startSpeed : v._startPos + (simTime - v._startTime) * v._startSpeed;
                        break;
                    }
                }
                return tmpEntPos;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }
        #endregion

        #region 통과 운반물 개수 계산
        /// <summary>
        /// DISPENSER and MAGAZINE conveyors are not counted; otherwise the peak of entered plus
        /// waiting arrivals is kept in MaxInCnt.
        /// </summary>
        public override void RecordInObj(uint id, Time simTime)
        {
            if (TYPE.Equals(CONVEYOR_TYPE.DISPENSER) || TYPE.Equals(CONVEYOR_TYPE.MAGAZINE)) return;

            base.RecordInObj(id, simTime);

            if (EnteredEntities.Count + ArrivedPorts.Count > MaxInCnt)
                MaxInCnt = (uint)(EnteredEntities.Count + ArrivedPorts.Count);
        }

        /// <summary>
        /// Passes PART_TYPE.NONE to the base whatever type is given.
        /// </summary>
        public override void RecordOutObj(uint id, Time simTime, PART_TYPE type)
        {
            if (TYPE.Equals(CONVEYOR_TYPE.DISPENSER) || TYPE.Equals(CONVEYOR_TYPE.MAGAZINE)) return;

            base.RecordOutObj(id, simTime, PART_TYPE.NONE);
        }
        #endregion

        #region 외형 구축
        /// <summary>
        /// While not failed, every tracked part is placed at the start point raised by 200 plus
        /// Direction times its current distance; with start (0,0,0), direction (1,0,0) and distance
        /// 500 it lands at (500,0,200). Exceptions are printed.
        /// </summary>
        public override void UpdateAnimationPos()
        {
            try
            {
                if (!isFailure)
                {
                    double height = 200;
                    PVector3 tmpVec = new PVector3(StartPoint.PosVec3.X, StartPoint.PosVec3.Y, StartPoint.PosVec3.Z + height);
                    foreach (var v in DicLengthData)
                    {
                        SimObj part = ModelManager.Instance.SimEntities[v.Key];
                        var curLen = GetCurDistance(SimEngine.Instance.TimeNow, v.Key);
                        part.PosVec3 = tmpVec + Direction * curLen;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        #endregion
        #region 부가적 기능
        /// <summary>
        /// Schedules RequestNext for the part at endTime and stamps both move times with it, so
        /// NeedUpdate blocks another step before then. On BELT and FIXED_INTERVAL conveyors, the
        /// part directly behind also gets an immediate RequestNext unless it is in the middle of a
        /// segment.
        /// </summary>
        private void AddMoveEvt(Part part, Time endTime, SimNode fromNode = null)
        {
            SimPort targetPort = new SimPort((byte)ConveyorPortTypes.RequestNext, part, fromNode == null ? this : fromNode);
            AddEvt(endTime, targetPort);
            _dicScheduledMoveTime[part.ID] = endTime;
            _dicLastMoveTime[part.ID] = endTime;

            if (_moveType.Equals(CONVEYOR_MOVE_TYPE.BELT) || _moveType.Equals(CONVEYOR_MOVE_TYPE.FIXED_INTERVAL))
            {
                for (var i = 0; i < EnteredEntities.Count; i++)
                {
                    if (EnteredEntities[i].ID == part.ID && i < EnteredEntities.Count - 1)
                    {
                        if (DicLengthData[EnteredEntities[i + 1].ID].Count != 0 &&
                            DicLengthData[EnteredEntities[i + 1].ID].Last()._endTime > SimEngine.Instance.TimeNow)
                        {
                            break;
                        }
                        SimPort frontPort = new SimPort((byte)ConveyorPortTypes.RequestNext, EnteredEntities[i + 1], this);
                        AddEvt(SimEngine.Instance.TimeNow, frontPort);
                        return;
                    }
                }
            }
        }

        public void CheckPart4HVC(Part part)
        {
        }
        #endregion

        /// <summary>
        /// Writes the node ID and name, plus each traffic key in seconds truncated to two decimals
        /// (12.3456 becomes 12.34), as child rows; nothing is written when there are no keys.
        /// </summary>
        public override void SaveTrafficData()
        {
            List<(string, string)> mainParams = new List<(string, string)>();
            List<string> subParams = new List<string>();

            mainParams.Add((TRAFFIC_LOG_COL.ID.ToString(), ID.ToString()));
            mainParams.Add((TRAFFIC_LOG_COL.NAME.ToString(), Name));

            foreach (var trafficKeyVal in _dicTraffic)
            {
                string result = string.Empty;
                result += (Math.Floor(trafficKeyVal.Key.TotalSeconds * 100) / 100).ToString();
                subParams.Add(result);
            }
            if (subParams.Count > 0)
                XmlDB.Instance.InsertNodeWithChildren(mainParams, RESULT_TABLE_TYPE.TRF_CON.ToString(), subParams);
        }
    }
}
