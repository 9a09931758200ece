using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>The crane of a stocker, running on the StockerRail (SCS): it retrieves, delivers and rests.</summary>
    public class StockerCrane : Vehicle
    {
        private Time _workStart;
        private Time _restStart;

        public bool IsTwinFork { get; set; }

        /// <summary>How long a twin-fork crane waits for a second part.</summary>
        public double TwinWaitTime { get; set; }

        /// <summary>How long the crane stops at a rack or port to hand over a part.</summary>
        public double StopTime { get; set; }

        /// <summary>Parts taken out of (output) and put into (input) the racks: the crane's picks and places.</summary>
        public int SumCraneOutputCnt { get { return SumPickCnt; } }
        public double SumCraneOutputTime { get { return SumPickTime; } }
        public int SumCraneInputCnt { get { return SumPlaceCnt; } }
        public double SumCraneInputTime { get { return SumPlaceTime; } }

        public int RetrieveNum { get; private set; }
        public double WorkAccumTime { get; private set; }
        public double RestAccumTime { get; private set; }
        public Time LastLoadTime { get; private set; }

        public void StartWork()
        {
            if (!IsBusy)
                RestAccumTime += SimEngine.Instance.TimeNow - _restStart;
            IsBusy = true;
            _workStart = SimEngine.Instance.TimeNow;
        }

        public void EndWork()
        {
            if (IsBusy)
                WorkAccumTime += SimEngine.Instance.TimeNow - _workStart;
            IsBusy = false;
        }

        public void StartRest()
        {
            _restStart = SimEngine.Instance.TimeNow;
        }

        /// <summary>A part has been picked up.</summary>
        public void EndLoadTime()
        {
            RetrieveNum++;
            LastLoadTime = SimEngine.Instance.TimeNow;
        }
    }

    /// <summary>The car of a lifter (LCS).</summary>
    public class Elevator : Vehicle
    {
        public SimResultDBManager.LFT_LOG_TYPE WorkType { get; private set; }

        public void StartWork(SimResultDBManager.LFT_LOG_TYPE workType)
        {
            WorkType = workType;
            IsBusy = true;
        }

        public void EndWork()
        {
            IsBusy = false;
        }
    }
}
