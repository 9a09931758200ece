/*
 * Models a machine node that can fail and be repaired, and sets aside its in-flight events while
 * it is down. StartFailure saves the remaining time of each event in _curEvt, removes it from the
 * calendar, and schedules an FB_FAILURE event after a duration from BaseUtill.SetDist(distMttr).
 * CompleteRepair clears the failure, schedules the next FB_MTBF event from DistMttf and closes the
 * failure record. IsReserve then reschedules the set-aside events using their saved remaining
 * time. LstUtil keeps a timeline of typed (start, end) intervals that feeds the down-time and
 * utilization figures. InitializeNode must run first, because it supplies the calendar that every
 * scheduling call uses.
 */
namespace Jalvatia.Model.Base
{
    using Simulation.Engine;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Time = Simulation.Engine.Time;

    public class Machine : TXNode
    {
        private bool isFailure;
        private bool _useMTBF;
        private DistStruct distMttf;
        private DistStruct distMttr;

        #region Record Info
        /// <summary>
        /// Each entry is (type, start, end). An entry whose start equals its end is still open:
        /// StartFailure creates a FAILURE entry with both set to the current time, and
        /// EndRecoredUtil fills in the end later.
        /// </summary>
        List<Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>> _lstUtil = new List<Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>>();
        private uint _equipDownCnt;
        private uint _equipUpCnt;
        /// <summary>
        /// Set by StartFailure. EndRecoredUtil subtracts it from the current time to add a finished
        /// failure's length to _sumDownTime.
        /// </summary>
        private Time _downStartTime;
        private double _sumDownTime;

        public List<Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>> LstUtil
        {
            get
            {
                return _lstUtil;
            }
            set
            {
                _lstUtil = value;
            }
        }

        public uint EquipDownCnt
        {
            get
            {
                return _equipDownCnt;
            }
            set
            {
                _equipDownCnt = value;
            }
        }

        public uint EquipUpCnt
        {
            get
            {
                return _equipUpCnt;
            }
            set
            {
                _equipUpCnt = value;
            }
        }

        public double SumDownTime
        {
            get
            {
                double temp = _sumDownTime;
                // Adds a failure that is still running to the closed total without changing
                // _sumDownTime. For example, if the last entry is an open FAILURE that started at
                // 100 s and the clock reads 160 s, 60 seconds are added to the returned value.
                if (LstUtil.Count > 0)
                {
                    if(LstUtil.Last().Item1.Equals(SimResultDBManager.EQP_UTIL_TYPE.FAILURE) && LstUtil.Last().Item2 == LstUtil.Last().Item3)
                    {
                        temp += (SimEngine.Instance.TimeNow - LstUtil.Last().Item2).TotalSeconds;
                    }
                }
                return temp;
            }
            set
            {
                _sumDownTime = value;
            }
        }
        #endregion

        #region Property

        #region Simulation Node Info +
        /// <summary>
        /// Machine의 고장 유무를 나타내는 상태 변수
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        public bool IsFailure { get => isFailure; set => isFailure = value; }

        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        public bool UseMTBF { get => _useMTBF; set => _useMTBF = value; }

        /// <summary>
        /// MTTF distribution 정보
        /// </summary>
        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        [DisplayName(" MTTF 분포")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public DistStruct DistMttf { get => distMttf; set => distMttf = value; }

        /// <summary>
        /// MTTR distribution 정보
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Browsable(true)]
        [ReadOnly(true)]
        [Category("Simulation Node Info +")]
        [DisplayName(" MTTR 분포")]
        public DistStruct DistMttr { get => distMttr; set => distMttr = value; }
        #endregion 
        #endregion

        public Machine(uint id, string name) : base(id, name) { }

        /// <summary>
        /// Resets the up/down counters and the down-time sum and stores the calendar. StartFailure,
        /// AddEvt, SetMTBF and CompleteRepair all schedule through EvtCalendar, so this must run
        /// before any of them.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            this._equipUpCnt = 0;
            this._equipDownCnt = 0;
            this._sumDownTime = 0;
            this.EvtCalendar = evtCal;

        }

        /// <summary>
        /// A failed machine refuses entry on every port; the port argument is not looked at.
        /// </summary>
        public override bool IsEnter(SimPort port = null)
        {
            if (isFailure)
            {
                return false;
            }
            return true;
        }

