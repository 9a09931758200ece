/*
 * Runs one stocker crane on one rail: it assigns rack slots to incoming parts, picks one or two
 * commands for the crane, and steps the crane through pickup and drop-off as the nodes report
 * back. The constructor wires the rail, crane, stations and rack buffers to this controller and
 * builds the buffer list and the zone map that rack selection uses. Dispatch pulls filtered
 * assignable commands into _lstSelectedCmd and assigns the first one. The crane then runs through
 * AddLoadingCommand, AlarmCompleteLoad, ArriveCrane4Unload and AlarmCompleteUnload, and the last
 * of these frees the crane and dispatches again once no selected command is left. Twin-fork
 * conveyor pickups are paired through _dicWaitLoadingConv and a timeout event, and occupancy
 * statistics are recorded as parts arrive.
 */
using Logger;
using Newtonsoft.Json;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using static Jalvatia.Model.Base.ConsoleManager;
using Clock = Simulation.Engine.Time;
using Timer = System.Timers.Timer;

namespace Jalvatia.Model.Base
{
    public partial class SCS : VSubCS
    {
        #region 변수 및 프로퍼티

        /// <summary>
        /// Copied from the crane in the constructor; when true, conveyor pickups are paired through
        /// _dicWaitLoadingConv and a second command is sought for rack pickups.
        /// </summary>
        private bool _isTwinFork;

        /// <summary>
        /// Set by the Stocker setter from the stocker's settings; when true, GetEmptyRack uses
        /// GetSyncRack, which treats a rack as holding up to two parts that should leave together.
        /// </summary>
        private bool _isDoubleDeep;
        private DOUBLEDEEP_TYPE _syncMethod;
        /// <summary>
        /// Largest leave-time gap CheckSyncParts accepts for two parts to share a double-deep rack.
        /// </summary>
        private Clock _syncDiffTime;
        /// <summary>
        /// Starts false in the constructor; while it is false, Ori_DispatchCommands takes the head
        /// of the assignable list instead of calling SelectFirstCmd, and SelectSecondCmd skips its
        /// clear-or-reorder step.
        /// </summary>
        private bool _isTwinExit;

        public List<Tuple<Clock, int>> LstLoadUtil => _lstLoadUtil;
        /// <summary>
        /// Every RackBuffer linked from a rail station, each added once; capacity, occupancy and
        /// rack-search code all iterate this list.
        /// </summary>
        private List<RackBuffer> _lstBuffer;
        /// <summary>
        /// Keyed by a rack's ZonePType text, which may list several part names separated by commas;
        /// lookups find a zone by searching the keys for the part name as a substring.
        /// </summary>
        private Dictionary<string, List<RackBuffer>> _dicZoneBuffer;

        private Stocker _stocker;
        private StockerRail _rail;
        /// <summary>
        /// Time series of (time, total stored parts): seeded with (now, 0) in InitializeNode and
        /// appended by UpdateLoadUtil on every rack arrival.
        /// </summary>
        private List<Tuple<Clock, int>> _lstLoadUtil;
        private Dictionary<string, List<Tuple<Clock, int>>> _dicLoadUtil_Zone;
        public Dictionary<string, List<Tuple<Clock, int>>> DicLoadUtil_Zone => _dicLoadUtil_Zone;
        /// <summary>
        /// Key is the ID of the conveyor holding a first-fork pickup; the value holds the first
        /// command ID, the time it was queued, the partner command ID (0 until the partner is
        /// queued) and the timeout event (null once the partner has arrived).
        /// </summary>
        private Dictionary<uint, Tuple<uint, Clock, uint, Simulation.Engine.Event>> _dicWaitLoadingConv;

        /// <summary>
        /// Holds the second command of a pair when an unload starts with two commands selected;
        /// AlarmCompleteUnload removes the last command of a pair once it finishes.
        /// </summary>
        private Dictionary<VCommand, bool> _dicTwinedCmd = new Dictionary<VCommand, bool>();
        /// <summary>
        /// How long a first-fork conveyor command is held back waiting for its partner;
        /// GetAssignableCommand hides it for this long, and the WAIT_LOADING_FIRST_FORK event fires
        /// at the end of the window.
        /// </summary>
        private Clock _waitTime;
        public Clock WaitTime
        {
            get
            {
                return _waitTime;
            }
            set
            {
                _waitTime = value;
            }
        }

        /// <summary>
        /// Commands the crane is handling now, at most two (twin fork or double deep). Item2
        /// becomes true when loading starts and Item3 when the crane reaches the unload node. Index
        /// 0 is the command the crane serves first.
        /// </summary>
        private List<Tuple<VCommand, bool, bool>> _lstSelectedCmd;

        public uint OutPartCnt
        {
            get;
            set;
        }

        /// <summary>
        /// Number of parts currently stored, summed over the EnteredEntities of every buffer.
        /// </summary>
        public uint CurPartCnt
        {
            get
            {
                uint cnt = 0;

                foreach (RackBuffer buf in LstBuffer)
                    cnt += (uint)buf.EnteredEntities.Count;

                return cnt;
            }
        }
        /// <summary>
        /// Total slot capacity of all buffers; together with CurPartCnt it gives the figures
        /// Utilization reports.
        /// </summary>
        public uint AllCapa
        {
            get
            {
                uint capa = 0;

                for (int i = 0; i < LstBuffer.Count; i++)
                    capa += (uint)LstBuffer[i].Capa;

                return capa;
            }
        }
        /// <summary>
        /// Sums each rack's accumulated stay time and out count under PART_TYPE.NONE and returns
        /// the mean stay, also handing back both totals through the ref arguments. For example,
        /// racks with sums 300 and 400 and counts 2 and 3 give 700 / 5 = 140. Returns 0 when
        /// nothing has left a rack.
        /// </summary>
        public double AgvStayTime(ref double sumTime, ref uint cnt)
        {
            sumTime = 0;
            cnt = 0;

            for(int i=0;i< this.Stocker.LstRack.Count; i++)
            {
                sumTime += this.Stocker.LstRack[i].DicSumStayTime[PART_TYPE.NONE];
                cnt += this.Stocker.LstRack[i].DicOutCnt[PART_TYPE.NONE];
            }

            if (cnt == 0)
                return 0;

            return sumTime / cnt;
        }
        /// <summary>
        /// Returns the occupied fraction together with the occupied and total slot counts, for
        /// example 3 parts in 12 slots gives (0.25, 3, 12). With no buffers the double division 0/0
        /// yields NaN rather than throwing.
        /// </summary>
        public Tuple<double, int, int> Utilization       // %, 사용중 랙 수, 전체 랙 수
        {
            get
            {
                int cap = 0;
                int occup = 0;

                for (int i = 0; i < LstBuffer.Count; i++)
                {
                    cap += LstBuffer[i].Capa;
                    occup += LstBuffer[i].EnteredEntities.Count;
                }

                return new Tuple<double, int, int>((double)occup / (double)cap, occup, cap);
            }
        }

        /// <summary>
        /// Same calculation as Utilization, done once per zone in the dictionary's enumeration
        /// order; a zone with zero total capacity reports NaN as its ratio.
        /// </summary>
        public List<KeyValuePair<string, Tuple<double, int, int>>> ZoneUtil
        {
            get
            {
                List<KeyValuePair<string, Tuple<double, int, int>>> LstZaoneUtil = new List<KeyValuePair<string, Tuple<double, int, int>>>();
                foreach (KeyValuePair<string, List<RackBuffer>> zoneBuffer in _dicZoneBuffer)
                {

                    int cap = 0;
                    int occup = 0;

                    for (int i = 0; i < zoneBuffer.Value.Count; i++)
                    {
                        cap += zoneBuffer.Value[i].Capa;
                        occup += zoneBuffer.Value[i].EnteredEntities.Count;
                    }

                    LstZaoneUtil.Add(new KeyValuePair<string, Tuple<double, int, int>>(zoneBuffer.Key, new Tuple<double, int, int>((double)occup / (double)cap, occup, cap)));
                }

                return LstZaoneUtil;
            }
        }
        /// <summary>
        /// Smallest stored-plus-incoming part count seen by CheckClaimCnt; InitializeNode resets it
        /// to uint.MaxValue so that the first check sets it.
        /// </summary>
        public uint MinClaimCnt
        {
            get;
            set;
        }
        /// <summary>
        /// Largest stored-plus-incoming part count seen by CheckClaimCnt; InitializeNode resets it
        /// to 0.
        /// </summary>
        public uint MaxClaimCnt
        {
            get;
            set;
        }
        public List<Tuple<VCommand, bool, bool>> LstSelectedCmd
        {
            get
            {
                return _lstSelectedCmd;
            }
            set
            {
                _lstSelectedCmd = value;
            }
        }
        public List<RackBuffer> LstBuffer
        {
            get
            {
                return _lstBuffer;
            }
        }
        /// <summary>
        /// The constructor adds the rail's crane as the first vehicle, so this resolves to it;
        /// First throws if no vehicle has been added yet.
        /// </summary>
        public StockerCrane Crane
        {
            get
            {
                return _lstVehicle.First() as StockerCrane;
            }
        }
        public StockerRail Rail
        {
            get
            {
                return _rail;
            }
            set
            {
                _rail = value;
            }
        }
        public bool IsTwinFork
        {
            get
            {
                return _isTwinFork;
            }
            set
            {
                _isTwinFork = value;
            }
        }
        public bool IsTwinExit
        {
            get
            {
                return _isTwinExit;
            }
        }
        /// <summary>
        /// Setting the stocker copies its double-deep mode, sync method and sync gap, then records
        /// claim counts; CurPartCnt reads LstBuffer, so the buffer list must already exist when
        /// this setter runs.
        /// </summary>
        public Stocker Stocker
        {
            get
            {
                return _stocker;
            }
            set
            {
                _stocker = value;
                _isDoubleDeep = _stocker.IsDoubleDeep ? true : false;
                _syncMethod = _stocker.DoubleDeepType;
                _syncDiffTime = _stocker.SyncDiffTime;

                CheckClaimCnt();
            }
        }
        public bool IsDoubleDeep
        {
            get
            {
                return _isDoubleDeep;
            }
            set
            {
                this._isDoubleDeep = value;
            }
        }
        public Dictionary<string, List<RackBuffer>> DicZoneBuffer
        {
            get
            {
                return this._dicZoneBuffer;
            }
            set
            {
                this._dicZoneBuffer = value;
            }
        }
        #endregion

