/*
 * Builds a routing graph over the conveyor network and answers routing and two-way-lane questions
 * for conveyors and diverters. The constructor chains conveyors into CLine edges and makes CPoint
 * nodes for diverters and free line ends (SetNetwork). It then groups consecutive two-way
 * conveyors into numbered groups (SetTwowayGroup). InitializeNode gives each line a cost and
 * builds the Dijkstra solver that SetRoute needs. SetRoute stores a shortest path per part, and
 * AlarmArriveFromDiverter reads that path to pick a diverter's exit. The two-way methods share
 * per-group state: an occupied flag, a queue of waiting conveyors and a count of entities still
 * expected.
 */
using Simulation.Engine;
using Jalvatia.Geometry;
using Logger;
using static Jalvatia.Model.Base.ConsoleManager;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Database;

namespace Jalvatia.Model.Base
{
    public class CCS : VSubCS
    {
        /// <summary>
        /// All lines, including the conveyor-less connector lines that SetNetwork adds between
        /// directly linked diverters; route costs are set on this list.
        /// </summary>
        List<CLine> _lstCLine;
        /// <summary>
        /// Route-graph nodes: one per diverter plus one per line end not attached to a diverter;
        /// InitializeNode hands this list to CSharpDijkstra.
        /// </summary>
        List<CPoint> _lstCPoint;

        /// <summary>
        /// Conveyor ID to the line containing it; SetRoute uses it to turn a station conveyor into
        /// a start or end point.
        /// </summary>
        Dictionary<uint, CLine> _dicCLine;
        /// <summary>
        /// Keyed by diverter ID for diverter points and by ConveyorPoint ID for free line ends, so
        /// both kinds of ID share one key space.
        /// </summary>
        Dictionary<uint, CPoint> _dicCPoint;

        /// <summary>
        /// Part ID to its latest shortest route as a sequence of points, replaced on each
        /// successful SetRoute call.
        /// </summary>
        Dictionary<uint, List<TXNode>> _dicRouteByPart;

        /// <summary>
        /// Group ID, starting at 1, to the two-way conveyors in it, in discovery order.
        /// </summary>
        Dictionary<uint, List<Conveyor>> _dic2wayGroup;
        Dictionary<uint, uint> _dic2WayIDByConvID;
        /// <summary>
        /// Per group, conveyors waiting to release arrived entities, in first-come order;
        /// ProcessReserveGroupConv takes them one at a time.
        /// </summary>
        Dictionary<uint, List<Conveyor>> _dicReserv2WayGroup;
        /// <summary>
        /// Group in-use flag; only Set2WayGroupOccupied changes it.
        /// </summary>
        Dictionary<uint, bool> _dic2WayOccupied;
        /// <summary>
        /// Entities a group still expects; set by SetNeedNum, decremented by MinusNeedNum, tested
        /// by CheckChangeOccupiedState.
        /// </summary>
        Dictionary<uint, uint> _dic2WayNeedNumLeave;
        public Dictionary<uint, uint> Dic2WayNeedNumLeave { get => _dic2WayNeedNumLeave; }

        public CCS(MCS mcs) : base(mcs)
        {
            _lstCLine = new List<CLine>();
            _lstCPoint = new List<CPoint>();

            _dicCLine = new Dictionary<uint, CLine>();
            _dicCPoint = new Dictionary<uint, CPoint>();

            _dicRouteByPart = new Dictionary<uint, List<TXNode>>();

            // Every Conveyor and Diverter among the model's nodes is collected, so the graph spans
            // the whole model.
            List<Conveyor> convList = ModelManager.Instance.SimNodes.Values.Where(x => x is Conveyor).ToList().ConvertAll(x => (Conveyor)x);
            List<Diverter> divtList = ModelManager.Instance.SimNodes.Values.Where(x => x is Diverter).ToList().ConvertAll(x => (Diverter)x);

            // SetNetwork only uses the line and point collections created above, so it can run
            // before the two-way dictionaries exist; SetTwowayGroup needs them and must follow
            // their creation.
            SetNetwork(convList, divtList);

            _dic2wayGroup = new Dictionary<uint, List<Conveyor>>();
            _dic2WayIDByConvID = new Dictionary<uint, uint>();
            _dicReserv2WayGroup = new Dictionary<uint, List<Conveyor>>();
            _dic2WayOccupied = new Dictionary<uint, bool>();
            _dic2WayNeedNumLeave = new Dictionary<uint, uint>();
            SetTwowayGroup();

            // Default source for the route-cost script; it matches CalculateLineCost, setting each
            // cost to the line's length.
            ScriptCode_RouteCost = @"
            using Jalvatia.Model.Base;
            using Simulation.Engine;
            using System;
            using System.Collections.Generic;
            using System.Linq;
            
            using static Jalvatia.Model.Base.ConsoleManager;
        
            public void CalculateLineCost(List<CLine> lstLine)
            {
                for (int i = 0; i < lstLine.Count; i++)
                {
                    lstLine[i].Cost = lstLine[i].Length;
                }
            }
            ";
        }