        #region Failure
        /// <summary>
        /// 기계가 고장 났을 때 실행한다. failure 상태임을 표시하고, 진행 중이던 이벤트를 보류한 뒤
        /// MTTR이 지난 시점에 failure 종료 이벤트를 등록한다.
        /// </summary>
        /// <param name="simTime"></param>
        public void StartFailure(Time simTime)
        {
            IsFailure = true;

            // Closes a running processing interval at the failure time, so processing and failure
            // intervals don't overlap in LstUtil.
            if (LstUtil.Count>0 && LstUtil.Last().Item1 == SimResultDBManager.EQP_UTIL_TYPE.PROCESSING)
            {
                EndRecoredUtil();
            }

            EquipDownCnt++;
            Time mttr = (Time)BaseUtill.SetDist(distMttr);
            SimPort port;

            // 이벤트가 실행되고 있는 노드라면 잠시 멈추고 시간을 저장해야 한다.
            #region processing 기계인 경우 done이벤트를 일단 끄고 기다림
            if (_curEvt.Count != 0)
            {
                // Loops over a copy because entries are removed from _curEvt inside the loop,
                // which would break enumeration of the live dictionary. Each set-aside event keeps
                // its remaining time under its ID: an event due at 500 with a failure at 420
                // stores 80. Setting aside a second event with the same ID makes Add throw.
                foreach (var evt in new Dictionary<SimPort, Event>(_curEvt))
                {
                    _restTime.Add(evt.Value.ID, (evt.Value.Time - simTime)); // 실행되던 이벤트의 남은 시간 용도
                    _reservedEvt.Add(evt.Value); // 실행되던 이벤트 스택에 일단 쌓는 용도

                    RemoveCurEvt(evt.Value);
                    _curEvt.Remove(evt.Key); // 실행되던 이벤트의 SimPort 용도
                }
            }
            #endregion
            
            _mtbfLog = SimResultDBManager.EQP_MTBF_TYPE.DOWN;
            _downStartTime = simTime;

            // Failure 종료 이벤트에 대한 SimPort선언 및 이벤트 발생
            port = new SimPort(FB_SIGNAL.FB_FAILURE, this);
            // Schedules the repair-completion event on an FB_FAILURE port, at the failure time
            // plus the MTTR duration.
            EvtCalendar.AddEvent(simTime + mttr, this, port);
            SetUtilLog(SimResultDBManager.EQP_UTIL_TYPE.FAILURE);
            // Opens a FAILURE entry with start equal to end, which SumDownTime and EndRecoredUtil
            // treat as ongoing.
            StartRecoredUtil(SimResultDBManager.EQP_UTIL_TYPE.FAILURE, SimEngine.Instance.TimeNow, SimEngine.Instance.TimeNow);
        }

        private Dictionary<uint, Simulation.Engine.Time> _restTime = new Dictionary<uint, Simulation.Engine.Time>();
        public Dictionary<uint, Simulation.Engine.Time> RestTime => _restTime;
        
        private SimResultDBManager.EQP_MTBF_TYPE _mtbfLog = SimResultDBManager.EQP_MTBF_TYPE.NONE;
        
        private void RemoveCurEvt(Event evt)
        {
            // The calendar groups events into 10-unit time slots, so an event at 125 sits in slot
            // floor(125/10) = 12. The loop scans that slot from the end and removes only the first
            // entry that matches node ID, time and port type.
            int idx = (int)(Math.Floor((float)((float)evt.Time / 10))); // 이벤트 스케줄 시간 10초 이벤트슬롯보정
            for (int i = EvtCalendar.DicEvt[idx].Count - 1; i >= 0; i--)
            {
                if (EvtCalendar.DicEvt[idx][i].NodeCore.ID == evt.NodeCore.ID &&
                    EvtCalendar.DicEvt[idx][i].Time == evt.Time &&
                    EvtCalendar.DicEvt[idx][i].Port.PortType == evt.Port.PortType )
                {
                    EvtCalendar.DicEvt[idx].RemoveAt(i);
                    break;
                }
            }
        }

        private List<Event> _reservedEvt = new List<Event>();
        public List<Event> ReservedEvt => _reservedEvt;
        private Dictionary<SimPort, Event> _curEvt = new Dictionary<SimPort, Event>();
        
        public Dictionary<SimPort, Event> CurEvt => _curEvt;
        protected SimResultDBManager.EQP_UTIL_TYPE _curUtilLog = SimResultDBManager.EQP_UTIL_TYPE.IDLE;
        public SimResultDBManager.EQP_UTIL_TYPE CurUtilLog { get => _curUtilLog; set => _curUtilLog = value; }

        protected void SetUtilLog(SimResultDBManager.EQP_UTIL_TYPE type)
        {
            _curUtilLog = type;
        }

        /// <summary>
        /// Does the same scheduling as the first steps of CompleteRepair, but from the current
        /// clock, and it neither updates the counters nor closes a record.
        /// </summary>
        private void SetMTBF()
        {
            IsFailure = false;
            SimPort port = new SimPort(FB_SIGNAL.FB_MTBF, this);
            EvtCalendar.AddEvent(SimEngine.Instance.TimeNow + (Time)BaseUtill.SetDist(distMttf), this, port);
        }


