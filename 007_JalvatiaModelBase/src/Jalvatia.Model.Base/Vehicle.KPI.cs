using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// The work record of a vehicle the simulation window shows: picks and places, transports by part type,
    /// failures. The control system (SubCS) records the commands, the vehicle its failures.
    /// </summary>
    public partial class Vehicle
    {
        private Time _downStart;

        public int SumPickCnt { get; set; }
        public double SumPickTime { get; set; }
        public int SumPlaceCnt { get; set; }
        public double SumPlaceTime { get; set; }
        public double SumDownTime { get; set; }
        /// <summary>Failures while carrying a part, and while empty.</summary>
        public int ErrorTrans { get; set; }
        public int ErrorReCV { get; set; }

        public Dictionary<PART_TYPE, int> DicCntTrans { get; } = NewReport<int>();
        public Dictionary<PART_TYPE, double> DicSumTransTime { get; } = NewReport<double>();
        public Dictionary<PART_TYPE, int> DicCntTransWait { get; } = NewReport<int>();
        public Dictionary<PART_TYPE, double> DicSumWaitTime { get; } = NewReport<double>();
        public Dictionary<PART_TYPE, double> DicAvgTransTime { get { return Average(DicSumTransTime, DicCntTrans); } }
        public Dictionary<PART_TYPE, double> DicAvgWaitTime { get { return Average(DicSumWaitTime, DicCntTransWait); } }

        /// <summary>Battery (%), use per second and battery changes; vehicles without a battery model keep them full.</summary>
        public double CurBattery { get; set; } = 100;
        public double BatteryConsumeWeight { get; set; } = 1;
        public int ChangeBatteryCnt { get; set; }

        private static Dictionary<PART_TYPE, T> NewReport<T>()
        {
            return Enum.GetValues(typeof(PART_TYPE)).Cast<PART_TYPE>().ToDictionary(x => x, x => default(T));
        }

        private static Dictionary<PART_TYPE, double> Average(Dictionary<PART_TYPE, double> sum, Dictionary<PART_TYPE, int> count)
        {
            return sum.ToDictionary(x => x.Key, x => count[x.Key] == 0 ? 0 : x.Value / count[x.Key]);
        }

        /// <summary>The command's part is on the vehicle: a pick, and the wait from the command's start.</summary>
        public void RecordPick(VCommand command, Time simTime)
        {
            PART_TYPE type = command.Part != null ? command.Part.PType : PART_TYPE.NONE;
            SumPickCnt++;
            SumPickTime += simTime - command.LoadingStartTime;
            DicCntTransWait[type]++;
            DicSumWaitTime[type] += command.LoadingStartTime - command.ActivatedTime;
        }

        /// <summary>The command's part is delivered: a place, and the transport from the pick.</summary>
        public void RecordPlace(VCommand command, Time simTime)
        {
            PART_TYPE type = command.Part != null ? command.Part.PType : PART_TYPE.NONE;
            SumPlaceCnt++;
            SumPlaceTime += simTime - command.UnloadingStartTime;
            DicCntTrans[type]++;
            DicSumTransTime[type] += simTime - command.LoadedTime;
        }

        private void RecordFailure(Time simTime)
        {
            _downStart = simTime;
            if (EnteredObjects.Count > 0)
                ErrorTrans++;
            else
                ErrorReCV++;
        }
    }
}
