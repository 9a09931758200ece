/*
 * Simulates one piece of process equipment. Parts and their equipment steps move through lists in
 * a set order: dispatching, dispatched, ready, processing and completed. Enter moves an arriving
 * part to ready and promotes its step once all of that step's input parts are present; StartStep
 * then moves ready steps to processing and schedules a COMPLETE_STEP event on the shared
 * EvtCalendar. InternalFunction handles that event, builds the step's outputs by step type and
 * calls EndStep, which tracks the part out in place through the MES or sends it to the next node
 * or out of the factory. Parts without a PartStep skip this flow and only wait out the MES step
 * time before being forwarded; PreprocessForSerialization and PreprocessForDeserialization swap
 * the object lists for ID lists and back, so they work as a pair.
 */
using Geometry;
using Newtonsoft.Json;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Jalvatia.Model.Base.Structure;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public partial class Equipment : TXNode
    {
        #region Failure Data Parameters
        /// <summary>
        /// Parts pass through these lists as they are dispatched to, enter, are processed on and
        /// finish at this equipment; InitializeNode empties them and serialization replaces each
        /// with an ID list.
        /// </summary>
        [JsonIgnore]
        [Storable(false)]
        private List<Part> _dispatchingParts;
        [JsonIgnore]
        [Storable(false)]
        private List<Part> _dispatchedParts;
        [JsonIgnore]
        [Storable(false)]
        private List<Part> _readyParts;
        [JsonIgnore]
        [Storable(false)]
        private List<Part> _processingParts;
        [JsonIgnore]
        [Storable(false)]
        private List<Part> _completedParts;
        /// <summary>
        /// Read and emptied for each output product of a TRANSFORM step in InternalFunction, right
        /// after the MES has handled the PRODUCT_TRANSFORM port for that product.
        /// </summary>
        [JsonIgnore]
        private List<Part> _transformedParts;

        /// <summary>
        /// In the shown code, Enter moves steps from dispatched to ready, StartStep moves them from
        /// ready to processing and InternalFunction removes them from processing; _completedSteps
        /// is only cleared and serialized in this class.
        /// </summary>
        [JsonIgnore]
        [Storable(false)]
        private List<EqpStep> _dispatchingSteps;
        [JsonIgnore]
        [Storable(false)]
        private List<EqpStep> _dispatchedSteps;
        [JsonIgnore]
        [Storable(false)]
        private List<EqpStep> _readySteps;
        [JsonIgnore]
        [Storable(false)]
        private List<EqpStep> _processingSteps;
        [JsonIgnore]
        [Storable(false)]
        private List<EqpStep> _completedSteps;

        /// <summary>
        /// Step data linked to this equipment, keyed by step ID; SetStepDatas assigns new
        /// instances, so references taken earlier through DicStepData or Steps stop tracking the
        /// current data.
        /// </summary>
        [JsonIgnore]
        [Storable(false)]
        private Dictionary<uint, StepData> _dicStepData;
        [JsonIgnore]
        [Storable(false)]
        private List<StepData> _steps;
        #endregion

        #region Test Parameters
        /// <summary>
        /// Buffers reachable upstream and downstream within WayPointDistance, filled by
        /// InitializeInOutBuffers; InitializeNode does not reset them.
        /// </summary>
        [JsonIgnore]
        [Storable(false)]
        private List<Buffer> _inBuffers;
        [JsonIgnore]
        [Storable(false)]
        private List<Buffer> _outBuffers;
        #endregion

        #region Properties
        #region Update Port
        /// <summary>
        /// Taken from FactoryManager in Initialize and restored by ID after deserialization; most
        /// MES calls here go through this field, while the TRANSFORM output step, the TRY_TRACK_OUT
        /// branch and the no-PartStep path in Enter use FactoryManager.Instance.MES directly.
        /// </summary>
        [JsonIgnore]
        [Storable(false)]
        private MES _mes;

        [Browsable(false)]
        [Storable(false)]
        public MES MES { get { return _mes; } set { _mes = value; } }
        #endregion

        #region HMI

        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("1. Step Type")]
        public STEP_TYPE StepType { get { return _stepType; } set { _stepType = value; } }

        /// <summary>
        /// Storable integer form of StepType, which itself is not storable; the setter casts the
        /// int straight to STEP_TYPE without checking its range.
        /// </summary>
        [Browsable(false)]
        [Storable(true)]
        public int StepTypeInt { get { return Convert.ToInt32(_stepType); } set { _stepType = (STEP_TYPE)value; } }

        private STEP_TYPE _stepType;

        [Browsable(false)]
        [Storable(false)]
        public Dictionary<uint, StepData> DicStepData { get { return _dicStepData; } }


        /// <summary>
        /// Initialize sets this to "Processing" and EqpGroupName to "None"; neither is read
        /// anywhere in this class.
        /// </summary>
        [Storable(true)]
        [Category("4. Equipment Info")]
        [Browsable(true)]
        [DisplayName("2. Step Group")]
        public string StepGroupName { get; set; }
        [Storable(true)]
        [Category("4. Equipment Info")]
        [Browsable(true)]
        [DisplayName("3. Eqp Group")]
        public string EqpGroupName { get; set; }

        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("4. Steps")]
        public List<StepData> Steps { get { return _steps; } }

        /// <summary>
        /// Limit that IsReadyToDispatch places on dispatching plus dispatched steps when
        /// DispatchingType is true.
        /// </summary>
        [Browsable(true)]
        [Storable(true)]
        [Category("4. Equipment Info")]
        [DisplayName("5. Dispatching Capa")]
        public int DispatchingCapa { get { return _dispatchingCapa; } set { _dispatchingCapa = value; } }

        /// <summary>
        /// Limit that IsReadyToStep places on steps processing at once, unless the first ready step
        /// sets a BatchMaximum.
        /// </summary>
        [Browsable(true)]
        [Storable(true)]
        [Category("4. Equipment Info")]
        [DisplayName("6. Processing Capa")]
        public int ProcessingCapa { get { return _processingCapa; } set { _processingCapa = value; } }

        /// <summary>
        /// These getters return the live lists, not copies, so a caller that adds or removes items
        /// changes the equipment's state directly.
        /// </summary>
        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("7. Dispatching Parts")]
        public List<Part> DispatchingParts { get { return _dispatchingParts; } }

        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("8. Dispatched Parts")]
        public List<Part> DispatchedParts { get { return _dispatchedParts; } }


        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("9. Ready Parts")]
        public List<Part> ReadyParts { get { return _readyParts; } }

        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("10. Processing Parts")]
        public List<Part> ProcessingParts { get { return _processingParts; } }

        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("11. Completed Parts")]
        public List<Part> CompletedParts { get { return _completedParts; } }

        [Browsable(false)]
        [Storable(false)]
        public List<Part> TransformedParts { get { return _transformedParts; } }

        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("12. Dispatching Steps")]
        public List<EqpStep> DispatchingSteps { get { return _dispatchingSteps; } }

        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("13. Dispatched Steps")]
        public List<EqpStep> DispatchedSteps { get { return _dispatchedSteps; } }

        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("14. Ready Steps")]
        public List<EqpStep> ReadySteps { get { return _readySteps; } }

        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("15. Processing Steps")]
        public List<EqpStep> ProcessingSteps { get { return _processingSteps; } }

        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("16. Completed Steps")]
        public List<EqpStep> CompletedSteps { get { return _completedSteps; } }

        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("17. In Buffers")]
        public List<Buffer> InBuffers { get { return _inBuffers; } }

        [Browsable(true)]
        [Storable(false)]
        [Category("4. Equipment Info")]
        [DisplayName("18. Out Buffers")]
        public List<Buffer> OutBuffers { get { return _outBuffers; } }

        /// <summary>
        /// True makes this equipment work with MES dispatching: IsEnter admits only dispatched
        /// parts, IsReadyToDispatch checks DispatchingCapa and EndStep asks for more work. False,
        /// as LoadNode_xml sets it, admits any part while EnteredObjects is below Capa.
        /// </summary>
        [Browsable(true)]
        [Storable(true)]
        [Category("4. Equipment Info")]
        [DisplayName("19. Dispatching Type")]
        public bool DispatchingType
        {
            get
            {
                return _dispatchingType;
            }
            set
            {
                _dispatchingType = value;
            }
        }
        /// <summary>
        /// A buffer search stops extending a path once the summed TransportLine lengths reach this
        /// limit; the default is 100000.
        /// </summary>
        [Storable(false)]
        private double _wayPointDistance = 100000;


        [Browsable(true)]
        [Storable(true)]
        [Category("4. Equipment Info")]
        [DisplayName("20. WayPoint Distance")]
        public double WayPointDistance
        {
            get
            {
                return _wayPointDistance;
            }
            set
            {
                _wayPointDistance = value;
            }
        }
        /// <summary>
        /// Defaults to true, so equipment built through the constructors dispatches unless
        /// LoadNode_xml or a caller sets it to false.
        /// </summary>
        [Storable(false)]
        private bool _dispatchingType = true;

        [Storable(true)]
        private string _Bay = string.Empty;

        [Browsable(true)]
        [Category("4. Equipment Info")]
        [DisplayName("21. Bay Name")]
        public string Bay { get { return _Bay; } set { _Bay = value; } }

        /// <summary>
        /// Sum of Quantity over ReadyParts. Returns 0 when the list is null, as it is between
        /// serialization and deserialization preprocessing. For ready parts with quantities 2 and 4
        /// it returns 6.
        /// </summary>
        [Category("4. Equipment Info")]
        [DisplayName("22. Ready Quantities")]
        public double ReadyQuantities
        {
            get
            {
                double readyQuantities = 0;

                if (ReadyParts != null)
                {
                    foreach (Part part in ReadyParts)
                    {
                        readyQuantities += part.Quantity;
                    }
                }

                return readyQuantities;
            }
        }


        /// <summary>
        /// ID copies of the object lists and of the MES. PreprocessForSerialization fills them;
        /// PreprocessForDeserialization turns the lists back into objects and then nulls them.
        /// </summary>
        [Storable(false)]
        List<uint> _inBuffers4Serial;
        [Storable(false)]
        List<uint> _outBuffers4Serial;

        [Storable(false)]
        uint _mes4Serial;

        [Storable(false)]
        List<uint> _steps4Serial;

        [Storable(false)]
        List<uint> _dispatchingParts4Serial;
        [Storable(false)]
        List<uint> _dispatchedParts4Serial;
        [Storable(false)]
        List<uint> _readyParts4Serial;
        [Storable(false)]
        List<uint> _processingParts4Serial;
        [Storable(false)]
        List<uint> _completedParts4Serial;
        List<uint> _transformedParts4Serial;
        [Storable(false)]
        List<uint> _dispatchingSteps4Serial;
        [Storable(false)]
        List<uint> _dispatchedSteps4Serial;
        [Storable(false)]
        List<uint> _readySteps4Serial;
        [Storable(false)]
        List<uint> _processingSteps4Serial;
        [Storable(false)]
        List<uint> _completedSteps4Serial;

        [Storable(true)]
        private int _dispatchingCapa;
        [Storable(true)]
        private int _processingCapa;
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Both constructors end in Initialize, so every list exists on a newly built equipment
        /// before any simulation call.
        /// </summary>
        public Equipment() :
            base()
        {
            Initialize();
        }

        public Equipment(uint id, string name) :
            base(id, name)
        {
            Initialize();
        }
        #endregion

        #region Methods
        #region Public Methods
        /// <summary>
        /// Sets both capacities and Capa to 1, creates every list, takes the MES that
        /// FactoryManager holds at that moment and sets the default group names; both constructors
        /// call it.
        /// </summary>
        private void Initialize()
        {
            // Capa is the inherited limit that IsEnter compares with EnteredObjects, so by default
            // only one object may be inside at a time.
            Capa = 1;

            DispatchingCapa = 1;
            ProcessingCapa = 1;

            _dispatchingParts = new List<Part>();
            _dispatchedParts = new List<Part>();
            _readyParts = new List<Part>();
            _processingParts = new List<Part>();
            _completedParts = new List<Part>();
            _transformedParts = new List<Part>();

            _dispatchingSteps = new List<EqpStep>();
            _dispatchedSteps = new List<EqpStep>();
            _readySteps = new List<EqpStep>();
            _processingSteps = new List<EqpStep>();
            _completedSteps = new List<EqpStep>();

            _inBuffers = new List<Buffer>();
            _outBuffers = new List<Buffer>();

            _steps = new List<StepData>();
            _dicStepData = new Dictionary<uint, StepData>();

            // A later change of FactoryManager's MES is not seen here until the MES property is
            // set or the object is deserialized.
            _mes = FactoryManager.Instance.MES;

            EqpGroupName = "None";
            StepGroupName = "Processing";
            _Bay = string.Empty;
        }

        /// <summary>
        /// Prepares for a run. It stores the calendar that every later AddEvent uses, empties the
        /// part and step lists and rebuilds the step data. This override does not call the base,
        /// and it leaves EnteredObjects, the capacities and the in/out buffers as they are; the
        /// buffers are found separately by InitializeInOutBuffers.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            EvtCalendar = evtCal;

            _dispatchingParts.Clear();
            _dispatchedParts.Clear();
            _readyParts.Clear();
            _processingParts.Clear();
            _completedParts.Clear();
            _transformedParts.Clear();

            _dispatchingSteps.Clear();
            _dispatchedSteps.Clear();
            _readySteps.Clear();
            _processingSteps.Clear();
            _completedSteps.Clear();

            // Step data is rebuilt last, so each run sees how the global StepDatas are linked to
            // this equipment at that point.
            SetStepDatas();
        }

        /// <summary>
        /// Rebuilds both buffer lists by walking the link graph from this equipment, upstream first
        /// and then downstream. Each walk gets its own visited list, so a node seen upstream can
        /// still be reached downstream.
        /// </summary>
        public void InitializeInOutBuffers()
        {
            InBuffers.Clear();
            OutBuffers.Clear();

            List<TXNode> visitedNodes = new List<TXNode>();
            FindInBuffers(this, 0, WayPointDistance, ref visitedNodes);

            visitedNodes = new List<TXNode>();
            FindOutBuffers(this, 0, WayPointDistance, ref visitedNodes);
        }

        /// <summary>
        /// Lets the base handle the port first; on REQUEST_2_ENTER_ARRIVED_OBJECT it then retries
        /// admission of arrived objects through Request2EnterArrivedObjects.
        /// </summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            base.ExternalFunction(simTime, port);

            if (port.PortType == (int)SimPortType.REQUEST_2_ENTER_ARRIVED_OBJECT)
            {
                Request2EnterArrivedObjects(simTime);
            }
        }

        /// <summary>
        /// Only removes this equipment's ID from FactoryManager's Eqps; the runtime lists are left
        /// untouched.
        /// </summary>
        public override void Clear()
        {
            FactoryManager.Instance.Eqps.Remove(ID);
        }

        #region StepData
        /// <summary>
        /// Scans all global step data and keeps the entries whose IdsOfEqp contains this
        /// equipment's ID, adding each to both the dictionary and the list. New collections are
        /// assigned, so nothing from an earlier call remains.
        /// </summary>
        public void SetStepDatas()
        {
            _dicStepData = new Dictionary<uint, StepData>();
            _steps = new List<StepData>();

            foreach (StepData data in FactoryManager.Instance.StepDatas.Values)
            {
                // A repeated step ID removes the earlier dictionary entry, and the later entry is
                // added back only if it also lists this equipment; _steps keeps both.
                if (_dicStepData.ContainsKey(data.ID))
                {
                    _dicStepData.Remove(data.ID);
                }

                if (data.IdsOfEqp.Contains(ID))
                {
                    _dicStepData.Add(data.ID, data);
                    _steps.Add(data);
                }
            }
        }
        #endregion 

        #region In/Out Buffers
        /// <summary>
        /// Depth-first walk over outgoing links that collects Buffer nodes into OutBuffers.
        /// TransportLine lengths add to the distance and another Equipment ends a path. Recursion
        /// stops at visited nodes, or when the distance has reached maxLength. For example, with
        /// maxLength 100 a line of 150 is counted but not entered, so buffers beyond it are missed.
        /// </summary>
        private void FindOutBuffers(TXNode node, double length, double maxLength, ref List<TXNode> visitedNodes)
        {
            visitedNodes.Add(node);

            foreach (TXNode passThroughNode in node.OutLinkNodes)
            {
                // 들어온 곳과 나가는 곳이 같으면
                if (InLinkNodes.Contains(passThroughNode))
                    continue;

                // Because length is this call's own parameter, a TransportLine's length also
                // counts for every later neighbour in this loop; for lines of 30 and 50 leaving
                // the same node, the second is followed at the incoming distance plus 80.
                if (passThroughNode is TransportLine)
                {
                    length += (passThroughNode as TransportLine).Length;
                }
                else if (passThroughNode is Buffer)
                {
                    Buffer buffer = (passThroughNode as Buffer);

                    // A buffer is added before the visited check and whatever the distance, so a
                    // buffer reached along two paths appears twice in OutBuffers.
                    OutBuffers.Add(buffer);
                }

                // Paths never pass through another equipment: it is neither entered nor marked
                // visited.
                if (passThroughNode is Equipment)
                    continue;

                // visitedNodes is shared by reference across the whole walk, so a node reached
                // again along a second path is not explored again, even when that path is shorter.
                if (!visitedNodes.Contains(passThroughNode))
                {
                    if (length < maxLength)
                        FindOutBuffers(passThroughNode, length, maxLength, ref visitedNodes);
                }
            }
        }

        /// <summary>
        /// Same walk as FindOutBuffers over incoming links, filling InBuffers; it has no check
        /// against this equipment's own links.
        /// </summary>
        private void FindInBuffers(TXNode node, double length, double maxLength, ref List<TXNode> visitedNodes)
        {
            visitedNodes.Add(node);

            foreach (TXNode passThroughNode in node.InLinkNodes)
            {
                if (passThroughNode is TransportLine)
                {
                    length += (passThroughNode as TransportLine).Length;
                }
                else if (passThroughNode is Buffer)
                {
                    Buffer buffer = (passThroughNode as Buffer);

                    InBuffers.Add(buffer);
                }

                if (passThroughNode is Equipment)
                    continue;

                if (!visitedNodes.Contains(passThroughNode))
                {
                    if (length < maxLength)
                        FindInBuffers(passThroughNode, length, maxLength, ref visitedNodes);
                }
            }
        }
        #endregion
        #endregion

        #region Protected Methods
        /// <summary>
        /// Handles this equipment's own scheduled events. COMPLETE_STEP finishes a processing step:
        /// its input parts move to completed and drop their finished step, an ASSEMBLE step merges
        /// them into its first part, the MES is notified, outputs are built by step type, and
        /// EndStep runs while the engine is in RUN. TRY_TRACK_OUT, which Enter schedules for parts
        /// without a PartStep, reports completion to the MES and hands the part to the next node as
        /// an ARRIVE.
        /// </summary>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);

            DateTime simDateTime = SimEngine.Instance.SimDateTime;

            if (port.PortType == (int)SimPortType.COMPLETE_STEP)
            {
                EqpStep eqpStep = (port as EqpSimPort).EqpStep;

                foreach (Part part in eqpStep.InputParts)
                {
                    _processingParts.Remove(part);
                    _completedParts.Add(part);

                    // Drops the finished step from the part's remaining route; EndStep and
                    // TryTrackOut read the first entry of LstStep as the next step, and an empty
                    // list as the end of the route.
                    part.LstStep.RemoveAt(0);

                    MES.UpdatePartStepState(part.PartStep, simTime, simDateTime, PART_STEP_STATE.STEP_END);
                }

                // Each input after the first moves into the first part's Parts and is removed from
                // completed and EnteredObjects, so only the first part goes on; with inputs A, B
                // and C, A ends up holding B and C.
                if (eqpStep.StepType == STEP_TYPE.ASSEMBLE && eqpStep.InputParts.Count > 1)
                {
                    Part inputPart = eqpStep.InputParts[0];
                    for (int i = 1; i < eqpStep.InputParts.Count; i++)
                    {
                        Part part = eqpStep.InputParts[i];
                        inputPart.Parts.Add(part);
                        inputPart.PosVec3 = PosVec3;

                        _completedParts.Remove(part);
                        EnteredObjects.Remove(part);
                    }
                }

                _processingSteps.Remove(eqpStep);

                MES.UpdateEqpStepState(eqpStep, simTime, simDateTime, EQP_STEP_STATE.STEP_END);

                EqpSimPort endPort = new EqpSimPort((int)SimPortType.END_OF_PROCESS_STEPPING_PART, this, eqpStep);
                MES.ExternalFunction(simTime, endPort);

                switch (eqpStep.StepType)
                {
                    // STAY keeps every input part as output, filed under its product's data in
                    // OutputProductParts.
                    case STEP_TYPE.STAY:
                        foreach (Part part in eqpStep.InputParts)
                        {
                            ProductData productData = FactoryManager.Instance.ProductDatas[part.ProductID];
                            if (!eqpStep.OutputProductParts.ContainsKey(productData))
                            {
                                eqpStep.OutputProductParts.Add(productData, new List<Part>());
                            }

                            eqpStep.OutputProductParts[productData].Add(part);
                        }
                        break;
                    // ASSEMBLE outputs only the first input, which by this point holds the other
                    // inputs as sub-parts.
                    case STEP_TYPE.ASSEMBLE:
                        Part outputPart = eqpStep.InputParts.First();
                        eqpStep.OutputParts.Add(outputPart);

                        ProductData outputProductData = FactoryManager.Instance.ProductDatas[outputPart.ProductID];
                        if (!eqpStep.OutputProductParts.ContainsKey(outputProductData))
                        {
                            eqpStep.OutputProductParts.Add(outputProductData, new List<Part>());
                        }
                        eqpStep.OutputProductParts[outputProductData].Add(outputPart);
                        break;
                    case STEP_TYPE.DEASSEMBLE:
                        Part decomposedPart = eqpStep.InputParts.First();

                        foreach (uint productId in eqpStep.StepData.OutputProducts.Keys)
                        {
                            ProductData PD = FactoryManager.Instance.ProductDatas[productId];

                            List<Part> tempParts = decomposedPart.Parts.Where(x => x.ProductID == PD.ProductID).ToList();
                        }
                        break;
                    // TRANSFORM first consumes inputs according to the step's InputProducts, where
                    // Item2 gives the unit and Item1 the amount, and then asks the MES to produce
                    // each output product.
                    case STEP_TYPE.TRANSFORM:
                        // Input Part Transform
                        foreach (var kvp in eqpStep.StepData.InputProducts)
                        {
                            ProductData PD = FactoryManager.Instance.ProductDatas[kvp.Key];

                            switch (kvp.Value.Item2)
                            {
                                // With COUNT, every input part of this product leaves the factory,
                                // whatever Item1 holds.
                                case UNIT_TYPE.COUNT:
                                    List<Part> inputParts = eqpStep.InputParts.Where(x => x.ProductID == kvp.Key).ToList();

                                    foreach (Part part in inputParts)
                                    {
                                        LeaveFactory(simTime, part);
                                    }

                                    break;
                                // With QUANTITY, Item1 units are taken from the first input part
                                // of this product that holds at least that much; smaller parts are
                                // skipped. With Item1 = 5, a part of 12 keeps 7 and stays, and a
                                // part of exactly 5 leaves the factory. A part of 8 drops to 3,
                                // below 5, so the 3 goes to the first ready part of the same
                                // product and the emptied part leaves; if no such ready part
                                // exists, it keeps the 3.
                                case UNIT_TYPE.QUANTITY:
                                    List<Part> inputTempParts = eqpStep.InputParts.Where(x => x.ProductID == kvp.Key).ToList();
                                    
                                    uint stepInputQuantity = kvp.Value.Item1;

                                    foreach (var part in inputTempParts)
                                    {
                                        if (part.Quantity > stepInputQuantity)
                                        {
                                            part.Quantity -= stepInputQuantity;

                                            if (part.Quantity < stepInputQuantity)
                                            {
                                                // Quantity update
                                                foreach (Part redayPart in ReadyParts)
                                                {

                                                    if (part.ProductID == redayPart.ProductID)
                                                    {
                                                        redayPart.Quantity += part.Quantity;
                                                        part.Quantity = 0;

                                                        LeaveFactory(simTime, part);

                                                        break;
                                                    }
                                                }
                                            }

                                            // Only one part is consumed per input product; the
                                            // break ends the scan after the first part that held
                                            // enough.
                                            break;
                                        }
                                        else if (part.Quantity == stepInputQuantity)
                                        {
                                            LeaveFactory(simTime, part);
                                            break;
                                        }
                                    }
                                    break;
                            }
                        }

                        // Output Part Transform
                        foreach (var kvp in eqpStep.StepData.OutputProducts)
                        {
                            ProductData PD = FactoryManager.Instance.ProductDatas[kvp.Key];

                            MESPort mPort;

                            switch (kvp.Value.Item2)
                            {
                                case UNIT_TYPE.COUNT:
                                    mPort = new MESPort((int)SimPortType.PRODUCT_TRANSFORM, PD.ProductID, kvp.Value.Item1, this.ID, FactoryManager.Instance.MES);
                                    break;
                                default:
                                    mPort = new MESPort((int)SimPortType.PRODUCT_TRANSFORM, PD.ProductID, (uint)1, this.ID, FactoryManager.Instance.MES, kvp.Value.Item1);
                                    break;
                            }
                            FactoryManager.Instance.MES.ExternalFunction(simTime, mPort);

                            foreach (Part part in _transformedParts)
                            {
                                if (!eqpStep.OutputProductParts.ContainsKey(PD))
                                {
                                    eqpStep.OutputProductParts.Add(PD, new List<Part>());
                                }

                                eqpStep.OutputProductParts[PD].Add(part);
                            }
                            _transformedParts.Clear();
                        }
                        break;
                }

                // Outside the RUN state the outputs stay recorded on the step and nothing is
                // tracked out.
                if (SimEngine.Instance.EngineState == ENGINE_STATE.RUN)
                {
                    EndStep(simTime, (EqpSimPort)port);
                }
            }
            else if (port.PortType == (int)SimPortType.TRY_TRACK_OUT) // 편집기 Schedule 의 부품 : 공정을 마치면 MES 가 다음 MR 을 주고, 다음 노드로
            {
                FactoryManager.Instance.MES.AlarmCompleteProcess(simTime, (Part)port.Object, this);
                GetNextTXNode().ExternalFunction(simTime, new SimPort((int)SimPort.PORT_TYPE.ARRIVE, port.Object, this));
            }
        }

        /// <summary>
        /// Decides where a finished step's output goes, using the first output part and the next
        /// step it needs, looked up only among this equipment's Steps. The part is tracked out in
        /// place through the MES when that next step can run here: after a single-input STAY step,
        /// or after a single-input TRANSFORM step when the next input is measured by QUANTITY and
        /// is already met. Otherwise the outputs leave through TryTrackOut and, when dispatching,
        /// more work is requested. A ready step then starts if IsReadyToStep allows.
        /// </summary>
        protected virtual void EndStep(Time simTime, EqpSimPort port)
        {
            EqpStep eqpStep = port.EqpStep;
            var stepData = eqpStep.StepData;
            var processUnit = stepData.ProcessingUnit;

            DateTime simDateTime = SimEngine.Instance.SimDateTime;

            // 설비에서 진행되고 있던 Step이있을 경우 TryTrackOut을 수행한다.
            if (eqpStep != null)
            {
                // First() throws on an empty list, so OutputParts must hold at least one part when
                // EndStep runs.
                Part eqpStepOuputPart = eqpStep.OutputParts.First();

                // nextStepData is null when the part has no steps left or its next step ID is not
                // one of this equipment's steps; only the first output part is checked.
                StepData nextStepData = Steps.Find(x => { return eqpStepOuputPart.LstStep.Count > 0 && x.ID == eqpStepOuputPart.LstStep.First(); });

                // STAY 조건 : STEP_INPUT_PART_COUNT = 1, STEP_TYPE = STAY, DST(NEXT STEP)에 path가 존재
                if ((eqpStep.InputPartCount == 1) && (eqpStep.StepData.StepType == STEP_TYPE.STAY) && (nextStepData != null))
                {
                    MES.UpdatePartStepState(eqpStepOuputPart.PartStep, simTime, simDateTime, PART_STEP_STATE.TRACK_OUT);
                    eqpStepOuputPart.PartStep.TrackOutTime = simTime;
                    eqpStepOuputPart.PartStep.TrackOutDateTime = SimEngine.Instance.SimDateTime;

                    SimPort trackOutPort = new SimPort((int)SimPortType.TRACK_OUT_PART_STEP, eqpStepOuputPart, this);
                    MES.ExternalFunction(simTime, trackOutPort);
                }
                else if (eqpStep.StepData.StepType == STEP_TYPE.TRANSFORM && nextStepData != null)
                {
                    // 다음 step의 input Product 수량 체크
                    uint nextProductId = nextStepData.InputProducts.First().Key;
                    var nextProductCnt = nextStepData.InputProducts.First().Value;
                    ProductData nextProductData = FactoryManager.Instance.ProductDatas[nextProductId];

                    // Example: the next step needs 5 by QUANTITY and the part now holds 7, so it
                    // is tracked out here; a part holding 3 goes through TryTrackOut instead.
                    if (eqpStep.InputPartCount == 1 && nextProductCnt.Item2 == UNIT_TYPE.QUANTITY && eqpStepOuputPart.Quantity >= nextProductCnt.Item1)
                    {
                        MES.UpdatePartStepState(eqpStepOuputPart.PartStep, simTime, simDateTime, PART_STEP_STATE.TRACK_OUT);
                        eqpStepOuputPart.PartStep.TrackOutTime = simTime;
                        eqpStepOuputPart.PartStep.TrackOutDateTime = SimEngine.Instance.SimDateTime;

                        SimPort trackOutPort = new SimPort((int)SimPortType.TRACK_OUT_PART_STEP, eqpStepOuputPart, this);
                        MES.ExternalFunction(simTime, trackOutPort); 
                    }
                    else
                    {
                        TryTrackOut(simTime, port);
                        if (DispatchingType)
                        {
                            RequestDispatching(simTime);
                        }
                    }

                }
                else
                {
                    // In this branch a BATCH step asks for more dispatching only once
                    // EnteredObjects is empty, so no new work is requested while anything is still
                    // inside.
                    TryTrackOut(simTime, port);
                    if (DispatchingType)
                    {
                        if (eqpStep.StepData.ProcessingUnit != PROCESSING_UNIT.BATCH ||
                            EnteredObjects.Count <= 0)
                        {
                            RequestDispatching(simTime);
                        }
                    }
                }
            }
            else
            {
                TryTrackOut(simTime, port);
                if (DispatchingType)
                {
                    if (eqpStep.StepData.ProcessingUnit != PROCESSING_UNIT.BATCH ||
                        ProcessingParts.Count <= 0)
                    {
                        RequestDispatching(simTime);
                    }
                }
            }

            // This check follows every branch, so a step made ready earlier starts as soon as
            // processing capacity allows.
            if (IsReadyToStep())
            {
                StartStep(simTime);
            }
        }

        /// <summary>
        /// Sends a DEQUEUEING_CHECK from this equipment to the MES; what is dispatched in response
        /// is decided there.
        /// </summary>
        protected virtual void RequestDispatching(Time simTime)
        {
            SimPort rPort = new SimPort((int)SimPortType.DEQUEUEING_CHECK, this);
            MES.ExternalFunction(simTime, rPort);
        }

        /// <summary>
        /// With dispatching on, a part is accepted when dispatching plus dispatched steps are below
        /// DispatchingCapa, or when it can fill a slot in a step still being dispatched. With
        /// capacity 1 and one dispatching step, 1 &lt; 1 is false, so only a part that completes
        /// that step is accepted. With dispatching off every part is accepted.
        /// </summary>
        public bool IsReadyToDispatch(Part part)
        {
            bool retVal;

            if (DispatchingType)
            {
                if (DispatchingSteps.Count + DispatchedSteps.Count < DispatchingCapa || 
                    IsUndispatchedPartInEqpStep(part))
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }
            }
            else
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Looks through the steps still being dispatched for one that has gathered fewer parts of
        /// this product than its InputProducts amount: a step needing 3 that holds 2 gives true,
        /// one holding 3 does not. The InputProducts lookup by ProductID expects each gathered
        /// product to be listed there.
        /// </summary>
        public bool IsUndispatchedPartInEqpStep(Part part)
        {
            foreach (EqpStep eqpStep in DispatchingSteps)
            {
                foreach (var inputProductParts in eqpStep.InputProductParts)
                {
                    if (inputProductParts.Key.ProductID == part.ProductID)
                    {
                        if ((long)eqpStep.StepData.InputProducts[part.ProductID].Item1 > inputProductParts.Value.Count)
                        {
                            return true;
                        }                      
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// With dispatching on, a part may enter when it is one of DispatchedParts and
        /// EnteredObjects is below Capa; if the first dispatched part's step is BATCH, any port is
        /// admitted regardless of Capa. With dispatching off only Capa matters: with Capa 1 and one
        /// object inside, 1 &gt; 1 fails and entry is refused.
        /// </summary>
        public override bool IsEnter(SimPort port)
        {
            if (DispatchingType)
            {
                // DispatchedParts[0].PartStep is dereferenced, so dispatched parts are expected to
                // carry a PartStep.
                if (DispatchedParts.Any() && DispatchedParts[0].PartStep.StepData.ProcessingUnit == PROCESSING_UNIT.BATCH)
                {
                    return true;
                }

                if (Capa > EnteredObjects.Count &&
                    DispatchedParts.Contains(port.Object as Part))
                {
                    return true;
                }

                return false;
            }
            else
            {
                if (Capa > EnteredObjects.Count)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Starts every step that is ready when called, without checking ProcessingCapa again. The
        /// step's gathered parts move from ready to processing and are appended to InputParts, the
        /// step moves to processing, and a COMPLETE_STEP event goes on the calendar after the
        /// processing time. The loop runs over a copy, which lets _readySteps change inside it.
        /// </summary>
        protected virtual void StartStep(Time simTime)
        {
            List<EqpStep> readySteps = new List<EqpStep>();
            readySteps.AddRange(_readySteps);

            // setupTime is computed from the first step that yields a nonzero time and reused for
            // the later steps in the same call; if the first step takes 12, the second is also
            // scheduled 12 later, whatever its own data says.
            double setupTime = 0;
            foreach (EqpStep eqpStep in readySteps)
            {
                #region Update Part, Step State
                double count = 0;
                double quantity = 0;
                DateTime simDateTime = SimEngine.Instance.SimDateTime;
                foreach (var inputProductParts in eqpStep.InputProductParts)
                {
                    foreach (Part part in inputProductParts.Value)
                    {
                        MES.UpdatePartStepState(part.PartStep, simTime, simDateTime, PART_STEP_STATE.PROCESSING);

                        _processingParts.Add(part);
                        _readyParts.Remove(part);
                        eqpStep.InputParts.Add(part);

                        // count is the number of input parts and quantity the sum of their
                        // Quantity; both feed GetProcessingTime.
                        count++;
                        quantity += part.Quantity;
                    }
                }
               

                _readySteps.Remove(eqpStep);
                _processingSteps.Add(eqpStep);

                MES.UpdateEqpStepState(eqpStep, simTime, simDateTime, EQP_STEP_STATE.PROCESSING);

                SimPort port = new EqpSimPort((int)SimPortType.COMPLETE_STEP, this, eqpStep);

                var processUnit = eqpStep.StepData.ProcessingUnit;

                if (setupTime == 0)
                {
                    setupTime = GetProcessingTime(eqpStep, count, quantity);
                }
                #endregion

                EvtCalendar.AddEvent(simTime + setupTime, this, port);
            }
        }    

        /// <summary>
        /// Draws a fresh processing time from the step's time data and stores it back on the shared
        /// StepData. For STAY steps it then scales the time by sampling probability and processing
        /// unit; other step types get the drawn time unchanged.
        /// </summary>
        protected double GetProcessingTime(EqpStep eqpStep, double count, double quantity)
        {
            var stepData = DicStepData[eqpStep.StepID];

            // Rebuilding ProcessingTime on each call gives each step start a new draw. The step
            // must be in DicStepData, meaning it was linked to this equipment when SetStepDatas
            // last ran.
            stepData.ProcessingTime = stepData.SetProcessingTime(stepData.ProcessingTimeData);

            double processingTime = stepData.ProcessingTime.GetNumber();

            double cascading = 0;
            double probability = 0;
            if(stepData.StepType == STEP_TYPE.STAY)
            {
                if(stepData.CascadingIntervalTime != 0)
                {
                    cascading = stepData.CascadingIntervalTime;
                }
            }
            // 샘플링 검사 설정 계산 
            if(stepData.StepType == STEP_TYPE.STAY)
            {
                // When SamplingProbability is neither 0 nor 100, the time is multiplied by
                // SamplingProbability / 100; 0 and 100 both leave it unchanged.
                if (stepData.SamplingProbability != 0 && stepData.SamplingProbability != 100)
                {
                    probability = stepData.SamplingProbability / 100;
                    processingTime = processingTime * probability;
                }
            }

            // PART multiplies by the part count, so 10 per part for 3 parts gives 30. UNIT adds
            // CascadingIntervalTime for each unit after the first, so 10 plus 2 × (5 − 1) gives 18
            // for quantity 5. Other units keep the time as drawn.
            switch (stepData.ProcessingUnit)
            {
                case PROCESSING_UNIT.PART:
                    if (stepData.StepType == STEP_TYPE.STAY)
                    {
                        processingTime = processingTime * count;
                    }
                    break;
                case PROCESSING_UNIT.UNIT:
                    if (stepData.StepType == STEP_TYPE.STAY)
                    {
                        processingTime = processingTime + (stepData.CascadingIntervalTime * (quantity - 1));
                    }
                    break;
            }

            return processingTime;
        }

        private void UpdateProductStepExecutionCounts(EqpStep eqpStep, Part part)
        {
            StepData stepData = DicStepData[eqpStep.StepID];

            var productStepCountsAndRates = MES.ProductStepExecutionCounts[part.ProductID];

            var stepCountAndRate = productStepCountsAndRates[stepData.Name];

            if (stepCountAndRate.Item1 == 1 && stepCountAndRate.Item2 == 100)
            {
                return;
            }

            double result = (((stepCountAndRate.Item1 * stepCountAndRate.Item2 / 100) + 1) / (stepCountAndRate.Item1 + 1)) * 100;

            productStepCountsAndRates[stepData.Name] = (stepCountAndRate.Item1 + 1, result);

        }

        /// <summary>
        /// Each output part with steps left goes to the next node as a TRY_TRACK_OUT; a part with
        /// no steps left leaves the factory through LeaveFactory. GetNextTXNode is called again for
        /// each part.
        /// </summary>
        protected void TryTrackOut(Time simTime, EqpSimPort port)
        {
            EqpStep eqpStep = port.EqpStep;
            var stepData = eqpStep.StepData;
            var processUnit = stepData.ProcessingUnit;

            foreach (Part part in eqpStep.OutputParts)
            {
                if (part.LstStep.Count > 0)
                {
                    SimPort tryTrackOut = new SimPort((int)SimPortType.TRY_TRACK_OUT, part, this);
                    GetNextTXNode().ExternalFunction(simTime, tryTrackOut);
                }
                else
                {
                    LeaveFactory(simTime, part);
                }
            }
        }

        /// <summary>
        /// Removes a part from the simulation. It requests transport through this node's own
        /// ExternalFunction, logs an Output row to the results database, then removes and deletes
        /// the part, and logs, removes and deletes each of its sub-parts the same way.
        /// </summary>
        protected void LeaveFactory(Time simTime, Part part)
        {
            SimPort simPort = new SimPort((int)SimPortType.REQUEST_TRANSPORT, part, this);
            ExternalFunction(simTime, simPort);

            FactoryInout factoryInout = new FactoryInout(SimEngine.Instance.SimDateTime, Convert.ToUInt32(ID.ToString()), Name,
                                                         part.ID.ToString(), part.Name, "Output", part.ProductID, part.ProductName);
            ModelManager.Instance.SimResultDBManager.UploadFactoryInoutLog(factoryInout);

            ModelManager.Instance.RemovePart(part);
            ModelManager.Instance.DeletePart(part);

            // Sub-parts include the extra inputs that an ASSEMBLE step moved into this part's
            // Parts; they leave together with it.
            if (part.Parts.Count > 0)
            {
                foreach (Part subPart in part.Parts)
                {
                    factoryInout = new FactoryInout(SimEngine.Instance.SimDateTime, Convert.ToUInt32(ID.ToString()), Name,
                                                    subPart.ID.ToString(), subPart.Name, "Output", subPart.ProductID, subPart.ProductName);
                    ModelManager.Instance.SimResultDBManager.UploadFactoryInoutLog(factoryInout);

                    ModelManager.Instance.RemovePart(subPart);
                    ModelManager.Instance.DeletePart(subPart);
                }
            }
        }

        /// <summary>
        /// After the base entry, the part takes this equipment's position. A part without a
        /// PartStep only reports its MR to the MES and schedules a TRY_TRACK_OUT after the MES step
        /// time. Otherwise the MES is told of the arrival and the track-in, the part moves from
        /// dispatched to ready, its dispatched step becomes ready once all its input parts are
        /// ready, and a step starts if IsReadyToStep allows.
        /// </summary>
        protected override void Enter(Time simTime, SimPort port)
        {
            base.Enter(simTime, port);

            Part part = port.Object as Part;

            part.PosVec3 = PosVec3;

            if (part.PartStep == null) // 편집기 Schedule 의 부품 (소스 핀이 만듦) : MR 을 마치고 그 공정 시간 뒤 다음 노드로
            {
                var mes = FactoryManager.Instance.MES;
                mes.AlarmCompleteMR(simTime, part, this);
                // The scheduled port has no sender node; the TRY_TRACK_OUT branch of
                // InternalFunction reads only its type and Object.
                EvtCalendar.AddEvent(simTime + mes.GetStepTime(part), this, new SimPort((int)SimPortType.TRY_TRACK_OUT, part));
                return;
            }

            SimPort newPart = new SimPort((int)SimPortType.DONE_PROCESS_STEPPING_PART, part);
            MES.ExternalFunction(simTime, newPart);

            MES.UpdatePartStepState(part.PartStep, simTime, SimEngine.Instance.SimDateTime, PART_STEP_STATE.TRACK_IN);

            _dispatchedParts.Remove(part);
            _readyParts.Add(part);

            // dispatchedStep is null when no dispatched step holds this part; Contains is then
            // false and no step is promoted.
            EqpStep dispatchedStep = GetDispatchedEqpStep(part);

            if (_dispatchedSteps.Contains(dispatchedStep))
            {
                // An empty InputParts list leaves stepIsReady true, so such a step is promoted as
                // soon as one of its parts enters.
                bool stepIsReady = true;
                foreach (Part inputPart in dispatchedStep.InputParts)
                {
                    if (!_readyParts.Contains(inputPart))
                    {
                        stepIsReady = false;
                        break;
                    }
                }

                if (stepIsReady)
                {
                    _dispatchedSteps.Remove(dispatchedStep);
                    _readySteps.Add(dispatchedStep);
                }
            }

            if (IsReadyToStep())
            {
                StartStep(simTime);
            }
        }

        /// <summary>
        /// Removes the leaving part from completed. If the part's current step belongs to this
        /// equipment, it records TRACK_OUT for the part and for each child part whose step is also
        /// here, then sends DONE_TRACK_OUT_PART_STEP to the MES. Finally it retries admission once
        /// for each port that has arrived.
        /// </summary>
        protected override void Leave(Time simTime, SimPort port)
        {
            Part part = (port.Object as Part);

            _completedParts.Remove(part);

            DateTime simDateTime = SimEngine.Instance.SimDateTime;

            if (part.PartStep != null && part.PartStep.EqpID == ID)
            {
                // Part 상태 반영할 때, Service Time 계산하려면 part, parent part 상태를 반영해야 함.
                // 따라서 part 와 parentpart 의 PartStep을 별도로 MES에 보내서 동일하게 상태 반영해야 함.

                MES.UpdatePartStepState(part.PartStep, simTime, simDateTime, PART_STEP_STATE.TRACK_OUT);
                foreach (Part childPart in part.Parts)
                {
                    if (childPart.PartStep != null && childPart.PartStep.EqpID == ID)
                    {
                        MES.UpdatePartStepState(childPart.PartStep, simTime, simDateTime, PART_STEP_STATE.TRACK_OUT);
                    }
                }

                SimPort donePort = new SimPort((int)SimPortType.DONE_TRACK_OUT_PART_STEP, part, this);

                MES.ExternalFunction(simTime, donePort);
            }

            // The count is read before the loop because Request2EnterArrivedObjects may change
            // ArrivedPorts; with 3 ports waiting, it is called exactly 3 times.
            int arrivedCount = ArrivedPorts.Count;
            for (int i = 0; i < arrivedCount; i++)
            {
                Request2EnterArrivedObjects(simTime);
            }
        }

        /// <summary>
        /// Decides whether StartStep may run. When the first ready step has a BatchMaximum, only
        /// batch size matters: it waits while the summed ReadyParts quantity is below BatchMinimum
        /// and parts are still dispatched, and otherwise returns true without checking
        /// ProcessingCapa. Without a BatchMaximum, it returns true when ready steps exist and fewer
        /// than ProcessingCapa steps are processing.
        /// </summary>
        protected bool IsReadyToStep()
        {
            bool retVal = false;

            if (_readySteps.Count > 0 && _readySteps[0].StepData.BatchMaximum != 0)
            {
                double readyPartQuantity = 0;

                foreach (Part part in this.ReadyParts)
                {
                    readyPartQuantity += part.Quantity;
                }

                // Example: with BatchMinimum 10, a ready quantity of 6 and two parts still
                // dispatched, it returns false; once no part is dispatched, it returns true even
                // with 6.
                if (readyPartQuantity < _readySteps[0].StepData.BatchMinimum && DispatchedParts.Count != 0)
                {
                    return false;
                }

                return true;
            }

            if (_readySteps.Count > 0 && ProcessingCapa > _processingSteps.Count)
            {
                retVal = true;
            }

            return retVal;
        }
        #endregion

        #region Privated Methods
        /// <summary>
        /// Returns the first dispatched step whose input lists contain this part, or null. The
        /// match is by ID and then by reference, so a different Part instance with the same ID does
        /// not match.
        /// </summary>
        public EqpStep GetDispatchedEqpStep(Part part)
        {
            foreach (EqpStep eqpStep in DispatchedSteps)
            {
                foreach (List<Part> parts in eqpStep.InputProductParts.Values)
                {
                    if (parts.Find(x => x.ID == part.ID) == part)
                    {
                        return eqpStep;
                    }
                }
            }

            return null;
        }
        #endregion

        #region Import
        /// <summary>The designer's equipments (Equipment rows: Draw > Equipment), with the size and rotation the window draws them by.</summary>
        public static void LoadNode_xml()
        {
            // Builds one equipment per row and registers it with ModelManager. Position needs at
            // least three comma-separated numbers, which Convert parses with the current culture
            // like the other fields; DispatchingCapa keeps its default of 1, while ProcessingCapa
            // comes from the row.
            foreach (DataRow row in XmlDB.Instance.GetDataTablebyNodeName("Equipment").Rows)
            {
                string[] pos = row["Position"].ToString().Split(',');
                ModelManager.Instance.AddNode(new Equipment(Convert.ToUInt32(row["_id"]), row["_name"].ToString())
                {
                    ProcessingCapa = Convert.ToInt32(row["_processingCapa"]),
                    Width = Convert.ToDouble(row["_width"]),
                    Height = Convert.ToDouble(row["_height"]),
                    Depth = Convert.ToDouble(row["_depth"]),
                    RotateX = Convert.ToSingle(row["CurrentRotateX"]),
                    RotateY = Convert.ToSingle(row["CurrentRotateY"]),
                    RotateZ = Convert.ToSingle(row["CurrentRotateZ"]),
                    PosVec3 = new PVector3(Convert.ToDouble(pos[0]), Convert.ToDouble(pos[1]), Convert.ToDouble(pos[2])),
                    LayerName = row["Node_Layer"].ToString(),
                    DispatchingType = false, // 편집기 Schedule 의 MES 는 디스패칭하지 않음 : 경로가 데려온 부품을 받는다
                });
            }
        }
        #endregion

        #region IVerifiable members
        /// <summary>
        /// Adds one EQUIPMENT_DOES_NOT_HAVE_STEP entry when no global step data lists this
        /// equipment's ID, and otherwise returns an empty list. It counts the links directly rather
        /// than reading DicStepData, so it does not depend on SetStepDatas having run.
        /// </summary>
        public override List<SimNodeIntegrityLog> CheckIntegrity()
        {
            List<SimNodeIntegrityLog> errorList = new List<SimNodeIntegrityLog>();

            int cnt = 0;

            foreach (StepData stepData in FactoryManager.Instance.StepDatas.Values)
            {
                if (stepData.IdsOfEqp.Contains(ID))
                    cnt++;
            }

            if (cnt == 0)
            {
                errorList.Add(new SimNodeIntegrityLog()
                {
                    NodeType = GetType().Name,
                    ID = ID,
                    Name = Name,
                    ParentNodeName = ParentNode != null ? ParentNode.Name : string.Empty,
                    FloorName = Floor != null ? Floor.Name : string.Empty,
                    ErrorType = IntegrityErrors.Type.EQUIPMENT_DOES_NOT_HAVE_STEP.ToString(),
                    LogDetail = IntegrityErrors.Details[IntegrityErrors.Type.EQUIPMENT_DOES_NOT_HAVE_STEP.ToString()]
                });
            }

            return errorList;
        }
        #endregion

        #region ISerializable Support
        /// <summary>
        /// Replaces each runtime list with a list of IDs (parts by ID, steps by EqpStepID) and sets
        /// the object list to null; the MES is saved by ID, but its field stays set. Until
        /// PreprocessForDeserialization runs, methods that use the nulled lists will hit null,
        /// though ReadyQuantities handles it. _steps and _dicStepData are not saved; SetStepDatas
        /// rebuilds them.
        /// </summary>
        public override void PreprocessForSerialization()
        {
            base.PreprocessForSerialization();

            // The null checks keep a second call from overwriting the saved IDs, because after the
            // first call the object list is already null.
            if (_inBuffers != null)
            {
                _inBuffers4Serial = new List<uint>();

                foreach (var inBuffer in _inBuffers)
                {
                    _inBuffers4Serial.Add(inBuffer.ID);
                }

                _inBuffers = null;
            }

            if (_outBuffers != null)
            {
                _outBuffers4Serial = new List<uint>();

                foreach (var outBuffer in _outBuffers)
                {
                    _outBuffers4Serial.Add(outBuffer.ID);
                }

                _outBuffers = null;
            }

            if (_mes != null)
            {
                _mes4Serial = _mes.ID;
            }

            if (_dispatchingParts != null)
            {
                _dispatchingParts4Serial = new List<uint>();

                foreach (var part in _dispatchingParts)
                {
                    _dispatchingParts4Serial.Add(part.ID);
                }

                _dispatchingParts = null;
            }

            if (_dispatchedParts != null)
            {
                _dispatchedParts4Serial = new List<uint>();

                foreach (var part in _dispatchedParts)
                {
                    _dispatchedParts4Serial.Add(part.ID);
                }

                _dispatchedParts = null;
            }

            if (_readyParts != null)
            {
                _readyParts4Serial = new List<uint>();

                foreach (var part in _readyParts)
                {
                    _readyParts4Serial.Add(part.ID);
                }

                _readyParts = null;
            }

            if (_processingParts != null)
            {
                _processingParts4Serial = new List<uint>();

                foreach (var part in _processingParts)
                {
                    _processingParts4Serial.Add(part.ID);
                }

                _processingParts = null;
            }

            if (_completedParts != null)
            {
                _completedParts4Serial = new List<uint>();

                foreach (var part in _completedParts)
                {
                    _completedParts4Serial.Add(part.ID);
                }

                _completedParts = null;
            }

            if (_transformedParts != null)
            {
                _transformedParts4Serial = new List<uint>();

                foreach (var part in _transformedParts)
                {
                    _transformedParts4Serial.Add(part.ID);
                }

                _transformedParts = null;
            }

            if (_dispatchingSteps != null)
            {
                _dispatchingSteps4Serial = new List<uint>();

                foreach (var step in _dispatchingSteps)
                {
                    _dispatchingSteps4Serial.Add(step.EqpStepID);
                }

                _dispatchingSteps = null;
            }

            if (_dispatchedSteps != null)
            {
                _dispatchedSteps4Serial = new List<uint>();

                foreach (var step in _dispatchedSteps)
                {
                    _dispatchedSteps4Serial.Add(step.EqpStepID);
                }

                _dispatchedSteps = null;
            }

            if (_readySteps != null)
            {
                _readySteps4Serial = new List<uint>();

                foreach (var step in _readySteps)
                {
                    _readySteps4Serial.Add(step.EqpStepID);
                }

                _readySteps = null;
            }

            if (_processingSteps != null)
            {
                _processingSteps4Serial = new List<uint>();

                foreach (var step in _processingSteps)
                {
                    _processingSteps4Serial.Add(step.EqpStepID);
                }

                _processingSteps = null;
            }

            if (_completedSteps != null)
            {
                _completedSteps4Serial = new List<uint>();

                foreach (var step in _completedSteps)
                {
                    _completedSteps4Serial.Add(step.EqpStepID);
                }

                _completedSteps = null;
            }
        }

        /// <summary>
        /// Rebuilds each list from its saved IDs and then clears the ID list. Buffers come from
        /// ModelManager's SimNodes with a cast to Buffer, and parts from its Parts, so those must
        /// be loaded first. Steps are matched by EqpStepID in the current MES's EqpSteps, and an ID
        /// with no match adds a null entry.
        /// </summary>
        public override void PreprocessForDeserialization()
        {
            base.PreprocessForDeserialization();

            if (_inBuffers4Serial != null)
            {
                _inBuffers = new List<Buffer>();

                foreach (var inBufferId in _inBuffers4Serial)
                {
                    _inBuffers.Add((Buffer)ModelManager.Instance.SimNodes[inBufferId]);
                }

                _inBuffers4Serial = null;
            }

            if (_outBuffers4Serial != null)
            {
                _outBuffers = new List<Buffer>();

                foreach (var outBufferId in _outBuffers4Serial)
                {
                    _outBuffers.Add((Buffer)ModelManager.Instance.SimNodes[outBufferId]);
                }

                _outBuffers4Serial = null;
            }

            // Unlike the list lookups, this one checks ContainsKey first, so an unknown MES ID
            // leaves the MES taken in Initialize in place; _mes4Serial is not reset.
            if (ModelManager.Instance.SimNodes.ContainsKey(_mes4Serial))
            {
                _mes = (MES)ModelManager.Instance.SimNodes[_mes4Serial];
            }

            if (_dispatchingParts4Serial != null)
            {
                _dispatchingParts = new List<Part>();

                foreach (var part in _dispatchingParts4Serial)
                {
                    _dispatchingParts.Add(ModelManager.Instance.Parts[part]);
                }

                _dispatchingParts4Serial = null;
            }

            if (_dispatchedParts4Serial != null)
            {
                _dispatchedParts = new List<Part>();

                foreach (var part in _dispatchedParts4Serial)
                {
                    _dispatchedParts.Add(ModelManager.Instance.Parts[part]);
                }

                _dispatchedParts4Serial = null;
            }

            if (_readyParts4Serial != null)
            {
                _readyParts = new List<Part>();

                foreach (var part in _readyParts4Serial)
                {
                    _readyParts.Add(ModelManager.Instance.Parts[part]);
                }

                _readyParts4Serial = null;
            }

            if (_processingParts4Serial != null)
            {
                _processingParts = new List<Part>();

                foreach (var part in _processingParts4Serial)
                {
                    _processingParts.Add(ModelManager.Instance.Parts[part]);
                }

                _processingParts4Serial = null;
            }

            if (_completedParts4Serial != null)
            {
                _completedParts = new List<Part>();

                foreach (var part in _completedParts4Serial)
                {
                    _completedParts.Add(ModelManager.Instance.Parts[part]);
                }

                _completedParts4Serial = null;
            }

            if (_transformedParts4Serial != null)
            {
                _transformedParts = new List<Part>();

                foreach (var part in _transformedParts4Serial)
                {
                    _transformedParts.Add(ModelManager.Instance.Parts[part]);
                }

                _transformedParts4Serial = null;
            }

            if (_dispatchingSteps4Serial != null)
            {
                _dispatchingSteps = new List<EqpStep>();

                foreach (var eqpStep in _dispatchingSteps4Serial)
                {
                    _dispatchingSteps.Add(FactoryManager.Instance.MES.EqpSteps.Find(x => x.EqpStepID == eqpStep));
                }

                _dispatchingSteps4Serial = null;
            }

            if (_dispatchedSteps4Serial != null)
            {
                _dispatchedSteps = new List<EqpStep>();

                foreach (var eqpStep in _dispatchedSteps4Serial)
                {
                    _dispatchedSteps.Add(FactoryManager.Instance.MES.EqpSteps.Find(x => x.EqpStepID == eqpStep));
                }

                _dispatchedSteps4Serial = null;
            }

            if (_readySteps4Serial != null)
            {
                _readySteps = new List<EqpStep>();

                foreach (var eqpStep in _readySteps4Serial)
                {
                    _readySteps.Add(FactoryManager.Instance.MES.EqpSteps.Find(x => x.EqpStepID == eqpStep));
                }

                _readySteps4Serial = null;
            }

            if (_processingSteps4Serial != null)
            {
                _processingSteps = new List<EqpStep>();

                foreach (var eqpStep in _processingSteps4Serial)
                {
                    _processingSteps.Add(FactoryManager.Instance.MES.EqpSteps.Find(x => x.EqpStepID == eqpStep));
                }

                _processingSteps4Serial = null;
            }

            if (_completedSteps4Serial != null)
            {
                _completedSteps = new List<EqpStep>();

                foreach (var eqpStep in _completedSteps4Serial)
                {
                    _completedSteps.Add(FactoryManager.Instance.MES.EqpSteps.Find(x => x.EqpStepID == eqpStep));
                }

                _completedSteps4Serial = null;
            }
        }
        #endregion
        #endregion
    }
}
