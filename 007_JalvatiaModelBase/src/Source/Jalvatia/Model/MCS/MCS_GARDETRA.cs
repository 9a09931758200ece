/*
 * Turns the factory layout into a routing graph, computes and caches routes over it, and turns
 * each hop of a part's route into commands for the AGV, lifter, stocker, shuttle, OHT, conveyor
 * and person controllers. CreateCS builds the graph once through SetCSDijkstra: connected
 * transport lines become single NW nodes, equipment nodes are split into one node per link, and
 * heavily linked hubs absorb their dead-end neighbours before a Dijkstra solver is built over the
 * result. CreateCS then creates the sub-controllers, which InitializeNode wires through SetCS.
 * CalRoute expands an NW path into physical stations and caches it in _dicRoute, and each part
 * gets its own copy in _dicPartRoute. ExternalFunction starts a lot on its first hop, and
 * AlarmArriveEntity consumes the part's copy from the front as the part reaches each station.
 */
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Extends MCS by overriding ExternalFunction, InternalFunction, InitializeNode and GetRoute;
    /// port types ExternalFunction does not recognise go to the MCS handling, and exceptions in
    /// both port handlers are logged instead of propagated.
    /// </summary>
    public class MCS_GARDETRA : MCS
    {
        /// <summary>
        /// Route cache keyed by (start NW node ID, end NW node ID), each value being the physical
        /// node sequence built by CalRoute. CalRoute adds entries and nothing in this class removes
        /// them, so a pair is calculated once and callers copy the list before changing it.
        /// </summary>
        private Dictionary<KeyValuePair<uint, uint>, List<TXNode>> _dicRoute;
        /// <summary>
        /// Remaining route of each part, keyed by part ID. AlarmArriveEntity consumes it from the
        /// front, removing the head as each hop is commanded, so index 0 is the next position the
        /// part's arrival is matched against.
        /// </summary>
        private Dictionary<uint, List<TXNode>> _dicPartRoute;
        /// <summary>
        /// Lifter group name to its lifters, filled by SetLifterGroup. CalRoute indexes this map by
        /// a lifter's GroupName, so any lifter carrying a group name must belong to a group loaded
        /// here beforehand.
        /// </summary>
        private Dictionary<string, List<Lifter>> _lifterGroup;
        /// <summary>
        /// For each (start, end) NW pair whose route crosses a grouped lifter, one alternative
        /// physical route per lifter of that group, stored together with that lifter's ID and
        /// IsAnode value.
        /// </summary>
        private Dictionary<(uint PartID, uint lifterEndID), List<(uint, ANODE, List<TXNode>)>> _dicRouteLifter;
        /// <summary>
        /// Per-lifter counter, created at zero for each lifter that appears in an alternative
        /// stored in _dicRouteLifter.
        /// </summary>
        private Dictionary<uint, int> _lifterIncome;
        /// <summary>
        /// Maps each component ID (line, point, station, stocker or equipment) to the NW node that
        /// contains it; built by SetCSDijkstra and used to translate physical nodes into graph
        /// nodes.
        /// </summary>
        private Dictionary<uint, NWNode> _dicCheck;
        /// <summary>
        /// Shortest-path solver built over the hub-reduced NW list; GetRouteList calls it, so any
        /// routing needs SetCSDijkstra to have run first.
        /// </summary>
        private Dijkstra _nwDijkstra;
        /// <summary>
        /// Every NW node, including neighbours folded into hubs; GetNWNode, CalRoute and CalRoutes
        /// search this list, not the solver's reduced one.
        /// </summary>
        private List<NWNode> _lstDijkNode;
        /// <summary>
        /// Link ID to the NW nodes created from that link when equipment nodes are split per link;
        /// one link can carry both the out-side copy of its source and the in-side copy of its
        /// target.
        /// </summary>
        private Dictionary<uint, List<NWNode>> _dicNWNode;
        public Dictionary<uint, List<NWNode>> DicNWNode
        {
            get { return _dicNWNode; }
        }

        public Dijkstra NWDijkstra
        {
            get { return _nwDijkstra; }
        }
        /// <summary>
        /// Next NW node ID; post-incremented at every NWNode creation, so IDs stay distinct across
        /// the first-pass nodes and the per-link replacement nodes.
        /// </summary>
        private uint _nWId;
        /// <summary>
        /// Set by SetCS so that InitializeNode performs the wiring only on its first call.
        /// </summary>
        private bool _bSetCS;

        /// <summary>
        /// Hub NW ID to the neighbour nodes folded into it by ProcessHub.
        /// </summary>
        private Dictionary<uint, List<NWNode>> dicNodeByHubID = new Dictionary<uint, List<NWNode>>();
        /// <summary>
        /// Folded neighbour NW ID to its hub; CheckHub reads it to substitute the hub as a Dijkstra
        /// endpoint.
        /// </summary>
        private Dictionary<uint, NWNode> dicHubNodeByNodeID = new Dictionary<uint, NWNode>();

        /// <summary>
        /// Creates the empty route and lifter maps; _dicCheck, _lstDijkNode and the solver stay
        /// null until SetCSDijkstra runs through CreateCS.
        /// </summary>
        public MCS_GARDETRA() : base()
        {
            _dicRoute = new Dictionary<KeyValuePair<uint, uint>, List<TXNode>>();
            _dicPartRoute = new Dictionary<uint, List<TXNode>>();
            _dicNWNode = new Dictionary<uint, List<NWNode>>();
            _lifterGroup = new Dictionary<string, List<Lifter>>();
            _lifterIncome = new Dictionary<uint, int>();
            _dicRouteLifter = new Dictionary<(uint, uint), List<(uint, ANODE, List<TXNode>)>>();
            _nWId = 0;
            _bSetCS = false;
        }

        /// <summary>
        /// Runs the MCS initialisation, then SetCS on the first call only. SetLCS reads the LCS
        /// objects that CreateLCS attached to each lifter, so CreateCS has to come before this.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            if (!_bSetCS)
                SetCS(evtCal);
        }

        /// <summary>
        /// Copies ModelManager's lifter groups into _lifterGroup and stamps each lifter with its
        /// group name. Dictionary.Add throws on an existing key, so calling this a second time with
        /// the same groups fails; each listed ID must be a Lifter in SimNodes, otherwise the cast
        /// gives null and the GroupName assignment throws.
        /// </summary>
        public void SetLifterGroup()
        {
            foreach (var kv in ModelManager.Instance.LifterGroup)
            {
                _lifterGroup.Add(kv.Key, new List<Lifter>());
                foreach (var id in kv.Value)
                {
                    _lifterGroup[kv.Key].Add(ModelManager.Instance.SimNodes[(uint)id] as Lifter);
                    (ModelManager.Instance.SimNodes[(uint)id] as Lifter).GroupName = kv.Key;
                }                    
            }
        }

        /// <summary>
        /// Returns the part's live remaining-route list, not a copy; a part that never had a route
        /// stored raises KeyNotFoundException.
        /// </summary>
        public List<TXNode> GetPartRoute(uint partIdx)
        {
            return _dicPartRoute[partIdx];
        }
        #region Port Interface
        /// <summary>
        /// Handles lot creation and MR staging; every other port type is passed to MCS. Any
        /// exception, such as a route pair missing from the cache, is logged and the event is
        /// dropped.
        /// </summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            try
            {
                Part part = port.Object as Part;
                int nPortType = port.PortType;

                switch (nPortType)
                {
                    case GARDETRA_PortType.GARDETRA_CREATE_LOT:
                        {
                            // The port's FromNode tells which leg is being sent: when it is the MR
                            // waypoint the part continues from the waypoint, otherwise it leaves
                            // the MR start node.
                            TXNode fromNode = port.FromNode == part.MR.WayPoint ? part.MR.WayPoint : part.MR.StartNode;
                            TXNode toNode = part.MR.EndNode;

                            // In AI logistics mode no route is calculated; SendMRbyAI only
                            // schedules enable and disable events on the start and end nodes.
                            if (ModelManager.Instance.IsAILogistics)
                            {
                                SendMRbyAI(simTime, part);
                            }
                            else
                            {
                                // With a waypoint, the first leg stops at it: a part not leaving
                                // from the waypoint is routed start-to-waypoint, while the call
                                // from the waypoint keeps toNode as the MR end.
                                if (part.MR.WayPoint != null)
                                {
                                    if (fromNode != part.MR.WayPoint)
                                        toNode = part.MR.WayPoint;
                                }

                                // True when the part already had a stored route that had been
                                // fully consumed, i.e. the part is being re-sent; only then does
                                // an IROCV first node get the UTB command further down.
                                bool bModifyRoute = false;
                                if (!_dicPartRoute.ContainsKey(part.ID))
                                {
                                    // CalRoute fills _dicRoute for the pair when missing, and the
                                    // part gets its own copy because AlarmArriveEntity removes
                                    // entries from it as the part advances.
                                    CalRoute(fromNode as NWNode, toNode as NWNode);
                                    _dicPartRoute.Add(part.ID, new List<TXNode>(_dicRoute[new KeyValuePair<uint, uint>(fromNode.ID, toNode.ID)]));
                                }
                                else
                                {
                                    bModifyRoute = _dicPartRoute[part.ID].Count == 0;
                                    CalRoute(fromNode as NWNode, toNode as NWNode);
                                    _dicPartRoute[part.ID] = new List<TXNode>(_dicRoute[new KeyValuePair<uint, uint>(fromNode.ID, toNode.ID)]);
                                }

                                // A part with a BelowPart stops here once its route is stored;
                                // this handler issues no command for it.
                                if (part.BelowPart != null)
                                    return;

                                TXNode firstNode = _dicPartRoute[part.ID].First();
                                // When the route starts at a stocker, a crane command is built
                                // here directly instead of asking the first node for a data
                                // request.
                                if (firstNode is Stocker)
                                {
                                    SimObj node = part.CurNode;
                                    StockerRailStation stk = null;
                                    // The pick-up rail station comes from where the part sits: a
                                    // rack's first in-link, or the rail station fed by a
                                    // home-position conveyor's first station; if that station has
                                    // no out-links, the rail station is read from the conveyor
                                    // after it instead.
                                    if (node is RackBuffer rack)
                                    {
                                        stk = rack.InLinkNodes.First() as StockerRailStation;
                                    }
                                    else if (node is Conveyor conv)
                                    {
                                        switch (conv.TYPE)
                                        {
                                            case CONVEYOR_TYPE.HOMEPOSTION:
                                                if (conv.LineStations.First().OutLinkNodes.Count == 0)
                                                {
                                                    stk = (conv.OutLinkNodes.First() as Conveyor).LineStations.First().OutLinkNodes.First() as StockerRailStation;
                                                }
                                                else
                                                {
                                                    stk = (node as Conveyor).LineStations.First().OutLinkNodes.First() as StockerRailStation;
                                                }
                                                break;
                                            case CONVEYOR_TYPE.GENERAL:
                                            case CONVEYOR_TYPE.ASSEMBLY:
                                            default:
                                                // Other conveyor types leave stk null, so the access
                                                // to stk.CS below throws and the outer catch logs
                                                // it.
                                                Console.WriteLine("ERRRROR!!");
                                                break;
                                        }
                                    }

                                    SCS scs = stk.CS as SCS;
                                    // The from NW node was created for a single link, and that
                                    // link's target decides the drop-off: a ConveyorStation hands
                                    // over to its conveyor line, a StockerInOutPort to the port,
                                    // each reached through the rail station feeding it.
                                    uint id = (uint)ModelManager.Instance.Links[(fromNode as NWNode).LinkID].ToID;
                                    if (ModelManager.Instance.SimNodes[id] is ConveyorStation)
                                    {
                                        Conveyor conv = (ModelManager.Instance.SimNodes[id] as ConveyorStation).Line;
                                        var outStk = conv.LineStations.First().InLinkNodes.First() as StockerRailStation;
                                        GenStockerCommand(simTime, scs, part, stk, outStk, node as TXNode, conv);
                                    }
                                    else if (ModelManager.Instance.SimNodes[id] is StockerInOutPort)
                                    {
                                        StockerInOutPort stkInOut = ModelManager.Instance.SimNodes[id] as StockerInOutPort;
                                        var outStk = stkInOut.InLinkNodes.First() as StockerRailStation;
                                        GenStockerCommand(simTime, scs, part, stk, outStk, node as TXNode, stkInOut);
                                    }

                                    // A DATA_REQUEST to the stocker's SCS follows the queued
                                    // command, the same step every command path in this class ends
                                    // with.
                                    var sp = new SimPort(GARDETRA_PortType.DATA_REQUEST, this);
                                    scs.ExternalFunction(simTime, sp);
                                    return;
                                }

                                TXNode firstNode_firstEQP = _dicPartRoute[part.ID].First();
                                // An IROCV first node on a re-sent route gets a UTB command sent
                                // to the conveyor the part is on instead of a data request; the
                                // part must then be sitting on a Conveyor for the cast to succeed.
                                if (firstNode_firstEQP is IROCV && bModifyRoute)
                                {
                                    var sp = new SimPort(GARDETRA_PortType.UTB_CMD, part);
                                    (part.CurNode as Conveyor).ExternalFunction(simTime, sp);
                                    return;
                                }

                                // The route needs at least two entries here; index 1 is the next
                                // hop that the first node must send the part toward.
                                var nextStep = _dicPartRoute[part.ID][1];
                                // If the first node links straight to the next hop, that link is
                                // used. For an IROCV the check starts at the conveyor line owning
                                // the next station; for other nodes IsRightNode is called with
                                // equal start and end and returns true at once.
                                if (firstNode.OutLinkNodes.Contains(nextStep))
                                {
                                    TXNode firstNextNode = nextStep;
                                    if (firstNode is IROCV)
                                        firstNextNode = (nextStep as ConveyorStation).Line;
                                    var lstTemp = new List<TXNode>();
                                    // For a SourcePinSample first node the request is sent
                                    // whatever the check returns; for other nodes a failed check
                                    // ends the handler without any request.
                                    if (IsRightNode(firstNextNode, nextStep, ref lstTemp) || firstNode is SourcePinSample)
                                    {
                                        var sp = new SimPort(GARDETRA_PortType.GARDETRA_DATA_REQUEST, part, nextStep);
                                        _dicPartRoute[part.ID].First().ExternalFunction(simTime, sp);
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    // Otherwise each out-link is tried in order, and the first
                                    // from which IsRightNode reaches the next hop receives the
                                    // part; a fresh visited list per candidate keeps one failed
                                    // search from blocking the next. If no out-link qualifies
                                    // nothing is sent.
                                    foreach (TXNode node in firstNode.OutLinkNodes)
                                    {
                                        TXNode firstNextNode = node;
                                        if (firstNode is IROCV)
                                            firstNextNode = (node as ConveyorStation).Line;
                                        var lstTemp = new List<TXNode>();
                                        if (IsRightNode(firstNextNode, nextStep, ref lstTemp) || firstNode is SourcePinSample)
                                        {
                                            var sp = new SimPort(GARDETRA_PortType.GARDETRA_DATA_REQUEST, part, node);
                                            _dicPartRoute[part.ID].First().ExternalFunction(simTime, sp);
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        break;
                    case GARDETRA_PortType.GARDETRA_STAGE_MR:
                        {
                            // Staging only stores a copy of the cached start-to-end route; unlike
                            // lot creation it never calls CalRoute, so the pair must already be in
                            // _dicRoute or the lookup throws and is logged.
                            TXNode fromNode = part.MR.StartNode;
                            TXNode toNode = part.MR.EndNode;

                            if (!_dicPartRoute.ContainsKey(part.ID))
                            {
                                _dicPartRoute.Add(part.ID, new List<TXNode>(_dicRoute[new KeyValuePair<uint, uint>(fromNode.ID, toNode.ID)]));
                            }
                            else
                            {
                                _dicPartRoute[part.ID] = new List<TXNode>(_dicRoute[new KeyValuePair<uint, uint>(fromNode.ID, toNode.ID)]);
                            }
                            break;
                        }
                    default: // MES 의 이동 요청 (MCS)
                        base.ExternalFunction(simTime, port);
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Delegates to MCS, logging any exception instead of propagating it.
        /// </summary>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.InternalFunction(simTime, port);
            }
            catch (Exception e)
            {
                Logger.ErrorLogger.SaveLog(e);
            }
        }

        #endregion

        #region CreateCMD

        /// <summary>
        /// Builds a JOB command with the current NextCommandID, advances the counter and queues the
        /// command on the OHT controller. The person, AGV, shuttle and stocker variants follow the
        /// same steps, so command IDs issued by this MCS do not repeat across command kinds.
        /// </summary>
        public void GenOhtCommand(Time simTime, OCS cs, Part part, Station startS, Station endS, TXNode loadNode, TXNode unloadNode)
        {
            #region 로봇명령
            OhtCommand cmd = new OhtCommand(NextCommandID, part.MR, cs, part, startS, endS, loadNode, unloadNode, COMMAND_TYPE.JOB);
            NextCommandID++;
            cs.AddQueuedCommand(simTime, cmd);

            #endregion
        }

        /// <summary>
        /// Person-carrier counterpart of GenOhtCommand, taking its ID from the same counter.
        /// </summary>
        public void GenPersonCommand(Time simTime, PCS cs, Part part, Station startS, Station endS, TXNode loadNode, TXNode unloadNode)
        {
            #region 명령
            PersonCommand cmd = new PersonCommand(NextCommandID, part.MR, cs, part, startS, endS, loadNode, unloadNode, COMMAND_TYPE.JOB);
            NextCommandID++;
            cs.AddQueuedCommand(simTime, cmd);
            #endregion
        }
        public void GenCraneCommand(Time simTime, SCCS cs, string partName, uint CraneCount, TXNode unloadNode)
        {
            #region 스토커 크레인 명령
            #endregion
        }

        /// <summary>
        /// Linear search of the full NW list by NW ID (not component ID); returns null when no node
        /// has that ID. ProcessHub uses it to fetch each hub before trimming its links.
        /// </summary>
        public NWNode GetNWNode(uint id)
        {
            return _lstDijkNode.Find(x => x.ID == id);
        }

        /// <summary>
        /// Queues an AGV JOB command, but first balances drop-offs: when the destination station
        /// unloads onto a conveyor that shares its first lifter with other conveyors on the same
        /// AGV line, the least-assigned one is chosen and the part's route is rewritten to it.
        /// </summary>
        public void GenAgvCommand(Time simTime, ACS cs, Part part, Station startS, Station endS, TXNode loadNode, TXNode unloadNode)
        {
            #region 명령
            if (endS.OutLinkNodes.First() is Conveyor conv)
            {
                // _dicCheck gives the conveyor's NW node, whose LstSameConvNW was filled by
                // SetCSDijkstra with conveyors that lead to the same first lifter.
                var nwNode = _dicCheck[conv.ID];
                if (nwNode.LstSameConvNW.Count > 0)
                {
                    // count starts at int.MaxValue, so the conveyor's own node is always the first
                    // candidate; the >= comparison lets a later peer with an equal count replace
                    // it. Example: own count 2, peers 1 and 1: the second peer is picked and its
                    // count becomes 2.
                    var count = int.MaxValue;
                    NWNode selNWNode = null;
                    if (count >= nwNode.AssignCnt) //중요!! 최초 배정시, CNV.AssignCount는 0으로 초기화되어 있어서, 0보다 큰 값이 들어가는 순간 다음걸 탐색하지 않음.
                    {
                        count = nwNode.AssignCnt;
                        selNWNode = nwNode;
                    }
                    foreach (var nw in nwNode.LstSameConvNW)
                    {
                        if (count >= nw.AssignCnt)
                        {
                            count = nw.AssignCnt;
                            selNWNode = nw;
                        }
                    }
                    if (selNWNode != null)
                    {
                        var originEnd = endS;
                        // The new destination is the AGV station that feeds the chosen conveyor,
                        // read from the first key of its DicOriIn; the cast assumes that key is an
                        // AgvRailLineStation.
                        endS = ModelManager.Instance.SimNodes[selNWNode.DicOriIn.First().Key] as AgvRailLineStation;
                        selNWNode.AssignCnt++;

                        // Iterating a ToList copy lets entries of the live list be replaced in
                        // place: the original conveyor becomes the new station's first out-link
                        // and the original end station becomes the new one, each at its old index,
                        // so later hops keep their positions.
                        foreach (var eqp in _dicPartRoute[part.ID].ToList())
                        {
                            if (eqp == conv)
                            {
                                int index = _dicPartRoute[part.ID].IndexOf(eqp);
                                _dicPartRoute[part.ID].RemoveAt(index);
                                _dicPartRoute[part.ID].Insert(index, endS.OutLinkNodes.First());
                            }
                            else if (eqp == originEnd)
                            {
                                int index = _dicPartRoute[part.ID].IndexOf(eqp);
                                _dicPartRoute[part.ID].RemoveAt(index);
                                _dicPartRoute[part.ID].Insert(index, endS);
                            }
                        }
                    }
                }
            }

            AgvCommand cmd = new AgvCommand(NextCommandID, part.MR, cs, part, startS, endS, loadNode, unloadNode, COMMAND_TYPE.JOB);
            NextCommandID++;
            cs.AddQueuedCommand(simTime, cmd);
            #endregion
        }
        /// <summary>
        /// Same as GenAgvCommand but with COMMAND_TYPE.STAGE and without the conveyor balancing or
        /// route rewrite.
        /// </summary>
        public void GenAgvStageCommand(Time simTime, ACS cs, Part part, Station startS, Station endS, TXNode loadNode, TXNode unloadNode)
        {
            #region 명령
            AgvCommand cmd = new AgvCommand(NextCommandID, part.MR, cs, part, startS, endS, loadNode, unloadNode, COMMAND_TYPE.STAGE);
            NextCommandID++;
            cs.AddQueuedCommand(simTime, cmd);
            #endregion
        }
        /// <summary>
        /// Queues a lifter JOB command whose exit is chosen here and handed back through the ref
        /// parameters, so the caller can rebuild the route from the exit actually used; the command
        /// is created with a null MR.
        /// </summary>
        public void GenLifterCommand(Time simTime, LCS cs, Part part, Station startS, TXNode loadNode, ref TXNode unloadNode,  ref Station endS)
        {
            #region 명령
            //endS 참조값을 설비 받는 라인으로 변경
            foreach (var item in cs.Lifter.LinkMachingNodeName)
            {
                // A link whose name list contains the part's LType sets endS (the link's source
                // LifterStation) and unloadNode (its target Conveyor) and stops the scan;
                // non-matching entries also overwrite them, so without a match the last entry
                // visited is used. Example: links 5 to [A], 7 to [B]: LType B picks link 7, and
                // LType C also ends on link 7.
                if (item.Value.Contains(part.LType))
                {
                    uint linkID = item.Key;
                    var link = ModelManager.Instance.Links[linkID];
                    endS = ModelManager.Instance.SimNodes[(uint)link.FromID] as LifterStation;
                    unloadNode = ModelManager.Instance.SimNodes[(uint)link.ToID] as Conveyor;
                    break;
                }
                else
                {
                    uint linkID = item.Key;
                    var link = ModelManager.Instance.Links[linkID];
                    endS = ModelManager.Instance.SimNodes[(uint)link.FromID] as LifterStation;
                    unloadNode = ModelManager.Instance.SimNodes[(uint)link.ToID] as Conveyor;
                }
            }

            LiftCommand cmd = new LiftCommand(NextCommandID, null, cs, part, startS, endS, loadNode, unloadNode, COMMAND_TYPE.JOB);
            NextCommandID++;
            cs.AddQueuedCommand(simTime, cmd);
            #endregion
        }

        /// <summary>
        /// Shuttle counterpart of GenOhtCommand.
        /// </summary>
        public void GenShuttleCommand(Time simTime, SHCS cs, Part part, Station startS, Station endS, TXNode loadNode, TXNode unloadNode)
        {
            #region 명령
            ShuttleCommand cmd = new ShuttleCommand(NextCommandID, part.MR, cs, part, startS, endS, loadNode, unloadNode, COMMAND_TYPE.JOB);
            NextCommandID++;
            cs.AddQueuedCommand(simTime, cmd);
            #endregion
        }
        /// <summary>
        /// Stocker commands also carry the controller's rail; startS and endS are the pick-up and
        /// drop-off rail stations, loadNode and unloadNode the nodes the part is taken from and put
        /// to.
        /// </summary>
        public void GenStockerCommand(Time simTime, SCS cs, Part part, StockerRailStation startS, StockerRailStation endS, TXNode loadNode, TXNode unloadNode)
        {
            #region 명령
            StockerCommand cmd = new StockerCommand(NextCommandID, part.MR, cs, part, cs.Rail, startS, endS, loadNode, unloadNode, COMMAND_TYPE.JOB);
            NextCommandID++;
            cs.AddQueuedCommand(simTime, cmd);
            #endregion
        }

        #endregion CreateCMD

        #region Dijkstra
        /// <summary>
        /// Runs the per-type wiring steps in a fixed order and sets the flag that InitializeNode
        /// checks; SetLCS links lifters to their controllers and SetSHCS generates the shuttles.
        /// </summary>
        public void SetCS(EventCalendar evtCal)
        {
            SetLCS(evtCal);
            SetSCS(evtCal);
            SetACS(evtCal);
            SetCCS(evtCal);
            SetSHCS(evtCal);
            SetOCS(evtCal);
            _bSetCS = true;
        }
        /// <summary>
        /// Gives each lifter's start point, end point and first elevator the lifter's LCS, and
        /// points the LCS back at the lifter and that elevator. The LCS is read from lifter.CS, so
        /// CreateLCS must already have assigned it.
        /// </summary>
        private void SetLCS(EventCalendar evtCal)
        {
            var lstLift = ModelManager.Instance.SimNodes.Values.Where(x => x is Lifter).ToList().ConvertAll(x => (Lifter)x);

            foreach (var lifter in lstLift)
            {
                LCS lcs = lifter.CS as LCS;
                lifter.CS = lcs;
                lifter.StartPoint.CS = lcs;
                lifter.EndPoint.CS = lcs;
                lifter.LstElevator.First().CS = lcs;
                lcs.Elevator = lifter.LstElevator.First();
                lcs.Lifter = lifter;
            }
        }
        private void SetSCS(EventCalendar evtCal)
        {

        }

        private void SetACS(EventCalendar evtCal)
        {

        }

        private void SetCCS(EventCalendar evtCal)
        {

        }

        private void SetOCS(EventCalendar evtCal)
        {
            if (ModelManager.Instance.OHT_TypeList.Count == 0)
                return;

            ModelManager.Instance.SimNodes.Values.First(x => x is OCS);
        }

        /// <summary>
        /// Asks each SHCS in SimNodes to generate its shuttles on the given event calendar.
        /// </summary>
        private void SetSHCS(EventCalendar evtCal)
        {
            var lstSHCS = ModelManager.Instance.SimNodes.Values.Where(x => x is SHCS).ToList().ConvertAll(x => (SHCS)x);

            for (int i = 0; i < lstSHCS.Count; i++)
            {
                lstSHCS[i].GenShuttle(evtCal);
            }
        }

        /// <summary>
        /// Uses reflection to test whether the node's exact runtime type is a class in the
        /// namespace named here within the Jalvatia.Model.Base assembly; subclasses of those types
        /// do not match. SetCSDijkstra treats matching nodes as equipment.
        /// </summary>
        private bool IsUserClass(SimNode node)
        {
            var pm = Assembly.LoadWithPartialName("Jalvatia.Model.Base");
            string targetNamespace = "Jalvatia.Model.Base.User.UserClass";

            List<Type> userClassTypes = pm.GetTypes()
                .Where(t => t.IsClass && t.Namespace == targetNamespace)
                .ToList();

            return userClassTypes.Contains(node.GetType());
        }

        /// <summary>
        /// Builds the routing graph. Each connected transport network becomes one NW node and each
        /// listed equipment node another; links are then rewritten between NW nodes, equipment
        /// nodes are split into one node per link, conveyors that share a lifter are paired, lookup
        /// tables are filled, and the hub-reduced result is handed to Dijkstra.
        /// </summary>
        private void SetCSDijkstra()
        {
            _lstDijkNode = new List<NWNode>();
            _dicCheck = new Dictionary<uint, NWNode>();


            // simnode를 탐색을 시작 (수송라인부터 하려했으나 Stk + OCS 등 특별한 처리가 필요한 경우가 있음)
            //수송라인을 먼저 탐색
            foreach (var node in ModelManager.Instance.SimNodes)
            {
                // CheckTransportLine groups every line connected through shared points into one NW
                // node; a line already in _dicCheck was absorbed by an earlier network and is
                // skipped.
                if (node.Value is TransportLine)
                {
                    if (!_dicCheck.ContainsKey(node.Key))
                    {
                        NWNode nwNode = new NWNode(_nWId++, node.Key, node.Value.GetType().ToString());
                        _lstDijkNode.Add(nwNode);

                        CheckTransportLine(node.Value as TransportLine, ref _dicCheck, ref nwNode);
                    }
                }
                else
                {
                    // Nodes that are not transport lines get an NW node only when they are user
                    // classes or one of the listed types; other nodes stay outside the graph
                    // unless a transport network absorbed them.
                    bool bType = IsUserClass(node.Value);
                    if (!bType)
                    {
                        bType = node.Value is DisAssembler || node.Value is Assembler || node.Value is UnStacker || node.Value is Stacker ||
                           node.Value is SourcePinSample || node.Value is Sink || node.Value is Equipment  || 
                           node.Value is IROCV || node.Value is Diverter || node.Value is TeleportStation || 
                           node.Value is StockerInOutPort || node.Value is Splitter || node.Value is OhtUtb ||
                           node.Value is Buffer || node.Value is PortEquipment || node.Value is Port;
                    }

                    if (bType)
                    {
                        if (!_dicCheck.ContainsKey(node.Key))
                        {
                            NWNode nwNode = new NWNode(_nWId++, node.Key, node.Value.GetType().ToString());
                            _lstDijkNode.Add(nwNode);

                            CheckEqp(node.Value as TXNode, ref _dicCheck, ref nwNode);
                        }
                    }
                }
            }

            // Replaces each NW node's physical neighbours with the NW nodes containing them,
            // counting a port as its parent. DicOriIn and DicOriOut remember which physical node
            // led in or out, and repeated neighbours collapse to one edge. Each neighbour must be
            // registered in _dicCheck, otherwise the lookup throws.
            foreach (var nw in _lstDijkNode)
            {
                var lstNW = new List<TXNode>();
                foreach (var simNode in nw.InLinkNodes)
                {
                    uint ID = simNode.ID;
                    if (simNode is Port port)
                        ID = port.ParentID;
                    var tempNode = _dicCheck[ID];
                    nw.DicOriIn.TryAdd(ID, tempNode);
                    if (!lstNW.Contains(tempNode))
                        lstNW.Add(tempNode);
                }
                nw.InLinkNodes = new List<TXNode>(lstNW);

                lstNW.Clear();
                foreach (var simNode in nw.OutLinkNodes)
                {
                    uint ID = simNode.ID;
                    if (simNode is Port port)
                        ID = port.ParentID;
                    var tempNode = _dicCheck[ID];
                    nw.DicOriOut.TryAdd(ID, tempNode);
                    if (!lstNW.Contains(tempNode))
                        lstNW.Add(tempNode);
                }
                nw.OutLinkNodes = new List<TXNode>(lstNW);
            }


            // lstNWForAdd collects the per-link replacements; lstNWForReplacement is a snapshot,
            // so the scan below is not affected by later changes to _lstDijkNode.
            List<NWNode> lstNWForAdd = new List<NWNode>();
            List<NWNode> lstNWForReplacement = new List<NWNode>(_lstDijkNode);

            // link by links
            //create NWnode
            if (true)
            {
                // Links grouped by the node they leave, with a port replaced by its parent
                // equipment, so the outgoing link of a neighbour toward a given equipment can be
                // found.
                var dicExiLink = new Dictionary<uint, List<Link>>();
                foreach (var link in ModelManager.Instance.Links.Values)
                {
                    uint eqpId = (uint)link.FromID;

                    if (ModelManager.Instance.SimNodes[eqpId] is Port exitPort)
                    {
                        // port 객체의 부모가 Equipment임
                        // 따라서 부모 기준으로 Link를 분류
                        eqpId = exitPort.ParentID;
                    }
                    if (!dicExiLink.ContainsKey(eqpId))
                        dicExiLink[eqpId] = new List<Link>();
                    dicExiLink[eqpId].Add(link);
                }

                // The same grouping by the node a link enters, used for the outgoing side of the
                // split.
                var dicEntLink = new Dictionary<uint, List<Link>>();
                foreach (var link in ModelManager.Instance.Links.Values)
                {
                    uint eqpId = (uint)link.ToID;

                    if (ModelManager.Instance.SimNodes[eqpId] is Port entPort)
                    {
                        // port 객체의 부모가 Equipment임
                        // 따라서 부모 기준으로 Link를 분류
                        eqpId = entPort.ParentID;
                    }
                    if (!dicEntLink.ContainsKey(eqpId))
                        dicEntLink[eqpId] = new List<Link>();
                    dicEntLink[eqpId].Add(link);
                }

                var nwToRemove = new HashSet<NWNode>();
                // Each NW node containing a component of the listed types is replaced by per-link
                // copies: one per matching incoming link and one per matching outgoing link, each
                // tagged with its LinkID. In-side copies get only the in-edge and out-side copies
                // only the out-edge, and no edge joins them, so a path can end at or start from
                // the equipment but not run through it.
                foreach (var nwNode in lstNWForReplacement)
                {
                    foreach (var id in nwNode.LstNodes)
                    {
                        SimNode simNode = ModelManager.Instance.SimNodes[id];
                        bool bType = IsUserClass(simNode);
                        if (!bType)
                        {
                            // This list differs from the first pass: it includes Stocker, which
                            // CheckTransportLine puts into its stocker rail's network, so that
                            // whole network is split per link too, while diverters, splitters,
                            // stackers and unstackers keep a single node.
                            bType = simNode is DisAssembler || simNode is Assembler || simNode is Stocker ||
                               simNode is SourcePinSample || simNode is Sink || simNode is Equipment ||
                               simNode is IROCV || simNode is TeleportStation || simNode is Buffer || simNode is Port || simNode is PortEquipment;
                        }
                        if (bType)
                        {
                            //기존 node의 역할은 만족
                            nwToRemove.Add(nwNode);
                            for (int i = 0; i < nwNode.InLinkNodes.Count; i++)
                            {
                                var inNW = nwNode.InLinkNodes[i] as NWNode;
                                foreach (var convInput in nwNode.DicOriIn)
                                {
                                    foreach (var nodeInNW in inNW.LstNodes)
                                    {
                                        if (convInput.Key == nodeInNW)
                                        {
                                            Link lk;
                                            List<Link> links, temp;
                                            // When the neighbour component has several outgoing
                                            // links, the one whose target (a port counted as its
                                            // parent) is this component is chosen; with one link
                                            // it is used as is, and when none is found no copy is
                                            // made.
                                            links = dicExiLink.TryGetValue(nodeInNW, out temp) ? temp : new List<Link>();
                                            if (links.Count > 1)
                                            {
                                                lk = links.Find(x =>
                                                {
                                                    uint to = (uint)x.ToID;
                                                    if (ModelManager.Instance.SimNodes[to] is Port toP)
                                                        to = toP.ParentID;
                                                    return to == simNode.ID;
                                                });
                                            }
                                            else
                                            {
                                                lk = links.FirstOrDefault();
                                            }

                                            if (lk != null)
                                            {
                                                // The copy keeps the original OriID, name and
                                                // component list, records only this input in
                                                // DicOriIn, and takes the replaced node's place in
                                                // the neighbour's out-list.
                                                NWNode nw = new NWNode(_nWId++, nwNode.OriID, nwNode.Name);
                                                nw.LinkID = lk.ID;
                                                nw.LstNodes = nwNode.LstNodes;
                                                nw.DicOriIn.Add(convInput.Key, convInput.Value);
                                                nw.InLinkNodes.Add(inNW);
                                                inNW.OutLinkNodes.Add(nw);
                                                inNW.OutLinkNodes.Remove(nwNode);
                                                lstNWForAdd.Add(nw);
                                            }
                                        }
                                    }
                                }
                            }

                            // Same construction for each outgoing neighbour, using the link that
                            // enters that neighbour from this component.
                            for (int i = 0; i < nwNode.OutLinkNodes.Count; i++)
                            {
                                var outNW = nwNode.OutLinkNodes[i] as NWNode;
                                foreach (var convInput in nwNode.DicOriOut)
                                {
                                    foreach (var nodeINNW in outNW.LstNodes)
                                    {
                                        if (convInput.Key == nodeINNW)
                                        {
                                            Link lk;
                                            List<Link> links, temp;
                                            links = dicEntLink.TryGetValue(nodeINNW, out temp) ? temp : new List<Link>();
                                            if (links.Count > 1)
                                            {
                                                lk = links.Find(x =>
                                                {
                                                    uint fr = (uint)x.FromID;
                                                    if (ModelManager.Instance.SimNodes[fr] is Port toP)
                                                        fr = toP.ParentID;
                                                    return fr == simNode.ID;
                                                });
                                            }
                                            else
                                            {
                                                lk = links.FirstOrDefault();
                                            }

                                            if (lk != null)
                                            {
                                                NWNode nw = new NWNode(_nWId++, nwNode.OriID, nwNode.Name);
                                                nw.LinkID = lk.ID;
                                                nw.LstNodes = nwNode.LstNodes;
                                                nw.DicOriOut.Add(convInput.Key, convInput.Value);
                                                nw.OutLinkNodes.Add(outNW);
                                                outNW.InLinkNodes.Add(nw);
                                                outNW.InLinkNodes.Remove(nwNode);
                                                lstNWForAdd.Add(nw);
                                            }
                                        }
                                    }
                                }
                            }
                            // One matching component is enough to split the node, so the remaining
                            // components are not examined.
                            break;
                        }
                    }
                }

                // Replaced nodes leave the list and their copies join it.
                _lstDijkNode = _lstDijkNode.Where(n => !nwToRemove.Contains(n)).ToList();

                //기존 node를 대체하여 만들어진 node들을 탐단에 제외시치지 않도록 lstNW에 더해줌.
                _lstDijkNode.AddRange(lstNWForAdd);
                _lstDijkNode.ForEach(n => { n.InLinkNodes.RemoveAll(x => nwToRemove.Contains(x as NWNode)); n.OutLinkNodes.RemoveAll(x => nwToRemove.Contains(x as NWNode)); }); // 대체된 node 는 링크에서도 뺀다 (Port 의 node 가 가리키던 설비 node : 망에 없으면 Dijkstra 가 멈춤)

            }

            //하나의 Conv이 AGV Line E에 2개 이상 연락 되어 있을 경우, Lifter ID를 TMP ID로 설정
            foreach (var nw in _lstDijkNode)
            {
                // On each AGV line, pairs of conveyor out-neighbours whose chains reach the same
                // first lifter become mutual peers in LstSameConvNW, which GenAgvCommand uses to
                // spread drop-offs. The j loop starts at i + 1, so each pair is compared once.
                if (ModelManager.Instance.SimNodes[nw.OriID] is AgvRailLine)
                {
                    for (int i = 0; i < nw.OutLinkNodes.Count - 1; i++)
                    {
                        if (ModelManager.Instance.SimNodes[(nw.OutLinkNodes[i] as NWNode).OriID] is Conveyor)
                        {
                            NWNode conv1 = nw.OutLinkNodes[i] as NWNode;
                            int iC1LiftID = CheckFirstLiftID(conv1);

                            if (iC1LiftID != -1)
                            {
                                for (int j = i + 1; j < nw.OutLinkNodes.Count; j++)
                                {
                                    if (i != j && ModelManager.Instance.SimNodes[(nw.OutLinkNodes[j] as NWNode).OriID] is Conveyor)
                                    {
                                        NWNode conv2 = nw.OutLinkNodes[j] as NWNode;
                                        int iC2LiftID = CheckFirstLiftID(conv2);
                                        if (iC1LiftID != -1 && iC1LiftID == iC2LiftID)
                                        {
                                            if (!conv1.LstSameConvNW.Contains(conv2))
                                                conv1.LstSameConvNW.Add(conv2);
                                            if (!conv2.LstSameConvNW.Contains(conv1))
                                                conv2.LstSameConvNW.Add(conv1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            // Indexes NW nodes by LinkID (zero when the node was not created from a link) and
            // gives MES an empty wait list for each origin node, keyed by the parent equipment for
            // a port whose parent has none yet.
            foreach (var nwNode in _lstDijkNode)
            {
                if (nwNode.LinkID != 0)
                {
                    if (!_dicNWNode.ContainsKey(nwNode.LinkID))
                        _dicNWNode.Add(nwNode.LinkID, new List<NWNode>());
                    _dicNWNode[nwNode.LinkID].Add(nwNode);
                }

                //port가 origin id로 사용될 경우, 
                //그리디에서는 parent eqp에 part목록을 검색하면서 발생하는 오류를 대비하기 위해서,
                //여기서도 parent equipment에 못기준 waitpart 목록을 세팅
                MES mes = FactoryManager.Instance.MES;
                if (ModelManager.Instance.SimNodes[nwNode.OriID] is Port port && !mes.DicWaitPartsByEQP.ContainsKey(port.ParentID))
                {
                    mes.DicWaitPartsByEQP.Add(ModelManager.Instance.SimNodes[port.ParentID].ID, new List<uint>());
                }
                else if (!mes.DicWaitPartsByEQP.ContainsKey(nwNode.OriID))
                {
                    mes.DicWaitPartsByEQP.Add(nwNode.OriID, new List<uint>());
                }
            }

            // ProcessHub leaves folded nodes out of the solver's list while _lstDijkNode keeps
            // them, so CheckHub can map folded endpoints back onto their hubs.
            var lstDijkNode = ProcessHub(_lstDijkNode);
            _nwDijkstra = new Dijkstra(new List<TXNode>(lstDijkNode));
        }

        /// <summary>
        /// Folds into each heavily linked hub every neighbour whose edges all lead to or from that
        /// hub. Folded neighbours are left out of the returned list and removed from the hub's edge
        /// lists; GetRouteList reattaches them at route ends. A neighbour folds into the first hub
        /// that claims it. Example: hub H with 120 edges; neighbour X listing only H in its in- and
        /// out-lists is folded, while Y with an extra edge to Z stays.
        /// </summary>
        private List<NWNode> ProcessHub(List<NWNode> lst)
        {
            //list를 받아서, 갯수 제한보다 comp node 수가 크면
            //hub 로 전환하여
            //hub와 comp를 연결

            dicNodeByHubID = new Dictionary<uint, List<NWNode>>();
            dicHubNodeByNodeID = new Dictionary<uint, NWNode>();
            var lstDijkNode = new List<NWNode>();
            for (int i = 0; i < lst.Count; i++)
            {
                // A node is a hub only when its in- plus out-edge count is strictly above 100, so
                // exactly 100 edges does not qualify.
                if (lst[i].InLinkNodes.Count + lst[i].OutLinkNodes.Count > 100)
                {
                    NWNode nw = lst[i];
                    for (int j = 0; j < nw.InLinkNodes.Count; j++)
                    {
                        NWNode cur = nw.InLinkNodes[j] as NWNode;
                        if (!dicHubNodeByNodeID.ContainsKey(cur.ID))
                        {
                            bool bHubNode = true;
                            foreach (var item in cur.InLinkNodes)
                            {
                                if (item.ID != nw.ID)
                                    bHubNode = false;
                            }
                            foreach (var item in cur.OutLinkNodes)
                            {
                                if (item.ID != nw.ID)
                                    bHubNode = false;
                            }
                            if (bHubNode)
                            {
                                if (!dicNodeByHubID.ContainsKey(nw.ID))
                                    dicNodeByHubID.Add(nw.ID, new List<NWNode>());
                                dicNodeByHubID[nw.ID].Add(cur);
                                dicHubNodeByNodeID.Add(cur.ID, nw);
                            }
                        }
                    }
                    for (int j = 0; j < nw.OutLinkNodes.Count; j++)
                    {
                        NWNode cur = nw.OutLinkNodes[j] as NWNode;
                        if (!dicHubNodeByNodeID.ContainsKey(cur.ID))
                        {
                            bool bHubNode = true;
                            foreach (var item in cur.InLinkNodes)
                            {
                                if (item.ID != nw.ID)
                                    bHubNode = false;
                            }
                            foreach (var item in cur.OutLinkNodes)
                            {
                                if (item.ID != nw.ID)
                                    bHubNode = false;
                            }
                            if (bHubNode)
                            {
                                if (!dicNodeByHubID.ContainsKey(nw.ID))
                                    dicNodeByHubID.Add(nw.ID, new List<NWNode>());
                                dicNodeByHubID[nw.ID].Add(cur);
                                dicHubNodeByNodeID.Add(cur.ID, nw);
                            }
                        }
                    }
                }

            }
            // Keeps every node that was not folded; the hubs themselves stay in the list.
            for (int i = 0; i < lst.Count; i++)
            {
                if (!dicHubNodeByNodeID.ContainsKey(lst[i].ID))
                    lstDijkNode.Add(lst[i]);
            }

            // Removes a hub's edges to its folded neighbours, walking backwards so RemoveAt does
            // not skip entries.
            foreach (var item in dicNodeByHubID)
            {
                var hub = GetNWNode(item.Key);
                for (int i = hub.InLinkNodes.Count - 1; i >= 0; i--)
                {
                    var node = hub.InLinkNodes[i];
                    var id = node.ID;
                    if (dicHubNodeByNodeID.ContainsKey(id))
                        hub.InLinkNodes.RemoveAt(i);
                }

                for (int i = hub.OutLinkNodes.Count - 1; i >= 0; i--)
                {
                    var node = hub.OutLinkNodes[i];
                    var id = node.ID;
                    if (dicHubNodeByNodeID.ContainsKey(id))
                        hub.OutLinkNodes.RemoveAt(i);
                }
            }

            return lstDijkNode;
        }

        /// <summary>
        /// Follows a chain of NW nodes that each have exactly one out-link, through conveyors and
        /// diverters, and returns the NW ID of the first lifter reached. It returns -1 when a node
        /// has zero or several out-links or the next node is another type. Example: Conv1 to Div to
        /// Conv2 to a lifter node with NW ID 42 gives 42.
        /// </summary>
        private int CheckFirstLiftID(NWNode nw)
        {
            #region 최초 리프트를 구하는 함수
            if (nw.OutLinkNodes.Count == 1)
            {
                NWNode tmpNode = nw.OutLinkNodes.First() as NWNode;
                if (ModelManager.Instance.SimNodes[tmpNode.OriID] is Lifter)
                {
                    return (int)nw.OutLinkNodes.First().ID;
                }
                else if (ModelManager.Instance.SimNodes[tmpNode.OriID] is Diverter)
                {
                    return CheckFirstLiftID(tmpNode);
                }
                else if (ModelManager.Instance.SimNodes[tmpNode.OriID] is Conveyor)
                {
                    return CheckFirstLiftID(tmpNode);
                }
            }
            return -1;
            #endregion
        }


        #region CheckNWNode

        /// <summary>
        /// Recursively absorbs a conveyor network into nwNode: a conveyor registers itself, its
        /// points and stations and copies their external links, and a diverter registers itself and
        /// recurses into adjoining conveyors and diverters. A component already in the map ends the
        /// recursion, which stops cycles; station links to RackBuffers are not edges.
        /// </summary>
        private void CheckConveyor(TXNode simNode, ref Dictionary<uint, NWNode> dicNWNodeByCompID, ref NWNode nwNode)
        {
            if (dicNWNodeByCompID.ContainsKey(simNode.ID))
                return;

            if (simNode is Diverter)
            {
                if (!dicNWNodeByCompID.ContainsKey(simNode.ID))
                    dicNWNodeByCompID.Add(simNode.ID, nwNode);
                nwNode.AddNode(simNode);
                Diverter diver = simNode as Diverter;
                foreach (var node in diver.InLinkNodes.Concat(diver.OutLinkNodes))
                {
                    if (node is Conveyor || node is Diverter)
                        CheckConveyor(node, ref dicNWNodeByCompID, ref nwNode);
                }
            }
            else
            {
                var conv = simNode as Conveyor;
                dicNWNodeByCompID.Add(conv.ID, nwNode);

                if (!dicNWNodeByCompID.ContainsKey(conv.StartPoint.ID))
                    dicNWNodeByCompID.Add(conv.StartPoint.ID, nwNode);

                if (!dicNWNodeByCompID.ContainsKey(conv.EndPoint.ID))
                    dicNWNodeByCompID.Add(conv.EndPoint.ID, nwNode);

                nwNode.AddNode(conv);
                nwNode.AddNode(conv.StartPoint);
                nwNode.AddNode(conv.EndPoint);
                foreach (var station in conv.LineStations)
                {
                    dicNWNodeByCompID.Add(station.ID, nwNode);
                    nwNode.AddNode(station);
                    foreach (var inNode in station.InLinkNodes)
                        nwNode.AddInLinkNode(inNode);
                    foreach (var outNode in station.OutLinkNodes)
                    {
                        if (outNode is RackBuffer)
                            continue;
                        nwNode.AddOutLinkNode(outNode);
                    }
                }
                foreach (var inNode in conv.StartPoint.InLinkNodes)
                    nwNode.AddInLinkNode(inNode);
                foreach (var outNode in conv.StartPoint.OutLinkNodes)
                    nwNode.AddOutLinkNode(outNode);
                foreach (var inNode in conv.EndPoint.InLinkNodes)
                    nwNode.AddInLinkNode(inNode);
                foreach (var outNode in conv.EndPoint.OutLinkNodes)
                    nwNode.AddOutLinkNode(outNode);

                var type = conv.GetType();
                foreach (var node in conv.OutLinkNodes)
                {
                    if (node is Diverter)
                        CheckConveyor(node, ref dicNWNodeByCompID, ref nwNode);
                    else if (node.GetType() != type)
                        nwNode.AddOutLinkNode(node);
                }
                foreach (var node in conv.InLinkNodes)
                {
                    if (node is Diverter)
                        CheckConveyor(node, ref dicNWNodeByCompID, ref nwNode);
                    else if (node.GetType() != type)
                        nwNode.AddInLinkNode(node);
                }

                if (conv.StartPoint.InLines.Count > 0)
                    CheckConveyor(conv.StartPoint.InLines.First(), ref dicNWNodeByCompID, ref nwNode);
                if (conv.EndPoint.OutLines.Count > 0)
                    CheckConveyor(conv.EndPoint.OutLines.First(), ref dicNWNodeByCompID, ref nwNode);
            }
        }
        /// <summary>
        /// Flood-fills into nwNode every transport line connected through shared start and end
        /// points, using an explicit list as a last-in-first-out stack instead of recursion. Each
        /// newly seen line registers itself, its points and stations in the map and contributes its
        /// external in- and out-links; station links to RackBuffers are not edges. An exception
        /// ends the fill, keeping what was collected up to that point.
        /// </summary>
        private void CheckTransportLine(TransportLine transline, ref Dictionary<uint, NWNode> dicNWNodeByCompID, ref NWNode nwNode)
        {
            List<TransportLine> lst = new List<TransportLine>();
            lst.Add(transline);
            try
            {
                while (lst.Count > 0)
                {
                    var cur = lst.Last();
                    lst.RemoveAt(lst.Count - 1);

                    // A line reached through several points is processed once because of this
                    // check.
                    if (!dicNWNodeByCompID.ContainsKey(cur.ID))
                    {
                        dicNWNodeByCompID.Add(cur.ID, nwNode);

                        if (!dicNWNodeByCompID.ContainsKey(cur.StartPoint.ID))
                            dicNWNodeByCompID.Add(cur.StartPoint.ID, nwNode);

                        if (!dicNWNodeByCompID.ContainsKey(cur.EndPoint.ID))
                            dicNWNodeByCompID.Add(cur.EndPoint.ID, nwNode);


                        nwNode.AddNode(cur);
                        nwNode.AddNode(cur.StartPoint);
                        nwNode.AddNode(cur.EndPoint);
                        foreach (var station in cur.LineStations)
                        {
                            if (!dicNWNodeByCompID.ContainsKey(station.ID))
                            {
                                dicNWNodeByCompID.Add(station.ID, nwNode);
                                nwNode.AddNode(station);
                                foreach (var inNode in station.InLinkNodes)
                                    nwNode.AddInLinkNode(inNode);
                                foreach (var outNode in station.OutLinkNodes)
                                {
                                    if (outNode is RackBuffer)
                                        continue;
                                    nwNode.AddOutLinkNode(outNode);
                                }
                            }
                        }
                        foreach (var inNode in cur.StartPoint.InLinkNodes)
                            nwNode.AddInLinkNode(inNode);
                        foreach (var outNode in cur.StartPoint.OutLinkNodes)
                            nwNode.AddOutLinkNode(outNode);
                        foreach (var inNode in cur.EndPoint.InLinkNodes)
                            nwNode.AddInLinkNode(inNode);
                        foreach (var outNode in cur.EndPoint.OutLinkNodes)
                            nwNode.AddOutLinkNode(outNode);

                        var type = cur.GetType();
                        // Direct links to nodes of the same type as this line are not recorded as
                        // edges; only neighbours of other types are.
                        foreach (var node in cur.OutLinkNodes)
                        {
                            if (node.GetType() != type)
                                nwNode.AddOutLinkNode(node);
                        }

                        foreach (var node in cur.InLinkNodes)
                        {
                            if (node.GetType() != type)
                                nwNode.AddInLinkNode(node);
                        }

                        // Every other line meeting at either endpoint, in either direction, is
                        // pushed for processing, which is how a whole connected network ends up in
                        // one NW node.
                        foreach (var node in cur.StartPoint.InLines)
                        {
                            if (node.ID != cur.ID) //id 비교
                                lst.Add(node);
                        }
                        foreach (var node in cur.StartPoint.OutLines)
                        {
                            if (node.ID != cur.ID) //id 비교
                                lst.Add(node);
                        }

                        foreach (var node in cur.EndPoint.InLines)
                        {
                            if (node.ID != cur.ID) //id 비교
                                lst.Add(node);
                        }

                        foreach (var node in cur.EndPoint.OutLines)
                        {
                            if (node.ID != cur.ID) //id 비교
                                lst.Add(node);
                        }

                        // A stocker rail network also takes in its connected stocker and reports
                        // that stocker as its OriID, so routing sees the network as the stocker.
                        if (cur is StockerRail)
                        {
                            StockerRail stkRail = cur as StockerRail;
                            if (!dicNWNodeByCompID.ContainsKey(stkRail.ConnectedStocker.ID))
                                dicNWNodeByCompID.Add(stkRail.ConnectedStocker.ID, nwNode);
                            nwNode.AddNode(stkRail.ConnectedStocker);
                            nwNode.OriID = stkRail.ConnectedStocker.ID;
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Registers one equipment node as its own NW node and copies its links as edges; a node
        /// already in the map returns at once.
        /// </summary>
        private void CheckEqp(TXNode eqp, ref Dictionary<uint, NWNode> dicCheck, ref NWNode nwNode)
        {
            if (dicCheck.ContainsKey(eqp.ID))
                return;

            dicCheck.Add(eqp.ID, nwNode);
            nwNode.AddNode(eqp);

            if (!(eqp is PortEquipment))
            {
                foreach (var node in eqp.InLinkNodes)
                    nwNode.AddInLinkNode(node);
                foreach (var node in eqp.OutLinkNodes)
                    nwNode.AddOutLinkNode(node);
            }
            else // Port 설비의 링크는 그 Port 들의 링크 (PortEquipment.InitializeNode) : 없으면 Port 에서 온 링크가 가리키는 이 NW 노드가 망에 남아 경로를 못 만듦
            {
                foreach (Port port in ((PortEquipment)eqp).Ports)
                {
                    port.InLinkNodes.ForEach(nwNode.AddInLinkNode);
                    port.OutLinkNodes.ForEach(nwNode.AddOutLinkNode);
                }
            }
        }
        #endregion
        /// <summary>
        /// Computes the physical route for a (start, end) NW pair once and caches it in _dicRoute;
        /// a null end returns without caching. Sources and IROCV targets are routed through a given
        /// conveyor, routes that cross a grouped lifter also record per-lifter alternatives, and
        /// the NW path is then expanded into physical nodes.
        /// </summary>
        private void CalRoute(NWNode startNode, NWNode endNode)
        {
            #region Dijkstra
            if (endNode == null)
                return;

            var nwPair = new KeyValuePair<uint, uint>(startNode.ID, endNode.ID);
            if (_dicRoute.ContainsKey(nwPair))
                return;
            else
            {
                List<TXNode> lstRoute = new List<TXNode>();

                // A source is routed in two legs through the NW node containing its RouteConvID;
                // the via node is removed from the first leg before the second is appended, so it
                // is not listed twice when the second leg begins with it. Without such a node the
                // route is direct.
                if (ModelManager.Instance.SimNodes[startNode.OriID] is SourcePinSample)
                {
                    SourcePinSample ps = ModelManager.Instance.SimNodes[startNode.OriID] as SourcePinSample;
                    NWNode nw = null;
                    foreach (NWNode nwnode in _lstDijkNode)
                    {
                        if (nwnode.LstNodes.Contains((uint)ps.RouteConvID))
                        {
                            nw = nwnode;
                            break;
                        }
                    }
                    if (nw == null)
                    {
                        lstRoute = GetRouteList(startNode, endNode);
                    }
                    else
                    {
                        lstRoute = GetRouteList(startNode, nw);
                        var lstTemp = new List<TXNode>();
                        lstTemp = GetRouteList(nw, endNode);
                        lstRoute.Remove(nw);
                        lstRoute.AddRange(lstTemp);
                    }
                }
                else if (ModelManager.Instance.SimNodes[endNode.OriID] is Equipment)
                {
                    lstRoute = GetRouteList(startNode, endNode);
                }
                else if (ModelManager.Instance.SimNodes[startNode.OriID] is Equipment)
                {
                    lstRoute = GetRouteList(startNode, endNode);
                }
                else if (ModelManager.Instance.SimNodes[endNode.OriID] is IROCV)
                {
                    var tempUReTu = (ModelManager.Instance.SimNodes[endNode.OriID] as IROCV).InLinkNodes.First() as ConveyorStation;

                    Conveyor tempConveyor = tempUReTu.Line;
                    if (ModelManager.Instance.SimNodes.ContainsKey(tempConveyor.ID) &&
                           ModelManager.Instance.SimNodes[tempConveyor.ID] is Conveyor
                           )
                    {
                        NWNode nw = null;
                        foreach (NWNode nwnode in _lstDijkNode)
                        {
                            if (nwnode.LstNodes.Contains(tempConveyor.ID))
                            {
                                nw = nwnode;
                                break;
                            }
                        }
                        if (nw == null)
                        {
                            lstRoute = GetRouteList(startNode, endNode);
                        }
                        else
                        {
                            lstRoute = GetRouteList(startNode, nw);
                            var lstTemp = new List<TXNode>();
                            lstTemp = GetRouteList(nw, endNode);
                            lstRoute.Remove(nw);
                            lstRoute.AddRange(lstTemp);
                        }
                    }
                    else
                    {
                        lstRoute = GetRouteList(startNode, endNode);
                    }
                }
                else
                {
                    lstRoute = GetRouteList(startNode, endNode);
                }

                #region lstRoute에서 lifter를 Check
                // If a lifter on the route has a group name, an alternative route is built through
                // each lifter of that group, stored in _dicRouteLifter, and that lifter gets a
                // _lifterIncome entry; the main route below is not changed by this.
                var findList = lstRoute.FindAll(x => ModelManager.Instance.SimNodes[(x as NWNode).OriID] is Lifter)
                                .ConvertAll(x => (NWNode)x);

                var originAvailableLifter = findList.Find(x => !string.IsNullOrEmpty((ModelManager.Instance.SimNodes[x.OriID] as Lifter).GroupName));
                if (originAvailableLifter != null)
                {
                    string name = (ModelManager.Instance.SimNodes[originAvailableLifter.OriID] as Lifter).GroupName;
                    foreach (var lifter in _lifterGroup[name])
                    {
                        NWNode temp = null;
                        foreach (NWNode nw in _lstDijkNode)
                        {
                            if (nw.LstNodes.Contains(lifter.ID))
                            {
                                temp = nw;
                                break;
                            }
                        }
                        var firstPart = GetRouteList(startNode, temp);
                        var secondPart = new List<TXNode>();
                        secondPart = GetRouteList(temp, endNode);
                        firstPart.Remove(temp);
                        firstPart.AddRange(secondPart);

                        // The alternative is expanded into physical nodes like the main route
                        // below, except that Stacker and UnStacker are not counted as transport
                        // and there is no shuttle start rule.
                        var newRoute = new List<TXNode>();
                        for (int i = 0; i < firstPart.Count; i++)
                        {
                            var nw = firstPart[i] as NWNode;
                            if (i == 0 || i == firstPart.Count - 1)
                            {
                                if (ModelManager.Instance.SimNodes[nw.OriID] is Conveyor && i == 0 && firstPart.Count > 1)
                                {
                                    foreach (var pair in (firstPart[i + 1] as NWNode).DicOriIn)
                                    {
                                        if (pair.Value.ID == nw.ID)
                                        {
                                            newRoute.Add(ModelManager.Instance.SimNodes[pair.Key] as TXNode);
                                            break;
                                        }
                                    }
                                }
                                else
                                    newRoute.Add(ModelManager.Instance.SimNodes[nw.OriID] as TXNode);
                            }
                            else
                            {
                                bool bTransline = false;
                                foreach (var id in nw.LstNodes)
                                {
                                    if (ModelManager.Instance.SimNodes[id] is AgvRailLine || ModelManager.Instance.SimNodes[id] is Lifter ||
                                        ModelManager.Instance.SimNodes[id] is ShuttleRailLine || ModelManager.Instance.SimNodes[id] is OhtRailLine ||
                                        ModelManager.Instance.SimNodes[id] is PersonLine || ModelManager.Instance.SimNodes[id] is Conveyor ||
                                        ModelManager.Instance.SimNodes[id] is Diverter
                                        )
                                    {
                                        bTransline = true;
                                        break;
                                    }
                                }
                                if (bTransline)
                                {
                                    foreach (var pair in (firstPart[i - 1] as NWNode).DicOriOut)
                                    {
                                        if (pair.Value.ID == nw.ID)
                                        {
                                            newRoute.Add(ModelManager.Instance.SimNodes[pair.Key] as TXNode);
                                            break;
                                        }
                                    }
                                    foreach (var pair in (firstPart[i + 1] as NWNode).DicOriIn)
                                    {
                                        if (pair.Value.ID == nw.ID)
                                        {
                                            newRoute.Add(ModelManager.Instance.SimNodes[pair.Key] as TXNode);
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (!_dicRouteLifter.ContainsKey((startNode.ID, endNode.ID)))
                        {
                            _dicRouteLifter.Add((startNode.ID, endNode.ID), new List<(uint, ANODE, List<TXNode>)>());
                        }
                        _dicRouteLifter[(startNode.ID, endNode.ID)].Add((lifter.ID, lifter.IsAnode, newRoute));

                        if (!_lifterIncome.ContainsKey(lifter.ID))
                            _lifterIncome.Add(lifter.ID, 0);
                    }
                }
                #endregion lstRoute에서 lifter를 Check
                // Expands the NW path into physical nodes. The ends contribute their origin node,
                // except that a conveyor start contributes the component that links into the next
                // NW node. A transport node in the middle contributes two entries: the component
                // the previous node links into and the component that links out to the next. Other
                // middle nodes add nothing. Example: [EqpA, AGV line, EqpB] becomes [EqpA, entry
                // station, exit station, EqpB].
                var tmpRoute = new List<TXNode>();
                for (int i = 0; i < lstRoute.Count; i++)
                {
                    var nw = lstRoute[i] as NWNode;

                    if (i == 0 || i == lstRoute.Count - 1)
                    {
                        if (ModelManager.Instance.SimNodes[nw.OriID] is Conveyor && i == 0 && lstRoute.Count > 1)
                        {
                            foreach (var pair in (lstRoute[i + 1] as NWNode).DicOriIn)
                            {
                                if (pair.Value.ID == nw.ID)
                                {
                                    tmpRoute.Add(ModelManager.Instance.SimNodes[pair.Key] as TXNode);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            bool isStk = false;
                            foreach (var id in nw.LstNodes)
                            {
                                // A shuttle network at the route start is replaced by the first
                                // in-link of the node that its first recorded exit leads to.
                                if (ModelManager.Instance.SimNodes[id] is ShuttleRailLine ||
                                    ModelManager.Instance.SimNodes[id] is ShuttleRailPoint)
                                {
                                    // 시작 일 경우 원본을 추가
                                    if (i == 0)
                                    {
                                        tmpRoute.Add((ModelManager.Instance.SimNodes[nw.DicOriOut.ElementAt(0).Key] as TXNode).InLinkNodes.First());
                                        isStk = true;
                                        break;
                                    }
                                }
                            }
                            if (!isStk)
                                tmpRoute.Add(ModelManager.Instance.SimNodes[nw.OriID] as TXNode);
                        }
                    }
                    else
                    {
                        bool bTransline = false;
                        foreach (var id in nw.LstNodes)
                        {
                            if (ModelManager.Instance.SimNodes[id] is AgvRailLine || ModelManager.Instance.SimNodes[id] is Lifter ||
                                ModelManager.Instance.SimNodes[id] is Stacker || ModelManager.Instance.SimNodes[id] is UnStacker ||
                                ModelManager.Instance.SimNodes[id] is ShuttleRailLine || ModelManager.Instance.SimNodes[id] is OhtRailLine ||
                                ModelManager.Instance.SimNodes[id] is PersonLine || ModelManager.Instance.SimNodes[id] is Conveyor ||
                                ModelManager.Instance.SimNodes[id] is Diverter
                                )
                            {
                                bTransline = true;
                                break;
                            }
                        }
                        if (bTransline)
                        {
                            foreach (var pair in (lstRoute[i - 1] as NWNode).DicOriOut)
                            {
                                if (pair.Value.ID == nw.ID)
                                {
                                    tmpRoute.Add(ModelManager.Instance.SimNodes[pair.Key] as TXNode);
                                    break;
                                }
                            }
                            foreach (var pair in (lstRoute[i + 1] as NWNode).DicOriIn)
                            {
                                if (pair.Value.ID == nw.ID)
                                {
                                    tmpRoute.Add(ModelManager.Instance.SimNodes[pair.Key] as TXNode);
                                    break;
                                }
                            }
                        }
                    }
                }
                // The cache keeps this list itself; every caller in this class copies it before
                // changing it.
                _dicRoute.Add(new KeyValuePair<uint, uint>(startNode.ID, endNode.ID), tmpRoute);
            }
            #endregion
        }
        /// <summary>
        /// Runs Dijkstra between the hubs standing in for folded endpoints, then puts the folded
        /// start or end back at its end of the list. Example: start X folded into hub H: Dijkstra
        /// runs from H and X is placed first.
        /// </summary>
        private List<TXNode> GetRouteList(NWNode startNode, NWNode endNode)
        {
            List<TXNode> lstRoutes = new List<TXNode>();
            var pair = CheckHub(startNode, endNode);
            if (pair.startNW.ID != startNode.ID)
            {
                lstRoutes.Add(startNode);
            }
            var lst = _nwDijkstra.GetRouteList(pair.startNW, pair.endNW);
            lstRoutes.AddRange(lst);
            if (pair.endNW.ID != endNode.ID)
            {
                lstRoutes.Add(endNode);
            }
            return lstRoutes;
        }

        /// <summary>
        /// Maps a folded node to its hub; other nodes are returned unchanged.
        /// </summary>
        private (NWNode startNW, NWNode endNW) CheckHub(NWNode startNode, NWNode endNode)
        {
            NWNode start = startNode;
            NWNode end = endNode;
            if (dicHubNodeByNodeID.ContainsKey(startNode.ID))
            {
                start = dicHubNodeByNodeID[startNode.ID];
            }
            if (dicHubNodeByNodeID.ContainsKey(endNode.ID))
            {
                end = dicHubNodeByNodeID[endNode.ID];
            }
            return (start, end);
        }

        /// <summary>
        /// With bSemi set, precalculates routes for each part's process: from the equipment named
        /// in the part's plan to each step's equipment, each step's equipment becoming the next
        /// start set, and after the last step to every SourcePinSample without out-links.
        /// </summary>
        private void SetListRoute(bool bSemi)
        {
            // SET ROUTE BY SEMI
            if (bSemi)
            {
                var mes = FactoryManager.Instance.MES;

                var lstStart = new List<TXNode>();

                foreach (var (part, procData) in mes.DicPartProc)
                {
                    Console.WriteLine(part);
                    string curPart = part;
                    int idx = 0;
                    var lstTemp = new List<TXNode>();
                    foreach (var proc in procData)
                    {
                        if (idx == 0)
                        {
                            var objNameList = mes._dicPartPlan[curPart].Select(p => p.equipment).Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                            for (int i = 0; i < objNameList.Count; i++)
                            {
                                lstStart.Add(ModelManager.Instance.SimNodesByName[objNameList[i]] as TXNode);
                            }
                        }
                        lstTemp.Clear();

                        foreach (var id in mes._dicEqpByStep[proc.StepName])
                        {
                            lstTemp.Add(ModelManager.Instance.SimNodes[id] as TXNode);
                        }
                        CalRoutes(lstStart, lstTemp);

                        // The current step's equipment becomes the start set for the next step.
                        lstStart = new List<TXNode>(lstTemp);
                        lstTemp.Clear();

                        if (idx == procData.Count - 1)
                        {
                            foreach (var pair in ModelManager.Instance.SimNodes)
                            {
                                if (pair.Value is SourcePinSample source && source.OutLinkNodes.Count == 0)
                                {
                                    lstTemp.Add(source);
                                }
                            }
                            CalRoutes(lstStart, lstTemp);
                        }
                        idx++;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves each start to the NW node of the link leaving it toward its first
        /// out-neighbour, and each end to that of the link entering it from its first in-neighbour,
        /// then calls CalRoute for every start/end pair. Each node needs at least one link on the
        /// side used.
        /// </summary>
        private void CalRoutes(List<TXNode> lstStart, List<TXNode> lstEnd)
        {
            for (int i = 0; i < lstStart.Count; i++)
            {
                TXNode start = lstStart[i];
                Link startLink = ModelManager.Instance.Links.Values.FirstOrDefault(x => x.FromID == start.ID && x.ToID == start.OutLinkNodes[0].ID);
                for (int j = 0; j < lstEnd.Count; j++)
                {
                    TXNode end = lstEnd[j];
                    Link endLink = ModelManager.Instance.Links.Values.FirstOrDefault(x => x.FromID == end.InLinkNodes[0].ID && x.ToID == end.ID);
                    NWNode nwStart = _lstDijkNode.Find(x => x.LinkID == startLink.ID);
                    NWNode nwEnd = _lstDijkNode.Find(x => x.LinkID == endLink.ID);
                    CalRoute(nwStart, nwEnd);
                }

            }
        }

        /// <summary>
        /// Walks forward to the first matching Station: a LifterPoint is crossed by jumping to the
        /// end point of its first out-line, and a non-station neighbour is descended into with its
        /// result returned without trying siblings. An empty bayType accepts any station, otherwise
        /// the station must list the bay; null when nothing matches.
        /// </summary>
        private Station GetAfterAgvStation(TXNode tx, string bayType = "")
        {
            for (int i = 0; i < tx.OutLinkNodes.Count; i++)
            {
                TXNode node = tx.OutLinkNodes[i];
                if (node is Station)
                {
                    if (node is LifterPoint)
                    {
                        return GetAfterAgvStation((node as LifterPoint).OutLines.First().EndPoint, bayType);
                    }
                    else
                    {
                        if (bayType == string.Empty || (node as Station).LstBay.Contains(bayType))
                            return node as Station;
                    }
                }
                else
                {
                    return GetAfterAgvStation(node, bayType);
                }
            }
            return null;
        }
        /// <summary>
        /// Mirror of GetAfterAgvStation over in-links, crossing a lifter backwards through the
        /// start point of its first in-line.
        /// </summary>
        private Station GetBeforeAgvStation(TXNode tx, string bayType = "")
        {
            for (int i = 0; i < tx.InLinkNodes.Count; i++)
            {
                TXNode node = tx.InLinkNodes[i];
                if (node is Station)
                {
                    if (node is LifterPoint)
                    {
                        return GetBeforeAgvStation((node as LifterPoint).InLines.First().StartPoint, bayType);
                    }
                    else
                    {
                        if (bayType == string.Empty || (node as Station).LstBay.Contains(bayType))
                            return node as Station;
                    }
                }
                else
                {
                    return GetBeforeAgvStation(node, bayType);
                }
            }
            return null;
        }

        /// <summary>
        /// Scans the stocker rail's stations for conveyor stations feeding them and returns the
        /// first AGV station upstream of such a conveyor that lists the bay; null if none.
        /// </summary>
        private Station GetBeforeAgvStationFromSTK(Stocker stk, string bayType)
        {
            foreach (var station in stk.Rail.LineStations)
            {
                foreach (var input in station.InLinkNodes)
                {
                    if (input is ConveyorStation port)
                    {
                        var tempStation = GetBeforeAgvStation(port.Line);
                        if (tempStation != null && tempStation.LstBay.Contains(bayType))
                            return tempStation;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same search downstream: conveyor stations fed by the rail's stations, then the first AGV
        /// station after that conveyor that lists the bay.
        /// </summary>
        private Station GetAfterAgvStationFromSTK(Stocker stk, string bayType)
        {
            foreach (var station in stk.Rail.LineStations)
            {
                foreach (var output in station.OutLinkNodes)
                {
                    if (output is ConveyorStation port)
                    {
                        var tempStation = GetAfterAgvStation(port.Line);
                        if (tempStation != null && tempStation.LstBay.Contains(bayType))
                            return tempStation;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks backwards along the first in-link only and returns the first home-position
        /// conveyor; any other node is followed further, and a node with no in-links ends the walk
        /// with null.
        /// </summary>
        private Conveyor GetSTKOutConvFromAGVStation(TXNode tx)
        {
            for (int i = 0; i < tx.InLinkNodes.Count; i++)
            {
                TXNode node = tx.InLinkNodes[i];
                if (node is Conveyor)
                {
                    if ((node as Conveyor).TYPE.Equals(CONVEYOR_TYPE.HOMEPOSTION))
                        return node as Conveyor;
                }
                return GetSTKOutConvFromAGVStation(node);
            }
            return null;
        }
        /// <summary>
        /// Follows conveyor out-links forward: a home-position conveyor yields the rail station fed
        /// by its first station, another conveyor is descended into and its result returned, and
        /// non-conveyor out-links are skipped; null if none.
        /// </summary>
        private StockerRailStation GetAfterStkStation(Conveyor tx)
        {
            for (int i = 0; i < tx.OutLinkNodes.Count; i++)
            {
                TXNode node = tx.OutLinkNodes[i];
                if (node is Conveyor)
                {
                    if ((node as Conveyor).TYPE.Equals(CONVEYOR_TYPE.HOMEPOSTION))
                    {
                        return (node as Conveyor).LineStations.First().OutLinkNodes.First() as StockerRailStation;
                    }
                    else
                    {
                        return GetAfterStkStation(node as Conveyor);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first reachability test; lst holds visited nodes, so revisiting one returns false
        /// and cycles end. A SourcePinSample is never crossed. A conveyor with no out-links is
        /// searched through its first station's out-links, and stocker rail stations continue at
        /// their SCS's stocker, with a fresh visited list when reached from a conveyor station.
        /// </summary>
        private bool IsRightNode(TXNode startNode, TXNode endNode, ref List<TXNode> lst)
        {
            if (lst.Contains(startNode))
            {
                return false;
            }
            lst.Add(startNode);
            if (startNode == endNode)
            {
                return true;
            }
            else if (startNode is SourcePinSample)
            {
                return false;
            }

            if (startNode.OutLinkNodes.Count > 0)
            {
                foreach (TXNode node in startNode.OutLinkNodes)
                {
                    if (node == endNode)
                    {
                        return true;
                    }
                    else if (IsRightNode(node, endNode, ref lst))
                    {
                        return true;
                    }
                }
            }
            else if (startNode is Conveyor conv &&
                     conv.LineStations.Count > 0)
            {
                // 여기서 OutLinkNodes = 0 이라는 건 Conveyor에 다른 node와 연결이 되어 있지 않다는 의미
                // 그렇다면 Conveyor 라인에 포함되어 있는 Station을 Check 하는 게 맞음
                foreach (TXNode node in conv.LineStations.First().OutLinkNodes)
                {
                    var tmpList = new List<TXNode>();
                    if (node is StockerRailStation stkStation)
                    {
                        if (IsRightNode((stkStation.CS as SCS).Stocker, endNode, ref tmpList))
                        {
                            return true;
                        }
                    }
                    else if (node == endNode)
                    {
                        return true;
                    }
                    else if (IsRightNode(node, endNode, ref lst))
                    {
                        return true;
                    }
                }
            }
            else if (startNode is StockerRailStation stkStation_1 && IsRightNode((startNode.CS as SCS).Stocker, endNode, ref lst))
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Replaces the part's route with a copy of the cached route from its MR start to endNode;
        /// the pair must already be cached or the lookup throws.
        /// </summary>
        public void ModifyRoute(Part part, TXNode endNode)
        {
            TXNode startNode = part.MR.StartNode;
            _dicPartRoute[part.ID] = new List<TXNode>(_dicRoute[new KeyValuePair<uint, uint>(startNode.ID, endNode.ID)]);
        }

        /// <summary>
        /// MES 와 MCS 의 경로 : 수송 망(AGV, OHT, 컨베이어, 스토커 ...)을 지나는 구간은 NW 망에서 (도착 Station 마다 다음 명령을 정하는 경로), 내려놓는 노드부터는 다시 경로 탐색
        /// </summary>
        public override bool GetRoute(TXNode startNode, TXNode endNode, out List<TXNode> route)
        {
            return GetRoute(startNode, endNode, out route, new HashSet<uint>());
        }

        /// <summary>
        /// Uses the MCS route when it exists and contains no conveyor. Otherwise, once the graph
        /// exists, it tries each NW node for startNode that has out-edges and each drop-off two
        /// hops away; when the drop-off is not the end, the remainder is found recursively, with
        /// visited preventing a start from being expanded twice.
        /// </summary>
        private bool GetRoute(TXNode startNode, TXNode endNode, out List<TXNode> route, HashSet<uint> visited)
        {
            bool found = base.GetRoute(startNode, endNode, out route);
            // && binds tighter than ||, so the base result is returned when a route was found
            // without conveyors, when no graph exists, or when startNode was already visited;
            // visited.Add runs only if the earlier tests are false.
            if (found && !route.OfType<Conveyor>().Any() || _lstDijkNode == null || !visited.Add(startNode.ID)) // 컨베이어를 지나는 경로도 NW 망에서 : CCS 는 진입, 진출 컨베이어를 읽음
                return route != null && route.Count > 0;

            foreach (NWNode startNW in _lstDijkNode.Where(x => x.OriID == startNode.ID && x.OutLinkNodes.Count > 0).ToList())
            {
                // SelectMany over the out-neighbours' out-lists gives the nodes reached across one
                // intermediate node, excluding any whose origin is the start itself.
                foreach (NWNode endNW in startNW.OutLinkNodes.SelectMany(x => x.OutLinkNodes).OfType<NWNode>().Where(x => x.OriID != startNode.ID).OrderBy(x => x.OriID != endNode.ID).ToList()) // 끝 노드에 바로 내려놓는 길 먼저
                {
                    TXNode unloadNode = ModelManager.Instance.SimNodes[endNW.OriID] as TXNode;
                    List<TXNode> rest = null;
                    if (unloadNode != endNode && !GetRoute(unloadNode, endNode, out rest, visited))
                        continue;

                    CalRoute(startNW, endNW);
                    route = new List<TXNode>(_dicRoute[new KeyValuePair<uint, uint>(startNW.ID, endNW.ID)]);
                    // The remainder starts at the drop-off node, which already ends the cached
                    // leg, so its first element is skipped.
                    if (rest != null)
                        route.AddRange(rest.Skip(1));
                    return true;
                }
            }
            return found;
        }

        /// <summary>
        /// Called when a part arrives at StartS under sub-controller cs. It drops route heads until
        /// one matches what that controller handles, issues that hop's command, removes the head
        /// and, for most controller types, sends DATA_REQUEST to cs; if the route runs out, nothing
        /// is issued.
        /// </summary>
        public void AlarmArriveEntity(Time simTime, SubCS cs, Station StartS, Part part, TXNode loadNode, bool isLast = false)
        {
            if (cs is VSubCS vcs && vcs.DicQueuedCommand.Values.Concat(vcs.DicWaitingCommand.Values).Concat(vcs.DicLoadingCommand.Values).Any(x => x.Part == part)) // 이미 명령을 받아 싣기를 기다리는 부품 : MES 가 설비를 정해 다시 보낸 부품은 그 명령으로 간다
                return;
            if (!_dicPartRoute.ContainsKey(part.ID) || !_dicPartRoute[part.ID].Contains(StartS) || part.MR?.Route != null && _dicPartRoute[part.ID].Last() != part.MR.Route.Last()) // MES 의 MR (MCS 가 넘긴 부품) : MR 의 경로 (다음 MR 이면 새 경로)
                _dicPartRoute[part.ID] = new List<TXNode>(part.MR.Route);

            #region 도착시 다음 명령 전달

            // Each branch either commands a hop and returns, or drops the head and loops, so
            // skipped entries are permanently removed from the part's route.
            while (_dicPartRoute[part.ID].Count > 0)
            {
                if (cs is ACS)
                {
                    // AGV: the head is this station, so the hop runs to the next entry; when the
                    // end station has several out-links the drop-off becomes the MR end's origin
                    // node instead of the first out-link.
                    if (_dicPartRoute[part.ID][0].ID == StartS.ID)
                    {
                        Station from = _dicPartRoute[part.ID][0] as Station;
                        Station end = _dicPartRoute[part.ID][1] as Station;

                        TXNode unloadNode = end.OutLinkNodes.First() as TXNode;
                        if (part.MR != null)
                        {
                            if (end.OutLinkNodes.Count > 1)
                            {
                                unloadNode = ModelManager.Instance.SimNodes[(part.MR.EndNode as NWNode).OriID] as TXNode;
                            }                            
                        }

                        GenAgvCommand(simTime, cs as ACS, part, from, end, loadNode, unloadNode);
                        _dicPartRoute[part.ID].RemoveAt(0);

                        var sp2 = new SimPort(GARDETRA_PortType.DATA_REQUEST, this);
                        cs.ExternalFunction(simTime, sp2);
                        return;
                    }
                    else if (_dicPartRoute[part.ID][0].InLinkNodes.Count > 0 &&
                             _dicPartRoute[part.ID][0] is Station &&
                             BayContains(_dicPartRoute[part.ID][0] as Station, StartS) &&
                             !(_dicPartRoute[part.ID].Last() is IROCV))
                    {
                        // The head is another AGV station sharing a bay with StartS and the route
                        // does not end at an IROCV, so the hop starts from where the part actually
                        // is.
                        Station from = StartS;
                        Station end = _dicPartRoute[part.ID][1] as Station;

                        TXNode unloadNode = end.OutLinkNodes.First() as TXNode;
                        if (end.OutLinkNodes.Count > 1)
                        {
                            Console.WriteLine("Error in AlarmArriveEntity Func. in MCS_GARDETRA.cs");
                        }
                        GenAgvCommand(simTime, cs as ACS, part, from, end, loadNode, unloadNode);
                        _dicPartRoute[part.ID].RemoveAt(0);

                        var sp2 = new SimPort(GARDETRA_PortType.DATA_REQUEST, this);
                        cs.ExternalFunction(simTime, sp2);
                        return;
                    }
                    _dicPartRoute[part.ID].RemoveAt(0);
                }
                else if (cs is LCS)
                {
                    //여기서 LifterStation 중에서, Out(toNodes)이 없으면 In쪽의 정보를 가져와서 모니터링..
                    if (StartS is LifterStation &&
                        _dicPartRoute[part.ID][0] is LifterStation entLS &&
                        entLS.OutLinkNodes.Count == 0 &&
                        (_dicPartRoute[part.ID][0] as LifterStation).InLinkNodes.Count > 0
                        )
                    {
                        // Lifter: the part is at a LifterStation and the head is a lifter station
                        // with inputs but no outputs. GenLifterCommand may replace end and
                        // unloadNode, and the route is rebuilt as [end, unload's first in-link,
                        // unload, then the cached route from unload's NW node to the MR end].
                        var from = StartS;
                        Station end = _dicPartRoute[part.ID][1] as Station;
                        TXNode unloadNode = end.OutLinkNodes.First() as TXNode;
                        if (end.OutLinkNodes.Count > 1)
                        {
                            Console.WriteLine("Error in AlarmArriveEntity Func. in MCS_GARDETRA.cs");
                        }
                        GenLifterCommand(simTime, cs as LCS, part, from, loadNode, ref unloadNode, ref end);

                        var end2 = _dicCheck[end.ID];
                        var end1 = part.MR.EndNode as NWNode;
                        _dicPartRoute[part.ID].RemoveAt(0);

                        // The unload conveyor's NW node becomes the new start, so routing
                        // continues from the exit actually chosen.
                        var from2 = _dicCheck[unloadNode.ID];
                        _dicPartRoute[part.ID].Clear();

                        _dicPartRoute[part.ID].Add(unloadNode.InLinkNodes.First());
                        _dicPartRoute[part.ID].Add(unloadNode);

                        var pair = new KeyValuePair<uint, uint>(from2.ID, end1.ID);
                        if (!_dicRoute.ContainsKey(pair))
                        {
                            CalRoute(from2, end1);
                        }
                        _dicPartRoute[part.ID].AddRange(new List<TXNode>(_dicRoute[pair]));
                        _dicPartRoute[part.ID].Insert(0, end);

                        var sp2 = new SimPort(GARDETRA_PortType.DATA_REQUEST, this);
                        cs.ExternalFunction(simTime, sp2);

                        return;
                    }
                    _dicPartRoute[part.ID].RemoveAt(0);
                }
                else if (cs is SCS)
                {
                    // Stocker: the head is this controller's stocker, so a free rack is requested;
                    // without one, both endS and the rack passed to the command are null.
                    if (_dicPartRoute[part.ID][0].ID == (cs as SCS).Stocker.ID)
                    {
                        var mes = this.MES;
                        int processTime = mes.GetProcessingTimeByPart(part);
                        RackBuffer emptyRack = (cs as SCS).GetEmptyRack(part);
                        StockerRailStation endS = emptyRack == null ? null : emptyRack.InLinkNodes.First() as StockerRailStation;
                        
                        // Waiting is tracked on the part, with 0 meaning not waiting: a failed
                        // attempt marks the time, and once a rack is found the elapsed seconds are
                        // added to that rack's NONE total and the mark is cleared. Example: marked
                        // at 100 s, rack found at 160 s: 60 is added.
                        if (emptyRack == null && part.WaitStartTime == 0)
                        {
                            part.WaitStartTime = simTime;
                        }

                        if(part.WaitStartTime != 0 && emptyRack != null)
                        {
                            var sumWait = emptyRack.ConnectedRack.DicSumWaitPartTime;
                            sumWait[PART_TYPE.NONE] += (simTime - part.WaitStartTime).TotalSeconds;
                            part.WaitStartTime = 0;
                        }
                        GenStockerCommand(simTime, cs as SCS, part, StartS as StockerRailStation, endS, loadNode, emptyRack);

                        _dicPartRoute[part.ID].RemoveAt(0);
                        var sp2 = new SimPort(GARDETRA_PortType.DATA_REQUEST, this);
                        cs.ExternalFunction(simTime, sp2);
                        return;
                    }
                    _dicPartRoute[part.ID].RemoveAt(0);
                }
                else if (cs is SHCS)
                {
                    // Shuttle: when the end station feeds a stocker rail station or point, the
                    // unload node is that stocker's crane instead of the station.
                    if (_dicPartRoute[part.ID][0].ID == StartS.ID)
                    {
                        Station from = _dicPartRoute[part.ID][0] as Station;
                        Station end = _dicPartRoute[part.ID][1] as Station;

                        TXNode unloadNode = end.OutLinkNodes.First() as TXNode;
                        if (end.OutLinkNodes.First() is StockerRailStation || end.OutLinkNodes.First() is StockerRailPoint)
                        {
                            unloadNode = ((end.OutLinkNodes.First() as Station).CS as SCS).Crane;
                        }

                        if (end.OutLinkNodes.Count > 1)
                        {
                            Console.WriteLine("Error in AlarmArriveEntity Func. in MCS_GARDETRA.cs");
                        }

                        GenShuttleCommand(simTime, cs as SHCS, part, from, end, loadNode, unloadNode);
                        _dicPartRoute[part.ID].RemoveAt(0);

                        var sp2 = new SimPort(GARDETRA_PortType.DATA_REQUEST, this);
                        cs.ExternalFunction(simTime, sp2);

                        return;
                    }
                    _dicPartRoute[part.ID].RemoveAt(0);
                }
                else if (cs is OCS)
                {
                    // OHT: when the end station has several out-links, the drop-off is the
                    // waypoint's origin node if the MR has exactly one waypoint, otherwise the MR
                    // end's origin node.
                    if (_dicPartRoute[part.ID][0].ID == StartS.ID)
                    {
                        Station from = _dicPartRoute[part.ID][0] as Station;
                        Station end = _dicPartRoute[part.ID][1] as Station;

                        TXNode unloadNode = end.OutLinkNodes.First() as TXNode;
                        if (part.MR != null)
                        {
                            if (end.OutLinkNodes.Count > 1)
                            {
                                if (part.MR.WayPointCount == 1)
                                {
                                    unloadNode = ModelManager.Instance.SimNodes[(part.MR.WayPoint as NWNode).OriID] as TXNode;
                                }
                                else
                                {
                                    unloadNode = ModelManager.Instance.SimNodes[(part.MR.EndNode as NWNode).OriID] as TXNode;
                                }
                            }                            
                        }

                        GenOhtCommand(simTime, cs as OCS, part, from, end, loadNode, unloadNode);
                        _dicPartRoute[part.ID].RemoveAt(0);

                        var sp2 = new SimPort(GARDETRA_PortType.DATA_REQUEST, this);
                        cs.ExternalFunction(simTime, sp2);
                        return;
                    }
                    else if ((_dicPartRoute[part.ID][0] is OhtRailLineStation || _dicPartRoute[part.ID][0] is OhtRailPoint) &&
                              (_dicPartRoute[part.ID][0] as Station).IsEqualBay(StartS.LstBay))
                    {
                        // As in the AGV case, a head OHT station or point in the same bay as
                        // StartS lets the hop start from StartS.
                        Station from = StartS;
                        Station end = _dicPartRoute[part.ID][1] as Station;

                        TXNode unloadNode = end.OutLinkNodes.First() as TXNode;
                        if (end.OutLinkNodes.Count > 1)
                        {
                            Console.WriteLine("Error in AlarmArriveEntity Func. in MCS_GARDETRA.cs");
                        }

                        GenOhtCommand(simTime, cs as OCS, part, from, end, loadNode, unloadNode);
                        _dicPartRoute[part.ID].RemoveAt(0);

                        var sp2 = new SimPort(GARDETRA_PortType.DATA_REQUEST, this);
                        cs.ExternalFunction(simTime, sp2);
                        return;
                    }
                    _dicPartRoute[part.ID].RemoveAt(0);
                }
                else if (cs is CCS)
                {
                    // Conveyor: applies when the part is on a ConveyorPoint and the head is the
                    // conveyor leaving that point or a station on it, or any ConveyorStation when
                    // the part was loaded by a stocker crane.
                    if (StartS is ConveyorPoint &&
                        (_dicPartRoute[part.ID][0] is Conveyor &&
                         _dicPartRoute[part.ID][0].ID == (StartS as ConveyorPoint).OutLines.First().ID
                        ||
                         _dicPartRoute[part.ID][0] is ConveyorStation &&
                         (((_dicPartRoute[part.ID][0] as ConveyorStation).Line.ID == (StartS as ConveyorPoint).OutLines.First().ID)
                          ||
                          loadNode is StockerCrane)

                        ))
                    {
                        // A crane drop onto a conveyor other than the planned one restarts the
                        // route at that conveyor, followed by the cached route from its NW node to
                        // the MR end.
                        if ((loadNode is StockerCrane) &&
                                (_dicPartRoute[part.ID][0] as ConveyorStation).Line.ID != (StartS as ConveyorPoint).OutLines.First().ID)
                        {
                            var conv = (_dicPartRoute[part.ID][0] as ConveyorStation).Line;

                            NWNode convNW = _dicCheck[conv.ID];
                            _dicPartRoute[part.ID].Clear();
                            _dicPartRoute[part.ID].Add(conv);

                            var pair1 = new KeyValuePair<uint, uint>(convNW.ID, (part.MR.EndNode as NWNode).ID);
                            if (!_dicRoute.ContainsKey(pair1))
                            {
                                CalRoute(convNW, part.MR.EndNode as NWNode);
                            }
                            _dicPartRoute[part.ID].AddRange(new List<TXNode>(_dicRoute[pair1]));
                        }


                        Conveyor From = _dicPartRoute[part.ID][0] as Conveyor;

                        // Consecutive conveyors and diverters are merged into one hop: while index
                        // 2 is still a conveyor or diverter, index 1 is dropped, so index 1 ends
                        // as the last of the run. Example: [C1, C2, D1, C3, S] becomes [C1, C3,
                        // S]. The route needs at least three entries.
                        while (true)
                        {
                            if (_dicPartRoute[part.ID][2] is Conveyor || _dicPartRoute[part.ID][2] is Diverter)
                            {
                                _dicPartRoute[part.ID].RemoveAt(1);
                            }
                            else
                            {
                                break;
                            }
                        }
                        Conveyor end = _dicPartRoute[part.ID][1] as Conveyor;
                        // A ConveyorStation at the head or target stands for its conveyor line.
                        if (From == null)
                        {
                            if (_dicPartRoute[part.ID][0] is ConveyorStation)
                            {
                                From = (_dicPartRoute[part.ID][0] as ConveyorStation).Line;
                            }
                        }
                        if (end == null)
                        {
                            if (_dicPartRoute[part.ID][1] is ConveyorStation)
                            {
                                end = (_dicPartRoute[part.ID][1] as ConveyorStation).Line;
                                part.UsingHomposition = end.TYPE.Equals(CONVEYOR_TYPE.HOMEPOSTION); // 스테이션으로 나감 : 홈 포지션에서 스토커 크레인이 가져간다
                            }
                        }

                        // No DATA_REQUEST is sent here; CCS.SetRoute receives the hop directly.
                        _dicPartRoute[part.ID].RemoveAt(0);
                        (cs as CCS).SetRoute(part, From, end);
                        return;
                    }
                    _dicPartRoute[part.ID].RemoveAt(0);
                }
                else if (cs is PCS)
                {
                    // Person carrier: the same two cases as OHT, using person stations and points.
                    if (_dicPartRoute[part.ID][0].ID == StartS.ID)
                    {
                        Station from = _dicPartRoute[part.ID][0] as Station;
                        Station end = _dicPartRoute[part.ID][1] as Station;

                        TXNode unloadNode = end.OutLinkNodes.First() as TXNode;

                        GenPersonCommand(simTime, cs as PCS, part, from, end, loadNode, unloadNode);
                        _dicPartRoute[part.ID].RemoveAt(0);

                        var sp2 = new SimPort(GARDETRA_PortType.DATA_REQUEST, this);
                        cs.ExternalFunction(simTime, sp2);
                        return;
                    }
                    else if ((_dicPartRoute[part.ID][0] is PersonStation || _dicPartRoute[part.ID][0] is PersonPoint) &&
                              (_dicPartRoute[part.ID][0] as Station).IsEqualBay(StartS.LstBay))
                    {
                        Station from = StartS;
                        Station end = _dicPartRoute[part.ID][1] as Station;

                        TXNode unloadNode = end.OutLinkNodes.First() as TXNode;
                        if (end.OutLinkNodes.Count > 1)
                        {
                            Console.WriteLine("Error in AlarmArriveEntity Func. in MCS_GARDETRA.cs");
                        }

                        GenPersonCommand(simTime, cs as PCS, part, from, end, loadNode, unloadNode);
                        _dicPartRoute[part.ID].RemoveAt(0);

                        var sp2 = new SimPort(GARDETRA_PortType.DATA_REQUEST, this);
                        cs.ExternalFunction(simTime, sp2);
                        return;
                    }
                    _dicPartRoute[part.ID].RemoveAt(0);
                }
            }

            #endregion
        }
        /// <summary>
        /// True only when both stations are AGV line stations or AGV points and share at least one
        /// bay.
        /// </summary>
        private bool BayContains(Station stationA, Station stationB)
        {
            if (!(stationA is AgvRailLineStation) && !(stationA is AgvRailPoint))
                return false;
            if (!(stationB is AgvRailLineStation) && !(stationB is AgvRailPoint))
                return false;

            var stationABays = stationA.LstBay;
            var stationBBays = stationB.LstBay;
            foreach ( var bayA in stationABays)
            {
                if(stationBBays.Contains(bayA))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// For STAGE commands: finds the first route entry equal to StartS and in the same bay, and
        /// stages the hop to the entry after it. The route is read but not shortened, and only ACS
        /// controllers are handled.
        /// </summary>
        public void AlarmArriveStageCmd(Time simTime, SubCS cs, Station StartS, Part part, TXNode loadNode)
        {
            #region 도착시 다음 명령 전달

            for (int i = 0; i < _dicPartRoute[part.ID].Count; i++)
            {
                if (cs is ACS)
                {
                    if (_dicPartRoute[part.ID][i].ID == StartS.ID &&
                        (_dicPartRoute[part.ID][i] as Station).IsEqualBay(StartS.LstBay)
                        )
                    {
                        Station from = _dicPartRoute[part.ID][i] as Station;
                        Station end = _dicPartRoute[part.ID][i + 1] as Station;

                        TXNode unloadNode = end.OutLinkNodes.First() as TXNode;
                        if (end.OutLinkNodes.Count > 1)
                        {
                            Console.WriteLine("Error in AlarmArriveStageCmd Func. in MCS_GARDETRA.cs");
                        }

                        GenAgvStageCommand(simTime, cs as ACS, part, from, end, loadNode, unloadNode);
                        var sp2 = new SimPort(GARDETRA_PortType.DATA_REQUEST, this);
                        cs.ExternalFunction(simTime, sp2);
                        return;
                    }
                }
            }
            #endregion
        }


        /// <summary>
        /// A part in a rack with route left is sent on by the stocker; MES is notified only
        /// otherwise. For a head that is not a ConveyorStation, First requires one of the rail's
        /// StockerInOutPorts to link to that head, or it throws.
        /// </summary>
        public void AlarmCompleteMR(Time simTime, Part part, Time leaveTime)
        {
            if (part.CurNode is RackBuffer rack && _dicPartRoute.TryGetValue(part.ID, out List<TXNode> route) && route.Count > 0) // 경로가 스토커를 지나감 : 다음 노드로 가는 출고 포트로
            {
                if (route[0] is ConveyorStation port) // 컨베이어로 나감 (GARDETRA_CREATE_LOT 처럼) : 그 스테이션에 링크된 레일 정거장에서 컨베이어에 내려놓는다
                {
                    GenStockerCommand(simTime, rack.CS as SCS, part, rack.ConnectedStation, port.InLinkNodes.First() as StockerRailStation, rack, port.Line);
                    return;
                }
                StockerInOutPort outPort = rack.ConnectedStation.Line.LineStations.SelectMany(x => x.OutLinkNodes).OfType<StockerInOutPort>().First(x => x.OutLinkNodes.Contains(route[0]));
                GenStockerCommand(simTime, rack.CS as SCS, part, rack.ConnectedStation, outPort.InLinkNodes.First() as StockerRailStation, rack, outPort);
                return;
            }
            FactoryManager.Instance.MES.AlarmCompleteMR_fromMCS(simTime, part, leaveTime);
        }

        /// <summary>
        /// True when end is a direct out-neighbour of start, or when the cached route between them
        /// (calculated if missing) has at least two nodes; calling it therefore fills _dicRoute.
        /// </summary>
        public bool AbleRoute(NWNode start, NWNode end)
        {
            if (start.OutLinkNodes.Contains(end))
                return true;

            if (!_dicRoute.ContainsKey(new KeyValuePair<uint, uint>(start.ID, end.ID)))
                CalRoute(start, end);

            if (_dicRoute[new KeyValuePair<uint, uint>(start.ID, end.ID)].Count < 2)
            {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Moves the start to the stocker exit on end's layer: takes the first non-rack out-node of
        /// the stocker rail on that layer, finds the link from its rail station, and sets startN to
        /// an NW node of that link with recorded exits. With no such node startN is unchanged, and
        /// with several the last one wins.
        /// </summary>
        public void MoidfyRouteFromStk(Stocker start, TXNode end, ref NWNode startN, NWNode endN)
        {
            var layer = end.Layer;

            var lstOut = start.Rail.LineStations.SelectMany(x => x.OutLinkNodes).ToList().FindAll(x => x.Layer == layer && !(x is RackBuffer));
            if (lstOut.Count == 0)
                return;

            var outNode = lstOut[0];
            var outSta = start.Rail.LineStations.Find(x => x.OutLinkNodes.Contains(outNode));
            var link = ModelManager.Instance.Links.Values.ToList().FirstOrDefault(x => (x.ToID == outNode.ID && x.FromID == outSta.ID));
            foreach (var nw in DicNWNode[link.ID])
            {
                if (nw.DicOriOut.Count > 0)
                    startN = nw;
            }
        }

        /// <summary>
        /// Builds the NW graph when no solver exists yet, then creates the sub-controllers and
        /// registers them with ModelManager. Routing and InitializeNode both depend on what this
        /// creates.
        /// </summary>
        public void CreateCS(bool bSemi = false)
        {
            if (NWDijkstra == null)
                SetCSDijkstra();
            CreateLCS();
            CreateSCS();
            CreateACS();
            CreateCCS();
            CreateSHCS();
            CreateOCS();
            CreatePCS();
        }

        /// <summary>
        /// One new LCS per lifter, assigned to the lifter; SetLCS later links the lifter's points
        /// and elevator to it.
        /// </summary>
        private void CreateLCS()
        {
            var lstLift = ModelManager.Instance.SimNodes.Values.Where(x => x is Lifter).ToList().ConvertAll(x => (Lifter)x);

            foreach (var lifter in lstLift)
            {
                LCS lcs = new LCS(this);
                ModelManager.Instance.AddNode(lcs);
                lifter.CS = lcs;
            }

        }
        /// <summary>
        /// One SCS per stocker rail, each registered with ModelManager.
        /// </summary>
        private void CreateSCS()
        {
            var lstStockerRail = ModelManager.Instance.SimNodes.Values.Where(x => x is StockerRail).ToList().ConvertAll(x => (StockerRail)x);

            foreach (var pair in lstStockerRail)
            {
                SCS scs = new SCS(this, pair);
                ModelManager.Instance.AddNode(scs);
            }
        }

        /// <summary>
        /// A single ACS, created only when AGV types exist, is assigned to every OCU.
        /// </summary>
        private void CreateACS()
        {
            if (ModelManager.Instance.AGV_TypeList.Count == 0)
                return;

            ACS acs = new ACS(this);
            ModelManager.Instance.AddNode(acs);
            var lstHPS = ModelManager.Instance.SimNodes.Values.Where(x => x is OCU).ToList().ConvertAll(x => (OCU)x);
            for (int i = 0; i < lstHPS.Count; i++)
            {
                lstHPS[i].CS = acs;
            }

        }

        /// <summary>
        /// One CCS serves all conveyors and is created only if at least one conveyor exists.
        /// </summary>
        private void CreateCCS()
        {
            if (ModelManager.Instance.SimNodes.Values.Where(x => x is Conveyor).ToList().Count == 0)
                return;

            CCS ccs = new CCS(this);
            ModelManager.Instance.AddNode(ccs);
        }

        /// <summary>
        /// One PCS, created only if at least one PersonPoint exists.
        /// </summary>
        private void CreatePCS()
        {
            if (ModelManager.Instance.SimNodes.Values.Where(x => x is PersonPoint).ToList().Count == 0)
                return;

            PCS pcs = new PCS(this);
            ModelManager.Instance.AddNode(pcs);
        }

        /// <summary>
        /// One OCS per NW node whose name matches OhtRailLine's type name, registering that
        /// network's stations and points with their bays, and its lines. It reads _lstDijkNode, so
        /// the graph must exist.
        /// </summary>
        private void CreateOCS()
        {
            if (ModelManager.Instance.OHT_TypeList.Count == 0)
                return;

            for (int i = 0; i < _lstDijkNode.Count; i++)
            {
                if (_lstDijkNode[i].Name == typeof(OhtRailLine).ToString())
                {
                    var oCS = new OCS(this);

                    ModelManager.Instance.AddNode(oCS);

                    NWNode nw = _lstDijkNode[i];

                    for (int j = 0; j < nw.LstNodes.Count; j++)
                    {
                        var sim = ModelManager.Instance.SimNodes[nw.LstNodes[j]];

                        if (sim is OhtRailLineStation station)
                        {
                            oCS.AddStation(sim as Station);
                            for (int k = 0; k < station.LstBay.Count; k++)
                            {
                                oCS.AddBay(station.LstBay[k]);
                            }
                        }
                        else if (sim is OhtRailPoint point)
                        {
                            oCS.AddStation(sim as Station);
                            for (int k = 0; k < point.LstBay.Count; k++)
                            {
                                oCS.AddBay(point.LstBay[k]);
                            }
                        }
                        else if (sim is OhtRailLine line)
                        {
                            oCS.AddLine(line);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups shuttle points and lines by the NW node that contains them, creating one SHCS per
        /// such node and assigning each component to it; each SHCS in SimNodes then gets a
        /// CSharpDijkstra over its points.
        /// </summary>
        private void CreateSHCS()
        {
            var lstShuttlePoint = ModelManager.Instance.SimNodes.Values.Where(x => x is ShuttleRailPoint).ToList().ConvertAll(x => (ShuttleRailPoint)x);
            var lstShuttleLine = ModelManager.Instance.SimNodes.Values.Where(x => x is ShuttleRailLine).ToList().ConvertAll(x => (ShuttleRailLine)x);

            var dicSHCS = new Dictionary<uint, SHCS>();
            for (int i = 0; i < lstShuttlePoint.Count; i++)
            {
                if (!dicSHCS.ContainsKey(_dicCheck[lstShuttlePoint[i].ID].ID))
                {
                    SHCS shcs = new SHCS(this);
                    ModelManager.Instance.AddNode(shcs);
                    dicSHCS.Add(_dicCheck[lstShuttlePoint[i].ID].ID, shcs);
                }
                SHCS scs = dicSHCS[_dicCheck[lstShuttlePoint[i].ID].ID];
                scs.AddPoint(lstShuttlePoint[i]);
                lstShuttlePoint[i].CS = scs;
            }

            for (int i = 0; i < lstShuttleLine.Count; i++)
            {
                if (!dicSHCS.ContainsKey(_dicCheck[lstShuttleLine[i].ID].ID))
                {
                    SHCS shcs = new SHCS(this);
                    ModelManager.Instance.AddNode(shcs);
                    dicSHCS.Add(_dicCheck[lstShuttleLine[i].ID].ID, shcs);
                }
                SHCS scs = dicSHCS[_dicCheck[lstShuttleLine[i].ID].ID];
                scs.AddLine(lstShuttleLine[i]);
                lstShuttleLine[i].CS = scs;
            }

            var lstSHCS = ModelManager.Instance.SimNodes.Values.Where(x => x is SHCS).ToList().ConvertAll(x => (SHCS)x);
            for (int i = 0; i < lstSHCS.Count; i++)
            {
                lstSHCS[i].CSharpDijkstra = new CSharpDijkstra(lstSHCS[i].LstPoints.ConvertAll(x => (TXNode)x));
            }
        }
        /// <summary>
        /// Schedules ENABLE_HLDC on the start origin node at simTime + 10 and DISABLE_HLDC on the
        /// end origin node at simTime + 20, both carrying the part; the MR start and end must be NW
        /// nodes for the casts to succeed.
        /// </summary>
        private void SendMRbyAI(Time simTime, Part part)
        {
            var start = (NWNode)part.MR.StartNode;
            var end = (NWNode)part.MR.EndNode;
            var startNode = (TXNode)ModelManager.Instance.SimNodes[start.OriID];
            var endNode = (TXNode)ModelManager.Instance.SimNodes[end.OriID];

            int turnOnDelay = 10;
            int turnOffDelay = 20;

            EvtCalendar.AddEvent(simTime + turnOnDelay, startNode, new SimPort(HLDC_Port.ENABLE_HLDC, part));
            EvtCalendar.AddEvent(simTime + turnOffDelay, endNode, new SimPort(HLDC_Port.DISABLE_HLDC, part));


        }
    }
}
