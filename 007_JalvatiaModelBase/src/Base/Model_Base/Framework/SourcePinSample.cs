/*
 * Models a source node in an event-driven factory simulation that both creates parts on a schedule
 * and takes in parts that reach it. InitializeNode registers the first generation event for each
 * configured scenario. On every GEN_PART event, InternalFunction builds a stacked bundle of parts
 * through GenPartbyScenario and then schedules the next one through RegGenEvent, so the events
 * chain until the scenario's count or times run out. Arriving parts pass through IsEnter and
 * Enter, which either remove them from the model or, for types flagged to return empty parts, swap
 * in a fresh empty part and send it back out. The node also keeps hourly counts of all parts in
 * the model, and static loaders build nodes and their per-part settings from XML tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using Logger;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Jalvatia.Model.Base.Structure;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public class SourcePinSample : TXNode, IPlaybackSave
    {
        #region "Field"

        private int index;

        /// <summary>
        /// 마지막으로 보낸 Tray ID
        /// </summary>
        public uint _fillLastID = 0;

        private Dictionary<string, List<Part>> _dicEmptyTray = new Dictionary<string, List<Part>>();
        public Dictionary<double, List<uint>> _tmpLst = new Dictionary<double, List<uint>>();

        /// <summary>
        /// Empty Tray 보충 여부 
        /// </summary>
        public bool _isEmptyEnter;

        public string _lineType;

        /// <summary>
        /// Decremented by Enter when a part whose name and device type match no configured interval
        /// is removed from the model.
        /// </summary>
        public int commingNum;

        /// <summary>
        /// Created in the constructor with this node's ID.
        /// </summary>
        protected SourceKPI _dataHub;

        /// <summary>
        /// 설비별 Part 정보
        /// </summary>
        private Dictionary<Tuple<string, string>, Tuple<PartInterval, Time>> _dicPartInterval;

        /// <summary>
        /// Batch별 개수 정보
        /// </summary>
        private Dictionary<Tuple<string, string>, Dictionary<string, uint>> _dicBatchNum = new Dictionary<Tuple<string, string>, Dictionary<string, uint>>();

        private int inputNum, outputNum;
        private int Num;

        /// <summary>
        /// 시간별 유입량
        /// </summary>
        protected List<Tuple<int, Time>> _lstTraffic;

        /// <summary>
        /// 다중 시뮬에서 자재 인터벌
        /// </summary>
        private int _multiSimPartInterval = 0;

        /// <summary>
        /// Reroute에 사용 할 ConvID
        /// </summary>
        private int _routeConvID = -1;

        /// <summary>
        /// Rest 시작시간
        /// </summary>
        private Time _restStartTime = 0;

        /// <summary>
        /// Rest 인터벌 시간
        /// </summary>
        private Time _restIntervalTime = 0;

        private bool _isRest;

        /// <summary>
        /// Leave asks the upstream node for another entity only while this is zero.
        /// </summary>
        private int _fillPartCnt;
        private bool _alwaysPartOut = false;

        /// <summary>
        /// One entry per generation scenario; GEN_PART events carry an index into this list, so it
        /// must keep its order and length from InitializeNode until the last generation event.
        /// </summary>
        private List<PartGenerationScenario> _lstPartScenario = new List<PartGenerationScenario>();

        /// <summary>
        /// Keys for the parameters attached to GEN_PART events; RegGenEvent writes them and
        /// InternalFunction reads them, so both must use these same fields.
        /// </summary>
        private string _strScenarioIdx = @"scenario_idx";
        private string _strPartCnt = @"part_cnt";

        private bool _batchType = true;
        #endregion

        #region "Struct"

        #endregion

        #region "Property"

        /// <summary>
        /// Reroute에 사용 할 ConvID
        /// </summary>
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]
        public int RouteConvID
        {
            get { return _routeConvID; }
            set { _routeConvID = value; }
        }

        /// <summary>
        /// Rest 시작시간
        /// </summary>
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +"), TypeConverter(typeof(TimeStringConverter))]
        public Time RestStartTime
        {
            get { return _restStartTime; }
            set { _restStartTime = value; }
        }

        /// <summary>
        /// Rest 인터벌 시간
        /// </summary>
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +"), TypeConverter(typeof(TimeStringConverter))]
        public Time RestIntervalTime
        {
            get { return _restIntervalTime; }
            set { _restIntervalTime = value; }
        }

        [Browsable(false), ReadOnly(true), TypeConverter(typeof(TimeStringConverter))]
        public int MultiSimPartInterval
        {
            get { return _multiSimPartInterval; }
            set { _multiSimPartInterval = value; }
        }

        /// <summary>
        /// Keyed by (part name, device type) and holding the part's interval settings plus its
        /// start time; Enter and IsEnter match arriving parts against it and SetPlan adds to it, so
        /// replacing it changes the settings used by every later check.
        /// </summary>
        public Dictionary<Tuple<string, string>, Tuple<PartInterval, Time>> DicPartInterval
        {
            get { return _dicPartInterval; }
            set { _dicPartInterval = value; }
        }

        [Category("Simulation Node Info +"), Browsable(true), ReadOnly(true)]
        public bool AlwaysPartOut
        {
            get { return _alwaysPartOut; }
            set { _alwaysPartOut = value; }
        }

        /// <summary>
        /// 프로퍼티 그리드에 공급 Part 정보 Set
        /// Jalvatia에서는 속성값으로만 사용
        /// </summary>
        [Browsable(true), ReadOnly(true), Editor(typeof(System.ComponentModel.Design.CollectionEditor), typeof(UITypeEditor))]
        [Category("Simulation Node Info +")]
        public List<PartInterval> LstPartInterval
        {
            get { return _lstPartIntervals; }
            set { _lstPartIntervals = value; }
        }

        private List<PartInterval> _lstPartIntervals= new List<PartInterval>();

        public Queue<Tuple<string, Time>> QueHistory
        {
            get { return _queHistory; }
        }

        /// <summary>
        /// Filled by Enter with the name and time of each empty part it replaces, trimmed to the 20
        /// most recent, and recreated on every InitializeNode.
        /// </summary>
        private Queue<Tuple<string, Time>> _queHistory;

        #endregion

        #region "Constructor"

        //! 생성자 (DB 로드: ModelManager.LoadSimNodes)
        public SourcePinSample(uint id, string name) : this(id, name, new Dictionary<Tuple<string, string>, Tuple<PartInterval, Time>>(), null)
        {
        }

        //! 생성자
        public SourcePinSample(uint id, string name, Dictionary<Tuple<string, string>, Tuple<PartInterval, Time>> interval, string lineType) : base(id, name)
        {
            // The dictionary is stored by reference, so SetPlan's later additions are visible to
            // whoever passed it in.
            _dicPartInterval = interval;
            _lineType= lineType;
            _lstTraffic = new List<Tuple<int, Time>>();
            _dataHub = new SourceKPI(id);
            _queHistory = new Queue<Tuple<string, Time>>();
        }

        public void SetPartScenario(List<PartGenerationScenario> lstScenario)
        {
            // Must be set before InitializeNode, since InitEvtReg reads this list to schedule the
            // first generation events; the list is kept by reference.
            _lstPartScenario = lstScenario;
        }

        #endregion

        #region "PinNodeFunction"

        /// <summary>
        /// Resets per-run collections so a new run starts with no traffic, history or empty-tray
        /// data, then schedules the first events. Any exception is logged and swallowed, which can
        /// leave the node only partly initialised.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            try
            {
                base.InitializeNode(evtCal);
                _dicEmptyTray = new Dictionary<string, List<Part>>();
                _lstTraffic = new List<Tuple<int, Time>>();
                _queHistory = new Queue<Tuple<string, Time>>();
                // Schedules the first GEN_PART of every scenario before the rest and save events
                // are added.
                InitEvtReg();
                // The rest cycle starts only when both times are positive. For example,
                // RestStartTime 600 and RestIntervalTime 120 put the first rest at 600 s, after
                // which InternalFunction alternates 120 s of rest with 600 s between rests.
                if (this._restIntervalTime > 0 && this.RestStartTime > 0)
                {
                    SimPort _event = new SimPort((int)UserPortCase.REST_STATE_START);
                    EvtCalendar.AddEvent(this.RestStartTime, this, _event);
                }

                {
                    SimPort processingSaveEvent = new SimPort((int)UserPortCase.PROCESSING_SAVE);
                    // The first traffic snapshot falls at simulation time 3600, one hour in;
                    // InternalFunction schedules every later one.
                    EvtCalendar.AddEvent(3600, this, processingSaveEvent);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Every scenario starts with a count of zero, so each gets its first occurrence scheduled
        /// here, and later occurrences are chained from InternalFunction.
        /// </summary>
        private void InitEvtReg()
        {
            var partCnt = 0;
            for (var i = 0; i < _lstPartScenario.Count; i++)
            {
                var pgs = _lstPartScenario[i];
                RegGenEvent(pgs, i, partCnt);
            }
        }

        /// <summary>
        /// Schedules at most one GEN_PART event, for the zero-based occurrence partCnt of the
        /// scenario, and stores partCnt + 1 in it so the handler can schedule the following
        /// occurrence. When partCnt reaches the configured count nothing is scheduled and the chain
        /// ends; time modes other than Period, Interval and Manual schedule nothing.
        /// </summary>
        private void RegGenEvent(PartGenerationScenario pgs, int scenarioIdx, int partCnt)
        {
            if (pgs.TimeMode == TimeConfigMode.Period || pgs.TimeMode == TimeConfigMode.Interval) // 편집기(Schedule)의 이름: Interval
            {
                if (pgs.TimeConfig.Count > partCnt)
                {
                    var dic = new Dictionary<string, object>();
                    dic.Add(_strScenarioIdx, scenarioIdx);
                    dic.Add(_strPartCnt, partCnt + 1);
                    // Example: StartTime 100, Interval 30 and Count 3 give events at 100, 130 and
                    // 160. The third event carries part_cnt 3, and 3 > 3 fails, so no fourth event
                    // is added.
                    var time = pgs.TimeConfig.StartTime + pgs.TimeConfig.Interval * partCnt;
                    SimPort portEvent = new SimPort((int)UserPortCase.GEN_PART, dic);
                    EvtCalendar.AddEvent(time, this, portEvent);
                }
            }
            else if (pgs.TimeMode == TimeConfigMode.Manual)
            {
                var dic = new Dictionary<string, object>();
                if (pgs.TimeConfig.ManualTimes.Count > partCnt)
                {
                    // Manual times are sorted by their DateTime key on every call, so occurrence n
                    // is always the n-th earliest time, however the collection was filled.
                    var time = pgs.TimeConfig.ManualTimes.OrderBy(kvp => kvp.Key).ElementAt(partCnt);
                    dic.Add(_strScenarioIdx, scenarioIdx);
                    dic.Add(_strPartCnt, partCnt + 1);
                    // Turns the absolute calendar time into an offset from the current simulation
                    // date and adds that offset to the simulation clock; a manual time earlier
                    // than the current date gives a negative offset.
                    double evtTime = (time.Key - SimEngine.Instance.SimDateTime).TotalSeconds;
                    SimPort portEvent = new SimPort((int)UserPortCase.GEN_PART, dic);
                    EvtCalendar.AddEvent(SimEngine.Instance.TimeNow + evtTime, this, portEvent);
                }
            }
        }

        /// <summary>
        /// 소스별 input 량 표시
        /// </summary>
        private void InTraffic()
        {
            inputNum++;
        }

        /// <summary>
        /// 소스별 output 량 표시
        /// </summary>
        private void OutTraffic()
        {
            outputNum++;
        }

        /// <summary>
        /// Passes the arriving part to the MES part-in record; Enter calls it for every part it
        /// consumes.
        /// </summary>
        private void SaveLoadTrackingLog(Part gardetraPart)
        {
            FactoryManager.Instance.MES.RecordPartIn(gardetraPart);
        }

        /// <summary>
        /// Decides whether an arriving part may enter. The first part-interval entry whose key
        /// equals the part's PType supplies the return-empty flag, and when that flag is off the
        /// base rule decides.
        /// </summary>
        public override bool IsEnter(SimPort port = null)
        {
            var _isEmptyReq = false;
            foreach (var kvp in _dicPartInterval)
            {
                if (kvp.Key.Equals((port.Object as Part).PType))
                {
                    _isEmptyReq = kvp.Value.Item1.BReturnEmptyPart;
                    break;
                }
            }

            if (_isEmptyReq)
            {
                // The first request under the return-empty rule is refused and only switches the
                // node into empty-return mode; every later request goes through the equipment
                // check below.
                if (!_isEmptyEnter)
                {
                    _isEmptyEnter = true;

                    return false;
                }

                // Uses the first out-link that is an Equipment; the return-empty path expects one
                // to exist.
                var echild = OutLinkNodes.Find(x => x is Equipment) as Equipment;
                if (echild.IsEnter(port))
                {
                    return true;
                }
                else
                {
                    // When the equipment cannot take the part now, the part is pushed to it
                    // directly as an ENTER event and this node declines it.
                    SimPort _event = new SimPort((int)UserPortCase.ENTER, port.Object, this);
                    echild.ExternalFunction(SimEngine.Instance.TimeNow, _event);

                    return false;
                }
            }

            return base.IsEnter(port);
        }

        /// <summary>
        /// Either consumes the arriving part or, for an empty part of a type flagged for return,
        /// replaces it with a fresh empty part and sends that back out. The path depends on whether
        /// the part's (name, device type) pair is a key of _dicPartInterval.
        /// </summary>
        protected override void Enter(Time simTime, SimPort port)
        {
            base.Enter(simTime, port);

            var part = port.Object as Part;

            // With no configured interval for this (name, device type), the part is treated as
            // finished and is removed along with its children and every part stacked above it.
            if (!_dicPartInterval.ToList().Exists(x => x.Key.Item1 == part.Name && x.Key.Item2 == part.DType))
            {
                part.RecordPartIn(this);

                SaveLoadTrackingLog(part);
                part.SetCurNode(this);
                // Places the part on the top face of the node, Size.Z above the node's position.
                port.Object.PosVec3 = new PVector3(PosVec3.X, PosVec3.Y, PosVec3.Z + Size.Z);

                FactoryManager.Instance.MES.AlarmCompleteMR(simTime, part, this);

                // Removed from EnteredEntities so the node no longer lists it as present.
                EnteredEntities.Remove(part);
                OutTraffic();

                // GetChain starts at this part and follows AbovePart, so the list holds the part
                // itself and the whole stack above it. Children are removed first and then the
                // stack, each through both RemoveEntity and removeEntity by ID.
                var chain = GetChain(part);

                foreach (Part item in part.LstPart)
                {
                    ModelManager.Instance.RemoveEntity(item);
                    ModelManager.Instance.removeEntity(item.ID);
                }

                foreach (Part item in chain)
                {
                    ModelManager.Instance.RemoveEntity(item);
                    ModelManager.Instance.removeEntity(item.ID);
                }

                commingNum--;

                part.IsUpdatePosComplete = true;
                return;
            }

            // Acts on each entry whose key equals this part's name and device type; a dictionary
            // holds each key once, so at most one entry acts.
            foreach (var (key, value) in _dicPartInterval)
            {
                if (!key.Item1.Equals(part.Name) || key.Item2 != part.DType)
                {
                    continue;
                }

                // An empty part whose type is flagged for return is not kept. Its model entity is
                // dropped, and a new part with the same name, type and capacity is built here and
                // placed at the node.
                if (part.IsEmpty && value.Item1.BReturnEmptyPart)
                {
                    ModelManager.Instance.removeEntity(part.ID);
                    var newPart = new Part(ModelManager.Instance.LstPartData.Find(x => x.PartName == part.Name).PartName, this,
                        part.PType, part.MaxPartCnt, part.isAnode, "All");
                    //Tray Part의 속성 값 복사
                    ModelManager.Instance.AddEntity(newPart, newPart.Name, PosVec3);

                    // Moves the child parts to the new part and then clears the old list, so the
                    // children are held by the new part only.
                    foreach (var item in part.LstPart)
                    {
                        newPart.AddPart(item);
                    }

                    part.LstPart.Clear();

                    EnteredEntities.Remove(part);
                    EnteredEntities.Add(newPart);

                    ModelManager.Instance.RefreshEntity(part, newPart);
                    newPart.IsEmpty = true;
                    _queHistory.Enqueue(new Tuple<string, Time>(newPart.Name, simTime));
                    // History keeps at most 20 entries, and the oldest is dropped once a 21st is
                    // added.
                    if (_queHistory.Count > 20) this._queHistory.Dequeue();
                    var child = OutLinkNodes.Find(x => x is Equipment) as Equipment;
                    // If the equipment had an outstanding request for the old part, that request
                    // is cleared and the new part goes out as a RETURN; otherwise it goes out as a
                    // plain ENTER. Both events go to OutLinkNodes[0], while the request check uses
                    // the first Equipment out-link.
                    if (child.RequestedEntities.Find(x => x.ID == port.Object.ID) != null)
                    {
                        child.RequestedEntities.Remove(port.Object);
                        SimPort _event = new SimPort((int)UserPortCase.RETURN, newPart, this);
                        OutLinkNodes[0].ExternalFunction(simTime, _event);
                    }
                    else
                    {
                        SimPort _event = new SimPort((int)UserPortCase.ENTER, newPart, this);
                        OutLinkNodes[0].ExternalFunction(simTime, _event);
                    }
                }
                else
                {
                    // Non-empty parts, and parts of types without the return flag, are consumed
                    // like unconfigured ones. The difference is that only the part and its
                    // children are removed, not the parts stacked above it, and commingNum is left
                    // unchanged.
                    part.RecordPartIn(this);

                    SaveLoadTrackingLog(part);
                    part.SetCurNode(this);
                    port.Object.PosVec3 = new PVector3(PosVec3.X, PosVec3.Y, PosVec3.Z + Size.Z);
                    FactoryManager.Instance.MES.AlarmCompleteMR(simTime, part, this);

                    EnteredEntities.Remove(part);

                    OutTraffic();

                    foreach (Part item in part.LstPart)
                    {
                        ModelManager.Instance.RemoveEntity(item);
                        ModelManager.Instance.removeEntity(item.ID);
                    }

                    ModelManager.Instance.RemoveEntity(part);
                    ModelManager.Instance.removeEntity(part.ID);
                }
            }
            // Runs after both the replacement path and the consume path; the unconfigured path
            // sets the same flag before returning early.
            part.IsUpdatePosComplete = true;
        }

        /// <summary>
        /// Clears the position-complete flag on the leaving part and its children, then may ask the
        /// upstream node for a refill.
        /// </summary>
        protected override void Leave(Time simTime, SimPort port)
        {
            if (port.Object is Part)
            {
                if (port.Object is Part)
                {
                    (port.Object as Part).IsUpdatePosComplete = false;
                    foreach (var p in (port.Object as Part).LstPart)
                        p.IsUpdatePosComplete = false;
                }
                else
                {
                    (port.Object as Part).IsUpdatePosComplete = false;
                }
            }

            var isEmptyReq = false;
            foreach (var keyVal in _dicPartInterval)
            {
                if (keyVal.Key.Equals(((Part) port.Object).PType))
                {
                    isEmptyReq = keyVal.Value.Item1.BReturnEmptyPart;
                    break;
                }
            }

            // A refill is requested from the first in-link only when all of these hold: the part's
            // type returns empty parts, empty-return mode is on, the leaving part is the one
            // recorded in _fillLastID, and _fillPartCnt is zero.
            if (isEmptyReq && _isEmptyEnter && _fillLastID == port.Object.ID && _fillPartCnt == 0)
            {
                InLinkNodes.First().RequestEntityFromSource(simTime);
            }
        }

        /// <summary>
        /// 다음 장비에서 요청 신호를 받을 시 Empty Tray에 대한 프로세스
        /// </summary>
        public override void RequestEntity(Time simTime, SimPort port)
        {
            // In empty-return mode, a request for an empty part is served from the parts already
            // waiting at this node if one matches by ID. Otherwise the part is sent back to the
            // first out-link as a RETURN.
            if (_isEmptyEnter && (port.Object as Part).IsEmpty)
            {
                if (ArrivedPorts.Find(x => x.Object.ID == port.Object.ID) != null)
                {
                    Request2EnterArrivedEntities(simTime);
                }
                else
                {
                    SimPort _event = new SimPort((int) UserPortCase.RETURN, port.Object, this);
                    OutLinkNodes[0].ExternalFunction(simTime, _event);
                }
            }
            else
            {
                base.RequestEntity(simTime, port);
            }
        }

        /// <summary>
        /// Creates one node per row of the three node tables and registers each with ModelManager.
        /// Optional columns fall back to defaults: empty line type, route conveyor -1, rest times 0
        /// and AlwaysPartOut false.
        /// </summary>
        public static void LoadNode_xml()
        {
            // A single try wraps all tables, so the first exception, such as a malformed row, is
            // logged and stops loading of every remaining row and table.
            try
            {
                foreach (var nodelist in new[] { "SourcePinSample", "Source", "Sink" }.Select(XmlDB.Instance.GetDataTablebyNodeName)) // 편집기의 Source, Sink 핀도
                foreach (DataRow dr in nodelist.Rows)
                {
                    var _id = uint.Parse(dr["_id"].ToString());
                    var _name = dr["_name"].ToString();

                    // Position must hold three comma-separated numbers, x,y,z, which are parsed
                    // with the current culture.
                    var position = dr["Position"].ToString().Split(',');
                    var _x = Convert.ToDouble(position[0]);
                    var _y = Convert.ToDouble(position[1]);
                    var _z = Convert.ToDouble(position[2]);
                    var _layerId = Convert.ToInt32(dr["Node_Layer"].ToString());
                    var _lineType = nodelist.Columns.Contains("_lineType") ? dr["_lineType"].ToString() : string.Empty;
                    var _routeConvID = dr.Table.Columns.Contains("_routeConvID") ? Convert.ToInt32(dr["_routeConvID"].ToString()) : -1;
                    var _restStartTime = dr.Table.Columns.Contains("_restStartTime") ? Convert.ToInt32(dr["_restStartTime"].ToString()) : 0;
                    var _restTimeInterval = dr.Table.Columns.Contains("_restTimeInterval") ? Convert.ToInt32(dr["_restTimeInterval"].ToString()) : 0;
                    var _alwaysPartOut = nodelist.Columns.Contains("_alwaysPartOut") ? Convert.ToBoolean(dr["_alwaysPartOut"]) : false;
                    var pos = new PVector3(_x, _y, _z);
                    // The node's part settings come from the SOURCE_PART table, matched by this
                    // row's _id.
                    var node = new SourcePinSample(_id, _name, GetPartIntervals(_id), _lineType);

                    string color = nodelist.Columns.Contains("Color") ? dr["Color"].ToString() : string.Empty;
                    node.MeshColor = BaseUtill.ConvertStringToColor(color);
                    // Node_Layer is stored twice, once as the layer name text and once as its
                    // integer value.
                    node.LayerName = dr["Node_Layer"].ToString();
                    node.Layer = Convert.ToInt32(dr["Node_Layer"].ToString());
                    node.RouteConvID = _routeConvID;
                    node.RestStartTime = _restStartTime;
                    node.RestIntervalTime = _restTimeInterval;
                    node.AlwaysPartOut = _alwaysPartOut;
                    ModelManager.Instance.AddNodeWithID(node, _name, pos);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Builds the (part name, device type) map for one source from the SOURCE_PART rows whose
        /// SourceID matches. A missing table gives an empty map. Missing optional columns fall back
        /// to a Constant distribution, the Time reserve type, zero distribution parameters, no
        /// empty return and device type "None".
        /// </summary>
        private static Dictionary<Tuple<string, string>, Tuple<PartInterval, Time>> GetPartIntervals(uint id)
        {
            var nodelist = XmlDB.Instance.GetDataTablebyNodeName("SOURCE_PART");
            if (nodelist == null)
                return new Dictionary<Tuple<string, string>, Tuple<PartInterval, Time>>();
            var dic = new Dictionary<Tuple<string, string>, Tuple<PartInterval, Time>>();

            foreach (DataRow dr in nodelist.Rows)
            {
                if (Convert.ToUInt32(dr["SourceID"]) != id) continue;
                var part = Convert.ToString(dr["Part"]);
                var distriType = dr.Table.Columns.Contains("DistriType") ? (int)(DistributionType)Enum.Parse(typeof(DistributionType), Convert.ToString(dr["DistriType"])) : (int)DistributionType.Constant;
                var reserveType = dr.Table.Columns.Contains("_reserveType") ?(ReserveTypeList)Enum.Parse(typeof(ReserveTypeList), Convert.ToString(dr["_reserveType"])) : ReserveTypeList.Time;

                var startTime = Convert.ToInt32(dr["StartTime"]);

                var value = Convert.ToDouble(dr["Value"]);
                var stddev = dr.Table.Columns.Contains("Stddev") ? Convert.ToDouble(dr["Stddev"]) : 0;
                var shape = dr.Table.Columns.Contains("Shape") ? Convert.ToDouble(dr["Shape"].ToString()) : 0;
                var rate = dr.Table.Columns.Contains("Rate") ? Convert.ToDouble(dr["Rate"].ToString()) : 0;
                var mu = dr.Table.Columns.Contains("MU") ? Convert.ToDouble(dr["MU"].ToString()) : 0;
                var sigam = dr.Table.Columns.Contains("Sigam") ? Convert.ToDouble(dr["Sigam"].ToString()) : 0;
                var lower = dr.Table.Columns.Contains("Lower") ? Convert.ToDouble(dr["Lower"].ToString()) : 0;
                var upper = dr.Table.Columns.Contains("Upper") ? Convert.ToDouble(dr["Upper"].ToString()) : 0;
                var mode = dr.Table.Columns.Contains("Mode") ? Convert.ToDouble(dr["Mode"].ToString()) : 0;
                var scale = dr.Table.Columns.Contains("Scale") ? Convert.ToDouble(dr["Scale"].ToString()) : 0;
                var breturnEmptyTray = dr.Table.Columns.Contains("BReturnEmptyPart") && Convert.ToBoolean(dr["BReturnEmptyPart"].ToString());
                var produceDType = dr.Table.Columns.Contains("DeviceType") ? dr["DeviceType"].ToString() : "None";
                var dist = new DistStruct((DistributionType)distriType, value, stddev, shape, rate, mu, sigam, lower, upper, mode, scale);

                //Ratio Gen Part
                string ratioGenPartConf = dr.Table.Columns.Contains("RatioGenPartLst") ? dr["RatioGenPartLst"].ToString() : string.Empty;
                var isRatioGenPart = dr.Table.Columns.Contains("IsRatioGenPart") && Convert.ToBoolean(dr["IsRatioGenPart"].ToString());
                // RatioGenPartLst holds name,device,ratio entries separated by semicolons. Entries
                // with fewer than three fields are skipped, so an empty setting adds nothing.
                string[] tmp = ratioGenPartConf.Split(';');
                var ratioGenPartLst = new List<(string pname, string dname, double ratio)>();
                for (int i = 0; i < tmp.Length; i++)
                {
                    string[] tmpStr = tmp[i].Split(',');
                    if (tmpStr.Length < 3) continue;

                    ratioGenPartLst.Add((tmpStr[0], tmpStr[1], Convert.ToDouble(tmpStr[2])));

                    // Each valid entry's name and device are appended to the row's Part and
                    // DeviceType text, with commas between entries. Example: Part A, DeviceType D
                    // and the setting B,X,0.5;C,Y,0.5 give the key ("AB,C", "DX,Y").
                    if (i == tmp.Length - 1)
                    {
                        part += tmpStr[0];
                        produceDType += tmpStr[1];
                    }
                    else
                    {
                        part = part + tmpStr[0] + ",";
                        produceDType = produceDType + tmpStr[1] + ",";
                    }
                }

                var interval =
                    new PartInterval(part, startTime, dist, breturnEmptyTray, produceDType, isRatioGenPart, ratioGenPartLst,reserveType);
                // Only the first row for a given key is kept; later rows with the same combined
                // name and device type are ignored, along with their plan times.
                var key = Tuple.Create(part, produceDType);
                if (!dic.ContainsKey(key))
                {
                    interval.PlanList.AddRange(GetPlanList(id, part));
                    // The plan times are also appended to the model-wide plan list, so every
                    // source adds its plans there.
                    ModelManager.Instance.LstPlan.AddRange(interval.PlanList);
                    dic.Add(new Tuple<string, string>(part, produceDType), new Tuple<PartInterval, Time>(interval, startTime));
                }
            }
            return dic;
        }

        //! Part 정보
        private static List<DateTime> GetPlanList(uint id, string part)
        {
            // Collects the PLAN_LIST times for this source and this exact part name, which for
            // ratio-generated parts is the combined comma-joined name. Returns them in ascending
            // order, or an empty list when the table is missing.
            var nodelist = XmlDB.Instance.GetDataTablebyNodeName("PLAN_LIST");
            if (nodelist == null) return new List<DateTime>();
            var dic = new List<DateTime>();
            foreach (DataRow dr in nodelist.Rows)
            {
                var nodeId = Convert.ToUInt32(dr["SourceID"]);
                var partName = dr["Part"].ToString();
                if (nodeId != id || partName != part) continue;
                var time = DateTime.Parse(dr["Time"].ToString());
                dic.Add(time);
            }

            return dic.OrderBy(x => x).ToList();
        }

        public override void SaveNode()
        {
            base.SaveNode();
        }

        /// <summary>
        /// Adds a plan-driven entry for a part under device type "None", with no distribution and a
        /// start time of 0. The times always go into the model-wide plan list, but the dictionary
        /// entry is added only for a new key, so a second call for the same part leaves the first
        /// interval in place.
        /// </summary>
        public void SetPlan(string part, List<PartPlanRow> lst)
        {
            var interval = new PartInterval(part, 0, null, false, "None", false,
                new List<(string pname, string dname, double ratio)>(), ReserveTypeList.Plan);
            var time = new List<DateTime>();
            for (var i = 0; i < lst.Count; i++)
            {
                time.Add(DateTime.Parse(lst[i].startDate.ToString()));
            }
            interval.PlanList.AddRange(time);
            ModelManager.Instance.LstPlan.AddRange(interval.PlanList);
            var key = Tuple.Create(part, "None");
            if (!_dicPartInterval.ContainsKey(key))
            {
                _dicPartInterval.Add(key, new Tuple<PartInterval, Time>(interval, 0));
            }
        }

        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);
            switch (port.PortType)
            {
                case (int)UserPortCase.GEN_PART:
                    {
                        // Reads the parameters stored by RegGenEvent. part_cnt already holds the
                        // next occurrence index, so passing it back to RegGenEvent schedules the
                        // following generation.
                        var scenarioIdx = (int)((Dictionary<string, object>)port.Params)[_strScenarioIdx];
                        var partCnt = (int)((Dictionary<string, object>)port.Params)[_strPartCnt];
                        var scenario = _lstPartScenario[scenarioIdx];

                        // Parts are generated before the next generation event is scheduled.
                        GenPartbyScenario(simTime, scenario);

                        RegGenEvent(scenario, scenarioIdx, partCnt);
                    }
                    break;
                case (int)UserPortCase.REST_STATE_START:
                    // _isRest marks the rest window. The START and END events schedule each other,
                    // so once the cycle starts it repeats for the whole run.
                    _isRest = true;
                    SimPort _event = new SimPort((int)UserPortCase.REST_STATE_END);
                    EvtCalendar.AddEvent(simTime + RestIntervalTime, this, _event);
                    break;
                case (int)UserPortCase.REST_STATE_END:
                    _isRest = false;
                    SimPort _event1 = new SimPort((int)UserPortCase.REST_STATE_START);
                    EvtCalendar.AddEvent(simTime + RestStartTime, this, _event1);
                    break;
                case (int)UserPortCase.PROCESSING_SAVE:
                    {
                        // Rescheduled before saving, so the hourly cycle continues for every
                        // source, even though processingSave records nothing for a source that
                        // does not own the snapshots.
                        SimPort processingSaveEvent = new SimPort((int)UserPortCase.PROCESSING_SAVE);
                        EvtCalendar.AddEvent(simTime + 3600, this, processingSaveEvent);
                        processingSave();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 소스별 유입 량 표시
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="port"></param>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            // Handles parts returned to this node. A non-empty returned part is sent back as ENTER
            // to the node it came from, but only when that node is one of this node's out-links.
            base.ExternalFunction(simTime, port);

            switch (port.PortType)
            {
                case (int)UserPortCase.RETURN_PART:
                    {
                        var part = port.Object as Part;

                        // 제품이 비었는지 확인
                        if (part.IsEmpty)
                        {
                            // Empty returned parts are ignored and are not counted in inputNum.
                            return;
                        }

                        var _event = new SimPort((int)UserPortCase.ENTER, part, this);
                        // 하나만 백업된 링크가 있고 또 입력이 계속 들어 오는 경우 출력이 될 수 없는 상황에서 무한루프가 계속 돌아가게 됨. (095 기준 1_2 모델)
                        // 첫 유입 후 유입 자재 발생 간격보다 출력 시간(=인입 후 출력까지 걸리는 시간)이 더 커야함.

                        // 입력 port 노드와 출력 port 노드가, 연결 되어 있는지 확인 
                        if (OutLinkNodes.Contains(port.FromNode))
                        {
                            port.FromNode.ExternalFunction(simTime, _event);
                        }

                        // Counted for every non-empty returned part, whether or not it was sent
                        // back.
                        InTraffic();
                    }
                    break;
            }
        }
        #endregion

        #region "SimFunction"

        /// <summary>
        /// Batch구조에 따라 Split Leg에서 Batch No 셋팅 기준이 다름
        /// </summary>
        /// <param name="part"></param>
        /// <param name="parttype"></param>
        /// <returns></returns>
        public string GetBatchNum(PartData part, Tuple<string, string> parttype)
        {
            // Picks the batch with the fewest parts so far (the first one enumerated on a tie),
            // increments its count and returns its number. Example: counts {B1: 2, B2: 1, B3: 1}
            // return B2 and raise it to 2. The parttype key must already exist, and an empty batch
            // map returns an empty string.
            if (_dicBatchNum[parttype].Count == 0)
                return "";

            var minCount = _dicBatchNum[parttype].Values.Min();
            var batchNo = _dicBatchNum[parttype].First(x => x.Value == minCount).Key;
            _dicBatchNum[parttype][batchNo]++;
            return batchNo;
        }

        public static int LoadLevel = 1;
        #endregion
        
        #region "Belt Analysis"
        public override void processingSave()
        {
            // The first source to run this claims ModelManager.sourceID. From then on only that
            // source records snapshots, so a single list holds the model-wide count.
            if (ModelManager.Instance.sourceID == -1 || ModelManager.Instance.sourceID == this.ID)
            {
                ModelManager.Instance.sourceID = (int)this.ID;

                // The count covers every Part entity in the model, not only the parts from this
                // source.
                int capa = ModelManager.Instance.SimEntities.ToList().Count(x => x.Value is Part);

                this._lstTraffic.Add(new Tuple<int, Time>(capa, SimEngine.Instance.TimeNow));
            }
        }
        public override void SaveTrafficData()
        {
            // Source에서 유입 Traffic 정보 저장
            try
            {
                // Only the owning source writes the snapshot rows, as one WIP result node named
                // after this source; the MES traffic save below runs for every source.
                if (ModelManager.Instance.sourceID == -1 || ModelManager.Instance.sourceID == this.ID)
                {
                    List<(string col, string value)> headers = new List<(string col, string value)>();
                    List<string> lstItem = new List<string>();
                    headers.Add((SimResultDBManager.TRAFFIC_LOG_COL.NAME.ToString(), this.Name));

                    foreach (var node in _lstTraffic)
                    {
                        // Each row is count^seconds, with seconds truncated to two decimals: 7
                        // parts at 3600.456 s give 7^3600.45.
                        string tmp = ($"{node.Item1}" + "^" + $"{ (Math.Floor(node.Item2.TotalSeconds * 100) / 100)}");
                        lstItem.Add(tmp);
                    }

                    if (lstItem.Count > 0)
                        XmlDB.Instance.InsertNodeWithChildren(headers, SimResultDBManager.RESULT_TABLE_TYPE.WIP.ToString(), lstItem);
                }

                //Part In
                FactoryManager.Instance.MES.SaveTrafficData();
            }
            catch (Exception ee)
            {
                // Errors are printed and rethrown, unlike the log-and-continue handlers elsewhere
                // in this class.
                Console.WriteLine(ee);
                throw;
            }
        }
        #endregion
        #region "Battery Line Function"
        /// <summary>
        /// 시나리오 기반 Part 생성
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="pgs"></param>
        private Part GenPartbyScenario(Time simTime, PartGenerationScenario pgs)
        {
            // Builds BundleCount parts of the root type, each with its configured children, stacks
            // them and registers the bottom one as entered. Example: BundleCount 3 creates P0, P1
            // and P2 with P0 above P1 above P2, so P2 is entered and GetChain yields P2, P1, P0
            // for the generation alarms. BundleCount must be at least 1, because the stack walk
            // reads parent.
            var pName = pgs.RootPartName;
            Part parent = null;
            for (var i = 0; i < pgs.BundleCount; i++)
            {
                var p = new Part(pName);

                // Size comes from the part detail table by root name, with Width, Depth and Height
                // mapped to X, Y and Z; the name must be present in that table.
                var partSize = ModelManager.Instance._dicPartDetail[pName].Size;
                p.Size = new PVector3(partSize.Width, partSize.Depth, partSize.Height);
                p.SetCurNode(this);

                ModelManager.Instance.AddEntityWith3D(p, p.Name, PosVec3, -1);
                ModelManager.Instance.AddAniObj(p);

                SetPartChildren(p, pgs.InitialChildren);

                // Each new part goes below the previous one, so the first part made is the top of
                // the stack.
                if (i > 0)
                {
                    p.AbovePart = parent;
                    parent.BelowPart = p;
                }
                parent = p;
            }
            // Walks down to the lowest part. Only that part goes into EnteredEntities, and the
            // rest are reached through AbovePart.
            while (parent.BelowPart != null)
            {
                parent = parent.BelowPart;
            }
            EnteredEntities.Add(parent);

            foreach (var part in GetChain(parent))
            {
                FactoryManager.Instance.MES.AlarmGenPart(simTime, this, part, false, 0);
            }
            return parent;
        }

        /// <summary>
        /// Creates Quantity copies of each configured child, gives each the parent's size, fills
        /// its own children recursively, then adds it to the parent's LstPart. For one child config
        /// with Quantity 2 that has its own child with Quantity 3, the parent gets 2 children and 6
        /// grandchildren.
        /// </summary>
        private void SetPartChildren(Part part, List<ChildPartConfig> lsg)
        {
            foreach (var cpc in lsg)
            {
                for (var i = 0; i < cpc.Quantity; i++)
                {
                    var newPart = new Part(cpc.PartName);
                    newPart.SetCurNode(this);
                    ModelManager.Instance.AddEntityWith3D(newPart, newPart.Name, PosVec3, -1);
                    ModelManager.Instance.AddAniObj(newPart);

                    newPart.Size = part.Size;
                    SetPartChildren(newPart, cpc.Children);

                    // Part 추가.
                    part.LstPart.Add(newPart);

                }
            }
        }

        /// <summary>
        /// Returns the given part followed by every part above it, from bottom to top; a part with
        /// no AbovePart gives a one-item list.
        /// </summary>
        private List<Part> GetChain(Part root)
        {
            var lstReturn = new List<Part>();
            var p = root;
            while (p != null)
            {
                lstReturn.Add(p);
                p = p.AbovePart;
            }

            return lstReturn;
        }


        #endregion
    }
}
