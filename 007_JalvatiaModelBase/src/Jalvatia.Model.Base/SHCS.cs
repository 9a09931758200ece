/*
 * Controls a group of shuttles on a rail graph of points and lines. It creates shuttles at start
 * points, keeps the ready list, picks the nearest free shuttle for a command and computes the
 * station and line routes they follow. Routes come from FindPath, which looks up point-to-point
 * costs and point sequences in CSharpDijkstra and expands each hop into its line and that line's
 * stations, traversing a line backward when only the reverse line exists. CalRoute joins FindPath
 * legs, optionally through a transit station. Shuttles call the Alarm methods as they start, load,
 * unload and finish, and each call moves the shuttle onto its next route or back into the ready
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Model.Base.CurrentManagement;
using Jalvatia.Model.Base.TaskManagement;
using Logger;
using Jalvatia.Geometry;
using Jalvatia.Parser;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// SHCS 클래스는 그래프 기반에서 Shuttle의 이동 노드를 수행하는 클래스이다.
    /// </summary>
    public class SHCS: VSubCS
    {
        /// <summary>
        /// SHCS에 속하는 노드 리스트
        /// </summary>
        private List<ShuttleRailPoint> _lstPoints;

        /// <summary>
        /// SHCS에 속하는 선 리스트
        /// </summary>
        private List<ShuttleRailLine> _lstLines;

        /// <summary>
        /// SHCS에 속하는 노드 리스트 속성값
        /// </summary>
        public List<ShuttleRailPoint> LstPoints { 
            get { return _lstPoints; }          
        }

        private Time _waitTime = 0;

        /// <summary>
        /// Shuttle lines exposed for outside assignment, kept apart from the lines registered
        /// through AddLine.
        /// </summary>
        private List<ShuttleRailLine> lstShuttleLine = new List<ShuttleRailLine>();
        public List<ShuttleRailLine> LstShuttleLine
        {
            get { return lstShuttleLine; }
            set { lstShuttleLine = value; }
        }

        /// <summary>
        /// SHCS 클래스 생성자
        /// </summary>
        /// <returns></returns>
        public SHCS(MCS mcs) : base(mcs)
        {
            _lstPoints = new List<ShuttleRailPoint>();
            _lstLines = new List<ShuttleRailLine>();
        }

        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);

            
            // The generation event first fires at absolute time 1800; InternalFunction then
            // reschedules it every 1800 after that.
            int repeatTime = 1800;
            SimPort port = new SimPort(SimPort.PORT_INT.ARRIVE_SHUTTLE_GEN);
            EvtCalendar.AddEvent(repeatTime,this, port);
        }

        public void GenShuttle(EventCalendar evtCal)
        {
            // Creates one shuttle per start point whose GenShuttleType is registered. The name
            // uses the point's index in LstPoints, so a start point at index 3 yields "Shuttle_4"
            // however many shuttles were created before it.
            for (int i = 0; i < LstPoints.Count; i++)
            {
                ShuttleRailPoint point = LstPoints[i];
                if (point.StartPort == true)
                {
                    if (ModelManager.Instance.Shuttle_TypeList.ContainsKey(point.GenShuttleType))
                    {
                        VehicleTypeSpec vehicle_Type = ModelManager.Instance.Shuttle_TypeList[point.GenShuttleType];

                        // The shuttle is placed on the point's first outgoing line, so each start
                        // point needs at least one outgoing line or First() throws.
                        Shuttle shuttle = new Shuttle(ModelManager.Instance.GetNodeAbleMinID, this, "Shuttle_" + (i + 1).ToString(), vehicle_Type.Speed, vehicle_Type.AccSpeed, vehicle_Type.DecSpeed, vehicle_Type.RotationSpeed, vehicle_Type.LoadingTime, vehicle_Type.UnLoadingTime, 0, point.OutLines.First() as ShuttleRailLine, 1600, 1850, 1850); 
                        shuttle.SetBornStation(point);
                        shuttle.Layer = point.Layer;
                        shuttle.LayerName = point.LayerName;

                        // The creation callback is invoked directly, before the shuttle is added
                        // to any list or initialized, so CompleteGenShuttle must be non-null.
                        ModelManager.Instance.CompleteGenShuttle.Invoke(shuttle);

                        //현재 SHCS 노드에 속하는 Shuttle 리스트에 추가
                        _lstVehicle.Add(shuttle);

                        //바로 사용할 수 있는 Shuttle 리스트에 추가
                        _lstReadyVehicle.Add(shuttle);

                        //ModelManager가 관리하는 Shuttle에 추가
                        ModelManager.Instance.AddNode(shuttle);

                        // Each new shuttle is initialized with the calendar passed in, after it is
                        // registered everywhere.
                        shuttle.InitializeNode(evtCal);
                    }
                }
            }
        }

        public void AddPoint(ShuttleRailPoint point)
        {
            // A point already in the list is not added again; AddLine applies the same rule to
            // lines.
            if (!_lstPoints.Contains(point))
            {
                _lstPoints.Add(point);
            }
        }

        public void AddLine(ShuttleRailLine line)
        {
            if (!_lstLines.Contains(line))
            {
                _lstLines.Add(line);
            }
        }

        /// <summary>
        /// SHCS에서 Shuttle의 움직임을 경로를 계산해서 세팅
        /// </summary>
        /// <returns>SHCS의 선 리스트</returns>
        public List<TransportLine> CalRoute(Shuttle shuttle, Station endS, Station midS = null)
        {
            // A shuttle that already has route stations plans from the first of them rather than
            // from CurStation.
            Station sStation = shuttle.LstRouteStation.Count > 0 ? shuttle.LstRouteStation.First() : shuttle.CurStation;


            List<TransportLine> lstRoute = new List<TransportLine>();
            double distance = double.MaxValue;
            if (midS == null)
            {
                // Only the lines are returned; the station list is stored on the shuttle and the
                // cost written into distance is not returned.
                shuttle.LstRouteStation = FindPath(sStation, endS, ref lstRoute, ref distance);
             
            }
            else
            {
                List<TransportLine> lstRoute2 = new List<TransportLine>();
                shuttle.LstRouteStation = FindPath(sStation, midS, ref lstRoute, ref distance);
                List<Station> lstStation = FindPath(midS, endS, ref lstRoute2, ref distance);
                // If either leg has no stations, the transit station is dropped and a direct route
                // is planned instead.
                if (shuttle.LstRouteStation.Count == 0 || lstStation.Count == 0) // 중간 지점을 거쳐 가는 길이 없으면 (FindPath 가 빈 목록) 곧장 가는 경로
                {
                    lstRoute.Clear();
                    shuttle.LstRouteStation = FindPath(sStation, endS, ref lstRoute, ref distance);
                    return lstRoute;
                }
                // The transit station ends the first leg and starts the second, so one copy is
                // removed; for example, [A,B,M] and [M,C,D] give [A,B,M,C,D].
                lstStation.RemoveAt(0);//첫번쨰 역은 지우고

              
                shuttle.LstRouteStation.AddRange(lstStation);
                // When both legs use the same line at the join, that line is kept only once.
                if (lstRoute.Last().ID == lstRoute2.First().ID)
                {
                    lstRoute2.RemoveAt(0);
                }

                lstRoute.AddRange(lstRoute2);
            }

            return lstRoute;
        }

        public override List<Station> FindPath(Station fromS, Station toS, ref List<TransportLine> lstLine, ref double refCost)
        {
            List<Station> route = new List<Station>();
            List<Tuple<ShuttleRailPoint, double, List<ShuttleRailPoint>>> lstStartST = new List<Tuple<ShuttleRailPoint, double, List<ShuttleRailPoint>>>();
            List<Tuple<ShuttleRailPoint, double, List<ShuttleRailPoint>>> lstEndST = new List<Tuple<ShuttleRailPoint, double, List<ShuttleRailPoint>>>();
            // When start and end are the same, the route is that one station and a single line, at
            // cost 0. A point with no outgoing line must have an incoming one, or First() throws.
            if(fromS == toS)
            {
                if((fromS as ShuttleRailPoint).OutLines.Count > 0)
                {
                    lstLine.Add((fromS as ShuttleRailPoint).OutLines.First() as TransportLine);
                }
                else
                {
                    lstLine.Add((fromS as ShuttleRailPoint).InLines.First() as TransportLine);
                }
                refCost = 0;
                route.Add(fromS);
                return route;
            }

            // Each candidate holds a point, an offset distance and a point list. With one
            // zero-offset candidate per side, the double loop reduces to a single DicCost lookup.
            lstStartST.Add(new Tuple<ShuttleRailPoint, double, List<ShuttleRailPoint>>(fromS as ShuttleRailPoint, 0, new List<ShuttleRailPoint>()));
            lstEndST.Add(new Tuple<ShuttleRailPoint, double, List<ShuttleRailPoint>>(toS as ShuttleRailPoint, 0, new List<ShuttleRailPoint>()));
            //노드까지의 길이 + 거리
            double distance = double.MaxValue;
            int startP = -1;
            int endP = -1;
            for (int i = 0; i < lstStartST.Count; i++)
            {
                for (int j = 0; j < lstEndST.Count; j++)
                {
                    Tuple<ShuttleRailPoint, double, List<ShuttleRailPoint>> startST = lstStartST[i];//각각 출발지에서 노드까지의 거리
                    Tuple<ShuttleRailPoint, double, List<ShuttleRailPoint>> endST = lstEndST[j];//각각 도착지에서 노드까지의 거리
                    //노드포인트 거리 + 노드포인트 -> 출발 거리                    //노드포인트 거리 + 노드포인트 -> 도착지 거리                    //2개의 노드 사이의 거리
                    double calDistance = CSharpDijkstra.DicCost[startST.Item1.ID][endST.Item1.ID] + startST.Item2 + endST.Item2;

                    if (calDistance < distance)
                    {
                        distance = calDistance;
                        startP = i;
                        endP = j;
                    }
                }
            }
            // refCost receives the best cost even when no pair was chosen, in which case it stays
            // double.MaxValue.
            refCost = distance;
            //엄청 먼 곳으로 갔을때 경로가 없는 경우. 이때는 주의 해야 한다.
            if (startP == -1)
            {
                return new List<Station>();
            }
            double sumDis = 0;
            //실제 운영되는 노드 리스트
            List<TXNode> calFindPath = CSharpDijkstra.GetRouteList(lstStartST[startP].Item1, lstEndST[endP].Item1, ref sumDis);

            for (int i = 0; i < calFindPath.Count - 1; i++)
            {
                ShuttleRailPoint p1 = (ShuttleRailPoint)calFindPath[i];
                ShuttleRailPoint p2 = (ShuttleRailPoint)calFindPath[i + 1];

                route.Add(p1);
                // Recording the line count before this hop lets the reverse search below run only
                // when no forward line was found.
                int lineCount = lstLine.Count;
                // A forward line from p1 to p2 adds its stations in order; for example, a line
                // P1→P2 with stations S1 and S2 contributes P1, S1, S2.
                foreach (TransportLine line in p1.OutLines)
                {
                    if (line.EndPoint.ID == p2.ID)
                    {
                        lstLine.Add(line);
                        foreach (Station item in line.LineStations)
                        {
                            route.Add(item);
                        }
                        break;
                    }
                }
                foreach (TransportLine line in p1.InLines)
                {
                    // Otherwise a line from p2 to p1 is travelled backward, so its stations are
                    // added in reverse: S2, S1.
                    if (lstLine.Count == lineCount && line.StartPoint.ID == p2.ID)
                    {
                        lstLine.Add(line);
                        for (int m = line.LineStations.Count - 1; m > -1; m--)
                        {
                            route.Add(line.LineStations[m]);
                        }
                        break;
                    }
                }
            }
            // The final point is appended here, because each hop adds only its start point and the
            // stations between.
            route.Add(calFindPath.Last() as Station);
            return route;
        }

        /// <summary>
        /// Returns the cheapest route cost: 0 for the same station and double.MaxValue when no
        /// route exists.
        /// </summary>
        public double GetCost(Station fromS, Station toS)
        {

            List<TransportLine> lstLine = new List<TransportLine>();
            double cost = double.MaxValue;
            FindPath(fromS, toS, ref lstLine, ref cost);
            return cost;                        
        }

        public void AlarmIdle(Shuttle shuttle, Time simTime)
        {
            SetShuttleReady(shuttle);
        }

        /// <summary>
        /// 셔틀이 바로 사용가능하도록 설정
        /// </summary>
        /// <param name="shuttle">셔틀 객체</param>
        private void SetShuttleReady(Shuttle shuttle)
        {
            // The shuttle goes back on the ready list once only, is set idle and drops its
            // command.
            AddReadyShuttle(shuttle);
            shuttle.SetIdle();
            shuttle.Command = null;
        }

        private void AddReadyShuttle(Shuttle shuttle)
        {
            // 이미 존재하는지 체크
            if (!_lstReadyVehicle.Contains(shuttle))
            {
                // 즉시 처리 가능한 비히클 리스트에 추가
                _lstReadyVehicle.Add(shuttle);
            }
        }



        /// <summary>
        /// This method has no body here, so the periodic generation event only reschedules itself.
        /// </summary>
        public override void TrafficSave()
        {
        }

        /// <summary>
        /// 결과 산출 내부 함수
        /// </summary>
        /// <param name="port">Sim 포트 실행 타입</param>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.InternalFunction(simTime, port);
                switch (port.PortType)
                {
                    case SimPort.PORT_INT.ARRIVE_SHUTTLE_GEN:
                        SimPort evnInterval = new SimPort(SimPort.PORT_INT.ARRIVE_SHUTTLE_GEN);
                        // The next generation event is scheduled 1800 after the current time.
                        base.EvtCalendar.AddEvent(simTime + 1800, this, evnInterval);
                        TrafficSave();

                        break;
                    case SimPort.PORT_INT.REQUEST_COMMAND:
                        DispatchCommands(simTime);
                        break;
                    case SimPort.PORT_INT.REQUEST_SHUTTLE_MOVE:
                        SimPort movePort = new SimPort(SimPort.PORT_EXT.START_SHUTTLE_MOVE);
                        // REQUEST_SHUTTLE_MOVE is answered by sending START_SHUTTLE_MOVE straight
                        // back to the node that asked.
                        port.FromNode.ExternalFunction(simTime, movePort);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so they do not propagate out of the
                // event handler.
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// 결과 산출 외부 함수
        /// </summary>
        /// <param name="port">Sim 포트 실행 타입</param>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.ExternalFunction(simTime, port);
                switch (port.PortType)
                {
                    case SimPort.PORT_EXT.REMOVE_COMMAND:
                        // Removing a command triggers a new dispatch round.
                        DispatchCommands(simTime);
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// 명령을 수행할 셔틀을 선택하여 반환하는 함수
        /// 사용 가능한 셔틀 중 명령 시작 지점까지 거리가 가장 짧은 셔틀을 선택합니다.
        /// </summary>
        /// <param name="command">비히클이 수행할 작업명령</param>
        /// <returns>지정된 규칙에 해당하는 비히클</returns>
        protected override Vehicle SelectOptimalVehicle(Time simTime, VCommand command)
        {
            double minDistance = double.MaxValue;
            Vehicle selectVehicle = null;

            // Failed, busy, rotating or transferring shuttles are skipped. Because the comparison
            // is strict, the earlier shuttle in LstReadyVehicle wins a tie, and a shuttle with no
            // route (cost double.MaxValue) is never selected.
            foreach (Shuttle shuttle in LstReadyVehicle)
            {
                if (shuttle.IsFailure || shuttle.IsBusy || shuttle.IsRotating || shuttle.IsTransfering)
                    continue;

                double distance = CalDistanceShuttleCmd(shuttle, command);
                if (minDistance > distance)
                {
                    minDistance = distance;
                    selectVehicle = shuttle;
                }
            }

            if (selectVehicle != null)
            {
                // If the chosen shuttle still holds a command that is not completed, that command
                // is removed from the waiting list and logged as completed. The shuttle is then
                // routed to the new command's start node.
                StopProcessingCmd(simTime, (selectVehicle as Shuttle).Command as ShuttleCommand);
                selectVehicle.CandidateRoute = CalRoute(selectVehicle as Shuttle, command.StartNode);
                selectVehicle.Destination = command.StartNode;
                return selectVehicle;
            }
            else
            {
                return null;
            }
        }

        private double CalDistanceShuttleCmd(Shuttle shuttle, VCommand command)
        {
            double distance = double.MaxValue;
            List<TransportLine> lstLine = new List<TransportLine>();
            // Distance is measured from CurStation, not from the head of an ongoing route as
            // CalRoute uses.
            FindPath(shuttle.CurStation, command.StartNode, ref lstLine, ref distance);
            return distance;
        }

        /// <summary>
        /// 대기명령 리스트에서 해당 명령 삭제
        /// </summary>
        /// <param name="cmd">삭제할 명령</param>
        private void StopProcessingCmd(Time simTime, ShuttleCommand cmd)
        {
            // A CompletedTime of 0 marks a command that is not yet completed; completed commands
            // are left alone.
            if (cmd != null && cmd.CompletedTime == 0)
            {
                DicWaitingCommand.Remove(cmd.Id);
                AddCompletedCommand(simTime, cmd);
            }
        }

        public override void ProcessCommand(Time simTime, Command com)
        {
            Shuttle shuttle = (com as ShuttleCommand).GetVehicle as Shuttle;
            com.AcquireRoute = shuttle.Route.ToList(); // 싣는 곳까지의 경로 : 라인을 떠날 때 (TransportLine.Leave) 대기 거리를 잰다


            // A shuttle with a parent starts only when the parent reports the shared position
            // free; otherwise nothing is started here.
            if (shuttle.Parent != null && shuttle.Parent.CheckSharePosEmpty(simTime, shuttle))//셔틀이 현재 공유 위치에 있다(들어온 적 있다)
            {
                processShuttle(simTime, shuttle);
            }
            else if (shuttle.Parent == null)
            {
                processShuttle(simTime, shuttle);
            }
        }

        public void processShuttle(Time simTime, Shuttle shuttle)
        {
            // The state is set before START_SHUTTLE_MOVE is delivered by a direct call, so the
            // shuttle handles its move within this same event.
            shuttle.IsBusy = true;
            shuttle.State = Vehicle.eVehicleState.Move;
            shuttle.SetChangeRoute(true);
            shuttle.AlarmStartCmd(shuttle.Command);

            SimPort port = new SimPort(SimPort.PORT_EXT.START_SHUTTLE_MOVE);
            shuttle.ExternalFunction(simTime, port);
        }

        public void ChangeRoute(Time simTime, Shuttle shuttle, Station transitStation)
        {
            //중간 지점이 있으면 도착지 까지 가는 경로와 중간 지점을 거쳐서 가는 경로가 동일할 수 없음
            shuttle.Route = CalRoute(shuttle, shuttle.Destination, transitStation);
            // The destination is kept; only the route is recomputed through the transit station,
            // and listeners are notified before the change flag is set.
            shuttle.EvtUpateRoute?.Invoke(shuttle, null);
            shuttle.SetChangeRoute(true);
        }

        public void AlarmStartLoad(Time simTime, Shuttle shuttle, ShuttleCommand command)
        {
            shuttle.State = Vehicle.eVehicleState.Loading;

            // Loading also records the command as loading, while arriving to unload only changes
            // the state.
            AddLoadingCommand(simTime, command);
        }

        public void AlarmArrive4Unload(Time simTime, Shuttle shuttle, ShuttleCommand command)
        {
            shuttle.State = Vehicle.eVehicleState.Unloading;
        }

        /// <summary>
        /// Forwards the arrival to the controller, which must be an MCS_GARDETRA for the cast to
        /// succeed.
        /// </summary>
        public void AlarmArriveEntity(Time simTime, Station StartS, Part part, TXNode loadNode)
        {

            (Mcs as MCS_GARDETRA).AlarmArriveEntity(simTime, this, StartS, part, loadNode, false);
        }

        public void AlarmCompleteLoad(Time simTime, Shuttle shuttle)
        {
            // After loading, the shuttle is routed to the command's end node and started at once.
            Station station = shuttle.Command.EndNode;
            calPathNAddEvt(simTime, shuttle, station, SimPort.PORT_EXT.START_SHUTTLE_MOVE);
        }

        public override void AlarmCompleteCommand(Time simTime, Command com)
        {
            base.AlarmCompleteCommand(simTime, com);
            Shuttle shuttle = (com as VCommand).GetVehicle as Shuttle;
            shuttle.StartRest(SimEngine.Instance.SimDateTime);
            // A shuttle that finishes at its own born station while the parent has reserved a
            // different shuttle tells the parent that its avoidance is complete.
            if (shuttle.Parent != null && shuttle.CurStation.ID == shuttle.BornStation.ID)
            {
                if (shuttle.Parent.ReservedShuttle != null && shuttle.ID != shuttle.Parent.ReservedShuttle.ID)
                {
                    shuttle.Parent.CompleteAvoid(simTime);
                }
            }

            // The shuttle is made ready before dispatch so it can take the next command at once;
            // the completion is logged afterward.
            SetShuttleReady(shuttle);//셔틀이 바로 처리할 수 있도록 설정
            DispatchCommands(simTime);//셔틀 배치
            AddCompletedCommand(simTime, com);
        }

        /// <summary>
        /// 셔틀을 대기 상태로 만드는 함수
        /// </summary>
        /// <param name="simTime">현재 시뮬레이션 시간</param>
        /// <param name="shuttle">셔틀 객체</param>
        public void AssignBornStation(Time simTime, Shuttle shuttle)
        {
            //3-5.대기장소 복귀
            if (shuttle.Destination.ID != shuttle.BornStation.ID  )
            {
                // A STANDBY command back to the born station is issued only if the shuttle is
                // heading somewhere else.
                AssignCommandExceptJob(simTime, shuttle, shuttle.BornStation, COMMAND_TYPE.STANDBY);
            }
        }

        protected override void UploadCommandLog_xml(Command command)
        {
        }

        private double CalDistanceShuttleStation(Shuttle shuttle, Station station)
        {
            double distance = double.MaxValue;
            List<TransportLine> lstLine = new List<TransportLine>();
            FindPath(shuttle.CurStation, station, ref lstLine, ref distance);
            return distance;
        }

        private void AssignCommandExceptJob(Time simTime, Shuttle shuttle, Station station, COMMAND_TYPE cmdType)
        {
            //선택적으로 지정해 줘야 한다면 
            Station startStation = shuttle.Destination != null ? shuttle.Destination : shuttle.Line.StartPoint;
            // The standby command has no part or load node. It starts at the shuttle's current
            // destination, or at its line's start point when none is set, and takes the next ID
            // from Mcs, which is then advanced.
            ShuttleCommand cmd = new ShuttleCommand(Mcs.NextCommandID, null, this, null, startStation, station, null, null, cmdType);
            Mcs.NextCommandID++;
            AddQueuedCommand(simTime, cmd);
            shuttle.CandidateRoute = CalRoute(shuttle, cmd.EndNode);
            // A route of one line and one station means the shuttle already sits at the target on
            // its current line, so the route is rebuilt through a transit station.
            if (shuttle.CandidateRoute.Count == 1 && shuttle.LstRouteStation.Count == 1)
            {
                //현재 라인이 출발지이자 도착지인 경우
                if (shuttle.CandidateRoute.First().OutLinkNodes.Count == 0)
                {
                    // On a line with no following line, the detour goes through the start point of
                    // the first two-way incoming line. If there is none, the route stays as it is.
                    foreach (TransportLine line in shuttle.CandidateRoute.First().InLinkNodes)
                    {
                        if (line.IsTwoWay)
                        {
                            Station bornStation = line.StartPoint;
                            shuttle.CandidateRoute = CalRoute(shuttle, cmd.EndNode, bornStation);
                            break;
                        }
                    }
                }
                else
                {
                    // Otherwise the detour goes through the end point of the first following line.
                    Station border = (shuttle.CandidateRoute.First().OutLinkNodes.First() as TransportLine).EndPoint;
                    shuttle.CandidateRoute = CalRoute(shuttle, cmd.EndNode, border);
                }
            }
            // The destination is set to the target before the command is assigned.
            shuttle.Destination = cmd.EndNode;
            AssignCommand(simTime, cmd, shuttle);
        }

        private void AddEvent(Time simTime, int port, SimNode node)
        {
            // Schedules an internal event for this node at the given absolute time, carrying the
            // node.
            SimPort simPort = new SimPort(port, node);

            EvtCalendar.AddEvent(simTime, this, simPort);
        }

        private void calPathNAddEvt(Time simTime, Shuttle shuttle, Station station, int exPort)
        {
            // Computes the route, snapshots it as the command's actual route, notifies listeners,
            // sets the destination and change flag, then delivers the port to the shuttle by a
            // direct call.
            shuttle.Route = CalRoute(shuttle, station);
            shuttle.Command.ActualRoute = shuttle.Route.ToList(); // 내려놓는 곳까지의 경로 : 라인을 떠날 때 (TransportLine.Leave) 운반 거리를 잰다
            shuttle.EvtUpateRoute?.Invoke(shuttle, null);
            shuttle.Destination = station;
            shuttle.SetChangeRoute(true);
            SimPort port = new SimPort(exPort);
            shuttle.ExternalFunction(simTime, port);
        }
    }
}
