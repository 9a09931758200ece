using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// MES members of the later version the recipe routing (MCS_GARDETRA) and its nodes are written against:
    /// the equipments, the parts on their way to each equipment or stocker, and the part records.
    /// </summary>
    public partial class MES
    {
        public Dictionary<uint, TXNode> DicEquipments { get; } = new Dictionary<uint, TXNode>();

        /// <summary>Number of parts on their way to each equipment (or buffer), by ID.</summary>
        public Dictionary<uint, ushort> DicEQPCommingNum { get; } = new Dictionary<uint, ushort>();

        public Dictionary<uint, List<uint>> DicIROCVCommingNum { get; } = new Dictionary<uint, List<uint>>();

        public Dictionary<uint, List<Part>> DicSTKCommingParts { get; } = new Dictionary<uint, List<Part>>();

        /// <summary>IDs of the parts waiting for each equipment.</summary>
        public Dictionary<uint, List<uint>> DicWaitPartsByEQP { get; } = new Dictionary<uint, List<uint>>();

        public Dictionary<string, List<uint>> _dicEqpByStep = new Dictionary<string, List<uint>>();

        public Dictionary<string, List<PartPlanRow>> _dicPartPlan = new Dictionary<string, List<PartPlanRow>>();

        /// <summary>The process steps of each part (by part name), in order.</summary>
        public Dictionary<string, List<PartProcRow>> DicPartProc { get; } = new Dictionary<string, List<PartProcRow>>();

        /// <summary>The recipes of each part (by part name).</summary>
        public Dictionary<string, List<KeyValuePair<string, RecipeData>>> RecipebyPartData { get; } = new Dictionary<string, List<KeyValuePair<string, RecipeData>>>();

        /// <summary>True while AIData collects its data.</summary>
        public bool GenAIData { get; set; }

        public long GetEQPWaitPartCnt(uint eqpID)
        {
            return DicWaitPartsByEQP.ContainsKey(eqpID) ? DicWaitPartsByEQP[eqpID].Count : 0;
        }

        /// <summary>The node a buffer sends its parts on to.</summary>
        public SimNode GetOutNWNode(Buffer buffer)
        {
            return buffer.OutLinkNodes.FirstOrDefault();
        }

        public void PlusEqpCommingNum(uint eqpID, Part part)
        {
            if (!DicEQPCommingNum.ContainsKey(eqpID))
                DicEQPCommingNum.Add(eqpID, 0);
            DicEQPCommingNum[eqpID]++;
        }

        /// <summary>The mean processing time (seconds) of the part's current step.</summary>
        public int GetProcessingTimeByPart(Part part)
        {
            if (part.PartStep == null || part.PartStep.StepData.ProcessingTime == null)
                return 0;
            return (int)part.PartStep.StepData.ProcessingTime.Mean;
        }

        public string GetRecipeNameByPartNIdx(Part part)
        {
            return string.IsNullOrEmpty(part.ProductName) ? part.Name : part.ProductName;
        }

        /// <summary>Logs the part entering the factory.</summary>
        public void RecordPartIn(Part part)
        {
            ModelManager.Instance.SimResultDBManager.UploadFactoryInoutLog(new FactoryInout(SimEngine.Instance.SimDateTime, ID, Name,
                part.ID.ToString(), part.Name, "Input", part.ProductID, part.ProductName));
        }

        /// <summary>A source has made the part.</summary>
        public void AlarmGenPart(Time simTime, TXNode source, Part part, bool isLast, int index)
        {
            RecordPartIn(part);
        }

        /// <summary>A node can take another part: one part less is on its way to it.</summary>
        public void AlarmCanProcess(Time simTime, TXNode node, string partType = "")
        {
            if (DicEQPCommingNum.ContainsKey(node.ID) && DicEQPCommingNum[node.ID] > 0)
                DicEQPCommingNum[node.ID]--;
        }

        /// <summary>The part is done at its equipment: it leaves the waiting list of that equipment.</summary>
        public void AlarmCompleteProcess(Time simTime, Part part, TXNode eqp = null)
        {
            foreach (List<uint> parts in DicWaitPartsByEQP.Values)
                parts.Remove(part.ID);
        }

        /// <summary>The part has reached the end of its route at the node: its MR is complete.</summary>
        public void AlarmCompleteMR(Time simTime, Part part, TXNode node)
        {
            if (part.MR != null)
                AlarmCompleteMR(simTime, part.MR);
        }

        /// <summary>The MCS has moved the part to its last node, where it stays until leaveTime.</summary>
        public void AlarmCompleteMR_fromMCS(Time simTime, Part part, Time leaveTime)
        {
            part.LeaveTime = leaveTime;
        }
    }
}