        #region SCS 초기화

        /// <summary>
        /// Order matters here: the crane must be in LstVehicle before Crane is read, buffers must
        /// be generated and indexed before the station loop collects them, and the Stocker setter
        /// needs _lstBuffer already created.
        /// </summary>
        public SCS(MCS mcs, StockerRail rail) : base(mcs)
        {
            // Default hold time; it is replaced a few lines below by the crane's TwinWaitTime.
            _waitTime = 180;
            _dicWaitLoadingConv = new Dictionary<uint, Tuple<uint, Clock, uint, Simulation.Engine.Event>>();

            _lstBuffer = new List<RackBuffer>();
            _lstSelectedCmd = new List<Tuple<VCommand, bool, bool>>();
            _isTwinExit = false;
            _dicZoneBuffer = new Dictionary<string, List<RackBuffer>>();

            // Points the rail, its end points, the crane and the stocker back at this controller
            // so that their callbacks reach it.
            rail.CS = this;
            rail.StartPoint.CS = this;
            rail.EndPoint.CS = this;
            rail.Crane.CS = this;
            rail.ConnectedStocker.CS = this;
            LstVehicle.Add(rail.Crane);
            WaitTime = rail.Crane.TwinWaitTime;

            Rail = rail;
            Stocker = rail.ConnectedStocker;
            IsTwinFork = rail.Crane.IsTwinFork;

            // The crane starts out ready; AssignCommand removes it from this list and
            // AlarmCompleteUnload puts it back.
            LstReadyVehicle.Add(rail.Crane);
            // Starts an empty list of parts heading for this stocker, replacing any list already
            // stored for the same stocker ID; CheckClaimCnt and CheckCanProcess read it.
            FactoryManager.Instance.MES.DicSTKCommingParts[Stocker.ID] = new List<Part>(); // 스토커로 오는 부품 (CheckCanProcess)

            // Only stations with RackIDText get buffers, built for each stocker rack whose ID text
            // occurs within that station's RackIDText.
            foreach (StockerRailStation st in rail.LineStations.OfType<StockerRailStation>().Where(x => x.RackIDText != null)) // 정거장이 맡은 랙 (RackIDText) 의 버퍼
                foreach (StockerRack rack in Stocker.LstRack.Where(x => st.RackIDText.Contains(x.ID.ToString())))
                    RackBuffer.GenBuffer(st, rack);
            // Sets each buffer's (side, floor, position) index before the loop below hands rb.Idx
            // to AddZone.
            InitRackBufferIdx();

            // Clears the stocker's zone map; once AddZone accepts a rack, the stocker and this
            // controller refer to the same dictionary instance.
            Stocker.DicZoneBuffer = new Dictionary<string, List<RackBuffer>>();
            for (int i = 0; i < rail.LineStations.Count; i++)
            {
                Station st = rail.LineStations[i];
                st.CS = this;
                LstLineStation.Add(st);

                // Each station's out-links are either rack buffers, which join LstBuffer and the
                // zone map, or output conveyor stations, whose line OutEvt triggers a dispatch.
                for (int j = 0; j < st.OutLinkNodes.Count; j++)
                {
                    SimNode node = st.OutLinkNodes[j];
                    if (node is RackBuffer)
                    {
                        RackBuffer rb = node as RackBuffer;
                        rb.CS = this;

                        // A buffer reachable from more than one station is still listed once.
                        if (!LstBuffer.Contains(node))
                            LstBuffer.Add(node as RackBuffer);

                        AddZone(this, rb.Idx.Item1, rb.Idx.Item2, rb.Idx.Item3, rb);
                    }
                    else if (node is ConveyorStation port) // 출고 컨베이어 : 비면 기다리던 출고 명령을 (OutAlarmEvt)
                        port.Line.OutEvt += OutAlarmEvt;
                }
            }
            // Source text of a rack-search method with the same signature as Ori_GetEmptyRack;
            // GetEmptyRack calls ScriptFunction_GetEmptyRack in place of Ori_GetEmptyRack when
            // that delegate is set and script mode is on.
            ScriptCode_GetEmptyRack = @"
            using Logger;
            using Jalvatia.Geometry;
            using Jalvatia.Model.Base;
            using Simulation.Engine;
            using System;
            using System.Collections.Generic;
            using System.Linq;
            
            using static Jalvatia.Model.Base.ConsoleManager;
        
            /// <summary>
        /// 해당 Stocker의 빈 rack 찾는 함수
        /// </summary>
        /// <param name=""part"">빈랙 요청 파트</param>
        /// <param name=""dicZoneBuffer"">존별 랙</param>
        /// <param name=""lstBuffer"">랙 리스트</param>
        /// <returns>빈랙</returns>
            public RackBuffer Ori_GetEmptyRack(Part part, Dictionary<string, List<RackBuffer>> dicZoneBuffer, List<RackBuffer> lstBuffer)
            {
                //파트 타입
                string pType = part.Name;
                //파트 타입에 해당하는 zone
                string zone = dicZoneBuffer.Keys.ToList().Find(x => x.Contains(pType));
                //파트 타입에 해당하는 zone이 있는 경우
                if (zone != null)
                {
                    foreach (RackBuffer rb in dicZoneBuffer[zone])
                    {
                        if (rb.IsEmpty())
                        {
                            rb.IsReserved = true;
                            rb.AddReservedPart(part);

                            return rb;
                        }
                    }
                }
                //파트 타입에 해당하는 zone이 없고, 다른 zone은 존재하는 경우
                else if (dicZoneBuffer.Count > 0 && zone == null)
                {
                    var bufferlst = lstBuffer.FindAll(x => string.IsNullOrEmpty(x.ZonePType));

                    foreach (RackBuffer rb in bufferlst)
                    {
                        if (rb.IsEmpty())
                        {
                            rb.IsReserved = true;
                            rb.AddReservedPart(part);

                            return rb;
                        }
                    }
                }
                //zone이 모두 없는 경우
                else if (dicZoneBuffer.Count == 0)
                {
                    List<int> lst = new List<int>();
                    for (int i = 0; i < lstBuffer.Count; i++)
                        lst.Add(i);
                    while (true)
                    {
                        if (lst.Count == 0)
                            break;

                        int index = FactoryManager.Instance.GetRandomValue(0, lstBuffer.Count);

                        if (lst.Contains(index))
                        {
                            lst.Remove(index);
                            if (lstBuffer[index].IsEmpty() && (lstBuffer[index].PartTypeList.First().Contains(""ALL"") || string.IsNullOrEmpty(lstBuffer[index].ZonePType) || (lstBuffer[index].PartTypeList.Contains(pType))))
                            {
                                lstBuffer[index].IsReserved = true;
                                lstBuffer[index].AddReservedPart(part);

                                return lstBuffer[index];
                            }
                        }
                    }
                }
                return null;
            }
            ";

            // Source text of a dispatch method called through ScriptFunction_DispatchCommands in
            // script mode. When LastExitMag is set, it keeps only Tray commands whose ParentID
            // matches that magazine before selecting commands.
            ScriptCode_DispatchCommands = @"
            using Logger;
            using Jalvatia.Geometry;
            using Jalvatia.Model.Base;
            using Simulation.Engine;
            using System;
            using System.Collections.Generic;
            using System.Linq;
            
            using static Jalvatia.Model.Base.ConsoleManager;

            public void Ori_DispatchCommands(Time simTime, SCS scs)
            {
                List<VCommand> lstAssignableCommand = scs.GetAssignableCommand(simTime);

                if (scs.LastExitMag != null) // tray 기반이고 같은 메거진 tray 나가야 하는 경우
                {
                    for (int i = lstAssignableCommand.Count - 1; i >= 0; i--)
                    {
                        if (lstAssignableCommand[i].Part is Tray && (lstAssignableCommand[i].Part as Tray).ParentID == scs.LastExitMag.ID)
                            continue;
                        else
                            lstAssignableCommand.RemoveAt(i);
                    }
                }

                if (lstAssignableCommand.Count == 0)
                    return;

                StockerCrane crane = scs.Stocker.Crane;

                if (!crane.IsBusy)
                {
                    VCommand firstCmd = scs.IsTwinFork ? scs.SelectFirstCmd(lstAssignableCommand) : lstAssignableCommand.First();

                    if (firstCmd == null)
                        return;

                    scs.LstSelectedCmd.Add(new Tuple<VCommand, bool, bool>(firstCmd, false, false));
                    if (scs.IsTwinFork && !scs.IsDoubleDeep)
                    {
                        if (firstCmd.LoadNode is RackBuffer)
                            scs.SelectSecondCmd(simTime, lstAssignableCommand);

                        if (scs.IsTwinFork && scs.LstSelectedCmd.Count == 0)
                            return;
                    }

                    if (firstCmd.UnloadNode is Conveyor)
                    {
                        Conveyor firstConv = firstCmd.UnloadNode as Conveyor;
                        firstConv.IsOccupied = true;

                        if (scs.IsDoubleDeep)
                        {
                            foreach (VCommand secCmd in lstAssignableCommand)
                            {
                                if (firstCmd.Id != secCmd.Id && secCmd.LoadNode.ID == firstCmd.LoadNode.ID)
                                {
                                    scs.LstSelectedCmd.Add(new Tuple<VCommand, bool, bool>(secCmd, false, false));
                                    break;
                                }
                            }
                        }
                    }
                    else if (firstCmd.UnloadNode is StockerInOutPort)
                    {
                        if (firstCmd.UnloadNode is StockerInOutPort)
                            (firstCmd.UnloadNode as StockerInOutPort).IsOccupied = true;
                    }
                    scs.AssignCommand(simTime, scs.LstSelectedCmd.First().Item1, crane);
                }
                else
                {
                    if (scs.IsDoubleDeep && scs.LstSelectedCmd.Count == 1 && scs.LstSelectedCmd.First().Item1.LoadNode is RackBuffer)
                    {
                        for (int i = 0; i < lstAssignableCommand.Count; i++)
                        {
                            if (lstAssignableCommand[i].LoadNode.ID == scs.LstSelectedCmd.First().Item1.LoadNode.ID)//같은 랙 나머지 파트 빼야하는 경우 판단
                            {
                                scs.LstSelectedCmd.Add(new Tuple<VCommand, bool, bool>(lstAssignableCommand[i], false, false));

                                if (scs.Crane.EnteredEntities.Count == 1)
                                {
                                    scs.AssignCommand(simTime, scs.LstSelectedCmd[1].Item1, crane);
                                }
                                break;
                            }
                        }
                    }
                    return;
                }
            }
            ";
            

        }

