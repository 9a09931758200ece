/*
 * Models an AGV rail segment between two transport points in the discrete-event simulation. Lines
 * are built from XML rows, linked to neighbouring lines through their shared points, and track
 * which AGVs are on them. Enter orients an arriving AGV along the line and passes it back through
 * a port-64 call, and Leave trims the AGV's route. Occupancy intervals are opened on the first
 * entry and closed when the line empties, which feeds GetUtilization. Entry times are batched by
 * TrafficSave and written by SaveTrafficData. EnterCheck and SubEnterCheck decide admission by
 * walking ahead until a clearance length from the ACS is covered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Logger;
using Simulation.Engine;


namespace Jalvatia.Model.Base
{
    public class AgvRailLine : GuidedLine
    {
        private List<PVector3> _upPoints = new List<PVector3>();
        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public int Capa;
        
        private uint _startPoint_ID;
        private uint _endPoint_ID;
        
        /// <summary>
        /// Traffic snapshots: each key is the simulation time of a TrafficSave call, and its value
        /// holds the entry times collected since the previous snapshot.
        /// </summary>
        private Dictionary<Time, List<Time>> _dicTraffic;
        /// <summary>
        /// Entry times recorded by Enter that are waiting for the next TrafficSave.
        /// </summary>
        private List<Time> _enterTime;
        /// <summary>
        /// Casts every entered entity to Agv, so only Agv objects may enter this line. AddAgv keeps
        /// the list ordered by descending Distance, which puts the rearmost AGV last.
        /// </summary>
        public List<Agv> LstAgv => EnteredEntities.ConvertAll(x => (Agv)x);
        /// <summary>
        /// Chooses which base point the StartPoint and EndPoint overrides return, so both getters
        /// flip together when the line is travelled in reverse.
        /// </summary>
        private bool _isForward = true;

        private List<string> _bayList = new List<string>();
        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public List<string> BayList => _bayList;
        private uint _speedLimit = 2000; //2000mm/s

        private bool _isCrab;
        private int _attachment;
        private bool _isCurve;
        
        private int _inCount;
        
        
        /// <summary>
        /// Busy intervals as (start, end) pairs. A pair whose start equals its end is an interval
        /// that is still open.
        /// </summary>
        private List<Tuple<Time, Time>> _lstUtil = new List<Tuple<Time, Time>>();

        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public override TransportPoint StartPoint
        {
            // In reverse, the base end point is reported as the start. Setters always write the
            // base fields unchanged.
            get => _isForward ? base.StartPoint : base.EndPoint;
            set => base.StartPoint = value;
        }

        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public override TransportPoint EndPoint
        {
            get => _isForward ? base.EndPoint : base.StartPoint;
            set => base.EndPoint = value;
        }

        public uint StartPoint_ID { get => _startPoint_ID; set => _startPoint_ID = value; }
        public uint EndPoint_ID { get => _endPoint_ID; set => _endPoint_ID = value; }

        public List<PVector3> UpPointList { get => _upPoints; set => _upPoints = value; }

        public int InCount 
        { 
            get => _inCount;
            set => _inCount = value;
        }

        public uint SpeedLimit  
        { 
            get => _speedLimit; 
            set => _speedLimit = value; 
        }
        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public string strSpeedLimit => _speedLimit.ToString() + " mm/s";

        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]
        public bool IsCrab { get => _isCrab; set => _isCrab = value; }

        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]
        public ATTACHMENT Attachment 
        { 
            // The setter round-trips the value through its name, which stores the same underlying
            // integer that a direct cast would give.
            get => (ATTACHMENT)_attachment; 
            set => _attachment = (int)Enum.Parse(typeof(ATTACHMENT), value.ToString()); 
        }
        
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]
        public bool IsCurve { get => _isCurve; set => _isCurve = value; }
        
        /// <summary>For a DB load (ModelManager.LoadSimNodes): the points are joined in InitializeAfterLoad.</summary>
        public AgvRailLine(uint id, string name) : base(id, name)
        {
            // Creates only the per-run collections. Points, links and stations are attached later,
            // as the summary above says.
            _dicStartTimebyPart = new Dictionary<uint, Time>();
            _dicTraffic = new Dictionary<Time, List<Time>>();
            _enterTime = new List<Time>();
        }

        public AgvRailLine(uint id, string name, TransportPoint startPoint, TransportPoint endPoint, bool twoway) : base(id, name, startPoint, endPoint)
        {
            LineStations = new List<Station>();

            this.IsTwoWay = twoway;

            // Links this line after every line that arrives at the start point, in both
            // directions, so the graph can be walked forwards and backwards.
            foreach (var line in startPoint.InLines)
            {
                line.AddOutLinkNode(this);
                AddInLinkNode(line);
            }
            // Links this line before every line that leaves the end point.
            foreach (var line in endPoint.OutLines)
            {
                line.AddInLinkNode(this);
                AddOutLinkNode(line);
            }

            _dicStartTimebyPart = new Dictionary<uint, Time>();
            _dicTraffic = new Dictionary<Time, List<Time>>();
            _enterTime = new List<Time>();
        }

        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            // Resets the busy intervals for each run, so utilization never carries over between
            // runs.
            _lstUtil = new List<Tuple<Time, Time>>();
        }

        public void Init4Agv()
        {
            // An AGV already placed on the line before the run starts opens a busy interval at the
            // current time.
            if (EnteredEntities.Count > 0) StartRecoredUtil(SimEngine.Instance.TimeNow);
        }

        public void StartRecoredUtil(Time st)
        {
            _lstUtil.Add(new Tuple<Time, Time>(st, st));
        }

        public void EndRecoredUtil()
        {
            // Replaces the last pair, keeping its start and stamping the current time as the end.
            // The list must not be empty here.
            _lstUtil[_lstUtil.Count - 1] = new Tuple<Time, Time>(_lstUtil.Last().Item1, SimEngine.Instance.TimeNow);
        }

        /// <summary>
        /// Utilization is the sum of the busy durations divided by the current simulation time. A
        /// trailing open pair counts up to now. For example, intervals (10, 30) and an open (50,
        /// 50) at time 100 give (20 + 50) / 100 = 0.7.
        /// </summary>
        public double GetUtilization()
        {
            double sum = 0;
            for (var i = 0; i < _lstUtil.Count; i++)
            {
                if (_lstUtil[i].Item1 != _lstUtil[i].Item2) sum += (_lstUtil[i].Item2 - _lstUtil[i].Item1).TotalSeconds;
                else if (_lstUtil[i].Item1 == _lstUtil[i].Item2 && i == _lstUtil.Count - 1) sum += (SimEngine.Instance.TimeNow - _lstUtil[i].Item1).TotalSeconds;
            }
            return (sum != 0) ? (sum / SimEngine.Instance.TimeNow) : 0;
        }

        /// <summary>
        /// Counts the AGVs heading for this line that are not already on it. With stations, an AGV
        /// counts if its sub-goals include one of the line's stations and one of its end points.
        /// Without stations, its sub-goals must include both end points; the set has two members,
        /// so the count must be greater than 1. In both cases the AGV's current station must be off
        /// the line. Any exception yields 0.
        /// </summary>
        public int GetCommingPart()
        {
            var agvList = ModelManager.Instance.SimNodes.Values.ToList().FindAll(x => x is Agv).ConvertAll<Agv>(x => (Agv)x);
            var points = new HashSet<SimNode>() { StartPoint, EndPoint };
            var tmplStations = new HashSet<SimNode>(LineStations);
            try
            {
                return (tmplStations.Count > 0) ? agvList.FindAll(x => x.LstSubGoalStation.Intersect(tmplStations).Count() > 0 && x.LstSubGoalStation.Intersect(points).Count() > 0 && !tmplStations.Contains(x.CurStation) && !points.Contains(x.CurStation)).Count :
                    agvList.FindAll(x => x.LstSubGoalStation.Intersect(points).Count() > 1 && !points.Contains(x.CurStation)).Count;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Builds lines from the "AgvRailLine" table. Both point nodes must already be in
        /// ModelManager.SimNodes; otherwise the row is skipped. A single try wraps the whole load,
        /// so one malformed row stops the remaining rows and is only logged.
        /// </summary>
        public static void LoadNode_xml()
        {
            try
            {
                var data = XmlDB.Instance.GetDataTablebyNodeName("AgvRailLine");
                if (data == null) return;

                var deleteID_List = new List<uint>();
                
                foreach (DataRow row in data.Rows)
                {
                    // Optional columns fall back to defaults: not disabled, 2000 mm/s, not crab,
                    // no colour, attachment 0, not curved.
                    var disable = (data.Columns.Contains("_disable")) ? Convert.ToBoolean(row["_disable"].ToString()) : false;
                    uint id = Convert.ToUInt32(row["_id"].ToString());
                    string name = row["_name"].ToString();

                    string[] strPos = row["Position"].ToString().Split(',');

                    double posX = Convert.ToDouble(strPos[0]);
                    double posY = Convert.ToDouble(strPos[1]);
                    double posZ = Convert.ToDouble(strPos[2]);

                    uint startPoint_ID = Convert.ToUInt32(row["_fromPoint_ID"].ToString());
                    uint endPoint_ID = Convert.ToUInt32(row["_toPoint_ID"].ToString());
                    bool isTwoWay = Convert.ToBoolean(row["_isTwoWay"].ToString());

                    var strBayList = string.Empty;
                    var vel = (data.Columns.Contains("_speedLimit")) ? Convert.ToUInt32(row["_speedLimit"].ToString()) : 2000;

                    double weight = 0;
                    var isCrab = (data.Columns.Contains("_isCrab")) ? Convert.ToBoolean(row["_isCrab"].ToString()) : false;
                    var strColor = (data.Columns.Contains("Color")) ? row["Color"].ToString() : string.Empty;
                    var attachment = (data.Columns.Contains("_attachment")) ?  Convert.ToInt32(row["_attachment"]) : 0;

                    var isCurve = (data.Columns.Contains("_isCurve")) ? Convert.ToBoolean(row["_isCurve"].ToString()) : false;

                    if (ModelManager.Instance.SimNodes.ContainsKey(startPoint_ID) && ModelManager.Instance.SimNodes.ContainsKey(endPoint_ID))
                    {
                        // A line whose two points share a position would have zero length, so that
                        // row is dropped.
                        if (ModelManager.Instance.SimNodes[startPoint_ID].PosVec3 == ModelManager.Instance.SimNodes[endPoint_ID].PosVec3) continue;

                        if (disable)
                        {
                            // A disabled row creates no line. Its point IDs are collected so that
                            // orphaned points can be pruned after all rows are read.
                            deleteID_List.Add(startPoint_ID);
                            deleteID_List.Add(endPoint_ID);
                        }
                        else
                        {
                            if (data.Columns.Contains("_pathWeight"))
                                weight = Convert.ToDouble(row["_pathWeight"].ToString());

                            var bayList = new List<string>();
                            if (data.Columns.Contains("_bayList_ID"))
                                strBayList = row["_bayList_ID"].ToString();

                            // The bay column is a comma-separated list of IDs, and empty items are
                            // ignored. A line touching two or more bays marks those bays as
                            // neighbours.
                            foreach (var bay in strBayList.Split(',')) if (bay != string.Empty) bayList.Add(bay);
                            var line = new AgvRailLine(id, name, ModelManager.Instance.SimNodes[startPoint_ID] as TransportPoint, ModelManager.Instance.SimNodes[endPoint_ID] as TransportPoint, isTwoWay);
                            line.MeshColor = BaseUtill.ConvertStringToColor(strColor);
                            
                            line.BayList.AddRange(bayList);
                            if (bayList.Count > 1)
                                FactoryManager.Instance.SetNeighborBay(bayList);

                            line.PosVec3 = new PVector3(posX, posY, posZ);
                            line.LayerName = row["Node_Layer"].ToString();
                            line.Layer = Convert.ToInt32(row["Node_Layer"].ToString());
                            
                            line.SetPathWeight(weight);
                            line.SpeedLimit = vel;
                            line.IsCrab = isCrab;
                            line.Attachment = (ATTACHMENT)attachment;
                            line.IsCurve = isCurve;
                            
                            ModelManager.Instance.AddNode(line);
                        }
                    }
                }

                foreach (var deleteID in deleteID_List)
                {
                    if (ModelManager.Instance.SimNodes.ContainsKey(deleteID))
                    {
                        var Node = ModelManager.Instance.SimNodes[deleteID] as AgvRailPoint;

                        // A point is removed only if no loaded line uses it. It is detached from
                        // its OCUs' station lists either way.
                        if (Node.InLines.Count == 0 && Node.OutLines.Count == 0)
                        {
                            ModelManager.Instance.RemoveNode(Node);
                        }

                        foreach (var ocu in Node.LstOCu)
                        {
                            ocu.LstStation.Remove(Node);
                        }
                    }
                }

                // Two-way links are set up only after every line exists, because SetAbout2Way
                // looks at the outgoing lines of other points.
                foreach (var node in ModelManager.Instance.SimNodes.Values.ToList())
                {
                    if (node is AgvRailLine) (node as AgvRailLine).SetAbout2Way();
                }
            }
            catch (Exception ex) { ErrorLogger.SaveLog(ex); }
        }

        /// <summary>
        /// For a two-way line whose end point has no outgoing lines, each other line leaving the
        /// start point is linked after this one. An AGV reaching the dead end can then continue
        /// back out through the start point.
        /// </summary>
        public void SetAbout2Way()
        {
            if (IsTwoWay == false) return;
            if (EndPoint.OutLines.Count == 0)
                foreach (AgvRailLine line in StartPoint.OutLines)
                {
                    if (line == this) continue;
                    line.AddInLinkNode(this);
                    AddOutLinkNode(line);
                }
        }

        /// <summary>
        /// Returns true when the line is empty, or when the rearmost AGV's position minus dist is
        /// at least PoLen. That position is the end of the AGV's last planned move, or its current
        /// Distance if nothing is planned. For example, a position of 3000 with dist 500 and PoLen
        /// 2000 passes.
        /// </summary>
        private bool CheckFrontPoLen(double dist, double PoLen)
        {
            if (LstAgv.Count > 0)
            {
                bool Check =
                    (LstAgv.Last().LstPosData.Count == 0 ? LstAgv.Last().Distance : LstAgv.Last().LstPosData.Last()._endPos) - dist >= PoLen;

                if (Check) return true;
                else return false;
            }
            else return true;
        }

        protected override void Leave(Time simTime, SimPort port)
        {
            var agv = port.Object as Agv;
            // The route head is dropped only when it is this line, and listeners are then told the
            // route changed.
            if (agv.Route.Count > 0 && agv.Route.First().ID == base.ID)
            {
                agv.Route.RemoveAt(0);
                agv.EvtUpateRoute?.Invoke(agv, null);
            }
            RecordOutObj(agv.ID, simTime);
            // The last AGV to leave closes the open busy interval.
            if (EnteredEntities.Count == 0)
            {
                EndRecoredUtil();
            }
        }

        public void RequestEntity(Time simTime)
        {
            // Waiting arrivals are asked to enter only when some exist.
            if (ArrivedPorts.Count > 0)
                Request2EnterArrivedEntities(simTime);
        }

        /// <summary>
        /// Admission is checked by looking ahead until the accumulated length reaches the ACS
        /// PoLength, with sumLen holding the length already covered. On a line with stations, the
        /// first station at which the threshold is reached decides the result. Entry is allowed if
        /// the line is empty, or if its rearmost AGV is already past that station's Length. If no
        /// station reaches the threshold, the whole line is checked by SubEnterCheck.
        /// </summary>
        bool EnterCheck(Agv agv, ACS cs, AgvRailLine line, double sumLen)
        {
            double CurSchLen = cs.PoLength;
            if (line.LineStations.Count == 0)
            {
                return SubEnterCheck(agv, cs, line, sumLen);
            }
            else
            {
                bool bStation = false;
                for (var i = 0; i < line.LineStations.Count; i++)
                {
                    var station = line.LineStations[i] as AgvRailLineStation;
                    if (station.Length + sumLen >= CurSchLen)
                    {
                        bStation = true;
                        if (line.LstAgv.Count == 0)
                            return true;
                        var last_agv = line.LstAgv.Last();
                        var pos = last_agv.Distance;
                        if (last_agv.LstPosData.Count > 0)
                            pos = last_agv.LstPosData.Last()._endPos;

                        if (pos > station.Length)
                        {
                            return true;
                        }
                        else return false;
                    }
                }
                if (!bStation)
                {
                    return SubEnterCheck(agv, cs, line, sumLen);
                }
            }
            return false;
        }
        /// <summary>
        /// If this line completes the look-ahead, entry needs the line to be empty. If it does not,
        /// an empty line passes the search on with sumLen increased by this line's length. At an
        /// OCU point the next line comes from the AGV's route; elsewhere it is the end point's
        /// first outgoing line. For example, with PoLength 5000, an empty 3000 line followed by a
        /// 4000 line gives 3000 + 4000 ≥ 5000, so entry depends on whether the second line is
        /// empty.
        /// </summary>
        bool SubEnterCheck(Agv agv, ACS cs, AgvRailLine line, double sumLen)
        {
            double CurSchLen = cs.PoLength;
            if (line.Length + sumLen >= CurSchLen)
            {
                if (line.LstAgv.Count == 0)
                    return true;
                else
                    return false;
            }
            if (line.LstAgv.Count == 0)
            {
                if (cs.IsOCUPoint(line.EndPoint))
                {
                    for (var i = 0; i < agv.Route.Count; i++)
                    {
                        if (agv.Route[i].ID == line.ID)
                        {
                            // The line is the last one on the route, so there is nothing further
                            // ahead to check.
                            if (i == agv.Route.Count - 1) return true;
                            return EnterCheck(agv, cs, agv.Route[i + 1] as AgvRailLine, sumLen + line.Length);
                        }
                    }

                }
                else
                {
                    return EnterCheck(agv, cs, line.EndPoint.OutLines.First() as AgvRailLine, sumLen + line.Length);
                }
            }
            else
                return false;
            // Reached only when an OCU end point is hit and this line is not on the AGV's route.
            Console.WriteLine("Error in SubEnterCheck Func.");
            return false;
        }
        
        /// <summary>
        /// Keeps _lstEnteredEntities sorted by descending Distance. The scan runs from the rear and
        /// inserts after the first AGV that is further along. For example, distances [900, 500,
        /// 100] plus 300 give [900, 500, 300, 100]. If no AGV is further along, the new AGV goes to
        /// the front.
        /// </summary>
        public void AddAgv(Agv agv)
        {
            if (_lstEnteredEntities.Count == 0)
            {
                _lstEnteredEntities.Add(agv);
                RecordInObj(agv.ID, SimEngine.Instance.TimeNow);

                InitializeReport();
                return;
            }
            for (var i = _lstEnteredEntities.Count - 1; i >= 0; --i)
            {
                if (agv.Distance < LstAgv[i].Distance)
                {
                    _lstEnteredEntities.Insert(i + 1, agv);
                    RecordInObj(agv.ID, SimEngine.Instance.TimeNow);
                    // Only insertions into a non-empty line increase the NONE out-count.
                    DicOutCnt[PART_TYPE.NONE]++;

                    InitializeReport();
                    return;
                }
            }
            _lstEnteredEntities.Insert(0, agv);
            RecordInObj(agv.ID, SimEngine.Instance.TimeNow);
            DicOutCnt[PART_TYPE.NONE]++;

            InitializeReport();
        }

        /// <summary>
        /// Moves the pending entry times into a snapshot keyed by the current time, and does
        /// nothing when none are pending. Dictionary.Add rejects a duplicate key, so there can be
        /// at most one non-empty snapshot per simulation time.
        /// </summary>
        public void TrafficSave()
        {
            if (_enterTime.Count == 0) return;
            _dicTraffic.Add(SimEngine.Instance.TimeNow, new List<Time>(_enterTime));
            _enterTime.Clear();
        }
        
        protected override void Enter(Time simTime, SimPort port) //TransportLine
        {
            try
            {
                //Entered form Agv
                base.Enter(simTime, port);
                var agv = port.Object as Agv;
                RecordInObj(agv.ID, simTime);

                if (EnteredEntities.Count == 1)
                {
                    // The first AGV on the line opens a busy interval, and Leave closes it when
                    // the line empties.
                    StartRecoredUtil(SimEngine.Instance.TimeNow);
                }
                _enterTime.Add(simTime);

                // Previous position data belongs to the previous line and is discarded.
                agv.LstPosData.Clear();

                var direction = this.Direction;
                // Crab lines turn the AGV's heading by 90° about Z, so it faces across the line.
                if (IsCrab)
                    direction.RotateByRadian(Math.PI * 0.5, PVector3.Coordinate.Z);
                agv.SetAngle(direction);
                agv.Line = this;
                // The direction is set from whether the AGV's first route station is the start
                // point. The AGV then starts at distance 0 going forward, or at Length going in
                // reverse.
                IsForward = agv.LstRouteStation.First().ID == StartPoint.ID;
                agv.Distance = IsForward ? 0 : Length;

                // Hands the AGV back to itself on port type 64, naming the node it came from.
                SimPort outPort = new SimPort(64, port.FromNode);
                agv.ExternalFunction(simTime, outPort);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                ErrorLogger.SaveLog(e);
            }
        }

        public override void RecordInObj(uint id, Time simTime)
        {
            base.RecordInObj(id, simTime);
            // Once the AGVs on the line exceed the recorded maximum, the maximum becomes on-line
            // plus waiting arrivals. For example, with a maximum of 2, 3 AGVs and 1 waiting, it
            // becomes 4.
            if (LstAgv.Count > MaxInCnt)
            {
                MaxInCnt = (uint)(LstAgv.Count + ArrivedPorts.Count);
            }
        }

        /// <summary>
        /// Flattens the enter times from every snapshot into one child list. It writes a traffic
        /// row only if at least one time exists, and the network row is always written.
        /// </summary>
        public override void SaveTrafficData()
        {
            var row = new List<(string, string)>();
            var arr = new List<string>();
            row.Add((SimResultDBManager.TRAFFIC_LOG_COL.ID.ToString(), ID.ToString()));
            row.Add((SimResultDBManager.TRAFFIC_LOG_COL.NAME.ToString(), Name.ToString()));
            foreach (var execution in _dicTraffic)
            {
                foreach (var enterTime in execution.Value)
                {
                    // Truncates to two decimals rather than rounding, so 12.349 s becomes "12.34".
                    var data_str = (Math.Floor(enterTime.TotalSeconds * 100) / 100).ToString();
                    arr.Add(data_str);

                }
            }
            if (arr.Count > 0)
                XmlDB.Instance.InsertNodeWithChildren(row, $"{SimResultDBManager.RESULT_TABLE_TYPE.TRF_AGV.ToString()}",
                    arr);
            SaveNetwork();
            return;
        }

        /// <summary>
        /// Writes the end-point coordinates through the StartPoint and EndPoint getters, so the
        /// order reflects the current travel direction.
        /// </summary>
        void SaveNetwork()
        {
            var arr = new List<Tuple<string, string>>();
            arr.Add(new Tuple<string, string>(SimResultDBManager.AGV_NETWORK_COL.ID.ToString(), ID.ToString()));
            arr.Add(new Tuple<string, string>(SimResultDBManager.AGV_NETWORK_COL.NAME.ToString(), Name));
            arr.Add(new Tuple<string, string>(SimResultDBManager.AGV_NETWORK_COL.START_X.ToString(), StartPoint.PosVec3.X.ToString()));
            arr.Add(new Tuple<string, string>(SimResultDBManager.AGV_NETWORK_COL.START_Y.ToString(), StartPoint.PosVec3.Y.ToString()));
            arr.Add(new Tuple<string, string>(SimResultDBManager.AGV_NETWORK_COL.START_Z.ToString(), StartPoint.PosVec3.Z.ToString()));
            arr.Add(new Tuple<string, string>(SimResultDBManager.AGV_NETWORK_COL.END_X.ToString(), EndPoint.PosVec3.X.ToString()));
            arr.Add(new Tuple<string, string>(SimResultDBManager.AGV_NETWORK_COL.END_Y.ToString(), EndPoint.PosVec3.Y.ToString()));
            arr.Add(new Tuple<string, string>(SimResultDBManager.AGV_NETWORK_COL.END_Z.ToString(), EndPoint.PosVec3.Z.ToString()));
            XmlDB.Instance.InsertNodeAttribute(
                $"{SimResultDBManager.RESULT_TABLE_TYPE.AGV_NETWORK.ToString()}",
                 arr);
        }

        public static int LoadLevel = 4;
    }
}
