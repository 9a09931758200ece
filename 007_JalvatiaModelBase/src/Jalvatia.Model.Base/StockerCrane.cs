using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// The crane of a stocker, running on the StockerRail (SCS). Its work is timed in three phases:
    /// retrieve (StartWork to EndLoadTime), deliver (EndLoadTime to EndWork) and rest (StartRest to StartWork).
    /// </summary>
    public class StockerCrane : Vehicle
    {
        private Time _phaseStart;
        private bool _isRetrieving;
        private bool _isResting;

        public bool IsTwinFork { get; set; }

        /// <summary>How long a twin-fork crane waits for a second part.</summary>
        public double TwinWaitTime { get; set; }

        /// <summary>How long the crane stops at a rack or port to hand over a part.</summary>
        public double StopTime { get; set; }

        public int RetrieveNum { get; private set; }
        public int DeliveryNum { get; private set; }
        public int RestNum { get; private set; }
        public double RetrieveAccumTime { get; private set; }
        public double DeliveryAccumTime { get; private set; }
        public double RestAccumTime { get; private set; }

        /// <summary>Parts taken out of (output) and put into (input) the racks: the crane's picks and places.</summary>
        public int SumCraneOutputCnt { get { return SumPickCnt; } }
        public double SumCraneOutputTime { get { return SumPickTime; } }
        public int SumCraneInputCnt { get { return SumPlaceCnt; } }
        public double SumCraneInputTime { get { return SumPlaceTime; } }

        /// <summary>The stocker whose rail the crane runs on.</summary>
        public Stocker ConnectedStocker
        {
            get
            {
                StockerRail rail = ModelManager.Instance.SimNodes.Values.OfType<StockerRail>().FirstOrDefault(x => x.EnteredEntities.Contains(this));
                return rail != null ? rail.ConnectedStocker : null;
            }
        }

        /// <summary>A command starts: the rest ends and the crane goes to retrieve the part.</summary>
        public void StartWork()
        {
            if (_isResting)
            {
                RestNum++;
                RestAccumTime += SimEngine.Instance.TimeNow - _phaseStart;
                _isResting = false;
            }
            IsBusy = true;
            _isRetrieving = true;
            _phaseStart = SimEngine.Instance.TimeNow;
        }

        /// <summary>The part has been picked up: the delivery starts.</summary>
        public void EndLoadTime()
        {
            if (_isRetrieving)
            {
                RetrieveNum++;
                RetrieveAccumTime += SimEngine.Instance.TimeNow - _phaseStart;
                _isRetrieving = false;
            }
            _phaseStart = SimEngine.Instance.TimeNow;
        }

        public void EndWork()
        {
            if (IsBusy && !_isRetrieving)
            {
                DeliveryNum++;
                DeliveryAccumTime += SimEngine.Instance.TimeNow - _phaseStart;
            }
            IsBusy = false;
        }

        public void StartRest()
        {
            _isResting = true;
            _phaseStart = SimEngine.Instance.TimeNow;
        }

        public double GetRetriveRatio()
        {
            return Ratio(RetrieveAccumTime, IsBusy && _isRetrieving);
        }

        public double GetDeliveryRatio()
        {
            return Ratio(DeliveryAccumTime, IsBusy && !_isRetrieving);
        }

        public double GetRestRatio()
        {
            return Ratio(RestAccumTime, _isResting);
        }

        private double Ratio(double accumTime, bool isCurrent)
        {
            double now = SimEngine.Instance.TimeNow;
            if (isCurrent)
                accumTime += now - _phaseStart;
            return now > 0 ? accumTime / now : 0;
        }

        public string GetCurPos()
        {
            return string.Format("{0:0},{1:0},{2:0}", PosVec3.X, PosVec3.Y, PosVec3.Z);
        }

        public string GetDestPos()
        {
            return Destination != null ? Destination.Name : "-";
        }

        /// <summary>Of the commands queued at the crane's control system, the one whose start is nearest and the one farthest.</summary>
        public void GetCommandMinMaxDistance(ref Command minCmd, ref Command maxCmd)
        {
            minCmd = null;
            maxCmd = null;
            VSubCS cs = CS as VSubCS;
            if (cs == null)
                return;

            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (VCommand cmd in cs.DicQueuedCommand.Values)
            {
                if (cmd.StartNode == null)
                    continue;
                double distance = PVector3.Distance(PosVec3, cmd.StartNode.PosVec3);
                if (distance < min)
                {
                    min = distance;
                    minCmd = cmd;
                }
                if (distance > max)
                {
                    max = distance;
                    maxCmd = cmd;
                }
            }
        }

        /// <summary>The rack (or port) the command takes its part from.</summary>
        public string GetCommandRackPos(StockerCommand command)
        {
            return command != null && command.LoadNode != null ? command.LoadNode.Name : "-";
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
