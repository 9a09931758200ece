/*
 * Simulates a person as a vehicle that walks a network of person lines and stations, carrying one
 * part at a time for commands from a PCS controller. Movement is event-driven: MoveProcess reads
 * the current distance from the planned motion segments in LstPosData and advances the station
 * route list. It then plans the next leg, hands the person to another line, or finishes the trip
 * in ArriveDestinationProcess; each planned leg schedules a DEFAULT_ENTER event that calls
 * MoveProcess again. A log of rest, retrieve, delivery and go-to-park intervals feeds counters and
 * time ratios, and separate methods place the mesh and the carried part for animation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Jalvatia.Geometry;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// A person is a Vehicle bound to one PersonLine at a time; Distance is its position along that
    /// line, from 0 at StartPoint to Line.Length at EndPoint.
    /// </summary>
    public class Person : Vehicle
    {
        /// <summary>
        /// Station set through SetBornStation; CheckDuple compares the current station with it by
        /// ID.
        /// </summary>
        private Station _bornStation;
        /// <summary>
        /// Station at the current Distance as found by GetCurStation, refreshed in MoveProcess; it
        /// is null while the person is between stations.
        /// </summary>
        private Station _curStation;
        /// <summary>
        /// Stations still to visit: element 0 is the station the person stands at or last left, and
        /// element 1 is the next target; MoveProcess puts the current station at the head, and
        /// NextStationMoveProcess removes it when a leg starts.
        /// </summary>
        private List<Station> _lstRouteStation;
        private double _aniAngle;
        /// <summary>
        /// Last sim time a movement or load step ran; -1 until the first one, which NeedUpdate
        /// reads as "never processed".
        /// </summary>
        private Time _lastProcessTime;
        /// <summary>
        /// Time of the most recent event this person scheduled through AddPersonEvt; -1 until the
        /// first one.
        /// </summary>
        private Time _scheduledTime;
        /// <summary>
        /// IDs of carried parts; the constructor creates a single slot, which Enter overwrites with
        /// each entering part.
        /// </summary>
        private List<uint> _lstPart;
        private List<Person> _lstWaitPerson;
        private bool _isReadyToNextLine;
        private bool _isRotating;
        private bool _isTransfering;
        private bool _isReserveStealCommand;
        private bool _isRest;
        /// <summary>
        /// When set, MoveProcess treats reaching the destination with a one-entry route list as a
        /// change even if the station did not change.
        /// </summary>
        private bool _bChangeRoute = false;
        private PVector3 _partDir;
        private PVector3 _defaultDir = new PVector3(0, 1, 0);
        /// <summary>
        /// Tolerance for matching Distance to a station's length in GetCurStation.
        /// </summary>
        private double _epsilon = 0.1;
        private bool _isRequestAvoid;
        private DateTime _movingStartDateTime;
        private Station _reservedStation;
        /// <summary>
        /// Utilization intervals as (start, end, activity); RecordStart adds an entry with start
        /// equal to end, and RecordEnd fills in the end time.
        /// </summary>
        private List<Tuple<Time, Time, SimResultDBManager.UTIL_LOG_TYPE>> _lstUtil;
        /// <summary>
        /// Activity of the last RecordStart, checked against the open log entry in RecordEnd.
        /// </summary>
        private SimResultDBManager.UTIL_LOG_TYPE _curPersonLog;

        /// <summary>
        /// Counts and accumulated seconds per activity, filled by RecordEnd each time an interval
        /// closes and reset in InitializeNode.
        /// </summary>
        public int RetrieveNum;
        public int DeliveryNum;
        public int RestNum;
        public int GoToParkNum;
        public double RetrieveAccumTime;
        public double DeliveryAccumTime;
        public double RestAccumTime;
        public double GoToParkAccumTime;

        protected double _rotationSpeed;

        public static int LoadLevel = 6;

        #region Properties
        public Station BornStation { get { return _bornStation; } }
        public Station CurStation { get { return _curStation; } set { _curStation = value; } }
        public Station ReservedStation { get { return _reservedStation; } set { _reservedStation = value; } }
        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public List<Station> LstRouteStation { get { return _lstRouteStation; } set { _lstRouteStation = value; } }
        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public double Angle { get { return _angle; } }
        public double AniAngle { get { return _aniAngle; } }

        public bool IsReadyToNextLine { get { return _isReadyToNextLine; } }
        public bool IsRequestAvoid { get { return _isRequestAvoid; } set { _isRequestAvoid = value; } }

        public bool IsRotating { get { return _isRotating; } }
        public bool IsTransfering { get { return _isTransfering; } }

        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public bool IsRest { get { return _isRest; } }

        public bool BChangeRoute { get { return _bChangeRoute; } }

        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]
        public string Bay { get { return _bay; } }
        private string _bay;

        public Time ScheduledTime { get { return _scheduledTime; } }

        public bool IsReserveStealCmd { get { return _isReserveStealCommand; } set { _isReserveStealCommand = value; } }

        public System.Drawing.Color BatColor { get; set; }
        public EventHandler EvtUpateRoute { get; set; }
        #endregion
        public Person(uint id, PCS cs, string name, double speed, double rotationSpeed, Time loadTime, Time unloadTime, double distance, PersonLine curLine
            , string bay, double width = 1600, double depth = 1850, double height = 1850)
            : base(id, name, speed, 0, 0, distance, curLine, width, depth, height)
        {
            CS = cs;
            _lstPosData = new List<PosData>();
            (Line as PersonLine).AddPerson(this);
            LoadTime = loadTime;
            UnloadTime = unloadTime;
            _rotationSpeed = rotationSpeed;
            State = 0;
            Distance = distance;
            // The -1 sentinels make NeedUpdate allow the first MoveProcess call once a command
            // exists.
            _lastProcessTime = -1;
            _scheduledTime = -1;
            _isReadyToNextLine = false;
            _isRest = false;
            // One slot, so UpdateAnimationPartPos can match only one part at a time.
            _lstPart = new List<uint>();
            _lstPart.Add(0);
            _isRotating = false;
            _isTransfering = false;
            _isReserveStealCommand = false;
            _isRequestAvoid = false;
            _bay = bay;

            // Registers with the model manager as an animated object so UpdateAnimationPos is
            // driven for this person.
            ModelManager.Instance.AddAniObj(this);
            _lstWaitPerson = new List<Person>();

            _lstUtil = new List<Tuple<Time, Time, SimResultDBManager.UTIL_LOG_TYPE>>();
            _lstRouteStation = new List<Station>();

            Capa = 1;
        }

        #region Override Functions
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            if (_useMTBF)
            {
                SetMTBF();
            }

            // The start station heads the route list so the first MoveProcess can compare it with
            // the next target at index 1.
            _curStation = GetCurStation();
            _lstRouteStation.Add(_curStation);

            (CS as PCS).AlarmIdle(this, SimEngine.Instance.TimeNow);



            // Opens the first REST interval; each later activity change closes it through
            // RecordEnd.
            StartRest(SimEngine.Instance.SimDateTime);

            RetrieveNum = 0;
            DeliveryNum = 0;
            RestNum = 0;
            GoToParkNum = 0;
            RetrieveAccumTime = 0;
            DeliveryAccumTime = 0;
            RestAccumTime = 0;
            GoToParkAccumTime = 0;
            // One-way lines start in the forward direction, while two-way lines start backward.
            Line.IsForward = !Line.IsTwoWay;
        }

        protected override void Enter(Time simTime, SimPort port)
        {
            base.Enter(simTime, port);
            (port.Object as Part).SetCurNode(this);
            (port.Object as Part).RecordPartIn(this);

            // Keeps the carried part's ID so UpdateAnimationPartPos can recognise it and draw it
            // next to the person.
            _lstPart[0] = port.Object.ID;
            UpdateAnimationPartPos(port.Object as Part);
        }

        public override void RequestEntity(Time simTime, SimPort port)
        {
            // A part handed over by another vehicle is unloaded at once; any other source sets
            // state code 4, registers the unloading with the PCS and schedules event type 14 after
            // the unload time.
            if (port.FromNode is Vehicle)
            {
                ProcessUnload(simTime, port.Object as Part, port.FromNode);
            }
            else
            {
                State = 4;
                (CS as PCS).AddUnloadingCommand(simTime, Command);
                AddPersonEvt(simTime + _unloadTime, 14, port.Object);
            }
        }

        protected override void Leave(Time simTime, SimPort port)
        {
            // On leaving, the part and each part in its LstPart get IsMovedOnce cleared.
            if (port.Object is Part)
            {
                if (port.Object is Part)
                {
                    (port.Object as Part).IsMovedOnce = false;
                    foreach (Part p in (port.Object as Part).LstPart)
                    {
                        p.IsMovedOnce = false;
                    }
                }
                else
                {
                    (port.Object as Part).IsMovedOnce = false;
                }
            }
        }


        public void SetBornStation(Station station)
        {
            _bornStation = station;
        }

        public void SetIdle()
        {
            State = 0;
            IsBusy = false;
        }

        private void RecordStart(SimResultDBManager.UTIL_LOG_TYPE type)
        {
            // The new entry has start equal to end, which the Get...Ratio methods read as "still
            // running".
            _curPersonLog = type;
            _lstUtil.Add(new Tuple<Time, Time, SimResultDBManager.UTIL_LOG_TYPE>(SimEngine.Instance.TimeNow, SimEngine.Instance.TimeNow, type));
        }

        private void RecordEnd()
        {
            // With no entry yet there is nothing to close.
            if (_lstUtil.Count == 0)
                return;

            // A mismatch only prints a message; the last entry is closed anyway.
            if (_curPersonLog != _lstUtil.Last().Item3)
                Console.WriteLine("기록오류 in RecordEnd Func.");

            // Tuples are immutable, so the last entry is replaced by one carrying the current time
            // as its end.
            _lstUtil[_lstUtil.Count - 1] = new Tuple<Time, Time, SimResultDBManager.UTIL_LOG_TYPE>(_lstUtil.Last().Item1, SimEngine.Instance.TimeNow, _lstUtil.Last().Item3);

            // The closed interval's length in seconds is added to its activity's total. Example:
            // REST opened at 0 and closed at 30 gives RestNum 1 and RestAccumTime 30.
            if (_lstUtil.Last().Item3 == SimResultDBManager.UTIL_LOG_TYPE.RETRIEVE)
            {
                RetrieveNum++;
                RetrieveAccumTime += (_lstUtil[_lstUtil.Count - 1].Item2 - _lstUtil[_lstUtil.Count - 1].Item1).TotalSeconds;
            }
            else if (_lstUtil.Last().Item3 == SimResultDBManager.UTIL_LOG_TYPE.DELIVERY)
            {
                DeliveryNum++;
                DeliveryAccumTime += (_lstUtil[_lstUtil.Count - 1].Item2 - _lstUtil[_lstUtil.Count - 1].Item1).TotalSeconds;
            }
            else if (_lstUtil.Last().Item3 == SimResultDBManager.UTIL_LOG_TYPE.REST)
            {
                RestNum++;
                RestAccumTime += (_lstUtil[_lstUtil.Count - 1].Item2 - _lstUtil[_lstUtil.Count - 1].Item1).TotalSeconds;
            }
            else if (_lstUtil.Last().Item3 == SimResultDBManager.UTIL_LOG_TYPE.GOTOPARK)
            {
                GoToParkNum++;
                GoToParkAccumTime += (_lstUtil[_lstUtil.Count - 1].Item2 - _lstUtil[_lstUtil.Count - 1].Item1).TotalSeconds;
            }

        }

        public string GetPartListStr()
        {
            string str = "";
            // Entity names joined with two spaces, including a trailing separator; empty when
            // nothing has entered.
            foreach (SimObj p in this.EnteredEntities)
            {
                str += p.Name + "  ";
            }
            return str;
        }

        //작업은 생성되었지만 작업중이 아닌 파트만 표시함
        public string GetWaitPartListStr()
        {
            string str = "";
            try
            {
                if (CS != null)
                {
                    // Lists only JOB commands in the PCS waiting dictionary whose vehicle is this
                    // person; an exception is printed and the names gathered so far are returned.
                    foreach (KeyValuePair<uint, VCommand> command in (CS as PCS).DicWaitingCommand)
                    {
                        if (command.Value.Vhcl.ID == this.ID && command.Value.CmdType.Equals(COMMAND_TYPE.JOB))
                        {
                            str += command.Value.Part.Name + "   ";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            return str;
        }

        public double GetRetriveRatio()
        {
            if (_lstUtil.Count == 0)
                return 0;

            double retrieveTime = RetrieveAccumTime;

            // An open retrieve interval (start equal to end) still adds its elapsed time. Example:
            // RetrieveAccumTime 0, retrieve opened at 30, TimeNow 50 gives (0 + 20) / 50 = 0.4.
            if (_lstUtil.Last().Item3 == SimResultDBManager.UTIL_LOG_TYPE.RETRIEVE && _lstUtil.Last().Item1 == _lstUtil.Last().Item2)
                retrieveTime += (SimEngine.Instance.TimeNow - _lstUtil.Last().Item1).TotalSeconds;
            return (double)retrieveTime / SimEngine.Instance.TimeNow;
        }

        public double GetDeliveryRatio()
        {
            if (_lstUtil.Count == 0)
                return 0;

            double deliveryTime = DeliveryAccumTime;

            // Same rule as GetRetriveRatio, applied to delivery time.
            if (_lstUtil.Last().Item3 == SimResultDBManager.UTIL_LOG_TYPE.DELIVERY && _lstUtil.Last().Item1 == _lstUtil.Last().Item2)
                deliveryTime += (SimEngine.Instance.TimeNow - _lstUtil.Last().Item1).TotalSeconds;
            return (double)deliveryTime / SimEngine.Instance.TimeNow;
        }

        public double GetRestRatio()
        {
            if (_lstUtil.Count == 0)
                return 0;

            double restTime = RestAccumTime;
            // Same rule as GetRetriveRatio, applied to rest time.
            if (_lstUtil.Last().Item3 == SimResultDBManager.UTIL_LOG_TYPE.REST && _lstUtil.Last().Item1 == _lstUtil.Last().Item2)
                restTime += (SimEngine.Instance.TimeNow - _lstUtil.Last().Item1).TotalSeconds;
            return (double)restTime / SimEngine.Instance.TimeNow;
        }

        public double GetGoToParkRatio()
        {
            if (_lstUtil.Count == 0)
                return 0;
            double parkTime = GoToParkAccumTime;
            // Same rule as GetRetriveRatio, applied to go-to-park time.
            if (_lstUtil.Last().Item3 == SimResultDBManager.UTIL_LOG_TYPE.GOTOPARK && _lstUtil.Last().Item1 == _lstUtil.Last().Item2)
                parkTime += (SimEngine.Instance.TimeNow - _lstUtil.Last().Item1).TotalSeconds;

            return (double)parkTime / SimEngine.Instance.TimeNow;
        }

        protected override void CompleteRepair(Time simTime)
        {
            base.CompleteRepair(simTime);

            // MoveProcess returns early while IsFailure is set, so movement resumes here once the
            // repair finishes.
            MoveProcess(simTime);
        }
        #endregion

        // Angle => degree
        public void SetAngle(PVector3 direction)
        {
            // The angle is measured from the (0, 1, 0) reference direction; the given direction is
            // also kept as the part direction.
            _angle = GetAngle(_defaultDir, direction);
            _partDir = direction;
        }
        public void SetAniAngle(double angle)
        {
            _aniAngle = angle;
        }

        public void UpdateAnimationPartPos(Part part)
        {
            for (int i = 0; i < _lstPart.Count; i++)
            {
                if (_lstPart[i] == part.ID)
                {
                    // The part sits 400 units ahead of the person in the walking direction and is
                    // raised by half the person's height scaled by 10.
                    PVector3 tDir = (Line.IsForward ? Line.Direction : -Line.Direction) * 400;
                    part.PosVec3 = new PVector3((this.PosVec3.X + tDir.X), (this.PosVec3.Y + tDir.Y), this.PosVec3.Z + (this.Size.Z / 2 * 10));
                }
            }
            // Visibility follows the person even when the part's ID does not match the slot.
            part.IsVisible = this.IsVisible;
        }

        // 메시 업데이트
        public override void UpdateAnimationPos()
        {
            base.UpdateAnimationPos();
            if (Route.Count == 0 || Line.LineStations == null) return;
            Time nowTime = SimEngine.Instance.TimeNow;
            // ModifyPos4Ani computes the position without writing Distance, so drawing does not
            // disturb the simulation state.
            double pos = ModifyPos4Ani(nowTime);
            if (Route.Count > 0)
            {
                // A line without inner stations is drawn as a straight segment from its start
                // point.
                if (Line.LineStations.Count == 0)
                {
                    this.PosVec3 = Line.StartPoint.PosVec3 + Line.Direction * pos;
                    CalAngle(nowTime);
                }
                else
                {
                    double nextpos = 0;
                    double lastpos = 0;
                    PVector3 lastPvector = Line.StartPoint.PosVec3;
                    bool isSet = false;
                    // Otherwise the line is a polyline through its stations; the first station
                    // whose length reaches pos ends the segment the person is on. Example:
                    // stations at 1000 and 2500 with pos 1800 place the person 800 units from the
                    // first station toward the second.
                    for (int i = 0; i < Line.LineStations.Count; i++)
                    {
                        Station curStation = Line.LineStations[i];
                        nextpos = curStation.Length;
                        if (nextpos >= pos)
                        {
                            PVector3 direction = PVector3.Direction(lastPvector, curStation.PosVec3);
                            this.PosVec3 = lastPvector + direction * (pos - lastpos);
                            CalAngle(nowTime);
                            isSet = true;
                            break;
                        }
                        else
                        {
                            lastPvector = curStation.PosVec3;
                            lastpos = curStation.Length;
                        }
                    }

                    // Past the last inner station, the remaining segment runs toward the end
                    // point.
                    if (nextpos < pos && !isSet)
                    {
                        PVector3 direction = PVector3.Direction(lastPvector, Line.EndPoint.PosVec3);
                        this.PosVec3 = lastPvector + direction * (pos - lastpos);
                        CalAngle(nowTime);
                    }


                }
            }
        }

        // 메시의 방향을 바꾸는 함수.
        public void CalAngle(Time now)
        {
            // By default the mesh shows the target angle; it is interpolated only while the last
            // planned segment ends at either end of the line.
            _aniAngle = _angle;

            if (LstPosData.Count > 0)
            {
                if (IsEqual(LstPosData.Last()._endPos, Line.Length) || IsEqual(LstPosData.Last()._endPos, 0))
                {
                    double startAngle = LstPosData.Last()._startAngle;
                    double endAngle = LstPosData.Last()._endAngle;
                    Time startTime = LstPosData.Last()._startTime;
                    Time endTime = LstPosData.Last()._endTime;
                    if (startAngle != endAngle)
                    {
                        if (startTime <= now && now <= endTime)
                        {
                            double tAngle = endAngle - startAngle;
                            // Linear interpolation over the segment's time window. Example: start
                            // angle 0, end angle 90, times 10 to 20, now 15 gives 45.
                            double diffTime = (double)((double)(now - startTime) / (endTime - startTime));
                            _aniAngle = startAngle + tAngle * diffTime;
                        }
                    }
                }
            }
        }

        public double GetAngle(PVector3 vStart, PVector3 vEnd)
        {
            // Signed angle in degrees in the XY plane from atan2 of the cross and dot products.
            // Example: from (0, 1) to (1, 0) the cross product is -1 and the dot product 0, giving
            // -90.
            double cross = (vStart.X * vEnd.Y - vEnd.X * vStart.Y);
            double dot = (vStart.X * vEnd.X + vStart.Y * vEnd.Y);
            return Math.Atan2(cross, dot) * (180 / Math.PI);
        }

        public override void InternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.InternalFunction(simTime, port);
                int type = port.PortType;
                switch (type)
                {
                    #region DEFAULT_ENTER
                    case (int)EVENT_CASE.DEFAULT_ENTER:
                        // Arrival of a planned leg: the next movement step runs.
                        MoveProcess(simTime);
                        break;
                    case (int)EVENT_CASE.ROTATION_COMPLETE:
                        SetRotating(false);

                        // After turning, the facing follows the line in the current walking
                        // direction, then movement continues and the PCS may dispatch waiting
                        // commands.
                        PVector3 _dir = Line.IsForward ? Line.Direction : -Line.Direction;
                        this.Direction = _dir;
                        MoveProcess(simTime);
                        ((CS as PCS)).DispatchCommands(simTime);
                        break;
                    #endregion DEFAULT_ENTER

                    //작업 내리기 시작
                    case (int)EVENT_CASE.START_LOAD:
                        // Pickup: the command becomes transferring and the load node receives
                        // COMPLETE_UNLOAD with the part, so the part moves from it to this person.
                        _lastProcessTime = simTime;
                        PCS pcs = CS as PCS;
                        pcs.AddTransferringCommand(simTime, Command);
                        var portLoad = new SimPort((int)EVENT_CASE.COMPLETE_UNLOAD, Command.Part, this);
                        (Command as PersonCommand).LoadNode.ExternalFunction(simTime, portLoad);
                        pcs.AlarmCompleteLoad(simTime, this);
                        State = (int)VEHICLE_STATE.LOAD;

                        // The retrieve interval closes and a delivery interval opens when the part
                        // is picked up.
                        RecordEnd();
                        RecordStart(SimResultDBManager.UTIL_LOG_TYPE.DELIVERY);
                        break;

                    //작업 내리기 완료
                    case (int)EVENT_CASE.COMPLETE_LOAD:
                        ProcessUnload(simTime, port.Object as Part);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception in event handling is logged and not rethrown.
                Logger.ErrorLogger.SaveLog(e);
            }
        }
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.ExternalFunction(simTime, port);
                int type = port.PortType;
                switch (type)
                {
                    case (int)(EVENT_CASE.UNLOAD):
                        {
                            // If the current line is still the first line of the route, movement
                            // continues on it; otherwise the person leaves its current line and
                            // asks the first route line to take it.
                            if (Line.ID == Route.First().ID)
                            {
                                MoveProcess(simTime);
                            }
                            else
                            {
                                Line.EnteredEntities.Remove(this);
                                SimPort m_port = new SimPort((int)EVENT_CASE.VEHICLE_GET_ENTITY_REQUEST, this, Line);
                                Route.First().ExternalFunction(simTime, m_port);
                            }
                        }
                        break;
                    case (int)EVENT_CASE.ROTATION_REQEUST:
                        {
                            // A handover to a new line has finished: the transfer flag is cleared
                            // and movement continues on the new line.
                            SetTransfering(false);
                            PVector3 _dir = (port.FromNode as PersonLine).Direction;

                            _isReadyToNextLine = false;
                            _lastProcessTime = simTime;
                            MoveProcess(simTime);
                        }
                        break;

                    default: break;
                }
            }
            catch (Exception e)
            {
                Logger.ErrorLogger.SaveLog(e);
            }
        }
        #region Unload
        private void ProcessUnload(Time simTime, Part part, SimNode unloadNode = null)
        {
            _lastProcessTime = simTime;
            // The carried part is offered to the unload node only when the destination has
            // outgoing links; the PCS is told the command is complete in either case.
            if (Destination.OutLinkNodes.Count > 0)
            {
                var port = new SimPort((int)EVENT_CASE.VEHICLE_GET_ENTITY_REQUEST, EnteredEntities.First(), this);
                (Command as PersonCommand).UnloadNode.ExternalFunction(simTime, port);
            }
            (CS as PCS).AlarmCompleteCommand(simTime, Command);
        }
        #endregion Unload

        private List<Tuple<Time, bool>> GetLstMoveTime(Time simTime)
        {
            // Builds time offsets from simTime to each point where a wait or movement ends; the
            // flag is true for movement. Example: segments 10–20 and 25–30 at simTime 5 give (5,
            // false), (15, true), (20, false), (25, true).
            List<Tuple<Time, bool>> lstMoveTime = new List<Tuple<Time, bool>>();
            if (LstPosData.Count > 0)
            {
                if (LstPosData.First()._startTime > simTime)
                    lstMoveTime.Add(new Tuple<Time, bool>(LstPosData.First()._startTime - simTime, false));

                for (int i = 0; i < LstPosData.Count; i++)
                {
                    // A gap between two segments counts as a wait only if it lies in the future.
                    if (i > 0 && LstPosData[i]._startTime - LstPosData[i - 1]._endTime > 0 && LstPosData[i]._startTime > simTime)
                        lstMoveTime.Add(new Tuple<Time, bool>(LstPosData[i]._startTime - simTime, false));

                    // Only segments that have not yet ended contribute a movement end.
                    if (simTime < LstPosData[i]._endTime)
                        lstMoveTime.Add(new Tuple<Time, bool>(LstPosData[i]._endTime - simTime, true));
                }
            }
            return lstMoveTime;
        }

        public void GetCommandMinMaxDistance(ref Command minCmd, ref Command maxCmd)
        {
            minCmd = null;
            maxCmd = null;
            // With no current command or no controller both results stay null.
            if (Command == null)
                return;

            double minStartCost = double.MaxValue;
            double minEndCost = double.MaxValue;
            if (CS == null)
                return;

            // Enumerates a snapshot of the queued commands so the live dictionary is not
            // enumerated while costs are queried.
            foreach (KeyValuePair<uint, VCommand> pair in new Dictionary<uint, VCommand>((CS as PCS).DicQueuedCommand))
            {
                VCommand cmd = pair.Value;
                double startCost = (CS as PCS).GetCost(Command.StartNode, cmd.StartNode);
                // minCmd is the queued command whose start is cheapest to reach from the current
                // command's start, and maxCmd the one cheapest from the current command's end;
                // with >= a later command wins a tie.
                if (minStartCost >= startCost)
                {
                    minStartCost = startCost;
                    minCmd = cmd;
                }
                double endCost = (CS as PCS).GetCost(Command.EndNode, cmd.StartNode);
                if (minEndCost >= endCost)
                {
                    minEndCost = endCost;
                    maxCmd = cmd;
                }
            }
        }

        public void AlarmStartCmd(VCommand cmd)
        {
            // Whatever activity was open ends when a command starts.
            RecordEnd();
            // A job opens a retrieve interval and is published with its recipe name, recipe index
            // and part type; any other command type opens a go-to-park interval.
            if (cmd.CmdType.Equals(COMMAND_TYPE.JOB))
            {
                int recipeIdx = Command.Part.RecipeIdx;
                cmd.RecipeName = FactoryManager.Instance.MES.GetRecipeNameByPartNIdx(Command.Part) + "[" + recipeIdx.ToString() + "]";
                cmd.PartType = Command.Part.PType.ToString();
                RecordStart(SimResultDBManager.UTIL_LOG_TYPE.RETRIEVE);
                ModelManager.Instance.VehicleCommand.Invoke(cmd);
                return;
            }
            RecordStart(SimResultDBManager.UTIL_LOG_TYPE.GOTOPARK);
        }

        private void SetRotating(bool isRot)
        {
            _isRotating = isRot;
        }

        public void SetTransfering(bool isTrans)
        {
            _isTransfering = isTrans;
        }

        private void ArriveDestinationProcess(Time simTime)
        {
            PCS pcs = CS as PCS;
            _lastProcessTime = simTime;
            // For a job, being empty at the start node means pickup and carrying a part at the end
            // node means drop-off.
            if ((Command as PersonCommand).CmdType.Equals(COMMAND_TYPE.JOB))
            {
                if (Destination == Command.StartNode && EnteredEntities.Count == 0)
                {
                    (CS as PCS).AlarmStartLoad(simTime, this, Command as PersonCommand);
                    // Pickup completes after the load time through the START_LOAD event.
                    AddPersonEvt(simTime + _loadTime, (int)EVENT_CASE.START_LOAD);
                    return;
                }
                if (Destination == Command.EndNode && EnteredEntities.Count > 0)
                {
                    (CS as PCS).AlarmArrive4Unload(simTime, this, Command as PersonCommand);
                    SimPort port = new SimPort((int)EVENT_CASE.DEFAULT_REQUEST, Command.Part, this);
                    // When the unload node is a vehicle, the request goes to the first node linked
                    // out of the end node instead of to that vehicle.
                    if ((Command as PersonCommand).UnloadNode != null && (Command as PersonCommand).UnloadNode is Vehicle)
                    {
                        (Command as PersonCommand).EndNode.OutLinkNodes.First().ExternalFunction(simTime, port);
                        return;
                    }
                    (Command as PersonCommand).UnloadNode.ExternalFunction(simTime, port);
                    return;
                }
                // Any other combination only prints a message and leaves the command as it is.
                Console.WriteLine("Error~ in Person.cs");
                return;
            }
            // A non-job command is complete on arrival, and the person starts resting.
            pcs.AlarmCompleteCommand(simTime, Command);
            StartRest(SimEngine.Instance.SimDateTime);
        }

        public void SetRest(bool bSet)
        {
            _isRest = bSet;
        }

        public bool CheckDuple(Time simTime)
        {
            // True only when the person is not busy and stands at its born station.
            if (IsBusy)
                return false;
            if (_curStation.ID == _bornStation.ID)
                return true;
            return false;
        }

        private void MoveProcess(Time simTime)
        {
            // Runs only while not failed and when NeedUpdate allows, so events arriving before the
            // scheduled time do nothing.
            if (IsFailure || !NeedUpdate(simTime)) return;
            // Distance is first brought up to date from the planned segments so the station lookup
            // sees the current position.
            ModifyPos(simTime);
            Station station = GetCurStation();
            bool isStationChanged = _curStation != station;
            // Lets a route change that ends at the current station count as arrival even though
            // the station did not change.
            bool isRouteChanged = _bChangeRoute && _lstRouteStation.Count == 1 && GetCurStation().ID == Destination.ID;
            if (isStationChanged || isRouteChanged)
            {
                // At a standby station under a standby command, the person faces the default
                // direction.
                if (isRouteChanged && station.StationType.Equals(STATION_TYPE.STANDBY) && _command.CmdType.Equals(COMMAND_TYPE.STANDBY))
                {
                    SetAngle(_defaultDir);
                }

                _lastProcessTime = simTime;
                // Moving from route[0] to route[1] drops the reached-past head, so route[0] is now
                // the current station.
                if (isStationChanged && _lstRouteStation.Count > 1 && _lstRouteStation[0].ID == _curStation.ID && _lstRouteStation[1].ID == station.ID)
                {
                    _lstRouteStation.RemoveAt(0);
                }

                _curStation = station;

                // Arrival requires the destination to be the only remaining route entry.
                if (_curStation == Destination && _lstRouteStation.Count == 1)
                {
                    ArriveDestinationProcess(simTime);
                    return;
                }
            }

            // Updates the target angle toward the next route station before the next leg is
            // planned.
            AddRotationProcess(simTime);

            // Keeps the invariant that route[0] is the current station, which
            // NextStationMoveProcess relies on when it removes the head.
            if (_lstRouteStation.Count > 0 && _curStation.ID != _lstRouteStation[0].ID)
            {
                _lastProcessTime = simTime;
                _lstRouteStation.Insert(0, _curStation);
            }

            _lastProcessTime = simTime;
            // A transfer is needed when the person stands at an end of its line and the next route
            // station lies on a line joined there.
            if (MoveToNextLine())
            {
                SetTransfering(true);
                Station nextStation = LstRouteStation[1];
                bool isPoint = nextStation is PersonPoint;

                // When the next station is the current line's start point or an inner station
                // while walking forward, or its end point or an inner station while walking
                // backward, the direction flips and the leg is planned on this line.
                bool isSameFirst = Line.IsForward && (isPoint ? Line.StartPoint.ID == nextStation.ID : Line.LineStations.Contains(nextStation));
                bool isSameLast = !Line.IsForward && (isPoint ? Line.EndPoint.ID == nextStation.ID : Line.LineStations.Contains(nextStation));

                if (isSameFirst || isSameLast)
                {
                    Line.IsForward = !Line.IsForward;
                    NextStationMoveProcess(simTime);
                }
                else
                {
                    // Otherwise the first route line other than the current one is asked to take
                    // the person; if there is none, nothing is sent.
                    SimPort port = new SimPort((int)EVENT_CASE.DEFAULT_REQUEST, this, Line);
                    TransportLine rNode = Route.FirstOrDefault(r => r != Line);
                    rNode?.ExternalFunction(simTime, port);
                }
                return;
            }
            else
            {
                NextStationMoveProcess(simTime);
            }
        }

        private bool MoveToNextLine()
        {
            bool result = false;
            // Only a route with more than one line can need a transfer; the next target is
            // route[1].
            if (Route.Count > 1)
            {
                Station nextStation = LstRouteStation[1];
                // At the end point, the next station is looked for on the lines leaving that point
                // (the current line included), then on the other lines arriving there.
                if (_curStation.ID == Line.EndPoint.ID)
                {
                    foreach (PersonLine r in Line.EndPoint.OutLines)
                    {
                        foreach (Station station in r.LineStations)
                        {
                            if (station.ID == nextStation.ID)
                            {
                                result = true;
                                break;
                            }
                        }

                        if (result)
                            break;

                        if (r.EndPoint.ID == nextStation.ID)
                        {
                            result = true;
                            break;
                        }
                    }

                    if (!result)
                    {
                        foreach (PersonLine r in Line.EndPoint.InLines)
                        {
                            if (Line.ID != r.ID)
                            {
                                foreach (Station station in r.LineStations)
                                {
                                    if (station.ID == nextStation.ID)
                                    {
                                        result = true;
                                        break;
                                    }
                                }
                                if (result)
                                    break;

                                if (r.StartPoint.ID == nextStation.ID)
                                {
                                    result = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (_curStation.ID == Line.StartPoint.ID)
                {
                    // At the start point, the next station is looked for on the other lines
                    // leaving it, then on all lines arriving there.
                    foreach (PersonLine r in Line.StartPoint.OutLines)
                    {
                        if (r.ID != Line.ID)
                        {
                            foreach (Station station in r.LineStations)
                            {
                                if (station.ID == nextStation.ID)
                                {
                                    result = true;
                                    break;
                                }
                            }

                            if (result)
                                break;

                            if (r.EndPoint.ID == nextStation.ID)
                            {
                                result = true;
                                break;
                            }
                        }
                    }

                    if (!result)
                    {
                        foreach (PersonLine r in Line.StartPoint.InLines)
                        {
                            foreach (Station station in r.LineStations)
                            {
                                if (station.ID == nextStation.ID)
                                {
                                    result = true;
                                    break;
                                }
                            }

                            if (result)
                                break;

                            if (r.StartPoint.ID == nextStation.ID)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        private void NextStationMoveProcess(Time simTime)
        {
            SetRest(false);
            // Removes the current station; at least one more entry must remain as the leg's
            // target.
            _lstRouteStation.RemoveAt(0);

            Station station = _lstRouteStation.First();
            Time scheduledTime;
            
            double railDest = station.Length;
            // Inner stations use their own length; for a point the target is 0 if it is the line's
            // start and Line.Length otherwise.
            if (station is PersonPoint) railDest = station.ID == Line.StartPoint.ID ? 0 : Line.Length;
            scheduledTime = AddPosData(simTime, railDest);
            // The DEFAULT_ENTER event at the arrival time calls MoveProcess again, which continues
            // the trip.
            AddPersonEvt(scheduledTime, (int)EVENT_CASE.DEFAULT_ENTER);
        }

        public Station GetCurStation(double? distance = null)
        {
            if (distance == null) distance = Distance; // 현재 위치
            // Ends are matched before inner stations. Example with _epsilon 0.1: Distance 2999.95
            // matches a station at 3000, while 2999.8 returns null.
            if (AreDoubleEqual(distance.Value, 0, _epsilon)) return Line.StartPoint;
            if (AreDoubleEqual(distance.Value, Line.Length, _epsilon)) return Line.EndPoint;
            for (int j = 0; j < Line.LineStations.Count; j++)
            {
                if (AreDoubleEqual(distance.Value, Line.LineStations[j].Length, _epsilon))
                {
                    return Line.LineStations[j];
                }
            }
            return null;
        }
        private bool AreDoubleEqual(double d1, double d2, double epsilon)
        {
            return (Math.Abs(d1 - d2) < epsilon);
        }
        public bool IsArriveDestination()
        {
            // Arrival is possible only on the last line of the route; a point destination must be
            // at the matching end of the line, and a station destination at its own length.
            if (Route.Count == 1)
            {
                if (Destination is PersonPoint)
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
        /// Node에 EventCalendar 추가 Function
        /// </summary>
        /// <param name="simTime">
        /// 이벤트 발생 시간
        /// </param>
        /// <param name="portType">
        ///  SimPort Object의 Type
        /// </param>
        /// <param name="obj">
        ///  SimPort Object
        /// </param>
        private void AddPersonEvt(Time simTime, int portType, SimObj obj = null)
        {
            SimPort port = (obj == null) ? new SimPort(portType) : new SimPort(portType, obj, this);
            EvtCalendar.AddEvent(simTime, this, port);
            // Every scheduled event overwrites the scheduled time, which NeedUpdate compares with
            // the current time.
            _scheduledTime = simTime;
        }
        private bool AddRotationProcess(Time simTime)
        {
            if (LstRouteStation.Count > 1)
            {
                // The direction runs from route[1] toward route[0], and the target angle is
                // measured from the current Direction to it.
                PVector3 vDir = PVector3.Normalize(LstRouteStation[0].PosVec3 - LstRouteStation[1].PosVec3);
                _angle = GetAngle(Direction, vDir);
                _partDir = vDir;
            }
            // The result is false on every path.
            return false;
        }
        private bool NeedUpdate(Time curTime)
        {
            if (Command != null)
            {
                // Allowed when neither time has been set yet or both lie at or before curTime.
                // Example: last process 30, scheduled 50, curTime 40 gives false.
                if ((_lastProcessTime < 0 && _scheduledTime < 0) || (_lastProcessTime <= curTime && _scheduledTime <= curTime))
                {
                    // A jammed person does not move even when the times allow it.
                    if (State == (int)VEHICLE_STATE.JAM)
                        return false;
                    return true;
                }
            }
            return false;
        }

        private Time AddPosData(Time simTime, double railDest)
        {
            double distance = 0;
            // Plans the motion from the current Distance to railDest with the person's speed,
            // acceleration and deceleration, adds the segment to _lstPosData, and returns the
            // arrival time.
            Time scheduledTime = GetTimeToArrive(simTime, Distance, railDest, Speed, Acceleration, Deceleration, distance, 0, out distance, ref _lstPosData);
            return scheduledTime;
        }
        private Time AddPosData_Angle(Time simTime, double diffAngle)
        {
            // The turn takes |diffAngle| / rotation speed. Example: 90 degrees at 45 per time unit
            // takes 2.
            var tangle = Math.Abs(diffAngle / _rotationSpeed);
            Time time = (Time)tangle;
            if (time > 0)
            {
                if (LstPosData.Count == 0)
                {
                    LstPosData.Add(new PosData(0, Distance, simTime, Distance, simTime + time, _angle - diffAngle, _angle, new PVector3(), new PVector3()));
                }
                else
                {
                    // If the last segment already stands still, nothing is added and 0 is
                    // returned; otherwise the new segment keeps the last end position, so CalAngle
                    // turns the mesh in place.
                    if (LstPosData.Last()._startPos == LstPosData.Last()._endPos) return 0;
                    LstPosData.Add(new PosData(0, LstPosData.Last()._endPos, simTime, LstPosData.Last()._endPos, simTime + time, _angle - diffAngle, _angle, new PVector3(), new PVector3()));
                }
                SetRotating(true);
            }
            return time;
        }
        public void ModifyPos(Time simTime)
        {
            // Stores the position computed from the planned segments as the simulation position.
            Distance = ModifyPos4Ani(simTime);
        }

        public double ModifyPos4Ani(Time simTime)
        {
            double dis = Distance;
            List<PosData> tList = this.LstPosData;
            for (int j = tList.Count, i = 0; i < j; i++)
            {
                PosData pData = tList[i];
                // Segments are in time order: finished segments leave their end position, and the
                // scan stops at the first segment that has not started.
                if (simTime >= pData._endTime)
                {
                    dis = pData._endPos;
                }
                else if (simTime < pData._startTime)
                {
                    break;
                }
                // Inside a running segment the position is start + speed·dt + ½·acceleration·dt²,
                // subtracted when the segment runs backward. Example: start 100, speed 2,
                // acceleration 0.5, dt 4 gives 112.
                if (simTime >= pData._startTime && simTime < pData._endTime)
                {
                    double deltaT = (double)(simTime - pData._startTime);
                    if (pData._startPos <= pData._endPos)
                    {
                        dis = pData._startPos + pData._startSpeed * deltaT + 0.5 * pData._celerate * deltaT * deltaT;
                    }
                    else
                    {
                        dis = pData._startPos - pData._startSpeed * deltaT - 0.5 * pData._celerate * deltaT * deltaT;
                    }
                    break;
                }
            }

            return dis;
        }

        public void AddWaitPerson(Person agv)
        {
            // Each person is kept once.
            if (!_lstWaitPerson.Contains(agv)) _lstWaitPerson.Add(agv);
        }

        public void SetChangeRoute(bool bchange)
        {
            _bChangeRoute = bchange;
        }

        public void StartRest(DateTime startTime)
        {
            // Closes the open interval and opens a rest interval; the startTime argument is not
            // read.
            RecordEnd();
            RecordStart(SimResultDBManager.UTIL_LOG_TYPE.REST);
        }


        public List<Station> GetNextStation(Station station, List<Station> lstRouteStation = null)
        {
            List<Station> ret = new List<Station>();
            if (station is PersonPoint)
            {
                PersonPoint p = (station as PersonPoint);
                // From a point, the candidates are the first stop of each leaving line and the
                // last stop of each two-way arriving line; a line without inner stations offers
                // its far point.
                foreach (PersonLine r in p.OutLines)
                {
                    ret.Add(r.LineStations.Count > 0 ? r.LineStations.First() : r.EndPoint);
                }
                foreach (PersonLine r in p.InLines)
                {
                    if (r.IsTwoWay)
                        ret.Add(r.LineStations.Count > 0 ? r.LineStations.Last() : r.StartPoint);
                }
            }
            else if (lstRouteStation != null)
            {
                // From an inner station the only candidate is route[1] of the given list; with no
                // list the result is empty.
                ret.Add(lstRouteStation[1]);
            }
            return ret;
        }

        private Station ChangeRouteStation(Station s, Station NowMidS)
        {

            // Returns the end point of the first line leaving s that neither ends at NowMidS nor
            // is Route[1]; Route must therefore hold at least two lines.
            if (s is PersonPoint)
            {
                foreach (PersonLine r1 in (s as PersonPoint).OutLines)
                {

                    if (r1.EndPoint != NowMidS)
                    {
                        Station station = r1.LineStations.Count > 0 ? r1.LineStations.Last() : r1.EndPoint;
                        if (r1.ID == Route[1].ID)
                            continue;
                        return r1.EndPoint;
                    }
                    else
                    {
                        // When a line ends at NowMidS, the method recurses from that end point and
                        // then goes on with the next line.
                        ChangeRouteStation(r1.EndPoint, NowMidS);
                    }

                }
            }
            // Returns s itself when it is not a point or no line qualifies.
            return s;
        }
        /// <summary>
        /// A person records no traffic data; this override does nothing.
        /// </summary>
        public override void SaveTrafficData()
        {
        }
    }
}
