/*
 * Runs the vehicle-control side of a transport simulation. It keeps the rail lines, points, ZCUs,
 * bays and vehicles of one sub-controller and matches queued transport commands to idle vehicles.
 * InitializeNode resets the ready-vehicle pool and seeds self-scheduling events, which
 * InternalFunction then handles: periodic line-cost refresh, periodic dispatching and, in MHS
 * mode, timed release of pre-reserved commands. Dispatching copies the queue, scores and sorts it,
 * computes one candidate route per ready vehicle in parallel, keeps the cheapest, and hands it
 * over through AssignCommand, which stores the route and sends the vehicle a GET_ON event. Bay
 * helpers choose where idle vehicles wait, and the serialization hooks swap object references for
 * IDs and back.
 */
using Newtonsoft.Json;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Xml.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Sub-controller that owns a vehicle fleet and a guided-rail layout. Shared command lists and
    /// the MCS link come from SubCS, and this class adds vehicle selection, routing and bay
    /// bookkeeping on top.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class VCS : SubCS
    {
        /// <summary>
        /// Every vehicle under this controller, filled by AddChildNode; InitializeNode walks it to
        /// rebuild the ready pool.
        /// </summary>
        [JsonIgnore]
        private List<Vehicle> _lstVehicle;

        /// <summary>
        /// Vehicles free for a new command. InitializeNode adds READY ones, assignment removes the
        /// chosen vehicle and SetCompletedCommand adds it back, so dispatching stops early once
        /// this is empty.
        /// </summary>
        [JsonIgnore]
        private List<Vehicle> _lstReadyVehicle;

        /// <summary>
        /// Rail lines keyed by node name; AddChildNode skips a name already present, so the first
        /// line registered under a name stays.
        /// </summary>
        [JsonIgnore]
        private Dictionary<string, GuidedLine> _dicRailLine;

        /// <summary>
        /// Rail points keyed by name; their ZCUs are mirrored into _zcus as points are added and
        /// removed.
        /// </summary>
        [JsonIgnore]
        private Dictionary<string, GuidedPoint> _dicRailPoint;

        /// <summary>
        /// ZCUs keyed by name, fed by AddZcu and by points added through AddChildNode.
        /// </summary>
        private Dictionary<string, ZCU> _zcus;

        /// <summary>
        /// Bays of this controller keyed by name; AddBay and RemoveBay keep it in step with the
        /// factory-wide and model-wide bay registries.
        /// </summary>
        [JsonIgnore]
        private Dictionary<string, Bay> _bays;

        /// <summary>
        /// When non-zero, InitializeNode copies this into every bay's IdleVehicleMaxCount; zero
        /// leaves each bay's own limit in place.
        /// </summary>
        private int _bayOHTBumpingCount;

        #region Serialization Info

        /// <summary>
        /// The lists below hold the collections' contents only between PreprocessForSerialization
        /// and PreprocessForDeserialization; bays are stored by name, the rest by node ID.
        /// </summary>
        [Storable(false)]
        private List<uint> _dicRailLine4Serial;

        [Storable(false)]
        private List<uint> _dicRailPoint4Serial;

        private List<string> _bays4Serial;

        private List<uint> _lstVehicle4Serial;

        private List<uint> _lstReadyVehicle4Serial;

        #endregion

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("4. VCS Info")]
        [System.ComponentModel.DisplayName("1. Vehicles")]
        public List<Vehicle> Vehicles { get => _lstVehicle;}

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("4. VCS Info")]
        [System.ComponentModel.DisplayName("2. Ready Vehicles")]
        public List<Vehicle> LstReadyVehicle { get => _lstReadyVehicle; }

        /// <summary>
        /// When set, both dispatch loops call this instead of CalculateCommandScheduleCost, passing
        /// the current time and the command list to score in place.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [Storable(false)]
        public dynamic ScriptFunctionScheduleCost { get; set; }

        /// <summary>
        /// Overwritten with the default script text every time Initialize runs.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [Storable(true)]
        public string ScriptCodeScheduleCost { get; set; }

        /// <summary>
        /// Seconds between COST_UPDATE events; Initialize replaces a non-positive value, and while
        /// the value is above zero the update keeps rescheduling itself.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [Storable(true)]
        [System.ComponentModel.Category("4. VSubCS Info")]
        [System.ComponentModel.DisplayName("3. Cost Update Interval Time")]
        public double CostUpdateIntervalTime { get; set; }

        [System.ComponentModel.Browsable(false)]
        public Dictionary<string, GuidedLine> DicRailLine { get => _dicRailLine; set => _dicRailLine = value; }

        [System.ComponentModel.Browsable(false)]
        public Dictionary<string, GuidedPoint> DicRailPoint { get => _dicRailPoint; set => _dicRailPoint = value; }
        
        /// <summary>
        /// Name에 Zcu 정보(Value) 포함.
        /// AddChildNode나 RemoveChildNode에서도 추가 처리.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Dictionary<string, ZCU> Zcus { get => _zcus; set => _zcus = value; }

        public Dictionary<string, Bay> Bays { get => _bays; set => _bays = value; }

        [System.ComponentModel.Browsable(false)]
        public static bool IsInserted = false;

        public int BayOHTBumpingCount { get => _bayOHTBumpingCount; set => _bayOHTBumpingCount = value; }

        [System.ComponentModel.Browsable(true)]
        [Storable(true)]
        [System.ComponentModel.Category("5. VCS Info")]
        [System.ComponentModel.DisplayName("4. Bump Distance")]
        public double BumpDistance { get; set; }

        /// <summary>
        /// Seconds between DISPATCHING events; zero, the Initialize default, means InitializeNode
        /// schedules no dispatching event at all.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [Storable(true)]
        [System.ComponentModel.Category("5. VCS Info")]
        [System.ComponentModel.DisplayName("5. Dispatching Interval Time")]
        public double DispatchingIntervalTime { get; set; }

        /// <summary>
        /// Array snapshot of the ZCU values for the property grid; null when Zcus is null.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("5. VCS Info")]
        [System.ComponentModel.DisplayName("6. Zcus")]
        public ZCU[] arrayZcus { get => Zcus != null ? Zcus.Values.ToArray() : null; }
        
        /// <summary>
        /// Fixed seed, so the sequence it produces is the same on every run.
        /// </summary>
        protected static readonly Random random = new Random(0);

        /// <summary>
        /// VCS 생성자
        /// </summary>
        public VCS()
        {
            // MCS is assigned before Initialize, which registers this controller in MCS.DicVSubCs.
            MCS = FactoryManager.Instance.MCS;
            Initialize();
        }

        /// <summary>
        /// VCS 생성자(SubCS 생성자)
        /// </summary>
        public VCS(MCS mcs, List<SimNode> nodes) : base(mcs, nodes)
        {
            Initialize();
        }

        /// <summary>
        /// VCS 초기 변수 설정
        /// </summary>
        private void Initialize()
        {
            this.GetSubCSName();
            _lstVehicle = new List<Vehicle>();
            _lstReadyVehicle = new List<Vehicle>();
            _bays = new Dictionary<string, Bay>();
            BumpDistance = 4900;  // 5m
            DispatchingIntervalTime = 0;
            
            _dicRailPoint = new Dictionary<string, GuidedPoint>();
            _dicRailLine = new Dictionary<string, GuidedLine>();
            _zcus = new Dictionary<string, ZCU>();
            // Any non-positive interval is replaced with the default here, so the cost-update
            // cycle started in InitializeNode keeps recurring.
            if (CostUpdateIntervalTime <= 0)
            {
                CostUpdateIntervalTime = 30; // 30초
            }
            // Registered under ID, which makes this controller reachable through the MCS
            // sub-controller dictionary.
            MCS.DicVSubCs.Add(ID, this);
            // Default script source; its CalculateCommandScheduleCost body matches the built-in
            // method below, priority plus whole seconds since activation with both weights at 1.
            ScriptCodeScheduleCost = @"
            using Simulation.Engine;
            using System;
            using System.Collections.Generic;
            using System.ComponentModel;
            using System.Linq;
            using System.Text;
            using System.Threading.Tasks;
            using Jalvatia.Model.Base;

            /// <summary>
            /// (ENG) Function to calculate the schedule cost for each command. Commands with higher priority or longer creation times are given higher precedence.
            /// (KR) Command 별로 Schedule Cost를 계산하는 함수. 기본적으로 Command의 Priority가 높거나 생성된지 시간이 오래될수록 우선순위가 높음.
            /// </summary>
            public void CalculateCommandScheduleCost(Time simTime, List<Command> assignCommandList)
            {
                double priorityWeight = 1;  //Command priority weight
                double queuedTimeWeight = 1;//Command queued time weight
                for (int i = 0; i < assignCommandList.Count; i++)
                {
                    assignCommandList[i].ScheduleCost = assignCommandList[i].Priority * priorityWeight 
                                                        + Math.Round((simTime - assignCommandList[i].ActivatedTime).TotalSeconds) * queuedTimeWeight;
                }
            }
            ";
        }

        /// <summary>
        /// (override) SubCS 노드 초기화
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);

            // The ready pool is rebuilt from scratch on every initialization, so entries left over
            // from a previous run are dropped.
            _lstReadyVehicle.Clear();

            if (BayOHTBumpingCount != 0)
            {
                foreach (var bay in Bays.Values)
                {
                    bay.IdleVehicleMaxCount = BayOHTBumpingCount;
                }
            }

            // Each vehicle loses any leftover command, takes the bay name of its current line when
            // that line has a bay, joins the ready pool if READY, and is given an idle destination
            // and route at time zero.
            foreach (Vehicle vehicle in Vehicles)
            {
                if (vehicle.Command != null)
                {
                    vehicle.Command = null;
                }
                if (vehicle.Line.Bay != null)
                {
                    vehicle.Bay = vehicle.Line.BayName;
                }
                if (vehicle.State == VEHICLE_STATE.READY)
                {
                    _lstReadyVehicle.Add(vehicle);
                }
                SetIdleDestinationAndRoute(0f, vehicle);
            }

            //Cost Update
            SimPort updatePort = new SimPort((int)VCS_INTERNAL_PORT.COST_UPDATE, this);
            // First cost refresh at time zero; InternalFunction re-adds the same port after each
            // refresh.
            evtCal.AddEvent(0.0f, this, updatePort);

            // Dispatching runs from this event only when the interval is positive; with zero no
            // DISPATCHING event is scheduled here.
            if (DispatchingIntervalTime > 0)
            {
                updatePort = new SimPort((int)VCS_INTERNAL_PORT.DISPATCHING);
                evtCal.AddEvent(0.0f, this, updatePort);
            }

            // Only MHS mode reads pre-reserved commands, starting with the window that opens at
            // time zero.
            if (FactoryManager.Instance.SIMULATION_TYPE == SIMULATION_TYPE.MHS_MODE)
            {
                ScheduleNextPreCommand(0.0f);
            }
        }

        /// <summary>
        /// Start of the current pre-command search window; each RESERVE_CMD event moves it to that
        /// event's time.
        /// </summary>
        Time searchTime4PreCommand;
        /// <summary>
        /// 이외의 PreCommand 예약
        /// </summary>
        private void ScheduleNextPreCommand(Time simTime)
        {
            searchTime4PreCommand = simTime;
            // The window spans ten minutes of simulated seconds: a call at 1200 s searches 1200 to
            // 1800 s.
            var nextSearchTime = this.searchTime4PreCommand + TimeSpan.FromMinutes(10).TotalSeconds;
            // A window ending past the simulation end reserves nothing, but the next RESERVE_CMD
            // event is still added below.
            if (nextSearchTime <= SimEngine.Instance.SimEndTime)
            {
                ReserveCommandSchedule(searchTime4PreCommand, nextSearchTime);
            }
            SimPort updatePort = new SimPort((int)VCS_INTERNAL_PORT.RESERVE_CMD, this);
            EvtCalendar.AddEvent(nextSearchTime, this, updatePort);
        }

        /// <summary>
        /// 해당 VCS에서 Command 예약
        /// </summary>
        private void ReserveCommandSchedule(Time searchStartTime, Time searchEndTime)
        {
            //ActivatedPreCmd에 저장
            try
            {
                List<uint> keys = new List<uint>();
                // Entries before the window are skipped and the first entry past it ends the scan,
                // so PreCommands is read as ordered by ReservedTime; each entry inside the window
                // gets an ADD_MHS_COMMAND event at its reserved time.
                foreach (var cmd in FactoryManager.Instance.PreCommands)
                {
                    var scmd = cmd.Value;
                    var reservedTime = scmd.ReservedTime;
                    if (reservedTime < searchStartTime)
                        continue;
                    if (reservedTime > searchEndTime)
                        break;
                    MHSPort mhsPort = new MHSPort((int)VCS_INTERNAL_PORT.ADD_MHS_COMMAND, scmd, this);

                    EvtCalendar.AddEvent(reservedTime, this, mhsPort);
                    keys.Add(cmd.Key);
                }
                // Keys are removed after the loop because removing during the foreach would
                // invalidate the enumeration; removal also keeps a later window from scheduling
                // the same command again.
                foreach(var key in keys)
                {
                    FactoryManager.Instance.PreCommands.Remove(key);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        
        /// <summary>
        /// MHS_MODE에서 command가 예약된 시간이 오면 실행되는 콜백함수
        /// </summary>
        private void AddMHSCommand(Time simTime, SimPort port)
        {
            // Called at the reserved time: the command enters the MCS lists as inactive and goes
            // straight to the queue through SetQueuedCommand. Unlike AddCommand, it is not added
            // to this controller's own Commands or InactiveCommands.
            var scmd = ((MHSPort)port).Scmd;
            scmd.State = COMMAND_STATE.INACTIVE;
            MCS.Commands.Add(scmd);
            MCS.InactiveCommands.Add(scmd);
            MCS.InactiveCommandCount++;
            SetQueuedCommand(simTime, scmd);
        }

        /// <summary>
        /// MHS-mode counterpart of DispatchCommands; it uses SelectOptimalMHSVehicle and
        /// AssignMHSCommand, so the pickup is always the command's StartStation.
        /// </summary>
        private void MHSDispatchCommands(Time simTime)
        {
            //1. 유효성 검증 + 2. Schedule Cost 계산 + 3. command 정렬
            List<Command> assignCommandList = GetAssignableCommand();
            if (assignCommandList.Count == 0)
                return;
            if (ScriptFunctionScheduleCost != null)
                ScriptFunctionScheduleCost(simTime, assignCommandList);
            else
                this.CalculateCommandScheduleCost(simTime, assignCommandList);

            SortCommands(ref assignCommandList);

            //4. Vehicle 배정
            var maxAssignCommand = (assignCommandList.Count > 500) ? 500 : assignCommandList.Count;
            // At most 500 commands are tried per event, in sorted order; a command for which no
            // ready vehicle has a route is skipped and not retried in this event.
            for (int i = 0; i < maxAssignCommand; i++)
            {
                if (_lstReadyVehicle.Count == 0)
                    break;

                Command curCmd = assignCommandList[i];
                // The chosen vehicle's route has already been stored in its CandidateRoute by the
                // selection step.
                Vehicle candidateVehicle = SelectOptimalMHSVehicle(simTime, curCmd);
                if (candidateVehicle != null)
                {
                    AssignMHSCommand(simTime, curCmd, candidateVehicle);
                }
            }
        }

        /// <summary>
        /// 해당 Command에 대해서 경로를 가장 잘 찾는 Vehicle을 고르는 함수
        /// </summary>
        private Vehicle SelectOptimalMHSVehicle(Time simTime, Command command)
        {
            // Returns null when no vehicle is ready or no candidate produced a route.
            Vehicle candidateVehicle = null;
            List<Vehicle> candidateVehicles = GetThisCommandReadyVehicles(command);
            if (candidateVehicles.Count > 0)
            {
                var listCandidateVehicle = GetCandidateMHSVehicles(simTime, command, candidateVehicles);

                candidateVehicle = CompareCandidateVehicleInfo(listCandidateVehicle);
            }
            return candidateVehicle;
        }


        /// <summary>
        /// 해당 command에 대해서 candidateVehicles으로 받은 Vehicle내에서 처리 가능한 Vehicle을 정렬
        /// </summary>
        private CandidateVehicleInfo[] GetCandidateMHSVehicles(Time simTime, Command command, List<Vehicle> candidateVehicles)
        {
            var listCandidateVehicle = new CandidateVehicleInfo[candidateVehicles.Count];
            // One path search per vehicle runs concurrently; each iteration writes only its own
            // array slot, and the array keeps the order of the ready list.
            Parallel.For(0, candidateVehicles.Count, i =>
            {
                listCandidateVehicle[i] = GetCandidateMHSVehicleInfo(simTime, command, candidateVehicles[i]);
            });
            return listCandidateVehicle;
        }

        /// <summary>
        /// 해당 vehicle에 한하여 경로를 찾아 준다
        /// </summary>
        private CandidateVehicleInfo GetCandidateMHSVehicleInfo(Time simTime, Command command, Vehicle vehicle)
        {
            // MHS variant: the pickup target is always command.StartStation, and the MOVE_TO_LOAD
            // shortcut compares the destination with that station's name.
            List<TransportLine> candidateRoute;
            double candidateDistance = double.MaxValue;
            double candidateTotalCost = double.MaxValue;
            //시작점, 시작점 거리
            double startDistance = 0;
            TransportLine startLine = null;
            // The search starts from where the vehicle is already heading; with no destination,
            // its current line is used with distance zero.
            if (vehicle.Destination != null)
            {
                startLine = vehicle.Destination.GetLineNStationLength(ref startDistance);
            }
            else
            {
                startLine = vehicle.Line;
            }

            //도착점, 도착점 거리
            double endDistance = 0;
            TransportLine endLine = null;
            endLine = command.StartStation.GetLineNStationLength(ref endDistance);
            // A vehicle already heading to this pickup keeps its route unchanged.
            if (vehicle.Destination.Name == command.StartStation.Name && vehicle.State == VEHICLE_STATE.MOVE_TO_LOAD)
            {
                candidateRoute = vehicle.Route;
            }
            else if (vehicle.State == VEHICLE_STATE.MOVE_TO_UNLOAD)//unload하거 나오는 구간에 도착
            {
                // A vehicle still delivering keeps its current route, with the leg from its
                // drop-off to the pickup appended; working on a copy leaves vehicle.Route
                // untouched.
                candidateRoute = vehicle.Route.ToList();
                List<TransportLine> afterPath = FindPath(startLine, startDistance, endLine, endDistance);
                if (afterPath == null)
                {
                    // A failed search returns a null route with MaxValue distance and cost, which
                    // CompareCandidateVehicleInfo ignores.
                    return new CandidateVehicleInfo(vehicle, null, candidateDistance, candidateTotalCost);
                }
                candidateRoute.AddRange(afterPath);
            }
            else if (vehicle.State == VEHICLE_STATE.UNLOADING)
            {
                candidateRoute = FindPath(startLine, startDistance, endLine, endDistance);
                if (candidateRoute == null)
                {
                    return new CandidateVehicleInfo(vehicle, candidateRoute, candidateDistance, candidateTotalCost);
                }
            }
            else//에러나는 부분(초반 Idle vehicle상태, 최대한 앞 라인을 출발지로 찾았을 때 endpoint의 outLines이 없을 경우)
            {
                // Other states: GetDispatchDistance fills a list of dispatching lines plus a back
                // line and offset; the search starts from the back line and the dispatching lines
                // are then inserted in front, keeping their order.
                double backDistance = 0;
                GuidedLine backLine = null;
                List<GuidedLine> dispatchingGLines = new List<GuidedLine>();
                vehicle.GetDispatchDistance(simTime, vehicle.DispatchingDistance, ref dispatchingGLines, ref backLine, ref backDistance);
                candidateRoute = FindPath(backLine, backDistance, endLine, endDistance);

                if (candidateRoute == null)
                {
                    return new CandidateVehicleInfo(vehicle, candidateRoute, candidateDistance, candidateTotalCost);
                }
                else
                {
                    for (int i = 0; i < dispatchingGLines.Count; i++)
                    {
                        GuidedLine curDispatchingLine = dispatchingGLines[i];
                        candidateRoute.Insert(i, curDispatchingLine);
                    }
                }
            }

            // Whole-line length and cost are summed, then the partial lines are trimmed: only
            // endDistance of the last line counts, and the part of the vehicle's current line
            // already covered is subtracted. Example: lines of length 100, 200, 300 with costs 10,
            // 20, 30, endDistance 150, vehicle 40 into a 100-long current line of cost 10:
            // distance 600−300+150−40 = 410, cost 60−30+15−4 = 41.
            candidateDistance = 0;
            candidateTotalCost = 0;
            //후보군 거리, 후보군 코스트 계산
            foreach (var line in candidateRoute)
            {
                candidateTotalCost += line.GetCost();
                candidateDistance += line.Length;
            }
            //Vehicle 의존성 부분 제외
            var currentDistance = vehicle.Line.GetDistanceAtTime(vehicle, simTime);
            var endLineDistance = endDistance;
            candidateDistance = candidateDistance - candidateRoute.Last().Length + endLineDistance - currentDistance;
            candidateTotalCost = candidateTotalCost
                               - candidateRoute.Last().GetCost()
                               + endLineDistance / candidateRoute.Last().Length * candidateRoute.Last().GetCost()
                               - currentDistance / vehicle.Line.Length * vehicle.Line.GetCost();
            return new CandidateVehicleInfo(vehicle, candidateRoute, candidateDistance, candidateTotalCost);
        }

        /// <summary>
        /// vehicle에 command땅 넣어줌
        /// </summary>
        private void AssignMHSCommand(Time simTime, Command command, Vehicle vehicle)
        {
            // Mirrors AssignCommand, but does not set command.Part.Command and marks the vehicle
            // IsMHSMode after the GET_ON event.
            Vehicle assignVehicle = vehicle;
            _lstReadyVehicle.Remove(assignVehicle); //command 할당된 vehicle ready_vehicle list에서 제거
            SetWaitingCommand(simTime, command);

            // CandidateRoute was written by CompareCandidateVehicleInfo for this vehicle, so
            // assignment has to follow selection for the same vehicle with no other selection in
            // between.
            assignVehicle.Route = assignVehicle.CandidateRoute;
            assignVehicle.Command = (VCommand)command;
            assignVehicle.State = VEHICLE_STATE.MOVE_TO_LOAD;
            assignVehicle.Destination = command.StartStation;
            command.Vehicle = assignVehicle;

            command.AcquireRoute = assignVehicle.Route.ToList();

            // The bay whose inner lines contain the vehicle's current line, looked up before the
            // vehicle moves; null when none matches.
            var curBay = FactoryManager.Instance.Bays.FirstOrDefault(kv => kv.Value.InnerLines.Contains(vehicle.Line)).Value;

            // Release된 베이에서 Vehicle 삭제
            List<Bay> bumpingReleaseBays = FactoryManager.Instance.Bays.Values.Where(x => x.BumpingVehicles.ContainsKey(assignVehicle.Name)).ToList();
            // The vehicle is dropped from every bay that lists it as bumping, and again from its
            // current bay, so it no longer counts against any bay's idle limit.
            foreach (Bay bump in bumpingReleaseBays)
            {
                bump.RemoveBumpingVehicle(assignVehicle.Name);
            }
            if (curBay != null)
            {
                curBay.RemoveBumpingVehicle(assignVehicle.Name);
            }
            // The GET_ON port is delivered to the vehicle directly, at the same simulation time.
            SimPort externalPort = new SimPort((int)XMLUtil.VHL_EXT_PORT.GET_ON, assignVehicle, this);

            assignVehicle.ExternalFunction(simTime, externalPort);
            assignVehicle.IsMHSMode = true;
        }

        /// <summary>
        /// VCS 내부 이벤트 처리
        /// </summary>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);

            switch(port.PortType)
            {
                // Cost refresh: line costs are recomputed, exchanged with the Python client when
                // one is connected, pushed to the Dijkstra network, and the same port is re-added
                // one interval later.
                case (int)VCS_INTERNAL_PORT.COST_UPDATE:
                    UpdateNodeCost();

                    if (PythonServer.Instance._Client != null)
                    {
                        PythonServer.Instance.SendInfo();
                        PythonServer.Instance.ReceiveLineCost();
                    }

                    Dijkstra.UpdateNetworkLineCost();

                    if (CostUpdateIntervalTime > 0)
                    {
                        EvtCalendar.AddEvent(simTime + CostUpdateIntervalTime, this, port);
                    }
                    break;
                // RESERVE_CMD moves the pre-command window forward and schedules the next one.
                case (int)VCS_INTERNAL_PORT.RESERVE_CMD:
                    //Command 삽입
                    ScheduleNextPreCommand(simTime);
                    break;
                case (int)VCS_INTERNAL_PORT.ADD_MHS_COMMAND:
                    AddMHSCommand(simTime, port);
                    break;
                // The dispatch routine depends on the simulation type; the same port is re-added
                // while the interval stays positive, so setting it to zero at run time ends the
                // cycle after the current event.
                case (int)VCS_INTERNAL_PORT.DISPATCHING:
                    if (FactoryManager.Instance.SIMULATION_TYPE == SIMULATION_TYPE.MHS_MODE)
                    {
                        MHSDispatchCommands(simTime);
                    }
                    else
                        DispatchCommands(simTime);

                    if (DispatchingIntervalTime > 0)
                        EvtCalendar.AddEvent(simTime + DispatchingIntervalTime, this, port);
                    break;
            }
        }

        /// <summary>
        /// ZCU 추가
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ZCU AddZcu(string name)
        {
            // A name already in the model-wide registry returns that existing ZCU without adding
            // it to this controller's Zcus; only a new name creates a ZCU bound to this VCS and
            // registers it in both places.
            if (!ModelManager.Instance.ZCUs.ContainsKey(name))
            {
                var zcu = new ZCU(name, this);
                Zcus.Add(zcu.Name, zcu);
                ModelManager.Instance.ZCUs.Add(zcu.Name, zcu);
                return zcu;
            }
            else
            {
                return ModelManager.Instance.ZCUs[name];
            }
        }

        /// <summary>
        /// ZCU 삭제
        /// </summary>
        /// <param name="zcu"></param>
        public void RemoveZcu(ZCU zcu)
        {
            // References from points and lines are cleared before unregistering; the loops run
            // over copies, so they do not depend on whether clearing Zcu alters these collections.
            foreach(var fp in zcu.FromPoints.Values.ToList())
            {
                fp.Zcu = null;
            }
            foreach (var tp in zcu.ToPoints.Values.ToList())
            {
                tp.Zcu = null;
            }
            foreach (var line in zcu.Lines.ToList())
            {
                line.Zcu = null;
            }
            ModelManager.Instance.ZCUs.Remove(zcu.Name);
            Zcus.Remove(zcu.Name);
        }

        /// <summary>
        /// Bay 추가
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Bay AddBay(string name)
        {
            // The name goes into three dictionaries; a duplicate name throws at the first Add,
            // before the factory-wide and model-wide registries change.
            var bay = new Bay(name, Name, ID);
            Bays.Add(bay.Name, bay);
            FactoryManager.Instance.Bays.Add(bay.Name, bay);
            ModelManager.Instance.Bays.Add(bay.Name, bay);

            return bay;
        }

        /// <summary>
        /// Bay 제거
        /// </summary>
        /// <param name="bay"></param>
        public void RemoveBay(Bay bay)
        {
            // Unregistering comes first, then the bay's lines are detached: boundary lines lose
            // both Bay and their DicBay entry, inner lines only Bay.
            Bays.Remove(bay.Name);
            FactoryManager.Instance.Bays.Remove(bay.Name);
            ModelManager.Instance.Bays.Remove(bay.Name);
            foreach (var line in bay.FromLines)
            {
                line.Bay = null;
                line.DicBay.Remove(bay.Name);
            }
            foreach (var line in bay.ToLines)
            {
                line.Bay = null;
                line.DicBay.Remove(bay.Name);
            }
            foreach (var line in bay.InnerLines)
            {
                line.Bay = null;
            }
        }

        /// <summary>
        /// 해당 VCS로 커맨드를 입력해줌
        /// </summary>
        public override void AddCommand(Time simTime, Command command)
        {
            //command 속한 vehicle 없으면 createTime에 바로 queued로 넣어주기
            if (command.Part.Command == null)
            {
                // No command owns the part yet: the command is registered as inactive here and in
                // MCS, bound to the part and its MR, and queued at once.
                command.State = COMMAND_STATE.INACTIVE;

                Commands.Add(command);
                MCS.Commands.Add(command);
                InactiveCommands.Add(command);
                MCS.InactiveCommands.Add(command);
                MCS.InactiveCommandCount++;
                command.Part.Command = command;
                command.Part.MR.CurrentCommand = command;

                SetQueuedCommand(simTime, command);
            }
            else if (command.Part.Command != null && command.Part.Command.State == COMMAND_STATE.UNLOADING)
            {
                // The part's current command is unloading: the new command is registered and
                // queued, but the part stays bound to the unloading command.
                command.State = COMMAND_STATE.INACTIVE;

                Commands.Add(command);
                MCS.Commands.Add(command);
                InactiveCommands.Add(command);
                MCS.InactiveCommands.Add(command);
                MCS.InactiveCommandCount++;

                SetQueuedCommand(simTime, command);
            }
            else//MultiCommand & Destination Change 구현 O
            {
                //Legend
                //command => MultiCommand / oldCommand => Part가 가지고 있는 커맨드
                if (command.Part.Command != null)
                {
                    // Any other state registers no new command; the existing one is redirected
                    // instead. A transferring vehicle gets the new end station and a fresh route,
                    // pending arrival ports for this part are withdrawn from the old end node, and
                    // the old command takes over the new end node and station. The new command
                    // only records RerouteCount and UpdateCount.
                    if (command.Part.Command.State == COMMAND_STATE.TRANSFERRING)
                    {
                        command.Part.Command.Vehicle.Destination = command.EndStation;
                        command.Part.Command.Vehicle.Route = GetPath(simTime, command.Part.Command.Vehicle);
                        command.Part.Command.Route = command.Part.Command.Vehicle.Route?.ConvertAll(x => (TXNode)x);
                        command.RerouteCount++;
                    }
                    if (command.Part.Command.EndNode != null && command.Part.Command.EndNode.ArrivedPorts.Count > 0)
                    {
                        var ports = command.Part.Command.EndNode.ArrivedPorts;
                        // Backward loop, so RemoveAt does not shift entries still to be checked.
                        for (int i = ports.Count - 1; i >= 0; i--)
                        {
                            SimPort port = ports[i];
                            if (port.Object != null && port.Object == command.Part)
                            {
                                ports.RemoveAt(i);
                            }
                        }
                    }
                    command.Part.Command.EndNode = command.EndNode;
                    command.Part.Command.EndStation = command.EndStation;
                    command.UpdateCount++;
                }
            }
        }

        /// <summary>
        /// 라인의 비용을 계산함
        /// </summary>
        protected override void CalculateLineCost(List<TransportLine> lines)
        {
            // A line's cost equals its minimum passing time, cast to float.
            foreach (var line in lines)
            {
                line.Cost = (float)line.MinPassingTime;
            }
        }

        /// <summary>
        /// 해당 Vehicle에 대한 dispatching length를 기준으로 경로 생성
        /// </summary>
        public List<TransportLine> GetPath(Time simTime, Vehicle vehicle)
        {
            // At most one destination entry is added below; a point with no in or out lines leaves
            // it empty, and null is then returned.
            List<TransportLine> path = null;
            Dictionary<TransportLine, double> destination = new Dictionary<TransportLine, double>();
            var isPassStation = false;
            //Grid와 AGVStation에서 Load, Unload할 수 있도록 PassingStation 정보를 가져옴
            //Dispatching 시 AGV가 On, OffLineStation에 위치했을 때 Node에 진입하지 않도록 처리필요
            //-> Vehicle의 위치보정 정보(OnStationLength, OffStationLength)를 가지고 위치 보정
            if (vehicle.Destination is LineStation end)
            {
                // A line station targets its own line at its offset.
                destination.Add(end.Line, end.Length);
            }
            else
            {
                // A point is reached through its single out line at offset 0, else through an in
                // line at its end, else through the first out line; an out-line target is flagged
                // so the extra line can be cut off after the search.
                var point = vehicle.Destination as TransportPoint;
                if (point.OutLines.Count == 1)
                {
                    destination.Add(point.OutLines.First(), 0);
                    isPassStation = true;
                }
                else if (point.InLines.Count == 1)
                {
                    destination.Add(point.InLines.First(), point.InLines.First().Length);
                }
                else if (point.InLines.Count > 1)
                {
                    destination.Add(point.InLines.First(), point.InLines.First().Length);
                }
                else if (point.OutLines.Count > 1)
                {
                    destination.Add(point.OutLines.First(), 0);
                    isPassStation = true;
                }
            }

            foreach (var dest in destination)
            {
                // A MOVE_TO_UNLOAD vehicle with a command, standing within 1 unit of its command's
                // start station on the same line, is planned straight from its current position.
                if (vehicle.State == VEHICLE_STATE.MOVE_TO_UNLOAD && vehicle.Command != null)
                {
                    //command가 있고 MOVEtoUnload인 VEH가 remote에 의해 destpath를 다시 찾을 때
                    double distanceCriteria = 0;
                    var endLine = vehicle.Command.StartStation.GetLineNStationLength(ref distanceCriteria);
                    if (vehicle.Line.Name == endLine.Name && Math.Abs(distanceCriteria - vehicle.Line.GetDistanceAtTime(vehicle, simTime)) < 1)//noOffset
                    {
                        path = FindPath(vehicle.Line, Math.Round(vehicle.Line.GetDistanceAtTime(vehicle, simTime), 0), dest.Key, Math.Round(dest.Value, 0));
                    }
                }
                // Otherwise planning starts from the back line of the dispatch window, with
                // offsets rounded to whole units; null comes back when that line is missing or no
                // path exists, and the dispatching lines are placed in front in their order.
                if (path == null)
                {
                    GuidedLine backLine = null;
                    double backDistance = 0;
                    List<GuidedLine> dispatchingLines = new List<GuidedLine>();
                    vehicle.GetDispatchDistance(simTime, vehicle.DispatchingDistance, ref dispatchingLines, ref backLine, ref backDistance);

                    if (backLine == null)
                    {
                        return null;
                    }
                    path = FindPath(backLine, Math.Round(backDistance, 0), dest.Key, Math.Round(dest.Value, 0));
                    if (path == null)
                    {
                        return null;
                    }
                    for (int i = 0; i < dispatchingLines.Count; i++)
                    {
                        TransportLine curDispatchingLine = dispatchingLines[i];
                        path.Insert(i, curDispatchingLine);
                    }
                }
            }
            //경로가 stationLine을 타고 갈 수 있는 경로일 때,
            if (isPassStation && path.Count() > 1)
            {
                // For an out-line target the trailing line is dropped, so the route ends at the
                // point: with out line L9, a path [.., L8, L9] becomes [.., L8]. A one-line path
                // is kept.
                path.Remove(path.Last());
            }
            return path;
        }
        
        /// <summary>
        /// 대기 하는 vehicle에 대하여 destination, route를 설정 해줌
        /// </summary>
        public virtual void SetIdleDestinationAndRoute(Time simTime, Vehicle vehicle)
        {
            // Picks the first line station in LineStations that differs from the current
            // destination, so an idle vehicle is sent somewhere other than where it already heads;
            // if no other station exists, Find returns null.
            var firstLs = LineStations.Find(x => x != (LineStation)vehicle.Destination);
            vehicle.Destination = firstLs;
            vehicle.Route = GetPath(simTime, vehicle);
        }

        /// <summary>
        /// (빈 차량 큐에서 해당 커맨드에 가장 적절한 차량을 반환)
        /// 해당 Command에 대해서 경로를 가장 잘 찾는 Vehilce을 고르는 함수
        /// </summary>
        /// <returns></returns>
        private Vehicle SelectOptimalVehicle(Time simTime, Command command)
        {
            // Same as SelectOptimalMHSVehicle, but uses GetCandidateVehicleInfo, which can also
            // take a vehicle as the pickup node.
            Vehicle candidateVehicle = null;
            List<Vehicle> candidateVehicles = GetThisCommandReadyVehicles(command);
            if (candidateVehicles.Count > 0)
            {
                var listCandidateVehicle = GetCandidateVehicles(simTime, command, candidateVehicles);

                candidateVehicle = CompareCandidateVehicleInfo(listCandidateVehicle);
            }
            return candidateVehicle;
        }

        /// <summary>
        /// (빈 차량 큐의 모든 차량 반환)
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        protected virtual List<Vehicle> GetThisCommandReadyVehicles(Command command)
        {
            // Returns the live ready list itself; overrides can narrow it to vehicles suited to
            // the command.
            return _lstReadyVehicle;
        }

        /// <summary>
        /// 해당 command에 대해서 candidateVehicles으로 받은 Vehicle내에서 처리 가능한 Vehicle을 정렬
        /// </summary>
        private CandidateVehicleInfo[] GetCandidateVehicles(Time simTime, Command command, List<Vehicle> candidateVehicles)
        {
            var listCandidateVehicle = new CandidateVehicleInfo[candidateVehicles.Count];

            Parallel.For(0, candidateVehicles.Count, i =>
            {
                listCandidateVehicle[i] = GetCandidateVehicleInfo(simTime, command, candidateVehicles[i]);
            });

            return listCandidateVehicle;
        }

        /// <summary>
        /// Keeps the entry with the lowest total cost among those with a route; on equal cost the
        /// earlier entry wins because the comparison is strict. The winner's route is stored on the
        /// vehicle for AssignCommand.
        /// </summary>
        private Vehicle CompareCandidateVehicleInfo(CandidateVehicleInfo[] listCVI)
        {
            double minCost = double.MaxValue;
            List<TransportLine> finalCandidateRoute = new List<TransportLine>();
            Vehicle finalVehicle = null;
            foreach (var cvi in listCVI)
            {
                if (cvi.Vehicle != null && cvi.CandidateRoute != null)
                {
                    if (finalVehicle == null)
                    {
                        finalCandidateRoute = cvi.CandidateRoute;
                        minCost = cvi.CandidateTotalCost;
                        finalVehicle = cvi.Vehicle;
                    }
                    else if (minCost > cvi.CandidateTotalCost)
                    {
                        finalCandidateRoute = cvi.CandidateRoute;
                        minCost = cvi.CandidateTotalCost;
                        finalVehicle = cvi.Vehicle;
                    }
                }
            }
            if (finalVehicle != null)
            {
                finalVehicle.CandidateRoute = finalCandidateRoute;
            }
            return finalVehicle;
        }

        /// <summary>
        /// 해당 vehicle에 한하여 경로를 찾아 준다
        /// </summary>
        private CandidateVehicleInfo GetCandidateVehicleInfo(Time simTime, Command command, Vehicle vehicle)
        {
            // Same search as GetCandidateMHSVehicleInfo, except for how the pickup is found.
            List<TransportLine> candidateRoute;
            double candidateDistance = double.MaxValue;
            double candidateTotalCost = double.MaxValue;
            //시작점, 시작점 거리
            double startDistance = 0;
            TransportLine startLine = null;
            if (vehicle.Destination != null)
            {
                startLine = vehicle.Destination.GetLineNStationLength(ref startDistance);
            }
            else
            {
                startLine = vehicle.Line;
            }

            //도착점, 도착점 거리
            double endDistance = 0;
            TransportLine endLine = null;
            // With no StartStation, a vehicle acting as the start node supplies the pickup line
            // and its position at simTime.
            if (command.StartStation != null)
            {
                endLine = command.StartStation.GetLineNStationLength(ref endDistance);
            }
			else if((TXNode)command.StartNode is Vehicle startNodeVehicle)
			{
                endLine = startNodeVehicle.Line;
                endDistance = startNodeVehicle.GetDistanceAtTime(simTime);
			}
            // Unlike the MHS version, the shortcut compares the destination with the command's
            // StartNode name.
            if (vehicle.Destination.Name == command.StartNode.Name && vehicle.State == VEHICLE_STATE.MOVE_TO_LOAD)
            {
                candidateRoute = vehicle.Route;
            }
            else if (vehicle.State == VEHICLE_STATE.MOVE_TO_UNLOAD)//unload하거 나오는 구간에 도착
            {
                candidateRoute = vehicle.Route.ToList();
                List<TransportLine> afterPath = FindPath(startLine, startDistance, endLine, endDistance);
                if (afterPath == null)
                {
                    return new CandidateVehicleInfo(vehicle, null, candidateDistance, candidateTotalCost);
                }
                candidateRoute.AddRange(afterPath);
            }
            else if (vehicle.State == VEHICLE_STATE.UNLOADING)
            {
                candidateRoute = FindPath(startLine, startDistance, endLine, endDistance);
                if (candidateRoute == null)
                {
                    return new CandidateVehicleInfo(vehicle, candidateRoute, candidateDistance, candidateTotalCost);
                }
            }
            else//에러나는 부분(초반 Idle vehicle상태, 최대한 앞 라인을 출발지로 찾았을 때 endpoint의 outLines이 없을 경우)
            {
                double backDistance = 0;
                GuidedLine backLine = null;
                List<GuidedLine> dispatchingGLines = new List<GuidedLine>();
                vehicle.GetDispatchDistance(simTime, vehicle.DispatchingDistance, ref dispatchingGLines, ref backLine, ref backDistance);
                candidateRoute = FindPath(backLine, backDistance, endLine, endDistance);

                if (candidateRoute == null)
                {
                    return new CandidateVehicleInfo(vehicle, candidateRoute, candidateDistance, candidateTotalCost);
                }
                else
                {
                    for (int i = 0; i < dispatchingGLines.Count; i++)
                    {
                        GuidedLine curDispatchingLine = dispatchingGLines[i];
                        candidateRoute.Insert(i, curDispatchingLine);
                    }
                }
            }

            // Trimmed exactly as in GetCandidateMHSVehicleInfo: only part of the last line and the
            // uncovered part of the current line count.
            candidateDistance = 0;
            candidateTotalCost = 0;
            //후보군 거리, 후보군 코스트 계산
            foreach (var line in candidateRoute)
            {
                candidateTotalCost += line.GetCost();
                candidateDistance += line.Length;
            }
            //Vehicle 의존성 부분 제외
            var currentDistance = vehicle.Line.GetDistanceAtTime(vehicle, simTime);
            var endLineDistance = endDistance;
            candidateDistance = candidateDistance - candidateRoute.Last().Length + endLineDistance - currentDistance;
            candidateTotalCost = candidateTotalCost
                               - candidateRoute.Last().GetCost()
                               + endLineDistance / candidateRoute.Last().Length * candidateRoute.Last().GetCost()
                               - currentDistance / vehicle.Line.Length * vehicle.Line.GetCost();
            return new CandidateVehicleInfo(vehicle, candidateRoute, candidateDistance, candidateTotalCost);
        }

        /// <summary>
        /// A copy of the queue, so the dispatch loop keeps its sorted order whatever assignment
        /// does to QueuedCommands; overrides can filter it.
        /// </summary>
        protected virtual List<Command> GetAssignableCommand()
        {
            return QueuedCommands.ToList();
        }

        /// <summary>
        /// 커맨드를 차량에 할당
        /// </summary>
        public void DispatchCommands(Time simTime)
        {
            //1. 유효성 검증 + 2. Schedule Cost 계산 + 3. command 정렬
            List<Command> assignCommandList = GetAssignableCommand();
            if (assignCommandList.Count == 0)
                return;
            // A script function replaces the built-in scoring; either way ScheduleCost is written
            // on each command before sorting.
            if (ScriptFunctionScheduleCost != null)
            {
                ScriptFunctionScheduleCost(simTime, assignCommandList);
            }
            else
            {
                CalculateCommandScheduleCost(simTime, assignCommandList);
            }

            SortCommands(ref assignCommandList);

            //4. Vehicle 배정
            var maxAssignCommand = (assignCommandList.Count > 500) ? 500 : assignCommandList.Count;
            // Same cap of 500 commands and the same early stop on an empty ready pool as the MHS
            // loop.
            for (int i = 0; i < maxAssignCommand; i++)
            {
                if (_lstReadyVehicle.Count == 0)
                    break;

                Command curCmd = assignCommandList[i];
                Vehicle candidateVehicle = SelectOptimalVehicle(simTime, curCmd);
                if (candidateVehicle != null)
                {
                    AssignCommand(simTime, curCmd, candidateVehicle);
                }
            }
        }


        /// <summary>
        /// ScheduleCost is Priority plus whole seconds since activation. Example: priority 3,
        /// activated 125.4 s before simTime, gives 3 + 125 = 128.
        /// </summary>
        protected virtual void CalculateCommandScheduleCost(Time simTime, List<Command> assignCommandList)
        {
            double priorityWeight = 1;  //Command priority weight
            double queuedTimeWeight = 1;//Command queued time weight
            for (int i = 0; i < assignCommandList.Count; i++)
            {
                assignCommandList[i].ScheduleCost = assignCommandList[i].Priority * priorityWeight
                                                    + Math.Round((simTime - assignCommandList[i].ActivatedTime).TotalSeconds) * queuedTimeWeight;
            }
        }

        /// <summary>
        /// 커맨드를 정렬하는 함수
        /// </summary>
        /// <param name="commandList"></param>
        protected void SortCommands(ref List<Command> commandList)
        {
 
            commandList.Sort(delegate (Command x, Command y)
            {
                // Descending ScheduleCost, with ties ordered by earlier ActivatedTime. Costs 128
                // (activated at 10 s), 50 and 128 (activated at 5 s) sort as the 5 s one, the 10 s
                // one, then 50.
                int v = y.ScheduleCost.CompareTo(x.ScheduleCost);
                if (v != 0)
                    return v;
                else
                    return x.ActivatedTime.CompareTo(y.ActivatedTime);
            });
        }

        /// <summary>
        /// vehicle에 command땅 넣어줌
        /// </summary>
        protected virtual void AssignCommand(Time simTime, Command command, Vehicle vehicle)
        {
            // Removal from the ready pool comes first, so later commands in the same dispatch
            // round cannot pick this vehicle.
            Vehicle assignVehicle = vehicle;
            _lstReadyVehicle.Remove(assignVehicle); //command 할당된 vehicle ready_vehicle list에서 제거
            SetWaitingCommand(simTime, command);

            assignVehicle.Route = assignVehicle.CandidateRoute;
            assignVehicle.Command = (VCommand)command;
            // Binds the part to this command; AddCommand reads this to decide whether a new
            // command for the part becomes a redirect.
            command.Part.Command = command;
            assignVehicle.State = VEHICLE_STATE.MOVE_TO_LOAD;
            assignVehicle.Destination = command.StartStation;
            command.Vehicle = assignVehicle;

            command.AcquireRoute = assignVehicle.Route.ToList();

            var curBay = FactoryManager.Instance.Bays.FirstOrDefault(kv => kv.Value.InnerLines.Contains(vehicle.Line)).Value;

            // Release된 베이에서 Vehicle 삭제
            List<Bay> bumpingReleaseBays = FactoryManager.Instance.Bays.Values.Where(x => x.BumpingVehicles.ContainsKey(assignVehicle.Name)).ToList();
            foreach (Bay bump in bumpingReleaseBays)
            {
                bump.RemoveBumpingVehicle(assignVehicle.Name);
            }
            if (curBay != null)
            {
                curBay.RemoveBumpingVehicle(assignVehicle.Name);
            }
            // The vehicle receives GET_ON only after its route, command, state and destination are
            // set.
            SimPort externalPort = new SimPort((int)XMLUtil.VHL_EXT_PORT.GET_ON, assignVehicle, this);

            assignVehicle.ExternalFunction(simTime, externalPort);
        }

        /// <summary>
        /// command 전송시작
        /// </summary>
        public override void SetTransferringCommand(Time simTime, Command command)
        {
            //qtransport => trans에서 driving으로 되면서 transport update 
            //AGV가 warping(intersection 밀렸을 때)해서 가는 거리를 고려해 start station 넣어줘야함
            //변경 시점 ArriveAtSection
            //waiting 						

            base.SetTransferringCommand(simTime, command);


            // After the base update, the vehicle heads to EndStation on a fresh route from the
            // start station to the end station, which is also stored on the command as a TXNode
            // list and as ActualRoute.
            command.Vehicle.Destination = command.EndStation;
            double startDistance = 0;
            TransportLine startLine = command.StartStation.GetLineNStationLength(ref startDistance);
            double endDistance = 0;
            var endLine = command.EndStation.GetLineNStationLength(ref endDistance);
            command.Vehicle.Route = FindPath(startLine, startDistance, endLine, endDistance);
            command.Route = command.Vehicle.Route.ConvertAll(x => (TXNode)x);
            command.ActualRoute = command.Vehicle.Route.ToList();
        }

        /// <summary>
        /// command 전송시작
        /// </summary>
        public void UpdateTransferringCommand(Time simTime, Command command)
        {
            //path update
            //driving중
            //driving->stop
            //backward driving중
            //command end-node/end-station update
            //update 거리 초과 여부에 따른 구분)
            //거리 초과 시 전까지 가던 방향으로 route -> transition =》 driving 
            //거리 초과 못했다면, 후진 route -> transition =》 backward driving 
            //forward일 때도 backward일 때도 node cost update 필요, 가던 방향 방해가 안됨, 후진만 방해가 됨

            command.Vehicle.Destination = command.EndStation;
            double startDistance = 0;

            // Here startLine and startDistance hold the target end station, while the search
            // origin is the vehicle's distance plus its dispatching distance.
            TransportLine startLine = command.EndStation.GetLineNStationLength(ref startDistance);
            double endDistance = 0;
            TransportLine endLine = null;

            if (command.Vehicle != null)
            {
                // The previous route is kept in OldRoute before it is replaced.
                command.Vehicle.OldRoute = command.Vehicle.Route;
                endDistance = command.Vehicle.Distance + command.Vehicle.DispatchingDistance;
                // With a ZCU reservation the route is cut before the last line of ZcuRoute, since
                // GetRange(0, index) leaves out the line at index, and a new path searched from
                // that line is appended.
                if (command.Vehicle.FirstReservationZCU != null)
                {
                    TransportLine afterZcuLine = command.Vehicle.ZcuRoute.Last();
                    var afterZcuLineIndex = command.Vehicle.Route.IndexOf(afterZcuLine);
                    command.Vehicle.Route = command.Vehicle.Route.GetRange(0, afterZcuLineIndex);
                    command.Vehicle.Route.AddRange(FindPath(afterZcuLine, endDistance, startLine, startDistance));
                }
                else
                {
                    // Without a reservation the whole route is searched afresh from the vehicle's
                    // current line.
                    endLine = command.Vehicle.Line;
                    command.Vehicle.Route = FindPath(endLine, endDistance, startLine, startDistance);
                }
                command.Route = command.Vehicle.Route.ConvertAll(x => (TXNode)x);
                // ActualRoute grows by each new route, so it accumulates every route the command
                // was given.
                command.ActualRoute.AddRange(command.Vehicle.Route.ToList());

            }
        }
            

        /// <summary>
        /// command 종료
        /// </summary>
        public override void SetCompletedCommand(Time simTime, Command command)
        {
            // After the base completion the vehicle goes back into the ready pool for the next
            // dispatch.
            base.SetCompletedCommand(simTime, command);
            _lstReadyVehicle.Add(command.Vehicle);
        }

        /// <summary>
        /// Among neighbour bays with room below IdleVehicleMaxCount, picks the one with the fewest
        /// bumping vehicles, the first on ties; falls back to a breadth-first search along the
        /// track when none has room.
        /// </summary>
        protected Bay FindAvailableNeighborBay(Bay currentBay, Vehicle vehicle)
        {
            double minBumpingVeh = double.MaxValue;
            Bay availableBump = null;
            foreach (Bay bay in currentBay.NeighborBay)
            {
                if (bay.BumpingVehicles.Count < bay.IdleVehicleMaxCount && bay.BumpingVehicles.Count < minBumpingVeh)
                {
                    minBumpingVeh = bay.BumpingVehicles.Count;
                    availableBump = bay;
                }
            }

            if (availableBump != null)
            {
                return availableBump;
            }

            return SearchNearestBayBFS(currentBay, vehicle);
        }

        protected Bay SearchNearestBayBFS(Bay currentBay, Vehicle vehicle)
        {
            TransportLine curLine = vehicle.Line;
            Queue<TransportLine> q = new Queue<TransportLine>();
            q.Enqueue(curLine);
            // Lines are marked when first enqueued, keyed by ID; the start line is not marked, so
            // it can be reached once more through the network.
            Dictionary<uint, bool> visited = new Dictionary<uint, bool>();

            while (q.Count != 0)
            {
                List<TransportLine> outLines = q.Dequeue().EndPoint.OutLines;

                try
                {
                    foreach (var outLine in outLines)
                    {
                        if (!visited.ContainsKey(outLine.ID))
                        {
                            var guidedOutLine = (GuidedLine)outLine;
                            // A line qualifies when its bay name is non-empty and lacks "Inter",
                            // its bay has bumping stations and spare room, and that bay is not the
                            // vehicle's own; the first such line in breadth-first order decides.
                            if (guidedOutLine.BayName != null && guidedOutLine.BayName != "" && !guidedOutLine.BayName.Contains("Inter"))
                            {
                                Bay bay = FactoryManager.Instance.Bays[guidedOutLine.BayName];
                                if (bay.BumpingStations.Count > 0 && ((GuidedLine)curLine).BayName != guidedOutLine.BayName && bay.BumpingVehicles.Count < bay.IdleVehicleMaxCount)
                                {
                                    return bay;
                                }
                            }
                            q.Enqueue(outLine);
                            visited[outLine.ID] = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception, such as a bay name missing from the factory registry, is
                    // logged and the rest of that line's out lines are skipped; the search goes on
                    // with the queue.
                    Logger.ErrorLogger.SaveLog(e);
                }
            }
            // Null when the reachable network holds no qualifying bay.
            return null;
        }

        protected Bay FindLeastOccupiedBay()
        {
            // OrderBy is stable, so among equally occupied bays the first in registry order is
            // returned; First throws when no bays exist.
            var bumpingBays = FactoryManager.Instance.Bays.Values.OrderBy(bay => bay.BumpingVehicles.Count);

            return bumpingBays.First();
        }

        /// <summary>
        /// bay 장애물이 발생했을 때 보낼 위치에 station이 생긴다. 그에 대한 Station의 리턴 경로를 찾음
        /// </summary>
        protected LineStation FindLineStation(Time simTime, Bay bay, Vehicle vehicle, ref List<TransportLine> RealRoute)
        {
            // When the vehicle's first route line lies outside this bay, the last bumping-station
            // key is returned without setting RealRoute.
            if (((GuidedLine)vehicle.Route[0]).BayName != bay.Name)
            {

                return bay.BumpingStations.Keys.ToList().Last();//대기 공간이 없을 때 가장 긴 경로의 station으로 이동
            }
            else
            {
                // dispatchingLength 부터 시작  
                double curLength = 0;
                // Otherwise the BumpingStations chain, mapping a station to the next one, is
                // walked from the destination and distance is added up until it passes the
                // vehicle's dispatching distance; RealRoute is then set to the route from the
                // vehicle's first route line.
                curLength = vehicle.DispatchingDistance;
                TransportLine tLine = null;
                if (vehicle.Destination != null)
                {
                    var pivotStation = vehicle.Destination as LineStation;
                    double startLength = 0;
                    // Starts with the rest of the destination's line beyond the station: for a
                    // station at 400 on a 1000-long line, 600.
                    startLength = vehicle.Destination.GetLineNStationLength(ref startLength).Length - startLength;

                    LineStation ls = null;                           
                    LineStation beforeEndStation = pivotStation;
                    // Example: dispatching distance 3000; a next station at 900 on the same line
                    // adds 500 (1100), one at 2500 on another line adds 2500 (3600) and ends the
                    // loop with that station.
                    while (curLength > startLength)
                    {
                        try
                        {
                            // A pivot missing from the map leaves ls unchanged; a null ls at the
                            // first step falls back to the last key.
                            ls = bay.BumpingStations.ContainsKey(pivotStation) && bay.BumpingStations[pivotStation] != null ? bay.BumpingStations[pivotStation] : ls; //get bumping station, Check the End of Station from start
                            if (ls == null)
                            {
                                ls = bay.BumpingStations.Keys.ToList().Last();
                                tLine = ls.Line;
                                RealRoute = CalculateRouteToCurrent(tLine, vehicle.Route[0], bay.Name);
                                return ls;
                            }
                            // A station mapped to itself ends the chain.
                            if (ls == pivotStation)
                                break;
                            if (pivotStation.Line == ls.Line)
                                startLength += ls.Length - pivotStation.Length;
                            else
                                startLength += ls.Length;
                            pivotStation = ls;
                        }
                        catch (Exception e)
                        {
                            Logger.ErrorLogger.SaveLog(e);
                        }
                    }
                    // If the walk never moved away from the destination, the destination pivot's
                    // own mapped station is used.
                    if (ls == null || ls == beforeEndStation)
                    {
                        ls = bay.BumpingStations[pivotStation];
                    }
                    tLine = ls.Line;
                    RealRoute = CalculateRouteToCurrent(tLine, vehicle.Route[0], bay.Name);

                    // When the route is a single line and the destination lies further along than
                    // the chosen station, the vehicle is retargeted to that station and its route
                    // rebuilt with GetPath.
                    if (RealRoute.Count == 1 && ((LineStation)vehicle.Destination).Length > ls.Length)
                    {
                        vehicle.Destination = ls;
                        RealRoute = GetPath(simTime, vehicle);
                    }
                    return ls;
                }
                else
                {
                    // Without a destination the last bumping station is used directly.
                    tLine = bay.BumpingStations.Keys.ToList().Last().Line;

                    RealRoute = CalculateRouteToCurrent(tLine, vehicle.Route[0], bay.Name);
                    return bay.BumpingStations.Keys.ToList().Last();
                }
            }
        }

       
        /// <summary>
        /// Builds a route from curLine to endLine by walking backward through start-point in lines
        /// within bayName, then reversing. Example: L5 fed by L4, fed by curLine L3, gives [L3, L4,
        /// L5].
        /// </summary>
        private List<TransportLine> CalculateRouteToCurrent(TransportLine endLine, TransportLine curLine, string bayName)
        {
            List<TransportLine> route = new List<TransportLine>();
            TransportLine nowLine = endLine;
            route.Add(nowLine);
            while (nowLine != curLine)
            {
                TransportLine prevLine = nowLine;
                
                // Only in lines of this bay are considered; a line whose start point has exactly
                // one in line that is a bay from/to line or outside the bay is skipped.
                foreach(TransportLine line in nowLine.StartPoint.InLines)
                {
                    if (line.BayName != bayName) continue;
                    if(line.StartPoint.InLines.Count == 1 && (line.StartPoint.InLines[0].BayFromTo != "" || line.StartPoint.InLines[0].BayName != bayName))
                    {
                        continue;

                    }
                    //junction에서 멀리 bay station이 만들어지고 pass station 으로 가는 경우가 있음
                    //그렇게 하면 junction에서 bay station을 갈때 bay station과 연결된 transfer station으로 갈수 없어서 오류가 남
                    //=> pass station으로 돌돌아갈 때  경로를 체크해서 bay station으로 퇴피해야하는게 맞으면 바로 bay station으로 가도록 변경

                    // 직전까지가 패스구간인 경우 
                    //  1. B ---- endStation => 최단 bay station이 inLine이 2개   A --endStation / B --endstation
                    //      B -> A의 length와 B의 length 비교
                    //          B가 더 크면 B --- endStation
                    //          A가 더 크면 한번 더
                    //              client = A의 inLine  -> A stationline
                    //              if(client의 inLine 이 2개) a = 작은 값 / b = 큰값
                    //                 -> a the length wins b라인 확인 해보기
                    //                  if (a승) -> a --- endstation으로
                    //                  if (b승) -> client --- endstation으로

                    //              if(client의 inLine 이 1개) client --- endStation으로   
                    //
                    //  A --- endStation
                    if (nowLine.StartPoint.InLines.Count > 1 &&  nowLine.StartPoint.InLines.All(x => x.BayName == bayName))
                    {
                        // At a merge where every in line belongs to the bay, the candidate is
                        // taken if shorter than InLines[1]; otherwise InLines[1] is taken, unless
                        // its own single in line is a from/to or outside line, in which case the
                        // candidate is still taken.
                        var aLineLength = line.Length;
                        var bLineLength = nowLine.StartPoint.InLines[1].Length;
                        if(aLineLength < bLineLength)
                        {
                            route.Add(line);
                            nowLine = line;
                            break;
                        }

                        TransportLine clientLine = nowLine.StartPoint.InLines[1];
                        if (clientLine.StartPoint.InLines.Count == 1) 
                        {
                            if (clientLine.StartPoint.InLines[0].BayFromTo != "" || clientLine.StartPoint.InLines[0].BayName != bayName)
                            {
                                route.Add(line);
                                nowLine = line;
                                break;
                            }
                        }
                        route.Add(nowLine.StartPoint.InLines[1]);
                        nowLine = nowLine.StartPoint.InLines[1];
                        break;
                        
                    }
                    route.Add(line);
                    nowLine = line;
                    break;
                }
                // When no in line qualifies the walk stops, and the route covers only the lines
                // found so far.
                if (nowLine == prevLine) break;
            }
            // Reversal turns the backward walk into travel order, starting at curLine.
            route.Reverse();
            
            return route;

        }
        /// <summary>
        /// Only the first matching node type is handled, and nodes already present are ignored; a
        /// point also brings its ZCU into Zcus if that name is new.
        /// </summary>
        public override void AddChildNode(SimNode node)
        {
            if (node is LineStation && !LineStations.Contains(node))
            {
                LineStations.Add(node as LineStation);
            }
            else if (node is Vehicle && !Vehicles.Contains(node))
            {
                Vehicles.Add(node as Vehicle);
            }
            else if (node is GuidedLine && !DicRailLine.ContainsKey(node.Name))
            {
                DicRailLine.Add(node.Name, node as GuidedLine);
            }
            else if (node is GuidedPoint && !DicRailPoint.ContainsKey(node.Name))
            {
                DicRailPoint.Add(node.Name, node as GuidedPoint);
                var point = node as GuidedPoint;
                if (point.Zcu != null && !Zcus.ContainsKey(point.Zcu.Name))
                {
                    Zcus.Add(point.Zcu.Name, point.Zcu);
                }
            }
        }

        public override void RemoveChildNode(SimNode node)
        {
            if (node is LineStation)
            {
                LineStations.Remove(node as LineStation);
            }
            else if (node is Vehicle)
            {
                Vehicles.Remove(node as Vehicle);
            }
            else if (node is GuidedLine)
            {
                DicRailLine.Remove(node.Name);
            }
            else if (node is GuidedPoint)
            {
                DicRailPoint.Remove(node.Name);
                var point = node as GuidedPoint;
                // After the point is removed, its ZCU is dropped only if no remaining point names
                // it, so a ZCU shared by several points stays.
                if (point.Zcu != null && !IsAniPoint4Zcu(point.Zcu))
                {
                    Zcus.Remove(point.ZcuName);
                }
            }
        }

        /// <summary>
        /// Linear scan of DicRailPoint comparing each point's ZcuName with the ZCU's name.
        /// </summary>
        protected bool IsAniPoint4Zcu(ZCU zcu)
        {
            foreach (var point in DicRailPoint.Values)
            {
                if (point.ZcuName == zcu.Name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Section에 도착
        ///     아직 Section에서 처리될 프로세스가 남아 있음.
        /// </summary>
        /// <param name="simTime">현재 시간</param>
        /// <param name="port">Arrived Port</param>
        /// <param name="greetNode"> Greeting Section </param>
        public override void ArriveAtCoupled(Time simTime, SimPort port, SimNode greetNode)
        {
            Part part = port.Object as Part;
            // Builds a command from the node the part came from to the greeting line, then fills
            // start and end stations from link connections.
            Command command = this.MCS.MakeCommand(port.FromNode as TXNode, greetNode as TXNode, part, this);

            // The start station is the greeting line's inbound connection for the node the part
            // came from.
            command.StartStation = (greetNode as GuidedLine).InLinkNodeConnections[port.FromNode as TXNode];

            // The end station comes from the route line just before the end node in the part's
            // route, through its outbound connection; the end node has to be preceded by a
            // GuidedLine in that route.
            int endIndex = part.MR.Route.IndexOf(command.EndNode);
            var endLine = part.MR.Route[endIndex - 1] as GuidedLine;
            command.EndStation = endLine.OutLinkNodeConnections[command.EndNode];

            AddCommand(simTime, command);
        }

        /// <summary>
        /// Serialize
        /// </summary>
        public override void PreprocessForSerialization()
        {
            base.PreprocessForSerialization();

            // Each collection is replaced by its IDs, or names for bays, and set to null, so the
            // live collections stay null until PreprocessForDeserialization runs; Zcus is not
            // converted here.
            if (_dicRailLine != null)
            {
                _dicRailLine4Serial = new List<uint>();
                foreach (var line in _dicRailLine.Values)
                {
                    _dicRailLine4Serial.Add(line.ID);
                }
                _dicRailLine = null;
            }

            if (_dicRailPoint != null)
            {
                _dicRailPoint4Serial = new List<uint>();
                foreach (var line in _dicRailPoint.Values)
                {
                    _dicRailPoint4Serial.Add(line.ID);
                }
                _dicRailPoint = null;
            }

            if (_bays != null)
            {
                _bays4Serial = new List<string>();
                foreach (var bay in _bays.Keys)
                {
                    _bays4Serial.Add(bay);
                }
                _bays = null;
            }

            if (_lstVehicle != null)
            {
                _lstVehicle4Serial = new List<uint>();
                foreach (var v in _lstVehicle)
                {
                    _lstVehicle4Serial.Add(v.ID);
                }
                _lstVehicle = null;
            }

            if (_lstReadyVehicle != null)
            {
                _lstReadyVehicle4Serial = new List<uint>();
                foreach (var v in _lstReadyVehicle)
                {
                    _lstReadyVehicle4Serial.Add(v.ID);
                }
                _lstReadyVehicle = null;
            }
        }

        /// <summary>
        /// Deserialize
        /// </summary>
        public override void PreprocessForDeserialization()
        {
            base.PreprocessForDeserialization();

            // Rebuilds from ModelManager.SimNodes by ID and from FactoryManager bays by name, so
            // those registries have to be filled first. Vehicle IDs not found are skipped, while
            // line, point and bay lookups index the registries directly.
            if (_dicRailLine4Serial != null)
            {
                _dicRailLine = new Dictionary<string, GuidedLine>();
                foreach (var id in _dicRailLine4Serial)
                {
                    var line = ModelManager.Instance.SimNodes[id] as GuidedLine;
                    _dicRailLine.Add(line.Name, line);
                }
                _dicRailLine4Serial = null;
            }

            if (_dicRailPoint4Serial != null)
            {
                _dicRailPoint = new Dictionary<string, GuidedPoint>();
                foreach (var id in _dicRailPoint4Serial)
                {
                    var point = ModelManager.Instance.SimNodes[id] as GuidedPoint;
                    _dicRailPoint.Add(point.Name, point);
                }
                _dicRailPoint4Serial = null;
            }

            if (_bays4Serial != null)
            {
                _bays = new Dictionary<string, Bay>();
                foreach (var name in _bays4Serial)
                {
                    var bay = FactoryManager.Instance.Bays[name];
                    _bays.Add(name, bay);
                }
                _bays4Serial = null;
            }

            if (_lstVehicle4Serial != null)
            {
                _lstVehicle = new List<Vehicle>();
                foreach (var id in _lstVehicle4Serial)
                {
                    if (ModelManager.Instance.SimNodes.ContainsKey(id))
                    {
                        _lstVehicle.Add(ModelManager.Instance.SimNodes[id] as Vehicle);
                    }
                }
                _lstVehicle4Serial = null;
            }

            if (_lstReadyVehicle4Serial != null)
            {
                _lstReadyVehicle = new List<Vehicle>();
                foreach (var id in _lstReadyVehicle4Serial)
                {
                    if (ModelManager.Instance.SimNodes.ContainsKey(id))
                    {
                        _lstReadyVehicle.Add(ModelManager.Instance.SimNodes[id] as Vehicle);
                    }
                }
                _lstReadyVehicle4Serial = null;
            }
        }

        /// <summary>
        /// Result of one vehicle's route search; a failed search carries a null route with MaxValue
        /// distance and cost.
        /// </summary>
        public struct CandidateVehicleInfo
        {
            public Vehicle Vehicle;
            public List<TransportLine> CandidateRoute;
            public double CandidateDistance;
            public double CandidateTotalCost;

            public CandidateVehicleInfo(Vehicle vehicle, List<TransportLine> candidateRoute
                                        , double candidateDistance, double candidateTotalCost)
            {
                Vehicle = vehicle;
                CandidateRoute = candidateRoute;
                CandidateDistance = candidateDistance;
                CandidateTotalCost = candidateTotalCost;
            }
        }
    }
}
