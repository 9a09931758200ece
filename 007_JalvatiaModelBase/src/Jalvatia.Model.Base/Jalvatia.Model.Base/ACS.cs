using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Geometry;
using Simulation.Engine;
using Logger;
using CSScriptLib;
using static Jalvatia.Model.Base.SimResultDBManager;
using System.Windows.Forms;



namespace Jalvatia.Model.Base
{
    public partial class ACS : VSubCS
    {
        /// <summary>
        /// 모든 agv 후보
        /// </summary>
        List<Agv> _lstAgv;
        /// <summary>
        /// 모든 ocu
        /// </summary>
        List<OCU> _lstOCU;

        #region agv 충전 및 e-st 관련 변수
        /// <summary>
        /// Set to 2000 by the constructor and read in this class only through PoLength.
        /// </summary>
        int _poLength;
        /// <summary>
        /// Starts false in the constructor. When true, an AGV that completes a CHARGER command is
        /// taken off the ready list and starts charging; when false, the single-command path makes
        /// it ready instead, and the second-command path leaves it resting without charging.
        /// </summary>
        bool _isApplyChargeLogic;
        Time _waitTime = 0;
        /// <summary>
        /// Set to 300 by the constructor and exposed through ObligationChargeT.
        /// </summary>
        Time _obligationChargeT;
        /// <summary>
        /// READY rest stations mapped to the AGV that holds or is headed for them, with null
        /// marking a free slot. SetStations adds every READY rail point or line station as null,
        /// PlaceStationProcess fills slots at start, AssignCommandExceptJob writes the AGV when it
        /// sends one there, and DeleteAGVinStations resets the slot to null.
        /// </summary>
        Dictionary<Station, Agv> _dicReadyStations;
        /// <summary>
        /// Same layout as the READY map but for STANDBY stations; it is tried after READY when
        /// placing AGVs at start, and its order relative to chargers in AssignToStation depends on
        /// battery state.
        /// </summary>
        Dictionary<Station, Agv> _dicStandbyStations;
        /// <summary>
        /// Charger stations mapped to their assigned AGV, null when free. AlarmBatteryLimitWork and
        /// AssignChargeCommand use ContainsValue on it to tell whether an AGV already owns a
        /// charger.
        /// </summary>
        public Dictionary<Station, Agv> _dicChargeStations;
        /// <summary>
        /// Battery thresholds set to 70, 30 and 0. LimitCharge is compared with GetCurBatQuan: an
        /// AGV finishing a job below it goes through AssignToStation, and an AGV at the end of
        /// obligation charging that is still below it keeps charging.
        /// </summary>
        int _limitWork;
        int _limitCharge;
        int _limitZero;
        #endregion

        #region job steal, 목표지점 공유 변수, 데드락 해결
        //JobSteal을 위해서 특정 station에 대한 nearStation Dic
        Dictionary<uint, List<uint>> _dicNearId4JobSteal;
        //AGV 별로 현재 따라야 할 station list
        Dictionary<uint, List<Station>> _dicSubGoalByAGV;
        //station 별로 station에 들어가려는 agv들의 list
        Dictionary<uint, List<Agv>> _dicSubGoalByStation_CHECK;
        //station 별로 station에 들어가려는 agv들의 list
        Dictionary<uint, List<Agv>> _dicSubGoalByStation;

        /// <summary>
        /// Both are read from ModelManager in InitializeNode and multiplied by 60.
        /// _deadlockCheckTime is the spacing of CHECK_DEADLOCK events; _deadlockStdTime is only
        /// exposed through DeadLockStdTime in this class.
        /// </summary>
        Time _deadlockCheckTime;
        Time _deadlockStdTime;
        #endregion

        #region 거리 관련 변수

        //Min Distance 그룹에 사용됨
        Dictionary<uint, Dictionary<uint, double>> _dicMDGroup;
        //Min Distance agv 예약 room
        Dictionary<uint, List<uint>> _dicMDAgvRes;
        //Min Distance ocu 예약 room        
        Dictionary<uint, List<uint>> _dicMDOcuAgvRes;

        //양팔 대차 distance
        List<string> _lstBayBothArms;
        /// <summary>
        /// Set built from _lstBayBothArms at the end of SetAgv so DispatchCommands can test each
        /// bay with a hash lookup; CheckBothArms still searches the list.
        /// </summary>
        HashSet<string> _hashBayBothArms;
        /// <summary>
        /// Thresholds for pairing two commands on one two-armed AGV: CheckLength4BothArms accepts a
        /// pair only when the straight-line gap between load stations is at most _startDistance and
        /// the gap between unload stations is at most _endDistance.
        /// </summary>
        double _startDistance;
        double _endDistance;
        //ddcgrp 
        double _minDistanceStd = 3000;
        #endregion

        /// <summary>
        /// Dispatching mode read from ModelManager in the constructor; within this class it is only
        /// stored and exposed through DispathcingType.
        /// </summary>
        DISPATCHING _dispatching;

        /// <summary>
        /// Every AgvRailLine in the model, filled by the constructor; InitializeNode passes it to
        /// the line cost routine and TrafficSave iterates it.
        /// </summary>
        public List<AgvRailLine> lstAgvLine = new List<AgvRailLine>();
        /// <summary>
        /// Created empty in the constructor and exposed through LstDeadlockTime.
        /// </summary>
        List<(string, Time)> _lstDeadlockTime;
        public int idx;

        public List<(string, Time)> LstDeadlockTime => _lstDeadlockTime;
        /// <summary>
        /// An AGV's list here holds the stations it has claimed along its route, in route order;
        /// _dicSubGoalByStation_CHECK mirrors it per station and is kept in step by AddSubGoalAgv
        /// and DeleteSubGoalAgv.
        /// </summary>
        public Dictionary<uint, List<Station>> DicSubGoalByAGV => _dicSubGoalByAGV;
        /// <summary>
        /// Per-station queue of AGVs wanting that station. Its head is the AGV allowed to occupy
        /// it: CheckSubGoal blocks everyone else, and DeleteSubGoalStation wakes the next head when
        /// the current one leaves. ProcessStopReason can also append a blocked AGV so it is already
        /// in line when the station frees.
        /// </summary>
        public Dictionary<uint, List<Agv>> DicSubGoalByStation => _dicSubGoalByStation;

        #region Get Set
        public int PoLength
        {
            get { return _poLength; }
        }
        public List<OCU> LstOCU
        {
            get { return _lstOCU; }
        }
        public Time ObligationChargeT
        {
            get { return _obligationChargeT; }
        }
        public bool IsApplyChargeLogic
        {
            get { return _isApplyChargeLogic; }
        }
        public int LimitWork
        {
            get { return _limitWork; }
        }
        public int LimitCharge
        {
            get { return _limitCharge; }
        }
        public int LimitZero
        {
            get { return _limitZero; }
        }
        public Time DeadLockStdTime => _deadlockStdTime;
        public DISPATCHING DispathcingType
        {
            get { return _dispatching; }
            set { _dispatching = value; }
        }

        public List<AgvRailLine> LstAgvLine { get => lstAgvLine; set => lstAgvLine = value; }
        #endregion

        /// <summary>
        /// Reads configuration from ModelManager, allocates every map and points each rail point,
        /// its lines and their line stations at this ACS. Line costs, the Dijkstra table, AGVs and
        /// events are set up later in InitializeNode.
        /// </summary>
        public ACS(MCS mcs)
            : base(mcs)
        {
            _lstAgv = new List<Agv>();
            _lstOCU = new List<OCU>();

            // Hard-coded defaults; none of these come from configuration.
            _poLength = 2000;

            _limitWork = 70;
            _limitCharge = 30;
            _limitZero = 0;
            _obligationChargeT = 300;

            _lstDeadlockTime = new List<(string, Time)>();

            #region Distance 설정
            // Distance thresholds for pairing commands on two-armed AGVs, used by
            // CheckLength4BothArms.
            _startDistance = ModelManager.Instance.StartDistance_BothArm;
            _endDistance = ModelManager.Instance.EndDistance_BothArm;

            #endregion
            DispathcingType = ModelManager.Instance.ACS_Dispatching;
            // The search radius must be read before SetMinDistanceGroup runs at the end of the
            // constructor, since GroupingMD stops expanding once a path would exceed it; with a
            // radius of 3000, a station 3200 away along the rails is left out of the group.
            _minDistanceStd = ModelManager.Instance.ACS_SearchArea;

            _dicReadyStations = new Dictionary<Station, Agv>();
            _dicStandbyStations = new Dictionary<Station, Agv>();
            _dicChargeStations = new Dictionary<Station, Agv>();
            _dicSubGoalByAGV = new Dictionary<uint, List<Station>>();
            _dicSubGoalByStation_CHECK = new Dictionary<uint, List<Agv>>();
            _dicSubGoalByStation = new Dictionary<uint, List<Agv>>();
            _dicNearId4JobSteal = new Dictionary<uint, List<uint>>();
            _isApplyChargeLogic = false;

            _lstBayBothArms = new List<string>();
            _hashBayBothArms = new HashSet<string>();


            #region agv node들 초기 처리
            // Rail points are gathered as TXNode, and LstAgvLine receives every rail line in the
            // model.
            List<TXNode> _lstAgvRailPoint = ModelManager.Instance.SimNodes.Values.Where(x => x is AgvRailPoint).ToList().
                ConvertAll(new Converter<SimNode, TXNode>(x => (TXNode)x));
            LstAgvLine = ModelManager.Instance.SimNodes.Values.ToList().FindAll(x => x is AgvRailLine).ToList().ConvertAll(new Converter<SimNode, AgvRailLine>(x => (AgvRailLine)x));

            // Every rail point, each line entering or leaving it, and each station on those lines
            // gets this ACS as its CS. A line joining two points is visited from both ends and
            // simply gets the same value twice.
            foreach (TXNode node in _lstAgvRailPoint)
            {
                node.CS = this;
                AgvRailPoint tempNode = node as AgvRailPoint;
                tempNode.CS = this;

                foreach (AgvRailLine inLine in tempNode.InLines)
                {
                    inLine.CS = this;
                    foreach (Station station in inLine.LineStations)
                        station.CS = this;
                }

                foreach (AgvRailLine outLine in tempNode.OutLines)
                {
                    outLine.CS = this;
                    foreach (Station station in outLine.LineStations)
                        station.CS = this;
                }
            }
            #endregion

            // Builds _dicMDGroup for all rail points and line stations, plus an empty reservation
            // list per OCU; CheckMinDistance and AlarmOutFromOcu index these directly by ID.
            SetMinDistanceGroup();

            #region Script Code
            // Source text of a line cost routine whose body sets each line's Cost to its Length,
            // matching the built-in CalculateLineCost. InitializeNode runs
            // ScriptFunction_RouteCost instead of the built-in routine only when that delegate is
            // set and script mode is on; the text itself is not executed here.
            ScriptCode_RouteCost = @"
            using Logger;
            using Jalvatia.Geometry;
            using Jalvatia.Model.Base;
            using Simulation.Engine;
            using System;
            using System.Collections.Generic;
            using System.Linq;
            using static Jalvatia.Model.Base.SimResultDBManager;
            
            using static Jalvatia.Model.Base.ConsoleManager;

        /// <summary>
        /// 레일 객체의 cost 값 변경 가능, 경로 탐색시 적용
        /// </summary>
        /// <param name=""lstLine"">Agv 레일 객체</param>
        public void CalculateLineCost(List<AgvRailLine> lstLine)
            {
                for (int i = 0; i < lstLine.Count; i++)
                {
                    //라인 길이
                    //double Length = lstLine[i].Length;

                    //라인의 시작점
                    //AgvRailPoint startP = lstLine[i].StartPoint as AgvRailPoint;
                    //라인의 끝점
                    //AgvRailPoint endP = lstLine[i].EndPoint as AgvRailPoint;
                    //라인내의 station들
                    //List<Station> lstStations = lstLine[i].LineStations;
                    //시작점의 bay 리스트
                    //List<uint> lstBay_startP = startP.LstBay;
                    //끝점의 bay 리스트
                    //List<uint> lstBay_endP = endP.LstBay;

                    //for(int j=0; j < lstStations.Count; j++)
                    //{
                    // station들의 bay 리스트
                    //    List<uint> lstBay_station = lstStations[j].LstBay;
                    //}

                    //라인 코스트를 라인 길이로 적용
                    lstLine[i].Cost = lstLine[i].Length;
                }
            }
            ";
            // Source text of a schedule cost routine with the same formula as
            // ScriptCalCmdScheduleCost: priority times 1 plus the rounded seconds since activation
            // times 1. CalculateCommandScheduleCost prefers ScriptFunction_CmdScheduleCost under
            // the same delegate-and-script-mode condition.
            ScriptCode_CmdScheduleCost = @"
            using Logger;
            using Jalvatia.Geometry;
            using Jalvatia.Model.Base;
            using Simulation.Engine;
            using System;
            using System.Collections.Generic;
            using System.Linq;
            using static Jalvatia.Model.Base.SimResultDBManager;
            
            using static Jalvatia.Model.Base.ConsoleManager;
        
            /// <summary>
            /// 대기중인 커맨드에 대해서 우선순위 기대값 설정
            /// </summary>
            /// <param name=""simTime"">현재 시간</param>
            /// <param name=""assignCommandList"">커맨드 리스트</param>
            public void ScriptCalCmdScheduleCost(Time simTime, List<VCommand> assignCommandList)
            {
                double priorityWeight = 1;  //Command priority weight
                double queuedTimeWeight = 1;//Command queued time weight, 대기한 시간을 이용하여 가중치를 줄 수 있다.
                for (int i = 0; i < assignCommandList.Count; i++)
                {
                    assignCommandList[i].ScheduleCost = assignCommandList[i].Priority * priorityWeight
                                                        + Math.Round((simTime - assignCommandList[i].ActivatedTime).TotalSeconds) * queuedTimeWeight;
                }
            }
            ";
            // Source text of a rest station chooser with the same rules as GetRestStation;
            // AssignRestCommand calls ScriptFunction_IdleAgvProcess in its place when that
            // delegate is set and script mode is on.
            ScriptCode_IdleAgvProcess = @"
            using Logger;
            using Jalvatia.Geometry;
            using Jalvatia.Model.Base;
            using Simulation.Engine;
            using System;
            using System.Collections.Generic;
            using System.Linq;
            using static Jalvatia.Model.Base.SimResultDBManager;
            
            using static Jalvatia.Model.Base.ConsoleManager;
        
            /// <summary>
            /// Idle Agv가 대기할 station 구하는 함수
            /// </summary>
            /// <param name=""dicStation"">대기 station과 할당된 Agv Dictionary</param>
            /// <param name=""agv"">대기 Station으로 가야 할  Idle 된 Agv</param>
            /// <param name=""acs"">ACS</param>
            /// <returns></returns>
            public Station GetRestStation(Dictionary<Station, Agv> dicStation, Agv agv, ACS acs)
            {
                double minDistance = double.MaxValue;
                Station selStation = null;

                //대기 station을 돌며
                foreach (KeyValuePair<Station, Agv> pair in dicStation)
                {
                    //station과 agv의 bay 확인
                    bool iscontainsBay = false;
                    if (pair.Key.LstBay.Contains(agv.Bay))
                        iscontainsBay = true;

                    for (int i = 0; i < (pair.Key as IAgvStation).LstOCU().Count; i++)
                    {
                        OCU ocu = (pair.Key as IAgvStation).LstOCU()[i];
                        Station station = pair.Key;
                        if (ocu.LstAgv.Contains(agv) && station is AgvRailPoint && (station as AgvRailPoint).InLines.Count + (station as AgvRailPoint).OutLines.Count == 1 && ocu.LstAgv.Count > 1) // 양방향이고, 캐파 이상인 경우
                            iscontainsBay = false;
                    }

                    //대기 station이 비어있고 bay가 맞는 경우
                    if (pair.Value == null && iscontainsBay)
                    {
                        //agv와 대기 station 거리 계산
                        double dist = acs.CalDistanceAgvStation(agv, pair.Key);
                        //가장 짧은 거리 탐색을 위한 조건문
                        if (minDistance > dist)
                        {
                            selStation = pair.Key;
                            minDistance = dist;
                        }
                    }
                }
                //선택된 station 반환
                return selStation;
            }
            ";
            // Source text of an OCU entry rule with the same branches as IsOCUControl; IsOCUEnter
            // switches to ScriptFunction_OCUControl under the same condition.
            ScriptCode_OCUControl = @"
            using Logger;
            using Jalvatia.Geometry;
            using Jalvatia.Model.Base;
            using Simulation.Engine;
            using System;
            using System.Collections.Generic;
            using System.Linq;
            using static Jalvatia.Model.Base.SimResultDBManager;
            
            using static Jalvatia.Model.Base.ConsoleManager;
        
            /// <summary>
            /// OCU에 진입할 수 있는지 판단하는 함수
            /// </summary>
            /// <param name=""ocu"">OCU 객체</param>
            /// <param name=""agv"">진입하고자 하는 Agv</param>
            /// <returns>진입 유무</returns>
            public bool IsOCUControl(OCU ocu, Agv agv)
            {
                //ocu 내에 agv 대수 확인
                int validNum = 0;
                foreach (Agv v in ocu.LstAgv)
                {
                    validNum++;

                    if (v.ID == agv.ID && v.IsRest)
                        return true;
                }
                //이미 ocu에 agv가 있고
                if (ocu.LstAgv.Contains(agv))
                {
                    //예약에도 agv가 있는 경우
                    if (ocu.LstReservedAgv.Contains(agv))
                    {
                        //agv가 대기 중일 경우
                        if (agv.IsRest)
                        {
                            if (ocu.LstReservedAgv.First().ID == agv.ID && validNum < ocu.Capa)
                                return true;
                            else
                                return false;
                        }
                        else
                        {
                            Console.WriteLine(""Rest 도 아닌데 lstAgv 와 lstReservedAgv 모두 들어가 있으므로 에러"");
                            return false;
                        }
                    }
                    else
                        return true;
                }
                else // ocu내에 해당 agv 없는 경우
                {
                    //예약은 되어 있는 경우
                    if (ocu.LstReservedAgv.Contains(agv))
                    {
                        //예약 우선순위 && capa 여유있는 경우
                        if (ocu.LstReservedAgv.First().ID == agv.ID && validNum < ocu.Capa)
                            return true;
                    }
                    else
                    {
                        //예약 없고 capa 여유있는 경우
                        if (ocu.LstReservedAgv.Count == 0 && validNum < ocu.Capa)
                            return true;
                    }
                    return false;
                }
            }
            ";
            #endregion
        }
        
        /// <summary>
        /// Second stage of setup, run with the event calendar. The order matters: stations and AGVs
        /// must exist before ready vehicles are initialised and before per-AGV reservation lists
        /// are created, and the Dijkstra table must exist before SetNearStationId4JobSteal, which
        /// calls FindPath for every station pair.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            // Fills the rest-station maps, creates and places every AGV and adds each one to
            // _lstReadyVehicle; the loop over ready vehicles below depends on this.
            SetupReady();

