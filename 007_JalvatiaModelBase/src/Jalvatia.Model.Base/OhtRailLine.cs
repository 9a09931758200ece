/*
 * Models an overhead rail segment between two transport points that OHT vehicles travel along,
 * plus the stations placed on such segments. Each new segment links itself to the segments already
 * attached at its two points, and LoadNode_xml builds segments from the "OhtRailLine" table after
 * the points are in ModelManager, then runs SetAbout2Way over every segment. Enter and Leave are
 * engine hooks that record vehicles in and out and keep the utilization list paired: Enter opens
 * an interval when the first vehicle arrives, and Leave closes it when the last one goes.
 * OhtRailLineStation.LoadNode_xml puts stations on already-loaded lines and ZCU nodes, then lifts
 * point and station Z per parent group to a layer-based height.
 */
using Jalvatia.Database;
using Jalvatia.Geometry;

using Simulation.Engine;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;

using TimeSpan = Simulation.Engine.Time;

namespace Jalvatia.Model.Base
{
    public class OhtRailLine : GuidedLine, IPlaybackSave
    {
        /// <summary>
        /// The station loader looks up lines by id in SimNodes, so this table has to be loaded
        /// before it; this level is one below the station's 5.
        /// </summary>
        public static int LoadLevel = 4;

        private List<PVector3> _upPoints = new List<PVector3>() { };

        private uint _startPoint_ID;
        private uint _endPoint_ID;
        /// <summary>
        /// When false, the StartPoint and EndPoint getters swap the base ends, so every reader of
        /// those properties sees the segment reversed.
        /// </summary>
        private bool _isForward = true;
        private Color _color = Color.FromArgb(64, Color.Black);
        private bool _isCurve = false;
        private string _bay = string.Empty;

        /// <summary>
        /// Incremented on each Enter and drained into _dicTraffic by TrafficSave, so it counts
        /// entries since the last save.
        /// </summary>
        private int _inCount = 0;

        /// <summary>
        /// Stays -1 unless the loader reads a "_parentID" value.
        /// </summary>
        private int _parentID = -1;

        private ATTACHMENT _partAttachment;
        /// <summary>
        /// Keyed by sim time. Two saves at the same time that both have a nonzero count make
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<TimeSpan, int> _dicTraffic = new Dictionary<TimeSpan, int>();
        /// <summary>
        /// Occupied intervals as (start, end). A new interval starts with both ends equal, and that
        /// equality is how GetUtilization recognises it as still open.
        /// </summary>
        private List<Tuple<TimeSpan, TimeSpan>> _lstUtil = new List<Tuple<TimeSpan, TimeSpan>>();

        /// <summary>For a DB load (ModelManager.LoadSimNodes): the points are joined in InitializeAfterLoad.</summary>
        public OhtRailLine(uint id, string name) : base(id, name)
        {
            this._dicStartTimebyPart = new Dictionary<uint, TimeSpan>();
        }

        /// <summary>
        /// Links the new segment both ways with the lines already meeting at its ends. Rows are
        /// built one by one, and each later line links itself to the earlier ones, so the table's
        /// row order does not matter for connectivity.
        /// </summary>
        public OhtRailLine(uint id, string name, TransportPoint startPoint, TransportPoint endPoint, bool twoway) : base(id, name, startPoint, endPoint)
        {
            LineStations = new List<Station>();
            IsTwoWay = twoway;

            // Every line that ends at this start point becomes a predecessor. The typed foreach
            // casts each in-line, so a line of another type here throws InvalidCastException.
            foreach (OhtRailLine link in startPoint.InLines)
            {
                link.AddOutLinkNode(this);
                this.AddInLinkNode(link);
            }

            // Every line that leaves this end point becomes a successor.
            foreach (OhtRailLine link in endPoint.OutLines)
            {
                link.AddInLinkNode(this);
                this.AddOutLinkNode(link);
            }

            this._dicStartTimebyPart = new Dictionary<uint, TimeSpan>();
        }

        /// <summary>
        /// Each read builds a new list by casting every entered entity to Oht, so callers that read
        /// it several times build several lists.
        /// </summary>
        public List<Oht> LstOht
        {
            get
            {
                return EnteredEntities.ConvertAll(x => (Oht)x);
            }
        }

