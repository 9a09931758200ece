/*
 * Models a station in a discrete-event simulation that holds one part at a time for a fixed
 * processing time and then hands the part back to the line of the conveyor station linked in front
 * of it. During initialization it finds a buffer conveyor and subscribes to that conveyor's output
 * event. Each departure there re-checks whether the node can accept work and, if it can, alerts
 * the MES. When UseMTBF is set, scheduled SETMTBF_FUNC and FAILURE_FUNC events alternate failure
 * and repair. Each state change updates a display colour and a list of utilization intervals, and
 * a self-rescheduling 1800-unit event snapshots in/out counts for later export as traffic data.
 */
using MathNet.Numerics.Distributions;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using THREE;

namespace Jalvatia.Model.Base
{
    public class IROCV :TXNode
    {
        /// <summary>
        /// Lowest and highest values of parts present plus parts listed as incoming by the MES, as
        /// observed by CheckClaimCnt.
        /// </summary>
        public int MinClaimCnt { get; set; }
        public int MaxClaimCnt { get; set; }

        private Time _processingTime;
        private Conveyor _bufferConv;
        protected Dictionary<uint, List<KeyValuePair<DateTime, DateTime>>> _dicTraffic;
        /// <summary>
        /// IsEnter admits a part only when this is zero, so in practice it is 0 or 1.
        /// </summary>
        public int CurPartCnt { get { return EnteredEntities.Count; } }

        private int _trayCount;
        private int _importBufferCapa;
        /// <summary>
        /// Zero means InitializeNode searches upstream for the buffer conveyor instead of looking
        /// it up by ID.
        /// </summary>
        private uint _bufferConvID;
        private string _dispachingblockName = string.Empty;

        private int _mttf;
        private int _mttr;
        protected bool _useMTBF;
        protected bool _isFailure;
        private DistStruct distMttf;
        private DistStruct distMttr;
        private DistStruct _timeDistStruct;

        private Color _color = new Color(0, 0, 1);
        private SimResultDBManager.EQP_UTIL_TYPE _curUtilLog;
        /// <summary>
        /// Each entry is (state, start, end); an entry whose start equals its end is still open and
        /// is closed by EndRecoredUtil.
        /// </summary>
        private List<Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>> _lstUtil = new List<Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>>();

        private SimResultDBManager.EQP_MTBF_TYPE _mtbfLog;

        private int inputNum;
        private int outputNum;
        /// <summary>
        /// One entry per snapshot window: parts entered, parts left, and the time the snapshot was
        /// taken.
        /// </summary>
        protected List<Tuple<int, int, Time>> _lstTraffic;
        public static int LoadLevel = 4;
        private uint _equipDownCnt;
        private uint _equipUpCnt;
        private double _sumDownTime;

        private bool _needColorUpdate;
        /// <summary>
        /// IDs of parts reserved for this node; its size is compared with ImportBufferCapa in
        /// canImportPart, and a part's ID is removed when it leaves.
        /// </summary>
        private List<uint> _lstReservedPart;

        public List<uint> LstReservedPart { get => _lstReservedPart; set => _lstReservedPart = value; }
        public bool NeedColorUpdate { get => _needColorUpdate; set => _needColorUpdate = value; }

