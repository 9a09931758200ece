/*
 * Acts as the central transport controller of the simulation. It keeps the command lists and MR
 * records and builds one shortest-path graph over every TXNode registered with ModelManager. When
 * an in_evt_EmptyReleased port event for a part arrives, it picks a waypoint buffer for the part's
 * MR, computes the route, and creates or updates the command that moves the part toward the next
 * station. SetMRWayPoint uses ScriptFunctionSelectBuffer when it is set and SelectBuffer4WayPoint
 * otherwise. All routing goes through GetRoute and the shared graph, so InitializeNode or
 * SetDijkstra4SnapShot must run before any event is handled. For serialization, the MES and VCS
 * references are swapped for IDs and later restored from ModelManager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Logger;
using Newtonsoft.Json;
using Jalvatia.Model.Base.Structure;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// 중앙 제어기
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public partial class MCS : ScriptNode, IFactorySystem
    {
        #region " Field Define "

        /// <summary>
        /// Not serialized directly; PreprocessForSerialization stores its ID in _mes4Serial, and
        /// PreprocessForDeserialization looks the node up again.
        /// </summary>
        [JsonIgnore]
        private MES _mes;
        private uint mrCurrnetId = 1;
        /// <summary>
        /// MR records keyed by ID; Init replaces this with an empty dictionary every time it runs.
        /// </summary>
        private ConcurrentDictionary<uint, MR> _dicMR;

        /// <summary>
        /// Sub-controllers keyed by ID; they are saved as the ID list _dicVSubCs4Serial instead of
        /// as objects.
        /// </summary>
        [JsonIgnore]
        private Dictionary<uint, VCS> _dicVSubCs;
        private int _completedCommandCount;
        /// <summary>
        /// Shortest-path graph shared by every GetRoute call; it is rebuilt from scratch in
        /// InitializeNode and SetDijkstra4SnapShot instead of being serialized.
        /// </summary>
        [JsonIgnore]
        private TXNetworkDijkstra _dijkstra;

        private int _totalCommandCount;

        private double selectInterval = 30 * 60.0;
        private DateTime lastSelectTime;
        private double selectEventInterval;
        private int activateInterval = 1;
        /// <summary>
        /// Holds _mes's ID only between PreprocessForSerialization and
        /// PreprocessForDeserialization.
        /// </summary>
        private uint _mes4Serial;
        /// <summary>
        /// Holds the sub-controller IDs only between PreprocessForSerialization and
        /// PreprocessForDeserialization.
        /// </summary>
        private List<uint> _dicVSubCs4Serial;
        #endregion

        #region " Properties "
        public uint MRCurrentID
        {
            get
            {
                return mrCurrnetId;
            }

            set
            {
                mrCurrnetId = value;
            }
        }

        #region values for scripting
        /// <summary>
        /// Optional selector; when it is non-null, SetMRWayPoint calls it with the same (mr,
        /// bufferEqps) arguments as SelectBuffer4WayPoint and uses its result instead.
        /// </summary>
        [Browsable(false)]
        public dynamic ScriptFunctionSelectBuffer { get; set; }
        [Browsable(false)]
        [Storable(true)]
        public string ScriptCodeSelectBuffer { get; set; }
        #endregion values for scripting
        public MES MES
        {
            get
            {
                return _mes;
            }

            set
            {
                _mes = value;
            }
        }

        public ConcurrentDictionary<uint, MR> DicMR
        {
            get
            {
                return _dicMR;
            }
        }

        public Dictionary<uint, VCS> DicVSubCs
        {
            get
            {
                return _dicVSubCs;
            }
        }

        public List<Command> Commands { get; set; } //활성화된 Command
        public List<Command> InactiveCommands { get; set; } //Completed, Canceled
        public List<Command> QueuedCommands { get; set; } //UnAssinged
        public List<Command> WaitingCommands { get; set; }
        public List<Command> LoadingCommands { get; set; }
        public List<Command> TransferringCommands { get; set; }
        public List<Command> UnloadingCommands { get; set; }

        public int TotalCommandListCount
        {
            get
            {
                // Equals the number of active commands only if inactive ones are also held in
                // Commands; with 10 entries in Commands and 3 in InactiveCommands, it returns 7.
                return Commands.Count - InactiveCommands.Count;
            }
        }
        public int InactiveCommandCount{ get; set; }
        public int QueuedCommandCount { get; set; }
        public int WaitingCommandCount { get; set; }
        public int LoadingCommandCount { get; set; }
        public int TransferringCommandCount { get; set; }
        public int UnloadingCommandCount { get; set; }
        public int CompletedCommandCount
        {
            get
            {
                return _completedCommandCount;
            }

            set
            {
                _completedCommandCount = value;
            }
        }

        public int MRCount { get; set; }

        #endregion

        #region " Constructor & DeConstructor & Init "

        /// <summary>
        /// Takes its node ID from ModelManager, registers itself as FactoryManager's MCS and, when
        /// a MES already exists there, links the two in both directions; ModelManager.Instance must
        /// exist before construction.
        /// </summary>
        public MCS() : base(ModelManager.Instance.GetNodeAbleID)
        {
            base.Name = typeof(MCS).Name;

            if (FactoryManager.Instance != null)
            {
                FactoryManager.Instance.MCS = this;

                if (FactoryManager.Instance.MES != null)
                {
                    MES = FactoryManager.Instance.MES;
                    MES.MCS = this;
                }
            }

            // Default script text with the same signature as SelectBuffer4WayPoint. Among non-port
            // buffers linked to the most equipment it picks the one with the fewest WIPs, and only
            // if none qualifies does it repeat the search over port buffers.
            ScriptCodeSelectBuffer = @"
                using Simulation.Engine;
                using System;
                using System.Collections.Generic;
                using System.ComponentModel;
                using System.Linq;
                using System.Text;
                using System.Threading.Tasks;
                using Jalvatia.Model.Base;
                using Buffer = Jalvatia.Model.Base.Buffer;

                /// <summary>
                /// (ENG) A function that determines a WayPoint (Buffer) for MR.
                /// (KR) MR을 위한 WayPoint(Buffer)를 결정하는 함수
                /// </summary>
                public Jalvatia.Model.Base.Buffer SelectBuffer4WayPoint(MR mr, Dictionary<Jalvatia.Model.Base.Buffer, List<Equipment>> bufferEqps)
                {
                    // (ENG) Select the Buffer with the least WIP among the Buffers connected to the most EQPs.
                    // (KR) 가장 많은 EQP랑 연결되어있는 Buffer들 중에 WIP이 가장 적은 Buffer 선택
                    int maxEqpCount = bufferEqps.Values.Max(y => y.Count);
                    Buffer buffer = null;
                    foreach (KeyValuePair<Buffer, List<Equipment>> kvp in bufferEqps)
                    {
                        if (kvp.Key.Port == false && maxEqpCount == kvp.Value.Count)
                        {
                            if (buffer == null)
                                buffer = kvp.Key;
                            else if (buffer.WIPs.Count > kvp.Key.WIPs.Count)
                                buffer = kvp.Key;
                        }
                    }

                    if (buffer == null)
                    {
                        foreach (KeyValuePair<Buffer, List<Equipment>> kvp in bufferEqps)
                        {
                            if (kvp.Key.Port == true && maxEqpCount == kvp.Value.Count)
                            {
                                if (buffer == null)
                                    buffer = kvp.Key;
                                else if (buffer.WIPs.Count > kvp.Key.WIPs.Count)
                                    buffer = kvp.Key;
                            }
                        }
                    }

                    return buffer;
                }
                ";

            // Created only here and not in Init, so re-initialising keeps the registered
            // sub-controllers.
            _dicVSubCs = new Dictionary<uint, VCS>();

            Init();
        }

        /// <summary>
        /// Resets every command list, the completed count and the MR dictionary, then asks each
        /// TransportLine to rebuild its in/out TXNode links. It is called from the constructor and
        /// again from InitializeNode, so anything stored in these collections is dropped each time.
        /// </summary>
        public void Init()
        {
            #region " Init PRPD "
            Commands = new List<Command>();
            InactiveCommands = new List<Command>();
            QueuedCommands = new List<Command>();
            WaitingCommands = new List<Command>();
            LoadingCommands = new List<Command>();
            TransferringCommands = new List<Command>();
            UnloadingCommands = new List<Command>();

            CompletedCommandCount = 0;
            _dicMR = new ConcurrentDictionary<uint, MR>();
            #endregion

            #region " Set 이름변경 후의 Vehicle Port "
            // Only TransportLine nodes from ModelManager are collected, so that SetInOutTXNode can
            // refresh their vehicle ports after renaming.
            List<SimNode> transportLine = ModelManager.Instance.SimNodes.Values.Where(x => x is TransportLine).ToList();

            foreach (TransportLine line in transportLine)
            {
                line.SetInOutTXNode();
            }
            #endregion
        }
        #endregion

        #region " Public & Private Methods "
        /// <summary>
        /// Resets state, runs the base initialization, then rebuilds the single routing graph from
        /// every TXNode registered at this moment, so routes reflect the model as currently loaded.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            Init();
            base.InitializeNode(evtCal);

            List<TXNode> _TXNodes = ModelManager.Instance.SimNodes.Values.Where(x => x is TXNode).ToList().ConvertAll(x => (TXNode)x);

            #region " MCS(중앙제어기) 의 _dijkstraGraph 는 1개만 사용합니다."

            // The old graph's lookup collections are cleared and detached before replacement, so
            // any other holder of those collections sees them empty.
            if (_dijkstra != null)
            {
                _dijkstra.RefNode.Clear();
                _dijkstra.RefNode = null;

                _dijkstra.NodesByID.Clear();
                _dijkstra.NodesByID = null;

                _dijkstra.Nodes.Clear();
                _dijkstra.Nodes = null;
            }
            _dijkstra = null;
            _dijkstra = new TXNetworkDijkstra(_TXNodes);
            #endregion
        }

        /// <summary>
        /// Acts only on in_evt_EmptyReleased. It ensures the part's MR has a waypoint and route,
        /// then either updates the existing command or creates and dispatches a new one, depending
        /// on where the part is. Any exception, including the one from a null part when the object
        /// is not a Part, is logged and swallowed.
        /// </summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            try
            {
                Part part = port.Object as Part;

                if (port.PortType == EXTERNAL_RETURN_VOID.in_evt_EmptyReleased)
                {
                    MR mr = part.MR;

                    //1. Part에 MR 정보가 없는 경우 예외처리
                    if (mr == null)
                    {
                        // Without an MR there is nothing to route, so the event is ignored.
                        return;
                    }

                    //2. WayPoint가 정해지지 않은 경우 계산하는 함수호출
                    if (mr.EndNode == null)
                    {
                        // Only a missing EndNode triggers waypoint selection; if no buffer is
                        // found, SetMRWayPoint logs and leaves WayPoint unchanged.
                        SetMRWayPoint(mr);
                    }

                    // Recomputes the route from the part's current position toward EndNode, or
                    // toward WayPoint when EndNode is null.
                    CalculateMRRoute(part.MR);

                    // Stops here whenever the MR still has no EndNode, even if a WayPoint route
                    // was just calculated.
                    if (part.MR.EndNode == null)
                    {
                        return;
                    }

                    //1. Transferring 일때
                    if (part.Command != null && part.Command.State == COMMAND_STATE.TRANSFERRING && part.Command.Vehicle != null)
                    {
                        // Retargets the transferring command to the new route, then lets its VCS
                        // update the run; the cast requires SubCS to be a VCS.
                        UpdateEndNodeNEndStation(part);
                        ((VCS)part.Command.SubCS).UpdateTransferringCommand(simTime, part.Command);
                    }
                    //2. Unloading일때. 피노키오는 디스패칭 완료된 걸 취소하지 않기 때문에 현재 이 상황에는 설비로 가는 차량이 UnLoading에 걸리는 상황은 생성 되지 않는다.
                    else if (part.Command != null && part.Command.State == COMMAND_STATE.UNLOADING)
                    {
                        // This branch only writes a console message and leaves the command
                        // untouched.
                        if (part.Command.Vehicle.Line == part.Command.Route.Last() && part.Command.EndNode is Equipment)
                        {
                            Console.WriteLine("Error. 설비면 현재 피노키오는 디스패칭 완료된 걸 취소하지 않기 때문에 없어야 하는 상황.");
                        }
                    }
                    else if (part.Command != null)
                    {
                        // Commands in any other state only get their end node and end station
                        // recomputed.
                        UpdateEndNodeNEndStation(part);
                    }
                    //2. WayPoint가 정해지지 않았을 때
                    else if (part.Command == null)
                    {
                        //2-1. Part가 생성 되고 바로 ROUTE를 요청했을 때
                        if (part.CurTXNode is Buffer || part.CurTXNode is EqpPort || part.CurTXNode is SourcePinSample) // 소스 핀이 만든 부품도
                        {
                            // Takes the first outgoing neighbour that lies on the MR route,
                            // falling back to GetNextTXNode, and hands the part to it as if it
                            // came from the current node.
                            TXNode nextTXNode = part.CurTXNode.OutLinkNodes.FirstOrDefault(x => part.MR.Route.Contains(x)) ?? part.CurTXNode.GetNextTXNode(); // 경로가 지나는 출력 노드

                            SimPort sp = new SimPort(0, part, part.CurTXNode);
                            nextTXNode.ExternalFunction(simTime, sp);
                        }
                        //2-2. Part의 다음 차량이 VCS에 추가되지 않았을 때
                        else if (part.CurTXNode is Vehicle && ((Vehicle)part.CurTXNode).State != VEHICLE_STATE.UNLOADING && ((Vehicle)part.CurTXNode).ParentNode is VCS)
                        {
                            //Command 생성
                            //일단 서브 VCS는 Single을 사용하므로. 기능 만듦.
                            Vehicle vehicle = part.CurTXNode as Vehicle;
                            VCS sub = vehicle.ParentNode as VCS;
                            // The vehicle's line is the greet node, so the command ends at the
                            // first route node whose parent differs from the line's parent, or at
                            // the last route node.
                            Command newCommand = MakeCommand(vehicle, vehicle.Line, part, sub);

                            // EndStation is the connection from the route node just before EndNode
                            // into EndNode. EndNode must not be the first route entry, and its
                            // predecessor must be a GuidedLine holding that key; otherwise the
                            // lookup throws and the exception is logged.
                            var index = part.MR.Route.IndexOf(newCommand.EndNode);
                            newCommand.EndStation = (part.MR.Route[index - 1] as GuidedLine).OutLinkNodeConnections[newCommand.EndNode];

                            sub.AddCommand(simTime, newCommand);
                        }
                        //3. Part가 설비에서 나오자 마자 Route를 요청했을때 EndNode를 계산하는 루틴
                        else if (part.Command != null && part.Command.SubCS != null)
                        {
                            SubCS sub = part.Command.SubCS;
                            Command newCommand = MakeCommand(part.Command.StartNode, part.MR.Route[1], part, sub);

                            var index = part.MR.Route.IndexOf(newCommand.EndNode);
                            newCommand.EndStation = (part.MR.Route[index - 1] as GuidedLine).OutLinkNodeConnections[newCommand.EndNode];

                            sub.AddCommand(simTime, newCommand);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Recomputes a command's EndNode and EndStation from the MR route. The greet node is the
        /// second route node when the part sits on the first, and the first route node otherwise.
        /// The result is cast to Station, so a non-Station end node becomes null. Example: route
        /// [L1, L2, S3], part on L1, L1 and L2 sharing a parent: greet is L2 and the end node is
        /// S3.
        /// </summary>
        protected void UpdateEndNodeNEndStation(Part part)
        {
            if (part.Command != null)
            {
                Command command = part.Command;

                TXNode greetNode = null;

                // With a single-node route that starts at the part's node, neither branch matches
                // and greetNode stays null.
                if (part.MR.Route[0] == part.CurTXNode && part.MR.Route.Count > 1)
                {
                    greetNode = part.MR.Route[1];
                }
                else if (part.MR.Route[0] != part.CurTXNode)
                {
                    greetNode = part.MR.Route[0];
                }

                TXNode endNode = command.EndNode = GetEndNodeByGreetNode(part.MR.Route, greetNode) as Station;

                var index = part.MR.Route.IndexOf(endNode);

                command.EndStation = (part.MR.Route[index - 1] as GuidedLine).OutLinkNodeConnections[endNode];
            }
        }

        /// <summary>
        /// Looks up the StepData of the part's first step and keeps only the buffers for that step
        /// that are reachable from the part's current node, each with its equipment. It lets the
        /// script or the default selector pick one, then records the pick as the MR waypoint and as
        /// WIP of that buffer. A null pick is turned into an exception so that it reaches the same
        /// logging path as lookup failures.
        /// </summary>
        protected void SetMRWayPoint(MR mr)
        {
            try
            {
                uint stepID = mr.Part.LstStep.First();
                StepData stepData = FactoryManager.Instance.StepDatas[stepID];

                Dictionary<Buffer, List<Equipment>> bufferEqps = new Dictionary<Buffer, List<Equipment>>();

                foreach (KeyValuePair<Buffer, Dictionary<uint, Equipment>> kvp in stepData.BufferEqps)
                {
                    List<TXNode> route;
                    // Reachability is tested on the shared graph, so a buffer with no path from
                    // CurTXNode is never offered to the selector.
                    if (GetRoute(mr.Part.CurTXNode, kvp.Key, out route))
                        bufferEqps.Add(kvp.Key, kvp.Value.Values.ToList());
                }

                Buffer buffer = null;
                if (ScriptFunctionSelectBuffer == null)
                {
                    buffer = SelectBuffer4WayPoint(mr, bufferEqps);
                }
                else
                {
                    buffer = ScriptFunctionSelectBuffer(mr, bufferEqps);
                }

                if (buffer != null)
                {
                    mr.WayPoint = buffer;
                    // Adding the part to WIPs at selection time makes later selections, which
                    // compare WIPs.Count, see this buffer as fuller.
                    buffer.WIPs.Add(mr.Part);
                }
                else
                {
                    throw new System.Exception();
                }
            }
            catch (System.Exception ex)
            {
                // Writes the step and location to the console before the exception goes to
                // ErrorLogger; WayPoint keeps its previous value.
                Console.WriteLine("STEP ID : " + mr.Part.LstStep.First() + ", STEP NAME : " + FactoryManager.Instance.StepDatas[mr.Part.LstStep.First()].Description + ", CurTXNode : " + mr.Part.CurTXNode.Name);

                ErrorLogger.SaveLog(ex);

            }

        }

        /// <summary>
        /// Selects in stages. If any offered buffer belongs to a Stocker, only non-port Stocker
        /// buffers with EnteredObjects below Capa compete, and the fewest WIPs wins. Otherwise the
        /// non-port offers, sorted by descending equipment count, are scanned for the fewest WIPs
        /// below Capa. Then come in-buffers of equipment in the recorded bays, then of any
        /// equipment, and finally any non-port buffer with room. Returns null with a console
        /// message if everything fails.
        /// </summary>
        protected virtual Buffer SelectBuffer4WayPoint(MR mr, Dictionary<Buffer, List<Equipment>> bufferEqps)
        {
            Buffer buffer = null;

            // jit holds only the non-port entries, so the stages below never choose a port buffer
            // from bufferEqps.
            var jit = bufferEqps.Where(x => x.Key.Port == false);
            var maxEqpCont = jit.Select(y => y.Value.Count).DefaultIfEmpty(0).Max();

            // Entries are ordered by descending equipment count before being put into the
            // dictionary scanned below; a later buffer replaces the chosen one only when it has
            // strictly fewer WIPs.
            Dictionary<Buffer, List<Equipment>> sortedDict = jit.OrderByDescending(entry => entry.Value.Count) // 각 항목의 List<Equipment> Count 개수로 정렬
            .ToDictionary(entry => entry.Key, entry => entry.Value);

            // The Stocker test compares the runtime type name, so only a parent whose class is
            // named exactly Stocker counts, not a subclass.
            if (bufferEqps.Where(x => x.Key.ParentNode.GetType().Name == "Stocker").Count() != 0)
            {

                var stockerBufers = jit.Where(x => x.Key.ParentNode.GetType().Name == "Stocker");

                // Stocker buffers are limited by EnteredObjects rather than WIPs; if none has
                // room, buffer stays null and only the NonPortBuffers search further down remains.
                var filteredStocker = stockerBufers.Where(x => x.Key.EnteredObjects.Count < x.Key.Capa);

                foreach (KeyValuePair<Buffer, List<Equipment>> kvp in filteredStocker)
                {

                    if (buffer == null)
                    {
                        buffer = kvp.Key;
                    }
                    else if (buffer.WIPs.Count > kvp.Key.WIPs.Count)
                    {
                        buffer = kvp.Key;
                    }
                }
            }
            else
            {
                // Collects the bays of equipment seen before any buffer with room is found; the
                // bay-restricted fallback below uses this list.
                List<String> CurrentLocation = new List<String>();
                foreach (var item in sortedDict) // 정렬된 Dictionary의 각 항목을 순회
                {
                    // Only buffers whose WIPs are below Capa qualify, and among them the one with
                    // the fewest WIPs wins.
                    if (item.Key.WIPs.Count < item.Key.Capa)
                    {

                        if (buffer == null)
                        {
                            buffer = item.Key;
                        }
                        else if (buffer.WIPs.Count > item.Key.WIPs.Count)
                        {
                            buffer = item.Key;
                        }
                    }

                    if (buffer == null)
                    {
                        foreach (Equipment equipment in item.Value)
                        {
                            if (!CurrentLocation.Contains(equipment.Bay))
                            {
                                CurrentLocation.Add(equipment.Bay);
                            }
                        }
                    }

                }


                // First fallback: the first non-port in-buffer with room on any equipment located
                // in one of the collected bays, in FactoryManager.Eqps order.
                if (buffer == null)
                {
                    foreach (Equipment equiement in FactoryManager.Instance.Eqps.Values)
                    {
                        if (CurrentLocation.Contains(equiement.Bay))
                        {

                            foreach (var buffeItem in equiement.InBuffers.Where(x => x.Port == false))
                            {
                                if (buffeItem.WIPs.Count < buffeItem.Capa)
                                {
                                    buffer = buffeItem;
                                    break;
                                }
                            }

                            if (buffer != null)
                            {
                                break;
                            }
                        }
                    }
                }


                // Next fallback: the first non-port in-buffer with room on any equipment,
                // regardless of bay.
                if (buffer == null)
                {
                    foreach (Equipment equiement in FactoryManager.Instance.Eqps.Values)
                    {
                        foreach (var item in equiement.InBuffers.Where(x => x.Port == false))
                        {
                            if (item.WIPs.Count < item.Capa)
                            {
                                buffer = item;
                                break;
                            }
                        }

                        if (buffer != null)
                        {
                            break;
                        }
                    }
                }


                if (buffer == null)
                {
                    //3차 Bay 가리자 않고
                    foreach (Equipment equiement in FactoryManager.Instance.Eqps.Values)
                    {

                        foreach (var item in equiement.InBuffers.Where(x => x.Port == false))
                        {
                            if (item.WIPs.Count < item.Capa)
                            {
                                buffer = item;
                                break;
                            }
                        }

                        if (buffer != null)
                        {
                            break;
                        }
                    }
                }
            }



            var searchedListNode = new List<TXNode>();
            // Last resort over all of FactoryManager's non-port buffers; the Stocker branch also
            // reaches this point when it found nothing.
            if (buffer == null)
            {
                buffer = FindStorableNNearestInBuffer(mr.Part.CurTXNode, ref searchedListNode);
            }

            if (buffer == null)
            {
                Console.WriteLine("Buffer 할당 실패. Capa 부족. 탐색 Node Count : " + searchedListNode.Count);
            }

            return buffer;
        }

        /// <summary>
        /// Returns the first buffer in NonPortBuffers whose WIPs are below Capa, or null. The node
        /// is appended to visitedNodes once per buffer examined, so the list's count equals the
        /// number of buffers checked.
        /// </summary>
        private Buffer FindStorableNNearestInBuffer(TXNode node, ref List<TXNode> visitedNodes)
        {
            Buffer foundobj = null;

            foreach (Buffer b in FactoryManager.Instance.NonPortBuffers.Values)
            {
                visitedNodes.Add(node);

                if (b.WIPs.Count < b.Capa)
                {
                    return b;
                }
            }

            return foundobj;
        }

        #region " TransportCommand v1.0 "
        /// <summary>
        /// Picks the route start from the part's position. An unloading vehicle starts from its
        /// command's EndNode, or from the part's next node when it has no command; any other
        /// vehicle starts from its line; otherwise the current node is used. The route targets
        /// EndNode, or WayPoint when EndNode is null, and overwrites mr.Route; with neither set,
        /// null is returned and mr.Route is untouched.
        /// </summary>
        protected List<TXNode> CalculateMRRoute(MR mr)
        {
            List<TXNode> route = null;
            TXNode startNode = null;
            if (mr.Part.CurTXNode is Vehicle)
            {
                Vehicle vehicle = mr.Part.CurTXNode as Vehicle;
                if (vehicle.State == VEHICLE_STATE.UNLOADING)
                {
                    //Equipment 에 있는 차량을 호출 방지
                    if (vehicle.Command != null)
                    {
                        startNode = vehicle.Command.EndNode;
                    }
                    else //Command가 없는 경우 다음 Node를 할당해줌
                    {
                        startNode = mr.Part.GetNextTXNode();
                    }
                }
                else
                {
                    startNode = ((Vehicle)mr.Part.CurTXNode).Line;
                }
            }
            else
            {
                startNode = mr.Part.CurTXNode;
            }

            //Write Route
            if (mr.EndNode != null)
            {
                GetRoute(startNode, mr.EndNode, out route);
                mr.Route = route;
            }
            else if (mr.WayPoint != null)
            {
                GetRoute(startNode, mr.WayPoint, out route);
                mr.Route = route;
            }

            return route;
        }

        /// <summary>
        /// Virtual so that a subclass can replace routing; the default queries the shared graph,
        /// which InitializeNode or SetDijkstra4SnapShot must already have built.
        /// </summary>
        public virtual bool GetRoute(TXNode startNode, TXNode endNode, out List<TXNode> route)
        {
            return _dijkstra.GetRouteList(startNode, endNode, out route);
        }

        /// <summary>
        /// 해당 함수는
        /// 
        /// MR 이 가지고 있는 Route Node List 
        /// + greetNode(ex)Part의 다음 Tr Line, Part Line Out Port 인접 Node, Part EqpPort) 를 사용하여
        /// 
        /// Command 를 생성 후 return 합니다.
        /// </summary>
        public Command MakeCommand(TXNode startNode, TXNode greetNode, Part part, SubCS subCS)
        {
            //Mr이 가진 List<TXNode> Node 중 greetNode(목적지) 까지 inLink, outLink에 연결된 Node가 있는지 탐색한다.
            part.MR.Route = CalculateMRRoute(part.MR);
            // MR.Route was just reassigned from CalculateMRRoute, so this is the fresh route, or
            // null when the MR has neither EndNode nor WayPoint.
            List<TXNode> route = part.MR.Route;

            TXNode endNode = GetEndNodeByGreetNode(route, greetNode);

            // The sub-controller's ID is post-incremented, so each command made for it gets a
            // distinct value; start and end are passed both as Station, which is null for
            // non-Station nodes, and as plain TXNode.
            return new VCommand(subCS.CurrentID++, part.MR, subCS, part, startNode as Station, endNode as Station, startNode, endNode);
        }

        /// <summary>
        /// Scans the route from greetNode's position and returns the first node whose ParentNodeID
        /// differs from greetNode's, or the last route node if all remaining nodes share that
        /// parent. Example: route [A, B, C, D], greet B, with B and C sharing a parent and D not,
        /// gives D. If greetNode is absent, FindIndex returns -1 and route[-1] throws.
        /// </summary>
        protected TXNode GetEndNodeByGreetNode(List<TXNode> route, TXNode greetNode)
        {
            TXNode endNode = null;

            //1. Route에서 greetNode와 만나는 Index를 찾는다.
            for (int i = route.FindIndex(x => x.ID == greetNode.ID); i < route.Count; i++)
            {
                //2. Route에서 greetNode와 만나는 Index 부터 같은 Bay인지 확인한다.
                if (route[i].ParentNodeID != greetNode.ParentNodeID)
                {
                    //3. 다른 Bay라면 Command의 목적지는 해당 Bay의 inLink, outLink에 연결된 Node이다.
                    endNode = route[i];
                    break;
                }
                //4. 마지막까지 같은 Bay면 Command의 목적지는 Mr의 WayPoint이다.
                if (i == route.Count - 1)
                {
                    endNode = route[route.Count - 1];
                    break;
                }
            }
            return endNode;
        }

        /// <summary>
        /// Rebuilds the shared graph after a snapshot load, because _dijkstra is not serialized; it
        /// repeats only the graph part of InitializeNode and leaves commands and MRs alone.
        /// </summary>
        public void SetDijkstra4SnapShot()
        {
            //스넵샷 로딩하고나서 하는 동작
            //ModelManger에 등록된거 다시 찾아서 Factory 전역으로 하나만 있는 Graph를 다시 set해준다.
            List<TXNode> _TXNodes = ModelManager.Instance.SimNodes.Values.Where(x => x is TXNode).ToList().ConvertAll(x => (TXNode)x);

            #region " MCS(중앙제어기) 의 _dijkstraGraph 는 1개만 사용합니다."

            if (_dijkstra != null)
            {
                _dijkstra.RefNode.Clear();
                _dijkstra.RefNode = null;

                _dijkstra.NodesByID.Clear();
                _dijkstra.NodesByID = null;

                _dijkstra.Nodes.Clear();
                _dijkstra.Nodes = null;
            }
            _dijkstra = null;
            _dijkstra = new TXNetworkDijkstra(_TXNodes);
            #endregion
        }

        #endregion
        #endregion

        #region " ISerializable "
        /// <summary>
        /// Replaces object references with IDs: MES becomes _mes4Serial and the sub-controller
        /// dictionary becomes _dicVSubCs4Serial. Both live references stay null until
        /// PreprocessForDeserialization restores them.
        /// </summary>
        public override void PreprocessForSerialization()
        {
            base.PreprocessForSerialization();

            if (_mes != null)
            {
                _mes4Serial = _mes.ID;
                _mes = null;
            }

            if (_dicVSubCs != null)
            {
                _dicVSubCs4Serial = new List<uint>(_dicVSubCs.Count);
                // Iterates as SubCS only to read each ID; the stored values are VCS instances.
                foreach (SubCS sub in _dicVSubCs.Values)
                {
                    _dicVSubCs4Serial.Add(sub.ID);
                }

                _dicVSubCs = null;
            }
        }

        /// <summary>
        /// Resolves the saved IDs through ModelManager.SimNodes, so every referenced MES and VCS
        /// must already be registered there before this runs.
        /// </summary>
        public override void PreprocessForDeserialization()
        {
            base.PreprocessForDeserialization();

            // Runs without a check, so _mes4Serial must name a registered MES node.
            _mes = (MES)ModelManager.Instance.SimNodes[_mes4Serial];

            if (_dicVSubCs4Serial != null)
            {
                _dicVSubCs = new Dictionary<uint, VCS>(_dicVSubCs4Serial.Count);
                foreach (uint id in _dicVSubCs4Serial)
                {
                    _dicVSubCs.Add(id, (VCS)ModelManager.Instance.SimNodes[id]);
                }

                // Cleared so the ID list is not kept alongside the restored dictionary.
                _dicVSubCs4Serial = null;
            }
        }

        #endregion ISerializable
    }
}