        #region Properties
        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public string Bay
        {
            get { return _bay; }
            set { _bay = value; }
        }

        /// <summary>
        /// Direction-aware ends are used by SetAbout2Way, SaveNetwork, EnterCheck and the station
        /// Length calculation.
        /// </summary>
        public override TransportPoint StartPoint
        {
            get
            {
                if (_isForward == false)
                {
                    return base.EndPoint;
                }
                return base.StartPoint;
            }
            set { base.StartPoint = value; }
        }

        public override TransportPoint EndPoint
        {
            get
            {
                if (_isForward == false)
                {
                    return base.StartPoint;
                }
                return base.EndPoint;
            }
            set { base.EndPoint = value; }
        }

        [Category("Simulation Node Info +")]
        public ATTACHMENT Attachment
        {
            get => _partAttachment;
            set => _partAttachment = value;
        }
        public uint StartPoint_ID { get => _startPoint_ID; set => _startPoint_ID = value; }
        public uint EndPoint_ID { get => _endPoint_ID; set => _endPoint_ID = value; }

        public List<PVector3> UpPointList { get => _upPoints; set => _upPoints = value; }

        public int InCount { get => _inCount; set => _inCount = value; }

        [ReadOnly(true), Category("Simulation Node Info +"), Browsable(true)]
        public bool IsCurve
        {
            get => _isCurve;
            set => _isCurve = value;
        }
        public int ParentID { get => _parentID; set => _parentID = value; }
        #endregion

        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
        }
        /// <summary>
        /// Vehicles placed with AddOht do not go through Enter, so no interval is open for them. If
        /// the line already holds any vehicle, this opens one at the current time.
        /// </summary>
        public void Init4Oht()
        {
            if (EnteredEntities.Count > 0)
                StartRecoredUtil(SimEngine.Instance.TimeNow);
        }
        public void StartRecoredUtil(TimeSpan st)
        {
            _lstUtil.Add(new Tuple<TimeSpan, TimeSpan>(st, st));
        }
        /// <summary>
        /// Closes the latest interval at the current time. With an empty list the index is -1 and
        /// it throws, so a start must come first.
        /// </summary>
        public void EndRecoredUtil()
        {
            _lstUtil[_lstUtil.Count - 1] = new Tuple<TimeSpan, TimeSpan>(_lstUtil.Last().Item1, SimEngine.Instance.TimeNow);
        }
        /// <summary>
        /// Adds up the interval lengths in seconds and divides by TimeNow converted to double. For
        /// example, (10,30) closed plus (50,50) still open at now 100 gives 20 + 50 = 70, which is
        /// 0.7 if that conversion is in seconds.
        /// </summary>
        public double GetUtilization()
        {
            double Sum = 0;
            for (int i = 0; i < _lstUtil.Count; i++)
            {
                // A pair whose ends differ is a closed interval, and its full length counts.
                if (_lstUtil[i].Item1 != _lstUtil[i].Item2)
                    Sum += (_lstUtil[i].Item2 - _lstUtil[i].Item1).TotalSeconds;
                else if (_lstUtil[i].Item1 == _lstUtil[i].Item2 && i == _lstUtil.Count - 1)
                {
                    // An open pair counts up to now only when it is the last entry. An earlier
                    // pair with equal ends adds nothing.
                    Sum += (SimEngine.Instance.TimeNow - _lstUtil[i].Item1).TotalSeconds;
                }
            }
            // When no time has been accumulated, 0 is returned and no division takes place.
            if (Sum != 0)
            {
                return Sum / (double)SimEngine.Instance.TimeNow;
            }
            return 0;
        }