        [Browsable(false), ReadOnly(true), TypeConverter(typeof(TimeStringConverter)), Category("Simulation Node Info")]
        public Time ProcessingTime { get => _processingTime; set => _processingTime = value; }
        public string DispatchingBlockName { get => _dispachingblockName; set => _dispachingblockName = value; }
        /// <summary>
        /// 트레이 적재 가능 수량
        /// </summary>
        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public int ImportBufferCapa { get => _importBufferCapa; set => _importBufferCapa = value; }
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]
        public bool UseMTBF { get => _useMTBF; set => _useMTBF = value; }
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +"), DisplayName(" MTTF 분포"), TypeConverter(typeof(ExpandableObjectConverter))]
        public DistStruct DistMttf { get => distMttf; set => distMttf = value; }
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +"), DisplayName(" MTTR 분포"), TypeConverter(typeof(ExpandableObjectConverter))]
        public DistStruct DistMttr { get => distMttr; set => distMttr = value; }
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]
        public DistStruct TimeDist { get => _timeDistStruct; set => _timeDistStruct = value; }
        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public bool IsFailure { get => _isFailure; set => _isFailure = value; }


        public SimResultDBManager.EQP_MTBF_TYPE MTBF_LOG { get => _mtbfLog; set => _mtbfLog = value; }
        public SimResultDBManager.EQP_UTIL_TYPE CurUtilLog { get => _curUtilLog; set => _curUtilLog = value; }
        public Color EqpColor { get => _color; set => _color = value; }
        public uint EquipDownCnt { get => _equipDownCnt; set => _equipDownCnt = value; }
        public uint EquipUpCnt { get => _equipUpCnt; set => _equipUpCnt = value; }
        public double SumDownTime { get => _sumDownTime; set => _sumDownTime = value; }

        /// <summary>
        /// Input Rocv
        /// </summary>
        public IROCV(uint id, string name) : base(id, name)
        {
            this._trayCount = 0;
            _lstReservedPart = new List<uint>();
            // Default reservation capacity, which LoadNode_xml overwrites when the
            // _importBufferCapa column is present.
            ImportBufferCapa = 4;
            this.EqpColor = new Color(0, 0, 0);
            _lstTraffic = new List<Tuple<int, int, Time>>();
        }

        public override void InitializeColor()
        {
            EqpColor = new Color(0, 0, 0);
        }
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);

            _lstUtil = new List<Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>>();
            _mtbfLog = SimResultDBManager.EQP_MTBF_TYPE.NONE;
            EquipUpCnt = 0;
            EquipDownCnt = 0;
            SumDownTime = 0;

            // Without a configured ID, it starts at the first inbound ConveyorStation, takes the
            // first inbound conveyor of its line, and then walks upstream while the first inbound
            // node is still a Conveyor. This needs at least one inbound node at each step, because
            // First throws on an empty sequence.
            if (this._bufferConvID == 0)
            {

                var conv = InLinkNodes.First() as ConveyorStation;
                Conveyor conv2 = conv.Line.InLinkNodes.First() as Conveyor;

                while (conv2.InLinkNodes.Count > 0 && conv2.InLinkNodes.First() is Conveyor)
                {
                    conv2 = conv2.InLinkNodes.First() as Conveyor;
                }

                this._bufferConv = conv2;

            }
            else
            {
                var bufferConv = ModelManager.Instance.SimNodes[_bufferConvID] as Conveyor;
                this._bufferConv = bufferConv;
            }

            // Every output event of the buffer conveyor now triggers CheckCanProcess through
            // CheckEvt.
            _bufferConv.OutEvt += CheckEvt;

            if (UseMTBF)
            {
                SetMTBF();
            }
            // Opens the run in the IDLE state with the matching colour, but without adding a
            // utilization interval.
            SetUtilLog(SimResultDBManager.EQP_UTIL_TYPE.IDLE);
            SimPort evt = new SimPort((int)USER_EVENT_TYPE.INPUT_MAIN_PORT_SAVE);
            // The first traffic snapshot fires at 1800; each later one is scheduled by the handler
            // itself in InternalFunction.
            this.EvtCalendar.AddEvent(1800, this, evt);
        }

        void SetMTBF()
        {

            this.IsFailure = false;
            // The delay until failure is a draw from DistMttf; SETMTBF_FUNC later routes to
            // StartFailure.
            Time failureTime = SimEngine.Instance.TimeNow + (Time)BaseUtill.SetDist(DistMttf);
            SimPort evt = new SimPort((int)USER_EVENT_TYPE.SETMTBF_FUNC, this);
            this.EvtCalendar.AddEvent(SimEngine.Instance.TimeNow + failureTime, this, evt);
        }

        /// <summary>
        /// Marks the node as failed, counts the failure, and opens a FAILURE interval starting now.
        /// It then schedules FAILURE_FUNC after a DistMttr draw, so CompleteRepair runs when the
        /// repair time ends.
        /// </summary>
        public void StartFailure(Time simTime)
        {
            this.IsFailure = true;
            EquipDownCnt++;
            _mtbfLog = SimResultDBManager.EQP_MTBF_TYPE.NONE;
            SetUtilLog(SimResultDBManager.EQP_UTIL_TYPE.FAILURE);
            StartRecoredUtil(SimResultDBManager.EQP_UTIL_TYPE.FAILURE, SimEngine.Instance.TimeNow, SimEngine.Instance.TimeNow);
            SimPort evt = new SimPort((int)USER_EVENT_TYPE.FAILURE_FUNC, this);
            this.EvtCalendar.AddEvent(simTime + (Time)BaseUtill.SetDist(DistMttr), this, evt);
        }

        public void CompleteRepair(Time simTime)
        {
            this.IsFailure = false;
            _mtbfLog = SimResultDBManager.EQP_MTBF_TYPE.UP;
            Time failureTime = SimEngine.Instance.TimeNow + (Time)BaseUtill.SetDist(DistMttf);
            // Adds the time elapsed since the start of the latest FAILURE interval; for example, a
            // failure opened at 500 and repaired at 620 adds 120 seconds.
            SumDownTime += (SimEngine.Instance.TimeNow - _lstUtil.Last(u => u.Item1.Equals(SimResultDBManager.EQP_UTIL_TYPE.FAILURE)).Item2).TotalSeconds;
            SetUtilLog(SimResultDBManager.EQP_UTIL_TYPE.PROCESSING);
            SimPort evt = new SimPort((int)USER_EVENT_TYPE.SETMTBF_FUNC, this);
            // Schedules the next failure, so failure and repair keep alternating for the rest of
            // the run.
            this.EvtCalendar.AddEvent(failureTime, this, evt);
            // Closes the most recent interval at the current time; if that interval is the failure
            // interval, the state and colour end as IDLE.
            EndRecoredUtil();
            // A repaired node may have capacity again, so the MES is alerted if canImportPart now
            // holds.
            CheckCanProcess(simTime);
        }

        /// <summary>
        /// Only occupancy is checked here; failure state and reservations are handled in
        /// canImportPart.
        /// </summary>
        public override bool IsEnter(SimPort port = null)
        {
            if (EnteredEntities.Count > 0)
            {
                return false;
            }

            return true;
        }

        protected override void Enter(Time simTime, SimPort port)
        {
            base.Enter(simTime, port);
            this.RecordInObj(port.Object.ID, simTime);
            Part pallet = port.Object as Part;
            pallet.SetCurNode(this);
            // Raises the part by the node's height so that it is drawn on top of the node.
            port.Object.PosVec3 = new PVector3(PosVec3.X, PosVec3.Y, PosVec3.Z + this.Size.Z);
            // The error flag is true when the random value is even.
            pallet.IsError = FactoryManager.Instance.GetRandomValue(0, 2) % 2 == 0 ? true : false;
            FactoryManager.Instance.MES.AlarmCompleteMR(simTime, pallet, this);
            InTraffic(pallet.ID);
            SetUtilLog(SimResultDBManager.EQP_UTIL_TYPE.PROCESSING);
            StartRecoredUtil(SimResultDBManager.EQP_UTIL_TYPE.PROCESSING, SimEngine.Instance.TimeNow, SimEngine.Instance.TimeNow);
            SimPort changeState = new SimPort((int)USER_EVENT_TYPE.DEFAULT, pallet);
            // After _processingTime the DEFAULT event completes processing and sends the part on.
            this.EvtCalendar.AddEvent(simTime + _processingTime, this, changeState);
        }

        /// <summary>
        /// Maps the state to a colour: green for processing, blue for idle and red for failure.
        /// Other states keep the previous colour, and the flag tells the renderer to repaint.
        /// </summary>
        private void SetUtilLog(SimResultDBManager.EQP_UTIL_TYPE type)
        {
            _curUtilLog = type;

            if (_curUtilLog.Equals(SimResultDBManager.EQP_UTIL_TYPE.PROCESSING))
                EqpColor = new Color(0, 1, 0);
            else if (_curUtilLog.Equals(SimResultDBManager.EQP_UTIL_TYPE.IDLE))
                EqpColor = new Color(0, 0, 1);
            else if (_curUtilLog.Equals(SimResultDBManager.EQP_UTIL_TYPE.FAILURE))
                EqpColor = new Color(1, 0, 0);
            _needColorUpdate = true;
        }

        public void StartRecoredUtil(SimResultDBManager.EQP_UTIL_TYPE utilType, Time st, Time et)
        {
            _lstUtil.Add(new Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>(utilType, st, et));
        }

        public void EndRecoredUtil()
        {
            if (_curUtilLog != _lstUtil.Last().Item1)
            {
                Console.WriteLine("기록오류");
            }
            // Closing a failure interval returns the node to IDLE.
            if (_lstUtil.Last().Item1.Equals(SimResultDBManager.EQP_UTIL_TYPE.FAILURE))
            {
                SetUtilLog(SimResultDBManager.EQP_UTIL_TYPE.IDLE);
            }
            // Tuples are immutable, so the last entry is replaced with a copy that carries the
            // current time as its end.
            _lstUtil[_lstUtil.Count - 1] = new Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>(_lstUtil.Last().Item1, _lstUtil.Last().Item2, SimEngine.Instance.TimeNow);
        }

        /// <summary>
        /// Sums the closed PROCESSING intervals and counts the last entry up to now if it is still
        /// open, then divides by the current simulation time. For example, closed 0–100 plus an
        /// open last entry from 150 with now at 200 gives 150/200 = 0.75. An empty list or no
        /// processing time returns 0, which avoids the division.
        /// </summary>
        public double GetUtilization()
        {
            double UtilDuration = 0;

            for (int i = 0; i < _lstUtil.Count; i++)
            {
                if (_lstUtil[i].Item1.Equals(SimResultDBManager.EQP_UTIL_TYPE.PROCESSING))
                {
                    if (_lstUtil[i].Item2 != _lstUtil[i].Item3)
                    {
                        UtilDuration += (_lstUtil[i].Item3 - _lstUtil[i].Item2).TotalSeconds;
                    }
                    else if (_lstUtil[i].Item2 == _lstUtil[i].Item3 && i == _lstUtil.Count - 1)
                    {
                        UtilDuration += (SimEngine.Instance.TimeNow - _lstUtil[i].Item2).TotalSeconds;
                    }
                }
            }

            if (UtilDuration != 0)
                return (UtilDuration / (double)SimEngine.Instance.TimeNow);
            else
                return 0;
        }

        protected override void Leave(Time simTime, SimPort port)
        {
            base.Leave(simTime, port);

            this.RecordOutObj(port.Object.ID, simTime);
            Part pallet = port.Object as Part;

            // Output counting, freeing the reservation and the capacity re-check run only when the
            // node is empty after the part leaves.
            if (this.EnteredEntities.Count == 0)
            {
                OutTraffic(pallet.ID);
                _lstReservedPart.Remove(pallet.ID);
                CheckCanProcess(SimEngine.Instance.TimeNow);
            }
        }

        private void InTraffic(uint partID)
        {
            inputNum++;
        }
        private void OutTraffic(uint partID)
        {
            outputNum++;
        }
        public override void UpdateAnimationPos()
        {
            base.UpdateAnimationPos();
        }
        public override void RecordInObj(uint id, Time simTime)
        {
            base.RecordInObj(id, simTime);

            // Keeps the peak number of parts held at once.
            if (MaxInCnt < EnteredEntities.Count)
            {
                MaxInCnt = (uint)EnteredEntities.Count;
            }
        }
        /// <summary>
        /// Dispatches the node's own scheduled events: processing done, failure start, repair done
        /// and the periodic traffic snapshot.
        /// </summary>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);
            switch (port.PortType)
            {
                case (int)USER_EVENT_TYPE.DEFAULT:
                    {
                        Part part = port.Object as Part;
                        FactoryManager.Instance.MES.AlarmCompleteProcess(simTime, part);

                        // The interval is closed only if the last entry is PROCESSING, because a
                        // failure interval may have been opened during processing.
                        if (_lstUtil.Last().Item1.Equals(SimResultDBManager.EQP_UTIL_TYPE.PROCESSING))
                            EndRecoredUtil();
                        SetUtilLog(SimResultDBManager.EQP_UTIL_TYPE.IDLE);
                        // The part goes to the Line of the first inbound ConveyorStation, the same
                        // station used when the buffer conveyor is searched.
                        SimPort sp2 = new SimPort(0, part, this);
                        (this.InLinkNodes.First() as ConveyorStation).Line.ExternalFunction(simTime, sp2); // 스테이션 뒤의 컨베이어로
                    }
                    break;
                case (int)USER_EVENT_TYPE.SETMTBF_FUNC:
                    this.StartFailure(simTime);
                    break;
                case (int)USER_EVENT_TYPE.FAILURE_FUNC:
                    this.CompleteRepair(simTime);
                    break;
                case (int)USER_EVENT_TYPE.INPUT_MAIN_PORT_SAVE:

                    // The next snapshot is scheduled before this one is taken, so snapshots repeat
                    // every 1800 units.
                    SimPort evt = new SimPort((int)USER_EVENT_TYPE.INPUT_MAIN_PORT_SAVE);
                    this.EvtCalendar.AddEvent(simTime + 1800, this, evt);

                    processingSave();
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// A failed node accepts nothing; otherwise it accepts while the reserved parts are fewer
        /// than ImportBufferCapa, so with the default of 4 the fifth reservation is refused.
        /// </summary>
        public bool canImportPart()
        {
            if (_isFailure)
                return false;

            if (_lstReservedPart.Count < ImportBufferCapa)
            {
                return true;
            }
            else
                return false;
        }

        public void CheckCanProcess(Time simTime)
        {
            if (canImportPart())
            {
                FactoryManager.Instance.MES.AlarmCanProcess(simTime, this);
            }
        }

        /// <summary>
        /// Runs inside the buffer conveyor's event raise; exceptions are logged here rather than
        /// propagated into the conveyor.
        /// </summary>
        private void CheckEvt(object sender, EventArgs e)
        {
            try
            {
                CheckCanProcess(SimEngine.Instance.TimeNow);
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        public virtual void CheckClaimCnt()
        {

            // Indexing the MES dictionary throws if it has no entry for this node's ID.
            int claimCnt = FactoryManager.Instance.MES.DicIROCVCommingNum[ID].Count;
            // For example, 1 part inside and 3 incoming compare the value 4 against both stored
            // bounds.
            if (MinClaimCnt >= CurPartCnt + claimCnt)
                MinClaimCnt = CurPartCnt + claimCnt;

            if (MaxClaimCnt <= CurPartCnt + claimCnt)
                MaxClaimCnt = CurPartCnt + claimCnt;
        }



        #region Import / Export
        /// <summary>
        /// Builds one node per XML row and registers it with the ModelManager. Columns for the
        /// buffer conveyor ID, capacity, failure flag and colour are optional. An exception on any
        /// row stops the rows after it and is logged.
        /// </summary>
        public static void LoadNode_xml()
        {
            try
            {
                DataTable nodeDt = XmlDB.Instance.GetDataTablebyNodeName(nameof(IROCV));
                if (nodeDt == null) return;

                foreach (DataRow r in nodeDt.Rows)
                {
                    string name = r["_name"].ToString();
                    uint key = Convert.ToUInt32(r["_id"]);
                    int pTime = Convert.ToInt32(r["processingTime"]);
                    string nodeLayer = r["Node_Layer"].ToString();
                    // The position is a comma-separated x,y,z string taken from CurrentPoint when
                    // that column exists and from Position otherwise.
                    string[] currentPos = Convert.ToString(nodeDt.Columns.Contains("CurrentPoint") ? r["CurrentPoint"] : r["Position"]).Split(','); // 편집기 배치는 Position
                    double x = Convert.ToDouble(currentPos[0]);
                    double y = Convert.ToDouble(currentPos[1]);
                    double z = Convert.ToDouble(currentPos[2]);
                    var lift = new IROCV(key, name);
                    lift.ProcessingTime = pTime;


                    if (nodeDt.Columns.Contains("_bufferConvID"))
                        lift._bufferConvID = Convert.ToUInt32(r["_bufferConvID"]);
                    if (nodeDt.Columns.Contains("_importBufferCapa"))
                        lift._importBufferCapa = Convert.ToInt32(r["_importBufferCapa"]);
                    if (nodeDt.Columns.Contains("_bAvailableMtbf"))
                        lift._useMTBF = Convert.ToBoolean(r["_bAvailableMtbf"].ToString());

                    string strCcolor = nodeDt.Columns.Contains("Color") ? r["Color"].ToString() : string.Empty;
                    lift.MeshColor = BaseUtill.ConvertStringToColor(strCcolor);

                    // The node is added before its position and layer are set.
                    ModelManager.Instance.AddNode(lift);
                    lift.PosVec3 = new PVector3(x, y, z);

                    lift.LayerName = r["Node_Layer"].ToString();
                    // The layer name must also parse as an integer, or the exception ends the
                    // load.
                    lift.Layer = Convert.ToInt32(r["Node_Layer"].ToString());

                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Appends the counts for the window that just ended and resets them, so each entry covers
        /// only one window.
        /// </summary>
        public override void processingSave()
        {
            _lstTraffic.Add(new Tuple<int, int, Time>(inputNum, outputNum, SimEngine.Instance.TimeNow));
            inputNum = 0;
            outputNum = 0;
        }
        /// <summary>
        /// Writes each snapshot as "in^out^seconds", with seconds floored to two decimals; for
        /// example 3, 2 and 1800.456 give "3^2^1800.45". Nothing is written when there are no
        /// snapshots. Errors are printed and then rethrown to the caller.
        /// </summary>
        public override void SaveTrafficData()
        {
            try
            {
                List<ValueTuple<string, string>> nodeOption = new List<ValueTuple<string, string>>();
                List<string> trafficData = new List<string>();
                nodeOption.Add(new(SimResultDBManager.TRAFFIC_LOG_COL.NAME.ToString(), this.Name));
                foreach (var item in _lstTraffic)
                {
                    string traf = string.Empty;

                    traf += item.Item1.ToString() + "^";
                    traf += item.Item2.ToString() + "^";
                    traf += (Math.Floor(item.Item3.TotalSeconds * 100) / 100).ToString();

                    trafficData.Add(traf);
                }
                if (trafficData.Count > 0)
                    XmlDB.Instance.InsertNodeWithChildren(nodeOption, SimResultDBManager.RESULT_TABLE_TYPE.EQP.ToString(), trafficData);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }
        #endregion
    }

}
