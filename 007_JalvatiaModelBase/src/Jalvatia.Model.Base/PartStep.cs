/*
 * Records one part's pass through one process step. It keeps the Part, StepData and optional
 * Equipment involved, copies of their IDs and names for display, and six paired timestamps
 * (simulation Time and calendar DateTime) running from WIP start to track-out. Read-only
 * properties turn the DateTime stamps into formatted strings, five stage durations and a total.
 * Before serialization the three object references are replaced by their IDs, and after
 * deserialization they are looked up again in ModelManager and FactoryManager, so those
 * collections must already be filled when PreprocessForDeserialization runs.
 */
using System;
using System.ComponentModel;

using Simulation.Engine;
using Jalvatia.Model.Base.Structure;
using Jalvatia.Database;
using Jalvatia.Model.Base.PlayBack;
using Newtonsoft.Json;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PartStep : IPreprocessSerialization
    {
        [JsonIgnore]
        Part _part;

        [JsonIgnore]
        StepData _stepData;

        [JsonIgnore]
        Equipment _equipment;

        /// <summary>
        /// Hold the IDs of the cleared references between PreprocessForSerialization and
        /// PreprocessForDeserialization; each stays 0 if its reference was null or the value-only
        /// constructor was used.
        /// </summary>
        uint _part4Serial;
        uint _stepData4Serial;
        uint _equipment4Serial;

        [Browsable(false)]
        public Part Part
        { get { return _part; } }

        [Browsable(false)]
        public StepData StepData
        { get { return _stepData; } }

        /// <summary>
        /// Unlike Part and StepData, Equipment can be set after construction. The setter changes
        /// only the reference, so EqpID and EqpName keep what the constructor stored (0 and empty
        /// for a WIP step).
        /// </summary>
        [Browsable(false)]
        public Equipment Equipment
        { get { return _equipment; } set { _equipment = value; } }

        // Step
        [Browsable(true)]
        public uint StepID { get; set; }

        [Browsable(true)]
        public string StepName { get; set; }

        [Browsable(true)]
        public STEP_TYPE StepType { get; set; }

        // Equipment
        [Browsable(true)]
        public uint EqpID { get; set; }

        [Browsable(true)]
        public string EqpName { get; set; }

        // Part
        [Browsable(true)]
        public uint PartID { get; set; }

        [Browsable(true)]
        public string PartName { get; set; }

        [Browsable(true)]
        public uint ProductID { get; set; }

        [Browsable(true)]
        public string ProductName { get; set; }

        /// <summary>
        /// Private value overwritten on every read of TotalTime.
        /// </summary>
        [Browsable(false)]
        double _totalTime { get; set; }

        [Browsable(false)]
        public Time WipStartTime { get; set; }

        [Browsable(false)]
        public DateTime WipStartDateTime { get; set; }

        /// <summary>
        /// Each String* property formats its DateTime as yyyy-MM-dd HH:mm:ss; a stamp never set
        /// prints as 0001-01-01 00:00:00.
        /// </summary>
        [DisplayName("Wip Start Date Time")]
        [Browsable(true)]
        public string StringWipStartDateTime
        {
            get
            {
                return WipStartDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        [Browsable(false)]
        public Time AssignedTime { get; set; }

        [Browsable(false)]
        public DateTime AssignedDateTime { get; set; }
        
        [DisplayName("Assigned Date Time")]
        [Browsable(true)]
        public string StringAssignedDateTime
        {
            get
            {
                return AssignedDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
        
        [Browsable(false)]
        public Time TrackInTime { get; set; }

        [Browsable(false)]
        public DateTime TrackInDateTime { get; set; }

        [DisplayName("Track In Date Time")]
        [Browsable(true)]
        public string StringTrackInDateTime
        {
            get
            {
                return TrackInDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        [Browsable(false)]
        public Time StepStartTime { get; set; }

        [Browsable(false)]
        public DateTime StepStartDateTime { get; set; }

        [DisplayName("Step Start Date Time")]
        [Browsable(true)]
        public string StringStepStartDateTime
        {
            get
            {
                return StepStartDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        [Browsable(false)]
        public Time StepEndTime { get; set; }

        [Browsable(false)]
        public DateTime StepEndDateTime { get; set; }

        [DisplayName("Step End Date Time")]
        [Browsable(true)]
        public string StringStepEndDateTime
        {
            get
            {
                return StepEndDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        [Browsable(false)]
        public Time TrackOutTime { get; set; }

        [Browsable(false)]
        public DateTime TrackOutDateTime { get; set; }

        [DisplayName("Track Out Date Time")]
        [Browsable(true)]
        public string StringTrackOutDateTime
        {
            get
            {
                return TrackOutDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// Starts as WIP, INACTIVE or TRACK_OUT, depending on which constructor ran.
        /// </summary>
        public PART_STEP_STATE State { get; set; }

        [Browsable(true)]
        public double QueuedTime
        {
            get
            {
                // Each stage duration is the gap in seconds between two consecutive stamps,
                // rounded to 0.1 and clamped at 0. Example: WipStart 10:00:00 and Assigned
                // 10:00:12.36 give 12.4. A later stamp still at its default makes the gap
                // negative, so the result is 0.
                double queuedTime = Math.Round((AssignedDateTime - WipStartDateTime).TotalSeconds, 1);
                if (queuedTime <= 0) return 0;
                else return queuedTime;
            }
        }

        [Browsable(true)]
        public double ImportingTime
        {
            get
            {
                double importingTime = Math.Round((TrackInDateTime - AssignedDateTime).TotalSeconds, 1);
                if (importingTime <= 0) return 0;
                else return importingTime;
            }
        }

        [Browsable(true)]
        public double StepWaitingTime
        {
            get
            {
                double stepWaitingTime = Math.Round((StepStartDateTime - TrackInDateTime).TotalSeconds, 1);
                if (stepWaitingTime <= 0) return 0;
                else return stepWaitingTime;
            }
        }

        [Browsable(true)]
        public double ProcessingTime
        {
            get
            {
                double processingTime = Math.Round((StepEndDateTime - StepStartDateTime).TotalSeconds, 1);
                if (processingTime <= 0) return 0;
                else return processingTime;
            }
        }

        [Browsable(true)]
        public double ExportingTime
        {
            get
            {
                double exportingTime = Math.Round((TrackOutDateTime - StepEndDateTime).TotalSeconds, 1);
                if (exportingTime <= 0) return 0;
                else return exportingTime;
            }
        }

        [Browsable(true)]
        [DisplayName("Total Time(s)")]
        public double TotalTime
        {
            get
            {
                // Unlike the stage durations, the total is not rounded, so it can differ from the
                // sum of the five rounded stages. For example, five stages of 1.04 s each show as
                // 1.0 (sum 5.0), while the total is 5.2.
                _totalTime = (TrackOutDateTime - WipStartDateTime).TotalSeconds;
                if (_totalTime <= 0) return 0;
                else return _totalTime;
            }
        }

        /// <summary>
        /// For a step not yet on equipment: stepData and part are dereferenced, so neither may be
        /// null. EqpID is 0 and EqpName is empty.
        /// </summary>
        public PartStep(StepData stepData, Part part)
        {
            _stepData = stepData;
            _part = part;
            _equipment = null;

            StepID = stepData.ID;
            StepName = stepData.Name;
            StepType = stepData.StepType;
            PartID = part.ID;
            PartName = part.Name;
            EqpID = 0;
            EqpName = string.Empty;
            ProductID = part.ProductID;
            ProductName = part.ProductName;
            State = PART_STEP_STATE.WIP;
        }

        /// <summary>
        /// For a step bound to equipment at creation; all three arguments are dereferenced, so none
        /// may be null.
        /// </summary>
        public PartStep(StepData stepData, Part part, Equipment eqp)
        {
            _stepData = stepData;
            _equipment = eqp;
            _part = part;

            StepID = stepData.ID;
            StepName = stepData.Name;
            StepType = stepData.StepType;
            PartID = part.ID;
            PartName = part.Name;
            EqpID = eqp.ID;
            EqpName = eqp.Name;
            ProductID = part.ProductID;
            ProductName = part.ProductName;
            State = PART_STEP_STATE.INACTIVE;
        }

        /// <summary>
        /// Builds a record from plain values with no object references, so Part, StepData and
        /// Equipment return null.
        /// </summary>
        public PartStep(uint stepID, string stepName, STEP_TYPE stepType, uint eqpID, string eqpName, uint partID, string partName, uint productID, string productName)
        {
            StepID = stepID;
            StepName = stepName;
            StepType = stepType;
            EqpID = eqpID;
            EqpName = eqpName;
            PartID = partID;
            PartName = partName;
            ProductID = productID;
            ProductName = productName;
            State = PART_STEP_STATE.TRACK_OUT;
        }

        /// <summary>
        /// Each reference that is set is reduced to its ID and cleared. A second call finds null
        /// references and keeps the IDs already stored.
        /// </summary>
        public void PreprocessForSerialization()
        {
            if (_part != null)
            {
                _part4Serial = _part.ID;
                _part = null;
            }

            if (_stepData != null)
            {
                _stepData4Serial = _stepData.ID;
                _stepData = null;
            }

            if (_equipment != null)
            {
                _equipment4Serial = _equipment.ID;
                _equipment = null;
            }
        }

        /// <summary>
        /// Each lookup is independent: an ID that is not found leaves that reference as it was
        /// (null after serialization). The SimNodes entry is cast to Equipment, which throws
        /// InvalidCastException if that node is of another type.
        /// </summary>
        public void PreprocessForDeserialization()
        {
            if (ModelManager.Instance.Parts.ContainsKey(_part4Serial))
                _part = ModelManager.Instance.Parts[_part4Serial];

            if (FactoryManager.Instance.StepDatas.ContainsKey(_stepData4Serial))
                _stepData = FactoryManager.Instance.StepDatas[_stepData4Serial];

            if (ModelManager.Instance.SimNodes.ContainsKey(_equipment4Serial))
                _equipment = (Equipment)ModelManager.Instance.SimNodes[_equipment4Serial];
        }
    }
}