        public void StartRecoredUtil(SimResultDBManager.EQP_UTIL_TYPE utilType, Time st, Time et)
        {
            LstUtil.Add(new Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>(utilType, st, et));
        }

        /// <summary>
        /// Stores the calendar event returned by AddEvent2 under its port, so StartFailure can find
        /// and set it aside. Dictionary.Add throws if that port already has a current event.
        /// </summary>
        public void AddEvt(Time evtTime, SimPort port)
        {
            _curEvt.Add(port, EvtCalendar.AddEvent2(evtTime, this, port));
        }

        /// <summary>
        /// Needs a non-empty LstUtil, because Last() throws on an empty list. Closing a FAILURE
        /// entry also switches the util log back to IDLE and adds the failure's length to
        /// _sumDownTime. Whatever its type, the last entry then gets the current time as its end.
        /// </summary>
        public void EndRecoredUtil()
        {
            if(LstUtil.Last().Item1.Equals(SimResultDBManager.EQP_UTIL_TYPE.FAILURE))
            {
                SetUtilLog(SimResultDBManager.EQP_UTIL_TYPE.IDLE);
                _sumDownTime += (double)(SimEngine.Instance.TimeNow - _downStartTime);
            }

            LstUtil[LstUtil.Count - 1] = new Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>(LstUtil.Last().Item1, LstUtil.Last().Item2, SimEngine.Instance.TimeNow);
            
            // Totals are in minutes per type. Each share is that total divided by the elapsed
            // simulation minutes, times 100, rounded to two decimals: 30 processing minutes at a
            // clock of 120 minutes gives 25.
            double totalProcessTime = LstUtil.FindAll(x => x.Item1 == SimResultDBManager.EQP_UTIL_TYPE.PROCESSING).Sum(x => (x.Item3 - x.Item2).TotalMinutes);
            double totalFailureTime = LstUtil.FindAll(x => x.Item1 == SimResultDBManager.EQP_UTIL_TYPE.FAILURE).Sum(x => (x.Item3 - x.Item2).TotalMinutes);
            double totalIdleTime = LstUtil.FindAll(x => x.Item1 == SimResultDBManager.EQP_UTIL_TYPE.IDLE).Sum(x => (x.Item3 - x.Item2).TotalMinutes);

            double a1 = Math.Round(((double)(totalProcessTime / (SimEngine.Instance.TimeNow).TotalMinutes) * 100), 2);
            double a2 = Math.Round(((double)(totalFailureTime / (SimEngine.Instance.TimeNow).TotalMinutes) * 100), 2);
            double a3 = Math.Round(((double)(totalIdleTime / (SimEngine.Instance.TimeNow).TotalMinutes) * 100), 2);
            double a4 = Math.Round(100 - (a1 + a2) + a3, 2);         
        }

        /// <summary>
        /// Failure_start 이벤트를 받았었던 Machine 노드가 이벤트 Scheduler에서 mttr 시간이 지나 failure_end에 대한 이벤트를 호출받았을 때 그 이벤트에서 실행되는 함수
        /// </summary>
        /// <param name="simTime"></param>
        public virtual void CompleteRepair(Time simTime)
        {
            // Schedules the next failure before closing the record, so the machine is up with its
            // FB_MTBF event already queued. Set-aside events are not restored here; IsReserve
            // restores them.
            IsFailure = false;
            SimPort port = new SimPort(FB_SIGNAL.FB_MTBF, this);
            EvtCalendar.AddEvent(simTime + (Time)BaseUtill.SetDist(DistMttf), this, port);

            EquipUpCnt++;
            _mtbfLog = SimResultDBManager.EQP_MTBF_TYPE.UP;
            EndRecoredUtil();
        }

        /// <summary>
        /// Re-adds each set-aside event at simTime plus its saved remaining time: one set aside
        /// with 80 left and restored at 900 fires at 980. The saved time and the reserved entry are
        /// removed as each event is restored. Returns true only if at least one event was pending.
        /// </summary>
        protected bool IsReserve(Time simTime)
        {
            bool isRes = false;
            if (_reservedEvt.Count != 0)
            {
                // Loops over a copy because _reservedEvt is shrunk inside the loop.
                foreach (var evt in new List<Event>(_reservedEvt))
                {
                    AddEvt(simTime + _restTime[evt.ID], evt.Port);
                    _restTime.Remove(evt.ID);
                    _reservedEvt.Remove(evt);
                }
                isRes = true;
            }
            return isRes;
        }
        #endregion
    }
}