            // Configured values are multiplied by 60, so a check interval setting of 5 gives a
            // spacing of 300 between deadlock checks.
            _deadlockCheckTime = ModelManager.Instance.ACS_Interval * 60;
            _deadlockStdTime = ModelManager.Instance.ACS_Standard * 60;

            #region CS Script
            // Line costs are set here, before the Dijkstra table is built a few lines below.
            if (ScriptFunction_RouteCost != null && ModelManager.Instance.IsScriptMode)
                ScriptFunction_RouteCost(LstAgvLine);
            else
                CalculateLineCost(LstAgvLine);
            #endregion


            List<TXNode> _lstAgvRailPoint = ModelManager.Instance.SimNodes.Values.Where(
                x => x is AgvRailPoint).ToList().ConvertAll(new Converter<SimNode, TXNode>(x => (TXNode)x));
            // FindPath reads CSharpDijkstra.DicCost for point-to-point costs and GetRouteList for
            // the points in between, so no route can be computed before this assignment.
            CSharpDijkstra = new CSharpDijkstra(_lstAgvRailPoint);

            // Runs a FindPath for every ordered pair of rail points and line stations, about n
            // squared path searches for n stations; it returns at once when job steal is off.
            SetNearStationId4JobSteal();

            #region 주기적으로 deadlock 걸린 애 찾는 Event Count
            // Every AGV placed by SetupReady is in _lstReadyVehicle at this point, so this hands
            // each AGV the event calendar.
            foreach (Vehicle readyVehilce in _lstReadyVehicle)
                ((Agv)readyVehilce).InitializeNode(evtCal);

            SimPort evtDeadlockPort = new SimPort((int)ACS.EX_PORT.CHECK_DEADLOCK);
            // First deadlock check one interval from now; InternalFunction schedules each
            // following check when the previous one fires.
            base.EvtCalendar.AddEvent(SimEngine.Instance.TimeNow + _deadlockCheckTime, this, evtDeadlockPort);
            #endregion

            #region TIMER 1800 시간은 임의로 지정한 값
            SimPort timerEvent = new SimPort((int)ACS.EX_PORT.TRAFFIC_SAVE);
            // Absolute time 1800 for the first traffic snapshot; InternalFunction then adds 1800
            // each time, giving snapshots at 1800, 3600, 5400 and so on.
            base.EvtCalendar.AddEvent((Time)1800, this, timerEvent);
            #endregion

            #region MD Check를 위한 Agv Res, OCU Res Dictionary 추가
            // One empty min-distance reservation list per AGV node. It must be created after
            // SetupReady, because GenAgv adds the AGVs to SimNodes there; CheckMinDistance and
            // AlarmArriveStation index this map by AGV ID without checking for the key.
            _dicMDAgvRes = new Dictionary<uint, List<uint>>();
            List<Agv> lstAgv = ModelManager.Instance.SimNodes.Values.Where(x => x is Agv).ToList().ConvertAll(new Converter<SimNode, Agv>(x => (Agv)x));
            foreach (Agv agv in lstAgv)
            {
                _dicMDAgvRes.Add(agv.ID, new List<uint>());
            }
            #endregion
        }

        #region 초기 처리 관련 함수들 (Set... 함수)
        /// <summary>
        /// For each rail point and line station, records every station reachable within
        /// _minDistanceStd along the rails, in either direction, with the distance at which it was
        /// reached. The station itself is stored at distance 0.
        /// </summary>
        void SetMinDistanceGroup()
        {
            _dicMDGroup = new Dictionary<uint, Dictionary<uint, double>>();

            List<Station> lstStation = ModelManager.Instance.SimNodes.Values.Where(x=>x is AgvRailPoint || x is AgvRailLineStation).ToList().ConvertAll(new Converter<SimNode, Station>(x => (Station)x));
            
            for (int i = 0; i < lstStation.Count; i++)
                _dicMDGroup.Add(lstStation[i].ID, new Dictionary<uint, double>());

            for (int i=0; i< lstStation.Count; i++)
            {
                List<uint> lstMDRes = new List<uint>();
                // lstMDRes is the visited list for this start only, so the groups of different
                // stations are built independently.
                GroupingMD(lstStation[i], lstStation[i], 0, ref lstMDRes);
            }

            // One queue per OCU of AGVs to be woken when AlarmOutFromOcu is called for that OCU.
            _dicMDOcuAgvRes = new Dictionary<uint, List<uint>>();
            List<OCU> lstOCU = ModelManager.Instance.SimNodes.Values.Where(x => x is OCU).ToList().ConvertAll(new Converter<SimNode, OCU>(x => (OCU)x));
            for (int i = 0; i < lstOCU.Count; i++)
                _dicMDOcuAgvRes.Add(lstOCU[i].ID, new List<uint>());
        }
        /// <summary>
        /// Depth-first walk from stdStation. A station already in lstGroupingID is skipped, so its
        /// recorded distance is that of the first path the walk reaches it by, which is not always
        /// the shortest one. Direction of travel is ignored: out-lines are followed forward and
        /// in-lines backward, and a branch stops when the running sum would exceed _minDistanceStd.
        /// </summary>
        void GroupingMD(Station stdStation, Station station, double sumLen, ref List<uint> lstGroupingID)
        {
            if (!lstGroupingID.Contains(station.ID))
            {
                lstGroupingID.Add(station.ID);

                _dicMDGroup[stdStation.ID].Add(station.ID, sumLen);

                if (station is AgvRailPoint)
                {
                    for(int i=0; i< (station as AgvRailPoint).OutLines.Count; i++)
                    {
                        AgvRailLine line = (station as AgvRailPoint).OutLines[i] as AgvRailLine;

                        // Going forward along an out-line, the next stop is the line's first
                        // station, or its end point if the line has none. This relies on
                        // LineStations being ordered by Length, the offset from the line's start
                        // point.
                        Station nextStation = line.LineStations.Count == 0 ? line.EndPoint : line.LineStations[0];

                        // A line station's Length is its offset from the line start, so the step
                        // to the first station equals that offset; a station at offset 800 on a
                        // 2000-long line is 800 away.
                        double length = line.LineStations.Count == 0 ? line.Length : line.LineStations[0].Length;

                        if (sumLen + length <= _minDistanceStd)
                        {
                            GroupingMD(stdStation, nextStation, sumLen + length, ref lstGroupingID);
                        }
                    }

                    for (int i = 0; i < (station as AgvRailPoint).InLines.Count; i++)
                    {
                        AgvRailLine line = (station as AgvRailPoint).InLines[i] as AgvRailLine;

                        // Going backward along an in-line from its end point, the next stop is the
                        // last line station, at line length minus its offset; on a 2000-long line
                        // with a last station at 1500, the step is 500.
                        Station nextStation = line.LineStations.Count == 0 ? line.StartPoint : line.LineStations.Last();

                        double length = line.LineStations.Count == 0 ? line.Length : line.Length - line.LineStations.Last().Length;

                        if (sumLen + length <= _minDistanceStd)
                        {
                            GroupingMD(stdStation, nextStation, sumLen + length, ref lstGroupingID);
                        }
                    }
                }
                else if(station is AgvRailLineStation)
                {
                    // For a line station, the neighbours on both sides come from its index: before
                    // is the previous station or the start point, next is the following station or
                    // the end point, and both gaps are offset differences.
                    AgvRailLineStation stationLine = station as AgvRailLineStation;
                    AgvRailLine line = (station as AgvRailLineStation).Line;
                    Station next = null;
                    double nextLength = 0;
                    Station before = null;
                    double beforeLength = 0;

                    for (int i=0; i< line.LineStations.Count; i++)
                    {
                        if (line.LineStations[i].ID == station.ID)
                        {
                            // Example: line length 5000, stations at 1000 and 3000, current
                            // station at 3000 (index 1). Before is the station at 1000 with gap
                            // 2000; next is the end point with gap 5000 - 3000 = 2000.
                            if (i == 0)
                            {
                                before = line.StartPoint;
                                beforeLength = stationLine.Length;
                            }
                            else
                            {
                                before = line.LineStations[i - 1];
                                beforeLength = stationLine.Length - before.Length;
                            }

                            if(i == line.LineStations.Count-1)
                            {
                                next = line.EndPoint;
                                nextLength = line.Length - stationLine.Length;
                                break;
                            }
                            else
                            {
                                next = line.LineStations[i + 1];
                                nextLength = next.Length - stationLine.Length;
                                break;
                            }
                        }
                    }

                    // Both neighbours are explored whatever the line's direction, since the group
                    // measures nearness rather than reachability.
                    if(sumLen + nextLength <= _minDistanceStd)
                    {
                        GroupingMD(stdStation, next, sumLen + nextLength, ref lstGroupingID);
                    }

                    if (sumLen + beforeLength <= _minDistanceStd)
                    {
                        GroupingMD(stdStation, before, sumLen + beforeLength, ref lstGroupingID);
                    }
                }

            }
        }

        public double GetDistance(PVector3 vec_1, PVector3 vec_2)
        {
            double dX = Math.Pow(vec_2.X - vec_1.X, 2);
            double dY = Math.Pow(vec_2.Y - vec_1.Y, 2);
            double dZ = Math.Pow(vec_2.Z - vec_1.Z, 2);
            double Distance = Math.Sqrt(dX + dY + dZ);
            return Distance;
        }