        public static void LoadNode_xml()
        {
            try
            {
                var NodeTable = XmlDB.Instance.GetDataTablebyNodeName("OhtRailLine");
                if (NodeTable == null)
                    return;

                // Holds the end-point ids of disabled rows, so that points left with no lines can
                // be removed after every row is read.
                List<uint> errRail = new();
                foreach (DataRow row in NodeTable.Rows)
                {
                    bool isDisable = false;
                    // "_disable" is optional and defaults to false.
                    if (NodeTable.Columns.Contains("_disable"))
                    {
                        isDisable = Convert.ToBoolean(row["_disable"].ToString());
                    }

                    uint _id = Convert.ToUInt32(row["_id"].ToString());
                    string _name = row["_name"].ToString();
                    // Position is "x,y,z". Fewer than three parts throw inside the try, which
                    // abandons the remaining rows and the cleanup passes below.
                    string[] _position = row["Position"].ToString().Split(',');
                    double _pos_x = Convert.ToDouble(_position[0]);
                    double _pos_y = Convert.ToDouble(_position[1]);
                    double _pos_z = Convert.ToDouble(_position[2]);
                    uint _startPoint = Convert.ToUInt32(row["_fromPoint_ID"].ToString());
                    uint _endPoint = Convert.ToUInt32(row["_toPoint_ID"].ToString());
                    bool _twoWay = Convert.ToBoolean(row["_isTwoWay"].ToString());
                    // The speed limit defaults to 2000 when the column is missing.
                    uint _maxspeed = (uint)(NodeTable.Columns.Contains("_speedLimit") ? Convert.ToUInt32(row["_speedLimit"].ToString()) : 2000);
                    double _weight = 0;
                    if (NodeTable.Columns.Contains("_isCrab"))
                    {
                        bool _crabflag = Convert.ToBoolean(row["_isCrab"].ToString());
                    }

                    bool _curveFlag = NodeTable.Columns.Contains("_isCurve") ? Convert.ToBoolean(row["_isCurve"].ToString()) : false;

                    // The attachment defaults to enum value 1 when the column is missing.
                    ATTACHMENT attach = (ATTACHMENT)(row.Table.Columns.Contains("_attachment") ? int.Parse(row["_attachment"].ToString()) : 1);
                    // A zero-length line is skipped before the disable check, so its points are
                    // not queued for removal. A point id missing from SimNodes throws here.
                    if (ModelManager.Instance.SimNodes[_startPoint].PosVec3 == ModelManager.Instance.SimNodes[_endPoint].PosVec3)
                        continue;
                    // A disabled row builds no line and queues both of its end points.
                    if (isDisable == true)
                    {
                        errRail.Add(_startPoint);
                        errRail.Add(_endPoint);
                        continue;
                    }

                    if (NodeTable.Columns.Contains("_pathWeight"))
                    {
                        _weight = Convert.ToDouble(row["_pathWeight"].ToString());
                    }
                    var _link = new OhtRailLine(_id, _name, ModelManager.Instance.SimNodes[_startPoint] as TransportPoint, ModelManager.Instance.SimNodes[_endPoint] as TransportPoint, _twoWay);
                    string node_Color = NodeTable.Columns.Contains("Color") ? row["Color"].ToString() : string.Empty;
                    _link.MeshColor = BaseUtill.ConvertStringToColor(node_Color);
                    _link.PosVec3 = new PVector3((_pos_x), (_pos_y), (_pos_z));
                    // Node_Layer is stored both as the layer name and as an integer, so it must be
                    // integer text.
                    _link.LayerName = row["Node_Layer"].ToString();
                    _link.Layer = Convert.ToInt32(row["Node_Layer"].ToString());
                    // Unlike the optional columns above, "_parentID" is required and must convert
                    // to an int.
                    _link._parentID = Convert.ToInt32(row["_parentID"]);
                    _link.SetPathWeight(_weight);
                    _link.MaxSpeed = _maxspeed;
                    _link.IsCurve = _curveFlag;
                    _link.Attachment = attach;
                    ModelManager.Instance.AddNode(_link);
                }
                // A queued point is removed only if no line enters or leaves it, because a shared
                // point may still serve enabled lines.
                foreach (var id in errRail)
                {
                    if (ModelManager.Instance.SimNodes.ContainsKey(id))
                    {
                        var node = ModelManager.Instance.SimNodes[id] as OhtRailPoint;
                        if (node.InLines.Count == 0 && node.OutLines.Count == 0)
                        {
                            ModelManager.Instance.RemoveNode(node);
                        }
                    }
                }
                // Runs after every row, because SetAbout2Way needs each end point's OutLines to be
                // complete. ToList takes a snapshot of the nodes.
                foreach (var nodes in ModelManager.Instance.SimNodes.Values.ToList())
                {
                    if (nodes is OhtRailLine)
                    {
                        (nodes as OhtRailLine).SetAbout2Way();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }


        /// <summary>
        /// For a two-way line whose end has no outgoing line, this links the line onward to every
        /// other line leaving its start point, which gives a route out of the dead end through the
        /// start.
        /// </summary>
        public void SetAbout2Way()
        {
            if (this.IsTwoWay == true && this.EndPoint.OutLines.Count == 0)
            {
                foreach (OhtRailLine link in this.StartPoint.OutLines)
                {
                    // Skipping itself keeps the line from becoming its own successor.
                    if (link == this) continue;
                    link.AddInLinkNode(this);
                    this.AddOutLinkNode(link);
                }
            }
        }


        /// <summary>
        /// Returns true when the line is empty, or when the last vehicle in LstOht is at least
        /// PoLen ahead of dist. That vehicle's position is its last planned _endPos, or its
        /// Distance when it has no position data. For example, 5000 - 2000 &gt;= 2500 gives true.
        /// </summary>
        private bool CheckFrontPoLen(double dist, double PoLen)
        {
            if (LstOht.Count > 0)
            {
                if ((LstOht.Last().LstPosData.Count == 0 ? LstOht.Last().Distance : LstOht.Last().LstPosData.Last()._endPos) - dist >= PoLen)
                    return true;

                return false;
            }
            return true;
        }

        /// <summary>
        /// Route bookkeeping runs only when this line is the head of the vehicle's route. The
        /// out-record and the interval close run on every leave.
        /// </summary>
        protected override void Leave(TimeSpan simTime, SimPort port)
        {
            Oht part = port.Object as Oht;
            if (part.Route.Count > 0 && part.Route.First().ID == ID)
            {
                // Drops the route stations that come before the one matching this line's end. That
                // station stays at index 0, and if none matches the list is unchanged.
                for (int i = 0; i < part.LstRouteStation.Count; i++)
                {
                    if (part.LstRouteStation[i].ID == EndPoint.ID)
                    {
                        if (i > 0)
                        {
                            part.LstRouteStation.RemoveRange(0, i);
                        }
                        break;
                    }
                }
                // While READY, the part of this line actually travelled is added to GoToParkCost.
                // For example, Length 3000 with InitDistance 1200 adds 1800. The reset means that
                // only the first line counts partially.
                if (part.Command.CmdType.Equals(COMMAND_TYPE.READY))
                {
                    part.GoToParkCost += Length - part.InitDistance;
                    part.InitDistance = 0;
                }
                RemoveObject(part); // TransportLine's index of the rail's OHTs, and the route's head

                if (part.EvtUpateRoute != null)
                    part.EvtUpateRoute(part, null);
            }

            RecordOutObj(part.ID, simTime);
            // This mirrors Enter, which opens the interval at one vehicle, so the intervals stay
            // paired.
            if (EnteredEntities.Count == 0)
            {
                EndRecoredUtil();
            }
        }

        /// <summary>
        /// Asks the waiting vehicles to enter, but only if at least one port holds one.
        /// </summary>
        public void RequestEntity(TimeSpan simTime)
        {
            if (ArrivedPorts.Count > 0)
            {
                Request2EnterArrivedEntities(simTime);
            }
        }
        /// <summary>
        /// Decides whether there is room ahead by walking forward from line, with sumLen as the
        /// distance already covered, until cs.PoLength is reached. With stations on the line, the
        /// first station in list order whose offset plus sumLen reaches PoLength decides the
        /// result. For example, with PoLength 4000 and sumLen 3000, stations at 500 and 1500 give
        /// 3500 and 4500, so the station at 1500 decides.
        /// </summary>
        private bool EnterCheck(Oht oht, ACS cs, OhtRailLine line, double sumLen)
        {
            double Len = cs.PoLength;
            if (line.LineStations.Count == 0)
            {
                return SubEnterCheck(oht, cs, line, sumLen);
            }
            else
            {
                bool flag = false;
                for (int i = 0; i < line.LineStations.Count; i++)
                {
                    OhtRailLineStation mf = line.LineStations[i] as OhtRailLineStation;
                    if (mf.Length + sumLen >= Len)
                    {
                        flag = true;
                        // With no vehicle on the line, the stretch up to the deciding station is
                        // free.
                        if (line.LstOht.Count == 0)
                            return true;

                        else
                        {
                            Oht backPart = line.LstOht.Last();
                            double backpartDist = backPart.Distance;
                            if (backPart.LstPosData.Count > 0)
                                backpartDist = backPart.LstPosData.Last()._endPos;
                            // Entry is allowed only if the line's last vehicle is already past the
                            // deciding station. With the station at 1500, a vehicle at 2000 allows
                            // entry and one at 1000 does not.
                            if (backpartDist > mf.Length)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }


                        }
                    }

                }
                // If no station reached PoLength, the whole line is checked instead.
                if (!flag)
                    return SubEnterCheck(oht, cs, line, sumLen);
            }
            return false;
        }
        /// <summary>
        /// If this line's end covers PoLength, the answer is simply whether the line is empty.
        /// Otherwise the line must be empty and the check goes on to the next line with sumLen
        /// grown by Length, which stops once the covered distance reaches PoLength.
        /// </summary>
        private bool SubEnterCheck(Oht oht, ACS cs, OhtRailLine line, double sumLen)
        {
            double Len = cs.PoLength;
            if (line.Length + sumLen >= Len)
            {
                if (line.LstOht.Count == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (line.LstOht.Count == 0)
                {
                    // At an OCU end, the next line comes from the vehicle's own route, and being
                    // the route's last line counts as room.
                    if (cs.IsOCUPoint(line.EndPoint))
                    {
                        for (int i = 0; i < oht.Route.Count; i++)
                        {
                            if (oht.Route[i].ID == line.ID)
                            {
                                if (i == oht.Route.Count - 1)
                                {
                                    return true;
                                }
                                return EnterCheck(oht, cs, oht.Route[i + 1] as OhtRailLine, sumLen + line.Length);
                            }
                        }
                    }
                    else
                    {
                        // Elsewhere the check follows the end point's first outgoing line. First
                        // throws if the end has no outgoing line.
                        return EnterCheck(oht, cs, line.EndPoint.OutLines.First() as OhtRailLine, sumLen + line.Length);
                    }
                }
                else
                {
                    return false;
                }
            }

            // Reached at an OCU end when this line is not in the vehicle's route; the result is no
            // room.
            Console.WriteLine("Error in SubEnterCheck Func.");
            return false;
        }

        /// <summary>
        /// Places a vehicle at its current Distance without going through Enter, so no angle is
        /// set, no utilization interval is opened and _inCount is not raised.
        /// </summary>
        public void AddOht(Oht oht)
        {
            if (_lstEnteredEntities.Count == 0)
            {
                EnterObject4Line(SimEngine.Instance.TimeNow, oht, oht.Distance, 0); // with TransportLine's index, as GuidedLine.AddVehicle
                this.RecordInObj(oht.ID, SimEngine.Instance.TimeNow);
                InitializeReport(1, 1);
                return;
            }

            EnterObject4Line(SimEngine.Instance.TimeNow, oht, oht.Distance, 0); // EnterObject4Line puts it in its place by distance
            this.RecordInObj(oht.ID, SimEngine.Instance.TimeNow);
            // The NONE out-count is raised only when the line already held vehicles.
            DicOutCnt[PART_TYPE.NONE]++;
            InitializeReport(1, 1);
        }

        public int GetCommingPart()
        {
            var partList = ModelManager.Instance.SimNodes.Values.ToList().FindAll(x => x is Oht).ConvertAll(x => x as Oht);

            HashSet<SimNode> hashSet = new HashSet<SimNode>();
            hashSet.Add((SimNode)StartPoint);
            hashSet.Add((SimNode)EndPoint);

            HashSet<SimNode> set = new HashSet<SimNode>(this.LineStations);
            try
            {
                return 0;
            }
            catch
            {
                return 0;
            }
        }


        /// <summary>
        /// Stores the entries counted since the last save under the current time, then resets the
        /// count. A zero count adds no entry.
        /// </summary>
        public void TrafficSave()
        {
            if (InCount == 0)
                return;
            _dicTraffic.Add(SimEngine.Instance.TimeNow, InCount);
            InCount = 0;
        }
        /// <summary>
        /// Enter registers the arrival, points the vehicle along the line, resets its Distance to
        /// 0, and drops the position data it used on the line it came from. An exception is logged
        /// and swallowed, which skips the remaining steps.
        /// </summary>
        protected override void Enter(TimeSpan simTime, SimPort port)
        {
            try
            {
                base.Enter(simTime, port);
                Oht Oht = port.Object as Oht;
                RecordInObj(Oht.ID, simTime);
                // A count of exactly one means the line was empty, so an occupancy interval starts
                // now.
                if (EnteredEntities.Count == 1)
                {
                    StartRecoredUtil(SimEngine.Instance.TimeNow);
                }
                _inCount++;
                PVector3 vec3 = Direction;
                Oht.SetAngle(vec3);
                Oht.Line = this;
                Oht.Distance = 0;

                int LastIDx = -1;
                // Finds the last entry of the first run of position data that belongs to the line
                // the vehicle came from. For example, line ids [7,7,9] coming from 7 give index 1,
                // and removing two entries leaves [9].
                for (int i = 0; i < Oht.LstPosData.Count; i++)
                {
                    if (i < Oht.LstPosData.Count - 1)
                    {
                        if (Oht.LstPosData[i]._lineid == port.FromNode.ID && Oht.LstPosData[i + 1]._lineid != port.FromNode.ID)
                        {
                            LastIDx = i;
                            break;
                        }
                    }
                    else
                    {
                        if (Oht.LstPosData[i]._lineid == port.FromNode.ID)
                        {
                            LastIDx = i;
                            break;
                        }
                    }
                }
                // With no match, LastIDx is -1 and nothing is removed.
                Oht.LstPosData.RemoveRange(0, LastIDx + 1);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                Logger.ErrorLogger.SaveLog(ex);
            }

        }

        /// <summary>
        /// The peak is raised only when the vehicles on the line exceed it, and the new value also
        /// counts vehicles waiting at ports. For example, 3 on the line with a peak of 2 and 1
        /// waiting gives 4.
        /// </summary>
        public override void RecordInObj(uint id, TimeSpan simTime)
        {
            base.RecordInObj(id, simTime);
            if (LstOht.Count > MaxInCnt)
            {
                MaxInCnt = (uint)(LstOht.Count + ArrivedPorts.Count);
            }
        }

        /// <summary>
        /// Writes the network row through SaveNetwork.
        /// </summary>
        public override void SaveTrafficData()
        {

            List<(string column, string Value)> param = new List<(string, string)>();

            SimResultDBManager.TRAFFIC_LOG_COL ResultColumn = SimResultDBManager.TRAFFIC_LOG_COL.ID;
            param.Add((ResultColumn.ToString(), ID.ToString()));
            ResultColumn = SimResultDBManager.TRAFFIC_LOG_COL.NAME;
            param.Add((ResultColumn.ToString(), Name));

            SaveNetwork();
        }

        /// <summary>
        /// Inserts one OHT_NETWORK row holding the id, the name and the direction-aware start and
        /// end coordinates as strings.
        /// </summary>
        private void SaveNetwork()
        {
            List<Tuple<string, string>> values = new List<Tuple<string, string>>();
            values.Add(new Tuple<string, string>(SimResultDBManager.AGV_NETWORK_COL.ID.ToString(), ID.ToString()));
            values.Add(new Tuple<string, string>(SimResultDBManager.OHT_NETWORK_COL.NAME.ToString(), Name));
            values.Add(new Tuple<string, string>(SimResultDBManager.OHT_NETWORK_COL.START_X.ToString(), StartPoint.PosVec3.X.ToString()));
            values.Add(new Tuple<string, string>(SimResultDBManager.OHT_NETWORK_COL.START_Y.ToString(), StartPoint.PosVec3.Y.ToString()));
            values.Add(new Tuple<string, string>(SimResultDBManager.OHT_NETWORK_COL.START_Z.ToString(), StartPoint.PosVec3.Z.ToString()));
            values.Add(new Tuple<string, string>(SimResultDBManager.OHT_NETWORK_COL.END_X.ToString(), EndPoint.PosVec3.X.ToString()));
            values.Add(new Tuple<string, string>(SimResultDBManager.OHT_NETWORK_COL.END_Y.ToString(), EndPoint.PosVec3.Y.ToString()));
            values.Add(new Tuple<string, string>(SimResultDBManager.OHT_NETWORK_COL.END_Z.ToString(), EndPoint.PosVec3.Z.ToString()));
            XmlDB.Instance.InsertNodeAttribute(SimResultDBManager.RESULT_TABLE_TYPE.OHT_NETWORK.ToString(), values);
        }
        /// <summary>
        /// Playback saving is not supported for rail lines; both IPlaybackSave members throw.
        /// </summary>
        public void SaveFunction()
        {
            throw new NotSupportedException();
        }

        public byte[] WriterFunction(ref int index)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A station sits on an OhtRailLine at an offset from the line's start. It holds bay ids and a
    /// ZCU, and it passes incoming vehicles to its control system.
    /// </summary>
    public class OhtRailLineStation : LineStation
    {
        /// <summary>
        /// Its loader needs the lines and ZCU nodes already in SimNodes, hence a level above the
        /// line's 4.
        /// </summary>
        public static int LoadLevel = 5;
        public ZCU Zcu { get; set; }
        private List<uint> _bayList;
        /// <summary>For a DB load (ModelManager.LoadSimNodes): put on its line in InitializeAfterLoad.</summary>
        public OhtRailLineStation(uint id, string name) : base(id, name, null)
        {
            _lstBay = new List<string>();
        }

        /// <summary>
        /// Length is the straight distance from the line's direction-aware start to the station
        /// position. EnterCheck compares this offset with vehicle distances.
        /// </summary>
        public OhtRailLineStation(uint id, string name, OhtRailLine line, PVector3 pos) : base(id, name, line)
        {
            _lstBay = new List<string>();
            PosVec3 = pos;
            Length = PVector3.Distance(line.StartPoint.PosVec3, PosVec3);
            line.AddStation(this);
        }

        public static void LoadNode_xml()
        {
            try
            {
                var NodeTable = XmlDB.Instance.GetDataTablebyNodeName("OhtRailLineStation");
                if (NodeTable == null)
                    return;

                foreach (DataRow row in NodeTable.Rows)
                {
                    uint _id = Convert.ToUInt32(row["_id"].ToString());
                    string _name = row["_name"].ToString();
                    string[] _position = row["Position"].ToString().Split(',');
                    double _pos_x = Convert.ToDouble(_position[0]);
                    double _pos_y = Convert.ToDouble(_position[1]);
                    double _pos_z = Convert.ToDouble(_position[2]);
                    uint _LineID = Convert.ToUInt32(row["_lineID"].ToString());
                    OhtRailLine _link = ModelManager.Instance.SimNodes[_LineID] as OhtRailLine;
                    // "_type" holds the integer value of STATION_TYPE.
                    Enum type = (STATION_TYPE)Convert.ToInt32(row["_type"].ToString());
                    string _bay = string.Empty;
                    string _zcu = string.Empty;
                    List<ZCU> _lstZcu = new List<ZCU>();
                    List<string> _lstbay = new List<string>();
                    // The bay and ZCU lists are optional comma-separated id lists that default to
                    // empty.
                    if (NodeTable.Columns.Contains("_bayList_ID"))
                    {
                        _bay = row["_bayList_ID"].ToString();
                    }
                    if (NodeTable.Columns.Contains("_ZcuList_ID"))
                    {
                        _zcu = row["_ZcuList_ID"].ToString();
                    }


                    OhtRailLineStation station = new OhtRailLineStation(_id, _name, _link, new PVector3((_pos_x), (_pos_y), (_pos_z)));

                    // Entries that are "" or "0" are skipped. Every other id must name a ZCU, and
                    // the station is added to each such ZCU's LstStation.
                    foreach (string zcuid in _zcu.Split(','))
                    {
                        if (zcuid.Equals("") || zcuid.Equals("0"))
                            continue;
                        _lstZcu.Add(ModelManager.Instance.SimNodes[uint.Parse(zcuid)] as ZCU);
                        (ModelManager.Instance.SimNodes[uint.Parse(zcuid)] as ZCU).LstStation.Add(station);
                    }
                    // Bay ids are kept as strings, with empty entries dropped.
                    foreach (string bayid in _bay.Split(','))
                    {
                        if (bayid != string.Empty)
                            _lstbay.Add(bayid);
                    }
                    ModelManager.Instance.AddNode(station);
                    string node_Color = NodeTable.Columns.Contains("Color") ? row["Color"].ToString() : string.Empty;
                    station.MeshColor = BaseUtill.ConvertStringToColor(node_Color);
                    station.StationType = type;
                    station.LstBay.AddRange(_lstbay);
                    if (_lstbay.Count > 1)
                    {
                        //인접 베이간 group을 짓는다.
                        FactoryManager.Instance.SetNeighborBay(_lstbay);
                    }

                    // Only the first listed ZCU becomes the station's Zcu, and it is null when
                    // none is listed.
                    station.Zcu = _lstZcu.Count == 0 ? null : _lstZcu.First();
                    station.LayerName = row["Node_Layer"].ToString();
                    station.Layer = Convert.ToInt32(row["Node_Layer"].ToString());
                }
                // After all rows, Z is normalised per parent group. Because this runs after the
                // early return, a model without a station table gets no Z shift.
                List<OhtRailPoint> lstPoint = ModelManager.Instance.SimNodes.Values.ToList().FindAll(x => x is OhtRailPoint).ConvertAll(x => x as OhtRailPoint);
                List<OhtRailLineStation> lstST = ModelManager.Instance.SimNodes.Values.ToList().FindAll(x => x is OhtRailLineStation).ConvertAll(x => x as OhtRailLineStation);
                var IDs = lstPoint.Select(p => p.ParentID).Distinct().ToList();
                double addZ = 0;
                foreach (var paid in IDs)
                {
                    var g_1 = lstPoint.FindAll(x => x.ParentID == paid);
                    // A station joins a group by the ParentID of its line's start point.
                    var g_2 = lstST.FindAll(x => (x.Line.StartPoint as OhtRailPoint).ParentID == paid);

                    // The group is offset so that its highest point lands at Layer * 10000,
                    // keeping the relative heights. For example, top Z 2500 on layer 2 gives addZ
                    // 17500, so a point at 2000 moves to 19500. If several points share the top Z,
                    // the Layer of the first one is used.
                    List<double> groupbyZ = g_1.Select(p => p.PosVec3.Z).Distinct().OrderByDescending(x => x).ToList();
                    var g_1_1 = g_1.FindAll(x => x.PosVec3.Z == groupbyZ.First());
                    addZ = g_1_1.First().Layer * 10000 - g_1_1.First().PosVec3.Z;
                    for (int i = 0; i < g_1.Count; i++)
                    {
                        g_1[i].PosVec3 = new PVector3(g_1[i].PosVec3.X, g_1[i].PosVec3.Y, g_1[i].PosVec3.Z + addZ);
                    }
                    // Stations get the same offset as their group's points, so they keep their
                    // height relative to their line.
                    for (int i = 0; i < g_2.Count; i++)
                    {
                        g_2[i].PosVec3 = new PVector3(g_2[i].PosVec3.X, g_2[i].PosVec3.Y, g_2[i].PosVec3.Z + addZ);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>A link from the station also joins the station itself to the node (as ModelManager.ConLink does): MCS_GARDETRA and the Oht read the station's OutLinkNodes.</summary>
        public override void ConnectNode(SimNode toNode)
        {
            base.ConnectNode(toNode);
            ConnectStationItself(toNode);
        }

        public override void ExternalFunction(TimeSpan simTime, SimPort port)
        {
            // Only input-port events are handled; the arriving part and its source node are passed
            // to the owning OCS.
            if (port.PortType == (int)PortType.INPUT)
            {
                if (ID == 3511 && simTime > 8364)
                {

                    Console.WriteLine("~~ " + simTime);
                }
                (CS as OCS).AlarmArriveEntity(simTime, this, port.Object as Part, port.FromNode as TXNode);
            }
        }
    }
}
