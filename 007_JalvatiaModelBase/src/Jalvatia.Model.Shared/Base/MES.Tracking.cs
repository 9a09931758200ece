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

        /// <summary>Logs the part at the pin it is at: entering the factory at a source, leaving it at a sink (a pin with no way out).</summary>
        public void RecordPartIn(Part part)
        {
            TXNode pin = part.CurTXNode;
            ModelManager.Instance.SimResultDBManager.UploadFactoryInoutLog(new FactoryInout(SimEngine.Instance.SimDateTime, pin.ID, pin.Name,
                part.ID.ToString(), part.Name, pin.OutLinkNodes.Count == 0 ? "Output" : "Input", part.ProductID, part.ProductName));
        }

        /// <summary>The step each part made by a source is on (its index in DicPartProc), by part ID.</summary>
        private readonly Dictionary<uint, int> _stepIdxByPart = new Dictionary<uint, int>();

        /// <summary>The time of the step the part's MR takes it to (RequestNextStep's step), for a part a source made.</summary>
        public int GetStepTime(Part part)
        {
            return DicPartProc[part.Name][_stepIdxByPart[part.ID] - 1].Time;
        }

        /// <summary>A source has made the part: it is moved (MCS) to an equipment of its first step.</summary>
        public void AlarmGenPart(Time simTime, TXNode source, Part part, bool isLast, int index)
        {
            RecordPartIn(part);
            if (!DicPartProc.ContainsKey(part.Name))
                return;
            RequestNextStep(simTime, part, source);
            MCS.ExternalFunction(simTime, new SimPort((int)PORT_TYPE.ALARM_MOVE_MR, part, this));
        }

        /// <summary>
        /// The part's MR from the node it is at to an equipment of its next step (which gets the step's time), or to a sink after its
        /// last step. The holder of the part asks MCS to move it (a buffer does when the part enters it).
        /// </summary>
        private void RequestNextStep(Time simTime, Part part, TXNode from)
        {
            _stepIdxByPart.TryGetValue(part.ID, out int idx);
            _stepIdxByPart[part.ID] = idx + 1;
            List<PartProcRow> steps = DicPartProc[part.Name];
            TXNode end;
            if (idx < steps.Count)
            {
                end = ModelManager.Instance.SimNodes[_dicEqpByStep[steps[idx].StepName].First()] as TXNode;
                (end as PortEquipment)?.SetProcessingTimeByPart(steps[idx].Time, part);
            }
            else
                end = ModelManager.Instance.SimNodes.Values.OfType<SourcePinSample>().First(x => x.OutLinkNodes.Count == 0 && MCS.GetRoute(from, x, out _));

            part.MR = new MR(MCS.MRCurrentID++, simTime, from, end, part);
            DicMR.TryAdd(part.ID, part.MR);
            MCS.DicMR.TryAdd(part.ID, part.MR);
            MCS.MRCount++;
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
            if (_stepIdxByPart.ContainsKey(part.ID)) // 소스가 만든 부품 : 다음 공정으로
                RequestNextStep(simTime, part, part.CurTXNode);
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