        /// <summary>
        /// 레일 객체의 cost 값 변경 가능, 경로 탐색시 적용
        /// </summary>
        /// <param name="lstLine"></param>
        public void CalculateLineCost(List<AgvRailLine> lstLine)
        {
            for (int i = 0; i < lstLine.Count; i++)
            {
                lstLine[i].Cost = lstLine[i].Length;
            }
        }
        /// <summary>
        /// OCU로 진입이 가능한지 판단하는 함수. 스크립트 모드이면 스크립트 함수를 사용.
        /// </summary>
        /// <param name="ocu"></param>
        /// <param name="agv"></param>
        /// <returns></returns>
        public bool IsOCUEnter(OCU ocu, Agv agv)
        {
            if (ScriptFunction_OCUControl != null && ModelManager.Instance.IsScriptMode)
                return ScriptFunction_OCUControl(ocu, agv);
            else
                return IsOCUControl(ocu, agv);
        }
        /// <summary>
        /// Decides whether agv may enter ocu. validNum counts AGVs already inside, and a resting
        /// agv that is already inside is let through at once. An agv outside is admitted if it is
        /// first in the reservation list with room left, or if nobody holds a reservation and there
        /// is room.
        /// </summary>
        public bool IsOCUControl(OCU ocu, Agv agv)
        {
            int validNum = 0;

            foreach (Agv v in ocu.LstAgv)
            {
                validNum++;

                if (v.ID == agv.ID && v.IsRest)
                    return true;
            }

            if (ocu.LstAgv.Contains(agv))
            {
                if (ocu.LstReservedAgv.Contains(agv))
                {
                    if (agv.IsRest)
                    {
                        if (ocu.LstReservedAgv.First().ID == agv.ID && validNum < ocu.Capa)
                            return true;
                        else
                            return false;
                    }
                    else
                    {
                        Console.WriteLine("Rest 도 아닌데 lstAgv 와 lstReservedAgv 모두 들어가 있으므로 에러");
                        return false;
                    }
                }
                else
                    return true;
            }
            else
            {
                if (ocu.LstReservedAgv.Contains(agv))
                {
                    // Example, agv outside with Capa 2 and one AGV inside (validNum 1):
                    // reservations [agv, x] admit it, while [x, agv] do not even though there is
                    // room.
                    if (ocu.LstReservedAgv.First().ID == agv.ID && validNum < ocu.Capa)
                        return true;
                }
                else
                {
                    // With no reservations at all, entry only needs free capacity: Capa 2 with 2
                    // AGVs inside gives validNum 2 and refuses entry.
                    if (ocu.LstReservedAgv.Count == 0 && validNum < ocu.Capa)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Stations must be registered before AGVs are placed, because PlaceStationProcess looks
        /// for free slots in the station maps; the AGV list is reported to ModelManager only after
        /// all AGVs have been created.
        /// </summary>
        public void SetupReady()
        {
            SetStations();
            SetAgv();
            AlarmGenAgv();
        }

        /// <summary>
        /// ready, standby, charge로 지정된 station 셋팅
        /// </summary>
        void SetStations()
        {
            // Only rail points and line stations take part: each gets an empty sub-goal queue and,
            // if typed CHARGER, READY or STANDBY, a free slot in the matching map. Stations of
            // other classes get no sub-goal queue, so lookups by their ID in those maps find
            // nothing.
            List<Station> _lstStation = ModelManager.Instance.SimNodes.Values.Where(x => x is Station).ToList().ConvertAll(new Converter<SimNode, Station>(x => (Station)x));

            foreach (Station station in _lstStation)
            {
                //rest position은 이런 Type 이어야함
                if (station is AgvRailLineStation || station is AgvRailPoint)
                {
                    _dicSubGoalByStation.Add(station.ID, new List<Agv>());
                    _dicSubGoalByStation_CHECK.Add(station.ID, new List<Agv>());

                    if (station.StationType.Equals(STATION_TYPE.CHARGER))
                    {
                        _dicChargeStations.Add(station, null);
                    }
                    else if (station.StationType.Equals(STATION_TYPE.READY))
                    {
                        _dicReadyStations.Add(station, null);
                    }
                    else if (station.StationType.Equals(STATION_TYPE.STANDBY))
                    {
                        _dicStandbyStations.Add(station, null);
                    }
                }
                else
                    continue;
            }
        }

        /// <summary>
        /// 모든 Agv 초기 처리
        /// </summary>
        void SetAgv()
        {
            // For every bay with a positive default count and road-type vehicles, looks up the
            // vehicle spec by type name and places that many AGVs. A spec with Capa 2 marks the
            // bay as two-armed, which DispatchCommands and CheckBothArms use for pairing commands.
            Dictionary<string, VehicleTypeSpec> dicVehicleTypeList = ModelManager.Instance.AGV_TypeList;

            foreach (BayInformation info in ModelManager.Instance.BayToInformation)
            {
                if (info.Default_Cnt > 0 && info.VehicleType == VEHICLE_POSITION.ROAD)
                {

                    VehicleTypeSpec spec = dicVehicleTypeList[info.TypeName];

                    if (spec.Capa == 2) _lstBayBothArms.Add(info.BayName);

                    PlaceAgvOnBay(info.BayName, info.Default_Cnt, spec, info.TypeName);
                }
            }

            _hashBayBothArms = new HashSet<string>(_lstBayBothArms);
        }

        /// <summary>
        /// bay에 주어진 수(numAgv)만큼 agv(spec type) 배치
        /// </summary>
        /// <param name="bay"></param>
        /// <param name="spec"></param>
        /// <param name="numAgv"></param>
        void PlaceAgvOnBay(string bay, uint numAgv, VehicleTypeSpec spec, string typeName)
        {
            for (int i = 0; i < numAgv; i++)
            {
                PlaceStationProcess(bay, spec, bay + "Bay_AGV_" + (i + 1), typeName);
            }
        }

        /// <summary>
        /// Puts one new AGV on the first free station of its bay, trying READY slots, then STANDBY,
        /// then chargers. The AGV starts resting and ready, is entered into the station's OCUs and
        /// is put at the head of the station's sub-goal queue. When no slot is free anywhere, only
        /// a console message is written and no AGV is created.
        /// </summary>
        void PlaceStationProcess(string bay, VehicleTypeSpec spec, string name, string typeName)
        {
            #region ready 에 agv 배치
            // Iterates a copy of the entries because the slot is written inside the loop.
            foreach (KeyValuePair<Station, Agv> pair in _dicReadyStations.ToList())
            {
                if (pair.Value == null && pair.Key.LstBay.Contains(bay))
                {
                    Agv newAgv = GenAgv(bay, pair.Key, spec, name, typeName);
                    newAgv.MeshColor = spec.Color;
                    newAgv.SetRest(true);
                    _lstAgv.Add(newAgv);
                    AddReadyAgv(newAgv);

                    _dicReadyStations[pair.Key] = newAgv;

                    // Entering the OCUs and claiming the station at index 0 make the placed AGV
                    // count as occupying both, so later arrivals queue behind it.
                    PlaceAgvInOcu(newAgv, pair.Key);
                    PlaceAgvStaion(newAgv, pair.Key);
                    return;
                }
            }
            #endregion

            #region standby 에 agv 배치
            foreach (KeyValuePair<Station, Agv> pair in _dicStandbyStations.ToList())
            {
                if (pair.Value == null && pair.Key.LstBay.Contains(bay))
                {
                    Agv newAgv = GenAgv(bay, pair.Key, spec, name, typeName);
                    newAgv.MeshColor = spec.Color;
                    newAgv.SetRest(true);
                    _lstAgv.Add(newAgv);
                    AddReadyAgv(newAgv);

                    _dicStandbyStations[pair.Key] = newAgv;

                    PlaceAgvInOcu(newAgv, pair.Key);
                    PlaceAgvStaion(newAgv, pair.Key);
                    return;
                }
            }
            #endregion

            #region charger 에 agv 배치
            // An AGV placed on a charger is only recorded in the charge map; charging itself is
            // not started here.
            foreach (KeyValuePair<Station, Agv> pair in _dicChargeStations.ToList())
            {
                if (pair.Value == null && pair.Key.LstBay.Contains(bay))
                {
                    Agv newAgv = GenAgv(bay, pair.Key, spec, name, typeName);
                    newAgv.MeshColor = spec.Color;
                    newAgv.SetRest(true);

                    _lstAgv.Add(newAgv);
                    AddReadyAgv(newAgv);

                    _dicChargeStations[pair.Key] = newAgv;

                    PlaceAgvInOcu(newAgv, pair.Key);
                    PlaceAgvStaion(newAgv, pair.Key);
                    return;
                }
            }
            #endregion
            Console.WriteLine("부족");
        }

        /// <summary>
        /// 주어진 station 으로 agv 생성
        /// </summary>
        /// <param name="bay"></param>
        /// <param name="station"></param>
        /// <param name="spec"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        Agv GenAgv(string bay, Station station, VehicleTypeSpec spec, string name, string TypeName)
        {
            uint newAgvID = ModelManager.Instance.GetNodeAbleMinID;
            AgvRailLine newAgvLine = null;
            double d = 0;

            if (station is AgvRailPoint)
            {
                if ((station as AgvRailPoint).InLines.Count > 0)
                {
                    newAgvLine = (station as AgvRailPoint).InLines[0] as AgvRailLine;
                    d = newAgvLine.Length;
                }
                else if ((station as AgvRailPoint).OutLines.Count > 0)
                {
                    newAgvLine = (station as AgvRailPoint).OutLines[0] as AgvRailLine;
                    d = 0;
                }
            }
            else
            {
                newAgvLine = (station as AgvRailLineStation).Line;
                d = station.Length;
            }

            Agv newAgv = new Agv(newAgvID, this, name, spec.Speed, spec.AccSpeed, spec.CrabSpeed
                                , spec.CrabAccSpeed, spec.LoadingTime, spec.UnLoadingTime, spec.RotationSpeed, d, newAgvLine, bay
                                , spec.isTwin, spec.AvailableMTBF, spec.Dist_Mttf, spec.Dist_Mttr, spec.Turn, (int)spec.Capa
                                , reverseSpeed: spec.ReverseSpeed, reverseCrabSpeed: spec.ReverseCrabSpeed
                                ,minDistance: spec.MinDistance,vehicleLoadLogic: spec.VehicleLoadLogic, vehicleType: spec.VehicleType
                                , decSpeed: spec.DecSpeed, width: spec.VehicleSize.Width,  depth: spec.VehicleSize.Depth, height: spec.VehicleSize.Height
                                );
            newAgv.TypeName = TypeName;
            newAgv.AccCurveSpeed = spec.AccCurveSpeed;
            newAgv.DecCurveSpeed = spec.DecCurveSpeed;
            newAgv.CurveSpeed = spec.Curve;
            newAgv.CrabDecSpeed = spec.CrabDecSpeed;
            _dicSubGoalByAGV.Add(newAgv.ID, new List<Station>());

            newAgv.LayerName = station.LayerName;
            newAgv.Layer = Convert.ToInt32(station.LayerName);
            // One-way lines are marked forward; two-way lines are not.
            newAgvLine.IsForward = !newAgvLine.IsTwoWay;

            // Registering the AGV in SimNodes is what lets InitializeNode later find it when
            // building per-AGV reservation lists.
            ModelManager.Instance.AddNode(newAgv);
            return newAgv;
        }

        void AlarmGenAgv()
        {
            List<SimNode> lstAgv = _lstAgv.Cast<SimNode>().ToList();

            ModelManager.Instance.CompleteGenAgv(lstAgv);
        }

        /// <summary>
        /// Agv를 Ocu 내부로 이동
        /// </summary>
        /// <param name="agv"></param>
        /// <param name="station"></param>
        void PlaceAgvInOcu(Agv agv, Station station)
        {
            foreach (OCU ocu in ((IAgvStation)station).LstOCU())
            {
                ocu.EnterProcess(SimEngine.Instance.TimeNow, agv);
            }
        }
        void PlaceAgvStaion(Agv agv, Station station)
        {
            // Index 0 puts the AGV first in both its own sub-goal list and the station's queue, so
            // it holds the station ahead of any AGV that queues later.
            AddSubGoalAgv(agv, station, 0);
            AddSubGoalStation(station, agv, 0);
        }

        #endregion

        /// <summary>
        /// 주어진 station A에서 B까지 최단거리로 이동할 수 있는 station을 반환
        /// </summary>
        /// <param name="fromS"></param>
        /// <param name="toS"></param>
        /// <param name="lstLine"></param>
        /// <returns></returns>
        public override List<Station> FindPath(Station fromS, Station toS, ref List<TransportLine> lstLine, ref double refCost)
        {
            List<Station> lstStation = new List<Station>();
            List<Tuple<AgvRailPoint, double, List<AgvRailLineStation>>> lstStartAgvRailPoint_n_Dis = new List<Tuple<AgvRailPoint, double, List<AgvRailLineStation>>>();
            List<Tuple<AgvRailPoint, double, List<AgvRailLineStation>>> lstEndAgvRailPoint_n_Dis = new List<Tuple<AgvRailPoint, double, List<AgvRailLineStation>>>();

            // Same station: the path is that station alone with cost 0, and lstLine gets one line
            // it lies on: an out-line of a point first, else an in-line, or the station's own
            // line.
            if (fromS == toS)
            {
                lstStation.Add(fromS);

                if (fromS is AgvRailPoint)
                {
                    //재고 포인트의 경우 
                    if ((fromS as AgvRailPoint).OutLines.Count > 0)
                        lstLine.Add((fromS as AgvRailPoint).OutLines.First());
                    else
                        lstLine.Add((fromS as AgvRailPoint).InLines.First());
                }
                else
                {
                    lstLine.Add((fromS as AgvRailLineStation).Line);
                }

                refCost = 0;

                return lstStation;
            }

            // A rail point is its own start candidate at offset 0.
            if (fromS is AgvRailPoint)
            {
                lstStartAgvRailPoint_n_Dis.Add(new Tuple<AgvRailPoint, double, List<AgvRailLineStation>>(fromS as AgvRailPoint, 0, new List<AgvRailLineStation>()));
            }
            else
            {
                // A line station can leave toward the end point at cost line length minus its
                // offset, and on a two-way line also toward the start point at cost equal to its
                // offset. Each candidate carries the stations passed, in travel order and
                // including fromS. Example: two-way line of length 5000 with stations at 1200
                // (fromS) and 3000: start point costs 1200 via [1200], end point costs 3800 via
                // [1200, 3000].
                AgvRailLine line = (fromS as AgvRailLineStation).Line;

                if (line.IsTwoWay)
                {
                    lstStartAgvRailPoint_n_Dis.Add(new Tuple<AgvRailPoint, double, List<AgvRailLineStation>>(line.StartPoint as AgvRailPoint, fromS.Length, new List<AgvRailLineStation>()));
                    for (int i = line.LineStations.Count - 1; i >= 0; i--)
                    {
                        if (fromS.Length >= line.LineStations[i].Length)
                        {
                            lstStartAgvRailPoint_n_Dis.Last().Item3.Add(line.LineStations[i] as AgvRailLineStation);
                        }
                    }
                }

                lstStartAgvRailPoint_n_Dis.Add(new Tuple<AgvRailPoint, double, List<AgvRailLineStation>>(line.EndPoint as AgvRailPoint, line.Length - fromS.Length, new List<AgvRailLineStation>()));
                for (int i = 0; i < line.LineStations.Count; i++)
                {
                    if (fromS.Length <= line.LineStations[i].Length)
                    {
                        lstStartAgvRailPoint_n_Dis.Last().Item3.Add(line.LineStations[i] as AgvRailLineStation);
                    }
                }
            }

            // Target candidates mirror the start: the line's start point at cost equal to toS's
            // offset, with stations ascending up to toS, and on a two-way line also the end point
            // at cost length minus offset, with stations descending to toS. Each list is in travel
            // order from the candidate point to toS.
            if (toS is AgvRailPoint)
            {
                lstEndAgvRailPoint_n_Dis.Add(new Tuple<AgvRailPoint, double, List<AgvRailLineStation>>(toS as AgvRailPoint, 0, new List<AgvRailLineStation>()));
            }
            else
            {
                AgvRailLine line = (toS as AgvRailLineStation).Line;

                if (line.IsTwoWay)
                {
                    lstEndAgvRailPoint_n_Dis.Add(new Tuple<AgvRailPoint, double, List<AgvRailLineStation>>(line.EndPoint as AgvRailPoint, line.Length - toS.Length, new List<AgvRailLineStation>()));
                    for (int i = line.LineStations.Count - 1; i >= 0; i--)
                    {
                        if (toS.Length <= line.LineStations[i].Length)
                        {
                            lstEndAgvRailPoint_n_Dis.Last().Item3.Add(line.LineStations[i] as AgvRailLineStation);
                        }
                    }
                }

                lstEndAgvRailPoint_n_Dis.Add(new Tuple<AgvRailPoint, double, List<AgvRailLineStation>>(line.StartPoint as AgvRailPoint, toS.Length, new List<AgvRailLineStation>()));
                for (int i = 0; i < line.LineStations.Count; i++)
                {
                    if (toS.Length >= line.LineStations[i].Length)
                    {
                        lstEndAgvRailPoint_n_Dis.Last().Item3.Add(line.LineStations[i] as AgvRailLineStation);
                    }
                }
            }

            /****한 라인인 경우 최단 경로 길이 확인****/
            if (fromS is AgvRailLineStation && toS is AgvRailLineStation && (fromS as AgvRailLineStation).Line.ID == (toS as AgvRailLineStation).Line.ID)
            {
                AgvRailLine line = (fromS as AgvRailLineStation).Line;

                if (line.IsTwoWay)
                {
                    if (fromS.Length < toS.Length)
                    {
                        foreach (Station station in line.LineStations)
                        {
                            if (station.Length >= fromS.Length && station.Length <= toS.Length)
                                lstStation.Add(station);
                        }
                    }
                    else
                    {
                        for (int i = line.LineStations.Count - 1; i >= 0; i--)
                        {
                            Station station = line.LineStations[i];

                            if (station.Length <= fromS.Length && station.Length >= toS.Length)
                                lstStation.Add(station);
                        }
                    }

                    refCost = Math.Abs(fromS.Length - toS.Length);
                    lstLine.Add(line);
                    return lstStation;
                }
                else
                {
                    if (fromS.Length < toS.Length)
                    {
                        foreach (Station station in line.LineStations)
                        {
                            if (station.Length >= fromS.Length && station.Length <= toS.Length)
                                lstStation.Add(station);
                        }

                        refCost = toS.Length - fromS.Length;
                        lstLine.Add(line);
                        return lstStation;
                    }
                }
            }

            // Tries every start/end candidate pair; cost is the Dijkstra cost between the two
            // points plus both offsets, so a point cost of 2000 with offsets 1200 and 500 totals
            // 3700.
            double minCost = double.MaxValue;
            int minStartIdx = -1;
            int minEndIdx = -1;
            for (int i = 0; i < lstStartAgvRailPoint_n_Dis.Count; i++)
            {
                for (int j = 0; j < lstEndAgvRailPoint_n_Dis.Count; j++)
                {
                    Tuple<AgvRailPoint, double, List<AgvRailLineStation>> start = lstStartAgvRailPoint_n_Dis[i];
                    Tuple<AgvRailPoint, double, List<AgvRailLineStation>> end = lstEndAgvRailPoint_n_Dis[j];

                    double cost = CSharpDijkstra.DicCost[start.Item1.ID][end.Item1.ID] + start.Item2 + end.Item2;
                    if (cost < minCost)
                    {
                        minCost = cost;
                        minStartIdx = i;
                        minEndIdx = j;
                    }
                }
            }

            refCost = minCost;
            // If no pair costs less than double.MaxValue, none is chosen: an empty list is
            // returned and refCost stays at double.MaxValue.
            if(minStartIdx == -1)
                return new List<Station>();

            double routeCost =0;
            // The chosen pair's point sequence is then expanded one step at a time.
            List<TXNode> lstAgvRailPoint = CSharpDijkstra.GetRouteList(lstStartAgvRailPoint_n_Dis[minStartIdx].Item1, lstEndAgvRailPoint_n_Dis[minEndIdx].Item1, ref routeCost);

            for (int i = 0; i < lstAgvRailPoint.Count - 1; i++)
            {
                AgvRailPoint temp1 = lstAgvRailPoint[i] as AgvRailPoint;
                AgvRailPoint temp2 = lstAgvRailPoint[i + 1] as AgvRailPoint;

                lstStation.Add(temp1);

                // For each step a forward out-line to the next point is preferred, with its
                // stations added in ascending order; otherwise an in-line coming from the next
                // point is taken in reverse, with its stations added in descending order so the
                // list still follows travel direction.
                bool findLine = false;
                foreach (TransportLine line in temp1.OutLines)
                {
                    if (line.EndPoint.ID == temp2.ID)
                    {
                        lstLine.Add(line);

                        foreach (Station station in line.LineStations)
                        {
                            lstStation.Add(station);
                        }
                        findLine = true;
                        break;
                    }
                }
                if (!findLine)
                {
                    foreach (TransportLine line in temp1.InLines)
                    {
                        if (line.StartPoint.ID == temp2.ID)
                        {
                            lstLine.Add(line);

                            for (int j = line.LineStations.Count - 1; j >= 0; j--)
                            {
                                lstStation.Add(line.LineStations[j]);
                            }
                            break;
                        }
                    }
                }
            }
            // The loop adds only the first point of each step, so the final rail point is added
            // here.
            lstStation.Add(lstAgvRailPoint.Last() as Station);

            // The start candidate's passed stations go in front. Its line is inserted first unless
            // the route already begins with that line, and the stations are inserted in reverse so
            // they keep their travel order.
            if (lstStartAgvRailPoint_n_Dis[minStartIdx].Item3.Count > 0)
            {
                if (lstLine.Count == 0 || (lstLine.Count > 0 && lstLine.First().ID != lstStartAgvRailPoint_n_Dis[minStartIdx].Item3.First().Line.ID))
                {
                    lstLine.Insert(0, lstStartAgvRailPoint_n_Dis[minStartIdx].Item3.First().Line);
                }
                for (int i = lstStartAgvRailPoint_n_Dis[minStartIdx].Item3.Count - 1; i >= 0; i--)
                {
                    lstStation.Insert(0, lstStartAgvRailPoint_n_Dis[minStartIdx].Item3[i]);
                }
            }

            // The end candidate's line and its stations up to toS are appended last.
            if (lstEndAgvRailPoint_n_Dis[minEndIdx].Item3.Count > 0)
            {
                lstLine.Add(lstEndAgvRailPoint_n_Dis[minEndIdx].Item3.First().Line);
                lstStation.AddRange(lstEndAgvRailPoint_n_Dis[minEndIdx].Item3);

            }

            return lstStation;
        }

        /// <summary>
        /// Cost only; it is double.MaxValue when FindPath chooses no pair.
        /// </summary>
        public double getCost(Station fromS, Station toS)
        {
            List<TransportLine> _lstline = new List<TransportLine>();
            double cost = double.MaxValue;
            FindPath(fromS, toS, ref _lstline, ref cost);
            return cost;
        }

        #region Job Steal 관련 함수들
        /// <summary>
        /// Precomputes, for each rail point or line station, the stations whose FindPath cost from
        /// it is within JobStealInfo.SearchLen. The relation follows travel cost from the key
        /// station, so on one-way lines it can differ between the two directions. Nothing is built
        /// when job steal info is absent or disabled, and CheckJobStealTest then returns before
        /// reading the map.
        /// </summary>
        private void SetNearStationId4JobSteal()
        {
            if (ModelManager.Instance.JobStealInfo == null || !ModelManager.Instance.JobStealInfo.BJobSteal)
                return;

            List<Station> lstStation = ModelManager.Instance.SimNodes.Values.Where(x => x is Station).ToList().ConvertAll(new Converter<SimNode, Station>(x => (Station)x));

            for (int i = 0; i < lstStation.Count; i++)
            {
                Station stdS = lstStation[i];

                if (!(stdS is AgvRailPoint) && !(stdS is AgvRailLineStation))
                    continue;

                _dicNearId4JobSteal.Add(stdS.ID, new List<uint>());

                for (int j = 0; j < lstStation.Count; j++)
                {
                    Station goalS = lstStation[j];

                    if (!(goalS is AgvRailPoint) && !(goalS is AgvRailLineStation))
                        continue;

                    if (stdS.ID != goalS.ID)
                    {
                        double retLen = double.MaxValue;
                        List<TransportLine> lstTransportLine = new List<TransportLine>();
                        FindPath(stdS, goalS, ref lstTransportLine, ref retLen);

                        if (retLen <= ModelManager.Instance.JobStealInfo.SearchLen)
                        {
                            _dicNearId4JobSteal[stdS.ID].Add(goalS.ID);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// An idle AGV goes straight back to the ready list with no command.
        /// </summary>
        public void AlarmIdle(Agv agv, Time simTime)
        {
            SetAgvReady(agv);
        }

        /// <summary>
        /// An AGV already in the list is ignored, so repeated calls cannot duplicate it.
        /// </summary>
        public void AddReadyAgv(Agv agv)
        {
            if (!_lstReadyVehicle.Contains(agv))
                _lstReadyVehicle.Add(agv);
        }

        public override void TrafficSave()
        {
            foreach (AgvRailLine item in lstAgvLine)
            {
                item.TrafficSave();
            }
        }
        /// <summary>
        /// Handles events this ACS posts to itself. Exceptions are caught and logged, so a failure
        /// in one event does not propagate out of this handler.
        /// </summary>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.InternalFunction(simTime, port);

                switch (port.PortType)
                {
                    case (int)ACS.EX_PORT.TRAFFIC_SAVE:
                        {
                            // The next snapshot is scheduled before TrafficSave runs, so an
                            // exception during saving still leaves the 1800-step cycle going.
                            SimPort timerEvent = new SimPort((int)ACS.EX_PORT.TRAFFIC_SAVE);
                            base.EvtCalendar.AddEvent(simTime + 1800, this, timerEvent);

                            TrafficSave();
                        }
                        break;
                    case (int)ACS.EX_PORT.TO_OUTPORT:
                        {
                            // Relays a wake-up to the node carried by the port; in this class
                            // AddEvent queues these with an AGV, from CheckSubGoalAboutRest and
                            // DeleteSubGoalStation.
                            SimPort evtToOutPort = new SimPort((int)Agv.EX_PORT.TO_OUTPORT);
                            port.FromNode.ExternalFunction(simTime, evtToOutPort);
                        }
                        break;
                    case (int)ACS.IN_PORT.DISPATCH:
                        DispatchCommands(simTime);
                        break;
                    case (int)ACS.EX_PORT.CHECK_DEADLOCK:
                        {
                            // Checks every AGV, then schedules the next check one interval after
                            // the current engine time.
                            CheckNAlarmDeadlock(simTime);

                            SimPort evtDeadlockPort = new SimPort((int)ACS.EX_PORT.CHECK_DEADLOCK);
                            base.EvtCalendar.AddEvent(SimEngine.Instance.TimeNow + _deadlockCheckTime, this, evtDeadlockPort);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }
        /// <summary>
        /// Outside requests only trigger dispatching; other port types are left to the base class.
        /// </summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.ExternalFunction(simTime, port);

                switch (port.PortType)
                {
                    case (int)ACS.EX_PORT.DISPATCH:
                        DispatchCommands(simTime);
                        break;
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }
        /// <summary>
        /// Each AGV decides for itself through IsSolveDeadlock; the ACS only drives the period.
        /// </summary>
        void CheckNAlarmDeadlock(Time simTime)
        {
            foreach (Agv agv in _lstAgv)
            {
                agv.IsSolveDeadlock(simTime);
            }
        }
        /// <summary>
        /// VSubCS 에서 상속
        /// ready 상태의 agv들이 배정받지 못한 대기 command들을 agv에게 assign하는 함수 
        /// 대기 command들 중 가장 할당값이 큰 command를 기준으로 그 command의 load station에서 가장 가까운 ready agv를 골라 assign 
        /// </summary>
        /// <param name="simTime"></param>
        public override void DispatchCommands(Time simTime)
        {
            // Nothing can be assigned without a ready vehicle.
            if (_lstReadyVehicle.Count == 0) return;

            List<VCommand> assignCommands = GetAssignableCommand(simTime);

            // At most 500 commands are considered per call. If a command's load station belongs to
            // a two-armed bay and a busy AGV there can take it as a second job, it is attached to
            // that AGV; otherwise the nearest suitable ready AGV is chosen and AssignCommand runs.
            for (int i = 0; i < assignCommands.Count && i < 500; i++)
            {
                VCommand cmd = assignCommands[i];

                AgvCommand agvCmd = cmd as AgvCommand;

                List<string> lstBay = agvCmd.StartNode.LstBay;
                bool IsBothArms = false;
                string tempBay = string.Empty;

                // Only the first two-armed bay in the load station's bay list is used for pairing.
                for (int j = 0; j < lstBay.Count; j++)
                {
                    string bay = lstBay[j];

                    if (_hashBayBothArms.Contains(bay))
                    {
                        IsBothArms = true;
                        tempBay = bay;
                        break;
                    }
                }

                if (IsBothArms)
                {
                    Agv agv = CheckBothArms(agvCmd, tempBay);

                    if (agv != null)
                    {
                        AssignCommand4BothArms(simTime, agvCmd, agv);
                        continue;
                    }
                }

                Vehicle vehicle = SelectOptimalVehicle(simTime, cmd);

                if (vehicle != null)
                {
                    AssignCommand(simTime, cmd, vehicle);
                }
            }
        }

        /// <summary>
        /// Looks among all AGVs, not only ready ones, for one in the given two-armed bay that is
        /// busy on a JOB, has no second command and carries nothing yet, and whose current
        /// command's load and unload stations are close enough to the new one's; the first such AGV
        /// is returned.
        /// </summary>
        Agv CheckBothArms(AgvCommand cmd, string bay)
        {
            for(int i=0; i<_lstAgv.Count; i++)
            {
                Agv tempAgv = _lstAgv[i];

                if (_lstBayBothArms.Contains(_lstAgv[i].Bay) && cmd.StartNode.LstBay.Contains(tempAgv.Bay))
                {
                    if (bay != _lstAgv[i].Bay)
                        continue;

                    if (_lstAgv[i].IsBusy && _lstAgv[i].Command.CmdType.Equals(COMMAND_TYPE.JOB) && _lstAgv[i].SecondCmd == null && _lstAgv[i].EnteredEntities.Count == 0)
                    {
                        if (CheckLength4BothArms(((AgvCommand)(_lstAgv[i].Command)), cmd))
                            return _lstAgv[i];
                    }
                }
            }

            return null;
        }

        bool CheckLength4BothArms(AgvCommand firstCmd, AgvCommand secondCmd)
        {
            // Example with _startDistance 500 and _endDistance 800: load stations 300 apart and
            // unload stations 900 apart fail, because both gaps must be within their limits.
            double startLength, endLength;

            startLength = Jalvatia.Geometry.PVector3.Distance(firstCmd.StartNode.PosVec3, secondCmd.StartNode.PosVec3);
            endLength = Jalvatia.Geometry.PVector3.Distance(firstCmd.EndNode.PosVec3, secondCmd.EndNode.PosVec3);

            if (startLength <= _startDistance && endLength <= _endDistance)
                return true;

            return false;
        }

        /// <summary>
        /// Attaches the command as the AGV's second job and records assignment times. If the second
        /// job's load station lies on the current route before its last station, the two commands
        /// are swapped so the AGV loads that one first, its route is recalculated to the new first
        /// load station, and the route-change flag makes CheckChangeRoute reconcile sub-goals at
        /// the next move check.
        /// </summary>
        void AssignCommand4BothArms(Time simTime, AgvCommand command, Agv agv)
        {
            #region AssignCommandProcess

            command.AssignedDateTime = SimEngine.Instance.TimeNow;
            command.AssignedTime = simTime;

            // The command is added to the waiting set only if it is not already there, so it is
            // not listed twice.
            if (!this._dicWaitingCommand.ContainsKey(command.Id))
                AddWaitingCommand(simTime, command);

            command.GetVehicle = agv;
            agv.SecondCmd = command;

            if (IsCommandChange(agv, true))
            {
                Command temp;

                temp = agv.Command as AgvCommand;

                agv.Command = agv.SecondCmd;

                agv.SecondCmd = temp as AgvCommand;

                agv.CandidateRoute = CalRoute(agv, agv.Command.StartNode);

                agv.Destination = agv.Command.StartNode;
                agv.Route = agv.CandidateRoute;

                agv.SetChangeRoute(true);
            }
            #endregion
        }

        /// <summary>
        /// 대기중인 커맨드에 대해서 우선순위 기대값 설정
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="assignCommandList"></param>
        protected override void CalculateCommandScheduleCost(Time simTime, List<VCommand> assignCommandList)
        {
            #region Script Start
            if (ScriptFunction_CmdScheduleCost != null && ModelManager.Instance.IsScriptMode)
                ScriptFunction_CmdScheduleCost(simTime, assignCommandList);
            else
                ScriptCalCmdScheduleCost(simTime, assignCommandList);
            #endregion               
        }

        /// <summary>
        /// Schedule cost is priority plus whole seconds waited since activation, both weighted 1.
        /// Math.Round rounds halves to even, so priority 5 after 12.6 s gives 18 and after 12.5 s
        /// gives 17.
        /// </summary>
        public void ScriptCalCmdScheduleCost(Time simTime, List<VCommand> assignCommandList)
        {
            double priorityWeight = 1;  //Command priority weight
            double queuedTimeWeight = 1;//Command queued time weight, 대기한 시간을 이용하여 가중치를 줄 수 있다.
            for (int i = 0; i < assignCommandList.Count; i++)
            {
                assignCommandList[i].ScheduleCost = assignCommandList[i].Priority * priorityWeight
                                                    + Math.Round((simTime - assignCommandList[i].ActivatedTime).TotalSeconds) * queuedTimeWeight;
            }
        }
        #region IDLE 관련

        /// <summary>
        /// Tells whether the second command's load station (toLoad) or unload station appears on
        /// the current route before its final station. Route [S0, S1, S2, S3] with that station at
        /// S1 returns true; at S3, the route's end, it returns false.
        /// </summary>
        bool IsCommandChange(Agv agv, bool toLoad)
        {
            Command firstCmd = agv.Command;
            AgvCommand secondCmd = agv.SecondCmd;

            if (toLoad)
            {
                for (int i = 0; i < agv.LstRouteStation.Count; i++)
                {
                    if (agv.LstRouteStation[i].ID == secondCmd.StartNode.ID)
                    {
                        if (i < agv.LstRouteStation.Count - 1)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < agv.LstRouteStation.Count; i++)
                {
                    if (agv.LstRouteStation[i].ID == secondCmd.EndNode.ID)
                    {
                        if (i < agv.LstRouteStation.Count - 1)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// AGV가 대기 상태일 때, 어디에 대기 할지 결정하는 함수
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        void IdleProcess(Time simTime, Agv agv)
        {
            // AssignToStation decides on a rest or charge station from the battery state and the
            // command just held.
            AssignToStation(simTime, agv, agv.Command);
        }


        /// <summary>
        /// Adds the AGV to the ready list, marks it idle and clears its command, so the next
        /// DispatchCommands can pick it.
        /// </summary>
        void SetAgvReady(Agv agv)
        {
            AddReadyAgv(agv);
            agv.SetIdle();
            agv.Command = null;
        }

        /// <summary>
        /// The AGV leaves the ready list first so DispatchCommands cannot hand it another job; then
        /// it is routed to the stolen command's load station and ProcessCommand starts it moving.
        /// </summary>
        void AssignStealCommand(Time simTime, AgvCommand cmd, Agv agv)
        {
            _lstReadyVehicle.Remove(agv);

            agv.CandidateRoute = CalRoute(agv, cmd.StartNode);
            agv.Destination = cmd.StartNode;

            agv.Route = agv.CandidateRoute;
            agv.Command = cmd;
            cmd.GetVehicle = agv;

            ProcessCommand(simTime, cmd);

        }
        /// <summary>
        /// Chooses the ready AGV with the smallest path cost to the command's load station. An AGV
        /// is skipped if it is failed, busy, rotating or transferring; lacks the bay of the load or
        /// unload station; has a NoSendGoal station first on its route; occupies, or has sub-goals
        /// on, an OCU the load station belongs to; or is at path cost exactly 0.
        /// </summary>
        protected override Vehicle SelectOptimalVehicle(Time simTime, VCommand command)
        {
            double minC = double.MaxValue;
            Vehicle minV = null;
            Station loadS = command.StartNode, unloadS = command.EndNode;

            List<OCU> lstOCULoadS = ((IAgvStation)loadS).LstOCU();

            // i holds the last index, set once, and j runs from 0 to it, so this is an ordinary
            // pass over the list as it was when the loop began.
            for (int i = LstReadyVehicle.Count - 1, j = 0; j <= i; j++)
            {
                Agv readyAgv = LstReadyVehicle[j] as Agv;

                if (readyAgv.IsFailure || readyAgv.IsBusy || readyAgv.IsRotating || readyAgv.IsTransfering)
                    continue;

                if (!IsContainsBay(loadS, readyAgv.Bay) || !IsContainsBay(unloadS, readyAgv.Bay))
                    continue;

                // LstRouteStation[0] is indexed directly, so each ready AGV is expected to have at
                // least one route station.
                if (((IAgvStation)readyAgv.LstRouteStation[0]).NoSendGoal())
                    continue;

                //OCUStart 에 겹치는거 빼오거나,  OCUStart 겹치는게 없거나
                if (readyAgv.LstOccupiedOCU.Count > 0 && IsOverlapOCU(lstOCULoadS, readyAgv.LstOccupiedOCU) == true)
                    continue;

                bool continueFlag = false;
                foreach (Station station in readyAgv.LstSubGoalStation)
                {
                    if (!(station is IAgvStation))
                        continue;

                    List<OCU> lstOCUInSubGoal = (station as IAgvStation).LstOCU();

                    if (IsOverlapOCU(lstOCUInSubGoal, lstOCULoadS))
                    {
                        continueFlag = true;
                        break;
                    }
                }

                if (continueFlag)
                    continue;

                double dist = CalDistanceAgvCmd(readyAgv, command);
                // FindPath gives cost 0 when the AGV's current station is the load station itself,
                // so such an AGV is passed over here.
                if (dist == 0) continue;

                // 최소 거리 찾기
                if (dist < minC)
                {
                    minC = dist;
                    minV = readyAgv;
                }
            }

            if (minV != null)
            {
                Agv agv = minV as Agv;
                // The chosen AGV's current command, such as a rest command, is closed in the
                // completed list unless it already has a completion time; then the route to the
                // load station is computed and set as its destination.
                StopProcessingCmd(simTime, agv.Command as AgvCommand);

                Station curLS = agv.LstRouteStation[0];
                agv.CandidateRoute = CalRoute(agv, loadS);

                agv.Destination = loadS;
                return agv;
            }

            return null;
        }

        /// <summary>
        /// 스테이션이 주어진 bay 정보를 가지고 있는지 확인하는 함수
        /// </summary>
        /// <param name="station"></param>
        /// <param name="bay"></param>
        /// <returns></returns>
        public bool IsContainsBay(Station station, string bay)
        {
            return station.LstBay.Contains(bay);
        }

        /// <summary>
        /// Path cost from where the AGV is now to the command's load station. The station under the
        /// AGV's animated position is used; when it is between stations, the first route station
        /// other than CurStation, the one ahead, is used instead.
        /// </summary>
        double CalDistanceAgvCmd(Agv agv, VCommand command)
        {
            double curPos = agv.ModifyPos4Ani(SimEngine.Instance.TimeNow);
            Station curStation = agv.GetCurStation(curPos);

            if (curStation == null)
            {
                for (int lIndex = 0; lIndex < agv.LstRouteStation.Count; lIndex++)
                {
                    if (agv.CurStation.ID != agv.LstRouteStation[lIndex].ID)
                    {
                        curStation = agv.LstRouteStation[lIndex];
                        break;
                    }
                }
            }

            double retLen = double.MaxValue;
            List<TransportLine> retTransportLine = new List<TransportLine>();
            FindPath(curStation, command.StartNode, ref retTransportLine, ref retLen);
            return retLen;
        }

        /// <summary>
        /// JobSteal, 즉 작업 회수가 가능한지 체크하는 함수
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        /// <returns></returns>
        bool CheckJobSteal(Time simTime, Agv agv)
        {
            // Job steal only runs when configured and enabled.
            if (ModelManager.Instance.JobStealInfo == null || !ModelManager.Instance.JobStealInfo.BJobSteal)
                return false;

            return CheckJobStealTest(simTime, agv);
        }

        /// <summary>
        /// JobSteal, 즉 작업 회수가 가능한지 체크하는 함수
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        /// <returns></returns>
        bool CheckJobStealTest(Time simTime, Agv agv)
        {
            // Lets an AGV that just finished a job take a waiting command assigned to another AGV
            // in the same bay. The command must start near where this AGV's command ended, be a
            // JOB, and its owner must still have more than 3 regular stations on its route. Only
            // the first such command that passes the distance test below is taken.
            if (ModelManager.Instance.JobStealInfo == null || !ModelManager.Instance.JobStealInfo.BJobSteal)
                return false;

            bool retVal = false;

            foreach (KeyValuePair<uint, VCommand> pair in DicWaitingCommand)
            {
                Agv stealMotherAgv = pair.Value.GetVehicle as Agv;
                AgvCommand stealCmd = pair.Value as AgvCommand;

                // agv.Command is still the command just completed, because AlarmCompleteCommand
                // calls this before SetAgvReady clears it.
                if (_dicNearId4JobSteal[agv.Command.EndNode.ID].Contains(stealCmd.StartNode.ID))
                {
                    int arriveAgvCount = 0;
                    foreach (Station station in stealMotherAgv.LstRouteStation)
                    {
                        if (!((IAgvStation)station).NoSendGoal())
                            arriveAgvCount++;
                    }

                    if (stealCmd.CmdType.Equals(COMMAND_TYPE.JOB) && agv.Bay == stealMotherAgv.Bay && arriveAgvCount > 3)
                    {
                        uint startID = (stealCmd.Part.MR.StartNode as NWNode).OriID;
                        uint endID = (stealCmd.Part.MR.EndNode as NWNode).OriID;

                        // Example with MinLen 2000: this AGV 800 away and the owner 2500 away
                        // means a steal; with the owner 1800 away there is none, even though this
                        // AGV is closer.
                        double currL = CalDistanceAgvCmd(agv, stealCmd);
                        double oriL = CalDistanceAgvCmd(stealMotherAgv, stealCmd);

                        if (currL < oriL)
                        {
                            if (oriL >= ModelManager.Instance.JobStealInfo.MinLen)
                            {
                                // An owner that is rotating, transferring or on a NoSendGoal
                                // station is flagged to release the job later; any other owner is
                                // released now, made ready, redispatched and sent to rest if
                                // nothing came up.
                                retVal = true;

                                //비한 애한테 충분히 가까우면 비면서 jobsteal 수행
                                if (stealMotherAgv.IsRotating || stealMotherAgv.IsTransfering || (stealMotherAgv.LstRouteStation.Count > 0 && ((IAgvStation)stealMotherAgv.LstRouteStation.First()).NoSendGoal()))
                                    stealMotherAgv.IsReserveStealCmd = true;
                                else //이전 것 모두 처리
                                    ProcessStealCmd(simTime, stealMotherAgv);

                                AssignStealCommand(simTime, stealCmd, agv);
                                break;
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Releases an AGV whose job was stolen: clears the pending flag, makes it ready and
        /// dispatches; if no command was given to it, IdleProcess sends it to a rest or charge
        /// station.
        /// </summary>
        public void ProcessStealCmd(Time simTime, Agv agv)
        {
            agv.IsReserveStealCmd = false;
            SetAgvReady(agv);
            DispatchCommands(simTime);

            if (!agv.IsBusy)
                IdleProcess(simTime, agv);
        }

        /// <summary>
        /// Closes a command at most once: only a command with CompletedTime 0 moves from the
        /// waiting set to the completed list, and null is ignored.
        /// </summary>
        private void StopProcessingCmd(Time simTime, AgvCommand cmd)
        {
            if (cmd != null)
            {
                if (cmd.CompletedTime == 0)
                {
                    DicWaitingCommand.Remove(cmd.Id);

                    AddCompletedCommand(simTime, cmd);
                }
            }
        }

        /// <summary>
        /// Computes the AGV's route to endS, replacing LstRouteStation and returning the lines,
        /// starting from the first route station or CurStation when the route is empty. Without a
        /// given waypoint one is taken from the current route, so the AGV keeps heading to the
        /// station it is committed to: route[1] is used when it is between stations still on
        /// route[0], or stands on a station other than route[0]. Any exception yields an empty line
        /// list.
        /// </summary>
        public List<TransportLine> CalRoute(Agv agv, Station endS, Station midS = null)
        {
            try
            {
                Station curS = agv.LstRouteStation.Count > 0 ? agv.LstRouteStation.First() : agv.CurStation;

                double curPos = agv.ModifyPos4Ani(SimEngine.Instance.TimeNow);
                Station curStation = agv.GetCurStation(curPos);

                if (midS == null)
                {
                    if (curStation == null && agv.LstRouteStation.Count > 1 && agv.CurStation.ID == agv.LstRouteStation[0].ID)
                    {
                        midS = agv.LstRouteStation[1];
                    }
                    else if (curStation != null && agv.CurStation.ID != agv.LstRouteStation[0].ID)
                    {
                        midS = agv.LstRouteStation[1];
                    }
                }

                List<TransportLine> lstCandTL = new List<TransportLine>();
                double retLen = double.MaxValue;

                if (midS == null)
                {
                    agv.LstRouteStation = FindPath(curS, endS, ref lstCandTL, ref retLen);
                }
                else
                {
                    // With a waypoint the two legs are joined: the second leg's first station
                    // duplicates the waypoint and is dropped, and when both legs meet on the same
                    // line it is kept once, so [L1, L2] and [L2, L3] give [L1, L2, L3].
                    List<TransportLine> lstCandTL2 = new List<TransportLine>();
                    agv.LstRouteStation = FindPath(curS, midS, ref lstCandTL, ref retLen);
                    List<Station> lstStation = FindPath(midS, endS, ref lstCandTL2, ref retLen);
                    lstStation.RemoveAt(0);
                    agv.LstRouteStation.AddRange(lstStation);

                    if (lstCandTL.Last().ID == lstCandTL2.First().ID)
                        lstCandTL2.RemoveAt(0);

                    lstCandTL.AddRange(lstCandTL2);
                }

                return lstCandTL;
            }
            catch
            {
                return new List<TransportLine>();
            }
        }

        /// <summary>
        /// Starts a command on its AGV. A JOB marks the AGV busy and frees the rest slot it held;
        /// the other types only set the travel state, with STAGE also flagging a stage command.
        /// Charging stops, OCU occupancy is reset and the route-change flag set before the AGV is
        /// woken at once through its TO_OUTPORT.
        /// </summary>
        public override void ProcessCommand(Time simTime, Command com)
        {
            AgvCommand agvCmd = com as AgvCommand;
            Agv agv = agvCmd.GetVehicle as Agv;

            if (agv.EvtUpateRoute != null)
            {
                agv.EvtUpateRoute.Invoke(agv, null);
            }
            if (agvCmd.CmdType.Equals(COMMAND_TYPE.JOB))
            {
                agv.IsBusy = true;
                DeleteAGVinStations(agv, simTime);

                agv.State = Agv.STATE.GOING_TO_LOAD;
            }
            else if (agvCmd.CmdType.Equals(COMMAND_TYPE.READY))
            {
                agv.State = Agv.STATE.GOING_TO_READY;
            }
            else if (agvCmd.CmdType.Equals(COMMAND_TYPE.STANDBY))
            {
                agv.State = Agv.STATE.GOING_TO_STANDBY;
            }
            else if (agvCmd.CmdType.Equals(COMMAND_TYPE.CHARGER))
            {
                agv.State = Agv.STATE.GOING_TO_CHARGE;
            }
            else if (agvCmd.CmdType.Equals(COMMAND_TYPE.STAGE)) //일감이 존재하는지 확인하자 
            {
                agv.State = Agv.STATE.GOING_TO_LOAD;
                agv.IsStageCmd = true;
            }

            agv.StopCharge(simTime);
            agv.ResetOcuOccupied(simTime);
            agv.SetChangeRoute(true);

            agv.AlarmStartCmd(agvCmd);

            //시뮬레이션 시간을 추가하여 AGV 운반 로직을 실행하면 시간이 꼬이는 버그 발생
            SimPort sport = new SimPort((int)Agv.EX_PORT.TO_OUTPORT);
            agv.ExternalFunction(simTime, sport);
        }
        /// <summary>
        /// agv의 현재 route에 대한 변경을 수행하는 함수
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        /// <param name="transitStation">특정 station을 거쳐서 destination까지 수정된 route로 변경할 것 이라면 해당 station, 아니라면 null</param>
        public void ChangeRoute(Time simTime, Agv agv, Station transitStation)
        {
            // Recalculates the route to the existing destination, optionally through
            // transitStation, then resets OCU occupancy and flags the change so the next move
            // check reconciles sub-goals.
            agv.Route = CalRoute(agv, agv.Destination, transitStation);

            if (agv.EvtUpateRoute != null)
            {
                agv.EvtUpateRoute.Invoke(agv, null);
            }

            agv.ResetOcuOccupied(simTime);
            agv.SetChangeRoute(true);
        }

        /// <summary>
        /// True for a rail point with at least one in-line, at least one out-line and more than two
        /// lines in total: 1 in and 2 out qualifies, 1 in and 1 out does not.
        /// </summary>
        public bool IsOCUPoint(SimNode node)
        {
            if (node is AgvRailPoint)
            {
                AgvRailPoint temp = node as AgvRailPoint;
                if (temp.InLines.Count > 0 && temp.OutLines.Count > 0 && (temp.InLines.Count + temp.OutLines.Count > 2))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rest Station에 도착한 경우 Sub바로 다음 대기하는 애한테 agv 정보 보내주기
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        public void CheckSubGoalAboutRest(Time simTime, Agv agv)
        {
            // When the AGV heading a station's queue is on that station and others are queued, the
            // second in line gets a wake-up event at simTime.
            if (agv.CurStation != null)
            {
                Station curStation = agv.CurStation;

                if (_dicSubGoalByStation[curStation.ID].Count > 1)
                {
                    if (_dicSubGoalByStation[curStation.ID].First().ID == agv.ID)
                    {
                        AddEvent(simTime, (int)ACS.EX_PORT.TO_OUTPORT, _dicSubGoalByStation[curStation.ID][1]);
                    }
                }
            }
        }

        /// <summary>
        /// Load 위치로 이동 완료 했을 경우
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        /// <param name="command"></param>
        public void AlarmStartLoad(Time simTime, Agv agv, AgvCommand command)
        {
            agv.State = Agv.STATE.LOADING;
            AddLoadingCommand(simTime, command);
        }

        public void AlarmArrive4Unload(Time simTime, Agv agv, AgvCommand command)
        {
            agv.State = Agv.STATE.GOING_TO_UNLOAD;
        }

        /// <summary>
        /// Route 진행 중 station에 도착한 경우
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        /// <param name="preStation"></param>
        /// <param name="station"></param>
        public void AlarmArriveStation(Time simTime, Agv agv, Station preStation, Station station)
        {
            // Called as the AGV moves from preStation to station. It drops preStation from the
            // AGV's own sub-goals, wakes every AGV waiting on it for minimum distance, and when
            // the station really changed, releases preStation's queue place and moves OCU
            // membership.
            if (_dicSubGoalByAGV[agv.ID].Contains(preStation) && preStation.ID != station.ID)
            {
                DeleteSubGoalAgv(agv, preStation);
            }
            //Min Distance 처리해준 것 Event로 처리
            int len = _dicMDAgvRes[agv.ID].Count;
            // len starts at the queue length and drops per wake-up, so the loop stops after the
            // AGVs present at the start even if a woken AGV registers on this one again during
            // ExternalFunction; waiters are woken in the order they registered.
            while (_dicMDAgvRes[agv.ID].Count > 0)
            {
                len--;

                Agv minAgv = ModelManager.Instance.SimNodes[_dicMDAgvRes[agv.ID].First()] as Agv;

                _dicMDAgvRes[agv.ID].RemoveAt(0);

                SimPort evtMDOut = new SimPort((int)Agv.EX_PORT.TO_OUTPORT);
                minAgv.ExternalFunction(simTime, evtMDOut);

                if (len == 0)
                    break;
            }

            //Station이 바뀌었을 때만
            if (preStation.ID != station.ID)
            {
                SubGoalProcess(simTime, agv, preStation, station);

                OCUProcess(simTime, agv, preStation, station);
            }

            if (agv.NeedUpdate)
            {
                ModelManager.Instance.agvSubGoal(agv);
            }
        }

        /// <summary>
        /// SubGoal 처리
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        /// <param name="preStation"></param>
        /// <param name="station"></param>
        void SubGoalProcess(Time simTime, Agv agv, Station preStation, Station station)
        {
            if (_dicSubGoalByStation[preStation.ID].Contains(agv))
            {
                DeleteSubGoalStation(preStation, agv, simTime);
            }
        }

        /// <summary>
        /// Ocu 진입/진출 처리
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        /// <param name="preStation"></param>
        /// <param name="station"></param>
        void OCUProcess(Time simTime, Agv agv, Station preStation, Station station)
        {
            // Compares the OCU lists of the two stations: OCUs only on preStation are left, OCUs
            // only on station are entered, and shared ones are untouched, so {O1, O2} to {O2, O3}
            // leaves O1 and enters O3.
            List<OCU> lstPreOcus = ((IAgvStation)preStation).LstOCU();
            List<OCU> lstOcus = ((IAgvStation)station).LstOCU();

            foreach (OCU ocu in lstPreOcus)
            {
                if (!lstOcus.Contains(ocu))
                {
                    //out
                    ocu.OutProcess(simTime, agv);

                    if (ocu.EnteredEntities.Contains(agv))
                    {
                        ocu.EnteredEntities.Remove(agv);
                        ocu.RecordOutObj(agv.ID, simTime);
                    }
                }
            }

            foreach (OCU ocu in lstOcus)
            {
                if (!lstPreOcus.Contains(ocu))
                {
                    ocu.EnteredEntities.Add(agv);
                    ocu.EnterProcess(simTime, agv);
                    ocu.SetAGVCnt(simTime, agv);
                    ocu.RecordInObj(agv.ID, simTime);
                }
            }
        }

        public bool CheckAbleMove(Agv agv, Time simTime)
        {
            // An AGV needs at least one station beyond its current one to move. Pending route
            // changes are applied before the route is checked, so sub-goals from the old route are
            // cleaned up first.
            if (agv.LstRouteStation.Count < 2)
                return false;

            CheckChangeRoute(simTime, agv);

            if (CheckRoute(agv, simTime))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Route 변경에 대한 처리 
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        void CheckChangeRoute(Time simTime, Agv agv)
        {
            // Runs only after a route change has been flagged: sub-goals that no longer match the
            // route are released, a reservation that no longer applies is dropped with the wake-up
            // delayed by 0.01, and after the flag is cleared the AGV's speed is set to 0.
            if (agv.BChangeRoute)
            {
                CheckChangeSubGoal(simTime, agv);
                CheckDeleteReservStation(simTime, (Time)0.01, agv);

                foreach(KeyValuePair<uint, List<Agv>> dicStation in _dicSubGoalByStation)
                {
                    uint stationID = dicStation.Key;
                    List<Agv> lstAgv = dicStation.Value;

                    if(!lstAgv.Contains(agv) && ModelManager.Instance.SimNodes.TryGetValue(stationID, out SimNode node))
                    {
                        Station station = node as Station;

                        if (station != null)
                            DeleteSubGoalStation(station, agv, simTime);
                    }
                }

                agv.SetChangeRoute(false);
                agv.SetCurSpeed(0);
            }
        }

        /// <summary>
        /// Sub Goal 변경에 대한 처리
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        void CheckChangeSubGoal(Time simTime, Agv agv)
        {
            // Walks the AGV's sub-goals from index 1 against the route at the same index. While
            // they match, OCUs of those stations that the current station does not share are
            // collected; at the first mismatch everything from there on is released, so sub-goals
            // [S0, S1, S2] against route [S0, S1, S4] keep S1 and release S2.
            List<Station> lstSubGoal = _dicSubGoalByAGV[agv.ID];
            List<Station> lstRouteStation = agv.LstRouteStation;

            HashSet<OCU> ocuSet = new HashSet<OCU>();

            for (int i = 1; i < lstSubGoal.Count; i++)
            {
                Station subStation = lstSubGoal[i];
                if (i < lstRouteStation.Count && subStation.ID == lstRouteStation[i].ID)
                {
                    if (subStation is IAgvStation)
                    {
                        List<OCU> lstOCU = (subStation as IAgvStation).LstOCU();

                        foreach (OCU ocu in lstOCU)
                        {
                            if (!(agv.CurStation as IAgvStation).LstOCU().Contains(ocu))
                            {
                                ocuSet.Add(ocu);
                            }
                        }
                    }
                }
                else
                {
                    ProcessUnplannedGoals(simTime, agv, lstSubGoal, ocuSet, i);
                    return;
                }
            }
        }

        /// <summary>
        /// route와 맞지 않는 SubGoal들을 뒤에서부터 제거하고 OCU에서 진출 처리
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        /// <param name="subGoals"></param>
        /// <param name="ocuSet"></param>
        /// <param name="startIdx"></param>
        void ProcessUnplannedGoals(Time simTime, Agv agv, List<Station> subGoals, HashSet<OCU> ocuSet, int startIdx)
        {
            // Releases sub-goals from the end back to startIdx. An OCU is exited only if the
            // current station is not in it and it was not collected from the still-matching
            // sub-goals, so OCUs still ahead on the route are kept, and ocuSet.Add also keeps the
            // same OCU from being exited twice.
            for (int j = subGoals.Count - 1; j >= startIdx; j--)
            {
                IAgvStation temp = subGoals[j] as IAgvStation;
                if (temp != null)
                {
                    foreach (OCU ocu in temp.LstOCU())
                    {
                        if (!(agv.CurStation as IAgvStation).LstOCU().Contains(ocu) && ocuSet.Add(ocu))
                            ocu.OutProcess(simTime, agv);
                    }

                    DeleteSubGoalStation(subGoals[j], agv, simTime);
                    DeleteSubGoalAgv(agv, subGoals[j]);
                }
            }

            // The set is emptied and reused for the trailing NoSendGoal check.
            ocuSet.Clear();
            RemoveExcessGoals(simTime, agv, subGoals, ocuSet);
        }

        /// <summary>
        /// 끝에 남은 NoSendGoal SubGoal들을 제거하고 OCU에서 진출 처리
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        /// <param name="subGoals"></param>
        /// <param name="ocuSet"></param>
        void RemoveExcessGoals(Time simTime, Agv agv, List<Station> subGoals, HashSet<OCU> ocuSet)
        {
            // Strips NoSendGoal stations from the end of the sub-goal list; on reaching a regular
            // station it exits the OCUs collected from the stripped stations and stops. If every
            // remaining sub-goal is a NoSendGoal station, the loop ends without that exit step.
            for (int j = subGoals.Count - 1; j >= 0; j--)
            {
                IAgvStation temp = subGoals[j] as IAgvStation;
                if (temp != null && temp.NoSendGoal())
                {
                    foreach (OCU ocu in temp.LstOCU())
                    {
                        if (!(agv.CurStation as IAgvStation).LstOCU().Contains(ocu))
                        {
                            ocuSet.Add(ocu);
                        }
                    }

                    DeleteSubGoalStation(subGoals[j], agv, simTime);
                    DeleteSubGoalAgv(agv, subGoals[j]);
                }
                else
                {
                    foreach (OCU ocu in ocuSet)
                    {
                        ocu.OutProcess(simTime, agv);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// 예약 Station에 대한 처리
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="spareTime"> 지나온 station을 큐에서 날 리는 시간 </param>
        /// <param name="agv"></param>
        /// <param name="newStation"></param>
        void CheckDeleteReservStation(Time simTime, Time spareTime, Agv agv, Station newStation = null)
        {
            // Drops the AGV's reserved station when it no longer applies: newStation is a
            // different station, the reserved station is not on the route, or it shares an OCU
            // with the next route station that the AGV does not occupy. Dropping removes the AGV's
            // reservation from each OCU of that station and its place in the station queue, with
            // the wake-up for the next AGV delayed by spareTime.
            Station reservedStation = agv.ReservedStation;
            if (reservedStation == null)
                return;

            //route 상을 봤을 때 reserved station이 이미 지나온 station이거나 새 station과 다른 경우
            bool isDelete = (newStation != null && reservedStation.ID != newStation.ID) ||
                !agv.LstRouteStation.Any(routeStation => routeStation.ID == reservedStation.ID);

            if (!isDelete)
            {
                for (int index = 0; index < agv.LstRouteStation.Count; index++)
                {
                    if (agv.LstRouteStation[index].ID == reservedStation.ID && index < agv.LstRouteStation.Count - 1)
                    {
                        foreach (OCU ocu in (reservedStation as IAgvStation).LstOCU())
                        {
                            foreach (OCU ocu2 in (agv.LstRouteStation[index + 1] as IAgvStation).LstOCU())
                            {
                                if (ocu.ID == ocu2.ID && !agv.LstOccupiedOCU.Contains(ocu))
                                {
                                    isDelete = true;
                                }
                            }
                        }
                    }
                }
            }

            if (isDelete)
            {
                IAgvStation temp = reservedStation as IAgvStation;
                if (temp != null)
                {
                    List<OCU> ocuList = temp.LstOCU();
                    int lstOCUCount = ocuList.Count;

                    if (lstOCUCount > 0)
                    {
                        for (int k = 0; k < lstOCUCount; k++)
                        {
                            ocuList[k].RemoveReserveAgv(simTime, agv);
                        }
                    }
                }

                DeleteSubGoalStation(reservedStation, agv, simTime + spareTime);

                agv.ReservedStation = null;
            }
        }

        /// <summary>
        /// 목표 지점 SubGoal 제거 처리
        /// </summary>
        /// <param name="station"></param>
        /// <param name="agv"></param>
        /// <param name="simTime"></param>
        void DeleteSubGoalStation(Station station, Agv agv, Time simTime)
        {
            // Removes the AGV from the station's queue. If it was the head and others remain, the
            // new head gets a wake-up event at simTime, which is how waiting AGVs learn the
            // station is free.
            if (_dicSubGoalByStation[station.ID].Contains(agv))
            {
                bool isFirst = (_dicSubGoalByStation[station.ID].First().ID == agv.ID);
                _dicSubGoalByStation[station.ID].Remove(agv);


                if (isFirst && _dicSubGoalByStation[station.ID].Count > 0)
                {
                    AddEvent(simTime, (int)ACS.EX_PORT.TO_OUTPORT, _dicSubGoalByStation[station.ID][0]);
                }
            }
        }

        /// <summary>
        ///  Agv의 SubGoal 제거 처리
        /// </summary>
        /// <param name="agv"></param>
        /// <param name="station"></param>
        void DeleteSubGoalAgv(Agv agv, Station station)
        {
            _dicSubGoalByAGV[agv.ID].Remove(station);
            _dicSubGoalByStation_CHECK[station.ID].Remove(agv);
        }

        /// <summary>
        /// 다음 Station 까지 이동 할 지 것 인가?에 대한 처리
        /// </summary>
        /// <param name="agv"></param>
        /// <param name="simTime"></param>
        /// <returns></returns>
        bool CheckRoute(Agv agv, Time simTime)
        {
            // Claims stations ahead of the AGV. Each route station is checked unless it already
            // sits at the same index in the AGV's sub-goals; NoSendGoal stations are passed over
            // without counting. Counting stops at 5 claimable stations or the route's end, and the
            // first blocked station ends the walk and goes to ProcessStopReason. Every station up
            // to the last claimable one, NoSendGoal ones included, is then claimed.
            int subGoalCount = 0;
            int lastIndex = -1;
            bool retSubGoal = false;

            for (int i = 0; i < agv.LstRouteStation.Count; i++)
            {
                Station routeStation = agv.LstRouteStation[i];

                StopReason specificReason = (i < agv.LstSubGoalStation.Count && agv.LstSubGoalStation[i].ID == routeStation.ID)
                    ? StopReason.NO_REASON : CheckStation(agv, i);

                if (specificReason == StopReason.NO_REASON)
                {
                    if ((routeStation as IAgvStation).NoSendGoal())
                        continue;

                    if (agv.ReservedStation != null && agv.ReservedStation.ID == routeStation.ID && _dicSubGoalByStation[routeStation.ID].Count>0 && _dicSubGoalByStation[routeStation.ID].First().ID == agv.ID)
                    {
                        agv.ReservedStation = null;
                    }

                    lastIndex = i;
                    subGoalCount++;
                    // The AGV may move when it claimed at least two stations, or one beyond index
                    // 0. Route [S0, S1, S2] with S2 blocked: S0 gives count 1 and false, S1 gives
                    // count 2 and true, then S2 ends the walk, and S0 and S1 are claimed.
                    retSubGoal = (subGoalCount >= 2 || (i > 0 && subGoalCount > 0)); // JobSteal 변경하면서 대기애, 움직이는 애 다르게. 

                    if (subGoalCount >= 5) break;
                    else if (i == agv.LstRouteStation.Count - 1) break;
                }
                else // 막혔을 때
                {
                    ProcessStopReason(simTime, specificReason, agv, routeStation, i);
                    break;
                }
            }

            // Sub-goals are reconciled before the new claims, so stations no longer on the route
            // are released first.
            CheckChangeSubGoal(simTime, agv);

            if (lastIndex >= 0)
            {
                for (int i = 0; i <= lastIndex; i++)
                {
                    Station routeStation = agv.LstRouteStation[i];

                    AddSubGoalAgv(agv, routeStation);
                    AddSubGoalStation(routeStation, agv);

                    // The current station at index 0 is not reserved; for later stations the AGV
                    // reserves each OCU it is not already inside.
                    if (i > 0)
                    {
                        //OCU
                        foreach (OCU ocu in (routeStation as IAgvStation).LstOCU())
                        {
                            //해당 station은 ocu(공용 영역)라서 도착 예약 방지
                            if (!ocu.LstAgv.Contains(agv))
                                ocu.AddReservation(agv);
                        }
                    }

                    if (agv.ReservedStation?.ID == routeStation.ID)
                    {
                        agv.ReservedStation = null;
                    }
                }
            }
            if (agv.NeedUpdate)
            {
                ModelManager.Instance.agvSubGoal(agv);
            }
            return retSubGoal;
        }
        /// <summary>
        /// Records why the AGV stopped. A reservation on a different station is dropped first; then
        /// an OCU block registers reservations, a sub-goal block queues the AGV at the station and
        /// may ask a parked AGV ahead to move, and a min-distance block needs nothing more here
        /// because CheckMinDistance already registered the wake-up. Whatever the reason, the
        /// blocking station becomes the AGV's reserved station.
        /// </summary>
        void ProcessStopReason(Time simTime, StopReason reason, Agv agv, Station station, int idx)
        {
            if (agv.ReservedStation != null && agv.ReservedStation.ID != station.ID)
            {
                CheckDeleteReservStation(simTime, 0, agv, station);
            }

            switch (reason)
            {
                case StopReason.OCU:
                    RegOCU(agv, station);
                    break;
                case StopReason.SUBGOAL:
                    AddSubGoalStation(station, agv);
                    CheckRequestFrontAgv(agv, idx, simTime);
                    break;
                case StopReason.MIN_DISTANCE:
                    break;
            }

            agv.ReservedStation = station;
        }
        void AddSubGoalStation(Station station, Agv agv, int idx = -1)
        {
            // No duplicates; idx -1 appends to the queue's end and any other value inserts at that
            // position, as PlaceAgvStaion does with 0.
            if (!_dicSubGoalByStation[station.ID].Contains(agv))
            {
                if (idx == -1)
                    _dicSubGoalByStation[station.ID].Add(agv);
                else
                    _dicSubGoalByStation[station.ID].Insert(idx, agv);
            }
        }

        /// <summary>
        /// Asks a parked AGV to clear the way. It acts only when the blocked station is the second
        /// regular (non-NoSendGoal) station on the route, the next real stop. If this AGV already
        /// heads that station's queue, it looks further along for the first station headed by
        /// another AGV; if the route ends first, nothing is done.
        /// </summary>
        void CheckRequestFrontAgv(Agv agv, int idx, Time simTime)
        {
            //앞이 비었으면 2, 비지 않았으면 1개 이상 
            int conNoSendGoal = 0;
            for (int i = 0; i <= idx; i++)
            {
                if (!(agv.LstRouteStation[i] as IAgvStation).NoSendGoal())
                {
                    conNoSendGoal++;
                }
            }
            // Route [S0, S1 NoSendGoal, S2] blocked at index 2 counts S0 and S2, giving 2, so the
            // request goes ahead.
            if (conNoSendGoal == 2)
            {
                Station bfStation = agv.LstRouteStation[idx];
                int tempIdx = -1;
                if (_dicSubGoalByStation[bfStation.ID].First() == agv)
                {
                    tempIdx = idx;

                    do
                    {
                        tempIdx++;
                        if (agv.LstRouteStation.Count == tempIdx)
                        {
                            Console.WriteLine("경로 상 비켜줄 agv 없음 !!");
                            break;
                        }

                        bfStation = agv.LstRouteStation[tempIdx];
                    }
                    while (_dicSubGoalByStation[bfStation.ID].Count == 0 || _dicSubGoalByStation[bfStation.ID].First() == agv);
                }

                if (tempIdx != agv.LstRouteStation.Count)
                {
                    // Only an AGV that is resting with a one-station route is asked, and only if
                    // CanAvoid allows; this AGV is then put in its min-distance list so
                    // AlarmArriveStation wakes it when that AGV reaches a station.
                    if (_dicSubGoalByStation[bfStation.ID].First().IsRest && _dicSubGoalByStation[bfStation.ID].First().LstRouteStation.Count() == 1)
                    {
                        Agv restAgv = _dicSubGoalByStation[bfStation.ID].First();

                        if (restAgv.CanAvoid())
                        {
                            AvoidAgv(simTime, restAgv);

                            if (!_dicMDAgvRes[restAgv.ID].Contains(agv.ID))
                                _dicMDAgvRes[restAgv.ID].Add(agv.ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes an AGV leave its rest or charger slot: charging stops and the slot is freed first,
        /// otherwise AssignRestCommand and AssignChargeCommand would see the AGV as already
        /// assigned; AssignToStation with no command then picks a new place from its battery state.
        /// </summary>
        void AvoidAgv(Time simTime, Agv agv)
        {
            //충전기 양보
            agv.StopCharge(simTime);

            DeleteAGVinStations(agv, simTime);
            AssignToStation(simTime, agv, null);
        }



        /// <summary>
        /// AgvCommand의 PartID 값으로 command를 찾는 함수
        /// </summary>
        /// <param name="id">AgvCommand의 PartID 값</param>
        /// <returns>찾은 command</returns>
        public VCommand GetAllCommandByPartID(uint id, ref int idx)
        {
            VCommand retCommand = null;
            idx = 0;

            foreach (KeyValuePair<uint, VCommand> pair in _dicWaitingCommand)
            {
                if (pair.Value.StartNode.LstBay.Count > 0)
                {
                    if (pair.Value.StartNode.LstBay.First() == "6" && pair.Value.Part != null)
                    {
                        if (pair.Value.Part.ID == id)
                            retCommand = pair.Value;
                    }
                }
            }

            foreach (KeyValuePair<uint, VCommand> pair in _dicQueuedCommand)
            {
                if (pair.Value.StartNode.LstBay.Count > 0)
                {
                    if (pair.Value.StartNode.LstBay.First() == "6")
                    {
                        if (retCommand == null)
                            idx++;

                        if (pair.Value.Part != null && pair.Value.Part.ID == id)
                            retCommand = pair.Value;
                    }
                }
            }

            return retCommand;
        }

        #region StopReason 관련


        /// <summary>
        /// At index 0 the AGV is already on the station, so only a resting AGV is checked, and only
        /// for OCU entry; a moving AGV passes. Later indices get the full check.
        /// </summary>
        public StopReason CheckStation(Agv agv, int idx)
        {
            List<Station> lstTemp = agv.LstRouteStation;
            if (idx == 0)
            {
                if (agv.IsRest && !IsEnterOCU(agv, lstTemp[idx]))
                {
                    return StopReason.OCU;
                }
                return StopReason.NO_REASON;
            }
            else
            {
                Station station = lstTemp[idx];
                return CheckStation(agv, station, idx);
            }
        }

        /// <summary>
        /// True when the two lists share any OCU ID; an empty list overlaps nothing.
        /// </summary>
        bool IsOverlapOCU(List<OCU> lst1, List<OCU> lst2)
        {
            HashSet<uint> hashSet = new HashSet<uint>(lst1.Select(o => o.ID));

            foreach (var item in lst2)
            {
                if (hashSet.Contains(item.ID))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks run in a set order and the first reason found is returned: error, minimum
        /// distance, OCU, then other AGVs' claims. Because minimum distance comes first, its
        /// wake-up registration happens even when an OCU would also block.
        /// </summary>
        public StopReason CheckStation(Agv agv, Station station, int idx = -1)
        {
            #region Error Check
            StopReason ckError = CheckError(agv, station);
            if (ckError != StopReason.NO_REASON) return ckError;
            #endregion

            //해당 노드가 최소 거리안에 들어오는지 체크
            #region MIN_DISTANCE도 추가

            StopReason minDis = CheckMinDistance(agv, station);
            if (minDis != StopReason.NO_REASON) return minDis;
            #endregion

            #region OCU
            StopReason conOCU = CheckOCU(agv, station, idx); //StopReason.OCU;
            if (conOCU != StopReason.NO_REASON) return conOCU;
            #endregion

            StopReason conSubGoal = CheckOtherAgv(agv, station); //StopReason.SUBGOAL; 
            return conSubGoal;
        }

        /// <summary>
        /// A NoSendGoal station cannot be a stopping point, so having it as the destination is
        /// reported as ERROR.
        /// </summary>
        StopReason CheckError(Agv agv, Station station)
        {
            if ((station as IAgvStation).NoSendGoal() && agv.Destination.ID == station.ID)
            {
                Console.WriteLine("NoSendGoal 노드가 목적지가 될 수 없음.");
                return StopReason.ERROR;
            }
            return StopReason.NO_REASON;
        }

        /// <summary>
        /// Checks every station in the target's min-distance group. For each, AGVs queued there
        /// ahead of this AGV are tested: the required gap is the larger of the two MinDistance
        /// values plus half of each AGV's Size.Y, and if it exceeds the rail distance the AGV is
        /// blocked. MinDistance 500 and 800 with Size.Y 1000 and 1200 need 800 + 500 + 600 = 1900,
        /// so a neighbour 1500 away blocks.
        /// </summary>
        StopReason CheckMinDistance(Agv agv, Station station)
        {
            foreach(KeyValuePair<uint, double> dicNodeMinDist in _dicMDGroup[station.ID])
            {
                uint nodeID = dicNodeMinDist.Key;
                double minDis = dicNodeMinDist.Value;
                

                if (station.ID != nodeID)
                {
                    for(int i=0; i< _dicSubGoalByStation[nodeID].Count; i++)
                    {
                        // The scan stops at this AGV, so only AGVs queued ahead of it can block
                        // it.
                        Agv otherAgv = _dicSubGoalByStation[nodeID][i];

                        //station에 올라가는 순간 체크 안해도 됨
                        if (agv.ID == otherAgv.ID)
                            break;

                        if (Math.Max(agv.MinDistance, otherAgv.MinDistance) + agv.Size.Y / 2 + otherAgv.Size.Y / 2 > minDis)
                        {
                            //충전기 진입
                            if (otherAgv.IsRest)
                            {
                                // A resting blocker is reported as SUBGOAL so ProcessStopReason
                                // queues this AGV and may ask the parked one to move; a moving
                                // blocker instead gets this AGV in its reservation list, and
                                // AlarmArriveStation wakes it when the blocker reaches a station.
                                return StopReason.SUBGOAL;
                            }
                            else
                            {
                                if (!_dicMDAgvRes[otherAgv.ID].Contains(agv.ID))
                                    _dicMDAgvRes[otherAgv.ID].Add(agv.ID);

                                return StopReason.MIN_DISTANCE;
                            }
                        }
                    }

                    //ocu에 최소거리 안에 있는지 체크
                    Station nearStation = ModelManager.Instance.SimNodes[nodeID] as Station;
                    // Second test, for OCUs on the neighbour station: OCUs the AGV already holds
                    // are skipped, and the test applies only when the OCU contains the AGV's
                    // destination, has an AGV inside, and the last line of the route has a
                    // dead-end end point; the first AGV inside is then held to the same gap rule.
                    foreach (OCU ocu in (nearStation as IAgvStation).LstOCU())
                    {
                        //해당 Ocu에 이미 들어가 있는 상태
                        if (agv.LstOccupiedOCU.Contains(ocu))
                            continue;

                        //해당 Ocu에 agv가 없는 경우
                        if (!ocu.LstStation.Contains(agv.Destination) || ocu.LstAgv.Count == 0)
                                continue;


                        AgvRailPoint startPoint = agv.Route.Last().StartPoint as AgvRailPoint;
                        AgvRailPoint endPoint = agv.Route.Last().EndPoint as AgvRailPoint;

                        if (startPoint.OutLines.Count + startPoint.InLines.Count == 1 
                                || endPoint.OutLines.Count + endPoint.InLines.Count == 1)
                        {
                            Agv tempAgv = ocu.LstAgv.First();

                            //OCU 내부에 있는 AGV와의 최소거리 안에 들어와 있는지 확인
                            if (Math.Max(agv.MinDistance, tempAgv.MinDistance) + agv.Size.Y / 2 + tempAgv.Size.Y / 2 > minDis)
                            {
                                if (!_dicMDAgvRes[tempAgv.ID].Contains(agv.ID))
                                    _dicMDAgvRes[tempAgv.ID].Add(agv.ID); // 최소거리 관련 예약

                                return StopReason.MIN_DISTANCE;                                
                            }
                        }
                    }
                }
            }

            return StopReason.NO_REASON;
        }

        /// <summary>
        /// Decides whether OCU capacity blocks the station. Holding any of its OCUs already lets
        /// the AGV through. For a station in the middle of the route, only OCUs shared with the
        /// previous or next route station count, so an OCU touched at this one station alone is
        /// ignored and an empty result passes; otherwise every remaining OCU must admit the AGV.
        /// </summary>
        StopReason CheckOCU(Agv agv, Station station, int idx)
        {
            List<OCU> lstOcus = (station as IAgvStation).LstOCU();
            if (lstOcus.Count > 0)
            {
                if (IsOverlapOCU(agv.LstOccupiedOCU, (station as IAgvStation).LstOCU()))
                {
                    return StopReason.NO_REASON;
                }

                List<OCU> lstFilterOCU = new List<OCU>();
                for (int i = 0; i < (station as IAgvStation).LstOCU().Count; i++)
                {
                    OCU ocu = (station as IAgvStation).LstOCU()[i];
                    if(idx < 0 || idx >= agv.LstRouteStation.Count - 1)
                    {
                        lstFilterOCU.Add(ocu);
                        continue;
                    }

                    if(!(agv.LstRouteStation[idx-1] as IAgvStation).LstOCU().Contains(ocu) 
                        && !(agv.LstRouteStation[idx + 1] as IAgvStation).LstOCU().Contains(ocu) )
                    {
                        continue;
                    }

                    lstFilterOCU.Add(ocu);
                }

                // Route S1, S2, S3 checked at S2, whose OCU O1 is on neither S1 nor S3: the
                // filtered list is empty and the AGV passes.
                if(idx >= 0 && idx < agv.LstRouteStation.Count - 1 && lstFilterOCU.Count == 0)
                {
                    return StopReason.NO_REASON;
                }

                if (IsEnterOCU(agv, lstFilterOCU))
                {
                    return StopReason.NO_REASON;
                }
                else // Ocu에 진입하지 못함. (다른 agv가 ocu 내부에 있어 못들어감)
                {
                    return StopReason.OCU;
                }
            }

            return StopReason.NO_REASON;
        }

        StopReason CheckOtherAgv(Agv agv, Station station)
        {
            if (!CheckSubGoal(agv, station))
                return StopReason.SUBGOAL;

            return StopReason.NO_REASON;
        }

        /// <summary>
        /// A station is free when its queue is empty or this AGV heads it. When another AGV heads
        /// it, a regular station blocks, while a NoSendGoal station blocks only as long as the head
        /// still has it in its own sub-goals, so one it has already passed no longer holds others
        /// back.
        /// </summary>
        public bool CheckSubGoal(Agv agv, Station station)
        {
            if (_dicSubGoalByStation[station.ID].Count > 0 && (_dicSubGoalByStation[station.ID].First().ID != agv.ID))
            {
                if (!(station as IAgvStation).NoSendGoal())
                    return false;
                else if (_dicSubGoalByAGV[_dicSubGoalByStation[station.ID].First().ID].Contains(station))
                    return false;

            }
            return true;
        }
        public void AlarmOutFromOcu(Time simTime, OCU ocu)
        {
            #region OCU
            // Wakes the AGVs queued on this OCU, oldest first; len bounds the loop to those
            // present at the start, as in AlarmArriveStation.
            int len = _dicMDOcuAgvRes[ocu.ID].Count;
            while (_dicMDOcuAgvRes[ocu.ID].Count > 0)
            {
                len--;
                Agv minAgv = ModelManager.Instance.SimNodes[_dicMDOcuAgvRes[ocu.ID].First()] as Agv;
                _dicMDOcuAgvRes[ocu.ID].RemoveAt(0);

                SimPort evtMDOut = new SimPort((int)Agv.EX_PORT.TO_OUTPORT);
                minAgv.ExternalFunction(simTime, evtMDOut);
                if (len == 0)
                    break;
            }
            #endregion
        }
        /// <summary>
        /// Returns false when the station is an end point of the route's last line, that line is
        /// two-way, the AGV is on a different line, and the last line already carries an AGV;
        /// otherwise true, including for routes of one station.
        /// </summary>
        bool CheckSingleTwoWayLine(Agv agv, Station station)
        {
            if (agv.LstRouteStation.Count > 1)
            {
                Station tempS = station;
                if (tempS is AgvRailPoint)
                {
                    if (agv.Route.Last().StartPoint.ID == tempS.ID || agv.Route.Last().EndPoint.ID == tempS.ID)
                    {
                        if (agv.Route.Last().IsTwoWay)
                        {
                            if (agv.Line.ID != agv.Route.Last().ID)
                            {
                                AgvRailLine nextLine = agv.Route.Last() as AgvRailLine;
                                if (nextLine.LstAgv.Count > 0)
                                    return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
        #endregion


        #region 목표 지점 AddSubGoal 관련

        /// <summary>
        /// A station joins the AGV's list and the AGV joins _dicSubGoalByStation_CHECK together and
        /// never twice, keeping the two in step.
        /// </summary>
        void AddSubGoalAgv(Agv agv, Station station, int idx = -1)
        {
            if (!_dicSubGoalByAGV[agv.ID].Contains(station))
            {
                if (idx == -1)
                    _dicSubGoalByAGV[agv.ID].Add(station);
                else
                    _dicSubGoalByAGV[agv.ID].Insert(idx, station);

                _dicSubGoalByStation_CHECK[station.ID].Add(agv);
            }
        }

        #endregion

        #region OCU
        /// <summary>
        /// 모든 Ocu로 진입이 가능한지 체크 하는 함수 
        /// </summary>
        /// <param name="agv"></param>
        /// <param name="lstOcu"></param>
        /// <returns></returns>
        public bool IsEnterOCU(Agv agv, List<OCU> lstOcu)
        {
            bool retVal = true;
            foreach (OCU ocu in lstOcu)
            {
                if (!ocu.IsEnter(agv))
                {
                    retVal = false;
                }
            }

            return retVal;
        }
        /// <summary>
        /// 모든 Ocu로 진입이 가능한지 체크 하는 함수 
        /// </summary>
        /// <param name="agv"></param>
        /// <param name="station"></param>
        /// <returns></returns>
        public bool IsEnterOCU(Agv agv, Station station)
        {
            // Same test over the OCUs of a station.
            List<OCU> ocus = (station as IAgvStation).LstOCU();

            bool retVal = true;
            foreach (OCU ocu in ocus)
            {
                if (!ocu.IsEnter(agv))
                {
                    retVal = false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// For each OCU of the station, a refusing OCU gets a reservation for the AGV so it is in
        /// line, and an admitting one has any reservation removed.
        /// </summary>
        void RegOCU(Agv agv, Station station)
        {
            foreach (OCU ocu in (station as IAgvStation).LstOCU())
            {
                if (!ocu.IsEnter(agv))
                {
                    ocu.AddReservation(agv);
                }
                else
                {
                    ocu.RemoveReserveAgv(SimEngine.Instance.TimeNow, agv);
                }
            }
        }

        #endregion
        /// <summary>
        /// The call needs Mcs to be an MCS_GARDETRA, since the as-cast yields null for any other
        /// type.
        /// </summary>
        public void AlarmArriveEntity(Time simTime, Station StartS, Part part, TXNode loadNode)
        {
            (Mcs as MCS_GARDETRA).AlarmArriveEntity(simTime, this, StartS, part, loadNode, false);
        }

        public void AlarmArriveStageCmd(Time simTime, Station StartS, Part part, TXNode loadNode)
        {
            (Mcs as MCS_GARDETRA).AlarmArriveStageCmd(simTime, this, StartS, part, loadNode);
        }


        /// <summary>
        /// Decides the next leg after loading. With a second command and one item on board, the AGV
        /// goes to the second command's load station. With two items on board, it routes to the
        /// current command's unload station and swaps commands if the second command's unload
        /// station comes earlier on that route. With no second command, it goes to the unload
        /// station.
        /// </summary>
        public void AlarmCompleteLoad(Time simTime, Agv agv)
        {
            if (agv.SecondCmd != null)
            {
                if (agv.EnteredEntities.Count == 1)//eq에서 로드 완료한 경우 
                {
                    Station nextS = agv.SecondCmd.StartNode;

                    calPathNAddEvt(simTime, agv, nextS, (int)Agv.EX_PORT.TO_OUTPORT);
                }
                else if (agv.EnteredEntities.Count == 2)//작업 두 개 작업하는 경우 (Agv 양팔, job steal)
                {
                    // CalRoute replaces LstRouteStation here and IsCommandChange reads that list,
                    // so the route must be computed before the check.
                    agv.Route = CalRoute(agv, agv.Command.EndNode);
                    agv.Destination = agv.Command.EndNode;

                    if (IsCommandChange(agv, false))
                    {
                        Command temp;

                        temp = agv.Command as AgvCommand;

                        agv.Command = agv.SecondCmd;

                        agv.SecondCmd = temp as AgvCommand;

                        agv.CandidateRoute = CalRoute(agv, agv.Command.EndNode);

                        agv.Destination = agv.Command.EndNode;
                        agv.Route = agv.CandidateRoute;

                        if (agv.EvtUpateRoute != null)
                        {
                            agv.EvtUpateRoute.Invoke(agv, null);
                        }

                        agv.SetChangeRoute(true);
                    }

                    // The AGV is woken at once to start the new leg.
                    SimPort sport = new SimPort((int)Agv.EX_PORT.TO_OUTPORT);
                    agv.ExternalFunction(simTime, sport);
                }
            }
            else // 그냥 하나만 하는 경우
            {
                Station nextS = agv.Command.EndNode;

                calPathNAddEvt(simTime, agv, nextS, (int)Agv.EX_PORT.TO_OUTPORT);
            }
        }
        /// <summary>
        /// simulation 루프 중 AGV가 command 처리를 마쳤음을 알리는 함수
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="com"></param>
        public override void AlarmCompleteCommand(Time simTime, Command com)
        {
            base.AlarmCompleteCommand(simTime, com);

            AgvCommand agvCmd = com as AgvCommand;
            Agv agv = (com as VCommand).GetVehicle as Agv;

            // Moves the command to the completed list unless it already has a completion time.
            StopProcessingCmd(simTime, agvCmd);

            if (agv.SecondCmd != null)
            {
                if (agv.EnteredEntities.Count == 1)
                {
                    Station nextS = agv.SecondCmd.EndNode;

                    calPathNAddEvt(simTime, agv, nextS, (int)Agv.EX_PORT.TO_OUTPORT);
                }
                else
                {
                    agv.SecondCmd = null;
                    if (agvCmd.CmdType.Equals(COMMAND_TYPE.JOB) || agvCmd.CmdType.Equals(COMMAND_TYPE.STAGE))
                    {
                        // With LimitCharge 30, battery 25 after a job goes through
                        // AssignToStation; battery 30 or more tries job steal first.
                        if (agv.GetCurBatQuan(simTime) < LimitCharge) //work to charge
                        {
                            AssignToStation(simTime, agv, agv.Command);
                        }
                        //배터리가 충전한계 수치보다 크거나 같은 상황
                        else
                        {
                            if (!CheckJobSteal(simTime, agv))
                            {
                                SetAgvReady(agv);
                                DispatchCommands(simTime);

                                if (!agv.IsBusy)
                                    IdleProcess(simTime, agv);
                            }
                        }
                    }
                    else if (agvCmd.CmdType.Equals(COMMAND_TYPE.READY))
                    {
                        SetAgvReady(agv);
                        agv.SetRest(true);
                    }
                    else if (agvCmd.CmdType.Equals(COMMAND_TYPE.STANDBY))
                    {
                        SetAgvReady(agv);
                        agv.SetRest(true);
                    }
                    else if (agvCmd.CmdType.Equals(COMMAND_TYPE.CHARGER))
                    {
                        agv.RemoveBatEvt();
                        agv.SetRest(true);

                        if (_isApplyChargeLogic)
                        {
                            if (_lstReadyVehicle.Contains(agv))
                                _lstReadyVehicle.Remove(agv);

                            agv.StartCharge(simTime);
                        }
                    }
                    AddCompletedCommand(simTime, com);
                }
            }
            else
            {
                if (agvCmd.CmdType.Equals(COMMAND_TYPE.JOB) || agvCmd.CmdType.Equals(COMMAND_TYPE.STAGE))
                {
                    if (agv.GetCurBatQuan(simTime) < LimitCharge) //work to charge
                    {
                        AssignToStation(simTime, agv, agv.Command);
                    }
                    //배터리가 충전한계 수치보다 크거나 같은 상황
                    else
                    {
                        if (!CheckJobSteal(simTime, agv))
                        {
                            SetAgvReady(agv);
                            DispatchCommands(simTime);

                            if (!agv.IsBusy)
                                IdleProcess(simTime, agv);
                        }
                    }
                }
                else if (agvCmd.CmdType.Equals(COMMAND_TYPE.READY))
                {
                    // Unlike the second-command path, the single-command READY and STANDBY
                    // branches also dispatch, so a waiting command can take this AGV at once.
                    SetAgvReady(agv);
                    agv.SetRest(true);
                    DispatchCommands(simTime);
                }
                else if (agvCmd.CmdType.Equals(COMMAND_TYPE.STANDBY))
                {
                    SetAgvReady(agv);
                    agv.SetRest(true);
                    DispatchCommands(simTime);
                }
                else if (agvCmd.CmdType.Equals(COMMAND_TYPE.CHARGER))
                {
                    agv.RemoveBatEvt();
                    agv.SetRest(true);

                    if (_isApplyChargeLogic)
                    {
                        if (_lstReadyVehicle.Contains(agv))
                            _lstReadyVehicle.Remove(agv);

                        agv.StartCharge(simTime);
                    }
                    else
                    {
                        // Without charge logic, an AGV arriving at a charger becomes ready instead
                        // of charging.
                        SetAgvReady(agv);
                    }
                }
                AddCompletedCommand(simTime, com);
            }
        }

        /// <summary>
        /// Builds one caret-separated record per finished command: part ID (0 with no part),
        /// command type, load and unload names (a space when absent), activated, completed,
        /// assigned and loaded times cut to two decimals, the AGV's bay, recipe name with index in
        /// brackets, and part name. Records are grouped by vehicle name in DicAGVCmdXml.
        /// </summary>
        protected override void UploadCommandLog_xml(Command command)
        {
            List<Tuple<string, string>> lstArgu = new List<Tuple<string, string>>();

            string mergeString = string.Empty;

            mergeString += (command.Part != null ? command.Part.ID : 0).ToString() + "^";
            mergeString += (command as VCommand).CmdType.ToString() + "^";
            mergeString += ((command as VCommand).LoadNode != null ? (command as VCommand).LoadNode.Name : " ") + "^";
            mergeString += ((command as VCommand).UnloadNode != null ? (command as VCommand).UnloadNode.Name : " ") + "^";
            // Times are truncated, not rounded: 12.3456 s becomes floor(1234.56) / 100 = 12.34.
            mergeString += (Math.Floor((command as VCommand).ActivatedTime.TotalSeconds * 100) / 100).ToString() + "^";
            mergeString += (Math.Floor((command as VCommand).CompletedTime.TotalSeconds * 100) / 100).ToString() + "^";
            mergeString += (Math.Floor((command as VCommand).AssignedDateTime.TotalSeconds * 100) / 100).ToString() + "^";
            mergeString += (Math.Floor((command as VCommand).LoadedDateTime.TotalSeconds * 100) / 100).ToString() + "^";
            mergeString += (((VCommand)command).GetVehicle as Agv).Bay + "^";

            if (command.Part != null)
            {
                int tempRecipeIdx = command.Part.RecipeIdx;

                string tempRecipeName = FactoryManager.Instance.MES.GetRecipeNameByPartNIdx(command.Part) + "[" + tempRecipeIdx + "]";

                mergeString += tempRecipeName + "^";
            }
            else
            {
                mergeString += " ^";
            }

            mergeString += ((VCommand)command).PartType == null ? " " : ((VCommand)command).Part.Name;

            if (!DicAGVCmdXml.ContainsKey(((VCommand)command).GetVehicle.Name))
            {
                DicAGVCmdXml.Add(((VCommand)command).GetVehicle.Name, new List<string>());
            }
            DicAGVCmdXml[((VCommand)command).GetVehicle.Name].Add(mergeString);
        }

        /// <summary>
        /// Rest Station Assign (ReadyStation, StandbyStation, ChargeStation)
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        bool AssignToStation(Time simTime, Agv agv, VCommand cmd)
        {
            // The battery state is refreshed first so the branch below reflects the charge at
            // simTime.
            agv.RefreshBatState(simTime);

            if (cmd == null || cmd.CmdType.Equals(COMMAND_TYPE.JOB))
            {
                if (agv.BatState.Equals(BATTERY_STATE.ONLY_WORK))//적정 이상으로 높은 배터리 상황에서 AGV의 행선지가 과업인 경우
                {
                    if (AssignRestCommand(agv, simTime, COMMAND_TYPE.READY))
                    {
                        return true;
                    }
                    else if (AssignRestCommand(agv, simTime, COMMAND_TYPE.STANDBY))
                    {
                        return true;
                    }
                    else if (AssignChargeCommand(simTime, agv, null))
                    {
                        return true;
                    }
                    else
                    {
                        Console.WriteLine("오류~!!!! in AssignStation in ACS.cs    " + agv.Bay);
                        return false;
                    }
                }
                else if (agv.BatState.Equals(BATTERY_STATE.WORK_OR_CHARGE))
                {
                    if (AssignRestCommand(agv, simTime, COMMAND_TYPE.READY))
                    {
                        return true;
                    }
                    else if (AssignChargeCommand(simTime, agv, null))
                    {
                        return true;
                    }
                    else if (AssignRestCommand(agv, simTime, COMMAND_TYPE.STANDBY))
                    {
                        return true;
                    }
                    else
                    {
                        Console.WriteLine("오류~!!!! in AssignStation in ACS.cs    " + agv.Bay);
                        return false;
                    }
                }
                else if (agv.BatState.Equals(BATTERY_STATE.ONLY_CHARGE))
                {
                    if (AssignChargeCommand(simTime, agv, null))
                    {
                        return true;
                    }
                    else if (ChangeChargeStation(simTime, agv, null))
                    {
                        return true;
                    }

                    else if (AssignRestCommand(agv, simTime, COMMAND_TYPE.STANDBY))
                    {
                        return true;
                    }
                    else if (AssignRestCommand(agv, simTime, COMMAND_TYPE.READY))
                    {
                        return true;
                    }
                    else
                    {
                        Console.WriteLine("오류33~!!!! in AssignStation in ACS.cs" + agv.Bay);
                        return false;
                    }
                }
            }
            else if (cmd.CmdType.Equals(COMMAND_TYPE.READY) || cmd.CmdType.Equals(COMMAND_TYPE.STANDBY))
            {
                if (agv.BatState.Equals(BATTERY_STATE.ONLY_CHARGE))//적정 배터리 상황에서 AGV의 행선지가 ready나 standby인 경우
                {
                    if (AssignChargeCommand(simTime, agv, null))
                    {
                        return true;
                    }
                    else if (AssignRestCommand(agv, simTime, COMMAND_TYPE.STANDBY))
                    {
                        return true;
                    }
                    else if (AssignRestCommand(agv, simTime, COMMAND_TYPE.READY))
                    {
                        return true;
                    }
                    else
                    {
                        Console.WriteLine("오류44~!!!! in AssignStation in ACS.cs" + agv.Bay);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Work를 위하 Battery Low Event 
        /// </summary>
        /// <param name="agv"> Low Battery 발생 AGV </param>
        /// <param name="simTime"></param>
        public void AlarmBatteryLimitWork(Agv agv, Time simTime)
        {
            //에러처리 : Charge에 보낸 Agv가 Capacity = 2 이며, 좌우에서 동시에 BatteryLow event 발생시, Assign을 두번 해버림. Charge Job 기준으로 2개 들어옴.
            //두팔일 때, 먼저 차감결과가 발생하여 조건자가 빠지기 전에 두번째 차감결과로 인하여 Assign 두번 발생.
            //예시 : agv의 현재 배터리가 75, 충전조건 임계 시간이 70일 때, 시간차이가 0.x sec 나서 311초, 339 초 에 두번 조건 인식.
            if (agv.IsCharging)
            {
                AlarmCompleteCharge(agv, simTime);
            }
            else
            {
                if (_dicChargeStations.ContainsValue(agv))
                {
                    if (agv.Destination == null || agv.IsArriveDestination())
                    {
                        agv.StartCharge(simTime);
                        return;
                    }
                }
                agv.AddBatEvt(simTime); //case 구분 위해서 저장.
            }
        }


        /// <summary>
        /// Work를 위한 Battery Work limit Event
        /// </summary>
        /// <param name="agv"> Work limit, Charging Station 사용 중인 Agv </param>
        /// <param name="simTime"></param>
        public void AlarmBatteryLimitCharge(Agv agv, Time simTime)
        {
            // For a charging AGV: if another AGV asked it to move it leaves; otherwise it becomes
            // ready, a dispatch event is queued at the same time and the battery event is
            // recorded. For a non-charging idle AGV with no command, a free charger is sought,
            // freeing the slot of the station it stands on, or else a charger swap is attempted.
            if (agv.IsCharging)
            {
                if (agv.IsRequestAvoid)
                {
                    AvoidAgv(simTime, agv);

                    agv.IsRequestAvoid = false;
                }
                else
                {
                    SetAgvReady(agv);
                    SimPort portDispatch = new SimPort((int)ACS.IN_PORT.DISPATCH);
                    EvtCalendar.AddEvent(simTime, this, portDispatch);

                    agv.AddBatEvt(simTime);
                }
            }
            else
            {
                agv.AddBatEvt(simTime);

                if (!agv.IsBusy)
                {
                    if (agv.Command == null)
                    {
                        // The current station is captured before AssignChargeCommand so the slot
                        // being left can be freed by station afterward.
                        Station station = agv.CurStation;

                        if (AssignChargeCommand(simTime, agv, null))
                        {
                            DeleteAGVinStations(station, simTime);
                        }
                        else
                            ChangeChargeStation(simTime, agv, null);
                    }
                }
            }
        }

        /// <summary>
        /// Work Location으로 보내기 위한 Battery limit zero Evnet
        /// </summary>
        /// <param name="agv"> Charging Station 사용 중인 Agv </param>
        /// <param name="simTime"></param>
        public void AlarmBatteryLimitZero(Agv agv, Time simTime)
        {
            // Only an idle AGV with no command is sent on, through AssignToStation.
            if (!agv.IsBusy)
            {
                if (agv.Command == null)
                {
                    AssignToStation(simTime, agv, agv.Command);
                }
            }
        }

        /// <summary>
        /// Charge를 위한 강제 배터리 OverCharge Event
        /// </summary>
        /// <param name="agv"> Charging Station 사용 중인 Agv </param>
        /// <param name="simTime"></param>
        public void AlarmObligationCharge(Agv agv, Time simTime)
        {
            // For a charging AGV at the end of its obligation time. Below LimitCharge it keeps
            // charging and records the event. Otherwise a move request is honoured first; a
            // WORK_OR_CHARGE AGV becomes ready, a dispatch is queued and its charger is offered to
            // a low-battery resting AGV, with the event recorded if none takes it; any other state
            // is handled as a completed charge.
            if (agv.GetCurBatQuan(simTime) < LimitCharge)
            {
                agv.AddBatEvt(simTime);
            }
            else
            {
                if (agv.IsRequestAvoid)
                {
                    AvoidAgv(simTime, agv);

                    agv.IsRequestAvoid = false;
                }
                else
                {
                    if (agv.BatState.Equals(BATTERY_STATE.WORK_OR_CHARGE))
                    {
                        SetAgvReady(agv);
                        SimPort portDispatch = new SimPort((int)ACS.IN_PORT.DISPATCH);
                        EvtCalendar.AddEvent(simTime, this, portDispatch);

                        if (!(ChangeChargeStation(simTime, null, agv.CurStation))) //CStation 변경
                        {
                            agv.AddBatEvt(simTime); //case 구분 위해서 저장.
                        }
                    }
                    else
                    {
                        AlarmCompleteCharge(agv, simTime); //Work 
                    }
                }
            }
        }


        /// <summary>
        /// Charge 완료 Event
        /// </summary>
        /// <param name="agv"></param>
        /// <param name="simTime"></param>
        public void AlarmCompleteCharge(Agv agv, Time simTime)
        {
            // Makes the AGV ready and, when its battery is ONLY_WORK, sends it to a READY station,
            // freeing its charger and offering it to the lowest-battery idle AGV; if no READY
            // station is free, the charger is offered to a low-battery resting AGV through a swap.
            // Other states only print a message.
            SetAgvReady(agv);
            if (agv.BatState.Equals(BATTERY_STATE.ONLY_WORK))
            {
                // The charger is taken from CurStation before AssignRestCommand gives the AGV a
                // new destination.
                Station curStation = agv.CurStation;
                if (AssignRestCommand(agv, simTime, COMMAND_TYPE.READY))
                {
                    _dicChargeStations[curStation] = null;
                    AssignChargeCommand(simTime, null, curStation);
                }
                else
                {
                    ChangeChargeStation(simTime, null, curStation);
                }
            }
            else
            {
                Console.WriteLine("충전 완료 안됨.");
            }
        }

        /// <summary>
        /// Frees the first slot, searched in READY, charge, then STANDBY order, whose station has
        /// this ID; at most one slot is cleared.
        /// </summary>
        void DeleteAGVinStations(Station station, Time simTime)
        {
            foreach (KeyValuePair<Station, Agv> pair in _dicReadyStations.ToList())
            {
                if (pair.Key.ID == station.ID)
                {
                    _dicReadyStations[pair.Key] = null;
                    return;
                }
            }

            foreach (KeyValuePair<Station, Agv> pair in _dicChargeStations.ToList())
            {
                if (pair.Key.ID == station.ID)
                {
                    _dicChargeStations[pair.Key] = null;
                    return;
                }
            }

            foreach (KeyValuePair<Station, Agv> pair in _dicStandbyStations.ToList())
            {
                if (pair.Key.ID == station.ID)
                {
                    _dicStandbyStations[pair.Key] = null;
                    return;
                }
            }
        }
        /// <summary>
        /// Frees the first slot held by this AGV, searched in READY, charge, then STANDBY order; an
        /// AGV holding slots in two maps keeps the later one.
        /// </summary>
        public void DeleteAGVinStations(Agv agv, Time simTime)
        {
            foreach (KeyValuePair<Station, Agv> pair in _dicReadyStations.ToList())
            {
                if (pair.Value == agv)
                {
                    _dicReadyStations[pair.Key] = null;
                    return;
                }
            }

            foreach (KeyValuePair<Station, Agv> pair in _dicChargeStations.ToList())
            {
                if (pair.Value == agv)
                {
                    _dicChargeStations[pair.Key] = null;
                    return;

                }
            }

            foreach (KeyValuePair<Station, Agv> pair in _dicStandbyStations.ToList())
            {
                if (pair.Value == agv)
                {
                    _dicStandbyStations[pair.Key] = null;
                    return;
                }
            }
        }

        /// <summary>
        /// Charge 진행 중이고, OverO 커맨드에 대한 예약이 있을 경우
        /// </summary>
        /// <param name="ocu"></param>
        /// <param name="agv"></param>
        /// <param name="simTime"></param>
        public void RequestExitOCU(OCU ocu, Agv agv, Time simTime)
        {
            // Only exits the OCU; the AGV's slot and command are left as they are.
            ocu.OutProcess(simTime, agv);
        }
        /// <summary>
        /// Urgent Charge시 또는 Fully Charge시, 다른 Station으로 이동.
        /// </summary>
        /// <param name="station"></param>
        bool ChangeChargeStation(Time simTime, Agv urgAgv, Station chargeS)
        {
            if (urgAgv != null && chargeS == null) //Charge 상황
            {
                double maxQuan = -1;
                Station changedStation = null;
                foreach (KeyValuePair<Station, Agv> pair in _dicChargeStations)
                {
                    if (pair.Value == null) continue;

                    if (IsContainsBay(pair.Key, urgAgv.Bay))
                    {
                        // Occupants at 60 and 80 that both qualify: the one at 80 is evicted.
                        if (urgAgv.BatState.Equals(BATTERY_STATE.ONLY_CHARGE) && pair.Value.IsCompleteObliTime) //1-1. 충전기 중 고갈 상태의 agv 우선순위 : 2
                        {
                            if (!pair.Value.BatState.Equals(BATTERY_STATE.ONLY_CHARGE) && pair.Value.GetCurBatQuan(simTime) > maxQuan)
                            {
                                maxQuan = pair.Value.GetCurBatQuan(simTime);
                                changedStation = pair.Key;
                            }
                        }
                    }
                }

                if (changedStation != null) //대체 충전기로 가는 법.
                {
                    // The charger slot is cleared and the urgent AGV's old slot freed before
                    // AssignCommandExceptJob claims the charger for it; only then is the evicted
                    // AGV stopped and given a new place.
                    Agv _agv = _dicChargeStations[changedStation];

                    _dicChargeStations[changedStation] = null;
                    DeleteAGVinStations(urgAgv, simTime);

                    AssignCommandExceptJob(simTime, urgAgv, changedStation, _dicChargeStations, COMMAND_TYPE.CHARGER);
                    _agv.StopCharge(simTime);
                    AssignToStation(simTime, _agv, null);

                    return true;
                }
                else
                    return false;
            }
            else if ((urgAgv == null && chargeS != null)) //Ready or Standby Agv에서 충전기 진입 대기.
            {
                //작업 종료시, Idle 상태는 배터리의 대소구분이 필요없음.
                double lowQuan = double.MaxValue;

                Station lowBatS = null;
                Agv lowBatAgv = null;
                STATION_TYPE lowBatType = STATION_TYPE.NONE;

                foreach (KeyValuePair<Station, Agv> pair in _dicReadyStations)
                {
                    Agv tempAgv = pair.Value;
                    if (tempAgv == null) continue;

                    if (IsContainsBay(chargeS, tempAgv.Bay))
                    {
                        if (tempAgv.BatState.Equals(BATTERY_STATE.ONLY_CHARGE) && lowQuan > tempAgv.GetCurBatQuan(simTime))
                        {
                            lowBatS = pair.Key;
                            lowBatAgv = tempAgv;

                            lowQuan = tempAgv.GetCurBatQuan(simTime);
                            lowBatType = STATION_TYPE.READY;
                        }
                    }
                }


                foreach (KeyValuePair<Station, Agv> pair in _dicStandbyStations)
                {
                    Agv tempAgv = pair.Value;
                    if (tempAgv == null) continue;

                    if (IsContainsBay(chargeS, tempAgv.Bay))
                    {
                        if (tempAgv.BatState.Equals(BATTERY_STATE.ONLY_CHARGE) && lowQuan > tempAgv.GetCurBatQuan(simTime))
                        {
                            lowBatS = pair.Key;
                            lowBatAgv = tempAgv;

                            lowQuan = tempAgv.GetCurBatQuan(simTime);
                            lowBatType = STATION_TYPE.STANDBY;
                        }
                    }
                }

                //Change한 후, 해당 Station에 있는 충전 중인 Agv를 Idle 로직 시행.
                if (lowBatAgv != null)
                {
                    Agv _agv = _dicChargeStations[chargeS];

                    _agv.StopCharge(simTime);

                    if (lowBatType == STATION_TYPE.READY)
                    {
                        // The low-battery AGV's rest slot is cleared first so AssignRestCommand
                        // has at least that slot free when it picks the nearest free station for
                        // the departing charger occupant.
                        _dicReadyStations[lowBatS] = null; //대체될 Ready Station 없애기
                        AssignRestCommand(_agv, simTime, COMMAND_TYPE.READY);
                    }
                    else if (lowBatType == STATION_TYPE.STANDBY)
                    {
                        _dicStandbyStations[lowBatS] = null; //대체될 Standby Station 없애기
                        AssignRestCommand(_agv, simTime, COMMAND_TYPE.STANDBY);
                    }

                    _dicChargeStations[chargeS] = null;

                    AssignCommandExceptJob(simTime, lowBatAgv, chargeS, _dicChargeStations, COMMAND_TYPE.CHARGER);

                    return true;
                }
                else return false;
            }

            return false; //(urgAgv == null && chargeS == null)
        }


        /// <summary>
        /// Path cost from the AGV's CurStation, not its animated position as in CalDistanceAgvCmd;
        /// double.MaxValue when FindPath chooses no path.
        /// </summary>
        public double CalDistanceAgvStation(Agv agv, Station station)
        {
            Station curStation = agv.CurStation; //목적지 Agv
            Station toStation = station; //목표 Station

            double retLen = double.MaxValue;
            List<TransportLine> retLine = new List<TransportLine>();
            FindPath(curStation, toStation, ref retLine, ref retLen);

            return retLen;
        }

        /// <summary>
        /// Agv 대기 Event 을 저장 후, AssignCharge 발생.
        /// </summary>
        /// <param name="agv"> 충전기로 보낼 Agv, 또는 null </param>
        /// <param name="chargeS"> Charge Station, 또는 null </param>
        bool AssignChargeCommand(Time simTime, Agv agv, Station chargeS) //<chargeS, null>(urgent에서) or <null, chargeS>(fully)
        {
            //이미 배정됨.
            if (agv != null && _dicChargeStations.ContainsValue(agv))
            {
                return true;
            }
            //Work -> Charge
            if (agv != null && chargeS == null)
            {
                double minDis = double.MaxValue;
                Station minS = null;


                foreach (KeyValuePair<Station, Agv> pair in _dicChargeStations)
                {
                    if (IsContainsBay(pair.Key, agv.Bay) && pair.Value == null)
                    {
                        double dis = CalDistanceAgvStation(agv, pair.Key);

                        if (minDis > dis)
                        {
                            minS = pair.Key;
                            minDis = dis;
                        }
                    }
                }

                if (minS != null)
                {
                    AssignCommandExceptJob(simTime, agv, minS, _dicChargeStations, COMMAND_TYPE.CHARGER);
                    return true;
                }
            }
            else if (agv == null && chargeS != null) //충전 시간때문인경우 
            {
                double minQuan = double.MaxValue;
                Agv minAgv = null;
                foreach (Agv tempAgv in _lstAgv)
                {
                    if (IsContainsBay(chargeS, tempAgv.Bay) && tempAgv.IsBusy == false && _lstReadyVehicle.Contains(tempAgv))
                    {
                        if (tempAgv.BatState.Equals(BATTERY_STATE.ONLY_CHARGE) && tempAgv.GetCurBatQuan(simTime) < minQuan)
                        {
                            minQuan = tempAgv.GetCurBatQuan(simTime);
                            minAgv = tempAgv;
                        }
                    }
                }

                if (minAgv != null)
                {
                    AssignCommandExceptJob(simTime, minAgv, chargeS, _dicChargeStations, COMMAND_TYPE.CHARGER);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends the AGV to a READY or STANDBY station. An AGV already holding a slot of that kind
        /// returns true without a new command; otherwise the station comes from the script function
        /// when set in script mode, else from GetRestStation. Only READY and STANDBY are expected,
        /// since the dictionary stays null for other types.
        /// </summary>
        bool AssignRestCommand(Agv agv, Time simTime, COMMAND_TYPE cmdType)
        {
            Dictionary<Station, Agv> dic = null;
            if (cmdType.Equals(COMMAND_TYPE.READY))
            {
                dic = _dicReadyStations;
            }
            else if (cmdType.Equals(COMMAND_TYPE.STANDBY))
            {
                dic = _dicStandbyStations;
            }

            //이미 배정됨.
            if (dic.ContainsValue(agv))
            {
                return true;
            }

            Station curStation = null;

            #region CS Script
            if (ScriptFunction_IdleAgvProcess != null && ModelManager.Instance.IsScriptMode)
            {
                curStation = ScriptFunction_IdleAgvProcess(dic, agv, this);
            }
            #endregion
            else
            {
                curStation = GetRestStation(dic, agv, this);
            }

            if (curStation != null)
            {

                AssignCommandExceptJob(simTime, agv, curStation, dic, cmdType);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Nearest free station of the AGV's bay by path cost. A station is excluded when the AGV
        /// is already inside one of its OCUs, the station is a rail point with a single line, and
        /// that OCU holds more than one AGV. Two qualifying free stations 900 and 400 away give the
        /// one at 400; null when none qualify.
        /// </summary>
        public Station GetRestStation(Dictionary<Station, Agv> dicStation, Agv agv, ACS acs)
        {
            double minDistance = double.MaxValue;
            Station selStation = null;

            foreach (KeyValuePair<Station, Agv> pair in dicStation)
            {

                bool iscontainsBay = false;
                if (pair.Key.LstBay.Contains(agv.Bay))
                    iscontainsBay = true;

                for (int i = 0; i < (pair.Key as IAgvStation).LstOCU().Count; i++)
                {
                    OCU ocu = (pair.Key as IAgvStation).LstOCU()[i];
                    Station station = pair.Key;
                    if (ocu.LstAgv.Contains(agv) && station is AgvRailPoint && (station as AgvRailPoint).InLines.Count + (station as AgvRailPoint).OutLines.Count == 1 && ocu.LstAgv.Count > 1) // 양방향이고, 캐파 이상인 경우
                        iscontainsBay = false;

                }

                if (pair.Value == null && iscontainsBay)//이 bay에 있으며 비어있는 대기 station
                {
                    double dist = acs.CalDistanceAgvStation(agv, pair.Key);
                    if (minDistance > dist)
                    {
                        selStation = pair.Key;
                        minDistance = dist;
                    }
                }
            }

            return selStation;
        }

        /// <summary>
        /// Takes the two maps as arguments and filters by bay only; after assigning, it also puts
        /// the AGV on the ready list, marks it idle and dispatches, so a command can take it before
        /// it reaches the station.
        /// </summary>
        public bool Ori_AssignRestCommand(Agv agv, Time simTime, COMMAND_TYPE cmdType, Dictionary<Station, Agv> dicReadyStation,
            Dictionary<Station, Agv> dicStandbyStation)
        {
            Dictionary<Station, Agv> dic = null;
            if (cmdType.Equals(COMMAND_TYPE.READY))
            {
                dic = dicReadyStation;
            }
            else if (cmdType.Equals(COMMAND_TYPE.STANDBY))
            {
                dic = dicStandbyStation;
            }

            //이미 배정됨.
            if (dic.ContainsValue(agv))
            {
                return true;
            }

            double minDistance = double.MaxValue;
            Station selStation = null;

            foreach (KeyValuePair<Station, Agv> pair in dic)
            {
                if (pair.Value == null && IsContainsBay(pair.Key, agv.Bay))//이 bay에 있으며 비어있는 대기 station
                {
                    double dist = CalDistanceAgvStation(agv, pair.Key);
                    if (minDistance > dist)
                    {
                        selStation = pair.Key;
                        minDistance = dist;
                    }
                }
            }

            if (selStation != null)
            {
                AssignCommandExceptJob(simTime, agv, selStation, dic, cmdType);
                AddReadyAgv(agv);
                agv.SetIdle();
                DispatchCommands(simTime);

                return true;
            }

            return false;
        }
        /// <summary>
        /// Same selection as Ori_AssignRestCommand, restricted to the READY map.
        /// </summary>
        bool AssignReadyCommand(Agv agv, Time simTime)
        {
            //이미 배정됨.
            if (_dicReadyStations.ContainsValue(agv))
            {
                return true;
            }

            double minDistance = double.MaxValue;
            Station selStation = null;

            foreach (KeyValuePair<Station, Agv> pair in _dicReadyStations)
            {
                if (pair.Value == null && IsContainsBay(pair.Key, agv.Bay))//이 bay에 있으며 비어있는 대기 station
                {
                    double dist = CalDistanceAgvStation(agv, pair.Key);
                    if (minDistance > dist)
                    {
                        selStation = pair.Key;
                        minDistance = dist;
                    }
                }
            }

            if (selStation != null)
            {
                AssignCommandExceptJob(simTime, agv, selStation, _dicReadyStations, COMMAND_TYPE.READY);
                AddReadyAgv(agv);
                agv.SetIdle();
                DispatchCommands(simTime);
                return true;
            }
            return false;

        }

        /// <summary>
        /// Same as AssignReadyCommand but for the STANDBY map.
        /// </summary>
        bool AssignStandbyCommand(Agv agv, Time simTime)
        {
            //이미 배정됨.
            if (_dicStandbyStations.ContainsValue(agv))
            {
                return true;
            }
            double minDistance = double.MaxValue;
            Station selStation = null;

            foreach (KeyValuePair<Station, Agv> pair in _dicStandbyStations)
            {
                if (pair.Value == null && IsContainsBay(pair.Key, agv.Bay))//이 bay에 있으며 비어있는 대기 station
                {
                    double dist = CalDistanceAgvStation(agv, pair.Key);
                    if (minDistance > dist)
                    {
                        selStation = pair.Key;
                        minDistance = dist;
                    }
                }
            }

            if (selStation != null)
            {
                AssignCommandExceptJob(simTime, agv, selStation, _dicStandbyStations, COMMAND_TYPE.STANDBY);
                AddReadyAgv(agv);
                agv.SetIdle();
                DispatchCommands(simTime);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 주어진 station으로 agv 이동시키는 command 생성 후 
        /// assignCommand 함수를 호출해 agv에 지시
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="agv"></param>
        /// <param name="station"></param>
        /// <param name="dicStations"></param>
        /// <param name="cmdType"></param>
        public void AssignCommandExceptJob(Time simTime, Agv agv, Station station, Dictionary<Station, Agv> dicStations, COMMAND_TYPE cmdType)
        {
            dicStations[station] = agv;
            Station curS = agv.Destination != null ? agv.Destination : agv.Line.StartPoint;

            AgvCommand exceptionCmd = new AgvCommand(Mcs.NextCommandID, null, this, null, curS, station, null, null, cmdType);
            Mcs.NextCommandID++;
            AddQueuedCommand(simTime, exceptionCmd);

            #region Route 지정 및 길 뚫기
            Station nextS = agv.LstRouteStation.Count > 0 ? agv.LstRouteStation.First() : agv.CurStation;
            if (nextS.ID == exceptionCmd.EndNode.ID)
            {
                if (nextS is AgvRailLineStation)
                {
                    bool find = false;

                    foreach (Station station2 in (nextS as AgvRailLineStation).Line.LineStations)
                    {
                        // Via the first station further along the same line, or the line's end
                        // point when there is none; on a line with stations at 1000 and 3000, a
                        // target at 1000 is reached via the station at 3000.
                        if (station2.Length > nextS.Length)
                        {
                            find = true;
                            agv.CandidateRoute = CalRoute(agv, exceptionCmd.EndNode, station2);
                            break;
                        }
                    }
                    if (!find)
                    {
                        agv.CandidateRoute = CalRoute(agv, exceptionCmd.EndNode, (nextS as AgvRailLineStation).Line.EndPoint);
                    }
                }
                else
                {
                    agv.CandidateRoute = CalRoute(agv, exceptionCmd.EndNode, agv.GetNextStation(nextS).First());
                }
            }
            else
            {
                agv.CandidateRoute = CalRoute(agv, exceptionCmd.EndNode);
            }
            #endregion

            #region custom logic agv 의 CandidateRoute 처리
            // When the route still collapses to one line and one station, a detour waypoint is
            // forced: the end of that line for a line station, the start of the first two-way
            // incoming line when the line has no outgoing links, otherwise the end of the first
            // outgoing link.
            if (agv.CandidateRoute.Count == 1 && agv.LstRouteStation.Count == 1)
            {
                if (agv.LstRouteStation.First() is AgvRailLineStation)
                {
                    Station sp = (agv.CandidateRoute.First().EndPoint);
                    agv.CandidateRoute = CalRoute(agv, exceptionCmd.EndNode, sp);
                }
                else if (agv.CandidateRoute.First().OutLinkNodes.Count == 0)
                {
                    foreach (TransportLine inLine in agv.CandidateRoute.First().InLinkNodes)
                    {
                        if (inLine.IsTwoWay)
                        {
                            Station sp = (inLine.StartPoint);
                            agv.CandidateRoute = CalRoute(agv, exceptionCmd.EndNode, sp);
                            break;
                        }
                    }
                }
                else
                {
                    Station sp = (agv.CandidateRoute.First().OutLinkNodes.First() as TransportLine).EndPoint;
                    agv.CandidateRoute = CalRoute(agv, exceptionCmd.EndNode, sp);
                }
            }
            #endregion
            agv.Destination = exceptionCmd.EndNode;

            AssignCommand(simTime, exceptionCmd, agv); //에러나는 경우 초기에 idle로 돌기는 함. 충전 중일 수도 있는 것 생각해서 Command 연결 형식을 살짝 바꾸긴 했음
        }

        #endregion
        /// <summary>
        /// Queues an event on this ACS's own calendar carrying node; the TO_OUTPORT case in
        /// InternalFunction relays it.
        /// </summary>
        private void AddEvent(Time simTime, int port, SimNode node)
        {
            SimPort retPort = new SimPort(port, node);
            EvtCalendar.AddEvent(simTime, this, retPort);
        }


        /// <summary>
        /// Routes the AGV to station, notifies route listeners, sets the destination and
        /// route-change flag, then wakes it at once through the given port.
        /// </summary>
        private void calPathNAddEvt(Time simTime, Agv agv, Station station, int exPort)
        {
            agv.Route = CalRoute(agv, station);

            if (agv.EvtUpateRoute != null)
            {
                agv.EvtUpateRoute.Invoke(agv, null);
            }

            agv.Destination = station;
            agv.SetChangeRoute(true);

            SimPort retPort = new SimPort(exPort);
            agv.ExternalFunction(simTime, retPort);
        }
    }
}
