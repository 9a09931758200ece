/*
 * Runs the control side of an event-driven factory simulation. It turns production schedules into
 * part-generation events, creates parts, opens a PartStep and an MR for each part's next step, and
 * assigns waiting parts to equipment. Control enters through InternalFunction for events this node
 * scheduled and through ExternalFunction for notices from equipment, transport and the MCS node;
 * both lead to generation, step bookkeeping or dispatching. Dispatching starts either from a part,
 * where TryDispatching4Part ranks compatible equipment by cost, or from equipment, where
 * TryDispatching4Eqp pulls WIP parts by step in batch or single mode. DicPartStep,
 * WipCacheByStepID and the state counters are shared by all these paths. The MCS link is dropped
 * before serialization and restored from its ID afterwards.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalvatia.Database.Extensions;
using Jalvatia.Model.Base.Structure;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.Fields)]
    public  partial class MES : TXNode, IFactorySystem
    {
        #region Internal variables
        /// <summary>
        /// Open PartStep of each part, keyed by part ID, so a part has at most one open step here.
        /// AddPartStepAndMR skips a part that already has an entry, and closing a step removes it.
        /// </summary>
        private ConcurrentDictionary<uint, PartStep> _dicPartStep;
        /// <summary>
        /// PartSteps currently in the WIP state, grouped by step ID. TryDispatching4Eqp reads it to
        /// find candidates, and UpdatePartStepState takes a step out when it leaves WIP.
        /// RemoveWipCache drops a key once its list is empty.
        /// </summary>
        private Dictionary<uint, List<PartStep>> _wipCacheByStepID;

        /// <summary>
        /// EqpSteps created by dispatching or by arrival at equipment; each one is removed when the
        /// equipment reports COMPLETE_EQP_JOB.
        /// </summary>
        private List<EqpStep> _eqpSteps;

        /// <summary>
        /// MRs keyed by part ID. Each MR is also registered in the MCS's DicMR, and AlarmCompleteMR
        /// removes both entries together.
        /// </summary>
        private ConcurrentDictionary<uint, MR> _dicMR;

        /// <summary>
        /// Excluded from JSON. PreprocessForSerialization keeps its ID in _mcs4Serial, and
        /// PreprocessForDeserialization looks the node up again from that ID.
        /// </summary>
        [JsonIgnore]
        private MCS _mcs;
        /// <summary>
        /// Per product ID and per step name, holds how often the step was considered and the
        /// running percentage of those times it ran. CheckProductStepExecutionCounts uses it to
        /// spread probabilistic steps evenly.
        /// </summary>
        private Dictionary<uint, Dictionary<string, (int count, double executionRate)>> _productStepExecutionCounts;
        private uint _mcs4Serial;
        #endregion
        #region Script Fuctions
        /// <summary>
        /// When set, this is called instead of CalculateEqpCost with (part, candidates). It must
        /// return a cost for every candidate, and a lower cost means the equipment is preferred.
        /// </summary>
        [Browsable(false)]
        public dynamic ScriptFunctionCalculateEqpCost { get; set; }
        /// <summary>
        /// Stored source text for the cost script; its default body applies the same rule as
        /// CalculateEqpCost.
        /// </summary>
        [Browsable(false), Storable(true)]
        public string ScriptCodeCalculateEqpCost { get; set; }
        /// <summary>
        /// When set, this is called instead of SelectPart4Dispatching with (equipment, parts).
        /// Returning null dispatches nothing.
        /// </summary>
        [Browsable(false)]
        public dynamic ScriptFunctionSelectPart { get; set; }
        [Browsable(false), Storable(true)]
        public string ScriptCodeSelectPart { get; set; }

        public Dictionary<uint, List<PartStep>> WipCacheByStepID => _wipCacheByStepID;

        #endregion

        #region Serialization variables
        public ConcurrentDictionary<uint, PartStep> DicPartStep
        {
            get => _dicPartStep;
        }
        /// <summary>
        /// Number of open PartSteps: it rises when a step is opened and falls when one is closed.
        /// The per-state counters below are moved by UpdatePartStepState, one down for the old
        /// state and one up for the new one.
        /// </summary>
        public int PartStepCount { get; set; }
        public int WipPartStepCount { get; set; }
        public int AssignedPartStepCount { get; set; }
        public int TrackInPartStepCount { get; set; }
        public int ProcessingPartStepCount { get; set; }
        public int StepEndPartStepCount { get; set; }
        public int TrackOutPartStepCount { get; set; }

        /// <summary>
        /// EqpStep counters per state, moved by UpdateEqpStepState in the same down-then-up way.
        /// </summary>
        public int DispatchingEqpStepCount { get; set; }
        public int WaitingEqpStepCount { get; set; }
        public int ProcessingEqpStepCount { get; set; }
        public int StepEndEqpStepCount { get; set; }


        public List<EqpStep> EqpSteps => _eqpSteps; 

        public ConcurrentDictionary<uint, MR> DicMR => _dicMR;

        /// <summary>
        /// Selects the part-side rule in TryDispatching4Part. True takes the lowest-cost equipment
        /// directly; false asks each candidate equipment to dispatch and keeps the one that took
        /// this part. Init sets it back to false every time it runs, including the call from
        /// InitializeNode.
        /// </summary>
        [Storable(true)]
        public bool PartFirst { get; set; }

        public Dictionary<uint, Dictionary<string, (int count, double executionRate)>> ProductStepExecutionCounts => _productStepExecutionCounts; 
        #endregion
        public uint NextEqpStepID = 1;
        public MCS MCS { get => _mcs; set => _mcs = value; }


        #region Structure
        /// <summary>
        /// Registers this instance as the FactoryManager's MES and, if an MCS already exists, links
        /// the two nodes in both directions. It then creates the empty collections.
        /// </summary>
        public MES() : base(typeof(MES).Name)
        {
            // Default source for the cost script, following the same rule as CalculateEqpCost.
            ScriptCodeCalculateEqpCost = @"
                using Simulation.Engine;
                using System;
                using System.Collections.Generic;
                using System.ComponentModel;
                using System.Linq;
                using System.Text;
                using System.Threading.Tasks;
                using Jalvatia.Model.Base;

                /// <summary>
                /// (ENG) A function that calculates dispatching costs for equipment (Eqps) from the perspective of a part. 
                /// The values in the dictionary represent the costs, with lower values being better.
                /// (KR) Part 입장에서 Eqp들에 대한 디스패칭 비용을 계산하는 함수. Dictionary의 value가 비용. 적을수록 좋음.

                /// </summary>
                public Dictionary<Equipment, double> CalculateEqpCost(Part part, List<Equipment> eqps)
                {
                    Dictionary<Equipment, double> eqpCosts = new Dictionary<Equipment, double>();
                    foreach (Equipment eqp in eqps)
                    {
                        double eqpCost = 0;

                        if (eqp.DispatchingType)
                            eqpCost = eqp.DispatchedParts.Count + eqp.ReadyParts.Count + eqp.ProcessingParts.Count;
                        else
                            eqpCost = - eqp.ReadyQuantities;


                        eqpCosts.Add(eqp, eqpCost);
                    }

                    return eqpCosts;
                }
                ";
            // Default source for the part-selection script, following the same oldest-WIP rule as
            // SelectPart4Dispatching.
            ScriptCodeSelectPart = @"
                using Simulation.Engine;
                using System;
                using System.Collections.Generic;
                using System.ComponentModel;
                using System.Linq;
                using System.Text;
                using System.Threading.Tasks;
                using Jalvatia.Model.Base;

                /// <summary>
                /// (ENG) A function that selects a part to dispatch to equipment.
                /// (KR) Equipment에게 Dispatching할 하나의 Part를 선택해주는 함수 
                /// </summary>
                public Part SelectPart4Dispatching(Equipment equipment, List<Part> parts)
                {
                    Part dispatchingPart = null;
                    // (ENG) Select the longest-waiting Part(for now)
                    // (KR) 가장 오래 기다린 Part 선택(임시)
                    foreach (Part part in parts)
                    {
                        if (dispatchingPart == null)
                            dispatchingPart = part;
                        else if (part.PartStep.WipStartTime < dispatchingPart.PartStep.WipStartTime)
                            dispatchingPart = part;
                        else if(part.PartStep.WipStartTime == dispatchingPart.PartStep.WipStartTime && part.ID < dispatchingPart.ID)
                            dispatchingPart = part;
                    }

                    return dispatchingPart;
                }
                ";


            // Without a FactoryManager instance no link is made and MCS stays null. MCS must then
            // be set before dispatching, because the dispatching paths call it directly.
            if (FactoryManager.Instance != null)
            {
                FactoryManager.Instance.MES = this;
                if (FactoryManager.Instance.MCS != null)
                {
                    this.MCS = FactoryManager.Instance.MCS;
                    this.MCS.MES = this;
                }
            }

            Init();
        }
        #endregion

        #region InitializeNode
        /// <summary>
        /// Replaces every collection with a new empty one, so steps, MRs and WIP entries from an
        /// earlier run are dropped. The state counters are not reset here.
        /// </summary>
        public void Init()
        {
            _dicPartStep = new ConcurrentDictionary<uint, PartStep>();
            _eqpSteps = new List<EqpStep>();

            _dicMR = new ConcurrentDictionary<uint, MR>();

            _productStepExecutionCounts = new Dictionary<uint, Dictionary<string, (int, double)>>();

            PartFirst = false;
            _wipCacheByStepID = new Dictionary<uint, List<PartStep>>();
        }

        /// <summary>
        /// Always resets the collections. Only SIMULATION_TYPE.PRODUCTION registers with the event
        /// calendar and starts the ten-minute production scan, so in other modes no GENERATE_PART
        /// events are created here.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            Init();

            if (FactoryManager.Instance.SIMULATION_TYPE == SIMULATION_TYPE.PRODUCTION)
            {
                base.InitializeNode(evtCal);

                this.ScheduleNextReservateProduction(0);
            }
        }
        #endregion

        #region MESInterval
        /// <summary>
        /// Start of the window currently being scanned for production schedules.
        /// </summary>
        Time searchTime4ReservationProdcutSchdule;

        /// <summary>
        /// Scans a window that starts at simTime and adds 600 seconds
        /// (TimeSpan.FromMinutes(10).TotalSeconds). For example, a call at 1200 books schedules
        /// created in [1200, 1800) and queues the next MES_PRODUCT_SCHEDULE_EVENT at 1800. When
        /// that event fires, InternalFunction calls this method again, which keeps the scan
        /// rolling.
        /// </summary>
        private void ScheduleNextReservateProduction(Time simTime)
        {

            this.searchTime4ReservationProdcutSchdule = simTime;
            var timeSpan = TimeSpan.FromMinutes(10);
            var nextSchdeuleTime = this.searchTime4ReservationProdcutSchdule + timeSpan.TotalSeconds;

            // The window is booked only when its end is within SimEndTime; the next scan event
            // below is added either way.
            if (nextSchdeuleTime <= SimEngine.Instance.SimEndTime)
            {
                this.ReservateProductionSchedule(nextSchdeuleTime, this.searchTime4ReservationProdcutSchdule);
            }


            SimPort simPort = new SimPort((int)PORT_TYPE.MES_PRODUCT_SCHEDULE_EVENT, this);
            this.EvtCalendar.AddEvent(nextSchdeuleTime, this, simPort);
        }
        #endregion

        #region InternalFunction
        /// <summary>
        /// Handles events this node scheduled for itself and system events from equipment.
        /// Exceptions are logged and not passed on to the caller.
        /// </summary>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.InternalFunction(simTime, port);

                switch (port.PortType)
                {
                    // GENERATE_PART events are the MESPort events booked by
                    // ReservateProductionSchedule.
                    case (int)PORT_TYPE.GENERATE_PART:
                        this.GeneratePart(simTime, port, false);
                        break;
                    case (int)PORT_TYPE.MES_PRODUCT_SCHEDULE_EVENT:
                        this.ScheduleNextReservateProduction(simTime);
                        break;
                    // A system event triggers equipment-side dispatching for the sender. A
                    // FromNode that is not an Equipment arrives as null here.
                    case (int)PORT_TYPE.SYSTEM_EVENT:
                        this.TryDispatching4Eqp(port.FromNode as Equipment, out List<Part> dispatchedParts);
                        break;
                }

            }
            catch (Exception e)
            {
                Logger.ErrorLogger.SaveLog(e);
            }
        }
        #endregion

        #region ExternalFunction
        /// <summary>
        /// Handles notices from other nodes. The part is read up front from port.Object; it is null
        /// for ports that carry no Part, so the cases that use it rely on the sender attaching one.
        /// </summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            try
            {

                Part part = port.Object as Part;

                base.ExternalFunction(simTime, port);

                switch (port.PortType)
                {
                    // Closes and records the part's MR.
                    case (int)PORT_TYPE.ALARM_REGIST_MR:
                        this.AlarmCompleteMR(simTime, part.MR);
                        break;
                    case (int)PORT_TYPE.COMPLETE_TRANSPORT_JOB:
                        {

                            // The part's current step is closed only when it is bound to the node
                            // that finished the transport job, which is found by matching the
                            // step's EqpID with the sender's ID.
                            if (part.PartStep != null && part.PartStep.EqpID == port.FromNode.ID) // Port로 반출된 Part / Equipment에서 Parts로 반출된 경우는 실행X 
                            {
                                ModelManager.Instance.SimResultDBManager.CompletedPartStepList.Add(part.PartStep);

                                this.DicPartStep.TryRemove(part.ID, out var x);
                                this.PartStepCount--;
                                part.PartStep = null;
                            }

                            // Sub-parts have their open steps closed and recorded as well,
                            // whatever node they were on.
                            foreach (var xPart in part.Parts) // Assemble나 Deassemble 과정에서 만들어진 Part들의 ConvertProcess
                            {
                                if(xPart.PartStep != null)
                                {
                                    ModelManager.Instance.SimResultDBManager.CompletedPartStepList.Add(xPart.PartStep);

                                    this.DicPartStep.TryRemove(xPart.ID, out var x);
                                    this.PartStepCount--;
                                    xPart.PartStep = null;
                                }
                            }


                            // A part with steps left gets the next one opened and an MR raised.
                            // With no steps left, the part leaves the step flow here.
                            if (part.LstStep.Count > 0)
                            { 
                                this.AddPartStepAndMR(simTime, part);
                            }
                        }
                        break;
                    case (int)PORT_TYPE.COMPLETE_EQP_JOB: // EqpStep Complete
                        {
                            // The cast expects an EqpSimPort; any other port gives null, and the
                            // resulting exception is logged by the catch below.
                            var eqpStep = (port as EqpSimPort).EqpStep;
                            ModelManager.Instance.SimResultDBManager.CompletedEqpStepList.Add(eqpStep);

                            // List.Remove drops the first matching entry only, and does nothing if
                            // the step is not in the list.
                            this.EqpSteps.Remove(eqpStep);

                        }
                        break;
                    case (int)PORT_TYPE.LOAD_ARRIVED: // Transports
                        {
                            // Arrival at equipment: the current step is closed unconditionally,
                            // and a new step bound to the sending equipment is opened already
                            // tracked in.
                            ModelManager.Instance.SimResultDBManager.CompletedPartStepList.Add(part.PartStep);

                            this.DicPartStep.TryRemove(part.ID, out var x);
                            this.PartStepCount--;
                            part.PartStep = null;
                            this.AddPartStepWithEquipment(simTime, part, port.FromNode as Equipment);
                        }
                        break;
                    case (int)PORT_TYPE.RESERVED_EQPSTEP: // Equipment (SchedulingType == false)
                        {
                            // Reruns equipment-side dispatching for the sending equipment.
                            this.TryDispatching4Eqp(port.FromNode as Equipment, out List<Part> dispatchedParts);
                        }
                        break;
                    case (int)PORT_TYPE.GENERATE_TRANSFORMED_PART:
                        this.GeneratePart(simTime, port, true);
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.ErrorLogger.SaveLog(e);
            }
        }
        #endregion

        #region Dispatching
        /// <summary>
        /// Chooses equipment for a part whose step has just opened. Only equipment listed for the
        /// part's first remaining step is considered. Equipment becomes a candidate when it is
        /// ready for the part and the MCS finds a route from the part's current node. Every listed
        /// equipment, candidate or not, also competes for the largest InBuffers count, and the
        /// first one is kept on ties. Returns true when equipment was chosen; when none was, the
        /// part is still handed to the MCS with ALARM_MOVE_MR.
        /// </summary>
        private bool TryDispatching4Part(Time simTime, Part part)
        {
            var isSelected = false;

            var initialStep = part.LstStep.First();
            var initialStepData = FactoryManager.Instance.StepDatas[initialStep];
            var idsOfEqp = initialStepData.IdsOfEqp;

            int eqpMaxInBufferSize = 0;

            Equipment eqpMaxInBuffer = null;
            List<Equipment> eqpCandidates = new List<Equipment>();
            // InBuffer 크기 기준으로 우선 순위를 정함. (아직은 Part가 다른 Step으로 돌아갈 수 없으므로, 초기 Step에서만 우선순위를 정함)

            foreach (var id in idsOfEqp)
            {
                var eqp = FactoryManager.Instance.Eqps[id];

                List<TXNode> path = new List<TXNode>();

                if (eqp.IsReadyToDispatch(part) && this.MCS.GetRoute(part.CurTXNode, eqp, out path))
                {
                    eqpCandidates.Add(eqp);

                }

                if (eqpMaxInBuffer == null || eqpMaxInBufferSize < eqp.InBuffers.Count)
                {
                    eqpMaxInBuffer = eqp;
                    eqpMaxInBufferSize = eqp.InBuffers.Count;
                }
            }


            Dictionary<Equipment, double> eqpCosts;
            // A cost script, when set, overrides the virtual cost method.
            if (ScriptFunctionCalculateEqpCost == null)
                eqpCosts = CalculateEqpCost(part, eqpCandidates);
            else
                eqpCosts = ScriptFunctionCalculateEqpCost(part, eqpCandidates);

            // Candidates are reordered cheapest first; for example, costs A=4 and B=-3 give [B,
            // A].
            eqpCandidates = SortEqps(eqpCosts);

            Equipment dispatchingEqp = null;

            if (PartFirst) 
            {
                if (eqpCandidates.Count > 0)
                    dispatchingEqp = eqpCandidates.First();
            }
            else 
            {
                // Each candidate, cheapest first, runs its full equipment-side dispatching, which
                // may also assign other parts. A candidate is kept only if this part ended up in
                // its dispatched list. Once the part is assigned, its step has left WIP, so later
                // candidates cannot take it again.
                foreach (Equipment eqp in eqpCandidates)
                {
                    List<Part> dispatchedParts;
                    if (this.TryDispatching4Eqp(eqp, out dispatchedParts) && dispatchedParts.Contains(part))
                        dispatchingEqp = eqp;

                }
            }

            if (dispatchingEqp != null)
            {
                isSelected = true;
            }
            else if (eqpMaxInBufferSize == 0)
            {
                // No equipment took the part and no listed equipment has any in-buffer, so the
                // maximum stayed 0. The first listed equipment becomes the MR's end node before
                // the move request is sent; with an empty equipment list, the end node is set to
                // null.
                dispatchingEqp = eqpMaxInBuffer;

                part.MR.EndNode = dispatchingEqp;

                var simPortStore = new SimPort((int)PORT_TYPE.ALARM_MOVE_MR, part, this);

                MCS.ExternalFunction(simTime, simPortStore);
            }
            else
            {
                // At least one listed equipment has in-buffers, so the move request is sent
                // without setting an end node here.
                var simPortStore = new SimPort((int)PORT_TYPE.ALARM_MOVE_MR, part, this);

                MCS.ExternalFunction(simTime, simPortStore);
            }



            return isSelected;
        }

        /// <summary>
        /// Default cost rule. Equipment with DispatchingType true costs the sum of its dispatched,
        /// ready and processing part counts, for example 2+1+1 = 4. Any other equipment costs minus
        /// its ReadyQuantities, for example -3, so more ready quantity ranks first. Dictionary.Add
        /// throws if the same equipment appears twice in the list.
        /// </summary>
        protected virtual Dictionary<Equipment, double> CalculateEqpCost(Part part, List<Equipment> eqps)
        {
            Dictionary<Equipment, double> eqpCosts = new Dictionary<Equipment, double>();

            foreach (Equipment eqp in eqps)
            {
                double eqpCost = 0;

                if (eqp.DispatchingType)
                    eqpCost = eqp.DispatchedParts.Count + eqp.ReadyParts.Count + eqp.ProcessingParts.Count;
                else
                    eqpCost = -eqp.ReadyQuantities;


                eqpCosts.Add(eqp, eqpCost);
            }

            return eqpCosts;
        }

        /// <summary>
        /// Returns the equipment ordered by ascending cost, lowest first.
        /// </summary>
        private List<Equipment> SortEqps(Dictionary<Equipment, double> eqpCosts)
        {
            var eqpList = eqpCosts.OrderBy(x => x.Value).ToDictionary(pair => pair.Key, pair => pair.Value).Keys.ToList();

            return eqpList;
        }
        #endregion

        #region Batch Dispatching
        /// <summary>
        /// Batch path of equipment-side dispatching. Candidates are grouped by product set and step
        /// description. A group is dropped when its summed Quantity is below the step's
        /// BatchMinimum; for example, quantities 3 and 4 total 7 against a minimum of 10.
        /// GetDispatchPartList then picks one group, trimmed to BatchMaximum. Returns false only
        /// when no group is left; an empty pick still returns true.
        /// </summary>
        private bool BatchDispatching(Equipment eqp, List<Part> candidatedParts, out List<Part> dispatchedParts)
        {
            dispatchedParts = new List<Part>();

            var categorisedParts = GetSameStepAndSameProduct(candidatedParts);
            var lessThanMinimumProcessingQuantityParts = new List<List<Part>>();

            foreach (var partList in categorisedParts)
            {
                double quantity = 0;
                foreach (var part in partList)
                {
                    quantity += part.Quantity;
                }
                // The minimum is read from the group's first part.
                if (quantity < partList[0].PartStep.StepData.BatchMinimum)
                {
                    lessThanMinimumProcessingQuantityParts.Add(partList);
                }
            }

            // Groups are removed in a separate pass because a list cannot change while it is being
            // enumerated.
            foreach (var removeCandidate in lessThanMinimumProcessingQuantityParts)
            {
                categorisedParts.Remove(removeCandidate);
            }

            var dispatchPartList = GetDispatchPartList(categorisedParts);

            if (dispatchPartList == null)
                return false;

            // Each part in the chosen batch is assigned as in SelectPartInCandidatedParts, except
            // that a new EqpStep is created for every part.
            foreach (var dispatchedPart in dispatchPartList)
            {
                // A part waiting at a Buffer way point is taken off that buffer's WIPs list. The
                // way point is cleared whenever one is set.
                if (dispatchedPart.MR.WayPoint != null)
                {
                    if (dispatchedPart.MR.WayPoint is Buffer wayPointBuffer)
                        wayPointBuffer.WIPs.Remove(dispatchedPart);

                    dispatchedPart.MR.WayPoint = null;
                }
                var nowTime = SimEngine.Instance.TimeNow;
                var nowDateTime = SimEngine.Instance.SimDateTime;
                dispatchedPart.PartStep.EqpID = eqp.ID;
                dispatchedPart.PartStep.EqpName = eqp.Name;

                // Leaving WIP here removes the step from WipCacheByStepID, so the part is no
                // longer a dispatching candidate.
                UpdatePartStepState(dispatchedPart.PartStep, nowTime, nowDateTime, PART_STEP_STATE.ASSIGNED);

                dispatchedPart.MR.EndNode = eqp;

                var stepData = dispatchedPart.PartStep.StepData;

                var eqpStep = new EqpStep(eqp, stepData);

                EqpSteps.Add(eqpStep);

                UpdateEqpStepState(eqpStep, nowTime, nowDateTime, EQP_STEP_STATE.DISPATCHING);

                var productData = FactoryManager.Instance.ProductDatas[dispatchedPart.ProductID];

                if (!eqpStep.InputProductParts.ContainsKey(productData))
                {
                    eqpStep.InputProductParts.Add(productData, new List<Part>());
                }
                eqpStep.InputProductParts[productData].Add(dispatchedPart);

                // Once the EqpStep has all its inputs, it moves to WAITING, and its parts and the
                // step itself move from the dispatching lists to the dispatched lists. Each entry
                // in a copy of ArrivedPorts triggers one RESERVED_EQPSTEP notice to the equipment;
                // the copy lets the equipment change ArrivedPorts while it handles the notice.
                if (eqpStep.IsAllDispatched())
                {
                    UpdateEqpStepState(eqpStep, nowTime, nowDateTime, EQP_STEP_STATE.WAITING);

                    foreach (var part in eqpStep.InputParts)
                    {
                        eqp.DispatchingParts.Remove(part);
                        eqp.DispatchedParts.Add(part);
                    }

                    eqp.DispatchingSteps.Remove(eqpStep);
                    eqp.DispatchedSteps.Add(eqpStep);

                    foreach (var simPort in eqp.ArrivedPorts.ToList())
                    {
                        var newSimPort = new SimPort((int)PORT_TYPE.RESERVED_EQPSTEP);

                        eqp.ExternalFunction(nowTime, newSimPort);
                    }
                }
                else
                {
                    // Otherwise the part waits in DispatchingParts. The step joins
                    // DispatchingSteps only on its first input, so it is listed once.
                    eqp.DispatchingParts.Add(dispatchedPart);

                    if (eqpStep.InputParts.Count == 1)
                    {
                        eqp.DispatchingSteps.Add(eqpStep);
                    }
                }

                var simPortStore = new SimPort((int)PORT_TYPE.ALARM_MOVE_MR, dispatchedPart, this);
                MCS.ExternalFunction(nowTime, simPortStore);

                dispatchedParts.Add(dispatchedPart);
                // This removal changes only the filtered copy built in TryDispatching4Eqp.
                candidatedParts.Remove(dispatchedPart);
            }

            return true;
        }

        /// <summary>
        /// Finds the part with the earliest WipStartTime across all groups, keeping the first one
        /// seen on ties, and takes the group that holds it. That group is sorted by WipStartTime,
        /// and parts are kept in order while the running Quantity stays within the first part's
        /// BatchMaximum. Example: quantities 4, 3 and 5 against a maximum of 8 keep 4 and 3 (total
        /// 7) and stop at 5 because 12 &gt; 8; the loop breaks there, so later parts are not tried.
        /// If the first part alone exceeds the maximum, an empty list is returned, and with no
        /// groups the result is null.
        /// </summary>
        private List<Part> GetDispatchPartList(List<List<Part>> partLists)
        {
            var selectedPartList = new List<Part>();

            Part oldestWIP = null;

            foreach (var partList in partLists)
            {
                foreach (var part in partList)
                {
                    if (oldestWIP == null)
                    {
                        oldestWIP = part;
                        continue;
                    }

                    if (oldestWIP.PartStep.WipStartTime > part.PartStep.WipStartTime)
                    {
                        oldestWIP = part;
                        continue;
                    }
                }
            }

            selectedPartList = partLists.Find(x => x.Contains(oldestWIP));

            if (selectedPartList != null && selectedPartList.Any())
            {
                selectedPartList = selectedPartList.OrderBy(p => p.PartStep.WipStartTime).ToList(); // 먼저 WipStartTime으로 정렬

                double orderedPartQuantity = 0;
                double MaxQtyCandidate = selectedPartList[0].PartStep.StepData.BatchMaximum;

                var orderedPartLists = new List<Part>();
                foreach (var part in selectedPartList)
                {
                    if (orderedPartQuantity + part.Quantity > MaxQtyCandidate)
                        break;

                    orderedPartQuantity += part.Quantity;
                    orderedPartLists.Add(part);
                }
                selectedPartList = orderedPartLists;
            }

            return selectedPartList;
        }

        /// <summary>
        /// Groups parts in input order. The product set name is the ProductName up to the first
        /// underscore after "Product_", so "Product_A_1" gives "Product_A"; a name with no such
        /// underscore is used whole. A part joins the first group whose first member's
        /// PartStep.ProductName contains that set name and has an equal step Description; otherwise
        /// it starts a new group.
        /// </summary>
        private List<List<Part>> GetSameStepAndSameProduct(List<Part> candidatedParts)
        {

            List<List<Part>> partLists = new List<List<Part>>();

            foreach (var part in candidatedParts)
            {
                // "Product_" 뒤의 첫 "_"를 찾기 위한 로직
                int lastUnderscoreIndex = part.ProductName.IndexOf("_", part.ProductName.IndexOf("Product_") + "Product_".Length);
                string productSetName = lastUnderscoreIndex < 0 ? part.ProductName : part.ProductName.Substring(0, lastUnderscoreIndex);

                if (partLists.Count == 0)
                {
                    var partList = new List<Part>();
                    partList.Add(part);
                    partLists.Add(partList);
                }
                else
                {
                    var isMatch = false;
                    foreach (var partList in partLists)
                    {
                        var partInList = partList[0];
                        if (partInList.PartStep.ProductName.Contains(productSetName) &&
                            partInList.PartStep.StepData.Description == part.PartStep.StepData.Description)
                        {
                            partList.Add(part);
                            isMatch = true;
                            break;
                        }
                    }

                    if (isMatch == false)
                    {
                        var partList = new List<Part>();
                        partList.Add(part);
                        partLists.Add(partList);
                    }
                }
            }

            return partLists;
        }
        #endregion

        #region Dispatching for Wip
        /// <summary>
        /// Wip 펨으로 Dispatching되면 Candidate 중 선택해서 디스패칭 처리
        /// </summary>
        private bool TryDispatching4Eqp(Equipment eqp, out List<Part> dispatchedParts)
        {
            // Gathers WIP parts whose current step this equipment supports. It tries batch
            // dispatching when batch-unit parts make up at least half of the candidates, and
            // otherwise fills the equipment one part at a time. The half test uses integer
            // division: 5 candidates with 2 batch parts gives 2 >= 2 and takes the batch path, and
            // 0 candidates also passes (0 >= 0) with an empty batch. Returns true when this call
            // dispatched at least one part.
            dispatchedParts = new List<Part>();

            var candidatedParts = new List<Part>();

            // Candidates come only from WipCacheByStepID, so only parts still in WIP are seen. A
            // DEASSEMBLE step also requires IsAbleToSplit to hold for the part.
            foreach (var eqpStepData in eqp.DicStepData.Values) //EqpStepData가 호환되는 장비라면
            {
                if (WipCacheByStepID.TryGetValue(eqpStepData.ID, out var parts)) // 있는 Step을 기준으로
                {
                    foreach (var partStep in parts)
                    {
                        var part = ModelManager.Instance.Parts[partStep.PartID];

                        // DEASSEMBLE의 경우, 호환되는 Step이라고 해도, SplitPartQuantites[i] >= part.Quantities[i]*가 아니면 CandidatedParts에 추가 X
                        // (ENG) DEASSEMBLE’s case, even if Step is compatible, if SplitPartQuantites[i] is not greater than or equal to part.Quantities[i], it is not added to CandidatedParts.
                        if (eqpStepData.StepType != STEP_TYPE.DEASSEMBLE)
                        {
                            candidatedParts.Add(part);
                        }
                        else if (eqpStepData.StepType == STEP_TYPE.DEASSEMBLE && eqpStepData.IsAbleToSplit(part))
                        {
                            candidatedParts.Add(part);
                        }
                    }
                }
            }

            var isSelected = false;
            if (candidatedParts.Count(x => x.PartStep.StepData.ProcessingUnit == PROCESSING_UNIT.BATCH) >= candidatedParts.Count / 2)
            {
                // Batch dispatching works on a copy that holds only batch-unit parts not currently
                // on a Vehicle, so the full candidate list stays available for the fallback.
                var batchPartLists = new List<Part>();
                batchPartLists.AddRange(candidatedParts);

                batchPartLists.RemoveAll(p => p.PartStep.StepData.ProcessingUnit != PROCESSING_UNIT.BATCH);
                batchPartLists.RemoveAll(p => p.CurTXNode is Vehicle);

                isSelected = this.BatchDispatching(eqp, batchPartLists, out dispatchedParts);

            }

            // Fallback when no batch was dispatched: batch-unit parts are excluded, and the rest
            // are dispatched one at a time.
            if (!isSelected)
            {
                candidatedParts.RemoveAll(p => p.PartStep.StepData.ProcessingUnit == PROCESSING_UNIT.BATCH);

                while (candidatedParts.Count > 0)
                {
                    // With DispatchingType true, a part is selected only while dispatching plus
                    // dispatched steps are below DispatchingCapa; for example, a capa of 3 with
                    // one step of each allows one more selection. With DispatchingType false there
                    // is no capacity check.
                    if ((eqp.DispatchingType && eqp.DispatchingSteps.Count + eqp.DispatchedSteps.Count < eqp.DispatchingCapa) || !eqp.DispatchingType)
                        this.SelectPartInCandidatedParts(eqp, null, ref candidatedParts, ref dispatchedParts);

                    // The loop ends when this call has dispatched nothing, or when the equipment's
                    // dispatched parts or its steps reach capa. Otherwise it continues while
                    // candidates remain.
                    if (dispatchedParts.Count == 0 ||
                        eqp.DispatchedParts.Count == eqp.DispatchingCapa ||
                        eqp.DispatchingSteps.Count + eqp.DispatchedSteps.Count >= eqp.DispatchingCapa)
                        break;
                }


                // Second pass for EqpSteps still waiting for inputs. For each product already in a
                // step, matching WIP parts of the same step are added until the step's required
                // count (InputProducts[productID].Item1) is reached. A copy of DispatchingSteps is
                // iterated because completing a step moves it to DispatchedSteps.
                foreach (var eqpStep in eqp.DispatchingSteps.ToList())
                {
                    foreach (var kv in eqpStep.InputProductParts)
                    {
                        var productID = kv.Key.ProductID;
                        var matchedPartSteps = WipCacheByStepID.TryGetValue(eqpStep.StepID, out var stepPartSteps)
                            ? stepPartSteps.Where(x => x.ProductID == productID).ToList()
                            : new List<PartStep>();
                        // candidatedParts is reused for each product, so anything left from the
                        // first pass is discarded here.
                        candidatedParts.Clear();
                        foreach (var partStep in matchedPartSteps)
                        {
                            candidatedParts.Add(ModelManager.Instance.Parts[partStep.PartID]);
                        }

                        // kv.Value is the same list SelectPartInCandidatedParts appends to, so its
                        // Count grows with each pick and ends the loop. For example, a requirement
                        // of 3 with 1 part assigned allows two more picks.
                        while (candidatedParts.Count > 0 &&
                            eqpStep.StepData.InputProducts[productID].Item1 > kv.Value.Count)
                        {
                            this.SelectPartInCandidatedParts(eqp, eqpStep, ref candidatedParts, ref dispatchedParts);
                        }
                    }
                }
            }

            if (dispatchedParts.Count > 0)
                return true;

            return false;
        }


        /// <summary>
        /// Assigns one part, chosen by the script or by SelectPart4Dispatching, to the equipment.
        /// With eqpStep null, a new EqpStep is created in the DISPATCHING state; otherwise the part
        /// is added to the given step. If no part is chosen nothing changes, so callers looping on
        /// candidatedParts depend on a non-null choice to make progress.
        /// </summary>
        private void SelectPartInCandidatedParts(Equipment eqp, EqpStep eqpStep, ref List<Part> candidatedParts, ref List<Part> dispatchedParts)
        {
            Part selectedPart = null;

            if (ScriptFunctionSelectPart == null)
                selectedPart = SelectPart4Dispatching(eqp, candidatedParts);
            else
                selectedPart = ScriptFunctionSelectPart(eqp, candidatedParts);

            if (selectedPart != null)
            {
                if (selectedPart.MR.WayPoint != null)
                {
                    if (selectedPart.MR.WayPoint is Buffer buffer)
                    {
                        // The part is taken off a Buffer's WIPs only if it is listed there and has
                        // not yet entered the way point. The way point is cleared in either case.
                        if (buffer.WIPs.Contains(selectedPart) && !selectedPart.MR.WayPoint.EnteredObjects.Contains(selectedPart))
                        {
                            buffer.WIPs.Remove(selectedPart);
                        }
                    }
                    selectedPart.MR.WayPoint = null;
                }

                var nowTime = SimEngine.Instance.TimeNow;
                var nowDateTime = SimEngine.Instance.SimDateTime;
                selectedPart.PartStep.EqpID = eqp.ID;
                selectedPart.PartStep.EqpName = eqp.Name;

                // Moving to ASSIGNED removes the step from WipCacheByStepID, which keeps the part
                // out of later candidate searches.
                UpdatePartStepState(selectedPart.PartStep, nowTime, nowDateTime, PART_STEP_STATE.ASSIGNED);

                selectedPart.MR.EndNode = eqp;

                var stepData = selectedPart.PartStep.StepData;
                if (eqpStep == null)
                {
                    eqpStep = new EqpStep(eqp, stepData);

                    EqpSteps.Add(eqpStep);

                    UpdateEqpStepState(eqpStep, nowTime, nowDateTime, EQP_STEP_STATE.DISPATCHING);
                }

                var productData = FactoryManager.Instance.ProductDatas[selectedPart.ProductID];

                if (!eqpStep.InputProductParts.ContainsKey(productData))
                {
                    eqpStep.InputProductParts.Add(productData, new List<Part>());
                }
                eqpStep.InputProductParts[productData].Add(selectedPart);

                // Same completion handling as in BatchDispatching: the step moves to WAITING, its
                // parts and the step move to the dispatched lists, and the equipment is notified
                // once per arrived port.
                if (eqpStep.IsAllDispatched())
                {
                    UpdateEqpStepState(eqpStep, nowTime, nowDateTime, EQP_STEP_STATE.WAITING);

                    foreach (var part in eqpStep.InputParts)
                    {
                        eqp.DispatchingParts.Remove(part);
                        eqp.DispatchedParts.Add(part);
                    }

                    eqp.DispatchingSteps.Remove(eqpStep);
                    eqp.DispatchedSteps.Add(eqpStep);

                    foreach (var simPort in eqp.ArrivedPorts.ToList())
                    {
                        var newSimPort = new SimPort((int)PORT_TYPE.RESERVED_EQPSTEP);

                        eqp.ExternalFunction(nowTime, newSimPort);
                    }
                }
                else
                {
                    eqp.DispatchingParts.Add(selectedPart);

                    if (eqpStep.InputParts.Count == 1)
                    {
                        eqp.DispatchingSteps.Add(eqpStep);
                    }
                }

                // Each assignment ends with an ALARM_MOVE_MR to the MCS; the MR's end node was set
                // to this equipment above.
                var simPortStore = new SimPort((int)PORT_TYPE.ALARM_MOVE_MR, selectedPart, this);
                MCS.ExternalFunction(nowTime, simPortStore);

                candidatedParts.Remove(selectedPart);
                dispatchedParts.Add(selectedPart);
            }
        }

        /// <summary>
        /// Returns the part with the earliest WipStartTime, with the lowest ID winning ties. For
        /// example, times 50, 30 and 30 with IDs 7, 9 and 4 select ID 4. An empty list returns
        /// null.
        /// </summary>
        protected virtual Part SelectPart4Dispatching(Equipment equipment, List<Part> parts)
        {
            Part dispatchingPart = null;
            // (ENG) Select the longest-waiting Part(for now)
            // (KR) 가장 오래 기다린 Part 선택(임시)
            foreach (Part part in parts)
            {
                if (dispatchingPart == null)
                    dispatchingPart = part;
                else if (part.PartStep.WipStartTime < dispatchingPart.PartStep.WipStartTime)
                    dispatchingPart = part;
                else if (part.PartStep.WipStartTime == dispatchingPart.PartStep.WipStartTime && part.ID < dispatchingPart.ID)
                    dispatchingPart = part;
            }

            return dispatchingPart;
        }
        #endregion

        #region Production Schedule
        /// <summary>
        /// Books GENERATE_PART events for each production schedule whose CreationTime falls in
        /// [searchTime4ReservationProdcutSchdule, searchEndTime). A schedule in the window is
        /// expanded at once into repeats every IntervalTime while they stay below LimitTime and not
        /// past SimEndTime. Example: CreationTime 300, IntervalTime 1000 and LimitTime 3500 give
        /// events at 300, 1300, 2300 and 3300. Each event carries the product, ManufactureQty,
        /// input node and UnitValue.
        /// </summary>
        private void ReservateProductionSchedule(Time searchEndTime, Time searchTime4ReservationProdcutSchdule)
        {
            try
            {

                foreach (var kvp in FactoryManager.Instance.ProductDatas)
                {

                    foreach (var productionSchedule in kvp.Value.ProductionSchedules)
                    {

                        var scheduleTime = productionSchedule.CreationTime;

                        // 다음 Interval 전까로 Schdule 편성
                        if (scheduleTime < searchTime4ReservationProdcutSchdule)
                            continue;

                        // This is a break, not a continue: once one schedule is at or past the
                        // window end, the product's later schedules are not checked in this
                        // window. The loop therefore relies on each product's schedules being
                        // ordered by CreationTime.
                        if (scheduleTime >= searchEndTime)
                            break;


                        while (scheduleTime < productionSchedule.LimitTime)
                        {
                            if (scheduleTime > SimEngine.Instance.SimEndTime)
                                break;

                            var mesPort = new MESPort(
                                (int)PORT_TYPE.GENERATE_PART,
                                productionSchedule.ProductID,
                                productionSchedule.ManufactureQty,
                                productionSchedule.InputNodeID,
                                this,
                                productionSchedule.UnitValue);

                            base.EvtCalendar.AddEvent(scheduleTime, this, mesPort);

                            scheduleTime += productionSchedule.IntervalTime;

                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.ErrorLogger.SaveLog(e);
            }
        }
        #endregion

        #region Part Generation
        /// <summary>
        /// Creates mesPort.Qty parts of the product, each with Quantity set to UnitValue. Each part
        /// is registered with ModelManager, placed at the input node and passed to
        /// PutProductInFactory, one at a time.
        /// </summary>
        protected virtual void GeneratePart(Time simTime, SimPort port, bool isTransform)
        {
            try
            {
                MESPort mesPort = port as MESPort;

                var productData = FactoryManager.Instance.ProductDatas[Convert.ToUInt32(mesPort.ProductID)];

                // A Qty of zero or less creates no parts.
                for (int i = 0; i < mesPort.Qty; i++)
                {
                    var part = new Part(simTime, productData.IdsOfStep,
                                        productData.Xdimension, productData.Ydimension, productData.Zdimension);

                    part.ProductID = productData.ProductID;
                    part.ProductName = productData.ProductName;
                    part.Quantity = (double)mesPort.UnitValue;
                    part.Size = new PVector3(productData.SizeX, productData.SizeY, productData.SizeZ);

                    ModelManager.Instance.AddPart(part, part.Name, new PVector3(0, 0, 0));
                    ModelManager.Instance.GeneratePart(part);

                    // CurTXNode is set before PutProductInFactory because AddPartStepAndMR uses it
                    // as the MR's start node, and TryDispatching4Part routes from it.
                    part.CurTXNode = ModelManager.Instance.GetSimNodebyID(mesPort.InputNodeID) as TXNode;

                    var inputNode = ModelManager.Instance.GetSimNodebyID(Convert.ToUInt32(mesPort.InputNodeID)) as TXNode;

                    this.PutProductInFactory(simTime, part, inputNode, isTransform);
                }
            }
            catch (Exception e)
            {
                Logger.ErrorLogger.SaveLog(e);
            }

        }
        #endregion

        #region Part Step
        /// <summary>
        /// Opens a step for a part that has arrived at equipment, already bound to that equipment,
        /// and creates the matching EqpStep. It bypasses dispatching entirely.
        /// </summary>
        private void AddPartStepWithEquipment(Time simTime, Part part, Equipment eqp)
        {
            var stepData = FactoryManager.Instance.StepDatas[part.LstStep.First()];

            var partStep = new PartStep(stepData, part, eqp);

            this.DicPartStep.TryAdd(part.ID, partStep);
            AddWipCache(partStep.StepID, partStep);

            part.PartStep = partStep;

            this.PartStepCount++;

            var nowDateTime = SimEngine.Instance.SimDateTime;

            // The three transitions run at the same simTime, so the step passes through WIP and
            // ASSIGNED into TRACK_IN with equal timestamps, and the counters end with one more
            // TRACK_IN step.
            UpdatePartStepState(partStep, simTime, nowDateTime, PART_STEP_STATE.WIP);
            UpdatePartStepState(partStep, simTime, nowDateTime, PART_STEP_STATE.ASSIGNED);
            UpdatePartStepState(partStep, simTime, nowDateTime, PART_STEP_STATE.TRACK_IN);

            var productData = FactoryManager.Instance.ProductDatas[part.ProductID];

            var eqpStep = new EqpStep(eqp, stepData);
            this.EqpSteps.Add(eqpStep);

            // The entry for this product is not added first, so this line depends on the EqpStep
            // already holding a key for the product; a missing key throws KeyNotFoundException.
            eqpStep.InputProductParts[productData].Add(part);

            // The EqpStep skips DISPATCHING, starts in WAITING, and goes straight into the
            // equipment's ready lists.
            this.UpdateEqpStepState(eqpStep, simTime, nowDateTime, EQP_STEP_STATE.WAITING);

            eqp.ReadySteps.Add(eqpStep);
            eqp.ReadyParts.Add(part);
        }
        /// <summary>
        /// Decides whether a step with a partial ProcessingProbability runs, keeping the observed
        /// run rate close to that probability. The first time a product and step name are seen, the
        /// step runs and the entry becomes (1, 100). After that, the step runs when the current
        /// rate is at or below the probability, and in either case the rate is recomputed over
        /// count+1 tries. Example with probability 60: (1,100) skips and becomes (2,50); it then
        /// runs to (3,66.67), skips to (4,50), runs to (5,60), and runs again to (6,66.67) because
        /// 60 &lt;= 60.
        /// </summary>
        private bool CheckProductStepExecutionCounts(StepData stepData, Part part)
        {
            if (!ProductStepExecutionCounts.ContainsKey(part.ProductID))
            {
                ProductStepExecutionCounts[part.ProductID] = new Dictionary<string, (int, double)>
                {
                    [stepData.Name] = (1, 100)
                };
                return true;
            }

            var stepExecutionCount = ProductStepExecutionCounts[part.ProductID];

            if (!stepExecutionCount.ContainsKey(stepData.Name))
            {
                stepExecutionCount[stepData.Name] = (1, 100);
            }
            else
            {
                var currentRate = stepExecutionCount[stepData.Name];
                if (currentRate.executionRate <= stepData.ProcessingProbability)
                {
                    double newOverallRate = ((currentRate.count * currentRate.executionRate / 100) + 1) /
                                            (currentRate.count + 1) * 100;
                    stepExecutionCount[stepData.Name] = (currentRate.count + 1, newOverallRate);
                }
                else
                {
                    double newOverallRate = (currentRate.count * currentRate.executionRate / 100) /
                                            (currentRate.count + 1) * 100;
                    stepExecutionCount[stepData.Name] = (currentRate.count + 1, newOverallRate);
                    return false;
                }
            }

            return true;
        }

        private void AddPartStepAndMR(Time simTime, Part part)
        {
            var stepData = FactoryManager.Instance.StepDatas[part.LstStep.First()];

            // Probabilities 0 and 100 both bypass the rate check and run. For any other
            // probability, a false result drops the step and tries the next one recursively.
            if (stepData.ProcessingProbability != 0 && stepData.ProcessingProbability != 100 && !CheckProductStepExecutionCounts(stepData, part))
            {
                part.LstStep.RemoveAt(0);
                if(part.LstStep.Count > 0)
                {
                    AddPartStepAndMR(simTime, part);
                }
                return;
            }

            // When the next step's Description contains "Delay", leading steps are dropped while
            // their Description contains "Delay", stopping if the list empties.
            if (stepData.Description != null && stepData.Description.Contains("Delay"))
            {
                while (FactoryManager.Instance.StepDatas[part.LstStep.First()].Description.Contains("Delay"))
                {
                    part.LstStep.RemoveAt(0);
                    if (part.LstStep.Count == 0)
                    {
                        break;
                    }
                }
            }

            if (part.LstStep.Count == 0)
                return;

            // The PartStep is built before the check below. If the part already has an entry in
            // DicPartStep, nothing is opened, and no MR is created.
            var partStep = new PartStep(FactoryManager.Instance.StepDatas[part.LstStep.First()], part);

            if (!this.DicPartStep.ContainsKey(part.ID))
            {
                this.DicPartStep.TryAdd(part.ID, partStep);
                AddWipCache(partStep.StepID, partStep);
                this.PartStepCount++;
                this.WipPartStepCount++;

                part.PartStep = partStep;

                // The MR takes the MCS's current ID, which is then advanced, and is registered by
                // part ID in both this node's and the MCS's DicMR.
                var mr = new MR(this.MCS.MRCurrentID, simTime, part.CurTXNode, part);
                this.MCS.MRCurrentID++;

                part.MR = mr;
                DicMR.TryAdd(part.ID, mr);
                this.MCS.DicMR.TryAdd(mr.Part.ID, mr);
                this.MCS.MRCount++;

                partStep.WipStartTime = simTime;
                partStep.WipStartDateTime = SimEngine.Instance.SimDateTime;

                // Dispatching is tried right away, at the same simTime the step opens.
                TryDispatching4Part(simTime, part);
            }
        }

        /// <summary>
        /// Logs the part's entry into the factory, opens its first step and MR, and then delivers
        /// the part to the input node.
        /// </summary>
        private void PutProductInFactory(Time simTime, Part part, TXNode putInNode, bool isTransform)
        {
            FactoryInout factoryInout = new FactoryInout(SimEngine.Instance.SimDateTime, Convert.ToUInt32(putInNode.ID.ToString()), putInNode.Name, part.ID.ToString(), part.Name, "Input", part.ProductID, part.ProductName);
            ModelManager.Instance.SimResultDBManager.UploadFactoryInoutLog(factoryInout);

            AddPartStepAndMR(simTime, part);

            // A transformed part is added directly to the equipment's entered, completed and
            // transformed lists and receives no LOAD_ARRIVED, so putInNode must be an Equipment
            // here.
            if (isTransform)
            {
                var eqp = putInNode as Equipment;
                eqp.EnteredObjects.Add(part);
                eqp.CompletedParts.Add(part);
                eqp.TransformedParts.Add(part);
            }
            else
            {
                // Otherwise the input node is told the part has arrived.
                var simPort = new SimPort((int)PORT_TYPE.LOAD_ARRIVED, part, this);
                putInNode.ExternalFunction(simTime, simPort);
            }
        }

        /// <summary>
        /// Stamps the MR's completion time, records it, and removes it by part ID from both MR
        /// dictionaries. It then lowers the MCS's MR count and detaches the MR from the part.
        /// </summary>
        private void AlarmCompleteMR(Time curTime, MR mr)
        {
            mr.CompletedTime = curTime;
            mr.CompletedDateTime = SimEngine.Instance.SimDateTime;

            ModelManager.Instance.SimResultDBManager.CompletedMRList.Add(mr);

            this.DicMR.TryRemove(mr.Part.ID, out var x);
            this.MCS.DicMR.TryRemove(mr.Part.ID, out var y);

            this.MCS.MRCount--;

            mr.Part.MR = null;
        }
        #endregion

        /// <summary>
        /// Replaces the MCS reference with its ID so the node is not serialized inside this one.
        /// _mcs stays null until PreprocessForDeserialization runs.
        /// </summary>
        public override void PreprocessForSerialization()
        {
            base.PreprocessForSerialization();

            if (this._mcs != null)
            {
                this._mcs4Serial = _mcs.ID;
                this._mcs = null;
            }
        }
        /// <summary>
        /// This must run after ModelManager.SimNodes holds the MCS, because the node is looked up
        /// by the stored ID.
        /// </summary>
        public override void PreprocessForDeserialization()
        {
            base.PreprocessForDeserialization();

            this._mcs = (MCS)ModelManager.Instance.SimNodes[this._mcs4Serial];
        }
        #region Statistics
        /// <summary>
        /// Moves a PartStep to a new state. The counter for the old state goes down, and leaving
        /// WIP also removes the step from WipCacheByStepID. Then the new state's timestamps are set
        /// and its counter goes up, and entering WIP adds the step back to the cache. Passing the
        /// current state again resets that state's timestamps and leaves the counts unchanged. A
        /// state outside these six changes neither State nor any counter.
        /// </summary>
        public void UpdatePartStepState(PartStep partStep, Time simTime, DateTime dateTime, PART_STEP_STATE state)
        {
            var oriState = partStep.State;

            switch (oriState)
            {
                case PART_STEP_STATE.WIP:
                    RemoveWipCache(partStep.StepID, partStep);
                    this.WipPartStepCount--;
                    break;
                case PART_STEP_STATE.ASSIGNED:
                    this.AssignedPartStepCount--;
                    break;
                case PART_STEP_STATE.TRACK_IN:
                    this.TrackInPartStepCount--;
                    break;
                case PART_STEP_STATE.PROCESSING:
                    this.ProcessingPartStepCount--;
                    break;
                case PART_STEP_STATE.STEP_END:
                    this.StepEndPartStepCount--;
                    break;
                case PART_STEP_STATE.TRACK_OUT:
                    this.TrackOutPartStepCount--;
                    break;
            }

            switch (state)
            {
                case PART_STEP_STATE.WIP:
                    partStep.WipStartTime = simTime;
                    partStep.WipStartDateTime = dateTime;
                    partStep.State = PART_STEP_STATE.WIP;
                    AddWipCache(partStep.StepID, partStep);
                    this.WipPartStepCount++;
                    break;
                case PART_STEP_STATE.ASSIGNED:
                    partStep.AssignedTime = simTime;
                    partStep.AssignedDateTime = dateTime;
                    partStep.State = PART_STEP_STATE.ASSIGNED;
                    this.AssignedPartStepCount++;
                    break;
                case PART_STEP_STATE.TRACK_IN:
                    partStep.TrackInTime = simTime;
                    partStep.TrackInDateTime = dateTime;
                    partStep.State = PART_STEP_STATE.TRACK_IN;
                    this.TrackInPartStepCount++;
                    break;
                case PART_STEP_STATE.PROCESSING:
                    partStep.StepStartTime = simTime;
                    partStep.StepStartDateTime = dateTime;
                    partStep.State = PART_STEP_STATE.PROCESSING;
                    this.ProcessingPartStepCount++;
                    break;
                case PART_STEP_STATE.STEP_END:
                    partStep.StepEndTime = simTime;
                    partStep.StepEndDateTime = dateTime;
                    partStep.State = PART_STEP_STATE.STEP_END;
                    this.StepEndPartStepCount++;
                    break;
                case PART_STEP_STATE.TRACK_OUT:
                    partStep.TrackOutTime = simTime;
                    partStep.TrackOutDateTime = dateTime;
                    partStep.State = PART_STEP_STATE.TRACK_OUT;
                    this.TrackOutPartStepCount++;
                    break;
            }
        }
        /// <summary>
        /// Moves an EqpStep to a new state in the same way: the old state's counter goes down, then
        /// the new state's timestamps are set and its counter goes up. DISPATCHING records
        /// ActivatedTime, and WAITING records AssignedTime.
        /// </summary>
        public void UpdateEqpStepState(EqpStep eqpStep, Time simTime, DateTime dateTime, EQP_STEP_STATE state)
        {
            var oriState = eqpStep.State;

            switch (oriState)
            {
                case EQP_STEP_STATE.DISPATCHING:
                    this.DispatchingEqpStepCount--;
                    break;
                case EQP_STEP_STATE.WAITING:
                    this.WaitingEqpStepCount--;
                    break;
                case EQP_STEP_STATE.PROCESSING:
                    this.ProcessingEqpStepCount--;
                    break;
                case EQP_STEP_STATE.STEP_END:
                    this.StepEndEqpStepCount--;
                    break;
            }

            switch (state)
            {
                case EQP_STEP_STATE.DISPATCHING:
                    eqpStep.State = EQP_STEP_STATE.DISPATCHING;
                    eqpStep.ActivatedTime = simTime;
                    eqpStep.ActivatedDateTime = dateTime;
                    this.DispatchingEqpStepCount++;
                    break;
                case EQP_STEP_STATE.WAITING:
                    eqpStep.AssignedTime = simTime;
                    eqpStep.AssignedDateTime = dateTime;
                    eqpStep.State = EQP_STEP_STATE.WAITING;
                    this.WaitingEqpStepCount++;
                    break;
                case EQP_STEP_STATE.PROCESSING:
                    eqpStep.StepStartTime = simTime;
                    eqpStep.StepStartDateTime = dateTime;
                    eqpStep.State = EQP_STEP_STATE.PROCESSING;
                    this.ProcessingEqpStepCount++;
                    break;
                case EQP_STEP_STATE.STEP_END:
                    eqpStep.StepEndTime = simTime;
                    eqpStep.StepEndDateTime = dateTime;
                    eqpStep.State = EQP_STEP_STATE.STEP_END;
                    this.StepEndEqpStepCount++;
                    break;
            }
        }

        /// <summary>
        /// Adds the PartStep under its step ID, creating the list the first time the ID is seen.
        /// </summary>
        private void AddWipCache(uint stepID, PartStep partStep)
        {
            if (!this.WipCacheByStepID.ContainsKey(stepID))
            {
                this.WipCacheByStepID[stepID] = new List<PartStep>();
            }

            this.WipCacheByStepID[stepID].Add(partStep);
        }

        /// <summary>
        /// Removes the PartStep, and drops the step ID once its list is empty, so TryGetValue in
        /// TryDispatching4Eqp finds only steps that still have WIP entries. An unknown step ID is
        /// ignored.
        /// </summary>
        private void RemoveWipCache(uint stepID, PartStep partStep)
        {
            if (this.WipCacheByStepID.ContainsKey(stepID))
            {
                this.WipCacheByStepID[stepID].Remove(partStep);

                if (this.WipCacheByStepID[stepID].Count == 0)
                {
                    this.WipCacheByStepID.Remove(stepID);
                }
            }
        }
        #endregion
    }
}
