/*
 * Records one equipment's run of a step. The live constructor copies identity from the Equipment
 * and StepData and takes a fresh EqpStepID, while the second constructor rebuilds a record from
 * logged strings. Input parts are collected per ProductData, and IsAllDispatched compares them
 * with StepData's required counts. The Get methods turn the current parts into comma-separated
 * strings, which the log constructor takes back into the String fields.
 */
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Model.Base.Structure;

namespace Jalvatia.Model.Base
{
    /// <summary>A step (StepData) as one equipment runs it: the parts it takes in and puts out, and its times.</summary>
    public class EqpStep
    {
        /// <summary>
        /// A counter shared by all instances; IDs run 1, 2, 3 in construction order, and only the
        /// live constructor advances it.
        /// </summary>
        private static uint _nextEqpStepID = 1;

        public EqpStep(Equipment eqp, StepData stepData)
        {
            EqpStepID = _nextEqpStepID++;
            StepData = stepData;
            StepID = stepData.ID;
            StepName = stepData.Name;
            StepGroup = eqp.StepGroupName;
            StepType = stepData.StepType;
            EqpID = eqp.ID;
            EqpName = eqp.Name;
            EqpGroup = eqp.EqpGroupName;
            ProcessingUnit = stepData.ProcessingUnit.ToString();
            // Every new step starts INACTIVE, and its time fields keep their defaults until they
            // are set.
            State = EQP_STEP_STATE.INACTIVE;
        }

        /// <summary>A step read back from the result log.</summary>
        public EqpStep(uint stepID, string stepName, string stepGroup, STEP_TYPE stepType, uint eqpID, string eqpName, string eqpGroup,
            string processingUnit, string inputPartIDs, string inputPartNames, string outputPartIDs, string outputPartNames)
        {
            // Only identity and the four joined strings are set here: EqpStepID stays 0, StepData
            // stays null and the part dictionaries stay empty, so InputParts and OutputParts are
            // empty lists.
            StepID = stepID;
            StepName = stepName;
            StepGroup = stepGroup;
            StepType = stepType;
            EqpID = eqpID;
            EqpName = eqpName;
            EqpGroup = eqpGroup;
            ProcessingUnit = processingUnit;
            StringInputPartIDs = inputPartIDs;
            StringInputPartNames = inputPartNames;
            StringOutputPartIDs = outputPartIDs;
            StringOutputPartNames = outputPartNames;
        }

        public uint EqpStepID { get; private set; }
        public StepData StepData { get; private set; }
        public uint StepID { get; set; }
        public string StepName { get; set; }
        public string StepGroup { get; set; }
        public STEP_TYPE StepType { get; set; }
        public uint EqpID { get; set; }
        public string EqpName { get; set; }
        public string EqpGroup { get; set; }
        public string ProcessingUnit { get; set; }
        public EQP_STEP_STATE State { get; set; }

        /// <summary>The parts of every input product (MES dispatches into InputProductParts and reads them here).</summary>
        public List<Part> InputParts { get { return InputProductParts.Values.SelectMany(x => x).ToList(); } }
        /// <summary>The parts of every output product (the equipment puts a finished step's parts in OutputProductParts).</summary>
        public List<Part> OutputParts { get { return OutputProductParts.Values.SelectMany(x => x).ToList(); } }
        /// <summary>
        /// Parts are grouped per ProductData object, not per product ID; IsAllDispatched adds
        /// together the entries that share a ProductID.
        /// </summary>
        public Dictionary<ProductData, List<Part>> InputProductParts { get; } = new Dictionary<ProductData, List<Part>>();
        public Dictionary<ProductData, List<Part>> OutputProductParts { get; } = new Dictionary<ProductData, List<Part>>();
        /// <summary>
        /// Rebuilds the flattened list on each read.
        /// </summary>
        public int InputPartCount { get { return InputParts.Count; } }

        /// <summary>
        /// Each milestone is kept both as simulation Time and as a DateTime.
        /// </summary>
        public Time ActivatedTime { get; set; }
        public Time AssignedTime { get; set; }
        public Time StepStartTime { get; set; }
        public Time StepEndTime { get; set; }
        public DateTime ActivatedDateTime { get; set; }
        public DateTime AssignedDateTime { get; set; }
        public DateTime StepStartDateTime { get; set; }
        public DateTime StepEndDateTime { get; set; }

        /// <summary>
        /// These hold the logged strings for read-back records; a live record computes the same
        /// text with the Get methods.
        /// </summary>
        public string StringInputPartIDs { get; set; }
        public string StringInputPartNames { get; set; }
        public string StringOutputPartIDs { get; set; }
        public string StringOutputPartNames { get; set; }

        /// <summary>True once every input product of the step has as many parts as the step takes.</summary>
        public bool IsAllDispatched()
        {
            foreach (var input in StepData.InputProducts)
            {
                // Example: the step needs 3 of product 7, and two ProductData keys with ID 7 hold
                // 2 and 1 parts, so count is 3 and that product is satisfied.
                int count = InputProductParts.Where(x => x.Key.ProductID == input.Key).Sum(x => x.Value.Count);
                // Item1 is the required count; the first product that falls short returns false,
                // and a step with no input products counts as fully dispatched.
                if (count < input.Value.Item1)
                    return false;
            }
            return true;
        }

        public string GetStringInputPartIDs()
        {
            // Joined with commas and no spaces, in dictionary order and then list order; with no
            // parts the result is an empty string.
            return string.Join(",", InputParts.Select(x => x.ID));
        }

        public string GetStringInputPartNames()
        {
            return string.Join(",", InputParts.Select(x => x.Name));
        }

        public string GetStringOutputPartIDs()
        {
            return string.Join(",", OutputParts.Select(x => x.ID));
        }

        public string GetStringOutputPartNames()
        {
            return string.Join(",", OutputParts.Select(x => x.Name));
        }
    }
}