        /// <summary>
        /// Adds the rack to the zone named by its ZonePType, but only when the stocker's size
        /// settings contain an entry for that part; other racks stay out of every zone. Adding the
        /// same rack twice has no effect.
        /// </summary>
        private void AddZone(SCS cs, bool bLeft, int x, int y, RackBuffer rack)
        {
            if (cs.Stocker.LstSizeSetting.Find(a => a.Part == rack.ZonePType) == null)
                return;

            if (!cs.DicZoneBuffer.ContainsKey(rack.ZonePType))
                cs.DicZoneBuffer.Add(rack.ZonePType, new List<RackBuffer>());

            var list = rack.ZonePType.Split(',').ToList();

            if (!cs.DicZoneBuffer[rack.ZonePType].Contains(rack))
                cs.DicZoneBuffer[rack.ZonePType].Add(rack);

            // Keeps the stocker's zone map pointing at this controller's dictionary, so both see
            // later additions.
            cs.Stocker.DicZoneBuffer = cs.DicZoneBuffer;

        }
        /// <summary>
        /// Resets the run statistics. Each load series starts with (now, 0) so that it has a first
        /// point before any arrival. Zone series are created from the current zone map, which is
        /// also where UpdateLoadUtil looks up its keys.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);

            // Sentinel values, so the first CheckClaimCnt sets both bounds to the current count.
            MinClaimCnt = uint.MaxValue;
            MaxClaimCnt = 0;

            _lstLoadUtil = new List<Tuple<Clock, int>>();
            _lstLoadUtil.Add(new Tuple<Clock, int>(SimEngine.Instance.TimeNow, 0));

            _dicLoadUtil_Zone = new Dictionary<string, List<Tuple<Clock, int>>>();
            foreach (KeyValuePair<string, List<RackBuffer>> pair in _dicZoneBuffer)
            {
                _dicLoadUtil_Zone.Add(pair.Key, new List<Tuple<Clock, int>>());
                _dicLoadUtil_Zone[pair.Key].Add(new Tuple<Clock, int>(SimEngine.Instance.TimeNow, 0));
            }

