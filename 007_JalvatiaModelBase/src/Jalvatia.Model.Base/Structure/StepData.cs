/*
 * Holds the settings of one production step: the assigned equipment IDs, step type, processing
 * unit and time settings, probabilities, batch limits, and the input and output product maps. Step
 * IDs come from the shared counter FactoryManager.Instance.CurrentCreateStepDataID, which the
 * constructors advance. InitializeBufferEqps builds an index from each assigned equipment's input
 * buffers back to that equipment, read from FactoryManager.Instance.Eqps. That index holds object
 * references, so PreprocessForSerialization swaps it for ID lists before JSON writing and
 * PreprocessForDeserialization rebuilds it from ModelManager.Instance.SimNodes after reading.
 * Those two calls must bracket serialization in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Jalvatia.Geometry;
using Simulation.Engine;

namespace Jalvatia.Model.Base.Structure
{
    /// <summary>
    /// The declared order fixes the integer values HOUR=0, MINUTE=1 and SECOND=2.
    /// ProcessingTimeUnitInt stores these numbers and SetProcessingTime passes them on, so
    /// reordering changes how stored numbers are read.
    /// </summary>
    public enum PROCESSING_TIMEUNIT
    {
        HOUR,
        MINUTE,
        SECOND
    }

    public enum STEP_TYPE
    {
        STAY,
        ASSEMBLE,
        DEASSEMBLE,
        TRANSFORM
    }

    /// <summary>
    /// ProcessingUnitInt stores these as the integers PART=0, UNIT=1 and BATCH=2, so the declared
    /// order must stay stable.
    /// </summary>
    public enum PROCESSING_UNIT
    {
        PART,
        UNIT,
        BATCH
    }

    /// <summary>
    /// With opt-in serialization, Json.NET writes only members marked JsonProperty, and in this
    /// class that is only _bufferEqps4Serial.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StepData : IPreprocessSerialization
    {
        #region Members
        protected uint _id;                                         // Property: ID
        protected string _name;                                     // Property: Name
        /// <summary>
        /// IDs are looked up in FactoryManager.Instance.Eqps, and both the StepType setter and
        /// InitializeBufferEqps remove entries from this list.
        /// </summary>
        protected List<uint> _idsOfEqp = new List<uint>();          // Property: IdsOfEqp
        protected string _description;                              // Property: Description

        private STEP_TYPE _stepType;                                // Property: StepType

        private PROCESSING_UNIT _processingUnit;                    // Property: ProcessingUnit
        private PROCESSING_TIMEUNIT _processingTimeUnit = PROCESSING_TIMEUNIT.SECOND;                // Property: ProcessingTimeUnit

        protected double _cascadingIntervalTime;                    // Property: CascadingIntervalTime
        protected double _processingProbability;                    // Property: ProcessingProbability
        protected double _samplingProbability;                      // Property: SamplingProbability
        protected double _batchMinimum;                             // Property: BatchMinimum
        protected double _batchMaximum;                             // Property: BatchMaximum

        /// <summary>
        /// Maps each input buffer of an assigned equipment to the equipment reading from it, keyed
        /// by equipment ID. It is null between PreprocessForSerialization and
        /// PreprocessForDeserialization.
        /// </summary>
        [JsonIgnore]
        private Dictionary<Buffer, Dictionary<uint, Equipment>> _bufferEqps = new Dictionary<Buffer, Dictionary<uint, Equipment>>();         // Property: BufferEqps

        protected Distribution _processingTime;                     // Property: ProcessingTime
        protected ProcessingTime _processingTimeData;               // Property: ProcessingTimeData

        /// <summary>
        /// In both maps the key is a product ID and Item1 is a count, with Item2 as the unit.
        /// IsAbleToSplit reads each output count as the number of sub-parts required for that
        /// product.
        /// </summary>
        protected Dictionary<uint, Tuple<uint, UNIT_TYPE>> _inputProducts = new Dictionary<uint, Tuple<uint, UNIT_TYPE>>();          // Property: InputProducts
        protected Dictionary<uint, Tuple<uint, UNIT_TYPE>> _outputProducts = new Dictionary<uint, Tuple<uint, UNIT_TYPE>>();         // Property: OutputProducts
        #endregion

        #region Properties
        [Browsable(true)]
        [DisplayName("01. Step ID")]
        [Description("Step ID")]
        public uint ID { get { return _id; } }

        [Browsable(true)]
        [DisplayName("02. Step Name")]
        [Description("Step Name")]
        public string Name { get { return _name; } set { _name = value; } }

        [Browsable(false)]
        public List<uint> IdsOfEqp { get { return _idsOfEqp; } set { _idsOfEqp = value; } }

        [Browsable(false)]
        public string StringIdsOfEqp
        {
            get
            {
                var stringIds = string.Empty;
                // Each ID is followed by a comma and a space, so IDs 3 and 7 give "3, 7, " and an
                // empty list gives an empty string.
                foreach (var eqpId in _idsOfEqp)
                {
                    stringIds += eqpId.ToString() + ", ";
                }

                return stringIds;
            }
        }

        [Browsable(true)]
        [DisplayName("03. Step Description")]
        [Description("Step Description")]
        public string Description { get { return _description; } set { _description = value; } }

        [Browsable(true)]
        [DisplayName("04. Step Type")]
        [Description("Step Type")]
        public STEP_TYPE StepType
        {
            get { return _stepType; }
            set
            {
                // Pruning runs only on an actual change, so setting the same type again keeps
                // every assigned ID.
                if (_stepType != value)
                {
                    _stepType = value;

                    // Iterates a copy because removing from _idsOfEqp while enumerating it
                    // directly would throw.
                    var removeIds = _idsOfEqp.ToList();
                    foreach (var key in removeIds)
                    {
                        // IDs missing from the equipment table are kept, and only equipment whose
                        // own StepType differs from the new value is dropped.
                        if (FactoryManager.Instance.Eqps.ContainsKey(key))
                        {
                            var eqp = FactoryManager.Instance.Eqps[key];
                            if (eqp.StepType != _stepType)
                            {
                                _idsOfEqp.Remove(key);
                            }
                        }
                    }
                }
            }
        }

        [Browsable(false)]
        public ProcessingTime ProcessingTimeData { get { return _processingTimeData; } set { _processingTimeData = value; } }

        [Browsable(false)]
        public Distribution ProcessingTime { get { return _processingTime; } set { _processingTime = value; } }

        [Browsable(true)]
        [DisplayName("07. Processing Unit")]
        [Description("Processing Unit")]
        public PROCESSING_UNIT ProcessingUnit { get { return _processingUnit; } set { _processingUnit = value; } }

        [Browsable(false)]
        public PROCESSING_TIMEUNIT ProcessingTimeUnit { get { return _processingTimeUnit; } set { _processingTimeUnit = value; } }

        [Browsable(false)]
        [Storable(true)]
        public int ProcessingUnitInt { get {return Convert.ToInt32(ProcessingUnit); } set { ProcessingUnit = (PROCESSING_UNIT)value; } }

        [Browsable(false)]
        [Storable(true)]
        public int ProcessingTimeUnitInt { get { return Convert.ToInt32(ProcessingTimeUnit); } set { ProcessingTimeUnit = (PROCESSING_TIMEUNIT)value; } }

        [Browsable(true)]
        [DisplayName("08. Cascading Interval Time")]
        [Description("Cascading Interval Time")]
        public double CascadingIntervalTime { get { return _cascadingIntervalTime; } set { _cascadingIntervalTime = value; } }

        [Browsable(true)]
        [DisplayName("09. Processing Probability")]
        [Description("Processing Probability")]
        public double ProcessingProbability { get { return _processingProbability; } set { _processingProbability = value; } }

        [Browsable(true)]
        [DisplayName("10. Sampling Probability")]
        [Description("Sampling Probability")]
        public double SamplingProbability { get { return _samplingProbability; } set { _samplingProbability = value; } }

        [Browsable(true)]
        [DisplayName("11. Batch Minimum")]
        [Description("Batch Minimum")]
        public double BatchMinimum { get { return _batchMinimum; } set { _batchMinimum = value; } }

        [Browsable(true)]
        [DisplayName("12. Batch Maximum")]
        [Description("Batch Maximum")]
        public double BatchMaximum { get { return _batchMaximum; } set { _batchMaximum = value; } }

        [Browsable(true)]
        [DisplayName("13. Input Products")]
        [Description("Input products and counts")]
        public Dictionary<uint, Tuple<uint, UNIT_TYPE>> InputProducts { get { return _inputProducts; } set { _inputProducts = value; } }

        [Browsable(true)]
        [DisplayName("14. Output Products")]
        [Description("Output products and counts")]
        public Dictionary<uint, Tuple<uint, UNIT_TYPE>> OutputProducts { get { return _outputProducts; } set { _outputProducts = value; } }

        [Browsable(false)]
        public string StringInputProducts
        {
            get
            {
                var stringIds = string.Empty;
                // Each entry renders as key, count and unit followed by a semicolon, so product 5
                // needing 2 COUNT gives "5, 2, COUNT;".
                foreach (var kvp in _inputProducts)
                {
                    stringIds += kvp.Key.ToString() + ", " + kvp.Value.Item1.ToString() + ", " + kvp.Value.Item2.ToString() + ";";
                }

                return stringIds;
            }
        }

        [Browsable(false)]
        public string StringOutputProducts
        {
            get
            {
                var stringIds = string.Empty;
                // Uses the same format as StringInputProducts, built from the output map.
                foreach (var kvp in _outputProducts)
                {
                    stringIds += kvp.Key.ToString() + ", " + kvp.Value.Item1.ToString() + ", " + kvp.Value.Item2.ToString() + ";";
                }

                return stringIds;
            }
        }

        [Browsable(false)]
        public Dictionary<Buffer, Dictionary<uint, Equipment>> BufferEqps { get { return _bufferEqps; } set { _bufferEqps = value; } }
        #endregion

        #region Constructor
        public StepData(string name, string description)
        {
            // Pre-increments the shared counter and takes the new value. With the counter at 4,
            // this step gets ID 5 and the counter stays at 5.
            FactoryManager.Instance.CurrentCreateStepDataID++;

            _id = FactoryManager.Instance.CurrentCreateStepDataID;
            _name = name;
            _description = description;
        }

        public StepData(uint id, string name, string description)
        {
            // Keeps the given ID and raises the counter only when the ID is above it. For example,
            // ID 10 with the counter at 4 sets the counter to 11, so the next generated ID is 12.
            // Duplicate IDs are not checked.
            if (id > FactoryManager.Instance.CurrentCreateStepDataID)
            {
                FactoryManager.Instance.CurrentCreateStepDataID = id + 1;
            }

            _id = id;
            _name = name;
            _description = description;
        }

        public StepData()
        {
            // Uses the same ID scheme as the named constructor and generates a name such as
            // Step_5.
            FactoryManager.Instance.CurrentCreateStepDataID++;

            _id = FactoryManager.Instance.CurrentCreateStepDataID;
            _name = "Step_" + _id.ToString();
            _description = "-";

            // Only this constructor fills default processing-time data, and the named and ID
            // constructors leave it null. None of the constructors builds the ProcessingTime
            // distribution.
            _processingTimeData = new ProcessingTime(DistributionType.Fix, PROCESSING_TIMEUNIT.SECOND, 10, 0);
        }

        public StepData(StepData stepData)
        {
            // Copies the ID as is and leaves the shared counter untouched, so the copy and the
            // source share one ID.
            _id = stepData.ID;
            _name = stepData.Name;
            _description = stepData.Description;

            // Lists and dictionaries get new containers. The tuples, the ProcessingTime data and
            // the distribution are shared references.
            _idsOfEqp = new List<uint>(stepData.IdsOfEqp);

            _stepType = stepData._stepType;
            _processingUnit = stepData._processingUnit;
            _processingTimeUnit = stepData._processingTimeUnit;
            _cascadingIntervalTime = stepData._cascadingIntervalTime;
            _processingProbability = stepData._processingProbability;
            _samplingProbability = stepData._samplingProbability;
            _batchMinimum = stepData._batchMinimum;
            _batchMaximum = stepData._batchMaximum;
            _processingTime = stepData._processingTime;
            _processingTimeData = stepData._processingTimeData;
            _inputProducts = new Dictionary<uint, Tuple<uint, UNIT_TYPE>>(stepData._inputProducts);
            _outputProducts = new Dictionary<uint, Tuple<uint, UNIT_TYPE>>(stepData._outputProducts);

            // Only the outer map is new, and the inner equipment dictionaries are shared with the
            // source. The source's BufferEqps must not be null, as it is after
            // PreprocessForSerialization, because the dictionary constructor rejects null.
            _bufferEqps = new Dictionary<Buffer, Dictionary<uint, Equipment>>(stepData.BufferEqps);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Checks whether a part holds enough sub-parts of every output product. With outputs {7:
        /// (2, ...)}, a part with only one sub-part of product 7 fails. Returns true when
        /// OutputProducts is empty.
        /// </summary>
        public bool IsAbleToSplit(Part part)
        {
            foreach (var kvp in OutputProducts)
            {
                if (part.Parts.Where(x => x.ProductID == kvp.Key).ToList().Count < kvp.Value.Item1)
                {
                    return false;
                }
            }

            return true;
        }

        public void InitializeBufferEqps()
        {
            // Iterates a copy because unknown IDs are removed from IdsOfEqp inside the loop.
            foreach (var eqpId in IdsOfEqp.ToArray())
            {
                if (FactoryManager.Instance.Eqps.ContainsKey(eqpId))
                {
                    Equipment eqp = FactoryManager.Instance.Eqps[eqpId];
                    foreach (Buffer buffer in eqp.InBuffers)
                    {
                        // Entries are only added, never cleared, so repeated calls do not
                        // duplicate pairs but do keep pairs for equipment that is no longer
                        // assigned.
                        if (!_bufferEqps.ContainsKey(buffer))
                        {
                            _bufferEqps.Add(buffer, new Dictionary<uint, Equipment>());
                        }

                        if (!_bufferEqps[buffer].ContainsKey(eqp.ID))
                        {
                            _bufferEqps[buffer].Add(eqp.ID, eqp);
                        }
                    }
                }
                else
                {
                    IdsOfEqp.Remove(eqpId);
                }
            }
        }

        /// <summary>
        /// Returns zero, one or two logs: one when no equipment is assigned, and one when no
        /// product's IdsOfStep contains this step's ID.
        /// </summary>
        public virtual List<FactoryIntegrityLog> CheckIntegrity()
        {
            List<FactoryIntegrityLog> logList = new List<FactoryIntegrityLog>();

            if (_idsOfEqp.Count == 0)
            {
                logList.Add(new FactoryIntegrityLog()
                {
                    DataType = this.GetType().Name,
                    ID = _id,
                    Name = _name,
                    ErrorType = IntegrityErrors.Type.STEP_DOES_NOT_ASSIGN_EQUIPMENT.ToString(),
                    LogDetail = IntegrityErrors.Details[IntegrityErrors.Type.STEP_DOES_NOT_ASSIGN_EQUIPMENT.ToString()],
                });
            }

            bool isAssigned = false;
            // A linear scan over all products that stops at the first product referencing this
            // step.
            foreach (ProductData productData in FactoryManager.Instance.ProductDatas.Values)
            {
                if (productData.IdsOfStep.Contains(_id))
                {
                    isAssigned = true;
                    break;
                }
            }

            if (!isAssigned)
            {
                logList.Add(new FactoryIntegrityLog()
                {
                    DataType = this.GetType().Name,
                    ID = _id,
                    Name = _name,
                    ErrorType = IntegrityErrors.Type.STEP_DOES_NOT_ASSIGN_PRODUCT.ToString(),
                    LogDetail = IntegrityErrors.Details[IntegrityErrors.Type.STEP_DOES_NOT_ASSIGN_PRODUCT.ToString()],
                });
            }

            return logList;
        }

        /// <summary>
        /// Builds and returns a distribution with the mean and offset converted to seconds while
        /// passing the given unit's integer along. It does not store the result in ProcessingTime,
        /// and it returns null for null input.
        /// </summary>
        public Distribution SetProcessingTime(ProcessingTime processingTimeData)
        {
            if (processingTimeData != null)
            {
                return Statistics.GetDistribution(processingTimeData.ProcTimeDistribution, processingTimeData.ProcTimeUnitInt, ConvertNumber(processingTimeData.ProcTimeMean, processingTimeData.ProcTimeUnit), ConvertNumber(processingTimeData.ProcTimeOffset, processingTimeData.ProcTimeUnit));
            }

            return null;
        }

        /// <summary>
        /// Applies the same conversion to explicit values, so a mean of 2 in MINUTE reaches
        /// Statistics.GetDistribution as 120.
        /// </summary>
        public Distribution SetProcessingTime(DistributionType procTimeDistribution, PROCESSING_TIMEUNIT procTimeUnit, double procTimeMean, double procTimeOffset)
        {
            return Statistics.GetDistribution(procTimeDistribution, (int)procTimeUnit, ConvertNumber(procTimeMean, procTimeUnit), ConvertNumber(procTimeOffset, procTimeUnit));
        }

        /// <summary>
        /// Converts a value to seconds, so 1.5 HOUR gives 5400. An undefined unit value, such as a
        /// cast 7, throws.
        /// </summary>
        protected double ConvertNumber(double value, PROCESSING_TIMEUNIT unit)
        {
            switch (unit)
            {
                case PROCESSING_TIMEUNIT.SECOND:
                    return value;
                case PROCESSING_TIMEUNIT.MINUTE:
                    return value * 60;
                case PROCESSING_TIMEUNIT.HOUR:
                    return value * 3600;
                default:
                    throw new Exception("M(ConvertNumber); Wrong Unit");
            }
        }
        #endregion

        #region  Serialization
        /// <summary>
        /// Serialized form of _bufferEqps, mapping each buffer ID to the IDs of its equipment.
        /// </summary>
        [JsonProperty(Order = 1)]
        private Dictionary<uint, List<uint>> _bufferEqps4Serial;

        /// <summary>
        /// Replaces the reference map with ID lists and then nulls _bufferEqps. After that,
        /// BufferEqps, InitializeBufferEqps and the copy constructor need
        /// PreprocessForDeserialization before further use. A second call does nothing, and two
        /// buffers sharing an ID make Add throw.
        /// </summary>
        public void PreprocessForSerialization()
        {
            if (_bufferEqps != null)
            {
                _bufferEqps4Serial = new Dictionary<uint, List<uint>>();

                foreach (var kvp in _bufferEqps)
                {
                    _bufferEqps4Serial.Add(kvp.Key.ID, new List<uint>());
                    foreach (var key2 in kvp.Value.Keys)
                    {
                        _bufferEqps4Serial[kvp.Key.ID].Add(key2);
                    }
                }

                _bufferEqps = null;
            }
        }

        /// <summary>
        /// Looks up both buffer IDs and equipment IDs in ModelManager.Instance.SimNodes, so those
        /// nodes must be registered first. A missing ID throws on lookup, and a node of another
        /// type fails the cast. The ID lists are cleared afterwards.
        /// </summary>
        public void PreprocessForDeserialization()
        {
            // When there are no ID lists, _bufferEqps is left as it was, possibly null.
            if (_bufferEqps4Serial != null)
            {
                _bufferEqps = new Dictionary<Buffer, Dictionary<uint, Equipment>>();

                foreach (var kvp in _bufferEqps4Serial)
                {
                    var buffer = (Buffer)ModelManager.Instance.SimNodes[kvp.Key];
                    _bufferEqps.Add(buffer, new Dictionary<uint, Equipment>());
                    foreach (var key2 in kvp.Value)
                    {
                        _bufferEqps[buffer].Add(key2, (Equipment)ModelManager.Instance.SimNodes[key2]);
                    }
                }

                _bufferEqps4Serial = null;
            }
        }
        #endregion
    }
}
