/*
 * Simulates one AGV as an event-driven node that hops between stations in fixed legs. An external
 * port, a station arrival or a deadlock check calls MoveProcess, which either handles the
 * destination or, if the ACS allows, schedules the next ARRIVE_STATION; ArriveStation then drops
 * the route head, updates the rail and calls MoveProcess again. A load waits LoadTime and then
 * emits COMPLETE_LOAD. An unload runs from the ARRIVE sent to the unload node through
 * RequestEntity and COMPLETE_UNLOAD to Leave. The battery is a linear level anchored at _batTime,
 * with one pending event for the next ACS threshold.
 */
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Automated guided vehicle on the AGV rail network, run by its ACS: it drives station by station along
    /// LstRouteStation (the ACS lets it on with CheckAbleMove), loads and unloads for its command, and keeps a battery
    /// that the ACS sends to the chargers.
    /// </summary>
    public class Agv : Vehicle
    {
        /// <summary>
        /// ExternalFunction handles this port the same way as LINE_ENTERED: it ends any transfer
        /// and retries the move.
        /// </summary>
        public enum EX_PORT { TO_OUTPORT = 420 }

        /// <summary>
        /// For JOB commands MoveProcess switches between GOING_TO_LOAD and GOING_TO_UNLOAD
        /// depending on whether a part is carried; the constructor and SetIdle set GOING_TO_READY.
        /// </summary>
        public enum STATE { GOING_TO_LOAD, LOADING, GOING_TO_UNLOAD, GOING_TO_READY, GOING_TO_STANDBY, GOING_TO_CHARGE }

        /// <summary>
        /// Ports the AGV schedules on its own calendar, dispatched by InternalFunction.
        /// </summary>
        private const int ARRIVE_STATION = 421;
        private const int COMPLETE_LOAD = 422;
        private const int BATTERY_LIMIT = 423;
        private const int COMPLETE_UNLOAD = 424;
        /// <summary>Sent by the AgvRailLine the AGV has entered.</summary>
        private const int LINE_ENTERED = 64;

        /// <summary>
        /// Time of the last MoveProcess pass, whether or not the move was allowed; IsSolveDeadlock
        /// measures the wait from here.
        /// </summary>
        private Time _lastProcessTime = -1;
        /// <summary>
        /// End of the current drive, load or unload; MoveProcess returns while this lies in the
        /// future. The value -1 lets the first call pass.
        /// </summary>
        private Time _scheduledTime = -1;
        private bool _isRest;
        private bool _isRotating;
        private bool _isTransfering;
        private bool _bChangeRoute;
        /// <summary>
        /// Battery level (%) as of _batTime; GetCurBatQuan extrapolates from this pair.
        /// </summary>
        private double _batQuan = 100;
        private Time _batTime;
        /// <summary>
        /// The single pending BATTERY_LIMIT event, and _batLimit is the level it will reach.
        /// </summary>
        private Event _batEvt;
        private double _batLimit;
        /// <summary>
        /// The current leg (origin station and its start and end times), used only for
        /// interpolating positions.
        /// </summary>
        private Station _moveFrom;
        private Time _moveStart;
        private Time _moveEnd;

        public static int LoadLevel = 6;

        /// <summary>
        /// The AGV registers itself on curLine and with the animation objects here, so it is on its
        /// rail before InitializeNode runs.
        /// </summary>
        public Agv(uint id, ACS cs, string name, double speed, double accSpeed, double crabSpeed, double crabAccSpeed, double loadingTime, double unloadingTime,
            double rotationSpeed, double distance, AgvRailLine curLine, string bay, bool isTwin, bool isAbleMtbf, DistStruct dist_Mttf, DistStruct dist_Mttr,
            int turn, int capa, double reverseSpeed = 0, double reverseCrabSpeed = 0, double minDistance = 0, int vehicleLoadLogic = 0,
            VEHICLETYPE vehicleType = VEHICLETYPE.AGV, double decSpeed = 0, double width = 1600, double depth = 1850, double height = 1850)
            : base(id, name, speed, accSpeed, decSpeed, distance, curLine, width, depth, height)
        {
            CS = cs;
            Line = curLine;
            LoadTime = loadingTime;
            UnloadTime = unloadingTime;
            MinDistance = minDistance;
            Capa = capa;
            _useMTBF = isAbleMtbf;
            distMttf = dist_Mttf;
            distMttr = dist_Mttr;
            base.Bay = bay;
            State = STATE.GOING_TO_READY;
            curLine.AddAgv(this);
            ModelManager.Instance.AddAniObj(this);
        }

        #region Properties
        /// <summary>The rail the AGV is on.</summary>
        public new AgvRailLine Line { get; set; }
        public string TypeName { get; set; }
        public double AccCurveSpeed { get; set; }
        public double DecCurveSpeed { get; set; }
        public double CrabDecSpeed { get; set; }
        public new double MinDistance { get; set; }
        public Station CurStation { get; set; }
        public Station ReservedStation { get; set; }
        /// <summary>The stations ahead: the first is where the AGV is, the last its destination.</summary>
        public List<Station> LstRouteStation { get; set; } = new List<Station>();
        /// <summary>
        /// ResetOcuOccupied releases every entry of LstOccupiedOCU that the current station no
        /// longer covers.
        /// </summary>
        public List<Station> LstSubGoalStation { get; } = new List<Station>();
        public List<OCU> LstOccupiedOCU { get; } = new List<OCU>();
        public AgvCommand SecondCmd { get; set; }
        /// <summary>
        /// Invoked by ChangeLine after the line just left is removed from the head of Route.
        /// </summary>
        public EventHandler EvtUpateRoute { get; set; }
        public bool IsRest { get { return _isRest; } }
        /// <summary>The heading the animation draws (degree).</summary>
        public double AniAngle { get { return _angle; } }
        public bool IsRotating { get { return _isRotating; } }
        public bool IsTransfering { get { return _isTransfering; } }
        public bool BChangeRoute { get { return _bChangeRoute; } }
        public bool IsRequestAvoid { get; set; }
        public bool IsReserveStealCmd { get; set; }
        public bool IsStageCmd { get; set; }
        public bool IsCharging { get; private set; }
        /// <summary>True once an obliged charge has lasted its time.</summary>
        public bool IsCompleteObliTime { get; set; }
        public BATTERY_STATE BatState { get; private set; } = BATTERY_STATE.ONLY_WORK;
        /// <summary>Battery use while not charging, and gain while charging (% per second).</summary>
        public double BatteryConsumeRate { get; set; } = 100.0 / 28800;
        /// <summary>
        /// With these defaults a full battery drains in 28800 s and an empty one refills in 3600 s;
        /// e.g. 2880 s of work costs 10%.
        /// </summary>
        public double BatteryChargeRate { get; set; } = 100.0 / 3600;
        #endregion

        /// <summary>
        /// The battery clock is set before AddBatEvt, which reads it. CurStation comes from
        /// Distance on Line, and the route holds only that station until the ACS extends it.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            if (_useMTBF)
                SetMTBF();

            _batTime = SimEngine.Instance.TimeNow;
            CurStation = GetCurStation();
            LstRouteStation = new List<Station> { CurStation };
            AddBatEvt(SimEngine.Instance.TimeNow);
            (CS as ACS).AlarmIdle(this, SimEngine.Instance.TimeNow);
        }

        /// <summary>
        /// Other port types reach only the base handler.
        /// </summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            base.ExternalFunction(simTime, port);
            switch (port.PortType)
            {
                case (int)EX_PORT.TO_OUTPORT:
                case LINE_ENTERED:
                    _isTransfering = false;
                    MoveProcess(simTime);
                    break;
            }
        }

        /// <summary>
        /// For COMPLETE_UNLOAD, port.FromNode is the unload node stored by RequestEntity, so the
        /// part goes back to the node that asked for it.
        /// </summary>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);
            switch (port.PortType)
            {
                case ARRIVE_STATION:
                    ArriveStation(simTime);
                    break;
                case COMPLETE_LOAD:
                    CompleteLoad(simTime);
                    break;
                case BATTERY_LIMIT:
                    BatteryLimit(simTime);
                    break;
                case COMPLETE_UNLOAD:
                    port.FromNode.ExternalFunction(simTime, new SimPort((int)SimPort.PORT_TYPE.ENTER, port.Object, this));
                    break;
            }
        }

        #region Move
        /// <summary>Drives on to the next station of the route when the ACS lets it.</summary>
        private void MoveProcess(Time simTime)
        {
            // A failed AGV or one busy with an action does nothing here; the event that ends the
            // action leads to a later call.
            if (IsFailure || _scheduledTime > simTime)
                return;
            _lastProcessTime = simTime;
            // A single-entry route at the destination means the AGV has arrived, so it loads,
            // unloads or completes instead of driving.
            if (LstRouteStation.Count == 1 && CurStation == Destination && Command != null)
            {
                ArriveDestinationProcess(simTime);
                return;
            }
            // If the ACS refuses, the AGV stays put until a later call retries.
            if (!(CS as ACS).CheckAbleMove(this, simTime))
                return;

            SetRest(false);
            Station next = LstRouteStation[1];
            _moveFrom = CurStation;
            _moveStart = simTime;
            // Each leg lasts straight-line distance divided by Speed; e.g. stations 3000 apart at
            // Speed 1000 take 3 time units, and Speed 0 makes the arrival immediate.
            _moveEnd = simTime + (Speed > 0 ? PVector3.Distance(CurStation.PosVec3, next.PosVec3) / Speed : 0);
            _scheduledTime = _moveEnd;
            if (Command != null && Command.CmdType.Equals(COMMAND_TYPE.JOB))
                State = EnteredEntities.Count > 0 ? STATE.GOING_TO_UNLOAD : STATE.GOING_TO_LOAD;
            EvtCalendar.AddEvent(_moveEnd, this, new SimPort(ARRIVE_STATION, this));
        }

        /// <summary>
        /// The invariant is that LstRouteStation[0] is where the AGV stands, so the head is dropped
        /// on arrival.
        /// </summary>
        private void ArriveStation(Time simTime)
        {
            Station preStation = CurStation;
            LstRouteStation.RemoveAt(0);
            CurStation = LstRouteStation[0];
            PosVec3 = CurStation.PosVec3;
            double length = 0;
            // A TransportPoint resolves to its first out-line at distance 0, or failing that to
            // the end of its first in-line.
            if (CurStation.GetLineNStationLength(ref length) is AgvRailLine line) // 정거장과 레일 끝점 모두 : 그 레일 위의 거리
            {
                ChangeLine(simTime, line);
                Distance = length;
            }
            (CS as ACS).AlarmArriveStation(simTime, this, preStation, CurStation);
            MoveProcess(simTime);
        }

        /// <summary>The AGV leaves its rail for the next one of its route (as AgvRailLine.Leave and AddAgv do).</summary>
        private void ChangeLine(Time simTime, AgvRailLine line)
        {
            // Leaving the old rail means removing the AGV from its entities and logging the exit,
            // then joining the new rail.
            if (line == Line)
                return;
            Line.EnteredEntities.Remove(this);
            Line.RecordOutObj(ID, simTime);
            if (Route.Count > 0 && Route[0] == Line)
            {
                Route.RemoveAt(0);
                EvtUpateRoute?.Invoke(this, null);
            }
            line.AddAgv(this);
            Line = line;
        }

        /// <summary>
        /// A load is run when the AGV is empty at the start node, and an unload when it is carrying
        /// at the end node. Any other case, including non-JOB commands, completes the command at
        /// once.
        /// </summary>
        private void ArriveDestinationProcess(Time simTime)
        {
            ACS acs = CS as ACS;
            AgvCommand cmd = Command as AgvCommand;
            if (cmd.CmdType.Equals(COMMAND_TYPE.JOB))
            {
                if (Destination == Command.StartNode && EnteredEntities.Count == 0)
                {
                    // _scheduledTime blocks MoveProcess until COMPLETE_LOAD fires LoadTime later.
                    acs.AlarmStartLoad(simTime, this, cmd);
                    _scheduledTime = simTime + LoadTime;
                    EvtCalendar.AddEvent(_scheduledTime, this, new SimPort(COMPLETE_LOAD, this));
                    return;
                }
                if (Destination == Command.EndNode && EnteredEntities.Count > 0)
                {
                    acs.AlarmArrive4Unload(simTime, this, cmd);
                    acs.AddUnloadingCommand(simTime, cmd);
                    // Only the first carried part is offered; the hand-over continues in
                    // RequestEntity and Leave.
                    Command.UnloadNode.ExternalFunction(simTime, new SimPort((int)SimPort.PORT_TYPE.ARRIVE, EnteredEntities.First(), this));
                    return;
                }
            }
            acs.AlarmCompleteCommand(simTime, Command);
        }

        /// <summary>The part is taken from the load node onto the AGV.</summary>
        private void CompleteLoad(Time simTime)
        {
            // The part is added to the AGV before the load node is sent LEAVE, and the ACS is told
            // last. No move is started here, so the next leg comes from another call.
            ACS acs = CS as ACS;
            acs.AddTransferringCommand(simTime, Command);
            EnteredEntities.Add(Command.Part);
            Command.Part.SetCurNode(this);
            Command.LoadNode.ExternalFunction(simTime, new SimPort((int)SimPort.PORT_TYPE.LEAVE, Command.Part, this));
            acs.AlarmCompleteLoad(simTime, this);
        }

        /// <summary>The unload node asks for the part: the AGV hands it over (ENTER), as every TXNode does, once its UnloadTime has passed.</summary>
        public override void RequestEntity(Time simTime, SimPort port)
        {
            // The unload is delayed by UnloadTime, and port.FromNode is carried in the event so
            // InternalFunction can hand the part to it.
            _scheduledTime = simTime + UnloadTime;
            EvtCalendar.AddEvent(_scheduledTime, this, new SimPort(COMPLETE_UNLOAD, port.Object, port.FromNode));
        }

        /// <summary>The unload node has taken the part: the command is complete.</summary>
        protected override void Leave(Time simTime, SimPort port)
        {
            base.Leave(simTime, port);
            // Only the command's own part completes the command; other leaving objects just pass
            // through base.Leave.
            if (Command != null && port.Object == Command.Part)
                (CS as ACS).AlarmCompleteCommand(simTime, Command);
        }

        /// <summary>
        /// Also true when the route is empty, since the count test is &lt;= 1.
        /// </summary>
        public bool IsArriveDestination()
        {
            return Destination != null && CurStation == Destination && LstRouteStation.Count <= 1;
        }

        /// <summary>The position on its line at the time (interpolated while it drives).</summary>
        public double ModifyPos4Ani(Time simTime)
        {
            // Outside a leg the stored Distance is returned as it is.
            if (_moveFrom == null || simTime >= _moveEnd || LstRouteStation.Count < 2)
                return Distance;
            // Position is linear in time; e.g. a leg from Length 1000 to 4000 gives 2500 halfway
            // through, and a zero-length leg counts as finished.
            double ratio = (_moveEnd - _moveStart) > 0 ? (simTime - _moveStart) / (_moveEnd - _moveStart) : 1;
            return _moveFrom.Length + (LstRouteStation[1].Length - _moveFrom.Length) * ratio;
        }

        /// <summary>The station at the distance on the current line (null between stations).</summary>
        public Station GetCurStation(double? distance = null)
        {
            // Distance 0 maps to the start point and Line.Length to the end point; any other value
            // maps to the line station at that length, or null if there is none.
            double pos = distance ?? Distance;
            if (IsEqual(pos, 0))
                return Line.StartPoint;
            if (IsEqual(pos, Line.Length))
                return Line.EndPoint;
            return Line.LineStations.Find(x => IsEqual(x.Length, pos));
        }

        /// <summary>The stations the AGV can reach next from the station.</summary>
        public List<Station> GetNextStation(Station station)
        {
            // From a TransportPoint the result is the first station of each out-line, or that
            // line's end point when it has no stations. From a rail station it is the next station
            // on its line, or the end point after the last one. Other station types give an empty
            // list.
            List<Station> result = new List<Station>();
            TransportPoint point = station as TransportPoint;
            if (point != null)
                result.AddRange(point.OutLines.Select(x => x.LineStations.Count > 0 ? x.LineStations.First() : x.EndPoint));
            else if (station is AgvRailLineStation)
            {
                AgvRailLineStation railStation = station as AgvRailLineStation;
                int idx = railStation.Line.LineStations.IndexOf(railStation);
                result.Add(idx >= 0 && idx + 1 < railStation.Line.LineStations.Count ? railStation.Line.LineStations[idx + 1] : railStation.Line.EndPoint);
            }
            return result;
        }

        public override void UpdateAnimationPos()
        {
            // Between legs PosVec3 keeps the station position set by ArriveStation.
            if (_moveFrom != null && LstRouteStation.Count > 1 && SimEngine.Instance.TimeNow < _moveEnd)
            {
                double ratio = (SimEngine.Instance.TimeNow - _moveStart) / (_moveEnd - _moveStart);
                PosVec3 = _moveFrom.PosVec3 + (LstRouteStation[1].PosVec3 - _moveFrom.PosVec3) * ratio;
            }
        }
        #endregion

        #region States
        public void SetIdle()
        {
            State = STATE.GOING_TO_READY;
            IsBusy = false;
        }

        public void SetRest(bool isRest)
        {
            _isRest = isRest;
        }

        public void SetChangeRoute(bool isChange)
        {
            _bChangeRoute = isChange;
        }

        /// <summary>The speed the AGV drives at right now (the ACS stops it when its route changes); it drives on at Speed.</summary>
        public double CurSpeed { get; private set; }

        public void SetCurSpeed(double speed)
        {
            CurSpeed = speed;
        }

        /// <summary>
        /// Angle is measured counter-clockwise from +X in degrees; e.g. direction (0, 1) gives 90.
        /// </summary>
        public void SetAngle(PVector3 direction)
        {
            _angle = Math.Atan2(direction.Y, direction.X) * 180 / Math.PI;
        }

        /// <summary>
        /// Only JOB commands are reported through VehicleCommand.
        /// </summary>
        public void AlarmStartCmd(AgvCommand cmd)
        {
            IsBusy = true;
            if (cmd.CmdType.Equals(COMMAND_TYPE.JOB))
                ModelManager.Instance.VehicleCommand.Invoke(cmd);
        }

        /// <summary>Leaves the OCUs it holds but no longer stands in.</summary>
        public void ResetOcuOccupied(Time simTime)
        {
            // At a station that is not an IAgvStation the list is empty, so every held OCU is
            // released.
            List<OCU> current = CurStation is IAgvStation ? ((IAgvStation)CurStation).LstOCU() : new List<OCU>();
            foreach (OCU ocu in LstOccupiedOCU.ToArray())
            {
                if (!current.Contains(ocu))
                {
                    ocu.OutProcess(simTime, this);
                    LstOccupiedOCU.Remove(ocu);
                }
            }
        }

        /// <summary>A resting AGV can make way unless it carries or charges.</summary>
        public bool CanAvoid()
        {
            // All four conditions must hold.
            return _isRest && EnteredEntities.Count == 0 && !IsCharging && !_isTransfering;
        }

        /// <summary>An AGV waiting longer than the ACS's deadlock time gets its route changed.</summary>
        public void IsSolveDeadlock(Time simTime)
        {
            ACS acs = CS as ACS;
            // Example: with DeadLockStdTime 60 and the last attempt at 100, a check at 170
            // triggers a route change and a retry, provided no action is pending.
            if (Command != null && !_isRest && simTime - _lastProcessTime > acs.DeadLockStdTime && _scheduledTime <= simTime)
            {
                SetChangeRoute(true);
                MoveProcess(simTime);
            }
        }
        #endregion

        #region Battery
        /// <summary>
        /// Example: 80% at time 0, not charging, gives 80 - 2880 × 100/28800 = 70% at 2880 s; the
        /// result is clamped to 0..100.
        /// </summary>
        public double GetCurBatQuan(Time simTime)
        {
            double rate = IsCharging ? BatteryChargeRate : -BatteryConsumeRate;
            return Math.Max(0, Math.Min(100, _batQuan + rate * (simTime - _batTime)));
        }

        /// <summary>
        /// Below LimitCharge maps to ONLY_CHARGE, below LimitWork to WORK_OR_CHARGE, and anything
        /// else to ONLY_WORK.
        /// </summary>
        public void RefreshBatState(Time simTime)
        {
            ACS acs = CS as ACS;
            double quan = GetCurBatQuan(simTime);
            BatState = quan < acs.LimitCharge ? BATTERY_STATE.ONLY_CHARGE : quan < acs.LimitWork ? BATTERY_STATE.WORK_OR_CHARGE : BATTERY_STATE.ONLY_WORK;
        }

        public void StartCharge(Time simTime)
        {
            SetBattery(simTime, true);
        }

        /// <summary>
        /// The level is re-anchored only when the rate actually changes.
        /// </summary>
        public void StopCharge(Time simTime)
        {
            if (IsCharging)
                SetBattery(simTime, false);
        }

        /// <summary>
        /// The level is fixed at simTime before switching rate; otherwise the new rate would be
        /// applied to the whole time since _batTime.
        /// </summary>
        private void SetBattery(Time simTime, bool charging)
        {
            _batQuan = GetCurBatQuan(simTime);
            _batTime = simTime;
            IsCharging = charging;
            AddBatEvt(simTime);
        }

        /// <summary>Schedules the moment the battery crosses the next limit of the ACS (LimitWork, LimitCharge, empty or full).</summary>
        public void AddBatEvt(Time simTime)
        {
            // Dropping the old event keeps at most one pending.
            RemoveBatEvt();
            ACS acs = CS as ACS;
            double quan = GetCurBatQuan(simTime);
            // Charging aims at the next threshold above the level and discharging at the next one
            // below. Example: LimitWork 50, LimitCharge 20, discharging at 70 targets 50 after
            // 20/(100/28800) = 5760 s.
            if (IsCharging)
                _batLimit = quan < acs.LimitCharge ? acs.LimitCharge : quan < acs.LimitWork ? acs.LimitWork : 100;
            else
                _batLimit = quan > acs.LimitWork ? acs.LimitWork : quan > acs.LimitCharge ? acs.LimitCharge : 0;
            double rate = IsCharging ? BatteryChargeRate : BatteryConsumeRate;
            // No event is scheduled when the level already equals the target or the rate is not
            // positive.
            if (rate > 0 && quan != _batLimit)
                _batEvt = EvtCalendar.AddEvent2(simTime + Math.Abs(_batLimit - quan) / rate, this, new SimPort(BATTERY_LIMIT, this));
        }

        public void RemoveBatEvt()
        {
            if (_batEvt != null)
                EvtCalendar.RemoveEvent(_batEvt);
            _batEvt = null;
        }

        /// <summary>
        /// The handle is cleared because the event has fired. The level is set exactly to the
        /// target, so the equality tests below match.
        /// </summary>
        private void BatteryLimit(Time simTime)
        {
            _batEvt = null;
            _batQuan = _batLimit;
            _batTime = simTime;
            ACS acs = CS as ACS;
            // Reaching 100% raises no alarm, and this handler schedules no further event itself.
            if (_batLimit == acs.LimitWork)
                acs.AlarmBatteryLimitWork(this, simTime);
            else if (_batLimit == acs.LimitCharge)
                acs.AlarmBatteryLimitCharge(this, simTime);
            else if (_batLimit == 0)
                acs.AlarmBatteryLimitZero(this, simTime);
        }
        #endregion
    }
}