            CheckClaimCnt();
        }
        /// <summary>
        /// Gives each rack buffer an index of (left side, floor, position). The rail's station list
        /// is sorted in place by Length, and floor is the 1-based rank of a station among stations
        /// with racks. Position is the 1-based rank of the rack's Z among the distinct heights at
        /// that station. For example, heights {0, 1.2, 2.4} give a rack at Z 1.2 position 2.
        /// </summary>
        private void InitRackBufferIdx()
        {
            PVector3 vec = Rail.Direction;
            // Sorting here also fixes the order in which the constructor later adds stations to
            // LstLineStation.
            Rail.LineStations.Sort(
                delegate (Station p1, Station p2)
                {
                    return p1.Length.CompareTo(p2.Length);
                });
            int floor = 0;
            for (int i = 0; i < Rail.LineStations.Count; i++)
            {
                if (Rail.LineStations[i].OutLinkNodes.Exists(x => x is RackBuffer)) // 포트로 링크된 정거장도 랙을 맡는다 (편집기)
                {
                    floor++;

                    List<double> height = new List<double>();
                    for (int j = 0; j < Rail.LineStations[i].OutLinkNodes.Count; j++)
                    {
                        if (Rail.LineStations[i].OutLinkNodes[j] is RackBuffer)
                        {
                            RackBuffer rb = Rail.LineStations[i].OutLinkNodes[j] as RackBuffer;
                            if (!height.Contains(rb.PosVec3.Z))
                                height.Add(rb.PosVec3.Z);
                        }
                    }
                    height.Sort();
                    //Default_Height에 랙 생성 시 빼준 Height 값 더해서 rack의 실제 위치 구함 (height : 층, i : 비교대상인 rack의 층)
                    double bottom = Stocker.LstRack.First().Default_Height;
                    for (int j = 0; j < Rail.LineStations[i].OutLinkNodes.Count; j++)
                    {
                        if (Rail.LineStations[i].OutLinkNodes[j] is RackBuffer)
                        {
                            RackBuffer rb = Rail.LineStations[i].OutLinkNodes[j] as RackBuffer;

                            // A rack counts as left when it lies on the positive side of the rail
                            // direction taken from the start point; a rack on the line or to the
                            // right gets false.
                            bool bLeft = GetPointPosition(new PVector2(vec.X, vec.Y), new PVector2(Rail.StartPoint.PosVec3.X, Rail.StartPoint.PosVec3.Y), new PVector2(rb.PosVec3.X, rb.PosVec3.Y)) == 1;
                            PVector3 start = Rail.StartPoint.PosVec3;

                            var position = 1;
                            // The loop always stops, because this rack's Z was added to height
                            // above; position ends at the index of that Z plus one.
                            while (true)
                            {
                                if (height[position - 1] == rb.PosVec3.Z)
                                    break;
                                position++;
                            }

                            rb.SetIdx(bLeft, floor, position);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sign of the 2D cross product of dir and (point − start). With dir (1,0) and start (0,0),
        /// point (0,2) gives 1·2 − 0·0 = 2, so 1 (left); (0,−2) gives −1; a point on the line gives
        /// 0.
        /// </summary>
        private int GetPointPosition(PVector2 dir, PVector2 start, PVector2 point)
        {
            double position = dir.X * (point.Y - start.Y) - dir.Y * (point.X - start.X);
            if (position > 0)
                return 1;
            if (position < 0)
                return -1;
            return 0;
        }

        #endregion

        #region 동작문

        /// <summary>
        /// WAIT_LOADING_FIRST_FORK is the timeout scheduled in AddQueuedCommand. When it fires, the
        /// wait window has passed, so GetAssignableCommand no longer hides the first-fork command
        /// and it can be dispatched alone. Exceptions are logged and not rethrown.
        /// </summary>
        public override void InternalFunction(Clock simTime, SimPort port)
        {
            try
            {
                base.InternalFunction(simTime, port);

                switch (port.PortType)
                {
                    case (int)Port.CS_INPUT:
                        break;
                    case (int)Port.WAIT_LOADING_FIRST_FORK:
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
        /// An OUTSIL_INDICATION signal retries dispatch; errors are logged and do not reach the
        /// caller.
        /// </summary>
        public override void ExternalFunction(Clock simTime, SimPort port)
        {
            try
            {
                base.ExternalFunction(simTime, port);

                switch (port.PortType)
                {
                    case (int)Port.OUTSIL_INDICATION:
                        DispatchCommands(simTime);
                        break;
                }
            }
            catch ( Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }
        /// <summary>
        /// Tracks the range of stored plus incoming parts. For example, 5 stored and 3 incoming
        /// gives 8: a MinClaimCnt of 10 drops to 8 and a MaxClaimCnt of 6 rises to 8. The incoming
        /// count is taken as 0 when the stocker has no incoming list yet.
        /// </summary>
        public void CheckClaimCnt()
        {
            uint cnt = 0;
            if (FactoryManager.Instance.MES.DicSTKCommingParts.ContainsKey(Stocker.ID))
                cnt = (uint)FactoryManager.Instance.MES.DicSTKCommingParts[Stocker.ID].Count;

            if (MinClaimCnt >= CurPartCnt + cnt)
                MinClaimCnt = CurPartCnt + cnt;
            if (MaxClaimCnt <= CurPartCnt + cnt)
                MaxClaimCnt = CurPartCnt + cnt;
        }
        /// <summary>
        /// Uses the base list because the override below drops commands with no UnloadNode. Each
        /// such command is given a reserved empty rack and ends at that rack's first in-link
        /// station; a command with no free rack keeps a null target and is retried on the next
        /// call.
        /// </summary>
        public void CheckWaitParts(Clock simTime)
        {
            List<VCommand> waitCmd = base.GetAssignableCommand(simTime).FindAll(x => x.UnloadNode == null);
            foreach (VCommand cmd in waitCmd)
            {
                RackBuffer buf = GetEmptyRack(cmd.Part);
                if (buf != null)
                {
                    cmd.UnloadNode = buf;
                    cmd.EndNode = cmd.EndStation = buf.InLinkNodes.First() as Station; // EndStation : COMMAND_LOG 의 TO_STATION
                }
            }
        }
        /// <summary>
        /// Forwards only real arrivals; the twin-fork second move calls this with a null part, and
        /// nothing is reported for it.
        /// </summary>
        public void AlarmArriveEntity(Clock simTime, StockerRailStation fromStation, Part part, TXNode loadNode)        // loadNode : rail to station, stocker conveyor, shuttle
        {
            if (part != null)        // loadNode == null => 트윈 포크 할 때 두 번째로 이동하는 포크
                (Mcs as MCS_GARDETRA).AlarmArriveEntity(simTime, this, fromStation, part, loadNode, false);
        }
        #endregion


        #region Assgin 관련

        /// <summary>
        /// Reserves and returns a rack for the part, or returns null. Double-deep stockers ignore
        /// zones and scripts and use GetSyncRack. Otherwise the script function runs when script
        /// mode is on and a delegate is set, and Ori_GetEmptyRack runs in all other cases.
        /// </summary>
        public RackBuffer GetEmptyRack(Part part)       //자동창고에서 사용할 버퍼를 찾는 함수
        {
            string pType = part.Name;

            if (_isDoubleDeep)
            {
                RackBuffer availableBuf = GetSyncRack(part);
                if (availableBuf == null)
                {
                    Console.WriteLine("여유 랙 없음~!! in GetEmptyRack Func. in SCS.cs");          // Debug Line
                    return null;
                }

                availableBuf.IsReserved = true;
                availableBuf.AddReservedPart(part);

                return availableBuf;
            }

            if (ScriptFunction_GetEmptyRack != null && ModelManager.Instance.IsScriptMode)
            {
                return ScriptFunction_GetEmptyRack(part, _dicZoneBuffer, _lstBuffer);
            }
            else
            {
                return Ori_GetEmptyRack(part, _dicZoneBuffer, _lstBuffer);
            }
        }

        /// <summary>
        /// Three cases, chosen by zones. If a zone key contains the part name, a random empty rack
        /// of that zone is reserved, falling back to a random rack with no zone when the zone has
        /// no empty rack. If zones exist but none match, only racks with no zone are tried. With no
        /// zones at all, any empty rack that accepts the part type is tried at random. Returns null
        /// when nothing fits.
        /// </summary>
        public RackBuffer Ori_GetEmptyRack(Part part, Dictionary<string, List<RackBuffer>> dicZoneBuffer, List<RackBuffer> lstBuffer)
        {
            //파트 타입
            string pType = part.Name;
            //파트 타입에 해당하는 zone
            string zone = dicZoneBuffer.Keys.ToList().Find(x => x.Contains(pType));
            //파트 타입에 해당하는 zone이 있는 경우
            if (zone != null)
            {
                // The instance DicZoneBuffer supplies this list, not the dicZoneBuffer argument;
                // GetEmptyRack passes that same dictionary.
                var rackList = DicZoneBuffer[zone].FindAll(x=>x.IsEmpty());

                if (rackList.Count > 0)
                {
                    // Racks are drawn at random and removed from the candidate list as they are
                    // drawn, so each one is tried once.
                    while (rackList.Count > 0)
                    {
                        int index = FactoryManager.Instance.GetRandomValue(0, rackList.Count);

                        RackBuffer randomRack = rackList[index]; // 먼저 요소를 가져옵니다.
                        rackList.RemoveAt(index); // 해당 인덱스의 요소를 제거합니다

                        if (randomRack.IsEmpty())
                        {
                            randomRack.IsReserved = true;
                            randomRack.AddReservedPart(part);

                            return randomRack;
                        }
                    }
                    
                }
                else
                {
                    var rackList2 = lstBuffer.FindAll(x => string.IsNullOrEmpty(x.ZonePType));

                    if (rackList2.Count > 0)
                    {
                        while (rackList2.Count > 0)
                        {
                            int index = FactoryManager.Instance.GetRandomValue(0, rackList2.Count);

                            RackBuffer randomRack = rackList2[index]; // 먼저 요소를 가져옵니다.
                            rackList2.RemoveAt(index); // 해당 인덱스의 요소를 제거합니다
                            if (randomRack.IsEmpty())
                            {
                                randomRack.IsReserved = true;
                                randomRack.AddReservedPart(part);

                                return randomRack;
                            }
                        }
                    }
                }
            }
            //파트 타입에 해당하는 zone이 없고, 다른 zone은 존재하는 경우
            else if (dicZoneBuffer.Count > 0 && zone == null)
            {
                // Racks whose zone belongs to other part types are never used here; only racks
                // with a null or empty ZonePType qualify.
                var list = lstBuffer.FindAll(x => string.IsNullOrEmpty(x.ZonePType));

                if (list.Count > 0)
                {
                    while (list.Count > 0)
                    {
                        int index = FactoryManager.Instance.GetRandomValue(0, list.Count);

                        RackBuffer randomRack = list[index]; // 먼저 요소를 가져옵니다.
                        list.RemoveAt(index); // 해당 인덱스의 요소를 제거합니다
                        if (randomRack.IsEmpty())
                        {
                            randomRack.IsReserved = true;
                            randomRack.AddReservedPart(part);

                            return randomRack;
                        }
                    }
                }
            }
            //zone이 모두 없는 경우
            else if (dicZoneBuffer.Count == 0)
            {
                // lst tracks untested indices. A draw that hits an index already tested is simply
                // repeated, and the loop ends once every index has been removed from lst.
                List<int> lst = new List<int>();
                for (int i = 0; i < lstBuffer.Count; i++)
                    lst.Add(i);
                while (true)
                {
                    if (lst.Count == 0)
                        break;

                    int index = FactoryManager.Instance.GetRandomValue(0, lstBuffer.Count);

                    if (lst.Contains(index))
                    {
                        lst.Remove(index);
                        // A rack qualifies when it is empty and its first PartTypeList entry
                        // contains "ALL", or it has no zone, or its PartTypeList names this part.
                        if (lstBuffer[index].IsEmpty() && (lstBuffer[index].PartTypeList.First().Contains("ALL") || string.IsNullOrEmpty(lstBuffer[index].ZonePType) || (lstBuffer[index].PartTypeList.Contains(pType))))
                        {
                            lstBuffer[index].IsReserved = true;
                            lstBuffer[index].AddReservedPart(part);

                            return lstBuffer[index];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Counts buffers holding at least one part, not the number of parts; a double-deep rack
        /// holding two parts counts once.
        /// </summary>
        public int GetOccupiedRackNumber()
        {
            int count = 0;
            foreach (RackBuffer rackBuffer in _lstBuffer)
            {
                if (!rackBuffer.IsEmpty())
                    count++;
            }
            return count;
        }
        /// <summary>
        /// Takes the vehicle off the ready list, stamps the assignment times, ensures the command
        /// is in the waiting set, links the command and vehicle both ways, points the vehicle at
        /// the start node, and then starts the move through ProcessCommand.
        /// </summary>
        public override void AssignCommand(Clock simTime, VCommand command, Vehicle vehicle)
        {
            _lstReadyVehicle.Remove(vehicle);

            command.AssignedDateTime = SimEngine.Instance.TimeNow;
            command.AssignedTime = simTime;
            if (!_dicWaitingCommand.ContainsKey(command.Id))
                AddWaitingCommand(simTime, command);

            vehicle.Command = command;
            command.GetVehicle = vehicle;
            command.ParentsName = _stocker.Name;
            vehicle.Destination = command.StartNode;
            ModelManager.Instance.VehicleCommand(command);
            ProcessCommand(simTime, command);
        }
        /// <summary>
        /// Used for the second fork of a pair. Only the command side is linked, so vehicle.Command
        /// stays on the first command and the ready list is not changed.
        /// </summary>
        private void AssignCommand4Second(Clock simTime, VCommand command, Vehicle vehicle)
        {
            command.AssignedDateTime = SimEngine.Instance.TimeNow;
            command.AssignedTime = simTime;
            if (!_dicWaitingCommand.ContainsKey(command.Id))
                AddWaitingCommand(simTime, command);

            command.GetVehicle = vehicle;

        }
        /// <summary>
        /// Marks the crane busy and sets its travel state from the pickup node type: a rack gives
        /// TO_BUFFER, and conveyors, shuttles, ports and splitters give TO_CONV. The AFTER_COMMAND
        /// port then lets the crane act on the new command.
        /// </summary>
        public override void ProcessCommand(Clock simTime, Command com)
        {
            StockerCommand com_ = com as StockerCommand;
            Crane.IsBusy = true;

            if (com_.LoadNode is RackBuffer)
                Crane.State = (int)StockerState.TO_BUFFER;
            else if (com_.LoadNode is Conveyor || com_.LoadNode is Shuttle || com_.LoadNode is StockerInOutPort || com_.LoadNode is Splitter || com_.LoadNode is Shuttle)
                Crane.State = (int)StockerState.TO_CONV;
            else
                Console.WriteLine("Error no STATE in ProcessCommand Func. in SCS.cs");          // Debug Line

            // Only for these two stocker IDs, a drop-off to an in/out port starts the port's stage
            // processing as soon as the command is taken.
            if (Stocker.ID == 108566 || Stocker.ID == 108600)
            {
                if (com_.UnloadNode is StockerInOutPort == true)
                {
                    (com_.UnloadNode as StockerInOutPort).ProcessStageCmd(simTime, com_.Part);
                }
            }

            Crane.StartWork();

            SimPort outport = new SimPort((int)Port.AFTER_COMMAND);
            Crane.ExternalFunction(simTime, outport);
        }

        /// <summary>
        /// Conveyor pickups under twin fork are paired. The command whose StartNode is the first
        /// station's first out-link is a first fork: it gets a timeout event and a wait entry. Any
        /// other conveyor command is treated as its partner: it looks up the entry of the first
        /// out-link conveyor, cancels the timeout, records its own ID and dispatches. Queuing a
        /// partner first throws KeyNotFoundException, and a second first fork on the same conveyor
        /// throws on Add.
        /// </summary>
        public override void AddQueuedCommand(Clock simTime, VCommand command)
        {
            base.AddQueuedCommand(simTime, command);
            if (command.LoadNode is Conveyor)
            {
                Conveyor conv = command.LoadNode as Conveyor;

                ModelManager.Instance.VehicleCommand(command);

                if (_isTwinFork)
                {
                    if (conv.LineStations.First().OutLinkNodes.Count > 0 && conv.LineStations.First().OutLinkNodes.First().ID == command.StartNode.ID)
                    {
                        SimPort port = new SimPort((int)Port.WAIT_LOADING_FIRST_FORK);
                        var tuple = EvtCalendar.AddEvent2(simTime + _waitTime, this, port);
                        _dicWaitLoadingConv.Add(conv.ID, new Tuple<uint, Clock, uint, Simulation.Engine.Event>(command.Id, simTime, 0, tuple));
                    }
                    else
                    {
                        Conveyor anotherConv = conv.OutLinkNodes.First() as Conveyor;
                        Tuple<uint, Clock, uint, Simulation.Engine.Event> tuple = _dicWaitLoadingConv[anotherConv.ID];
                        EvtCalendar.RemoveEvent(tuple.Item4);

                        _dicWaitLoadingConv[anotherConv.ID] = new Tuple<uint, Clock, uint, Simulation.Engine.Event>(tuple.Item1, tuple.Item2, command.Id, null);

                        DispatchCommands(simTime);
                    }
                }
                else
                {
                    DispatchCommands(simTime);
                }
            }
            else if (command.LoadNode is Shuttle || command.LoadNode is StockerInOutPort)
            {
                // Shuttle and in/out port pickups are not paired; under twin fork such a command
                // is queued without dispatching.
                if (_isTwinFork)
                    Console.WriteLine("ERROR : 트윈포크 사용 금지 영역");
                else
                    DispatchCommands(simTime);
            }
            else
            {
                DispatchCommands(simTime);
            }
        }
        /// <summary>
        /// Signals WAIT_TRANSFER to the pickup node before the base bookkeeping. For a conveyor
        /// pair, the second conveyor is signalled too, but only if it is already waiting for the
        /// crane, and its command also becomes transferring.
        /// </summary>
        public override void AddTransferringCommand(Clock simTime, Command command)
        {
            StockerCommand stkCmd = command as StockerCommand;
            SimPort nextPort = new SimPort((int)Port.WAIT_TRANSFER, null, (command as VCommand).GetVehicle);
            stkCmd.LoadNode.ExternalFunction(simTime, nextPort);

            base.AddTransferringCommand(simTime, command);

            if (_isTwinFork && stkCmd.LoadNode is Conveyor && _lstSelectedCmd.Count == 2)
            {
                VCommand cmd = _lstSelectedCmd[1].Item1;
                Conveyor conv = cmd.LoadNode as Conveyor;
                if (conv.IsWaitSTKCrane)
                {
                    nextPort = new SimPort((int)Port.WAIT_TRANSFER, null, (command as VCommand).GetVehicle);
                    conv.ExternalFunction(simTime, nextPort);
                    base.AddTransferringCommand(simTime, cmd);
                }
            }
        }

        /// <summary>
        /// Puts the crane in PICKUP. A rack pickup marks only the matching selected command as
        /// loading. A conveyor pickup under twin fork with a single selection first tries to add a
        /// second command, and both conveyors are set loading before the crane moves. Every
        /// selected command is then marked and passed to the base.
        /// </summary>
        public override void AddLoadingCommand(Clock simTime, VCommand command)
        {
            Crane.State = (int)StockerState.PICKUP;
            if (command.LoadNode is RackBuffer)
            {
                for (int i = 0; i < _lstSelectedCmd.Count; i++)
                {
                    if (_lstSelectedCmd[i].Item1.Id == command.Id)
                    {
                        Tuple<VCommand, bool, bool> tuple = _lstSelectedCmd[i];
                        _lstSelectedCmd[i] = new Tuple<VCommand, bool, bool>(tuple.Item1, true, false);

                        base.AddLoadingCommand(simTime, tuple.Item1);
                        return;
                    }
                }
            }
            else                                                        // Conveyor or ...
            {
                if(IsTwinFork && _lstSelectedCmd.Count == 1)
                {
                    // 마지막 명령 컨베이어에서 로딩되기 시작할 시점에 체크, 두개 pick up 시작 직후에 궤도차 자리 바뀜
                    if (_lstSelectedCmd[0].Item1.LoadNode is Conveyor)
                        (_lstSelectedCmd[0].Item1.LoadNode as Conveyor).SetLoading();

                    SelectSecondCmd(simTime);
                    if (_lstSelectedCmd.Count == 2)
                    {
                        if( _lstSelectedCmd[1].Item1.LoadNode is Conveyor)
                            (_lstSelectedCmd[1].Item1.LoadNode as Conveyor).SetLoading();

                        AssignCommand4Second(simTime, _lstSelectedCmd[1].Item1, command.GetVehicle);
                    }
                }

                for (int i = 0; i < _lstSelectedCmd.Count; i++)
                {
                    var tuple = _lstSelectedCmd[i];
                    _lstSelectedCmd[i] = new Tuple<VCommand, bool, bool>(tuple.Item1, true, false);

                    base.AddLoadingCommand(simTime, tuple.Item1);
                }
            }
        }

        /// <summary>
        /// Called when a pickup finishes. It settles which command the crane serves next: rack
        /// targets may be merged for double deep, a rack-bound command is placed first, and the
        /// crane returns for a second pickup when the pair is not yet on board. Otherwise it sets
        /// the drop-off state and sends the crane to the command's end node.
        /// </summary>
        public void AlarmCompleteLoad(Clock simTime, StockerCrane crane)
        {
            if (crane.Command.LoadNode is Conveyor)         // or shuttle
            {
                if (_isDoubleDeep)
                    DoubleDeepProcessAtImport();
                else
                {
                    // With two loaded commands and only the second bound for a rack, the list is
                    // reversed so the rack drop-off is handled first.
                    if (_lstSelectedCmd.Count == 2)
                    {
                        if (!(_lstSelectedCmd.First().Item1.UnloadNode is RackBuffer) && _lstSelectedCmd.Last().Item1.UnloadNode is RackBuffer)
                            _lstSelectedCmd.Reverse();

                        crane.Command = _lstSelectedCmd.First().Item1;
                    }
                }

                // Loading from the conveyor has finished, so the pair's wait entry is no longer
                // needed.
                CheckRemoveWaitData();
            }

            if (crane.Command.LoadNode is RackBuffer)
            {
                // A double-deep rack still holding one part returns early; dispatch's busy branch
                // later adds the command for that remaining part.
                if (_isDoubleDeep && _lstSelectedCmd.Count == 1 && crane.Command.LoadNode.EnteredEntities.Count == 1)
                    return;

                if (_isTwinFork && !_isDoubleDeep && _lstSelectedCmd.Count == 1)
                    SelectSecondCmd(simTime);
            }

            // More selected commands than parts on the crane means the second pickup is still
            // pending, so the last selected command is assigned and the crane goes to fetch it.
            if (_isTwinFork && _lstSelectedCmd.Count > Crane.EnteredEntities.Count)           // only Buffer
            {
                VCommand cmd = _lstSelectedCmd.Last().Item1;
                AssignCommand(simTime, cmd, crane);
                return;
            }

            if (crane.Command.LoadNode is Conveyor || crane.Command.LoadNode is Shuttle || crane.Command.LoadNode is StockerInOutPort)
                crane.EndLoadTime();
            else
                crane.EndLoadTime();

            // The drop-off state follows the unload node type, and the crane's destination becomes
            // the command's end node.
            if (crane.Command.UnloadNode is Conveyor || crane.Command.UnloadNode is Shuttle || crane.Command.UnloadNode is StockerInOutPort)      //To Conv
                crane.State = (int)StockerState.PUTDOWN_CONV;
            else if (crane.Command.UnloadNode is RackBuffer)        //To Vuffer
                crane.State = (int)StockerState.PUTDOWN_BUFFER;
            else
                Console.WriteLine("Error in SCS.cs~");

            crane.Destination = crane.Command.EndNode;

            SimPort outport = new SimPort((int)Port.AFTER_COMMAND);
            crane.ExternalFunction(simTime, outport);
        }

        /// <summary>
        /// For two parts loaded together on a double-deep stocker, when CheckSyncParts pairs them,
        /// both are sent to one rack. A target rack that is still empty absorbs the other command's
        /// part and the other rack's reservation is released. When neither target is empty, a fully
        /// free rack is reserved for both. A count other than one or two is only reported on the
        /// console.
        /// </summary>
        private void DoubleDeepProcessAtImport()
        {
            if (_lstSelectedCmd.Count == 1)
                return;
            else if (_lstSelectedCmd.Count == 2)
            {
                Part firstPart = _lstSelectedCmd.First().Item1.Part;
                Part secondPart = _lstSelectedCmd[1].Item1.Part;
               
                Clock diffLeaveTime = 0;
                if (CheckSyncParts(firstPart, secondPart, ref diffLeaveTime))
                {
                    if ((_lstSelectedCmd[0].Item1.UnloadNode as RackBuffer).EnteredEntities.Count == 0)
                    {
                        (_lstSelectedCmd[1].Item1.UnloadNode as RackBuffer).IsReserved = false;
                        (_lstSelectedCmd[1].Item1.UnloadNode as RackBuffer).ClearReservedPart();
                        _lstSelectedCmd[1].Item1.UnloadNode = _lstSelectedCmd[0].Item1.UnloadNode;
                        (_lstSelectedCmd[1].Item1.UnloadNode as RackBuffer).AddReservedPart(_lstSelectedCmd[1].Item1.Part);
                    }
                    else if ((_lstSelectedCmd[1].Item1.UnloadNode as RackBuffer).EnteredEntities.Count == 0)
                    {
                        (_lstSelectedCmd[0].Item1.UnloadNode as RackBuffer).IsReserved = false;
                        (_lstSelectedCmd[0].Item1.UnloadNode as RackBuffer).ClearReservedPart();
                        _lstSelectedCmd[0].Item1.UnloadNode = _lstSelectedCmd[1].Item1.UnloadNode;
                        (_lstSelectedCmd[0].Item1.UnloadNode as RackBuffer).AddReservedPart(_lstSelectedCmd[0].Item1.Part);

                    }
                    else
                    {
                        // Only a rack with no parts and no reservations can take both parts.
                        RackBuffer newBuffer = GetSyncRack(firstPart, true);
                        if (newBuffer != null)
                        {
                            (_lstSelectedCmd[0].Item1.UnloadNode as RackBuffer).IsReserved = false;
                            (_lstSelectedCmd[1].Item1.UnloadNode as RackBuffer).IsReserved = false;

                            (_lstSelectedCmd[0].Item1.UnloadNode as RackBuffer).ClearReservedPart();
                            (_lstSelectedCmd[1].Item1.UnloadNode as RackBuffer).ClearReservedPart();

                            newBuffer.IsReserved = true;
                            newBuffer.AddReservedPart(firstPart);
                            newBuffer.AddReservedPart(secondPart);
                            _lstSelectedCmd[0].Item1.UnloadNode = newBuffer;
                            _lstSelectedCmd[1].Item1.UnloadNode = newBuffer;
                        }
                        // 이 조건에 해당하는 랙 없는 경우, 2개에 다른 종류 파트가 섞이지 않아야 하기에 대기
                    }
                }
            }
            else
                Console.WriteLine("오류 AlarmCompleteLoad Func. in SCS.cs");          // Debug Line
        }

        /// <summary>
        /// Chooses a double-deep slot. A rack with one part, stored or reserved, is preferred when
        /// that part syncs with the new one, and the smallest leave-time gap wins. Otherwise the
        /// first completely free rack is used. Racks with two entries are skipped. For example,
        /// candidate gaps of 100 and 40 both within the limit select the rack with 40. With
        /// bOnlyEmptyDoubleRack set, the first free rack is returned at once.
        /// </summary>
        private RackBuffer GetSyncRack(Part part, bool bOnlyEmptyDoubleRack = false)
        {
            RackBuffer emptyDoubleRack = null;
            Clock minDiffTime = double.MaxValue;
            RackBuffer retBuffer = null;

            for (int i = 0; i < _lstBuffer.Count; i++)
            {
                RackBuffer buf = _lstBuffer[i];

                if (buf.LstReservedPart.Count + buf.EnteredEntities.Count >= 2)
                    continue;
                else if (buf.EnteredEntities.Count + buf.LstReservedPart.Count == 0 && emptyDoubleRack == null)
                {
                    emptyDoubleRack = buf;
                    if (bOnlyEmptyDoubleRack)
                        return emptyDoubleRack;
                }
                else if (!bOnlyEmptyDoubleRack && buf.EnteredEntities.Count + buf.LstReservedPart.Count == 1)
                {
                    // The rack's partner part is the stored part if there is one, otherwise the
                    // reserved part.
                    Part remainedPart = buf.EnteredEntities.Count == 0 ? buf.LstReservedPart.First() : buf.EnteredEntities.First() as Part;
                    Clock diffLeaveTime = double.MaxValue;           // 싱크물류에서 자가 가능할 만한 가장 큰 값으로

                    if (CheckSyncParts(part, remainedPart, ref diffLeaveTime))
                    {
                        if (minDiffTime > diffLeaveTime)
                        {
                            minDiffTime = diffLeaveTime;
                            retBuffer = buf;
                        }
                    }
                }
            }
            if (retBuffer != null)
            {
                return retBuffer;
            }
            else if(emptyDoubleRack != null)
            {
                return emptyDoubleRack;
            }
            return null;
        }

        /// <summary>
        /// Two parts sync when they share recipe index and batch and their expected leave times
        /// differ by less than _syncDiffTime. A part in a rack uses its LeaveTime; any other part
        /// uses now plus its MES processing time. Parts on different nodes are rejected when part_2
        /// becomes available within 1200 of now. For example, same recipe and batch with leave
        /// times 500 and 620 give a gap of 120, which passes a limit of 300.
        /// </summary>
        private bool CheckSyncParts(Part part_1, Part part_2, ref Clock diffTime)
        {
            int rp_1 = part_1.CurNode is RackBuffer ? part_1.RecipeIdx : part_1.RecipeIdx;
            int rp_2 = part_2.CurNode is RackBuffer ? part_2.RecipeIdx : part_2.RecipeIdx;

            Clock availTime_1 = part_1.CurNode is RackBuffer ? part_1.LeaveTime : SimEngine.Instance.TimeNow + (Mcs as MCS_GARDETRA).MES.GetProcessingTimeByPart(part_1);
            Clock availTime_2 = part_2.CurNode is RackBuffer ? part_2.LeaveTime : SimEngine.Instance.TimeNow + (Mcs as MCS_GARDETRA).MES.GetProcessingTimeByPart(part_2);

            // The gap is truncated to a whole number before comparison, so 120.7 counts as 120.
            diffTime = Math.Abs((int)(float)(availTime_1 - availTime_2));

            if (part_1.CurNode.ID != part_2.CurNode.ID && availTime_2 - SimEngine.Instance.TimeNow < 1200)  // 한 곳에서 20분 이내의 차이로 값이 나오는
                return false;
            
            if (rp_1 == rp_2 && part_1.Batch.Equals(part_2.Batch) && diffTime < _syncDiffTime)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Sets DROPOFF before the base bookkeeping for the unload.
        /// </summary>
        public virtual void AddUnloadingCommand(Clock simTime, VCommand command)
        {
            Crane.State = (int)StockerState.DROPOFF;
            base.AddUnloadingCommand(simTime, command);
        }
        /// <summary>
        /// Signals ARRIVE at the drop-off node and marks the command arrived. For a rack only the
        /// matching command is handled. For conveyors, every selected command is marked: the first
        /// conveyor-bound part goes onto its UnloadNode and any later one onto that conveyor's
        /// first out-link conveyor. A shuttle or port handles only the first selected command.
        /// </summary>
        public void ArriveCrane4Unload(Clock simTime, VCommand command)
        {
            if (command.UnloadNode is RackBuffer)
            {
                SimPort outport = new SimPort((int)Port.ARRIVE, command.Part, Crane);

                command.UnloadNode.ExternalFunction(simTime, outport);      // unloadnonde(buffer)를 통해서 페이스가 올라가기에..
                for (int i=0; i < _lstSelectedCmd.Count; i++)
                {
                    VCommand cmd = _lstSelectedCmd[i].Item1;
                    if (command.Id == cmd.Id)
                    {
                        Tuple<VCommand, bool, bool> tuple = _lstSelectedCmd[i];
                        _lstSelectedCmd[i] = new Tuple<VCommand, bool, bool>(tuple.Item1, true, true);

                        return;
                    }
                }
            }
            else                                                        // Conveyor or ...)
            {
                if (command.UnloadNode is Conveyor)
                {
                    bool isFirst = true;
                    for (int i = 0; i < _lstSelectedCmd.Count; i++)
                    {
                        VCommand tmpCmd = _lstSelectedCmd[i].Item1;
                        SimPort outport = new SimPort((int)Port.ARRIVE, tmpCmd.Part, Crane);

                        // Inserting the ARRIVE port at index 0 lets this drop-off be handled ahead
                        // of parts already queued at the conveyor, and clearing IsOccupied lets
                        // the conveyor accept it.
                        if (tmpCmd.UnloadNode is Conveyor)         // 항상 가장 먼저 로딩된 것과 첫 번째 컨베이어에 도착한 것이 같음 0, 1 컨베이어 순으로
                        {
                            if (isFirst)
                            {
                                tmpCmd.UnloadNode.ArrivedPorts.Insert(0,outport);               // For OVERHAUL : 처음 파트가 언로드 컨베이어 앞 station에서 대기하고 있으면, 언로드 컨베이어 바로 앞에 내려지도록함
                                (tmpCmd.UnloadNode as Conveyor).IsOccupied = false;
                                tmpCmd.UnloadNode.ExternalFunction(simTime, outport);      // unloadnonde(buffer)를 통해서 페이스가 올라가기에..
                                isFirst = false;
                            }
                            else
                            {
                                tmpCmd.UnloadNode.OutLinkNodes.First().ArrivedPorts.Insert(0, outport);               // For OVERHAUL : 처음 파트가 언로드 컨베이어 앞 station에서 대기하고 있으면, 언로드 컨베이어 바로 앞에 내려지도록함
                                (tmpCmd.UnloadNode.OutLinkNodes.First() as Conveyor).IsOccupied = false;
                                tmpCmd.UnloadNode.OutLinkNodes.First().ExternalFunction(simTime, outport);      // unloadnonde(buffer)를 통해서 페이스가 올라가기에..
                            }
                        }

                        Tuple<VCommand, bool, bool> tuple = _lstSelectedCmd[i];
                        _lstSelectedCmd[i] = new Tuple<VCommand, bool, bool>(tuple.Item1, true, true);
                    }
                }
                else                            // command.UnloadNode is Shuttle or StockerInOutPort
                {
                    VCommand cmd = _lstSelectedCmd.First().Item1;
                    SimPort outport = new SimPort((int)Port.ARRIVE, cmd.Part, Crane);

                    cmd.UnloadNode.ArrivedPorts.Insert(0,outport);               // For OVERHAUL : 처음 파트가 언로드 컨베이어 앞 station에서 대기하고 있으면, 언로드 컨베이어 바로 앞에 내려지도록함
                    if (cmd.UnloadNode is StockerInOutPort)
                        (cmd.UnloadNode as StockerInOutPort).IsOccupied = false;
                    
                    cmd.UnloadNode.ExternalFunction(simTime, outport);      // unloadnonde(buffer)를 통해서 페이스가 올라가기에..
                    Tuple<VCommand, bool, bool> tuple = _lstSelectedCmd.First();
                    _lstSelectedCmd[0] = new Tuple<VCommand, bool, bool>(tuple.Item1, true, true);
                }
            }
        }

        /// <summary>
        /// Finishes the selected command that carried this part; the part must belong to a selected
        /// command. The command records how many parts and buffers the stocker had when it
        /// completed. If the finished command went to a rack and another command remains, the crane
        /// continues to that drop-off. When no command remains, the crane goes idle, rejoins the
        /// ready list and dispatch runs again.
        /// </summary>
        public void AlarmCompleteUnload(Clock simTime, Part part, TXNode fromNode)
        {
            VCommand firstCmd = null; // new VCommand() : Command() 는 SubCS 없이 ID 를 받다 멈춤 (쓰는 곳은 하나 남은 명령일 때뿐)
            if (_lstSelectedCmd.Count == 2)
            {
                // With two commands selected, the second one is recorded as twinned before either
                // is removed.
                _dicTwinedCmd.Add(_lstSelectedCmd[1].Item1, true);
            }
            else if (_lstSelectedCmd.Count == 1)
            {
                firstCmd = _lstSelectedCmd[0].Item1;
            }

            StockerCommand stkCmd = null;
            for (int i = 0; i < _lstSelectedCmd.Count; i++)
            {
                if (_lstSelectedCmd[i].Item1.Part.ID == part.ID)
                {
                    stkCmd = _lstSelectedCmd[i].Item1 as StockerCommand;
                    SimPort outport = new SimPort((int)Port.COMPLETE_UNLOAD, part, Crane);

                    fromNode.ExternalFunction(simTime, outport);
                    _lstSelectedCmd.RemoveAt(i);
                    break;
                }
            }

            int resultCount = 0;

            // Counts parts across all buffers, giving the stocker's fill level at completion.
            foreach (RackBuffer buf in _lstBuffer)
            {
                if (buf.EnteredEntities.Count > 0)
                    resultCount = resultCount + buf.EnteredEntities.Count;
            }
            stkCmd.NumOccupied = resultCount;
            stkCmd.NumBuffer = _lstBuffer.Count();
            stkCmd.ParentsName = _stocker.Name;

            AddCompletedCommand(simTime, stkCmd);

            // A part leaving through a conveyor or port frees room, so the MES is asked whether
            // incoming parts can now be taken.
            if (stkCmd.UnloadNode is Conveyor || stkCmd.UnloadNode is StockerInOutPort)
                CheckCanProcess(simTime, part);

            if (stkCmd.UnloadNode is RackBuffer && _lstSelectedCmd.Count > 0)
            {
                VCommand cmd = _lstSelectedCmd.First().Item1;
                cmd.GetVehicle = Crane;
                Crane.Command = cmd;
                Crane.Destination = cmd.EndNode;
                Crane.State = cmd.UnloadNode is RackBuffer ? (int)StockerState.PUTDOWN_BUFFER : (int)StockerState.PUTDOWN_CONV;

                SimPort outport = new SimPort((int)Port.AFTER_COMMAND);

                Crane.ExternalFunction(simTime, outport);
                return;
            }
            
            if (_lstSelectedCmd.Count == 0)
            {
                Crane.IsBusy = false;
                Crane.State = (int)StockerState.IDLE;
                if (!_lstReadyVehicle.Contains(Crane))
                    LstReadyVehicle.Add(Crane);

                // firstCmd is set only when this unload finished the last remaining command, which
                // is then dropped from the twinned record.
                if(_dicTwinedCmd.Count>0 &&_dicTwinedCmd.ContainsKey(firstCmd))
                    _dicTwinedCmd.Remove(firstCmd);

                _stocker.Crane.EndWork();
                _stocker.Crane.StartRest();
                DispatchCommands(simTime);
            }
        }

        /// <summary>
        /// Notifies the MES that the stocker can process when the stocker accepts this part type
        /// given its list of incoming parts.
        /// </summary>
        public void CheckCanProcess(Clock simTime, Part part)
        {
            if (Stocker.canImportPart(FactoryManager.Instance.MES.DicSTKCommingParts[Stocker.ID], part.Name))
                FactoryManager.Instance.MES.AlarmCanProcess(simTime, Stocker, "");
        }
        /// <summary>
        /// Handler for the output conveyor line's OutEvt: dispatch runs at the engine's current
        /// time, so commands waiting for that conveyor can go. Errors are logged so that they do
        /// not reach the event source.
        /// </summary>
        public void OutAlarmEvt(object sender, EventArgs e)
        {
            try
            {
                DispatchCommands(SimEngine.Instance.TimeNow);
            }
            catch (Exception ex)
            {
            ErrorLogger.SaveLog(ex);
            }
        }
        /// <summary>
        /// A conveyor, shuttle or port target is usable only when it holds and expects no parts. On
        /// success a conveyor or in/out port is marked occupied as a side effect. Rack targets are
        /// always accepted.
        /// </summary>
        protected override bool IsAbleProcessCmd(VCommand command)
        {
            StockerCommand stkCmd = command as StockerCommand;
            if (stkCmd.UnloadNode is Conveyor)
            {
                Conveyor conv = stkCmd.UnloadNode as Conveyor;

                if (conv.EnteredEntities.Count>0 || conv.RequestedEntities.Count > 0)
                    return false;
                conv.IsOccupied = true;

                return true;
            }
            else if (stkCmd.UnloadNode is Shuttle || stkCmd.UnloadNode is StockerInOutPort)
            {
                if (stkCmd.UnloadNode.EnteredEntities.Count > 0 || stkCmd.UnloadNode.RequestedEntities.Count > 0)
                    return false;
                else
                {
                    if (stkCmd.UnloadNode is StockerInOutPort)
                        (stkCmd.UnloadNode as StockerInOutPort).IsOccupied = true;

                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// The newest entered part is the one that just arrived; it is reported to the MCS with its
        /// leave time before the load statistics are updated.
        /// </summary>
        public void AlarmArriveToBuffer(Clock simTime, RackBuffer buf, Clock leaveTime)
        {
            Part part = buf.EnteredEntities.Last() as Part;

            ((MCS_GARDETRA)this.Mcs).AlarmCompleteMR(simTime, buf.EnteredEntities.Last() as Part, leaveTime);

            UpdateLoadUtil(part.Name);
        }

        /// <summary>
        /// Appends the total stored count to the stocker series. When a zone key contains the part
        /// name, the first such zone's count is appended to that zone's series; the zone key must
        /// already exist in _dicLoadUtil_Zone, which InitializeNode builds from the same zone map.
        /// </summary>
        public void UpdateLoadUtil(string partName)
        {
            int count = 0;

            for (int j = 0; j < _lstBuffer.Count; j++)
                count += _lstBuffer[j].EnteredEntities.Count;

            _lstLoadUtil.Add(new Tuple<Clock, int>(SimEngine.Instance.TimeNow, count));

            count = 0;

            if (_dicZoneBuffer.Count > 0 && _dicZoneBuffer.Keys.ToList().Find(x => x.Contains(partName)) != null)
            {
                string curZone = _dicZoneBuffer.Keys.ToList().Find(x => x.Contains(partName));
                for (int j = 0; j < _dicZoneBuffer[curZone].Count; j++)
                    count += _dicZoneBuffer[curZone][j].EnteredEntities.Count;

                _dicLoadUtil_Zone[curZone].Add(new Tuple<Clock, int>(SimEngine.Instance.TimeNow, count));
            }

        }

        /// <summary>
        /// Uses the scripted dispatcher only when script mode is on and the delegate exists;
        /// otherwise the built-in Ori_DispatchCommands runs.
        /// </summary>
        public override void DispatchCommands(Clock simTime)
        {
            if (ScriptFunction_DispatchCommands != null && ModelManager.Instance.IsScriptMode)
            {
                ScriptFunction_DispatchCommands(simTime, this);
            }
            else
            {
                Ori_DispatchCommands(simTime, this);
            }
        }

        /// <summary>
        /// An idle crane gets a first command and, if possible, a partner. A twin-fork rack pickup
        /// looks for a second command, and a double-deep conveyor drop-off adds another command
        /// from the same pickup node; the first selected command is then assigned. A busy
        /// double-deep crane on a rack pickup may add the command for the rack's other part.
        /// </summary>
        public void Ori_DispatchCommands(Clock simTime, SCS scs)
        {
            List<VCommand> lstAssignableCommand = scs.GetAssignableCommand(simTime);


            if (lstAssignableCommand.Count == 0)
                return;

            StockerCrane crane = scs.Stocker.Crane;

            if (!crane.IsBusy)
            {
                VCommand firstCmd = scs.IsTwinExit ? scs.SelectFirstCmd(lstAssignableCommand) : lstAssignableCommand.First();

                if (firstCmd == null)
                    return;

                scs.LstSelectedCmd.Add(new Tuple<VCommand, bool, bool>(firstCmd, false, false));
                if (scs.IsTwinFork && !scs.IsDoubleDeep)
                {
                    if (firstCmd.LoadNode is RackBuffer)
                        scs.SelectSecondCmd(simTime, lstAssignableCommand);

                    // SelectSecondCmd clears the selection under twin exit when no partner exists,
                    // so the crane stays idle until the next dispatch.
                    if (scs.IsTwinExit && scs.LstSelectedCmd.Count == 0)
                        return;
                }

                // Reserving the conveyor here stops another command from being dispatched to it
                // meanwhile.
                if (firstCmd.UnloadNode is Conveyor)
                {
                    (firstCmd.UnloadNode as Conveyor).IsOccupied = true;

                    if (scs.IsDoubleDeep)
                    {
                        foreach (VCommand secCmd in lstAssignableCommand)
                        {
                            if (firstCmd.Id != secCmd.Id && secCmd.LoadNode.ID == firstCmd.LoadNode.ID)
                            {
                                scs.LstSelectedCmd.Add(new Tuple<VCommand, bool, bool>(secCmd, false, false));
                                break;
                            }
                        }
                    }
                }
                else if (firstCmd.UnloadNode is StockerInOutPort)
                {
                    if (firstCmd.UnloadNode is StockerInOutPort)
                        (firstCmd.UnloadNode as StockerInOutPort).IsOccupied = true;
                }
                else if (firstCmd.UnloadNode is RackBuffer && firstCmd.Part.WaitStartTime != 0)
                {
                    var dic = (firstCmd.UnloadNode as RackBuffer).ConnectedRack.DicSumWaitPartTime;
                    // Adds the seconds the part waited for a rack to its rack's wait total; a part
                    // that waited from 100 to 160 adds 60. Resetting WaitStartTime to 0 stops the
                    // same wait from being counted twice.
                    dic[PART_TYPE.NONE] += (simTime - firstCmd.Part.WaitStartTime).TotalSeconds;
                    firstCmd.Part.WaitStartTime = 0;
                }
                scs.AssignCommand(simTime, scs.LstSelectedCmd.First().Item1, crane);
            }
            else
            {
                if (scs.IsDoubleDeep && scs.LstSelectedCmd.Count == 1 && scs.LstSelectedCmd.First().Item1.LoadNode is RackBuffer)
                {
                    for (int i = 0; i < lstAssignableCommand.Count; i++)
                    {
                        if (lstAssignableCommand[i].LoadNode.ID == scs.LstSelectedCmd.First().Item1.LoadNode.ID)//같은 랙 나머지 파트 빼야하는 경우 판단
                        {
                            scs.LstSelectedCmd.Add(new Tuple<VCommand, bool, bool>(lstAssignableCommand[i], false, false));

                            // The added command is assigned at once only if the crane already
                            // holds exactly one part.
                            if (scs.Crane.EnteredEntities.Count == 1)
                            {
                                scs.AssignCommand(simTime, scs.LstSelectedCmd[1].Item1, crane);
                            }
                            break;
                        }
                    }
                }
                return;
            }
        }

        #endregion

        #region 기타

        /// <summary>
        /// Searches only the crane's current selection; returns null when no selected command
        /// carries that part.
        /// </summary>
        public VCommand GetCommandByPartID(uint id)
        {
            for (int i = 0; i < _lstSelectedCmd.Count; i++)
            {
                if (_lstSelectedCmd[i].Item1.Part.ID == id)
                    return _lstSelectedCmd[i].Item1;
            }
            return null;
        }
        /// <summary>
        /// Queued commands are searched first, then the crane's current selection.
        /// </summary>
        public VCommand GetAllCommandByPartID(uint id)
        {
            foreach (KeyValuePair<uint, VCommand> pair in _dicQueuedCommand)
            {
                if (pair.Value.Part.ID == id)
                    return pair.Value;
            }

            return GetCommandByPartID(id);
        }
        /// <summary>
        /// Drops the wait entry whose first command is the crane's first selected command.
        /// Returning right after Remove matters, because changing a dictionary invalidates the
        /// enumerator of the foreach. Requires at least one selected command.
        /// </summary>
        private void CheckRemoveWaitData()
        {
            foreach (KeyValuePair<uint, Tuple<uint, Clock, uint, Simulation.Engine.Event>> pair in _dicWaitLoadingConv)
            {
                if (pair.Value.Item1 == _lstSelectedCmd.First().Item1.Id)
                {
                    _dicWaitLoadingConv.Remove(pair.Key);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the first rack pickup when at least two rack pickups are assignable, so that it
        /// can be paired. Otherwise it returns the first other command whose conveyor or in/out
        /// port target accepts entry now. For example, a list holding a single rack pickup returns
        /// null.
        /// </summary>
        public VCommand SelectFirstCmd(List<VCommand> lstAssignableCommand)
        {
            if (lstAssignableCommand.Count > 0)
            {
                VCommand retCmd = null;
                for (int i = 0; i < lstAssignableCommand.Count; i++)
                {
                    retCmd = lstAssignableCommand[i];
                    if (retCmd.LoadNode is RackBuffer)
                    {
                        var list = lstAssignableCommand.FindAll(x => x.LoadNode is RackBuffer);
                        if (list.Count() >= 2)
                            return retCmd;
                    }
                    else
                    {
                        if (retCmd.UnloadNode is Conveyor && (retCmd.UnloadNode as Conveyor).IsEnter(null))
                            return retCmd;
                        else if (retCmd.UnloadNode is StockerInOutPort && (retCmd.UnloadNode as StockerInOutPort).IsEnter(null))
                            return retCmd;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Finds the partner for the first selected command. A paired conveyor command recorded in
        /// _dicWaitLoadingConv is taken first; failing that, the first other non-conveyor pickup
        /// with the same unload node. Under twin exit with a rack pickup, a missing partner clears
        /// the selection. Otherwise the pickup farther from the destination is placed first; for
        /// example, distances 5 and 9 are reversed so 9 leads.
        /// </summary>
        public void SelectSecondCmd(Clock simTime, List<VCommand> lstAssignableCommand = null)
        {
            if (lstAssignableCommand == null)
                lstAssignableCommand = GetAssignableCommand(simTime);
            VCommand fsrtCmd = _lstSelectedCmd.First().Item1;

            if (lstAssignableCommand.Count > 0)
            {
                foreach (var pair in _dicWaitLoadingConv)
                {
                    if (fsrtCmd.Id == pair.Value.Item1)
                    {

                        VCommand pairCmd = lstAssignableCommand.Find(x => x.Id == pair.Value.Item3);

                        if (pairCmd == null)
                            break;

                        _lstSelectedCmd.Add(new Tuple<VCommand, bool, bool>(pairCmd, false, false));
                        break;
                    }
                }
                // A pair formed from the wait entry needs no further search.
                if (_lstSelectedCmd.Count == 2)
                    return;

                for (int i = 0; i < lstAssignableCommand.Count; i++)
                {
                    if (fsrtCmd.Id != lstAssignableCommand[i].Id)
                    {
                        VCommand nextCmd = lstAssignableCommand[i];
                        if (nextCmd.UnloadNode != null)
                        {
                            if (!(nextCmd.LoadNode is Conveyor) && _lstSelectedCmd.First().Item1.UnloadNode.ID == nextCmd.UnloadNode.ID)
                            {
                                _lstSelectedCmd.Add(new Tuple<VCommand, bool, bool>(nextCmd, false, false));
                                break;
                            }
                        }
                    }
                }

                if (_isTwinExit && fsrtCmd.LoadNode is RackBuffer)
                {
                    if (_lstSelectedCmd.Count < 2)
                    {
                        _lstSelectedCmd.Clear();
                        return;
                    }
                    else
                    {
                        PVector3 desti = _lstSelectedCmd[0].Item1.EndNode.PosVec3;
                        double firstPartDis = PVector3.Distance(_lstSelectedCmd[0].Item1.LoadNode.PosVec3, desti);
                        double secondPartDis = PVector3.Distance(_lstSelectedCmd[1].Item1.LoadNode.PosVec3, desti);

                        if (firstPartDis < secondPartDis)
                            _lstSelectedCmd.Reverse();
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the base list and removes commands that cannot go now. Under twin fork a
        /// first-fork conveyor command with no partner is hidden until its wait ends; queued at
        /// 1000 with a wait of 180, it stays hidden until 1180. Commands whose target conveyor pair
        /// or in/out port is busy are dropped, and so are commands with no target.
        /// </summary>
        public override List<VCommand> GetAssignableCommand(Clock simTime)
        {
            List<VCommand> lstAssignableCommand = base.GetAssignableCommand(simTime);

            if (_isTwinFork)
            {
                for (int i = lstAssignableCommand.Count - 1; i >= 0; i--)
                {
                    VCommand curCmd = lstAssignableCommand[i];

                    foreach (KeyValuePair<uint, Tuple<uint, Clock, uint, Simulation.Engine.Event>> pair in _dicWaitLoadingConv)
                    {
                        if (curCmd.Id == pair.Value.Item1 && pair.Value.Item3 == 0 && simTime < pair.Value.Item2 + _waitTime)
                        {
                            lstAssignableCommand.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            // for Traffic
            for (int i = lstAssignableCommand.Count - 1; i >= 0; i--)
            {
                VCommand cmd = lstAssignableCommand[i];
                if (cmd.UnloadNode != null)
                {
                    if (cmd.UnloadNode is Conveyor)
                    {
                        Conveyor conv = cmd.UnloadNode as Conveyor;
                        // The drop-off conveyor and its first out-link conveyor are checked
                        // together; when that out-link is not a conveyor, the same conveyor is
                        // used for both checks.
                        Conveyor conv2 = conv.OutLinkNodes.First() as Conveyor ?? conv;         // Unload Conv 두 개 (하나면 그 컨베이어)

                        if (cmd.UnloadNode.EnteredEntities.Count > 0 ||         //변경 전 unloader 직전 파트 체크(통상적으로 이 조건에 걸림)
                            cmd.UnloadNode.RequestedEntities.Count > 0 ||
                            (conv.IsOccupied && conv2.IsOccupied)||             //unloader 락 체크(다른 곳에서 unloader1,2 어느곳이던 1번 돌 경우)
                            (conv.EnteredEntities.Count > 0 || conv2.EnteredEntities.Count > 0)    //unloader1 2 체크
                           )
                        {
                            lstAssignableCommand.RemoveAt(i);
                        }
                    }
                    else if (cmd.UnloadNode is StockerInOutPort)
                    {
                        // With several ports behind the end node, the command is moved to the
                        // first port that is neither occupied nor holding a part, and it is
                        // dropped if none is free. Each out-link of that end node must be a
                        // StockerInOutPort for the cast in the foreach.
                        if (cmd.EndNode.OutLinkNodes.Count > 1)     // overhaul 2023.11.30.
                        {
                            bool isEmpty = false;
                            foreach (StockerInOutPort newPort in cmd.EndNode.OutLinkNodes)
                            {
                                if (newPort.IsOccupied == false && newPort.EnteredEntities.Count <= 0)
                                {
                                    // This changes the command's own target, so the chosen port
                                    // stays in effect after this call.
                                    cmd.UnloadNode = newPort;
                                    isEmpty = true;
                                    break;
                                }
                            }

                            if (!isEmpty)
                                lstAssignableCommand.RemoveAt(i);
                        }
                        else
                        {
                            if ((cmd.UnloadNode as StockerInOutPort).IsOccupied
                                || (cmd.UnloadNode as StockerInOutPort).EnteredEntities.Count > 0
                                )
                                lstAssignableCommand.RemoveAt(i);
                        }
                    }
                }
                else       // UnloadNode가 없는 경우
                {
                    // Commands still waiting for a rack are left to CheckWaitParts, which gives
                    // them a target first.
                    lstAssignableCommand.RemoveAt(i); // 상행, 하행 대기열 꼬임 방지
                    continue;
                }
            }

            return lstAssignableCommand;
        }

        /// <summary>
        /// The crane is offered when it is idle, or when it is heading to a buffer and can still
        /// take another entity; otherwise null.
        /// </summary>
        protected override Vehicle SelectOptimalVehicle(Clock simTime, VCommand command)
        {
            StockerCrane crane = _stocker.Crane;

            return (!crane.IsBusy || (crane.State == (int)StockerState.TO_BUFFER && crane.IsEnter())) ? crane : null;
        }

        #endregion
    }
}