        /// <summary>
        /// Built-in cost: each line costs its length, so Dijkstra finds the shortest path by
        /// distance; a line of length 12.5 gets cost 12.5.
        /// </summary>
        public void CalculateLineCost(List<CLine> lstLine)
        {
            for (int i = 0; i < lstLine.Count; i++)
            {
                lstLine[i].Cost = lstLine[i].Length;
            }
        }

        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);

            // The script runs only when it exists as a function and the model is in script mode;
            // otherwise the built-in cost applies. Costs must be set before the solver is built
            // below.
            if (ScriptFunction_RouteCost != null && ModelManager.Instance.IsScriptMode)
            {
                ScriptFunction_RouteCost(_lstCLine);
            }
            else
            {
                CalculateLineCost(_lstCLine);
            }

            // The solver is created only here, so SetRoute does nothing until InitializeNode has
            // run.
            List<TXNode> lstTXNode = _lstCPoint.Cast<TXNode>().ToList();
            this.CSharpDijkstra = new CSharpDijkstra(lstTXNode);
        }

        /// <summary>
        /// 2Way group 설정
        /// </summary>
        private void SetTwowayGroup()
        {
            // Scans nodes in SimNodes order; each two-way conveyor not yet grouped seeds a new
            // group, grown forward then backward. Example: two-way A→B→C reached first at B gives
            // group 1 = [B, C, A].
            uint groupID = 0;
            foreach (var sim in ModelManager.Instance.SimNodes.Values)
            {
                if (sim is Conveyor && (sim as Conveyor).GetTwoway() && !_dic2WayIDByConvID.ContainsKey(sim.ID))
                {
                    Conveyor conv = sim as Conveyor;
                    // Incremented before use, so group IDs start at 1.
                    groupID++;

                    _dic2wayGroup.Add(groupID, new List<Conveyor>());
                    _dicReserv2WayGroup.Add(groupID, new List<Conveyor>());

                    _dic2wayGroup[groupID].Add(conv);
                    _dic2WayIDByConvID.Add(conv.ID, groupID);

                    _dic2WayOccupied.Add(groupID, false);
                    _dic2WayNeedNumLeave.Add(groupID, 0);

                    //Front 방향
                    CheckFrontConv(conv, groupID);

                    //Rear 방향
                    CheckRearConv(conv, groupID);
                }
            }
        }

        /// <summary>
        /// Follows only the first out-line of each end point and stops at a non-conveyor, a one-way
        /// conveyor or one already grouped; the grouped check also ends cycles.
        /// </summary>
        private void CheckFrontConv(Conveyor conv, uint groupID)
        {
            if (conv.EndPoint.OutLines.Count > 0 && conv.EndPoint.OutLines.First() is Conveyor)
            {
                Conveyor nextConv = conv.EndPoint.OutLines.First() as Conveyor;
                if (nextConv.GetTwoway() && !_dic2WayIDByConvID.ContainsKey(nextConv.ID))
                {
                    _dic2wayGroup[groupID].Add(nextConv);
                    _dic2WayIDByConvID.Add(nextConv.ID, groupID);
                    CheckFrontConv(nextConv, groupID);
                }
            }
        }

        /// <summary>
        /// Mirror of CheckFrontConv, walking upstream through the first in-line of each start
        /// point.
        /// </summary>
        private void CheckRearConv(Conveyor conv, uint groupID)
        {
            if (conv.StartPoint.InLines.Count > 0 && conv.StartPoint.InLines.First() is Conveyor)
            {
                Conveyor nextConv = conv.StartPoint.InLines.First() as Conveyor;
                if (nextConv.GetTwoway() && !_dic2WayIDByConvID.ContainsKey(nextConv.ID))
                {
                    _dic2wayGroup[groupID].Add(nextConv);
                    _dic2WayIDByConvID.Add(nextConv.ID, groupID);
                    CheckRearConv(nextConv, groupID);
                }
            }
        }


        /// <summary>
        /// 2Way Conv group 들어온 순서대로 저장하기
        /// </summary>
        public void ReservationGroupConv(Conveyor conv)
        {
            // Non-two-way conveyors are reported and ignored.
            if (!conv.GetTwoway())
            {
                Console.WriteLine("Error in ReservationGroupConv Func. in CCS.cs");
                return;
            }
            uint groupID = _dic2WayIDByConvID[conv.ID];
            // A conveyor is queued once even if it reserves again, keeping its first position.
            if (!_dicReserv2WayGroup[groupID].Contains(conv))
            {
                _dicReserv2WayGroup[groupID].Add(conv);
            }
        }

        /// <summary>
        /// 2Way Conv의 예약 컨베이어 처리
        /// </summary>
        public void ProcessReserveGroupConv(Time simTime, uint convID)
        {
            // convID picks only the group; the conveyor served is the oldest reservation in that
            // group, not necessarily convID's own.
            uint groupID = _dic2WayIDByConvID[convID];
            if (_dicReserv2WayGroup[groupID].Count > 0)
            {
                Conveyor conv = _dicReserv2WayGroup[groupID].First();

                //컨베이어 옮기기 
                _dicReserv2WayGroup[groupID].RemoveAt(0);
                // Removal comes before processing, so a reservation made during
                // ProcessArrivedEntities joins the back of the queue instead of being dropped.
                conv.ProcessArrivedEntities(simTime);
            }
        }

        /// <summary>
        /// 2Way Group에 대한 Occupied 값 설정하기
        /// </summary>
        public void Set2WayGroupOccupied(Time simTime, Conveyor conv, bool bOccupied)
        {
            if (!conv.GetTwoway())
            {
                Console.WriteLine("Error in Set2WayGroupOccupied Func. in CCS.cs");
                return;
            }
            uint groupID = _dic2WayIDByConvID[conv.ID];


            // Release is refused while any conveyor in the group still has entered entities; the
            // method then returns with the flag unchanged.
            if (!bOccupied)
            {
                //Occupied 값을 false로 변ㄱ바 하는 경우는 array에 입장할 때
                //모두 입장했는지 확인하기
                foreach (var c in _dic2wayGroup[groupID])
                {
                    if (c.EnteredEntities.Count > 0)
                        return;
                }
            }

            // Setting true needs no check; setting false reaches here only once no conveyor in the
            // group holds entered entities.
            _dic2WayOccupied[groupID] = bOccupied;

            //도착한 entity 바로 처리해주기
            if (!bOccupied)
            {
                // Each release serves one waiting conveyor, the oldest.
                ProcessReserveGroupConv(simTime, conv.ID);
            }
        }

        /// <summary>
        /// group의 Occupied 상태 가져오기
        /// </summary>
        public bool Get2WayOccupied(Conveyor conv)
        {
            // Unlike Set2WayGroupOccupied, this does not return after reporting; the group lookup
            // still runs.
            if (!conv.GetTwoway())
            {
                Console.WriteLine("Error in Get2WayOccupied Func. in CCS.cs");
            }
            uint groupID = _dic2WayIDByConvID[conv.ID];

            return _dic2WayOccupied[groupID];
        }

        /// <summary>
        /// 몇개의 entity를 받을 지 NeedNum 설정
        /// </summary>
        public void SetNeedNum(Conveyor conv, uint num)
        {
            if (!conv.GetTwoway())
            {
                Console.WriteLine("Error in AddNeedNum Func. in CCS.cs");
            }
            uint groupID = _dic2WayIDByConvID[conv.ID];
            // Overwrites any remaining count rather than adding to it.
            _dic2WayNeedNumLeave[groupID] = num;
        }

        /// <summary>
        /// 몇개 남았는지 NeedNum -1
        /// </summary>
        public void MinusNeedNum(Conveyor conv)
        {
            if (!conv.GetTwoway())
            {
                Console.WriteLine("Error in MinusNeedNum Func. in CCS.cs");
            }
            uint groupID = _dic2WayIDByConvID[conv.ID];
            // Each call counts one received entity against the group's remaining count.
            _dic2WayNeedNumLeave[groupID] = _dic2WayNeedNumLeave[groupID] - 1;
        }

        /// <summary>
        /// 현재 라인이 모두 받았는지
        /// </summary>
        public bool CheckChangeOccupiedState(Conveyor conv)
        {
            if (!conv.GetTwoway())
            {
                Console.WriteLine("Error in CheckChangeOccupiedState Func. in CCS.cs");
            }
            uint groupID = _dic2WayIDByConvID[conv.ID];
            // For the unsigned count, <= 0 holds only at exactly 0; after SetNeedNum(conv, 2) and
            // two MinusNeedNum calls this returns true.
            if (_dic2WayNeedNumLeave[groupID] <= 0)
                return true;
            return false;
        }




        /// <summary>
        /// Builds the graph in passes: chain conveyors into lines, index conveyors by line, make a
        /// point per diverter, attach each line's ends, then join directly linked diverters with
        /// empty lines. Diverter points must exist before line ends are attached, since ends reuse
        /// them.
        /// </summary>
        public void SetNetwork(List<Conveyor> convs, List<Diverter> divts)
        {
            List<Conveyor> lstCheck = new List<Conveyor>();

            for (int i = 0; i < convs.Count; i++)
            {
                // Every conveyor gets this CS, including any that ends up in no line.
                convs[i].CS = this;

                if (!lstCheck.Contains(convs[i]))
                {
                    // Only chain heads start a line: a conveyor with no in-link or whose first
                    // in-link is not a conveyor. The others are collected while walking from their
                    // head.
                    if (convs[i].InLinkNodes.Count == 0 || !(convs[i].InLinkNodes.First() is Conveyor))
                    {
                        List<Conveyor> refLst = new List<Conveyor>();

                        GetConveyors(convs[i], ref lstCheck, ref refLst);

                        //CLine
                        CLine line = new CLine(refLst);
                        _lstCLine.Add(line);
                    }
                }
            }
            // If a conveyor appears in more than one line, the first line keeps it.
            for (int i = 0; i < _lstCLine.Count; i++)
            {
                CLine line = _lstCLine[i];
                for (int j = 0; j < line.LstConveyor.Count; j++)
                {
                    Conveyor conv = line.LstConveyor[j];
                    if (!_dicCLine.ContainsKey(conv.ID))
                    {
                        _dicCLine.Add(conv.ID, line);
                    }
                }
            }

            for (int i = 0; i < divts.Count; i++)
            {
                Diverter divt = divts[i];
                divt.CS = this;
                CPoint pt = new CPoint(divt);
                _lstCPoint.Add(pt);
                _dicCPoint.Add(divt.ID, pt);
            }


            for (int i = 0; i < _lstCLine.Count; i++)
            {
                CLine line = _lstCLine[i];

                //StartPoint
                ConveyorPoint lpChckFirst = line.FirstConv.StartPoint as ConveyorPoint;
                Diverter fDivt = null;
                // A line starts at the diverter feeding its first conveyor when that is the first
                // in-link; otherwise it gets its own point at the first conveyor's start point.
                if (line.FirstConv.InLinkNodes.Count > 0 && line.FirstConv.InLinkNodes.First() is Diverter)
                {
                    fDivt = line.FirstConv.InLinkNodes.First() as Diverter;
                }

                CPoint fStartCPoint = null;
                if (fDivt == null)
                {
                    fStartCPoint = new CPoint(lpChckFirst);
                    _dicCPoint.Add(lpChckFirst.ID, fStartCPoint);
                    _lstCPoint.Add(fStartCPoint);
                }
                else
                {
                    // Several lines leaving one diverter share its point, giving it several
                    // out-lines.
                    fStartCPoint = _dicCPoint[fDivt.ID];
                }
                line.StartPoint = fStartCPoint;
                fStartCPoint.OutLines.Add(line);


                //EndPoint
                ConveyorPoint lpChckLast = line.LastConv.EndPoint as ConveyorPoint;
                Diverter lDivt = null;
                if (line.LastConv.OutLinkNodes.Count > 0 && line.LastConv.OutLinkNodes.First() is Diverter)
                {
                    lDivt = line.LastConv.OutLinkNodes.First() as Diverter;
                }

                CPoint lEndCPoint = null;
                if (lDivt == null)
                {
                    lEndCPoint = new CPoint(lpChckLast);
                    _dicCPoint.Add(lpChckLast.ID, lEndCPoint);
                    _lstCPoint.Add(lEndCPoint);
                }
                else
                {
                    lEndCPoint = _dicCPoint[lDivt.ID];
                }
                line.EndPoint = lEndCPoint;
                lEndCPoint.InLines.Add(line);
            }

            for (int i = 0; i < _lstCPoint.Count; i++)
            {
                CPoint pt = _lstCPoint[i];
                if (pt.Divt != null)
                {
                    Diverter divt = pt.Divt;

                    // A diverter with no lines feeding it is linked from each in-link node that
                    // already has a point, such as an adjacent diverter, through a line with no
                    // conveyors.
                    if (pt.InLines.Count == 0)
                    {
                        for (int j = 0; j < divt.InLinkNodes.Count; j++)
                        {
                            if (_dicCPoint.ContainsKey(divt.InLinkNodes[j].ID))
                            {
                                CPoint yb = _dicCPoint[divt.InLinkNodes[j].ID];
                                CLine ln = new CLine(new List<Conveyor>());
                                // Connector lines join _lstCLine, so InitializeNode gives them a
                                // cost too.
                                _lstCLine.Add(ln);
                                yb.OutLines.Add(ln);
                                pt.InLines.Add(ln);

                                ln.StartPoint = yb;
                                ln.EndPoint = pt;
                            }
                        }
                    }
                    // Same for the outgoing side; these empty lines let routes pass between
                    // diverters joined without a conveyor.
                    if (pt.OutLines.Count == 0)
                    {
                        for (int j = 0; j < divt.OutLinkNodes.Count; j++)
                        {
                            if (_dicCPoint.ContainsKey(divt.OutLinkNodes[j].ID))
                            {
                                CPoint yb = _dicCPoint[divt.OutLinkNodes[j].ID];
                                CLine ln = new CLine(new List<Conveyor>());
                                _lstCLine.Add(ln);

                                pt.OutLines.Add(ln);
                                yb.InLines.Add(ln);

                                ln.StartPoint = pt;
                                ln.EndPoint = yb;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends conv and the conveyors after it, following only the first out-link while it is a
        /// conveyor; the refLst check stops a loop of conveyors from recursing forever. Example:
        /// A→B→C→diverter gives [A, B, C].
        /// </summary>
        public void GetConveyors(Conveyor conv, ref List<Conveyor> lstCheck, ref List<Conveyor> refLst)
        {
            if (refLst.Contains(conv))
            {
                return;
            }
            refLst.Add(conv);
            lstCheck.Add(conv);

            if (conv.OutLinkNodes.Count > 0 && conv.OutLinkNodes.First() is Conveyor)
            {
                GetConveyors(conv.OutLinkNodes.First() as Conveyor, ref lstCheck, ref refLst);
            }
        }


        public void AlarmArriveEntity(Time simTime, Station StartS, Part part, TXNode loadNode)
        {
            (Mcs as MCS_GARDETRA).AlarmArriveEntity(simTime, this, StartS, part, loadNode, false);
        }

        /// <summary>
        /// Start Station의 Conveyor, End Station의 Conveyor가 주어지면
        /// Route를 설정해주는 함수이다.
        /// </summary>
        /// <param name="startS"> start station의 conveyor, 입력으로 주어지지 않으면 null이 입력됨</param>
        /// <param name="endS"> end station의 conveyor, 입력으로 주어지지 않으면 null이 입력됨</param>
        public void SetRoute(Part part, Conveyor startS, Conveyor endS)
        {
            // Any exception, such as one station given and the other null or a conveyor in no
            // line, is swallowed and leaves the part's stored route unchanged.
            try
            {
                if (this.CSharpDijkstra == null)
                    return;

                CPoint pt1;
                CPoint pt2;

                // With no stations, the route runs from the first line's start to the last line's
                // end in _lstCLine order.
                if (startS == null && endS == null)
                {
                    pt1 = _lstCLine.First().StartPoint as CPoint;
                    pt2 = _lstCLine.Last().EndPoint as CPoint;
                }
                else
                {
                    // Uses the start of startS's line and the end of endS's line, so the route
                    // covers both whole lines.
                    pt1 = _dicCLine[startS.ID].StartPoint as CPoint;
                    pt2 = _dicCLine[endS.ID].EndPoint as CPoint;
                }
                double compareValue = -1;
                List<TXNode> shrtRouteNodeList = this.CSharpDijkstra.GetRouteList(pt1, pt2, ref compareValue);

                if (!_dicRouteByPart.ContainsKey(part.ID))
                {
                    _dicRouteByPart.Add(part.ID, new List<TXNode>());
                }
                // An existing route is replaced, not extended.
                _dicRouteByPart[part.ID] = shrtRouteNodeList;
            }
            catch (Exception)
            {
            }
        }

        public void AlarmArriveFromDiverter(Time simTime, Part part, Diverter diverter)
        {
            // With a single exit no route is needed; the part goes that way even without a stored
            // route.
            if (diverter.OutLinkNodes.Count == 1)
            {
                TXNode txOutLinkNode = diverter.OutLinkNodes.First();

                diverter.SendDirectionDecision(simTime, part, txOutLinkNode);
                return;
            }
            if (diverter.OutLinkNodes.Count > 0)
            {
                //============== 여기서 part id에 따라서 Route 값 가져오기 ====================//
                if (diverter.TYPE.Equals(DIVERTER_TYPE.DEFAULT))
                {

                    // The part needs a route from SetRoute; a missing entry throws here.
                    List<TXNode> routes = _dicRouteByPart[part.ID];

                    //현재 Diverter 찾기
                    CPoint cptDivt = _dicCPoint[diverter.ID];
                    CLine cln = null;
                    //현재 divt 찾기
                    for (int i = 0; i < routes.Count; i++)
                    {
                        // Finds this diverter in the route, takes the next point, then the
                        // out-line ending there. Example: route P1, D, P3 at diverter D selects
                        // D's out-line whose end point is P3.
                        if (cptDivt.ID == routes[i].ID)
                        {
                            CPoint cptNext = routes[i + 1] as CPoint;
                            //다음 라인 찾기
                            for (int j = 0; j < cptDivt.OutLines.Count; j++)
                            {
                                if (cptDivt.OutLines[j].EndPoint.ID == cptNext.ID)
                                {
                                    cln = cptDivt.OutLines[j] as CLine;
                                    break;
                                }
                            }
                        }
                    }

                    if (cln != null)
                    {
                        //router에 있는 컨베이어중 conveyor에 연결된 컨베이어와 같은 컨베이어가 있는지 찾음
                        Conveyor destConv = cln.FirstConv;

                        //그 앞에 있는 컨베이어가 어떤 diverter 갈래인지 알려줘서
                        //diverter에서 array 뽑는거에서 route를 설정해줘야함
                        for (int i = 0; i < diverter.OutLinkNodes.Count; i++)
                        {
                            // A line without a conveyor leads straight to another node, so the
                            // exit is matched by comparing the out-link's registered point with
                            // the line's end point by reference.
                            if (destConv == null)
                            {
                                //컨베이어 없이 바로 연결된 라인인 경우 끝 point로 갈래 찾기
                                if (_dicCPoint.ContainsKey(diverter.OutLinkNodes[i].ID) && ReferenceEquals(_dicCPoint[diverter.OutLinkNodes[i].ID], cln.EndPoint))
                                {
                                    diverter.SendDirectionDecision(simTime, part, diverter.OutLinkNodes[i]);
                                    return;
                                }
                                continue;
                            }
                            // When the line has conveyors, the exit must be its first conveyor, so
                            // diverter exits are skipped.
                            if (diverter.OutLinkNodes[i] is Diverter) continue;
                            if (diverter.OutLinkNodes[i].ID == destConv.ID)
                            {
                                TXNode txOutLinkNode = diverter.OutLinkNodes[i];

                                diverter.SendDirectionDecision(simTime, part, txOutLinkNode);
                                return;
                            }
                        }
                        //error
                        return;
                    }
                    else
                    {
                        // No out-line leads to the next route point, so no direction is sent.
                        Console.WriteLine("Error 2 in AlarmArriveFromDiverter Func. in CCS.cs");
                    }
                }
            }
            else
            {
                Console.WriteLine("Error in AlarmArriveFromDiverter Func. in CCS.cs");
            }
        }
    }
}
