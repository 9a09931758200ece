/*
 * Two plain row records. PartProcRow pairs a step name with an integer time. PartPlanRow defaults
 * to wafer count text "1", DateTime.MinValue and empty equipment.
 */
using Jalvatia.Model.Base;
using Simulation.Engine;
using System;

namespace Jalvatia.Model.Base
{
    public class PartProcRow
    {
        public string StepName { get; set; }
        public int Time { get; set; }
        public PartProcRow() { }
    }

    public class PartPlanRow
    {
        public string waferCnt { get; set; } = "1";
        public DateTime startDate { get; set; } = DateTime.MinValue;
        public string equipment { get; set; } = "";
    }


}
